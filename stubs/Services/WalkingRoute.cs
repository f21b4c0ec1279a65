// Part of the stand-in services: computes a walking route between two positions and the
// instructions for a position on it.
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.Routes;
using Ixvirel.RCL.Base.Routes.Instructions;
using Ixvirel.RCL.Base.Routes.Route;

static class WalkingRoute
{
    const double MetersPerSecond = 1.2;
    const int MetersPerFloor = 5;
    const double OffRouteMeters = 20;

    static bool German(string lcid) => lcid.Equals("de", StringComparison.OrdinalIgnoreCase);

    // Level names as the app shows them: the stored level plus two.
    static string LevelName(int level) => (level + 2).ToString();

    static Distance Meters(int meters) => new Distance { Value = meters, Text = meters + " m" };

    static Duration Time(int meters, string lcid)
    {
        int seconds = (int)Math.Round(meters / MetersPerSecond);
        int minutes = Math.Max(1, (int)Math.Ceiling(seconds / 60.0));
        return new Duration { Value = seconds, Text = minutes + (German(lcid) ? " Min." : " min") };
    }

    static Polyline Point(OnlinePos pos) => new Polyline { Latitude = pos.Latitude, Longitude = pos.Longitude, Level = pos.Level };

    public static RouteResult Calc(OnlinePos start, OnlinePos end, string lcid, string context)
    {
        bool de = German(lcid);
        var legs = new List<(OnlinePos From, OnlinePos To, int Direction, string Text)>();
        if (start.Level == end.Level)
        {
            legs.Add((start, end, LocRoute.RouteDir_Straight, de ? "Gehen Sie {0} m bis [NAME]" : "Walk {0} m to [NAME]"));
        }
        else
        {
            var change = new OnlinePos((start.Latitude + end.Latitude) / 2, (start.Longitude + end.Longitude) / 2, start.Level);
            var arrival = new OnlinePos(change.Latitude, change.Longitude, end.Level);
            bool up = end.Level > start.Level;
            string stairs = up
                ? (de ? "Nehmen Sie die Treppe hinauf auf Ebene " : "Take the stairs up to level ")
                : (de ? "Nehmen Sie die Treppe hinunter auf Ebene " : "Take the stairs down to level ");
            legs.Add((start, change, LocRoute.RouteDir_Straight, de ? "Gehen Sie {0} m bis zur Treppe" : "Walk {0} m to the stairs"));
            legs.Add((change, arrival, up ? LocRoute.RouteDir_Upstairs : LocRoute.RouteDir_Downstairs, stairs + LevelName(end.Level)));
            legs.Add((arrival, end, LocRoute.RouteDir_Straight, de ? "Gehen Sie {0} m bis [NAME]" : "Walk {0} m to [NAME]"));
        }

        var now = DateTime.UtcNow;
        var steps = new List<Step>();
        var features = new List<Feature>();
        int total = 0;
        foreach (var (from, to, direction, text) in legs)
        {
            int meters = from.Level == to.Level ? (int)Math.Round(from.DistanceInMeters(to)) : MetersPerFloor * Math.Abs(to.Level - from.Level);
            var duration = Time(meters, lcid);
            var step = new Step
            {
                StepInd = steps.Count,
                Direction = direction,
                StartLocation = new StartLocation { Latitude = from.Latitude, Longitude = from.Longitude, Level = from.Level },
                EndLocation = new EndLocation { Latitude = to.Latitude, Longitude = to.Longitude, Level = to.Level },
                Distance = Meters(meters),
                Duration = duration,
                Instructions = string.Format(text, meters),
                InstructionsTemplate = text,
                Polyline = new List<Polyline> { Point(from), Point(to) },
                StartTS = now.AddSeconds(total / MetersPerSecond),
                EndTS = now.AddSeconds((total + meters) / MetersPerSecond),
            };
            steps.Add(step);
            features.Add(Line(step.Polyline, from.Level, "step", step.StepInd, "#e30613", 8));
            total += meters;
        }

        // The whole route on each level, and icons at its start, its level changes and its end.
        foreach (var level in steps.SelectMany(s => s.Polyline).GroupBy(p => p.Level))
            features.Add(Line(level.ToList(), level.Key, "route", -1, "#1a73e8", 5));
        features.Add(Icon(start, "route-start"));
        foreach (var step in steps.Where(s => s.Direction != LocRoute.RouteDir_Straight))
            features.Add(Icon(new OnlinePos(step.StartLocation.Latitude, step.StartLocation.Longitude, step.StartLocation.Level), step.Direction == LocRoute.RouteDir_Upstairs ? "route-up" : "route-down"));
        features.Add(Icon(end, "route-end"));

        return new RouteResult
        {
            UID = Guid.NewGuid().ToString(),
            Valid = true,
            Context = context,
            StartLocation = steps[0].StartLocation,
            EndLocation = steps[^1].EndLocation,
            StartTS = now,
            EndTS = now.AddSeconds(total / MetersPerSecond),
            Distance = Meters(total),
            Duration = Time(total, lcid),
            Steps = steps,
            GeoJson = new GeoJson { type = "FeatureCollection", features = features },
        };
    }

