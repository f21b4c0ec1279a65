/*
 * Turns a list of weighted points into GeoJSON for the map view's current level and pushes it to
 * two map sources. InitAsync adds two layer definitions read from embedded resources and sends the
 * first collection. It then subscribes to the view's LevelChanged event, so the collection is
 * rebuilt whenever the level changes. ApplyPoints replaces the stored list and starts the same
 * rebuild, which reads the shared points field and keeps only points whose level matches the
 * view's level at that moment.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.GeoJson;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Ixvirel.RCL.Base.Map.Layers
{
    public class HeatmapLayer : MapLayer
    {
        /// <summary>
        /// After ApplyPoints this is the caller's list itself, not a copy, so later changes to that
        /// list show up in the next rebuild.
        /// </summary>
        List<HeatmapPoint> points = new List<HeatmapPoint>();

        public HeatmapLayer(MapView mapView) : base(mapView)
        {
        }

        private string GetEmbeddedResource(string fileName)
        {
            Assembly _assembly = this.GetType().Assembly;
            // The name is a fixed namespace prefix plus the file name; if no resource matches,
            // GetManifestResourceStream returns null and the StreamReader constructor throws.
            string resourcePath = "Ixvirel.Blazor.Apps.BaseAppLib.Map.Layers." + fileName;
            using (Stream stream = _assembly.GetManifestResourceStream(resourcePath))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public void ApplyPoints(List<HeatmapPoint> source)
        {
            points = source;
            ApplyGeoJsonAsync();
        }

        private async Task ApplyGeoJsonAsync()
        {
            int level = base.MapView.GetLevel();
            GeoJsonResult geoJson = new GeoJsonResult();
            geoJson.type = "FeatureCollection";
            geoJson.features = new List<Feature>();
            foreach(var point in points)
            {
                if(point.Coord.Level != level)
                {
                    continue;
                }
                // Quality becomes a percentage, truncated toward zero and clamped to 0..100: 0.734
                // gives 73, 1.5 gives 150 and then 100, -0.2 gives 0, and the default 1 gives 100.
                int quality = (int)(point.Quality * 100);
                if(quality < 0)
                {
                    quality = 0;
                }
                if(quality > 100)
                {
                    quality = 100;
                }
                Feature f = new Feature();
                f.type = "Feature";
                f.properties = new Dictionary<string, object>();
                f.properties["dbh"] = quality;
                f.geometry = new Geometry();
                f.geometry.type = "Point";
                f.geometry.coordinates = new List<object>();
                // GeoJSON positions list longitude first, then latitude.
                f.geometry.coordinates.Add(point.Coord.Longitude);
                f.geometry.coordinates.Add(point.Coord.Latitude);
                geoJson.features.Add(f);
            }

            List<MapGeoJsonData> data = new List<MapGeoJsonData>();
            // Both sources get the same string. The view skips any source whose string is
            // unchanged since its last successful send, so a rebuild with the same points and
            // level makes no script call.
            data.Add(new MapGeoJsonData("heatmap-map", JsonConvert.SerializeObject(geoJson)));
            data.Add(new MapGeoJsonData("heatmap-dots", JsonConvert.SerializeObject(geoJson)));
            await base.MapView.SetGeoJsonDataAsync(data);
        }

        public override async Task<MapLayer> InitAsync()
        {
            await base.MapView.AddLayerAsync(GetEmbeddedResource("HeatmapLayer.json"));
            await base.MapView.AddLayerAsync(GetEmbeddedResource("HeatmapPointLayer.json"));
            await ApplyGeoJsonAsync();
            base.MapView.Events.LevelChanged += Events_LevelChanged;
            return await base.InitAsync();
        }

        private async Task Events_LevelChanged(int level)
        {
            ApplyGeoJsonAsync();
            await Task.CompletedTask;
        }

        public class HeatmapPoint
        {
            public OnlinePos Coord { get; set; }
            public float Quality { get; set; } = 1;
        }
    }

}
