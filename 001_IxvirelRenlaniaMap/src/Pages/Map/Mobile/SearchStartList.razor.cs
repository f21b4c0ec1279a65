/*
 * Renders a mobile search panel for choosing a starting point of interest from UserSettings.POIs.
 * On each render it keeps the POIs that have a NAME matching the typed SearchValue as a
 * case-insensitive substring, and gathers the sub-category GUIDs listed in those matches. Only
 * chips for those sub-categories, or for the selected one, are shown, and the result list is
 * narrowed further by the selected chip, if any. Typing updates SearchValue and clicking a chip
 * toggles SelectedSubCategory; both re-render and recompute everything. Picking a result writes it
 * to the shared MapData and fires its change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Microsoft.JSInterop;

namespace Ixvirel.Renlania.Map.Pages.Map.Mobile
{
    public class SearchStartList : ComponentBase
    {
        [Inject]
        private UserSettings UserSettings { get; set; }

        [Parameter]
        public HashSet<Guid> ValidSubCategories { get; set; } = new HashSet<Guid>();

        private Config Config = Config.Instance;
        private Location Location = Location.Instance;

        private string SearchValue = "";

        /// <summary>
        /// Null means no sub-category filter is applied; OnClickSubCategory toggles it.
        /// </summary>
        public GeoObj SelectedSubCategory;

        [Parameter]
        public bool IsVisible { get; set; }

        [Parameter]
        public MapData Data { get; set; }

        [Parameter]
        public EventCallback CloseClicked { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            string searchIcon = "/images/icons/ICO-Search.svg";
            string containerClass = "bottom-search-container";
            // IsVisible only adds a CSS class, and the panel and its filtering still run while
            // hidden.
            if (IsVisible)
            {
                containerClass += " visible";
            }

            // POIs without a NAME key are dropped first, so the props["NAME"] lookup on the next
            // line always finds the key.
            List<GeoObj> searchResults = UserSettings.POIs.Where(p => p.props.ContainsKey("NAME")).ToList();
            // An empty SearchValue matches every name, because every string contains the empty
            // string. For example, "Gate" matches "Departure gate B" once both are lower-cased.
            searchResults = searchResults.Where(p => p.props["NAME"].ToLower().Contains(SearchValue.ToLower())).ToList();

            // Built only from the current matches, so chips for sub-categories with no matching
            // POI disappear as the user types.
            HashSet<Guid> validSubcategories = new HashSet<Guid>();
            foreach (GeoObj result in searchResults)
            {
                // SUBCATEGORIES holds GUID strings separated by semicolons. RemoveEmptyEntries
                // skips blank entries, so "a;;b" yields two entries, and the set ignores
                // duplicates. An entry that is not a valid GUID makes Guid.Parse throw a
                // FormatException during rendering.
                result.Get("SUBCATEGORIES", "")
                    .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .ToList()
                    .ForEach(c => validSubcategories.Add(Guid.Parse(c)));
            }

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", containerClass);

            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "search-bar");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "search-icon");
            __builder.OpenElement(6, "img");
            __builder.AddAttribute(7, "src", searchIcon);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(8, "\n        ");
            __builder.OpenElement(9, "input");
            __builder.AddAttribute(10, "class", "search-input");
            __builder.AddAttribute(11, "placeholder", AppStrings.Get("SEARCH.PLACEHOLDER", UserSettings.UserLanguage));
            __builder.AddAttribute(12, "value", BindConverter.FormatValue(SearchValue));
            // The binder writes each keystroke into SearchValue, and the event then re-renders the
            // component, rerunning the filtering above. SetUpdatesAttributeName tells the renderer
            // that this handler updates value, which keeps the DOM input and the field in sync.
            __builder.AddAttribute(13, "oninput", EventCallback.Factory.CreateBinder(this, new Action<string>(value => SearchValue = value), SearchValue));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\n        ");
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "search-cancel");
            __builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClose));
            __builder.AddMarkupContent(18, "<img src=\"/images/icons/ICO-Cancel.svg\">");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(19, "\n    ");

            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "search-container");
            __builder.OpenElement(22, "div");
            __builder.AddAttribute(23, "class", "search-filter-bar");
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "map-categories-container");
            // IsValid keeps the selected chip visible even when the current search no longer
            // matches it, so the user can still clear the filter.
            foreach (GeoObj subCategory in UserSettings.SubCategories.Where(c => IsValid(validSubcategories, c.uid)))
            {
                string categoryClass = SelectedSubCategory != null && subCategory.uid == SelectedSubCategory.uid ? "map-category selected" : "map-category";
                __builder.OpenElement(26, "div");
                __builder.AddAttribute(27, "class", categoryClass);
                __builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickSubCategory(subCategory)));
                __builder.OpenElement(29, "img");
                __builder.AddAttribute(30, "class", "map-category-icon");
                __builder.AddAttribute(31, "src", subCategory.Get("ICON", ""));
                __builder.CloseElement();
                __builder.AddMarkupContent(32, "\n                        ");
                __builder.AddContent(33, subCategory.Get("NAME", ""));
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(34, "\n        ");

            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "search-items-container");
            foreach (GeoObj poi in searchResults)
            {
                string name = poi.Get("NAME", "");
                string icon = poi.props.ContainsKey("ICON") ? poi.props["ICON"] : "";
                if (!name.ToLower().Contains(SearchValue.ToLower()))
                {
                    continue;
                }
                // Guid.ToString() yields lower-case hyphenated text, so lowering SUBCATEGORIES
                // makes this test case-insensitive. It checks containment in the raw string rather
                // than parsing the list.
                if (SelectedSubCategory != null && !poi.Get("SUBCATEGORIES", "").ToLower().Contains(SelectedSubCategory.uid.ToString()))
                {
                    continue;
                }

                __builder.OpenElement(37, "div");
                __builder.AddAttribute(38, "class", "search-item");
                // Each item's lambda captures its own poi, so a click selects exactly that row.
                __builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnReturnPoi(poi)));
                if (!string.IsNullOrEmpty(icon))
                {
                    __builder.OpenElement(40, "img");
                    __builder.AddAttribute(41, "class", "search-item-icon");
                    __builder.AddAttribute(42, "src", icon);
                    __builder.CloseElement();
                }
                __builder.OpenElement(43, "div");
                __builder.AddAttribute(44, "class", "item-name");
                __builder.AddContent(45, name);
                __builder.CloseElement();
                __builder.AddMarkupContent(46, "\n                        ");
                __builder.OpenElement(47, "div");
                __builder.AddAttribute(48, "class", "item-info-line");

                // The level shows "-" when COORD is missing or yields no position. BUILDING.NAME
                // and AREA fall back to empty text, which leaves only the label prefix.
                Position position = poi.props.ContainsKey("COORD") ? Position.GetPositionFromString(poi.props["COORD"]) : null;
                string level = "-";
                if (position != null)
                {
                    level = position.level.ToString();
                }

                __builder.OpenElement(49, "div");
                __builder.AddAttribute(50, "class", "info-item");
                __builder.AddContent(51, "Terminal ");
                __builder.AddContent(52, poi.Get("BUILDING.NAME", ""));
                __builder.CloseElement();
                __builder.AddMarkupContent(53, "\n                            ");
                __builder.OpenElement(54, "div");
                __builder.AddAttribute(55, "class", "info-item");
                __builder.AddContent(56, "Level ");
                __builder.AddContent(57, level);
                __builder.CloseElement();
                __builder.AddMarkupContent(58, "\n                            ");
                __builder.OpenElement(59, "div");
                __builder.AddAttribute(60, "class", "info-item");
                __builder.AddContent(61, "Area ");
                __builder.AddContent(62, poi.Get("AREA", ""));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        private void OnReturnPoi(GeoObj poi)
        {
            // Data must be supplied by the parent, or this line throws. The start is assigned
            // before the event fires so that listeners read the new value.
            Data.SelectedStart = poi;
            Data.FireSelectedStartChanged();   
        }

        private void OnClose()
        {
            // Closing is left to the parent, which controls IsVisible; this component does not
            // hide itself.
            CloseClicked.InvokeAsync();
        }

        private void OnClickSubCategory(GeoObj subCategory)
        {
            // Clicking the chip that is already selected clears the filter, and clicking any other
            // chip replaces it, so at most one sub-category filters the list at a time.
            if (SelectedSubCategory == subCategory)
            {
                SelectedSubCategory = null;
            }
            else
            {
                SelectedSubCategory = subCategory;
            }
            // Requests a re-render so the chip highlight and the filtered list reflect the new
            // selection.
            StateHasChanged();
        }

        /// <summary>
        /// Called once per sub-category on every render, with the set built from the current
        /// matches.
        /// </summary>
        private bool IsValid(HashSet<Guid> validSubcategories, Guid uid)
        {
            // guard
            // if the searchResult is already valid when loaded it remains true
            if (validSubcategories.Contains(uid)) return true;

            // if search matches searchResults with selected category will be shown
            if (SelectedSubCategory != null)
            {
                if (SelectedSubCategory.uid.Equals(uid)) return true;
            }
            return false;
        }
    }
}
