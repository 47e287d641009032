using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Torrovel.Privolia.Finance.AppService;
using Torrovel.Privolia.Finance.AppService.V1_0.Interface;
using Torrovel.Privolia.Finance.WebApi.Api.V1_0.Authorization;
using Torrovel.Privolia.Finance.WebApi.Configuration;
using Torrovel.Privolia.Shared.Extensions;
using System.Collections.Generic;
using AppServiceDtos = Torrovel.Privolia.Finance.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0;

/// <summary>
/// Requests must pass the readwrite_access policy and the ChiefAccountManager user-right check before any action
/// runs.
/// </summary>
[ApiVersion("1")]
[Authorize(Policy = "readwrite_access")]
[RequiredSage50UserRight(AppServiceDtos.UserRight.ChiefAccountManager)]
public class BanksController : BanksControllerBase
{
    #region Private members
    private readonly Sage50ReweConfiguration sage50ReweConfiguration;

    #endregion

    #region Constructor
    /// <summary>
    /// The injected IBanksAppService must derive from AppServiceBase. Otherwise the cast below
    /// throws InvalidCastException and the controller cannot be constructed for any request.
    /// </summary>
    public BanksController(IBanksAppService banksAppService,
        IOptions<Sage50ReweConfiguration>
        sage50ReweConfiguration):base(banksAppService)
    {
        // The options value is read once per controller instance, so every action on this instance
        // sees the same file name.
        this.sage50ReweConfiguration = sage50ReweConfiguration.Value;
        // We need to set some configuration parameter here that are not accessable as
        // constructor parameters.
        ((AppServiceBase)BanksAppService).TenantConfigFileName = this.sage50ReweConfiguration.MandantConfigFileName;
    }
    #endregion

    #region Api

    /// <summary>
    /// This function returns all Banks.
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="financialYearId"></param>
    /// <returns></returns>
    public override IActionResult GetAll(string tenantId, string financialYearId)
        => Ok(BanksAppService.GetAll(User.GetSageCloudIdentityId(), tenantId, financialYearId));

    /// <summary>
    /// This function returns all Bank accounts with bank account number and bank account code for the specified bank id.
    /// Please note that if there are no Bank accounts for the specified bank id this function returns null.
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="financialYearId"></param>
    /// <param name="bankId"></param>
    public override IActionResult GetById(string tenantId, string financialYearId, int bankId)
    {
        // The service returns a list of accounts for the bank, not a single bank.
        IEnumerable<AppServiceDtos.BankDto> bankDto = BanksAppService.GetById(User.GetSageCloudIdentityId(), tenantId, financialYearId, bankId);
        // Only null maps to 404. An empty list still returns 200 with an empty JSON array.
        if (bankDto != null)
        {
            return Ok(bankDto);
        }

        return NotFound();
    }

    #endregion
}
