/*
 * Sets up a throwaway finance mandate for tests. The constructor fills a new temporary folder with
 * settings and master-data rows, using Setting and Sql. Each of those opens its own connection
 * through Open and closes it again, so calls need no shared state beyond Path. Static helpers
 * build creditor and booking objects without touching the database. Dispose removes the folder and
 * everything the mandate wrote.
 */
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum;
using Sesam.Business.Domain;
using Sesam.DAL;
using Sesam.DAL.DbAccess;
using Torrovel.Privolia.Shared.MandateConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;

namespace Torrovel.Privolia.Tests;

/// <summary>
/// A finance mandate in a temporary folder with the master data the finance jobs read: mandate currency CHF, the
/// default voucher number range R1 (next number 100), accounts, the tax rate V77 (7.7 %) and the payment term Z30.
/// </summary>
internal sealed class TestMandate : IDisposable
{
    /// <summary>
    /// Each instance gets its own fresh folder with a "mandate-" prefix, so parallel tests never
    /// share data.
    /// </summary>
    public string Path { get; } = Directory.CreateTempSubdirectory("mandate-").FullName;
    public SesamDalService Dal { get; } = new();

    public TestMandate()
    {
        Setting(EinstellungSection.AllgemeineEinstellungen, EinstellungKey.Leitwaehrung, "CHF");
        Setting(EinstellungSection.Buchen, EinstellungKey.DefaultBuchungBelegNummernkreis, "R1");
        // Seeds the voucher number range named in the default setting above, starting at number
        // 100 with counter account 1100.
        Sql("INSERT INTO BelegNummernkreis (BelegNummernkreisID, NaechsteBelegNummer, GegenkontoID) VALUES (@p0, @p1, @p2)", "R1", 100, "1100");
        // Empty strings, not nulls, mark "no foreign currency" and "no default tax". Only 2001
        // carries a foreign currency (EUR), and only 3000 and 4000 default to V77.
        foreach (var (id, typ, currency, tax) in new[] { ("1020", "Bestand", "", ""), ("1100", "Sachkonto", "", ""), ("2000", "Sachkonto", "", ""),
                     ("2001", "Sachkonto", "EUR", ""), ("3000", "Ertrag", "", "V77"), ("4000", "Aufwand", "", "V77"), ("KST1", "Kostenstelle", "", "") })
            Sql("INSERT INTO Konto (KontoID, KontoTyp, FremdwaehrungKuerzel, StandardSteuersatzID) VALUES (@p0, @p1, @p2, @p3)", id, typ, currency, tax);
        Sql("INSERT INTO Steuersatz (SteuersatzID, SteuersatzFaktor, SteuerKontoID) VALUES (@p0, @p1, @p2)", "V77", 0.077, "1170");
        Sql("INSERT INTO Zahlungsbedingung (ZahlungsbedingungID, Text) VALUES (@p0, @p1)", "Z30", "30 days net");
    }

    /// <summary>
    /// Goes through the DAL's settings writer rather than raw SQL, so the row has the shape the
    /// jobs read back.
    /// </summary>
    public void Setting(EinstellungSection section, EinstellungKey key, string value)
    {
        using var db = Open();
        DalObjectFactory.CreateEinstellungWriter(db).InsertEinstellung(new Einstellung { Section = section, Key = key, Wert = value });
    }

    public void Sql(string sql, params object[] args)
    {
        using var db = Open();
        using var command = db.DbConnection.CreateCommand();
        command.CommandText = sql;
        for (var i = 0; i < args.Length; i++) command.Parameters.AddWithValue($"@p{i}", args[i]);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Builds the mandate configuration from Path on every call, so each caller gets a new DbAccess
    /// to dispose.
    /// </summary>
    private DbAccess Open() => DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(Path));

    /// <summary>
    /// Both the short name and the description take shortName, and every creditor points to address
    /// A1.
    /// </summary>
    public static PersonenkontoKredi Creditor(int pkId, string shortName, decimal creditLine, string accountId) =>
        new() { PkID = pkId, Kurzname = shortName, Bezeichnung = shortName, Kreditlimite = creditLine, KontoID = accountId, AdresseID = "A1" };

    /// <summary>A ledger booking; a line (account, debit?, amount, tax id) with a tax id is net, its tax is added as the code does.</summary>
    public static LedgerBooking Booking(int voucherId, params (string Account, bool Debit, decimal Amount, string Tax)[] lines) => new()
    {
        VoucherId = voucherId,
        ValueDate = new DateTime(2024, 3, 1),
        Reference = "R-" + voucherId,
        LedgerTransactions = lines.Select(l => new LedgerTransaction
        {
            AccountId = l.Account, AccountType = l.Debit ? DebitCreditType.Debit : DebitCreditType.Credit, Amount = l.Amount, Text = "line " + l.Account,
            TaxRateId = { Id = l.Tax }, AmountKeyCurrencyTax = string.IsNullOrEmpty(l.Tax) ? 0m : Math.Round(l.Amount * 0.077m, 2),
        }).ToList(),
    };

    /// <summary>
    /// Deletes the folder recursively, so the mandate cannot be used afterwards.
    /// </summary>
    public void Dispose() => Directory.Delete(Path, true);
}
