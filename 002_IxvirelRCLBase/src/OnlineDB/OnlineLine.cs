namespace Ixvirel.NET.OnlineDB
{
    using System;

    /// <summary>
    /// A segment between two positions.
    /// </summary>
    public class OnlineLine
    {
        public OnlinePos Start { get; set; }
        public OnlinePos End { get; set; }

        public OnlineLine(OnlinePos start, OnlinePos end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// The point of the segment nearest to the position, given the position's level.
        /// </summary>
        public OnlinePos ProjectToLine(double lat, double lon, int level)
        {
            var end = OnlineTileSystem.LatLongToPixelPos(End.Latitude, End.Longitude, Start.Latitude, Start.Longitude);
            var pos = OnlineTileSystem.LatLongToPixelPos(lat, lon, Start.Latitude, Start.Longitude);

            double lengthSquared = end.X * end.X + end.Y * end.Y;
            double t = lengthSquared == 0 ? 0 : (pos.X * end.X + pos.Y * end.Y) / lengthSquared;
            t = Math.Max(0, Math.Min(1, t));

            return OnlineTileSystem.PixelPosToLatLong(Start.Latitude, Start.Longitude, t * end.X, t * end.Y).ToOnlinePos(level);
        }
    }
}
