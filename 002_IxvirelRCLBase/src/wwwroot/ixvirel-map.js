// The library's map script: implements on MapLibre GL JS the functions that MapView,
// GlobalRevision and the map controls call through IJSRuntime, and reports the map's events to
// MapView's [JSInvokable] methods. A plain script; its maps live in `maps`, keyed by map id.
var maps = {};

var IXV_NO_VALUE = 9.99999999e8;
var IXV_EMPTY = { type: "FeatureCollection", features: [] };

function ixvLevelFilter(level) {
    return ["==", ["get", "level"], level];
}

// Runs fn once the map's style is ready, at once when it already is.
function ixvWhenLoaded(m, fn) {
    if (m.loaded) fn(); else m.pending.push(fn);
}

function ixvKeys(e) {
    var o = (e && e.originalEvent) || {};
    return [o.which || 0, !!o.ctrlKey, !!o.shiftKey, !!o.altKey];
}

function ixvCall(m, method) {
    var args = Array.prototype.slice.call(arguments, 2);
    return m.ref.invokeMethodAsync.apply(m.ref, [method].concat(args)).catch(function () { });
}

function JsRuntime_InitMap(ref, optionsJson) {
    var o = JSON.parse(optionsJson);
    var poiUrl = "https://tiles.example/api/geojson/pois/" + o.apiKey + "/" + o.revision + "?filter=&env=" + o.env;
    var map = new maplibregl.Map({
        container: o.mapID,
        center: [o.longitude, o.latitude],
        zoom: o.zoomLevel,
        bearing: o.bearing,
        pitch: o.pitch,
        dragPan: o.captureMouseDragging,
        scrollZoom: o.captureMouseZoom,
        attributionControl: false,
        style: {
            version: 8,
            sources: { "loc-pois": { type: "geojson", data: poiUrl } },
            layers: [
                { id: "background", type: "background", paint: { "background-color": "#eef0f2" } },
                {
                    id: "locls-pois", type: "circle", source: "loc-pois", filter: ixvLevelFilter(o.level),
                    paint: { "circle-radius": 7, "circle-color": "#1a73e8", "circle-stroke-width": 2, "circle-stroke-color": "#ffffff" }
                }
            ]
        }
    });
    var m = {
        id: o.mapID, map: map, ref: ref, options: o, level: o.level, is3D: o.is3D, loaded: false, pending: [],
        sourceUrls: { "loc-pois": poiUrl }, clickLayers: [], ownLayers: ["locls-pois"],
        trackingMode: o.trackingMode, myLocation: null, myLocationStyle: "DEFAULT", myLocationColor: "#1a73e8"
    };
    maps[o.mapID] = m;
    if (o.zoomControl) map.addControl(new maplibregl.NavigationControl({ showCompass: false }));

    map.on("load", function () {
        m.loaded = true;
        m.pending.splice(0).forEach(function (fn) { fn(); });
        ixvCall(m, "Map_MapLoaded");
    });
    map.on("click", function (e) {
        var layers = m.clickLayers.filter(function (l) { return map.getLayer(l); });
        var hit = layers.length ? map.queryRenderedFeatures(e.point, { layers: layers })[0] : null;
        if (hit) ixvCall(m, "Map_GeoJsonPointClickEvent", hit.layer.id, String(hit.properties.uid));
        ixvCall.apply(null, [m, "Map_Click", e.lngLat.lat, e.lngLat.lng].concat(ixvKeys(e)));
    });
    map.on("mousedown", function (e) { ixvCall.apply(null, [m, "Map_MouseDown", e.lngLat.lat, e.lngLat.lng].concat(ixvKeys(e))); });
    map.on("mouseup", function (e) { ixvCall.apply(null, [m, "Map_MouseUp", e.lngLat.lat, e.lngLat.lng].concat(ixvKeys(e))); });
    if (o.captureMouseMove) {
        map.on("mousemove", function (e) { ixvCall.apply(null, [m, "Map_MouseMove", e.lngLat.lat, e.lngLat.lng].concat(ixvKeys(e))); });
    }
    map.on("touchmove", function (e) { ixvCall(m, "Map_TouchMove", e.lngLat.lat, e.lngLat.lng); });
    map.on("movestart", function (e) { ixvCall.apply(null, [m, "Map_MoveStart"].concat(ixvKeys(e))); });
    map.on("moveend", function (e) { ixvCall.apply(null, [m, "Map_MoveEnd"].concat(ixvKeys(e))); });
    map.on("rotate", function () { ixvCall(m, "Map_RotateEvent"); });
    map.on("rotateend", function () { ixvCall(m, "Map_RotateEndEvent"); });
    map.on("zoom", function () { ixvCall(m, "Map_ZoomEvent"); });
    map.on("wheel", function () { ixvCall(m, "Map_WheelEvent"); });
    var canvas = map.getCanvasContainer();
    canvas.addEventListener("keydown", function (e) { ixvCall(m, "Map_KeyDown", e.keyCode, e.ctrlKey); });
    canvas.addEventListener("keyup", function (e) { ixvCall(m, "Map_KeyUp", e.keyCode, e.ctrlKey); });
    return true;
}

