/*
 * GeoJSON feature collection attached to a route, with its type and features.
 */
namespace Ixvirel.RCL.Base.Routes.Route
{
    public class GeoJson
    {
        public string? type { get; set; }

        public List<Feature>? features { get; set; }
    }
}
