/*
 * Holds one tenant's editable configuration: its ID, financial years, security and license paths,
 * allowed users with their check state, default policy and edit mode. FinancialYears and
 * AllowedUsers are ObservableCollections, so bound views see entries added or removed. The copy
 * constructor builds new year and user objects, so edits to the copy's entries do not reach the
 * source.
 */
using Torrovel.Privolia.Shared.MandateConfiguration;
using System.Collections.ObjectModel;
using System.IO;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;

namespace Torrovel.Privolia.TenantConfigurationTool.Model
{
    public class TenantModel
    {
        public string TenantID { get; set; } = string.Empty;
        public ObservableCollection<FinancialYearModel> FinancialYears { get; set; } = new ObservableCollection<FinancialYearModel>();
        public string SpiSecurityPath { get; set; } = string.Empty;
        public string LicensePath { get; set; } = string.Empty;
        public ObservableCollection<CheckedUser> AllowedUsers { get; set; } = new ObservableCollection<CheckedUser>();
        /// <summary>
        /// A new tenant starts with Policy.Deny unless this is set.
        /// </summary>
        public Policy DefaultPolicy { get; set; } = Policy.Deny;
        public string TenantIDDirectoryName { get; set; } = string.Empty;
        public EditMode EditMode { get; set; }
        public List<string> Users { get; set; } = new List<string>();

        public TenantModel()
        {
        }

        /// <summary>
        /// TenantIDDirectoryName, EditMode and Users are not copied, so they keep their defaults in
        /// the new instance.
        /// </summary>
        public TenantModel(TenantModel tenantModel)
        {
            TenantID = tenantModel.TenantID;
            SpiSecurityPath = tenantModel.SpiSecurityPath;
            LicensePath = tenantModel.LicensePath;
            FinancialYears = new ObservableCollection<FinancialYearModel>(tenantModel.FinancialYears.Select(f => new FinancialYearModel(f)));
            // Each user is rebuilt from its IsChecked and Name values, so any other state a
            // CheckedUser holds is not carried over.
            AllowedUsers = new ObservableCollection<CheckedUser>(tenantModel.AllowedUsers.Select(u => new CheckedUser(u.IsChecked, u.Name)));
            DefaultPolicy = tenantModel.DefaultPolicy;
        }

        /// <summary>
        /// Works like the financial-year path getters: it returns null for an empty path and
        /// otherwise a fresh DirectoryInfo on each read, without checking that the directory
        /// exists.
        /// </summary>
        public DirectoryInfo? SpiSecurityPathDirectoryInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(SpiSecurityPath))
                {
                    return new DirectoryInfo(SpiSecurityPath);
                }

                return null;
            }
        }

        public DirectoryInfo? LicensePathDirectoryInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(LicensePath))
                {
                    return new DirectoryInfo(LicensePath);
                }

                return null;
            }
        }
    }
}
