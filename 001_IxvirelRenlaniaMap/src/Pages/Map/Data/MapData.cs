/*
 * Holds the map page's shared selection state (the chosen POI, the route start, whether a route is
 * shown or being navigated, and the current route result) and recalculates the route whenever one
 * of these changes is announced. Setting a property raises nothing. Callers set the value and then
 * call the matching Fire method. The constructor attaches a private handler to each of those
 * events, and that handler runs CalcRouteAsync. CalcRouteAsync calls the route API only when a
 * POI, a start and RouteDisplayed are all present, and it publishes the outcome through
 * SetRouteAsync and RouteChanged. HttpClient and LCID must be assigned before a calculation can
 * reach the API.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.Map;
using Ixvirel.RCL.Base.Routes;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Ixvirel.RCL.Base.GeoObjs;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class MapData
    {
        public event Func<Task> SelectedPOIChanged = null!;

        GeoObj? _SelectedPOI;
        public GeoObj? SelectedPOI
        {
            get { return _SelectedPOI; }
            set { _SelectedPOI = value; }
        }

        public event Func<Task> SelectedStartChanged = null!;

        GeoObj? _SelectedStart;
        public GeoObj? SelectedStart
        {
            get { return _SelectedStart; }
            set { _SelectedStart = value; }
        }

        public event Func<Task> RouteDisplayedChanged = null!;

        bool _RouteDisplayed = false;
        public bool RouteDisplayed
        {
            get { return _RouteDisplayed; }
            set { _RouteDisplayed = value; }
        }

        public event Func<Task> RouteNavigatingChanged = null!;

        bool _RouteNavigating = false;
        public bool RouteNavigating
        {
            get { return _RouteNavigating; }
            set { _RouteNavigating = value; }
        }

        public event Func<Task> RouteChanged = null!;

        LocRouteCalcResult? _Route;
        public LocRouteCalcResult? Route
        {
            get { return _Route; }
            set { _Route = value; }
        }

        public HttpClient HttpClient { get; set; } = null!;

        public MapView MapView { get; set; } = null!;

        public AppLCID LCID { get; set; }

        /// <summary>
        /// Each selection event gets a handler that recalculates the route, and components that
        /// subscribe later are added after it.
        /// </summary>
        public MapData()
        {
            SelectedPOIChanged += Data_SelectedPOIChanged;
            RouteDisplayedChanged += Data_RouteDisplayedChanged;
            SelectedStartChanged += Data_SelectedStartChanged;
            RouteNavigatingChanged += Data_RouteNavigatingChanged;
        }

        private async Task Data_SelectedPOIChanged()
        {
            await CalcRouteAsync();
        }
        private async Task Data_RouteDisplayedChanged()
        {
            await CalcRouteAsync();
        }

        private async Task Data_RouteNavigatingChanged()
        {
            await CalcRouteAsync();
        }

        private async Task Data_SelectedStartChanged()
        {
            await CalcRouteAsync();
        }

        /// <summary>
        /// Counts calculations started; each call keeps its own number so that an older, slower
        /// request can tell it has been superseded.
        /// </summary>
        int calcCount;

        /// <summary>
        /// Needs a POI, a start and RouteDisplayed. Any failure, including a COORD that will not
        /// parse, clears the route. Only the latest calculation sets the route.
        /// </summary>
        private async Task CalcRouteAsync()
        {
            // Example: a POI change starts call 1, then a start change starts call 2 before call
            // 1's request returns. When call 1 finishes, 1 != 2, so its result is dropped.
            int calc = ++calcCount;
            if (SelectedPOI == null || SelectedStart == null || !RouteDisplayed)
            {
                await SetRouteAsync(null);
                return;
            }

            try
            {
                OnlinePos start = new OnlinePos(SelectedStart.Get("COORD", ""));
                OnlinePos dest = new OnlinePos(SelectedPOI.Get("COORD", ""));
                string context = RouteContext.GetContext(start, dest);
                // LCID.ToString() sends the enum member name as the language, e.g. "de" for
                // AppLCID.de.
                LocRouteCalcResult result = await new LocRouteAPI(Location.Instance.APIKey).CalcAsync(HttpClient, start, dest, this.LCID.ToString(), context);
                if (calc == calcCount) await SetRouteAsync(result);
            }
            catch
            {
                if (calc == calcCount) await SetRouteAsync(null);
            }
        }

        private async Task SetRouteAsync(LocRouteCalcResult? route)
        {
            // An unchanged route, including null replaced by null, raises no RouteChanged.
            if (Route == route) return;
            Route = route;
            await FireRouteChanged();
        }

        /// <summary>
        /// The event is a multicast Func&lt;Task&gt;. Invoking it runs every handler, but the
        /// returned task belongs only to the last subscriber, so awaiting here does not wait for
        /// earlier handlers such as the route calculation.
        /// </summary>
        public async Task FireSelectedPOIChanged()
        {
            if (SelectedPOIChanged != null)
            {
                await SelectedPOIChanged();
            }
        }

        public async Task FireSelectedStartChanged()
        {
            if (SelectedStartChanged != null)
            {
                await SelectedStartChanged();
            }
        }

        public async Task FireRouteDisplayedChanged()
        {
            if (RouteDisplayedChanged != null)
            {
                await RouteDisplayedChanged();
            }
        }

        public async Task FireRouteChanged()
        {
            if (RouteChanged != null)
            {
                await RouteChanged();
            }
        }

        public async Task FireRouteNavigatingChanged()
        {
            if (RouteNavigatingChanged != null)
            {
                await RouteNavigatingChanged();
            }
        }
    }
}
