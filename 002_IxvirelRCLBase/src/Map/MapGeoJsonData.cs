/*
 * Pairs a layer id with the GeoJSON text for that layer; the constructor only stores both.
 */
using System.Runtime.CompilerServices;

namespace Ixvirel.RCL.Base.Map
{
    public class MapGeoJsonData
    {
        public string LayerID { get; set; }
        public string GeoJson { get; set; }

        public MapGeoJsonData(string layerID, string geoJson)
        {
            this.LayerID = layerID;
            this.GeoJson = geoJson;
        }
    }
}
