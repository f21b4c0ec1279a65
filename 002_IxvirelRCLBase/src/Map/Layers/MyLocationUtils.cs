/*
 * Builds GeoJSON FeatureCollections for drawing the device location: an accuracy circle and a
 * narrow orientation wedge. Each public entry point returns an empty collection when its optional
 * measurement is null. A shape is built by converting the centre to a pixel position with
 * OnlineTileSystem, adding trigonometric offsets, and converting each point back to a position.
 * CreateFeature then wraps those positions as a closed single-ring polygon.
 */
namespace Ixvirel.RCL.Base.Map.Layers
{
    using Ixvirel.NET.OnlineDB;
    using Ixvirel.RCL.Base.GeoJson;
    using System;
    using System.Collections.Generic;

    internal class MyLocationUtils
    {
        /// <summary>
        /// Writes each position as [longitude, latitude], the GeoJSON order, then repeats the first
        /// position so the ring is closed.
        /// </summary>
        private static Feature CreateFeature(OnlinePosCollection coords)
        {
            var coordsArr = new List<object>();
            foreach (var coord in coords)
            {
                coordsArr.Add(new double[] { coord.Longitude, coord.Latitude });
            }
            //close the circle
            coordsArr.Add(new double[] { coords[0].Longitude, coords[0].Latitude });

            // Polygon coordinates are a list of rings, and this polygon has only the outer ring.
            var coordsArrDouble = new List<object>();
            coordsArrDouble.Add(coordsArr);

            var polygonFeature = new Feature();
            polygonFeature.type = "Feature";
            polygonFeature.geometry = new Geometry();
            polygonFeature.properties = new Dictionary<string, object>();
            polygonFeature.geometry.type = "Polygon";
            polygonFeature.geometry.coordinates = coordsArrDouble;

            return polygonFeature;
        }

        private static Feature CreateCircle(double lat, double lng, int level, double radiusInMeters)
        {
            // One vertex per degree, so with the closing point the ring has 361 positions.
            var circleSegments = 360;
            // The centre serves as both the reference and the converted point, and each offset is
            // added to the pixel position this returns.
            var latLongElement = OnlineTileSystem.LatLongToPixelPos(lat, lng, lat, lng);

            var coords = new OnlinePosCollection();
            for (int i = 0; i < circleSegments; i++)
            {
                //convert to rad
                var a = i * Math.PI * 2.0 / circleSegments;

                //calc offsets
                var offX = Math.Cos(a) * radiusInMeters;
                var offY = Math.Sin(a) * radiusInMeters;

                //calc new pos
                var coordPos = OnlineTileSystem.PixelPosToLatLong(lat, lng, latLongElement.X + offX, latLongElement.Y + offY);

                //transform to latlong
                coords.Add(coordPos.ToOnlinePos(level));

            }
            return CreateFeature(coords);
        }

        private static Feature CreateArrow(MapViewProjection projection, double lat, double lng, int level, double orientationInDegrees)
        {
            var latLongElement = OnlineTileSystem.LatLongToPixelPos(lat, lng, lat, lng);

            var coords = new OnlinePosCollection();
            coords.Add(new OnlinePos(lat, lng, level));

            // The wedge arms are 50 screen pixels long at any zoom and are converted to meters
            // through the current projection.
            var radiusInPixels = 50.0;

            var radiusInMeters = projection.DistPixelToDistInMeters(radiusInPixels);

            // Arms 20 degrees either side of the heading make a 40-degree wedge. For example,
            // heading 90 gives arms at 70 and 110, and the ring runs centre, arm, arm, back to
            // centre.
            foreach (var rot in new double[] { orientationInDegrees - 20.0, orientationInDegrees + 20.0 })
            {
                //convert to rad
                var a = rot * Math.PI / 180.0;

                //calc offsets
                var offX = Math.Cos(a) * radiusInMeters;
                var offY = Math.Sin(a) * radiusInMeters;

                //calc new pos
                var coordPos = OnlineTileSystem.PixelPosToLatLong(lat, lng, latLongElement.X + offX, latLongElement.Y + offY);

                //transform to latlong
                coords.Add(coordPos.ToOnlinePos(level));
            }

            return CreateFeature(coords);
        }

        public static GeoJsonResult CreateOrientationGeoJson(MapViewProjection projection, double lat, double lng, int level, double? orientationInDegrees)
        {
            var gr = new GeoJsonResult();
            gr.type = "FeatureCollection";
            gr.features = new List<Feature>();

            if (orientationInDegrees.HasValue)
            {
                gr.features.Add(CreateArrow(projection, lat, lng, level, orientationInDegrees.Value));
            }

            return gr;
        }

        public static GeoJsonResult CreateAccuracyGeoJson(double lat, double lng, int level, double? accuracyInMeters)
        {
            var gr = new GeoJsonResult();
            gr.type = "FeatureCollection";
            gr.features = new List<Feature>();

            if (accuracyInMeters.HasValue)
            {
                gr.features.Add(CreateCircle(lat, lng, level, accuracyInMeters.Value));
            }

            return gr;
        }
    }
}
