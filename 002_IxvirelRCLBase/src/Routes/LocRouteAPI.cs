/*
 * Calls the routes web service with an API key. CalcAsync requests a route between two positions
 * and wraps it in a LocRouteCalcResult. GetInstructionsAsync fetches the instruction for a
 * position on an existing route, identified by its uid. Both methods catch every exception, so
 * callers check State or a null result instead of handling HTTP or JSON errors.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.Routes.Instructions;
using Newtonsoft.Json;
using System.Globalization;
using System.Net.Http;

namespace Ixvirel.RCL.Base.Routes
{
    public class LocRouteAPI
    {
        public string APIKey { get; set; }

        public LocRouteAPI(string apiKey)
        {
            this.APIKey = apiKey;
        }

        /// <summary>
        /// Uses the invariant culture, so 48.5 is written with a dot and a plain minus sign.
        /// </summary>
        private string ToString(double val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }

        public async Task<LocRouteCalcResult> CalcAsync(HttpClient httpClient, OnlinePos from, OnlinePos to, string lcid, string context)
        {
            try
            {
                // Everything is written with the invariant culture, the lcid is upper-cased and
                // the context escaped before it is sent.
                string url = string.Format(CultureInfo.InvariantCulture, "https://routes.webservices.ixvirel.com/API/Calc?apikey={0}&startlat={1}&startlon={2}&startlevel={3}&endlat={4}&endlon={5}&endlevel={6}&lcid={7}&context={8}", APIKey, ToString(from.Latitude), ToString(from.Longitude), from.Level, ToString(to.Latitude), ToString(to.Longitude), to.Level, lcid.ToUpperInvariant(), Uri.EscapeDataString(context));
                // A non-success status code throws from GetStringAsync and malformed JSON throws
                // in the LocRoute constructor; both end in the catch below, which returns Failed.
                return new LocRouteCalcResult(new LocRoute(await httpClient.GetStringAsync(url)));
            }
            catch (Exception)
            {
                return new LocRouteCalcResult(LocRouteCalcResultState.Failed);
            }
        }

        public async Task<InstructionsModel?> GetInstructionsAsync(HttpClient httpClient, string routeUID, OnlinePos coord)
        {
            try
            {
                string latitude = coord.Latitude.ToString(CultureInfo.InvariantCulture);
                string longitude = coord.Longitude.ToString(CultureInfo.InvariantCulture);
                // Each part uses the invariant culture, so a culture with a decimal comma cannot
                // turn 48.5 into 48,5 in the query.
                string level = coord.Level.ToString(CultureInfo.InvariantCulture);
                string url = $"https://routes.webservices.ixvirel.com/API/Instructions?routeUID={routeUID}&lat={latitude}&lon={longitude}&level={level}";
                // Returns null when the request or the parsing fails, and also when the body is
                // the JSON literal null.
                return JsonConvert.DeserializeObject<InstructionsModel>(await httpClient.GetStringAsync(url));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class LocRouteCalcResult
    {
        public LocRoute? Route { get; set; }
        public LocRouteCalcResultState State { get; set; }
        /// <summary>
        /// A result built from a route is always Success; the other constructor is for failure
        /// states and leaves Route null.
        /// </summary>
        public LocRouteCalcResult(LocRoute route)
        {
            this.Route = route;
            this.State = LocRouteCalcResultState.Success;
        }
        public LocRouteCalcResult(LocRouteCalcResultState state)
        {
            this.Route = null;
            this.State = state;
        }
    }
}
