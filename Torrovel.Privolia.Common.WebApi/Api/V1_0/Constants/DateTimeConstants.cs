/*
 * Supplies fixed lower and upper date bounds, each parsed once from an ISO-format string when the
 * class first initializes.
 */
using System;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0.Constants
{
    public static class DateTimeConstants
    {
        public static DateTime DateTimeMinValue = DateTime.Parse("1900-01-01");
        public static DateTime DateTimeMaxValue = DateTime.Parse("2999-12-31");
    }
}
