/*
 * Checks an incoming Address DTO against FluentValidation length limits, with one rule per text
 * field.
 */
namespace Torrovel.Privolia.Common.AppService.V1_0.Validator
{
    using Cytarel.Core.WebApi.Dtos.Common.V1_0;
    using FluentValidation;

    public class AddressValidator : AbstractValidator<Address>
    {
        public AddressValidator()
        {
            // AddressId is checked unconditionally. An empty string fails the 1 to 13 range, while
            // null passes because FluentValidation's length rule treats null as valid.
            RuleFor(x => x.AddressId).Length(1, 13);
            // The When guard skips each optional field that is null or empty, so only the maximum
            // applies; a 22-character MatchCode fails and an empty one passes.
            RuleFor(x => x.MatchCode).Length(1, 21).When(x => !string.IsNullOrEmpty(x.MatchCode));
            RuleFor(x => x.Title).Length(1, 41).When(x => !string.IsNullOrEmpty(x.Title));
            RuleFor(x => x.TitlePersonal).Length(1, 65).When(x => !string.IsNullOrEmpty(x.TitlePersonal));
            RuleFor(x => x.Name).Length(1, 41).When(x => !string.IsNullOrEmpty(x.Name));
            RuleFor(x => x.Address1).Length(1, 41).When(x => !string.IsNullOrEmpty(x.Address1));
            RuleFor(x => x.Address2).Length(1, 41).When(x => !string.IsNullOrEmpty(x.Address2));
            RuleFor(x => x.Address3).Length(1, 41).When(x => !string.IsNullOrEmpty(x.Address3));
            RuleFor(x => x.PostalCode).Length(1, 11).When(x => !string.IsNullOrEmpty(x.PostalCode));
            RuleFor(x => x.City).Length(1, 41).When(x => !string.IsNullOrEmpty(x.City));
            RuleFor(x => x.CountryId).Length(1, 3).When(x => !string.IsNullOrEmpty(x.CountryId));
            // A non-empty LanguageId must be exactly one character long, while CountryId above
            // allows up to three.
            RuleFor(x => x.LanguageId).Length(1, 1).When(x => !string.IsNullOrEmpty(x.LanguageId));
            RuleFor(x => x.PhoneNumber1).Length(1, 21).When(x => !string.IsNullOrEmpty(x.PhoneNumber1));
            RuleFor(x => x.PhoneNumber2).Length(1, 21).When(x => !string.IsNullOrEmpty(x.PhoneNumber2));
            RuleFor(x => x.Mobile).Length(1, 21).When(x => !string.IsNullOrEmpty(x.Mobile));
            RuleFor(x => x.Fax).Length(1, 21).When(x => !string.IsNullOrEmpty(x.Fax));
            RuleFor(x => x.EMail).Length(1, 41).When(x => !string.IsNullOrEmpty(x.EMail));
            RuleFor(x => x.Internet).Length(1, 61).When(x => !string.IsNullOrEmpty(x.Internet));
        }
    }
}