    static Feature Line(List<Polyline> points, int level, string style, int step, string color, int width) => new Feature
    {
        type = "Feature",
        geometry = new Geometry { type = "LineString", coordinates = points.Select(p => (object)new[] { p.Longitude, p.Latitude }).ToList() },
        properties = new Dictionary<string, object> { ["level"] = level, ["style"] = style, ["step"] = step, ["color"] = color, ["width"] = width },
    };

    static Feature Icon(OnlinePos pos, string icon) => new Feature
    {
        type = "Feature",
        geometry = new Geometry { type = "Point", coordinates = new List<object> { pos.Longitude, pos.Latitude } },
        properties = new Dictionary<string, object> { ["level"] = pos.Level, ["icon"] = icon },
    };

    public static InstructionsModel Instructions(RouteResult route, OnlinePos pos, string lcid)
    {
        bool de = German(lcid);
        var step = route.GetNearestStep(pos);
        if (!(step.DistanceInMeters(pos) <= OffRouteMeters))
        {
            return new InstructionsModel
            {
                state = InstructionsState.WrongWay,
                headlineLabel = de ? "Sie sind nicht auf der Route" : "You are off the route",
                headlineLabelShort = de ? "Falsche Richtung" : "Wrong way",
                stepInd = step.StepInd,
            };
        }

        var onRoute = step.GetClosestLine(pos).ProjectToLine(pos.Latitude, pos.Longitude, pos.Level);
        var stepEnd = new OnlinePos(step.EndLocation.Latitude, step.EndLocation.Longitude, step.EndLocation.Level);
        int leftInStep = step.StartLocation.Level == step.EndLocation.Level ? (int)Math.Round(onRoute.DistanceInMeters(stepEnd)) : step.Distance.Value;
        int left = leftInStep + route.Steps.Where(s => s.StepInd > step.StepInd).Sum(s => s.Distance.Value);
        bool reached = step.StepInd == route.Steps.Count - 1 && leftInStep < 5;
        var time = Time(left, lcid);
        string direction = step.Direction == LocRoute.RouteDir_Upstairs ? "up" : step.Direction == LocRoute.RouteDir_Downstairs ? "down" : "straight";
        return new InstructionsModel
        {
            state = reached ? InstructionsState.Destination : InstructionsState.MetersLeft,
            destReached = reached,
            headlineLabel = reached ? (de ? "Sie haben Ihr Ziel erreicht" : "You have reached your destination") : string.Format(step.InstructionsTemplate, leftInStep),
            headlineLabelShort = Meters(leftInStep).Text,
            headlineDist = Meters(leftInStep).Text,
            headlineDirection = direction,
            headlineDirectionIcon = "/icons/dir_" + (reached ? "reached" : direction) + ".png",
            totalDistance = Meters(left).Text,
            totalSeconds = time.Value,
            totalTime = time.Text,
            stepInd = step.StepInd,
        };
    }
}
