using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration
{
    /// <summary>
    /// Class to be used to manage the tenant configuration file.
    /// </summary>
    public class TenantConfigurationFactory : ITenantConfigurationFactory
    {
        /// <summary>
        /// Reads FinanceDataLocation from the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        /// <param name="tenantID">The tenant ID.</param>
        /// <param name="financialYearID">The financial year ID.</param>
        /// <returns>The financial year configuration data.</returns>
        public FinancialYearConfigurationData GetFinancialYearConfiguration(string configurationFileName, string tenantID, string financialYearID)
        {
            // Whitespace-only values are rejected the same as null and empty ones.
            if (string.IsNullOrWhiteSpace(configurationFileName))
            {
                throw new ArgumentException($"The name of the configuration file is not given.");
            }

            if (string.IsNullOrWhiteSpace(tenantID))
            {
                throw new ArgumentException($"The tenant ID is not given.");
            }

            if (string.IsNullOrWhiteSpace(financialYearID))
            {
                throw new ArgumentException($"The financial year ID is not given.");
            }

            // The file is reread from disk on every call; nothing is cached.
            TenantConfiguration tenantConfig = this.ReadConfigurationFile(configurationFileName);
            var financialYear = tenantConfig.TryGetFinancialYearConfiguration(tenantID, financialYearID);

            // Null when no entry matches both IDs.
            return financialYear;
        }

        /// <summary>
        /// Gets the configuration of financial years from the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        /// <param name="tenantID">The tenant ID.</param>
        public IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurations(string configurationFileName, string tenantID)
        {
            if (string.IsNullOrWhiteSpace(configurationFileName))
            {
                throw new ArgumentException($"The name of the configuration file is not given.");
            }

            if (string.IsNullOrWhiteSpace(tenantID))
            {
                throw new ArgumentException($"The tenant ID is not given.");
            }

            TenantConfiguration tenantConfig = this.ReadConfigurationFile(configurationFileName);
            // Deferred over data already loaded, so enumerating later does not reread the file.
            var financialYears = tenantConfig.TryGetFinancialYearConfigurations(tenantID);

            return financialYears;
        }

        /// <summary>
        /// Gets the configurations of the financial years from the tenant configuration file.
        /// </summary>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        public IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurations(string configurationFileName)
        {
            if (string.IsNullOrWhiteSpace(configurationFileName))
            {
                throw new ArgumentException($"The name of the configuration file is not given.");
            }

            TenantConfiguration tenantConfig = this.ReadConfigurationFile(configurationFileName);
            var financialYears = tenantConfig.TryGetFinancialYearConfigurations();

            return financialYears;
        }

        /// <summary>
        /// Reads the tenant configuration from the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        /// <exception cref="ArgumentException">The configuration file name is null or empty.</exception>
        public TenantConfiguration ReadConfigurationFile(string configurationFileName)
        {
            if (string.IsNullOrWhiteSpace(configurationFileName))
            {
                throw new ArgumentException($"The name of the configuration file is not given.");
            }

            // The file is looked up in the folder of this shared assembly.
            string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return TenantConfiguration.Deserialize(directoryName, configurationFileName);
        }

        /// <summary>
        /// Reads the tenant configuration from the tenant configuration file in the given directory.
        /// </summary>
        /// <param name="configurationFilePath">The path of the directory to search for the configuration file.</param>
        /// <param name="configurationFileName">The name of the configuration file.</param>
        /// <exception cref="ArgumentException">The configuration file path is null or empty or doesn't exist.</exception>
        /// <exception cref="ArgumentException">The configuration file name is null or empty.</exception>
        public TenantConfiguration ReadConfigurationFile(string configurationFilePath, string configurationFileName)
        {
            // Only the directory is checked here; whether the file exists is not.
            if (string.IsNullOrEmpty(configurationFilePath) || !Directory.Exists(configurationFilePath))
            {
                throw new ArgumentException(string.Format($"The path of the configuration file is not given or doesn't exist."));
            }

            if (string.IsNullOrWhiteSpace(configurationFileName))
            {
                throw new ArgumentException(string.Format($"The name of the configuration file is not given."));
            }

            return TenantConfiguration.Deserialize(configurationFilePath, configurationFileName);
        }

        /// <summary>
        /// Writes the tenant configuration to the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="tenantConfiguration">The tenant configuration which should be exported.</param>
        /// <param name="configurationFileName">The name of the configuration file in the Privolia installation directory.</param>
        public bool WriteConfigurationFile(TenantConfiguration tenantConfiguration, string configurationFileName)
        {
            if (string.IsNullOrWhiteSpace(configurationFileName))
            {
                throw new ArgumentException(string.Format($"The name of the configuration file is not given."));
            }

            try
            {
                // Any failure, such as a serialization error or missing write permission, becomes
                // false with no exception detail kept.
                string targetPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), configurationFileName);         // Privolia folder
                TenantConfiguration.Serialize(tenantConfiguration, targetPath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the tenant configuration to the tenant configuration file in the Privolia installation directory.
        /// </summary>
        /// <param name="tenantConfiguration">The tenant configuration which should be exported.</param>
        /// <param name="configurationFilePath">The path of the directory to which the configuration file should be exported.</param>
        /// <param name="configurationFileName">The name of the configuration file in the given directory.</param>
        public bool WriteConfigurationFile(TenantConfiguration tenantConfiguration, string configurationFilePath, string configurationFileName)
        {
            // Unlike the matching read overload, only null and empty are rejected; whitespace and
            // nonexistent directories pass.
            if (string.IsNullOrEmpty(configurationFilePath))
            {
                throw new ArgumentException(string.Format($"The path of the configuration file is not given or doesn't exist."));
            }

            if (string.IsNullOrWhiteSpace(configurationFileName))
            {
                throw new ArgumentException(string.Format($"The name of the configuration file is not given."));
            }

            try
            {
                // The file is written into the given directory: "C:\cfg\tenants" with "t.xml" gives
                // "C:\cfg\tenants\t.xml".
                string targetPath = Path.Combine(configurationFilePath, configurationFileName);
                TenantConfiguration.Serialize(tenantConfiguration, targetPath);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
