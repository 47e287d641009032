/*
 * Converts a Konto domain object into a CostCenterCostUnit DTO by copying its identifier and
 * single-line name and translating its KontoTyp into the matching CostCenterType.
 */
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Enum;
using Sesam.Business.Domain;
using System;

namespace Torrovel.Privolia.Common.AppService.V1_0.Mapper
{
    public static class CostCenterCostUnitMapper
    {
        public static CostCenterCostUnit ToCostCenterCostUnit(this Konto konto)
        {
            return new CostCenterCostUnit
            {
                CostCenterCostUnitId = konto.KontoID,
                Name = konto.BezeichnungOhneZeilenumbruch,
                CostCenterType = GetCostCenterType(konto)
            };
        }

        /// <summary>
        /// Seven KontoTyp values map one to one onto CostCenterType values.
        /// </summary>
        private static CostCenterType GetCostCenterType(Konto konto)
        {
            switch (konto.KontoTyp)
            {
                case KontoTyp.Kostenstelle:
                    return CostCenterType.Kst;
                case KontoTyp.Kostentraeger:
                    return CostCenterType.Kte;
                case KontoTyp.Kostenart:
                    return CostCenterType.Kko;
                case KontoTyp.Leistungsart:
                    return CostCenterType.Lko;
                case KontoTyp.LstArtGrp:
                    return CostCenterType.Lkg;
                case KontoTyp.Projekt:
                    return CostCenterType.Projects;
                case KontoTyp.ProjektPhase:
                    return CostCenterType.ProjektPhasen;
                // Any other KontoTyp throws ArgumentException, so ToCostCenterCostUnit fails for
                // that Konto instead of returning a default type.
                default:
                    throw new ArgumentException("Invalid account type KontoTyp");
            }
        }
    }
}
