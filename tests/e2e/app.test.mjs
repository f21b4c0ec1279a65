// The app's desktop jobs (DESIGN.md section 7, jobs 1 to 8), in Chromium.
import { test, before, after } from "node:test";
import assert from "node:assert/strict";
import { launch, open, until, mapState, clickMap, texts, APP } from "./browser.mjs";

let browser;
before(async () => { browser = await launch(); });
after(async () => { await browser.close(); });

const near = (a, b, d = 1e-4) => Math.abs(a - b) < d;

test("1 start-up: splash messages, data from the services, desktop view, browser language", async () => {
    const context = await browser.newContext({ locale: "de-DE" });
    const page = await context.newPage();
    await page.addInitScript(() => {
        window.splashSeen = [];
        const setProperty = CSSStyleDeclaration.prototype.setProperty;
        CSSStyleDeclaration.prototype.setProperty = function (name, value, priority) {
            if (name === "--splash-info") window.splashSeen.push(value);
            return setProperty.call(this, name, value, priority);
        };
    });
    await page.goto(APP);
    await page.locator(".desktop-category").first().waitFor();
    const seen = await page.evaluate(() => window.splashSeen);
    for (const msg of ["Loading version ...", "Loading POIs ...", "Init language ...", "Starting map ..."])
        assert.ok(seen.includes(`'${msg}'`), msg);
    assert.deepEqual(await texts(page, ".category-name"), ["Dienste", "Einkaufen", "Essen & Trinken"]);
    assert.equal(await page.locator(".map-page").count(), 0);
    await page.waitForFunction(() => document.getElementById("splash").style.display === "none");
    const state = await until(page, s => s.pois?.features?.length === 10);
    assert.equal(state.level, 0);
    await context.close();
});

test("2 desktop categories: list, POIs of a category on list and map, subcategory, cancel", async () => {
    const page = await open(browser, APP);
    await page.getByText("Shopping").click();
    assert.deepEqual(await texts(page, ".poi-item .left-line-second"), ["Book Corner", "Fashion Store", "Pharmacy", "Shoe Shop"]);
    await until(page, s => s.pois.features.length === 4);

    await page.locator(".dropdown-main").click();
    await page.locator(".dropdown-list .sub-category", { hasText: "Fashion" }).click();
    await until(page, s => s.pois.features.length === 2);
    assert.deepEqual(await texts(page, ".poi-item .left-line-second"), ["Fashion Store", "Shoe Shop"]);

    await page.locator(".desktop-sidebar-search .search-clear").click();
    await page.locator(".desktop-category").first().waitFor();
    assert.equal(await page.locator(".poi-item").count(), 0);
    await until(page, s => s.pois.features.length === 10);
    await page.context().close();
});

test("3 desktop search: by name, by keyword, from ?search=; nothing found shows an empty list", async () => {
    const page = await open(browser, APP);
    await page.locator(".search-input").fill("shop");
    await page.waitForFunction(() => document.querySelectorAll(".poi-item").length === 1);
    assert.deepEqual(await texts(page, ".poi-item .left-line-second"), ["Shoe Shop"]);
    await page.locator(".search-input").fill("novels");
    await page.locator(".poi-item", { hasText: "Book Corner" }).waitFor();
    assert.deepEqual(await texts(page, ".poi-item .left-line-second"), ["Book Corner"]);
    await page.locator(".search-input").fill("zzz");
    await page.waitForFunction(() => document.querySelectorAll(".poi-item").length === 0 && document.querySelector(".desktop-sidebar-poilist"));
    await page.context().close();

    const linked = await open(browser, APP + "/?search=Coffee");
    await linked.waitForFunction(() => document.querySelectorAll(".poi-item").length === 1);
    assert.deepEqual(await texts(linked, ".poi-item .left-line-second"), ["Coffee Bar"]);
    await linked.context().close();
});

