/*
 * Serves currency reads for a tenant and financial year. Each call passes the currency-reading
 * permission check first, and the finance data location it returns selects the source of the
 * Waehrung records. Each record is mapped directly by CurrencyMapper, with no extra context such
 * as a lead currency or a date. GetAll always returns a materialized list, empty when there are no
 * currencies, and GetById returns null for an unknown currency id.
 */
using System.Collections.Generic;
using System.Linq;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;


namespace Torrovel.Privolia.Common.AppService.V1_0;

/// <summary>
/// CurrencyAppService
/// </summary>
public class CurrencyAppService : AppServiceBase, ICurrencyAppService
{
  /// <summary>
  /// Initializes a new instance of the <see cref="CurrencyAppService" /> class.
  /// </summary>
  public CurrencyAppService()
      : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="CurrencyAppService" /> class.
  /// </summary>
  /// <param name="sesamDalService">The sesam dal service.</param>
  /// <param name="sage50Service">The privolia service.</param>
  /// <param name="tenantConfigurationFactory">The tenant configuration factory service</param>
  public CurrencyAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
      : base(sesamDalService, sage50Service, tenantConfigurationFactory)
  { }

  /// <summary>
  /// Gets all currencies
  /// </summary>
  /// <returns></returns>
  public IEnumerable<Currency> GetAll(string authId, string tenantId, string financialYearId)
  {
    // Must precede the queries, since its full name is the only handle the data service is given.
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.CurrencyReading, tenantId, financialYearId);
    var waehrungen = SesamDalService.WaehrungFindAll(financeDataLocation!.FullName);
    var currencyList = new List<Currency>();
    // A null or empty result from WaehrungFindAll leaves the list empty, so callers never receive
    // null.
    if (waehrungen != null && waehrungen.Any())
    {
      foreach (var currency in waehrungen)
      {
        // Mapping is eager, so every record is converted before the method returns.
        currencyList.Add(CurrencyMapper.ToCurrency(currency));
      }
    }
    return currencyList;
  }

  /// <summary>
  /// Gets the currency specified by id. 
  /// </summary>
  /// <param name="currencyId">The currency id.</param>
  /// <returns></returns>
  public Currency? GetById(string authId, string tenantId, string financialYearId, string currencyId)
  {
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.CurrencyReading, tenantId, financialYearId);
    // The lookup goes through WaehrungFindByWaehrungID, the same query the exchange-rate fallback
    // uses.
    var currency = SesamDalService.WaehrungFindByWaehrungID(financeDataLocation!.FullName, currencyId);
    // Null means no currency with that id exists at this finance data location.
    if (currency == null)
      return null;

    return CurrencyMapper.ToCurrency(currency);
  }

}
