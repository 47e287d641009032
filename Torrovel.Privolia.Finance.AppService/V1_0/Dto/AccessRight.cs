/*
 * Pairs a tenant identifier with one UserRight value.
 */
namespace Torrovel.Privolia.Finance.AppService.V1_0.Dto
{
    public class AccessRight
    {
        public string TenantId { get; set; }

        public UserRight Right { get; set; }
    }
}
