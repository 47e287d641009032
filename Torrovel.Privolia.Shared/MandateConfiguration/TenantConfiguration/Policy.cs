namespace Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration
{
    /// <summary>
    /// IP filter policy.
    /// </summary>
    public enum Policy : int
    {
        /// <summary>
        /// Unknown IP filter policy.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Allow the white lists and forbid the rest.
        /// </summary>
        Allow = 1,

        /// <summary>
        /// Forbid the black lists and allow the rest.
        /// </summary>
        Deny = 2
    }
}
