/*
 * Holds the desktop search box text and reports edits to the owner through the InputChanged
 * action. Every assignment to SearchValue is pushed into an InputHelper, whose OnChanged event
 * calls back here and raises InputChanged. The handler ignores the string it receives, so the
 * owner reads the text itself. When the map opens in search mode, the preset search text is loaded
 * at initialisation and InputChanged is raised once after the first render.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Pages.Map.Data;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public partial class DesktopSearch : ComponentBase
    {
        public string searchValue = "";
        [Inject] private UserSettings UserSettings { get; set; }

        [Parameter]
        public GeoObj SelectedCategory { get; set; }

        [Parameter]
        public EventCallback CancelClicked { get; set; }

        [Parameter]
        public MapOpenParams OpenParams { get; set; }

        public Action InputChanged;
        private InputHelper searchHelper;



        protected override void OnInitialized()
        {
            // Must be created before anything assigns SearchValue, because the setter pushes into
            // this helper; the search-mode assignment just below depends on that order.
            searchHelper = new InputHelper(350);
            searchHelper.OnChanged += SearchHelper_OnApplySearch;

            if (OpenParams.Kind == MapOpenParams.MapOpenParamsKind.Search)
            {
                SearchValue = OpenParams.Search;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Raised after the first render rather than in OnInitialized, and InputChanged
                // must already be assigned by the owner at this point.
                if(OpenParams.Kind == MapOpenParams.MapOpenParamsKind.Search)
                {
                    InputChanged.Invoke();
                }
            }
        }

        private void OnCancelClicked()
        {
            CancelClicked.InvokeAsync(null);
        }

        private async Task SearchHelper_OnApplySearch(string val)
        {
            InputChanged.Invoke();
        }

        public string SearchValue
        {
            get { return searchValue; }
            set
            {
                searchValue = value;
                searchHelper.PushInput(searchValue);
            }
        }
    }
}
