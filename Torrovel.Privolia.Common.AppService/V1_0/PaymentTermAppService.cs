/*
 * Reads the payment terms of one tenant's financial year and maps them to PaymentTerm DTOs. Both
 * methods first pass the PaymentTermReading permission and license check and query the working
 * directory it returns.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Sage.CRE.DataModel.Rewe.QueryPoints;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

public class PaymentTermAppService : AppServiceBase, IPaymentTermAppService
{
    public PaymentTermAppService() : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
    {
    }

    public PaymentTermAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory) : base(sesamDalService, sage50Service, tenantConfigurationFactory)
    {
    }

    public IEnumerable<PaymentTerm> GetAll(string authId, string tenantId, string financialYearId, int languageId)
    {
        var workingDirectory = CheckSage50UserSecurityAndLicense(authId, Permission.PaymentTermReading, tenantId, financialYearId);
        // Select is deferred, so PaymentTermMapper runs only as the caller enumerates, after this
        // method has returned.
        return SesamDalService.ZahlungsbedingungFindAll(workingDirectory.FullName).Select(item => PaymentTermMapper.ToPaymentTerm(item));
    }

    public PaymentTerm GetById(string authId, string tenantId, string financialYearId, string paymentTermId, int languageId)
    {
        var workingDirectory = CheckSage50UserSecurityAndLicense(authId, Permission.PaymentTermReading, tenantId, financialYearId);
        var item = SesamDalService.ZahlungsbedingungFindByID(workingDirectory.FullName, paymentTermId);
        // An unknown paymentTermId gives null, not an exception.
        if (item == null) return null;
        return PaymentTermMapper.ToPaymentTerm(item);
    }
}
