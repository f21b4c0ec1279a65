/*
 * Loads the map data on the first render, picks a mobile or desktop map view, and fills one
 * MapOpenParams object from the query string before handing it to that view. OnAfterRenderAsync
 * runs a fixed sequence: load data, detect the device, take the browser language and let "lcid"
 * override it, copy the per-language POI and category lists into UserSettings, then call the Init*
 * methods. Each Init* method reads one query parameter and swallows any exception. When its
 * parameter is absent, it leaves openParams unchanged. Several of them set Kind and SelectedPOI,
 * so later calls in the sequence override earlier ones.
 */
using Microsoft.AspNetCore.Components;
using Ixvirel.RCL.Base;
using Microsoft.JSInterop;
using System.Globalization;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using System.Collections.Specialized;
using Ixvirel.Renlania.Map.Business;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using System.Net.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvirel.Renlania.Map.Data;
using Ixvirel.NET.OnlineDB;

namespace Ixvirel.Renlania.Map.Pages
{
    /// <summary>
    /// All four paths render the same page. The path matters only to InitQRCodeAsync, which looks
    /// for "qrcode" anywhere in the URI.
    /// </summary>
    [Route("/")]
    [Route("/display.html")] // Renlania compatibility
    [Route("/qrcode.aspx")]  // Renlania compatibility
    [Route("/qrcode.html")]  // Renlania compatibility
    public class Index : ComponentBase
    {
        [Inject]
        private ODBAPI ODBAPI { get; set; }

        [Inject]
        private GlobalRevisionServerSide GlobalRevisionServerSide { get; set; }

        [Inject]
        private NavigationManager UriHelper { get; set; }

        [Inject]
        private UserSettings UserSettings { get; set; }

        [Inject]
        private HttpClient HttpClient { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// This one object is filled by the Init* methods and passed to whichever view is rendered.
        /// Fields that the query does not set keep their MapOpenParams defaults.
        /// </summary>
        private MapOpenParams openParams = new MapOpenParams();

        /// <summary>
        /// The value stays Undef until the first-render loading finishes, so BuildRenderTree draws
        /// nothing before then.
        /// </summary>
        private MapKind mapKind = MapKind.Undef;

        private enum MapKind
        {
            Undef,
            Mobile,
            Desktop
        }

        /// <summary>
        /// Any non-empty "search" value switches Kind to Search, but InitSelectedPOI,
        /// InitSelectedSignAsync or InitRoute run later and can replace it.
        /// </summary>
        private void InitSearch()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                // The whole query is lower-cased, so values arrive in lower case. Mixed-case keys
                // such as "poiDisplay" in other methods still match, because NameValueCollection
                // compares keys without case.
                var param = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("search");
                if (string.IsNullOrEmpty(param)) return;
                openParams.Kind = MapOpenParams.MapOpenParamsKind.Search;
                openParams.Search = param;
            }
            catch
            {
                // ignore
            }
        }


