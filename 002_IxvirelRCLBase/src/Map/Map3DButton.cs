/*
 * Renders a clickable image that switches the map between 3D and 2D. Nothing is shown until
 * InitAsync has stored the map view and read its current 3D state. A click inverts the stored
 * flag, passes it to the map, then tilts the camera to pitch 50 for 3D or back to 0 for 2D.
 * InitAsync must be awaited before the button can appear or be clicked.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Ixvirel.NET.OnlineDB;

using Microsoft.AspNetCore.Components;

namespace Ixvirel.RCL.Base.Map
{
    public class Map3DButton : ComponentBase
    {
        [Inject] HttpClient HttpClient { get; set; }

        [Inject] Microsoft.JSInterop.IJSRuntime JsRuntime { get; set; }

        private MapView mapView = null;

        /// <summary>
        /// Null means the state has not been read yet, which keeps the button hidden.
        /// </summary>
        private bool? is3D = null;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Rendering nothing before InitAsync means OnToggleClick can never run with a null map
            // view or a null flag, so the cast in OnToggleClick holds.
            if (mapView != null && is3D != null)
            {
                __builder.AddContent(0, "    ");
                __builder.OpenElement(1, "div");
                __builder.AddAttribute(2, "class", "map-3d-button");
                __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(3, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnToggleClick));
                __builder.AddMarkupContent(4, "\r\n        ");
                __builder.OpenElement(5, "img");
                __builder.AddAttribute(6, "src", GetImageURL());
                __builder.AddAttribute(7, "class", "map-3d-button-image");
                __builder.CloseElement();
                __builder.AddMarkupContent(8, "\r\n    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(9, "\r\n");
            }
        }

        public string GetImageURL()
        {
            // The icon shows the mode a click switches to: when is3D is true, the 2D image is
            // shown.
            if (is3D == true)
                return "/icons/map_2d.jpg";
            else
                return "/icons/map_3d.jpg";
        }

        public async Task InitAsync(MapView mapView)
        {
            this.mapView = mapView;

            is3D = await this.mapView.Is3DAsync();

            // InitAsync is called from outside this component's own events, so an explicit
            // re-render is needed for the button to appear.
            StateHasChanged();
        }

        private async Task OnToggleClick()
        {
            // The flag is flipped locally before the map is told. The event callback re-renders
            // after the handler, so the icon follows.
            is3D = !is3D;
            await mapView.Set3DAsync((bool)is3D);

            if (is3D == true)
                await mapView.SetPitchAsync(50);
            else
                await mapView.SetPitchAsync(0);
        }
    }
}
