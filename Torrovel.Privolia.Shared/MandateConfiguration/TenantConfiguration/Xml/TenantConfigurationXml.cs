/*
 * Converts between a flat list of per-financial-year configuration records and an XML tree grouped
 * by tenant. ReadFromConfigurationObject groups the records by tenant ID and takes the tenant-wide
 * fields from each group's first record. WriteToConfigurationObject flattens every tenant's
 * financial years back into records and copies the tenant fields into each one. Both methods also
 * copy the logging settings.
 */
using Sesam.Components.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
 
namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration.Xml
{
    [XmlRoot("TenantConfiguration")]
    public class TenantConfigurationXml : ISerializableConfiguration
    {
        [XmlArray("Tenants")]
        [XmlArrayItem("Tenant", typeof(TenantXml))]
        public TenantXml[] Tenants { get; set; } = new TenantXml[] { new TenantXml() };

        [XmlElement("Logging", typeof(LoggingXml))]
        public LoggingXml Logging { get; set; } = new LoggingXml();

        public void ReadFromConfigurationObject(object configurationObject)
        {
            IList<TenantXml> tenantXmls = new List<TenantXml>();

            TenantConfiguration tenantConfiguration = (TenantConfiguration)configurationObject;
            var financialYears = tenantConfiguration.FinancialYearConfigurations;
            // Records (A,2023), (B,2023), (A,2024) give keys A and B, and A holds two records in
            // input order; a null TenantID makes ToDictionary throw.
            var groupedByTenantFy = financialYears.GroupBy(financialYearConfiguration => financialYearConfiguration.TenantID).ToDictionary(groupedFinancialYearConfigurations => groupedFinancialYearConfigurations.Key, groupedFinancialYearConfigurations => groupedFinancialYearConfigurations);

            foreach (var keyValuePair in groupedByTenantFy)
            {
                TenantXml tenantXml = new TenantXml();

                var fys = keyValuePair.Value;
                // Each group has at least one record. SpiSecurityconfigLocation, AllowedUsers and
                // DefaultPolicy are read only from this record, so other values in the same tenant
                // are not written.
                var firstFy = fys.First();

                tenantXml.TenantID = keyValuePair.Key;
                tenantXml.SpiSecurityconfigLocation = firstFy.SpiSecurityconfigLocation;
                tenantXml.AllowedUsers = firstFy.AllowedUsers.ToArray();
                tenantXml.DefaultPolicy = firstFy.DefaultPolicy;

                List<FinancialYearXml> financialYearXml = new List<FinancialYearXml>();

                foreach (FinancialYearConfigurationData financialYearConfigurationData in fys)
                {
                    // FilesystemLocation is null here, so XmlSerializer leaves that element out of
                    // the output.
                    financialYearXml.Add(new FinancialYearXml() { FinancialYearID = financialYearConfigurationData.FinancialYearID, FinanceDataFilesystemLocation = financialYearConfigurationData.FinanceDataFilesystemLocation, FilesystemLocation = null, SalaryDataFilesystemLocation = financialYearConfigurationData.SalaryDataFilesystemLocation });
                }

                tenantXml.FinancialYears = financialYearXml.ToArray();

                tenantXmls.Add(tenantXml);
            }

            // Replaces the whole array, placeholder included; an empty record list gives an empty
            // Tenants array.
            this.Tenants = tenantXmls.ToArray();
            // The existing Logging object is updated, so tenantConfiguration.Logging must not be
            // null.
            this.Logging.LogLevel = tenantConfiguration.Logging.LogLevel;
            this.Logging.LogfilesLocation = tenantConfiguration.Logging.LogfilesLocation;
        }

        public void WriteToConfigurationObject(object configurationObject)
        {
            List<FinancialYearConfigurationData> financialYears = new List<FinancialYearConfigurationData>();

            // Tenant A with years 2023 and 2024, then tenant B with 2023, gives records A/2023,
            // A/2024, B/2023 in that order.
            foreach (var tenant in this.Tenants)
            {
                foreach (var financialYear in tenant.FinancialYears)
                {
                    var financialYearConfig = new FinancialYearConfigurationData();
                    financialYearConfig.TenantID = tenant.TenantID;
                    financialYearConfig.FinancialYearID = financialYear.FinancialYearID;
                    financialYearConfig.SalaryDataFilesystemLocation = financialYear.SalaryDataFilesystemLocation;
                    financialYearConfig.SpiSecurityconfigLocation = tenant.SpiSecurityconfigLocation;
                    // ToList gives each record its own list of users.
                    financialYearConfig.AllowedUsers = tenant.AllowedUsers.ToList();
                    financialYearConfig.DefaultPolicy = tenant.DefaultPolicy;

                    // A non-empty FilesystemLocation takes precedence: FilesystemLocation "X" with
                    // FinanceDataFilesystemLocation "Y" gives "X".
                    if (string.IsNullOrEmpty(financialYear.FilesystemLocation))
                    {
                        financialYearConfig.FinanceDataFilesystemLocation = financialYear.FinanceDataFilesystemLocation;
                    }
                    else
                    {
                        // LegacyCode; Gets handled the same for further processes.
                        financialYearConfig.FinanceDataFilesystemLocation = financialYear.FilesystemLocation;
                        // Clears the value on this XML object once it has been moved to
                        // FinanceDataFilesystemLocation.
                        financialYear.FilesystemLocation = null;
                    }

                    financialYears.Add(financialYearConfig);
                }
            }

            TenantConfiguration targetConfig = (TenantConfiguration)configurationObject;
            // Replaces the target's whole collection.
            targetConfig.FinancialYearConfigurations = financialYears.ToArray();
            // Builds a new LoggingData instead of sharing this object's Logging.
            targetConfig.Logging = new LoggingData() { LogLevel = this.Logging.LogLevel, LogfilesLocation = Logging.LogfilesLocation };
        }
    }
}
