using Cytarel.Core.WebApi.AppServices.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Finance.AppService;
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
public class CreditorPaymentDetailsController : Cytarel.Core.WebApi.Controllers.Finance.V1_0.CreditorPaymentDetailsControllerBase
{
    #region Private members
    private readonly Sage50ReweConfiguration sage50ReweConfiguration;

    #endregion

    #region Constructor
    /// <summary>
    /// The injected service must derive from AppServiceBase, or construction fails on the cast
    /// below.
    /// </summary>
    public CreditorPaymentDetailsController(ICreditorPaymentDetailAppService creditorPaymentDetailAppService, 
        IOptions<Sage50ReweConfiguration> sage50ReweConfiguration): base(creditorPaymentDetailAppService)
    {
        // Read once per controller instance and pushed into the service before any action runs.
        this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
        // We need to set some configuration parameter here that are not accessable as
        // constructor parameters.
        ((AppServiceBase)CreditorPaymentDetailAppService).TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;
    }
    #endregion

    #region Api methods
    /// <summary>
    /// Read one CreditorPaymentDetail by its id.
    /// </summary>
    public override IActionResult GetById(string tenantId, string financialYearId, int creditorPaymentDetailId)
    {
        // Always answers 501 without calling the service, whatever id is passed.
        return StatusCode(StatusCodes.Status501NotImplemented);
    }

    /// <summary>
    /// Read one CreditorPaymentDetail by a creditorId and an external description.
    /// </summary>
    public override IActionResult GetByCreditorIdAndExternalDescription(string tenantId, string financialYearId, string externalDescription, int creditorId)
    {
        // Looks up one payment detail by the creditor and its external description text.
        CreditorPaymentDetail creditorPaymentDetail = CreditorPaymentDetailAppService.GetByCreditorIdAndExternalDescription(User.GetSageCloudIdentityId(), tenantId, financialYearId, externalDescription, creditorId);
        // Only null maps to 404. Any returned object is sent with 200.
        if (creditorPaymentDetail != null)
        {
            return Ok(creditorPaymentDetail);
        }

        return NotFound();
    }

    /// <summary>
    /// Read all CreditorPaymentDetails by a creditorId.
    /// </summary>
    public override IActionResult GetByCreditorId(string tenantId, string financialYearId, int creditorId)
    {
        // Only a null collection maps to 404. An empty collection returns 200 with an empty array.
        var creditorPaymentDetails = CreditorPaymentDetailAppService.GetByCreditorId(User.GetSageCloudIdentityId(), tenantId, financialYearId, creditorId);
        if (creditorPaymentDetails != null)
        {
            return Ok(creditorPaymentDetails);
        }

        return NotFound();
    }

    /// <summary>
    /// Create one CreditorPaymentDetailAppServices.
    /// </summary>
    public override IActionResult Create(string tenantId, string financialYearId, [FromBody] IEnumerable<CreditorPaymentDetail> creditorPaymentDetails)
    {
        // The location reads the payment details of the creditors they were created for.
        IEnumerable<CreditorPaymentDetail> createdCreditorPaymentDetails = CreditorPaymentDetailAppService.Create(User.GetSageCloudIdentityId(), tenantId, financialYearId, creditorPaymentDetails);
        return Created($"/Api/v1/Tenants/{tenantId}/FinancialYears/{financialYearId}/CreditorPaymentDetails/Creditors/{string.Join(",", createdCreditorPaymentDetails.Select(item => item.CreditorId).Distinct())}", createdCreditorPaymentDetails);
    }

    /// <summary>
    /// Update one or more CreditorPaymentDetailAppServices.
    /// </summary>
    public override IActionResult Update(string tenantId, string financialYearId, [FromBody] IEnumerable<CreditorPaymentDetail> creditorPaymentDetails)
    {
        IEnumerable<CreditorPaymentDetail> updatedCreditorPaymentDetails = CreditorPaymentDetailAppService.Update(User.GetSageCloudIdentityId(), tenantId, financialYearId, creditorPaymentDetails);
        return Ok(updatedCreditorPaymentDetails);
    }
    #endregion
}
