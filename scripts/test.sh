#!/usr/bin/env bash
# Builds everything and runs every test: the unit tests, then the end-to-end tests in Debian's
# Chromium against the stand-in services, the app's dev server and the library's example.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v chromium > /dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq chromium > /dev/null
fi
dotnet build Ixvirel.slnx
dotnet test Ixvirel.slnx --no-build
(cd tests/e2e && npm ci --no-audit --no-fund)
source scripts/servers.sh
trap stop_servers EXIT
start_servers
(cd tests/e2e && npm test)
