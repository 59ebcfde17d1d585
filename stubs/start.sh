#!/usr/bin/env bash
# Starts the program (WelreDor) under Mono with device stand-ins (kinds v1, v2, mcu4, mcu5, ladder, bled112), each on a
# pseudo-terminal pair whose program end is $WELREDOR_RUN/<kind> (default /tmp/welredor), listed as a serial port
# in Mono's registry. The program's data folder is $WELREDOR_RUN/data.
# usage: stubs/start.sh [kind ...] [-- program arguments]; needs a display (DISPLAY set, or run under xvfb-run -a).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run=${WELREDOR_RUN:-/tmp/welredor}
out="$root/WelreDor/bin/Debug/net48"
kinds=()
while [ $# -gt 0 ] && [ "$1" != "--" ]; do kinds+=("$1"); shift; done
[ $# -gt 0 ] && shift
dotnet build "$root/WelreDor/WelreDor.csproj" -nologo -v q >/dev/null
dotnet build "$root/stubs/DeviceStandIn/DeviceStandIn.csproj" -nologo -v q >/dev/null
mkdir -p "$run/data"
gcc -shared -fPIC -O2 -o "$run/ptyshim.so" "$root/stubs/ptyshim/ptyshim.c" -ldl
export LD_PRELOAD="$run/ptyshim.so" MONO_IOMAP=all
usb='SYSTEM\CurrentControlSet\Enum\USB\VID_2458&PID_0001' links=() devices=()
cleanup() {
  pkill -P $$ 2>/dev/null || true
  for dev in "${devices[@]}"; do
    csharp -e "Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@\"HARDWARE\\DEVICEMAP\\SERIALCOMM\", true).DeleteValue(\"$dev\", false);"
  done
  for link in "${links[@]}"; do
    rm -f "$link"
    csharp -e "Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@\"$usb\\${link#/dev/ttyACM}\", false);"
  done
}
trap cleanup EXIT
for kind in "${kinds[@]}"; do
  socat pty,raw,echo=0,link="$run/$kind-board" pty,raw,echo=0,link="$run/$kind" &
  sleep 1
  if [ "$kind" = bled112 ]; then
    # the dongle as BLED112_API finds it: a serial device node (/dev/ttyACM<n>, a link to the pty), named as PortName
    # of a USB device VID_2458&PID_0001
    n=0; while [ -e /dev/ttyACM$n ] || [ -L /dev/ttyACM$n ]; do n=$((n + 1)); done
    ln -s "$(readlink "$run/$kind")" /dev/ttyACM$n && links+=(/dev/ttyACM$n)
    csharp -e "Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"$usb\\$n\\Device Parameters\").SetValue(\"PortName\", \"/dev/ttyACM$n\");"
  else
    devices+=("$(readlink "$run/$kind")")
    csharp -e "Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"HARDWARE\\DEVICEMAP\\SERIALCOMM\").SetValue(\"${devices[-1]}\", \"$run/$kind\");"
  fi
  sleep infinity | mono "$root/stubs/DeviceStandIn/bin/Debug/net48/DeviceStandIn.exe" "$kind" "$run/$kind-board" &
  echo "$kind stand-in: port $run/$kind"
done
# the program's settings live in the data folder named in its Settings/Configuration.xml (as the installer leaves it)
printf '<Root><DataFolder>%s</DataFolder></Root>\n' "$run/data" > "$out/Settings/Configuration.xml"
[ -f "$run/data/Settings/Configuration.xml" ] || csharp -r:"$out/CommonClasses.dll" -e \
  "var c = CommonClasses.Configuration.getInstance(\"$run/data\"); c.load(); c.DataFolder = \"$run/data\"; c.save();"
cd "$out"
mono WelreDor.exe "$@"
