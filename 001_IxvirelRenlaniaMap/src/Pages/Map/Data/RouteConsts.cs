/*
 * Maps a route step's direction code to the icon path shown for that step.
 */
using Ixvirel.RCL.Base.Routes;
using Route = Ixvirel.RCL.Base.Routes.Route;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class RouteConsts
    {
        public const int None = 0;
        public const int Upstairs = 1;
        public const int Downstairs = 2;
        public const int Left = 3;
        public const int Right = 4;
        public const int Straight = 5;

        /// <summary>
        /// The last step (no Next) always gets the arrival icon, whatever its direction. Straight,
        /// None and any unknown code fall back to the straight icon; Left, for example, returns
        /// "/icons/dir_left.png".
        /// </summary>
        public static string GetDirectionImage(Route.Step step)
        {
            string image = "dir_straight.png";
            if (step.Next == null) {
                image = "dir_reached.png";
            } else if (step.Direction == Upstairs) {
                image = "dir_up.png";
            } else if (step.Direction == Downstairs) {
                image = "dir_down.png";
            } else if (step.Direction == Left) {
                image = "dir_left.png";
            } else if (step.Direction == Right) {
                image = "dir_right.png";
            }

            return "/icons/" + image;
        }
    }
}
