/*
 * Declares the FluentValidation rules for a creditor record: length-bounded address, account and
 * payment term ids, optional match code, name, expense account and customer number, and a
 * non-negative id, credit line and balance.
 */
using FluentValidation;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Validator;

public class CreditorValidator : AbstractValidator<Creditor>
{
    public CreditorValidator()
    {
        RuleFor(x => x.AddressId).Length(1, 13);
        RuleFor(x => x.CreditorId).GreaterThanOrEqualTo(0);
        // An empty match code or name skips its rule, so only the 21 and 41 character caps apply
        // to them.
        RuleFor(x => x.MatchCode).Length(1, 21).When(x => !string.IsNullOrEmpty(x.MatchCode));
        RuleFor(x => x.Name).Length(1, 41).When(x => !string.IsNullOrEmpty(x.Name));
        RuleFor(x => x.CreditLine).GreaterThanOrEqualTo(0);
        RuleFor(x => x.AccountId).Length(1, 13);
        RuleFor(x => x.ExpenseAccountId).Length(1, 13).When(x => !string.IsNullOrEmpty(x.ExpenseAccountId));
        RuleFor(x => x.CustomerNumber).Length(1, 25).When(x => !string.IsNullOrEmpty(x.CustomerNumber));
        RuleFor(x => x.PaymentTermId).Length(1, 5);
        RuleFor(x => x.Balance).GreaterThanOrEqualTo(0);
    }
}
