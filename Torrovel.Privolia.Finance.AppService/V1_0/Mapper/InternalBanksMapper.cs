using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Sesam.Business.Domain;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    /// <summary>
    /// One-way mapping of the company's own bank accounts to a transfer object; nothing maps back.
    /// </summary>
    public static class InternalBanksMapper
    {
        /// <summary>
        /// A direct field copy with no defaults or conversion; a null source throws.
        /// </summary>
        public static InternalBankDto ToInternalBankDto(this InterneBank o)
                            => new InternalBankDto
            {
                InternalBankId = o.InterneBankID,
                InternalBankType = o.InterneBankTyp,
                IsDisabledInLiquidityPlanning = o.IstInLiquiditaetsPlanungUnterdrueckt,
                PaymentAuthorisationType = o.ZahlungsFreigabeTyp,
                BankId = o.BankID,
                FibuAccountId = o.FibuKontoID,
                AccountNumberBankPost = o.KontoNummerBankPost,
                AccountNumberIban = o.KontoNummerIBAN,
                qriid = o.QRIID,
                AccountNumberQRIban = o.KontoNummerQRIBAN,
                CreditLimit = o.Kreditlimite,
                EsrNumber = o.EsrNummer,
                AccountDescription = o.KontoBeschreibung,
                EbankingSyncDateTimeUtc = o.EbankingSyncDatumZeitUTC,
                EbankingSyncAccountBalance = o.EbankingSyncKontosaldo,
                DtaClientId = o.DtaAuftraggeberID,
                DtaSenderId = o.DtaSenderID
            };

    }
}
