// Starts Debian's Chromium as DESIGN.md section 3 says: the services' hosts resolve to the
// stand-in, whose certificate is self-signed.
import { chromium } from "playwright-core";
import { mkdtempSync } from "node:fs";
import { tmpdir } from "node:os";
import { join } from "node:path";

export const APP = "http://127.0.0.1:5080";
export const EXAMPLE = "http://127.0.0.1:5090";
export const PHONE = "Mozilla/5.0 (Linux; Android 14; Pixel 8) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/130.0 Mobile Safari/537.36";

export async function launch() {
    return chromium.launchPersistentContext(mkdtempSync(join(tmpdir(), "ixv-")), {
        executablePath: "/usr/bin/chromium",
        headless: true,
        ignoreHTTPSErrors: true,
        viewport: { width: 1280, height: 800 },
        args: [
            "--host-resolver-rules=MAP *.example 127.0.0.1:8443, MAP *.ixvirel.com 127.0.0.1:8443",
            "--ignore-certificate-errors", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
            "--disable-background-networking", "--disable-component-update", "--disable-sync", "--enable-unsafe-swiftshader",
        ],
    });
}
