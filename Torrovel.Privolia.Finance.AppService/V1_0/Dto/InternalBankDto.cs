/*
 * Carries one internal bank account: its id and InterneBankTyp, its liquidity-planning flag, its
 * payment authorisation type, and its bank and FibuAccount ids. It also holds account numbers in
 * several formats, a credit limit, an ESR number and description, the time and balance of the last
 * e-banking sync, and two DTA ids.
 */
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Base;
using Sesam.Business.Domain;
using System;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Dto
{
    public class InternalBankDto : BaseDto
    {

        public string InternalBankId { get; set; }
        /// <summary>
        /// InterneBankTyp and ZahlungsFreigabeTyp are Sesam.Business.Domain types, so this DTO
        /// passes domain types straight through.
        /// </summary>
        public InterneBankTyp InternalBankType { get; set; }
        public bool IsDisabledInLiquidityPlanning { get; set; }
        public ZahlungsFreigabeTyp PaymentAuthorisationType { get; set; }
        public string BankId { get; set; }
        public string FibuAccountId { get; set; }
        public string AccountNumberBankPost { get; set; }
        public string AccountNumberIban { get; set; }
        public string qriid { get; set; }
        public string AccountNumberQRIban { get; set; }
        public decimal CreditLimit { get; set; }
        public string EsrNumber { get; set; }
        public string AccountDescription { get; set; }
        public DateTime EbankingSyncDateTimeUtc { get; set; }
        public decimal EbankingSyncAccountBalance { get; set; }
        public string DtaClientId { get; set; }
        public string DtaSenderId { get; set; }
    }
}
