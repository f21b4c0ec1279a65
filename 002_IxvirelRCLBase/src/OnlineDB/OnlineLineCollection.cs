/*
 * A polyline held as a list of segments. Both queries share one linear scan that projects the
 * position onto each segment and keeps the nearest result.
 */
namespace Ixvirel.NET.OnlineDB
{
    using System.Collections.Generic;

    /// <summary>
    /// Segments of a polyline.
    /// </summary>
    public class OnlineLineCollection : List<OnlineLine>
    {
        /// <summary>
        /// Distance to the nearest segment; infinity when there is none.
        /// </summary>
        public double DistanceInMeters(OnlinePos pos)
        {
            return Closest(pos).Distance;
        }

        public OnlineLine ClosestLine(OnlinePos pos)
        {
            return Closest(pos).Line;
        }

        private (OnlineLine Line, double Distance) Closest(OnlinePos pos)
        {
            OnlineLine closest = null;
            double closestDistance = double.PositiveInfinity;
            foreach (var line in this)
            {
                // The projection carries pos's own level, and DistanceInMeters ignores levels, so
                // segments on other levels compete on horizontal distance alone.
                double distance = line.ProjectToLine(pos.Latitude, pos.Longitude, pos.Level).DistanceInMeters(pos);
                // Strict less-than keeps the first of equally near segments. An empty list returns
                // a null line with positive infinity.
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closest = line;
                }
            }
            return (closest, closestDistance);
        }
    }
}
