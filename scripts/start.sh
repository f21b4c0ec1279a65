#!/usr/bin/env bash
# Starts the program with its stand-ins: the stand-in services, the app's dev server on
# http://127.0.0.1:5080, the library's example on http://127.0.0.1:5090, and Chromium pointed at
# the app (or, with the argument "example", at the example). Ctrl+C stops everything.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Ixvirel.slnx
source scripts/servers.sh
trap stop_servers EXIT
start_servers
url=http://127.0.0.1:5080/
[ "${1:-}" = example ] && url=http://127.0.0.1:5090/
if [ -n "${DISPLAY:-}${WAYLAND_DISPLAY:-}" ] && command -v chromium > /dev/null; then
    chromium "${CHROMIUM_ARGS[@]}" --user-data-dir="$(mktemp -d)" "$url" || true
else
    echo "No display here. Open the app with:"
    printf 'chromium'; printf ' %q' "${CHROMIUM_ARGS[@]}" "$url"; echo
    echo "Ctrl+C stops the servers."
    while true; do sleep 3600; done
fi
