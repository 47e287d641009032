using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Torrovel.Privolia.Shared.Configuration;

// The program's licence switch is static: tests that start the program must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torrovel.Privolia.Tests;

/// <summary>
/// The program run in-process for tenant "01", financial year "2026": a tenant configuration in a temporary folder whose
/// finance data is a <see cref="TestMandate"/>, with the sample security files (Anna holds every right, Ben lacks the
/// currency rights). The licence switch is turned off once the program has started, unless a test asks for it. On
/// request tenant "01" also has the year "2025" and a tenant "02" has the year "2026", all on the same mandate.
/// </summary>
internal sealed class TestApi : IDisposable
{
    public const string Base = "/Api/v1/Tenants/01/FinancialYears/2026/";

    private readonly WebApplicationFactory<Program> factory;

    public TestMandate Mandate { get; } = new();

    public string SalaryPath { get; }

    public TestApi(string allowedUsers = "<User>Anna</User><User>Ben</User>", string defaultPolicy = "Deny", bool licenceChecking = false, bool payrollEnabled = true, bool moreTenantsAndYears = false)
    {
        SalaryPath = Directory.CreateDirectory(Path.Combine(Mandate.Path, "salary")).FullName;
        var configFile = Path.Combine(Mandate.Path, "TenantConfiguration.xml");
        string Year(string id) => $"""
            <FinancialYear financialYearID="{id}"><FinanceDataFilesystemLocation>{Mandate.Path}</FinanceDataFilesystemLocation>
              <SalaryDataFilesystemLocation>{SalaryPath}</SalaryDataFilesystemLocation></FinancialYear>
            """;
        string Tenant(string id, string years) => $"""
            <Tenant tenantID="{id}"><FinancialYears>{years}</FinancialYears>
              <SpiSecurityconfigLocation>{Path.Combine(AppContext.BaseDirectory, "security")}</SpiSecurityconfigLocation>
              <AllowedUsers>{allowedUsers}</AllowedUsers><DefaultPolicy>{defaultPolicy}</DefaultPolicy>
            </Tenant>
            """;
        File.WriteAllText(configFile, $"""
            <TenantConfiguration><Tenants>{(moreTenantsAndYears ? Tenant("01", Year("2026") + Year("2025")) + Tenant("02", Year("2026")) : Tenant("01", Year("2026")))}</Tenants><Logging><LogLevel>INFO</LogLevel><LogfilesLocation /></Logging></TenantConfiguration>
            """);
        factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
            .UseSetting("WebApiOptions:IsPayrollEnabled", payrollEnabled.ToString())
            .ConfigureAppConfiguration((_, configuration) => configuration.AddInMemoryCollection(
                new Dictionary<string, string?> { ["Sage50Configuration:MandantConfigFileName"] = configFile })));
        factory.StartServer();
        SharedWebApiConfiguration.IsLicenceCheckingEnabled = licenceChecking;
    }

    public HttpClient Client(string identity = "anna@example.com")
    {
        var client = factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", identity);
        return client;
    }

    /// <summary>Reads a path below <see cref="Base"/>, or an absolute one.</summary>
    public async Task<T> Get<T>(string path) => (await Client().GetFromJsonAsync<T>(path.StartsWith('/') ? path : Base + path))!;

    public void Dispose()
    {
        factory.Dispose();
        Mandate.Dispose();
    }
}
