/*
 * Translates between the domain KontoTyp and the DTO AccountType enums in both directions, pairing
 * Aufwand, Bestand and Ertrag by name and Zusatz with Zusatzkonto.
 */
namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    using Sesam.Business.Domain;
    using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;
    using System;

    public static class AccountTypeMapper
    {
        public static AccountType ToAccountType(this KontoTyp kontoTyp)
        {
            switch(kontoTyp)
            {
                case KontoTyp.Aufwand: return AccountType.Aufwand;
                case KontoTyp.Bestand: return AccountType.Bestand;
                case KontoTyp.Ertrag: return AccountType.Ertrag;
                case KontoTyp.Zusatz: return AccountType.Zusatzkonto;

                // Any other value, including an undefined numeric cast, is rejected with
                // ArgumentOutOfRangeException carrying the offending value. Adding a member to
                // either enum therefore needs a matching case in both methods.
                default: throw new ArgumentOutOfRangeException(nameof(kontoTyp), kontoTyp, $"Not supported {nameof(KontoTyp)}");
            }
        }

        public static KontoTyp ToKontoTyp(this AccountType accountType)
        {
            switch(accountType)
            {
                case AccountType.Aufwand: return KontoTyp.Aufwand;
                case AccountType.Bestand: return KontoTyp.Bestand;
                case AccountType.Ertrag: return KontoTyp.Ertrag;
                case AccountType.Zusatzkonto: return KontoTyp.Zusatz;

                default: throw new ArgumentOutOfRangeException(nameof(accountType), accountType, $"Not supported {nameof(AccountType)}");
            }
        }
    }
}
