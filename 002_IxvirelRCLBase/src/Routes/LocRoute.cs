/*
 * Wraps one calculated route. The constructor parses the service's JSON array, keeps its first
 * RouteResult and links its steps into a chain. ProjectOntoRoute snaps a measured position onto
 * the route in three stages: the nearest step within a distance limit, then that step's nearest
 * line, then the projected point. If any stage finds nothing, it returns the unchanged position.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.Routes.Route;
using Newtonsoft.Json;
namespace Ixvirel.RCL.Base.Routes
{
    public class LocRoute
    {
        public const int RouteDir_None = 0;
        public const int RouteDir_Upstairs = 1;
        public const int RouteDir_Downstairs = 2;
        public const int RouteDir_Left = 3;
        public const int RouteDir_Right = 4;
        public const int RouteDir_Straight = 5;
        public RouteResult? Data { get; set; }

        public LocRoute(string json)
        {
            // Only element 0 is used. An empty array throws an index error and a null result
            // throws a NullReferenceException; LocRouteAPI.CalcAsync catches both and reports
            // Failed.
            Data = JsonConvert.DeserializeObject<RouteResult[]>(json)![0];
            Step? prev = null;
            int counter = 0;
            // Example: three steps get StepInd 0, 1 and 2; the first has no Prev and the last has
            // no Next.
            foreach (var step in Data.Steps!)
            {
                step.StepInd = counter;
                step.Prev = prev;
                if (prev != null)
                    prev.Next = step;
                prev = step;
                counter++;
            }
        }

        public OnlinePos ProjectOntoRoute(double lat, double lng, int level, int maxDistanceInMeters)
        {
            OnlinePos detectedPos = new OnlinePos(lat, lng, level);
            OnlineLine? nearestLine = GetNearestRoutePart(new OnlinePos(lat, lng, level), maxDistanceInMeters);
            if (nearestLine == null)
                return detectedPos;
            OnlinePos? nearestPoint = GetNearestPointOnLine(nearestLine, lat, lng, level);
            if (nearestPoint == null)
                return detectedPos;
            return nearestPoint;
        }

        private OnlineLine? GetNearestRoutePart(OnlinePos pos, int maxDistanceInMeters)
        {
            // Starting at the limit means a step must be strictly closer than maxDistanceInMeters
            // to count; steps on another level report infinity and never qualify.
            double closestDistance = maxDistanceInMeters;
            Step? closestStep = null;
            foreach (Step step in Data!.Steps!)
            {
                double distance = step.DistanceInMeters(pos);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestStep = step;
                }
            }
            if (closestStep == null)
                return null;
            return closestStep.GetClosestLine(pos);
        }

        private OnlinePos? GetNearestPointOnLine(OnlineLine line, double lat, double lng, int level)
        {
            return line.ProjectToLine(lat, lng, level);
        }

        public string GetGeoJson()
        {
            return JsonConvert.SerializeObject(Data!.GeoJson);
        }
    }
}
