using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Torrovel.Privolia.TenantConfigurationTool.Properties;

namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess
{
    /// <summary>
    /// Class that contains methods for opening windows-forms-dialogs.
    /// </summary>
    public static class DialogOpener
    {
        /// <summary>
        /// Preselected names in the dialogs; the user may still pick another file.
        /// </summary>
        private static readonly string spiSecurityFileName = "SPISecurity.config";
        private static readonly string LicenseFileName = "SPISecurity.Lic";
        private static readonly string tenantConfigFileName = "TenantConfiguration.xml";

        /// <summary>
        /// Executes the DialogOpener-Method for opening the right directory path for spi-securitypath.
        /// </summary>
        /// <param name="spiSecurityDirectoryPath">Current SpiSecurity-Directory</param>
        /// <param name="newSpiSecurityPath">Updated SpiSecurity-Directory</param>
        /// <param name="errorMessage">Errormessage if error occured.</param>
        /// <returns></returns>
        public static bool OpenFileDialogHandlerSpiSecurity(DirectoryInfo spiSecurityDirectoryPath, out string newSpiSecurityPath, out string errorMessage)
        {
            newSpiSecurityPath = string.Empty;
            errorMessage = string.Empty;

            if (spiSecurityDirectoryPath == null || !spiSecurityDirectoryPath.Exists)
            {
                // A null or missing folder falls back to the directory of the running assembly.
                spiSecurityDirectoryPath = new DirectoryInfo(GetExecutionAssemblyPath());
            }

            try
            {
                using var dialog = new OpenFileDialog()
                {
                    InitialDirectory = spiSecurityDirectoryPath.FullName,
                    FileName = spiSecurityFileName,
                    Filter = "Config files (*.config)|*.config|All files (*.*)|*.*"
                };

                // Cancelling still returns true with an empty new path, so callers must treat an
                // empty path as no change.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Because of we always want to save the path instead of the full-filepath, cut the last part. (Even when we've got the file selected).
                    newSpiSecurityPath = Path.GetDirectoryName(dialog.FileName);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The resource text is passed as the format string, so braces in it or in the
                // exception message can make string.Format throw.
                errorMessage = string.Format(Resources.Privolia_RestApi_Konfigtool_ErrorControl_CheckConfigFile_SpiSecurityFile_Error + " " + ex.Message);
                return false;
            }
        }

        public static bool OpenFileDialogHandlerLicense(DirectoryInfo licenseDirectoryPath, out string newlicensePath, out string errorMessage)
        {
            newlicensePath = string.Empty;
            errorMessage = string.Empty;

            // Falls back to the assembly directory when the given path is null or does not exist.
            if (licenseDirectoryPath == null || !licenseDirectoryPath.Exists)
            {
                licenseDirectoryPath = new DirectoryInfo(GetExecutionAssemblyPath());
            }

            try
            {
                using var dialog = new OpenFileDialog()
                {
                    InitialDirectory = IsPathDirectory(licenseDirectoryPath.FullName) ? licenseDirectoryPath.FullName : Path.GetDirectoryName(licenseDirectoryPath.FullName),
                    FileName = LicenseFileName,
                    Filter = "License files (*.Lic)|*.Lic|All files (*.*)|*.*"
                };

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Because of we always want to save the path instead of the full-filepath, cut the last part. (Even when we've got the file selected).
                    newlicensePath = Path.GetDirectoryName(dialog.FileName);
                }

                return true;
            }
            catch (Exception ex)
            {
                // This reuses the SPI security error text for license dialog failures.
                errorMessage = string.Format(Resources.Privolia_RestApi_Konfigtool_ErrorControl_CheckConfigFile_SpiSecurityFile_Error + " " + ex.Message);
                return false;
            }
        }

        public static bool OpenFileDialogHandlerTenantConfigFile(FileInfo? configFile, out string newTenantConfigFilePath, out string errorMessage)
        {
            newTenantConfigFilePath = string.Empty;
            errorMessage = string.Empty;

            DirectoryInfo? directoryInfo = null;
            string tenantConfigFileName = string.Empty;

            // A missing file falls back to the assembly directory and the default configuration
            // file name.
            if (configFile == null || !configFile.Exists)
            {
                directoryInfo = new DirectoryInfo(GetExecutionAssemblyPath());
                tenantConfigFileName = DialogOpener.tenantConfigFileName;
            }
            else
            {
                // An existing file reopens its folder with the same file name preselected.
                directoryInfo = configFile.Directory;
                tenantConfigFileName = configFile.Name;
            }

            try
            {
                using var dialog = new OpenFileDialog()
                {
                    InitialDirectory = directoryInfo.FullName,
                    FileName = tenantConfigFileName,
                    Filter = "Tenantconfiguration (*.xml)|*.xml|All files (*.*)|*.*"
                };

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Unlike the other dialogs, the full file path is kept, not just the
                    // directory.
                    newTenantConfigFilePath = dialog.FileName;
                }

                return true;
            }
            catch (Exception ex)
            {
                errorMessage = string.Format(Resources.Privolia_RestApi_Konfigtool_Errorcontrol_TenantConfig_Error + " " + ex.Message);

                return false;
            }
        }


        /// <summary>
        /// Method for opening a directory in general and returning user-wanted-directory and possible error-messages.
        /// Needed for opening the log-directory and the file-dialog - we can use this method to use the same logic.
        /// </summary>
        /// <param name="directoryInfo">Current directory, previously chosen by user (if nothing chosen, should be like an empty string "").</param>
        /// <param name="newPath">Return result of new user selected directory.</param>
        /// <param name="errorMessage">Errormessage, if somethign failed.</param>
        /// <returns></returns>
        public static bool OpenDirectory(DirectoryInfo directoryInfo, out string newPath, out string errorMessage)
        {
            // Passing an empty file name makes the dialog show the placeholder name.
            return OpenDirectory(directoryInfo, out newPath, out errorMessage, string.Empty);
        }

        /// <summary>
        /// Method for opening a directory in general and returning user-wanted-directory and possible error-messages.
        /// Needed for opening the log-directory and the file-dialog - we can use this method to use the same logic.
        /// </summary>
        /// <param name="directoryInfo">Current directory, previously chosen by user (if nothing chosen, should be like an empty string "").</param>
        /// <param name="newPath">Return result of new user selected directory.</param>
        /// <param name="errorMessage">Errormessage, if somethign failed.</param>
        /// <param name="filename">Optionally filename that's currently chosen, so user don't need to search the same folder again and again.</param>
        /// <returns></returns>
        public static bool OpenDirectory(DirectoryInfo directoryInfo, out string newPath, out string errorMessage, string filename)
        {
            newPath = string.Empty;
            errorMessage = string.Empty;

            if (directoryInfo == null || !directoryInfo.Exists)
            {
                directoryInfo = new DirectoryInfo(GetExecutionAssemblyPath());
            }

            try
            {
                // Turning off name validation and the file-exists check lets the user confirm a
                // folder with any name in the box.
                using var dialog = new OpenFileDialog()
                {
                    // Trick for working file-dialog like a folder-dialog, so that user only allowed to pick folders but not files with this dialog.
                    // See: https://stackoverflow.com/a/27614108
                    ValidateNames = false,
                    CheckFileExists = false,
                    CheckPathExists = true,

                    InitialDirectory = directoryInfo.FullName,
                    FileName = !string.IsNullOrEmpty(filename) ? filename : "Directory Selection"
                };

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Because of we always want to save the path instead of the full-filepath, cut the last part. (Even when we've got the file selected).
                    newPath = Path.GetDirectoryName(dialog.FileName);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other dialogs, only the raw exception message is returned, with no
                // resource text.
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Help-method for getting special license-paths (when they have an error - so match another directory).
        /// By using this, we've always got right paths even when passed them by path or file as string.
        /// </summary>
        /// <param name="path">Some path-string (may can also be file and not directory).</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        private static bool IsPathDirectory(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("Path is null.");
            }

            // Trimmed so trailing spaces do not defeat the existence and separator tests.
            path = path.Trim();

            // Checks on disk come first; the separator and extension guesses below apply only to
            // paths that do not exist.
            if (Directory.Exists(path))
            {
                return true;
            }

            if (File.Exists(path))
            {
                return false;
            }

            // If path has ending / we assume that's a directory
            if (new[] { "\\", "/" }.Any(x => path.EndsWith(x)))
            {
                // A trailing slash or backslash counts as a directory, e.g. "C:\lic\".
                return true;
            }

            // else if path don't have typical Windows-Path ending, assume that's a directory.
            return string.IsNullOrWhiteSpace(Path.GetExtension(path));
        }

        /// <summary>
        /// Method for opening the correct directory.
        /// </summary>
        /// <returns>Path as string of selected directory.</returns>
        private static string GetExecutionAssemblyPath()
        {
            // The fallback start folder for every dialog when the given path is missing.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
