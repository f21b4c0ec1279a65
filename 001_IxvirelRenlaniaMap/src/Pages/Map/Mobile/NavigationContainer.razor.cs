/*
 * Mobile route panel that subscribes to MapData events after the first render and re-renders when
 * the start, route or display flag changes. The visibility of the start search list and the
 * directions is kept locally. The panel writes the navigating and displayed flags back to MapData
 * and fires the matching events so other components follow.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Pages.Map.Mobile
{
    public partial class NavigationContainer : ComponentBase
    {
        [Parameter]
        public MapData Data { get; set; }

        [Inject] private UserSettings UserSettings { get; set; }
        private Location Location = Location.Instance;
        private Config Config = Config.Instance;

        /// <summary>
        /// Local UI state only, not shared through MapData.
        /// </summary>
        private bool IsSearchStartListVisible = false;
        private bool IsDirectionsVisible = false;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Subscribing only on the first render keeps handlers from being attached again on
            // each render.
            if (firstRender)
            {
                Data.SelectedStartChanged += Data_SelectedStartChanged;
                Data.RouteChanged += Data_RouteChanged;
                Data.RouteDisplayedChanged += Data_RouteDisplayedChanged;
            }
        }

        private async Task SearchStartList_CloseClicked()
        {
            IsSearchStartListVisible = false;
            StateHasChanged();
        }

        private async Task Data_RouteChanged()
        {
            StateHasChanged();
        }

        private async Task Data_SelectedStartChanged()
        {
            // Picking a start closes the search list.
            IsSearchStartListVisible = false;
            StateHasChanged();
        }

        private async Task Data_RouteDisplayedChanged()
        {
            StateHasChanged();
        }

        private void Hide()
        {
            Data.RouteDisplayed = false;
            Data.FireRouteDisplayedChanged();
        }

        private void ChooseLocationClicked()
        {
            IsSearchStartListVisible = true;
            StateHasChanged();
        }

        private void StartNavigation()
        {
            // Navigation starts only with a start, a destination and a route whose state is not
            // Failed and whose data is valid; otherwise the call does nothing.
            if (Data.SelectedStart != null && Data.SelectedPOI != null && Data.Route != null && Data.Route.State != Ixvirel.RCL.Base.Routes.LocRouteCalcResultState.Failed && Data.Route.Route.Data.Valid)
            {
                Data.RouteNavigating = true;
                Data.FireRouteNavigatingChanged();
            }
        }

        private void ToggleDirections(bool show)
        {
            IsDirectionsVisible = show;
            StateHasChanged();
        }

        private void OnSwitch()
        {
            // Swaps destination and start. Only SelectedStartChanged is fired, and this
            // component's own handler for it also closes the start search list.
            var temp = Data.SelectedPOI;
            Data.SelectedPOI = Data.SelectedStart;
            Data.SelectedStart = temp;
            StateHasChanged();

            Data.FireSelectedStartChanged();
        }
    }
}
