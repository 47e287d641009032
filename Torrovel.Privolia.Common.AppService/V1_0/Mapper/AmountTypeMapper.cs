/*
 * Derives the AmountType reported for a tax rate from its EingabewertIstNettobetrag flag: true
 * yields GrossAmount and false yields NetAmount.
 */
namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    using Sesam.Business.Domain;
    using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;

    public static class AmountTypeMapper
    {
        public static AmountType GetAmountType(this Steuersatz steuersatz)
        {
            if(steuersatz.EingabewertIstNettobetrag)
            {
                return AmountType.GrossAmount;
            }
            else
            {
                return AmountType.NetAmount;
            }
        }
    }
}
