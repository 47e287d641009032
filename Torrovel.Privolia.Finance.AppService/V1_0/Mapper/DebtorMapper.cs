/*
 * Maps debtor records between the domain's personal account and the debtor transfer object, and
 * translates debtor property names into storage column names. It matches the creditor mapper,
 * except that the account's counter account appears as the revenue account and its customer number
 * as the supplier number. Reading also carries the reminder procedure ID. Writing builds a debtor
 * account, copies the secondary columns into their primary ones after the mapped properties are
 * set, and stamps it.
 */
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Sesam.Business.Domain;
using Sesam.Business.ExternalAddress;
using System;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Defaultables;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Sesam.Components;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class DebtorMapper
    {
        /// <summary>
        /// Only exact Debtor property names match, so "RevenueAccountId" gives "m_GKtoId". Any
        /// other string, null included, falls back to "m_PkKey".
        /// </summary>
        public static string ToColumnName(string jsonName)
        {
            switch (jsonName)
            {
                case nameof(Debtor.AddressId): return "m_AdrId";
                case nameof(Debtor.MatchCode): return "m_SortId2";
                case nameof(Debtor.Name): return "m_Bezeichnung2";
                case nameof(Debtor.IsBlocked): return "notActive";
                case nameof(Debtor.CreditLine): return "m_KreditLim";
                case nameof(Debtor.AccountId): return "m_KtoId";
                case nameof(Debtor.RevenueAccountId): return "m_GKtoId";
                case nameof(Debtor.SupplierNumber): return "m_KundenNr";
                case nameof(Debtor.PaymentTermId): return "m_ZbId";
                default: return "m_PkKey";
            }
        }

        /// <summary>
        /// A non-null address must be an InterneAdresse, or the hard cast throws
        /// InvalidCastException; a null address leaves Address null. CurrencyId is null when the
        /// account has no ledger account.
        /// </summary>
        public static Debtor ToDebtor(this Personenkonto personenkonto)
        {
            return new Debtor
            {
                Address = ((InterneAdresse)personenkonto.Adresse)?.ToAddress(),
                AddressId = personenkonto.AdresseID,
                DebtorId = personenkonto.PkID,
                MatchCode = personenkonto.Kurzname,
                Name = personenkonto.Bezeichnung,
                IsBlocked = personenkonto.IstInaktiv,
                CurrencyId = personenkonto.FibuKonto?.FremdwaehrungKuerzel,
                CreditLine = personenkonto.Kreditlimite,
                AccountId = personenkonto.KontoID,
                RevenueAccountId = personenkonto.GegenkontoID,
                ProposedCostCenterId = string.Empty,
                TypeMarketId = 0,
                TaxCode = string.Empty,
                SupplierNumber = personenkonto.UnsereKundennummer,
                PaymentTermId = personenkonto.ZahlungsbedingungID,
                ReminderId = personenkonto.MahnverfahrenID,
                Balance = personenkonto.NettoSaldoLeitwaehrung
            };
        }

        public static PersonenkontoDebi ToPersonenkonto(this Debtor debtor)
        {
            var personenkonto = new PersonenkontoDebi
            {
                AdresseID = debtor.AddressId,
                Bezeichnung = debtor.Name,
                PkID = debtor.DebtorId,
                Kurzname = debtor.MatchCode,
                IstInaktiv = debtor.IsBlocked,
                Kreditlimite = debtor.CreditLine,
                KontoID = debtor.AccountId,
                GegenkontoID = debtor.RevenueAccountId,
                UnsereKundennummer = debtor.SupplierNumber,
                ZahlungsbedingungID = debtor.PaymentTermId,
                NebenbuecherTyp = NebenbuecherTyp.Debi
            };
            // seems like you have to set these values to save correctly
            personenkonto["m_Bezeichnung"] = personenkonto["m_Bezeichnung2"];
            personenkonto["m_KontaktPer"] = personenkonto["m_KontaktPer2"];
            personenkonto["m_SortId"] = personenkonto["m_SortId2"];
            // Every call stamps the account with the current UTC time and the fixed ID "sys".
            personenkonto["stampdate"] = DateTime.UtcNow;
            personenkonto["stampid"] = "sys";

            return personenkonto;
        }
    }
}
