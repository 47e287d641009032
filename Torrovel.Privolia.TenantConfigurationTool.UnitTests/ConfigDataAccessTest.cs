/*
 * Reads the MandateConfiguration.xml test resources through ConfigDataAccess and passes the mapped
 * tenants and log settings to the CheckTenant checks. It also writes a read configuration back,
 * and exercises the TenantModel copy constructor and AppSettingsSerializer. The resource paths are
 * relative, so they resolve against the test run's working directory and break if that directory
 * moves. Each test that reads a resource also asserts that the file exists.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.TenantConfigurationTool.DataAccess;
using Torrovel.Privolia.TenantConfigurationTool.DataAccess.Serializer;
using Torrovel.Privolia.TenantConfigurationTool.Model;

namespace Torrovel.Privolia.TenantConfigurationTool.UnitTests
{
    /// <summary>
    /// Test-Collection for the Configuartion-Class that prepares the models for FE-UI
    /// </summary>
    [TestClass]
    public class ConfigDataAccessTest
    {
        [TestMethod]
        [DataRow(@"..\..\..\..\Torrovel.Privolia.TenantConfigurationTool.UnitTests\TestResources", "MandateConfiguration.xml", EditMode.ONLINEMODE)]
        [DataRow(@"..\..\..\..\Torrovel.Privolia.TenantConfigurationTool.UnitTests\TestResources_WithoutLic-File", "MandateConfiguration.xml", EditMode.ONLINEMODE)]
        public void ReadTenantConfiguration_TenantConfigurationFilePathExists_ReturnsBoolean(string configFilePath, string configFilename, EditMode editMode)
        {
            // Arrange
            var filePath = System.IO.Path.Combine(configFilePath, configFilename);
            var availableUsers = new List<string>() { "SP$03", "SURE$01", "SURE$002", "SURE$003" };

            // Act
            var result = System.IO.File.Exists(filePath);
            // ReadTenantConfiguration skips reading only for a null or empty path. Its result is
            // discarded here, and the outcome is judged from the mapped tenants, whose first entry
            // must exist or the index throws.
            _ = new ConfigDataAccess().ReadTenantConfiguration(filePath, availableUsers, out var mappedTenants, out _);

            // Assert
            Assert.IsTrue(result);
            // Only the first mapped tenant's EditMode is compared. The mapper sets no mode, so a
            // tenant read from a file is in the default online mode.
            Assert.AreEqual(mappedTenants[0].EditMode, editMode);
        }

        [TestMethod]
        [DataRow(@"..\..\..\..\Torrovel.Privolia.TenantConfigurationTool.UnitTests\TestResources_WithoutLic-File", "MandateConfiguration.xml")]
        public void CheckLicensePathsExist_LicensePathDontExist_ReturnsBoolean(string configFilePath, string configFilename)
        {
            // Arrange
            var filePath = System.IO.Path.Combine(configFilePath, configFilename);
            var availableUsers = new List<string>() { "SP$03", "SURE$01", "SURE$002", "SURE$003" };

            // Act
            var result = System.IO.File.Exists(filePath);
            _ = new ConfigDataAccess().ReadTenantConfiguration(filePath, availableUsers, out var mappedTenants, out _);

            // CheckIfLicensePathsCanExist sets its message only when some tenant has a license
            // path but no SPI security path. The resource without the license file must contain
            // such a tenant for the assertion below to hold.
            _ = CheckTenant.CheckIfLicensePathsCanExist(mappedTenants, out var errorMessageLicensePathsCanExist);

            // Assert
            Assert.IsTrue(result);
            Assert.IsTrue(!string.IsNullOrEmpty(errorMessageLicensePathsCanExist));
        }

        [TestMethod]
        [DataRow(@"..\..\..\..\Torrovel.Privolia.TenantConfigurationTool.UnitTests\TestResources", "MandateConfiguration.xml")]
        public void CheckLogPathsExist_LogPathDoNotExist_ReturnsBoolean(string configFilePath, string configFilename)
        {
            // Arrange
            var filePath = System.IO.Path.Combine(configFilePath, configFilename);
            var availableUsers = new List<string>() { "SP$03", "SURE$01", "SURE$002", "SURE$003" };

            // Act
            var result = System.IO.File.Exists(filePath);
            _ = new ConfigDataAccess().ReadTenantConfiguration(filePath, availableUsers, out _, out var logModel);

            // CheckIfLogFolderExists sets its message whenever Directory.Exists fails for the log
            // path. This passes only while the path read from the resource does not exist on the
            // machine running the test; an empty path also counts as missing.
            _ = CheckTenant.CheckIfLogFolderExists(logModel, out var errorMessage);

            // Assert
            Assert.IsTrue(result);
            Assert.IsTrue(!string.IsNullOrEmpty(errorMessage));
        }

        /// <summary>
        /// The first financial year read has the expected ID and passes the check.
        /// </summary>
        [TestMethod]
        [DataRow(@"..\..\..\..\Torrovel.Privolia.TenantConfigurationTool.UnitTests\TestResources", "MandateConfiguration.xml", "NoteBoard-2021")]
        public void IsFinancialYearModelValid_FinancialyearNotNull(string configFilePath, string configFilename, string financialYearId)
        {
            var filePath = System.IO.Path.Combine(configFilePath, configFilename);

            var result = System.IO.File.Exists(filePath);

            // Only SP$03 is offered as an available user; the financial year check below looks
            // only at the year's ID.
            var availableUsers = new List<string>() { "SP$03" };

            _ = new ConfigDataAccess().ReadTenantConfiguration(filePath, availableUsers, out var mappedtenants, out _);

            // Indexes the first tenant and its first financial year, so the resource must hold at
            // least one of each.
            var isValid = CheckTenant.IsFinancialYearModelValid(mappedtenants[0].FinancialYears[0], out var errorMessagesFinancialYearModel);

            Assert.IsTrue(result);
            // IsFinancialYearModelValid adds messages only for an empty ID, so the year read with
            // the expected ID is valid and has none.
            Assert.IsTrue(isValid && errorMessagesFinancialYearModel.Count == 0);
            Assert.AreEqual(financialYearId, mappedtenants[0].FinancialYears[0].FinancialYearID);
        }

        [TestMethod]
        [DataRow(@"..\..\..\..\Torrovel.Privolia.TenantConfigurationTool.UnitTests\TestResources", "MandateConfiguration.xml", "01", "SP$01", false)]
        public void WriteTenantConfiguration_CheckValidationToWriteConfigfile(string configFilePath, string configFilename, string tenantID, string tenantUser, bool configChanged)
        {
            var filePath = System.IO.Path.Combine(configFilePath, configFilename);

            var result = System.IO.File.Exists(filePath);

            var availableUsers = new List<string>() { "SP$01" };

            _ = new ConfigDataAccess().ReadTenantConfiguration(filePath, availableUsers, out var mappedtenants, out var logSettings);

            // Replaces the first read user with the name offered as the only available user; the
            // tenant must have at least one user or the index throws.
            mappedtenants[0].Users[0] = tenantUser;

            // The resource's own path is passed, so its folder and file name go to the factory as
            // the write target. Both guards in WriteTenantConfiguration pass for an existing file,
            // so the expected false comes from the factory's WriteConfigurationFile result.
            var newResult = new ConfigDataAccess().WriteTenantConfiguration(filePath, mappedtenants, logSettings);

            Assert.IsTrue(result);
            Assert.AreEqual(newResult, configChanged);
        }

        [TestMethod]
        public void TenantModelCopy_KeepsUsersAndOwnFinancialYears()
        {
            var tenant = new TenantModel { TenantID = "01" };
            tenant.AllowedUsers.Add(new CheckedUser(true, "SP$01"));
            tenant.FinancialYears.Add(new FinancialYearModel { FinancialYearID = "2021" });

            // Clearing the copy's financial years must leave the original's single year, so the
            // copy needs its own collection. The copy's allowed users must hold exactly one entry
            // named SP$01, since Single throws for none or more than one.
            var copy = new TenantModel(tenant);
            copy.FinancialYears.Clear();

            Assert.AreEqual("SP$01", copy.AllowedUsers.Single().Name);
            Assert.AreEqual(1, tenant.FinancialYears.Count);
        }

        [TestMethod]
        public void WriteAppSettings_NullSettings_KeepsFile()
        {
            // A fresh temp folder holds a minimal config file and an appsettings.json of "{}", so
            // any rewrite of the settings would change that text.
            var folder = Directory.CreateTempSubdirectory().FullName;
            var configFile = System.IO.Path.Combine(folder, "TenantConfiguration.xml");
            var appSettingsFile = System.IO.Path.Combine(folder, "appsettings.json");
            System.IO.File.WriteAllText(configFile, "<TenantConfiguration />");
            System.IO.File.WriteAllText(appSettingsFile, "{}");

            // With null settings the write must report false and leave the appsettings.json beside
            // the config file unchanged.
            var written = new AppSettingsSerializer().WriteAppSettings(null, configFile, out _);

            Assert.IsFalse(written);
            Assert.AreEqual("{}", System.IO.File.ReadAllText(appSettingsFile));
            // Cleanup runs only if both assertions pass; a failed Assert throws and leaves the
            // temp folder behind.
            Directory.Delete(folder, true);
        }
    }
}
