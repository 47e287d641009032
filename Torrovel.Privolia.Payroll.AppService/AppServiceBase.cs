/*
 * Resolves where a tenant's salary data for a financial year lives, and checks the caller's Sage
 * 50 permission and licence before payroll data is touched. Every lookup goes through the tenant
 * configuration factory with the file name from TenantConfigFileName, which must be set
 * beforehand. CheckSage50UserSecurityAndLicense resolves the salary data directory, then the
 * tenant's security config location, then calls ISage50Service. Derived services pass the returned
 * directory to LohnDalService. Missing configuration throws MandanteNotFoundAppServiceException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrovel.Privolia.Shared.Exceptions;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Lohn;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Payroll.AppService
{
    public class AppServiceBase
    {
        private readonly ITenantConfigurationFactory tenantConfigurationFactory;
        private readonly ILohnDalService lohnDalService;
        private readonly ISage50Service sage50Service;
        /// <summary>
        /// Null until TenantConfigFileName is set. It is passed unchanged to the factory and the
        /// Sage 50 service.
        /// </summary>
        private string configFileName;

        /// <summary>
        /// Creates concrete LohnDalService and Sage50Service instances.
        /// </summary>
        public AppServiceBase(ITenantConfigurationFactory tenantConfigurationFactory)
            : this(new LohnDalService(), new Sage50Service(), tenantConfigurationFactory)
        {
        }

        public AppServiceBase(ILohnDalService lohnDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
        {
            this.lohnDalService = lohnDalService;
            this.sage50Service = sage50Service;
            this.tenantConfigurationFactory = tenantConfigurationFactory;
        }

        public ILohnDalService LohnDalService => lohnDalService;

        public string TenantConfigFileName
        {
            get => configFileName;
            set => configFileName = value;
        }

        /// <summary>
        /// The salary path lookup runs before the Sage 50 check, so a missing year throws before
        /// any permission check. The path is returned only after the check call returns.
        /// </summary>
        protected DirectoryInfo CheckSage50UserSecurityAndLicense(string sageCloudIdentityId, Permission requiredSage50Permission, string tenantId, string financialYearId)
        {
            DirectoryInfo result = this.GetSalaryDataPath(tenantId, financialYearId);
            string spiSecurityconfigLocation = this.GetSpiSecurityconfigLocation(tenantId);

            sage50Service.CheckSage50UserSecurityAndLicense(sageCloudIdentityId, tenantId, requiredSage50Permission, spiSecurityconfigLocation, this.tenantConfigurationFactory, configFileName);
            return result;
        }

        protected DirectoryInfo GetSalaryDataPath(string tenantId, string financialYearId)
        {
            // A null configuration means the year is not set up for this tenant.
            var configuration = this.GetFinancialYearConfigurationData(tenantId, financialYearId)
                ?? throw new MandanteNotFoundAppServiceException($"The financial year '{financialYearId}' of tenant '{tenantId}' is not configured.");

            // Reads SalaryDataFilesystemLocation, not a finance location. DirectoryInfo does not
            // check that the directory exists.
            return new DirectoryInfo(configuration.SalaryDataFilesystemLocation);
        }

        protected string GetSpiSecurityconfigLocation(string tenantId)
        {
            // Only the first configuration returned for the tenant is used. An empty sequence
            // throws.
            var configuration = this.GetFinancialYearConfigurationData(tenantId).FirstOrDefault()
                ?? throw new MandanteNotFoundAppServiceException($"The tenant '{tenantId}' is not configured.");

            return configuration.SpiSecurityconfigLocation;
        }

        protected FinancialYearConfigurationData GetFinancialYearConfigurationData(string tenantId, string financialYearId)
        {
            return this.tenantConfigurationFactory.GetFinancialYearConfiguration(configFileName, tenantId, financialYearId);
        }

        protected IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurationData(string tenantId)
        {
            return this.tenantConfigurationFactory.GetFinancialYearConfigurations(configFileName, tenantId);
        }

        protected IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurationData()
        {
            return this.tenantConfigurationFactory.GetFinancialYearConfigurations(configFileName);
        }
    }
}
