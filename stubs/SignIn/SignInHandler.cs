// Stand-in for the cloud sign-in: "Authorization: Bearer <identity>" gives a principal whose
// identity claim carries <identity>; no header, no principal.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace SignIn;

public class SignInOptions : AuthenticationSchemeOptions
{
    /// <summary>
    /// The type of the claim that carries the cloud identity.
    /// </summary>
    public string IdentityClaimType { get; set; } = string.Empty;
}

public class SignInHandler : AuthenticationHandler<SignInOptions>
{
    public const string SchemeName = "Bearer";

    public SignInHandler(IOptionsMonitor<SignInOptions> options, ILoggerFactory logger, UrlEncoder encoder)
        : base(options, logger, encoder)
    {
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        string? header = Request.Headers.Authorization;
        var identity = header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : string.Empty;
        if (identity.Length == 0)
            return Task.FromResult(AuthenticateResult.NoResult());

        var principal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(Options.IdentityClaimType, identity) }, Scheme.Name));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name)));
    }
}

public static class SignInExtensions
{
    public static AuthenticationBuilder AddSignIn(this AuthenticationBuilder builder, string identityClaimType)
    {
        return builder.AddScheme<SignInOptions, SignInHandler>(SignInHandler.SchemeName, options => options.IdentityClaimType = identityClaimType);
    }
}
