/*
 * Holds app-wide settings in a static Instance: the API key, the loaded locations, the
 * per-language category and subcategory lists, and the LCID that the location query uses.
 * DataLoader fills it and sets IsLoaded only after every load step has finished.
 */
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Web;
using System.Collections.Generic;

namespace Ixvirel.Renlania.Map.Data
{
    public class Config
    {
        public static Config Instance { get; set; } = new Config();
        public bool IsLoaded { get; set; }
        public string APIKey { get; set; } = "";
        public List<GeoObj> Locations { get; set; }
        public SortedList<AppLCID, List<GeoObj>> CategoriesByLCID { get; set; } = new SortedList<AppLCID, List<GeoObj>>();
        public SortedList<AppLCID, List<GeoObj>> SubCategoriesByLCID { get; set; } = new SortedList<AppLCID, List<GeoObj>>();
        public string LCID { get; set; } = "en";

        public string RouteContext_Normal { get; set; } = "";
        public string RouteContext_Access { get; set; } = "";
        public int TimezoneOffset { get; set; }
    }
}
