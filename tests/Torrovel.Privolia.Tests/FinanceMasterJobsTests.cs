/*
 * Drives the Finance master data routes of the running program over HTTP and checks the answers
 * against rows seeded straight into the mandate store. Seeded writes the shared base data: two
 * addresses, a supplier contact on the first, two banks and two reminder procedures. WithCreditors
 * adds three creditors on top of that. Each test builds and disposes its own TestApi, so no state
 * passes between tests. Writes go through Send as JSON bodies, Error unpacks a refusal into status
 * and message, and some checks read the store through the mandate's Dal to prove what was or was
 * not written.
 */
using System.Net;
using System.Net.Http.Json;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Business.Domain;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Dto;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using static Torrovel.Privolia.Tests.TestMandate;

namespace Torrovel.Privolia.Tests;

/// <summary>The Finance master data jobs (banks, internal banks, reminders, creditors, their payment details, debtors) through the running program.</summary>
public class FinanceMasterJobsTests
{
    /// <summary>
    /// Banks and internal banks are served under this tenant and financial year base, outside
    /// TestApi.Base; every other call here uses a path relative to TestApi.Base.
    /// </summary>
    private const string FinanceBase = "/Api/v1/Finance/Tenants/01/FinancialYears/2026/";

    /// <summary>The program with the addresses A1 (a supplier contact Eva Muster) and A2, the banks 100 and 200, the reminder procedures 1 and 2.</summary>
    private static TestApi Seeded()
    {
        var api = new TestApi();
        // Address A1 is the one most creditors point at, so its company name is what
        // includeSubresource reads return as Address.Name; A2 serves the debtors and the updated
        // creditor.
        api.Mandate.Dal.AdresseCreate(api.Mandate.Path, new[] { new Adresse { AdresseID = "A1", Firma = "Alpha AG", Ort = "Bern" }, new Adresse { AdresseID = "A2", Firma = "Beta AG", Ort = "Basel" } });
        // A creditor created on A1 takes this supplier contact as its Kontaktperson, first name
        // before last name.
        api.Mandate.Sql("INSERT INTO Kontakt (AdresseID, KontaktTyp, Name, Vorname) VALUES (@p0, @p1, @p2, @p3)", "A1", "Lieferant", "Muster", "Eva");
        // The last bank line holds postal code and city together; the payment detail read splits
        // it, so bank 100 yields postal code 3000 and city Bern.
        foreach (var (id, name, city, swift) in new[] { ("100", "Testbank Nord", "3000 Bern", "TSTNCHAA"), ("200", "Testbank Sued", "8000 Zuerich", "TSTSCHBB") })
            api.Mandate.Sql("INSERT INTO Bank (BankId, BankZeile1, BankZeile4, Swift) VALUES (@p0, @p1, @p2, @p3)", id, name, city, swift);
        // Reminder procedure 1 is the one NewDebtor points at, so a default debtor passes the
        // reminder check.
        foreach (var (id, name) in new[] { (1, "Standard"), (2, "Streng") })
            api.Mandate.Sql("INSERT INTO Mahnverfahren (MahnverfahrenID, Name) VALUES (@p0, @p1)", id, name);
        return api;
    }

    private static TestApi WithCreditors()
    {
        var api = Seeded();
        // The third argument is what CreditLine orders by: 5, 20, 100 gives creditors 3, 2, 1.
        // Account 2001 keeps creditor 2 in EUR, while the two on 2000 are in CHF.
        api.Mandate.Dal.PersonenkontoKrediCreate(api.Mandate.Path, new[] { Creditor(1, "C", 100m, "2000"), Creditor(2, "A", 20m, "2001"), Creditor(3, "B", 5m, "2000") }, null);
        return api;
    }

    /// <summary>
    /// Id 0 asks the program to draw the id from the creditor counter; Z30 is a payment term the
    /// checks accept, unlike Z99.
    /// </summary>
    private static Creditor NewCreditor(string name, int id = 0, string account = "2000", string address = "A1") =>
        new() { CreditorId = id, AddressId = address, Name = name, MatchCode = name, AccountId = account, PaymentTermId = "Z30" };

    /// <summary>
    /// Like NewCreditor, but on address A2 with account 1100 and reminder procedure 1, so a default
    /// debtor passes every check.
    /// </summary>
    private static Debtor NewDebtor(string name, int id = 0, string account = "1100") =>
        new() { DebtorId = id, AddressId = "A2", Name = name, MatchCode = name, AccountId = account, PaymentTermId = "Z30", ReminderId = 1 };

