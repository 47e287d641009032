/*
 * Gives the rest of the program one object for reading and writing a mandate's accounting data
 * through the Sesam data layer: personal accounts, addresses, bank connections, booking accounts,
 * taxes, currencies, settings, open items and vouchers. The public methods take the mandate path,
 * build a mandate configuration from it and open a short-lived DbAccess in a using scope, so no
 * connection is kept between calls. Writes to personal accounts, addresses, bank connections and
 * open items run inside ExecuteInTransaction, with text fields cut to their column lengths first
 * and counter settings written back in the same transaction. Ledger, creditor and debtor bookings
 * become Beleg objects in CreateBelege, which resolves tax rates and accounts and hands out free
 * voucher numbers, and are then stored by InsertBelegTransaction or removed by
 * DeleteBelegTransaction.
 */
using System.Collections.Generic;
using System.Linq;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Sesam.Business;
using Sesam.Business.Buchen;
using Sesam.Business.Domain;
using Sesam.Business.ExternalAddress;
using Sesam.Business.Query;
using Sesam.Business.Selection;
using Sesam.Business.Transaction;
using Sesam.Components;
using Sesam.Components.Configuration.Mandate;
using Sesam.Components.Datatypes.Interface;
using Sesam.Components.Datatypes.Mandate;
using Sesam.DAL;
using Sesam.DAL.DbAccess;
using Sesam.DAL.Finder;
using Sesam.DAL.Writer;
using Torrovel.Privolia.Shared.MandateConfiguration;
using FluentValidation;
using System;
using System.Data;

namespace Torrovel.Privolia.Shared.Sage50Services.Rewe
{
 /// <summary>
 /// Holds no per-mandate state besides the three length tables, which the FixLengths methods only
 /// read, so one instance can serve calls for different mandates.
 /// </summary>
 public class SesamDalService : ISesamDalService
 {
  public static int CyraliaSprachCodeDummy { get; } = -1;

  /// <summary>
  /// Maximum stored length of each Adresse field, keyed by the name the Adresse indexer takes;
  /// AdresseFixLengths cuts any longer string to this many characters, so a 30-character m_Ort
  /// keeps its first 25.
  /// </summary>
  private Dictionary<string, int> AdresseLengths = new()
  {
   { "m_AdrId", 13 },
   { "m_SortId", 11 },
   { "m_Anrede", 31 },
   { "m_Firma", 31 },
   { "m_Zusatz1", 31 },
   { "m_Zusatz2", 31 },
   { "m_Strasse", 31 },
   { "m_Plz", 7 },
   { "m_Ort", 25 },
   { "m_Land", 3 },
   { "m_Briefanrede", 65 },
   { "m_Sprache", 1 },
   { "m_FibuKonto", 13 },
   { "m_TelefonG", 21 },
   { "m_TelefonP", 21 },
   { "m_Natel", 21 },
   { "m_Telefax", 21 },
   { "m_Code", 9 },
   { "stampid", 4 },
   { "m_EMail", 31 },
   { "m_HomePage", 31 },
   { "m_SortId2", 21 },
   { "m_Anrede2", 41 },
   { "m_Firma2", 41 },
   { "m_Zusatz1_2", 41 },
   { "m_Zusatz2_2", 41 },
   { "m_Strasse2", 41 },
   { "m_Plz2", 11 },
   { "m_Ort2", 41 },
   { "m_EMail2", 41 },
   { "m_HomePage2", 61 },
  };

  /// <summary>
  /// Same scheme for debtor personal accounts, read by PersonenkontoDebiFixLengths; a key whose
  /// field holds no string is skipped there, so numeric entries in this table change nothing.
  /// </summary>
  private Dictionary<string, int> PersonenkontoDebiLengths = new()
  {
   { "m_SortId", 11 },
   { "m_AdrId", 13 },
   { "m_Bezeichnung", 31 },
   { "m_KtoId", 13 },
   { "m_GKtoId", 13 },
   { "m_KontaktPer", 31 },
   { "m_KontaktTel", 21 },
   { "m_KundenNr", 25 },
   { "m_ZbId", 5 },
   { "m_Code", 9 },
   { "stampid", 4 },
   { "m_BankNr", 5 },
   { "m_EgIdent", 15 },
   { "reserved", 63 },
   { "m_VKtoId", 13 },
   { "reserved2", 1 },
   { "m_EbppId", 21 },
   { "m_Code2", 21 },
   { "m_SortId2", 21 },
   { "m_Bezeichnung2", 41 },
   { "m_KontaktPer2", 41 }
  };

  /// <summary>
  /// Separate table for creditor accounts, read only by PersonenkontoKrediFixLengths; it holds the
  /// same keys and lengths as the debtor table, so a change meant for both kinds of account has to
  /// be made in both.
  /// </summary>
  private Dictionary<string, int> PersonenkontoKrediLengths = new()
  {
   { "m_SortId", 11 },
   { "m_AdrId", 13 },
   { "m_Bezeichnung", 31 },
   { "m_KtoId", 13 },
   { "m_GKtoId", 13 },
   { "m_KontaktPer", 31 },
   { "m_KontaktTel", 21 },
   { "m_KundenNr", 25 },
   { "m_ZbId", 5 },
   { "m_Code", 9 },
   { "stampid", 4 },
   { "m_BankNr", 5 },
   { "m_EgIdent", 15 },
   { "reserved", 63 },
   { "m_VKtoId", 13 },
   { "reserved2", 1 },
   { "m_EbppId", 21 },
   { "m_Code2", 21 },
   { "m_SortId2", 21 },
   { "m_Bezeichnung2", 41 },
   { "m_KontaktPer2", 41 }
  };


  public SesamDalService()
  {
  }

  /// <summary>
  /// Reads the creditor account counter (key Zaehler in section PersonenkontoKreditor) and returns
  /// null when the mandate has no such entry; a null passed back into PersonenkontoKrediCreate
  /// makes UpdateSetting insert a new entry instead of updating one.
  /// </summary>
  public Einstellung ReadLastIdCreditorSetting(string mandantePath)
  {
   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return this.ReadSetting(dbAccess, EinstellungKey.Zaehler, EinstellungSection.PersonenkontoKreditor);
  }
  /// <summary>
  /// Debtor counterpart of the creditor counter read, using section PersonenkontoDebitor.
  /// </summary>
  public Einstellung ReadLastIdDebtorSetting(string mandantePath)
  {
   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return this.ReadSetting(dbAccess, EinstellungKey.Zaehler, EinstellungSection.PersonenkontoDebitor);
  }
  /// <summary>
  /// Reads the mandate's lead currency setting; the personal account finders copy its Wert into
  /// booking accounts that carry no currency code.
  /// </summary>
  public Einstellung ReadMandateCurrency(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return ReadSetting(dbAccess, EinstellungKey.Leitwaehrung, EinstellungSection.AllgemeineEinstellungen);
  }

  /// <summary>
  /// The creditor and debtor wrappers differ only in the kredi flag, which makes the private
  /// finders read table Personenkonto_K (true) or Personenkonto_D (false).
  /// </summary>
  public IEnumerable<Personenkonto> PersonenkontoKrediFindAll(string mandantePath, int limit, int offset, string orderBy, bool includeSubresource)
  {
   return this.PersonenkontoFindAll(mandantePath, limit, offset, orderBy, true, includeSubresource);
  }

  public Personenkonto PersonenkontoKrediFindByID(string mandantePath, int personenkontoId, bool includeSubresource)
  {
   return this.PersonenkontoFindByID(mandantePath, personenkontoId, true, includeSubresource);
  }

  /// <summary>
  /// includeSubresource defaults to false here, so without an explicit true the list lookup returns
  /// accounts without a joined booking account and without the currency fill.
  /// </summary>
  public IEnumerable<Personenkonto> PersonenkontoKrediFindByID(string mandantePath, IEnumerable<int> personenkontoIds, bool includeSubresource = false)
  {
   return this.PersonenkontoFindByID(mandantePath, personenkontoIds, kredi: true, includeSubresource);
  }
  public IEnumerable<Personenkonto> PersonenkontoDebiFindByID(string mandantePath, IEnumerable<int> personenkontoIds, bool includeSubresource = false)
  {
   return this.PersonenkontoFindByID(mandantePath, personenkontoIds, kredi: false, includeSubresource);
  }
  public IEnumerable<Personenkonto> PersonenkontoDebiFindAll(string mandantePath, int limit, int offset, string orderBy, bool includeSubresource)
  {
   return this.PersonenkontoFindAll(mandantePath, limit, offset, orderBy, false, includeSubresource);
  }

