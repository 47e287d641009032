namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess;

using Torrovel.Privolia.TenantConfigurationTool.Model;
using System.Collections.Generic;

/// <summary>
/// Reads and writes tenant mappings and log settings; both methods report success through their
/// bool result.
/// </summary>
public interface IConfigDataAccess
{
    /// <summary>
    /// Reads the tenant configuration file
    /// </summary>
    bool ReadTenantConfiguration(string tenantConfigurationFilePath, IReadOnlyList<string> availableUsers, out List<TenantModel> mappedTenants, out LogModel logSettings);

    /// <summary>
    /// Writes all tenant configurations to a file. If a file already exists, it will be overwritten
    /// </summary>
    bool WriteTenantConfiguration(string tenantConfigurationFilePath, List<TenantModel> tenants, LogModel logSettings);
}
