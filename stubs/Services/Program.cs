// Stand-in for the location's data, route and transport services, for running and testing the app
// here. It answers every host by path alone, on https://127.0.0.1:8443 with a self-signed
// certificate that it makes at start, and computes each answer from the request and ./data.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.Routes.Route;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
JToken Read(string file) => JToken.Parse(File.ReadAllText(Path.Combine(dataDir, file)));
var geoObjs = (JArray)Read("geoobjs.json");
var location = (JObject)Read("location.json");
var odb = (JObject)Read("odb.json");
var timetable = (JArray)Read("timetable.json");
var service = (JObject)Read("service.json");
string revision = (string)service["revision"];
var routes = new ConcurrentDictionary<string, (RouteResult Route, string Lcid)>();

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("https://127.0.0.1:8443");
builder.WebHost.ConfigureKestrel(o => o.ConfigureHttpsDefaults(h => h.ServerCertificate = SelfSignedCertificate()));
builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
var app = builder.Build();
app.UseCors();

IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

// A GeoObj in one language: the shared props with that language's props laid over them.
JObject InLanguage(JToken obj, string lcid)
{
    var props = (JObject)obj["props"].DeepClone();
    if (obj[lcid.ToLowerInvariant()] is JObject own)
        props.Merge(own);
    return new JObject { ["uid"] = obj["uid"], ["type"] = obj["type"], ["props"] = props };
}

IEnumerable<JToken> OfType(string type) => geoObjs.Where(o => string.Equals((string)o["type"], type, StringComparison.OrdinalIgnoreCase));

JObject LocationInfo(bool withBuildings)
{
    var info = (JObject)location.DeepClone();
    if (!withBuildings)
        info.Remove("buildings");
    return info;
}

app.MapGet("/api/geojson/revision/{apiKey}", (string apiKey) => Results.Text(revision));

app.MapGet("/api/geoobj/json-query/{apiKey}/{lcid}/{revision}", (string lcid, string type) =>
    Json(OfType(type).Select(o => InLanguage(o, lcid))));

app.MapGet("/api/geojson/location-info/{apiKey}/{revision}", () => Json(LocationInfo(false)));
app.MapGet("/api/geojson/location-info-latest/{apiKey}", () => Json(LocationInfo(true)));

app.MapGet("/api/geojson/pois/{apiKey}/{revision}", () =>
{
    var features = OfType("APP_POI").Where(o => o["props"]["COORD"] != null).Select(o =>
    {
        var pos = new OnlinePos((string)o["props"]["COORD"]);
        return new
        {
            type = "Feature",
            geometry = new { type = "Point", coordinates = new[] { pos.Longitude, pos.Latitude } },
            properties = new Dictionary<string, object>
            {
                ["level"] = pos.Level,
                ["zoom"] = 17,
                ["icon"] = "poi",
                ["uid"] = (string)o["uid"],
                ["icon-name"] = (string)o["props"]["ICON"] ?? "",
                ["title"] = (string)InLanguage(o, "en")["props"]["NAME"],
                ["title-de"] = (string)InLanguage(o, "de")["props"]["NAME"],
            },
        };
    });
    return Json(new { type = "FeatureCollection", features });
});

app.MapGet("/api/geojson/route-icons/{apiKey}/{revision}", () => Json(service["routeIcons"]));

app.MapGet("/API/Calc", (double startlat, double startlon, int startlevel, double endlat, double endlon, int endlevel, string lcid, string context) =>
{
    var route = WalkingRoute.Calc(new OnlinePos(startlat, startlon, startlevel), new OnlinePos(endlat, endlon, endlevel), lcid, context);
    routes[route.UID] = (route, lcid);
    return Json(new[] { route });
});

app.MapGet("/API/Instructions", (string routeUID, double lat, double lon, int level) =>
    routes.TryGetValue(routeUID, out var r)
        ? Json(WalkingRoute.Instructions(r.Route, new OnlinePos(lat, lon, level), r.Lcid))
        : Results.NotFound());

app.MapGet("/ODB", (string type, string name) =>
{
    var records = odb.Properties().FirstOrDefault(p => p.Name.Equals(type, StringComparison.OrdinalIgnoreCase))?.Value as JObject;
    var record = records?.Properties().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    return record == null ? Results.NotFound() : Json(record.Value);
});

app.MapGet("/PublicTransport", (string stationID, string? track) =>
{
    var now = DateTime.Now;
    var departures = timetable
        .Where(t => (string)t["station"] == stationID && (string.IsNullOrEmpty(track) || (string)t["track"] == track))
        .SelectMany(t =>
        {
            // Departures run every "every" minutes, "at" minutes past each such slot.
            int every = (int)t["every"];
            int minutesOfDay = now.Hour * 60 + now.Minute;
            int next = (minutesOfDay - (int)t["at"]) / every * every + (int)t["at"];
            if (next <= minutesOfDay)
                next += every;
            return Enumerable.Range(0, 2).Select(i => (In: next + i * every - minutesOfDay, Entry: t));
        })
        .OrderBy(d => d.In)
        .Take(6)
        .Select(d => new
        {
            direction = (string)d.Entry["direction"],
            line = (string)d.Entry["line"],
            time = d.In + " min",
            delay = ((int)d.Entry["delay"]).ToString(),
            track = (string)d.Entry["track"],
        });
    return Json(departures);
});

app.Run();

static X509Certificate2 SelfSignedCertificate()
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName("localhost");
    names.AddIpAddress(IPAddress.Loopback);
    request.CertificateExtensions.Add(names.Build());
    using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
}
