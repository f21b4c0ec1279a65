namespace Ixvirel.NET.OnlineDB
{
    using System;

    /// <summary>
    /// Local plane around an origin: X counts metres east and Y metres south of it. Good for the
    /// short distances inside one location.
    /// </summary>
    public class OnlineTileSystem
    {
        private const double MetersPerDegree = OnlinePos.EarthRadiusInMeters * Math.PI / 180.0;

        public static OnlinePoint LatLongToPixelPos(double lat, double lon, double originLat, double originLon)
        {
            double x = (lon - originLon) * MetersPerDegree * Math.Cos(originLat * Math.PI / 180.0);
            double y = (originLat - lat) * MetersPerDegree;
            return new OnlinePoint(x, y);
        }

        public static OnlineLatLon PixelPosToLatLong(double originLat, double originLon, double x, double y)
        {
            double lat = originLat - y / MetersPerDegree;
            double lon = originLon + x / (MetersPerDegree * Math.Cos(originLat * Math.PI / 180.0));
            return new OnlineLatLon(lat, lon);
        }
    }
}
