using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torrovel.Privolia.Finance.AppService.V1_0.Interface;
using System.Collections.Generic;
using AppServiceDtos = Torrovel.Privolia.Finance.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0;

/// <summary>
/// Api controller to handle Privolia Banks.
/// </summary>
[Route("Api/v{version:apiVersion}/Finance/Tenants/{tenantId:minlength(1)}/FinancialYears/{financialYearId}/[controller]/")]
public abstract class BanksControllerBase : ControllerBase
{
    /// <summary>
    /// This controller handles all requests related to the Privolia Banks object.
    /// </summary>
    /// <param name="banksAppService"></param>
    protected BanksControllerBase(IBanksAppService banksAppService)
        => BanksAppService = banksAppService;

    #region Properties

    /// <summary>
    /// Set once in the constructor and never replaced. Derived constructors can use it straight
    /// after calling base.
    /// </summary>
    protected IBanksAppService BanksAppService { get; }

    #endregion

    #region Api

    /// <summary>
    /// This function returns all Banks.
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="financialYearId"></param>
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<AppServiceDtos.BankDto>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    public abstract IActionResult GetAll(string tenantId, string financialYearId);

    /// <summary>
    /// This function returns all Bank accounts with bank account number and bank account code for the specified bank id.
    /// </summary>
    /// <param name="tenantId"></param>
    /// <param name="financialYearId"></param>
    /// <param name="bankId"></param>
    [HttpGet("{bankId:int}")]
    [ProducesResponseType(typeof(IEnumerable<AppServiceDtos.BankDto>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public abstract IActionResult GetById(string tenantId, string financialYearId, int bankId);

    #endregion
}
