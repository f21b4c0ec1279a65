/*
 * GeoJSON geometry; coordinates stay untyped because GeoJSON nests them differently per geometry
 * type.
 */
namespace Ixvirel.RCL.Base.Routes.Route
{
    public class Geometry
    {
        public string? type { get; set; }

        public List<object>? coordinates { get; set; }
    }
}
