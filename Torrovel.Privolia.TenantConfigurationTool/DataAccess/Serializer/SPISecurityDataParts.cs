namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer;

using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// LicenceSource element of SPISecurity.config; its text is the licence folder.
/// </summary>
[XmlType(AnonymousType = true)]
public class SPISecurityLicenceSource
{
    [XmlAttribute]
    public string Type { get; set; }

    [XmlAttribute]
    public string File { get; set; }

    [XmlText]
    public string Value { get; set; }
}

/// <summary>
/// Public key of SPISecurity.config. The tool only writes it back, so its content is kept as read.
/// </summary>
[XmlType(AnonymousType = true)]
public class SPISecurityRSAKeyValue
{
    [XmlAnyAttribute]
    public XmlAttribute[] Attributes { get; set; }

    [XmlAnyElement]
    public XmlElement[] Elements { get; set; }
}

/// <summary>
/// One Buys/Buy entry of SPISecurity.config, kept as read so that writing the file loses nothing.
/// </summary>
[XmlType(AnonymousType = true)]
public class SPISecurityBuy
{
    [XmlAnyAttribute]
    public XmlAttribute[] Attributes { get; set; }

    [XmlAnyElement]
    public XmlElement[] Elements { get; set; }
}
