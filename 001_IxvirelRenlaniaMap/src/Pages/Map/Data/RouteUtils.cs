/*
 * Declares the RouteUtils class in the map page data namespace; it has no members.
 */
using Ixvirel.RCL.Base.GeoObjs;
using Ixvirel.RCL.Base.Web;
using Newtonsoft.Json;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class RouteUtils
    {
    }
}
