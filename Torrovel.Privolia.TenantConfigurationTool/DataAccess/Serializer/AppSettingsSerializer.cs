/*
 * Reads and writes the appsettings.json that sits in the same folder as a given file, mapping it
 * to and from AppSettingsData through Newtonsoft.Json. Callers pass the path of any existing file
 * in that folder. Both methods replace the file name with appsettings.json and need that file to
 * exist already. They report failure as a bool plus a resource error text instead of throwing.
 * ReadAppSettings fills an object that can be edited and then passed to WriteAppSettings, which
 * replaces the file with indented JSON.
 */
using Newtonsoft.Json;
using System.IO;

namespace Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer
{
    /// <summary>
    /// Each property maps to a top-level JSON section of the same name, matched without regard to
    /// case when reading. Sections missing from the file stay null. Keys these classes don't
    /// declare are not carried into the text that WriteAppSettings produces.
    /// </summary>
    public class AppSettingsData
    {
        public Sage50configuration Sage50Configuration { get; set; }
        public Cytarelid Cytarelid { get; set; }
        public Logging Logging { get; set; }
        public Serilog Serilog { get; set; }
        public Webapioptions WebApiOptions { get; set; }
        public Applicationinsights ApplicationInsights { get; set; }
        public Installationoptions InstallationOptions { get; set; }
    }

    public class Sage50configuration
    {
        public string DatabaseVersion { get; set; }
        public string MandantConfigFileName { get; set; }
    }

    public class Cytarelid
    {
        public string Instance { get; set; }
        public string Domain { get; set; }
        public string SwaggerClientId { get; set; }
        public string Audience { get; set; }
        public string TenantId { get; set; }
    }

    public class Logging
    {
        public bool IncludeScopes { get; set; }
        public Loglevel LogLevel { get; set; }

    }

    public class Serilog
    {
        public string[] Using { get; set; }
        public string MinimumLevel { get; set; }
        public string[] Enrich { get; set; }
        public Properties Properties { get; set; }
        public Writeto[] WriteTo { get; set; }
    }

    public class Properties
    {
        public string Application { get; set; }
    }

    public class Writeto
    {
        public string Name { get; set; }
        public Args Args { get; set; }
    }

    public class Args
    {
        public string restrictedToMinimumLevel { get; set; }
        public string telemetryConverter { get; set; }
    }

    public class Webapioptions
    {
        /// <summary>
        /// These switches are typed as strings, so checking for true or false is left to whoever
        /// reads them.
        /// </summary>
        public string IsSwaggerEnabled { get; set; }
        public string IsApplicationInsightsTelemetryEnabled { get; set; }
        public string IsFinanceEnabled { get; set; }
        public string IsOperationsEnabled { get; set; }
        public string IsPayrollEnabled { get; set; }
    }

    public class Applicationinsights
    {
        public string InstrumentationKey { get; set; }
    }

    public class Installationoptions
    {
        public string webServerIsHttpSys { get; set; }
        public string serverRunningAsWindowsService { get; set; }
    }


    public class AppSettingsSerializer
    {
        /// <summary>
        /// Only the folder of the path given to either method is used; the file read or written is
        /// this name inside that folder.
        /// </summary>
        private static readonly string appSettingsFileName = "appsettings.json";

        public bool ReadAppSettings(string appSettingsPath, out AppSettingsData appSettings, out string errormessage)
        {
            errormessage = string.Empty;
            appSettings = new AppSettingsData();

            // A null, empty or missing path returns false and leaves errormessage empty, unlike
            // the other failure paths below.
            if (!string.IsNullOrEmpty(appSettingsPath) && File.Exists(appSettingsPath))
            {
                // For example, a path ending in Api\Service.dll resolves to Api\appsettings.json.
                string appSettingsFile = Path.Combine(Path.GetDirectoryName(appSettingsPath), appSettingsFileName);

                if (!File.Exists(appSettingsFile))
                {
                    errormessage = global::Torrovel.Privolia.TenantConfigurationTool.Properties.Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_ReadAppSettings_Error;
                    return false;
                }
                try
                {
                    string jsonString = File.ReadAllText(appSettingsFile);
                    // Any read or parse error goes to the catch below and becomes false with the
                    // resource text, without the path.
                    appSettings = JsonConvert.DeserializeObject<AppSettingsData>(jsonString);
                    return true;
                }
                catch
                {
                    errormessage = global::Torrovel.Privolia.TenantConfigurationTool.Properties.Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_ReadAppSettings_Error;
                    return false;
                }
            }
            return false;
        }

        public bool WriteAppSettings(AppSettingsData appSettings, string appSettingsPath, out string errormessage)
        {
            errormessage = string.Empty;

            if (!string.IsNullOrEmpty(appSettingsPath) && File.Exists(appSettingsPath))
            {
                string appSettingsFile = Path.Combine(Path.GetDirectoryName(appSettingsPath), appSettingsFileName);

                // A missing appsettings.json is not created, because writing only replaces an
                // existing file. The error text here carries the resolved path.
                if (appSettings == null || !File.Exists(appSettingsFile))
                {
                    errormessage = global::Torrovel.Privolia.TenantConfigurationTool.Properties.Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_WriteAppSettings_Error + " Path: " + appSettingsFile;
                    return false;
                }
                try
                {
                    // Null properties are written as JSON null, which is Newtonsoft's default, and
                    // this text replaces the whole file.
                    string jsonString = JsonConvert.SerializeObject(appSettings, Formatting.Indented);
                    File.WriteAllText(appSettingsFile, jsonString);
                    return true;
                }
                catch
                {
                    errormessage = global::Torrovel.Privolia.TenantConfigurationTool.Properties.Resources.Privolia_RestApi_Konfigtool_ErrorControl_Text_WriteAppSettings_Error;
                    return false;
                }
            }
            return false;
        }


    }
}
