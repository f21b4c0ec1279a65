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
            var line = ClosestLine(pos);
            return line == null ? double.PositiveInfinity : DistanceInMeters(line, pos);
        }

        public OnlineLine ClosestLine(OnlinePos pos)
        {
            OnlineLine closest = null;
            double closestDistance = double.PositiveInfinity;
            foreach (var line in this)
            {
                double distance = DistanceInMeters(line, pos);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closest = line;
                }
            }
            return closest;
        }

        private static double DistanceInMeters(OnlineLine line, OnlinePos pos)
        {
            return line.ProjectToLine(pos.Latitude, pos.Longitude, pos.Level).DistanceInMeters(pos);
        }
    }
}
