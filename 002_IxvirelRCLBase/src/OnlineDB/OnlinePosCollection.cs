namespace Ixvirel.NET.OnlineDB
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Positions in order, e.g. the outline of an area. Its text form is COORDs joined by ";".
    /// </summary>
    public class OnlinePosCollection : List<OnlinePos>
    {
        public OnlinePosCollection()
        {
        }

        public OnlinePosCollection(string coords)
        {
            foreach (var coord in coords.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                this.Add(new OnlinePos(coord));
            }
        }

        public bool IsInside(OnlinePos pos)
        {
            return IsInside(pos.Latitude, pos.Longitude, pos.Level);
        }

        /// <summary>
        /// True when the point lies in the polygon that the positions outline and on their level
        /// (ray casting; the polygon closes by itself).
        /// </summary>
        public bool IsInside(double lat, double lon, int level)
        {
            if (this.Count < 3 || this[0].Level != level)
            {
                return false;
            }

            bool inside = false;
            for (int i = 0, j = this.Count - 1; i < this.Count; j = i++)
            {
                var a = this[i];
                var b = this[j];
                if ((a.Latitude > lat) != (b.Latitude > lat)
                    && lon < (b.Longitude - a.Longitude) * (lat - a.Latitude) / (b.Latitude - a.Latitude) + a.Longitude)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
