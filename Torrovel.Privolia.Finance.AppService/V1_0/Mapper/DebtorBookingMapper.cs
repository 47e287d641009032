/*
 * Converts debtor open items into debtor booking transfer objects and back again. Reading mirrors
 * the creditor booking mapping and adds the reminder level plus a voucher state derived from the
 * open item's amount and remaining balance. Writing builds a debtor invoice open item. When the
 * booking's currency differs from the default currency, it also derives the foreign-currency
 * amount from the debit-side exchange rate of the ledger booking.
 */
using Sesam.Business.Domain;
using System;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Defaultables;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Components;
using System.Linq;
using System.Collections.Generic;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class DebtorBookingMapper
    {
        /// <summary>
        /// beleg may be null, which leaves LedgerBooking null. The voucher type follows the sign of
        /// the key-currency gross amount, with 0 counting as Rechnung. Each default flag is true
        /// only when the open item's ID equals the account's own.
        /// </summary>
        public static DebtorBooking ToDebtorBooking(this OffenerPosten offenerPostenDebi, Personenkonto personenKonto, Beleg beleg, string defaultCurrency, Dictionary<string, Konto> kontos)
        {
            var result = new DebtorBooking
            {
                DebtorBookingId = offenerPostenDebi.OpID,
                DebtorId = offenerPostenDebi.PkID,
                CurrencyId = personenKonto?.FibuKonto?.FremdwaehrungKuerzel,
                OpenInvoiceValueDate = offenerPostenDebi.ValutaDatum,
                OpenInvoiceVoucherDate = offenerPostenDebi.RechnungsDatum,
                VoucherIdExternal = string.Empty,
                ExpiryDate = offenerPostenDebi.FaelligDatum,
                VoucherType = offenerPostenDebi.BruttoBetragLeitwaehrung >= 0 ? VoucherType.Rechnung : VoucherType.Gutschrift,
                PaymentTermId = new DefaultablePaymentTerm
                {
                    Id = offenerPostenDebi.ZahlungsbedingungID,
                    UseDefault = personenKonto.ZahlungsbedingungID == offenerPostenDebi.ZahlungsbedingungID
                },
                ISRNumber = offenerPostenDebi.ESRNummer,
                EndToEndId = offenerPostenDebi.Referenz,
                VoucherText = offenerPostenDebi.BuchungsText,
                OwnPaymentId = new DefaultableOwnPayment
                {
                    Id = offenerPostenDebi.BankNr,
                    UseDefault = personenKonto.InterneBankID == offenerPostenDebi.BankNr
                },
                LedgerBooking = beleg != null ? beleg.ToLedgerBooking(defaultCurrency, kontos) : null,
                ReminderLevel = offenerPostenDebi.MahnStufe
            };

            // Checked in this order against the gross amount: with an amount of 100, a balance of
            // 100 gives BookingOutstanding, a balance of 40 gives FullVoucherOutstanding, and a
            // balance of 0 gives FullVoucherPaid. Because equality is tested first, a credit note
            // of -50 with a balance of -50 is BookingOutstanding. A negative balance that differs
            // from the amount ends as FullVoucherPaid.
            if (offenerPostenDebi.BruttoBetrag == offenerPostenDebi.BruttoSaldo)
            {
                result.VoucherState = DebtorVoucherState.BookingOutstanding;
            }
            else if (offenerPostenDebi.BruttoSaldo > 0)
            {
                result.VoucherState = DebtorVoucherState.FullVoucherOutstanding;
            }
            else
            {
                result.VoucherState = DebtorVoucherState.FullVoucherPaid;
            }

            return result;
        }

        /// <summary>
        /// The open item type is set to Rechnung whatever the booking's VoucherType is.
        /// LedgerBooking must be non-null, because its gross total is read directly.
        /// </summary>
        public static OffenerPostenDebi ToOffenerPosten(this DebtorBooking debtorBooking, string defaultCurrency)
        {
            var debiOffenerPosten = new OffenerPostenDebi
            {
                OpID = debtorBooking.DebtorBookingId,
                PkID = debtorBooking.DebtorId,
                ValutaDatum = debtorBooking.OpenInvoiceValueDate,
                RechnungsDatum = debtorBooking.OpenInvoiceVoucherDate,
                FaelligDatum = debtorBooking.ExpiryDate,
                OffenerPostenTyp = OffenerPostenTyp.Rechnung,
                ZahlungsbedingungID = debtorBooking.PaymentTermId.Id,
                ESRNummer = debtorBooking.ISRNumber,
                Referenz = debtorBooking.EndToEndId,
                BuchungsText = debtorBooking.VoucherText,
                MahnStufe = debtorBooking.ReminderLevel,
                BankNr = debtorBooking.OwnPaymentId.Id,
                BruttoBetragLeitwaehrung = debtorBooking.LedgerBooking.TotalAmountKeyCurrencyGross,
                NebenbuecherTyp = NebenbuecherTyp.Debi,
            };

            // A foreign-currency item is produced only when both currencies are non-blank and
            // differ. A blank booking currency keeps the item in the key currency without touching
            // the exchange rate.
            if (!string.IsNullOrWhiteSpace(defaultCurrency) && !string.IsNullOrWhiteSpace(debtorBooking.CurrencyId) && defaultCurrency != debtorBooking.CurrencyId)
            {
                // The rate comes from the first debit transaction. Having no debit transaction and
                // having a rate of 0 both lead to the exception below, which also keeps the
                // division that follows from dividing by zero.
                var forexCurrencyRate = debtorBooking.LedgerBooking.LedgerTransactions.FirstOrDefault(o => o.AccountType == DebitCreditType.Debit)?.ExchangeRate ?? 0;
                if (forexCurrencyRate == 0)
                {
                    throw new ArgumentException("Exchange rate for Debi is 0 or null!");
                }
                debiOffenerPosten.IstFremdwaehrungsOP = true;
                // The key-currency amount is divided by the rate, so 110 at a rate of 1.1 gives
                // 100 in the foreign currency.
                debiOffenerPosten.BruttoBetragFremdwaehrung = debiOffenerPosten.BruttoBetragLeitwaehrung / forexCurrencyRate;
            }

            return debiOffenerPosten;
        }
    }
}
