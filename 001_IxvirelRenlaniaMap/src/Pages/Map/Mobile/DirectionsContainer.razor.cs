/*
 * Renders the mobile directions panel for the route in Data: the destination name, a close button,
 * distance and duration, and a clickable list of steps. Tapping a step zooms the map to that step
 * unless the map is tracking. Visibility only toggles a CSS class, so the panel is always in the
 * DOM, and closing is left to the parent through CloseClicked. Step instructions are rendered as
 * markup after their [NAME] placeholder is filled.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.RCL.Base;
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Routes;
using Route = Ixvirel.RCL.Base.Routes.Route;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace Ixvirel.Renlania.Map.Pages.Map.Mobile
{
    public class DirectionsContainer : ComponentBase
    {
        [Inject]
        private UserSettings UserSettings { get; set; }
        private Ixvirel.Renlania.Map.Data.Location Location = Ixvirel.Renlania.Map.Data.Location.Instance;
        private Ixvirel.Renlania.Map.Data.Config Config = Ixvirel.Renlania.Map.Data.Config.Instance;

        [Parameter]
        public bool IsVisible { get; set; }

        [Parameter]
        public EventCallback CloseClicked { get; set; }

        [Parameter]
        public MapData Data { get; set; }

        private string GetStepInstructions(Route.Step step)
        {
            // Only the inserted POI name is HTML-encoded, so "A&B" becomes "A&amp;B". The rest of
            // Instructions goes into the MarkupString unchanged. This method needs
            // Data.SelectedPOI to be set whenever a route is shown.
            return step.Instructions.Replace("[NAME]", System.Net.WebUtility.HtmlEncode(Data.SelectedPOI.Get("NAME", "")));
        }

        private void OnCloseClicked()
        {
            // The panel keeps no visibility state of its own. The parent must clear IsVisible in
            // response.
            CloseClicked.InvokeAsync(null);
        }

        private async Task OnRouteStep(Route.Step step)
        {
            // The step's surrounding rectangle is scaled by 1.4 to leave a margin, then given a
            // minimum size of 0.001 on each side, so a very short step still gets a box to fit.
            Ixvirel.NET.OnlineDB.OnlineRect rect = step.GetSurroundingRect().Scale(1.4);
            rect = rect.EnsureMinSize(0.001, 0.001);
            Ixvirel.RCL.Base.Map.MapView map = Data.MapView;
            // Tapping a step changes the view only when no tracking mode is active, so it does not
            // fight a map that is following the user.
            if (map.GetTrackingMode() == Ixvirel.RCL.Base.Map.MapTrackingMode.None)
            {
                if (map.GetLevel() != rect.Level)
                {
                    // Level is switched first so the fitted box is shown on the step's floor.
                    await map.SetLevelAsync(rect.Level);
                }
                await map.FitBoundsAsync(rect.Lat1, rect.Lon1, rect.Lat2, rect.Lon2);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The POI is read here but used only when a route exists, which also requires
            // SelectedPOI to be non-null.
            GeoObj poi = Data.SelectedPOI;
            LocRoute route = null;
            // Directions show only for a successful result with valid route data;
            // otherwise only the empty container is drawn.
            if (Data.Route != null && Data.Route.State == LocRouteCalcResultState.Success && Data.Route.Route != null && Data.Route.Route.Data.Valid)
            {
                route = Data.Route.Route;
            }
            // IsVisible only adds the "visible" class. Showing and hiding is left to the
            // stylesheet.
            string containerClass = IsVisible ? "directions-container visible" : "directions-container";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", containerClass);
            if (route != null)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "container-title");
                builder.AddContent(4, poi.Get("NAME", ""));
                builder.CloseElement();

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseClicked));
                builder.AddAttribute(8, "class", "container-cancel");
                builder.AddMarkupContent(9, "<img src=\"/images/icons/ICO-Cancel.svg\">");
                builder.CloseElement();

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "navigation-data");

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "navigation-data-item");
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "data-title");
                builder.AddContent(17, AppStrings.Get("POI.DIST", UserSettings.UserLanguage));
                builder.CloseElement();
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "data-amount");
                // Distance and duration come as ready-made text from the route data, so no unit
                // formatting happens here.
                builder.AddContent(21, route.Data.Distance.Text);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "navigation-data-item");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "data-title");
                builder.AddContent(27, AppStrings.Get("POI.TIME", UserSettings.UserLanguage));
                builder.CloseElement();
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "data-amount");
                builder.AddContent(31, route.Data.Duration.Text);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "directions-inner");
                // Each step card's click lambda captures its own step, so tapping a card zooms to
                // that step.
                foreach (Route.Step step in route.Data.Steps)
                {
                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", "direction-item");
                    builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRouteStep(step)));

                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "direction-title");
                    // Rendering as MarkupString lets instructions carry HTML, which is why the
                    // name is encoded in GetStepInstructions.
                    builder.AddContent(40, (MarkupString)GetStepInstructions(step));
                    builder.CloseElement();

                    builder.OpenElement(42, "img");
                    builder.AddAttribute(43, "class", "direction-icon");
                    // The icon path is chosen per step by RouteConsts from the step's own data.
                    builder.AddAttribute(44, "src", RouteConsts.GetDirectionImage(step));
                    builder.CloseElement();

                    builder.AddMarkupContent(46, "<div class=\"direction-bottom\"><div class=\"line\"></div></div>");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
