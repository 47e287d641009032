/*
 * Data shapes for access checks: an AccessRight pairs a tenant identifier with one UserRight, and
 * User carries only an integer Id.
 */
using Cytarel.Core.WebApi.Dtos.Common.V1_0;

namespace Torrovel.Privolia.Common.AppService.V1_0.Dto
{
    public class AccessRight
    {
        public string TenantId { get; set; }
        public UserRight Right { get; set; }
    }

    public enum UserRight
    {
        Administrator = 0,
        ChiefAccountManager = 1,
        ReceivablesManager = 2,
        PayablesManager = 3,
        WagesManagerCRUD = 4,
        /// <summary>
        /// The wages variants take 41 to 43 rather than following 4, so the numbers are not
        /// contiguous and stored values must match these exactly.
        /// </summary>
        WagesManagerCRU = 41,
        WagesManagerCR = 42,
        WagesManagerR = 43,
        AssetAccountant = 5,
        CostAccountManager = 6,
        Operations = 7,
        Home = 10,
        Care = 11,
        Crm = 12,
        Connect = 13,
        LoanAccountant = 14,
    }

    public class User
    {
        public int Id { get; set; }
    }
}
