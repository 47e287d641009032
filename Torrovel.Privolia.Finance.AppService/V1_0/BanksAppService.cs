/*
 * Serves bank records for one tenant and financial year. Each call first checks the caller's Sage
 * 50 security and license for creditor payment detail reading. That check yields the finance data
 * directory, whose full path is passed to SesamDalService. The resulting bank records are then
 * mapped to BankDto.
 */
using System.Collections.Generic;
using System.Linq;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Torrovel.Privolia.Finance.AppService.V1_0.Interface;
using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Finance.AppService.V1_0
{
    public class BanksAppService : AppServiceBase, IBanksAppService
    {
        /// <summary>
        /// Takes the tenant configuration factory from the shared registry, while the other
        /// constructor lets every service be injected.
        /// </summary>
        public BanksAppService()
            : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
        {
        }

        public BanksAppService(ISesamDalService sesamDalService,
            ISage50Service sage50Service,
            ITenantConfigurationFactory tenantConfigurationFactory)
        : base(sesamDalService, sage50Service, tenantConfigurationFactory)
        {
        }

        public IEnumerable<BankDto> GetAll(string authId,
            string tenantId,
            string financialYearId)
        {
            var financeDataPath = CheckSage50UserSecurityAndLicense(authId,
                                                                Permission.CreditorPaymentDetailReading, 
                                                                tenantId, 
                                                                financialYearId);
          
            // Only the mapping to BankDto is deferred until the caller enumerates the result; the
            // bank query itself runs here.
            return SesamDalService.BankFindAll(financeDataPath.FullName).Select(o => BanksMapper.ToBankDto(o));
        }

        public IEnumerable<BankDto> GetById(string authId,
            string tenantId,
            string financialYearId,
            int bankId)
        {
            var financeDataPath = CheckSage50UserSecurityAndLicense(authId,
                                                                    Permission.CreditorPaymentDetailReading,
                                                                    tenantId,
                                                                    financialYearId);

            // The lookup expects a string ID, so bankId is passed as its decimal text, for example
            // 7 becomes "7".
            var bank = SesamDalService.BankFindByID(financeDataPath.FullName, bankId.ToString());

            // An unknown ID returns null rather than an empty list, so callers must check for
            // null; a found bank comes back as a one-element list.
            return bank == null ? null : new List<BankDto> { BanksMapper.ToBankDto(bank) };
        }
    }
}
