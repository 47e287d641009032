/*
 * Checks the security chain by calling the Currencies route as different users of a TestApi built
 * with different settings. Each check compares the status code and the error message.
 */
using System.Net;
using System.Net.Http.Json;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Dto;

namespace Torrovel.Privolia.Tests;

/// <summary>Sign-in, user, rights, licence and tenant access, in the order every request checks them.</summary>
public class SecurityChainTests
{
    private static async Task<(HttpStatusCode, string?)> Currencies(TestApi api, string? identity)
    {
        // For null a client is still built, then its Authorization header is cleared so the
        // request carries no sign-in at all.
        var client = api.Client(identity ?? "x");
        if (identity == null)
            client.DefaultRequestHeaders.Authorization = null;
        var response = await client.GetAsync(TestApi.Base + "Currencies");
        // The body is read only when present: a request without sign-in answers 401 with no body,
        // so the message stays null.
        var message = response.Content.Headers.ContentLength > 0 ? (await response.Content.ReadFromJsonAsync<ErrorResponse>())!.Message : null;
        return (response.StatusCode, message);
    }

    [Fact]
    public async Task Requests_without_sign_in_or_with_an_unknown_identity_answer_401()
    {
        using var api = new TestApi();
        Assert.Equal((HttpStatusCode.Unauthorized, null), await Currencies(api, null));
        Assert.Equal((HttpStatusCode.Unauthorized, "No ONE 50 user found with the given identity."), await Currencies(api, "nobody@example.com"));
    }

    [Fact]
    public async Task A_missing_right_of_the_users_group_answers_403_naming_it()
    {
        using var api = new TestApi();
        Assert.Equal((HttpStatusCode.Forbidden, "The ONE 50 user 'Ben' has not the permission 'Currency'."), await Currencies(api, "ben@example.com"));
        // The same user reaches PaymentTerms, so the refusal is tied to the one right the
        // Currencies route needs.
        Assert.Equal(HttpStatusCode.OK, (await api.Client("ben@example.com").GetAsync(TestApi.Base + "PaymentTerms")).StatusCode);
    }

    [Fact]
    public async Task A_user_outside_the_tenants_allowed_users_answers_403()
    {
        // The default policy Allow does not let in a user missing from the tenant's allowed list.
        using var api = new TestApi(allowedUsers: "<User>Ben</User>", defaultPolicy: "Allow");
        Assert.Equal((HttpStatusCode.Forbidden, "User 'Anna' is not authorized to access tenant '01'."), await Currencies(api, "anna@example.com"));
    }

    [Fact]
    public async Task With_the_licence_check_the_program_sets_a_signed_in_user_with_the_rights_gets_the_licence_refusal()
    {
        using var api = new TestApi(licenceChecking: true);
        // This user has the right and passes the tenant check, so only the licence check refuses.
        Assert.Equal((HttpStatusCode.Forbidden, "No license found for the Web-API."), await Currencies(api, "anna@example.com"));
    }
}
