/*
 * Drives the program's Common web API routes over HTTP, with a fresh TestApi in each test that is
 * disposed at the end, so no stored rows carry over from one test to the next. Each test puts its
 * data into the mandate, either as settings or as direct SQL rows, calls routes relative to
 * TestApi.Base or by full versioned path, and compares the returned DTOs with that data. Other
 * tests cover a round trip of the tenant configuration file, a validator rejection answered with
 * 400 and an ErrorResponse message, 404 for unknown ids, and 501 for routes that are not
 * implemented.
 */
using System.Net;
using System.Net.Http.Json;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;
using Sesam.Business.Domain;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Dto;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;

namespace Torrovel.Privolia.Tests;

/// <summary>The Common jobs through the running program, on the test tenant's mandate.</summary>
public class CommonJobsTests
{
    /// <summary>
    /// Stores the company's name, street, postal code with city, e-mail and financial year bounds
    /// as general settings on the mandate. The tenant and year tests read these values back, and
    /// the rate tests start from it too; moreTenantsAndYears is only passed on to TestApi.
    /// </summary>
    private static TestApi WithCompany(bool moreTenantsAndYears = false)
    {
        var api = new TestApi(moreTenantsAndYears: moreTenantsAndYears);
        // The year bounds are stored as ISO date strings; the year test expects them back as 1
        // January and 31 December 2026.
        foreach (var (key, value) in new[] { (EinstellungKey.MandantName, "Muster AG"), (EinstellungKey.MandantStrasse, "Bahnhofstrasse 1"),
                     (EinstellungKey.MandantPLZOrt, "8000 Zuerich"), (EinstellungKey.MandantEmailAdresse, "info@muster.ch"),
                     (EinstellungKey.GeschaeftsjahrVonDatum, "2026-01-01"), (EinstellungKey.GeschaeftsjahrBisDatum, "2026-12-31") })
            api.Mandate.Setting(EinstellungSection.AllgemeineEinstellungen, key, value);
        return api;
    }

    [Fact]
    public async Task Tenants_are_listed_with_and_without_year_checking_and_read_by_id()
    {
        // With moreTenantsAndYears the later asserts expect a second tenant 02, and a year 2025
        // beside 2026 for tenant 01.
        using var api = WithCompany(moreTenantsAndYears: true);
        // Only this call sends tenantId and financialYearId as query parameters; the List route
        // sends none, and the single read takes the tenant id from the path.
        var all = await api.Get<List<Tenant>>("/Api/v1/Tenants?tenantId=01&financialYearId=2026");
        var listed = await api.Get<List<Tenant>>("/Api/v1/Tenants/List");
        var tenant = await api.Get<Tenant>("/Api/v1/Tenants/01?financialYearId=2026");
        // The list checked for tenant 01 holds it once, not once a year, and no other tenant.
        Assert.Equal(("01", "Muster AG"), (Assert.Single(all).TenantId, all[0].Name));
        // Assert.Equal compares the sequences in order, so the List route must return 01 before
        // 02.
        Assert.Equal(new[] { "01", "02" }, listed.Select(t => t.TenantId));
        // These three fields must match the street, postal code with city and e-mail settings
        // written in WithCompany.
        Assert.Equal(("Bahnhofstrasse 1", "8000 Zuerich", "info@muster.ch"), (tenant.Address, tenant.PostalCodeAndCity, tenant.EMail));
    }

