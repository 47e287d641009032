/*
 * Builds a FinancialYear DTO from the settings object plus a caller-supplied identifier, carrying
 * the financial year bounds, the allowed booking period bounds and the lead currency code.
 */
using Sesam.Business.Domain;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using System.Linq.Expressions;

namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    public static class FinancialYearMapper
    {
        public static FinancialYear ToFinancialYear(this Einstellungen einstellungen,
          string financialYearID)
        {
            // Each UTC bound is converted to local time and then truncated to its date, so the
            // time of day is dropped and the day follows the server's time zone.
            return new FinancialYear
            {
                FinancialYearId = financialYearID,
                FinancialYearFromDate = einstellungen.GeschaeftsjahrVonDatumUTC.ToLocalTime().Date,
                FinancialYearToDate = einstellungen.GeschaeftsjahrBisDatumUTC.ToLocalTime().Date,
                BookingPeriodFromDate = einstellungen.ErlaubteBuchungsPeriodeVonDatumUTC.ToLocalTime().Date,
                BookingPeriodToDate = einstellungen.ErlaubteBuchungsPeriodeBisDatumUTC.ToLocalTime().Date,
                CurrencyId = einstellungen.LeitwaehrungKuerzel,
            };
        }
    }
}
