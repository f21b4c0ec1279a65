/*
 * A Blazor component that renders a container with a uniquely identified div and drives a
 * script-side map through named JS interop functions. Most of those calls pass the map's ID. On
 * first render it registers its events object, copies its ID into the options and reads the
 * starting level from them. It then starts the script map with a .NET object reference; the
 * [JSInvokable] methods forward calls from the script to the MapEvents raisers. The level is owned
 * here, and SetLevelAsync updates the field, then each layer, then the script, and finally raises
 * LevelChanged. Pushes through the list overload of SetGeoJsonDataAsync are skipped when a
 * source's data is unchanged.
 */
using Ixvirel.NET.OnlineDB;
using Ixvirel.RCL.Base.Map.Layers;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixvirel.RCL.Base.Map
{


    public class MapView : ComponentBase, IDisposable
    {
        /// <summary>
        /// SetMyLocationAsync sends this number as the orientation when the caller passes NaN.
        /// </summary>
        public const double InvalidValue = 9.99999999e+8;
        [Inject] private HttpClient HttpClient { get; set; }
        [Inject] IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// The event hub for this map: the [JSInvokable] methods raise its events, and this
        /// component and its layers subscribe to them.
        /// </summary>
        public MapEvents Events = new MapEvents();
        /// <summary>
        /// A new GUID string for each instance. It is the inner div's id, is copied into the
        /// options before init and is the first argument of the later script calls, so maps on the
        /// same page stay apart.
        /// </summary>
        public string MapID = Guid.NewGuid().ToString();
        /// <summary>
        /// Maps each source ID to the hash of the data last sent through the list overload of
        /// SetGeoJsonDataAsync. The single-source overload neither reads nor updates it.
        /// </summary>
        private SortedList<string, int> hashByLayerID = new SortedList<string, int>();
        MapTrackingMode trackingMode;
        /// <summary>
        /// This is 0 until the first render copies it from the options, so a layer built before
        /// then takes 0 in its constructor.
        /// </summary>
        int level;

        /// <summary>
        /// Cached view area; null means it must be fetched from the script again.
        /// </summary>
        MapViewArea viewArea;
        DotNetObjectReference<MapView> objRef;
        MapMyLocationStyle myLocationStyle;
        /// <summary>
        /// Static and shared by all instances; an entry is added on first render and removed at
        /// Dispose.
        /// </summary>
        static SortedList<string, MapEvents> eventsByMapID = new SortedList<string, MapEvents>();

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Blazor diffs the tree by these sequence numbers, so each one must stay fixed for its
            // position in the code.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "ixvirel-mapcontainer");

            __builder.AddMarkupContent(2, "\r\n    ");

            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "id", MapID);
            __builder.AddAttribute(5, "class", "ixvirel-map");
            __builder.CloseElement();

            __builder.AddMarkupContent(6, "\r\n");
            __builder.CloseElement();
        }

        [Parameter]
        public MapOptions MapOptions { get; set; }

        public bool IsLoaded { get; internal set; }

        public MapLayerCollection Layers { get; set; }

        protected override void OnInitialized()
        {
            // Layers and event handlers are set up before the first render, so they exist before
            // any script callback can arrive.
            Layers = new MapLayerCollection();
            Events.MapLoaded += MapLoaded;
            Events.ViewAreaChanged += Event_ViewAreaChanged;
            Events.MouseDown += Event_MouseDown;
            Events.TouchMove += Event_TouchMove;
            Events.Wheel += Event_Wheel;
            Events.TrackingModeChanged += Event_TrackingModeChanged;
            Events.ForceShowLevel += Event_ForceShowLevel;
            // The mode is parsed from the options string ignoring case, so "none" gives
            // MapTrackingMode.None; an unknown or null name makes Enum.Parse throw.
            trackingMode = (MapTrackingMode)Enum.Parse(typeof(MapTrackingMode), MapOptions.trackingMode, true);
            base.OnInitialized();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Script calls that need the DOM can only run after rendering, when the div with MapID
            // exists. objRef is created once here and released in Dispose.
            if (firstRender)
            {
                eventsByMapID[MapID] = Events;
                MapOptions.mapID = MapID;
                level = MapOptions.level;
                objRef = DotNetObjectReference.Create(this);
                await JsRuntime.InvokeAsync<bool>("JsRuntime_InitMap", objRef, MapOptions.ToJson());
            }
        }

        public int GetLevel()
        {
            return level;
        }

        public MapTrackingMode GetTrackingMode()
        {
            return trackingMode;
        }

        private async Task MapLoaded()
        {
            IsLoaded = true;
        }

        private async Task Event_ForceShowLevel(int level)
        {
            await SetLevelAsync(level);
        }

        private async Task Event_TrackingModeChanged(MapTrackingMode mode)
        {
            await SyncTrackingModeAsync(mode);
        }

        /// <summary>
        /// A wheel event, a touch move or a mouse down turns tracking off. That raises
        /// TrackingModeChanged, whose handler here sends the mode to the script.
        /// </summary>
        private async Task Event_Wheel()
        {
            await SetTrackingModeAsync(MapTrackingMode.None);
        }

        private async Task Event_TouchMove(double lat, double lng)
        {
            await SetTrackingModeAsync(MapTrackingMode.None);
        }

        private async Task Event_MouseDown(double lat, double lng, MapEventKeys e)
        {
            await SetTrackingModeAsync(MapTrackingMode.None);
        }

        protected async Task Event_ViewAreaChanged()
        {
            // Dropping the cache makes the next GetCurrentAreaAsync ask the script again.
            viewArea = null;
        }

        /// <summary>
        /// The field is set first, because layers read GetLevel while they reload. The LevelChanged
        /// event comes last, after the script has the new level.
        /// </summary>
        public async Task SetLevelAsync(int level)
        {
            this.level = level;
            await Layers.SetLevelAsync(level);
            await SyncLevelAsync(level);
            await Events.OnLevelChanged(level);
        }

        public async Task SetTrackingModeAsync(MapTrackingMode mode)
        {
            // Setting the mode it already has raises nothing, so a run of wheel or touch events
            // leads to only one sync.
            if (this.trackingMode == mode)
            {
                return;
            }
            this.trackingMode = mode;
            await Events.OnTrackingModeChanged(mode);
        }

        public async Task<MapViewProjection> GetProjectionAsync()
        {
            return new MapViewProjection(await GetCurrentAreaAsync());
        }

        public async Task<string> GetDataSourceUrlAsync(string sourceID)
        {
            try
            {
                return await JsRuntime.InvokeAsync<string>("JsRuntime_GetSourceUrl", MapID, sourceID);
            }
            catch
            {
                // A failed script call is reported as an empty string rather than an exception.
                return "";
            }
        }

        public async Task<MapViewArea> GetCurrentAreaAsync()
        {
            // Between view-area changes, repeated calls return the same object without a script
            // call.
            if (viewArea != null)
            {
                return viewArea;
            }
            try
            {
                string json = await JsRuntime.InvokeAsync<string>("JsRuntime_GetCurrentArea", MapID);
                viewArea = JsonConvert.DeserializeObject<MapViewArea>(json);
                // string.GetHashCode is randomized per process in .NET Core, so this hash is only
                // comparable within one run.
                viewArea.Hash = json.GetHashCode();
                return viewArea;
            }
            catch
            {
                // On failure, a fresh empty area is returned and not cached, so the next call asks
                // the script again.
                return new MapViewArea();
            }
        }

        /// <summary>
        /// Returns true and stores the new hash when the layer is new or its data changed. The hash
        /// is stored before the send, and dropped again if the send fails. Equal hashes from
        /// different strings would also be skipped.
        /// </summary>
        private bool MustUpdate(string sourceID, string data)
        {
            // For example, the first send of data D for "heatmap-map" stores hash(D) and returns
            // true, a second send of D returns false, and then D' returns true.
            int thisHash = data.GetHashCode();
            // Im array vorhanden, aber HashCode identisch, nicht laden
            if (this.hashByLayerID.ContainsKey(sourceID) && this.hashByLayerID[sourceID] == thisHash)
            {
                return false;
            }
            hashByLayerID[sourceID] = thisHash;
            return true;
        }

        private bool MustUpdate(MapGeoJsonData item)
        {
            return MustUpdate(item.LayerID, item.GeoJson);
        }

        public async Task SetGeoJsonDataAsync(IEnumerable<MapGeoJsonData> data)
        {
            List<MapGeoJsonData> toUpdate = null;
            try
            {
                // MustUpdate stores the new hashes while ToList runs, before the send. Sources are
                // keyed by ID, so two IDs with the same string are both sent.
                toUpdate = data.Where(n => MustUpdate(n)).ToList();
                if (toUpdate.Count == 0)
                {
                    return;
                }

                // All changed sources go to the script as one JSON array in a single interop call.
                string json = JsonConvert.SerializeObject(toUpdate);
                await JsRuntime.InvokeAsync<bool>("JsRuntime_SetGeoJsonDataArray", MapID, json);
            }
            catch (Exception)
            {
                // The data did not arrive, so the same data must be sent again next time.
                toUpdate?.ForEach(n => hashByLayerID.Remove(n.LayerID));
            }
        }

        public async Task SetMarkersAsync(string geoJson)
        {
            try
            {
                // Interop failures here and in the next two methods are caught and ignored, so
                // callers can't tell whether the data arrived.
                await JsRuntime.InvokeAsync<bool>("JsRuntime_SetMarkers", MapID, geoJson);
            }
            catch (Exception)
            {
            }
        }

        public async Task SetGeoJsonDataAsync(string layerID, string geoJson)
        {
            try
            {
                await JsRuntime.InvokeAsync<bool>("JsRuntime_SetGeoJsonData", MapID, layerID, geoJson);
            }
            catch (Exception)
            {
            }
        }

        public async Task SetSourceUrlAsync(string layerID, string url)
        {
            try
            {
                await JsRuntime.InvokeAsync<bool>("JsRuntime_SetSourceUrl", MapID, layerID, url);
            }
            catch (Exception)
            {
            }
        }

        public async Task LoadIconsAsync(IEnumerable<MapIcon> icons, string callbackID)
        {
            // Completion is not reported through this call's result. The script later calls
            // Map_IconsLoaded with callbackID, and that raises IconsLoaded.
            string json = JsonConvert.SerializeObject(icons);
            await JsRuntime.InvokeAsync<bool>("JsRuntime_LoadIcons", MapID, json, callbackID);
        }

        public async Task SetMyLocationStyle(MapMyLocationStyle style)
        {
            myLocationStyle = style;
            // The enum name is sent in upper case, while SyncTrackingModeAsync sends its enum name
            // unchanged.
            await JsRuntime.InvokeAsync<bool>("JsRuntime_SetMyLocationStyle", MapID, style.ToString().ToUpper());
        }

        public MapMyLocationStyle GetMyLocationStyle()
        {
            return myLocationStyle;
        }

        public async Task SetMyLocationAsync(double lat, double lng, int level, double orientationInDegrees = double.NaN, double accuracyInMeters = 0)
        {
            try
            {
                // NaN is the default for "no orientation" and is swapped for InvalidValue before
                // the call, since System.Text.Json, which JS interop uses, rejects NaN by default.
                if (double.IsNaN(orientationInDegrees))
                {
                    orientationInDegrees = InvalidValue;
                }

                await JsRuntime.InvokeAsync<bool>("JsRuntime_SetMyLocationAsync", MapID, lat, lng, level, orientationInDegrees, accuracyInMeters);
            }
            catch (Exception)
            {
            }
        }

        public async Task ClearMyLocationAsync()
        {
            try
            {
                await JsRuntime.InvokeAsync<bool>("JsRuntime_ClearMyLocationAsync", MapID);
            }
            catch (Exception)
            {
            }
        }

        public async Task SetMyLocationColorAsync(Color color)
        {
            // Alpha is dropped and each channel becomes two hex digits: R 255, G 10, B 200 gives
            // "#FF0AC8".
            string hexColor = "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
            await JsRuntime.InvokeAsync<bool>("JsRuntime_SetMyLocationColorAsync", MapID, hexColor);
        }

        public async Task SetFilterAsync(string layerID, string filter)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_SetFilterAsync", MapID, layerID, filter);
        }

        public async Task AddLayerAsync(string jsonLayer, string beforeLayerID = "")
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_AddLayer", MapID, jsonLayer, beforeLayerID);
        }

        public async Task SetPaintPropertyAsync(string layerID, string propertyID, string propertyValueAsJson)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_SetPaintPropertyAsync", MapID, layerID, propertyID, propertyValueAsJson);
        }

        private async Task SyncLevelAsync(int level)
        {
            // Reached only through SetLevelAsync, so the script's level and the field change
            // together.
            await JsRuntime.InvokeAsync<bool>("JsRuntime_SyncLevelAsync", MapID, level);
        }

        public async Task HighlightPOIAsync(string poiUID)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntimeHighlightPOIAsync", MapID, poiUID);
        }

        public async Task HighlightCategoryAsync(string catUID)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntimeHighlightCategoryAsync", MapID, catUID);
        }

        private async Task SyncTrackingModeAsync(MapTrackingMode mode)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_SyncTrackingModeAsync", MapID, mode.ToString());
        }

        public async Task FlyToAsync(double lat, double lng)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_FlyToAsync", MapID, lat, lng);
        }

        public async Task FlyToWithZoomAsync(double lat, double lng, double zoom)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_FlyToWithZoomAsync", MapID, lat, lng, zoom);
        }

        public async Task SetPitchAsync(double pitch)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_SetPitchAsync", MapID, pitch);
        }

        public async Task FitBoundsAsync(double lat1, double lng1, double lat2, double lng2)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_FitBoundsAsync", MapID, lat1, lng1, lat2, lng2);
        }

        public async Task RotateToAsync(double orientationInDegrees)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_RotateTo", MapID, orientationInDegrees);
        }

        public async Task<double> GetBearingAsync()
        {
            return await JsRuntime.InvokeAsync<double>("JsRuntime_GetBearing", MapID);
        }

        public async Task AddLayerOnClickProviderAsync(string layerID)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_AddLayerOnClickProviderAsync", MapID, layerID);
        }

        public async Task<bool> Is3DAsync()
        {
            return await JsRuntime.InvokeAsync<bool>("JsRuntime_Is3DAsync", MapID);
        }

        public async Task Set3DAsync(bool is3D)
        {
            await JsRuntime.InvokeAsync<bool>("JsRuntime_Set3DAsync", MapID, is3D);
        }

        #region INVOKABLE METHODS

        [JSInvokable]
        public async Task Map_IconsLoaded(string iconsID)
        {
            await Events.OnIconsLoaded(iconsID);
        }

        [JSInvokable]
        public async Task Map_TouchMove(double lat, double lon)
        {
            await Events.OnTouchMove(lat, lon);
        }

        [JSInvokable]
        public async Task Map_Click(double lat, double lon, int which, bool ctrlKey, bool shiftKey, bool altKey)
        {
            await Events.OnClick(lat, lon, new MapEventKeys(which, ctrlKey, shiftKey, altKey));
        }

        [JSInvokable]
        public async Task Map_MouseMove(double lat, double lon, int which, bool ctrlKey, bool shiftKey, bool altKey)
        {
            await Events.OnMouseMove(lat, lon, new MapEventKeys(which, ctrlKey, shiftKey, altKey));
        }

        [JSInvokable]
        public async Task Map_MouseUp(double lat, double lon, int which, bool ctrlKey, bool shiftKey, bool altKey)
        {
            await Events.OnMouseUp(lat, lon, new MapEventKeys(which, ctrlKey, shiftKey, altKey));
        }

        [JSInvokable]
        public async Task<bool> Map_MouseDown(double lat, double lon, int which, bool ctrlKey, bool shiftKey, bool altKey)
        {
            await Events.OnMouseDown(lat, lon, new MapEventKeys(which, ctrlKey, shiftKey, altKey));
            return true;
        }

        [JSInvokable]
        public async Task Map_MoveStart(int which, bool ctrlKey, bool shiftKey, bool altKey)
        {
            await Events.OnMoveStart(new MapEventKeys(which, ctrlKey, shiftKey, altKey));
        }

        [JSInvokable]
        public async Task Map_MoveEnd(int which, bool ctrlKey, bool shiftKey, bool altKey)
        {
            await Events.OnMoveEnd(new MapEventKeys(which, ctrlKey, shiftKey, altKey));
        }

        [JSInvokable]
        public async Task Map_MapLoaded()
        {
            await Events.OnMapLoaded();
        }

        [JSInvokable]
        public async Task Map_RotateEndEvent()
        {
            await Events.OnRotateEnd();
        }

        [JSInvokable]
        public async Task Map_RotateEvent()
        {
            await Events.OnRotate();
        }

        [JSInvokable]
        public async Task Map_ZoomEvent()
        {
            await Events.OnZoom();
        }

        [JSInvokable]
        public async Task Map_WheelEvent()
        {
            await Events.OnWheel();
        }

        [JSInvokable]
        public async Task<bool> Map_KeyDown(int key, bool ctrlKey)
        {
            await Events.OnKeyDown(key, ctrlKey);
            return true;
        }

        [JSInvokable]
        public async Task<bool> Map_KeyUp(int key, bool ctrlKey)
        {
            await Events.OnKeyUp(key, ctrlKey);
            return true;
        }

        [JSInvokable]
        public async Task Map_GeoJsonPointClickEvent(string layerID, string uid)
        {
            await Events.OnGeoJsonPointClicked(layerID, uid);
        }

        [JSInvokable]
        public async Task Map_ForceShowLevel(int level)
        {
            // The ForceShowLevel handler in this class calls SetLevelAsync, so a level set by the
            // script goes through the full path, including layer reloads and the sync back to the
            // script.
            await Events.OnForceShowLevel(level);
        }
        #endregion

        public void Dispose()
        {
            // The script dispose call is started but not awaited, because Dispose is synchronous.
            // Disposing objRef afterwards stops the script from calling back into this instance;
            // objRef is null if no first render happened.
            eventsByMapID.Remove(MapID);
            JsRuntime.InvokeAsync<bool>("JsRuntime_MapDisposeAsync", MapID);
            objRef?.Dispose();
        }


    }
}
