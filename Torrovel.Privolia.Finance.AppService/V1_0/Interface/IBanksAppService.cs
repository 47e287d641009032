/*
 * Declares reads of BankDto records scoped by auth id, tenant and financial year, either all of
 * them or by bank id.
 */
using System.Collections.Generic;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Interface
{
    public interface IBanksAppService
    {
        IEnumerable<BankDto> GetAll(string authId, string tenantId, string financialYearId);

        IEnumerable<BankDto> GetById(string authId, string tenantId, string financialYearId, int bankId);
    }
}
