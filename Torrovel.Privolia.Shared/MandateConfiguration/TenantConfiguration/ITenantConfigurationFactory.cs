using System.Collections.Generic;

namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration
{
    /// <summary>
    /// Interface for a factory which can be used to create and manage the tenant configuration.
    /// </summary>
    public interface ITenantConfigurationFactory
    {      
        /// <summary>
        /// Gets the configuration of a financial year from the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        /// <param name="tenantID">The tenant ID.</param>
        /// <param name="financialYearID">The financial year ID.</param>
        public FinancialYearConfigurationData GetFinancialYearConfiguration(string configurationFileName, string tenantID, string financialYearID);

        /// <summary>
        /// Gets the configuration of financial years from the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        /// <param name="tenantID">The tenant ID.</param>
        public IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurations(string configurationFileName, string tenantID);

        /// <summary>
        /// Gets the configuration of all financial years from the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        public IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurations(string configurationFileName);

        /// <summary>
        /// Reads the tenant configuration from the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        public TenantConfiguration ReadConfigurationFile(string configurationFileName);

        /// <summary>
        /// Reads the tenant configuration from the tenant configuration file in the given directory.
        /// </summary>
        /// <param name="configurationFilePath">The path of the directory to search for the configuration file.</param>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        public TenantConfiguration ReadConfigurationFile(string configurationFilePath, string configurationFileName);

        /// <summary>
        /// Writes the tenant configuration to the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="tenantConfiguration">The tenant configuration which should be exported.</param>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        public bool WriteConfigurationFile(TenantConfiguration tenantConfiguration, string configurationFileName);

        /// <summary>
        /// Writes the tenant configuration to the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="tenantConfiguration">The tenant configuration which should be exported.</param>
        /// <param name="configurationFilePath">The path of the directory to which the configuration file should be exported.</param>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        public bool WriteConfigurationFile(TenantConfiguration tenantConfiguration, string configurationFilePath, string configurationFileName);
    }
}
