/*
 * Copies an internal bank record from the domain into its transfer object, field by field.
 */
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Sesam.Business.Domain;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class InternalBanksMapper
    {
        /// <summary>
        /// Each transfer field takes the matching domain property unchanged, with no conversion,
        /// defaulting or validation. interneBank must therefore be non-null, because every field is
        /// read from it directly.
        /// </summary>
        public static InternalBankDto ToInternalBankDto(this InterneBank interneBank)
                            => new InternalBankDto
            {
                InternalBankId = interneBank.InterneBankID,
                InternalBankType = interneBank.InterneBankTyp,
                IsDisabledInLiquidityPlanning = interneBank.IstInLiquiditaetsPlanungUnterdrueckt,
                PaymentAuthorisationType = interneBank.ZahlungsFreigabeTyp,
                BankId = interneBank.BankID,
                FibuAccountId = interneBank.FibuKontoID,
                AccountNumberBankPost = interneBank.KontoNummerBankPost,
                AccountNumberIban = interneBank.KontoNummerIBAN,
                qriid = interneBank.QRIID,
                AccountNumberQRIban = interneBank.KontoNummerQRIBAN,
                CreditLimit = interneBank.Kreditlimite,
                EsrNumber = interneBank.EsrNummer,
                AccountDescription = interneBank.KontoBeschreibung,
                EbankingSyncDateTimeUtc = interneBank.EbankingSyncDatumZeitUTC,
                EbankingSyncAccountBalance = interneBank.EbankingSyncKontosaldo,
                DtaClientId = interneBank.DtaAuftraggeberID,
                DtaSenderId = interneBank.DtaSenderID
            };

    }
}
