/*
 * Desktop map page built as a hand-written render tree. It shows an optional sidebar (search, then
 * either a category list or a POI list, then POI details) beside the map view, optional level and
 * 3D buttons, and bottom buttons. It owns one MapData instance, passed to the POI list and the
 * details, so a POI picked there, on the map or from the open parameters reaches the same route
 * logic. Map and search handlers are attached after the first render, because the MapView and
 * DesktopSearch references exist only then, and MapLoaded applies the open parameters. Route
 * results arrive through RouteChanged and drive the route layer, level and camera; POI selection
 * moves the pin and flies the camera.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.RCL.Base;
using GeoObjs = Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Map;
using Ixvirel.RCL.Base.Map.Layers;
using Ixvirel.RCL.Base.Routes;
using Ixvirel.Renlania.Map.Pages.Map.Layers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public class DesktopView : ComponentBase
    {
        [Parameter]
        public MapOpenParams OpenParams { get; set; } = null!;

        Ixvirel.Renlania.Map.Data.Config Config = Ixvirel.Renlania.Map.Data.Config.Instance;
        Ixvirel.Renlania.Map.Data.Location Location = Ixvirel.Renlania.Map.Data.Location.Instance;

        [Inject]
        private MapUtils MapUtils { get; set; } = null!;

        [Inject]
        private UserSettings UserSettings { get; set; } = null!;

        [Inject]
        private IJSRuntime JsRuntime { get; set; } = null!;

        [Inject]
        private HttpClient HttpClient { get; set; } = null!;

        /// <summary>
        /// Filled by the component reference capture during rendering; null until the first render
        /// completes.
        /// </summary>
        MapView MapView = null!;
        GeoObjs.GeoObj? SelectedCategory = null;
        GeoObjs.GeoObj? SelectedSubCategory = null;
        MapPinLayer mapPinLayer = null!;
        DesktopSearch desktopSearch = null!;
        LocRouteLayer routeLayer = null!;
        /// <summary>
        /// Null or empty means no search text; together with SelectedCategory it decides which list
        /// the sidebar shows.
        /// </summary>
        string? searchValue = null;

        Shared.MapButtons mapButtons = null!;
        bool Is3D = false;
        int CurrentLevel = 0;

        /// <summary>
        /// Created per component and shared with DesktopPoiList and DesktopPoiDetails as their Data
        /// parameter.
        /// </summary>
        MapData Data { get; set; } = new MapData();

        /// <summary>
        /// Sequence numbers are fixed constants per call site so the renderer can diff frames; a
        /// new element needs its own number rather than a reused one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Recomputed on every render; when OpenParams has a MapZoom, this also rewrites
            // OpenParams.Zoom, Orientation and Pitch.
            var mapOptions = MapUtils.GetMapOptions(OpenParams);

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "desktop-map");

            // Controls whether the sidebar is shown at all
            if (OpenParams.ShowSidebar)
            {
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "desktop-map-sidebar");
                {
                    __builder.OpenComponent<DesktopSearch>(4);
                    __builder.AddAttribute(5, "CancelClicked", EventCallback.Factory.Create(this, SearchCancelClicked));
                    __builder.AddAttribute(6, "SelectedCategory", SelectedCategory);
                    __builder.AddAttribute(7, "OpenParams", OpenParams);
                    // The reference is set only when the component is rendered, so desktopSearch
                    // stays null when ShowSidebar is false.
                    __builder.AddComponentReferenceCapture(8, (__value) =>
                    {
                        desktopSearch = (DesktopSearch)__value;
                    }
                    );
                    __builder.CloseComponent();
                }
                __builder.AddMarkupContent(9, "\n\n            ");
                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "class", "desktop-sidebar-main");
                {
                    // The category list appears only when no category is chosen and there is no
                    // search text, e.g. after SearchCancelClicked sets searchValue to "".
                    // Otherwise the POI list filters by search text, category and subcategory.
                    if (SelectedCategory == null && string.IsNullOrEmpty(searchValue))
                    {
                        __builder.OpenComponent<DesktopCategoryList>(12);
                        __builder.AddAttribute(13, "SearchValue", searchValue);
                        __builder.AddAttribute(14, "CategoryClicked", EventCallback.Factory.Create<System.Guid>(this, CategoryListItemClicked));
                        __builder.CloseComponent();
                    }
                    else
                    {
                        __builder.OpenComponent<DesktopPoiList>(15);
                        __builder.AddAttribute(16, "SearchValue", searchValue);
                        __builder.AddAttribute(17, "SelectedCategory", SelectedCategory);
                        __builder.AddAttribute(18, "SelectedSubCategory", SelectedSubCategory);
                        __builder.AddAttribute(19, "Data", Data);
                        __builder.AddAttribute(20, "OnSelectedSubCategory", EventCallback.Factory.Create<GeoObjs.GeoObj>(this, DesktopPoiList_OnSelectedSubCategory));
                        __builder.CloseComponent();
                    }
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(21, "\n            ");
                {
                    __builder.OpenComponent<DesktopPoiDetails>(22);
                    __builder.AddAttribute(23, "Data", Data);
                    __builder.CloseComponent();
                }
                // Closes the sidebar div opened under ShowSidebar.
                __builder.CloseElement();
            }
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "desktop-map-mapview");
            {
                __builder.OpenComponent<MapView>(26);
                __builder.AddAttribute(27, "MapOptions", mapOptions);
                __builder.AddComponentReferenceCapture(28, (__value) =>
                {
                    MapView = (MapView)__value;
                }
                );
                __builder.CloseComponent();
            }
            if (OpenParams.ShowMapButtons)
            {
                __builder.OpenComponent<Shared.MapButtons>(29);
                __builder.AddAttribute(30, "DimensionClicked", EventCallback.Factory.Create(this, () => OnClick3D()));
                __builder.AddAttribute(31, "LevelClicked", EventCallback.Factory.Create<int>(this, OnClickLevel));
                // Follows CurrentLevel, which the level handlers update before calling
                // StateHasChanged.
                __builder.AddAttribute(32, "SelectedLevelId", CurrentLevel);
                __builder.AddComponentReferenceCapture(33, (__value) =>
                {
                    mapButtons = (Shared.MapButtons)__value;
                }
                );
                __builder.CloseComponent();
            }
            __builder.AddMarkupContent(34, "<a class=\"link-logo\" target=\"_blank\" href=\"https://www.ixvirel.example/\"><img src=\"images/logo/2017-ixvirel_logo-rgb.svg\"></a>");
            __builder.CloseElement();
            __builder.AddMarkupContent(35, "\n    ");
            {
                __builder.OpenComponent<DesktopBottomButtons>(36);
                __builder.CloseComponent();
            }

            // Closes the outer desktop-map div.
            __builder.CloseElement();
        }

        #region Initial
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs once, because component references are available only after the first render
            // and attaching again on later renders would add duplicate handlers.
            if (firstRender)
            {
                Data.LCID = UserSettings.UserLanguage;
                Data.HttpClient = HttpClient;
                Data.MapView = MapView;
                // Added after MapData's own handler, so a POI change both recalculates the route
                // and moves the pin.
                Data.SelectedPOIChanged += Data_SelectedPOIChanged;
                Data.RouteChanged += Data_RouteChanged;
                MapView.Events.MapLoaded += MapView_MapLoaded;
                MapView.Events.GeoJsonPointClicked += MapView_GeoJsonPointClicked;
                MapView.Events.LevelChanged += MapView_LevelChanged;
                if (desktopSearch != null)
                {
                    desktopSearch.InputChanged += UpdateSearchValue;
                }
            }
        }
        private async Task MapView_GeoJsonPointClicked(string layerID, string uid)
        {
            // Guid.Parse throws for a uid that is not a GUID; a valid uid not found in
            // UserSettings.POIs is ignored.
            Guid selectedUid = Guid.Parse(uid);
            GeoObjs.GeoObj? poi = UserSettings.POIs.FirstOrDefault(n => n.uid.Equals(selectedUid));
            if (poi == null) return;
            Data.SelectedPOI = poi;

            Data.FireSelectedPOIChanged();
        }
        private async Task MapView_MapLoaded()
        {
            // The pin layer starts with the user's location from the open parameters and no
            // selected coordinate.
            mapPinLayer = new MapPinLayer(MapView, OpenParams.MyLocation, null);

            MapView.Layers.Add(await mapPinLayer.InitAsync());

            await MapView.AddLayerOnClickProviderAsync("locls-pois");

            // Read from the map so the level buttons highlight the level actually shown.
            CurrentLevel = MapView.GetLevel();

            Is3D = await MapView.Is3DAsync();
            // An event of the map, not an EventCallback, so the level buttons re-render by hand.
            StateHasChanged();

            // Calls a JS helper that scrolls the level button list to the given level.
            JsRuntime.InvokeVoidAsync("ScrollToLevel", MapView.GetLevel());

            if (OpenParams.Kind == MapOpenParams.MapOpenParamsKind.POI)
            {
                if (OpenParams.SelectedPOI != null)
                {
                    Data.SelectedPOI = OpenParams.SelectedPOI;
                    Data.FireSelectedPOIChanged();
                }
            }
            else if (OpenParams.Kind == MapOpenParams.MapOpenParamsKind.Route)
            {
                // Each Fire call here recalculates the route. With only the POI set, the start is
                // null; with the start also set, RouteDisplayed is still false; so both give no
                // route. Only the call after RouteDisplayed is set asks the API.
                if (OpenParams.SelectedPOI != null)
                {
                    Data.SelectedPOI = OpenParams.SelectedPOI;
                    Data.FireSelectedPOIChanged();
                }
                if (OpenParams.SelectedStart != null)
                {
                    Data.SelectedStart = OpenParams.SelectedStart;
                    Data.FireSelectedStartChanged();
                }
                Data.RouteDisplayed = true;
                Data.FireRouteDisplayedChanged();
            }
            else if (OpenParams.SelectedCategory != null)
            {
                // Start-up categories apply only when the open kind is neither POI nor Route.
                ApplyStartUpCategories();
            }
        }
        private async Task ApplyStartUpCategories()
        {
            // Wait for map to render first, not working before
            await Task.Delay(200);

            SelectedCategory = OpenParams.SelectedCategory;
            SelectedSubCategory = OpenParams.SelectedSubCategory;
            // The search text is cleared so the POI list shows the category selection.
            searchValue = null;
            StateHasChanged();
            // Pushes the POIs filtered by category and subcategory as GeoJSON to the map source
            // "loc-pois".
            this.MapView.SetGeoJsonDataAsync("loc-pois", Location.POIs.GetGeoJson(SelectedCategory, SelectedSubCategory, UserSettings));
        }

        #endregion

        #region mapLogic

        private async Task Data_RouteChanged()
        {
            // A missing or failed result removes any drawn route; when no layer exists yet,
            // nothing is drawn.
            if (Data.Route == null || Data.Route.State != LocRouteCalcResultState.Success)
            {
                if (routeLayer != null)
                {
                    await routeLayer.ApplyRouteAsync(null);
                }
                return;
            }
            LocRoute route = Data.Route.Route;
            // The first successful route creates the layer with its route; later ones only replace
            // its data.
            if (routeLayer == null)
            {
                routeLayer = new LocRouteLayer(MapView, HttpClient, route);

                MapView.Layers.Add(await routeLayer.InitAsync());
            }
            else
            {
                await routeLayer.ApplyRouteAsync(route);
            }

            // The view switches to the route's start level and frames the route's extent on that
            // level, enlarged by a factor of 1.35.
            await this.MapView.SetLevelAsync(route.Data.StartLocation.Level);

            var rect = route.Data.GetSurroundingRect(route.Data.StartLocation.Level);
            rect = rect.Scale(1.35);
            rect = rect.EnsureMinSize(0.001, 0.001);
            await MapView.FitBoundsAsync(rect.Lat1, rect.Lon1, rect.Lat2, rect.Lon2);

            // Clearing Coord removes the selected-POI pin while a route is shown; the MyLocation
            // pin stays.
            mapPinLayer.Coord = null!;
            await mapPinLayer.ReloadDataAsync();
        }

        private async Task Data_SelectedPOIChanged()
        {
            if (Data.SelectedPOI != null && !string.IsNullOrEmpty(Data.SelectedPOI.Get("COORD", "")))
            {
                Ixvirel.NET.OnlineDB.OnlinePos coord = new Ixvirel.NET.OnlineDB.OnlinePos(Data.SelectedPOI.Get("COORD", ""));
                // The level is switched before the pin reloads, because ReloadDataAsync draws the
                // pin only on the map's current level.
                if (coord.Level != MapView.GetLevel())
                {
                    await MapView.SetLevelAsync(coord.Level);
                }
                mapPinLayer.Coord = coord;
                await mapPinLayer.ReloadDataAsync();
                MapView.FlyToAsync(coord.Latitude, coord.Longitude);
            }
            // Re-renders even when the POI is null or has no COORD, so the details panel follows
            // the selection.
            StateHasChanged();
        }
        private async Task MapView_LevelChanged(int level)
        {
            // Keeps the level buttons in step with level changes made on the map itself.
            CurrentLevel = level;
            JsRuntime.InvokeVoidAsync("ScrollToLevel", level);
            StateHasChanged();
        }


        #endregion

        #region searchLogic
        private void CategoryListItemClicked(Guid uid)
        { 
            // An unknown uid leaves SelectedCategory null, which shows the category list again.
            SelectedCategory = UserSettings.Categories.FirstOrDefault(c => c.uid == uid);
            SelectedSubCategory = null;
            searchValue = null;
            StateHasChanged();

            this.MapView.SetGeoJsonDataAsync("loc-pois", Location.POIs.GetGeoJson(SelectedCategory, null, UserSettings));
        }

        private async Task DesktopPoiList_OnSelectedSubCategory(GeoObjs.GeoObj geoObj)
        {
            // As an EventCallback created on this component, this handler re-renders the component
            // when it completes.
            SelectedSubCategory = geoObj;

            this.MapView.SetGeoJsonDataAsync("loc-pois", Location.POIs.GetGeoJson(SelectedCategory, SelectedSubCategory, UserSettings));
        }

        private void SearchCancelClicked()
        {
            // Clearing both the category and the search ("" counts as empty) returns the sidebar
            // to the category list, and the map gets the GeoJSON for no category.
            SelectedCategory = null;
            SelectedSubCategory = null;
            desktopSearch.SearchValue = null;
            searchValue = "";
            StateHasChanged();

            this.MapView.SetGeoJsonDataAsync("loc-pois", Location.POIs.GetGeoJson(SelectedCategory, SelectedSubCategory, UserSettings));
        }

        private void UpdateSearchValue()
        {
            // Called from DesktopSearch.InputChanged; copies its text so the sidebar list switches
            // and filters.
            searchValue = desktopSearch.SearchValue;
            StateHasChanged();
        }
        #endregion

        #region Buttons
        private async Task OnClick3D()
        {
            // 3D sets a pitch of 50.0; 2D resets the pitch to 0.0.
            Is3D = !Is3D;
            await MapView.Set3DAsync(Is3D);
            if (Is3D)
            {
                await MapView.SetPitchAsync(50.0);
            }
            else
            {
                await MapView.SetPitchAsync(0.0);
            }

            StateHasChanged();
        }

        private void OnClickLevel(int level)
        {
            // Set before the map changes level, so the button highlight updates at once.
            CurrentLevel = level;
            MapView.SetLevelAsync(level);
            StateHasChanged();
        }
        #endregion
    }
}
