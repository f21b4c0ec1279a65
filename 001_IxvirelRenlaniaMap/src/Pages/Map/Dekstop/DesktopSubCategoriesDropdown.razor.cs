/*
 * Dropdown form of the desktop subcategory picker for one SelectedCategory. It tracks whether its
 * list is open and toggles a single subcategory selection, reporting each change through
 * SubCategorySelected, which DesktopPoiList subscribes to.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public partial class DesktopSubCategoriesDropdown
    {
        [Inject] private UserSettings UserSettings { get; set; }
        private Location Location = Location.Instance;
        private Config Config = Config.Instance;

        [Parameter]
        public GeoObj SelectedCategory { get; set; }

        [Parameter]
        public GeoObj SelectedSubCategory { get; set; }

        private bool IsDropdownOpen = false;

        public Action<GeoObj> SubCategorySelected;

        private void OnClick(GeoObj subCategory)
        {
            // Same toggle as the list view: choosing the current selection again sends null to the
            // subscriber, and any other choice sends the new subcategory.
            if (SelectedSubCategory == subCategory)
            {
                SelectedSubCategory = null;
            }
            else
            {
                SelectedSubCategory = subCategory;
            }

            SubCategorySelected.Invoke(SelectedSubCategory);
            StateHasChanged();
        }

        private void ToggleDropdown(bool newValue)
        {
            // Sets the state to the given value rather than flipping it, so repeated calls with
            // the same value leave it unchanged.
            IsDropdownOpen = newValue;
            StateHasChanged();
        }
    }
}
