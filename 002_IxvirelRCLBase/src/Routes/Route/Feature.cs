/*
 * One GeoJSON feature of a route, with free-form properties, a type and a geometry.
 */
namespace Ixvirel.RCL.Base.Routes.Route
{
    public class Feature
    {
        public Dictionary<string, object>? properties { get; set; }

        public string? type { get; set; }

        public Geometry? geometry { get; set; }
    }
}