test("4 POI details: from the list and from the map, information, departures, pin, level, back", async () => {
    const page = await open(browser, APP + "/?search=information");
    await page.locator(".poi-item", { hasText: "Information Desk" }).click();
    const details = page.locator(".desktop-sidebar-slider.visible");
    await details.waitFor();
    assert.equal(await details.locator(".left-line-first").innerText(), "Services");
    assert.deepEqual(await details.locator(".second-line").allInnerTexts(), ["T1", "2", "A"]);
    assert.equal(await details.locator(".slider-image").count(), 1);
    const info = await details.locator(".information-text").innerText();
    for (const part of ["Help with tickets", "Website", "renlania.example/info", "Phone", "+41 44 000 00 00", "E-mail", "info@renlania.example", "Opening hours", "Monday - Friday"])
        assert.ok(info.includes(part), part);
    assert.equal(await details.locator("a").getAttribute("href"), "https://www.renlania.example/info");
    await until(page, s => s.pin?.features.length === 1 && near(s.center.lat, 47.378) && near(s.center.lng, 8.54));

    await details.locator(".header-icon").click();
    await page.waitForFunction(() => !document.querySelector(".desktop-sidebar-slider.visible"));

    // The bus station lies on level -1: the map switches there and its departures show.
    await page.locator(".search-input").fill("bus");
    await page.locator(".poi-item", { hasText: "Bus Station" }).click();
    await page.locator(".dep-wrapper .main-wrapper .item").first().waitFor();
    const lines = await texts(page, ".dep-wrapper .line");
    assert.ok(lines.includes("31") && lines.includes("S8"), lines.join());
    assert.ok((await texts(page, ".dep-wrapper .dest small")).includes("Bay 1"));
    const state = await until(page, s => s.level === -1 && s.pin?.features.length === 1);
    assert.deepEqual(state.pin.features[0].geometry.coordinates, [8.5404, 47.3778]);
    assert.equal(await page.locator(".map-floor-button.selected").innerText(), "1");

    // A click on a POI of the map opens its details.
    await page.locator(".desktop-sidebar-slider.visible .header-icon").click();
    await page.locator(".map-floor-button", { hasText: "2" }).click();
    await until(page, s => s.level === 0);
    await page.waitForTimeout(1500);
    await clickMap(page, 47.3782, 8.5396);
    await page.locator(".desktop-sidebar-slider.visible .left-line-second", { hasText: "Book Corner" }).waitFor();

    // Departures that arrive after another POI was picked do not show under it.
    let release;
    const held = new Promise(r => release = r);
    await page.route("**/PublicTransport**", async r => { await held; await r.continue(); });
    await page.locator(".desktop-sidebar-slider.visible .header-icon").click();
    await page.locator(".search-input").fill("bus");
    await page.locator(".poi-item", { hasText: "Bus Station" }).click();
    await page.locator(".desktop-sidebar-slider.visible .header-icon").click();
    await page.locator(".search-input").fill("information");
    await page.locator(".poi-item", { hasText: "Information Desk" }).click();
    await page.locator(".desktop-sidebar-slider.visible .left-line-second", { hasText: "Information Desk" }).waitFor();
    await Promise.all([page.waitForResponse("**/PublicTransport**"), release()]);
    await page.waitForTimeout(500);
    assert.equal(await page.locator(".dep-wrapper .line").count(), 0);
    await page.context().close();
});

test("5 route: start from the list, distance, time, steps, way context, drawn, step framed, switch; ?start=&dest=", async () => {
    const page = await open(browser, APP + "/?poi=Book%20Corner");
    const calls = [];
    page.on("request", r => r.url().includes("/API/Calc") && calls.push(new URL(r.url()).searchParams));
    await page.locator(".desktop-sidebar-slider.visible .navigation").click();
    const nav = page.locator(".desktop-sidebar-slider.visible").last();
    await nav.locator(".hintmsg", { hasText: "Please choose a start." }).waitFor();
    await nav.locator(".input-container-input").first().click();
    await nav.locator(".input-container-input").first().fill("coff");
    assert.deepEqual(await texts(nav, ".navigation-bottom-item .item-name"), ["Coffee Bar"]);
    await nav.locator(".navigation-bottom-item").click();

    await nav.locator(".direction-item").first().waitFor();
    const amounts = await texts(nav, ".data-amount");
    assert.match(amounts[0], /^\d+ m$/);
    assert.equal(amounts[1], "1 min");
    assert.deepEqual(await texts(nav, ".direction-title"), [amounts[0].replace(/^/, "Walk ") + " to Book Corner"]);
    assert.equal(calls.at(-1).get("context"), "T1-INSIDE");
    let state = await until(page, s => s.route?.features.length > 0 && s.pin.features.length === 0);
    assert.ok(state.route.features.some(f => f.properties.style === "route"));

    await nav.locator(".direction-item").first().click();
    state = await until(page, s => near(s.center.lat, 47.37805) && near(s.center.lng, 8.5397));

    await nav.locator(".inputs-switch").click();
    await page.waitForFunction(() => document.querySelectorAll(".desktop-sidebar-slider.visible .input-container-input")[1]?.value === "Coffee Bar");
    assert.equal(await nav.locator(".input-container-input").first().inputValue(), "Book Corner");
    await page.waitForFunction(() => document.querySelector(".direction-title")?.innerText.endsWith("to Coffee Bar"));

    // Of two overlapping routes, the older one, arriving last, is dropped.
    let release;
    const held = new Promise(r => release = r);
    await page.route("**/API/Calc**", async r => { await held; await r.continue(); }, { times: 1 });
    for (const [typed, name] of [["burger", "Burger Place"], ["pharm", "Pharmacy"]]) {
        await nav.locator(".input-container-input").first().click();
        await nav.locator(".input-container-input").first().fill(typed);
        await nav.locator(".navigation-bottom-item", { hasText: name }).click();
    }
    const newer = (await (await page.waitForResponse("**/API/Calc**")).json())[0].Distance.Text;
    await nav.locator(".data-amount", { hasText: new RegExp(`^${newer}$`) }).waitFor();
    await Promise.all([page.waitForResponse("**/API/Calc**"), release()]);
    await page.waitForTimeout(500);
    assert.equal((await texts(nav, ".data-amount"))[0], newer);
    await page.context().close();

    // Across levels: to the stairs, up, to the destination.
    const linked = await open(browser, APP + "/?start=Coffee%20Bar&dest=fashion-store");
    await linked.locator(".direction-item").nth(2).waitFor();
    const titles = await texts(linked, ".direction-title");
    assert.match(titles[1], /^Take the stairs up to level 3$/);
    assert.match(titles[2], /to Fashion Store$/);
    assert.deepEqual(await linked.locator(".direction-icon").evaluateAll(i => i.map(x => x.getAttribute("src"))), ["/icons/dir_straight.png", "/icons/dir_up.png", "/icons/dir_reached.png"]);
    await until(linked, s => s.level === 0 && s.route?.features.length > 0);
    await linked.context().close();
});

