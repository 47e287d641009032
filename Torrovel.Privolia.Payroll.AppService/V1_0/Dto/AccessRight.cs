/*
 * Pairs a tenant identifier with a single user right in a plain settable data holder.
 */
namespace Torrovel.Privolia.Payroll.AppService.V1_0.Dto
{
    /// <remarks>
    /// Version V1_0
    /// </remarks>
    public class AccessRight
    {
        public string TenantId { get; set; }

        public UserRight Right { get; set; }
    }
}
