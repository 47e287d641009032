/*
 * Converts creditor bank connections to and from the payment-detail transfer object. Reading
 * merges the connection with its bank record and splits the bank's fourth line into postal code
 * and city. Writing either creates a new connection or overwrites an existing one field by field.
 * Both writing paths apply the same rule: a non-empty IBAN forces the IBAN payment kind and clears
 * the bank or postal account number. The payment-kind translation itself lives in
 * CreditorPaymentDetailTypeMapper.
 */
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Business.Domain;
using System;
namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class CreditorPaymentDetailMapper
    {
        /// <summary>
        /// bank and its BankZeile4 must be non-null. The fourth bank line is split at its first
        /// space, so "3000 Bern West" gives postal code "3000" and city "Bern West". A line without
        /// a space gives the whole line as the postal code and an empty city. PostalAccountNumber
        /// is filled only for Post2 connections and is empty otherwise.
        /// </summary>
        public static CreditorPaymentDetail ToCreditorPaymentDetail(this BankverbindungKredi bankverbindung, Bank bank)
            => new CreditorPaymentDetail
            {
                PaymentType = CreditorPaymentDetailTypeMapper.ToCreditorPaymentDetailType(bankverbindung.ZahlungsartTyp),
                CreditorId = bankverbindung.PkID,
                IsDefault = bankverbindung.IstStandardBankverbindung,
                ClearingNumber = bankverbindung.BankId,
                AccountNumber = bankverbindung.KontoNummerBankPost,
                AccountIbanNumber = bankverbindung.KontoNummerIBAN,
                ESRParticipant = bankverbindung.ESRTeilnehmerNummerKreditor,
                PostalAccountNumber = bankverbindung.ZahlungsartTyp.IsPost() ? bankverbindung.KontoNummerBankPost : string.Empty,
                ExternalDescription = bankverbindung.BankverbindungID,
                Bic = bank.Swift,
                Name = bank.BankZeile1,
                Address1 = bank.BankZeile2,
                Address2 = bank.BankZeile3,
                PostalCode = bank.BankZeile4.Split()[0],
                City = bank.BankZeile4.Contains(' ') ? bank.BankZeile4.Substring(bank.BankZeile4.IndexOf(" ") + 1) : string.Empty,
            };

        /// <summary>
        /// A non-empty AccountIbanNumber wins over PaymentType: the kind becomes AccountIBAN and
        /// KontoNummerBankPost is emptied. For example, an IBAN given together with AccountNumber
        /// "12-345-6" stores no account number. Without an IBAN, PaymentType is translated, which
        /// throws for any type that has no domain counterpart.
        /// </summary>
        public static Bankverbindung ToBankverbindungKredi(this CreditorPaymentDetail creditorPaymentDetail)
        {
            return new BankverbindungKredi
            {
                ZahlungsartTyp = !string.IsNullOrEmpty(creditorPaymentDetail.AccountIbanNumber) ? ZahlungsartKrediTyp.AccountIBAN : creditorPaymentDetail.PaymentType.ToZahlungsartKrediType(),
                PkID = creditorPaymentDetail.CreditorId,
                BankId = creditorPaymentDetail.ClearingNumber,
                IstStandardBankverbindung = creditorPaymentDetail.IsDefault,
                KontoNummerBankPost = !string.IsNullOrEmpty(creditorPaymentDetail.AccountIbanNumber) ? string.Empty : creditorPaymentDetail.AccountNumber,
                KontoNummerIBAN = creditorPaymentDetail.AccountIbanNumber,
                ESRTeilnehmerNummerKreditor = creditorPaymentDetail.ESRParticipant,
                BankverbindungID = creditorPaymentDetail.ExternalDescription
            };

        }

        /// <summary>
        /// Applies the same field rules as ToBankverbindungKredi to an existing connection in place
        /// and returns that same instance. A change to either method's rules has to be made in
        /// both.
        /// </summary>
        public static Bankverbindung UpdateWith(this BankverbindungKredi bankverbindungDestination, CreditorPaymentDetail creditorPaymentDetail)
        {
            bankverbindungDestination.ZahlungsartTyp = !string.IsNullOrEmpty(creditorPaymentDetail.AccountIbanNumber) ? ZahlungsartKrediTyp.AccountIBAN : creditorPaymentDetail.PaymentType.ToZahlungsartKrediType();
            bankverbindungDestination.PkID = creditorPaymentDetail.CreditorId;
            bankverbindungDestination.BankId = creditorPaymentDetail.ClearingNumber;
            bankverbindungDestination.IstStandardBankverbindung = creditorPaymentDetail.IsDefault;
            bankverbindungDestination.KontoNummerBankPost = !string.IsNullOrEmpty(creditorPaymentDetail.AccountIbanNumber) ? string.Empty : creditorPaymentDetail.AccountNumber;
            bankverbindungDestination.KontoNummerIBAN = creditorPaymentDetail.AccountIbanNumber;
            bankverbindungDestination.ESRTeilnehmerNummerKreditor = creditorPaymentDetail.ESRParticipant;
            bankverbindungDestination.BankverbindungID = creditorPaymentDetail.ExternalDescription;

            return bankverbindungDestination;
        }

        /// <summary>
        /// True only for Post2; every other kind, postal or not, returns false.
        /// </summary>
        private static bool IsPost(this ZahlungsartKrediTyp zahlungsartTyp)
        {
            return zahlungsartTyp == ZahlungsartKrediTyp.Post2;
        }

    }
}
