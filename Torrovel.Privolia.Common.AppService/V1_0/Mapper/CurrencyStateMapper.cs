/*
 * Turns the activation flag of a Waehrung into a currency state id, giving 1 when it is active and
 * 2 otherwise.
 */
using Sesam.Business.Domain;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using System.Linq.Expressions;

namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    public static class CurrencyStateMapper
    {
        /// <summary>
        /// These read-only ids are what GetTypeCurrencyStateId returns, and they become
        /// TypeCurrencyStateId on the Currency DTO.
        /// </summary>
        static readonly int TYPCURRENCYSTATE_ACTIVE = 1;
        static readonly int TYPCURRENCYSTATE_NOT_ACTIVE = 2;

        public static int GetTypeCurrencyStateId(this Waehrung waehrung)
        {
            if (waehrung.IstAktiviert)
            {
                return TYPCURRENCYSTATE_ACTIVE;
            }
            return TYPCURRENCYSTATE_NOT_ACTIVE;
        }
    }
}
