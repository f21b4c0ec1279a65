namespace Ixvirel.NET.OnlineDB
{
    using System;
    using System.Linq;

    /// <summary>
    /// Bounding box on one level: Lat1/Lon1 is the south-west, Lat2/Lon2 the north-east corner.
    /// </summary>
    public class OnlineRect
    {
        public double Lat1 { get; set; }
        public double Lon1 { get; set; }
        public double Lat2 { get; set; }
        public double Lon2 { get; set; }
        public int Level { get; set; }

        /// <summary>
        /// Bounds the positions; the level is that of the first one. An empty collection throws.
        /// </summary>
        public OnlineRect(OnlinePosCollection coords)
            : this(coords.Min(c => c.Latitude), coords.Min(c => c.Longitude), coords.Max(c => c.Latitude), coords.Max(c => c.Longitude), coords[0].Level)
        {
        }

        private OnlineRect(double lat1, double lon1, double lat2, double lon2, int level)
        {
            this.Lat1 = lat1;
            this.Lon1 = lon1;
            this.Lat2 = lat2;
            this.Lon2 = lon2;
            this.Level = level;
        }

        /// <summary>
        /// A new rect whose sides are factor times as long, about the same centre.
        /// </summary>
        public OnlineRect Scale(double factor)
        {
            return Resize((Lat2 - Lat1) * factor, (Lon2 - Lon1) * factor);
        }

        /// <summary>
        /// A new rect whose sides span at least dLat and dLon degrees, about the same centre.
        /// </summary>
        public OnlineRect EnsureMinSize(double dLat, double dLon)
        {
            return Resize(Math.Max(Lat2 - Lat1, dLat), Math.Max(Lon2 - Lon1, dLon));
        }

        private OnlineRect Resize(double spanLat, double spanLon)
        {
            double centreLat = (Lat1 + Lat2) / 2;
            double centreLon = (Lon1 + Lon2) / 2;
            return new OnlineRect(centreLat - spanLat / 2, centreLon - spanLon / 2, centreLat + spanLat / 2, centreLon + spanLon / 2, Level);
        }
    }
}
