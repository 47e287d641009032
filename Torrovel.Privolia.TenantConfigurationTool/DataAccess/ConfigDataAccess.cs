using Torrovel.Privolia.TenantConfigurationTool.Model;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;

namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess
{
    /// <summary>
    /// Class that wraps Tenant-Methods for the using dlls, to get them in style we want for our UI.
    /// </summary>
    public class ConfigDataAccess : IConfigDataAccess
    {
        /// <summary>
        /// Controller call to execute the read configuration-method.
        /// Also maps the list to other models.
        /// </summary>
        /// <param name="tenantConfigurationFilePath">Current tenant-configuration-file-path.</param>
        /// <param name="availableUsers">Available-users that have been read by the error-logging file.</param>
        /// <param name="mappedTenants">Result list of tenants, already mapped to other style.</param>
        /// <param name="logSettings">Log-settings, containing level, levelname and the path of log.</param>
        /// <returns></returns>
        public bool ReadTenantConfiguration(string tenantConfigurationFilePath, IReadOnlyList<string> availableUsers, out List<TenantModel> mappedTenants, out LogModel logSettings)
        {
            // Outputs are initialised first so callers get empty objects, not null, when the path
            // is empty.
            mappedTenants = new List<TenantModel>();
            logSettings = new LogModel();

            if (string.IsNullOrEmpty(tenantConfigurationFilePath))
            {
                // Returns false without reading when no file path is given.
                return false;
            }

            // The mapper's result decides the return value and replaces both outputs.
            return TenantMapper.ToTenantModelMapper(new TenantConfigurationFactory().ReadConfigurationFile(tenantConfigurationFilePath), availableUsers, out mappedTenants, out logSettings);
        }

        /// <summary>
        /// Write list of tenants to the config-file.
        /// </summary>
        /// <param name="tenantConfigurationFilePath">Our tenantconfigurationfile path.</param>
        /// <param name="tenants">List of all tenants.</param>
        /// <param name="logSettings">Log-settings like level, levelname and path.</param>
        /// <returns></returns>
        public bool WriteTenantConfiguration(string tenantConfigurationFilePath, List<TenantModel> tenants, LogModel logSettings)
        {
            if (string.IsNullOrEmpty(tenantConfigurationFilePath))
            {
                return false;
            }

            // Writing is refused for a missing file, so this never creates a new configuration
            // file.
            if (!File.Exists(tenantConfigurationFilePath))
            {
                return false;
            }

            // map Tenants, to our corresponding model from the lib
            var config = TenantMapper.ToTenantConfigurationMapper(tenants, logSettings);

            // The folder and the bare file name are passed, e.g. "C:\cfg" and "a.xml".
            return new TenantConfigurationFactory().WriteConfigurationFile(config, Path.GetDirectoryName(tenantConfigurationFilePath), Path.GetFileName(tenantConfigurationFilePath));
        }
    }
}
