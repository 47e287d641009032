namespace Torrovel.Privolia.Common.AppService.V1_0.Validator
{
    using Cytarel.Core.WebApi.Dtos.Common.V1_0;
    using FluentValidation;

    /// <summary>
    /// Checks only string lengths of an Address; it enforces no formats and needs no field other
    /// than AddressId.
    /// </summary>
    public class AddressValidator : global::FluentValidation.AbstractValidator<Address>
    {
        public AddressValidator()
        {
            // AddressId has no When guard, so it must hold 1 to 13 characters; an empty string
            // fails this rule.
            global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.AddressId), 1, 13);
            // Each optional field is checked only when non-empty, so null or "" passes and the
            // minimum of 1 only matters once a value exists.
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.MatchCode), 1, 21), x => !string.IsNullOrEmpty(x.MatchCode));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.Title), 1, 41), x => !string.IsNullOrEmpty(x.Title));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.TitlePersonal), 1, 65), x => !string.IsNullOrEmpty(x.TitlePersonal));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.Name), 1, 41), x => !string.IsNullOrEmpty(x.Name));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.Address1), 1, 41), x => !string.IsNullOrEmpty(x.Address1));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.Address2), 1, 41), x => !string.IsNullOrEmpty(x.Address2));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.Address3), 1, 41), x => !string.IsNullOrEmpty(x.Address3));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.PostalCode), 1, 11), x => !string.IsNullOrEmpty(x.PostalCode));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.City), 1, 41), x => !string.IsNullOrEmpty(x.City));
            // CountryId may hold up to 3 characters, so a two-letter code passes as well.
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.CountryId), 1, 3), x => !string.IsNullOrEmpty(x.CountryId));
            // LanguageId allows exactly one character when present.
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.LanguageId), 1, 1), x => !string.IsNullOrEmpty(x.LanguageId));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.PhoneNumber1), 1, 21), x => !string.IsNullOrEmpty(x.PhoneNumber1));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.PhoneNumber2), 1, 21), x => !string.IsNullOrEmpty(x.PhoneNumber2));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.Mobile), 1, 21), x => !string.IsNullOrEmpty(x.Mobile));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.Fax), 1, 21), x => !string.IsNullOrEmpty(x.Fax));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.EMail), 1, 41), x => !string.IsNullOrEmpty(x.EMail));
            global::FluentValidation.DefaultValidatorOptions.When(global::FluentValidation.DefaultValidatorExtensions.Length(RuleFor(x => x.Internet), 1, 61), x => !string.IsNullOrEmpty(x.Internet));
        }
    }
}
