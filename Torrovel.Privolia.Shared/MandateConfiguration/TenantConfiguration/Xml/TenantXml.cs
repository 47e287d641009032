using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using System;
using System.Xml.Serialization;

namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration.Xml
{
    /// <summary>
    /// Represents the physical values of the Tenant element.
    /// </summary>
    public class TenantXml
    {
        /// <summary>
        /// Gets or sets the tenant ID.
        /// </summary>
        [XmlAttribute("tenantID")]
        public String TenantID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the necessary financial year configurations.
        /// </summary>
        [XmlArray("FinancialYears")]
        [XmlArrayItem("FinancialYear", typeof(FinancialYearXml))]
        public FinancialYearXml[] FinancialYears { get; set; } = new FinancialYearXml[] { new FinancialYearXml() };

        /// <summary>
        /// Gets or sets the SPI security config location.
        /// </summary>
        [XmlElement("SpiSecurityconfigLocation")]
        public string SpiSecurityconfigLocation { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the allowed users.
        /// </summary>
        [XmlArray("AllowedUsers")]
        [XmlArrayItem("User", typeof(string))]
        public string[] AllowedUsers { get; set; } = Array.Empty<string>();
 
        /// <summary>
        /// Gets or sets the default policy.
        /// </summary>
        [XmlElement("DefaultPolicy")]
        public Policy DefaultPolicy { get; set; } = Policy.Allow;
    }
}
