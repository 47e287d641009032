using System;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0.Constants
{
    /// <summary>
    /// Some constants used within webapi
    /// </summary>
    public static class DateTimeConstants
    {
        /// <summary>
        /// The date time minimum value.
        /// </summary>
        public static DateTime DateTimeMinValue = DateTime.Parse("1900-01-01");

        /// <summary>
        /// The date time maximum value.
        /// </summary>
        public static DateTime DateTimeMaxValue = DateTime.Parse("2999-12-31");
    }
}
