/*
 * Checks that a Web API license exists, returns nothing and is disposable.
 */
using System;

namespace Torrovel.Privolia.Shared.Sage50Services.Security
{
    public interface ISage50LicenseService : IDisposable
    {
        void CheckWebApiLicenseExists();
    }
}
