/*
 * Checks registration, login, token checking and logout through the HTTP endpoints, and reads the
 * stored user back through the app's context. Each test makes its own email with Unique, so tests
 * do not meet each other's rows. An account can log in only after ActiveUser has set it active.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace melneto.Tests;

public class AuthTests : ApiTest
{
    public AuthTests(WebApplicationFactory<Program> factory) : base(factory) { }

    /// <summary>
    /// Posts the credentials as JSON and returns the whole response, because the tests need its
    /// headers as well as its body.
    /// </summary>
    private Task<HttpResponseMessage> Login(string email, string password) =>
        Client.PostAsJsonAsync("api/login", new { email, password });

    [Fact]
    public async Task Register_AddsAnInactiveUserWithRole1_AndRefusesAStoredEmailInOtherCase()
    {
        var email = Unique("reg") + "@example.com";
        var (status, _) = await Send(HttpMethod.Post, "register", new { name = "Ana", email, password = "secret" });

        Assert.Equal(HttpStatusCode.OK, status);
        var user = Db(db => db.Users.Single(u => u.UEmail == email));
        // A new account is stored inactive (0) with role id 1.
        Assert.Equal(("Ana", 0, 1L), (user.UName, (int)user.UActive, user.URId));
        // The password is stored as a BCrypt hash of the posted text.
        Assert.True(BCrypt.Net.BCrypt.Verify("secret", user.UPassword));

        // The same address in upper case counts as taken, so email matching ignores case. The
        // endpoint answers the duplicate with status 500 and that text.
        var (again, body) = await Send(HttpMethod.Post, "register", new { name = "Ana", email = email.ToUpperInvariant(), password = "other" });
        Assert.Equal(HttpStatusCode.InternalServerError, again);
        Assert.Contains("EXISTE EL REGISTRO", body);
    }

    [Fact]
    public async Task Login_RefusesUnknownEmailInactiveAccountAndWrongPassword_ThenGivesTokenAndCookie()
    {
        var email = Unique("login") + "@example.com";
        var unknown = await Login(email, "pw");
        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
        Assert.Contains("Invalid Credentials", await unknown.Content.ReadAsStringAsync());

        await Send(HttpMethod.Post, "register", new { name = "Bo", email, password = "pw" });
        // A registered but inactive account is refused with its own message, distinct from the
        // bad-credentials one.
        Assert.Contains("Account has not been activated yet", await (await Login(email, "pw")).Content.ReadAsStringAsync());

        var id = await ActiveUser(email, "pw");
        // A wrong password gets the same status and text as an unknown email.
        var wrong = await Login(email, "nope");
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.Contains("Invalid Credentials", await wrong.Content.ReadAsStringAsync());

        var ok = await Login(email, "pw");
        Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
        // The token comes back in the answer's message field, and its issuer is the user's id.
        var token = Json(await ok.Content.ReadAsStringAsync()).GetProperty("message").GetString();
        Assert.Equal(id.ToString(), new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(token).Issuer);
        // The same token is also set as an HttpOnly cookie named jwt.
        var cookie = Assert.Single(ok.Headers.GetValues("Set-Cookie"));
        Assert.StartsWith($"jwt={token};", cookie);
        Assert.Contains("httponly", cookie);
    }

    [Fact]
    public async Task CheckToken_AcceptsTheIssuedToken_AndRefusesAnAlteredOne()
    {
        var email = Unique("token") + "@example.com";
        await ActiveUser(email, "pw");
        var token = Json(await (await Login(email, "pw")).Content.ReadAsStringAsync()).GetProperty("message").GetString();

        var (status, body) = await Send(HttpMethod.Post, "user", new { uToken = token });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains(token, body);

        // Changes the first character of the signature: 'A' becomes 'B' and anything else becomes
        // 'A'. The altered token therefore always differs in one character, and its signature no
        // longer matches.
        var signature = token.LastIndexOf('.') + 1;
        var altered = token[..signature] + (token[signature] == 'A' ? 'B' : 'A') + token[(signature + 1)..];
        Assert.Equal(HttpStatusCode.Unauthorized, (await Send(HttpMethod.Post, "user", new { uToken = altered })).Status);
    }

    [Fact]
    public async Task Logout_DeletesTheJwtCookie()
    {
        // Needs no login: a post with no body and no cookie still succeeds.
        var response = await Client.PostAsync("api/logout", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The cookie is cleared by sending it empty with an expiry at the Unix epoch.
        Assert.StartsWith("jwt=; expires=Thu, 01 Jan 1970", Assert.Single(response.Headers.GetValues("Set-Cookie")));
    }
}
