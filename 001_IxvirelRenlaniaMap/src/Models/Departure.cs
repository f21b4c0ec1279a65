/*
 * One public transport departure as returned by the service, with JSON keys mapped to properties;
 * ToString shows line and direction, for example "S3 - Airport".
 */
using Newtonsoft.Json;

namespace Ixvirel.Renlania.Map.Models
{
    public class Departure
    {
        [JsonProperty("direction")]
        public string Direction { get; set; }
        [JsonProperty("line")]
        public string Line { get; set; }
        [JsonProperty("time")]
        public string Time { get; set; }
        [JsonProperty("delay")]
        public string Delay { get; set; }
        [JsonProperty("track")]
        public string Track { get; set; }

        public override string ToString()
        {
            return $"{Line} - {Direction}";
        }
    }
}
