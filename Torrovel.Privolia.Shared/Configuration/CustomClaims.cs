/*
 * Holds one string constant naming a custom claim, SageCloudIdentityId.
 */
namespace Torrovel.Privolia.Shared.Configuration
{
    public static class CustomClaims
    {
        public const string SageCloudIdentityId = "SageCloudIdentityId";
    }
}
