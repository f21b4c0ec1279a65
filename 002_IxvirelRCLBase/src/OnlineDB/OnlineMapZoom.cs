/*
 * Parses a six-field map view. The first three fields are rebuilt into a COORD for OnlinePos, and
 * the rest are read as invariant-culture doubles.
 */
namespace Ixvirel.NET.OnlineDB
{
    using System.Globalization;

    /// <summary>
    /// A map view read from "(lat|lon|level|levelOfDetails|bearing|pitch)".
    /// </summary>
    public class OnlineMapZoom
    {
        public OnlinePos Coord { get; set; }
        public double LevelOfDetails { get; set; }
        public double Bearing { get; set; }
        public double Pitch { get; set; }

        public OnlineMapZoom(string mapZoom)
        {
            var parts = mapZoom.Trim().Trim('(', ')').Split('|');
            // Join with start 0 and count 3 takes lat, lon and level. Text with fewer than six
            // fields throws here or at a later index.
            this.Coord = new OnlinePos("(" + string.Join("|", parts, 0, 3) + ")");
            this.LevelOfDetails = double.Parse(parts[3], CultureInfo.InvariantCulture);
            this.Bearing = double.Parse(parts[4], CultureInfo.InvariantCulture);
            this.Pitch = double.Parse(parts[5], CultureInfo.InvariantCulture);
        }
    }
}