    /// <summary>
    /// Every detail belongs to creditor 1 and carries a Giro account number; creditor id plus
    /// description is the key the routes read and update by.
    /// </summary>
    private static CreditorPaymentDetail Detail(string description, string bank, bool isDefault = false) =>
        new() { CreditorId = 1, ExternalDescription = description, ClearingNumber = bank, AccountNumber = "30-1234-5", PaymentType = CreditorPaymentDetailType.Giro, IsDefault = isDefault };

    /// <summary>
    /// Takes the HTTP method as a string so one helper sends both POST and PUT with a JSON body
    /// relative to TestApi.Base.
    /// </summary>
    private static Task<HttpResponseMessage> Send(TestApi api, string method, string path, object body) =>
        api.Client().SendAsync(new HttpRequestMessage(new HttpMethod(method), TestApi.Base + path) { Content = JsonContent.Create(body) });

    /// <summary>
    /// Used only on answers expected to carry an ErrorResponse body; the null-forgiving operator
    /// takes that body as present.
    /// </summary>
    private static async Task<(HttpStatusCode, string)> Error(HttpResponseMessage response) =>
        (response.StatusCode, (await response.Content.ReadFromJsonAsync<ErrorResponse>())!.Message);

    [Fact]
    public async Task Banks_are_listed_and_read_by_id()
    {
        using var api = Seeded();
        var banks = await api.Get<List<BankDto>>(FinanceBase + "Banks");
        // Even read by id, a bank comes back as a list, hence the Assert.Single on this result.
        var bank = await api.Get<List<BankDto>>(FinanceBase + "Banks/200");
        Assert.Equal(new[] { "100", "200" }, banks.Select(b => b.BankId).Order());
        Assert.Equal(("Testbank Sued", "8000 Zuerich", "TSTSCHBB"), (Assert.Single(bank).BankAddress1, bank[0].BankAddress4, bank[0].Swift));
    }

    [Fact]
    public async Task Internal_banks_are_listed_and_read_by_id()
    {
        using var api = Seeded();
        // Internal bank 2 has an empty IBAN and no credit limit, so only bank 1 is checked field
        // by field.
        foreach (var (id, bank, iban, limit) in new[] { ("1", "100", "CH0012345678901234567", 5000), ("2", "200", "", 0) })
            api.Mandate.Sql("INSERT INTO InterneBank (InterneBankID, BankID, FibuKontoID, KontoNummerIBAN, Kreditlimite) VALUES (@p0, @p1, @p2, @p3, @p4)", id, bank, "1020", iban, limit);
        var internalBanks = await api.Get<List<InternalBankDto>>(FinanceBase + "InternalBanks");
        var internalBank = await api.Get<List<InternalBankDto>>(FinanceBase + "InternalBanks/1");
        Assert.Equal(new[] { "1", "2" }, internalBanks.Select(b => b.InternalBankId).Order());
        Assert.Equal(("100", "1020", "CH0012345678901234567", 5000m), (Assert.Single(internalBank).BankId, internalBank[0].FibuAccountId, internalBank[0].AccountNumberIban, internalBank[0].CreditLimit));
        // An unknown internal bank id answers an empty list with success, while an unknown bank id
        // answers 404 in A_missing_id_answers_404.
        Assert.Empty(await api.Get<List<InternalBankDto>>(FinanceBase + "InternalBanks/9"));
    }

    [Fact]
    public async Task Reminders_are_listed_and_read_by_id()
    {
        using var api = Seeded();
        // Reminders are served under TestApi.Base, not FinanceBase, and a read by id answers one
        // object rather than a list.
        var reminders = await api.Get<List<Reminder>>("Reminders");
        var reminder = await api.Get<Reminder>("Reminders/2");
        Assert.Equal(new[] { (1, "Standard"), (2, "Streng") }, reminders.Select(r => (r.ReminderId, r.Name)));
        Assert.Equal("Streng", reminder.Name);
    }

    [Fact]
    public async Task Creditors_are_listed_by_page_and_order_with_or_without_their_address()
    {
        using var api = WithCreditors();
        // Offset counts skipped rows here: by credit line the order is 3, 2, 1, and offset 1 with
        // limit 2 leaves creditors 2 and 1.
        var page = await api.Get<List<Creditor>>("Creditors?limit=2&offset=1&orderBy=CreditLine&includeSubresource=true");
        // Without includeSubresource the Address stays null; match codes A, B, C give the order 2,
        // 3, 1.
        var byMatchCode = await api.Get<List<Creditor>>("Creditors?orderBy=MatchCode");
        Assert.Equal(new[] { (2, "EUR", "Alpha AG"), (1, "CHF", "Alpha AG") }, page.Select(c => (c.CreditorId, c.CurrencyId, c.Address!.Name)));
        Assert.Equal(new[] { 2, 3, 1 }, byMatchCode.Select(c => c.CreditorId));
        Assert.All(byMatchCode, c => Assert.Null(c.Address));
    }

