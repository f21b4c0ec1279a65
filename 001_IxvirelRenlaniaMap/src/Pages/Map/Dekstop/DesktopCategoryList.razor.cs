/*
 * Renders one clickable entry for each category in the injected UserSettings.Categories. Each
 * entry shows the category's ICON value as the image source and its NAME as text, and each falls
 * back to an empty string when missing. Clicking an entry reports that category's uid to the
 * parent through CategoryClicked; the component keeps no selection state of its own.
 */
using System;
using Ixvirel.Renlania.Map.Data;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public class DesktopCategoryList : ComponentBase
    {
        [Inject]
        private UserSettings UserSettings { get; set; }

        private Config Config = Config.Instance;

        [Parameter]
        public EventCallback<Guid> CategoryClicked { get; set; }

        [Parameter]
        public string SearchValue { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "desktop-sidebar-categorylist");
            // Entries follow the order of the Categories collection, and an empty collection
            // renders only the empty container.
            foreach (GeoObj category in UserSettings.Categories)
            {
                // Every iteration reuses sequence numbers 2 to 11, which is how the renderer
                // matches repeated elements across renders.
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "desktop-category");
                // The foreach variable is fresh on each iteration, so each lambda captures its own
                // category rather than the last one in the loop.
                __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCategoryClicked(category)));
                __builder.OpenElement(5, "img");
                __builder.AddAttribute(6, "class", "category-icon");
                __builder.AddAttribute(7, "src", category.Get("ICON", ""));
                __builder.CloseElement();
                __builder.AddMarkupContent(8, "\n            ");
                __builder.OpenElement(9, "div");
                __builder.AddAttribute(10, "class", "category-name");
                __builder.AddContent(11, category.Get("NAME", ""));
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        private void OnCategoryClicked(GeoObj category)
        {
            CategoryClicked.InvokeAsync(category.uid);
        }
    }
}
