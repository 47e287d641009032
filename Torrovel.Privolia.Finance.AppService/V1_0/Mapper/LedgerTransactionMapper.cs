/*
 * Maps one domain Buchung to a LedgerTransaction, given the default currency and a dictionary of
 * Konto keyed by account id. Key-currency amounts are copied straight from the booking. Account
 * and booking amounts either repeat those values or are divided by one exchange rate taken from
 * the booking's own gross amounts, depending on whether each currency equals the default. Each
 * KostenstellenBuchungen item is mapped through ToCostBooking.
 */
using System.Collections.Generic;
using System.Linq;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Defaultables;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Business.Domain;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class LedgerTransactionMapper
    {
        // Is used as account number to indicate an unknown account
        private const string UnknownToAccount = "div";

        public static LedgerTransaction ToLedgerTransaction(this Buchung buchung, string defaultCurrency, Dictionary<string, Konto> kontos)
        {
            // The tax rate is flagged as default when it equals the standard rate of the booking's
            // own account. A KontoID missing from kontos makes the indexer throw
            // KeyNotFoundException.
            var steuerSatz = new DefaultableTax
            {
                Id = buchung.SteuersatzID,
                UseDefault = buchung.SteuersatzID == kontos[buchung.KontoID].StandardSteuersatzID
            };

            // A credit booking takes its currency from the counter account, unless that id is the
            // "div" placeholder, which is not looked up and takes the default currency instead. A
            // debit booking takes the currency of its own account.
            var bookingCurrency = buchung.IstHabenBuchung
                ? UnknownToAccount.Equals(buchung.GegenKontoID)
                    ? defaultCurrency
                    : kontos[buchung.GegenKontoID].FremdwaehrungKuerzel
                : kontos[buchung.KontoID].FremdwaehrungKuerzel;
            var accountCurrency =
                kontos[buchung.KontoID].FremdwaehrungKuerzel;
           // An account with no foreign currency code falls back to the default currency, which
           // sends it down the unconverted branch below.
           if (string.IsNullOrWhiteSpace(accountCurrency))
            {
                accountCurrency = defaultCurrency;
            }

            var ledgerTransaction = new LedgerTransaction
            {
                AccountId = buchung.KontoID,
                AccountType = buchung.IstHabenBuchung ? DebitCreditType.Credit : DebitCreditType.Debit,
                
                CurrencyId = bookingCurrency,
                ExchangeRate = GetExchangeRate(buchung),

                TaxRateId = steuerSatz,
                
                Text = buchung.BuchungsText,
                Amount = buchung.NettoBetragLeitwaehrung,

                CostBookings = buchung.KostenstellenBuchungen.Select(item => item.ToCostBooking()).ToList()
            };

            // These key-currency values are the booking's own Leitwaehrung amounts; Amount above
            // repeats the net figure.
            ledgerTransaction.AmountKeyCurrencyGross = buchung.BruttoBetragLeitwaehrung;
            ledgerTransaction.AmountKeyCurrencyNet = buchung.NettoBetragLeitwaehrung;
            ledgerTransaction.AmountKeyCurrencyTax = buchung.SteuerBetragLeitwaehrung;
        
            // If the account currency is the default, account amounts equal the key amounts.
            // Otherwise they are divided by the rate: key gross 110 with foreign gross 100 gives a
            // rate of 1.1, and 110 / 1.1 = 100 account gross.
            if (defaultCurrency == accountCurrency)
            {
                ledgerTransaction.AmountAccountGross = ledgerTransaction.AmountKeyCurrencyGross;
                ledgerTransaction.AmountAccountNet = ledgerTransaction.AmountKeyCurrencyNet;
                ledgerTransaction.AmountAccountTax = ledgerTransaction.AmountKeyCurrencyTax;
            }
            else
            {
                ledgerTransaction.AmountAccountGross = ledgerTransaction.AmountKeyCurrencyGross / ledgerTransaction.ExchangeRate;
                ledgerTransaction.AmountAccountNet = ledgerTransaction.AmountKeyCurrencyNet / ledgerTransaction.ExchangeRate;
                ledgerTransaction.AmountAccountTax = ledgerTransaction.AmountKeyCurrencyTax / ledgerTransaction.ExchangeRate;
            }

            // Booking amounts follow the same rule, compared against bookingCurrency and divided
            // by the same single rate.
            if (defaultCurrency == bookingCurrency)
            {
                ledgerTransaction.AmountBookingGross = ledgerTransaction.AmountKeyCurrencyGross;
                ledgerTransaction.AmountBookingNet = ledgerTransaction.AmountKeyCurrencyNet;
                ledgerTransaction.AmountBookingTax = ledgerTransaction.AmountKeyCurrencyTax;
            }
            else
            {
                ledgerTransaction.AmountBookingGross = ledgerTransaction.AmountKeyCurrencyGross / ledgerTransaction.ExchangeRate;
                ledgerTransaction.AmountBookingNet = ledgerTransaction.AmountKeyCurrencyNet / ledgerTransaction.ExchangeRate;
                ledgerTransaction.AmountBookingTax = ledgerTransaction.AmountKeyCurrencyTax / ledgerTransaction.ExchangeRate;
            }
            return ledgerTransaction;
        }

        /// <summary>
        /// The rate is key-currency gross divided by foreign gross, for example 220 / 200 = 1.1. A
        /// foreign gross of zero yields 1 instead, so this line never divides by zero and the
        /// amounts stay unchanged.
        /// </summary>
        private static decimal GetExchangeRate(Buchung buchung)
        {
            return buchung.BruttoBetragFremdwaehrung == decimal.Zero
                ? decimal.One
                : buchung.BruttoBetragLeitwaehrung / buchung.BruttoBetragFremdwaehrung;
            }     
    }
}
