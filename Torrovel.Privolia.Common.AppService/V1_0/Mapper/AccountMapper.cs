/*
 * Builds the outward Account DTO from a Konto. It resolves the currency against a caller-supplied
 * default and converts the type through ToAccountType. Fields the Konto does not carry are filled
 * with fixed values.
 */
namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    using Cytarel.Core.WebApi.Dtos.Common.V1_0;
    using Sesam.Business;
    using Sesam.Business.Domain;
    using System;

    public static class AccountMapper
    {
        public static Account ToAccount(this Konto konto, string defaultCurrencyId)
        {
            var currencyId = String.Empty;
            // String.Equals compares ordinally. When the account's foreign-currency abbreviation
            // matches Constants.NullWaehrungKuerzel, defaultCurrencyId is reported; otherwise the
            // abbreviation itself becomes CurrencyId.
            if(String.Equals(konto.FremdwaehrungKuerzel, Constants.NullWaehrungKuerzel))
            {
                currencyId = defaultCurrencyId;
            }
            else
            {
                currencyId = konto.FremdwaehrungKuerzel;
            }

            // ToAccountType throws ArgumentOutOfRangeException for an unmapped KontoTyp, so one
            // such account aborts the whole mapping. Balances are always zero, CostTypeId is null,
            // and the accrual and summary flags are false. BlockFromDate is the largest DateTime
            // passed through ToUniversalTime.
            return new Account
                   {
                       AccountId = konto.KontoID,
                       Name = konto.BezeichnungOhneZeilenumbruch,
                       AccountType  = konto.KontoTyp.ToAccountType(),
                       IsDebitAccount = konto.IstSollKonto,
                       CurrencyId = currencyId,
                       IsForeignCurrencyAccount = konto.IstFremdwaehrungsKonto,
                       TaxRateId = konto.StandardSteuersatzID,
                       CostCenterCostUnitId = konto.StandardKostenstelleID,
                       CostTypeId = null,
                       IsAccrAccount = false,
                       IsAPSummaryAccount = false,
                       IsARSummaryAccount = false,
                       BlockFromDate = DateTime.MaxValue.ToUniversalTime(),
                       IsSummaryAccountAssets = false,
                       BalanceStandardCurrency = decimal.Zero,
                       BalanceAccountCurrency = decimal.Zero,
                       IsLockedForDirectBooking = konto.Gesperrt,
                   };
        }

        public static void ToKonto(this Account account, Konto konto)
        {
            throw new global::System.NotImplementedException("Mapping from a DTO object of type Account to a domain object of type Konto is not implemented yet.");
        }
    }
}
