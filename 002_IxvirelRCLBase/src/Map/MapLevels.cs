/*
 * Lists the floor levels of the location, or of the building at the map's centre, as clickable
 * entries and highlights the map's current level. InitAsync stores the map view, has MapLevelUtil
 * load location info with the map options' API key, subscribes to LevelChanged and takes the level
 * list. Nothing renders until then. A click turns tracking off and then sets the level. The
 * LevelChanged handler re-renders so the highlight moves. The list arrives sorted by id, highest
 * first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Ixvirel.NET.OnlineDB;

using Microsoft.AspNetCore.Components;

namespace Ixvirel.RCL.Base.Map
{
    public class MapLevels : ComponentBase
    {
        [Inject] HttpClient HttpClient { get; set; }

        [Inject] Microsoft.JSInterop.IJSRuntime JsRuntime { get; set; }

        private MapLevelUtil mapLevelUtil = new MapLevelUtil();

        /// <summary>
        /// Null until InitAsync sets it. With an empty API key MapLevelUtil loads nothing, so this
        /// becomes an empty list and only the empty container renders.
        /// </summary>
        private List<MapLevelUtil.MapLevelJson> levels = null;

        private MapView mapView = null;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (levels != null)
            {
                // The map view is non-null here, because levels is only set in InitAsync after
                // mapView is assigned.
                var currentLevel = mapView.GetLevel();

                __builder.AddContent(0, "    ");
                __builder.OpenElement(1, "div");
                __builder.AddAttribute(2, "class", "map-levels");
                __builder.AddMarkupContent(3, "\r\n");

                // Each loop pass gets its own variable, so each click handler opens its own level.
                foreach (var level in levels)
                {
                    string strLevelCSSClass = "map-level";
                    string strLevelDivCSSClass = "map-level-label";

                    // Matching is by id. If the map's current level is not in the list, no entry
                    // is highlighted.
                    if (level.id == currentLevel)
                    {
                        strLevelCSSClass += " map-level-selected";
                        strLevelDivCSSClass += " map-level-label-selected";
                    }

                    __builder.AddContent(4, "            ");
                    __builder.OpenElement(5, "div");
                    __builder.AddAttribute(6, "class", strLevelCSSClass);
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(7, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, (Microsoft.AspNetCore.Components.Web.MouseEventArgs e) => OnOpenLevel(level)));
                    __builder.AddMarkupContent(8, "\r\n                ");
                    __builder.OpenElement(9, "div");
                    __builder.AddAttribute(10, "class", strLevelDivCSSClass);
                    __builder.AddContent(11, level.name);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(12, "\r\n            ");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(13, "\r\n");
                }

                __builder.AddContent(14, "    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(15, "\r\n");
            }
        }

        /// <summary>
        /// Tracking mode goes to None before the level is set, in that order.
        /// </summary>
        private async Task OnOpenLevel(MapLevelUtil.MapLevelJson level)
        {
            await mapView.SetTrackingModeAsync(MapTrackingMode.None);
            await mapView.SetLevelAsync(level.id);
        }

        public async Task InitAsync(MapView mapView)
        {
            this.mapView = mapView;

            // If the HTTP request fails, the exception propagates from here. levels then stays
            // null, nothing renders, and LevelChanged is never subscribed.
            await mapLevelUtil.InitAsync(HttpClient, mapView, mapView.MapOptions.apiKey);

            mapView.Events.LevelChanged += Events_LevelChanged;

            // Read once here: the levels of the building at the view's centre, or of the
            // location. UpdateAsync is never called, so the list does not follow later map moves
            // between buildings.
            levels = mapLevelUtil.Levels;

            StateHasChanged();
        }

        /// <summary>
        /// The level argument is not used, because the render reads the current level from the map
        /// again.
        /// </summary>
        private async Task Events_LevelChanged(int level)
        {
            StateHasChanged();
        }
    }
}
