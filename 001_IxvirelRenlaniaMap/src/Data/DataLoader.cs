/*
 * Loads all map data at startup into the shared Config, Location and AppStrings state. InitAsync
 * must run first, because it puts the API key on Config and Location and initialises the server
 * revision that LoadDataAsync then passes to every query. LoadDataAsync fetches locations, way
 * contexts, per-language categories, subcategories, localized strings and POIs, then the location
 * info and the GeoJSON POI layer. Config.IsLoaded is set only when every step has finished; any
 * exception ends loading early and leaves it false.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Web;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Data
{
    public class DataLoader
    {
        /// <summary>
        /// Holds the revision read at the start of LoadDataAsync and passed to every query and
        /// download after it.
        /// </summary>
        static string globalRevision = "";
        private static async Task SetStartUpParamsAsync()
        {
            var config = Config.Instance;
            var location = Location.Instance;
            config.APIKey = "YOUR_API_KEY";
            location.APIKey = "YOUR_API_KEY";
        }

        /// <summary>
        /// Builds the key that POIs are sorted by: the text is lowercased and German umlauts and ß
        /// are spelled out, so "Ärzte" becomes "aerzte" and sorts among the a's.
        /// </summary>
        private static string GetSortString(string val)
        {
            val = val.ToLower();
            val = val.Replace("ä", "ae");
            val = val.Replace("ö", "oe");
            val = val.Replace("ü", "ue");
            val = val.Replace("ß", "ss");
            return val;
        }

        /// <summary>
        /// Shifts a level by two: level 0 gives "2", level 1 gives "3", and level -3 gives "01"
        /// through the special case.
        /// </summary>
        private static string ToLevelName(int level)
        {
            level += 2;
            if (level == -1) return "01";
            return level.ToString();
        }

        /// <summary>
        /// Derives display fields for each POI: BUILDING.NAME from AREA (areas not listed leave it
        /// unset), LEVEL.NAME from the level in COORD or "-" when COORD is empty, and "-" for an
        /// empty AREA. The AREA default is written last, so it never reaches the building cases.
        /// </summary>
        private static void ApplyPOIProperties(List<GeoObj> pois)
        {
            foreach (var poi in pois)
            {
                switch (poi.Get("AREA", ""))
                {
                    case "A":
                    case "B":
                    case "C":
                    case "Z":
                        poi.Set("BUILDING.NAME", "T1");
                        break;
                    case "D":
                    case "E":
                        poi.Set("BUILDING.NAME", "T2");
                        break;
                    case "FAC":
                        poi.Set("BUILDING.NAME", "FAC");
                        break;
                }

                if(!string.IsNullOrEmpty(poi.Get("COORD", "")))
                {
                    var onlinepos = new OnlinePos(poi.Get("COORD", ""));
                    poi.Set("LEVEL.NAME", ToLevelName(onlinepos.Level));
                }
                else
                {
                    poi.Set("LEVEL.NAME", "-");
                }

                if (string.IsNullOrEmpty(poi.Get("AREA", ""))) poi.Set("AREA", "-");
            }
        }

        public static async Task InitAsync(HttpClient httpClient, GlobalRevisionServerSide GlobalRevisionServerSide)
        {
            await SetStartUpParamsAsync();

            await GlobalRevisionServerSide.InitRevisionAsync(Config.Instance.APIKey, "");
        }

        public static async Task LoadDataAsync(HttpClient httpClient, GlobalRevisionServerSide GlobalRevisionServerSide)
        {

            try
            {
                var config = Config.Instance;
                var location = Location.Instance;

                globalRevision = GlobalRevisionServerSide.Revision;

                var api = new GeoObjAPI(config.APIKey, Config.Instance.LCID);
                config.Locations = await api.QueryAsync(httpClient, "APP_LOCATION", globalRevision);

                location.WayContexts = await api.QueryAsync(httpClient, "FRAWAYCONTEXT", globalRevision);

                foreach (AppLCID lcid in Enum.GetValues(typeof(AppLCID)))
                {
                    // Each language needs its own GeoObjAPI because the language is given to the
                    // constructor; both lists are sorted by NAME with culture-aware string
                    // comparison.
                    var categories = await new GeoObjAPI(config.APIKey, lcid.ToString()).QueryAsync(httpClient, "APP_CATEGORY", globalRevision);
                    categories.Sort((a, b) => { return a.Get("NAME", "").CompareTo(b.Get("NAME", "")); });
                    config.CategoriesByLCID[lcid] = categories;

                    var subCategories = await new GeoObjAPI(config.APIKey, lcid.ToString()).QueryAsync(httpClient, "APP_SUBCATEGORY", globalRevision);
                    subCategories.Sort((a, b) => { return a.Get("NAME", "").CompareTo(b.Get("NAME", "")); });
                    config.SubCategoriesByLCID[lcid] = subCategories;
                }

                var deStrings = await new GeoObjAPI(config.APIKey, "de").QueryAsync(httpClient, "MEPLAN_LOCALIZATION", globalRevision);
                AppStrings.Put(AppLCID.de, deStrings);

                var enStrings = await new GeoObjAPI(config.APIKey, "en").QueryAsync(httpClient, "MEPLAN_LOCALIZATION", globalRevision);
                AppStrings.Put(AppLCID.en, enStrings);

                foreach (AppLCID lcid in Enum.GetValues(typeof(AppLCID)))
                {
                    var pois = await new GeoObjAPI(config.APIKey, lcid.ToString()).QueryAsync(httpClient, "APP_POI", globalRevision);
                    // SORTNAME has to be set before the sort on the next line reads it.
                    pois.ForEach(a => a.Set("SORTNAME", GetSortString(a.Get("NAME", ""))));
                    pois.Sort((a, b) => { return a.Get("SORTNAME", "").CompareTo(b.Get("SORTNAME", "")); });
                    ApplyPOIProperties(pois);
                    location.POIsByLCID[lcid] = pois;
                }

                // First throws on an empty location list, and int.Parse throws on a missing or
                // non-numeric LOCATIONID; either one ends loading through the catch.
                var firstLocation = config.Locations.First();
                location.LocationID = int.Parse(firstLocation.Get("LOCATIONID", ""));
                location.Picture = firstLocation.Get("IMAGE", "");
                location.Title = firstLocation.Get("NAME", "");
                // Location.IsLoaded is set before the location info and the POI layer load, so it
                // can be true while Config.IsLoaded stays false.
                location.IsLoaded = true;

                var locationInfo = await Location.LocationInfo.LoadAsync(httpClient, location.APIKey, globalRevision, CacheMethode.PreferCache);
                // Without a centre the default Coord is kept, while Levels is always replaced.
                if(!string.IsNullOrEmpty(locationInfo.centre)) location.Coord = new OnlinePos(locationInfo.centre);
                location.Levels = locationInfo.levels;

                location.POIs = new POIs();
                await location.POIs.LoadAsync(httpClient, globalRevision);

                config.IsLoaded = true;
            }
            catch (System.Exception)
            {
            }
        }
    }
}