  public Personenkonto PersonenkontoDebiFindByID(string mandantePath, int personenkontoId, bool includeSubresource)
  {
   return this.PersonenkontoFindByID(mandantePath, personenkontoId, false, includeSubresource);
  }

  /// <summary>
  /// Shortens in place each string field longer than its table length; null, non-string and
  /// whitespace-only values and values already short enough are left unchanged. Example: an
  /// m_KundenNr of 30 characters keeps its first 25.
  /// </summary>
  void PersonenkontoKrediFixLengths(PersonenkontoKredi entry)
  {
   foreach (var length in PersonenkontoKrediLengths)
   {
    if ((entry[length.Key] is not string text) || string.IsNullOrWhiteSpace(text) || text.Length <= length.Value) continue;
    // The range text[..n] takes the first n characters and cannot go out of range, since
    // text.Length > n was checked just above.
    entry[length.Key] = text[..length.Value];
   }
  }

  /// <summary>
  /// Applies the single-entry form to each account; the caller's objects are changed, not copies.
  /// </summary>
  void PersonenkontoKrediFixLengths(IEnumerable<PersonenkontoKredi> personenkontos)
  {
   foreach (PersonenkontoKredi personenkonto in personenkontos)
   {
    this.PersonenkontoKrediFixLengths(personenkonto);
   }
  }

  /// <summary>
  /// Debtor form of the length cut, driven by PersonenkontoDebiLengths; same skip rules as the
  /// creditor form.
  /// </summary>
  void PersonenkontoDebiFixLengths(PersonenkontoDebi entry)
  {
   foreach (var length in PersonenkontoDebiLengths)
   {
    if ((entry[length.Key] is not string text) || string.IsNullOrWhiteSpace(text) || text.Length <= length.Value) continue;
    entry[length.Key] = text[..length.Value];
   }
  }

  /// <summary>
  /// Applies the single-entry form to each debtor account in place.
  /// </summary>
  void PersonenkontoDebiFixLengths(IEnumerable<PersonenkontoDebi> personenkontos)
  {
   foreach (PersonenkontoDebi personenkonto in personenkontos)
   {
    this.PersonenkontoDebiFixLengths(personenkonto);
   }
  }

  /// <summary>
  /// Inserts the creditor accounts, gives each a standard bank connection and stores the counter,
  /// all in one transaction, so a failure in any step rolls back the whole batch.
  /// </summary>
  public void PersonenkontoKrediCreate(string mandantePath, IEnumerable<PersonenkontoKredi> personenkontos, Einstellung lastIdSetting)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   // The counter takes the PkID of the last account in the given order, not the largest: PkIDs 5,
   // 9, 7 store 7, and an empty list stores 0.
   int realLastId = personenkontos.Select(item => item.PkID).LastOrDefault();

   // Built before the transaction and materialised with ToList, so each account gets exactly one
   // connection, keyed by its PkID and carrying the default connection ID.
   var bankverbindungen = personenkontos.Select(item => new BankverbindungKredi() { PkID = item.PkID, BankverbindungID = Sesam.Business.Constants.DefaultBankverbindungID}).ToList();

   using DbAccess db = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   this.ExecuteInTransaction(db, () => 
   {
    // The cut happens on the caller's objects, so they stay shortened even when a later step fails
    // and the transaction rolls back.
    this.PersonenkontoKrediFixLengths(personenkontos);
    PersonenkontoWriter writer = DalObjectFactory.CreatePersonenkontoWriter(db);
    writer.Insert(personenkontos);
    // The bank connection writer is made for NebenbuecherTyp.Kreditor; the debtor variant calls
    // the factory without a type argument.
    var bankverbindungWriter = DalObjectFactory.CreateBankverbindungWriter(db, NebenbuecherTyp.Kreditor);
    bankverbindungen.ForEach(bv => bankverbindungWriter.CreateStandardBankverbindung(bv)); 
    // Runs after both inserts, so the counter only moves when they succeeded; its new value is
    // realLastId written as text.
    this.UpdateSetting(db, realLastId, lastIdSetting, EinstellungKey.Zaehler, EinstellungSection.PersonenkontoKreditor);
   });
  }

  /// <summary>
  /// Debtor counterpart of creditor account creation: same steps and order, debtor length table,
  /// debtor bank connections and counter section PersonenkontoDebitor.
  /// </summary>
  public void PersonenkontoDebiCreate(string mandantePath, IEnumerable<PersonenkontoDebi> personenkontos, Einstellung lastIdSetting)
  {    
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   // Last PkID in the given order, 0 for an empty list, as in the creditor form.
   int realLastId = personenkontos.Select(item => item.PkID).LastOrDefault();

   var bankverbindungen = personenkontos.Select(item => new BankverbindungDebi() { PkID = item.PkID, BankverbindungID = Sesam.Business.Constants.DefaultBankverbindungID }).ToList();

   using DbAccess db = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   this.ExecuteInTransaction(db, () =>
   {
    this.PersonenkontoDebiFixLengths(personenkontos);
    PersonenkontoWriter writer = DalObjectFactory.CreatePersonenkontoWriter(db);
    writer.Insert(personenkontos);
    var bankverbindungWriter = DalObjectFactory.CreateBankverbindungWriter(db);
    bankverbindungen.ForEach(bv => bankverbindungWriter.CreateStandardBankverbindung(bv));
    this.UpdateSetting(db, realLastId, lastIdSetting, EinstellungKey.Zaehler, EinstellungSection.PersonenkontoDebitor);
   });
  }

