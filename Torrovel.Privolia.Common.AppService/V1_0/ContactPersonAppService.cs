using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

/// <summary>
/// ContactPersonAppService
/// </summary>
public partial class ContactPersonAppService : AppServiceBase, IContactPersonAppService
{
  /// <summary>
  /// Initializes a new instance of the <see cref="ContactPersonAppService" /> class.
  /// </summary>
  public ContactPersonAppService()
      : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="ContactPersonAppService" /> class.
  /// </summary>
  /// <param name="sesamDalService">The sesam dal service.</param>
  /// <param name="sage50Service">The privolia service.</param>
  /// <param name="tenantConfigurationFactory">The tenant configuration factory service</param>
  public ContactPersonAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
      : base(sesamDalService, sage50Service, tenantConfigurationFactory)
  { }

}
