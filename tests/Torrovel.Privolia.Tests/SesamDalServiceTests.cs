using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using FluentValidation;
using Sesam.Business.Domain;
using Sesam.Business.ExternalAddress;
using static Torrovel.Privolia.Tests.TestMandate;

namespace Torrovel.Privolia.Tests;

/// <summary>The finance data rules, through SesamDalService on a mandate in a temporary folder.</summary>
public class SesamDalServiceTests
{
    private static readonly DateTime From = new(1900, 1, 1), To = new(2999, 12, 31);

    [Fact]
    public void Creditors_are_paged_and_ordered_by_column_and_take_the_mandate_currency()
    {
        using var m = new TestMandate();
        m.Dal.AdresseCreate(m.Path, new[] { new Adresse { AdresseID = "A1", Firma = "Alpha AG" } });
        m.Dal.PersonenkontoKrediCreate(m.Path, new[] { Creditor(3, "C", 100m, "2000"), Creditor(1, "A", 20m, "2001"), Creditor(2, "B", 5m, "2000") }, null);

        // The counter holds the last creditor in list order; each creditor got its standard bank connection.
        Assert.Equal("2", m.Dal.ReadLastIdCreditorSetting(m.Path).Wert);
        Assert.Equal(3, m.Dal.BankverbindungKrediFindByPkID(m.Path, new[] { 1, 2, 3 }).Count(b => b.IstStandardBankverbindung));

        // Credit lines 5, 20, 100 sorted as numbers; offset 1 skips one row.
        var page = m.Dal.PersonenkontoKrediFindAll(m.Path, 2, 1, "m_KreditLim", true).ToList();
        Assert.Equal(new[] { 1, 3 }, page.Select(p => p.PkID));
        Assert.Equal("EUR", page[0].FibuKonto.FremdwaehrungKuerzel);
        Assert.Equal("CHF", page[1].FibuKonto.FremdwaehrungKuerzel);
        Assert.Equal("Alpha AG", Assert.IsType<InterneAdresse>(page[0].Adresse).FirmenName);
        Assert.Equal(new[] { 1, 2, 3 }, m.Dal.PersonenkontoKrediFindAll(m.Path, 50, 0, "m_SortId2", false).Select(p => p.PkID));
        Assert.All(m.Dal.PersonenkontoKrediFindAll(m.Path, 50, 0, "m_PkKey", false), p => Assert.Null(p.Adresse));
    }

    [Fact]
    public void Create_cuts_text_to_the_field_lengths_and_a_failing_batch_writes_nothing()
    {
        using var m = new TestMandate();
        var adresse = new Adresse { AdresseID = "ADDRESS-0123456789", PLZ = "123456789012", PLZObsolet = "123456789012" };
        m.Dal.AdresseCreate(m.Path, new[] { adresse });
        var stored = m.Dal.AdresseFindByID(m.Path, "ADDRESS-01234");
        Assert.Equal(("12345678901", "1234567"), (stored.PLZ, stored.PLZObsolet));

        var creditor = Creditor(7, new string('K', 30), 0m, "2000");
        creditor.Bezeichnung = new string('N', 50);
        creditor["m_Bezeichnung"] = creditor["m_Bezeichnung2"];
        m.Dal.PersonenkontoKrediCreate(m.Path, new[] { creditor }, null);
        Assert.Equal(41, creditor.Bezeichnung.Length);
        var read = m.Dal.PersonenkontoKrediFindByID(m.Path, 7, false);
        Assert.Equal((41, 31, 21), (read.Bezeichnung.Length, ((string)read["m_Bezeichnung"]).Length, read.Kurzname.Length));

        // Creditor 8 is inserted before the duplicate 7 fails: the whole batch, counter and bank connections roll back.
        Assert.ThrowsAny<Exception>(() => m.Dal.PersonenkontoKrediCreate(m.Path, new[] { Creditor(8, "X", 0m, "2000"), Creditor(7, "Y", 0m, "2000") }, m.Dal.ReadLastIdCreditorSetting(m.Path)));
        Assert.Null(m.Dal.PersonenkontoKrediFindByID(m.Path, 8, false));
        Assert.Equal("7", m.Dal.ReadLastIdCreditorSetting(m.Path).Wert);
        Assert.Empty(m.Dal.BankverbindungKrediFindByCreditorID(m.Path, 8));
    }

