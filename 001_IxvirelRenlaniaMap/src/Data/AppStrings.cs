/*
 * Keeps localized UI strings per language in a static table that is filled from GeoObjs, each one
 * giving NAME as the key and VALUE as the text, and a later duplicate NAME overwrites the earlier
 * one. Get falls back to the key itself when the language or the key is missing, so Get("POI.URL",
 * en) before loading returns "POI.URL".
 */
using System.Collections.Generic;
using Ixvirel.RCL.Base.GeoObjs;

namespace Ixvirel.Renlania.Map.Data
{
    public class AppStrings
    {
        private class Strings : SortedList<string, string>
        {

        }

        private static SortedList<AppLCID, Strings> stringsByLCID = new SortedList<AppLCID, Strings>();

        public static void Put(AppLCID lcid, List<GeoObj> source)
        {
            foreach (var obj in source) { Put(lcid, obj); }
        }

        public static void Put(AppLCID lcid, GeoObj obj)
        {
            if (!stringsByLCID.ContainsKey(lcid))
            {
                stringsByLCID[lcid] = new Strings();
            }
            var lang = stringsByLCID[lcid];

            var key = obj.Get("NAME", "");
            var val = obj.Get("VALUE", "");
            lang[key] = val;
        }

        public static string Get(string key, AppLCID lcid)
        {
            if (!stringsByLCID.ContainsKey(lcid)) return key;

            var lang = stringsByLCID[lcid];

            if (!lang.ContainsKey(key)) return key;

            return lang[key];
        }
    }
}
