/*
 * Builds ExchangeRate DTOs marked PostingType.Entry, either from a daily rate record or from a
 * currency paired with a caller-supplied start date.
 */
using Sesam.Business.Domain;
using System;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using System.Linq.Expressions;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;

namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    public static class ExchangeRateMapper
    {
        public static ExchangeRate ToExchangeRate(this Tageskurs tageskurs)
        {
            // Takes the mid rate, and converts the UTC validity timestamp to the server's local
            // time before taking the date, so near midnight the day can differ from the UTC day.
            return new ExchangeRate
            {
                CurrencyId = tageskurs.Kuerzel,
                PostingType = PostingType.Entry,
                ValidFromDate = tageskurs.GueltigAbDatumZeitUTC.ToLocalTime().Date,
                ExchangeRateValue = tageskurs.MittelKurs
            };
        }

        /// <summary>
        /// Uses beginGJ unchanged, with no local-time conversion, and uses Kurs alone without
        /// multiplying it by Einheiten as CurrencyMapper does.
        /// </summary>
        public static ExchangeRate ToExchangeRate(this Waehrung waehrung, DateTime beginGJ)
        {
            return new ExchangeRate
            {
                CurrencyId = waehrung.Kuerzel,
                PostingType = PostingType.Entry,
                ValidFromDate = beginGJ,
                ExchangeRateValue = waehrung.Kurs
            };
        }
    }
}
