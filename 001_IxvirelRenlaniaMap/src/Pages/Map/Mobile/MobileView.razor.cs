/*
 * Runs the mobile map page. It links a shared MapData object to the MapView's events on the first
 * render, then reacts to POI selection, route results and level changes by moving the map, the pin
 * layer and the route layer. The search, category, level, 3D and navigation controls mostly set
 * private flags and call StateHasChanged so the markup re-renders. MapView_MapLoaded creates
 * mapPinLayer, so it must run before any handler touches the pin. Selections from map clicks, the
 * search list and the scroll list all set Data.SelectedPOI and call FireSelectedPOIChanged, which
 * lands in Data_SelectedPOIChanged.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Layers;
using Ixvirel.Renlania.Map.Shared;
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Map;
using Ixvirel.RCL.Base.Map.Layers;
using Ixvirel.RCL.Base.Routes;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Net.Http;
using static Ixvirel.Renlania.Map.Pages.Map.Data.MapOpenParams;

namespace Ixvirel.Renlania.Map.Pages.Map.Mobile
{
    public partial class MobileView
    {
        [Inject]
        private MapUtils MapUtils { get; set; }

        [Inject]
        private UserSettings UserSettings { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private HttpClient HttpClient { get; set; }

        [Parameter]
        public MapOpenParams OpenParams { get; set; }

        /// <summary>
        /// Both are read from their Instance members when the component is constructed rather than
        /// injected.
        /// </summary>
        private Config Config = Config.Instance;
        private Location Location = Location.Instance;

        /// <summary>
        /// Not assigned in this code; it is first read in OnAfterRenderAsync on the first render,
        /// where it is handed to Data and its events are subscribed.
        /// </summary>
        private MapView MapView;
        private MapData Data { get; set; } = new MapData();

        private string SearchValue = "";
        private Ixvirel.RCL.Base.Map.Layers.LocRouteLayer routeLayer;
        private MapPinLayer mapPinLayer;

        /// <summary>
        /// Only set once SelectedCategoryId is non-empty; OnClickCategory toggles it and
        /// OnClickCancel clears it.
        /// </summary>
        public GeoObj SelectedSubCategory;

        /// <summary>
        /// Guid.Empty means no category is chosen, which routes the next category click into
        /// setting this field instead of the sub-category.
        /// </summary>
        private Guid SelectedCategoryId;

        /// <summary>
        /// Mirrors the map's level and is updated from OnClickLevel, MapView_LevelChanged and
        /// MapView_MapLoaded.
        /// </summary>
        private int CurrentLevel;

        /// <summary>
        /// Destination and start of a navigation, with Guid.Empty meaning none. StartNavigation
        /// sets the destination and resets the start; BottomSearchListPoiClicked fills the start.
        /// </summary>
        private Guid NavigationPOIId;
        private Guid NavigationStartPOIId;

        private bool IsNavigating;
        private bool IsBottomSearchVisible;
        private bool IsSearchFocused { get; set; }

        private bool Is3D;
        private bool IsNavigationContainerVisible;

        /// <summary>
        /// the mapbuttons child component
        /// </summary>
        private MapButtons mapButtons;


        /// <summary>
        /// The search bar is shown only while no POI is selected.
        /// </summary>
        private bool IsDisplaySearchBar()
        {
            if(this.Data.SelectedPOI != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only a Search-kind open is handled here, by prefilling the box. POI and Route opens wait
        /// for MapView_MapLoaded, once the map exists.
        /// </summary>
        protected override void OnInitialized()
        {
            if (this.OpenParams.Kind == MapOpenParamsKind.Search)
            {
                this.SearchValue = this.OpenParams.Search;
            }
        }

        /// <summary>
        /// The wiring runs only on the first render, so later renders do not subscribe the handlers
        /// again.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                this.Data.LCID = this.UserSettings.UserLanguage;
                this.Data.HttpClient = HttpClient;

                this.Data.MapView = this.MapView;
                this.Data.SelectedPOIChanged += Data_SelectedPOIChanged;
                this.Data.RouteChanged += Data_RouteChanged;
                this.Data.RouteDisplayedChanged += Data_RouteDisplayedChanged;

                MapView.Events.MapLoaded += MapView_MapLoaded;
                MapView.Events.GeoJsonPointClicked += MapView_GeoJsonPointClicked;
                MapView.Events.LevelChanged += MapView_LevelChanged;
            }
        }

       

        /// <summary>
        /// The current sub-category counts as valid even when its uid is missing from
        /// validSubCategories. A null SelectedSubCategory adds nothing.
        /// </summary>
        private bool IsValid(Guid uid, HashSet<Guid> validSubCategories)
        {
            if (validSubCategories.Contains(uid))
            {
                return true;
            }

            if (this.SelectedSubCategory != null)
            {
                if (this.SelectedSubCategory.uid.Equals(uid))
                {
                    return true;
                }
            }

            return false;
        }

        private async Task Data_RouteDisplayedChanged()
        {
            StateHasChanged();
        }

        private void NavigationClicked()
        {
            StateHasChanged();
        }

        /// <summary>
        /// Opening or closing the search also closes the POI details and the navigation container.
        /// </summary>
        private void ToggleSearch(bool show)
        {
            this.IsSearchFocused = show;

            this.HidePOIDetails();
            this.HideNavigationContainer();
            this.StateHasChanged();
        }

        /// <summary>
        /// Resets the text and both category levels, then reloads "loc-pois" with null category and
        /// sub-category so the layer is no longer filtered. The reload is not awaited.
        /// </summary>
        private void OnClickCancel()
        {
            this.SearchValue = "";
            this.SelectedCategoryId = Guid.Empty;
            this.SelectedSubCategory = null;
            this.IsSearchFocused = false;

            StateHasChanged();

            _ = this.MapView.SetGeoJsonDataAsync("loc-pois", this.Location.POIs.GetGeoJson(null, null, this.UserSettings));
        }

        /// <summary>
        /// Uses two-step selection. The first click with no category chosen picks the category.
        /// After that, a click picks a sub-category, and clicking the same sub-category again
        /// clears it. For example, clicking A sets the category to A, clicking B selects
        /// sub-category B, and clicking B again sets it back to null. The category stays until
        /// OnClickCancel.
        /// </summary>
        private void OnClickCategory(GeoObj category)
        {
            if (this.SelectedCategoryId != Guid.Empty)
            {
                if (this.SelectedSubCategory != null && category.uid == this.SelectedSubCategory.uid)
                {
                    this.SelectedSubCategory = null;
                }
                else
                {
                    this.SelectedSubCategory = category;
                }
            }
            else
            {
                this.SelectedCategoryId = category.uid;
            }

            this.HidePOIDetails();
            this.StateHasChanged();

            // The POI layer is filtered by the selected category and sub-category, so clearing the
            // sub-category shows the whole category again.
            _ = MapView.SetGeoJsonDataAsync("loc-pois", this.Location.POIs.GetGeoJson(this.UserSettings.Categories.FirstOrDefault(c => c.uid == this.SelectedCategoryId), this.SelectedSubCategory, this.UserSettings));
        }

        /// <summary>
        /// CurrentLevel is set before the map call completes, so the level buttons update at once.
        /// </summary>
        private void OnClickLevel(int level)
        {
            this.CurrentLevel = level;
            _ = this.MapView.SetLevelAsync(level);

            this.StateHasChanged();
        }

        /// <summary>
        /// If the id is not found in UserSettings.POIs, SelectedPOI becomes null and the change
        /// event still fires.
        /// </summary>
        private void OnSearchResultClicked(Guid poiUID)
        {
            this.Data.SelectedPOI = this.UserSettings.POIs.FirstOrDefault(p => p.uid.Equals(poiUID));
            this.Data.FireSelectedPOIChanged();
        }

        private void ScrollItemClicked(Guid poiUID)
        {
            this.Data.SelectedPOI = this.UserSettings.POIs.FirstOrDefault(p => p.uid.Equals(poiUID));
            this.Data.FireSelectedPOIChanged();
        }

        /// <summary>
        /// The flag is flipped first. The map's 3D mode then follows it, with the pitch set to 50
        /// when on and 0 when off.
        /// </summary>
        private async Task OnClick3D()
        {
            this.Is3D = !this.Is3D;

            await this.MapView.Set3DAsync(this.Is3D);
            if (this.Is3D)
            {
                await this.MapView.SetPitchAsync(50);
            }
            else
            {
                await this.MapView.SetPitchAsync(0);
            }

            StateHasChanged();
        }

        /// <summary>
        /// hides the pop view and removes the marker
        /// </summary>
        private void HidePOIDetails()
        {
            // SelectedPOI is cleared directly without FireSelectedPOIChanged, so
            // Data_SelectedPOIChanged does not run here.
            this.Data.SelectedPOI = null;

            // inf-1191 the mappin is not hidden after the poi details are closed on the mobile page...
            this.mapPinLayer.Coord = null;
            // mapPinLayer only exists after MapView_MapLoaded, so this path needs the map to have
            // loaded.
            this.mapPinLayer.ReloadDataAsync();

            this.StateHasChanged();

            _ = this.JsRuntime.InvokeVoidAsync("JsRuntime_ResetPoiDetails");
        }

        private void HideNavigationContainer()
        {
            this.IsNavigationContainerVisible = false;
            this.StateHasChanged();
        }

        /// <summary>
        /// The order is: show the container, close the details, then reset the start. A start is
        /// picked afterwards through BottomSearchListPoiClicked.
        /// </summary>
        private void StartNavigation(Guid poiId)
        {
            this.NavigationPOIId = poiId;

            this.IsNavigationContainerVisible = true;

            this.HidePOIDetails();

            this.NavigationStartPOIId = Guid.Empty;

            this.StateHasChanged();
        }

        private void BottomSearchListPoiClicked(Guid poiId)
        {
            this.NavigationStartPOIId = poiId;
            this.IsBottomSearchVisible = false;

            this.StateHasChanged();
        }

        private void ShowBottomSearch(bool show)
        {
            this.IsBottomSearchVisible = show;
            this.StateHasChanged();
        }

        /// <summary>
        /// The destination and start ids are kept here; only StopNavigation resets them.
        /// </summary>
        private void ToggleNavigation(bool navigate)
        {
            this.IsNavigating = navigate;
            this.HideNavigationContainer();

            this.StateHasChanged();
        }

        private void StopNavigation()
        {
            this.IsNavigating = false;
            this.NavigationPOIId = Guid.Empty;
            this.NavigationStartPOIId = Guid.Empty;
        }

        /// <summary>
        /// uid comes from the clicked map feature, and Guid.Parse throws if it is not GUID text. A
        /// valid id that is not in UserSettings.POIs is ignored.
        /// </summary>
        private async Task MapView_GeoJsonPointClicked(string layerID, string uid)
        {
            var poiUID = Guid.Parse(uid);
            var poi = this.UserSettings.POIs.FirstOrDefault(n => n.uid.Equals(poiUID));
            if (poi == null)
            {
                return;
            }

            this.Data.SelectedPOI = poi;
            this.Data.FireSelectedPOIChanged();
        }

        private async Task MapView_MapLoaded()
        {
            // The pin layer is built from OpenParams.MyLocation, and its Coord is later replaced
            // on each POI selection.
            this.mapPinLayer = new MapPinLayer(MapView, this.OpenParams.MyLocation, null);

            this.MapView.Layers.Add(await this.mapPinLayer.InitAsync());
            await this.MapView.AddLayerOnClickProviderAsync("locls-pois");

            this.CurrentLevel = this.MapView.GetLevel();

            this.Is3D = await this.MapView.Is3DAsync();
            // An event of the map, not an EventCallback, so the level buttons re-render by hand.
            this.StateHasChanged();

            // Scrolls the level list in the page to the map's current level.
            _ = this.JsRuntime.InvokeVoidAsync("ScrollToLevel", this.MapView.GetLevel());

            // A POI open fires the selection event, so Data_SelectedPOIChanged sets the pin and
            // flies there. A Route open sets SelectedPOI without firing, because that handler
            // would clear SelectedStart and RouteDisplayed.
            if (this.OpenParams.Kind == MapOpenParamsKind.POI)
            {
                if (this.OpenParams.SelectedPOI != null)
                {
                    this.Data.SelectedPOI = this.OpenParams.SelectedPOI;
                    this.Data.FireSelectedPOIChanged();
                }
            }
            else if (this.OpenParams.Kind == MapOpenParamsKind.Route)
            {
                if (this.OpenParams.SelectedPOI != null)
                {
                    this.Data.SelectedPOI = this.OpenParams.SelectedPOI;
                }

                if (this.OpenParams.SelectedStart != null)
                {
                    this.Data.SelectedStart = this.OpenParams.SelectedStart;
                    await this.Data.FireSelectedStartChanged();
                }

                this.Data.RouteDisplayed = true;
                await this.Data.FireRouteDisplayedChanged();
            }
        }

        /// <summary>
        /// A missing or unsuccessful route only clears an existing route layer by applying null. A
        /// successful one creates the layer the first time and reuses it afterwards.
        /// </summary>
        private async Task Data_RouteChanged()
        {
            if (this.Data.Route == null || this.Data.Route.State != LocRouteCalcResultState.Success)
            {
                if (this.routeLayer != null)
                {
                    await this.routeLayer.ApplyRouteAsync(null);
                }

                return;
            }

            LocRoute route = this.Data.Route.Route;

            if (this.routeLayer == null)
            {
                this.routeLayer = new LocRouteLayer(MapView, HttpClient, route);
                this.MapView.Layers.Add(await this.routeLayer.InitAsync());
            }
            else
            {
                await this.routeLayer.ApplyRouteAsync(route);
            }
            // The map switches to the level where the route starts before the view is framed.
            await this.MapView.SetLevelAsync(route.Data.StartLocation.Level);

            // The surrounding rect of the route on the start level is scaled by 1.35.
            // EnsureMinSize(0.001, 0.001) is then applied before the map fits to it.
            OnlineRect rect = route.Data.GetSurroundingRect(route.Data.StartLocation.Level);
            rect = rect.Scale(1.35);
            rect = rect.EnsureMinSize(0.001, 0.001);
            await MapView.FitBoundsAsync(rect.Lat1, rect.Lon1, rect.Lat2, rect.Lon2);

            // The selected-POI pin is removed once a route is shown.
            this.mapPinLayer.Coord = null;
            await this.mapPinLayer.ReloadDataAsync();
        }

        /// <summary>
        /// Every POI selection ends here. Only a POI with a non-empty COORD moves the map: the
        /// level changes if it differs, the pin is placed, and the map flies to the point.
        /// Afterwards any start point and displayed route are cleared, so a new selection ends the
        /// previous route view.
        /// </summary>
        private async Task Data_SelectedPOIChanged()
        {
            this.IsSearchFocused = false;

            if (this.Data.SelectedPOI != null && !string.IsNullOrEmpty(this.Data.SelectedPOI.Get("COORD", "")))
            {
                var coord = new OnlinePos(this.Data.SelectedPOI.Get("COORD", ""));

                if (coord.Level != MapView.GetLevel())
                {
                    await MapView.SetLevelAsync(coord.Level);
                }

                this.mapPinLayer.Coord = coord;
                await this.mapPinLayer.ReloadDataAsync();

                MapView.FlyToAsync(coord.Latitude, coord.Longitude);
            }

            if (this.Data.SelectedStart != null)
            {
                this.Data.SelectedStart = null;
                this.Data.FireSelectedStartChanged();
            }

            if (this.Data.RouteDisplayed)
            {
                this.Data.RouteDisplayed = false;
                this.Data.FireRouteDisplayedChanged();
            }

            StateHasChanged();
        }

        /// <summary>
        /// Level changes coming from the map update CurrentLevel and scroll the level list, keeping
        /// the buttons in step with the map.
        /// </summary>
        private async Task MapView_LevelChanged(int level)
        {
            this.CurrentLevel = level;
            this.JsRuntime.InvokeVoidAsync("ScrollToLevel", level);
            this.StateHasChanged();
        }
    }
}
