/*
 * Drives the Finance booking routes over HTTP (ledger, creditor and debtor bookings) on a fresh
 * TestApi in each test. Bookings are built from TestMandate's Booking helper and the invoice
 * builders below, sent by Send as JSON bodies, then read back through the list, by-voucher and
 * by-OP-id routes. Partner accounts go straight into the mandate through its Dal before any
 * request is made. The rejection tests also read vouchers and last-id settings from that Dal, to
 * prove that a refused batch writes nothing.
 */
using System.Net;
using System.Net.Http.Json;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Business.Domain;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Dto;
using static Torrovel.Privolia.Tests.TestMandate;

namespace Torrovel.Privolia.Tests;

/// <summary>The Finance booking jobs (creditor, debtor and ledger bookings) through the running program.</summary>
public class FinanceBookingJobsTests
{
    /// <summary>
    /// Every invoice is dated 1 March 2024, both as voucher date and as value date, and falls due
    /// 30 days later; the date filters in the creditor test are built around this day.
    /// </summary>
    private static readonly DateTime March = new(2024, 3, 1);

    /// <summary>The program with creditor 1 (account 2000) and debtor 1 (account 1100), both on payment term Z30, each with its standard bank connection.</summary>
    private static TestApi WithPartners()
    {
        var api = new TestApi();
        var creditor = Creditor(1, "Lieferant", 0m, "2000");
        // Z30 set here is the term that a booking's UseDefault payment term is expected to resolve
        // to in the later asserts.
        creditor.ZahlungsbedingungID = "Z30";
        // Both partners are created through the Dal, so they already exist before the first
        // request is sent.
        api.Mandate.Dal.PersonenkontoKrediCreate(api.Mandate.Path, new[] { creditor }, null);
        api.Mandate.Dal.PersonenkontoDebiCreate(api.Mandate.Path, new[] { new PersonenkontoDebi { PkID = 1, Kurzname = "Kunde", KontoID = "1100", ZahlungsbedingungID = "Z30" } }, null);
        return api;
    }

    /// <summary>
    /// Net is debited to expense account 4000 with tax V77, and the gross is credited to creditor
    /// account 2000. The gross is net × 1.077 rounded to two places, for example 200 → 215.40. An
    /// empty id makes the program generate one.
    /// </summary>
    private static CreditorBooking CreditorInvoice(string id, decimal net) => new()
    {
        CreditorBookingId = id, CreditorId = 1, OpenInvoiceVoucherDate = March, OpenInvoiceValueDate = March, ExpiryDate = March.AddDays(30),
        VoucherText = "Invoice " + id, PaymentTermId = new() { UseDefault = true }, CreditorPaymentDetailId = { UseDefault = true },
        LedgerBooking = Gross(Booking(0, ("4000", true, net, "V77"), ("2000", false, Math.Round(net * 1.077m, 2), null))),
    };

    /// <summary>
    /// Mirrors CreditorInvoice for a debtor. The gross is debited to account 1100 and net is
    /// credited to revenue account 3000 with V77, for example 300 → 323.10. Here the payment term
    /// is named as Z30, not left to its default.
    /// </summary>
    private static DebtorBooking DebtorInvoice(string id, decimal net) => new()
    {
        DebtorBookingId = id, DebtorId = 1, OpenInvoiceVoucherDate = March, OpenInvoiceValueDate = March, ExpiryDate = March.AddDays(30),
        VoucherText = "Invoice " + id, PaymentTermId = new() { Id = "Z30" },
        LedgerBooking = Gross(Booking(0, ("1100", true, Math.Round(net * 1.077m, 2), null), ("3000", false, net, "V77"))),
    };

    /// <summary>
    /// Only debit lines are summed, so each amount counts once and not also from its credit side.
    /// With a null tax the total is the debit amount itself, for example 53.85.
    /// </summary>
    private static LedgerBooking Gross(LedgerBooking booking)
    {
        booking.TotalAmountKeyCurrencyGross = booking.LedgerTransactions.Where(t => t.AccountType == DebitCreditType.Debit).Sum(t => t.Amount + t.AmountKeyCurrencyTax);
        return booking;
    }

    /// <summary>
    /// HttpClient has no delete method that takes a body, so every method is sent through a plain
    /// HttpRequestMessage with the JSON content.
    /// </summary>
    private static Task<HttpResponseMessage> Send<T>(TestApi api, HttpMethod method, string path, T body) =>
        api.Client().SendAsync(new HttpRequestMessage(method, TestApi.Base + path) { Content = JsonContent.Create(body) });

