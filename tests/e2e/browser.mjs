// Helpers of the end-to-end tests: Debian's Chromium started as DESIGN.md section 3 says (the
// services' hosts resolve to the stand-in, whose certificate is self-signed), pages of the app
// and the example, and the map's state read through the map script's `maps`.
import { chromium } from "playwright-core";

export const APP = "http://127.0.0.1:5080";
export const EXAMPLE = "http://127.0.0.1:5090";
export const PHONE = "Mozilla/5.0 (Linux; Android 14; Pixel 8) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/130.0 Mobile Safari/537.36";

export function launch() {
    return chromium.launch({
        executablePath: "/usr/bin/chromium",
        headless: true,
        args: [
            "--host-resolver-rules=MAP *.example 127.0.0.1:8443, MAP *.ixvirel.com 127.0.0.1:8443",
            "--ignore-certificate-errors", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
            "--disable-background-networking", "--disable-component-update", "--disable-sync", "--enable-unsafe-swiftshader",
        ],
    });
}

// A page of a fresh context, once its map has loaded and the splash is gone.
export async function open(browser, url, { phone = false, locale = "en-US" } = {}) {
    const context = await browser.newContext({
        ignoreHTTPSErrors: true, locale,
        ...(phone ? { userAgent: PHONE, viewport: { width: 400, height: 800 }, hasTouch: true } : { viewport: { width: 1280, height: 800 } }),
    });
    const page = await context.newPage();
    await page.goto(url);
    await page.waitForFunction(() => window.maps && Object.values(maps).some(m => m.loaded)
        && (!document.getElementById("splash") || document.getElementById("splash").style.display === "none"), null, { timeout: 60000 });
    return page;
}

// The first map's state: level, camera, 3D flag, and the data of its GeoJSON sources.
export function mapState(page) {
    return page.evaluate(async () => {
        const m = Object.values(maps)[0];
        const data = async id => (m.map.getSource(id) ? await m.map.getSource(id).getData() : null);
        const c = m.map.getCenter();
        return {
            level: m.level, is3D: m.is3D, bearing: m.map.getBearing(), pitch: m.map.getPitch(), zoom: m.map.getZoom(),
            center: { lat: c.lat, lng: c.lng }, trackingMode: m.trackingMode,
            myLocation: m.myLocation, myLocationStyle: m.myLocationStyle, myLocationColor: m.myLocationColor, myLocationData: await data("my-location"),
            pois: await data("loc-pois"), pin: await data("set-coord"), route: await data("route-lines"),
            heatmap: await data("heatmap-dots"), images: m.map.listImages(),
        };
    });
}

// Waits until check(state) holds for the map's state, and returns that state.
export async function until(page, check, timeout = 15000) {
    const end = Date.now() + timeout;
    let state;
    while (Date.now() < end) {
        state = await mapState(page);
        if (check(state)) return state;
        await page.waitForTimeout(200);
    }
    throw new Error("map state never matched: " + JSON.stringify({ ...state, pois: state.pois?.features.length }));
}

// Clicks the map where a coordinate is drawn.
export async function clickMap(page, lat, lng) {
    const p = await page.evaluate(([lat, lng]) => {
        const map = Object.values(maps)[0].map;
        const r = map.getCanvas().getBoundingClientRect();
        const q = map.project([lng, lat]);
        return { x: r.left + q.x, y: r.top + q.y };
    }, [lat, lng]);
    await page.mouse.click(p.x, p.y);
}

export const texts = (page, selector) => page.locator(selector).allInnerTexts();
