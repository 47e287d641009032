/*
 * Converts payment terms in both directions between the Zahlungsbedingung domain object and the
 * PaymentTerm DTO, copying only the identifier and the text.
 */
using Sesam.Business.Domain;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;

namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    public static class PaymentTermMapper
    {
        public static PaymentTerm ToPaymentTerm(this Zahlungsbedingung zahlungsbedingung)
        {
            return new PaymentTerm
            {
                PaymentTermId = zahlungsbedingung.ZahlungsbedingungID,
                Name = zahlungsbedingung.Text
            };
        }

        public static Zahlungsbedingung ToZahlungsbedingung(this PaymentTerm paymentTerm)
        {
            // The new Zahlungsbedingung gets only these two members set, and the rest keep
            // whatever defaults its constructor gives.
            return new Zahlungsbedingung
            {
                ZahlungsbedingungID = paymentTerm.PaymentTermId,
                Text = paymentTerm.Name
            };
        }
    }
}
