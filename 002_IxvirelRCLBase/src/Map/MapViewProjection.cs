using System;

using Ixvirel.NET.OnlineDB;

namespace Ixvirel.RCL.Base.Map
{
    /// <summary>
    /// Presents coordinate conversion between screen pixel position and WGS84.
    /// </summary>
    public class MapViewProjection
    {
        /// <summary>
        /// Gets/Sets area of the map view.
        /// </summary>
        public MapViewArea Area { get; set; }

        public MapViewProjection(MapViewArea area)
        {
            Area = area;
        }

        /// <summary>
        /// Transformed screen (x/y) coordinates to WGS84 coordinates.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public OnlineLatLon ToCoord(double x, double y)
        {
            // Compute delta between coordinates.
            double latAcross = Area.upperRightCoord.lat - Area.upperLeftCoord.lat;
            // The view is treated as a parallelogram spanned from the upper left corner: the first
            // two values are the latitude change along the top and left edges, the last two the
            // longitude change.
            double latDown = Area.lowerLeftCoord.lat - Area.upperLeftCoord.lat;
            double lonAcross = Area.upperRightCoord.lng - Area.upperLeftCoord.lng;
            double lonDown = Area.lowerLeftCoord.lng - Area.upperLeftCoord.lng;

            // Linear interpolation
            double lX = (x - Area.upperLeftPoint.x) / Area.upperRightPoint.x;
            // Fractions assume the upper left point is at 0,0, so the upper right x is the width
            // and the lower left y is the height; e.g. x 200 on a 400 px wide view gives lX 0.5.
            double lY = (y - Area.upperLeftPoint.y) / Area.lowerLeftPoint.y;

            // Compute new coordinates.
            double lat = Area.upperLeftCoord.lat + lX * latAcross + lY * latDown;
            double lon = Area.upperLeftCoord.lng + lX * lonAcross + lY * lonDown;

            return new OnlineLatLon(lat, lon);
        }

        /// <summary>
        /// Converts a distance in meters to one in pixels regarding current zoom level.
        /// </summary>
        /// <param name="distInMeters"></param>
        /// <returns>Returns the value in pixels.</returns>
        public double DistMetersToDistPixels(double distInMeters)
        {
            var centre = new OnlineLatLon(Area.center.lat, Area.center.lng);

            // Finds a point distInMeters away from the centre, then measures the gap in screen
            // pixels, so the result reflects the current zoom.
            var second = OnlineTileSystem.PixelPosToLatLong(centre.Latitude, centre.Longitude, 0, distInMeters);

            var p1 = ToPoint(centre);
            var p2 = ToPoint(second);

            return p1.DistanceTo(p2);
        }

        /// <summary>
        /// Converts a distance in pixels to one in meters regarding current zoom level.
        /// </summary>
        /// <param name="distInPixel"></param>
        /// <returns>Returns the value in meters.</returns>
        public double DistPixelToDistInMeters(double distInPixel)
        {
            var centre = new OnlineLatLon(Area.center.lat, Area.center.lng);

            // Measures along a vertical segment from the top left pixel, assuming scale is even
            // across the view.
            var p1 = new OnlinePoint(0, 0);
            var p2 = new OnlinePoint(0, distInPixel);

            // Convert to WGS84.
            var wgs1 = ToCoord(p1.X, p1.Y, 0);
            var wgs2 = ToCoord(p2.X, p2.Y, 0);

            return wgs1.DistanceInMeters(wgs2);
        }

        /// <summary>
        /// Transformed screen (x/y) coordinates to WGS84 coordinates within given level.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public OnlinePos ToCoord(double x, double y, int level)
        {
            OnlineLatLon latLon = ToCoord(x, y);
            return new OnlinePos(latLon.Latitude, latLon.Longitude, level);
        }

