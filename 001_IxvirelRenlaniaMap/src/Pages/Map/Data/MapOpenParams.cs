/*
 * Carries the settings a map page opens with: what to show first (Kind, with a POI, start or
 * search), the initial camera, whether the sidebar and map buttons are visible, and an optional
 * saved camera in MapZoom that GetMapOptions copies over Zoom, Orientation and Pitch.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.GeoObjs;

namespace Ixvirel.Renlania.Map.Pages.Map.Data
{
    public class MapOpenParams
    {
        public MapOpenParamsKind Kind { get; set; } = MapOpenParamsKind.None;

        public GeoObj? SelectedStart { get; set; }
        public GeoObj? SelectedPOI { get; set; }

        public string Search { get; set; } = null!;
        public double Zoom { get; set; } = 16.0;
        public double Orientation { get; set; } = 0.0;

        public bool ShowSidebar { get; set; } = true;
        public bool ShowMapButtons { get; set; } = true;

        public OnlineMapZoom? MapZoom { get; set; }
        public OnlinePos? MyLocation { get; set; }
        public bool Is3D { get; set; }
        public double Pitch { get; set; } = 0;
        public GeoObj? SelectedCategory { get; set; }
        public GeoObj? SelectedSubCategory { get; set; }
        
        public enum MapOpenParamsKind
        { 
            None, POI, Search, Route
        }
    }
}