    [Fact]
    public async Task Financial_years_are_listed_with_and_without_year_checking_and_read_by_id()
    {
        using var api = WithCompany(moreTenantsAndYears: true);
        var all = await api.Get<List<FinancialYear>>("/Api/v1/Tenants/01/FinancialYears?financialYearId=2026");
        var listed = await api.Get<List<FinancialYear>>("/Api/v1/Tenants/01/FinancialYears/List");
        var year = await api.Get<FinancialYear>("/Api/v1/Tenants/01/FinancialYears/2026");
        // Tenant 02's year is not among tenant 01's.
        Assert.Equal(new[] { "2025", "2026" }, all.Select(y => y.FinancialYearId).Order());
        // Only the count of the List route is checked, so either order passes.
        Assert.Equal(2, listed.Count);
        // The dates come from the year settings. CHF is not one of the settings written in
        // WithCompany.
        Assert.Equal((new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), "CHF"), (year.FinancialYearFromDate, year.FinancialYearToDate, year.CurrencyId));
    }

    [Fact]
    public void The_tenant_configuration_is_written_into_the_given_folder()
    {
        // Only the mandate folder of this TestApi is used; no HTTP request is made.
        using var api = new TestApi();
        var factory = new TenantConfigurationFactory();
        // The copy gets its own subfolder and name, so reading it back cannot pick up the original
        // TenantConfiguration.xml.
        var folder = Directory.CreateDirectory(Path.Combine(api.Mandate.Path, "copy")).FullName;
        // WriteConfigurationFile must report true. Reading the copy back must then give one
        // financial year configuration, for tenant 01.
        Assert.True(factory.WriteConfigurationFile(factory.ReadConfigurationFile(api.Mandate.Path, "TenantConfiguration.xml"), folder, "Copy.xml"));
        Assert.Equal("01", factory.ReadConfigurationFile(folder, "Copy.xml").FinancialYearConfigurations.Single().TenantID);
    }

    [Fact]
    public async Task Accounts_are_listed_and_read_with_the_mandate_currency_for_home_accounts()
    {
        using var api = new TestApi();
        var accounts = await api.Get<List<Account>>("Accounts");
        var account = await api.Get<Account>("Accounts/4000");
        // Order() sorts before the compare, so only the set of three account ids is checked.
        Assert.Equal(new[] { "1020", "3000", "4000" }, accounts.Select(a => a.AccountId).Order());
        // Account 4000 must come back as an Aufwand account with currency CHF and tax rate V77.
        Assert.Equal((AccountType.Aufwand, "CHF", "V77"), (account.AccountType, account.CurrencyId, account.TaxRateId));
    }

    [Fact]
    public async Task Cost_centres_are_listed_and_read()
    {
        using var api = new TestApi();
        var costCentres = await api.Get<List<CostCenterCostUnit>>("CostCenterCostUnits");
        var costCentre = await api.Get<CostCenterCostUnit>("CostCenterCostUnits/KST1");
        // Assert.Single fails unless KST1 is the only cost centre listed.
        Assert.Equal("KST1", Assert.Single(costCentres).CostCenterCostUnitId);
        Assert.Equal(CostCenterType.Kst, costCentre.CostCenterType);
        // 4000 exists only as an account number, so reading it as a cost centre must answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await api.Client().GetAsync(TestApi.Base + "CostCenterCostUnits/4000")).StatusCode);
    }

    [Fact]
    public async Task Currencies_are_listed_and_read()
    {
        using var api = new TestApi();
        // Both currencies are written by direct SQL: CHF at rate 1.0 per unit, EUR at rate 0.95
        // per 100 units.
        foreach (var (id, name, rate, units) in new[] { ("CHF", "Franken", 1.0, 1), ("EUR", "Euro", 0.95, 100) })
            api.Mandate.Sql("INSERT INTO Waehrung (Kuerzel, Name, Kurs, Einheiten, IstAktiviert) VALUES (@p0, @p1, @p2, @p3, @p4)", id, name, rate, units, 1);
        var currencies = await api.Get<List<Currency>>("Currencies");
        var euro = await api.Get<Currency>("Currencies/EUR");
        Assert.Equal(new[] { "CHF", "EUR" }, currencies.Select(c => c.CurrencyId).Order());
        // The expected values tie FixedExchangeRate to the stored rate times its units: 0.95 × 100
        // = 95, with UnitFactor 100.
        Assert.Equal(("Euro", 95m, 100m), (euro.Name, euro.FixedExchangeRate, euro.UnitFactor));
    }

    [Fact]
    public async Task Exchange_rates_are_listed_and_read_by_currency_and_day()
    {
        using var api = WithCompany();
        // Only EUR is stored here, with fixed rate 0.95 per unit.
        api.Mandate.Sql("INSERT INTO Waehrung (Kuerzel, Name, Kurs, Einheiten, IstAktiviert) VALUES (@p0, @p1, @p2, @p3, @p4)", "EUR", "Euro", 0.95, 1, 1);
        // A single daily rate 0.93 for EUR, valid from 1 March 2026.
        api.Mandate.Sql("INSERT INTO Tageskurs (Kuerzel, GueltigAbDatumZeitUTC, MittelKurs) VALUES (@p0, @p1, @p2)", "EUR", "2026-03-01", 0.93);
        var rates = await api.Get<List<ExchangeRate>>("ExchangeRates");
        // 15 March falls after the daily rate's start, so 0.93 is expected.
        var daily = await api.Get<ExchangeRate>("ExchangeRates/EUR?dayDate=2026-03-15");
        // 15 February falls before any daily rate, so the fixed rate 0.95 must be returned.
        var fixedRate = await api.Get<ExchangeRate>("ExchangeRates/EUR?dayDate=2026-02-15");
        // The list compare is ordered: the fixed rate first, then the daily rate.
        Assert.Equal(new[] { 0.95m, 0.93m }, rates.Select(r => r.ExchangeRateValue));
        Assert.Equal((0.93m, 0.95m), (daily.ExchangeRateValue, fixedRate.ExchangeRateValue));
    }

    [Fact]
    public async Task Tax_rates_are_listed_and_read_by_id_and_day()
    {
        using var api = WithCompany();
        var taxRates = await api.Get<List<TaxRate>>("TaxRates");
        // The rate is read for a day inside the 2026 financial year set in WithCompany.
        var taxRate = await api.Get<TaxRate>("TaxRates/V77?dayDate=2026-05-01");
        Assert.Equal("V77", Assert.Single(taxRates).TaxId);
        // V77 must give 7.7 percent, tax account 1170 and validity up to 31 December 2026.
        Assert.Equal((7.7m, "1170", new DateTime(2026, 12, 31)), (taxRate.TaxRatePercent, taxRate.TaxAccountId, taxRate.ValidToDate));
    }

    [Fact]
    public async Task Payment_terms_are_listed_and_read()
    {
        using var api = new TestApi();
        var terms = await api.Get<List<PaymentTerm>>("PaymentTerms");
        var term = await api.Get<PaymentTerm>("PaymentTerms/Z30");
        // Assert.Single fails unless Z30 is the only payment term.
        Assert.Equal("Z30", Assert.Single(terms).PaymentTermId);
        Assert.Equal("30 days net", term.Name);
    }

    [Fact]
    public async Task Addresses_are_created_listed_by_page_and_order_read_and_updated()
    {
        using var api = new TestApi();
        var client = api.Client();
        // The three addresses are posted out of id order, so that the later page can show the
        // sorting.
        var created = await client.PostAsJsonAsync(TestApi.Base + "Addresses", new[] { "A3", "A1", "A2" }.Select(id => new Address { AddressId = id, Name = "Name " + id, City = "Bern" }));
        var page = await api.Get<List<Address>>("Addresses?limit=2&offset=1&orderBy=AddressId");
        // The PUT body is a list, even for one address; A2 gets a new name and city.
        var updated = await client.PutAsJsonAsync(TestApi.Base + "Addresses", new[] { new Address { AddressId = "A2", Name = "Neu", City = "Basel" } });
        var address = await api.Get<Address>("Addresses/A2");
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        Assert.Equal(new[] { "A2", "A3" }, page.Select(a => a.AddressId));
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        Assert.Equal(("Neu", "Basel"), (address.Name, address.City));
        // A9 was never created, so reading it must answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(TestApi.Base + "Addresses/A9")).StatusCode);
    }

    [Fact]
    public async Task An_address_the_validator_rejects_answers_400_with_its_message()
    {
        using var api = new TestApi();
        // An AddressId of 14 characters must be rejected by the validator, and the message must
        // name the field "Address Id".
        var response = await api.Client().PostAsJsonAsync(TestApi.Base + "Addresses", new[] { new Address { AddressId = "A234567890ABCD" } });
        var error = await response.Content.ReadFromJsonAsync<ErrorResponse>();
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("Address Id", error!.Message);
        // The rejected POST must leave no address stored.
        Assert.Empty(await api.Get<List<Address>>("Addresses"));
    }

    [Theory]
    [InlineData("GET", "ContactPersons")]
    [InlineData("GET", "CostTypes/K1")]
    [InlineData("GET", "PurchasePersons")]
    [InlineData("GET", "SalesPersons/S1")]
    [InlineData("GET", "TextTypes")]
    [InlineData("PUT", "/Api/v2/Tenants/01/FinancialYears/2026/Addresses")]
    public async Task Parts_not_implemented_answer_501(string method, string path)
    {
        using var api = new TestApi();
        // A path that starts with '/' is sent as it stands, which is how the v2 route is reached;
        // any other path is put under TestApi.Base. The same empty Address array is sent as the
        // JSON body for every method.
        var request = new HttpRequestMessage(new HttpMethod(method), path.StartsWith('/') ? path : TestApi.Base + path) { Content = JsonContent.Create(Array.Empty<Address>()) };
        Assert.Equal(HttpStatusCode.NotImplemented, (await api.Client().SendAsync(request)).StatusCode);
    }
}
