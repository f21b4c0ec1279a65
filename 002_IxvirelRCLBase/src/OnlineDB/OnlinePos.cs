namespace Ixvirel.NET.OnlineDB
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A WGS84 position on one level. Its text form is the COORD "(lat|lon|level)" with invariant
    /// decimals, e.g. "(47.378123|8.540456|-2)".
    /// </summary>
    public class OnlinePos
    {
        /// <summary>
        /// Mean earth radius used for great-circle distances.
        /// </summary>
        public const double EarthRadiusInMeters = 6371000.0;

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Level { get; set; }

        public OnlinePos(double latitude, double longitude, int level)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Level = level;
        }

        /// <summary>
        /// Reads a COORD; text that is not of that form throws.
        /// </summary>
        public OnlinePos(string coord)
        {
            var parts = coord.Trim().Trim('(', ')').Split('|');
            this.Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture);
            this.Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture);
            this.Level = int.Parse(parts[2], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Great-circle distance (haversine); the level is not taken into account.
        /// </summary>
        public double DistanceInMeters(OnlinePos other)
        {
            return DistanceInMeters(this.Latitude, this.Longitude, other.Latitude, other.Longitude);
        }

        internal static double DistanceInMeters(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = (lat2 - lat1) * Math.PI / 180.0;
            double dLon = (lon2 - lon1) * Math.PI / 180.0;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1 * Math.PI / 180.0) * Math.Cos(lat2 * Math.PI / 180.0) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusInMeters * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
        }
    }
}
