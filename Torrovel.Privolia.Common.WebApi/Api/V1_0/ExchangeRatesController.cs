/*
 * Offers the version 1 exchange rate endpoints: listing the rates for a tenant and financial year,
 * or fetching one rate by currency, day and booking type. Requests go through the injected
 * exchange rate service after the constructor has given it the configured tenant config file name.
 * The caller is identified by the identity id from User.
 */
using System;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Shared.Extensions;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Configuration;
using Torrovel.Privolia.Common.AppService.V1_0;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0
{
    /// <summary>
    /// ExchangeRatesController (currency price)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class ExchangeRatesController : Cytarel.Core.WebApi.Controllers.Common.V1_0.ExchangeRatesControllerBase
    {
        // Set and read only within the constructor.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public ExchangeRatesController(IExchangeRateAppService exchangeRateAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(exchangeRateAppService)
        {
            // Throws InvalidCastException during construction when the service is not an
            // AppServiceBase.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)ExchangeRateAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId)
        {
            return Ok(ExchangeRateAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId));
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string currencyId,
            [FromQuery] DateTime dayDate,
            [FromQuery] BookingType bookingType)
        {
            // A rate is keyed by currencyId, dayDate and bookingType together. If the query omits
            // dayDate or bookingType, model binding leaves DateTime's default and the enum's zero
            // value, and these are passed on as they are.
            var entity = ExchangeRateAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, currencyId, dayDate, bookingType);
            // If the service finds no matching rate it returns null, which gives 404.
            if (entity == null)
            {
                return NotFound();
            }

            return Ok(entity);
        }
    }
}
