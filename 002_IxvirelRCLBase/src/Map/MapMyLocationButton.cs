/*
 * Shows a my-location button whose icon reflects the map's tracking mode. Each click steps the
 * mode through None, then Position, then PositionAndCompass, then back to None. InitAsync stores
 * the map view and subscribes to TrackingModeChanged, whose handler only triggers a re-render.
 * GetImageURL then reads the mode from the map afresh. Unlike the other map buttons, this one
 * renders before InitAsync, showing the inactive icon, and its clicks do nothing until then.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Ixvirel.NET.OnlineDB;

using Microsoft.AspNetCore.Components;

namespace Ixvirel.RCL.Base.Map
{
    public class MapMyLocationButton : ComponentBase
    {
        [Inject] HttpClient HttpClient { get; set; }

        [Inject] Microsoft.JSInterop.IJSRuntime JsRuntime { get; set; }

        private MapView mapView = null;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "map-my-location");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(2, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnMyLocationClick));
            __builder.AddMarkupContent(3, "\r\n    ");
            __builder.OpenElement(4, "img");
            __builder.AddAttribute(5, "src", GetImageURL());
            __builder.AddAttribute(6, "class", "mylocation-image");
            __builder.CloseElement();
            __builder.AddMarkupContent(7, "\r\n");
            __builder.CloseElement();
        }

        public string GetImageURL()
        {
            if (mapView == null)
                return "/icons/map_my_location.png";

            var mode = mapView.GetTrackingMode();

            // Both Position and PositionAndCompass get the active icon; only None shows the plain
            // one.
            if (mode == MapTrackingMode.None)
                return "/icons/map_my_location.png";

            return "/icons/map_my_location_active.png";
        }

        public async Task InitAsync(MapView mapView)
        {
            this.mapView = mapView;

            this.mapView.Events.TrackingModeChanged += Map_TrackingModeChanged;

            StateHasChanged();
        }

        /// <summary>
        /// The mode argument is ignored, because GetImageURL asks the map for the mode during
        /// render.
        /// </summary>
        private async Task Map_TrackingModeChanged(MapTrackingMode mode)
        {
            StateHasChanged();
        }

        private async Task OnMyLocationClick()
        {
            // Before InitAsync there is no map to step.
            if (mapView == null)
                return;

            // The next mode is derived from the map's current mode, not from a local copy. This
            // way a change made elsewhere, such as MapLevels setting None, is respected.
            var mode = mapView.GetTrackingMode();

            if (mode == MapTrackingMode.None)
            {
                mode = MapTrackingMode.Position;
            }
            else if (mode == MapTrackingMode.Position)
            {
                mode = MapTrackingMode.PositionAndCompass;
            }
            else
            {
                // Reached from PositionAndCompass and from any other mode value, so the cycle
                // always returns to None.
                mode = MapTrackingMode.None;
            }

            // The icon is redrawn from the map's mode after this call, through the click's own
            // re-render and through the TrackingModeChanged handler.
            await mapView.SetTrackingModeAsync(mode);
        }
    }
}
