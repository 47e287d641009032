/*
 * Base class for view models that raise PropertyChanged for bound views. Derived setters call
 * SetProperty, which stores the value and notifies only when it differs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Torrovel.Privolia.TenantConfigurationTool.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares with EqualityComparer&lt;T&gt;.Default, so types that override Equals compare
        /// by value. The return value tells the caller whether the value changed and an event was
        /// raised.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
        {

            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            // The field is written before the event fires, so handlers that read the property see
            // the new value.
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
