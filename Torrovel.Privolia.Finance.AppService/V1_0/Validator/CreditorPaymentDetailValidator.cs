/*
 * Declares the FluentValidation rules for a creditor's payment details: a non-null payment type, a
 * non-negative creditor id, length caps on bank and postal identifiers, and a bounded external
 * description.
 */
using FluentValidation;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Validator;

public class CreditorPaymentDetailValidator : AbstractValidator<CreditorPaymentDetail>
{
    public CreditorPaymentDetailValidator()
    {
        RuleFor(x => x.PaymentType).NotNull();
        RuleFor(x => x.CreditorId).GreaterThanOrEqualTo(0);
        // Empty values skip these rules and the minimum is 0, so only the maximum lengths take
        // effect.
        RuleFor(x => x.ClearingNumber).Length(0, 13).When(x => !string.IsNullOrEmpty(x.ClearingNumber));
        RuleFor(x => x.AccountNumber).Length(0,25).When(x => !string.IsNullOrEmpty(x.AccountNumber));
        RuleFor(x => x.AccountIbanNumber).Length(0, 35).When(x => !string.IsNullOrEmpty(x.AccountIbanNumber));
        RuleFor(x => x.ESRParticipant).Length(0, 17).When(x => !string.IsNullOrEmpty(x.ESRParticipant));
        RuleFor(x => x.PostalAccountNumber).Length(0, 25).When(x => !string.IsNullOrEmpty(x.PostalAccountNumber));
        RuleFor(x => x.ExternalDescription).Length(1, 13);
    }
}
