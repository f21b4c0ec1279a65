/*
 * A latitude and longitude with no level. Distances go through OnlinePos's static haversine, and a
 * level is attached only when it is turned into an OnlinePos.
 */
namespace Ixvirel.NET.OnlineDB
{
    /// <summary>
    /// A WGS84 position without a level.
    /// </summary>
    public class OnlineLatLon
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public OnlineLatLon(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double DistanceInMeters(OnlineLatLon other)
        {
            return OnlinePos.DistanceInMeters(this.Latitude, this.Longitude, other.Latitude, other.Longitude);
        }

        /// <summary>
        /// OnlineTileSystem.PixelPosToLatLong returns this type, so the caller supplies the level
        /// here.
        /// </summary>
        public OnlinePos ToOnlinePos(int level)
        {
            return new OnlinePos(this.Latitude, this.Longitude, level);
        }
    }
}
