/*
 * Declares the FluentValidation rules for a creditor booking: length caps on optional text, a
 * creditor id of at least 1, a non-null expiry date, entry mode and payment term, and nested
 * ledger booking checks.
 */
using FluentValidation;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Validator;

public class CreditorBookingValidator : AbstractValidator<CreditorBooking>
{
    public CreditorBookingValidator()
    {
        RuleFor(x => x.CreditorBookingId).Length(1, 13).When(item => !string.IsNullOrEmpty(item.CreditorBookingId));
        RuleFor(x => x.CreditorId).GreaterThanOrEqualTo(1);
        RuleFor(x => x.ExpiryDate).NotNull();
        RuleFor(x => x.EntryMode).NotNull();
        RuleFor(x => x.PaymentTermId).NotNull();
        // The null guard keeps the Id access from running on a missing term.
        RuleFor(x => x.PaymentTermId.Id).Length(1, 5).When(item => item.PaymentTermId != null && item.PaymentTermId.UseDefault != true);
        RuleFor(x => x.ISRNumber).Length(1, 27).When(item => !string.IsNullOrEmpty(item.ISRNumber));
        RuleFor(x => x.EndToEndId).Length(1, 36).When(item => !string.IsNullOrEmpty(item.EndToEndId));
        RuleFor(x => x.VoucherText).Length(1, 31);
        // A null own payment or an empty Id skips this rule, so only the five-character cap can
        // fail, e.g. Id "123456" with UseDefault false.
        RuleFor(x => x.OwnPaymentId.Id).Length(1,5).When(item => !string.IsNullOrEmpty(item.OwnPaymentId?.Id) && item.OwnPaymentId?.UseDefault != true);
        RuleFor(x => x.LedgerBooking).SetValidator(new LedgerBookingValidator());
        // The nested validator does not flag a missing ledger booking; this rule does.
        RuleFor(x => x.LedgerBooking).NotNull();
    }
}
