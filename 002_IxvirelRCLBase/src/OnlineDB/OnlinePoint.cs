namespace Ixvirel.NET.OnlineDB
{
    using System;

    /// <summary>
    /// A point on a plane: screen pixels, or metres from an origin (see OnlineTileSystem).
    /// </summary>
    public class OnlinePoint
    {
        public double X { get; set; }
        public double Y { get; set; }

        public OnlinePoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public double DistanceTo(OnlinePoint other)
        {
            double dx = other.X - this.X;
            double dy = other.Y - this.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