    [Fact]
    public async Task Ledger_bookings_are_created_with_number_tax_and_cost_postings_listed_read_updated_and_deleted()
    {
        using var api = new TestApi();
        // Voucher 0 leaves the number to the program; the later asserts expect 100.
        var booking = Booking(0, ("4000", true, 100m, "V77"), ("1020", false, 107.70m, null));
        // A cost posting of the full net 100 on KST1 is attached to the debit line.
        booking.LedgerTransactions[0].CostBookings.Add(new CostBooking { CostCenterCostUnit1Id = "KST1", Amount = 100m, Text = "cost" });
        var created = await Send(api, HttpMethod.Post, "LedgerBookings", new[] { booking });
        var listed = await api.Get<List<LedgerBooking>>("LedgerBookings?valueFromDate=2024-03-01&valueToDate=2024-03-31");
        var read = await api.Get<LedgerBooking>("LedgerBookings/1?voucherId=100");

        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        Assert.Equal(100, (await created.Content.ReadFromJsonAsync<List<LedgerBooking>>())!.Single().VoucherId);
        Assert.Equal(100, listed.Single().VoucherId);
        // 100 net at 7.7 percent gives 7.70 tax and 107.70 gross, which matches the credit line.
        Assert.Equal((107.70m, 100m, 7.70m), (read.TotalAmountKeyCurrencyGross, read.TotalAmountKeyCurrencyNet, read.TotalAmountKeyCurrencyTax));
        var debit = read.LedgerTransactions[0];
        // The tax rate that was sent is reported with UseDefault true.
        Assert.Equal(("V77", true, "CHF"), (debit.TaxRateId.Id, debit.TaxRateId.UseDefault, debit.CurrencyId));
        Assert.Equal(("KST1", 100m), (debit.CostBookings.Single().CostCenterCostUnit1Id, debit.CostBookings.Single().Amount));

        // The update names voucher 100 and replaces both lines with 50 each, without tax, so each
        // line's gross is 50.
        var updated = await Send(api, HttpMethod.Put, "LedgerBookings", new[] { Booking(100, ("4000", true, 50m, ""), ("1020", false, 50m, "")) });
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        Assert.Equal(new[] { 50m, 50m }, (await api.Get<LedgerBooking>("LedgerBookings/1?voucherId=100")).LedgerTransactions.Select(t => t.AmountKeyCurrencyGross));

        // The delete body names voucher 100 again; after it the list must be empty.
        var deleted = await Send(api, HttpMethod.Delete, "LedgerBookings", new[] { Booking(100, ("4000", true, 50m, ""), ("1020", false, 50m, "")) });
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.Empty(await api.Get<List<LedgerBooking>>("LedgerBookings"));
    }

    [Fact]
    public async Task Creditor_bookings_are_created_with_their_voucher_listed_read_by_op_ids_updated_and_deleted()
    {
        using var api = WithPartners();
        var created = await Send(api, HttpMethod.Post, "CreditorBookings", new[] { CreditorInvoice("", 100m), CreditorInvoice("", 200m) });
        var listed = await api.Get<List<CreditorBooking>>("CreditorBookings?creditorIdFrom=1&creditorIdTo=1&voucherDateFrom=2024-03-01&voucherDateTo=2024-03-31");
        var byId = await api.Get<List<CreditorBooking>>("CreditorBookings/GetByOpId?opId=2");
        // ';' and ',' are mixed as separators. The unknown id 9 only drops out of the result and
        // does not cause an error.
        var byList = await api.Get<List<CreditorBooking>>("CreditorBookings/GetByOpIdList?opIdList=1;2,9");

        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        Assert.Equal(new[] { ("1", 100), ("2", 101) }, listed.Select(b => (b.CreditorBookingId, b.LedgerBooking!.VoucherId)));
        var booking = byId.Single();
        // 200 × 1.077 = 215.40. Z30 comes from the creditor through UseDefault.
        Assert.Equal(("Z30", true, "CHF", 215.40m), (booking.PaymentTermId.Id, booking.PaymentTermId.UseDefault, booking.CurrencyId, booking.LedgerBooking!.TotalAmountKeyCurrencyGross));
        Assert.Equal(new[] { "1", "2" }, byList.Select(b => b.CreditorBookingId).Order());
        // No creditor 2 exists, and no voucher is dated after 1 March, so both filters must return
        // nothing.
        Assert.Empty(await api.Get<List<CreditorBooking>>("CreditorBookings?creditorIdFrom=2"));
        Assert.Empty(await api.Get<List<CreditorBooking>>("CreditorBookings?voucherDateFrom=2024-03-02"));

        booking.VoucherText = "Corrected";
        var updated = await Send(api, HttpMethod.Put, "CreditorBookings", new[] { booking });
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        Assert.Equal("Corrected", (await api.Get<List<CreditorBooking>>("CreditorBookings/GetByOpId?opId=2")).Single().VoucherText);

        // The deleted booking is number 2, so booking 1 must remain and voucher 101 must be gone.
        var deleted = await Send(api, HttpMethod.Delete, "CreditorBookings", new[] { booking });
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.Equal("1", (await api.Get<List<CreditorBooking>>("CreditorBookings")).Single().CreditorBookingId);
        Assert.Null(api.Mandate.Dal.BelegFindByBelegNummer(api.Mandate.Path, 101));
    }