    [Fact]
    public async Task A_creditor_is_read_by_id_and_by_id_and_currency()
    {
        using var api = WithCreditors();
        var creditor = await api.Get<List<Creditor>>("Creditors/1?includeSubresource=true");
        // The id and currency route answers a single object, and only under the currency the
        // creditor is kept in: creditor 2 on account 2001 is found under EUR and answers 404 under
        // CHF.
        var home = await api.Get<Creditor>("Creditors/1/CHF");
        var foreign = await api.Get<Creditor>("Creditors/2/EUR");
        Assert.Equal(("C", "Alpha AG"), (Assert.Single(creditor).MatchCode, creditor[0].Address!.Name));
        Assert.Equal((1, 2), (home.CreditorId, foreign.CreditorId));
        Assert.Equal(HttpStatusCode.NotFound, (await api.Client().GetAsync(TestApi.Base + "Creditors/2/CHF")).StatusCode);
    }

    [Fact]
    public async Task Creditors_are_created_with_ids_from_the_counter_their_contact_and_the_standard_bank_connection()
    {
        using var api = Seeded();
        // Sets the creditor counter to 10, so the first drawn id is 11.
        api.Mandate.Setting(EinstellungSection.PersonenkontoKreditor, EinstellungKey.Zaehler, "10");
        var response = await Send(api, "POST", "Creditors", new[] { NewCreditor("Alpha"), NewCreditor("Beta", 50, "2001", "A2"), NewCreditor("Delta", 5), NewCreditor("Gamma") });
        var created = await response.Content.ReadFromJsonAsync<List<Creditor>>();
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // A given higher id moves the counter, a lower one does not: 11, then 50, 5, then 51.
        Assert.Equal(new[] { (11, "CHF", "Alpha AG"), (50, "EUR", "Beta AG"), (5, "CHF", "Alpha AG"), (51, "CHF", "Alpha AG") }, created!.Select(c => (c.CreditorId, c.CurrencyId, c.Address!.Name)));
        // The counter is written back with the highest id in use, 51, not with the lower given id
        // 5.
        Assert.Equal("51", api.Mandate.Dal.ReadLastIdCreditorSetting(api.Mandate.Path).Wert);
        // Alpha on A1 gets the supplier contact as its contact person.
        Assert.Equal("Eva Muster", api.Mandate.Dal.PersonenkontoKrediFindByID(api.Mandate.Path, 11, false).Kontaktperson);
        // Only the drawn ids and the higher given id are checked for their single standard bank
        // connection.
        Assert.All(new[] { 11, 50, 51 }, id => Assert.True(Assert.Single(api.Mandate.Dal.BankverbindungKrediFindByCreditorID(api.Mandate.Path, id)).IstStandardBankverbindung));
        Assert.Equal("Gamma", (await api.Get<List<Creditor>>("Creditors/51"))[0].Name);
    }

    [Fact]
    public async Task A_creditor_is_updated_and_keeps_its_stored_contact()
    {
        using var api = Seeded();
        await Send(api, "POST", "Creditors", new[] { NewCreditor("Alpha") });
        // The update moves the creditor to A2 and account 2001, so it turns EUR and reads A2's
        // company as its address.
        var updated = await Send(api, "PUT", "Creditors", new[] { NewCreditor("Neu", 1, "2001", "A2") });
        var creditor = (await api.Get<List<Creditor>>("Creditors/1?includeSubresource=true"))[0];
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        Assert.Equal(("Neu", "EUR", "Beta AG"), (creditor.Name, creditor.CurrencyId, creditor.Address!.Name));
        // A2 has no contact, yet the contact person stored from A1 survives the update.
        Assert.Equal("Eva Muster", api.Mandate.Dal.PersonenkontoKrediFindByID(api.Mandate.Path, 1, false).Kontaktperson);
    }

