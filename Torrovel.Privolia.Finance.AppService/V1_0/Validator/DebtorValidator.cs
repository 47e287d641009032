/*
 * Declares FluentValidation rules for a Debtor. AddressId, AccountId and PaymentTermId always get
 * a length range. Optional texts are checked only when non-empty, and the numeric fields must not
 * be negative.
 */
using FluentValidation;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Validator;

/// <summary>
/// This class wraps all the validation for the Debtor Dto.
/// </summary>
public class DebtorValidator : AbstractValidator<Debtor>
{
    /// <summary>
    /// Init the Debtor validator and rules.
    /// </summary>
    public DebtorValidator()
    {
        RuleFor(x => x.AddressId).Length(1, 13);
        RuleFor(x => x.DebtorId).GreaterThanOrEqualTo(0);
        // An empty string would fail Length(1, 21), so this guard lets an empty or null MatchCode
        // pass. AddressId above has no such guard, so an empty one fails.
        When(x => !string.IsNullOrEmpty(x.MatchCode), () =>
        {
            RuleFor(x => x.MatchCode).Length(1, 21);
        });
        When(x => !string.IsNullOrEmpty(x.Name), () =>
        {
            RuleFor(x => x.Name).Length(1, 41);
        });
        RuleFor(x => x.CreditLine).GreaterThanOrEqualTo(0.0m);
        RuleFor(x => x.AccountId).Length(1, 13);
        When(x => !string.IsNullOrEmpty(x.RevenueAccountId), () =>
        {
            RuleFor(x => x.RevenueAccountId).Length(1, 13);
        });
        When(x => !string.IsNullOrEmpty(x.SupplierNumber), () =>
        {
            RuleFor(x => x.SupplierNumber).Length(1, 25);
        });
        RuleFor(x => x.PaymentTermId).Length(1, 5);
        RuleFor(x => x.ReminderId).GreaterThanOrEqualTo(0);
        RuleFor(x => x.Balance).GreaterThanOrEqualTo(0.0m);
    }
}