    [Fact]
    public async Task Debtor_bookings_are_created_with_their_voucher_listed_read_by_op_ids_updated_and_deleted()
    {
        using var api = WithPartners();
        // The first invoice brings its own id R-7. The second, with an empty id, must get R-8, so
        // the generated id follows the last one used.
        var created = await Send(api, HttpMethod.Post, "DebtorBookings", new[] { DebtorInvoice("R-7", 100m), DebtorInvoice("", 300m) });
        var listed = await api.Get<List<DebtorBooking>>("DebtorBookings?debtorIdFrom=1&debtorIdTo=1");
        var byId = await api.Get<List<DebtorBooking>>("DebtorBookings/GetByOpId?opId=R-8");
        // A space also works as a separator in the id list.
        var byList = await api.Get<List<DebtorBooking>>("DebtorBookings/GetByOpIdList?opIdList=R-7 R-8");

        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        Assert.Equal(new[] { "R-7", "R-8" }, listed.Select(b => b.DebtorBookingId).Order());
        var booking = byId.Single();
        // The second posting gets voucher 101, and 300 × 1.077 = 323.10.
        Assert.Equal((101, 323.10m, true), (booking.LedgerBooking!.VoucherId, booking.LedgerBooking.TotalAmountKeyCurrencyGross, booking.PaymentTermId.UseDefault));
        Assert.Equal(2, byList.Count);

        // The ledger booking is replaced on the same voucher with net 50 and gross 53.85 (50 ×
        // 1.077); this time the tax sits on the credit line.
        booking.LedgerBooking = Gross(Booking(101, ("1100", true, 53.85m, null), ("3000", false, 50m, "V77")));
        // Switching to the default payment term must read back as the debtor's Z30.
        booking.PaymentTermId = new() { UseDefault = true };
        var updated = await Send(api, HttpMethod.Put, "DebtorBookings", new[] { booking });
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        var read = (await api.Get<List<DebtorBooking>>("DebtorBookings/GetByOpId?opId=R-8")).Single();
        Assert.Equal((53.85m, "Z30"), (read.LedgerBooking!.TotalAmountKeyCurrencyGross, read.PaymentTermId.Id));

        var deleted = await Send(api, HttpMethod.Delete, "DebtorBookings", new[] { booking });
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.Empty(await api.Get<List<DebtorBooking>>("DebtorBookings/GetByOpId?opId=R-8"));
    }

    [Fact]
    public async Task A_creditor_booking_names_a_payment_detail_that_is_not_the_default_and_is_updated_once_the_creditor_has_none()
    {
        using var api = WithPartners();
        // The standard flag on the creditor's existing bank connection is cleared, so BV1 added
        // next is not the default.
        api.Mandate.Sql("UPDATE Bankverbindung_K SET IstStandardBankverbindung = @p0 WHERE PkID = @p1", 0, 1);
        api.Mandate.Sql("INSERT INTO Bankverbindung_K (PkID, BankverbindungID) VALUES (@p0, @p1)", 1, "BV1");
        var invoice = CreditorInvoice("", 100m);
        invoice.CreditorPaymentDetailId = new() { Id = "BV1" };
        var created = await Send(api, HttpMethod.Post, "CreditorBookings", new[] { invoice });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);

