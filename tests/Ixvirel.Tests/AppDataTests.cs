/*
 * Tests the app's data helpers against fixtures built in code: GeoObjs made from name/value pairs,
 * and a handler that answers any HTTP request with one fixed body. The cases cover POI filtering,
 * POI info HTML, string lookup, the typed GeoObj getters and delayed input.
 */
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.Renlania.Map.Data;
using Newtonsoft.Json.Linq;

namespace Ixvirel.Tests;

public class AppDataTests
{
    /// <summary>
    /// These are fresh Guids on each run, shared by the class's tests, so the filters are checked
    /// by identity and not by fixed text.
    /// </summary>
    private static readonly Guid Shop = Guid.NewGuid(), Food = Guid.NewGuid(), Books = Guid.NewGuid(), Fashion = Guid.NewGuid();

    /// <summary>
    /// Takes alternating name and value strings, so the count must be even. Obj(Shop) with no props
    /// is a bare GeoObj used below as a filter.
    /// </summary>
    private static GeoObj Obj(Guid uid, params string[] props)
    {
        var obj = new GeoObj { uid = uid };
        for (int i = 0; i < props.Length; i += 2)
            obj.Set(props[i], props[i + 1]);
        return obj;
    }

    /// <summary>
    /// Answers every request with the same body, as the POI service would.
    /// </summary>
    private class Answer(string body) : HttpMessageHandler
    {
        /// <summary>
        /// Ignores the request and builds a new 200 response on every call, so LoadAsync gets the
        /// same GeoJSON whatever URL it asks for.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new StringContent(body) });
    }

