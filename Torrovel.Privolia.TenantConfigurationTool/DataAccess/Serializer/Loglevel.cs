namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer
{
    /// <summary>
    /// Logging.LogLevel of appsettings.json (the program's file has only Default).
    /// </summary>
    public class Loglevel
    {
        public string Default { get; set; }
    }
}
