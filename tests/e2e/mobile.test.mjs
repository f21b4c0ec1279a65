// The app's mobile jobs (DESIGN.md section 7, jobs 9 to 12), in Chromium with a phone's user agent.
import { test, before, after } from "node:test";
import assert from "node:assert/strict";
import { launch, open, until, texts, APP } from "./browser.mjs";

let browser;
before(async () => { browser = await launch(); });
after(async () => { await browser.close(); });

const phone = { phone: true };
const SEARCH = ".map-page > .search-bar .search-input";
const CHIPS = ".map-container > .map-categories-container .map-category";

test("9 mobile search: results with their subcategory chips, a pick opens the details", async () => {
    const page = await open(browser, APP, phone);
    assert.equal(await page.locator(".desktop-map").count(), 0);
    await page.locator(SEARCH).click();
    await page.locator(SEARCH).fill("bu");
    const list = page.locator(".search-container.visible");
    await list.locator(".search-item", { hasText: "Bus Station" }).waitFor();
    assert.deepEqual(await texts(list, ".item-name"), ["Burger Place", "Bus Station"]);
    assert.deepEqual((await texts(list, ".map-category")).map(t => t.trim()), ["Restaurants", "Transport"]);
    await list.locator(".map-category", { hasText: "Transport" }).click();
    await page.waitForFunction(() => document.querySelectorAll(".search-container.visible .search-item").length === 1);
    await list.locator(".search-item", { hasText: "Bus Station" }).click();
    await page.locator(".poi-details.visible .details-name", { hasText: "Bus Station" }).waitFor();
    assert.equal(await page.locator(".search-container.visible").count(), 0);
    await until(page, s => s.level === -1 && s.pin.features.length === 1);
    await page.context().close();
});

test("10 mobile categories: category and subcategory chips, the POI strip, a pick opens the details", async () => {
    const page = await open(browser, APP, phone);
    await page.locator(CHIPS, { hasText: "Shopping" }).click();
    await page.locator(".search-bar .map-category", { hasText: "Shopping" }).waitFor();
    assert.deepEqual((await texts(page, CHIPS)).map(t => t.trim()), ["Books", "Fashion"]);
    assert.deepEqual(await texts(page, ".category-scroll .poi-name"), ["Book Corner", "Fashion Store", "Pharmacy", "Shoe Shop"]);
    await until(page, s => s.pois.features.length === 4);
    await page.locator(CHIPS, { hasText: "Fashion" }).click();
    await page.waitForFunction(() => document.querySelectorAll(".category-scroll .scroll-item").length === 2);
    assert.deepEqual(await texts(page, ".category-scroll .poi-name"), ["Fashion Store", "Shoe Shop"]);
    await until(page, s => s.pois.features.length === 2);
    // Fashion again clears it: the whole category again, on the strip and the map.
    await page.locator(CHIPS, { hasText: "Fashion" }).click();
    await page.waitForFunction(() => document.querySelectorAll(".category-scroll .scroll-item").length === 4);
    await until(page, s => s.pois.features.length === 4);
    await page.locator(".scroll-item", { hasText: "Shoe Shop" }).click();
    await page.locator(".poi-details.visible .details-name", { hasText: "Shoe Shop" }).waitFor();
    await until(page, s => s.level === 1 && s.pin.features.length === 1);
    await page.context().close();
});

test("11 mobile details: information and departures; closed by X and by dragging the sheet down", async () => {
    const page = await open(browser, APP + "/?poi=Bus%20Station", phone);
    const sheet = page.locator(".poi-details.visible");
    await sheet.locator(".dep-wrapper .line").first().waitFor();
    assert.deepEqual(await sheet.locator(".details-row-second > div").allInnerTexts(), ["Building\nFAC", "Level\n1", "Room\nFAC"]);
    await sheet.locator(".container-cancel-poi").click();
    await page.waitForFunction(() => !document.querySelector(".poi-details.visible"));

    await page.locator(SEARCH).click();
    await page.locator(SEARCH).fill("information");
    await page.locator(".search-container.visible .search-item").click();
    await sheet.locator(".information-text", { hasText: "info@renlania.example" }).waitFor();
    const box = await sheet.locator(".handle").boundingBox();
    await page.mouse.move(box.x + box.width / 2, box.y + 5);
    await page.mouse.down();
    await page.mouse.move(box.x + box.width / 2, box.y + 200, { steps: 5 });
    await page.mouse.up();
    await page.waitForFunction(() => !document.querySelector(".poi-details.visible"));
    await until(page, s => s.pin.features.length === 0);
    await page.context().close();
});

test("12 mobile route: start from the search, distance, time, directions, switch, turn by turn", async () => {
    const page = await open(browser, APP + "/?poi=fashion-store", phone);
    await page.locator(".poi-details.visible .tag-scroll").click();
    const nav = page.locator(".navigation-container.visible");
    await nav.locator(".hintmsg", { hasText: "Please choose a start." }).waitFor();
    assert.match(await nav.locator(".navigation-start").getAttribute("class"), /disabled/);
    await nav.locator(".start-input").click();
    const startList = page.locator(".bottom-search-container.visible");
    await startList.locator(".search-input").fill("coffee");
    await startList.locator(".search-item", { hasText: "Coffee Bar" }).click();
    await nav.locator(".navigation-directions", { hasText: "Directions" }).waitFor();
    assert.equal(await page.locator(".bottom-search-container.visible").count(), 0);
    assert.equal(await nav.locator(".start-input").innerText(), "Coffee Bar");
    const amounts = await texts(nav, ".data-amount");
    assert.match(amounts[0], /^\d+ m$/);
    assert.equal(amounts[1], "1 min");
    await until(page, s => s.route?.features.length > 0);

    await nav.locator(".navigation-directions").click();
    const directions = page.locator(".directions-container.visible");
    assert.equal(await directions.locator(".direction-item").count(), 3);
    await directions.locator(".direction-item").nth(2).click();
    await until(page, s => s.level === 1);
    await directions.locator(".container-cancel").click();
    await page.waitForFunction(() => !document.querySelector(".directions-container.visible"));

    await nav.locator(".switch-button").click();
    await nav.locator(".container-title", { hasText: "Coffee Bar" }).waitFor();
    assert.equal(await nav.locator(".start-input").innerText(), "Fashion Store");
    await nav.locator(".switch-button").click();
    await nav.locator(".container-title", { hasText: "Fashion Store" }).waitFor();

    await nav.locator(".navigation-start").click();
    const text = page.locator(".navigation-direction-text");
    await text.waitFor();
    assert.match(await text.innerText(), /^Walk \d+ m to the stairs$/);
    assert.equal(await page.locator(".top-left").count(), 0);
    await page.locator(".top-right").click();
    await text.getByText("Take the stairs up to level 3").waitFor();
    await page.locator(".top-right").click();
    await text.getByText(/to Fashion Store$/).waitFor();
    assert.equal(await page.locator(".top-right").count(), 0);
    await page.locator(".top-left").click();
    await text.getByText("Take the stairs up to level 3").waitFor();
    await page.locator(".navigation-stop").click();
    await page.waitForFunction(() => !document.querySelector(".navigation-top"));
    await nav.waitFor();
    await page.context().close();
});