// An inline source given as "data": null starts empty and is named after its layer.
function JsRuntime_AddLayer(id, layerJson, before) {
    var m = maps[id];
    var layer = JSON.parse(layerJson);
    ixvWhenLoaded(m, function () {
        if (layer.source && typeof layer.source === "object") {
            var source = layer.source;
            if (source.data === null) source.data = IXV_EMPTY;
            if (!m.map.getSource(layer.id)) m.map.addSource(layer.id, source);
            layer.source = layer.id;
        }
        if (!m.map.getLayer(layer.id)) m.map.addLayer(layer, before && m.map.getLayer(before) ? before : undefined);
    });
    return true;
}

function JsRuntime_SetGeoJsonData(id, layerID, json) {
    var m = maps[id];
    var data = JSON.parse(json);
    ixvWhenLoaded(m, function () {
        var source = m.map.getSource(layerID);
        if (source) source.setData(data);
    });
    return true;
}

function JsRuntime_SetGeoJsonDataArray(id, json) {
    JSON.parse(json).forEach(function (item) { JsRuntime_SetGeoJsonData(id, item.LayerID, item.GeoJson); });
    return true;
}

function JsRuntime_SetSourceUrl(id, layerID, url) {
    var m = maps[id];
    m.sourceUrls[layerID] = url;
    ixvWhenLoaded(m, function () {
        var source = m.map.getSource(layerID);
        if (source) source.setData(url);
    });
    return true;
}

function JsRuntime_GetSourceUrl(id, sourceID) {
    return maps[id].sourceUrls[sourceID] || "";
}

function JsRuntime_SetFilterAsync(id, layerID, filter) {
    var m = maps[id];
    ixvWhenLoaded(m, function () { if (m.map.getLayer(layerID)) m.map.setFilter(layerID, JSON.parse(filter)); });
    return true;
}

function JsRuntime_SetPaintPropertyAsync(id, layerID, propertyID, valueJson) {
    var m = maps[id];
    ixvWhenLoaded(m, function () { if (m.map.getLayer(layerID)) m.map.setPaintProperty(layerID, propertyID, JSON.parse(valueJson)); });
    return true;
}

// Markers go to a circle layer of their own, on the shown level.
function JsRuntime_SetMarkers(id, geoJson) {
    var m = maps[id];
    ixvWhenLoaded(m, function () {
        if (!m.map.getSource("markers")) {
            m.map.addSource("markers", { type: "geojson", data: IXV_EMPTY });
            m.map.addLayer({ id: "markers", type: "circle", source: "markers", filter: ixvLevelFilter(m.level), paint: { "circle-radius": 6, "circle-color": "#e30613" } });
            m.ownLayers.push("markers");
        }
        m.map.getSource("markers").setData(JSON.parse(geoJson));
    });
    return true;
}

// Loads each image (skipping one that fails), then reports the batch by its callback id.
function JsRuntime_LoadIcons(id, iconsJson, callbackID) {
    var m = maps[id];
    var icons = JSON.parse(iconsJson);
    ixvWhenLoaded(m, function () {
        Promise.all(icons.map(function (icon) {
            return m.map.loadImage(icon.url).then(function (image) {
                if (!m.map.hasImage(icon.id)) m.map.addImage(icon.id, image.data);
            }).catch(function () { });
        })).then(function () { ixvCall(m, "Map_IconsLoaded", callbackID); });
    });
    return true;
}

