/*
 * One leg of a route, with its path points, timing, distance and instruction text. Geometry is
 * derived lazily: Coords converts Polyline into positions on first use, and Lines turns
 * consecutive positions into segments. Both are cached, and the distance and closest-line queries
 * run on those segments. The LocRoute constructor fills Prev, Next and StepInd.
 */
using Ixvirel.NET.OnlineDB;
using Newtonsoft.Json;

namespace Ixvirel.RCL.Base.Routes.Route
{
    public class Step
    {
        private OnlinePosCollection coords;
        private OnlineLineCollection lines;

        public int Direction { get; set; }
        public EndLocation EndLocation { get; set; }
        public StartLocation StartLocation { get; set; }
        public DateTime EndTS { get; set; }
        public DateTime StartTS { get; set; }
        public Distance? Distance { get; set; }
        public DistanceCalc? DistanceCalc { get; set; }

        public Duration? Duration { get; set; }
        public DurationCalc? DurationCalc { get; set; }

        public string? Instructions { get; set; }

        public string? InstructionsTemplate { get; set; }

        public List<Polyline>? Polyline { get; set; }

        public int TravelMode { get; set; }

        public string? TravelObjectName { get; set; }
        public string? TravelObjectID { get; set; }

        public int StepInd { get; set; }

        /// <summary>
        /// Excluded from JSON because Prev and Next point at each other and would form a reference
        /// cycle during serialization.
        /// </summary>
        [JsonIgnore]
        public Step? Prev { get; set; }
        [JsonIgnore]
        public Step? Next { get; set; }

        public double DistanceInMeters(OnlinePos coord)
        {
            // Only the start level is compared, so a position on the end level of a floor-changing
            // step counts as infinitely far.
            if (coord.Level != this.StartLocation.Level)
                return Double.PositiveInfinity;
            return Lines.DistanceInMeters(coord);
        }

        public OnlineLine? GetClosestLine(OnlinePos pos)
        {
            return this.Lines.ClosestLine(pos);
        }

        public OnlineRect GetSurroundingRect()
        {
            return new OnlineRect(this.Coords);
        }

        private OnlinePosCollection Coords
        {
            get
            {
                // Built once and kept, so Polyline must be final before the first access; later
                // changes to it are not seen.
                if (this.coords == null)
                {
                    this.coords = new OnlinePosCollection();
                    foreach (var pos in this.Polyline!)
                    {
                        this.coords.Add(pos.ToOnlinePos());
                    }
                }
                return this.coords;
            }
        }

        private OnlineLineCollection Lines
        {
            get
            {
                if (this.lines == null)
                {
                    this.lines = new OnlineLineCollection();
                    // n points give n-1 segments: 4 points make 3 lines, and a single point makes
                    // none.
                    for (int i = 0; i < this.Coords.Count - 1; i++)
                    {
                        this.lines.Add(new OnlineLine(this.Coords[i], this.Coords[i + 1]));
                    }
                }
                return this.lines;
            }
        }
    }
}
