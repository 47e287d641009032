/*
 * Serves account reads for a tenant and financial year. Each call first passes the shared security
 * and license check for account reading, which yields the finance data location. That location's
 * full name then selects the data source for the Konto queries. Each record is mapped, together
 * with the MandantFindLeitwaehrung result, into the Account DTO. GetAll returns an empty list
 * rather than null when nothing is found, and GetById returns null for an unknown id.
 */
using System.Collections.Generic;
using System.Linq;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

/// <summary>
/// AccountAppService
/// </summary>
public class AccountAppService : AppServiceBase, IAccountAppService
{
  /// <summary>
  /// Initializes a new instance of the <see cref="AccountAppService" /> class.
  /// </summary>
  public AccountAppService()
      : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="AccountAppService" /> class.
  /// </summary>
  /// <param name="sesamDalService">The sesam dal service.</param>
  /// <param name="sage50Service">The privolia service.</param>
  /// <param name="tenantConfigurationFactory">The tenant configuration factory service</param>
  public AccountAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
      : base(sesamDalService, sage50Service, tenantConfigurationFactory)
  { }

  /// <summary>
  /// Gets all accounts
  /// </summary>
  /// <returns></returns>
  public IEnumerable<Account> GetAll(string authId, string tenantId, string financialYearId)
  {
    // The permission check runs before any data access; its result is dereferenced with the
    // null-forgiving operator, so the code relies on it being non-null whenever the call returns.
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.AccountReading, tenantId, financialYearId);
    var accounts = SesamDalService.KontoFindAll(financeDataLocation!.FullName);
    IList<Account> accountList = new List<Account>();
    // A null or empty result skips the Leitwaehrung query and falls through to return the
    // still-empty list.
    if (accounts != null && accounts.Any())
    {
      // Queried once per call and shared by every mapping in the loop, not fetched per account.
      var leitwaehrung = SesamDalService.MandantFindLeitwaehrung(financeDataLocation!.FullName);

      foreach (var account in accounts)
      {
        var accountDto = AccountMapper.ToAccount(account, leitwaehrung);
        accountList.Add(accountDto);
      }
    }
    return accountList;
  }

  /// <summary>
  /// Gets the account specified by id. 
  /// </summary>
  /// <param name="accountId">The account id.</param>
  /// <returns></returns>
  public Account? GetById(string authId, string tenantId, string financialYearId, string accountId)
  {
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.AccountReading, tenantId, financialYearId);
    // The id is passed through unchanged.
    var account = SesamDalService.KontoFindByID(financeDataLocation!.FullName, accountId);
    // An unknown id returns null before the second query, so the Leitwaehrung lookup only happens
    // for a found account.
    if (account == null)
      return null;

    var leitwaehrung = SesamDalService.MandantFindLeitwaehrung(financeDataLocation!.FullName);
    return AccountMapper.ToAccount(account, leitwaehrung);
  }
}
