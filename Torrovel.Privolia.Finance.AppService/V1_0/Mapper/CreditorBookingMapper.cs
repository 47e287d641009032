/*
 * Converts creditor open items held by the Sesam domain into creditor booking transfer objects and
 * back again. Reading combines an open item with its personal account and with an optional
 * voucher. The account supplies the currency and the values for the default payment term and
 * default bank, and the voucher becomes the ledger booking. Writing turns a booking, plus an
 * optional bank connection, back into a creditor open item. The private voucher-type conversion is
 * used only on the writing side and throws on any type it does not list.
 */
using Sesam.Business.Domain;
using System;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Defaultables;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Components;
using System.Collections.Generic;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class CreditorBookingMapper
    {
        /// <summary>
        /// Builds the booking from the open item alone, except for three inputs. personenKonto
        /// supplies the currency and the comparison values for the two default flags. beleg may be
        /// null, which leaves LedgerBooking null. defaultCurrency and kontos are passed straight on
        /// to the ledger booking conversion.
        /// </summary>
        public static CreditorBooking ToCreditorBooking(this OffenerPosten offenerPostenKredi, Personenkonto personenKonto, Beleg beleg, string defaultCurrency, Dictionary<string, Konto> kontos)
        {
            // The voucher type follows the sign of the key-currency gross amount: 250 or 0 gives
            // Rechnung, and -250 gives Gutschrift. Each UseDefault flag is true only when the open
            // item carries the same payment term or internal bank ID as its account.
            var result = new CreditorBooking
            {
                CreditorBookingId = offenerPostenKredi.OpID,
                CreditorId = offenerPostenKredi.PkID,
                CurrencyId = personenKonto?.FibuKonto?.FremdwaehrungKuerzel,
                OpenInvoiceValueDate = offenerPostenKredi.ValutaDatum,
                OpenInvoiceVoucherDate = offenerPostenKredi.RechnungsDatum,
                VoucherIdExternal = string.Empty,
                ExpiryDate = offenerPostenKredi.FaelligDatum,
                VoucherType = offenerPostenKredi.BruttoBetragLeitwaehrung >= 0 ? CreditorVoucherType.Rechnung : CreditorVoucherType.Gutschrift,
                EntryMode = EntryMode.Betrag,
                PaymentTermId = new DefaultablePaymentTerm
                {
                    Id = offenerPostenKredi.ZahlungsbedingungID,
                    UseDefault = personenKonto.ZahlungsbedingungID == offenerPostenKredi.ZahlungsbedingungID
                },
                ISRNumber = offenerPostenKredi.ESRNummer,
                EndToEndId = offenerPostenKredi.Referenz,
                VoucherText = offenerPostenKredi.BuchungsText,
                OwnPaymentId = new DefaultableOwnPayment
                {
                    Id = offenerPostenKredi.BankNr,
                    UseDefault = personenKonto.InterneBankID == offenerPostenKredi.BankNr
                },
                LedgerBooking = beleg != null ? beleg.ToLedgerBooking(defaultCurrency, kontos) : null
            };

            return result;
        }

        /// <summary>
        /// LedgerBooking must be non-null, because its key-currency gross total is read directly
        /// into the open item's amount. When paymentDetail is null, the bank fields become empty
        /// strings and the payment kind falls back to BankPost.
        /// </summary>
        public static OffenerPostenKredi ToOffenerPosten(this CreditorBooking creditorBooking, BankverbindungKredi paymentDetail)
        {
            return new OffenerPostenKredi
            {
                OpID = creditorBooking.CreditorBookingId,
                PkID = creditorBooking.CreditorId,
                ValutaDatum = creditorBooking.OpenInvoiceValueDate,
                RechnungsDatum = creditorBooking.OpenInvoiceVoucherDate,
                FaelligDatum = creditorBooking.ExpiryDate,
                OffenerPostenTyp = creditorBooking.VoucherType.ToOffenerPostenTyp(),
                ZahlungsbedingungID = creditorBooking.PaymentTermId.Id,
                ESRNummer = creditorBooking.ISRNumber,
                Referenz = creditorBooking.EndToEndId,
                BuchungsText = creditorBooking.VoucherText,
                BankNr = creditorBooking.OwnPaymentId.Id,
                BruttoBetragLeitwaehrung = creditorBooking.LedgerBooking.TotalAmountKeyCurrencyGross,
                NebenbuecherTyp = NebenbuecherTyp.Kredi,

                BankID = paymentDetail?.BankId ?? string.Empty,
                KontoNummerIBAN = paymentDetail?.KontoNummerIBAN ?? string.Empty,
                KontoNummerBankPost = paymentDetail?.KontoNummerBankPost ?? string.Empty,
                Zahlungsart = paymentDetail?.ZahlungsartTyp ?? ZahlungsartKrediTyp.BankPost
            };
        }

        /// <summary>
        /// Anzahlung maps to Anzahlung. Any value outside the three listed cases throws
        /// ArgumentException, so a new voucher type must be added here before bookings of that type
        /// can be written.
        /// </summary>
        private static OffenerPostenTyp ToOffenerPostenTyp(this CreditorVoucherType creditorVoucherType)
        {
            switch (creditorVoucherType)
            {
                case CreditorVoucherType.Anzahlung:
                    return OffenerPostenTyp.Anzahlung;
                case CreditorVoucherType.Gutschrift:
                    return OffenerPostenTyp.Rechnung;
                case CreditorVoucherType.Rechnung:
                    return OffenerPostenTyp.Rechnung;
                default:
                    throw new ArgumentException("Unknown type creditorVoucherType");
            }
        }
    }
}