// The script's own layers (POIs, markers, my location) show the given level.
function JsRuntime_SyncLevelAsync(id, level) {
    var m = maps[id];
    m.level = level;
    ixvWhenLoaded(m, function () {
        m.ownLayers.forEach(function (l) { if (m.map.getLayer(l)) m.map.setFilter(l, ixvLevelFilter(level)); });
    });
    return true;
}

function JsRuntimeHighlightPOIAsync(id, poiUID) {
    var m = maps[id];
    m.highlightedPOI = poiUID;
    ixvWhenLoaded(m, function () {
        m.map.setPaintProperty("locls-pois", "circle-color", ["case", ["==", ["get", "uid"], poiUID || ""], "#e30613", "#1a73e8"]);
    });
    return true;
}

// The POI GeoJSON carries no category, so the highlighted category is only kept.
function JsRuntimeHighlightCategoryAsync(id, catUID) {
    maps[id].highlightedCategory = catUID;
    return true;
}

function JsRuntime_FlyToAsync(id, lat, lng) {
    maps[id].map.flyTo({ center: [lng, lat] });
    return true;
}

function JsRuntime_FlyToWithZoomAsync(id, lat, lng, zoom) {
    maps[id].map.flyTo({ center: [lng, lat], zoom: zoom });
    return true;
}

function JsRuntime_FitBoundsAsync(id, lat1, lng1, lat2, lng2) {
    var map = maps[id].map;
    map.fitBounds([[lng1, lat1], [lng2, lat2]], { bearing: map.getBearing(), pitch: map.getPitch(), padding: 20 });
    return true;
}

function JsRuntime_RotateTo(id, bearing) {
    maps[id].map.rotateTo(bearing);
    return true;
}

function JsRuntime_GetBearing(id) {
    return maps[id].map.getBearing();
}

function JsRuntime_SetPitchAsync(id, pitch) {
    maps[id].map.setPitch(pitch);
    return true;
}

function JsRuntime_Is3DAsync(id) {
    return !!maps[id].is3D;
}

function JsRuntime_Set3DAsync(id, is3D) {
    maps[id].is3D = is3D;
    return true;
}

function JsRuntime_AddLayerOnClickProviderAsync(id, layerID) {
    var m = maps[id];
    if (m.clickLayers.indexOf(layerID) < 0) m.clickLayers.push(layerID);
    ixvWhenLoaded(m, function () {
        m.map.on("mouseenter", layerID, function () { m.map.getCanvas().style.cursor = "pointer"; });
        m.map.on("mouseleave", layerID, function () { m.map.getCanvas().style.cursor = ""; });
    });
    return true;
}

// The view as MapViewArea: the corners' pixels (upper left at 0,0) and coordinates, and the camera.
function JsRuntime_GetCurrentArea(id) {
    var map = maps[id].map;
    var canvas = map.getContainer();
    var w = canvas.clientWidth, h = canvas.clientHeight;
    function corner(x, y) { var c = map.unproject([x, y]); return [{ x: x, y: y }, { lat: c.lat, lng: c.lng }]; }
    var ul = corner(0, 0), ur = corner(w, 0), ll = corner(0, h), lr = corner(w, h);
    var centre = map.getCenter();
    return JSON.stringify({
        upperLeftPoint: ul[0], upperLeftCoord: ul[1], upperRightPoint: ur[0], upperRightCoord: ur[1],
        lowerLeftPoint: ll[0], lowerLeftCoord: ll[1], lowerRightPoint: lr[0], lowerRightCoord: lr[1],
        center: { lat: centre.lat, lng: centre.lng }, bearing: map.getBearing(), zoom: map.getZoom(), pitch: map.getPitch()
    });
}

function JsRuntime_MapDisposeAsync(id) {
    var m = maps[id];
    if (m) {
        m.map.remove();
        delete maps[id];
    }
    return true;
}

