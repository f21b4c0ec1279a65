/*
 * Holds one navigation instruction that Newtonsoft.Json fills in LocRouteAPI.GetInstructionsAsync.
 * It carries the headline texts, the totals, the current step index, whether the destination is
 * reached and an optional GeoJSON result.
 */
using Ixvirel.RCL.Base.GeoJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Ixvirel.RCL.Base.Routes.Instructions
{
    public class InstructionsModel
    {
        /// <summary>
        /// This is a public field, which Newtonsoft.Json fills just as it fills properties.
        /// </summary>
        public GeoJsonResult? geoJson;

        public string headlineLabel { get; set; } = "";

        public string headlineLabelShort { get; set; } = "";

        public string headlineDist { get; set; } = "";

        public string headlineDirection { get; set; } = "";

        public string headlineDirectionIcon { get; set; } = "";

        public string headlineObject { get; set; } = "";

        public string totalDistance { get; set; } = "";

        public string totalTime { get; set; } = "";

        [JsonConverter(typeof(StringEnumConverter))]
        public InstructionsState state { get; set; }

        public bool destReached { get; set; }

        public int totalSeconds { get; set; }

        public int stepInd { get; set; }
    }
}
