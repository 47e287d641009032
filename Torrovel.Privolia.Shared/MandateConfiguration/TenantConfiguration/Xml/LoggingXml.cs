/*
 * Holds the log level and log file location as XML elements, each an empty string until set or
 * read.
 */
using System;
using System.Xml.Serialization;
 
namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration.Xml
{
    public class LoggingXml
    {
        [XmlElement("LogLevel")]
        public String LogLevel { get; set; } = string.Empty;

        [XmlElement("LogfilesLocation")]
        public String LogfilesLocation { get; set; } = string.Empty;
    }
}
