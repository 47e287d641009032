/*
 * Builds exchange rates for a tenant and financial year from two sources: rates taken from the
 * currency records, and dated day rates from the Tageskurs records. GetAll merges both into one
 * list ordered by currency and then by validity date. GetById prefers a Tageskurs match for the
 * currency and requested date and falls back to the currency record, stamped with that date. Both
 * calls first pass the exchange-rate reading permission check, whose finance data location selects
 * the data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

/// <summary>
/// ExchangeRateAppService
/// </summary>
public class ExchangeRateAppService : AppServiceBase, IExchangeRateAppService
{
  /// <summary>
  /// Initializes a new instance of the <see cref="ExchangeRateAppService" /> class.
  /// </summary>
  public ExchangeRateAppService()
      : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="ExchangeRateAppService" /> class.
  /// </summary>
  /// <param name="sesamDalService">The sesam dal service.</param>
  /// <param name="sage50Service">The privolia service.</param>
  /// <param name="tenantConfigurationFactory">The tenant configuration factory service</param>
  public ExchangeRateAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
      : base(sesamDalService, sage50Service, tenantConfigurationFactory)
  { }

  /// <summary>
  /// Gets all exchange rates
  /// </summary>
  /// <returns></returns>
  public IEnumerable<ExchangeRate> GetAll(string authId, string tenantId, string financialYearId)
  {
    // Runs before the list and queries are built, so a failed check does no data access.
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.ExchangerateReading, tenantId, financialYearId);

    var exchangeRates = new List<ExchangeRate>();

    var currencies = SesamDalService.WaehrungFindAll(financeDataLocation!.FullName);
    // The stored value is converted to local time before truncation, so the date used is the local
    // calendar day. For example, 23:00 UTC becomes the next day's date in a UTC+1 zone.
    DateTime dateofMinDateUTC = SesamDalService.MandantFindGeschaeftsjahrVonDatumUTC(financeDataLocation!.FullName);
    dateofMinDateUTC = dateofMinDateUTC.ToLocalTime();
    var dateofMinDate = dateofMinDateUTC.Date;
    if (currencies != null && currencies.Any())
    {
      foreach (var currency in currencies)
      {
        // Each currency contributes exactly one entry, built from the currency record and the
        // financial-year start date computed above.
        exchangeRates.Add(ExchangeRateMapper.ToExchangeRate(currency, dateofMinDate));
      }
    }

    // Day rates are appended after the currency-derived entries; that insertion order matters for
    // the sort below.
    var exchangeRatesDb = SesamDalService.TageskursFindAll(financeDataLocation!.FullName);

    if (exchangeRatesDb != null && exchangeRatesDb.Any())
    {
      foreach (var exchangeRate in exchangeRatesDb)
      {
        exchangeRates.Add(ExchangeRateMapper.ToExchangeRate(exchangeRate));
      }
    }

    // LINQ ordering is stable. Entries with equal CurrencyId and ValidFromDate therefore keep
    // insertion order, with currency-derived entries before day rates. The result is materialized
    // with ToList.
    return exchangeRates
            .OrderBy(exchangeRate => exchangeRate.CurrencyId)
                .ThenBy(exchangeRate => exchangeRate.ValidFromDate)
                    .ToList();
  }

  /// <summary>
  /// Gets the exchangeRate specified by id. 
  /// </summary>
  /// <param name="authId">Authentification Id</param>
  /// <param name="tenantId">The tenant id.</param>
  /// <param name="financialYearId">The financial year id.</param>
  /// <param name="currencyId">The currency id.</param>
  /// <param name="dayDate">The day date.</param>
  /// <param name="bookingType">The booking type (posting or warranty).</param>
  /// <returns></returns>
  public ExchangeRate? GetById(string authId, string tenantId, string financialYearId, string currencyId, DateTime dayDate, BookingType bookingType)
  {
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.ExchangerateReading, tenantId, financialYearId);

    ExchangeRate? exchangeRate = null;

    // The Tageskurs lookup takes the currency id and the requested dayDate and is always tried
    // first.
    var tageskurs = SesamDalService.TageskursFindByWaehrungUndStichDatum(financeDataLocation!.FullName, currencyId, dayDate);
    if (tageskurs == null)
    {
      // Only when no day rate exists does the currency record serve as the source.
      var waehrung = SesamDalService.WaehrungFindByWaehrungID(financeDataLocation!.FullName, currencyId);
      if (waehrung != null)
      {
        // Here the requested dayDate is passed to the mapper, not the financial-year start used in
        // GetAll.
        exchangeRate = ExchangeRateMapper.ToExchangeRate(waehrung, dayDate);
      }
    }
    else
    {
      exchangeRate = ExchangeRateMapper.ToExchangeRate(tageskurs);
    }
    // Stays null when neither a day rate nor a currency with that id exists.
    return exchangeRate;
  }
}
