using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using melneto.Models;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace melneto.Tests;

/// <summary>
/// Calls the program over HTTP as a client would, on the database that stubs/database.sh starts.
/// Tests share that database and run in parallel, so each makes rows with names of its own.
/// </summary>
public abstract class ApiTest : IClassFixture<WebApplicationFactory<Program>>
{
    protected readonly WebApplicationFactory<Program> Factory;
    protected readonly HttpClient Client;

    protected ApiTest(WebApplicationFactory<Program> factory)
    {
        Factory = factory;
        Client = factory.CreateClient();
    }

    protected static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N")[..10];

    protected static JsonElement Json(string body) => JsonDocument.Parse(body).RootElement;

    protected async Task<(HttpStatusCode Status, string Body)> Send(HttpMethod method, string path, object body = null)
    {
        var request = new HttpRequestMessage(method, "api/" + path);
        if (body != null)
        {
            request.Content = JsonContent.Create(body);
        }
        var response = await Client.SendAsync(request);
        return (response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    /// <summary>What no endpoint does, a test does through the app's own context.</summary>
    protected T Db<T>(Func<VELRANOContext, T> work)
    {
        using var scope = Factory.Services.CreateScope();
        return work(scope.ServiceProvider.GetRequiredService<VELRANOContext>());
    }

    /// <summary>Registers an account and activates it, as an administrator does in the database.</summary>
    protected async Task<long> ActiveUser(string email, string password)
    {
        await Send(HttpMethod.Post, "register", new { name = "Tester", email, password });
        return Db(db =>
        {
            var user = db.Users.Single(u => u.UEmail == email);
            user.UActive = 1;
            db.SaveChanges();
            return user.UId;
        });
    }
}
