/*
 * Backs a WPF window for editing a tenant configuration file: it loads tenants with their
 * financial years and log settings from a chosen file, lets the user add, delete and change them
 * through commands, and writes them back. The constructor first reads a local security config and
 * user licence database to build a sorted list of user names that hold one right, then reloads the
 * last used config file from user settings. Adding a tenant or a financial year takes two clicks:
 * the first clears the form and switches the button captions to add and cancel, and the second
 * validates and commits. Errors and success messages live in observable collections whose panels
 * the view model shows and hides. Saving runs all checks, then writes changed SPISecurity licence
 * sources, the log4net level, the appsettings Serilog level and telemetry flag, and finally the
 * tenant configuration, stopping at the first failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Torrovel.Privolia.Shared.CSharpUtils;
using Torrovel.Privolia.Shared.MandateConfiguration;
using Torrovel.Privolia.TenantConfigurationTool.DataAccess;
using Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer;
using Torrovel.Privolia.TenantConfigurationTool.Model;
using Torrovel.Privolia.TenantConfigurationTool.Properties;
using SPIWRAP2;
using Resources = Torrovel.Privolia.TenantConfigurationTool.Properties.Resources;

namespace Torrovel.Privolia.TenantConfigurationTool.ViewModel
{
    public class ViewModel : ViewModelBase
    {
        /// <summary>
        /// Static map from each policy value to its lower-case text. It is shared by every
        /// instance, and since it has a public setter, replacing it affects all of them.
        /// </summary>
        public static Dictionary<Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration.Policy, string> Policies { get; set; } = new Dictionary<Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration.Policy, string>
        {
            { Shared.MandateConfiguration.TenantConfiguration.Policy.Allow, "allow" },
            { Shared.MandateConfiguration.TenantConfiguration.Policy.Deny, "deny"}
        };


        /// <summary>
        /// Starts at Allow. As an auto-property, changing it raises no change notification.
        /// </summary>
        public Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration.Policy DefaultPolicy { get; set; } = Shared.MandateConfiguration.TenantConfiguration.Policy.Allow;

        private string tenantConfigurationFilePath;
        private string tenantSearchId = string.Empty;
        /// <summary>
        /// Holds either a TenantModel or a FinancialYearModel from the tree;
        /// SelectedTreeViewItemChanged branches on which exact type it is.
        /// </summary>
        private object selectedTreeViewItem;
        /// <summary>
        /// The four caption fields double as mode state: the command predicates compare the delete
        /// captions with the Cancel resource to tell add mode from normal mode.
        /// </summary>
        private string tenantAddButtonText = Resources.Privolia_RestApi_Konfigtool_NewTenant;
        private string deleteTenantText = Resources.Privolia_RestApi_Konfigtool_DeleteTenant;
        private string financialYearAddButtonText = Resources.Privolia_RestApi_Konfigtool_NewFinancialYear;
        private string deleteFinancalYearText = Resources.Privolia_RestApi_Konfigtool_DeleteFinancialyear;
        private ObservableCollection<TenantModel> tenants = new ObservableCollection<TenantModel>();
        /// <summary>
        /// Tenant and FinancialYear start as empty models rather than null, so the CanExecute
        /// predicates can read their IDs before anything is selected.
        /// </summary>
        private TenantModel tenant = new TenantModel();
        private FinancialYearModel financialYear = new FinancialYearModel();
        private LogModel logSettings = new LogModel();
        private ObservableCollection<string> errors = new ObservableCollection<string>();
        private ObservableCollection<string> success = new ObservableCollection<string>();
        private Visibility errorControlVisibility = Visibility.Collapsed;
        private Visibility successControlVisibility = Visibility.Collapsed;
        /// <summary>
        /// True while the tenant form is in normal mode, false while a new tenant is being entered;
        /// CreateNewTenant and DeleteExistingTenant flip it between the two clicks.
        /// </summary>
        private bool newTenantText = true;
        /// <summary>
        /// Same flag for the financial year form: true in normal mode, false while a new year is
        /// being entered.
        /// </summary>
        private bool newFinancialYearText = true;

        /// <summary>
        /// These commands are built once in the constructor, so every property read returns the
        /// same instance with its CanExecute predicate. The Command properties further down build a
        /// new instance on each read instead.
        /// </summary>
        private readonly RelayCommand _openLicensePathCommand;
        private readonly RelayCommand _deleteTenantCommand;
        private readonly RelayCommand _deleteFinancialYearCommand;
        private readonly RelayCommand _searchTenantCommand;
        private readonly RelayCommand _createNewTenantCommand;
        private readonly RelayCommand _createNewFinancialYearCommand;
        private readonly RelayCommand _openSpiConfigFolderCommand;
        private readonly RelayCommand _openMandantPathCommand;
        private readonly RelayCommand _openSalaryPathCommand;
        private readonly RelayCommand _checkConfigFileCommand;


        public ViewModel()
        {

            // Delete is enabled in add mode, where the caption reads Cancel, or when the selected
            // year is in the current tenant's list. Find by reference returns the year itself or
            // null, so Contains tests that membership. In both cases the year ID must be
            // non-empty.
            _deleteFinancialYearCommand = new RelayCommand(DeleteExistingFinancialYear, o => 
                (DeleteFinancalYearText == Resources.Privolia_RestApi_Konfigtool_Cancel || Tenant.FinancialYears.Contains(Tenant.FinancialYears.ToList()
                    .Find(x => x == FinancialYear))) 
                && !string.IsNullOrEmpty(FinancialYear.FinancialYearID));

            // Same rule for tenants: enabled in add mode or when the current tenant is in Tenants,
            // and only while its TenantID is non-empty.
            _deleteTenantCommand = new RelayCommand(DeleteExistingTenant, o => 
                (DeleteTenantText == Resources.Privolia_RestApi_Konfigtool_Cancel || Tenants.Contains(Tenants.ToList()
                    .Find(x => x == Tenant)))
                && !string.IsNullOrEmpty(Tenant.TenantID));

            _openLicensePathCommand = new RelayCommand(OpenLicensePath, o => !string.IsNullOrEmpty(Tenant.SpiSecurityPath));

            _searchTenantCommand = new RelayCommand(SearchTenant, o => !string.IsNullOrEmpty(TenantConfigurationFilePath));

            _createNewTenantCommand = new RelayCommand(CreateNewTenant, o => !string.IsNullOrEmpty(TenantConfigurationFilePath));

            _createNewFinancialYearCommand = new RelayCommand(CreateNewFinancialYear, o => !string.IsNullOrEmpty(Tenant.TenantID));

            _openSpiConfigFolderCommand = new RelayCommand(OpenSpiConfigFolder, o => !string.IsNullOrEmpty(Tenant.TenantID));

            _openMandantPathCommand = new RelayCommand(OpenMandantPath, o => !string.IsNullOrEmpty(FinancialYear.FinancialYearID));
            _openSalaryPathCommand = new RelayCommand(OpenSalaryPath, o => !string.IsNullOrEmpty(FinancialYear.FinancialYearID));

            // Checking the config file needs at least one loaded tenant.
            _checkConfigFileCommand = new RelayCommand(CheckConfigFile, (o) => Tenants.Count > 0);


            #region Availabeuser

            // Folder under the common application data directory. It holds SPISecurity.config and
            // the SPISecurity subfolder with one .lic file per user id, which are read below.
            string availableUserFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Sage\Data\Config");

            XmlDocument doc = new XmlDocument();
            string rsaKeyNode;

            #region Erstellen Sie Public Key RSa Values

            // Any load or parse failure becomes an ApplicationException, so the view model can't
            // be built without this file. If the RSAKeyValue node is missing, rsaKeyNode stays
            // null and is passed on as null.
            try
            {
                doc.Load(availableUserFolderPath + "\\SPISecurity.config");

                XmlNode rsa = doc.SelectSingleNode("/SPISecurity/RSAKeyValue");
                rsaKeyNode = rsa?.OuterXml;
            }
            catch
            {
                throw new ApplicationException("The configuration file was not found.");
            }

            if (string.IsNullOrWhiteSpace(doc.OuterXml))
                throw new ApplicationException("The configuration file is invalid.");
            #endregion

            #region Zeigen Sie die Liste der Benutzer in der CBO an
            var langCurrent = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            // Picks the embedded cache by UI language. A French culture ("fr") uses the resource
            // with CHF in its name, and every other language uses the default one.
            byte[] defaultAgencyCacheRaw = langCurrent == "fr" ? Resources.SPISecurityCHF_cache : Resources.SPISecurity_cache;
            // The user database is built from the RSA key XML and the cache bytes, then loaded
            // from the licence source path below.
            SPIUserDatabase spiUserDatabase = new SPIUserDatabase(rsaKeyNode, defaultAgencyCacheRaw);

            try
            {
                var licenseSource = doc.SelectSingleNode("/SPISecurity/LicenceSource[@Type='FileSharing']")?.InnerText
                                    + "\\" + doc.SelectSingleNode("/SPISecurity/LicenceSource")?.Attributes?.GetNamedItem("File")?.Value;

                // A failure to load the user database is also rethrown as ApplicationException,
                // which aborts construction.
                spiUserDatabase.LoadUserDatabase(licenseSource);
            }
            catch
            {
                throw new ApplicationException("The licence file was not found.");
            }

            if (string.IsNullOrWhiteSpace(doc.OuterXml))
                throw new ApplicationException("The licence file is invalid.");

            XmlNodeList allUserNodes = spiUserDatabase.GetAllUserNodes();
            // Right id that a user's .lic file must contain for the user to be listed.
            string puid = "{1D8D7B80-07CD-4B38-B696-AB9F0326F156}";
            List<string> userlist = new List<string>();
            // For each user node, the id used is the group's id when the user names a group, taken
            // from an enabled, visible group of that name; otherwise it is the user's own id. A
            // user is listed only when <id>.lic holds an rgt element with the puid above.
            // XDocument.Load throws if that .lic file is missing, and nothing here catches it.
            foreach (XmlNode userNode in allUserNodes)
            {
                string userGroup = userNode["group"]?.InnerText;
                string userId = null;
                if (!string.IsNullOrWhiteSpace(userGroup))
                    userId = spiUserDatabase.XmlDocument.SelectSingleNode("/Licences/Licence/groups/group[@enabled='yes' and @visibility='true' and @name='" + userGroup + "']")?["id"]?.InnerText;
                else
                    userId = userNode["id"]?.InnerText;
                if (!string.IsNullOrWhiteSpace(userId) && XDocument.Load(availableUserFolderPath + @"\SPISecurity\" + userId + ".lic").XPathSelectElement("/rgts/rgt[@id='" + puid + "']") != null)
                {
                    string username = userNode.Attributes?["name"]?.InnerText;
                    if (!string.IsNullOrWhiteSpace(username))
                        userlist.Add(username);
                }
            }
            // Sorted with the default culture-aware string comparison; duplicate names are kept.
            userlist.Sort();
            AvailableUsers = userlist;
            #endregion

            #endregion

            // Reopens the last used file only if it still exists. Otherwise Tenants stays empty
            // until the user opens a file.
            string path = Settings.Default.LastTenantConfigFilePath;
            if (!String.IsNullOrEmpty(path) && File.Exists(path))
            {
                OutputPath = path;
                TenantConfigurationFilePath = OutputPath;
                // OutputPath must be set before this call, because later saves and rollbacks read
                // and write through it. The bool result is not used.
                ReadAllDatasFromFiles(OutputPath, AvailableUsers, out ObservableCollection<TenantModel> tenants, out LogModel log);
                Tenants = tenants;
                LogSettings = log;

            }
        }

        public string TenantConfigurationFilePath
        {
            get { return tenantConfigurationFilePath; }
            set
            {
                // Skips the notification when the value is unchanged. Most setters below follow
                // the same pattern.
                if (tenantConfigurationFilePath == value)
                    return;
                tenantConfigurationFilePath = value;
                OnPropertyChanged(nameof(TenantConfigurationFilePath));
            }
        }

        public object SelectedTreeViewItem
        {
            get { return selectedTreeViewItem; }
            set
            {
                if (selectedTreeViewItem == value)
                    return;
                selectedTreeViewItem = value;
                OnPropertyChanged(nameof(SelectedTreeViewItem));
            }
        }

        public string TenantAddButtonText
        {
            get { return tenantAddButtonText; }
            set
            {
                if (tenantAddButtonText == value)
                    return;
                tenantAddButtonText = value;
                OnPropertyChanged(nameof(TenantAddButtonText));
            }
        }

        public string DeleteTenantText
        {
            get { return deleteTenantText; }
            set
            {
                if (deleteTenantText == value)
                    return;
                deleteTenantText = value;
                OnPropertyChanged(nameof(DeleteTenantText));
            }
        }

        public string FinancialYearAddButtonText
        {
            get { return financialYearAddButtonText; }
            set
            {
                if (financialYearAddButtonText == value)
                    return;
                financialYearAddButtonText = value;
                OnPropertyChanged(nameof(FinancialYearAddButtonText));
            }
        }

        public string DeleteFinancalYearText
        {
            get { return deleteFinancalYearText; }
            set
            {
                if (deleteFinancalYearText == value)
                    return;
                deleteFinancalYearText = value;
                OnPropertyChanged(nameof(DeleteFinancalYearText));
            }
        }

        public string TenantSearchId
        {
            get { return tenantSearchId; }
            set
            {
                if (tenantSearchId == value)
                    return;
                tenantSearchId = value;
                OnPropertyChanged(nameof(TenantSearchId));
            }
        }

        public ObservableCollection<TenantModel> Tenants
        {
            get { return tenants; }
            set
            {
                if (tenants == value)
                    return;
                tenants = value;
                OnPropertyChanged(nameof(Tenants));
            }
        }

        public TenantModel Tenant
        {
            get { return tenant; }
            // No equality check, so assigning the same instance still raises PropertyChanged.
            // Methods that change a tenant's fields use "Tenant = Tenant" to refresh the bindings.
            set
            {
                tenant = value;
                OnPropertyChanged(nameof(Tenant));
            }
        }

        public FinancialYearModel FinancialYear
        {
            get { return financialYear; }
            // Also has no equality check; "FinancialYear = FinancialYear" re-raises the
            // notification after a path is changed in place.
            set
            {
                financialYear = value;
                OnPropertyChanged(nameof(FinancialYear));
            }
        }

        public LogModel LogSettings
        {
            get { return logSettings; }
            set
            {
                // Compares by reference, so changing a LogModel's fields in place raises nothing;
                // OpenLogPathFolder assigns a new copy for that reason.
                if (logSettings == value)
                    return;
                logSettings = value;
                OnPropertyChanged(nameof(LogSettings));
            }
        }

        public Visibility ErrorControlVisibility
        {
            get { return errorControlVisibility; }
            set
            {
                errorControlVisibility = value;
                OnPropertyChanged(nameof(ErrorControlVisibility));
            }
        }

        public Visibility SuccessControlVisibility
        {
            get { return successControlVisibility; }
            set
            {
                successControlVisibility = value;
                OnPropertyChanged(nameof(SuccessControlVisibility));
            }
        }

        public ObservableCollection<string> Errors
        {
            get { return errors; }
            // ShowErrorControl and CheckConfigFile replace the whole collection, and this setter
            // tells the view about the new instance.
            set
            {
                errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        public ObservableCollection<string> Success
        {
            get { return success; }
            set
            {
                success = value;
                OnPropertyChanged(nameof(Success));
            }
        }

        /// <summary>
        /// Set once in the constructor and passed to every ReadTenantConfiguration call. It raises
        /// no change notification.
        /// </summary>
        public List<string> AvailableUsers { get; set; }
        /// <summary>
        /// Path used for every read and write of the tenant config, the log4net config and the
        /// appsettings. It is kept equal to TenantConfigurationFilePath whenever a file is opened.
        /// </summary>
        private string OutputPath { get; set; }

        #region Commands

        /// <summary>
        /// Each read builds a new Command with no CanExecute predicate, so these actions are always
        /// enabled.
        /// </summary>
        public Command OpenTenantConfigFileCommand => new Command(OpenTenantConfigFile);

        public Command SelectedTreeViewItemChangedCommand => new Command(SelectedTreeViewItemChanged);

        public RelayCommand SearchTenantCommand => _searchTenantCommand;

        public RelayCommand CreateNewTenantCommand => _createNewTenantCommand;

        public RelayCommand DeleteExistingTenantCommand => _deleteTenantCommand;

        public RelayCommand OpenSpiConfigFolderCommand => _openSpiConfigFolderCommand;

        public Command OpenLogPathFolderCommand => new Command(OpenLogPathFolder);

        public RelayCommand CreateNewFinancialYearCommand => _createNewFinancialYearCommand;
            
        public RelayCommand DeleteExistingFinancialYearCommand => _deleteFinancialYearCommand;

        public RelayCommand OpenLicensePathCommand => _openLicensePathCommand;

        public RelayCommand OpenMandantPathCommand => _openMandantPathCommand;
        public RelayCommand CheckConfigFileCommand => _checkConfigFileCommand;

        public Command SaveTenantsCommand => new Command(SaveTenants);

        public Command CancelEditingCommand => new Command(CancelEditing);

        public Command CloseErrorControlCommand => new Command(CloseErrorControl);

        public Command CloseSuccessControlCommand => new Command(CloseSuccessControl);

        public RelayCommand OpenSalaryPathCommand => _openSalaryPathCommand;

        #endregion

        #region Command-Functions

        /// <summary>
        /// Befüllt die Textboxen die entsprechenden Daten des Tenants oder FinancialYear
        /// </summary>
        private void SelectedTreeViewItemChanged()
        {
            // Selecting an item also ends any pending add: the captions return to normal mode and
            // the unsaved entry is dropped by replacing Tenant or FinancialYear.
            object selectedItem = SelectedTreeViewItem;
            if (selectedItem == null) return;

            var type = selectedItem.GetType();
            // Exact type match, so a subclass of either model falls through and changes nothing.
            if (type == typeof(TenantModel))
            {
                if (!newTenantText)
                {
                    SetTenantMode(true);
                    newTenantText = true;
                }
                Tenant = (TenantModel)selectedItem;
                // Selecting a tenant clears the year form.
                FinancialYear = new FinancialYearModel();
            }
            else if (type == typeof(FinancialYearModel))
            {
                if (!newFinancialYearText)
                {
                    SetFinancialYearMode(true);
                    newFinancialYearText = true;
                }
                var financialYear = (FinancialYearModel)selectedItem;
                // The owning tenant is the one whose year list holds this very year (by reference).
                // First() throws if no tenant holds it.
                Tenant = Tenants.Where(tenant => tenant.FinancialYears.Contains(financialYear)).First();
                FinancialYear = financialYear;
            }

        }

        private void SearchTenant(object parameter)
        {
            var tenantToSearch = TenantSearchId;
            // First tenant in list order whose ID contains the search text, compared ordinally and
            // case-sensitively. For example, "12" finds "0120" if it comes before "1200". An empty
            // search text matches the first tenant.
            var foundTenant = Tenants.Where(t => t.TenantID.Contains(tenantToSearch)).FirstOrDefault();
            if (foundTenant != null)
                SelectedTreeViewItem = foundTenant;
        }

        private void CreateNewTenant(object parameter)
        {
            // First click: switch to add mode (flag false, captions Add and Cancel) and give blank
            // tenant and year forms to type into.
            if (newTenantText)
            {
                newTenantText = !newTenantText;
                SetTenantMode(newTenantText);
                Tenant = new TenantModel();
                FinancialYear = new FinancialYearModel();
            }
            else
            {
                // Second click: the ID must be non-empty before the tenant is appended.
                if (CheckTenant.TenantIdIsEmpty(Tenant.TenantID, out string emptyErrorMessage))
                {
                    ShowErrorControl(emptyErrorMessage);
                    return;
                }
                // The new tenant is added before the checks because both checks run over the whole
                // collection, new entry included.
                Tenants.Add(Tenant);

                bool duplicatedIdsFound = CheckTenant.CheckDuplicateTenantId(Tenants, out string duplicateIdErrorMessage);
                bool spiSecurityPathIsValid = CheckTenant.CheckIfSpiSecurityFolderExists(Tenants, out string invalidPathErrorMessage);

                Errors.Clear();
                Success.Clear();

                // The duplicate message is added when CheckDuplicateTenantId returns false, so
                // true means no duplicate. A false result from the folder check likewise adds its
                // message.
                if (!duplicatedIdsFound)
                    Errors.Add(duplicateIdErrorMessage);
                if (!spiSecurityPathIsValid)
                    Errors.Add(invalidPathErrorMessage);
                if (Errors.Count > 0)
                {
                    ShowErrorControl(Errors.ToList());
                    // The tenant was appended at the end, so removing the last index takes back
                    // exactly that entry and leaves the form in add mode for corrections.
                    var lastTenantIndex = Tenants.Count - 1;
                    Tenants.RemoveAt(lastTenantIndex);
                    return;
                }
                
                // Success: back to normal mode. The tenant is kept in memory only until
                // SaveTenants writes it.
                newTenantText = !newTenantText;
                SetTenantMode(newTenantText);
            }
        }

        private void DeleteExistingTenant(object mainwindow)
        {
            // In normal mode the button deletes after a Yes/No prompt owned by the passed window.
            // In add mode it acts as Cancel.
            if (newTenantText)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show(mainwindow as System.Windows.Window,
                    Resources.Privolia_RestApi_Konfigtool_MessageBox_Tenant_Delete_InfoText,
                    Resources.Privolia_RestApi_Konfigtool_MessageBox_Tenant_Delete_Titel,
                    MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (result == MessageBoxResult.Yes)
                {
                    if (CheckTenant.TenantIdIsEmpty(Tenant.TenantID, out string emptyErrorMessage))
                    {
                        ShowErrorControl(emptyErrorMessage);
                    }

                    // Existence is tested by substring on the ID, but removal takes the selected
                    // instance by reference, and Remove returns false without change if it isn't
                    // in the list.
                    if (Tenants.Any(tenant => tenant.TenantID.Contains(Tenant.TenantID)))
                    {
                        Tenants.Remove(Tenants
                            .Where(tenant => tenant == Tenant).FirstOrDefault());
                    }
                    else
                        ShowErrorControl(Resources.Privolia_RestApi_Konfigtool_errormessage_TenantCheckExists_Invalid_Text);
                }
            }
            else
            {
                // Cancel: restore normal mode, then CancelEditing reloads the file, which drops
                // every unsaved tenant change, not just the new tenant.
                newTenantText = !newTenantText;
                SetTenantMode(newTenantText);
                CancelEditing();
            }
        }

        private void OpenTenantConfigFile()
        {
            // The current file, if any, is passed so the dialog can start there.
            FileInfo openedTenantConfigFile = null;
            if (!string.IsNullOrEmpty(OutputPath))
                openedTenantConfigFile = new FileInfo(OutputPath);

            // A true result with an empty path means nothing was chosen, and the current data
            // stays as it is.
            if (DialogOpener.OpenFileDialogHandlerTenantConfigFile(openedTenantConfigFile, out string tenantConfigFilePath, out string errorMessage))
            {
                if (string.IsNullOrEmpty(tenantConfigFilePath))
                {
                    return;
                }
                TenantConfigurationFilePath = tenantConfigFilePath;
                OutputPath = TenantConfigurationFilePath;
                // The path is stored in user settings so the constructor reopens this file next
                // time.
                Settings.Default.LastTenantConfigFilePath = OutputPath;
                Settings.Default.Save();

                // Loading replaces Tenants and LogSettings wholesale; unsaved edits to the
                // previous file are dropped.
                ReadAllDatasFromFiles(OutputPath, AvailableUsers, out var tenants, out var logModel);
                Tenants = tenants;
                LogSettings = logModel;
            }
            else
            {
                ShowErrorControl(errorMessage);
            }
        }

        private void OpenSpiConfigFolder(object parameter)
        {
            // The dialog returns a folder, and that folder must contain SPISecurity.config.
            if (DialogOpener.OpenFileDialogHandlerSpiSecurity(Tenant.SpiSecurityPathDirectoryInfo, out string spiSecurityDirPath, out string errorMessage))
            {
                if (string.IsNullOrEmpty(spiSecurityDirPath))
                {
                    return;
                }

                // Path.Combine with one argument returns it unchanged; the path is built by the
                // string concatenation.
                var spiSecurityFilePath = Path.Combine(spiSecurityDirPath + "\\SPISecurity.config");
                if (!File.Exists(spiSecurityFilePath))
                {
                    ShowErrorControl(Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_SpiSecurityNotFound + " Path: " + spiSecurityFilePath);
                    return;
                }

                // The licence path is read from the folder's SPISecurity.config, and the tenant is
                // changed only when both checks pass.
                if (!ReadSpiSecurityFileLicensePath(spiSecurityDirPath, out var localLicensePath, out var licenseErrormessage))
                {
                    ShowErrorControl(licenseErrormessage);
                    return;
                }

                Tenant.SpiSecurityPath = spiSecurityDirPath;
                Tenant.LicensePath = localLicensePath;
                // Raises PropertyChanged so the bindings show the two paths changed above.
                Tenant = Tenant;
            }
            else
                ShowErrorControl(errorMessage);
        }

        private void OpenLogPathFolder()
        {
            DirectoryInfo selectedLogDirectory = null;

            if (!string.IsNullOrEmpty(LogSettings.LogPath))
            {
                selectedLogDirectory = new DirectoryInfo(LogSettings.LogPath);
            }

            if (DialogOpener.OpenDirectory(selectedLogDirectory, out string logPath, out string errorMessage))
            {
                if (string.IsNullOrEmpty(logPath))
                {
                    return;
                }

                // Copies the current settings into a new instance with the new path, so the
                // reference-comparing setter sees a change and notifies.
                var log = new LogModel(LogSettings)
                {
                    LogPath = logPath
                };
                LogSettings = log;
            }
            else
            {
                // The resource text and the dialog's error are joined with a space; string.Format
                // receives the joined text as its format string.
                errorMessage = string.Format(Resources.Privolia_RestApi_Konfigtool_ErrorControl_CheckConfigFile_LogFolder_Error + " " + errorMessage);
                ShowErrorControl(errorMessage);
            }
        }

        private void CreateNewFinancialYear(object parameter)
        {
            if (newFinancialYearText)
            {
                // First click: add mode with a blank year; the second click commits.
                newFinancialYearText = !newFinancialYearText;
                SetFinancialYearMode(newFinancialYearText);
                FinancialYear = new FinancialYearModel();
                // Proposes the next ID from the last year in list order, not the largest one. For
                // example, a last ID of "2023" gives "2024". A non-numeric last ID leaves the new
                // ID empty.
                if (Tenant.FinancialYears.Count > 0)
                {
                    if (int.TryParse(Tenant.FinancialYears.Last().FinancialYearID,
                        out var lastFinancialYearIdValue))
                    {
                        FinancialYear.FinancialYearID = (lastFinancialYearIdValue + 1).ToString();
                        // A copy with the proposed ID is assigned so the form gets a fresh
                        // instance.
                        var newFinancialYear = new FinancialYearModel(FinancialYear);
                        FinancialYear = newFinancialYear;
                    }
                }
            }
            else
            {
                // With no ID entered, or captions still in normal mode, the form is set to add
                // mode and nothing is added.
                if (string.IsNullOrEmpty(FinancialYear.FinancialYearID) ||
                    FinancialYearAddButtonText == Resources.Privolia_RestApi_Konfigtool_NewFinancialYear)
                {
                    newFinancialYearText = false;
                    SetFinancialYearMode(newFinancialYearText);
                    return;
                }

                if (CheckTenant.FinancialYearIdIsEmpty(FinancialYear.FinancialYearID, out string emptyErrorMessage))
                {
                    ShowErrorControl(emptyErrorMessage);
                    return;
                }
                // Appended first because the duplicate check scans all tenants' years, this one
                // included.
                Tenant.FinancialYears.Add(FinancialYear);

                // Here a true result means no duplicate, and the year stays. A false result
                // removes it again, and its index is the last one because it was just appended.
                if (CheckTenant.CheckFinancialYearIdDuplication(Tenants,
                    out var duplicateFinancialYearMessage))
                {
                    newFinancialYearText = !newFinancialYearText;
                    SetFinancialYearMode(newFinancialYearText);
                }
                else
                {
                    var lastFinancialYearIndex = Tenant.FinancialYears.Count - 1;
                    Tenant.FinancialYears.RemoveAt(lastFinancialYearIndex);
                    ShowErrorControl(duplicateFinancialYearMessage);
                }
            }
        }

        private void DeleteExistingFinancialYear(object mainwindow)
        {
            // Normal mode: ask for confirmation and delete. If the caption already reads Cancel,
            // only reset the form.
            if (newFinancialYearText)
            {
                if (DeleteFinancalYearText != Resources.Privolia_RestApi_Konfigtool_Cancel)
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show(mainwindow as System.Windows.Window, 
                        Resources.Privolia_RestApi_Konfigtool_MessageBox_Financialyear_Delete_InfoText,
                        Resources.Privolia_RestApi_Konfigtool_MessageBox_FinancialYear_Delet_Titel,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning);

                    if (result == MessageBoxResult.Yes)
                    {
                        string financialYearId = FinancialYear.FinancialYearID;

                        if (CheckTenant.FinancialYearIdIsEmpty(financialYearId, out string emptyErrorMessage))
                        {
                            ShowErrorControl(emptyErrorMessage);
                            return;
                        }

                        // The ID is checked across all tenants, but the year is removed from the
                        // current tenant's list by reference.
                        if (CheckTenant.CheckIfFinancialYearExists(Tenants, financialYearId, out string foundErrormessage))
                        {
                            Tenants.Where(tenant => tenant == Tenant)
                                .FirstOrDefault().FinancialYears
                                .Remove(Tenants
                                    .Where(tenant => tenant == Tenant)
                                    .FirstOrDefault().FinancialYears
                                    .Where(financialyear => financialyear == FinancialYear)
                                    .FirstOrDefault());

                        }
                        else
                            ShowErrorControl(foundErrormessage);
                    }
                }
                else
                {
                    // Resets the captions and gives a blank year form.
                    newFinancialYearText = true;
                    SetFinancialYearMode(newFinancialYearText);
                    FinancialYear = new FinancialYearModel();
                }
            }
            else
            {
                // Abbruch
                newFinancialYearText = true;
                SetFinancialYearMode(newFinancialYearText);
                FinancialYear = new FinancialYearModel();
            }
        }

        private void OpenMandantPath(object parameter)
        {
            // The dialog starts in the year's current finance data folder; an empty result with
            // true changes nothing.
            if (DialogOpener.OpenDirectory(FinancialYear.FinanceDataFilesystemLocationDirectoryInfo, out string mandantPath, out string errorMessage))
            {
                if (string.IsNullOrEmpty(mandantPath))
                {
                    return;
                }
                FinancialYear.FinanceDataFilesystemLocation = mandantPath;
                // Re-raises PropertyChanged after the path was changed in place.
                FinancialYear = FinancialYear;
            }
            else
            {
                errorMessage = string.Format(Resources.Privolia_RestApi_Konfigtool_Errorcontrol_MandantPath_Error + " " + errorMessage);
                ShowErrorControl(errorMessage);
            }
        }

        private void OpenLicensePath(object parameter)
        {
            // Picks the licence file for the current tenant, starting in its current licence
            // folder.
            if (DialogOpener.OpenFileDialogHandlerLicense(Tenant.LicensePathDirectoryInfo, out string licensePath, out string errorMessage))
            {
                if (string.IsNullOrEmpty(licensePath))
                {
                    return;
                }
                Tenant.LicensePath = licensePath;
                // Re-raises PropertyChanged so the new licence path shows in the form.
                Tenant = Tenant;
            }
            else
            {
                errorMessage = string.Format(Resources.Privolia_RestApi_Konfigtool_ErrorControl_CheckConfigFile_LicenseFile_Error + " " + errorMessage);
                ShowErrorControl(errorMessage);
            }
        }

        private void CheckConfigFile(object parameter)
        {
            // Errors is always replaced by the full list from this run, even when it is empty.
            // Then exactly one panel is shown: success or error.
            var success = CheckTenant.RunAllChecks(Tenants, LogSettings, out List<string> allErrorMessages);
            Errors.Clear();
            Errors = new ObservableCollection<string>(allErrorMessages);

            if (success)
            {
                Success.Clear();
                Success.Add(Resources.Privolia_RestApi_Konfigtool_SuccessControl_Text_CheckConfigFile);
                SuccessControlVisibility = Visibility.Visible;
            }
            else
                ErrorControlVisibility = Visibility.Visible;
        }

        private void SaveTenants()
        {
            // Without an open file there is nowhere to write, so saving does nothing.
            if (string.IsNullOrEmpty(OutputPath))
                return;

            foreach (var tenant in Tenants)
            {
                // The first invalid tenant stops the save and shows its messages. Nothing is
                // written in that case.
                if (!CheckTenant.IsTenantModelValid(tenant, out var messages))
                {
                    ShowErrorControl(messages);
                    return;
                }
            }

            // Errors from writing are shown inside WriteAllDatasToFiles; here only the success
            // message is added.
            if (WriteAllDatasToFiles(Tenants))
            {
                Success.Clear();
                Success.Add(Resources.Privolia_RestApi_Konfigtool_SuccessControl_Text_Speichern);
                SuccessControlVisibility = Visibility.Visible;
            }
        }

        private void CancelEditing()
        {
            // rolls back all tenant configurations of the current loaded config
            ReadAllDatasFromFiles(OutputPath, AvailableUsers, out var rolledBackTenants, out var rolledBackLog);
            Tenants = rolledBackTenants;
            Tenant = new TenantModel();
            FinancialYear = new FinancialYearModel();
            // Set through the field, so no PropertyChanged is raised for the selection.
            selectedTreeViewItem = Tenants.FirstOrDefault();
        }

        private void CloseErrorControl()
        {
            ErrorControlVisibility = Visibility.Collapsed;
        }

        private void CloseSuccessControl()
        {
            SuccessControlVisibility = Visibility.Collapsed;
        }

        private void OpenSalaryPath(object parameter)
        {
            if (DialogOpener.OpenDirectory(FinancialYear.SalaryDataFilesystemLocationDirectoryInfo, out string salaryPath, out string errorMessage))
            {
                if (string.IsNullOrEmpty(salaryPath))
                {
                    return;
                }
                FinancialYear.SalaryDataFilesystemLocation = salaryPath;
                FinancialYear = FinancialYear;
            }
            else
                ShowErrorControl(errorMessage);
        }


        /// <summary>
        /// Returns true on every path; when the config read fails, tenantsCollection stays empty
        /// and the SPISecurity and appsettings steps are skipped.
        /// </summary>
        private bool ReadAllDatasFromFiles(string configFilePath, IReadOnlyList<string> availableUsers, out ObservableCollection<TenantModel> tenantsCollection, out LogModel logSettings)
        {
            tenantsCollection = new ObservableCollection<TenantModel>();
            //1 Deserialize
            if (new ConfigDataAccess().ReadTenantConfiguration(configFilePath, availableUsers, out var tenants, out logSettings))
            {
                var spiSecurityDataSerializer =
                    new SPISecuritySerializer();
            
                #region Read local SPISecurity & Licensedata
                // Each tenant's LicensePath is replaced by the licence source in its own
                // SPISecurity.config. The first failure with a message shows it and stops the
                // loop, so later tenants keep the values from the config. A failure with an empty
                // message is skipped silently.
                foreach (var tenant in tenants)
                {
                    var suceeded = spiSecurityDataSerializer.Deserialize(tenant.SpiSecurityPath, out var spiSecurityData, out string errorMessage);
                    if (suceeded)
                    {
                        tenant.LicensePath = spiSecurityData.LicenceSource.Value;
                    }
                    else if (!suceeded && errorMessage != string.Empty)
                    {
                        ShowErrorControl(errorMessage);
                        break;
                    }
                }
                #endregion

                #region Read Log Level such as in appsettings file
                AppSettingsSerializer appSettingsSerializer = new AppSettingsSerializer();
                bool success = appSettingsSerializer.ReadAppSettings(configFilePath, out var appSettingsData, out var error);
                if (success)
                {
                    // SeriLogActivated becomes true only when the appsettings minimum level is not
                    // the OFF value and the telemetry flag reads "true". It is never set false
                    // here, so otherwise it keeps the value read from the config. For example,
                    // "information" with "true" sets it; "off" leaves it.
                    if (LogModel.LogLevelLowerCase.TryGetValue(LogModel.Loglevel.OFF, out string defaultLogLvlLowerCase)
                        && appSettingsData.Serilog.MinimumLevel != defaultLogLvlLowerCase
                        && appSettingsData.WebApiOptions.IsApplicationInsightsTelemetryEnabled == Boolean.TrueString.ToLower())
                    {
                        logSettings.SeriLogActivated = true;
                    }
                }
                else
                {
                    ShowErrorControl(error);
                }
                #endregion
                tenantsCollection = new ObservableCollection<TenantModel>(tenants);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Writes in a fixed order: checks, SPISecurity licence sources, log4net level,
        /// appsettings, then the tenant config. Each step that fails with a message shows it and
        /// returns false before later steps run.
        /// </summary>
        private bool WriteAllDatasToFiles(ObservableCollection<TenantModel> tenantModels)
        {
            SPISecuritySerializer spiSecurityDataSerializer = new SPISecuritySerializer();
            Sage50LoggerSerializer logger = new Sage50LoggerSerializer();
            AppSettingsSerializer appSettingsSerializer = new AppSettingsSerializer();
            try
            {
                // With no tenants, the checks, SPISecurity and log4net steps are skipped, but the
                // appsettings and tenant config are still written.
                if (tenantModels.Count > 0)
                {
                    if (!CheckTenant.RunAllChecks(tenantModels, LogSettings, out var errormessages))
                    {
                        ShowErrorControl(errormessages);
                        return false;
                    }

                    #region SPI Security Data
                    foreach (var tenant in tenantModels)
                    {
                        if (!string.IsNullOrEmpty(tenant.SpiSecurityPath))
                        {
                            bool suceeded =
                                spiSecurityDataSerializer.Deserialize(tenant.SpiSecurityPath,
                                    out var spiSecurityData, out string errormsg);
                            if (suceeded)
                            {
                                // A SPISecurity.config is rewritten only when the tenant's licence
                                // path is set and differs from the one in the file.
                                if (!string.IsNullOrEmpty(tenant.LicensePath))
                                {
                                    if (spiSecurityData.LicenceSource.Value != tenant.LicensePath)
                                    {
                                        spiSecurityData.LicenceSource.Value = tenant.LicensePath;
                                        bool successful = spiSecurityDataSerializer.Serialize(spiSecurityData, tenant.SpiSecurityPath, out var errorMessage);
                                        if (!successful)
                                        {
                                            ShowErrorControl(errorMessage);
                                            return false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (errormsg != string.Empty && !suceeded)
                                {
                                    ShowErrorControl(errormsg);
                                    return false;
                                }
                            }

                        }
                    }
                    #endregion

                    #region Update Loglevel
                    // The log4net settings are read from and written to OutputPath.
                    bool readsucceed = logger.Deserialize(OutputPath, out var loggerData, out var error);
                    if (readsucceed)
                    {
                        if (LogModel.LogLevelUpperCase.TryGetValue(LogSettings.CurrentLogLevel, out var loglvl))
                        {
                            // Level and file pattern are rewritten only when the level changes, so
                            // changing LogPath alone does not update this file.
                            if (loggerData.log4net.root.level.value != loglvl)
                            {
                                loggerData.log4net.root.level.value = loglvl;
                                // The log file pattern goes into the LogPath folder itself. For
                                // example, "D:\Logs\Api" gives "D:\Logs\Api\sage50RestApi-...".
                                loggerData.log4net.appender.file.value = System.IO.Path.Combine(LogSettings.LogPath,
                                                                         "sage50RestApi-%property{ProcessName}-%property{UserName}.log");
                                bool success = logger.Serialize(loggerData, OutputPath, out string errorMessage);
                                // A failed write with an empty message is ignored, and the save
                                // goes on to the next step.
                                if (!success)
                                {
                                    if (errorMessage != string.Empty)
                                    {
                                        ShowErrorControl(errorMessage);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (error != string.Empty && !readsucceed)
                        {
                            ShowErrorControl(error);
                            return false;
                        }
                    }
                    #endregion
                }

                #region AppSettings
                bool readSuccessful = appSettingsSerializer.ReadAppSettings(OutputPath, out var appSettingsData, out var errorReadingAppSettings);
                // The flag is kept as the lower-case text "true" or "false", the same form
                // ReadAllDatasFromFiles compares with.
                string isAppInsightsEnabled = "false";
                if (LogSettings.SeriLogActivated == true)
                {
                    isAppInsightsEnabled = "true";
                }
                if (readSuccessful)
                {
                    var lvl = LogSettings.CurrentLogLevel;
                    bool lvlFound = LogModel.LogLevelLowerCase.TryGetValue(lvl, out string lvlLowerCase);
                    // if applLogLvl is different from the one used by the log module
                    // or appInsights is activated in appsettings but deactivated in log module, 
                    // then changes are written to central log file
                    if ((lvlFound && appSettingsData.Serilog.MinimumLevel != lvlLowerCase) || (appSettingsData.WebApiOptions.IsApplicationInsightsTelemetryEnabled != isAppInsightsEnabled))
                    {
                        appSettingsData.Serilog.MinimumLevel = lvlLowerCase;
                        appSettingsData.WebApiOptions.IsApplicationInsightsTelemetryEnabled = isAppInsightsEnabled;

                        bool successful = appSettingsSerializer.WriteAppSettings(appSettingsData, OutputPath, out var errorMessage);
                        if (!successful)
                        {
                            if (errorMessage != string.Empty)
                            {
                                ShowErrorControl(errorMessage);
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    if (errorReadingAppSettings != string.Empty && !readSuccessful)
                    {
                        ShowErrorControl(errorReadingAppSettings);
                        return false;
                    }
                }
                #endregion
            }
            catch
            {
                ShowErrorControl(Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_WriteAllData);
                return false;
            }

            #region Global TenantConfiguration
            try
            {
                IConfigDataAccess configdataaccess =
                    new ConfigDataAccess();
                // Writes the Tenants property rather than the tenantModels parameter; SaveTenants,
                // the only caller, passes Tenants, so both hold the same list.
                bool success = configdataaccess.WriteTenantConfiguration(OutputPath, Tenants.ToList(), LogSettings);
                // A failed write shows the error and returns false, so SaveTenants reports no
                // success.
                if (!success)
                {
                    ShowErrorControl(Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_WriteAllData);
                    return false;
                }
            }
            catch
            {
                ShowErrorControl(Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_WriteAllData);
                return false;
            }
            #endregion
            return true;
        }

        #endregion
        #region Helpers
        private void ShowErrorControl(string errorMessage)
        {
            // Wraps one message in a list so both overloads go through the same path.
            var errorMessages = new List<string>() { errorMessage };
            ShowErrorControl(errorMessages);
        }

        private void ShowErrorControl(List<string> errorMessages)
        {
            // A null list changes nothing: Errors and the panel stay as they were.
            if (errorMessages == null)
                return;
            var errorMessageCollection = new ObservableCollection<string>(errorMessages);
            Errors.Clear();
            // Replaces the collection rather than filling it, so the old messages are dropped and
            // the view is notified through the Errors setter.
            Errors = errorMessageCollection;
            ErrorControlVisibility = Visibility.Visible;
        }


        /// <summary>
        /// The first parameter is the folder that holds SPISecurity.config. A
        /// failure with an empty message counts as success, and the licence path is then read from
        /// spiSecurityData.
        /// </summary>
        private bool ReadSpiSecurityFileLicensePath(string spiSecurityFolderPath, out string licenscePath, out string errormessageLicensePath)
        {
            // Both outputs get defaults first so they are set on every return path.
            errormessageLicensePath = string.Empty;
            licenscePath = string.Empty;
            SPISecuritySerializer spiSecuritySerializer = new SPISecuritySerializer();
            bool success = spiSecuritySerializer.Deserialize(spiSecurityFolderPath, out var spiSecurityData, out string errorMessage);
            if (!success && errorMessage != string.Empty)
            {
                errormessageLicensePath = errorMessage;
                return false;
            }
            licenscePath = spiSecurityData.LicenceSource.Value;
            return true;
        }
        /// <summary>
        /// true sets the normal captions (New and Delete), false the add captions (Add and Cancel).
        /// The delete command's predicate reads the Cancel caption as "add mode".
        /// </summary>
        private void SetFinancialYearMode(bool isEditingMode)
        {
            FinancialYearAddButtonText = isEditingMode ? Resources.Privolia_RestApi_Konfigtool_NewFinancialYear : Resources.Privolia_RestApi_Konfigtool_AddFinancialyear;
            DeleteFinancalYearText = isEditingMode ? Resources.Privolia_RestApi_Konfigtool_DeleteFinancialyear : Resources.Privolia_RestApi_Konfigtool_Cancel;
        }

        /// <summary>
        /// Same caption switch for tenants; DeleteExistingTenant depends on the Cancel caption to
        /// stay enabled while a new tenant has no ID yet.
        /// </summary>
        private void SetTenantMode(bool isEditingMode)
        {
            TenantAddButtonText = isEditingMode ? Resources.Privolia_RestApi_Konfigtool_NewTenant : Resources.Privolia_RestApi_Konfigtool_AddTenant;
            DeleteTenantText = isEditingMode ? Resources.Privolia_RestApi_Konfigtool_DeleteTenant : Resources.Privolia_RestApi_Konfigtool_Cancel;
        }
        #endregion
    }
}
