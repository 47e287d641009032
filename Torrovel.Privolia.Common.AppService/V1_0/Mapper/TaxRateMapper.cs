/*
 * Maps a Steuersatz domain tax rate to a TaxRate DTO for a given financial-year span, while the
 * reverse mapping throws NotImplementedException.
 */
using Sesam.Business.Domain;
using System;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;
using System.Linq.Expressions;

namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    public static class TaxRateMapper
    {
        public static TaxRate ToTaxRate(this Steuersatz steuersatz, DateTime startDateGJ, DateTime endDateGJ)
        {
            // The factors are fractions scaled to percent, so a SteuersatzFaktor of 0.077 becomes
            // 7.7. TaxType is always Vat, and both validity dates come from the passed-in year
            // bounds after local-time conversion rather than from the tax rate itself.
            return new TaxRate
            {
                TaxId = steuersatz.SteuersatzID,
                TaxRatePercent = steuersatz.SteuersatzFaktor * 100m,
                AmountType = steuersatz.GetAmountType(),
                TaxAccountId = steuersatz.SteuerKontoID,
                ProposedRate = steuersatz.QuoteFaktor * 100m,
                BookingText = steuersatz.Buchungstext,
                TaxType = TaxType.Vat,
                ValidFromDate = startDateGJ.ToLocalTime().Date,
                ValidToDate = endDateGJ.ToLocalTime().Date
            };
        }

        public static Steuersatz ToSteuersatz(this TaxRate taxRate)
        {
            throw new NotImplementedException("Mapping from a DTO object of type TaxRate to a domain object of type Steuersatz is not implemented yet.");
        }
    }
}