        /// <summary>
        /// Transforms an OnlineLatLon into a screen point.
        /// </summary>
        /// <param name="latLon"></param>
        /// <returns></returns>
        public OnlinePoint ToPoint(OnlineLatLon latLon)
        {
            return ToPoint(latLon.Latitude, latLon.Longitude);
        }

        /// <summary>
        /// Transforms an OnlinePos into a screen point.
        /// </summary>
        /// <param name="coord"></param>
        /// <returns></returns>
        public OnlinePoint ToPoint(OnlinePos coord)
        {
            return ToPoint(coord.Latitude, coord.Longitude);
        }

        /// <summary>
        /// Transforms a WGS84 position into a screen point.
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        /// <returns></returns>
        public OnlinePoint ToPoint(double lat, double lon)
        {
            // Compute delta between coordinates.
            double latAcross = Area.upperRightCoord.lat - Area.upperLeftCoord.lat;
            double latDown = Area.lowerLeftCoord.lat - Area.upperLeftCoord.lat;
            double lonAcross = Area.upperRightCoord.lng - Area.upperLeftCoord.lng;
            double lonDown = Area.lowerLeftCoord.lng - Area.upperLeftCoord.lng;

            double lx = 0, ly = 0;

            // Inverts ToCoord. When one of the four edge deltas is zero the 2x2 system falls apart
            // into two simple divisions, so the zero cases are handled first to avoid dividing by
            // zero. If two deltas are zero, e.g. latAcross and latDown, this still divides by zero.
            if (latAcross == 0)
            {
                // Calc ly, values 0..1
                ly = (lat - Area.upperLeftCoord.lat) / latDown;

                // Now calc lx, values 0..1
                lx = (lon - Area.upperLeftCoord.lng - ly * lonDown) / lonAcross;
            }
            else if (latDown == 0)
            {
                // Calc lx, values 0..1
                lx = (lat - Area.upperLeftCoord.lat) / latAcross;

                // Now calc ly, values 0..1
                ly = (lon - Area.upperLeftCoord.lng - lx * lonAcross) / lonDown;
            }
            else if (lonDown == 0)
            {
                // Calc lx, values 0..1
                lx = (lon - Area.upperLeftCoord.lng) / lonAcross;

                // Now calc ly, values 0..1
                ly = (lat - Area.upperLeftCoord.lat - lx * latAcross) / latDown;
            }
            else if (lonAcross == 0)
            {
                // Calc ly, values 0..1
                ly = (lon - Area.upperLeftCoord.lng) / lonDown;

                // Now calc lx, values 0..1
                lx = (lat - Area.upperLeftCoord.lat - ly * latDown) / latAcross;
            }
            else
            {
                // General case: solves the two linear equations of ToCoord for lx, then
                // substitutes back for ly.
                double newDy = (lon - Area.upperLeftCoord.lng) / lonDown;
                double newDx = latAcross - lonAcross / lonDown * latDown;

                // Compute new coordinates.
                lx = (lat - Area.upperLeftCoord.lat - newDy * latDown) / newDx;
                ly = (lon - Area.upperLeftCoord.lng) / lonDown - lx * lonAcross / lonDown;
            }

            // Scales the fractions back to pixels, the exact reverse of the interpolation in
            // ToCoord.
            double x = lx * Area.upperRightPoint.x + Area.upperLeftPoint.x;
            double y = ly * Area.lowerLeftPoint.y + Area.upperLeftPoint.y;

            return new OnlinePoint(x, y);
        }

        /// <summary>
        /// Hash comes from the coordinates at pixels 0,0 and 100,100, so two projections with the
        /// same pan, zoom and rotation give the same hash. Equals is not overridden to match.
        /// </summary>
        public override int GetHashCode()
        {
            OnlineLatLon coord1 = ToCoord(0, 0);
            OnlineLatLon coord2 = ToCoord(100, 100);
            string s = coord1.Latitude + "#" + coord1.Longitude + "#" + coord2.Latitude + "#" + coord2.Longitude;
            return s.GetHashCode();
        }
    }
}
