/*
 * Checks a cost booking: a non-empty cost center or unit id must be 1 to 13 characters, and Text 1
 * to 61.
 */
using FluentValidation;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Validator;

public class CostBookingValidator : AbstractValidator<CostBooking>
{
    public CostBookingValidator()
    {
        RuleFor(x => x.CostCenterCostUnit1Id).Length(1, 13).When(x => !string.IsNullOrEmpty(x.CostCenterCostUnit1Id));
        RuleFor(x => x.Text).Length(1, 61);
    }
}
