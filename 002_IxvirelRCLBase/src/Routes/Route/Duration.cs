/*
 * Route duration as a number with display text, plus a unit and start and end values.
 */
namespace Ixvirel.RCL.Base.Routes.Route
{
    public class Duration
    {
        public int Value { get; set; }
        public string? Text { get; set; }
    }

    public class DurationCalc
    {
        public string? Unit { get; set; }
        public int StartVal { get; set; }
        public int EndVal { get; set; }
    }
}
