/*
 * Builds the HTML detail block shown for a POI. It writes the description first, then link, phone,
 * email and opening-hours sections, each under a heading looked up in AppStrings for the given
 * language. Sections with no data are left out, and the result is an empty string when a POI has
 * none of them.
 */
using Ixvirel.RCL.Base.GeoObjs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Ixvirel.Renlania.Map.Data
{
    public class POIHelper
    {
        /// <summary>
        /// JSON row shape of the OPENINGHOURS entries.
        /// </summary>
        class OpeningHour
        {
            public string column1 { get; set; }
            public string column2 { get; set; }
        }

        private static string ToTime(string val)
        {
            return val.Substring(0, 2) + ":" + val.Substring(2);
        }

        /// <summary>
        /// OPENINGHOURS is a JSON array of rows whose column1 is printed bold as the label and
        /// column2 as the value, both HTML-encoded. The lcid argument is not used here.
        /// </summary>
        private static string GetOpeningHours(GeoObj poi, AppLCID lcid)
        {
            var hours = poi.Get("OPENINGHOURS", "");
            if (string.IsNullOrEmpty(hours)) return "";

            // A non-empty value that is not a JSON array of such rows makes DeserializeObject
            // throw, and the exception passes up to GetAdditionalInfos.
            var openingHours = JsonConvert.DeserializeObject<List<OpeningHour>>(hours);
            StringBuilder sb = new StringBuilder();
            foreach (var day in openingHours)
            {
                sb.Append("<strong>" + WebUtility.HtmlEncode(day.column1) + "</strong><br> " + WebUtility.HtmlEncode(day.column2) + "<br>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// A description counts as empty when nothing is left after removing &lt;p&gt;, &lt;/p&gt;
        /// and &lt;br&gt; tags, so "&lt;p&gt;&lt;br&gt;&lt;/p&gt;" is empty, while whitespace still
        /// counts as content.
        /// </summary>
        private static bool IsDescEmpty(GeoObj poi)
        {
            return poi.Get("DESC", "").Replace("<p>", "").Replace("</p>", "").Replace("<br>", "").Length == 0;
        }

        public static string GetAdditionalInfos(GeoObj poi, AppLCID lcid)
        {
            StringBuilder sb = new StringBuilder();

            if (!IsDescEmpty(poi))
            {
                sb.Append(poi.Get("DESC", ""));
                sb.Append("<br>");
            }

            // Each block after the first is separated by an extra break. The link target is always
            // URL, and only an http or https one is linked, while DISPLAY_URL only changes the
            // visible text. Every value is HTML-encoded.
            if (!string.IsNullOrEmpty(poi.Get("URL", "")))
            {
                if (sb.Length > 0) sb.Append("<br>");
                var url = poi.Get("URL", "");
                if (!string.IsNullOrEmpty(poi.Get("DISPLAY_URL", ""))) url = poi.Get("DISPLAY_URL", "");

                sb.AppendFormat("<strong>{0}</strong><br>", AppStrings.Get("POI.URL", lcid));
                if (Uri.TryCreate(poi.Get("URL", ""), UriKind.Absolute, out Uri? link) && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                    sb.AppendFormat("<a href='{0}' target='_blank'>{1}</a><br>", WebUtility.HtmlEncode(poi.Get("URL", "")), WebUtility.HtmlEncode(url));
                else
                    sb.AppendFormat("{0}<br>", WebUtility.HtmlEncode(url));
            }

            if (!string.IsNullOrEmpty(poi.Get("PHONE", "")))
            {
                if (sb.Length > 0) sb.Append("<br>");
                sb.AppendFormat("<strong>{0}</strong><br>", AppStrings.Get("POI.PHONE", lcid));
                sb.AppendFormat("{0}<br>", WebUtility.HtmlEncode(poi.Get("PHONE", "")));
            }

            if (!string.IsNullOrEmpty(poi.Get("EMAIL", "")))
            {
                if (sb.Length > 0) sb.Append("<br>");
                sb.AppendFormat("<strong>{0}</strong><br>", AppStrings.Get("POI.EMAIL", lcid));
                sb.AppendFormat("{0}<br>", WebUtility.HtmlEncode(poi.Get("EMAIL", "")));
            }

            // Opening hours come last; GetOpeningHours has already encoded both columns, so its
            // HTML is appended as it is.
            var openingHours = GetOpeningHours(poi, lcid);
            if (!string.IsNullOrEmpty(openingHours))
            {
                if (sb.Length > 0) sb.Append("<br>");
                sb.AppendFormat("<strong>{0}</strong><br>", AppStrings.Get("POI.OPENINGHOURS", lcid));
                sb.Append(openingHours);
            }


            // Every section ends with a break, so any non-empty result ends in "<br>".
            return sb.ToString();
        }
    }
}