    [Fact]
    public async Task POIs_GetGeoJsonFiltersByCategoryAndSubcategory()
    {
        // Book lists two subcategories joined by ";", one of them random, so the Books filter must
        // match any entry. The pizza has another category and no subcategories.
        var book = Obj(Guid.NewGuid(), "NAME", "Book Corner", "CATEGORY", Shop.ToString(), "SUBCATEGORIES", Books + ";" + Guid.NewGuid());
        var fashion = Obj(Guid.NewGuid(), "NAME", "Fashion Store", "CATEGORY", Shop.ToString(), "SUBCATEGORIES", Fashion.ToString());
        var pizza = Obj(Guid.NewGuid(), "NAME", "Pizzeria", "CATEGORY", Food.ToString());
        var settings = new UserSettings { POIs = new List<GeoObj> { book, fashion, pizza } };
        string feature(GeoObj p) => @"{""type"":""Feature"",""geometry"":{""type"":""Point"",""coordinates"":[8.5,47.3]},""properties"":{""level"":0,""uid"":""" + p.uid + @"""}}";
        string json = @"{""type"":""FeatureCollection"",""features"":[" + string.Join(",", settings.POIs.Select(feature)) + "]}";
        var pois = new POIs();
        await pois.LoadAsync(new HttpClient(new Answer(json)), "7");
        string[] uids(string geoJson) => JObject.Parse(geoJson)["features"].Select(f => (string)f["properties"]["uid"]).ToArray();

        // With neither filter, the expected output is the loaded text unchanged.
        Assert.Equal(json, pois.GetGeoJson(null, null, settings));
        // Shop keeps book and fashion in list order and drops the pizza. Adding Books leaves only
        // book.
        Assert.Equal(new[] { book.uid.ToString(), fashion.uid.ToString() }, uids(pois.GetGeoJson(Obj(Shop), null, settings)));
        Assert.Equal(new[] { book.uid.ToString() }, uids(pois.GetGeoJson(Obj(Shop), Obj(Books), settings)));
    }

    [Fact]
    public void POIHelper_JoinsTheBlocksInOrderAndShowsDisplayUrlAsTheLinkText()
    {
        var poi = Obj(Guid.NewGuid(), "DESC", "<p>Tickets</p>", "URL", "https://example.org/info", "DISPLAY_URL", "example.org", "PHONE", "123", "EMAIL", "a@b.c",
            "OPENINGHOURS", @"[{""column1"":""Mo"",""column2"":""8-18""}]");

        // The expected block order is DESC, URL, PHONE, EMAIL, OPENINGHOURS. The href is URL while
        // the link text is DISPLAY_URL, and each hours row shows column1 in bold, then column2.
        Assert.Equal("<p>Tickets</p><br>"
            + "<br><strong>POI.URL</strong><br><a href='https://example.org/info' target='_blank'>example.org</a><br>"
            + "<br><strong>POI.PHONE</strong><br>123<br>"
            + "<br><strong>POI.EMAIL</strong><br>a@b.c<br>"
            + "<br><strong>POI.OPENINGHOURS</strong><br><strong>Mo</strong><br> 8-18<br>", POIHelper.GetAdditionalInfos(poi, AppLCID.en));

        // An empty description is left out, and the first block has no leading break.
        var phoneOnly = Obj(Guid.NewGuid(), "DESC", "<p><br></p>", "PHONE", "123");
        Assert.Equal("<strong>POI.PHONE</strong><br>123<br>", POIHelper.GetAdditionalInfos(phoneOnly, AppLCID.de));

        // The values are text, so an ampersand in a link or a label is encoded.
        var plain = Obj(Guid.NewGuid(), "URL", "https://example.org/?a=1&b=2", "OPENINGHOURS", @"[{""column1"":""Mo & Tu"",""column2"":""8-18""}]");
        // Without DISPLAY_URL, the URL itself is the expected link text.
        Assert.Equal("<strong>POI.URL</strong><br><a href='https://example.org/?a=1&amp;b=2' target='_blank'>https://example.org/?a=1&amp;b=2</a><br>"
            + "<br><strong>POI.OPENINGHOURS</strong><br><strong>Mo &amp; Tu</strong><br> 8-18<br>", POIHelper.GetAdditionalInfos(plain, AppLCID.en));
    }

    [Fact]
    public void AppStrings_FallBackToTheKey()
    {
        // AppStrings is static, so this entry stays for the rest of the run. The test expects NAME
        // to be the key and VALUE the text.
        AppStrings.Put(AppLCID.de, new List<GeoObj> { Obj(Guid.NewGuid(), "NAME", "TEST.KEY", "VALUE", "Wert") });

        Assert.Equal("Wert", AppStrings.Get("TEST.KEY", AppLCID.de));
        Assert.Equal("TEST.MISSING", AppStrings.Get("TEST.MISSING", AppLCID.de));
    }

    [Fact]
    public void GeoObj_GettersReadTheirFormatsAndFallBack()
    {
        // The date has no Kind, and DateTime equality compares ticks only, so this holds whatever
        // Kind GetUtcDT returns.
        var ticks = new DateTime(2026, 1, 2, 3, 4, 5).Ticks;
        // F uses a decimal comma yet must read as 1.5. X is not an integer, so GetInt falls back
        // to its default. E is empty, so Get returns its default.
        var obj = Obj(Guid.NewGuid(), "F", "1,5", "B", "True", "N", "yes", "T", ticks.ToString(), "I", "12", "X", "1.5", "E", "");

        Assert.Equal(1.5f, obj.GetFloat("F"));
        Assert.Equal(1.5, obj.GetDouble("F"));
        Assert.True(obj.GetBool("B"));
        Assert.True(obj.GetBool("N", true));
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), obj.GetUtcDT("T"));
        Assert.Equal(12, obj.GetInt("I"));
        Assert.Equal(7, obj.GetInt("X", 7));
        Assert.False(obj.HasInt("X"));
        Assert.Equal("d", obj.Get("E", "d"));
        Assert.False(obj.Has("MISSING"));
        Assert.Equal(3f, obj.GetFloat("MISSING", 3));
        Assert.Equal(DateTime.MinValue, obj.GetUtcDT("MISSING"));
        // Text that is not a Guid must give Guid.Empty rather than throw.
        Assert.Equal(Guid.Empty, obj.GetUID("F"));
        Assert.Null(obj.GetCoord("MISSING"));
    }

    [Fact]
    public async Task DelayedCallHelper_FiresOnceWithTheLastValue()
    {
        var helper = new InputHelper(100);
        var fired = new List<string>();
        helper.OnChanged += v => { fired.Add(v); return Task.CompletedTask; };

        // Three inputs arrive back to back, and after 600 ms the test expects exactly one
        // OnChanged call, carrying the last input.
        helper.PushInput("b");
        helper.PushInput("bo");
        helper.PushInput("boo");
        await Task.Delay(600);

        Assert.Equal(new[] { "boo" }, fired);
    }
}