  /// <summary>
  /// Shortens fields and updates the creditor accounts in one transaction; neither counter nor bank
  /// connections are touched.
  /// </summary>
  public void PersonenkontoKrediUpdate(string mandantePath, IEnumerable<PersonenkontoKredi> personenkontos)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using DbAccess db = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   this.ExecuteInTransaction(db, () =>
   {
    this.PersonenkontoKrediFixLengths(personenkontos);
    PersonenkontoWriter writer = DalObjectFactory.CreatePersonenkontoWriter(db);
    writer.Update(personenkontos);
   });
  }

  /// <summary>
  /// Debtor counterpart of the account update, with the debtor length table.
  /// </summary>
  public void PersonenkontoDebiUpdate(string mandantePath, IEnumerable<PersonenkontoDebi> personenkontos)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using DbAccess db = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   this.ExecuteInTransaction(db, () =>
   {
    this.PersonenkontoDebiFixLengths(personenkontos);
    PersonenkontoWriter writer = DalObjectFactory.CreatePersonenkontoWriter(db);
    writer.Update(personenkontos);
   });
  }

  /// <summary>
  /// Pages through one personal account table with limit, offset and orderBy, always joining the
  /// booking account and joining addresses only on request.
  /// </summary>
  private IEnumerable<Personenkonto> PersonenkontoFindAll(string mandantePath, int limit, int offset, string orderBy, bool kredi, bool includeSubresource)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   IPersonenkontoSqlFinder finder = DalObjectFactory.CreatePersonenkontoSqlFinder(dbAccess, kredi ? DbTableType.Personenkonto_K : DbTableType.Personenkonto_D);
   // ReadMandateCurrency opens its own second DbAccess for this read.
   var defaultCurrency = ReadMandateCurrency(mandantePath);
   // Addresses are joined only when asked for, while the booking account is always joined because
   // the currency fill below works on it.
   if (includeSubresource)
    finder.JoinAdresse = true;
   finder.JoinFibuKonto = true;
   var personenkontos = finder.FindAll(limit, offset, orderBy);
   if (includeSubresource == false)
   {
    // Without subresources any address on the result is cleared, so the returned accounts carry
    // none.
    personenkontos.ToList().ForEach(item => item.Adresse = null);
   }
   // Accounts whose booking account has no foreign currency code get the mandate's lead currency,
   // or null when that setting is missing; accounts without a booking account are left alone.
   personenkontos.Where(item => item.FibuKonto != null).Where(item => string.IsNullOrEmpty(item?.FibuKonto?.FremdwaehrungKuerzel)).ToList().ForEach(item => item.FibuKonto.FremdwaehrungKuerzel = defaultCurrency?.Wert);

   return personenkontos;
  }

  /// <summary>
  /// Single-account lookup with the same join and currency rules as the paged form; returns null
  /// when the PkID is not found.
  /// </summary>
  private Personenkonto PersonenkontoFindByID(string mandantePath, int personenkontoId, bool kredi, bool includeSubresource)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   IPersonenkontoFinder finder = DalObjectFactory.CreatePersonenkontoFinder(dbAccess, kredi ? DbTableType.Personenkonto_K : DbTableType.Personenkonto_D);
   var defaultCurrency = ReadMandateCurrency(mandantePath);
   if (includeSubresource)
    finder.JoinAdresse = true;
   finder.JoinFibuKonto = true;
   var resultentry = finder.FindByPkID(personenkontoId);
   // The null check keeps an unknown PkID from failing here; the caller then gets null.
   if (includeSubresource == false && resultentry != null)
   {
    resultentry.Adresse = null;
   }
   // Fills the lead currency only when a booking account was joined and its currency code is
   // empty.
   if ((resultentry?.FibuKonto != null) && (string.IsNullOrEmpty(resultentry.FibuKonto?.FremdwaehrungKuerzel)))
    resultentry.FibuKonto.FremdwaehrungKuerzel = defaultCurrency?.Wert;
   return resultentry;
  }

  /// <summary>
  /// Unlike the single-ID form, this never joins addresses, and without subresources it returns the
  /// finder's result as it is, with no booking account join and no currency fill.
  /// </summary>
  private IEnumerable<Personenkonto> PersonenkontoFindByID(string mandantePath, IEnumerable<int> personenkontoIds, bool kredi, bool includeSubresource = false)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   IPersonenkontoFinder finder = DalObjectFactory.CreatePersonenkontoFinder(dbAccess, kredi ? DbTableType.Personenkonto_K : DbTableType.Personenkonto_D);
   var defaultCurrency = ReadMandateCurrency(mandantePath);
   if (!includeSubresource)
   {
    return finder.FindByPkIDList(personenkontoIds.ToList());
   }

   finder.JoinFibuKonto = true;

   var results = finder.FindByPkIDList(personenkontoIds.ToList());

   // Accounts without a booking account get an empty Konto, so the currency fill can write to it
   // and callers always see a non-null FibuKonto on this path.
   results.Where(item => item.FibuKonto == null).ToList().ForEach(item => item.FibuKonto = new Konto());
   // Every booking account with an empty currency code, including those just created, gets the
   // lead currency value.
   results.Where(item => string.IsNullOrEmpty(item.FibuKonto.FremdwaehrungKuerzel)).ToList().ForEach(item => item.FibuKonto.FremdwaehrungKuerzel = defaultCurrency?.Wert);

   return results;
  }

  /// <summary>
  /// Returns only booking accounts (FibuKonten); cost centres are read by KontoCostCenterFindAll.
  /// </summary>
  public IEnumerable<Konto> KontoFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateKontoFinder(dbAccess).FindAll(AuswahlKontoTyp.FibuKonten);
  }

  public Konto KontoFindByID(string mandantePath, string kontoId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateKontoFinder(dbAccess).FindByKontoID(kontoId);
  }

  public IEnumerable<Konto> KontoFindByID(string mandantePath, IEnumerable<string> kontoIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateKontoFinder(dbAccess).FindByKontoID(kontoIds);
  }

  public IEnumerable<Konto> KontoCostCenterFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateKontoFinder(dbAccess).FindAll(AuswahlKontoTyp.Kostenstellen);
  }

  /// <summary>
  /// Reuses the general account lookup and filters the result.
  /// </summary>
  public Konto KontoCostCenterFindByID(string mandantePath, string kontoId)
  {
   var result = this.KontoFindByID(mandantePath, kontoId);
   // Returns null when the account exists but is no cost centre; an account that does not exist
   // already comes back as null from the lookup.
   if (result?.IstKostenstelle == false)
    return null;
   return result;
  }

  public IEnumerable<Waehrung> WaehrungFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateWaehrungFinder(dbAccess).FindAll();
  }

  public Waehrung WaehrungFindByWaehrungID(string mandantePath, string waehrungId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateWaehrungFinder(dbAccess).FindByWaehrungID(waehrungId);
  }

  public IEnumerable<Tageskurs> TageskursFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateTageskursFinder(dbAccess).FindAll();
  }

  /// <summary>
  /// Looks up the daily rate for one currency code on the given reference date.
  /// </summary>
  public Tageskurs TageskursFindByWaehrungUndStichDatum(string mandatePath, string waehrungId, DateTime stichDatum)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandatePath));
   return DalObjectFactory.CreateTageskursFinder(dbAccess).FindByKuerzel(waehrungId, stichDatum);
  }

  public IEnumerable<Steuersatz> SteuersatzFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateSteuersatzFinder(dbAccess).FindAll();
  }

  public Steuersatz SteuersatzFindBySteuersatzID(string mandantePath, string steuersatzId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateSteuersatzFinder(dbAccess).FindBySteuersatzID(steuersatzId);
  }

  public IEnumerable<Steuersatz> SteuersatzFindBySteuersatzID(string mandantePath, IEnumerable<string> steuersatzIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateSteuersatzFinder(dbAccess).FindBySteuersatzID(steuersatzIds);
  }

  /// <summary>
  /// Builds vouchers from ledger bookings and inserts them; bookings without a number get one in
  /// CreateBelege, and after a successful insert each booking's VoucherId holds the number of its
  /// voucher.
  /// </summary>
  public void BelegCreate(string mandantePath, IEnumerable<LedgerBooking> ledgerBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var belegs = this.CreateBelege(mandantePath, ledgerBookings);

   this.InsertBelege(belegs, ledgerBookings, mandateConfiguration);
  }

  /// <summary>
  /// Builds vouchers from the ledger bookings and sends them through UpdateBelege; numbers are not
  /// copied back as on insert.
  /// </summary>
  public void BelegUpdate(string mandantePath, IEnumerable<LedgerBooking> ledgerBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var belegs = this.CreateBelege(mandantePath, ledgerBookings);

   this.UpdateBelege(belegs, mandateConfiguration);
  }

  /// <summary>
  /// Builds vouchers from the ledger bookings so DeleteBelege can remove them by number.
  /// </summary>
  public void BelegDelete(string mandantePath, IEnumerable<LedgerBooking> ledgerBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var belegs = this.CreateBelege(mandantePath, ledgerBookings);

   this.DeleteBelege(belegs, mandateConfiguration);
  }

  /// <summary>
  /// Only creditor bookings that carry a ledger booking become vouchers; when none do, the call
  /// ends before any voucher is built.
  /// </summary>
  public void BelegCreate(string mandantePath, IEnumerable<CreditorBooking> creditorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var creditorBookingsWithLedgerBooking = creditorBookings.Where(item => item.LedgerBooking is not null).ToList();

   if (creditorBookingsWithLedgerBooking.Count() == 0)
    return;

   var ledgerBookings = creditorBookingsWithLedgerBooking.Select(item => item.LedgerBooking);

   // ToList is needed for IndexOf, and a voucher's position matches its creditor booking because
   // CreateBelege keeps the order of the ledger bookings: the second voucher gets the second
   // filtered creditor booking's IDs.
   var belegs = this.CreateBelege(mandantePath, ledgerBookings).ToList();

   belegs.ForEach(beleg => {
     var creditorBooking = creditorBookingsWithLedgerBooking[belegs.IndexOf(beleg)];
     // Links the voucher to the open item it came from (booking ID and creditor ID) and marks it
     // as an externally entered manual open-item booking.
     beleg.OpID_EntstandenerOP = creditorBooking.CreditorBookingId;
     beleg.PkID_EntstandenerOP = creditorBooking.CreditorId;
     beleg.BuchungsUrsprung = BuchungsUrsprung.ManuelleBuchungExtern;
     beleg.BuchungsMaskeTyp = BuchungsMaskeTyp.OffenePosten;
   });

   this.InsertBelege(belegs, ledgerBookings, mandateConfiguration);
  }

  /// <summary>
  /// Same filtering and pairing as in creation, but the vouchers go to UpdateBelege and their
  /// numbers are not copied back.
  /// </summary>
  public void BelegUpdate(string mandantePath, IEnumerable<CreditorBooking> creditorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var creditorBookingsWithLedgerBooking = creditorBookings.Where(item => item.LedgerBooking is not null).ToList();

   if (creditorBookingsWithLedgerBooking.Count() == 0)
    return;

   var ledgerBookings = creditorBookingsWithLedgerBooking.Select(item => item.LedgerBooking);

   var belegs = this.CreateBelege(mandantePath, ledgerBookings).ToList();

   belegs.ForEach(beleg => {
     var creditorBooking = creditorBookingsWithLedgerBooking[belegs.IndexOf(beleg)];
     beleg.OpID_EntstandenerOP = creditorBooking.CreditorBookingId;
     beleg.PkID_EntstandenerOP = creditorBooking.CreditorId;
     beleg.BuchungsUrsprung = BuchungsUrsprung.ManuelleBuchungExtern;
     beleg.BuchungsMaskeTyp = BuchungsMaskeTyp.OffenePosten;
   }); 

   this.UpdateBelege(belegs, mandateConfiguration);
  }

  /// <summary>
  /// Same filtering and pairing as in creation; the vouchers pass the validity check and are then
  /// removed by their numbers.
  /// </summary>
  public void BelegDelete(string mandantePath, IEnumerable<CreditorBooking> creditorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var creditorBookingsWithLedgerBooking = creditorBookings.Where(item => item.LedgerBooking is not null).ToList();

   if (creditorBookingsWithLedgerBooking.Count() == 0)
    return;

   var ledgerBookings = creditorBookingsWithLedgerBooking.Select(item => item.LedgerBooking);

   var belegs = this.CreateBelege(mandantePath, ledgerBookings).ToList();

   belegs.ForEach(beleg => {
     var creditorBooking = creditorBookingsWithLedgerBooking[belegs.IndexOf(beleg)];
     beleg.OpID_EntstandenerOP = creditorBooking.CreditorBookingId;
     beleg.PkID_EntstandenerOP = creditorBooking.CreditorId;
     beleg.BuchungsUrsprung = BuchungsUrsprung.ManuelleBuchungExtern;
     beleg.BuchungsMaskeTyp = BuchungsMaskeTyp.OffenePosten;
   });

   this.DeleteBelege(belegs, mandateConfiguration);
  }


  /// <summary>
  /// Same as the creditor form, except the vouchers are marked as plain manual bookings
  /// (ManuelleBuchung) and linked to the debtor booking and debtor IDs.
  /// </summary>
  public void BelegCreate(string mandantePath, IEnumerable<DebtorBooking> debtorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var debtorBookingsWithLedgerBooking = debtorBookings.Where(item => item.LedgerBooking is not null).ToList();

   if (debtorBookingsWithLedgerBooking.Count() == 0)
    return;

   var ledgerBookings = debtorBookingsWithLedgerBooking.Select(item => item.LedgerBooking);

   var belegs = this.CreateBelege(mandantePath, ledgerBookings).ToList();

   belegs.ForEach(beleg => {
     var debtorBooking = debtorBookingsWithLedgerBooking[belegs.IndexOf(beleg)];
     beleg.OpID_EntstandenerOP = debtorBooking.DebtorBookingId;
     beleg.PkID_EntstandenerOP = debtorBooking.DebtorId;
     beleg.BuchungsUrsprung = BuchungsUrsprung.ManuelleBuchung;
     beleg.BuchungsMaskeTyp = BuchungsMaskeTyp.OffenePosten;
   });

   this.InsertBelege(belegs, ledgerBookings, mandateConfiguration);
  }

  /// <summary>
  /// Debtor counterpart of the creditor voucher update, with ManuelleBuchung as origin.
  /// </summary>
  public void BelegUpdate(string mandantePath, IEnumerable<DebtorBooking> debtorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var debtorBookingsWithLedgerBooking = debtorBookings.Where(item => item.LedgerBooking is not null).ToList();
   if (debtorBookingsWithLedgerBooking.Count() == 0)
    return;

   var ledgerBookings = debtorBookingsWithLedgerBooking.Select(item => item.LedgerBooking);

   var belegs = this.CreateBelege(mandantePath, ledgerBookings).ToList();

   belegs.ForEach(beleg => {
     var debtorBooking = debtorBookingsWithLedgerBooking[belegs.IndexOf(beleg)];
     beleg.OpID_EntstandenerOP = debtorBooking.DebtorBookingId;
     beleg.PkID_EntstandenerOP = debtorBooking.DebtorId;
     beleg.BuchungsUrsprung = BuchungsUrsprung.ManuelleBuchung;
     beleg.BuchungsMaskeTyp = BuchungsMaskeTyp.OffenePosten;
   });

   this.UpdateBelege(belegs, mandateConfiguration);
  }

  /// <summary>
  /// Debtor counterpart of the creditor voucher delete, with ManuelleBuchung as origin.
  /// </summary>
  public void BelegDelete(string mandantePath, IEnumerable<DebtorBooking> debtorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using var _ = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   var debtorBookingsWithLedgerBooking = debtorBookings.Where(item => item.LedgerBooking is not null).ToList();

   if (debtorBookingsWithLedgerBooking.Count() == 0)
    return;

   var ledgerBookings = debtorBookingsWithLedgerBooking.Select(item => item.LedgerBooking);

   var belegs = this.CreateBelege(mandantePath, ledgerBookings).ToList();

   belegs.ForEach(beleg => {
     var debtorBooking = debtorBookingsWithLedgerBooking[belegs.IndexOf(beleg)];
     beleg.OpID_EntstandenerOP = debtorBooking.DebtorBookingId;
     beleg.PkID_EntstandenerOP = debtorBooking.DebtorId;
     beleg.BuchungsUrsprung = BuchungsUrsprung.ManuelleBuchung;
     beleg.BuchungsMaskeTyp = BuchungsMaskeTyp.OffenePosten;
   });

   this.DeleteBelege(belegs, mandateConfiguration);
  }

  /// <summary>
  /// Turns ledger bookings into vouchers in four steps: collect and check the tax rates and
  /// accounts the transactions name, add the accounts' standard rates, give a free voucher number
  /// to each booking that has none, and build one voucher per booking in input order.
  /// </summary>
  private IEnumerable<Beleg> CreateBelege(string mandantePath, IEnumerable<LedgerBooking> ledgerBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);

   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);

   // Explicit tax rate IDs with empty ones dropped and duplicates removed, so the count check
   // below compares distinct IDs.
   var taxIds = ledgerBookings.SelectMany(item => item.LedgerTransactions).Select(item => item?.TaxRateId?.Id).Where(item => !string.IsNullOrEmpty(item)).ToList().Distinct().ToList();
   // Accounts are fetched only for transactions that ask for the account's default tax rate;
   // CreateBuchungFromLedgerTransaction looks them up by AccountId and needs every one of them
   // present.
   var accountIds = ledgerBookings.SelectMany(item => item.LedgerTransactions).Where(item => item?.TaxRateId?.UseDefault == true).Select(item => item.AccountId).ToList().Distinct().ToList();

   var taxes = this.SteuersatzFindBySteuersatzID(mandantePath, taxIds);
   // A tax rate the mandate lacks aborts the batch before any voucher number is taken. Example:
   // rates A and B requested, only A found, 1 is not 2, so ValidationException.
   if (taxes.Count() != taxIds.Count)
    throw new ValidationException("Missing one or more taxes");

   var accounts = this.KontoFindByID(mandantePath, accountIds);
   // A missing default-rate account aborts the batch the same way.
   if (accounts.Count() != accountIds.Count)
    throw new ValidationException("Missing one or more accounts");

   // Dictionaries keyed by SteuersatzID and KontoID let each transaction find its rate and account
   // directly.
   var taxesById = taxes.ToDictionary(item => item.SteuersatzID, item => item);
   var accountsById = accounts.ToDictionary(item => item.KontoID, item => item);
   // The standard tax rates of those accounts are looked up too, as the transactions that use
   // them are booked with them.
   foreach (var tax in this.SteuersatzFindBySteuersatzID(mandantePath, accounts.Select(item => item.StandardSteuersatzID).Where(item => !string.IsNullOrEmpty(item) && !taxesById.ContainsKey(item)).Distinct().ToList()))
    taxesById[tax.SteuersatzID] = tax;

   // Numbers given in the batch and those assigned so far are taken, so no two vouchers of the
   // batch get the same number.
   var takenBelegNummern = ledgerBookings.Select(item => item.VoucherId).Where(item => item != Sesam.Business.Constants.NullBelegNummer).ToHashSet();
   foreach(var ledgerBooking in ledgerBookings)
   {
     // Bookings that already carry a number keep it; only the null number asks the number range
     // for one.
     if (ledgerBooking.VoucherId == Sesam.Business.Constants.NullBelegNummer)
     {
       // The settings and the default number range are read again for each booking without a
       // number; a missing default range stops the batch with a ValidationException.
       var einstellungen = this.EinstellungFindAll(mandantePath);
       var belegNummernkreis = DalObjectFactory.CreateBelegNummernkreisFinder(dbAccess).FindByBelegNummernkreisID(einstellungen.DefaultBuchungBelegNummernkreis);
       if (belegNummernkreis == null)
         throw new ValidationException("Voucher number range is not valid!");

       // A range whose next number is still the null value starts at the minimum voucher number.
       // From that start the finder returns the next number not yet used, by a stored voucher or
       // by this batch.
       var currentBelegNummer = belegNummernkreis.NaechsteBelegNummer == Sesam.Business.Constants.NullBelegNummer ? Sesam.Business.Constants.MinimumBelegNummer : belegNummernkreis.NaechsteBelegNummer;

       ledgerBooking.VoucherId = DalObjectFactory.CreateBelegFinder(dbAccess).GetNextFreeBelegNummer(currentBelegNummer);
       // Example: the range's next number is 100 and a stored voucher uses 100, so the finder
       // returns 101; if an earlier booking of this batch already took 101, Add fails and the
       // search goes on from 102.
       while (!takenBelegNummern.Add(ledgerBooking.VoucherId))
         ledgerBooking.VoucherId = DalObjectFactory.CreateBelegFinder(dbAccess).GetNextFreeBelegNummer(ledgerBooking.VoucherId + 1);
     }
   }

   // ToList builds every voucher now, while dbAccess is still open; a lazy Select would run the
   // BelegComposer only after the using scope had disposed the access.
   return ledgerBookings.Select(booking => this.CreateBeleg(dbAccess, taxesById, accountsById, booking)).ToList();
  }

  /// <summary>
  /// Inserts the vouchers in one InsertBelegTransaction and, on success, copies each voucher's
  /// number back into its ledger booking.
  /// </summary>
  private void InsertBelege(IEnumerable<Beleg> belegs, IEnumerable<LedgerBooking> ledgerBookings, Sesam.Components.Configuration.Mandate.MandateConfiguration mandateConfiguration)
  {
   // One voucher failing its own validity check stops the whole batch before the transaction runs.
   if (belegs.Where(item => item.IstGueltig == false).Any())
    throw new ValidationException("One or more Bookings are not valid");

   var transaction = new InsertBelegTransaction(mandateConfiguration, belegs);
   transaction.Execute();

   if (transaction.EndedSuccessfully)
   {
    // update the vouchers ids
    var ledgerBookingList = ledgerBookings.ToList();
    var belegList = belegs.ToList();
    // Positions pair up because CreateBelege builds one voucher per ledger booking in the same
    // order; each booking takes the number its voucher holds after the transaction.
    for(int pos = 0; pos < ledgerBookingList.Count(); pos++)
    {
     ledgerBookingList[pos].VoucherId = belegList[pos].BelegNummer;
    }
   }
   else
    throw new Exception(transaction.FailureDescription);
  }

  /// <summary>
  /// Runs the vouchers through the same InsertBelegTransaction as creation, after the same validity
  /// check; only failure is reported, and nothing is copied back.
  /// </summary>
  private void UpdateBelege(IEnumerable<Beleg> belegs, Sesam.Components.Configuration.Mandate.MandateConfiguration mandateConfiguration)
  {
   if (belegs.Where(item => item.IstGueltig == false).Any())
    throw new ValidationException("One or more Bookings are not valid");

   var transaction = new InsertBelegTransaction(mandateConfiguration, belegs);
   transaction.Execute();
   if (transaction.EndedSuccessfully == false)
    throw new Exception(transaction.FailureDescription);
  }

  /// <summary>
  /// Only the voucher numbers reach DeleteBelegTransaction; the rest of the voucher data is used
  /// for the validity check alone.
  /// </summary>
  private void DeleteBelege(IEnumerable<Beleg> belegs, Sesam.Components.Configuration.Mandate.MandateConfiguration mandateConfiguration)
  {
   if (belegs.Where(item => item.IstGueltig == false).Any())
    throw new ValidationException("One or more Bookings are not valid");

   // A failed transaction surfaces as an Exception carrying the transaction's own failure
   // description.
   var transaction = new DeleteBelegTransaction(belegs.Select(o => o.BelegNummer), mandateConfiguration);
   transaction.Execute();
   if (transaction.EndedSuccessfully == false)
    throw new Exception(transaction.FailureDescription);
  }

  /// <summary>
  /// Makes a normal-origin voucher with the booking's number, value date and reference, and adds
  /// one line per ledger transaction.
  /// </summary>
  private Beleg CreateBeleg(DbAccess dbAccess,
                            Dictionary<string, Steuersatz> taxesById,
                            Dictionary<string, Konto> accountsById,
                            Cytarel.Core.WebApi.Dtos.Finance.V1_0.LedgerBooking ledgerBooking)
  {
   var beleg = new Beleg()
               {
                BelegNummer = ledgerBooking.VoucherId,
                BuchungsDatum = ledgerBooking.ValueDate,
                DokumentID = ledgerBooking.Reference,
                BuchungsUrsprung = BuchungsUrsprung.NormaleBuchung
               };

   // Two or fewer transactions use the simple booking mask, more use the split mask: 2 gives
   // Buchung, 3 gives Split.
   beleg.BuchungsMaskeTyp = ledgerBooking.LedgerTransactions.Count() <= 2 ? BuchungsMaskeTyp.Buchung : BuchungsMaskeTyp.Split;

   // The composer is bound to this voucher, and each transaction below is added to it through the
   // composer.
   var composer = new BelegComposer(dbAccess, beleg);

   ledgerBooking.LedgerTransactions.ForEach(transaction => this.CreateBuchungFromLedgerTransaction(composer, taxesById, accountsById, transaction));

   return beleg;
  }

  /// <summary>
  /// Adds one ledger transaction to the voucher, without tax when it ends up with no tax ID and
  /// with the looked-up tax rate otherwise, and then attaches its cost centre bookings to that
  /// line.
  /// </summary>
  private void CreateBuchungFromLedgerTransaction(BelegComposer composer,
                                                  Dictionary<string, Steuersatz> taxesById,
                                                  Dictionary<string, Konto> accountsById,
                                                  Cytarel.Core.WebApi.Dtos.Finance.V1_0.LedgerTransaction transaction)
  {
   var taxId = transaction?.TaxRateId?.Id;
   // An explicit tax ID wins; only when it is missing and UseDefault is set does the account's
   // standard rate apply, and if that is empty too the line is booked without tax.
   if (taxId == null && transaction?.TaxRateId?.UseDefault == true)
     taxId = accountsById[transaction.AccountId].StandardSteuersatzID;

   // Credit maps to Haben; every other account type, debit included, maps to Soll.
   var sollHaben = transaction.AccountType == Cytarel.Core.WebApi.Dtos.Finance.V1_0.Enum.DebitCreditType.Credit
                  ? SollHaben.Haben
                  : SollHaben.Soll;

   // Equal gross amounts in account and key currency mean no foreign amount is stored; otherwise
   // the account gross is passed. Example: 100 and 100 give 0, 120 and 100 give 120.
   var fremdwaehrungsBetrag = transaction.AmountAccountGross == transaction.AmountKeyCurrencyGross ? decimal.Zero : transaction.AmountAccountGross;

   // null! only silences the nullable warning; both branches below assign the line.
   Buchung buchung = null!;
   if (string.IsNullOrEmpty(taxId))
   {
    buchung = composer.CreateFibuBuchungOhneSteuer(
      transaction.AccountId,
      sollHaben,
      transaction.Text,
      transaction.Amount,
      fremdwaehrungsBetrag);
   }
   else
   {
    var tax = this.GetTax(taxId, taxesById);
    // When the amount equals the booking tax amount it is passed unchanged; otherwise the key
    // currency tax is added. Example: Amount 100, AmountBookingTax 50, AmountKeyCurrencyTax 8 pass
    // 108.
    if (transaction.Amount == transaction.AmountBookingTax)
    {
     buchung = composer.CreateFibuBuchungMitSteuer(
       transaction.AccountId,
       sollHaben,
       transaction.Text,
       transaction.Amount,
       fremdwaehrungsBetrag,
       tax);
    }
    else
    {
     buchung = composer.CreateFibuBuchungMitSteuer(
       transaction.AccountId,
       sollHaben,
       transaction.Text,
       transaction.Amount + transaction.AmountKeyCurrencyTax,
       fremdwaehrungsBetrag,
       tax);
    }
   }
   
   // Each cost booking is attached to the line just created, with its own amount and its
   // CostCenterCostUnit1Id.
   transaction.CostBookings.ForEach(costBooking => 
     composer.CreateKostenstellenBuchung(buchung, costBooking.CostCenterCostUnit1Id, costBooking.Amount)
   );

  }

  /// <summary>
  /// Returns null for an empty ID; any other ID must be in the dictionary, or the indexer throws
  /// KeyNotFoundException.
  /// </summary>
  private Steuersatz GetTax(string transactionTaxId, Dictionary<string, Steuersatz> taxesById)
  {
   if (string.IsNullOrEmpty(transactionTaxId))
    return null!;
   return taxesById[transactionTaxId];
  }

  /// <summary>
  /// Pages through vouchers whose value date lies between the two dates.
  /// </summary>
  public IEnumerable<Beleg> BelegFindByValueDate(string mandantePath, DateTime valueFromDate, DateTime valueToDate, int limit, int offset)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateBelegFinder(dbAccess).FindByDatum(valueFromDate, valueToDate, limit, offset);
  }

  /// <summary>
  /// Returns null both for an unknown number and for a voucher the data layer marks as empty, so
  /// callers cannot tell the two apart.
  /// </summary>
  public Beleg BelegFindByBelegNummer(string mandantePath, int belegNummer)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   var result = DalObjectFactory.CreateBelegFinder(dbAccess).FindByBelegNummer(belegNummer);
   if (result == null)
    return null;

   if (result.IstLeer == true)
    return null;

   return result;
  }

  /// <summary>
  /// Returns the vouchers linked to the given open item IDs.
  /// </summary>
  public IEnumerable<Beleg> BelegFindByOffenerPostenId(string mandantePath, IEnumerable<string> opIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateBelegFinder(dbAccess).FindByOpID(opIds.ToList());
  }

  /// <summary>
  /// Each of these getters reads the general settings section and returns one field, opening its
  /// own access per call, so reading several fields means several round trips.
  /// </summary>
  public string MandantFindName(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).MandantName;
  }

  public string MandantFindStrasse(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).MandantStrasse;
  }

  public string MandantFindPLZOrt(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).MandantPLZOrt;
  }

  public string MandantFindEmailAdresse(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).MandantEmailAdresse;
  }

  public string MandantFindLeitwaehrung(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   // Reads only the lead currency entry by section and key rather than the whole section.
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySectionAndKey(EinstellungSection.AllgemeineEinstellungen, EinstellungKey.Leitwaehrung).LeitwaehrungKuerzel;
  }

  public DateTime MandantFindBuchungsPeriodeVonDatumUTC(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).ErlaubteBuchungsPeriodeVonDatumUTC;
  }

  public DateTime MandantFindBuchungsPeriodeBisDatumUTC(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).ErlaubteBuchungsPeriodeBisDatumUTC;
  }

  public DateTime MandantFindGeschaeftsjahrVonDatumUTC(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).GeschaeftsjahrVonDatumUTC;
  }

  public DateTime MandantFindGeschaeftsjahrBisDatumUTC(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).GeschaeftsjahrBisDatumUTC;
  }

  public bool MandantFindFremdwaehrungsBetraegeAufFuenferRunden(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).FremdwaehrungsBetraegeAufFuenferRunden;
  }

  public bool MandantFindSteuerBetraegeAufFuenferRunden(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).SteuerBetraegeAufFuenferRunden;
  }

  public bool MandantFindMwstAbrechnungNachPauschalSteuersatz(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySection(EinstellungSection.AllgemeineEinstellungen).MwstAbrechnungNachPauschalSteuersatz;
  }

  /// <summary>
  /// Returns all settings of the mandate; CreateBelege and UpdateOpNumberersettings read the
  /// default voucher number range from them.
  /// </summary>
  public Einstellungen EinstellungFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindAll();
  }

  /// <summary>
  /// Pages through addresses with limit, offset and orderBy.
  /// </summary>
  public IEnumerable<Adresse> AdresseFindAll(string mandantePath, int limit, int offset, string orderBy)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateAdresseSqlFinder(dbAccess).FindAll(limit, offset, orderBy);
  }

  public Adresse AdresseFindByID(string mandantePath, string adresseId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateAdresseFinder(dbAccess).FindByAdresseID(adresseId);
  }

  /// <summary>
  /// Reads the contact of the given type for one address.
  /// </summary>
  public Kontakt KontaktFindByID(string mandantePath, string adresseId, KontaktTyp type)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateKontaktFinder(dbAccess).FindByAdresseID(adresseId, type);
  }

  public IEnumerable<Adresse> AdresseFindByID(string mandantePath, IEnumerable<string> adresseIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateAdresseFinder(dbAccess).FindByAdresseID(adresseIds.ToList());
  }

  /// <summary>
  /// Shortens each string field of the address longer than its AdresseLengths entry, in place;
  /// other values are left unchanged. Example: an 8-character m_Plz keeps its first 7.
  /// </summary>
  void AdresseFixLengths(Adresse adresse)
  {
   foreach (var length in AdresseLengths)
   {
    if ((adresse[length.Key] is not string text) || string.IsNullOrWhiteSpace(text) || text.Length <= length.Value) continue;
    adresse[length.Key] = text[..length.Value];
   }
  }

  /// <summary>
  /// Applies the single-address form to each address, changing the caller's objects.
  /// </summary>
  void AdresseFixLengths(IEnumerable<Adresse> adressen)
  {
   foreach (Adresse adresse in adressen)
   {
    this.AdresseFixLengths(adresse);
   }
  }

  /// <summary>
  /// Shortens and inserts the addresses one by one in one transaction, so a failing insert leaves
  /// none of them stored.
  /// </summary>
  public void AdresseCreate(string mandantePath, IEnumerable<Adresse> adressen)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   this.ExecuteInTransaction(dbAccess, () =>
   {
    var writer = DalObjectFactory.CreateAdressWriter(dbAccess);
    this.AdresseFixLengths(adressen);
    foreach (var adresse in adressen)
    {
      writer.Insert(adresse);
     }
   });
  }

  /// <summary>
  /// Shortens and updates the addresses one by one in one transaction, with the same all-or-nothing
  /// result.
  /// </summary>
  public void AdresseUpdate(string mandantePath, IEnumerable<Adresse> adressen)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   this.ExecuteInTransaction(dbAccess, () =>
   {
    var writer = DalObjectFactory.CreateAdressWriter(dbAccess);
    this.AdresseFixLengths(adressen);
    foreach (var adresse in adressen)
    {
     writer.Update(adresse);
    }
   });
  }

  public IEnumerable<Zahlungsbedingung> ZahlungsbedingungFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateZahlungsbedingungFinder(dbAccess).FindAll();
  }

  public Zahlungsbedingung ZahlungsbedingungFindByID(string mandantePath, string paymentTermId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateZahlungsbedingungFinder(dbAccess).FindByZahlungsbedingungID(paymentTermId);
  }

  public IEnumerable<Zahlungsbedingung> ZahlungsbedingungFindByID(string mandantePath, IEnumerable<string> paymentTermIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateZahlungsbedingungFinder(dbAccess).FindByZahlungsbedingungID(paymentTermIds.ToList());
  }

  /// <summary>
  /// Reads the creditor booking counter (Buchungszaehler, not the account counter Zaehler); null
  /// when absent, which makes the open item creation insert a new entry.
  /// </summary>
  public Einstellung ReadLastIdCreditorBookingSetting(string mandantePath)
  {
   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return this.ReadSetting(dbAccess, EinstellungKey.Buchungszaehler, EinstellungSection.PersonenkontoKreditor);
  }
  /// <summary>
  /// Debtor form of the booking counter read.
  /// </summary>
  public Einstellung ReadLastIdDebtorBookingSetting(string mandantePath)
  {
   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return this.ReadSetting(dbAccess, EinstellungKey.Buchungszaehler, EinstellungSection.PersonenkontoDebitor);
  }

  /// <summary>
  /// Pages through creditor open items whose creditor ID lies in the given range and whose voucher
  /// date lies between the two dates.
  /// </summary>
  public IEnumerable<OffenerPosten> OffenerPostenKrediFindByIdAndDate(string mandantePath, int creditorIdFrom, int creditorIdTo,
   DateTime voucherDateFrom, DateTime voucherDateTo, int limit, int offset)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenSqlFinder(dbAccess, DbTableType.OffenerPosten_K).FindByPkIDRangeAndDate(creditorIdFrom, creditorIdTo, voucherDateFrom, voucherDateTo, limit, offset);
  }

  public OffenerPosten OffenerPostenKrediFindByOpId(string mandantePath, string opId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenSqlFinder(dbAccess, DbTableType.OffenerPosten_K).FindByOpID(opId);
  }

  public IEnumerable<OffenerPosten> OffenerPostenKrediFindByOpIdList(string mandantePath, IEnumerable<string> opIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenSqlFinder(dbAccess, DbTableType.OffenerPosten_K).FindByOpIDList(opIds.ToList());
  }

  public IEnumerable<OffenerPosten> OffenerPostenDebiFindByIdAndDate(string mandantePath, int debtorIdFrom, int debtorIdTo,
   DateTime voucherDateFrom, DateTime voucherDateTo, int limit, int offset)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenSqlFinder(dbAccess, DbTableType.OffenerPosten_D).FindByPkIDRangeAndDate(debtorIdFrom, debtorIdTo, voucherDateFrom, voucherDateTo, limit, offset);
  }

  public OffenerPosten OffenerPostenDebiFindByOpId(string mandantePath, string opId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenSqlFinder(dbAccess, DbTableType.OffenerPosten_D).FindByOpID(opId);
  }

  public IEnumerable<OffenerPosten> OffenerPostenDebiFindByOpIdList(string mandantePath, IEnumerable<string> opIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenSqlFinder(dbAccess, DbTableType.OffenerPosten_D).FindByOpIDList(opIds.ToList());
  }

  /// <summary>
  /// Inserts the creditor open items, creates the vouchers of their bookings and stores the booking
  /// counter, in that order, inside one transaction opened on this method's access.
  /// </summary>
  public void OffenerPostenKrediCreate(string mandantePath, IEnumerable<OffenerPostenKredi> offenerPostens, IEnumerable<CreditorBooking> creditorBookings, Einstellung lastIdSetting)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using var dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   IOffenerPostenWriter writer = DalObjectFactory.CreateOffenerPostenWriter(dbAccess);
   // The counter takes the OpID of the last open item in the given order; an empty list gives
   // null, which UpdateSetting then stores as the setting's value.
   string lastId = offenerPostens.Select(item => item.OpID).LastOrDefault();
   this.ExecuteInTransaction(dbAccess, () =>
   {
    writer.Insert(offenerPostens);
    // BelegCreate opens its own configuration and accesses; only creditor bookings that carry a
    // ledger booking produce vouchers.
    this.BelegCreate(mandantePath, creditorBookings);
    this.UpdateSetting(dbAccess, lastId, lastIdSetting, EinstellungKey.Buchungszaehler, EinstellungSection.PersonenkontoKreditor);
   });
  }

  /// <summary>
  /// This raises the stored last-used voucher number range entry when the debtor bookings used a
  /// number beyond the range's last number. Bookings without a ledger booking, and an empty list, used none.
  /// </summary>
  void UpdateOpNumberersettings(DbAccess dbAccess, string mandantePath, IEnumerable<DebtorBooking> debtorBookings)
  {
    // Max over nullable ints skips nulls and yields null for an empty or all-null list, so ?? 0
    // sends both cases to the early return below.
    int highestBookingVoucherId = debtorBookings.Max(o => o.LedgerBooking?.VoucherId) ?? 0;

    if (highestBookingVoucherId <= 0)
      return;

    var einstellungen = this.EinstellungFindAll(mandantePath);
    var belegNummernFinder = DalObjectFactory.CreateBelegNummernkreisFinder(dbAccess);
    var currentOPNummernkreis = belegNummernFinder.FindByBelegNummernkreisID(einstellungen.DefaultBuchungBelegNummernkreis);
    // The existing entry is the first setting in section Buchen whose value starts with this
    // range's ID followed by the separator; its key is not checked.
    var lastUsedBelegnummernkreisSetting = einstellungen.FirstOrDefault(e => e.Section == EinstellungSection.Buchen && e.Wert != null && e.Wert.StartsWith($"{currentOPNummernkreis.BelegNummernkreisID}{BelegNummernkreis.BelegNummernkreisDataSeparator}")); 

    // Numbers within the range's last number need no update: with a last number of 200, a highest
    // voucher of 150 returns here and 250 goes on.
    if (highestBookingVoucherId <= currentOPNummernkreis.LetzteBelegNummer)
      return;

    // The value joins the range ID, the highest voucher number and the range's offset account with
    // the range separator.
    var belegNummernkreisSettingValue = $"{currentOPNummernkreis.BelegNummernkreisID}{BelegNummernkreis.BelegNummernkreisDataSeparator}{highestBookingVoucherId}{BelegNummernkreis.BelegNummernkreisDataSeparator}{currentOPNummernkreis.GegenkontoID}";
    var settingWriter = DalObjectFactory.CreateEinstellungWriter(dbAccess);
    // With no matching entry a new LetzterVerwendeterBelegNummernkreis setting is inserted;
    // otherwise the found entry's value is replaced.
    if (lastUsedBelegnummernkreisSetting == null)
      settingWriter.InsertEinstellung(new Einstellung() { Key = EinstellungKey.LetzterVerwendeterBelegNummernkreis, Section = EinstellungSection.Buchen, Wert = belegNummernkreisSettingValue });
    else
    {
      lastUsedBelegnummernkreisSetting.Wert = belegNummernkreisSettingValue;
      settingWriter.UpdateEinstellung(lastUsedBelegnummernkreisSetting);
    }
  }

  /// <summary>
  /// Same steps and order as the creditor form, plus a last step that moves the stored number range
  /// entry past the highest voucher number the debtor bookings used.
  /// </summary>
  public void OffenerPostenDebiCreate(string mandantePath, IEnumerable<OffenerPostenDebi> offenerPostens, IEnumerable<DebtorBooking> debtorBookings, Einstellung lastIdSetting)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using var dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   IOffenerPostenWriter writer = DalObjectFactory.CreateOffenerPostenWriter(dbAccess);
   string lastId = offenerPostens.Select(item => item.OpID).LastOrDefault();
   this.ExecuteInTransaction(dbAccess, () =>
   {
     writer.Insert(offenerPostens);
     this.BelegCreate(mandantePath, debtorBookings);
     this.UpdateSetting(dbAccess, lastId, lastIdSetting, EinstellungKey.Buchungszaehler, EinstellungSection.PersonenkontoDebitor);
     this.UpdateOpNumberersettings(dbAccess, mandantePath, debtorBookings);
   });
  }

  /// <summary>
  /// Updates the creditor open items and then their vouchers inside one transaction on this
  /// method's access.
  /// </summary>
  public void OffenerPostenKrediUpdate(string mandantePath, IEnumerable<OffenerPostenKredi> offenerPostens, IEnumerable<CreditorBooking> creditorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using var dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   IOffenerPostenWriter writer = DalObjectFactory.CreateOffenerPostenWriter(dbAccess);
   this.ExecuteInTransaction(dbAccess, () =>
   {
    writer.Update(offenerPostens);
    this.BelegUpdate(mandantePath, creditorBookings);
   });
  }

  /// <summary>
  /// Debtor form of the open item update.
  /// </summary>
  public void OffenerPostenDebiUpdate(string mandantePath, IEnumerable<OffenerPostenDebi> offenerPostens, IEnumerable<DebtorBooking> debtorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using var dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   IOffenerPostenWriter writer = DalObjectFactory.CreateOffenerPostenWriter(dbAccess);
   this.ExecuteInTransaction(dbAccess, () =>
   {
    writer.Update(offenerPostens);
    this.BelegUpdate(mandantePath, debtorBookings);
   });
  }

  /// <summary>
  /// Deletes the creditor open items and then the vouchers built from their bookings, inside one
  /// transaction.
  /// </summary>
  public void OffenerPostenKrediDelete(string mandantePath, IEnumerable<OffenerPostenKredi> offenerPostens, IEnumerable<CreditorBooking> creditorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using var dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   IOffenerPostenWriter writer = DalObjectFactory.CreateOffenerPostenWriter(dbAccess);
   this.ExecuteInTransaction(dbAccess, () =>
   {
    writer.Delete(offenerPostens);
    this.BelegDelete(mandantePath, creditorBookings);
   });
  }

  /// <summary>
  /// Debtor form of the open item delete.
  /// </summary>
  public void OffenerPostenDebiDelete(string mandantePath, IEnumerable<OffenerPostenDebi> offenerPostens, IEnumerable<DebtorBooking> debtorBookings)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using var dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   IOffenerPostenWriter writer = DalObjectFactory.CreateOffenerPostenWriter(dbAccess);
   this.ExecuteInTransaction(dbAccess, () =>
   {
    writer.Delete(offenerPostens);
    this.BelegDelete(mandantePath, debtorBookings);
   });
  }

  /// <summary>
  /// Reads creditor open items by a list of open item IDs through the plain finder rather than the
  /// SQL finder.
  /// </summary>
  public IEnumerable<OffenerPosten> OffenerPostenKrediFindById(string mandantePath, IEnumerable<string> creditorBookingIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenFinder(dbAccess, DbTableType.OffenerPosten_K).FindByOpIDList(creditorBookingIds.ToList());
  }

  public IEnumerable<OffenerPosten> OffenerPostenDebiFindById(string mandantePath, IEnumerable<string> debtorBookingIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenFinder(dbAccess, DbTableType.OffenerPosten_D).FindByOpIDList(debtorBookingIds.ToList());
  }

  /// <summary>
  /// Reads creditor open items by their reference values.
  /// </summary>
  public IEnumerable<OffenerPosten> OffenerPostenKrediFindByReferenz(string mandantePath, IEnumerable<string> creditorBookingReferences)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenFinder(dbAccess, DbTableType.OffenerPosten_K).FindByReferenz(creditorBookingReferences.ToList());
  }

  public IEnumerable<OffenerPosten> OffenerPostenDebiFindByReferenz(string mandantePath, IEnumerable<string> debtorBookingReferences)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateOffenerPostenFinder(dbAccess, DbTableType.OffenerPosten_D).FindByReferenz(debtorBookingReferences.ToList());
  }

  /// <summary>
  /// Returns the creditor bank connections of all listed personal accounts.
  /// </summary>
  public IEnumerable<Bankverbindung> BankverbindungKrediFindByPkID(string mandantePath, IEnumerable<int> personenkontoIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateBankverbindungFinder(dbAccess, NebenbuecherTyp.Kreditor).FindAllByPkIDList(personenkontoIds.ToList());
  }

  /// <summary>
  /// Finds one creditor bank connection by creditor ID and external description.
  /// </summary>
  public Bankverbindung BankverbindungKrediFindByID(string mandantePath, string externalDescription, int creditorId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateBankverbindungFinder(dbAccess, NebenbuecherTyp.Kreditor).FindById(creditorId, externalDescription);
  }

  /// <summary>
  /// Returns every bank connection of one creditor.
  /// </summary>
  public IEnumerable<Bankverbindung> BankverbindungKrediFindByCreditorID(string mandantePath, int creditorId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateBankverbindungFinder(dbAccess, NebenbuecherTyp.Kreditor).FindAllByPkId(creditorId);
  }

  /// <summary>
  /// Creates each creditor bank connection in one transaction, so a failing one leaves none stored.
  /// </summary>
  public void BankverbindungKrediCreate(string mandantePath, IEnumerable<Bankverbindung> bankverbindungKredis)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   IBankverbindungWriter writer = DalObjectFactory.CreateBankverbindungWriter(dbAccess, NebenbuecherTyp.Kreditor);
   this.ExecuteInTransaction(dbAccess, () =>
   {
    foreach(var item in bankverbindungKredis)
     writer.Create(item);
   });
  }

  /// <summary>
  /// Updates each creditor bank connection in one transaction with the same all-or-nothing result.
  /// </summary>
  public void BankverbindungKrediUpdate(string mandantePath, IEnumerable<Bankverbindung> bankverbindungKredis)
  {
   var mandateConfiguration = ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath);
   using DbAccess dbAccess = DbAccessFactory.CreateDbAccess(mandateConfiguration);
   IBankverbindungWriter writer = DalObjectFactory.CreateBankverbindungWriter(dbAccess, NebenbuecherTyp.Kreditor);
   this.ExecuteInTransaction(dbAccess, () =>
   {
    foreach (var item in bankverbindungKredis)
     writer.Update(item);
   });
  }

  /// <summary>
  /// Looks up one bank by its ID.
  /// </summary>
  public Bank BankFindByID(string mandantePath, string bankId)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateBankFinder(dbAccess).FindById(bankId);
  }

  public IEnumerable<Bank> BankFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateBankFinder(dbAccess).FindAll();
  }

  /// <summary>
  /// Looks up several banks by their IDs.
  /// </summary>
  public IEnumerable<Bank> BankFindByID(string mandantePath, IEnumerable<string> bankIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateBankFinder(dbAccess).FindByBankId(bankIds.ToList());
  }

  public IEnumerable<MahnTool> MahnToolFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateMahnToolFinder(dbAccess).FindAll();
  }

  public IEnumerable<InterneBank> InterneBankFindAll(string mandantePath)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateInterneBankFinder(dbAccess).FindAll();
  }

  /// <summary>
  /// Looks up internal banks by bank number.
  /// </summary>
  public IEnumerable<InterneBank> InterneBankFindByID(string mandantePath, IEnumerable<string> interneBankIds)
  {
   using var dbAccess = DbAccessFactory.CreateDbAccess(ConfigurationFactoryRegistry.ConfigurationFactory.CreateMandateConfiguration(mandantePath));
   return DalObjectFactory.CreateInterneBankFinder(dbAccess).FindByBankNr(interneBankIds);
  }

  #region Transaction

  /// <summary>
  /// Runs action inside one ReadCommitted transaction registered on the access's
  /// TransactionManager: commits when it returns, rolls back and rethrows when it throws, and
  /// always unregisters and disposes the transaction when one is still registered.
  /// </summary>
  void ExecuteInTransaction(DbAccess dbAccess, Action action)
  {
   // Opens the session first, since a transaction can only be begun on an open connection.
   dbAccess.TryOpenSessionIfNotOpen();
   var transaction = dbAccess.DbConnection.BeginTransaction(IsolationLevel.ReadCommitted);
   // Registers the transaction on the access's TransactionManager, so the calls made on this
   // access inside the action can find it.
   dbAccess.TransactionManager.PushTransaction(transaction);
   try
   {
    action.Invoke();
    // Commit, rollback and cleanup each run only while the manager still reports a transaction.
    if (dbAccess.TransactionManager.HasTransactions)
     transaction.Commit();
   }
   catch
   {
    if (dbAccess.TransactionManager.HasTransactions)
     transaction.Rollback();
    // The bare throw keeps the original exception and its stack trace for the caller.
    throw;
   }
   finally
   {
    if (dbAccess.TransactionManager.HasTransactions)
    {
     dbAccess.TransactionManager.PopTransaction();
     transaction.Dispose();
    }
   }
  }

  #endregion

  #region Settings

  /// <summary>
  /// Returns null when the section and key have no entry; otherwise the matching Einstellung taken
  /// from the finder's result.
  /// </summary>
  private Einstellung ReadSetting(DbAccess dbAccess, EinstellungKey key, EinstellungSection section)
  {
   return DalObjectFactory.CreateEinstellungFinder(dbAccess).FindBySectionAndKey(section, key)?.GetEinstellung(section, key);
  }

  /// <summary>
  /// Writes a numeric counter as its decimal text: 1042 becomes "1042".
  /// </summary>
  private void UpdateSetting(DbAccess dbAccess, long number, Einstellung setting, EinstellungKey key, EinstellungSection section)
  {
   this.UpdateSetting(dbAccess, number.ToString(), setting, key, section);
  }

  /// <summary>
  /// With no existing setting a new entry with the given key and section is inserted; otherwise the
  /// passed setting's Wert is replaced and updated, so its own key and section are kept.
  /// </summary>
  private void UpdateSetting(DbAccess dbAccess, string text, Einstellung setting, EinstellungKey key, EinstellungSection section)
  {
   IEinstellungWriter writer = DalObjectFactory.CreateEinstellungWriter(dbAccess);
   if (setting == null)
   {
    writer.InsertEinstellung(new Einstellung() { Key = key, Section = section, Wert = text });
   }
   else
   {
    setting.Wert = text;
    writer.UpdateEinstellung(setting);
   }
  }

  #endregion
 }
}
