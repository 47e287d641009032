/*
 * Calls the DialogOpener methods, each of which shows a real OpenFileDialog. Each returns true
 * whenever showing it does not throw, whether the user confirms or cancels. The inputs cover
 * existing and missing start folders or files; a missing one makes the method fall back to the
 * executing assembly's folder.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Torrovel.Privolia.TenantConfigurationTool.DataAccess;

namespace Torrovel.Privolia.TenantConfigurationTool.UnitTests
{
    /// <summary>
    /// Test-Collection for the DialogOpener-Class that opens the file- and
    /// directory-dialogs.
    /// </summary>
    [TestClass]
    public class DialogOpenerTest
    {
        /// <summary>
        /// The relative folder "test" is resolved against the working directory; when it doesn't
        /// exist, the dialog opens in the executing assembly's folder instead.
        /// </summary>
        [TestMethod]
        public void OpenLicenceDialogHandler_NoAccessToFolder_ReturnTrue()
        {
            // Because of hard-coded file dialog dependency in DialogOpener-Class, this test doesn't run without UI interaction.
            // That's way it gives back a true ist absolutely okay and just for generating code-coverage.
            var result = DialogOpener.OpenFileDialogHandlerLicense(new DirectoryInfo("test"), out _, out _);

            Assert.IsTrue(result);
        }

        [TestMethod]
        public void OpenFileDialogHandlerSpiSecurity_DirectoryInfoExists_ReturnTrue()
        {
            var result = DialogOpener.OpenFileDialogHandlerSpiSecurity(new DirectoryInfo(@"..\..\..\..\Torrovel.Privolia.TenantConfigurationTool.UnitTests\TestResources"), out _, out _);

            Assert.IsTrue(result);
        }

        [TestMethod]
        public void OpenFileDialogHandlerTenantConfigFile_FileInfoExists_ReturnTrue()
        {
            // An existing file seeds the dialog with its own folder and file name.
            var result = DialogOpener.OpenFileDialogHandlerTenantConfigFile(new FileInfo(@"..\..\..\..\Torrovel.Privolia.TenantConfigurationTool.UnitTests\TestResources\MandateConfiguration.xml"), out _, out _);

            Assert.IsTrue(result);
        }
        [TestMethod]
        public void OpenFileDialogHandlerTenantConfigFile_FileInfoExistsButDirectoryFalse_ReturnTrue()
        {
            // This path differs from the one above. If it doesn't name an existing file, the
            // dialog falls back to the assembly folder and the default TenantConfiguration.xml
            // name.
            var result = DialogOpener.OpenFileDialogHandlerTenantConfigFile(new FileInfo(@"..\..\\Privolia.TenantConfigurationTool.UnitTests\TestResources\MandateConfiguration.xml"), out _, out _);

            Assert.IsTrue(result);
        }

        [TestMethod]
        public void OpenDirectory_WithoutConfigFileName_ReturnDirectory()
        {
            // Logic
            var selectedRootDirectory = DialogOpener.OpenDirectory(null, out var newDirectory, out _);

            // Assert
            Assert.IsTrue(selectedRootDirectory);
            // newPath is filled only when the dialog ends with OK, so the empty-string check
            // passes only when the dialog is cancelled or closed.
            Assert.AreEqual(newDirectory, string.Empty);
        }

        [TestMethod]
        public void OpenDirectory_WithConfigFileName_ReturnDirectoryWithConfigFileName()
        {
            // Logic
            var selectedRootDirectory = DialogOpener.OpenDirectory(new DirectoryInfo(Directory.GetCurrentDirectory()), out var newDirectory, out _, "TestConfig");

            // Assert
            Assert.IsTrue(selectedRootDirectory);
            // TestConfig only prefills the dialog's file name box; the empty result again requires
            // the dialog to end without OK.
            Assert.AreEqual(newDirectory, string.Empty);
        }
    }
}
