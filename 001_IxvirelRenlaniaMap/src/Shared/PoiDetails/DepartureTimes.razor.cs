/*
 * Renders a departure board: a header row of localized column labels, then one row per departure
 * showing a coloured line badge, the direction over the track, and the time over the delay. A
 * departure missing its line or track is skipped. The helper methods turn raw departure strings
 * into display text and inline styles. Each lookup uses the injected user language. Every element
 * gets the scope attribute so that styles scoped by it apply.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.Renlania.Map.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Ixvirel.Renlania.Map.Shared.PoiDetails
{

    public class DepartureTimes : ComponentBase
    {
        /// <summary>
        /// Added to every element rendered here, including the raw br markup strings, because an
        /// element without it falls outside selectors scoped to this component.
        /// </summary>
        private const string ScopeAttribute = "b-gtghiue1dl";

        /// <summary>
        /// Supplies UserLanguage for each AppStrings lookup in the header labels and in the track
        /// replacements.
        /// </summary>
        [Inject]
        UserSettings UserSettings { get; set; }

        /// <summary>
        /// The empty default means that, when no list is passed, only the header is rendered, with
        /// no rows.
        /// </summary>
        [Parameter]
        public List<Departure> Departures { get; set; } = new List<Departure>();


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dep-wrapper");
            builder.AddAttribute(2, ScopeAttribute);

            // header
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "header-wrapper");
            builder.AddAttribute(5, ScopeAttribute);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "inner");
            builder.AddAttribute(8, ScopeAttribute);

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "item left");
            builder.AddAttribute(11, ScopeAttribute);
            // Header labels are looked up again on each render, so a changed UserLanguage shows
            // after the next render.
            builder.AddContent(12, AppStrings.Get("DEPARTURE.LINE", UserSettings.UserLanguage));
            builder.CloseElement();

            builder.AddMarkupContent(13, "\n            ");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "item fill");
            builder.AddAttribute(16, ScopeAttribute);
            builder.AddContent(17, AppStrings.Get("DEPARTURE.DESTINATION", UserSettings.UserLanguage));
            builder.CloseElement();

            builder.AddMarkupContent(18, "\n            ");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "item right");
            builder.AddAttribute(21, ScopeAttribute);
            builder.AddContent(22, AppStrings.Get("DEPARTURE.DEPARTURE_IN", UserSettings.UserLanguage));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // departures
            builder.AddMarkupContent(23, "\n\n    ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "main-wrapper");
            builder.AddAttribute(26, ScopeAttribute);
            foreach (var departure in Departures)
            {
                // This filter also keeps GetStyle safe, because it calls dep.Line.Contains and
                // would throw on a null line.
                if (string.IsNullOrEmpty(departure.Line) || string.IsNullOrEmpty(departure.Track))
                {
                    continue;
                }

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "item orange");
                builder.AddAttribute(29, ScopeAttribute);

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "line");
                // The badge colour depends on the line name first, and falls back to the track
                // only when no line rule matches.
                builder.AddAttribute(32, "style", GetStyle(departure));
                builder.AddAttribute(33, ScopeAttribute);
                builder.OpenElement(34, "span");
                builder.AddAttribute(35, ScopeAttribute);
                builder.AddContent(36, departure.Line);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(37, "\n                ");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "dest");
                builder.AddAttribute(40, ScopeAttribute);
                builder.OpenElement(41, "span");
                builder.AddAttribute(42, ScopeAttribute);
                builder.AddContent(43, departure.Direction);
                builder.AddMarkupContent(44, "<br " + ScopeAttribute + ">");
                builder.OpenElement(45, "small");
                builder.AddAttribute(46, ScopeAttribute);
                builder.AddContent(47, ReplaceTrack(departure.Track));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(48, "\n                ");
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "dep-in");
                builder.AddAttribute(51, ScopeAttribute);
                builder.OpenElement(52, "span");
                builder.AddAttribute(53, ScopeAttribute);
                builder.AddContent(54, departure.Time);
                builder.AddMarkupContent(55, "<br " + ScopeAttribute + ">");
                builder.OpenElement(56, "small");
                // The delay text turns orange only for a positive integer delay, while the text
                // itself comes from GetDelayInMinutes.
                builder.AddAttribute(57, "style", GetStyleForDelay(departure.Delay));
                builder.AddAttribute(58, ScopeAttribute);
                builder.AddContent(59, GetDelayInMinutes(departure.Delay));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Example: "3" gives "+3 min", while null, "" or "0" give an empty string. Any other text
        /// is wrapped as it stands, so "-2" gives "+-2 min".
        /// </summary>
        string GetDelayInMinutes(string delay)
        {
            if (string.IsNullOrEmpty(delay) || delay.Equals("0"))
            {
                return "";
            }
            return "+" + delay + " min";
        }

        /// <summary>
        /// Example: "5" gives the orange colour, while "0", "-2", "abc" or null give no style,
        /// since TryParse fails on non-numbers and null.
        /// </summary>
        string GetStyleForDelay(string delay)
        {
            if (!int.TryParse(delay, out var intDelay))
            {
                return "";
            }

            if (intDelay <= 0)
            {
                return "";
            }

            return "color:rgb(239,165,0)";
        }

        /// <summary>
        /// The three replacements ignore case and run in order, so "Bstg. 4" becomes the localized
        /// bus word followed by " 4". Text inserted by an earlier step is searched again by the
        /// later steps.
        /// </summary>
        string ReplaceTrack(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return "";
            }

            val = val.Replace("Bstg.", AppStrings.Get("DEPARTURE.BUS", UserSettings.UserLanguage), StringComparison.CurrentCultureIgnoreCase);
            val = val.Replace("Fern", AppStrings.Get("DEPARTURE.TRACK", UserSettings.UserLanguage), StringComparison.CurrentCultureIgnoreCase);
            val = val.Replace("Regio", AppStrings.Get("DEPARTURE.REGIO", UserSettings.UserLanguage), StringComparison.CurrentCultureIgnoreCase);

            return val;
        }

        /// <summary>
        /// The first matching rule wins. A line containing "ICE" anywhere, such as "ICE 578", gets
        /// red, and exactly "S8" or "S9" get their own colours. Only after the line checks is a
        /// track containing "Bstg" given pink.
        /// </summary>
        string GetStyle(Models.Departure dep)
        {
            if (dep.Line.Contains("ICE", StringComparison.CurrentCultureIgnoreCase))
            {
                // red
                return "background-color: rgb(240, 20, 20);color: rgb(255, 255, 255)";
            }
            else if (dep.Line.Equals("S8", StringComparison.CurrentCultureIgnoreCase))
            {
                return "background-color: rgb(139, 198, 62);color: rgb(0, 0, 0);";
            }
            else if (dep.Line.Equals("S9", StringComparison.CurrentCultureIgnoreCase))
            {
                // purple
                return "background-color: rgb(144, 38, 143);color: rgb(255, 255, 255);";
            }
            else if (!string.IsNullOrEmpty(dep.Track) && dep.Track.Contains("Bstg", StringComparison.CurrentCultureIgnoreCase))
            {
                // pink
                return "background-color: rgb(165, 4, 124);color: rgb(255, 255, 255);";
            }

            // Any other line, such as "U2" on a normal track, gets black with white text.
            return "background-color: rgb(0, 0, 0);color: rgb(255, 255, 255);";
        }

    }
}
