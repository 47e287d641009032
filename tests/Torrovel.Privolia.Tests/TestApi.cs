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
/// currency rights). The licence switch is turned off once the program has started, unless a test asks for it.
/// </summary>
internal sealed class TestApi : IDisposable
{
    public const string Base = "/Api/v1/Tenants/01/FinancialYears/2026/";

    private readonly WebApplicationFactory<Program> factory;

    public TestMandate Mandate { get; } = new();

    public string SalaryPath { get; }

    public TestApi(string allowedUsers = "<User>Anna</User><User>Ben</User>", string defaultPolicy = "Deny", bool licenceChecking = false, bool payrollEnabled = true)
    {
        SalaryPath = Directory.CreateDirectory(Path.Combine(Mandate.Path, "salary")).FullName;
        var configFile = Path.Combine(Mandate.Path, "TenantConfiguration.xml");
        File.WriteAllText(configFile, $"""
            <TenantConfiguration><Tenants><Tenant tenantID="01">
              <FinancialYears><FinancialYear financialYearID="2026">
                <FinanceDataFilesystemLocation>{Mandate.Path}</FinanceDataFilesystemLocation>
                <SalaryDataFilesystemLocation>{SalaryPath}</SalaryDataFilesystemLocation>
              </FinancialYear></FinancialYears>
              <SpiSecurityconfigLocation>{Path.Combine(AppContext.BaseDirectory, "security")}</SpiSecurityconfigLocation>
              <AllowedUsers>{allowedUsers}</AllowedUsers><DefaultPolicy>{defaultPolicy}</DefaultPolicy>
            </Tenant></Tenants><Logging><LogLevel>INFO</LogLevel><LogfilesLocation /></Logging></TenantConfiguration>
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
