/*
 * Converts between the stored TenantConfiguration, which holds one flat entry per tenant and
 * financial year, and an editable list of TenantModel plus a LogModel. ToTenantModelMapper groups
 * entries by TenantID and takes the tenant-level fields from each tenant's first entry.
 * ToTenantConfigurationMapper flattens them back by repeating those fields on every financial
 * year. Log levels are translated in both directions through LogModel.LogLevelUpperCase.
 */
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.TenantConfigurationTool.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess
{
    public static class TenantMapper
    {
        public static bool ToTenantModelMapper(TenantConfiguration tenantConfiguration, IReadOnlyList<string> availableUsers, out List<TenantModel> tenants, out LogModel logSettings)
        {
            tenants = new List<TenantModel>();
            logSettings = new LogModel();
            // tenantConfiguration, its FinancialYearConfigurations and its Logging must be
            // non-null, or this method throws.
            var data = tenantConfiguration.FinancialYearConfigurations.ToList();
            foreach (var tenantID in data.Select(fy => fy.TenantID).Distinct().ToList())
            {
                var firstTenant = data.First(fy => fy.TenantID == tenantID); // first tenant is sufficient as rest of the selection information is based on the tenant id
                // Only availableUsers produce entries. With available users A, B, C and stored
                // users B, D, the list is A unchecked, B checked, C unchecked, and D is not shown.
                // A null stored list leaves every user unchecked.
                TenantModel tenant = new TenantModel()
                {
                    TenantID = firstTenant.TenantID,
                    SpiSecurityPath = firstTenant.SpiSecurityconfigLocation,
                    AllowedUsers = new System.Collections.ObjectModel.ObservableCollection<CheckedUser>(availableUsers.Select(o => new CheckedUser(firstTenant.AllowedUsers?.Contains(o) == true, o))),
                    DefaultPolicy = firstTenant.DefaultPolicy
                };
                // Every entry of the tenant, the first included, becomes one FinancialYearModel in
                // the order the entries appear.
                var collection = data
                   .Where(fy => fy.TenantID == tenantID)
                   .ToList();
                List<FinancialYearModel> financialYears = new List<FinancialYearModel>();
                foreach (var item in collection)
                {
                    financialYears.Add(new FinancialYearModel()
                    {
                        FinancialYearID = item.FinancialYearID,
                        FinanceDataFilesystemLocation = item.FinanceDataFilesystemLocation,
                        SalaryDataFilesystemLocation = item.SalaryDataFilesystemLocation
                    });
                }
                tenant.FinancialYears = new System.Collections.ObjectModel.ObservableCollection<FinancialYearModel>(financialYears);

                tenants.Add(tenant);
            }

            #region LOG_SETTINGS
            // ContainsValue uses the default string comparison, which is case-sensitive, so the
            // stored level must match a value exactly. Otherwise CurrentLogLevel keeps the
            // LogModel default.
            if (LogModel.LogLevelUpperCase.ContainsValue(tenantConfiguration.Logging.LogLevel))
            {
                logSettings.CurrentLogLevel = LogModel.LogLevelUpperCase.FirstOrDefault(loglevel => loglevel.Value.ToUpper() == tenantConfiguration.Logging.LogLevel.ToUpper()).Key;
            }
            logSettings.LogPath = tenantConfiguration.Logging.LogfilesLocation;


            #endregion
            // Always true; failures surface as exceptions instead.
            return true;
        }

        public static TenantConfiguration ToTenantConfigurationMapper(List<TenantModel> tenants, LogModel logSettings)
        {
            List<FinancialYearConfigurationData> financialYears = new List<FinancialYearConfigurationData>();
            // A tenant with no financial years yields no entry and so does not appear in the
            // result. For example, tenant T1 with years FY1 and FY2 yields two entries that both
            // carry T1's path, checked users and policy.
            foreach (var tenant in tenants)
            {
                foreach (var financialYear in tenant.FinancialYears)
                {
                    var fy = new FinancialYearConfigurationData()
                    {
                        TenantID = tenant.TenantID,
                        SpiSecurityconfigLocation = tenant.SpiSecurityPath,
                        FinancialYearID = financialYear.FinancialYearID,
                        FinanceDataFilesystemLocation = financialYear.FinanceDataFilesystemLocation,
                        SalaryDataFilesystemLocation = financialYear.SalaryDataFilesystemLocation,
                        AllowedUsers = tenant.AllowedUsers.Where(o => o.IsChecked == true).Select(o => o.Name).ToList(),
                        DefaultPolicy = tenant.DefaultPolicy
                    };
                    financialYears.Add(fy);
                }
            }
            // A CurrentLogLevel that is not a key of LogLevelUpperCase is written as an empty
            // level string.
            bool successful = LogModel.LogLevelUpperCase.TryGetValue(logSettings.CurrentLogLevel, out var loglevel);
            return new TenantConfiguration()
            {
                FinancialYearConfigurations = financialYears,
                Logging = new LoggingData()
                {
                    LogLevel = successful ? loglevel : String.Empty,
                    LogfilesLocation = logSettings.LogPath
                }
            };
        }
    }
}
