/*
 * Holds the GeoJSON POI layer for the map and filters it down to a chosen category. LoadAsync must
 * run first: it downloads the layer for a revision and keeps both the raw text and its parsed
 * Root. GetGeoJson returns the raw text when no category is chosen. Otherwise it keeps only
 * features whose uid belongs to a matching POI and serializes that subset.
 */
using Ixvirel.RCL.Base.GeoObjs;
using Newtonsoft.Json;
using Microsoft.JSInterop;
using Ixvirel.RCL.Base.Web;
using System.Net.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Data
{
    public class POIs
    {
        /// <summary>
        /// The raw download, returned as it is when no category is chosen.
        /// </summary>
        private string rootJson = "";

        public async Task LoadAsync(HttpClient httpClient, string rev)
        {
            string url = "https://tiles.example/api/geojson/pois/YOUR_API_KEY/" + rev + "?filter=&env=Production";
            rootJson = await httpClient.GetStringAsync(url);
            root = JsonConvert.DeserializeObject<Root>(rootJson);
        }

        private Root root;

        public class Properties
        {
            public int level { get; set; }
            public int zoom { get; set; }
            public string icon { get; set; }
            public string uid { get; set; }
            [JsonProperty("icon-name")]
            public string IconName { get; set; }
            public string title { get; set; }
            [JsonProperty("title-de")]
            public string title_de { get; set; }
        }

        public class Geometry
        {
            public string type { get; set; }
            public List<double> coordinates { get; set; }
        }

        public class Feature
        {
            public Properties properties { get; set; }
            public string type { get; set; }
            public Geometry geometry { get; set; }
        }

        public class Root
        {
            public string type { get; set; }
            public List<Feature> features { get; set; }
        }

        public string GetGeoJson(GeoObj selectedCategory, GeoObj selectedSubCategory, UserSettings userSettings)
        {
            if (selectedCategory == null) return rootJson;

            var pois = userSettings.POIs.Where(p => !string.IsNullOrEmpty(p.Get("NAME", ""))).ToList();
            // The match is a case-insensitive substring test on the uid text, so a CATEGORY that
            // holds several uids matches any one of them.
            pois = pois.Where(p => p.Get("CATEGORY", "").Contains(selectedCategory.uid.ToString(), StringComparison.CurrentCultureIgnoreCase)).ToList();

            if (selectedSubCategory != null)
            {
                // Subcategories are matched the same way, by a lowercased substring test.
                pois = pois.Where(p => p.Get("SUBCATEGORIES", "").ToLower().Contains(selectedSubCategory.uid.ToString().ToLower())).ToList();
            }

            HashSet<Guid> validUIDs = new HashSet<Guid>(pois.Select(n => n.uid));

            // Guid.Parse throws if a feature's uid is not a GUID; the features keep their order
            // from the downloaded layer.
            Root r = new Root() { type = root.type, features = root.features.Where(n => validUIDs.Contains(Guid.Parse(n.properties.uid))).ToList() };
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            // Properties left null after parsing, such as a missing title-de, are left out of the
            // output.
            return JsonConvert.SerializeObject(r, settings);
        }
    }
}
