using System.Reflection;
using Torrovel.Privolia.Foundation.Service;
using Torrovel.Privolia.Shared.Exceptions;

namespace Torrovel.Privolia.Shared.Sage50Services.Security;

/// <summary>
/// Provides te functionalities to work with the Sage 50 authentication.
/// </summary>
public class Sage50AuthenticationService : ISage50AuthenticationService, IDisposable
{
    /// <summary>
    /// The authentication service is created once per instance and released in Dispose, so this
    /// class owns it.
    /// </summary>
    private readonly IAuthenticationService authenticationService = ServiceFactoryRegistry.ServiceFactory
        .CreateAuthenticationService();
    /// <summary>
    /// The path of the location of the SPISECURITYConf.xml file.
    /// </summary>
    private readonly string spiSecurityconfigLocation;


    /// <summary>
    /// Initializes a new instance of the <see cref="Sage50AuthenticationService" /> class.
    /// </summary>
    /// <param name="spiSecurityconfigLocation">
    /// The path of the location of the SPISECURITYConf.xml file;
    /// otherwise, the path of the current executable's location.
    /// </param>
    public Sage50AuthenticationService(string spiSecurityconfigLocation)
    {
        // A null, empty or whitespace path falls back to the directory of the executing assembly.
        if (string.IsNullOrWhiteSpace(spiSecurityconfigLocation))
        {
            // GetDirectoryName can return null, so the stored location may be null on this path.
            string? location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            this.spiSecurityconfigLocation = location;
        }
        else
        {
            this.spiSecurityconfigLocation = spiSecurityconfigLocation;
        }
    }

    /// <summary>
    /// Gets a Sage 50 user account based on the specified external identity.
    /// </summary>
    /// <param name="externalIdentity">The identity with which an application register itself with at Sage 50.</param>
    /// <returns>The user name found in Sage 50.</returns>
    public string GetSage50UserName(string externalIdentity)
    {
        return GetUserName(externalIdentity);
    }

    /// <summary>
    /// Gets a Sage 50 user account based on the specified external identity.
    /// </summary>
    /// <param name="externalIdentity">The identity with which an application register itself with at Sage 50.</param>
    /// <returns>The user name found in Sage 50.</returns>
    private string GetUserName(string externalIdentity)
    {
        // An already authenticated session returns its current user without logging in again,
        // whatever identity is passed.
        if (authenticationService.IsAuthenticated)
        {
            return authenticationService.UserName!;
        }

        // Login uses the stored configuration location; only on success is the user name read.
        if (authenticationService.LoginExternalIdentity(externalIdentity, spiSecurityconfigLocation))
        {
            return authenticationService.UserName!;
        }

        // Thrown when login with the external identity fails, so callers never receive an empty
        // user name.
        throw new AuthenticationAppServiceException("No ONE 50 user found with the given identity.");
    }

    #region IDisposable Support
    private bool disposedValue = false; // To detect redundant calls

    /// <summary>
    /// Standard dispose pattern; the flag makes repeated calls harmless and the owned service is
    /// disposed at most once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                authenticationService.Dispose();
            }

            disposedValue = true;
        }
    }
    #endregion

    /// <summary>
    /// No finalizer exists, so only this explicit call releases the authentication service.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
    }
}
