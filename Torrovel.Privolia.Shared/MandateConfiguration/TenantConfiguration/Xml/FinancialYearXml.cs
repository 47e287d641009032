using System;
using System.Xml.Serialization;

namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration.Xml
{
    /// <summary>
    /// Represents the physical values of the FinancialYear element.
    /// </summary>
    public class FinancialYearXml
    {
        /// <summary>
        /// Gets or sets the financial year ID.
        /// </summary>
        [XmlAttribute("financialYearID")]
        public String FinancialYearID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the file system location.
        /// </summary>
        [XmlElement("FilesystemLocation")]
        public String FilesystemLocation { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the finance data file system location.
        /// </summary>
        [XmlElement("FinanceDataFilesystemLocation")]
        public String FinanceDataFilesystemLocation { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the salary data file system location.
        /// </summary>
        [XmlElement("SalaryDataFilesystemLocation")]
        public String SalaryDataFilesystemLocation { get; set; } = string.Empty;
    }
}
