using System.Collections.Generic;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

using Torrovel.Privolia.Finance.AppService;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Torrovel.Privolia.Finance.AppService.V1_0.Interface;
using Torrovel.Privolia.Finance.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Finance.WebApi.Configuration;
using Torrovel.Privolia.Shared.Extensions;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0
{
    /// <summary>
    /// InternalBanks controller implementation
    /// </summary>
    [ApiVersion("1")]
    [Authorize("readwrite_access")]
    [RequiredSage50UserRight]
    public class InternalBanksController : InternalBanksControllerBase
    {
        /// <summary>
        /// Bound once per controller instance; only MandantConfigFileName is read, in the
        /// constructor.
        /// </summary>
        private readonly Sage50ReweConfiguration sage50ReweConfiguration;

        /// <summary>
        /// Creates an instance of InternalBanksController
        /// </summary>
        /// <param name="internalBanksAppService">InternalBanks application service</param>
        /// <param name="sage50ReweConfiguration">Privolia Rewe configuration</param>
        public InternalBanksController(IInternalBanksAppService internalBanksAppService, IOptions<Sage50ReweConfiguration> sage50ReweConfiguration)
            : base(internalBanksAppService)
        {
            this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
            // Throws InvalidCastException when the injected service does not derive from
            // AppServiceBase, so the controller is never created in that case.
            var appService = (AppServiceBase)this.InternalBanksAppService;
            // The tenant config file name must be on the app service before GetAll or GetById
            // calls it.
            appService.TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;
        }

        /// <summary>
        /// Requests all internalBanks
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose internalBanks should be returned</param>
        /// <param name="financialYearId">Identification of the financial year whose internalBanks should be returned</param>
        /// <returns>List of internalBanks</returns>
        public override IActionResult GetAll(string tenantId, string financialYearId)
        {
            // The caller's identity id scopes the lookup. Whatever the app service returns,
            // including an empty list, is sent with 200.
            var internalBanks = this.InternalBanksAppService.GetAll(this.User.GetSageCloudIdentityId(), tenantId, financialYearId);
            return this.Ok(internalBanks);
        }

        /// <summary>
        /// Requests an internalBank by the given id
        /// </summary>
        /// <param name="tenantId">Identification of the tenant whose internalBank should be returned</param>
        /// <param name="financialYearId">Identification of the financial year whose internalBank should be returned</param>
        /// <param name="internalBankId">InternalBank identification number that should be returned</param>
        /// <returns>A successful result with found internalBank, otherwise not found result</returns>
        public override IActionResult GetById(string tenantId, string financialYearId, int internalBankId)
        {
            var principal = this.User.GetSageCloudIdentityId();
            var internalBanks = this.InternalBanksAppService.GetById(principal, tenantId, financialYearId, internalBankId);
            // Only null becomes 404. Any other value is returned with 200.
            return internalBanks != null ? this.Ok(internalBanks) : this.NotFound();
        }
    }

    /// <summary>
    /// Route shared by both actions. The version segment comes from ApiVersion, and [controller]
    /// becomes InternalBanks from the derived class name. tenantId must be at least one character
    /// or the route does not match. Example:
    /// Api/v1/Finance/Tenants/7/FinancialYears/2/InternalBanks/3 reaches GetById with
    /// internalBankId 3.
    /// </summary>
    [Route("Api/v{version:apiVersion}/Finance/Tenants/{tenantId:minlength(1)}/FinancialYears/{financialYearId}/[controller]/")]
    public abstract class InternalBanksControllerBase : ControllerBase
    {
        protected InternalBanksControllerBase(IInternalBanksAppService internalBanksAppService)
        {
            this.InternalBanksAppService = internalBanksAppService;
        }

        /// <summary>
        /// Set only by the constructor; derived controllers read the service from here.
        /// </summary>
        protected IInternalBanksAppService InternalBanksAppService { get; }

        /// <summary>
        /// InternalBanks
        /// </summary>
        /// <remarks>
        /// Returns all internalBanks stored in the system.\n
        /// The lastModifiedOn property will be set automatically by the system if the record is stored,\n
        /// thus the client doesn't need to do it. 
        /// </remarks>
        /// <response code="200">Found internalBanks in the system. The response contains all internalBank</response>
        /// <response code="204">No internalBanks are stored in the system</response>
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<InternalBankDto>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        public abstract IActionResult GetAll(string tenantId, string financialYearId);

        /// <summary>
        /// InternalBank (internalBank) by internalBankId
        /// </summary>
        /// <remarks>
        /// Returns the internalBank identified by internalBankId.\n
        /// The lastModifiedOn property will be set automatically by the system if the record is stored,\n
        /// thus the client doesn't need to do it.
        /// </remarks>
        /// <response code="200">Found the internalBank identified by internalBankId</response>
        /// <response code="404">There is no internalBank identified by internalBankId</response>
        [HttpGet("{internalBankId:int}")]
        [ProducesResponseType(typeof(IEnumerable<InternalBankDto>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public abstract IActionResult GetById(string tenantId, string financialYearId, int internalBankId);
    }
}
