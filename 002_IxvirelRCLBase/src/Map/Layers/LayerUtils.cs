/*
 * Builds an empty GeoJSON FeatureCollection, which callers serialize to clear a map source.
 */
using Ixvirel.RCL.Base.GeoJson;
using System.Collections.Generic;

namespace Ixvirel.RCL.Base.Map.Layers
{
    public class LayerUtils
    {
        public static GeoJsonResult EmptyGeoJson()
        {
            GeoJsonResult geoJson = new GeoJsonResult();
            geoJson.type = "FeatureCollection";
            geoJson.features = new List<Feature>();
            return geoJson;
        }
    }
}
