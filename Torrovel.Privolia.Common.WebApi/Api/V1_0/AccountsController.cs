/*
 * Serves the version 1 account endpoints by forwarding each request to the injected account
 * application service, behind the readwrite_access policy. Before any action runs, the constructor
 * hands the configured tenant config file name to that service. Each action then passes the
 * current user's identity id, taken from User, together with the tenant and financial-year ids.
 * The action wraps the service result in an HTTP response.
 */
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Shared.Extensions;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Common.AppService;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Configuration;
using Torrovel.Privolia.Common.AppService.V1_0;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0
{
    /// <summary>
    /// Controller des Enums Group bzw. der Tabelle Account (in der model für die API:Konto)
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight(new UserRight[] { })]
    public class AccountsController : Cytarel.Core.WebApi.Controllers.Common.V1_0.AccountsControllerBase
    {
        // Filled in the constructor; within this class it is read only there.
        private readonly Sage50CommonConfiguration sage50CommonConfiguration;

        /// <inheritdoc />
        public AccountsController(IAccountAppService accountAppService, IOptions<Sage50CommonConfiguration> sage50CommonConfiguration)
            : base(accountAppService)
        {
            // IOptions.Value is read once per controller instance. The cast on the next line
            // requires the injected service to derive from AppServiceBase, or construction throws
            // InvalidCastException.
            this.sage50CommonConfiguration = sage50CommonConfiguration.Value;
            ((AppServiceBase)AccountAppService).TenantConfigFileName = this.sage50CommonConfiguration.MandantConfigFileName;
        }

        /// <inheritdoc />
        public override IActionResult GetAll(
            string tenantId,
            string financialYearId)
        {
            // The service result is sent with 200 whatever it contains, including an empty list.
            return Ok(AccountAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId));
        }

        /// <inheritdoc />
        public override IActionResult GetById(
            string tenantId,
            string financialYearId,
            string accountId)
        {
            var entity = AccountAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, accountId);
            // A null from the service maps to 404. Any other entity is returned with 200.
            if (entity == null)
            {
                return NotFound();
            }

            return Ok(entity);
        }
    }
}
