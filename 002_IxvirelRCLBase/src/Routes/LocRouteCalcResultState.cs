/*
 * Outcome of a route calculation, either success or failure.
 */
namespace Ixvirel.RCL.Base.Routes
{
    public enum LocRouteCalcResultState
    {
        Success, Failed
    }
}
