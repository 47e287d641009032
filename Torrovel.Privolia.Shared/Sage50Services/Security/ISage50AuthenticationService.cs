/*
 * Maps an external identity to a Sage 50 user name and is disposable.
 */
using System;

namespace Torrovel.Privolia.Shared.Sage50Services.Security
{
    public interface ISage50AuthenticationService : IDisposable
    {
        string GetSage50UserName(string externalIdentity);
    }
}
