using FluentValidation;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Validator;

/// <summary>
/// This class wraps the validations for the DTO class LedgerTransaction
/// </summary>
public class LedgerTransactionValidator : AbstractValidator<LedgerTransaction>
{
    /// <summary>
    /// Init validations the ledger transaction
    /// </summary>
    public LedgerTransactionValidator()
    {
        RuleFor(x => x.AccountId).Length(1, 13);
        RuleFor(x => x.AccountType).NotNull();
        // The null-conditional lets a missing tax rate pass without checking its Id.
        When(x => !string.IsNullOrEmpty(x.TaxRateId?.Id), () =>
        {
            RuleFor(x => x.TaxRateId.Id).Length(1, 5);
        });
        // Text is required, between one and 61 characters.
        RuleFor(x => x.Text).Length(1, 61);
        // A null entry in CostBookings is not checked by the child validator.
        RuleForEach(x => x.CostBookings).SetValidator(new CostBookingValidator());
    }
}
