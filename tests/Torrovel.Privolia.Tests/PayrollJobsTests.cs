/*
 * Drives the payroll routes over HTTP, while SalarySql writes and reads the payroll store directly
 * by opening the store of the test tenant's salary data folder. Create sends rows through the POST
 * route, and the v2 routes under V2 read them back by the month of a reference date. Paging on
 * these routes counts the offset from 1. A last test builds the program with payroll switched off
 * and checks that its routes are gone while others still answer.
 */
using System.Net;
using System.Net.Http.Json;
using Cytarel.Core.WebApi.Dtos.Payroll.V1_0;
using Sesam.DAL.DbAccess;
using Torrovel.Privolia.Shared.MandateConfiguration;

namespace Torrovel.Privolia.Tests;

/// <summary>The Payroll jobs through the running program, on the store in the test tenant's salary data folder.</summary>
public class PayrollJobsTests
{
    /// <summary>
    /// The reading routes by employee and by salary type live under this v2 base; creation goes to
    /// TestApi.Base.
    /// </summary>
    private const string V2 = "/Api/v2/Tenants/01/FinancialYears/2026/PayrollData/";

    private static PayrollData Row(string employeeId, string salaryTypeId, string day, decimal amount) =>
        new() { EmployeeId = employeeId, SalaryTypeId = salaryTypeId, AccountingPeriod = DateTime.Parse(day), Amount = amount };

