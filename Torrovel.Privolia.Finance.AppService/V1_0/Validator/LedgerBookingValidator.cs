using FluentValidation;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Validator;

/// <summary>
/// This class implements the validation for the DTO LedgerBooking
/// </summary>
public class LedgerBookingValidator : AbstractValidator<LedgerBooking>
{
    /// <summary>
    /// Implement a Ledger booking validator
    /// </summary>
    public LedgerBookingValidator()
    {
        RuleFor(x => x.VoucherId).GreaterThanOrEqualTo(0);
        RuleFor(x => x.VoucherIdOriginal).GreaterThanOrEqualTo(0);
        // Reference is optional; when set it may hold up to 60 characters.
        When(x => !string.IsNullOrEmpty(x.Reference), () =>
        {
            RuleFor(x => x.Reference).Length(1, 60);
        });
        // A booking needs at least one transaction line; each line is then checked by its own
        // validator.
        RuleFor(x => x.LedgerTransactions).NotEmpty();
        RuleForEach(x => x.LedgerTransactions).SetValidator(new LedgerTransactionValidator());
    }
}
