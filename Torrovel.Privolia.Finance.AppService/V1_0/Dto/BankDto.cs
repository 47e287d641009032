/*
 * Carries one bank's identifier, account, four address lines and SWIFT code, plus two more
 * identifiers under the tools heading, on top of whatever BaseDto contributes.
 */
using Cytarel.Core.WebApi.Dtos.Common.V1_0.Base;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Dto
{
    public class BankDto : BaseDto
    {
        // Allgemein
        public string BankId { get; set; }
        public string BankAccount { get; set; }
        public string BankAddress1 { get; set; }
        public string BankAddress2 { get; set; }
        public string BankAddress3 { get; set; }
        public string BankAddress4 { get; set; }

        // Debitor
        public string Swift { get; set; }
        

        // Tools
        public string NewBankId { get; set; }
        public string HeadquartersId { get; set; }
    }
}
