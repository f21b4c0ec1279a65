/*
 * Renders the desktop subcategory choices and keeps at most one selected subcategory. IsValid
 * decides which entries count as available. OnClick toggles the selection and reports it, possibly
 * null, to whatever is assigned to SubCategorySelected.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public partial class DesktopSubCategories : ComponentBase
    {
        [Inject] private UserSettings UserSettings { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        private Location Location = Location.Instance;
        private Config Config = Config.Instance;
        [Parameter]
        public HashSet<Guid> ValidSubCategories { get; set; } = new HashSet<Guid>();
        public Action<GeoObj> SubCategorySelected;

        public GeoObj SelectedSubCategory;
        /// <summary>
        /// An entry is valid if its uid is in ValidSubCategories or it is the current selection, so
        /// the chosen subcategory stays valid after it drops out of the set; with an empty set only
        /// the selected entry, if any, returns true.
        /// </summary>
        private bool IsValid(Guid uid)
        {
            if (ValidSubCategories.Contains(uid))
            {
                return true;
            }
    
            if (SelectedSubCategory != null)
            {
                if (SelectedSubCategory.uid.Equals(uid))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnClick(GeoObj subCategory)
        {
            // Clicking the selected entry again clears the selection and subscribers receive null;
            // clicking any other entry replaces it.
            if(SelectedSubCategory == subCategory)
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
    }
}
