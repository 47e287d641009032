/*
 * This file is generated automatically. Do not change the content manually.
 * Change template Templates/Configuration.tt if necessary. 
 */ 
using Sesam.Components.Utility;
using Sesam.Components.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration.Xml;
 
namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration
{
    public class TenantConfiguration
    {
        public TenantConfiguration()
        {
        }

        public IEnumerable<FinancialYearConfigurationData> FinancialYearConfigurations
        {
            get;
            set;
        }
        public LoggingData Logging { get; set; }

        /// <summary>
        /// Gets a financial year configuration by its tanant ID and financial year ID. If it doesn't exist returns null.
        /// </summary>
        /// <param name="tenantID">The tenant ID.</param>
        /// <param name="financialYearID">The financial year ID.</param>
        public FinancialYearConfigurationData TryGetFinancialYearConfiguration(string tenantID, string financialYearID)
        {
            // Returns the first match if the same tenant and year appear twice. Throws if
            // FinancialYearConfigurations was never assigned, since a new instance leaves it null.
            return FinancialYearConfigurations.Where(financialYearConfiguration => financialYearConfiguration.TenantID == tenantID && financialYearConfiguration.FinancialYearID == financialYearID).FirstOrDefault();
        }

        /// <summary>
        /// Gets a financial year configuration by its tanant ID. If it doesn't exist returns empty.
        /// </summary>
        /// <param name="tenantID">The tenant ID.</param>
        public IEnumerable<FinancialYearConfigurationData> TryGetFinancialYearConfigurations(string tenantID)
        {
            // Deferred: filtering happens on enumeration and yields an empty sequence for an
            // unknown tenant. IDs are compared ordinally and case-sensitively.
            return FinancialYearConfigurations.Where(financialYearConfiguration => financialYearConfiguration.TenantID == tenantID);
        }

        /// <summary>
        /// Gets the configurations of the financial years from the tenant configuration file.
        /// </summary>
        public IEnumerable<FinancialYearConfigurationData> TryGetFinancialYearConfigurations()
        {
            // Returns the stored collection itself, not a copy.
            return FinancialYearConfigurations;
        }

        /// <summary>
        /// Serializes the tenant configuration to its constituing files
        /// </summary>
        /// <param name="configuration">The tenant configuration which should be serialized.</param>
        /// <param name="targetFolder">The folder in which the files describing the tenant configuration should be placed.</param>
        public static void Serialize(TenantConfiguration configuration, string targetFolder)
        {
            // The XML object is filled through ReadFromConfigurationObject. The factory passes a
            // full file path as targetFolder.
            ISerializableConfiguration serializableConfiguration = new TenantConfigurationXml();
            ConfigurationUtility.SerializeConfigurationFile<TenantConfigurationXml>(configuration, targetFolder, serializableConfiguration, typeof(TenantConfiguration));
        }

        /// <summary>
        /// Deserializes the tenant configuration from its constituing files.
        /// </summary>
        /// <param name="sourceFolder">The folder containing the files describing the tenant configuration.</param>
        /// <param name="configurationFileName">The name of the configuration file (without path prefix).</param>
        public static TenantConfiguration Deserialize(string sourceFolder, string configurationFileName)
        {
            // The stream is disposed once mapping ends, so the file is not held open after the
            // call.
            using (FileStream inputFileStream = ConfigurationUtility.CreateReadOnlyFileStream(Path.Combine(sourceFolder, configurationFileName), typeof(TenantConfiguration)))
            {
                TenantConfigurationXml serializableConfiguration = ConfigurationUtility.DeserializeConfigurationFile<TenantConfigurationXml>(inputFileStream, typeof(TenantConfiguration));
                TenantConfiguration tenantConfiguration = new TenantConfiguration();
                // Expands the XML tenant structure into this flat per-year list via
                // WriteToConfigurationObject.
                ConfigurationUtility.WriteToConfigurationObject(serializableConfiguration, tenantConfiguration, tenantConfiguration.GetType());
                return tenantConfiguration;
            }
        }
    }    
}
