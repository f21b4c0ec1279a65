/*
 * Plain data classes in the GeoJSON FeatureCollection shape: a result holds features, and each
 * feature has a property bag and a geometry whose coordinates are untyped nested lists.
 */
namespace Ixvirel.RCL.Base.GeoJson
{
    using System;
    using System.Collections.Generic;

    public class GeoJsonResult
    {
        public string type { get; set; }
        public List<Feature> features { get; set; }
    }

    public class Feature 
    {
        public Dictionary<string, object> properties { get; set; }
        public string type { get; set; }
        public Geometry geometry { get; set; }
    }

    public class Geometry
    {
        public string type { get; set; }

        public List<Object> coordinates { get; set; }
    }
}
