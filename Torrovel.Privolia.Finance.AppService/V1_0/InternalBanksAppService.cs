/*
 * Exposes a company's internal banks for one fiscal year as DTOs. Each call first runs the Sage50
 * user, permission and license check with TenantReading. That check returns the directory whose
 * full path is handed to the data access call. The raw records are mapped lazily, so mapping
 * happens only when the caller enumerates the result.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Torrovel.Privolia.Finance.AppService.V1_0.Interface;
using Torrovel.Privolia.Finance.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;
using Sesam.Business.Domain;

namespace Torrovel.Privolia.Finance.AppService.V1_0;

public class InternalBanksAppService : AppServiceBase, IInternalBanksAppService
{
    public InternalBanksAppService()
        : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
    {
    }

    public InternalBanksAppService(
        ISesamDalService sesamDalService,
        ISage50Service sage50Service,
        ITenantConfigurationFactory tenantConfigurationFactory)
        : base(sesamDalService, sage50Service, tenantConfigurationFactory)
    {
    }

    public IEnumerable<InternalBankDto> GetAll(string authId, string tenantId, string financialYearId)
    {
        System.IO.DirectoryInfo path = CheckSage50UserSecurityAndLicense(authId, Permission.TenantReading, tenantId, financialYearId);
        return SesamDalService.InterneBankFindAll(path.FullName).Select(o => InternalBanksMapper.ToInternalBankDto(o));
    }

    /// <summary>
    /// The id is converted to a one-element string array because the lookup takes a list of string
    /// ids. The result stays a sequence, which may be empty if no bank matches.
    /// </summary>
    public IEnumerable<InternalBankDto> GetById(string authId, string tenantId, string financialYearId, int internalBankId)
    {
        System.IO.DirectoryInfo path = CheckSage50UserSecurityAndLicense(authId, Permission.TenantReading, tenantId, financialYearId);
        return SesamDalService.InterneBankFindByID(path.FullName, new[] { internalBankId.ToString() }).Select(o => InternalBanksMapper.ToInternalBankDto(o));
    }
}
