/*
 * Maps address records between the domain Adresse and InterneAdresse types and the Address DTO,
 * and translates DTO property names into storage column names. Reading produces an Address from
 * either domain type with the same field pairing, while ToAdresse writes a DTO into a new Adresse.
 * In both directions Name pairs with the firm name, Address1 and Address2 with the Zusatz fields,
 * and Address3 with the street.
 */
namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    using Sesam.Business.ExternalAddress;
    using Cytarel.Core.WebApi.Dtos.Common.V1_0;
    using System;
    using Sesam.Business.Domain;

    public static class AddressMapper
    {
        /// <summary>
        /// Matching is exact and case-sensitive. Any unlisted name, a differently cased name or
        /// null falls to the default and returns the id column, so "City" gives "m_Ort2" but "city"
        /// or "AddressId" gives "m_AdrId".
        /// </summary>
        public static string ToColumnName(string jsonName)
        {
            switch (jsonName)
            {
                case "MatchCode":
                    return "m_SortId2";
                case "Title":
                    return "m_Anrede2";
                case "TitlePersonal":
                    return "m_Briefanrede";
                case "Name":
                    return "m_Firma2";
                case "Address1":
                    return "m_Zusatz1_2";
                case "Address2":
                    return "m_Zusatz2_2";
                case "Address3":
                    return "m_Strasse2";
                case "PostalCode":
                    return "m_Plz2";
                case "City":
                    return "m_Ort2";
                case "CountryId":
                    return "m_Land";
                case "LanguageId":
                    return "m_Sprache";
                case "PhoneNumber1":
                    return "m_TelefonG";
                case "PhoneNumber2":
                    return "m_TelefonP";
                case "Mobile":
                    return "m_Natel";
                case "Fax":
                    return "m_Telefax";
                case "EMail":
                    return "m_EMail2";
                case "Internet":
                    return "m_HomePage2";
                default:
                    return "m_AdrId";
            }
        }

        /// <summary>
        /// Copies the InterneAdresse fields one to one, taking Name from FirmenName. AddressType,
        /// FirstName, PoBox and RegionId have no source here and are set to empty strings, and
        /// IsBlocked is always false.
        /// </summary>
        public static Address ToAddress(this InterneAdresse adresse)
        {
            return new Address
            {
                AddressId = adresse.AdresseID,
                AddressType = String.Empty,
                MatchCode = adresse.AdresseKuerzel,
                Title = adresse.Anrede,
                TitlePersonal = adresse.BriefAnrede,
                Name = adresse.FirmenName,
                FirstName = String.Empty,
                Address1 = adresse.Zusatz1,
                Address2 = adresse.Zusatz2,
                Address3 = adresse.Strasse,
                PoBox = String.Empty,
                PostalCode = adresse.PLZ,
                City = adresse.Ort,
                CountryId = adresse.LaenderCode,
                RegionId = String.Empty,
                LanguageId = adresse.SprachCode,
                PhoneNumber1 = adresse.TelefonGeschaeft,
                PhoneNumber2 = adresse.TelefonPrivat,
                Mobile = adresse.TelefonMobil,
                Fax = adresse.Fax,
                EMail = adresse.Email,
                Internet = adresse.Homepage,
                IsBlocked = false
            };
        }

        /// <summary>
        /// Uses the same pairing as the InterneAdresse overload, except that Name comes from Firma.
        /// </summary>
        public static Address ToAddress(this Adresse adresse)
        {
            return new Address
            {
                AddressId = adresse.AdresseID,
                AddressType = String.Empty,
                MatchCode = adresse.AdresseKuerzel,
                Title = adresse.Anrede,
                TitlePersonal = adresse.BriefAnrede,
                Name = adresse.Firma,
                FirstName = String.Empty,
                Address1 = adresse.Zusatz1,
                Address2 = adresse.Zusatz2,
                Address3 = adresse.Strasse,
                PoBox = String.Empty,
                PostalCode = adresse.PLZ,
                City = adresse.Ort,
                CountryId = adresse.LaenderCode,
                RegionId = String.Empty,
                LanguageId = adresse.SprachCode,
                PhoneNumber1 = adresse.TelefonGeschaeft,
                PhoneNumber2 = adresse.TelefonPrivat,
                Mobile = adresse.TelefonMobil,
                Fax = adresse.Fax,
                EMail = adresse.Email,
                Internet = adresse.Homepage,
                IsBlocked = false
            };
        }

        /// <summary>
        /// Builds a new Adresse and does not carry over AddressType, FirstName, PoBox, RegionId or
        /// IsBlocked. Name, Address1 to Address3, PostalCode and City are also written to their
        /// Obsolet properties. MatchCode additionally goes through the Adresse string indexer as
        /// m_SortId, and stampdate is set to the current UTC time on each call.
        /// </summary>
        public static Adresse ToAdresse(this Address address)
        {
            return new Adresse
            {
                AdresseID = address.AddressId,
                AdresseKuerzel = address.MatchCode,
                Anrede = address.Title,
                BriefAnrede = address.TitlePersonal,
                Firma = address.Name,
                Zusatz1 = address.Address1,
                Zusatz2 = address.Address2,
                Strasse = address.Address3,
                PLZ = address.PostalCode,
                Ort = address.City,
                LaenderCode = address.CountryId,
                SprachCode = address.LanguageId,
                TelefonGeschaeft = address.PhoneNumber1,
                TelefonPrivat = address.PhoneNumber2,
                TelefonMobil = address.Mobile,
                Fax = address.Fax,
                Email = address.EMail,
                Homepage = address.Internet,
                FirmaObsolet = address.Name,
                Zusatz1Obsolet = address.Address1,
                Zusatz2Obsolet = address.Address2,
                StrasseObsolet = address.Address3,
                PLZObsolet = address.PostalCode,
                OrtObsolet = address.City,
                ["m_SortId"] = address.MatchCode,
                ["stampdate"] = DateTime.UtcNow
            };
        }
    }
}
