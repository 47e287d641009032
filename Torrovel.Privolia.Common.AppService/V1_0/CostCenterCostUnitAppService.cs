/*
 * Serves cost center and cost unit reads for a tenant and financial year. Every call is gated by
 * the cost-center reading permission through the shared security and license check, and the
 * finance data location's full name it returns selects the data source. Records come from the
 * KontoCostCenter queries and are mapped one by one into CostCenterCostUnit DTOs, with no currency
 * input, unlike the account reads.
 */
using System.Collections.Generic;
using System.Linq;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Common.AppService.V1_0.Validator;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Security;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;

namespace Torrovel.Privolia.Common.AppService.V1_0;

/// <summary>
/// CostCenterCostUnitAppService
/// </summary>
public class CostCenterCostUnitAppService : AppServiceBase, ICostCenterCostUnitAppService
{
  /// <summary>
  /// Initializes a new instance of the <see cref="CostCenterCostUnitAppService" /> class.
  /// </summary>
  public CostCenterCostUnitAppService()
      : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="CostCenterCostUnitAppService" /> class.
  /// </summary>
  /// <param name="sesamDalService">The sesam dal service.</param>
  /// <param name="sage50Service">The privolia service.</param>
  /// <param name="tenantConfigurationFactory">The tenant configuration factory service</param>
  public CostCenterCostUnitAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
      : base(sesamDalService, sage50Service, tenantConfigurationFactory)
  { }

  /// <summary>
  /// Gets all costCenterCostUnits
  /// </summary>
  /// <returns></returns>
  public IEnumerable<CostCenterCostUnit> GetAll(string authId, string tenantId, string financialYearId)
  {
    // This check runs eagerly when GetAll is called, because the method is not an iterator, even
    // though the mapping below is deferred.
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.CostCenterCostUnitReading, tenantId, financialYearId);
    var accounts = SesamDalService.KontoCostCenterFindAll(financeDataLocation!.FullName);
    // Select is lazy: mapping runs only when the caller enumerates the result. Enumerating it
    // twice maps every record twice, and no list is materialized here.
    return accounts.Select(konto => CostCenterCostUnitMapper.ToCostCenterCostUnit(konto));
  }

  /// <summary>
  /// Gets the costCenterCostUnit specified by id. 
  /// </summary>
  /// <param name="costCenterCostUnitId">The costCenterCostUnit id.</param>
  /// <returns></returns>
  public CostCenterCostUnit? GetById(string authId, string tenantId, string financialYearId, string costCenterCostUnitId)
  {
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.CostCenterCostUnitReading, tenantId, financialYearId);
    // Looked up by the caller's id under the same finance data location as the permission check.
    var konto = SesamDalService.KontoCostCenterFindByID(financeDataLocation!.FullName, costCenterCostUnitId);
    // A missing record yields null, which callers must treat as not found.
    if (konto == null)
      return null;

    return CostCenterCostUnitMapper.ToCostCenterCostUnit(konto);
  }

}
