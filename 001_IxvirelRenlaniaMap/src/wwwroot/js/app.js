// The app's script: the functions that the app's pages call through IJSRuntime.

function JsRuntime_SetStyleVariable(name, value) {
    document.documentElement.style.setProperty(name, value);
}

function JsRuntime_ToggleSplashScreen(show) {
    document.getElementById("splash").style.display = show ? "" : "none";
}

function JsRuntime_IsMobileDevice() {
    return /Android|iPhone|iPad|iPod|Mobile|Tablet/i.test(navigator.userAgent);
}

function GetBrowserLanguage() {
    return (navigator.language || "en").substring(0, 2).toLowerCase();
}

// The selected floor button scrolled into view, once the page shows the new selection.
function ScrollToLevel(level) {
    setTimeout(function () {
        var selected = document.querySelector(".map-floor-button.selected");
        if (selected) selected.scrollIntoView({ block: "nearest", inline: "nearest" });
    }, 0);
}

// Dragging the mobile details sheet down by its handle closes it (through the component).
var detailsRefs = [];
function JsRuntime_AddResizeListener(ref) {
    if (detailsRefs.indexOf(ref) >= 0) return;
    detailsRefs.push(ref);
    var startY = null;
    document.addEventListener("pointerdown", function (e) {
        if (e.target.closest(".poi-details .handle")) startY = e.clientY;
    });
    document.addEventListener("pointermove", function (e) {
        var sheet = document.querySelector(".poi-details");
        if (startY !== null && sheet) sheet.style.transform = "translateY(" + Math.max(0, e.clientY - startY) + "px)";
    });
    document.addEventListener("pointerup", function (e) {
        if (startY === null) return;
        var moved = e.clientY - startY;
        startY = null;
        if (moved > 80) ref.invokeMethodAsync("JsInvoke_CloseDetails");
        else JsRuntime_ResetPoiDetails();
    });
}

function JsRuntime_ResetPoiDetails() {
    var sheet = document.querySelector(".poi-details");
    if (sheet) sheet.style.transform = "";
}
