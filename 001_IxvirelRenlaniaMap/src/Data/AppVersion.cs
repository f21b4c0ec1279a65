/*
 * Holds a static version label and build number, both settable at run time.
 */
namespace Ixvirel.Renlania.Map.Data
{
    public class AppVersion
    {
        public static string Label { get; set; } = "0.1";

        public static string Build { get; set; } = "15753567";
    }
}
