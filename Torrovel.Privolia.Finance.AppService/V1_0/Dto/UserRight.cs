/*
 * Lists user roles with explicit integer values, so reordering the members does not change them;
 * the wages manager roles take 4 and 41 to 43.
 */
namespace Torrovel.Privolia.Finance.AppService.V1_0.Dto
{
    public enum UserRight
    {
        Administrator = 0,
        ChiefAccountManager = 1,
        ReceivablesManager = 2,
        PayablesManager = 3,
        WagesManagerCRUD = 4,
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
        LoanAccountant = 14
    }
}
