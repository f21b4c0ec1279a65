using System;

using Ixvirel.NET.OnlineDB;

namespace Ixvirel.RCL.Base.Map
{
    /// <summary>
    /// Snapshot of the visible map: the four screen corners in pixels with their WGS84 coordinates,
    /// plus centre, bearing, zoom and pitch.
    /// </summary>
    public class MapViewArea
    {
        public class Point
        {
            public int x { get; set; }
            public int y { get; set; }

            public override string ToString()
            {
                return String.Format("{0},{1}", x, y);
            }
        }

        public class Coord
        {
            public double lng { get; set; }
            public double lat { get; set; }

            public override string ToString()
            {
                // Prints latitude before longitude, although lng is declared first.
                return String.Format("{0},{1}", lat, lng);
            }
        }

        /// <summary>
        /// Gets/Sets the position of the upper left corner in pixels on screen.
        /// </summary>
        public Point upperLeftPoint { get; set; }
        /// <summary>
        /// Gets/Sets the upper left corner in WGS84.
        /// </summary>
        public Coord upperLeftCoord { get; set; }

        /// <summary>
        /// Gets/Sets the position of the upper right corner in pixels on screen.
        /// </summary>
        public Point upperRightPoint { get; set; }
        /// <summary>
        /// Gets/Sets the upper right corner in WGS84.
        /// </summary>
        public Coord upperRightCoord { get; set; }

        /// <summary>
        /// Gets/Sets the position of the lower left corner in pixels on screen.
        /// </summary>
        public Point lowerLeftPoint { get; set; }
        /// <summary>
        /// Gets/Sets the lower left corner in WGS84.
        /// </summary>
        public Coord lowerLeftCoord { get; set; }

        /// <summary>
        /// Gets/Sets the position of the lower right corner in pixels on screen.
        /// </summary>
        public Point lowerRightPoint { get; set; }
        /// <summary>
        /// Gets/Sets the lower right corner in WGS84.
        /// </summary>
        public Coord lowerRightCoord { get; set; }

        /// <summary>
        /// Gets/Sets the coordinates of the center in WGS84.
        /// </summary>
        public Coord center { get; set; }

        /// <summary>
        /// Gets/Sets the camera bearing.
        /// </summary>
        public double bearing { get; set; }

        /// <summary>
        /// Gets/Sets the zoom level.
        /// </summary>
        public double zoom { get; set; }

        /// <summary>
        /// Gets/Sets the camera pitch.
        /// </summary>
        public double pitch { get; set; }


        /// <summary>
        /// Gets/Sets the hash value.
        /// </summary>
        public int Hash { get; set; }

        /// <summary>
        /// Checks whether a position is inside the view area.
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        /// <returns></returns>
        public bool IsInside(double lat, double lon)
        {
            // Builds the polygon again on every call. All four corner coords must be set, or this
            // throws.
            var coords = new OnlinePosCollection();

            // Corners are added in ring order, upper left, upper right, lower right, lower left,
            // so the polygon does not cross itself; any other order would give a bow-tie shape and
            // wrong results.
            coords.Add(new OnlinePos(upperLeftCoord.lat, upperLeftCoord.lng, 0));
            coords.Add(new OnlinePos(upperRightCoord.lat, upperRightCoord.lng, 0));
            coords.Add(new OnlinePos(lowerRightCoord.lat, lowerRightCoord.lng, 0));
            coords.Add(new OnlinePos(lowerLeftCoord.lat, lowerLeftCoord.lng, 0));

            return coords.IsInside(lat, lon, 0);
        }
    }
}
