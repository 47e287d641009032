/*
 * Converts a domain Beleg into a LedgerBooking as an extension method. Net, gross and tax totals
 * are summed in the key currency over the Beleg's sorted bookings. Each normal or tax booking is
 * mapped through ToLedgerTransaction with the same default currency and account dictionary.
 * VoucherIdOriginal is then taken from the Beleg's OP data. Any exception is written to the
 * console and rethrown, so the method either returns a filled booking or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Business.Domain;
using static Torrovel.Privolia.Finance.AppService.V1_0.Mapper.LedgerTransactionMapper;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class LedgerBookingMapper
    {
        public static LedgerBooking ToLedgerBooking(this Beleg beleg, string defaultCurrency, Dictionary<string, Konto> kontos)
        {
            LedgerBooking ledgerBooking = null;
            try
            {
                var bookingItems = beleg.BuchungListeSortiert;

                // All three totals use the same filter: debit-side normal bookings whose net
                // differs from their tax amount. For example, debit items with net 100 and tax 8
                // and with net 50 and tax 0 give a net total of 150, while a line with net and tax
                // both 8 is skipped. Credit-side bookings and tax bookings never enter the totals.
                var totalAmountKeyCurrencyNet = bookingItems
                    .Where(item => item.IstSollBuchung && item.BuchungsTyp == BuchungsTyp.Normal && item.NettoBetragLeitwaehrung != item.SteuerBetragLeitwaehrung)
                    .Select(item => item.NettoBetragLeitwaehrung).Sum();

                var totalAmountKeyCurrencyGross = bookingItems
                    .Where(item => item.IstSollBuchung && item.BuchungsTyp == BuchungsTyp.Normal && item.NettoBetragLeitwaehrung != item.SteuerBetragLeitwaehrung)
                    .Select(item => item.BruttoBetragLeitwaehrung).Sum();

                var totalAmountKeyCurrencyTax = bookingItems
                    .Where(item => item.IstSollBuchung && item.BuchungsTyp == BuchungsTyp.Normal && item.NettoBetragLeitwaehrung != item.SteuerBetragLeitwaehrung)
                    .Select(item => item.SteuerBetragLeitwaehrung).Sum();

                ledgerBooking = new LedgerBooking
                {
                    VoucherId = beleg.BelegNummer,
                    ValueDate = beleg.BuchungsDatum,
                    VoucherDate = beleg.BuchungsDatum,
                    Reference = beleg.DokumentID,
                    TotalAmountKeyCurrencyGross = totalAmountKeyCurrencyGross,
                    TotalAmountKeyCurrencyNet = totalAmountKeyCurrencyNet,
                    TotalAmountKeyCurrencyTax = totalAmountKeyCurrencyTax,
                    LedgerBookingState = LedgerBookingState.Completed,
                    LedgerTransactions = beleg.BuchungListeSortiert
                        .Where(item => (item.BuchungsTyp == BuchungsTyp.Normal || item.BuchungsTyp == BuchungsTyp.Steuerbuchung))
                        .Select(item => item.ToLedgerTransaction(defaultCurrency, kontos)).ToList()
                };



                // When IstEntstehungsbelegOP is set, the id comes from OpID_EntstandenerOP;
                // otherwise it comes from the first entry of OpIDListe. A value that does not
                // parse as int becomes 0, and a null or empty list leaves VoucherIdOriginal unset.
                if (beleg.IstEntstehungsbelegOP)
                {
                    ledgerBooking.VoucherIdOriginal = int.TryParse(beleg.OpID_EntstandenerOP, out int res) ? res : 0;
                }
                else
                {
                    var opliste = beleg.OpIDListe;
                    if (opliste != null && opliste.Count > 0)
                    {
                        ledgerBooking.VoucherIdOriginal = int.TryParse(opliste[0], out int res) ? res : 0;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }

            return ledgerBooking;
        }      
    }
}