    [Fact]
    public void Batch_lookups_give_one_fresh_entry_per_existing_id()
    {
        using var m = new TestMandate();
        m.Dal.PersonenkontoKrediCreate(m.Path, new[] { Creditor(1, "A", 0m, "2000"), Creditor(2, "B", 0m, "9999") }, null);

        var konten = m.Dal.KontoFindByID(m.Path, new[] { "2000", "2000", "nope", null, "", "4000" }).ToList();
        Assert.Equal(new[] { "2000", "4000" }, konten.Select(k => k.KontoID).Order());
        konten[0].FremdwaehrungKuerzel = "USD";
        Assert.Equal("", m.Dal.KontoFindByID(m.Path, "2000").FremdwaehrungKuerzel);
        Assert.Single(m.Dal.SteuersatzFindBySteuersatzID(m.Path, new[] { "V77", "V81" }));

        // Without subresources the accounts come as stored; with them a missing ledger account becomes an empty one in CHF.
        Assert.All(m.Dal.PersonenkontoKrediFindByID(m.Path, new[] { 1, 2, 3 }), p => Assert.Null(p.FibuKonto));
        var joined = m.Dal.PersonenkontoKrediFindByID(m.Path, new[] { 2, 1, 3 }, true).OrderBy(p => p.PkID).ToList();
        Assert.Equal(new[] { ("2000", "CHF"), (null, "CHF") }, joined.Select(p => (p.FibuKonto.KontoID, p.FibuKonto.FremdwaehrungKuerzel)));
        Assert.Null(m.Dal.KontoCostCenterFindByID(m.Path, "4000"));
        Assert.Equal("KST1", m.Dal.KontoCostCenterFindByID(m.Path, "KST1").KontoID);
    }

    [Fact]
    public void Ledger_vouchers_are_numbered_from_the_range_and_composed_with_tax_and_cost_postings()
    {
        using var m = new TestMandate();
        var taxed = Booking(0, ("4000", true, 100m, "V77"), ("1020", false, 107.70m, null));
        taxed.LedgerTransactions[0].CostBookings.Add(new CostBooking { CostCenterCostUnit1Id = "KST1", Amount = 100m });
        var plain = Booking(0, ("4000", true, 50m, ""), ("1020", false, 50m, ""));
        m.Dal.BelegCreate(m.Path, new[] { taxed, plain });
        Assert.Equal((100, 101), (taxed.VoucherId, plain.VoucherId));

        var beleg = m.Dal.BelegFindByBelegNummer(m.Path, 100);
        var (soll, haben) = (beleg.BuchungListeSortiert.First(), beleg.BuchungListeSortiert.Last());
        Assert.Equal((107.70m, 100.00m, 7.70m, "V77", "1020"), (soll.BruttoBetragLeitwaehrung, soll.NettoBetragLeitwaehrung, soll.SteuerBetragLeitwaehrung, soll.SteuersatzID, soll.GegenKontoID));
        Assert.Equal(("1020", true, "4000"), (haben.KontoID, haben.IstHabenBuchung, haben.GegenKontoID));
        Assert.Equal(("KST1", 100m), (soll.KostenstellenBuchungen.Single().KontoID, soll.KostenstellenBuchungen.Single().BruttoBetragLeitwaehrung));
        Assert.Equal(new[] { "4000", "1020" }, beleg.KontoIDListe);

        m.Dal.BelegCreate(m.Path, new[] { Booking(0, ("4000", true, 1m, ""), ("1020", false, 1m, "")) });
        Assert.Equal(new[] { 101 }, m.Dal.BelegFindByValueDate(m.Path, From, To, 1, 1).Select(b => b.BelegNummer));
        Assert.Equal(3, m.Dal.BelegFindByValueDate(m.Path, new DateTime(2024, 3, 1), new DateTime(2024, 3, 1), 50, 0).Count());
        Assert.Empty(m.Dal.BelegFindByValueDate(m.Path, new DateTime(2024, 3, 2), To, 50, 0));
    }

    [Fact]
    public void Unbalanced_or_unknown_account_vouchers_are_rejected_and_nothing_is_written()
    {
        using var m = new TestMandate();
        Assert.Throws<ValidationException>(() => m.Dal.BelegCreate(m.Path, new[] { Booking(0, ("4000", true, 10m, ""), ("1020", false, 9m, "")) }));
        Assert.Throws<ValidationException>(() => m.Dal.BelegCreate(m.Path, new[] { Booking(0, ("4000", true, 10m, ""), ("1020", false, 10m, "")), Booking(0, ("9999", true, 10m, ""), ("1020", false, 10m, "")) }));
        Assert.Throws<ValidationException>(() => m.Dal.BelegCreate(m.Path, new[] { Booking(0, ("4000", true, 10m, "V99"), ("1020", false, 10m, "")) }));
        Assert.Empty(m.Dal.BelegFindByValueDate(m.Path, From, To, 50, 0));
    }

    [Fact]
    public void A_voucher_is_replaced_on_update_and_gone_on_delete()
    {
        using var m = new TestMandate();
        m.Dal.BelegCreate(m.Path, new[] { Booking(0, ("4000", true, 30m, ""), ("1020", false, 30m, "")) });

        m.Dal.BelegUpdate(m.Path, new[] { Booking(100, ("4000", true, 20m, ""), ("3000", true, 5m, ""), ("1020", false, 25m, "")) });
        var beleg = m.Dal.BelegFindByBelegNummer(m.Path, 100);
        Assert.Equal(new[] { 20m, 5m, 25m }, beleg.BuchungListeSortiert.Select(b => b.BruttoBetragLeitwaehrung));
        Assert.All(beleg.BuchungListeSortiert, b => Assert.Equal("div", b.GegenKontoID));

        m.Dal.BelegDelete(m.Path, new[] { Booking(100, ("4000", true, 25m, ""), ("1020", false, 25m, "")) });
        Assert.Null(m.Dal.BelegFindByBelegNummer(m.Path, 100));
        Assert.ThrowsAny<Exception>(() => m.Dal.BelegDelete(m.Path, new[] { Booking(100, ("4000", true, 25m, ""), ("1020", false, 25m, "")) }));
    }

