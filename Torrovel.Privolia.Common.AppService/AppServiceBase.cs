/*
 * Gathers a tenant's Sage 50 configuration and runs the Sage 50 security and licence checks before
 * any data access. Every lookup passes TenantConfigFileName to the tenant configuration factory,
 * so that property has to be set before a protected method is called.
 * CheckSage50UserSecurityAndLicense first resolves the finance data directory, then the security
 * config location, and only then calls the Sage 50 service. It hands the directory back to the
 * caller. If a tenant or year is not configured, MandanteNotFoundAppServiceException is thrown
 * before any Sage 50 call is made.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.Exceptions;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService;

public class AppServiceBase
{

  private readonly ITenantConfigurationFactory tenantConfigurationFactory;

  private readonly ISesamDalService sesamDalService;

  private readonly ISage50Service sage50Service;

  /// <summary>
  /// Builds new SesamDalService and Sage50Service instances. The other constructor lets callers
  /// supply their own.
  /// </summary>
  public AppServiceBase(ITenantConfigurationFactory tenantConfigurationFactory)
      : this(new SesamDalService(), new Sage50Service(), tenantConfigurationFactory)
  { }

  public AppServiceBase(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
  {
    this.sesamDalService = sesamDalService;
    this.sage50Service = sage50Service;
    this.tenantConfigurationFactory = tenantConfigurationFactory;
  }

  public ISesamDalService SesamDalService { get { return sesamDalService; } }

  /// <summary>
  /// Stays null until TenantConfigFileName is set. It is passed unchanged to every factory call and
  /// to the Sage 50 service.
  /// </summary>
  private string? configFileName;

  public string? TenantConfigFileName { get { return configFileName; } set { configFileName = value; } }
  /// <summary>
  /// The year lookup runs first, so an unconfigured financial year throws before the tenant lookup
  /// or the Sage 50 check happens. The returned directory comes from the year lookup, not from the
  /// Sage 50 service.
  /// </summary>
  protected DirectoryInfo? CheckSage50UserSecurityAndLicense(string sageCloudIdentityId, Permission requiredSage50Permission, string tenantId, string financialYearId)
  {
    var financeDataLocation = GetFinanceDataPath(tenantId, financialYearId);
    var spiSecurityconfigLocation = GetSpiSecurityconfigLocation(tenantId);

    sage50Service.CheckSage50UserSecurityAndLicense(sageCloudIdentityId, tenantId, requiredSage50Permission, spiSecurityconfigLocation, tenantConfigurationFactory, configFileName);

    return financeDataLocation;
  }

  /// <summary>
  /// Needs no financial year. It resolves the security config location, uses it to map the cloud
  /// identity to a Sage 50 user name, and then checks that user against the tenant.
  /// </summary>
  protected void CheckSage50UserAccessToTenant(string sageCloudIdentityId, Permission requiredSage50Permission, string tenantId)
  {
    var spiSecurityconfigLocation = GetSpiSecurityconfigLocation(tenantId);

    var sage50UserName = sage50Service.GetSage50UserName(sageCloudIdentityId, spiSecurityconfigLocation);

    sage50Service.CheckSage50UserAccessToTenant(spiSecurityconfigLocation, tenantConfigurationFactory, configFileName, sage50UserName, tenantId);
  }

  protected DirectoryInfo? GetFinanceDataPath(string tenantId, string financialYearId)
  {
    // A null result from the factory means this tenant has no such year configured.
    var tenantFycData = GetFinancialYearConfigurationData(tenantId, financialYearId)
        ?? throw new MandanteNotFoundAppServiceException($"The financial year '{financialYearId}' of tenant '{tenantId}' is not configured.");
    // DirectoryInfo only wraps the path; it does not check that the directory exists.
    var financeDataLocation = new DirectoryInfo(tenantFycData.FinanceDataFilesystemLocation);
    return financeDataLocation;
  }

  protected string? GetSpiSecurityconfigLocation(string tenantId)
  {
    // The first configuration the factory returns decides the location. If a tenant has several
    // years configured, the others are not consulted. An empty result throws.
    var tenantFycData = GetFinancialYearConfigurationData(tenantId).FirstOrDefault()
        ?? throw new MandanteNotFoundAppServiceException($"The tenant '{tenantId}' is not configured.");
    var spiSecurityconfigLocation = tenantFycData.SpiSecurityconfigLocation;
    return spiSecurityconfigLocation;
  }

  protected FinancialYearConfigurationData GetFinancialYearConfigurationData(string tenantId, string financialYearId)
  {
    var tenantFycData = tenantConfigurationFactory.GetFinancialYearConfiguration(configFileName, tenantId, financialYearId);
    return tenantFycData;
  }

  protected IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurationData(string tenantId)
  {
    var tenantFycData = tenantConfigurationFactory.GetFinancialYearConfigurations(configFileName, tenantId);
    return tenantFycData;
  }

  /// <summary>
  /// Passes no tenant filter to the factory, only the file name.
  /// </summary>
  protected IEnumerable<FinancialYearConfigurationData> GetFinancialYearConfigurationData()
  {
    var tenantFycData = tenantConfigurationFactory.GetFinancialYearConfigurations(configFileName);
    return tenantFycData;
  }
}
