using static Ixvirel.Renlania.Map.Data.Location;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Ixvirel.Renlania.Map.Shared
{
    /// <summary>
    /// Displays the two buttons left of the map, to switch between floors and dimensions
    /// </summary>
    public class MapButtons : ComponentBase
    {
        private Data.Location Location = Data.Location.Instance; //the location parameters

        /// <summary>
        /// List of the location's floors
        /// </summary>
        private static List<Level> LevelList;

        /// <summary>
        /// Invoked when one level was clicked
        /// </summary>
        [Parameter]
        public EventCallback<int> LevelClicked { get; set; }

        /// <summary>
        /// Invoked when 3D button was clicked
        /// </summary>
        [Parameter]
        public EventCallback DimensionClicked { get; set; }

        /// <summary>
        /// Set by the user, specifies the currently selected floor.
        /// </summary>
        [Parameter]
        public int SelectedLevelId { get; set; }

        /// <summary>
        /// Renders one button per floor and the 3D button
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "map-buttons");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "map-buttons-floors");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "height: 100%; width: 100%; position:relative");
            builder.AddAttribute(6, "data-simplebar");
            // LevelList is static, so it is shared by every MapButtons instance and the last one
            // initialized decides the list that all of them render.
            foreach (var level in LevelList)
            {
                //mark the selected floor
                var cssClass = "map-floor-button";
                // Only the button whose id equals SelectedLevelId gets the "selected" class; if no
                // id matches, no button is marked.
                if (level.id == SelectedLevelId)
                {
                    cssClass += " selected";
                }

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", cssClass);
                // The lambda captures the loop variable, so each button reports its own level id.
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickFloor(level.id)));
                builder.AddContent(10, level.name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Sequence numbers stay fixed per source position, including inside the loop, so the
            // diff can match elements across renders.
            builder.AddMarkupContent(11, "\n    ");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "extra-button");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick3D()));
            builder.AddContent(15, "3D");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Called when the component is initialized
        /// </summary>
        protected override void OnInitialized()
        {
            // Reads the shared Location singleton once at initialization; later changes to its
            // levels are not picked up.
            LevelList = Location.Levels; //get the locations levels

            //order the levels by their id, descending
            LevelList = LevelList.OrderByDescending(l => l.id).ToList();
        }

        /// <summary>
        /// Called when one level is clicked
        /// </summary>
        /// <param name="floor">The level id that was clicked</param>
        private void OnClickFloor(int floor)
        {
            //invoke the level clicked action parameter
            LevelClicked.InvokeAsync(floor);

            //re-render the component
            StateHasChanged();
        }

        /// <summary>
        /// Called when the 3D button is clicked
        /// </summary>
        private void OnClick3D()
        {
            //invoke the dimension action parameter
            DimensionClicked.InvokeAsync();

            //re-render the component
            StateHasChanged();
        }

        /// <summary>
        /// Updates the level, is called from outside the component
        /// </summary>
        /// <param name="id">The level id</param>
        public void UpdateLevel(int id)
        {
            // Lets the parent change the highlighted floor without re-rendering itself, for
            // example when the floor is switched on the map rather than by a button.
            SelectedLevelId = id;
            StateHasChanged();
        }
    }
}
