/*
 * Renders a bar with two clickable labels, each of which opens a page in a new browser window or
 * tab. On click, the handler looks up a localized string by key and by the current language from
 * the injected UserSettings. It then passes that string to the JavaScript open function with the
 * "_blank" target through IJSRuntime.
 */
using System.Threading.Tasks;
using Ixvirel.Renlania.Map.Data;
using Ixvirel.RCL.Base.GeoObjs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Ixvirel.Renlania.Map.Pages.Map.Dekstop
{
    public class DesktopBottomButtons : ComponentBase
    {
        [Inject]
        private UserSettings UserSettings { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals tied to each source position so the renderer can
        /// diff successive renders. Keep them unique and unchanged when editing this tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "bottom-buttons");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "button");
            __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPrivacyPage));
            __builder.AddContent(5, "DATA PROTECTION");
            __builder.CloseElement();
            __builder.AddMarkupContent(6, "\n    ");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "button");
            __builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnImprintPage));
            __builder.AddContent(10, "PUBLICATION DETAILS");
            __builder.CloseElement();
            __builder.CloseElement();
        }

        async Task OnPrivacyPage()
        {
            // The language is read when the label is clicked, not when it is rendered, so a
            // language change made after rendering still selects the matching string.
            await JsRuntime.InvokeVoidAsync("open", AppStrings.Get("PRIVACY.URL", UserSettings.UserLanguage), "_blank");
        }

        async Task OnImprintPage()
        {
            await JsRuntime.InvokeVoidAsync("open", AppStrings.Get("IMPRINT.URL", UserSettings.UserLanguage), "_blank");
        }
    }
}
