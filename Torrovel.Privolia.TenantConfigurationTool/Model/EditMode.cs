namespace Torrovel.Privolia.TenantConfigurationTool.Model
{
    /// <summary>
    /// Editing mode of a tenant, as the unit tests name it.
    /// </summary>
    public enum EditMode
    {
        ONLINEMODE,
        OFFLINEMODE
    }
}
