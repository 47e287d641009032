/*
 * Composes versioned route templates as constants; ASP.NET Core fills [controller] with the
 * controller name and binds the braced route parameters.
 */
namespace Torrovel.Privolia.Shared.Configuration;

public class RouteTemplates
{
    private const string BaseApiUrl = "Api/v{version:apiVersion}/";
    private const string TenantsTemplatePart = "Tenants/{tenantId}/";
    private const string FinancialYearTemplatePart = "FinancialYears/{financialYearId}/";

    public const string BaseRoute = $"{BaseApiUrl}[controller]";
    /// <summary>
    /// Unlike BaseRoute, the nested templates end with a slash.
    /// </summary>
    public const string TenantBased = $"{BaseApiUrl}{TenantsTemplatePart}[controller]/";
    public const string FinancialYearBased = $"{BaseApiUrl}{TenantsTemplatePart}{FinancialYearTemplatePart}[controller]/";
}
