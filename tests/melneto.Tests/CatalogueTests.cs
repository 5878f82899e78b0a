/*
 * Exercises the catalogue endpoints for models, products, variation families and their values, and
 * the link rows joining them. Each test goes through its own add, read, update and delete round.
 * Rows are made through the ApiTest helpers, then checked both in the HTTP answers and directly in
 * the database through Db. Several tests also post an id of 0, which no row has, to see that an
 * add for an unknown id is refused or leaves no row.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace melneto.Tests;

public class CatalogueTests : ApiTest
{
    public CatalogueTests(WebApplicationFactory<Program> factory) : base(factory) { }

    [Fact]
    public async Task Models_AddWithImageFamilyAndType_ReadOncePerNameAndDeleteWithLinks()
    {
        // The family has to exist before the model form can refer to it by id.
        var family = await NewFamily(Unique("family"), "red");
        var typeName = Unique("type");
        var type = await NewType(typeName);
        // As in NewModel, an account is registered before any model is added.
        await ActiveUser(Unique("owner") + "@example.com", "pw");
        var name = Unique("model");
        // The model is posted as a multipart form. The image goes as a file part, and the family
        // and type go as indexed fields, which the form binder reads as the first items of the
        // VariationF and DefectT lists.
        var form = new MultipartFormDataContent
        {
            { new StringContent(name), "MpName" },
            { new ByteArrayContent(new byte[] { 1, 2, 3 }), "MpImage", "model.png" },
            { new StringContent(family.ToString()), "VariationF[0].VfId" },
            { new StringContent(type.ToString()), "DefectT[0].DtId" }
        };
        Assert.Equal(HttpStatusCode.OK, (await Client.PostAsync("api/model/add", form)).StatusCode);
        // The add answer is not read; the new id is taken from the database by the model's unique
        // name.
        var id = Db(db => db.Models.Single(m => m.MpName == name).MpId);

        Assert.Contains(name, (await Send(HttpMethod.Get, "model/get")).Body);
        var model = Json((await Send(HttpMethod.Get, $"model/GetByMId/{id}")).Body).GetProperty("model")[0];
        // The image bytes come back as base64 in the JSON, the System.Text.Json form for a byte
        // array, and decode to the three bytes sent.
        Assert.Equal(new byte[] { 1, 2, 3 }, model.GetProperty("model").GetProperty("mpImage").GetBytesFromBase64());
        Assert.Equal(family, model.GetProperty("variationFamilies")[0].GetProperty("vfId").GetInt64());
        Assert.Equal(typeName, model.GetProperty("defectTypes")[0].GetProperty("dtName").GetString());
        // Id 0 matches no model, so the lookup answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "model/GetByMId/0")).Status);

        // Posting the same name in upper case adds nothing: the count below, compared in lower
        // case, stays at 1.
        await Client.PostAsync("api/model/add", new MultipartFormDataContent { { new StringContent(name.ToUpperInvariant()), "MpName" } });
        Assert.Equal(1, Db(db => db.Models.Count(m => m.MpName.ToLower() == name.ToLower())));
        // A family id of 0 refers to no family, and the add is refused with 400.
        var unknownFamily = new MultipartFormDataContent { { new StringContent(Unique("model")), "MpName" }, { new StringContent("0"), "VariationF[0].VfId" } };
        Assert.Equal(HttpStatusCode.BadRequest, (await Client.PostAsync("api/model/add", unknownFamily)).StatusCode);

        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, $"model/delete/{id}")).Status);
        // Deleting the model also removes its defect-type and family link rows, so the three
        // counts sum to 0.
        Assert.Equal(0, Db(db => db.Models.Count(m => m.MpId == id) + db.ModelsDefectsTypes.Count(l => l.MdtMpId == id) + db.ModelsVariationFamilies.Count(l => l.MvfMpId == id)));
    }

    [Fact]
    public async Task ModelDefectTypeLinks_AddForKnownIdsAndDelete()
    {
        var model = await NewModel(Unique("model"));
        var (first, second) = (await NewType(Unique("type")), await NewType(Unique("type")));
        // Links the model to both types. The second add answers with all links, and two of them
        // carry this model.
        await Send(HttpMethod.Post, "model-defect-types/add", new { mdtMpId = model, mdtDtId = first });
        var (status, added) = await Send(HttpMethod.Post, "model-defect-types/add", new { mdtMpId = model, mdtDtId = second });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(2, Json(added).GetProperty("data").EnumerateArray().Count(l => l.GetProperty("mdtMpId").GetInt64() == model));
        // A link for model 0 is not stored, so the first type keeps exactly one link.
        await Send(HttpMethod.Post, "model-defect-types/add", new { mdtMpId = 0, mdtDtId = first });
        Assert.Equal(1, Db(db => db.ModelsDefectsTypes.Count(l => l.MdtDtId == first)));

        var link = Db(db => db.ModelsDefectsTypes.Single(l => l.MdtDtId == first).MdtId);
        await Send(HttpMethod.Delete, $"model-defect-types/delete/{link}");
        // The list endpoint wraps each link in a models_defect_types object. The test unwraps it
        // before filtering on the model, and only the second type's link should remain.
        var remaining = Json((await Send(HttpMethod.Get, "model-defect-types/get")).Body).GetProperty("data").EnumerateArray()
            .Select(l => l.GetProperty("models_defect_types")).Where(l => l.GetProperty("mdtMpId").GetInt64() == model);
        Assert.Equal(second, Assert.Single(remaining).GetProperty("mdtDtId").GetInt64());
    }

    [Fact]
    public async Task ModelFamilyLinks_AddForKnownIdsAndDelete()
    {
        var model = await NewModel(Unique("model"));
        var familyName = Unique("family");
        var family = await NewFamily(familyName, "red");
        // The add answer includes the linked family, so its unique name shows in the body.
        var (status, added) = await Send(HttpMethod.Post, "model-variationfamilies/add", new { mvfMpId = model, mvfVfId = family });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains(familyName, added);
        // A link to family 0 is not stored, so the model still has one link.
        await Send(HttpMethod.Post, "model-variationfamilies/add", new { mvfMpId = model, mvfVfId = 0 });
        Assert.Equal(1, Db(db => db.ModelsVariationFamilies.Count(l => l.MvfMpId == model)));

        var link = Db(db => db.ModelsVariationFamilies.Single(l => l.MvfMpId == model).MvfId);
        // Once its only link is gone, neither the delete answer nor the full list mentions the
        // family name.
        Assert.DoesNotContain(familyName, (await Send(HttpMethod.Delete, $"model-variationfamilies/delete/{link}")).Body);
        Assert.DoesNotContain(familyName, (await Send(HttpMethod.Get, "model-variationfamilies/get")).Body);
    }

    [Fact]
    public async Task Products_AddOncePerSerialReadUpdateAndDelete()
    {
        var model = await NewModel(Unique("model"));
        var (serial1, serial2) = (Unique("SN"), Unique("SN"));
        var (first, second) = (await NewProduct(serial1, model), await NewProduct(serial2, model));
        // Lower-casing changes only the SN prefix, since Unique's hex part is already lower case;
        // for example, SN-0a1b2c3d4e becomes sn-0a1b2c3d4e. The add is still refused, so serials
        // are compared without case.
        var (status, _) = await Send(HttpMethod.Post, "product/add", new { pSerialNumber = serial1.ToLowerInvariant(), pCreationDate = DateTime.Now, pMpId = model });
        Assert.Equal(HttpStatusCode.BadRequest, status);

        Assert.Contains(serial2, (await Send(HttpMethod.Get, "product/get")).Body);
        var (_, byId) = await Send(HttpMethod.Get, $"product/GetByPId/{first}");
        Assert.Equal(serial1, Json(byId).GetProperty("data")[0].GetProperty("product").GetProperty("pSerialNumber").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "product/GetByPId/0")).Status);
        var (_, byModel) = await Send(HttpMethod.Get, $"product/GetByModelId/{model}");
        // The answer's ids are sorted before being compared with first and second.
        Assert.Equal(new[] { first, second }, Json(byModel).GetProperty("data").EnumerateArray().Select(p => p.GetProperty("pId").GetInt64()).Order());

        var renamed = Unique("SN");
        // The update is a PUT carrying every field, and it replaces both the serial and the
        // creation date.
        await Send(HttpMethod.Put, $"product/ProductUpdate/{second}", new { pSerialNumber = renamed, pCreationDate = new DateTime(2025, 5, 6), pMpId = model });
        var updated = Db(db => db.Products.Single(p => p.PId == second));
        Assert.Equal((renamed, new DateTime(2025, 5, 6)), (updated.PSerialNumber, updated.PCreationDate));

        // The delete answers with the remaining products, which hold the renamed serial but not
        // the deleted one.
        var (deleted, remaining) = await Send(HttpMethod.Delete, $"product/delete/{first}");
        Assert.Equal(HttpStatusCode.OK, deleted);
        Assert.Contains(renamed, remaining);
        Assert.DoesNotContain(serial1, remaining);
        // After the delete, the product lookup answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, $"product/GetByPId/{first}")).Status);
    }

    [Fact]
    public async Task ProductValueLinks_AddForKnownIdsAndDelete()
    {
        var serial = Unique("SN");
        var product = await NewProduct(serial, await NewModel(Unique("model")));
        var family = await NewFamily(Unique("family"), Unique("value"));
        // VfvId is nullable on the entity, so its Value is taken.
        var value = Db(db => db.VariationFamiliesValues.Single(v => v.VfvVfId == family).VfvId.Value);
        // The add answer includes the product, so its serial appears in the body.
        var (status, added) = await Send(HttpMethod.Post, "product-variation/add", new { pvfvPId = product, pvfvVfvId = value });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains(serial, added);
        // A link to value 0 is not stored. Single below relies on this, since it throws if a
        // second link exists.
        await Send(HttpMethod.Post, "product-variation/add", new { pvfvPId = product, pvfvVfvId = 0 });
        var link = Db(db => db.ProductsVariationFamiliesValues.Single(l => l.PvfvPId == product).PvfvId);

        await Send(HttpMethod.Delete, $"product-variation/delete/{link}");
        // After its only link is deleted, the serial is gone from the full link list.
        Assert.DoesNotContain(serial, (await Send(HttpMethod.Get, "product-variation/get")).Body);
    }

    [Fact]
    public async Task Families_AddWithValuesReadUpdateAndDelete()
    {
        var name = Unique("family");
        var (red, blue) = (Unique("red"), Unique("blue"));
        var family = await NewFamily(name, red, blue);

        Assert.Contains(blue, (await Send(HttpMethod.Get, "family/get")).Body);
        var values = Json((await Send(HttpMethod.Get, $"family/getByVfId/{family}")).Body).GetProperty("data")[0].GetProperty("values");
        // Values are sorted descending before comparing. Since red-… sorts after blue-…, the order
        // is red then blue, whatever order the endpoint uses.
        Assert.Equal(new[] { red, blue }, values.EnumerateArray().Select(v => v.GetProperty("vfvValue").GetString()).Order().Reverse());

        var (renamed, green, yellow) = (Unique("family"), Unique("green"), Unique("yellow"));
        var redId = Db(db => db.VariationFamiliesValues.Single(v => v.VfvValue == red).VfvId);
        // Updates the family through the route named DefectsSizeUpdate. The item with vfvId
        // renames the red value to green and the item without an id adds yellow; blue is not sent
        // and is expected to stay.
        await Send(HttpMethod.Post, $"family/DefectsSizeUpdate/{family}", new
        {
            vfName = renamed,
            vfvValue = new object[] { new { vfvId = redId, vfvValue = green }, new { vfvValue = yellow } }
        });
        Assert.Equal(renamed, Db(db => db.VariationFamilies.Single(f => f.VfId == family).VfName));
        // Both sides are sorted, so only the set of values counts: blue, green and yellow.
        Assert.Equal(new[] { blue, green, yellow }.Order(), Db(db => db.VariationFamiliesValues.Where(v => v.VfvVfId == family).Select(v => v.VfvValue).ToList()).Order());

        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, $"family/delete/{family}")).Status);
        // After the delete, the family lookup answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, $"family/getByVfId/{family}")).Status);
    }

    [Fact]
    public async Task FamilyValues_ListReadAddOncePerTextAndDelete()
    {
        var value = Unique("value");
        var family = await NewFamily(Unique("family"), value);
        var id = Db(db => db.VariationFamiliesValues.Single(v => v.VfvVfId == family).VfvId);

        Assert.Contains(value, (await Send(HttpMethod.Get, "family-value/get")).Body);
        var (_, read) = await Send(HttpMethod.Get, $"family-value/getByVfvId/{id}");
        // The single-value answer puts the value row directly under data.
        Assert.Equal(value, Json(read).GetProperty("data").GetProperty("vfvValue").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "family-value/getByVfvId/0")).Status);

        var added = Unique("value");
        Assert.Contains(added, (await Send(HttpMethod.Post, "family-value/add", new { vfvValue = added, vfvVfId = family })).Body);
        // Posting the same text to the same family again still leaves one row with it.
        await Send(HttpMethod.Post, "family-value/add", new { vfvValue = added, vfvVfId = family });
        Assert.Equal(1, Db(db => db.VariationFamiliesValues.Count(v => v.VfvValue == added)));
        // A family made with no values can still take its first one.
        var empty = await NewFamily(Unique("family"));
        var first = Unique("value");
        Assert.Contains(first, (await Send(HttpMethod.Post, "family-value/add", new { vfvValue = first, vfvVfId = empty })).Body);
        // A post without vfvValue is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "family-value/add", new { vfvVfId = family })).Status);

        // The delete sends the id both in the route and as a vfvId field in a JSON body.
        // HttpClient's DeleteAsync takes no content, so the request is built by hand.
        var request = new HttpRequestMessage(HttpMethod.Delete, $"api/family-value/delete/{id}") { Content = JsonContent.Create(new { vfvId = id }) };
        var deleted = await Client.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        // The delete answers with the remaining values, which no longer include the deleted one.
        Assert.DoesNotContain(value, await deleted.Content.ReadAsStringAsync());
    }
}
