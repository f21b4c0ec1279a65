/*
 * Mobile turn-by-turn view of a route held in the shared MapData. On init it keeps the route only
 * when its calculation succeeded and its data is valid. StepLeft and StepRight move a step index
 * within bounds, re-render, then fit the map to that step's area. Stopping clears MapData's
 * navigating flag and fires its change event so other listeners react.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Map;
using Ixvirel.RCL.Base.Routes;
using Route = Ixvirel.RCL.Base.Routes.Route;
using Microsoft.AspNetCore.Components;
using System.Net;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Pages.Map.Mobile
{
    public partial class NavigationComponents : ComponentBase
    {
        [Inject] private UserSettings UserSettings { get; set; }

        [Parameter]
        public MapData Data { get; set; }

        /// <summary>
        /// Stays null unless OnInitialized finds a successful route with valid data.
        /// </summary>
        private LocRoute Route;
        /// <summary>
        /// Index into Route.Data.Steps; StepLeft and StepRight keep it within 0 to Count-1.
        /// </summary>
        private int currentStepIndex = 0;

        protected override void OnInitialized()
        {
            if (Data.Route != null && Data.Route.State == LocRouteCalcResultState.Success && Data.Route.Route != null && Data.Route.Route.Data.Valid)
            {
                Route = Data.Route.Route;
            }
        }

        private void StopNavigation()
        {
            Data.RouteNavigating = false;
            Data.FireRouteNavigatingChanged();
        }

        private string GetStepInstructions(Route.Step step)
        {
            // The [NAME] placeholder gets the selected POI's NAME value, HTML-encoded, with "" as
            // the fallback argument.
            return step.Instructions.Replace("[NAME]", WebUtility.HtmlEncode(Data.SelectedPOI.Get("NAME", "")));
        }


        private async Task OnRouteStep(Route.Step step)
        {
            // Widens the step's bounding rect by 1.4 so it isn't drawn at the edge; e.g. a side of
            // 0.0005 becomes 0.0007, then EnsureMinSize raises it to 0.001.
            OnlineRect surroundingRect = step.GetSurroundingRect().Scale(1.4);
            surroundingRect = surroundingRect.EnsureMinSize(0.001, 0.001); // 111m can make sense to get (at least) some overview of the step

            MapView mapView = Data.MapView;
            if (mapView.GetTrackingMode() == MapTrackingMode.None) // don't change view on tracking mode
            {
                // The level is set only when it differs, and before FitBounds.
                if (mapView.GetLevel() != surroundingRect.Level)
                {
                    await mapView.SetLevelAsync(surroundingRect.Level);
                }
                await mapView.FitBoundsAsync(surroundingRect.Lat1, surroundingRect.Lon1, surroundingRect.Lat2, surroundingRect.Lon2);
            }
        }

        private async Task StepLeft()
        {
            if (currentStepIndex > 0)
            {
                currentStepIndex--;
                // Re-render first so the new step shows without waiting for the map to move.
                StateHasChanged();
                await OnRouteStep(this.Route.Data.Steps[currentStepIndex]);
            }
        }

        private async Task StepRight()
        {
            if (currentStepIndex < this.Route.Data.Steps.Count - 1)
            {
                currentStepIndex++;
                StateHasChanged();
                await OnRouteStep(this.Route.Data.Steps[currentStepIndex]);
            }
        }
    }
}
