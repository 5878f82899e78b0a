/*
 * Tests the endpoints for defect types, sizes and coordinates, then the defect search and the
 * per-serial defect counts. Defects are put in the database through NewDefect. Each test builds
 * its own products, types and sizes, so it can count its own rows exactly on the shared database.
 */
using System.Net;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace melneto.Tests;

public class DefectTests : ApiTest
{
    public DefectTests(WebApplicationFactory<Program> factory) : base(factory) { }

    [Fact]
    public async Task DefectTypes_AddReadUpdateAndDelete()
    {
        var firstName = Unique("typeA");
        // The add answer includes the new type, so its name shows in the body.
        var (_, added) = await Send(HttpMethod.Post, "type/add", new { dtName = firstName, dtR = 1, dtG = 2, dtB = 3, dtA = 4 });
        Assert.Contains(firstName, added);
        // A type posted without dtName is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "type/add", new { dtR = 1 })).Status);
        var first = Db(db => db.DefectsTypes.Single(t => t.DtName == firstName).DtId);
        var secondName = Unique("typeB");
        var second = await NewType(secondName);

        Assert.Contains(secondName, (await Send(HttpMethod.Get, "type/get")).Body);
        var (status, body) = await Send(HttpMethod.Get, $"type/GetByDtId/{second}");
        Assert.Equal(HttpStatusCode.OK, status);
        // The single-type answer wraps the row in a defectsType property.
        Assert.Equal(secondName, Json(body).GetProperty("defectsType").GetProperty("dtName").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "type/GetByDtId/0")).Status);

        var renamed = Unique("typeC");
        // The update goes by POST with every colour field, and the stored red channel becomes 9.
        var (_, updated) = await Send(HttpMethod.Post, $"type/DefectsTypeUpdate/{first}", new { dtName = renamed, dtR = 9, dtG = 8, dtB = 7, dtA = 6 });
        Assert.Contains(renamed, updated);
        Assert.Equal(9, Db(db => db.DefectsTypes.Single(t => t.DtId == first).DtR));

        // The delete answers with the remaining types: the renamed first type stays and the second
        // is gone.
        var (_, remaining) = await Send(HttpMethod.Delete, $"type/delete/{second}");
        Assert.DoesNotContain(secondName, remaining);
        Assert.Contains(renamed, remaining);
    }

    [Fact]
    public async Task DefectSizes_AddOncePerNameReadUpdateAndDelete()
    {
        var name = Unique("size");
        var (_, added) = await Send(HttpMethod.Post, "size/add", new { dsName = name, dsPx = 1.5 });
        Assert.Contains(name, added);
        // Re-adding the name in upper case, even with another dsPx, still leaves one size with
        // that name, ignoring case.
        await Send(HttpMethod.Post, "size/add", new { dsName = name.ToUpperInvariant(), dsPx = 2.5 });
        Assert.Equal(1, Db(db => db.DefectsSizes.Count(s => s.DsName.ToLower() == name.ToLower())));
        // A size posted without dsName is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "size/add", new { dsPx = 1.0 })).Status);
        var id = Db(db => db.DefectsSizes.Single(s => s.DsName == name).DsId);
        var otherName = Unique("size");
        var other = await NewSize(otherName);

        var (_, read) = await Send(HttpMethod.Get, $"size/GetByDsId/{id}");
        // The size answer wraps the row in defectsSize, and dsPx keeps the 1.5 it was added with.
        Assert.Equal(1.5, Json(read).GetProperty("defectsSize").GetProperty("dsPx").GetDouble());

        var renamed = Unique("size");
        var (status, updated) = await Send(HttpMethod.Post, $"size/DefectsSizeUpdate/{id}", new { dsName = renamed, dsPx = 4.0 });
        Assert.Equal(HttpStatusCode.OK, status);
        // Unlike the type update, the size update answers with the updated row itself at the top
        // level.
        Assert.Equal(renamed, Json(updated).GetProperty("dsName").GetString());
        // Updating id 0 answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Post, "size/DefectsSizeUpdate/0", new { dsName = renamed, dsPx = 1.0 })).Status);

        // The delete answers with the remaining sizes, without the deleted one.
        var (_, remaining) = await Send(HttpMethod.Delete, $"size/delete/{other}");
        Assert.DoesNotContain(otherName, remaining);
        Assert.Contains(renamed, (await Send(HttpMethod.Get, "size/get")).Body);
    }

    [Fact]
    public async Task DefectCoordinates_AddUpdateAndDelete()
    {
        var product = await NewProduct(Unique("SN"), await NewModel(Unique("model")));
        // A coordinate needs a defect, which needs a product, a type and a size, all made fresh
        // here.
        var defect = NewDefect(product, await NewType(Unique("type")), await NewSize(Unique("size")), DateTime.Now);
        var one = Unique("xy");
        var two = Unique("xy");
        await Send(HttpMethod.Post, "coordinates/add", new { dcType = "point", dcCoordinates = one, dcDId = defect });
        await Send(HttpMethod.Post, "coordinates/add", new { dcType = "point", dcCoordinates = two, dcDId = defect });
        // The coordinates are read back sorted by id, and the test expects ids[1] to be the second
        // one posted.
        var ids = Db(db => db.DefectsCoordinates.Where(c => c.DcDId == defect).OrderBy(c => c.DcId).Select(c => c.DcId).ToList());
        Assert.Equal(2, ids.Count);
        // A coordinate for defect 0 is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "coordinates/add", new { dcType = "point", dcCoordinates = one, dcDId = 0 })).Status);
        Assert.Contains(two, (await Send(HttpMethod.Get, "coordinates/get")).Body);
        // The route named GetByDsId takes a coordinate id here and answers with the coordinate
        // object itself.
        var (_, read) = await Send(HttpMethod.Get, $"coordinates/GetByDsId/{ids[1]}");
        Assert.Equal(two, Json(read).GetProperty("dcCoordinates").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "coordinates/GetByDsId/0")).Status);

        var moved = Unique("xy");
        // The update is a PUT and answers with the coordinate list, which now holds the moved text
        // in place of the first.
        var (_, updated) = await Send(HttpMethod.Put, $"coordinates/DefectsCoordinateUpdate/{ids[0]}", new { dcType = "area", dcCoordinates = moved, dcDId = defect });
        Assert.Contains(moved, updated);
        Assert.DoesNotContain(one, updated);
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Put, "coordinates/DefectsCoordinateUpdate/0", new { dcType = "area", dcCoordinates = moved, dcDId = defect })).Status);

        // The delete answers with the remaining coordinates, keeping the moved one.
        var (_, remaining) = await Send(HttpMethod.Delete, $"coordinates/delete/{ids[1]}");
        Assert.DoesNotContain(two, remaining);
        Assert.Contains(moved, remaining);
    }

    /// <summary>
    /// Runs a defect search and returns the found ids sorted, so comparisons ignore the answer's
    /// order. A 404 counts as no match and gives an empty list; any other status except OK fails
    /// the test.
    /// </summary>
    private async Task<List<long>> Search(object filters)
    {
        var (status, body) = await Send(HttpMethod.Post, "defect/GetByFilters", filters);
        if (status == HttpStatusCode.NotFound)
        {
            return new List<long>();
        }
        Assert.Equal(HttpStatusCode.OK, status);
        return Json(body).GetProperty("result").EnumerateArray().Select(d => d.GetProperty("dId").GetInt64()).Order().ToList();
    }

    [Fact]
    public async Task SearchDefects_FiltersByDatesModelProductsTypeSizeAndFamilies()
    {
        var modelA = await NewModel(Unique("model"));
        var productA = await NewProduct(Unique("SN"), modelA);
        var productB = await NewProduct(Unique("SN"), await NewModel(Unique("model")));
        var family = await NewFamily(Unique("family"), "red");
        var value = Db(db => db.VariationFamiliesValues.Single(v => v.VfvVfId == family).VfvId.Value);
        // Only product A carries a value of the family, which the family filter below depends on.
        await Send(HttpMethod.Post, "product-variation/add", new { pvfvPId = productA, pvfvVfvId = value });
        var (type1, type2) = (await NewType(Unique("type")), await NewType(Unique("type")));
        var (size1, size2) = (await NewSize(Unique("size")), await NewSize(Unique("size")));
        // The three defects are: january for product A with type1 and size1, other for product B
        // (another model) with type2 and size2, and february for product A with type2 and size2,
        // dated exactly at end.
        var january = NewDefect(productA, type1, size1, new DateTime(2026, 1, 10));
        var other = NewDefect(productB, type2, size2, new DateTime(2026, 1, 20));
        var february = NewDefect(productA, type2, size2, new DateTime(2026, 2, 1));
        var (start, end) = (new DateTime(2026, 1, 1), new DateTime(2026, 2, 1));

        // Searching model A from 1 January to 1 February finds only january. Other is on another
        // model, and february, dated exactly at endDate, is expected to fall outside, so the later
        // searches move the end a day on.
        Assert.Equal(new List<long> { january }, await Search(new { startDate = start, endDate = end, modelID = modelA }));
        // Product B's id in the productID array finds only other.
        Assert.Equal(new List<long> { other }, await Search(new { startDate = start, endDate = end.AddDays(1), productID = new[] { productB } }));
        // Type2 matches other and february.
        Assert.Equal(new List<long> { other, february }, await Search(new { startDate = start, endDate = end.AddDays(1), typeDefectID = type2 }));
        // Size1 matches only january.
        Assert.Equal(new List<long> { january }, await Search(new { startDate = start, endDate = end.AddDays(1), sizeDefectID = size1 }));
        // A 0 in the first family slot is expected not to narrow the search. The family in the
        // third slot keeps only product A's defects.
        Assert.Equal(new List<long> { january, february }, await Search(new { startDate = start, endDate = end.AddDays(1), variableFamiliyID1 = 0, variableFamiliyID3 = family }));
        // Five years earlier nothing matches, whether the endpoint answers 404 or an empty result.
        Assert.Empty(await Search(new { startDate = start.AddYears(-5), endDate = end.AddYears(-5), modelID = modelA }));
    }

    [Fact]
    public async Task DefectCounts_PerSerialAndType()
    {
        var model = await NewModel(Unique("model"));
        // The clean serial gets a product with no defects, so the per-serial lookup can be seen
        // answering 404 for it.
        var (serial1, serial2, clean) = (Unique("SN"), Unique("SN"), Unique("SN"));
        var (product1, product2) = (await NewProduct(serial1, model), await NewProduct(serial2, model));
        await NewProduct(clean, model);
        var (type1Name, type2Name) = (Unique("type"), Unique("type"));
        var (type1, type2, size) = (await NewType(type1Name), await NewType(type2Name), await NewSize(Unique("size")));
        // Product 1 gets two type1 defects and one type2 defect, and product 2 gets one type1
        // defect. The expected counts are therefore 2 and 1 for serial1, and a single row of 1 for
        // serial2.
        NewDefect(product1, type1, size, DateTime.Now);
        NewDefect(product1, type1, size, DateTime.Now);
        NewDefect(product1, type2, size, DateTime.Now);
        NewDefect(product2, type1, size, DateTime.Now);

        var (_, all) = await Send(HttpMethod.Get, "multivari/get");
        // ToDictionary throws on a repeated key, so each type appears at most once among serial1's
        // rows.
        var counts = Json(all).GetProperty("data").EnumerateArray()
            .Where(r => r.GetProperty("serialNumber").GetString() == serial1)
            .ToDictionary(r => r.GetProperty("defectType").GetString(), r => r.GetProperty("defectCount").GetInt32());
        Assert.Equal(new Dictionary<string, int> { [type1Name] = 2, [type2Name] = 1 }, counts);

        // The route named GetByPId takes the serial number here, not the product id.
        var (_, one) = await Send(HttpMethod.Get, $"multivari/GetByPId/{serial2}");
        var row = Assert.Single(Json(one).GetProperty("data").EnumerateArray());
        Assert.Equal((serial2, type1Name, 1), (row.GetProperty("serialNumber").GetString(), row.GetProperty("defectType").GetString(), row.GetProperty("defectCount").GetInt32()));
        // A serial with no defects answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, $"multivari/GetByPId/{clean}")).Status);
    }
}
