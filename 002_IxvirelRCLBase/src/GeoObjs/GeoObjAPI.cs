/*
 * Fetches geo objects of one type from a JSON query endpoint built from the API key, locale id and
 * revision, then deserializes the response into GeoObj instances. The caller owns the HttpClient,
 * and a non-success response surfaces as an exception from GetStringAsync.
 */
namespace Ixvirel.RCL.Base.GeoObjs
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class GeoObjAPI
    {
        public string APIKey { get; set; }
        public string LCID { get; set; }
        public GeoObjAPI(string apiKey, string lcid)
        {
            this.APIKey = apiKey;
            this.LCID = lcid;
        }

        public async Task<List<GeoObj>> QueryAsync(HttpClient httpClient, string type, string revision, string[] properties = null)
        {
            var url = $"https://tiles.mapvendor.example/api/geoobj/json-query/{APIKey}/{LCID}/{revision}?type={type}";
            return JsonConvert.DeserializeObject<List<GeoObj>>(await httpClient.GetStringAsync(url));
        }
    }
}
