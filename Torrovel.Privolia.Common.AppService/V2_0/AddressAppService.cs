using Cytarel.Core.WebApi.AppServices.Common.V2_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V2_0;

/// <summary>
/// AddressAppService
/// </summary>
public partial class AddressAppService : AppServiceBase, IAddressAppService
{
  /// <summary>
  /// Initializes a new instance of the <see cref="AddressAppService" /> class.
  /// </summary>
  public AddressAppService()
      : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="AddressAppService" /> class.
  /// </summary>
  /// <param name="sesamDalService">The sesam dal service.</param>
  /// <param name="sage50Service">The privolia service.</param>
  /// <param name="tenantConfigurationFactory">The tenant configuration factory service</param>
  public AddressAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
      : base(sesamDalService, sage50Service, tenantConfigurationFactory)
  { }
}
