/*
 * One point of a step's path with its level; ToOnlinePos converts it for the distance and
 * bounding-box code.
 */
using Ixvirel.NET.OnlineDB;

namespace Ixvirel.RCL.Base.Routes.Route
{
    public class Polyline
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int Level { get; set; }

        public OnlinePos ToOnlinePos()
        {
            return new OnlinePos(this.Latitude, this.Longitude, this.Level);
        }
    }
}
