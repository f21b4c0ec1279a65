// The library's jobs (DESIGN.md section 7, jobs 13 to 18), in its example in Chromium.
import { test, before, after } from "node:test";
import assert from "node:assert/strict";
import { launch, open, until, mapState, EXAMPLE } from "./browser.mjs";

let browser;
before(async () => { browser = await launch(); });
after(async () => { await browser.close(); });

const near = (a, b, d = 1e-6) => Math.abs(a - b) < d;
const openExample = async () => {
    const page = await open(browser, EXAMPLE);
    await page.locator("#nearest-step", { hasText: /\d/ }).waitFor();
    return page;
};
const icon = page => page.locator(".mylocation-image").getAttribute("src");

test("13 MapView: my location with style, colour and accuracy; tracking follows it across levels", async () => {
    const page = await openExample();
    let state = await until(page, s => s.myLocationData?.features.length === 2);
    assert.deepEqual(state.myLocation, { lat: 47.378, lng: 8.54, level: 0, orientation: 45, accuracy: 8 });
    assert.equal(state.myLocationStyle, "ORIENTATION");
    assert.equal(state.myLocationColor, "#FFA500");
    assert.equal(state.myLocationData.features[0].geometry.type, "Polygon");

    await page.evaluate(() => Object.values(maps)[0].map.jumpTo({ center: [8.538, 47.377] }));
    await page.locator(".map-my-location").click();
    state = await until(page, s => s.trackingMode === "Position" && near(s.center.lat, 47.378) && near(s.center.lng, 8.54));
    await page.locator("#next-location").click();
    state = await until(page, s => s.level === 1 && near(s.center.lat, 47.3781) && near(s.center.lng, 8.5405));
    assert.equal(await page.locator(".map-level-selected").innerText(), "3");
    await page.context().close();
});

test("14 MapLevels: the active building's levels, a click shows that level", async () => {
    const page = await openExample();
    // The view opens in T1, which has three of the location's four levels.
    assert.deepEqual(await page.locator(".map-level").allInnerTexts(), ["3", "2", "1"]);
    assert.equal(await page.locator(".map-level-selected").innerText(), "2");
    await page.locator(".map-level", { hasText: "1" }).click();
    await until(page, s => s.level === -1);
    assert.equal(await page.locator(".map-level-selected").innerText(), "1");
    await page.context().close();
});

test("15 Map3DButton, MapCompassButton, MapMyLocationButton: 3D, north, tracking modes", async () => {
    const page = await openExample();
    assert.equal(await page.locator(".map-3d-button-image").getAttribute("src"), "/icons/map_2d.jpg");
    await page.locator(".map-3d-button").click();
    await until(page, s => s.is3D === false && s.pitch === 0);
    assert.equal(await page.locator(".map-3d-button-image").getAttribute("src"), "/icons/map_3d.jpg");
    await page.locator(".map-3d-button").click();
    await until(page, s => s.is3D === true && s.pitch === 50);

    await page.evaluate(() => Object.values(maps)[0].map.rotateTo(40, { duration: 0 }));
    await page.locator(".compass-image[style='transform: rotate(-40deg);']").waitFor();
    await page.locator(".map-compass").click();
    await until(page, s => Math.abs(s.bearing) < 1e-9);
    await page.locator(".compass-image[style='transform: rotate(0deg);']").waitFor();

    assert.equal(await icon(page), "/icons/map_my_location.png");
    for (const [mode, src] of [["Position", "/icons/map_my_location_active.png"], ["PositionAndCompass", "/icons/map_my_location_active.png"], ["None", "/icons/map_my_location.png"]]) {
        await page.locator(".map-my-location").click();
        await until(page, s => s.trackingMode === mode);
        assert.equal(await icon(page), src);
    }
    await page.context().close();
});

test("16 HeatmapLayer: the points of the shown level, again after a level change", async () => {
    const page = await openExample();
    const points = s => s.heatmap?.features.map(f => [f.geometry.coordinates, f.properties.dbh]);
    let state = await until(page, s => s.heatmap?.features.length === 2);
    assert.deepEqual(points(state), [[[8.5398, 47.3779], 90], [[8.5396, 47.3782], 40]]);
    await page.locator(".map-level", { hasText: "3" }).click();
    state = await until(page, s => s.level === 1 && s.heatmap?.features.length === 1);
    assert.deepEqual(points(state), [[[8.5405, 47.3781], 70]]);
    await page.context().close();
});

test("17 GlobalRevision: from the service into the cookie, then from the cookie", async () => {
    let page = await openExample();
    assert.equal(await page.locator("#revision").innerText(), "7");
    assert.ok((await page.context().cookies()).some(c => c.name === "YOUR_API_KEY_REV_" && c.value === "7"));
    await page.context().close();

    const context = await browser.newContext();
    await context.addCookies([{ name: "YOUR_API_KEY_REV_", value: "5", url: EXAMPLE }]);
    page = await context.newPage();
    await page.goto(EXAMPLE);
    await page.locator("#nearest-step", { hasText: /\d/ }).waitFor({ timeout: 60000 });
    assert.equal(await page.locator("#revision").innerText(), "5");
    await context.close();
});

test("18 routes: calculated, instructions for a position, projected onto the route, nearest step", async () => {
    const page = await openExample();
    assert.match(await page.locator("#route").innerText(), /^\d+ m, 3 steps$/);
    assert.match(await page.locator("#instructions").innerText(), /^Walk \d+ m to the stairs \(MetersLeft, \d+ m left\)$/);
    // (47.37796|8.53995) lies a few metres off the first step, from (47.3779|8.5398) to the stairs
    // at (47.378|8.54015): it is moved onto that line.
    assert.equal(await page.locator("#projected").innerText(), "47.377945|8.539959|0");
    assert.equal(await page.locator("#nearest-step").innerText(), "0");
    await page.context().close();
});