// My location: a dot on its level with its accuracy as a circle around it.
function ixvDrawMyLocation(m) {
    ixvWhenLoaded(m, function () {
        var map = m.map;
        if (!map.getSource("my-location")) {
            map.addSource("my-location", { type: "geojson", data: IXV_EMPTY });
            map.addLayer({ id: "my-location-accuracy", type: "fill", source: "my-location", filter: ixvLevelFilter(m.level), paint: { "fill-color": m.myLocationColor, "fill-opacity": 0.15 } });
            map.addLayer({ id: "my-location", type: "circle", source: "my-location", filter: ixvLevelFilter(m.level), paint: { "circle-radius": 7, "circle-color": m.myLocationColor, "circle-stroke-width": 2, "circle-stroke-color": "#ffffff" } });
            m.ownLayers.push("my-location-accuracy", "my-location");
        }
        var l = m.myLocation;
        var features = [];
        if (l) {
            var props = { level: l.level, style: m.myLocationStyle, orientation: l.orientation === IXV_NO_VALUE ? null : l.orientation, accuracy: l.accuracy };
            var ring = [];
            for (var i = 0; i <= 64; i++) {
                var a = i * 2 * Math.PI / 64;
                var dLat = l.accuracy * Math.sin(a) / 111195;
                var dLng = l.accuracy * Math.cos(a) / (111195 * Math.cos(l.lat * Math.PI / 180));
                ring.push([l.lng + dLng, l.lat + dLat]);
            }
            if (l.accuracy > 0) features.push({ type: "Feature", properties: props, geometry: { type: "Polygon", coordinates: [ring] } });
            features.push({ type: "Feature", properties: props, geometry: { type: "Point", coordinates: [l.lng, l.lat] } });
        }
        map.getSource("my-location").setData({ type: "FeatureCollection", features: features });
    });
}

// While tracking, the map centres on my location (turned to its heading with the compass) and
// shows its level.
function ixvFollowMyLocation(m) {
    var l = m.myLocation;
    if (!l || m.trackingMode === "None") return;
    var camera = { center: [l.lng, l.lat] };
    if (m.trackingMode === "PositionAndCompass" && l.orientation !== IXV_NO_VALUE) camera.bearing = l.orientation;
    m.map.jumpTo(camera);
    if (l.level !== m.level) ixvCall(m, "Map_ForceShowLevel", l.level);
}

function JsRuntime_SetMyLocationStyle(id, style) {
    var m = maps[id];
    m.myLocationStyle = style;
    ixvDrawMyLocation(m);
    return true;
}

function JsRuntime_SetMyLocationAsync(id, lat, lng, level, orientation, accuracy) {
    var m = maps[id];
    m.myLocation = { lat: lat, lng: lng, level: level, orientation: orientation, accuracy: accuracy };
    ixvDrawMyLocation(m);
    ixvFollowMyLocation(m);
    return true;
}

function JsRuntime_ClearMyLocationAsync(id) {
    var m = maps[id];
    m.myLocation = null;
    ixvDrawMyLocation(m);
    return true;
}

function JsRuntime_SetMyLocationColorAsync(id, color) {
    var m = maps[id];
    m.myLocationColor = color;
    ixvWhenLoaded(m, function () {
        if (!m.map.getLayer("my-location")) return;
        m.map.setPaintProperty("my-location", "circle-color", color);
        m.map.setPaintProperty("my-location-accuracy", "fill-color", color);
    });
    return true;
}

function JsRuntime_SyncTrackingModeAsync(id, mode) {
    var m = maps[id];
    m.trackingMode = mode;
    ixvFollowMyLocation(m);
    return true;
}

function JsRuntime_WriteCookie(name, value) {
    document.cookie = encodeURIComponent(name) + "=" + encodeURIComponent(value) + "; path=/; max-age=31536000; SameSite=Lax";
    return true;
}

function JsRuntime_GetCookie(name) {
    var prefix = encodeURIComponent(name) + "=";
    var found = document.cookie.split("; ").filter(function (c) { return c.indexOf(prefix) === 0; })[0];
    return found ? decodeURIComponent(found.substring(prefix.length)) : "";
}
