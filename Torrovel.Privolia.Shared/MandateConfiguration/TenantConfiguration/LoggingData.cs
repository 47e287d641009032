/*
 * This file is generated automatically. Do not change the content manually.
 * Change template Templates/Configuration.tt if necessary. 
 */ 
 
namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration
{
    /// <summary>
    /// Flat holder filled from and written back to LoggingXml.
    /// </summary>
    public class LoggingData
    {
        public LoggingData()
        {
        }

        public string LogLevel { get; set; }

        public string LogfilesLocation { get; set; }
    }
}
