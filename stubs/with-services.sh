#!/usr/bin/env bash
# Runs a command with the stand-ins for the outside servers (stubs/Services) and for yt-dlp
# (stubs/YtDlp). Usage: stubs/with-services.sh <command> [args...]
#
# - Starts the Services stand-in in the background, unless one already answers on the port, and
#   stops it again when the command ends.
# - Installs the yt-dlp stand-in where ElvaLix looks for it:
#   <ApplicationData>/Valtevia/PeldaRa 6/yt-dlp.exe (ApplicationData = $XDG_CONFIG_HOME or ~/.config).
# - Runs the command with HTTPS_PROXY/HTTP_PROXY=http://127.0.0.1:PORT, NO_PROXY=127.0.0.1,localhost,
#   SSL_CERT_FILE=<CA bundle> (and CURL_CA_BUNDLE, which curl prefers) and STUBS_STATE, for that
#   command only. The proxy sends every host to
#   the stand-in, so the command must not restore packages (build first: dotnet build ElvaLix.sln).
# Settings: STUBS_PORT (default 18080), STUBS_STATE (default ${TMPDIR:-/tmp}/elvalix-services).
set -u
if [ $# -eq 0 ]; then echo "usage: $0 <command> [args...]" >&2; exit 2; fi
here=$(cd "$(dirname "$0")" && pwd)
port=${STUBS_PORT:-18080}
tmp=${TMPDIR:-/tmp}
state=${STUBS_STATE:-${tmp%/}/elvalix-services}

newest() { ls -t "$here"/$1/bin/*/net10.0/$1.dll 2>/dev/null | head -n 1; }
services=$(newest Services)
ytdlp=$(newest YtDlp)
if [ -z "$services" ] || [ -z "$ytdlp" ]; then
    echo "$0: build first (dotnet build ElvaLix.sln): Services.dll or YtDlp.dll is missing under $here" >&2
    exit 1
fi

# The proxy's own answer to "GET /": bundle=<CA bundle> and state=<folder> lines.
info() {
    { exec 3<>"/dev/tcp/127.0.0.1/$port"; } 2>/dev/null || return 1
    printf 'GET / HTTP/1.0\r\n\r\n' >&3
    timeout 2 cat <&3 | tr -d '\r'
    exec 3<&- 3>&-
}

reply=$(info)
if ! grep -q '^bundle=' <<<"$reply"; then
    mkdir -p "$state"
    dotnet "$services" --port "$port" --state "$state" >>"$state/services.log" 2>&1 &
    pid=$!
    trap 'kill "$pid" 2>/dev/null; wait "$pid" 2>/dev/null' EXIT
    trap 'exit 130' INT
    trap 'exit 143' TERM
    for _ in $(seq 1 300); do
        reply=$(info) && grep -q '^bundle=' <<<"$reply" && break
        if ! kill -0 "$pid" 2>/dev/null; then
            echo "$0: the Services stand-in stopped; the end of $state/services.log:" >&2
            tail -n 20 "$state/services.log" >&2
            exit 1
        fi
        sleep 0.2
    done
    if ! grep -q '^bundle=' <<<"$reply"; then echo "$0: no stand-in answers on 127.0.0.1:$port" >&2; exit 1; fi
fi
bundle=$(sed -n 's/^bundle=//p' <<<"$reply")
state=$(sed -n 's/^state=//p' <<<"$reply")

# .NET's ApplicationData on Linux: $XDG_CONFIG_HOME when it is an absolute path, else ~/.config.
case "${XDG_CONFIG_HOME:-}" in /*) appdata=$XDG_CONFIG_HOME ;; *) appdata=$HOME/.config ;; esac
exe="$appdata/Valtevia/PeldaRa 6/yt-dlp.exe"
mkdir -p "$(dirname "$exe")"
if [ ! -e "$exe" ] || grep -q 'yt-dlp stand-in' "$exe" 2>/dev/null; then
    printf '#!/bin/sh\n# yt-dlp stand-in (stubs/YtDlp), installed by stubs/with-services.sh\nSTUBS_STATE='\''%s'\'' exec '\''%s'\'' '\''%s'\'' "$@"\n' \
        "$state" "$(command -v dotnet)" "$ytdlp" >"$exe"
    chmod +x "$exe"
else
    echo "$0: $exe is not the stand-in's; left as it is" >&2
fi

proxy="http://127.0.0.1:$port"
HTTPS_PROXY=$proxy HTTP_PROXY=$proxy https_proxy=$proxy http_proxy=$proxy \
NO_PROXY=127.0.0.1,localhost no_proxy=127.0.0.1,localhost \
SSL_CERT_FILE=$bundle CURL_CA_BUNDLE=$bundle STUBS_STATE=$state "$@"
rc=$?
# A program that restarts itself (starts its own file again, then quits) still needs the stand-in.
case $1 in */*) while pgrep -x -f -- "$(readlink -f "$1")" >/dev/null; do sleep 1; done ;; esac
exit $rc
