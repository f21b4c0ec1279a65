/*
 * Represents one routing context rule read from a GeoObj: a priority, the areas a route may start
 * in, the areas it may end in, and the context name. Fulfills tells whether a start and
 * destination pair falls under the rule, and RouteContextItemComparer orders rules by priority.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.GeoObjs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class RouteContextItem
    {
        public class AreaCollection
        {
            public string NAME { get; set; }
            public string AREA1 { get; set; }
            public string AREA2 { get; set; }
            public string AREA3 { get; set; }
            public string AREA4 { get; set; }
            public string AREA5 { get; set; }
        }

        public int Priority { get; set; }
        public List<OnlinePosCollection> From { get; set; }
        public List<OnlinePosCollection> To { get; set; }
        public string Context { get; set; }

        public RouteContextItem(GeoObj source)
        {
            Parse(source);
        }

        private bool IsValidCoords(string val)
        {
            // Any non-empty string passes this check, including whitespace.
            if (val == null) return false;
            if (val.Length == 0) return false;
            return true;
        }

        /// <summary>
        /// Null, empty or unparsable input yields an empty list, which makes Fulfills always false
        /// for that side. Up to five areas are kept, in AREA1..AREA5 order, skipping null or empty
        /// ones.
        /// </summary>
        private List<OnlinePosCollection> ToAreas(string val)
        {
            var result = new List<OnlinePosCollection>();

            if (val == null || val.Length == 0) return result;

            // If parsing throws partway, the areas added before the failure are kept.
            try
            {
                var areaCol = JsonConvert.DeserializeObject<AreaCollection>(val);

                if (IsValidCoords(areaCol.AREA1)) result.Add(new OnlinePosCollection(areaCol.AREA1));
                if (IsValidCoords(areaCol.AREA2)) result.Add(new OnlinePosCollection(areaCol.AREA2));
                if (IsValidCoords(areaCol.AREA3)) result.Add(new OnlinePosCollection(areaCol.AREA3));
                if (IsValidCoords(areaCol.AREA4)) result.Add(new OnlinePosCollection(areaCol.AREA4));
                if (IsValidCoords(areaCol.AREA5)) result.Add(new OnlinePosCollection(areaCol.AREA5));
            }
            catch(Exception)
            {

            }

            return result;
        }

        private void Parse(GeoObj source)
        {
            // A non-numeric PRIORITY makes int.Parse throw, and the exception leaves the
            // constructor.
            Priority = int.Parse(source.Get("PRIORITY", "0"));
            From = ToAreas(source.Get("FROM", ""));
            To = ToAreas(source.Get("TO", ""));
            Context = source.Get("NAME", "");
        }

        /// <summary>
        /// Returns true as soon as any area contains the coordinate; an empty list gives false.
        /// </summary>
        private bool IsInside(List<OnlinePosCollection> areas, OnlinePos coord)
        {
            foreach(var area in areas)
            {
                if (area.IsInside(coord)) return true;
            }
            return false;
        }

        /// <summary>
        /// Both ends must match: a start inside a From area with a destination outside every To
        /// area gives false.
        /// </summary>
        public bool Fulfills(OnlinePos start, OnlinePos dest)
        {
            if (!IsInside(From, start)) return false;
            if (!IsInside(To, dest)) return false;
            return true;
        }
    }
}
