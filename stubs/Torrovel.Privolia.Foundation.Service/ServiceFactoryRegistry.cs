// Stand-in for the host product's user, rights and licence services: the registry of the service
// factory, with a default factory and a setter, like the project's own registries.
using System.Runtime.CompilerServices;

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
    private static IServiceFactory serviceFactory;

    static ServiceFactoryRegistry()
    {
        ServiceFactory = new ServiceFactory();
    }

    public static IServiceFactory ServiceFactory
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        get
        {
            return serviceFactory;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        set
        {
            serviceFactory = value;
        }
    }
}
