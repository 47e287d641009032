/*
 * Declares the text-type app service, which adds no members and only hands its dependencies to
 * AppServiceBase, either from the tenant configuration registry or as passed in.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

public class TextTypeAppService : AppServiceBase, ITextTypeAppService
{
    public TextTypeAppService() : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
    {
    }

    public TextTypeAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory) : base(sesamDalService, sage50Service, tenantConfigurationFactory)
    {
    }
}
