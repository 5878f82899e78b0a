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

    protected async Task<long> NewType(string name)
    {
        await Send(HttpMethod.Post, "type/add", new { dtName = name, dtR = 1, dtG = 2, dtB = 3, dtA = 4 });
        return Db(db => db.DefectsTypes.Single(t => t.DtName == name).DtId);
    }

    protected async Task<long> NewSize(string name)
    {
        await Send(HttpMethod.Post, "size/add", new { dsName = name, dsPx = 1.5 });
        return Db(db => db.DefectsSizes.Single(s => s.DsName == name).DsId);
    }

    protected async Task<long> NewFamily(string name, params string[] values)
    {
        await Send(HttpMethod.Post, "family/add", new { vfName = name, vfvValue = values });
        return Db(db => db.VariationFamilies.Single(f => f.VfName == name).VfId);
    }

    /// <summary>A new model records user 1 as its owner, so an account is registered first.</summary>
    protected async Task<long> NewModel(string name)
    {
        await ActiveUser(Unique("owner") + "@example.com", "pw");
        await Client.PostAsync("api/model/add", new MultipartFormDataContent { { new StringContent(name), "MpName" } });
        return Db(db => db.Models.Single(m => m.MpName == name).MpId);
    }

    protected async Task<long> NewProduct(string serial, long model)
    {
        var (_, body) = await Send(HttpMethod.Post, "product/add", new { pSerialNumber = serial, pCreationDate = new DateTime(2026, 1, 2), pMpId = model });
        return Json(body).GetProperty("data")[0].GetProperty("productId").GetInt64();
    }

    /// <summary>Defects are written by the inspection side: no endpoint records one.</summary>
    protected long NewDefect(long product, long type, long size, DateTime date) => Db(db =>
    {
        var defect = new Defect { DPId = product, DDtId = type, DDsId = size, DInspectionDate = date, DUId = db.Users.First().UId };
        db.Defects.Add(defect);
        db.SaveChanges();
        return defect.DId;
    });
}
