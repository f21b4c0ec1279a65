using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Ixvirel.NET.OnlineDB;

namespace Ixvirel.RCL.Base.Map
{
    /// <summary>
    /// Loads building and level data for one location and works out which building holds the centre
    /// of the current map view, so the level picker can show that building's own levels.
    /// </summary>
    public class MapLevelUtil
    {
        /// <summary>
        /// Contains information for one level.
        /// Used by rendering level selection.
        /// </summary>
        public class MapLevelJson
        {
            /// <summary>
            /// Lower-case member names match the JSON field names of the location-info response, so
            /// renaming them breaks deserialization.
            /// </summary>
            public string name { get; set; }
            public int id { get; set; }
        }

        /// <summary>
        /// Represens the coordinates of one edge point of the building area.
        /// </summary>
        public class MapBuildingCoord
        {
            public double lat { get; set; }
            public double lon { get; set; }
        }

        /// <summary>
        /// Can be used to specify each building independantly
        /// </summary>
        public class MapBuilding
        {
            public string name { get; set; }
            public MapBuildingCoord coord { get; set; }
            public List<MapBuildingCoord> area { get; set; }
            public List<MapLevelJson> levels { get; set; }

            /// <summary>
            /// Not part of the JSON; built in InitAsync from area so the building outline can be
            /// hit-tested. Stays null when area is null or empty, and such buildings are never
            /// chosen as active.
            /// </summary>
            public OnlinePosCollection Coords { get; set; }
        }

        /// <summary>
        /// Contains information about the entire location.
        /// </summary>
        public class LocationInfoJson
        {
            public string name { get; set; }
            public string locationid { get; set; }
            public string backgroundprovider { get; set; }
            public string centre { get; set; }

            public List<MapLevelJson> levels { get; set; }
            public List<MapBuilding> buildings { get; set; }
        }

        public LocationInfoJson locationInfo;

        private MapViewArea mapViewArea;

        /// <summary>
        /// Gets/sets the building that contains the center of the current map view.
        /// </summary>
        public MapBuilding ActiveBuilding { get; set; }

        /// <summary>
        /// Determines the building that contains the center of the map view area.
        /// </summary>
        /// <returns></returns>
        private MapBuilding GetActiveBuilding()
        {
            if (locationInfo == null)
                return null;
            if (locationInfo.buildings == null)
                return null;
            if (mapViewArea == null)
                return null;

            // The first building in list order whose outline holds the centre wins, so with
            // overlapping outlines the earlier building is picked.
            foreach (var b in locationInfo.buildings.Where(b => b.Coords != null))
            {
                if (b.Coords.IsInside(mapViewArea.center.lat, mapViewArea.center.lng, 0))
                    return b;
            }

            return null;
        }

        /// <summary>
        /// Used to initialize MapLevelUtil with basic parameters.
        /// </summary>
        /// <param name="httpClient"></param>
        /// <param name="mapView"></param>
        /// <param name="apiKey"></param>
        /// <returns></returns>
        public async Task InitAsync(HttpClient httpClient, MapView mapView, string apiKey)
        {
            // The view area is read before the API key check, so it is set even when no location
            // data will be loaded.
            if (mapView != null)
                mapViewArea = await mapView.GetCurrentAreaAsync();

            // With no key nothing is fetched and locationInfo stays as it was, so Levels returns
            // an empty list on first use.
            if (string.IsNullOrEmpty(apiKey))
                return;

            var uri = new Uri("https://tilesservices.webservices.example/api/geojson/location-info-latest/" + apiKey);
            // A failed request or a non-success status throws out of this method, leaving
            // locationInfo unchanged.
            var json = await httpClient.GetStringAsync(uri);
            locationInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<LocationInfoJson>(json);

            if (locationInfo == null)
                return;

            if (locationInfo.levels != null)
            {
                // Sorts by id descending, so the highest floor comes first and the picker lists
                // floors top to bottom, e.g. ids 0, 2, 1 become 2, 1, 0.
                locationInfo.levels.Sort((a, b) => {
                    return -a.id.CompareTo(b.id);
                });
            }

            if (locationInfo.buildings != null)
            {
                foreach (var building in locationInfo.buildings)
                {
                    if (building.levels != null)
                    {
                        building.levels.Sort((a, b) => {
                            return -a.id.CompareTo(b.id);
                        });
                    }

                    if (building.area != null && building.area.Count > 0)
                    {
                        // Each outline vertex is stored at level 0, matching the level 0 passed to
                        // IsInside in GetActiveBuilding.
                        var coords = new OnlinePosCollection();
                        building.area.ForEach(a =>
                        {
                            coords.Add(new OnlinePos(a.lat, a.lon, 0));
                        });
                        building.Coords = coords;
                    }
                }
            }

            ActiveBuilding = GetActiveBuilding();
        }

        /// <summary>
        /// To get an update of the MapView used after changes, which affect the MapViewArea .
        /// </summary>
        /// <param name="mapView"></param>
        /// <returns></returns>
        public async Task UpdateAsync(MapView mapView)
        {
            // Without buildings the view area is not refreshed and ActiveBuilding keeps its
            // current value.
            if (locationInfo == null || locationInfo.buildings == null)
                return;

            if (locationInfo.buildings.Count == 0)
                return;

            mapViewArea = await mapView.GetCurrentAreaAsync();

            ActiveBuilding = GetActiveBuilding();
        }

        /// <summary>
        /// Returns active levels based on whether you are in the building or not.
        /// </summary>
        public List<MapLevelJson> Levels
        {
            get
            {
                // A building's own levels take precedence only when the list is non-empty;
                // otherwise the location-wide levels are used.
                if (ActiveBuilding != null && ActiveBuilding.levels != null && 0 < ActiveBuilding.levels.Count)
                    return ActiveBuilding.levels;
                if (locationInfo == null || locationInfo.levels == null)
                    return new List<MapLevelJson>();
                return locationInfo.levels;
            }
        }

        /// <summary>
        /// Gets the name of the building out of the LocationInfoJson.
        /// </summary>
        public string Headline
        {
            get
            {
                // This text is shown when the view centre is in no building or the building has no
                // name.
                if (ActiveBuilding == null || string.IsNullOrEmpty(ActiveBuilding.name))
                    return "FLOOR LEVEL";
                return ActiveBuilding.name;
            }
        }
    }
}
