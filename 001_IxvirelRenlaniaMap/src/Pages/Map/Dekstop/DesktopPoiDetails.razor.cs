/*
 * Shows the selected POI and, for public transport stops, its upcoming departures. Each
 * SelectedPOIChanged event first clears the old departures and redraws. The departures for the new
 * POI are then fetched from PublicTransportAPI using its PUBLIC_TRANSPORT_ID and
 * PUBLIC_TRANSPORT_TRACK values. The navigation and back actions write to the shared MapData and
 * fire its events, so the other panels follow.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Models;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.Renlania.Map.Shared.PoiDetails;
using Ixvirel.RCL.Base;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Map;
using Ixvirel.RCL.Base.Routes;
using Ixvirel.Renlania.Map.Business;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public partial class DesktopPoiDetails
    {
        [Parameter]
        public MapData Data { get; set; }

        private List<Departure> Departures { get; set; }

        [Inject]
        private PublicTransportAPI PublicTransportAPI { get; set; } = null!;
        [Inject]
        private UserSettings UserSettings { get; set; }

        private Location Location = Location.Instance;
        private Config Config = Config.Instance;

        protected override void OnInitialized() => Data.SelectedPOIChanged += Data_SelectedPOIChanged;

        /// <summary>
        /// Leaves Departures null when there is no POI, when the POI has no transport ID, or when
        /// the fetch throws, because the empty catch swallows every exception.
        /// </summary>
        private async Task UpdateDeparturesAsync()
        {
            try
            {
                GeoObj poi = Data.SelectedPOI;
                if (poi is null || !poi.Has("PUBLIC_TRANSPORT_ID"))
                    return;

                // A POI without a track value is queried with an empty track string.
                List<Departure> departures = await PublicTransportAPI.GetAsync(poi.Get("PUBLIC_TRANSPORT_ID", ""), poi.Get("PUBLIC_TRANSPORT_TRACK", ""));
                // A reply that arrives after another POI was selected is dropped.
                if (poi == Data.SelectedPOI) Departures = departures;
                StateHasChanged();
            }
            catch { }
        }

        private async Task Data_SelectedPOIChanged()
        {
            // Clearing the list first keeps the previous POI's departures from showing while the
            // new request is still pending.
            Departures = null;
            StateHasChanged();

            await UpdateDeparturesAsync();
        }

        /// <summary>
        /// Opens the route view with an empty start, so the user must pick a start point before a
        /// route exists.
        /// </summary>
        private async Task OnNavigation()
        {
            Data.SelectedStart = null;
            Data.RouteDisplayed = true;
            Data.FireRouteDisplayedChanged();
            StateHasChanged();
        }


        private async Task OnClickBack()
        {
            Data.SelectedPOI = null;
            await Data.FireSelectedPOIChanged();
        }
    }

}
