/*
 * This file is generated automatically. Do not change the content manually.
 * Change template Templates/Configuration.tt if necessary. 
 */ 

namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration
{
    /// <summary>
    /// Pairs a user name with a selection flag; both stay settable after construction.
    /// </summary>
    public class CheckedUser
    {
        public CheckedUser(bool isChecked, string name)
        {
            this.IsChecked = isChecked;
            this.Name = name;
        }
        public bool IsChecked { get; set; }
        public string Name { get; set; }
    }
}
