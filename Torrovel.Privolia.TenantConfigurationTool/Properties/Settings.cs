/*
 * Extends the partial settings class with an empty constructor and two empty event handlers, which
 * nothing here subscribes.
 */
namespace Torrovel.Privolia.TenantConfigurationTool.Properties
{
    public sealed partial class Settings
    {
        public Settings()
        {
        }

        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