test("6 map buttons: floors, 3D; mapButtons=false and sidebar=false hide them", async () => {
    const page = await open(browser, APP);
    assert.deepEqual(await texts(page, ".map-floor-button"), ["3", "2", "1", "0"]);
    await page.locator(".map-floor-button", { hasText: "3" }).click();
    let state = await until(page, s => s.level === 1);
    assert.equal(await page.locator(".map-floor-button.selected").innerText(), "3");
    assert.ok(state.pois.features.length === 10);
    await page.locator(".extra-button").click();
    state = await until(page, s => s.is3D === true && s.pitch === 50);
    await page.locator(".extra-button").click();
    await until(page, s => s.is3D === false && s.pitch === 0);
    await page.context().close();

    const bare = await open(browser, APP + "/?mapButtons=false&sidebar=false");
    assert.equal(await bare.locator(".map-buttons").count(), 0);
    assert.equal(await bare.locator(".desktop-map-sidebar").count(), 0);
    await bare.context().close();
});

test("7 footer: DATA PROTECTION and PUBLICATION DETAILS open the language's pages", async () => {
    for (const [query, privacy, imprint] of [["", "/en/privacy", "/en/imprint"], ["?lcid=de", "/de/datenschutz", "/de/impressum"]]) {
        const page = await open(browser, APP + "/" + query);
        for (const [button, path] of [["DATA PROTECTION", privacy], ["PUBLICATION DETAILS", imprint]]) {
            await page.context().route("https://www.renlania.example/**", r => r.fulfill({ body: "page" }));
            const [popup] = await Promise.all([page.context().waitForEvent("page"), page.getByText(button).click()]);
            assert.equal(popup.url(), "https://www.renlania.example" + path);
            await popup.close();
        }
        await page.context().close();
    }
});

test("8 links: poi, category and subcategory, display, poiDisplay, qrcode, is3D, zoom, orientation, lcid", async () => {
    let page = await open(browser, APP + "/?poi=fashion-store&lcid=de");
    await page.locator(".desktop-sidebar-slider.visible .left-line-second", { hasText: "Modegeschäft" }).waitFor();
    await until(page, s => s.level === 1 && s.pin.features.length === 1);
    await page.context().close();

    page = await open(browser, APP + "/?category=shop&subcategory=books");
    await page.waitForFunction(() => document.querySelectorAll(".poi-item").length === 1);
    assert.deepEqual(await texts(page, ".poi-item .left-line-second"), ["Book Corner"]);
    assert.equal((await page.locator(".search-category").innerText()).trim(), "Shopping");
    await until(page, s => s.pois.features.length === 1);
    await page.context().close();

    page = await open(browser, APP + "/display.html?display=d1");
    let state = await until(page, s => s.pin?.features.length === 1);
    assert.ok(near(state.center.lat, 47.3781) && near(state.center.lng, 8.5397) && state.zoom === 19 && state.bearing === 30, JSON.stringify(state.center));
    assert.deepEqual(state.pin.features[0].geometry.coordinates, [8.5397, 47.3781]);
    await page.context().close();

    page = await open(browser, APP + "/?poiDisplay=D1");
    await page.locator(".desktop-sidebar-slider.visible .left-line-second", { hasText: "Display Hall A" }).waitFor();
    await page.context().close();

    page = await open(browser, APP + "/qrcode.html?id=q1");
    const details = page.locator(".desktop-sidebar-slider.visible");
    await details.locator(".left-line-second", { hasText: "QR Sign Gate 1" }).waitFor();
    assert.deepEqual(await details.locator(".second-line").allInnerTexts(), ["T2", "1", "D"]);
    await until(page, s => s.level === -1);
    await page.context().close();

    page = await open(browser, APP + "/?is3D=true&zoom=18&orientation=90");
    state = await mapState(page);
    assert.deepEqual([state.is3D, state.pitch, state.zoom, state.bearing], [true, 60, 18, 90]);
    await page.context().close();

    // Links that match nothing open the plain map.
    page = await open(browser, APP + "/?poi=nothing&category=nothing");
    assert.equal(await page.locator(".desktop-sidebar-slider.visible").count(), 0);
    assert.equal(await page.locator(".desktop-category").count(), 3);
    await page.context().close();
});
