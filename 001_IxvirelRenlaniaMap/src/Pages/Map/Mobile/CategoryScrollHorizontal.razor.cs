/*
 * Renders a horizontal strip of cards for the POIs in the selected category, optionally narrowed
 * to one subcategory, and reports the clicked POI's uid through ItemClicked. The POI list comes
 * from UserSettings.POIs, so it follows the user's language. Each card shows an optional icon, the
 * name, and building, level and room rows, with labels from AppStrings and values from POI props.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvirel.Renlania.Map.Pages.Map.Mobile
{
    public class CategoryScrollHorizontal : ComponentBase
    {
        [Inject]
        private UserSettings UserSettings { get; set; }
        private Location Location = Location.Instance;
        private Config Config = Config.Instance;

        [Parameter]
        public Guid SelectedCategoryId { get; set; }

        [Parameter]
        public GeoObj SelectedSubCategory { get; set; }

        [Parameter]
        public EventCallback<Guid> ItemClicked { get; set; }

        /// <summary>
        /// Only the uid is passed up, so the parent must look the POI up again to use it.
        /// </summary>
        private Task ScrollItemClicked(GeoObj poi)
        {
            return ItemClicked.InvokeAsync(poi.uid);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // CATEGORY must equal the Guid's default string form exactly, such as
            // "3f2504e0-4f89-11d3-9a0c-0305e82c3301". Guid.ToString() is lower-case with hyphens,
            // so an upper-case CATEGORY value never matches.
            List<GeoObj> pois = UserSettings.POIs
                .Where(p => p.props.ContainsKey("CATEGORY") && p.props["CATEGORY"] == SelectedCategoryId.ToString())
                .ToList();

            if (SelectedSubCategory != null)
            {
                List<GeoObj> filtered = new List<GeoObj>();
                foreach (GeoObj item in pois)
                {
                    // SUBCATEGORIES holds semicolon-separated ids compared without case. For
                    // example, "x;;y" yields "x" and "y", and empty pieces are dropped. A POI
                    // without the property yields no ids and is filtered out.
                    bool inSubCategory = item.Get("SUBCATEGORIES", "")
                        .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Any(s => s.ToLower() == SelectedSubCategory.uid.ToString().ToLower());
                    if (inSubCategory)
                    {
                        filtered.Add(item);
                    }
                }
                pois = filtered;
            }

            // With no category selected, nothing is drawn, even though the filtering above has
            // already run.
            if (SelectedCategoryId != Guid.Empty)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "category-scroll");
                foreach (GeoObj poi in pois)
                {
                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "class", "scroll-item");
                    // Each iteration's lambda captures its own poi, so every card reports the POI
                    // it shows.
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ScrollItemClicked(poi)));

                    // The img element is emitted only when ICON is non-empty, to avoid a broken
                    // image.
                    if (!string.IsNullOrEmpty(poi.Get("ICON", "")))
                    {
                        builder.OpenElement(5, "img");
                        builder.AddAttribute(6, "class", "scroll-item-icon");
                        builder.AddAttribute(7, "src", poi.Get("ICON", ""));
                        builder.CloseElement();
                    }

                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "poi-name");
                    builder.AddContent(10, poi.Get("NAME", ""));
                    builder.CloseElement();

                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "poi-info-container");

                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "poi-building");
                    builder.OpenElement(16, "div");
                    // Values missing from a POI appear as empty text under their label, so every
                    // row is always present.
                    builder.AddContent(17, AppStrings.Get("POI.BUILDING", UserSettings.UserLanguage));
                    builder.CloseElement();
                    builder.OpenElement(19, "div");
                    builder.AddContent(20, poi.Get("BUILDING.NAME", ""));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(22, "div");
                    builder.AddAttribute(23, "class", "poi-level");
                    builder.OpenElement(24, "div");
                    builder.AddContent(25, AppStrings.Get("LEVEL.NAME", UserSettings.UserLanguage));
                    builder.CloseElement();
                    builder.OpenElement(27, "div");
                    builder.AddContent(28, poi.Get("LEVEL.NAME", ""));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "poi-room");
                    builder.OpenElement(32, "div");
                    builder.AddContent(33, AppStrings.Get("POI.ROOM", UserSettings.UserLanguage));
                    builder.CloseElement();
                    builder.OpenElement(35, "div");
                    builder.AddContent(36, poi.Get("AREA", ""));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
    }
}
