/*
 * This file is generated automatically. Do not change the content manually.
 * Change template Templates/Configuration.tt if necessary. 
 */ 
using System.Collections.Generic;
 
namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration
{
    /// <summary>
    /// One entry per tenant and financial year. The tenant-level fields are copied into every year
    /// of the same tenant when the XML is read.
    /// </summary>
    public class FinancialYearConfigurationData
    {
        public FinancialYearConfigurationData()
        {
        }

        public string TenantID { get; set; }

        public string FinancialYearID { get; set; }

        public string FinanceDataFilesystemLocation { get; set; }

        public string SalaryDataFilesystemLocation { get; set; }

        public string SpiSecurityconfigLocation { get; set; }

        /// <summary>
        /// On writing, only the list of the first year of each tenant is kept.
        /// </summary>
        public List<string> AllowedUsers { get; set; }

        public Policy DefaultPolicy { get; set; }
    }
}