    [Fact]
    public async Task Creditor_payment_details_are_created_read_by_creditor_and_description_and_updated()
    {
        using var api = WithCreditors();
        // The first detail is the default and has an IBAN; the second, on bank 200, is later moved
        // to bank 100 by PUT.
        var iban = Detail("HAUPT", "100", isDefault: true);
        iban.AccountIbanNumber = "CH0012345678901234567";
        var created = await Send(api, "POST", "CreditorPaymentDetails", new[] { iban, Detail("POST", "200") });
        // The PUT finds the existing detail by creditor 1 and description POST and moves it to
        // bank 100.
        var updated = await Send(api, "PUT", "CreditorPaymentDetails", new[] { Detail("POST", "100") });
        var all = await api.Get<List<CreditorPaymentDetail>>("CreditorPaymentDetails/Creditors/1");
        var post = await api.Get<CreditorPaymentDetail>("CreditorPaymentDetails/Creditors/1/POST");
        Assert.Equal((HttpStatusCode.Created, HttpStatusCode.OK), (created.StatusCode, updated.StatusCode));
        // The IBAN wins over the payment type; the new default takes the flag from the creditor's standard connection.
        Assert.Equal(new[] { ("HAUPT", CreditorPaymentDetailType.PostButton, true, ""), ("POST", CreditorPaymentDetailType.Giro, false, "30-1234-5") },
            all.OrderBy(d => d.ExternalDescription).Select(d => (d.ExternalDescription, d.PaymentType, d.IsDefault, d.AccountNumber)));
        // The single read fills Bic from the bank's Swift and splits the last bank line into
        // postal code and city; the postal account number repeats the account number.
        Assert.Equal(("100", "TSTNCHAA", "3000", "Bern", "30-1234-5"), (post.ClearingNumber, post.Bic, post.PostalCode, post.City, post.PostalAccountNumber));
        // A read by creditor id alone under this route answers 501, not a list.
        Assert.Equal(HttpStatusCode.NotImplemented, (await api.Client().GetAsync(TestApi.Base + "CreditorPaymentDetails/1")).StatusCode);
    }

    [Fact]
    public async Task Debtors_are_created_with_ids_from_the_counter_and_listed_by_page_and_order()
    {
        using var api = Seeded();
        // No counter is set, so drawn ids start at 1; Kunde A on account 2001 is kept in EUR.
        var response = await Send(api, "POST", "Debtors", new[] { NewDebtor("Kunde B"), NewDebtor("Kunde A", 0, "2001") });
        // By name the order is Kunde A (2), then Kunde B (1); offset 1 with limit 1 leaves debtor
        // 1 with its address A2.
        var page = await api.Get<List<Debtor>>("Debtors?limit=1&offset=1&orderBy=Name&includeSubresource=true");
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        Assert.Equal(new[] { (1, "CHF"), (2, "EUR") }, (await response.Content.ReadFromJsonAsync<List<Debtor>>())!.Select(d => (d.DebtorId, d.CurrencyId)));
        // The debtor counter ends at 2, the last id drawn.
        Assert.Equal("2", api.Mandate.Dal.ReadLastIdDebtorSetting(api.Mandate.Path).Wert);
        Assert.Equal((1, "Beta AG"), (Assert.Single(page).DebtorId, page[0].Address!.Name));
    }

    [Fact]
    public async Task A_debtor_is_read_by_id_and_by_id_and_currency_and_updated()
    {
        using var api = Seeded();
        await Send(api, "POST", "Debtors", new[] { NewDebtor("Kunde") });
        // The PUT changes the account to 2001, which moves the debtor to EUR, so the CHF route
        // answers 404 afterwards.
        var updated = await Send(api, "PUT", "Debtors", new[] { NewDebtor("Neu", 1, "2001") });
        var debtor = await api.Get<List<Debtor>>("Debtors/1");
        // includeSubresource also works on the id and currency route.
        var foreign = await api.Get<Debtor>("Debtors/1/EUR?includeSubresource=true");
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        Assert.Equal(("Neu", "2001"), (Assert.Single(debtor).Name, debtor[0].AccountId));
        Assert.Equal(("EUR", "Beta AG"), (foreign.CurrencyId, foreign.Address!.Name));
        Assert.Equal(HttpStatusCode.NotFound, (await api.Client().GetAsync(TestApi.Base + "Debtors/1/CHF")).StatusCode);
    }

