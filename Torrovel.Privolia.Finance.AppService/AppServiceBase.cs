/*
 * Resolves where a tenant's finance data for a given financial year lives, and checks the caller's
 * Sage 50 permission and licence before that data is used. All configuration comes from the tenant
 * configuration factory, always keyed by the file name held in TenantConfigFileName, which callers
 * must set first. CheckSage50UserSecurityAndLicense looks up the data path and the security config
 * location, then hands both identities and the location to ISage50Service. Lookups that find
 * nothing throw MandanteNotFoundAppServiceException, and derived app services turn the returned
 * DirectoryInfo into a path for their data access service.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrovel.Privolia.Shared.Exceptions;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Finance.AppService
{
    public class AppServiceBase
    {
        private readonly ITenantConfigurationFactory tenantConfigurationFactory;
        private readonly ISesamDalService sesamDalService;
        private readonly ISage50Service sage50Service;
        /// <summary>
        /// Null until TenantConfigFileName is set. Every factory call below passes it as is.
        /// </summary>
        private string configFileName;

        /// <summary>
        /// Creates concrete SesamDalService and Sage50Service instances. Use the three-argument
        /// constructor to inject others.
        /// </summary>
        public AppServiceBase(ITenantConfigurationFactory tenantConfigurationFactory)
            : this(new SesamDalService(), new Sage50Service(), tenantConfigurationFactory)
        {
        }

        public AppServiceBase(ISesamDalService sesamDalService,
            ISage50Service sage50Service,
            ITenantConfigurationFactory tenantConfigurationFactory)
        {
            this.sesamDalService = sesamDalService;
            this.sage50Service = sage50Service;
            this.tenantConfigurationFactory = tenantConfigurationFactory;
        }

        public ISesamDalService SesamDalService => sesamDalService;

        /// <summary>Gets or sets the name of the configuration file.
        /// </summary>
        public string TenantConfigFileName
        {
            get { return configFileName; }
            set { configFileName = value; }
        }

        /// <summary>
        /// The data path is resolved before the Sage 50 check, so an unconfigured year fails first.
        /// The check itself receives the factory and file name, so it can read tenant configuration
        /// too.
        /// </summary>
        protected DirectoryInfo CheckSage50UserSecurityAndLicense(string sageCloudIdentityId,
            Permission requiredSage50Permission,
            string tenantId,
            string financialYearId)
        {
            var financeDataPath = GetFinanceDataPath(tenantId, financialYearId);
            var spiSecurityconfigLocation = GetSpiSecurityconfigLocation(tenantId);

            sage50Service.CheckSage50UserSecurityAndLicense(
                sageCloudIdentityId,
                tenantId,
                requiredSage50Permission,
                spiSecurityconfigLocation,
                tenantConfigurationFactory,
                configFileName);

            return financeDataPath;
        }

        protected DirectoryInfo GetFinanceDataPath(string tenantId,
            string financialYearId)
        {
            // The null-coalescing throw fires when the factory returns null for this tenant and
            // year. Otherwise FinanceDataFilesystemLocation is wrapped without any check that the
            // directory exists.
            var financeDataPath = new DirectoryInfo((GetFinancialYearConfigurationData(tenantId, financialYearId)
                ?? throw new MandanteNotFoundAppServiceException($"The financial year '{financialYearId}' of tenant '{tenantId}' is not configured.")).FinanceDataFilesystemLocation);
            return financeDataPath;
        }

        protected string GetSpiSecurityconfigLocation(string tenantId)
        {
            // Uses the first configuration listed for the tenant, whatever its year. An empty list
            // throws MandanteNotFoundAppServiceException.
            var spiSecurityconfigLocation = (GetFinancialYearConfigurationData(tenantId)
                .FirstOrDefault() ?? throw new MandanteNotFoundAppServiceException($"The tenant '{tenantId}' is not configured.")).SpiSecurityconfigLocation;
            return spiSecurityconfigLocation;
        }

        /// <summary>
        /// Returns the factory's result unchanged, null included. GetFinanceDataPath relies on that
        /// null.
        /// </summary>
        protected FinancialYearConfigurationData GetFinancialYearConfigurationData(string tenantId,
            string financialYearId)
        {
            return tenantConfigurationFactory.GetFinancialYearConfiguration(
                configFileName,
                tenantId,
                financialYearId);
        }

        protected IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurationData(string tenantId)
        {
            return tenantConfigurationFactory.GetFinancialYearConfigurations(
                configFileName,
                tenantId);
        }

        /// <summary>
        /// Asks the factory for configurations with no tenant filter.
        /// </summary>
        protected IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurationData()
        {
            return tenantConfigurationFactory.GetFinancialYearConfigurations(
                configFileName);
        }
    }
}
