/*
 * Shows a compass image rotated against the map's bearing, and turns the map back to bearing 0 on
 * click. InitAsync stores the map view, subscribes to its Rotate event and reads the first
 * bearing. Each Rotate event re-reads the bearing from the map and re-renders.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Ixvirel.NET.OnlineDB;

using Microsoft.AspNetCore.Components;

namespace Ixvirel.RCL.Base.Map
{
    public class MapCompassButton : ComponentBase
    {
        private MapView mapView = null;

        /// <summary>
        /// Whole degrees: the int cast truncates, so a bearing of 37.9 is stored as 37.
        /// </summary>
        private int bearing = 0;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "map-compass");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(2, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnCompassClick));
            __builder.AddMarkupContent(3, "\r\n    ");
            __builder.OpenElement(4, "img");
            __builder.AddAttribute(5, "src", "/icons/map_compass.png");
            __builder.AddAttribute(6, "class", "compass-image");
            __builder.AddAttribute(7, "style", GetCSSStyle());
            __builder.CloseElement();
            __builder.AddMarkupContent(8, "\r\n");
            __builder.CloseElement();
        }

        public string GetCSSStyle()
        {
            // The sign is negated so the image counter-rotates: a bearing of 90 gives
            // rotate(-90deg), keeping the needle on map north.
            return $"transform: rotate({-bearing}deg);";
        }

        public async Task InitAsync(MapView mapView)
        {
            this.mapView = mapView;

            this.mapView.Events.Rotate += Map_OnRotate;

            bearing = (int)await mapView.GetBearingAsync();

            StateHasChanged();
        }

        /// <summary>
        /// The event carries no value, so the bearing is fetched again before the redraw.
        /// </summary>
        private async Task Map_OnRotate()
        {
            bearing = (int)await mapView.GetBearingAsync();

            StateHasChanged();
        }

        private async Task OnCompassClick()
        {
            await mapView.RotateToAsync(0);
        }
    }
}
