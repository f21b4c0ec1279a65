/*
 * Lists points of interest on the desktop map and passes two user actions outward. A subcategory
 * picked in the child dropdown goes to the parent through OnSelectedSubCategory. A clicked POI is
 * stored on the shared MapData, which then raises its change notification.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public partial class DesktopPoiList : ComponentBase
    {
        [Inject] private UserSettings UserSettings { get; set; }
        private Location Location = Location.Instance;
        private Config Config = Config.Instance;

        [Parameter]
        public GeoObj SelectedCategory { get; set; }

        [Parameter]
        public string SearchValue { get; set; }

        [Parameter]
        public MapData Data { get; set; }

        [Parameter]
        public EventCallback<GeoObj> OnSelectedSubCategory { get; set; }

        /// <summary>
        /// Filled by the markup's component reference, so it is null until the first render has
        /// finished.
        /// </summary>
        private DesktopSubCategoriesDropdown SubCategoriesDropdown;
        [Parameter]
        public GeoObj SelectedSubCategory { get; set; }

        
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Subscribing only on the first render attaches the handler once; subscribing on every
            // render would add it again and fire each selection several times.
            if (firstRender)
            {
                SubCategoriesDropdown.SubCategorySelected += SelectedSubCategoryChanged;
            }
        }

        private void SelectedSubCategoryChanged(GeoObj selectedSubCategory)
        {
            SelectedSubCategory = selectedSubCategory;
            // The dropdown calls this through a plain Action rather than an EventCallback, so no
            // re-render happens automatically and one must be requested.
            StateHasChanged();

            OnSelectedSubCategory.InvokeAsync(selectedSubCategory);
        }

        async Task OnClickPoi(GeoObj poi)
        {
            // Assigned before firing so listeners that read Data.SelectedPOI see the clicked item.
            Data.SelectedPOI = poi;
            await Data.FireSelectedPOIChanged();
        }
    }

    
}
