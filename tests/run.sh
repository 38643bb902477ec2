#!/usr/bin/env bash
# Builds everything (the program, its native stand-ins, the VO stand-in) and runs the tests under mono,
# with an X display (Xvfb) and the VO server stand-in on 127.0.0.1:5080 started for the run.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/PelriDor.Tests -nologo -v q
dotnet build stubs/VoServer -nologo -v q
out=tests/PelriDor.Tests/bin/Debug/net48
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :93 -screen 0 1280x1024x24 >/dev/null 2>&1 & pids+=($!)
  export DISPLAY=:93
fi
# The update folder that the VO stand-in serves: a copy, so the self-update test leaves stubs/ as it is.
export STANDIN_UPDATE_DIR=$(mktemp -d)
cp stubs/VoServer/update/* "$STANDIN_UPDATE_DIR"
(cd stubs/VoServer && exec dotnet bin/Debug/net10.0/VoServer.dll --urls http://127.0.0.1:5080) >/tmp/voserver.log 2>&1 & pids+=($!); disown
for _ in $(seq 50); do curl -s -o /dev/null http://127.0.0.1:5080/calls && break; sleep 0.2; done
cd "$out"
LD_PRELOAD="$PWD/libptyserial.so" mono xunit.console.exe PelriDor.Tests.dll -noshadow -parallel none "$@"
