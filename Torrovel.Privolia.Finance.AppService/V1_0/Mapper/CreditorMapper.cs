/*
 * Maps creditor records between the domain's personal account and the creditor transfer object,
 * and translates transfer-object property names into the account's storage column names. Reading
 * copies the account's fields across and fills the preregistry account, cost center, market type
 * and tax code with fixed empty or zero values. Writing builds a creditor account, then copies
 * values between its indexed columns and stamps it, in that order, before returning it.
 */
using Cytarel.Core.WebApi.Dtos.Finance.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Sesam.Business.Domain;
using Sesam.Business.ExternalAddress;
using System;
using Cytarel.Core.WebApi.Dtos.Finance.V1_0.Defaultables;
using Sesam.Components;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper
{
    public static class CreditorMapper
    {
        /// <summary>
        /// Compares the input against nameof of Creditor properties, so only the exact property
        /// name matches: "Name" gives "m_Bezeichnung2". Any other string, including null or a
        /// differently cased name, falls back to "m_PkKey".
        /// </summary>
        public static string ToColumnName(string jsonName)
        {
            switch (jsonName)
            {
                case nameof(Creditor.AddressId): return "m_AdrId";
                case nameof(Creditor.MatchCode): return "m_SortId2";
                case nameof(Creditor.Name): return "m_Bezeichnung2";
                case nameof(Creditor.IsBlocked): return "notActive";
                case nameof(Creditor.CreditLine): return "m_KreditLim";
                case nameof(Creditor.AccountId): return "m_KtoId";
                case nameof(Creditor.ExpenseAccountId): return "m_GKtoId";
                case nameof(Creditor.CustomerNumber): return "m_KundenNr";
                case nameof(Creditor.PaymentTermId): return "m_ZbId";
                default: return "m_PkKey";
            }
        }

        /// <summary>
        /// The address goes through a hard cast to InterneAdresse. An address of any other type
        /// throws InvalidCastException, while a null address leaves Address null. CurrencyId is
        /// null when the account has no ledger account.
        /// </summary>
        public static Creditor ToCreditor(this Personenkonto personenkonto)
        {
            return new Creditor
            {
                Address = ((InterneAdresse)personenkonto.Adresse)?.ToAddress(),
                AddressId = personenkonto.AdresseID,
                CreditorId = personenkonto.PkID,
                MatchCode = personenkonto.Kurzname,
                Name = personenkonto.Bezeichnung,
                CurrencyId = personenkonto.FibuKonto?.FremdwaehrungKuerzel,
                IsBlocked = personenkonto.IstInaktiv,
                CreditLine = personenkonto.Kreditlimite,
                AccountId = personenkonto.KontoID,
                PreregistryAccountId = string.Empty,
                ExpenseAccountId = personenkonto.GegenkontoID,
                ProposedCostCenterId = string.Empty,
                TypeMarketId = 0,
                TaxCode = string.Empty,
                CustomerNumber = personenkonto.UnsereKundennummer,
                PaymentTermId = personenkonto.ZahlungsbedingungID,
                Balance = personenkonto.NettoSaldoLeitwaehrung
            };
        }

        /// <summary>
        /// The creditor's CurrencyId, Address and Balance are not carried into the account; only
        /// the properties in the initializer are set.
        /// </summary>
        public static PersonenkontoKredi ToPersonenkonto(this Creditor creditor)
        {
            var personenkonto =  new PersonenkontoKredi
            {
                AdresseID = creditor.AddressId,
                Bezeichnung = creditor.Name,
                PkID = creditor.CreditorId,
                Kurzname = creditor.MatchCode,
                IstInaktiv = creditor.IsBlocked,
                Kreditlimite = creditor.CreditLine,
                KontoID = creditor.AccountId,
                GegenkontoID = creditor.ExpenseAccountId,
                UnsereKundennummer = creditor.CustomerNumber,
                ZahlungsbedingungID = creditor.PaymentTermId,
                NebenbuecherTyp = NebenbuecherTyp.Kredi
            };
            // seems like you have to set these values to save correctly
            personenkonto["m_Bezeichnung"] = personenkonto["m_Bezeichnung2"];
            // Each copies the value of the second column into its primary, so the mapped
            // properties must be set first.
            personenkonto["m_KontaktPer"] = personenkonto["m_KontaktPer2"];
            personenkonto["m_SortId"] = personenkonto["m_SortId2"];
            // Every call stamps the account with the current UTC time and the fixed ID "sys".
            personenkonto["stampdate"] = DateTime.UtcNow;
            personenkonto["stampid"] = "sys";

            return personenkonto;
        }
    }
}
