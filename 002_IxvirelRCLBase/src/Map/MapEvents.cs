/*
 * Relays map interaction events to C# subscribers. Each OnX method checks whether its event has a
 * handler and, if so, invokes it and awaits the returned task. OnMoveEnd and OnRotateEnd also
 * raise ViewAreaChanged after their own event, so a subscriber that only follows the visible area
 * gets one notification per finished move or rotation. Position events pass latitude before
 * longitude. Click, mouse and move events add a MapEventKeys with the modifier state.
 */
using Ixvirel.NET.OnlineDB;

namespace Ixvirel.RCL.Base.Map
{
    public class MapEvents
    {
        public bool enableDebug = false;

        /// <summary>
        /// The events are Func delegates returning Task so the raising methods can await handler
        /// work. With several subscribers all of them run in order, but invoking a multicast
        /// delegate returns only the last handler's task, so only that one is awaited.
        /// </summary>
        public event Func<Task>? MapLoaded;
        public event Func<double, double, MapEventKeys, Task>? Click;
        public event Func<double, double, Task>? TouchMove;
        public event Func<double, double, MapEventKeys, Task>? MouseMove;
        public event Func<double, double, MapEventKeys, Task>? MouseDown;
        public event Func<double, double, MapEventKeys, Task>? MouseUp;

        /// <summary>
        /// Key events pass the key code and whether Ctrl is held, without a MapEventKeys.
        /// </summary>
        public event Func<int, bool, Task>? KeyDown;
        public event Func<int, bool, Task>? KeyUp;
        public event Func<string, Task>? IconsLoaded;

        public event Func<MapEventKeys, Task>? MoveEnd;
        public event Func<Task>? RotateEnd;
        public event Func<Task>? Rotate;
        public event Func<Task>? Zoom;
        public event Func<Task>? Wheel;
        public event Func<Task>? ViewAreaChanged;
        public event Func<MapTrackingMode, Task>? TrackingModeChanged;
        public event Func<string, string, Task>? GeoJsonPointClicked;
        public event Func<int, Task>? ForceShowLevel;
        public event Func<int, Task>? LevelChanged;
        public event Func<MapEventKeys, Task>? MoveStart;

        /// <summary>
        /// The null check makes raising an event with no subscribers a no-op instead of a
        /// NullReferenceException.
        /// </summary>
        public async Task OnMoveStart(MapEventKeys eventKeys)
        {
            if (this.MoveStart != null)
                await this.MoveStart.Invoke(eventKeys);
        }

        /// <summary>
        /// MoveEnd handlers run before ViewAreaChanged is raised, and the view-area event fires
        /// even when MoveEnd has no subscribers.
        /// </summary>
        public async Task OnMoveEnd(MapEventKeys eventKeys)
        {
            if (this.MoveEnd != null)
                await this.MoveEnd.Invoke(eventKeys);
            if (this.ViewAreaChanged != null)
                await this.ViewAreaChanged.Invoke();
        }

        public async Task OnLevelChanged(int level)
        {
            if (this.LevelChanged != null)
                await this.LevelChanged.Invoke(level);
        }

        public async Task OnForceShowLevel(int level)
        {
            if (this.ForceShowLevel != null)
                await this.ForceShowLevel.Invoke(level);
        }

        public async Task OnIconsLoaded(string iconsID)
        {
            if (this.IconsLoaded != null)
                await this.IconsLoaded.Invoke(iconsID);
        }

        public async Task OnTrackingModeChanged(MapTrackingMode mode)
        {
            if (this.TrackingModeChanged != null)
                await this.TrackingModeChanged.Invoke(mode);
        }

        public async Task OnTouchMove(double lat, double lon)
        {
            if (this.TouchMove != null)
                await this.TouchMove.Invoke(lat, lon);
        }

        public async Task OnRotate()
        {
            if (this.Rotate != null)
                await this.Rotate.Invoke();
        }

        public async Task OnZoom()
        {
            if (this.Zoom != null)
                await this.Zoom.Invoke();
        }

        public async Task OnWheel()
        {
            if (this.Wheel != null)
                await this.Wheel.Invoke();
        }

        /// <summary>
        /// Same order as OnMoveEnd: RotateEnd first, then ViewAreaChanged, whether or not RotateEnd
        /// has subscribers.
        /// </summary>
        public async Task OnRotateEnd()
        {
            if (this.RotateEnd != null)
                await this.RotateEnd.Invoke();
            if (this.ViewAreaChanged != null)
                await this.ViewAreaChanged.Invoke();
        }
        public async Task OnMapLoaded()
        {
            if (this.MapLoaded != null)
                await this.MapLoaded.Invoke();
        }

        public async Task OnClick(double lat, double lon, MapEventKeys eventKeys)
        {
            if (this.Click != null)
                await this.Click.Invoke(lat, lon, eventKeys);
        }

        public async Task OnMouseMove(double lat, double lon, MapEventKeys eventKeys)
        {
            if (this.MouseMove != null)
                await this.MouseMove.Invoke(lat, lon, eventKeys);
        }
        public async Task OnMouseUp(double lat, double lon, MapEventKeys eventKeys)
        {
            if (this.MouseUp != null)
                await this.MouseUp.Invoke(lat, lon, eventKeys);
        }
        public async Task OnMouseDown(double lat, double lon, MapEventKeys eventKeys)
        {
            if (this.MouseDown != null)
                await this.MouseDown.Invoke(lat, lon, eventKeys);
        }

        public async Task OnKeyDown(int key, bool ctrlKey)
        {
            if (this.KeyDown != null)
                await this.KeyDown.Invoke(key, ctrlKey);
        }

        public async Task OnKeyUp(int key, bool ctrlKey)
        {
            if (this.KeyUp != null)
                await this.KeyUp.Invoke(key, ctrlKey);
        }

        /// <summary>
        /// Passes the layer id and then the uid of the clicked GeoJSON point.
        /// </summary>
        public async Task OnGeoJsonPointClicked(string layerID, string uid)
        {
            if (this.GeoJsonPointClicked != null)
                await this.GeoJsonPointClicked.Invoke(layerID, uid);
        }
    }
}
