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

# PureView board (stubs/Devices/PureViewDevice.cs): 63-byte HID reports; its EEPROM holds the plugin's description
pty_pair pureview
$DEVICES PureView "$RUN/pureview.dev" --serial PV0001 --json "$HERE/../AlvoNix/src/PureView.json" >/dev/null 2>&1 &
PIDS="$PIDS $!"
HID_LIST="${HID_LIST:+$HID_LIST;}$RUN/pureview.host|2301|0888|PV0001|PureView Float Board"
echo "export SIMPLEHID_DEVICES='$HID_LIST'"

# DPR300 + DPR500 serial chain (stubs/Devices/DprDevice.cs) on /dev/ttyUSB$DPR_TTY, and /dev/ttyUSB$DPR_TTY+1
# with nothing on it; Mono opens a pty only with stubs/ptyshim preloaded. Hot-swap the DPR500 pulser:
# touch $RUN/dpr.nopulser (unplugged), rm $RUN/dpr.nopulser (back).
DPR_TTY="${DPR_TTY:-7}"
gcc -shared -fPIC -o "$RUN/ptyshim.so" "$HERE/ptyshim/ptyshim.c" -ldl
pty_pair dpr
pty_pair dpr-empty
ln -sfn "$(readlink -f "$RUN/dpr.host")" "/dev/ttyUSB$DPR_TTY"
ln -sfn "$(readlink -f "$RUN/dpr-empty.host")" "/dev/ttyUSB$((DPR_TTY + 1))"
$DEVICES Dpr "$RUN/dpr.dev" "$RUN/dpr.nopulser" >"$RUN/dpr.log" 2>&1 &
PIDS="$PIDS $!"
echo "export LD_PRELOAD='$RUN/ptyshim.so'"

# DPR650 (stubs/Devices/Dpr650Device.cs): 64-byte HID reports; a single and a dual instrument. Act on the
# single one's hardware: echo "rp 0" (remote pulser removed), "rp 1" (attached), "fault" > $RUN/dpr650.ctl
pty_pair dpr650
pty_pair dpr650dual
[ -p "$RUN/dpr650.ctl" ] || mkfifo "$RUN/dpr650.ctl"
$DEVICES Dpr650 "$RUN/dpr650.dev" single D650001 <>"$RUN/dpr650.ctl" >/dev/null 2>&1 &
PIDS="$PIDS $!"
$DEVICES Dpr650 "$RUN/dpr650dual.dev" dual D650002 </dev/null >/dev/null 2>&1 &
PIDS="$PIDS $!"
HID_LIST="${HID_LIST:+$HID_LIST;}$RUN/dpr650.host|2301|7882|D650001|DPR650;$RUN/dpr650dual.host|2301|7882|D650002|DPR650"
echo "export SIMPLEHID_DEVICES='$HID_LIST'"

# USB pulser (stubs/Devices/UsbPulserDevice.cs): 64-byte bulk packets through stubs/CyUSB; its EEPROM is
# $RUN/usbpr.eeprom. Unplug it: kill $USBPR_PIDS (its pty pair and the device); starting both again plugs it in.
PIDS_BEFORE="$PIDS"
pty_pair usbpr
$DEVICES UsbPulser "$RUN/usbpr.dev" "$RUN/usbpr.eeprom" >/dev/null 2>&1 &
PIDS="$PIDS $!"
echo "export USBPR_PIDS='${PIDS#"$PIDS_BEFORE"}'"
echo "export CYUSB_DEVICES='$RUN/usbpr.host|2301|0100|PCU0100'"

echo "export STUB_DEVICE_PIDS='$PIDS'"
