/*
 * Maps the log4net config file to classes for XmlSerializer. Each setting is an element whose
 * value attribute holds the text. All values stay strings, so nothing here parses or validates
 * them.
 */
using System.Xml.Serialization;

namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer
{
    /// <summary>
    /// Root of log4net-sage50RestApi.config. The root name is set here too, because Serialize does
    /// not pass the override that Deserialize uses.
    /// </summary>
    [XmlRoot("configuration")]
    public class Sage50LoggerData
    {
        /// <summary>
        /// The property name gives the log4net element name.
        /// </summary>
        public configurationLog4net log4net { get; set; }
    }

    /// <summary>
    /// AnonymousType marks a class as having no named schema type; its element name comes from the
    /// property that holds it.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class configurationLog4netAppenderAppendToFile
    {
        /// <summary>
        /// Serialized as value="..." on the element, the form log4net uses for its settings.
        /// </summary>
        [XmlAttribute]
        public string value { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class configurationLog4netAppenderRollingStyle
    {
        [XmlAttribute]
        public string value { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class configurationLog4netAppenderMaxSizeRollBackups
    {
        [XmlAttribute]
        public string value { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class configurationLog4netAppenderMaximumFileSize
    {
        [XmlAttribute]
        public string value { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class configurationLog4netAppenderStaticLogFileName
    {
        [XmlAttribute]
        public string value { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class configurationLog4netAppenderLayoutConversionPattern
    {
        [XmlAttribute]
        public string value { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class configurationLog4netAppenderFilterParam
    {
        /// <summary>
        /// A filter param carries both a name and a value attribute, unlike the other single-value
        /// settings.
        /// </summary>
        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string value { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class configurationLog4netRootLevel
    {
        [XmlAttribute]
        public string value { get; set; }
    }
}