        /// <summary>
        /// Returns the first POI in UserSettings.POIs whose EXTERNALID or NAME equals the parameter
        /// value, ignoring case. For example, ?poi=Lobby finds a POI named "LOBBY". It returns null
        /// when the parameter is absent, nothing matches, or anything throws. UserSettings.POIs
        /// must already be set for the current language.
        /// </summary>
        private GeoObj GetGeoObj(String paramName)
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                NameValueCollection query = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower());
                var id = query.Get(paramName);
                if (string.IsNullOrEmpty(id)) return null;
                id = id.ToLower();

                return UserSettings.POIs.FirstOrDefault(p => p.Get("EXTERNALID", "").ToLower().Equals(id) || p.Get("NAME", "").ToLower().Equals(id));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the FLIGHTDISPLAY record named by "poiDisplay" and selects it as a POI built from
        /// its COORD and NAME. If either key is missing, the dictionary indexer throws and the
        /// catch leaves openParams untouched.
        /// </summary>
        private async Task InitSelectedSignAsync()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var displayId = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("poiDisplay");
                if (string.IsNullOrEmpty(displayId)) return;

                // The id is passed to the database in lower case, because the whole query was
                // lower-cased.
                Dictionary<String, String> m = await ODBAPI.GetAsync("FLIGHTDISPLAY", displayId);

                // The object gets a fresh uid on each call, so it never equals a POI from the
                // loaded lists.
                GeoObj p = new GeoObj()
                {
                    uid = Guid.NewGuid(),
                    type = "FLIGHTDISPLAY"
                };
                p.props["COORD"] = m["COORD"];
                p.props["NAME"] = m["NAME"];
                openParams.Kind = MapOpenParams.MapOpenParamsKind.POI;
                openParams.SelectedPOI = p;

            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Runs only when the full URI contains "qrcode" in any case, for example
        /// /qrcode.html?id=7. The text is also found if it appears only in the query.
        /// </summary>
        private async Task InitQRCodeAsync()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var isQR = UriHelper.Uri.Contains("qrcode", StringComparison.CurrentCultureIgnoreCase);
                if (!isQR) return;

                var qrId = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("id");
                if (string.IsNullOrEmpty(qrId)) return;

                Dictionary<String, String> m = await ODBAPI.GetAsync("QRCODE", qrId);

                GeoObj p = new GeoObj()
                {
                    uid = Guid.NewGuid(),
                    type = "QRCODE"
                };

                p.props["COORD"] = m["COORD"];
                p.props["NAME"] = m["NAME"];
                // Record fields are renamed to the prop names the views read: BUILDING becomes
                // BUILDING.NAME and LEVEL becomes LEVEL.NAME. CategoryScrollHorizontal reads these
                // props, together with AREA.
                p.props["BUILDING.NAME"] = m["BUILDING"];
                p.props["LEVEL.NAME"] = m["LEVEL"];
                p.props["AREA"] = m["AREA"];
                openParams.Kind = MapOpenParams.MapOpenParamsKind.POI;
                openParams.SelectedPOI = p;
            }
            catch (Exception)
            {
            }
        }

        private void InitSelectedPOI()
        {
            try
            {
                GeoObj p = GetGeoObj("poi");
                if (p == null) return;
                openParams.Kind = MapOpenParams.MapOpenParamsKind.POI;
                openParams.SelectedPOI = p;
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Only "true" in any case turns 3D on and sets the pitch to 60. Any other non-empty value
        /// sets Is3D to false and leaves Pitch as it was.
        /// </summary>
        private void Init3D()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var param = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("is3D");
                if (string.IsNullOrEmpty(param)) return;
                openParams.Is3D = param.ToUpper().Equals("TRUE");

                if (openParams.Is3D == true)
                {
                    openParams.Pitch = 60;
                }
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// A non-empty value other than "true" hides the sidebar. An absent parameter keeps the
        /// default.
        /// </summary>
        private void InitSidebar()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var param = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("sidebar");
                if (string.IsNullOrEmpty(param)) return;
                openParams.ShowSidebar = param.ToUpper().Equals("TRUE");
            }
            catch
            {
                // ignore
            }
        }

        private void InitMapButtons()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var param = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("mapButtons");
                if (string.IsNullOrEmpty(param)) return;
                openParams.ShowMapButtons = param.ToUpper().Equals("TRUE");
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// An absent parameter gives 160. A comma is accepted as the decimal mark, so "12,5" parses
        /// to 12.5. An unparsable value throws and leaves Orientation unchanged.
        /// </summary>
        private void InitOrientation()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var param = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("orientation");
                if (string.IsNullOrEmpty(param))
                {
                    openParams.Orientation = 160;

                    return;
                }
                openParams.Orientation = double.Parse(param.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// "de" selects German and any other non-empty value selects English. An absent parameter
        /// keeps the browser language chosen earlier.
        /// </summary>
        private void InitLanguage()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var param = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("lcid");
                if (string.IsNullOrEmpty(param)) return;
                param = param.ToLower();
                if (param.Equals("de"))
                {
                    UserSettings.UserLanguage = AppLCID.de;
                }
                else
                {
                    UserSettings.UserLanguage = AppLCID.en;
                }
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// The category is matched by EXTERNALID only. A value that matches nothing sets
        /// SelectedCategory to null instead of keeping an earlier value.
        /// </summary>
        private void InitSelectedCategory()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                NameValueCollection query = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower());
                var cat = query.Get("category");
                if (string.IsNullOrEmpty(cat)) return;
                cat = cat.ToLower();

                GeoObj c = UserSettings.Categories.FirstOrDefault(c => c.Get("EXTERNALID", "").ToLower().Equals(cat));
                openParams.SelectedCategory = c;
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Follows the same rule as InitSelectedCategory, but against UserSettings.SubCategories.
        /// </summary>
        private void InitSelectedSubCategory()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                NameValueCollection query = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower());
                var subcat = query.Get("subcategory");
                if (string.IsNullOrEmpty(subcat)) return;
                subcat = subcat.ToLower();

                GeoObj c = UserSettings.SubCategories.FirstOrDefault(c => c.Get("EXTERNALID", "").ToLower().Equals(subcat));
                openParams.SelectedSubCategory = c;
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// MAPZOOM and COORD from the FLIGHTDISPLAY record are each applied only when present, so a
        /// record with one key sets only that field.
        /// </summary>
        private async Task InitDisplayAsync()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var displayId = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("display");
                if (string.IsNullOrEmpty(displayId)) return;

                Dictionary<String, String> m = await ODBAPI.GetAsync("FLIGHTDISPLAY", displayId);
                if (m.ContainsKey("MAPZOOM")) openParams.MapZoom = new OnlineMapZoom(m["MAPZOOM"]);
                if (m.ContainsKey("COORD")) openParams.MyLocation = new OnlinePos(m["COORD"]);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses the value like orientation, but has no default when the parameter is absent.
        /// </summary>
        private void InitZoom()
        {
            try
            {
                Uri myUri = new Uri(UriHelper.Uri);
                var param = System.Web.HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("zoom");
                if (string.IsNullOrEmpty(param)) return;
                openParams.Zoom = double.Parse(param.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Both start and dest must resolve. If either is missing, Kind and SelectedPOI stay as
        /// earlier steps left them. The destination goes into SelectedPOI, the same slot a POI
        /// selection uses.
        /// </summary>
        private void InitRoute()
        {
            try
            {
                GeoObj start = GetGeoObj("start");
                GeoObj dest = GetGeoObj("dest");

                if (start == null || dest == null) return;
                openParams.Kind = MapOpenParams.MapOpenParamsKind.Route;
                openParams.SelectedStart = start;
                openParams.SelectedPOI = dest;
            }
            catch
            {
                // ignore
            }
        }

        private void SetSplashMessage(String msg)
        {
            // The message is wrapped in single quotes so that the CSS variable holds a string
            // value. The call is not awaited, so loading continues at once.
            JsRuntime.InvokeVoidAsync("JsRuntime_SetStyleVariable", "--splash-info", "'" + msg + "'");
        }

        private async Task HideSplash()
        {
            await JsRuntime.InvokeVoidAsync("JsRuntime_ToggleSplashScreen", false);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {

            // The first render drew nothing because mapKind was Undef, so all setup happens here
            // after it.
            if (firstRender == true)
            {
                SetSplashMessage("Loading version ...");

                // Initialisation must finish before LoadDataAsync fills the Location and Config
                // lists read below.
                await DataLoader.InitAsync(HttpClient, GlobalRevisionServerSide);

                SetSplashMessage("Loading POIs ...");

                await DataLoader.LoadDataAsync(HttpClient, GlobalRevisionServerSide);

                var isMobileDevice = await JsRuntime.InvokeAsync<bool>("JsRuntime_IsMobileDevice");
                if (isMobileDevice == true)
                {
                    mapKind = MapKind.Mobile;
                }
                else
                {
                    mapKind = MapKind.Desktop;
                }

                SetSplashMessage("Init language ...");

                var lang = await JsRuntime.InvokeAsync<String>("GetBrowserLanguage");

                // Whatever TryParse yields becomes the language, and InitLanguage may override it
                // next.
                AppLCID.TryParse(lang, out AppLCID lcid);
                UserSettings.UserLanguage = lcid;

                InitLanguage();

                // These per-language lookups must come after InitLanguage so the lists match the
                // final language. They must also come before the Init* calls that search POIs and
                // categories.
                UserSettings.POIs = Location.Instance.POIsByLCID[UserSettings.UserLanguage];
                UserSettings.Categories = Config.Instance.CategoriesByLCID[UserSettings.UserLanguage];
                UserSettings.SubCategories = Config.Instance.SubCategoriesByLCID[UserSettings.UserLanguage];

                SetSplashMessage("Loading pages ...");

                // Order matters because later calls overwrite Kind and SelectedPOI. For example,
                // ?poi=a&start=b&dest=c ends as a Route with c selected, since InitRoute runs
                // after InitSelectedPOI.
                InitOrientation();
                InitZoom();
                await InitDisplayAsync();
                await InitQRCodeAsync();
                Init3D();
                InitSearch();
                InitSelectedPOI();
                await InitSelectedSignAsync();
                InitRoute();
                InitSidebar();
                InitMapButtons();
                InitSelectedCategory();
                InitSelectedSubCategory();

                // Without this re-render, the view chosen by mapKind would not appear, because the
                // render that already happened saw Undef.
                StateHasChanged();

                SetSplashMessage("Starting map ...");

                HideSplash();
            }
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // While mapKind is Undef, neither branch runs and the page stays empty.
            if (mapKind == MapKind.Desktop)
            {
                builder.OpenComponent<Map.Dekstop.DesktopView>(0);
                builder.AddAttribute(1, "OpenParams", openParams);
                builder.CloseComponent();
            }
            else if (mapKind == MapKind.Mobile)
            {
                builder.OpenComponent<Map.Mobile.MobileView>(2);
                builder.AddAttribute(3, "OpenParams", openParams);
                builder.CloseComponent();
            }
        }
    }
}
