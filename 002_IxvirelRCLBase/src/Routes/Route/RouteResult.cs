/*
 * Deserialized route with summary data, steps and GeoJSON. GetSurroundingRect bounds the path
 * points of the steps on one level, and GetNearestStep picks the step closest to a position. Both
 * read Steps and throw if it is null.
 */
using Ixvirel.NET.OnlineDB;

namespace Ixvirel.RCL.Base.Routes.Route
{
    public class RouteResult
    {
        public string? UID { get; set; }
        public string? Copyrights { get; set; }
        public Distance? Distance { get; set; }
        public Duration? Duration { get; set; }
        public DateTime EndTS { get; set; }
        public DateTime StartTS { get; set; }
        public string? EndAddress { get; set; }
        public EndLocation? EndLocation { get; set; }
        public string? StartAddress { get; set; }
        public StartLocation? StartLocation { get; set; }
        public List<Step>? Steps { get; set; }
        public string? Context { get; set; }
        public bool Valid { get; set; }
        public int Revision { get; set; }
        public GeoJson? GeoJson { get; set; }

        public OnlineRect GetSurroundingRect(int level)
        {
            OnlinePosCollection coords = new OnlinePosCollection();
            foreach (var step in this.Steps!)
            {
                // A step is included by its start level only, so a step that ends on this level
                // but starts on another is left out.
                if (step.StartLocation!.Level == level)
                {
                    foreach (var pos in step.Polyline!)
                    {
                        coords.Add(pos.ToOnlinePos());
                    }
                }
            }
            return new OnlineRect(coords);
        }

        public Step? GetNearestStep(OnlinePos coord)
        {
            double nearestDistance = Double.PositiveInfinity;
            Step? closestStep = null;
            foreach (var step in this.Steps!)
            {
                double distance = step.DistanceInMeters(coord);
                // Example: distances 5, 3 and 3 pick the second step, because ties keep the
                // earlier one. If every step is on another level, all distances are infinity and
                // null is returned.
                if (!(distance >= nearestDistance))
                {
                    nearestDistance = distance;
                    closestStep = step;
                }
            }
            return closestStep;
        }
    }
}