    [Theory]
    [InlineData("A1", "9999", "Z30", "", "Missing one or more accounts")]
    [InlineData("A1", "4000", "Z30", "", "One or more accounts are not valid to create creditors")]
    [InlineData("A9", "2000", "Z30", "", "Missing one or more addresses")]
    [InlineData("A1", "2000", "Z99", "", "Missing one or more payment terms")]
    [InlineData("A1", "2000", "Z30", "9999", "Missing one or more expense accounts")]
    [InlineData("", "2000", "Z30", "", "'Address Id' must be between 1 and 13 characters")]
    public async Task A_creditor_the_checks_reject_answers_400_with_their_message_and_nothing_is_stored(string address, string account, string paymentTerm, string expenseAccount, string message)
    {
        using var api = Seeded();
        // Each case breaks one field of the second creditor; account 4000 exists but is refused
        // for creditors, and the empty address fails the length rule.
        var creditor = NewCreditor("Alpha", 0, account, address);
        (creditor.PaymentTermId, creditor.ExpenseAccountId) = (paymentTerm, expenseAccount);
        // The first creditor in the batch is valid, and the empty list read afterwards shows the
        // whole batch was refused.
        var (status, error) = await Error(await Send(api, "POST", "Creditors", new[] { NewCreditor("Beta"), creditor }));
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Contains(message, error);
        Assert.Empty(await api.Get<List<Creditor>>("Creditors"));
    }

    [Theory]
    [InlineData("9999", 1, "Missing one or more revenue accounts")]
    [InlineData("", 9, "Missing one or more reminders")]
    public async Task A_debtor_with_an_unknown_revenue_account_or_reminder_answers_400(string revenueAccount, int reminder, string message)
    {
        using var api = Seeded();
        var debtor = NewDebtor("Kunde");
        (debtor.RevenueAccountId, debtor.ReminderId) = (revenueAccount, reminder);
        Assert.Equal((HttpStatusCode.BadRequest, message), await Error(await Send(api, "POST", "Debtors", new[] { debtor })));
        Assert.Empty(await api.Get<List<Debtor>>("Debtors"));
    }

    [Theory]
    [InlineData("POST", "NEU", "100", 1, "NEU", "Duplicate data is not allowed on creation. You have sent items with the same creditor ID and external description.")]
    [InlineData("POST", "NEU", "100", 1, "HAUPT", "Contains creditor ID and external description of existing creditor payment details")]
    [InlineData("POST", "NEU", "999", 1, "", "Contains non-existing banks")]
    [InlineData("POST", "NEU", "100", 9, "", "Missing one or more creditors")]
    [InlineData("PUT", "HAUPT", "100", 1, "NEU", "Contains external description of non-existing creditor payment details")]
    [InlineData("PUT", "HAUPT", "100", 1, "", "If you change the IsDefault flag, you can only set it to false")]
    [InlineData("POST", "DESCRIPTION-14", "100", 1, "", "'External Description' must be between 1 and 13 characters")]
    public async Task A_creditor_payment_detail_the_checks_reject_answers_400(string method, string description, string bank, int creditorId, string second, string message)
    {
        using var api = WithCreditors();
        // Creditor 1 already has its standard bank connection from creation, so with HAUPT it
        // holds two; a final count of two proves the refused request wrote nothing.
        await Send(api, "POST", "CreditorPaymentDetails", new[] { Detail("HAUPT", "100", isDefault: true) });
        // DESCRIPTION-14 has 14 characters, one over the 13 allowed.
        var detail = Detail(description, bank);
        detail.CreditorId = creditorId;
        // An empty second leaves a single item; otherwise a second detail on bank 100 goes along,
        // making the duplicate within the request, the clash with the stored HAUPT, or the PUT of
        // an unknown description.
        var details = second == "" ? new[] { detail } : new[] { detail, Detail(second, "100") };
        var (status, error) = await Error(await Send(api, method, "CreditorPaymentDetails", details));
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Contains(message, error);
        Assert.Equal(2, api.Mandate.Dal.BankverbindungKrediFindByCreditorID(api.Mandate.Path, 1).Count());
    }

    [Theory]
    [InlineData("Creditors/9")]
    [InlineData("Creditors/9/CHF")]
    [InlineData("CreditorPaymentDetails/Creditors/9")]
    [InlineData("CreditorPaymentDetails/Creditors/1/NONE")]
    [InlineData("Debtors/9")]
    [InlineData("Debtors/9/CHF")]
    [InlineData("Reminders/9")]
    [InlineData(FinanceBase + "Banks/999")]
    public async Task A_missing_id_answers_404(string path)
    {
        using var api = WithCreditors();
        // Paths starting with a slash are taken whole, so the FinanceBase case keeps its own base;
        // the others are appended to TestApi.Base.
        Assert.Equal(HttpStatusCode.NotFound, (await api.Client().GetAsync(path.StartsWith('/') ? path : TestApi.Base + path)).StatusCode);
    }
}
