# Starts and stops the stand-in services, the app's dev server and the library's example, each in
# a process group of its own; sourced by start.sh and test.sh.
SERVER_GROUPS=()

start_server() { # name, url to wait for, command...
    local name=$1 url=$2
    shift 2
    setsid "$@" > "${TMPDIR:-/tmp}/ixvirel-$name.log" 2>&1 &
    SERVER_GROUPS+=($!)
    for _ in $(seq 1 120); do
        curl -sk -o /dev/null "$url" && return 0
        sleep 1
    done
    echo "$name did not answer at $url; its log:" >&2
    cat "${TMPDIR:-/tmp}/ixvirel-$name.log" >&2
    return 1
}

start_servers() {
    start_server services https://127.0.0.1:8443/api/geojson/revision/check dotnet run --no-build --project stubs/Services
    start_server app http://127.0.0.1:5080/ dotnet run --no-build --project 001_IxvirelRenlaniaMap/src --urls http://127.0.0.1:5080
    start_server example http://127.0.0.1:5090/ dotnet run --no-build --project 002_IxvirelRCLBase/example --urls http://127.0.0.1:5090
}

stop_servers() {
    for group in "${SERVER_GROUPS[@]}"; do
        kill -- "-$group" 2> /dev/null || true
    done
}

CHROMIUM_ARGS=(--host-resolver-rules="MAP *.example 127.0.0.1:8443, MAP *.ixvirel.com 127.0.0.1:8443" --ignore-certificate-errors)
