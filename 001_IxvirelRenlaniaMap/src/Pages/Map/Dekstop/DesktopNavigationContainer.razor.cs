/*
 * Runs the desktop route panel. The user picks a start point for a route to the selected POI,
 * reads the route steps, swaps start and destination, or leaves the route view. All selection
 * state lives in the shared MapData, so the panel writes to it and then fires its change events
 * for the other components to react. It listens to MapData's start and route events and clears the
 * typed start text whenever either one fires.
 */
using System.Net;
using Ixvirel.NET.OnlineDB;
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Models;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.RCL.Base;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Map;
using Ixvirel.RCL.Base.Routes;
using Route = Ixvirel.RCL.Base.Routes.Route;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using static Ixvirel.Renlania.Map.Pages.Map.Data.MapData;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public partial class DesktopNavigationContainer
    {
        [Parameter]
        public MapData Data { get; set; }
        [Inject]
        private UserSettings UserSettings { get; set; }
        
        private Config Config = Config.Instance;
        private Location Location = Location.Instance;

        private string StartInputValue;
        private bool IsStartPoiListVisible;
        /// <summary>
        /// Swaps each "[NAME]" placeholder in the step text for the selected POI's NAME value,
        /// HTML-encoded, or for an empty string when the POI has no NAME.
        /// </summary>
        private string GetStepInstructions(Route.Step step)
        {
            return step.Instructions.Replace("[NAME]", WebUtility.HtmlEncode(Data.SelectedPOI.Get("NAME", "")));
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Subscribes only on the first render, because subscribing on every render would add
            // the handlers again and run them several times per event.
            if (firstRender)
            {
                Data.SelectedStartChanged += Data_SelectedStartChanged;
                Data.RouteChanged += Data_RouteChanged;
            }
        }

        /// <summary>
        /// A new route makes any half-typed start text out of date, so the input is emptied and
        /// redrawn.
        /// </summary>
        private async Task Data_RouteChanged()
        {
            StartInputValue = "";
            StateHasChanged();
        }

        private async Task Data_SelectedStartChanged()
        {
            StartInputValue = "";
            StateHasChanged();
        }

        private async Task OnClickBack()
        {
            Data.RouteDisplayed = false;
            Data.FireRouteDisplayedChanged();
        }

        /// <summary>
        /// Firing the event also reaches this component's own Data_SelectedStartChanged handler,
        /// which clears the start input text.
        /// </summary>
        private async Task StartPoiClicked(GeoObj poi)
        {
            Data.SelectedStart = poi;
            Data.FireSelectedStartChanged();
            StateHasChanged();
        }

        /// <summary>
        /// Frames one route step on the map. For example, a step rect 0.0005 wide becomes 0.0007
        /// after the 1.4 scale, and EnsureMinSize then raises it to 0.001.
        /// </summary>
        private async Task OnRouteStep(Route.Step step)
        {
            //Navigate to map and zoom
            var bounds = step.GetSurroundingRect().Scale(1.4);
            // if very low bounds: ensure minimum bounds
            bounds = bounds.EnsureMinSize(0.001, 0.001);
            var mapView = Data.MapView;
            // The map is only moved when no tracking mode is active.
            if (mapView.GetTrackingMode() == MapTrackingMode.None)
            {
                // The level is set before fitting, so that the bounds are fitted on the step's own
                // level.
                if (mapView.GetLevel() != bounds.Level)
                    await mapView.SetLevelAsync(bounds.Level);
                await mapView.FitBoundsAsync(bounds.Lat1, bounds.Lon1, bounds.Lat2, bounds.Lon2);
            }
        }

        /// <summary>
        /// Opening the start list drops the current start so that a new one can be chosen.
        /// </summary>
        private void StartInputClicked()
        {
            IsStartPoiListVisible = true;
            Data.SelectedStart = null;
            StateHasChanged();
        }

        private void OnCancelStartClicked()
        {
            Data.SelectedStart = null;
            StartInputValue = "";
            IsStartPoiListVisible = false;
            StateHasChanged();
        }

        /// <summary>
        /// Does nothing unless both ends are set. The start event fires before the POI event.
        /// </summary>
        private void OnSwitch()
        {
            if (Data.SelectedPOI == null || Data.SelectedStart == null)
                return;
            GeoObj selectedPoi = Data.SelectedPOI;
            GeoObj selectedStart = Data.SelectedStart;

            Data.SelectedStart = selectedPoi;
            Data.SelectedPOI = selectedStart;
            StateHasChanged();
            Data.FireSelectedStartChanged();
            Data.FireSelectedPOIChanged();
        }
    }
}
