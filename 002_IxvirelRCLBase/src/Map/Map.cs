/*
 * Two option sets for the map: a location-marker style and a tracking mode.
 */
namespace Ixvirel.RCL.Base.Map
{
    public enum MapMyLocationStyle
    {
        Default, Orientation, Navigation
    }

    public enum MapTrackingMode
    {
        None, Position, PositionAndCompass
    }
}
