/*
 * Backs a mobile search result list. Clicking a result reports its uid through ResultClicked.
 * Clicking a subcategory toggles it as the single selection. IsValid decides whether a uid passes
 * the subcategory filter.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;

namespace Ixvirel.Renlania.Map.Pages.Map.Mobile
{
    public partial class SearchList
    {
        [Inject]
        private UserSettings UserSettings { get; set; }

        [Parameter] public bool Visible { get; set; }
        [Parameter] public string SearchValue { get; set; }
        [Parameter] public EventCallback<Guid> ResultClicked { get; set; }

        public GeoObj SelectedSubCategory;

        private Config Config = Config.Instance;
        private Ixvirel.Renlania.Map.Data.Location Location = Ixvirel.Renlania.Map.Data.Location.Instance;

        protected override void OnInitialized()
        {
        }

        private void OnResultClicked(GeoObj result)
        {
            // Only the uid goes to the parent, not the GeoObj itself.
            ResultClicked.InvokeAsync(result.uid);
        }

        private void OnClickSubCategory(GeoObj subCategory)
        {
            // Clicking the selected subcategory again deselects it. Any other click replaces it,
            // so at most one subcategory is selected.
            if (SelectedSubCategory == subCategory)
            {
                SelectedSubCategory = null;
            }
            else
            {
                SelectedSubCategory = subCategory;
            }

            StateHasChanged();
        }

        /// <summary>
        /// A uid passes if it is in validSubcategories or equals the selected subcategory's uid.
        /// With an empty set and no selection, every uid fails. The selected subcategory's uid
        /// passes even when it is absent from the set.
        /// </summary>
        private bool IsValid(HashSet<Guid> validSubcategories, Guid uid)
        {
            if (validSubcategories.Contains(uid))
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
    }
}
