using Microsoft.VisualStudio.TestTools.UnitTesting;
using Torrovel.Privolia.TenantConfigurationTool.DataAccess;
using Torrovel.Privolia.TenantConfigurationTool.Model;
using System.Collections.ObjectModel;

namespace Torrovel.Privolia.TenantConfigurationTool.UnitTests
{
    /// <summary>
    /// Test-Collection for the Check-Class that contains various
    /// plausibility checks on tenant objects.
    /// </summary>
    [TestClass]
    public class CheckTenantTest
    {
        /// <summary>
        /// Each row runs the same check with and without an existing ID list; the list is built but
        /// IsTenantModelValid never receives it, so only the tenant ID itself decides the outcome.
        /// CheckTenant has no length or digit rule for tenant IDs; an empty or missing ID is the
        /// invalid one.
        /// </summary>
        [TestMethod]
        [DataRow("01", new[] { "01" }, true)] // Change tenant ID to valid id, that hasn't been used before.
        [DataRow("", new[] { "01" }, false)] // Change tenant ID to invalid id, that is empty.
        [DataRow(null, new[] { "01" }, false)] // Change tenant ID to invalid id, that is missing.
        [DataRow("01", new string[] { }, true)] // Change tenant ID to valid id, that hasn't been used before.
        [DataRow("", new string[] { }, false)] // Change tenant ID to invalid id, that is empty.
        [DataRow(null, new string[] { }, false)] // Change tenant ID to invalid id, that is missing.
        public void IsTenantModelValid_TenantIdIsNotInListOfTenants_ReturnsBoolean(string tenantId, string[] tenantIds, bool expectedBoolean)
        {
            // Arrange
            var inputTenantId = tenantId;
            // This collection is not passed to the check, so the second DataRow argument does not
            // affect the result.
            var currentTenantIds = new ObservableCollection<string>(tenantIds);

            // Without SpiSecurityPath or LicensePath set, only the empty-ID check runs, and it
            // fails only for a null or empty ID.
            var tenantModel = new TenantModel
            {
                TenantID = inputTenantId,
                TenantIDDirectoryName = "TestDirectoryName"
            };

            // Act
            var isValid = CheckTenant.IsTenantModelValid(tenantModel, out var errorMessagesTenantModel);

            // Assert
            Assert.AreEqual(expectedBoolean, isValid);
            if (!expectedBoolean) { Assert.IsTrue(errorMessagesTenantModel.Count > 0); }
            else { Assert.AreEqual(0, errorMessagesTenantModel.Count); }
        }
    }
}
