/*
 * Checks a DebtorBooking with FluentValidation rules declared in the constructor. Optional text
 * fields get a length limit only when filled. The ledger booking is handed to
 * LedgerBookingValidator, which checks each of its ledger transactions in turn.
 */
using FluentValidation;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Validator;

/// <summary>
/// Validate the DebtorBooking property
/// </summary>
public class DebtorBookingValidator : AbstractValidator<DebtorBooking>
{
    /// <summary>
    /// Implement the validator for the debtor booking object
    /// </summary>
    public DebtorBookingValidator()
    {
        When(item => !string.IsNullOrEmpty(item.DebtorBookingId), () =>
        {
            RuleFor(x => x.DebtorBookingId).Length(1, 13);
        });
        RuleFor(x => x.DebtorId).GreaterThanOrEqualTo(1);
        RuleFor(x => x.ExpiryDate).NotNull();
        RuleFor(x => x.VoucherType).NotNull();
        RuleFor(x => x.PaymentTermId).NotNull();
        // UseDefault != true is true for both false and null, so the Id must be 1 to 5 characters
        // unless UseDefault is explicitly true.
        When(item => item.PaymentTermId != null && item.PaymentTermId.UseDefault != true, () =>
        {
            RuleFor(x => x.PaymentTermId.Id).Length(1, 5);
        });
        When(item => !string.IsNullOrEmpty(item.ISRNumber), () =>
        {
            RuleFor(x => x.ISRNumber).Length(1, 27);
        });
        When(item => !string.IsNullOrEmpty(item.EndToEndId), () =>
        {
            RuleFor(x => x.EndToEndId).Length(1, 36);
        });
        RuleFor(x => x.VoucherText).Length(1, 31);
        When(item => !string.IsNullOrEmpty(item.OwnPaymentId?.Id) && item.OwnPaymentId?.UseDefault != true, () =>
        {
            RuleFor(x => x.OwnPaymentId.Id).Length(1, 5);
        });
        // The child validator does not run on a null LedgerBooking, so the NotNull rule below is
        // what rejects a missing one.
        RuleFor(x => x.LedgerBooking).SetValidator(new LedgerBookingValidator());
        RuleFor(x => x.LedgerBooking).NotNull();
    }
}
