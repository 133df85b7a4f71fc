#!/usr/bin/env bash
# Starts the stand-in instruments (stubs/Devices) on pseudo-terminal pairs and prints the settings
# to export so that the program finds them. Build first (dotnet build GalleLio.sln).
# Usage: eval "$(stubs/start-devices.sh)"    stop them with: kill $STUB_DEVICE_PIDS
set -euo pipefail
HERE="$(cd "$(dirname "$0")" && pwd)"
RUN="${STUB_RUN_DIR:-/tmp/gallelio-devices}"
mkdir -p "$RUN"
DEVICES="mono $HERE/Devices/bin/Debug/net48/Devices.exe"
PIDS=""
# pty_pair NAME: makes $RUN/NAME.host (the plugin's end) and $RUN/NAME.dev (the stand-in's end)
pty_pair() {
  socat pty,raw,echo=0,link="$RUN/$1.host" pty,raw,echo=0,link="$RUN/$1.dev" >/dev/null 2>&1 &
  PIDS="$PIDS $!"
  for _ in $(seq 50); do [ -e "$RUN/$1.host" ] && [ -e "$RUN/$1.dev" ] && return 0; sleep 0.1; done
}
# (each instrument's block follows)

echo "export STUB_DEVICE_PIDS='$PIDS'"
