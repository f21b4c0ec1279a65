namespace Ixvirel.RCL.Base.Map
{
    /// <summary>
    /// Represents the options for MapView
    /// </summary>
    public class MapOptions
    {
        public const string ENV_STAGING = "Staging";
        public const string ENV_TEST = "Test";
        public const string ENV_PRODUCTION = "Production";

        /// <summary>
        /// Creates a new instance of MapOptions
        /// </summary>
        public MapOptions()
        {
            // Default start view used when the caller sets nothing: this centre, zoom 18 and
            // location 40.
            latitude = 48.76511162280792;
            longitude = 11.531272530555725;
            zoomLevel = 18;
            locationID = 40;
            zoomControl = true;
            // An empty key makes MapLevelUtil.InitAsync skip loading level data.
            apiKey = "";
            backgroundProvider = "GoogleMaps";
            // Stored as the enum name string rather than the enum, so it serialises as text in
            // ToJson.
            trackingMode = MapTrackingMode.None.ToString();
            revision = 0;
            is3D = true;
        }

        /// <summary>
        /// Sets/gets the ID for all JavaScript functions to be called. 
        /// This is also used as id for the MapView object. 
        /// Leave "" to use the default ID depending on current 
        /// use case ("indoorMap" for default usage).
        /// </summary>
        public string mapID { get; set; } = "";

        /// <summary>
        /// Specifies the map style.
        /// </summary>
        public string mapStyle { get; set; } = "";

        /// <summary>
        /// Sets/gets the custom style.
        /// </summary>
        public string customStyle { get; set; } = "";

        /// <summary>
        /// Sets/gets the initial latitude of the center of the MapView.
        /// </summary>
        public double latitude { get; set; }

        /// <summary>
        /// Sets/gets the initial longitude of the center of the MapView.
        /// </summary>
        public double longitude { get; set; }

        /// <summary>
        /// Sets/gets the initial zoom level of the MapView.
        /// </summary>
        public double zoomLevel { get; set; }

        /// <summary>
        /// Sets/gets the API key.
        /// </summary>
        public string apiKey { get; set; }

        /// <summary>
        /// Sets/gets the environment of the server.
        /// </summary>
        public string env { get; set; } = ENV_PRODUCTION;

        /// <summary>
        /// Sets/gets the revision. 0 is the live version.
        /// </summary>
        public int revision { get; set; }

        /// <summary>
        /// Sets/gets the location ID on server.
        /// </summary>
        public int locationID { get; set; }

        /// <summary>
        /// Sets/gets the level id to use initially.
        /// </summary>
        public int level { get; set; }

        /// <summary>
        /// Sets/gets the initial bearing of the MapView.
        /// </summary>
        public double bearing { get; set; }

        /// <summary>
        /// Sets/gets the initial pitch of the MapView.
        /// </summary>
        public double pitch { get; set; }

        /// <summary>
        /// Sets/gets whether to show the default zoom controls inside the map.
        /// </summary>
        public bool zoomControl { get; set; }

        /// <summary>
        /// Specifies capturing of mouse moves for dragging.
        /// </summary>
        public bool captureMouseMove { get; set; } = true;

        /// <summary>
        /// Specifies capturing of mouse and touch wheels to zoom in/out.
        /// </summary>
        public bool captureMouseZoom { get; set; } = true;

        /// <summary>
        /// Specifies the locale for the language setting in UI.
        /// </summary>
        public string lcid { get; set; } = "";

        /// <summary>
        /// Sets/gets the background maps provider.
        /// </summary>
        public string backgroundProvider { get; set; }

        /// <summary>
        /// Specifies whether the 3D mode is activated.
        /// </summary>
        public bool is3D { get; set; }

        /// <summary>
        /// Sets/gets the tracking mode to use.
        /// </summary>
        public string trackingMode { get; set; }

        /// <summary>
        /// Specifies capturing of mouse and touch movements and to zoom in/out.
        /// </summary>
        public bool captureMouseDragging { get; set; } = true;

        /// <summary>
        /// Serialises every public property under its lower-case name; these names form the option
        /// object handed to the map script, so renaming a property changes the JSON key.
        /// </summary>
        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
