using Torrovel.Privolia.TenantConfigurationTool.Model;
using Torrovel.Privolia.TenantConfigurationTool.Properties;
using System.Collections.ObjectModel;
using System.IO;

namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess
{
    /// <summary>
    /// Class that contains various plausibility checks on tenant objects.
    /// </summary>
    public static class CheckTenant
    {
        /// <summary>
        /// Check if everything is fine with our current tenants. Returns bool if everything is fine and a list
        /// of all error messgages. (it is multiple, when we have several errors e.g. wrong tenantid used twice and a wrong spi
        /// ld-path).
        /// </summary>
        /// <param name="tenants">List of tenants.</param>
        /// <param name="logSettings">Log-settings whose log-path is checked.</param>
        /// <param name="errormessages">List of all errormessages of the failed checks.</param>
        /// <returns></returns>
        public static bool RunAllChecks(ObservableCollection<TenantModel> tenants, LogModel logSettings, out List<string> errormessages)
        {
            // Every check below always runs, so all failures are reported together rather than
            // stopping at the first.
            errormessages = new List<string>();

            // put errormessage to list when one is returned in checks (like a tmp list)
            var errormessageDuplicateTenantId = string.Empty;
            // Results are collected first and turned into messages afterwards, in a fixed order
            // that sets the order shown to the user.
            var checkDuplicateTenantId = CheckDuplicateTenantId(tenants, out errormessageDuplicateTenantId);

            var errormessageFinancialYearId = string.Empty;
            var checkFinancialyearIdDuplication = CheckFinancialYearIdDuplication(tenants, out errormessageFinancialYearId);

            var errormessageSpiSecurity = string.Empty;
            var checkSpiSecurityFolderExists = CheckIfSpiSecurityFolderExists(tenants, out errormessageSpiSecurity);

            var errormessageLogFolder = string.Empty;
            var checkLogFolderExists = CheckIfLogFolderExists(logSettings, out errormessageLogFolder);

            var errormessagefinancialYear = string.Empty;
            var checkTenantHasFinancialYear = TenantHasFinancialYear(tenants, out errormessagefinancialYear);

            var errorMessageSalaryPath = string.Empty;
            // The salary and license checks take a List, so the collection is copied with ToList.
            var checkSalaryPathExists = CheckIfSalaryPathExists(tenants.ToList(), out errorMessageSalaryPath);

            var errorMessageLicensePathsCanExist = string.Empty;
            var checkLicensePathExist = CheckIfLicensePathsCanExist(tenants.ToList(), out errorMessageLicensePathsCanExist);

            // now add those lists to our global parent list for handling the other program-parts and show them to the user if something is wrong
            if (!checkDuplicateTenantId)
            {
                errormessages.Add(errormessageDuplicateTenantId);
            }

            if (!checkFinancialyearIdDuplication)
            {
                errormessages.Add(errormessageFinancialYearId);
            }

            if (!checkSpiSecurityFolderExists)
            {
                errormessages.Add(errormessageSpiSecurity);
            }

            if (!checkLogFolderExists)
            {
                errormessages.Add(errormessageLogFolder);
            }

            if (!checkTenantHasFinancialYear)
            {
                errormessages.Add(errormessagefinancialYear);
            }

            if (!checkSalaryPathExists)
            {
                errormessages.Add(errorMessageSalaryPath);
            }

            if (!checkLicensePathExist)
            {
                errormessages.Add(errorMessageLicensePathsCanExist);
            }

            // Any collected message means failure; an empty tenant collection fails only if the
            // log folder is missing or no tenant has a financial year.
            if (errormessages.Count > 0) { return false; }
            else { return true; }
        }

        /// <summary>
        /// Validates one tenant: an empty ID, a missing SPI folder, and a license path without an
        /// SPI path each fail.
        /// </summary>
        public static bool IsTenantModelValid(TenantModel tenantModel, out List<string> errorMessagesTenantModel)
        {
            errorMessagesTenantModel = new List<string>();
            // Starts valid; each failing check clears the flag and none sets it back.
            var isValid = true;

            // don't null-check this property, because it's a string property and cannot be null.
            if (TenantIdIsEmpty(tenantModel.TenantID, out string errorMessageEmptyTenantId))
            {
                errorMessagesTenantModel.Add(errorMessageEmptyTenantId);
                // Validation continues after an empty ID, so further messages can still be added.
                isValid = false;
            }

            if (!string.IsNullOrEmpty(tenantModel.SpiSecurityPath))
            {
                // The check comes before "&& isValid" so it always runs and its message is
                // produced even after an earlier failure.
                isValid = CheckIfSpiSecurityFolderExists(
                    new ObservableCollection<TenantModel> { tenantModel },
                    out var errorMessageSpiSecurityPath) && isValid;


                // Added even when the check passed, so the list may contain empty strings; callers
                // cannot rely on Count alone to mean failure.
                errorMessagesTenantModel.Add(errorMessageSpiSecurityPath);
            }

            if (!string.IsNullOrEmpty(tenantModel.LicensePath))
            {
                // Any non-empty license path here fails when SpiSecurityPath is empty, since the
                // SPI branch above did not run for that case.
                isValid = CheckIfLicensePathsCanExist(new List<TenantModel> { tenantModel }, out var errorMessageLicensePath) && isValid;

                // Like the SPI message, this may be an empty string when the check passed.
                errorMessagesTenantModel.Add(errorMessageLicensePath);
            }

            return isValid;
        }

        /// <summary>
        /// Only an empty or null financial year ID fails; nothing else on the model is checked.
        /// </summary>
        public static bool IsFinancialYearModelValid(FinancialYearModel financialYearModel, out List<string> errorMessagesFinancialYearModel)
        {
            errorMessagesFinancialYearModel = new List<string>();
            var isValid = true;

            // don't null-check this property, because it's a string property and cannot be null.
            if (FinancialYearIdIsEmpty(financialYearModel.FinancialYearID, out string errorMessageEmptyFinancialYearId))
            {
                isValid = false;
                errorMessagesFinancialYearModel.Add(errorMessageEmptyFinancialYearId);
            }

            return isValid;
        }

        /// <summary>
        /// All tenant-IDs have to be unique. Duplication may not be allowed.
        /// We here check if that is the case.
        /// </summary>
        /// <param name="tenantModels">All tenants.</param>
        /// <param name="errormessage">Errormessage if check failts or empty string.</param>
        /// <returns></returns>
        public static bool CheckDuplicateTenantId(ObservableCollection<TenantModel> tenantModels, out string errormessage)
        {
            errormessage = string.Empty;
            // Grouping uses ordinal string equality, so "01" and "01 " or different casing count
            // as distinct IDs.
            var result = tenantModels.GroupBy(t => t.TenantID).Any(g => g.Count() > 1);
            if (result)
            {
                errormessage = Resources.Privolia_RestApi_Konfigtool_ErrorControl_TenantCheck_Invalid_Text;
            }

            // Returns true when no duplicates exist; an empty collection passes.
            return !result;
        }

        /// <summary>
        /// All Financial-year-IDs have to be unique too.
        /// We here check if that is the case.
        /// </summary>
        /// <param name="tenantModels">All tenants.</param>
        /// <param name="errormessage">Errormessage if check failts or empty string.</param>
        /// <returns></returns>
        public static bool CheckFinancialYearIdDuplication(ObservableCollection<TenantModel> tenantModels, out string errormessage)
        {
            errormessage = string.Empty;

            // Duplicates are searched only within each tenant; the same financial year ID in two
            // different tenants passes.
            var duplicates = tenantModels.Any(t => t.FinancialYears.GroupBy(f => f.FinancialYearID).Any(id => id.Count() > 1));

            if (duplicates)
            {
                errormessage = Resources.Privolia_RestApi_Konfigtool_ErrorControl_FinancialYearIDCheck_Invalid_Text;
            }

            return !duplicates;
        }

        /// <summary>
        /// Checks that all spi-folders exist for all tenants.
        /// (Like described in the documentation to the order - we can have different tenants
        /// and only one spi-folder.)
        /// </summary>
        /// <param name="tenantModels">List of our tenants.</param>
        /// <param name="errormessage">Errormessage if check failts or empty string.</param>
        /// <returns></returns>
        public static bool CheckIfSpiSecurityFolderExists(ObservableCollection<TenantModel> tenantModels, out string errormessage)
        {
            errormessage = string.Empty;
            var errorlist = new List<string>();

            // Tenants without an SPI path are skipped, so an empty path never fails this check.
            var tenantsWithSpiSecurityPath = tenantModels.Where(x => !string.IsNullOrEmpty(x.SpiSecurityPath)).ToList();
            var result = false;

            if (tenantsWithSpiSecurityPath.Count > 0)
            {
                foreach (var tenant in tenantsWithSpiSecurityPath)
                {
                    // Uses the tenant's DirectoryInfo for the list of missing paths, while the
                    // result below uses Directory.Exists on the string; the two must agree for the
                    // message to list the paths.
                    if (!tenant.SpiSecurityPathDirectoryInfo.Exists)
                    {
                        errorlist.Add(tenant.SpiSecurityPath);
                    }
                }

                result = tenantsWithSpiSecurityPath.Any(t => !Directory.Exists(t.SpiSecurityPath));
            }

            if (result)
            {
                // Missing paths are joined with single spaces, e.g. " Paths that don't exist: C:\a
                // C:\b".
                var errorlistString = " Paths that don't exist:";
                foreach (var error in errorlist)
                {
                    errorlistString += " " + error;
                }
                errormessage = Resources.Privolia_RestApi_Konfigtool_ErrorControl_CheckConfigFile_SpiSecurityFile_Error + errorlistString;
            }

            return !result;
        }

        /// <summary>
        /// Checks that the LOG-path exist.
        /// (Like described in the documentation to the order - we can have different tenants
        /// and only one log-folder.)
        /// </summary>
        /// <param name="logSettings">Current log-settings on our tenance.</param>
        /// <param name="errormessage">Errormessage if check failts or empty string.</param>
        /// <returns></returns>
        public static bool CheckIfLogFolderExists(LogModel logSettings, out string errormessage)
        {
            errormessage = string.Empty;

            // Directory.Exists returns false for null or empty, so an unset log path fails too.
            if (!Directory.Exists(logSettings.LogPath))
            {
                errormessage = $"{Resources.Privolia_RestApi_Konfigtool_ErrorControl_CheckConfigFile_LogFolder_Error} Path: {logSettings.LogPath}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the financialyear-string is existing in the tenants that have been passed.
        /// 
        /// Necessary for pushing info error-messages like
        /// error: the financial year xx in the tenant tt, is already existing in tenant tt-2
        /// </summary>
        /// <param name="tenantModels">Tenant-objects where we search the financial-year.</param>
        /// <param name="finacialYearID">Financial-year-string.</param>
        /// <param name="errormessage">Errormessage if check failts or empty string.</param>
        /// <returns></returns>
        public static bool CheckIfFinancialYearExists(ObservableCollection<TenantModel> tenantModels, string finacialYearID, out string errormessage)
        {
            errormessage = string.Empty;

            // Only an exact ID counts, so searching for "2021" does not match "NoteBoard-2021".
            var financialYearExists = tenantModels.Any(x => x.FinancialYears.Any(e => e.FinancialYearID == finacialYearID));

            if (financialYearExists)
            {
                // Returns true when the ID is found; the message is set only when it is not found.
                return true;
            }

            errormessage = Resources.Privolia_RestApi_Konfigtool_errormessage_GeschaeftsjahrCheckExists_Invalid_Text;
            return false;
        }

        /// <summary>
        /// Method checks if the given string tenant-id is empty or null.
        /// </summary>
        /// <param name="tenantID"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool TenantIdIsEmpty(string tenantID, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(tenantID))
            {
                errorMessage = Resources.Privolia_RestApi_Konfigtool_errormessage_TenantCheckExists_IDIsEmpty_Text;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Methch checks if the financialyear-id is empty (this would be a major failure,
        /// because we can create tenants without financial years but not financial years
        /// without ids)
        /// </summary>
        /// <param name="finacialYearID"></param>
        /// <param name="errorMesage"></param>
        /// <returns></returns>
        public static bool FinancialYearIdIsEmpty(string finacialYearID, out string errorMesage)
        {
            errorMesage = string.Empty;

            if (string.IsNullOrEmpty(finacialYearID))
            {
                errorMesage = Resources.Privolia_RestApi_Konfigtool_errormessage_FinancialYearIDCheck_IDIsEmpty_Text;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if tenant has a financial year. That financial year is critical for working
        /// correct (see documentation).
        /// </summary>
        /// <param name="tenantModels">List of tenants.</param>
        /// <param name="errormessage">Errormessage if check failts or empty string.</param>
        /// <returns></returns>
        public static bool TenantHasFinancialYear(ObservableCollection<TenantModel> tenantModels, out string errormessage)
        {
            errormessage = string.Empty;

            // Passes when at least one tenant has a financial year, not every tenant; an empty
            // tenant collection fails.
            var tenantHasFinancialYear = tenantModels.Any(t => t.FinancialYears.Count > 0);

            if (tenantHasFinancialYear)
            {
                return true;
            }

            errormessage = Resources.Privolia_RestApi_Konfigtool_errormessage_TenantCheckHasAFinancialYear_Text;
            return false;
        }

        /// <summary>
        /// Check for alle financialyears if mybe the path exist.
        /// 
        /// Returns error-string if one or more path donÄt't exist.
        /// </summary>
        /// <param name="tenants">List of tenants.</param>
        /// <param name="errormessage">Errormessage if check failts or empty string.</param>
        /// <returns></returns>
        public static bool CheckIfSalaryPathExists(List<TenantModel> tenants, out string errormessage)
        {
            errormessage = string.Empty;
            var errorlist = new List<string>();
            var result = false;

            foreach (var tenant in tenants)
            {
                foreach (var f in tenant.FinancialYears)
                {
                    // If salarypath is set, check if the directory exists
                    if (!string.IsNullOrEmpty(f.SalaryDataFilesystemLocation)
                        && !Directory.Exists(f.SalaryDataFilesystemLocation))
                    {
                        errorlist.Add(f.SalaryDataFilesystemLocation);
                        result = true;
                    }
                }
            }

            if (result)
            {
                var errormessagepaths = " One or more paths that don't exist: ";
                foreach (var error in errorlist)
                {
                    // Each path is followed by ", " and the trailing separator is cut below, e.g.
                    // "C:\a, C:\b".
                    errormessagepaths += error + ", ";
                }

                // Safe only because this branch runs with at least one entry, so the string always
                // ends in ", ".
                errormessagepaths = errormessagepaths.Substring(0, errormessagepaths.Length - 2);

                errormessage = Resources.Privolia_RestApi_Konfigtool_ErrorControl_CheckConfigFile_SalaryPath_Error + errormessagepaths;
                return !result;
            }

            return !result;
        }


        /// <summary>
        /// A license path is only valid together with an SPI security path on the same tenant;
        /// tenants with neither pass.
        /// </summary>
        public static bool CheckIfLicensePathsCanExist(List<TenantModel> tenants, out string errorMessageLicensePathsCanExist)
        {
            errorMessageLicensePathsCanExist = string.Empty;

            var isValid = true;
            var checkHasNoSpi = tenants.FindAll(tenant => string.IsNullOrEmpty(tenant.SpiSecurityPath) && !string.IsNullOrEmpty(tenant.LicensePath));

            if (checkHasNoSpi.Count > 0)
            {
                isValid = false;
                errorMessageLicensePathsCanExist = Resources.Privolia_RestApi_Konfigtool_errormessage_LicensePathInvalid_Text;
            }

            return isValid;
        }
    }
}
