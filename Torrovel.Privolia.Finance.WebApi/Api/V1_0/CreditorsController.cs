/*
 * Serves creditor reads, creation and updates for one tenant and financial year. Each request goes
 * to the injected creditor app service together with the caller's identity id from
 * User.GetSageCloudIdentityId(). The constructor writes the tenant config file name onto that
 * service before any action runs. Its explicit cast to AppServiceBase throws InvalidCastException
 * when the injected service does not derive from it. Reads map a null result to 404, Create
 * answers 201 with a location, and Update calls a method reached only through the concrete
 * CreditorAppService.
 */
using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Finance.AppService;
using Torrovel.Privolia.Finance.AppService.V1_0;
using Torrovel.Privolia.Finance.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Finance.WebApi.Configuration;
using Torrovel.Privolia.Shared.Extensions;
using System.Collections.Generic;
using AppServiceDtos = Torrovel.Privolia.Finance.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0;

/// <summary>
/// Requests must pass readwrite_access and the PayablesManager rights check handled by the
/// attribute.
/// </summary>
[ApiVersion("1")]
[Authorize(Policy = "readwrite_access")]
[RequiredSage50UserRight(AppServiceDtos.UserRight.PayablesManager)]
public class CreditorsController : Cytarel.Core.WebApi.Controllers.Finance.V1_0.CreditorsControllerBase
{
    #region Private members
    private readonly Sage50ReweConfiguration sage50ReweConfiguration;

    #endregion

    #region Constructor
    public CreditorsController(ICreditorAppService creditorAppService, 
        IOptions<Sage50ReweConfiguration> sage50ReweConfiguration): base(creditorAppService)
    {
        // Value gives the bound settings object; this class uses only its MandantConfigFileName.
        this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
        // We need to set some configuration parameter here that are not accessable as
        // constructor parameters.
        ((AppServiceBase)CreditorAppService).TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;
    }
    #endregion

    #region Api methods

    /// <summary>
    /// Read all creditors.
    /// </summary>
    public override IActionResult GetAll(string tenantId, string financialYearId, [FromQuery] int limit = 50, [FromQuery] int offset = 0, [FromQuery] string orderBy = "creditorId", [FromQuery] bool includeSubresource = false)
        => Ok(CreditorAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId, limit, offset, orderBy, includeSubresource));

    /// <summary>
    /// Read one creditor by its id.
    /// </summary>
    public override IActionResult GetById(string tenantId, string financialYearId, int creditorId, [FromQuery] bool includeSubresource = false)
    {
        // The service returns a sequence and only null yields 404, so an empty sequence is
        // answered with 200 and an empty list.
        IEnumerable<Creditor> creditor = CreditorAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, creditorId, includeSubresource);
        if (creditor != null)
        {
            return Ok(creditor);
        }

        return NotFound();
    }

    /// <summary>
    /// Read one creditor by its id and currency Id.
    /// </summary>
    public override IActionResult GetByIdAndCurrencyId(string tenantId, string financialYearId, int creditorId, string currencyId, [FromQuery] bool includeSubresource = false)
    {
        // Here the service is expected to return a single creditor matching both id and currency,
        // and null again maps to 404.
        Creditor creditor = CreditorAppService.GetByIdAndCurrencyId(User.GetSageCloudIdentityId(), tenantId, financialYearId, creditorId, currencyId, includeSubresource);
        if (creditor != null)
        {
            return Ok(creditor);
        }

        return NotFound();
    }

    /// <summary>
    /// Create a new creditor.
    /// </summary>
    public override IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<Creditor> creditors)
    {
        string sageCloudIdentityId = User.GetSageCloudIdentityId();
        // For created creditors with ids 7 and 12 the location ends in "Creditors/7,12"; an empty
        // result gives a location ending in "Creditors/".
        IEnumerable<Creditor> createdCreditors = CreditorAppService.Create(sageCloudIdentityId, tenantId, financialYearId, creditors);
        // The location names the created creditor ids.
        return Created($"/Api/v1/Tenants/{tenantId}/FinancialYears/{financialYearId}/Creditors/{string.Join(",", createdCreditors.Select(item => item.CreditorId))}", createdCreditors);
    }

    /// <summary>
    /// Update one or more creditors.
    /// </summary>
    [HttpPut]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public IActionResult Update(string tenantId, string financialYearId, [FromBody] IEnumerable<Creditor> creditors)
    {
        string sageCloudIdentityId = User.GetSageCloudIdentityId();
        // Because of the as cast with ?., a service that is not a CreditorAppService gives null
        // here, and that null is passed to Ok instead of an exception being thrown.
        IEnumerable<Creditor> updatedCreditors = (CreditorAppService as CreditorAppService)?.Update(sageCloudIdentityId, tenantId, financialYearId, creditors);
        return Ok(updatedCreditors);
    }
    #endregion
}
