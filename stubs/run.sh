#!/usr/bin/env bash
# Builds the stand-ins of stubs/ into stubs/.run, puts cmd.exe, taskkill.exe, msiexec.exe (and the
# cloudflared.exe that msiexec.exe installs) on PATH and user32's stand-in on LD_LIBRARY_PATH, then
# runs the given command there (the tests start the API and download stand-in server themselves).
# Without a command it starts that server on 127.0.0.1:8787, builds the program, points its
# settings at the server and starts it with stubs/.run as its working folder (its C:\... files).
set -euo pipefail
cd "$(dirname "$0")/.."
RUN=$PWD/stubs/.run
mkdir -p "$RUN/terpasang"
gcc -O2 -o "$RUN/cloudflared.exe" stubs/cloudflared.c
gcc -shared -fPIC -o "$RUN/libuser32.so" stubs/user32.c
mcs -nologo -r:System.Web -out:"$RUN/ServerApi.exe" stubs/ServerApi.cs
export PATH="$PWD/stubs:$RUN/terpasang:$PATH" LD_LIBRARY_PATH="$RUN${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" ERAPOR_STUBS="$RUN"
if [ $# -gt 0 ]; then exec "$@"; fi

mono "$RUN/ServerApi.exe" 8787 stubs "$RUN/cloudflared.exe" > "$RUN/server.log" 2>&1 &
SERVER=$!
trap 'kill $SERVER' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/8787) 2>/dev/null; do kill -0 $SERVER || { cat "$RUN/server.log"; exit 1; }; sleep 0.2; done
dotnet build src
OUT=$PWD/src/bin/Debug/net48
sed -e 's#https://ixretor.example#http://127.0.0.1:8787#' -e 's#https://github.com/[^"]*#http://127.0.0.1:8787/unduh#' src/App.config > "$OUT/EraporTunnel.exe.config"
cd "$RUN" && mono "$OUT/EraporTunnel.exe"