    [Fact]
    public void Open_items_are_found_by_op_ids_and_reference_and_linked_to_their_voucher()
    {
        using var m = new TestMandate();
        m.Dal.PersonenkontoKrediCreate(m.Path, new[] { Creditor(1, "A", 0m, "2000") }, null);
        var ops = new[] { Op("OP1", "E2E-1", new DateTime(2024, 3, 1)), Op("OP2", "E2E-2", new DateTime(2024, 5, 1)) };
        var bookings = new[]
        {
            new CreditorBooking { CreditorBookingId = "OP1", CreditorId = 1, LedgerBooking = Booking(0, ("4000", true, 100m, "V77"), ("2000", false, 107.70m, null)) },
            new CreditorBooking { CreditorBookingId = "OP2", CreditorId = 1 },
        };
        m.Dal.OffenerPostenKrediCreate(m.Path, ops, bookings, null);

        Assert.Equal("OP2", m.Dal.ReadLastIdCreditorBookingSetting(m.Path).Wert);
        Assert.Equal(new[] { "OP1", "OP2" }, m.Dal.OffenerPostenKrediFindByOpIdList(m.Path, new[] { "OP2", "OPX", "OP1", "OP1" }).Select(o => o.OpID).Order());
        Assert.Equal("OP2", m.Dal.OffenerPostenKrediFindByReferenz(m.Path, new[] { "E2E-2", "E2E-9" }).Single().OpID);
        Assert.Empty(m.Dal.OffenerPostenDebiFindById(m.Path, new[] { "OP1" }));
        Assert.Equal("OP2", m.Dal.OffenerPostenKrediFindByIdAndDate(m.Path, 0, 99, new DateTime(2024, 4, 1), To, 50, 0).Single().OpID);
        Assert.Equal(115.40m, m.Dal.PersonenkontoKrediFindByID(m.Path, 1, false).NettoSaldoLeitwaehrung);

        var beleg = m.Dal.BelegFindByOffenerPostenId(m.Path, new[] { "OP1", "OP2" }).Single();
        Assert.Equal((100, true, "OP1"), (bookings[0].LedgerBooking.VoucherId, beleg.IstEntstehungsbelegOP, beleg.OpIDListe.Single()));
        Assert.All(beleg.BuchungListeSortiert, b => Assert.Equal("OP1", b.OpID));
    }

    [Fact]
    public void An_open_item_and_its_voucher_roll_back_together_when_the_voucher_fails()
    {
        using var m = new TestMandate();
        var booking = new CreditorBooking { CreditorBookingId = "OP3", CreditorId = 1, LedgerBooking = Booking(0, ("4000", true, 10m, ""), ("2000", false, 9m, "")) };
        Assert.Throws<ValidationException>(() => m.Dal.OffenerPostenKrediCreate(m.Path, new[] { Op("OP3", "E2E-3", new DateTime(2024, 3, 1)) }, new[] { booking }, null));

        Assert.Empty(m.Dal.OffenerPostenKrediFindByOpIdList(m.Path, new[] { "OP3" }));
        Assert.Null(m.Dal.ReadLastIdCreditorBookingSetting(m.Path));
        Assert.Empty(m.Dal.BelegFindByOffenerPostenId(m.Path, new[] { "OP3" }));
    }

    [Fact]
    public void Debtor_open_items_move_the_last_used_number_of_the_range_forward_only()
    {
        using var m = new TestMandate();
        string LastUsed() => m.Dal.EinstellungFindAll(m.Path).Single(e => e.Key == EinstellungKey.LetzterVerwendeterBelegNummernkreis).Wert;
        void Create(string opId, int voucherId) => m.Dal.OffenerPostenDebiCreate(m.Path, new[] { new OffenerPostenDebi { OpID = opId, PkID = 1 } },
            new[] { new DebtorBooking { DebtorBookingId = opId, DebtorId = 1, LedgerBooking = Booking(voucherId, ("1100", true, 10m, ""), ("3000", false, 10m, "")) } },
            m.Dal.ReadLastIdDebtorBookingSetting(m.Path));

        Create("D1", 0);
        Assert.Equal("R1;100;1100", LastUsed());
        Create("D2", 90);
        Assert.Equal("R1;100;1100", LastUsed());
        Create("D3", 0);
        Assert.Equal(("R1;101;1100", "D3"), (LastUsed(), m.Dal.ReadLastIdDebtorBookingSetting(m.Path).Wert));
    }

    private static OffenerPostenKredi Op(string opId, string reference, DateTime voucherDate) =>
        new() { OpID = opId, PkID = 1, Referenz = reference, RechnungsDatum = voucherDate, BruttoBetragLeitwaehrung = opId == "OP1" ? 107.70m : 7.7m };
}
