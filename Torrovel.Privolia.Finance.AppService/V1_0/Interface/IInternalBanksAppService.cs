/*
 * Declares reads of InternalBankDto records scoped by auth id, tenant and financial year, either
 * all of them or by internal bank id.
 */
using System.Collections.Generic;
using Torrovel.Privolia.Finance.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Interface
{
    public interface IInternalBanksAppService
    {
        IEnumerable<InternalBankDto> GetAll(string authId, string tenantId, string financialYearId);

        IEnumerable<InternalBankDto> GetById(string authId, string tenantId, string financialYearId, int internalBankId);
    }
}
