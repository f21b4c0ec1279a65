/*
 * Start position of a route or step: latitude, longitude and level.
 */
namespace Ixvirel.RCL.Base.Routes.Route
{
    public class StartLocation
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int Level { get; set; }
    }
}
