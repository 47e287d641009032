/*
 * Looks up the SageCloudIdentityId claim of a principal and returns its value, using the first
 * such claim if several exist.
 */
using System.Security.Claims;
using Torrovel.Privolia.Shared.Exceptions;

namespace Torrovel.Privolia.Shared.Extensions;

public static class PrincipalExtension
{
    public static string GetSageCloudIdentityId(this ClaimsPrincipal principal)
    {
        Claim? sageCloudIdentityIdClaim =
            principal?.Claims.FirstOrDefault(claim => claim.Type == "SageCloudIdentityId");
        // Stays empty when the principal is null or lacks the claim.
        var sageCloudIdentityIdClaimValue = string.Empty;

        if (sageCloudIdentityIdClaim != null)
        {
            try
            {
                sageCloudIdentityIdClaimValue = sageCloudIdentityIdClaim.Value;
            }
            catch (Exception e)
            {
                e.GetAllMessages();

                // Read failures are rethrown with the original as inner exception.
                throw new AuthenticationAppServiceException("Invalid SageCloudIdentityId claim", e);
            }
        }

        return sageCloudIdentityIdClaimValue;
    }
}
