/*
 * Draws a route through three map layers: lines, filled polygons and icon symbols. All three
 * receive the same route GeoJSON and are told apart by filters on level, geometry type, style and
 * step. InitAsync adds the layers with filters built from the current level and Step, then fetches
 * an icon set over HTTP and asks the view to load it. The route data is pushed only when the view
 * reports that the "route" icons have loaded. ReloadDataAsync rebuilds the filters, so a change of
 * Step or level shows only after it runs.
 */
using Ixvirel.RCL.Base.Routes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Ixvirel.RCL.Base.Map.Layers
{
    public class LocRouteLayer : MapLayer
    {
        private LocRoute route;
        private HttpClient httpClient;
        public LocRoute Route { get => route; set => route = value; }
        public int Step { get; set; }

        public LocRouteLayer(MapView mapView, HttpClient httpClient, LocRoute route) : base(mapView)
        {
            Route = route;
            this.httpClient = httpClient;
        }

        private async Task AddIconsAsync()
        {
            MapOptions options = MapView.MapOptions;
            // The handler is attached before the load request, so it is in place when the
            // completion callback for "route" arrives.
            MapView.Events.IconsLoaded += Events_IconsLoaded;
            string url = "https://tiles.maptiles.example/api/geojson/route-icons/{apiKey}/{revision}";
            // The placeholders are filled with the API key from the map options and a fixed
            // revision of 1.
            url = url.Replace("{apiKey}", options.apiKey);
            url = url.Replace("{revision}", "1");
            // The response must be a flat JSON object with string values; each key/value pair
            // becomes one MapIcon.
            Dictionary<string, string> response = JsonConvert.DeserializeObject<Dictionary<string, string>>(await httpClient.GetStringAsync(url));
            List<MapIcon> icons = new List<MapIcon>();
            foreach (var i in response)
            {
                icons.Add(new MapIcon(i.Key, i.Value));
            }
            await MapView.LoadIconsAsync(icons.ToArray(), "route");
        }

        private async Task Events_IconsLoaded(string iconsID)
        {
            if (!iconsID.Equals("route"))
            {
                return;
            }
            await ApplyRouteAsync(Route);
        }

        private async Task InitLayersAsync()
        {
            // Shows LineStrings on the current level that either have style "route", which ignores
            // the step, or a step equal to Step; with level 2 and Step 3, the numbers 2 and 3 go
            // into the filter. The source starts with null data and is filled by ApplyRouteAsync.
            string json = @"{""id"":""route-lines"",""type"":""line"",""source"":{""type"":""geojson"",""data"":null},""layout"":{""line-join"":""round"",""line-cap"":""round""},""paint"":{""line-color"":[""get"", ""color""],""line-width"":[""get"", ""width""]},""filter"":[""all"", [""=="",""level"",{level}],[""=="",""$type"",""LineString""],[""any"", [""=="",""style"",""route""],[""=="",""step"",{step}]]]}";
            json = json.Replace("{level}", MapView.GetLevel().ToString());
            json = json.Replace("{step}", Step.ToString());
            await MapView.AddLayerAsync(json);

            json = @"{""id"":""route-polygons"",""type"":""fill"",""source"":{""type"":""geojson"",""data"":null},""layout"":{},""paint"":{""fill-color"":[""get"", ""color""],""fill-opacity"":1.0},""filter"":[""all"", [""=="",""level"",{level}],[""=="",""$type"",""Polygon""], [""=="",""step"",{step}]]}";
            json = json.Replace("{level}", MapView.GetLevel().ToString());
            json = json.Replace("{step}", Step.ToString());
            await MapView.AddLayerAsync(json);

            // Only {level} is replaced, so "{icon}" stays as a style token that the map fills per
            // feature from its icon property; POIs are filtered by level alone.
            json = @"{""id"":""route-pois"",""type"":""symbol"",""source"":{""type"":""geojson"",""data"":null},""layout"":{""icon-image"":""{icon}"",""icon-size"":0.4},""filter"":[""=="",""level"",{level}]}";
            json = json.Replace("{level}", MapView.GetLevel().ToString());
            await MapView.AddLayerAsync(json);
        }

        public async Task ApplyRouteAsync(LocRoute route)
        {
            Route = route;
            // Each source gets the full route GeoJSON, and the layer filters pick their part. A
            // null route, null Data or Data that is not Valid clears all three. Route is stored in
            // either case.
            if (route != null && route.Data != null && route.Data.Valid)
            {
                    await MapView.SetGeoJsonDataAsync("route-lines", Route.GetGeoJson());
                    await MapView.SetGeoJsonDataAsync("route-polygons", Route.GetGeoJson());
                    await MapView.SetGeoJsonDataAsync("route-pois", Route.GetGeoJson());
            }
            else
            {
                    await MapView.SetGeoJsonDataAsync("route-lines", JsonConvert.SerializeObject(LayerUtils.EmptyGeoJson()));
                    await MapView.SetGeoJsonDataAsync("route-polygons", JsonConvert.SerializeObject(LayerUtils.EmptyGeoJson()));
                    await MapView.SetGeoJsonDataAsync("route-pois", JsonConvert.SerializeObject(LayerUtils.EmptyGeoJson()));
            }
        }

        public override async Task<MapLayer> InitAsync()
        {
            // The layers are added and awaited before the icon request, so the route push that the
            // icons-loaded event triggers comes after them.
            await InitLayersAsync();
            await AddIconsAsync();
            return await base.InitAsync();
        }

        public override async Task<bool> ReloadDataAsync()
        {
            // These filters must match the ones in InitLayersAsync; here they are rebuilt from the
            // current level and Step.
            string filter = "[\"all\", [\"==\",\"level\",{level}],[\"==\",\"$type\",\"LineString\"],[\"any\", [\"==\",\"style\",\"route\"],[\"==\",\"step\",{step}]]]";
            filter = filter.Replace("{level}", this.MapView.GetLevel().ToString());
            filter = filter.Replace("{step}", Step.ToString());
            await MapView.SetFilterAsync("route-lines", filter);

            filter = "[\"all\", [\"==\",\"level\",{level}],[\"==\",\"$type\",\"Polygon\"], [\"==\",\"step\",{step}]]";
            filter = filter.Replace("{level}", this.MapView.GetLevel().ToString());
            filter = filter.Replace("{step}", Step.ToString());
            await MapView.SetFilterAsync("route-polygons", filter);

            filter = "[\"==\",\"level\",{level}]";
            filter = filter.Replace("{level}", this.MapView.GetLevel().ToString());
            await MapView.SetFilterAsync("route-pois", filter);
            return await base.ReloadDataAsync();
        }
    }
}
