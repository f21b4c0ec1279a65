/*
 * Per-user data: POI, category and subcategory lists plus language; POIs.GetGeoJson filters
 * against the POI list.
 */
using Ixvirel.RCL.Base.GeoObjs;
using System.Collections.Generic;

namespace Ixvirel.Renlania.Map.Data
{
    public class UserSettings
    {
        public List<GeoObj> POIs { get; set; }
        public List<GeoObj> Categories { get; set; }
        public List<GeoObj> SubCategories { get; set; }

        public AppLCID UserLanguage;
    }
}
