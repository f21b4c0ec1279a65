/*
 * Shows the point of interest selected in the shared MapData and loads its public transport
 * departures. When MapData raises a selection change, the old departures are cleared, the panel
 * re-renders, and new departures are fetched if the POI has a PUBLIC_TRANSPORT_ID. JavaScript gets
 * a reference to this component so script can ask it to close. Cancel and navigation write back
 * into MapData and fire its change events.
 */
using Ixvirel.Renlania.Map.Business;
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Models;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.Renlania.Map.Shared.PoiDetails;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Ixvirel.Renlania.Map.Pages.Map.Mobile
{
    public partial class POIDetails
    {
        [Inject]
        private PublicTransportAPI PublicTransportAPI { get; set; }

        [Inject]
        private UserSettings UserSettings { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        private DotNetObjectReference<POIDetails> objRef;

        [Parameter] public MapData Data { get; set; }
        [Parameter] public EventCallback OnClosed { get; set; }

        private List<Departure> Departures { get; set; }

        protected override void OnInitialized()
        {
            // Each selection change resets and reloads departures. OnAfterRenderAsync adds
            // UpdateUI to the same event, so one change runs both handlers.
            Data.SelectedPOIChanged += Data_SelectedPOIChanged;
        }

        private async Task UpdateDeparturesAsync()
        {
            try
            {
                var poi = Data.SelectedPOI;
                if (poi != null && poi.Has("PUBLIC_TRANSPORT_ID"))
                {
                    List<Departure> departures = await PublicTransportAPI.GetAsync(poi.Get("PUBLIC_TRANSPORT_ID", ""), poi.Get("PUBLIC_TRANSPORT_TRACK", ""));
                    // A reply that arrives after another POI was selected is dropped.
                    if (poi == Data.SelectedPOI) Departures = departures;

                    // Re-renders even when the reply above was dropped.
                    StateHasChanged();
                }
            }
            catch { }
        }

        private async Task Data_SelectedPOIChanged()
        {
            // Cleared first so the previous POI's departures are not shown while the new request
            // is pending.
            Departures = null;
            StateHasChanged();
            await UpdateDeparturesAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Created only once, on the first render. The same reference is passed to script
                // on every render.
                objRef = DotNetObjectReference.Create<POIDetails>(this);
                Data.SelectedPOIChanged += UpdateUI;

            }

            // Runs after every render, handing script the reference it uses to call
            // JsInvoke_CloseDetails.
            await JsRuntime.InvokeVoidAsync("JsRuntime_AddResizeListener", objRef);
        }

        [JSInvokable]
        public void JsInvoke_CloseDetails()
        {
            // Not awaited, so this method returns without waiting for the parent's handler.
            OnClosed.InvokeAsync(null);
        }

        private async Task UpdateUI()
        {
            StateHasChanged();
        }

        private async Task OnCancel()
        {
            // With the selection null, the fired event makes this component clear Departures and
            // skip the fetch.
            Data.SelectedPOI = null;
            await Data.FireSelectedPOIChanged();
        }

        private async Task OnClickNavigation()
        {
            // Set before firing so listeners read the new value.
            Data.RouteDisplayed = true;
            Data.FireRouteDisplayedChanged();
            StateHasChanged();
        }
    }
}
