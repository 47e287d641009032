/*
 * Exercises the data layer directly on a TestMandate in a temporary folder, without HTTP. It
 * covers creation cutting text to field lengths, batches and their counters rolling back together
 * on failure, open items linking to vouchers, the debtor number range moving forward only, and
 * ledger lines taking standard tax rates. Creditor, Booking and the local Op build the inputs, and
 * every test owns and disposes its mandate.
 */
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using FluentValidation;
using Microsoft.Data.Sqlite;
using Sesam.Business.Domain;
using static Torrovel.Privolia.Tests.TestMandate;

namespace Torrovel.Privolia.Tests;

/// <summary>The finance data rules, through SesamDalService on a mandate in a temporary folder.</summary>
public class SesamDalServiceTests
{
    [Fact]
    public void Create_cuts_text_to_the_field_lengths_and_a_failing_batch_writes_nothing()
    {
        using var m = new TestMandate();
        // The 18 character id is cut to 13, which is why the read uses the shortened id; the two
        // postal codes are cut to 11 and 7 characters.
        var adresse = new Adresse { AdresseID = "ADDRESS-0123456789", PLZ = "123456789012", PLZObsolet = "123456789012" };
        m.Dal.AdresseCreate(m.Path, new[] { adresse });
        var stored = m.Dal.AdresseFindByID(m.Path, "ADDRESS-01234");
        Assert.Equal(("12345678901", "1234567"), (stored.PLZ, stored.PLZObsolet));

        var creditor = Creditor(7, new string('K', 30), 0m, "2000");
        creditor.Bezeichnung = new string('N', 50);
        creditor["m_Bezeichnung"] = creditor["m_Bezeichnung2"];
        m.Dal.PersonenkontoKrediCreate(m.Path, new[] { creditor }, null);
        // Create cuts the object passed in, not only the stored copy.
        Assert.Equal(41, creditor.Bezeichnung.Length);
        var read = m.Dal.PersonenkontoKrediFindByID(m.Path, 7, false);
        // The raw m_Bezeichnung field, copied from m_Bezeichnung2 before the create, comes back
        // cut to 31 characters, and Kurzname comes back cut to 21.
        Assert.Equal((41, 31, 21), (read.Bezeichnung.Length, ((string)read["m_Bezeichnung"]).Length, read.Kurzname.Length));

        // Creditor 8 is inserted before the duplicate 7 fails: the whole batch, counter and bank connections roll back.
        Assert.Throws<SqliteException>(() => m.Dal.PersonenkontoKrediCreate(m.Path, new[] { Creditor(8, "X", 0m, "2000"), Creditor(7, "Y", 0m, "2000") }, m.Dal.ReadLastIdCreditorSetting(m.Path)));
        Assert.Null(m.Dal.PersonenkontoKrediFindByID(m.Path, 8, false));
        // The counter stays at 7 from the first create, even though 8 had been inserted before the
        // failure.
        Assert.Equal("7", m.Dal.ReadLastIdCreditorSetting(m.Path).Wert);
        Assert.Empty(m.Dal.BankverbindungKrediFindByCreditorID(m.Path, 8));
    }

    [Fact]
    public void Open_items_are_found_by_reference_and_linked_to_their_voucher()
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

        // The creditor booking counter ends on the last id of the batch.
        Assert.Equal("OP2", m.Dal.ReadLastIdCreditorBookingSetting(m.Path).Wert);
        // The unknown reference is skipped rather than raising an error.
        Assert.Equal("OP2", m.Dal.OffenerPostenKrediFindByReferenz(m.Path, new[] { "E2E-2", "E2E-9" }).Single().OpID);
        Assert.Empty(m.Dal.OffenerPostenDebiFindById(m.Path, new[] { "OP1" }));
        // The net balance sums the gross amounts of both open items: 107.70 plus 7.70 is 115.40.
        Assert.Equal(115.40m, m.Dal.PersonenkontoKrediFindByID(m.Path, 1, false).NettoSaldoLeitwaehrung);

