using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Sesam.Business.Domain;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper;

/// <summary>
/// This class wraps the domain mapper for a <see cref="CostBooking"/>.
/// </summary>
public static class CostBookingMapping
{
    /// <summary>
    /// Create a <see cref="CostBooking"/> from an AbstractBuchung
    /// </summary>
    /// <param name="buchung">The <see cref="AbstractBuchung"/> to create the DTO from.</param>
    public static CostBooking ToCostBooking(this Buchung buchung)
    {
        // The amount taken is the gross amount in the lead currency, and the cost center id comes
        // from the account id.
        return new CostBooking()
        {
            Amount = buchung.BruttoBetragLeitwaehrung,
            CostCenterCostUnit1Id = buchung.KontoID,
            Text = buchung.BuchungsText
        };
    }
}