        // All of the creditor's bank connections are deleted before the update, which then asks
        // for the default payment detail.
        api.Mandate.Sql("DELETE FROM Bankverbindung_K WHERE PkID = @p0", 1);
        // The booking is taken from the POST response, so it carries the generated id 1 and its
        // voucher.
        var booking = (await created.Content.ReadFromJsonAsync<List<CreditorBooking>>())!.Single();
        (booking.CreditorPaymentDetailId, booking.VoucherText) = (new() { UseDefault = true }, "Corrected");
        Assert.Equal(HttpStatusCode.OK, (await Send(api, HttpMethod.Put, "CreditorBookings", new[] { booking })).StatusCode);
        Assert.Equal("Corrected", (await api.Get<List<CreditorBooking>>("CreditorBookings/GetByOpId?opId=1")).Single().VoucherText);
    }

    [Theory]
    [InlineData("LedgerBookings", "none", "Missing Bookings")]
    [InlineData("LedgerBookings", "no lines", "'Ledger Transactions' must not be empty.")]
    [InlineData("LedgerBookings", "unbalanced", "One or more Bookings are not valid")]
    [InlineData("CreditorBookings", "unknown creditor", "Missing one or more creditors")]
    [InlineData("CreditorBookings", "stored id", "Creditor bookings already exist for given CreditorBookingId OP1")]
    [InlineData("CreditorBookings", "stored end-to-end id", "Creditor bookings already exist for given creditor booking EndToEndId E2E-1")]
    [InlineData("CreditorBookings", "unknown payment detail", "Missing one or more payment details")]
    [InlineData("CreditorBookings", "no payment term", "'Payment Term Id' must not be empty.")]
    [InlineData("CreditorBookings", "id after OP0", "Creditor bookings already exist for given CreditorBookingId OP1")]
    [InlineData("DebtorBookings", "id after OP0", "Creditor bookings already exist for given DebtorBookingId OP1")]
    [InlineData("DebtorBookings", "creditor's id", "Creditor bookings already exist for given DebtorBookingId OP1")]
    [InlineData("DebtorBookings", "unknown payment term", "Missing one or more payment terms")]
    [InlineData("DebtorBookings", "unknown own payment", "Missing one or more own payment IDs")]
    [InlineData("DebtorBookings", "empty text", "'Voucher Text' must be between 1 and 31 characters.")]
    public async Task A_booking_the_checks_reject_answers_400_with_their_message_and_writes_nothing(string path, string mistake, string message)
    {
        // OP1 with end-to-end id E2E-1 is stored first, so that the duplicate cases have something
        // to collide with; it takes voucher 100.
        using var api = WithPartners();
        var stored = CreditorInvoice("OP1", 10m);
        stored.EndToEndId = "E2E-1";
        await Send(api, HttpMethod.Post, "CreditorBookings", new[] { stored });
        var (creditor, debtor) = (CreditorInvoice("", 10m), DebtorInvoice("", 10m));
        switch (mistake)
        {
            case "unknown creditor": creditor.CreditorId = 9; break;
            case "stored id": creditor.CreditorBookingId = "OP1"; break;
            case "stored end-to-end id": creditor.EndToEndId = "E2E-1"; break;
            case "unknown payment detail": creditor.CreditorPaymentDetailId = new() { Id = "BV9" }; break;
            // null! sends a JSON null for the payment term.
            case "no payment term": creditor.PaymentTermId = null!; break;
            // A debtor booking may not reuse the id of a creditor booking.
            case "creditor's id": debtor.DebtorBookingId = "OP1"; break;
            case "unknown payment term": debtor.PaymentTermId.Id = "Z99"; break;
            case "unknown own payment": debtor.OwnPaymentId.Id = "B9"; break;
            case "empty text": debtor.VoucherText = ""; break;
        }
        object body = mistake switch
        {
            "none" => Array.Empty<LedgerBooking>(),
            "no lines" => new[] { Booking(0) },
            "unbalanced" => new[] { Booking(0, ("4000", true, 10m, ""), ("1020", false, 9m, "")) },
            // The id generated after OP0 is OP1, the stored creditor booking's.
            "id after OP0" => path == "CreditorBookings" ? new object[] { CreditorInvoice("OP0", 10m), creditor } : new object[] { DebtorInvoice("OP0", 10m), debtor },
            _ => path == "CreditorBookings" ? new[] { creditor } : new[] { debtor },
        };
        var response = await Send(api, HttpMethod.Post, path, body);
        var error = await response.Content.ReadFromJsonAsync<ErrorResponse>();

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains(message, error!.Message);
        // After the refused batch, voucher 100 of the stored booking must still be the only one.
        Assert.Equal(100, api.Mandate.Dal.BelegFindByValueDate(api.Mandate.Path, DateTime.MinValue, DateTime.MaxValue, 50, 0).Single().BelegNummer);
        // The last creditor id must still be OP1 and no debtor last-id setting may exist, so a
        // refused batch does not move either counter.
        Assert.Equal("OP1", api.Mandate.Dal.ReadLastIdCreditorBookingSetting(api.Mandate.Path).Wert);
        Assert.Null(api.Mandate.Dal.ReadLastIdDebtorBookingSetting(api.Mandate.Path));
    }

    [Fact]
    public async Task A_missing_voucher_answers_404_and_missing_op_ids_an_empty_list()
    {
        using var api = WithPartners();
        // Before any posting the voucher read must answer 404, while the OP-id routes must answer
        // with an empty list.
        Assert.Equal(HttpStatusCode.NotFound, (await api.Client().GetAsync(TestApi.Base + "LedgerBookings/1?voucherId=100")).StatusCode);
        Assert.Empty(await api.Get<List<CreditorBooking>>("CreditorBookings/GetByOpId?opId=OP1"));
        Assert.Empty(await api.Get<List<DebtorBooking>>("DebtorBookings/GetByOpIdList?opIdList=OP1,OP2"));
    }
}