    /// <summary>Runs SQL on the salary data folder's store and returns the rows it reads.</summary>
    private static List<object[]> SalarySql(TestApi api, string sql, params object[] args)
    {
        // Each call opens its own connection to the store named by the salary path and disposes it
        // at the end.
        using var db = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(api.SalaryPath));
        using var command = db.DbConnection.CreateCommand();
        command.CommandText = sql;
        // Arguments bind by position to @p0, @p1 and so on, as the SQL text names them.
        for (var i = 0; i < args.Length; i++) command.Parameters.AddWithValue($"@p{i}", args[i]);
        using var reader = command.ExecuteReader();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            // GetValues fills the array in column order; a statement that returns no rows, such as
            // an INSERT, yields an empty list.
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }

    private static async Task<HttpResponseMessage> Create(TestApi api, params PayrollData[] rows) =>
        await api.Client().PostAsJsonAsync(TestApi.Base + "PayrollData", rows);

    [Fact]
    public async Task Employees_are_listed_by_page_from_offset_1_and_order_and_read_by_id()
    {
        using var api = new TestApi();
        Assert.Empty(await api.Get<List<Employee>>("Employees"));
        foreach (var (id, name) in new[] { ("E1", "Zora"), ("E2", "Anna"), ("E3", "Mia"), ("E4", "Ben") })
            SalarySql(api, "INSERT INTO Employee (EmployeeId, Name) VALUES (@p0, @p1)", id, name);
        // Offset counts from 1 here: limit 2 from offset 2 by EmployeeId gives E2 and E3.
        var page = await api.Get<List<Employee>>("Employees?limit=2&offset=2&orderBy=EmployeeId");
        var byName = await api.Get<List<Employee>>("Employees?orderBy=Name");
        // An order value that names no known column is ignored and the order by EmployeeId
        // applies; the table is still there for the read by id that follows.
        var unknownOrder = await api.Get<List<Employee>>("Employees?orderBy=Name%3B%20DROP%20TABLE%20Employee");
        var employee = await api.Get<Employee>("Employees/E3");
        Assert.Equal(new[] { "E2", "E3" }, page.Select(e => e.EmployeeId));
        Assert.Equal(new[] { "Anna", "Ben", "Mia", "Zora" }, byName.Select(e => e.Name));
        Assert.Equal(new[] { "E1", "E2", "E3", "E4" }, unknownOrder.Select(e => e.EmployeeId));
        Assert.Equal("Mia", employee.Name);
        Assert.Equal(HttpStatusCode.NotFound, (await api.Client().GetAsync(TestApi.Base + "Employees/E9")).StatusCode);
    }

    [Fact]
    public async Task Payroll_data_is_created_and_answers_201_with_the_stored_rows()
    {
        using var api = new TestApi();
        var response = await Create(api, Row("E1", "1000", "2026-03-01", 5200.50m), Row("E1", "5010", "2026-03-01", -275.65m));
        var created = await response.Content.ReadFromJsonAsync<List<PayrollData>>();
        var stored = SalarySql(api, "SELECT EmployeeId, SalaryTypeId, AccountingPeriod, Amount FROM PayrollData ORDER BY rowid");
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal(new[] { ("1000", 5200.50m), ("5010", -275.65m) }, created!.Select(d => (d.SalaryTypeId, d.Amount)));
        // The store keeps the period as date text and the amount as a floating number, so 5200.50
        // reads back as 5200.5.
        Assert.Equal(new object[] { "E1", "1000", "2026-03-01", 5200.5 }, stored[0]);
        Assert.Equal(2, stored.Count);
    }

    [Fact]
    public async Task Payroll_data_of_an_employee_is_read_for_the_month_of_the_reference_date()
    {
        using var api = new TestApi();
        // Around the target month lie rows on the day before it and the day after it, plus one row
        // of another employee; none of these may come back.
        await Create(api, Row("E1", "5010", "2026-03-31", -275.65m), Row("E1", "1000", "2026-03-01", 5200.50m), Row("E1", "1000", "2026-02-28", 5100m),
            Row("E1", "1000", "2026-04-01", 5300m), Row("E2", "1000", "2026-03-15", 4800m));
        var march = await api.Get<List<PayrollData>>(V2 + "Employees/E1?accountingPeriodReferenceDate=2026-03-15");
        Assert.Equal(new[] { ("1000", new DateTime(2026, 3, 1), 5200.50m), ("5010", new DateTime(2026, 3, 31), -275.65m) },
            march.Select(d => (d.SalaryTypeId, d.AccountingPeriod, d.Amount)));
        // An unknown employee answers an empty list rather than 404.
        Assert.Empty(await api.Get<List<PayrollData>>(V2 + "Employees/E9?accountingPeriodReferenceDate=2026-03-15"));
    }

    [Fact]
    public async Task Payroll_data_of_a_salary_type_is_read_for_the_month_by_page_from_offset_1_and_order()
    {
        using var api = new TestApi();
        // Of the salary type 1000 rows, the E4 row falls in the next month and the E1 row of type
        // 5010 is another type, leaving E1, E2 and E3 for the month.
        await Create(api, Row("E3", "1000", "2026-03-01", 4000m), Row("E1", "1000", "2026-03-01", 6000m), Row("E2", "1000", "2026-03-01", 5000m),
            Row("E4", "1000", "2026-04-01", 3000m), Row("E1", "5010", "2026-03-01", -300m));
        // Offset 2 with limit 2 by EmployeeId starts at the second row, E2.
        var page = await api.Get<List<PayrollData>>(V2 + "SalaryTypes/1000?accountingPeriodReferenceDate=2026-03-20&limit=2&offset=2&orderBy=EmployeeId");
        var byAmount = await api.Get<List<PayrollData>>(V2 + "SalaryTypes/1000?accountingPeriodReferenceDate=2026-03-20&orderBy=Amount");
        Assert.Equal(new[] { "E2", "E3" }, page.Select(d => d.EmployeeId));
        Assert.Equal(new[] { 4000m, 5000m, 6000m }, byAmount.Select(d => d.Amount));
    }

    [Fact]
    public async Task Payroll_switched_off_in_the_settings_serves_no_payroll_routes()
    {
        // With payroll off, the payroll routes are not served at all and answer 404 rather than a
        // refusal, while other routes still answer.
        using var api = new TestApi(payrollEnabled: false);
        Assert.Equal(HttpStatusCode.NotFound, (await api.Client().GetAsync(TestApi.Base + "Employees")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await api.Client().GetAsync(TestApi.Base + "PaymentTerms")).StatusCode);
    }
}
