// Stand-in for the host product's user, rights and licence services: the registry of the service
// factory, which always hands out the default factory.

namespace Torrovel.Privolia.Foundation.Service;

public interface IServiceFactory
{
    IAuthenticationService CreateAuthenticationService();

    IAuthorizationService CreateAuthorizationService();

    ILicenseServiceWebApi CreateLicenseServiceWebApi();
}

/// <summary>
/// Every call hands out a new service that the caller owns and disposes.
/// </summary>
public class ServiceFactory : IServiceFactory
{
    public IAuthenticationService CreateAuthenticationService() => new AuthenticationService();

    public IAuthorizationService CreateAuthorizationService() => new AuthorizationService();

    public ILicenseServiceWebApi CreateLicenseServiceWebApi() => new LicenseServiceWebApi();
}

public static class ServiceFactoryRegistry
{
    public static IServiceFactory ServiceFactory { get; } = new ServiceFactory();
}
