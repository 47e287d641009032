namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer;

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[GeneratedCode("xsd", "4.7.3081.0")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true)]
[XmlRoot(Namespace = "", ElementName = "SPISecurity", IsNullable = false)]
public class SPISecurityData
{
    private SPISecurityLicenceSource licenceSourceField;

    private SPISecurityRSAKeyValue rSAKeyValueField;

    private SPISecurityBuy[] buysField;

    public SPISecurityLicenceSource LicenceSource
    {
    get
    {
        return this.licenceSourceField;
    }
    set
    {
        this.licenceSourceField = value;
    }
    }

    public SPISecurityRSAKeyValue RSAKeyValue
    {
    get
    {
        return this.rSAKeyValueField;
    }
    set
    {
        this.rSAKeyValueField = value;
    }
    }

    [XmlArrayItem("Buy", IsNullable = false)]
    public SPISecurityBuy[] Buys
    {
    get
    {
        return this.buysField;
    }
    set
    {
        this.buysField = value;
    }
    }
}
