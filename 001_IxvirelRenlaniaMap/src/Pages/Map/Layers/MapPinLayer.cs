/*
 * Draws up to two pins on the map, one for a selected coordinate and one for the user's location,
 * as a GeoJSON source behind the symbol layer "set-coord". InitAsync adds the layer with no data
 * and then loads the pin icon. When the map reports that the "mappin" icon set is loaded, the data
 * is rebuilt. Each reload emits a FeatureCollection holding only the pins whose level equals the
 * map's current level, so callers reload after a level or coordinate change.
 */
using Ixvirel.RCL.Base.Map;
using Ixvirel.RCL.Base.Map.Layers;
using Ixvirel.NET.OnlineDB;

using System;
using System.Collections.Generic;

namespace Ixvirel.Renlania.Map.Pages.Map.Layers
{
    public class MapPinLayer : MapLayer
    {
        public OnlinePos? Coord { get; set; }
        public OnlinePos? MyLocation { get; set; }

        public MapPinLayer(MapView mapView, OnlinePos? myLocation, OnlinePos? coord) : base(mapView)
        {
            Coord = coord;
            MyLocation = myLocation;
        }

        private async System.Threading.Tasks.Task AddIconsAsync()
        {
            // Subscribed before loading, so a loaded notification raised during the load call is
            // not missed.
            MapView.Events.IconsLoaded += Events_IconsLoaded;
            await MapView.LoadIconsAsync(new[]
            {
                new MapIcon("dot", "icons/map_pin.png")
            }, "mappin");
        }

        private async System.Threading.Tasks.Task Events_IconsLoaded(string iconsID)
        {
            // Icon sets loaded by other layers raise the same event and are ignored here.
            if (!iconsID.Equals("mappin")) return;
            await ReloadDataAsync();
        }

        public override async System.Threading.Tasks.Task<MapLayer> InitAsync()
        {
            // "icon-image": "{icon}" takes each feature's icon property, so "dot" selects the icon
            // loaded under that name. Overlap and placement are ignored so other symbols never
            // hide the pins.
            await MapView.AddLayerAsync("{\"id\":\"set-coord\",\"type\":\"symbol\",\"source\":{\"type\":\"geojson\",\"data\":null},\"layout\":{\"icon-image\":\"{icon}\",\"icon-size\":0.15,\"icon-offset\":[0, -132],\"icon-allow-overlap\":true,\"icon-ignore-placement\":true,\"text-offset\":[0, 0]}}", "");
            await AddIconsAsync();

            return await base.InitAsync();
        }

        /// <summary>
        /// GeoJSON puts longitude first: latitude 47.1 and longitude 9.5 become [9.5, 47.1].
        /// </summary>
        private List<object> ToDouble(OnlinePos coord)
        {
            var result = new List<object>();
            result.Add(coord.Longitude);
            result.Add(coord.Latitude);
            return result;
        }

        public override async System.Threading.Tasks.Task<bool> ReloadDataAsync()
        {
            GeoJsonResult doc = new GeoJsonResult();
            doc.type = "FeatureCollection";
            // An empty feature list clears both pins from the map.
            doc.features = new List<Feature>();

            if (Coord != null && Coord.Level == MapView.GetLevel())
            {
                Feature pin = new Feature();
                pin.type = "Feature";
                pin.properties = new Dictionary<string, object>();
                pin.properties["title"] = "COORD";
                pin.properties["icon"] = "dot";
                pin.properties["uid"] = "coord";
                pin.geometry = new Geometry();
                pin.geometry.type = "Point";
                pin.geometry.coordinates = ToDouble(Coord);
                doc.features.Add(pin);
            }

            // Uses the same title, icon and uid as the coordinate pin, so the two pins look alike.
            if (MyLocation != null && MyLocation.Level == MapView.GetLevel())
            {
                Feature pin = new Feature();
                pin.type = "Feature";
                pin.properties = new Dictionary<string, object>();
                pin.properties["title"] = "COORD";
                pin.properties["icon"] = "dot";
                pin.properties["uid"] = "coord";
                pin.geometry = new Geometry();
                pin.geometry.type = "Point";
                pin.geometry.coordinates = ToDouble(MyLocation);
                doc.features.Add(pin);
            }

            // Newtonsoft keeps the lowercase property names, which are the GeoJSON member names.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(doc);

            await MapView.SetGeoJsonDataAsync("set-coord", json);

            return await base.ReloadDataAsync();
        }

        // GeoJSON specification: https://geojson.org/geojson-spec.html
        public class Geometry
        {
            public string type { get; set; }
            public List<object> coordinates { get; set; }
        }

        /// <summary>
        /// The properties keys feed the layer layout, e.g. "icon" for icon-image.
        /// </summary>
        public class Feature
        {
            public Dictionary<string, object> properties { get; set; }
            public string type { get; set; }
            public Geometry geometry { get; set; }
        }

        public class GeoJsonResult
        {
            public string type { get; set; }
            public List<Feature> features { get; set; }
        }
    }
}
