/*
 * Holds the shared state of the current map site in a static Instance: API key, centre coordinate,
 * id, title, picture, per-language POI lists, floor levels and the GeoJSON POI layer, most of
 * which DataLoader fills in. LocationInfo is the JSON shape of the location-info service, and its
 * LoadAsync fetches that JSON for an API key and revision.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Web;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Data
{
    public class Location
    {
        public static Location Instance { get; set; } = new Location();

        public POIs POIs { get; set; }

        public string APIKey { get; set; } = "";
        /// <summary>
        /// These defaults stay in place until DataLoader overwrites them; Coord is replaced only
        /// when the service returns a centre.
        /// </summary>
        public OnlinePos Coord { get; set; } = new OnlinePos(47.377890908986224, 8.540231287479402, 0);
        public int LocationID { get; set; } = 101997;
        public string Title { get; set; } = "-";
        public SortedList<AppLCID, List<GeoObj>> POIsByLCID { get; set; } = new SortedList<AppLCID, List<GeoObj>>();
        public List<Level> Levels { get; set; } = new List<Level>();

        public List<GeoObj> WayContexts { get; set; }
        public string Picture { get; set; } = "";

        public bool IsLoaded { get; set; }

        public class Level
        {
            public string name { get; set; }
            public int id { get; set; }
        }

        public class LocationInfo
        {
            public string name { get; set; }
            public string locationid { get; set; }
            public string backgroundprovider { get; set; }
            public string centre { get; set; }
            public List<Level> levels { get; set; }

            public static async Task<LocationInfo> LoadAsync(HttpClient client, string apiKey, string revision, CacheMethode cacheMethode)
            {
                string url = $"https://tiles.example/api/geojson/location-info/{ apiKey }/{ revision }";

                // The cache method is passed by the caller; LoadDataAsync prefers the cache.
                var response = await DownloadClient.GetStringAsync(client, url, cacheMethode);
                // Properties are matched to JSON keys by name, so renaming one stops it being
                // filled.
                return JsonConvert.DeserializeObject<LocationInfo>(response);
            }
        }
    }
}