        var beleg = m.Dal.BelegFindByOffenerPostenId(m.Path, new[] { "OP1", "OP2" }).Single();
        // The drawn voucher number 100 is written back into the booking passed in, and the voucher
        // is marked as the one the open item arose from.
        Assert.Equal((100, true, "OP1"), (bookings[0].LedgerBooking.VoucherId, beleg.IstEntstehungsbelegOP, beleg.OpIDListe.Single()));
        Assert.All(beleg.BuchungListeSortiert, b => Assert.Equal("OP1", b.OpID));
    }

    [Fact]
    public void An_open_item_and_its_voucher_roll_back_together_when_the_voucher_fails()
    {
        using var m = new TestMandate();
        var booking = new CreditorBooking { CreditorBookingId = "OP3", CreditorId = 1, LedgerBooking = Booking(0, ("4000", true, 10m, ""), ("2000", false, 9m, "")) };
        // The voucher lines debit 10 and credit 9; the create throws a ValidationException, and
        // the asserts below show that no open item, counter or voucher is left behind.
        Assert.Throws<ValidationException>(() => m.Dal.OffenerPostenKrediCreate(m.Path, new[] { Op("OP3", "E2E-3", new DateTime(2024, 3, 1)) }, new[] { booking }, null));

        Assert.Empty(m.Dal.OffenerPostenKrediFindByOpIdList(m.Path, new[] { "OP3" }));
        // The counter setting did not exist before, so null proves it was never written.
        Assert.Null(m.Dal.ReadLastIdCreditorBookingSetting(m.Path));
        Assert.Empty(m.Dal.BelegFindByOffenerPostenId(m.Path, new[] { "OP3" }));
    }

    [Fact]
    public void Debtor_open_items_move_the_last_used_number_of_the_range_forward_only()
    {
        using var m = new TestMandate();
        // The setting value has three fields separated by semicolons; the middle one is the last
        // number used.
        string LastUsed() => m.Dal.EinstellungFindAll(m.Path).Single(e => e.Key == EinstellungKey.LetzterVerwendeterBelegNummernkreis).Wert;
        void Create(string opId, int voucherId) => m.Dal.OffenerPostenDebiCreate(m.Path, new[] { new OffenerPostenDebi { OpID = opId, PkID = 1 } },
            new[] { new DebtorBooking { DebtorBookingId = opId, DebtorId = 1, LedgerBooking = Booking(voucherId, ("1100", true, 10m, ""), ("3000", false, 10m, "")) } },
            m.Dal.ReadLastIdDebtorBookingSetting(m.Path));

        // Voucher number 0 draws the next number, so the first draw uses 100.
        Create("D1", 0);
        Assert.Equal("R1;100;1100", LastUsed());
        // An explicit 90 lies below the last used 100 and leaves the setting as it is.
        Create("D2", 90);
        Assert.Equal("R1;100;1100", LastUsed());
        // The next draw continues from 100 to 101.
        Create("D3", 0);
        Assert.Equal(("R1;101;1100", "D3"), (LastUsed(), m.Dal.ReadLastIdDebtorBookingSetting(m.Path).Wert));
        // An open item without a voucher uses no number.
        m.Dal.OffenerPostenDebiCreate(m.Path, new[] { new OffenerPostenDebi { OpID = "D4", PkID = 1 } }, new[] { new DebtorBooking { DebtorBookingId = "D4", DebtorId = 1 } }, m.Dal.ReadLastIdDebtorBookingSetting(m.Path));
        // The booking counter still moves on to D4.
        Assert.Equal(("R1;101;1100", "D4"), (LastUsed(), m.Dal.ReadLastIdDebtorBookingSetting(m.Path).Wert));
    }

    [Fact]
    public void A_ledger_line_takes_its_accounts_standard_tax_rate_and_a_line_without_tax_rate_books_none()
    {
        using var m = new TestMandate();
        var booking = Booking(0, ("4000", true, 100m, "V77"), ("1020", false, 107.70m, null));
        (booking.LedgerTransactions[0].TaxRateId, booking.LedgerTransactions[1].TaxRateId) = (new() { UseDefault = true }, null!);
        m.Dal.BelegCreate(m.Path, new[] { booking });
        // Number 0 drew voucher 100, which this read uses.
        var postings = m.Dal.BelegFindByBelegNummer(m.Path, 100).BuchungListeSortiert;
        // The default rate on account 4000 gives 7.70 tax on 100; the line without a rate books no
        // rate and no tax.
        Assert.Equal(new[] { ("4000", "V77", 7.70m), ("1020", "", 0m) }, postings.Select(b => (b.KontoID, b.SteuersatzID ?? "", b.SteuerBetragLeitwaehrung)));
    }

    /// <summary>
    /// Only OP1 gets the gross 107.70 and every other id gets 7.7, which the balance check relies
    /// on.
    /// </summary>
    private static OffenerPostenKredi Op(string opId, string reference, DateTime voucherDate) =>
        new() { OpID = opId, PkID = 1, Referenz = reference, RechnungsDatum = voucherDate, BruttoBetragLeitwaehrung = opId == "OP1" ? 107.70m : 7.7m };
}
