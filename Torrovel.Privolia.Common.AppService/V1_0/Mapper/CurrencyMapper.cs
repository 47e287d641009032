/*
 * Maps a Waehrung domain object to a Currency DTO, while the reverse direction throws
 * NotImplementedException.
 */
using Sesam.Business.Domain;
using System;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using System.Linq.Expressions;

namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    public static class CurrencyMapper
    {
        public static Currency ToCurrency(this Waehrung waehrung)
        {
            // FixedExchangeRate multiplies the rate by the unit count, so Kurs 0.25 with Einheiten
            // 100 gives 25, while UnitFactor keeps the plain count. Rounding is always 0, and the
            // state id comes from CurrencyStateMapper.
            return new Currency
            {
                CurrencyId = waehrung.Kuerzel,
                Name = waehrung.Name,
                FixedExchangeRate = waehrung.Kurs * waehrung.Einheiten,
                UnitFactor = waehrung.Einheiten,
                Rounding = 0m,
                TypeCurrencyStateId = waehrung.GetTypeCurrencyStateId()
            };
        }

        public static Waehrung ToWaehrung(this Currency currency)
        {
            throw new NotImplementedException("Mapping from a DTO object of type Currency to a domain object of type Waehrung is not implemented yet.");
        }
    }
}
