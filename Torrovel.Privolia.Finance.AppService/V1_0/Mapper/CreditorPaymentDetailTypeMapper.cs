/*
 * Translates between the domain's creditor payment kinds and the API's payment-detail types. The
 * two switches are not inverses of each other. Several domain kinds share one API type, and
 * converting back picks a single kind, so a round trip can change the stored kind. Both methods
 * throw ArgumentOutOfRangeException for any value they do not list.
 */
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Business.Domain;
using System;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class CreditorPaymentDetailTypeMapper
    {        
        /// <summary>
        /// Every listed domain kind has a target, but some targets are shared. EuroCheque, Cash and
        /// CheckingAccount all become Qriid, BankPost and Post3 both become BankPostNumber, and
        /// Post1 and AccountIBAN both become PostButton.
        /// </summary>
        public static CreditorPaymentDetailType ToCreditorPaymentDetailType(this ZahlungsartKrediTyp zahlungsartTyp)
        {
            switch (zahlungsartTyp)
            {
                case ZahlungsartKrediTyp.BankPost:
                    return CreditorPaymentDetailType.BankPostNumber;
                case ZahlungsartKrediTyp.EuroCheque:
                    return CreditorPaymentDetailType.Qriid;
                case ZahlungsartKrediTyp.Cash:
                    return CreditorPaymentDetailType.Qriid;
                case ZahlungsartKrediTyp.CheckingAccount:
                    return CreditorPaymentDetailType.Qriid;
                case ZahlungsartKrediTyp.Post1:
                    return CreditorPaymentDetailType.PostButton;
                case ZahlungsartKrediTyp.Post2:
                    return CreditorPaymentDetailType.Giro;
                case ZahlungsartKrediTyp.Post3:
                    return CreditorPaymentDetailType.BankPostNumber;
                case ZahlungsartKrediTyp.Post4:
                    return CreditorPaymentDetailType.NestleClientNumber;
                case ZahlungsartKrediTyp.Post5:
                    return CreditorPaymentDetailType.EDI;
                case ZahlungsartKrediTyp.AccountIBAN:
                    return CreditorPaymentDetailType.PostButton;
                case ZahlungsartKrediTyp.QRIBAN:
                    return CreditorPaymentDetailType.ESR;
                case ZahlungsartKrediTyp.ESR:
                    return CreditorPaymentDetailType.PhoneReference;
                case ZahlungsartKrediTyp.AdHoc:
                    return CreditorPaymentDetailType.CashOnDelivery;
                default:
                    throw new ArgumentOutOfRangeException(nameof(zahlungsartTyp), zahlungsartTyp, "Not supported ZahlungsartKrediTyp");
            }
        }

        /// <summary>
        /// Each API type comes back as exactly one domain kind. Qriid always returns
        /// CheckingAccount, so a stored EuroCheque or Cash that is read and written back becomes
        /// CheckingAccount. BankPostNumber returns BankPost and never Post3, and PostButton returns
        /// AccountIBAN and never Post1. Any API value without a case here throws.
        /// </summary>
        public static ZahlungsartKrediTyp ToZahlungsartKrediType(this CreditorPaymentDetailType creditorPaymentDetailType)
        {

            switch (creditorPaymentDetailType)
            {
                case CreditorPaymentDetailType.BankPostNumber:
                    return ZahlungsartKrediTyp.BankPost;
                case CreditorPaymentDetailType.Qriid:
                    return ZahlungsartKrediTyp.CheckingAccount;
                case CreditorPaymentDetailType.Giro:
                    return ZahlungsartKrediTyp.Post2;
                case CreditorPaymentDetailType.NestleClientNumber:
                    return ZahlungsartKrediTyp.Post4;
                case CreditorPaymentDetailType.EDI:
                    return ZahlungsartKrediTyp.Post5;
                case CreditorPaymentDetailType.PostButton:
                    return ZahlungsartKrediTyp.AccountIBAN;
                case CreditorPaymentDetailType.ESR:
                    return ZahlungsartKrediTyp.QRIBAN;
                case CreditorPaymentDetailType.PhoneReference:
                    return ZahlungsartKrediTyp.ESR;
                case CreditorPaymentDetailType.CashOnDelivery:
                    return ZahlungsartKrediTyp.AdHoc;
                default:
                    throw new ArgumentOutOfRangeException(nameof(creditorPaymentDetailType), creditorPaymentDetailType, "Not supported CreditorPaymentDetailType");
            }
        }
    }
}
