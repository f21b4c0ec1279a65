/*
 * Builds the MapOptions for a new map view from the location's default coordinate, the open
 * parameters and the user's language.
 */
using Ixvirel.Renlania.Map.Data;
using Ixvirel.RCL.Base.Map;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class MapUtils
    {
        UserSettings UserSettings { get; }

        public MapUtils(UserSettings UserSettings)
        {
            this.UserSettings = UserSettings;
        }

        /// <summary>
        /// Starts from the location's default coordinate and level. A MapZoom replaces them and
        /// also overwrites Orientation, Pitch and Zoom on openParams itself, so the caller's object
        /// keeps those values afterwards.
        /// </summary>
        public MapOptions GetMapOptions(MapOpenParams openParams)
        {
            Ixvirel.Renlania.Map.Data.Location dataLocation = Ixvirel.Renlania.Map.Data.Location.Instance;
            var latitude = dataLocation.Coord.Latitude;
            var longitude = dataLocation.Coord.Longitude;
            var level = dataLocation.Coord.Level;

            if (openParams.MapZoom != null)
            {
                var mapPoint = openParams.MapZoom;
                latitude = mapPoint.Coord.Latitude;
                longitude = mapPoint.Coord.Longitude;
                level = mapPoint.Coord.Level;
                openParams.Orientation = mapPoint.Bearing;
                openParams.Pitch = mapPoint.Pitch;
                openParams.Zoom = mapPoint.LevelOfDetails;
            }

            // Only German sets a language code; every other UserLanguage leaves lcid empty.
            var lcid = "";

            if (this.UserSettings.UserLanguage == AppLCID.de)
            {
                lcid = "de";
            }

            // All three mouse capture flags are off regardless of the open parameters.
            MapOptions result = new MapOptions()
            {
                latitude = latitude,
                longitude = longitude,
                zoomLevel = openParams.Zoom,
                apiKey = dataLocation.APIKey,
                locationID = dataLocation.LocationID,
                level = level,
                bearing = openParams.Orientation,

                pitch = openParams.Pitch,
                is3D = openParams.Is3D,

                captureMouseMove = false,
                captureMouseZoom = false,
                captureMouseDragging = false,
                lcid = lcid
            };

            return result;
        }

    }
}
