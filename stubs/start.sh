#!/usr/bin/env bash
# Starts the program (006 WelreDor) under Mono with device stand-ins (kinds v1, v2, mcu4, mcu5, ladder), each on a
# pseudo-terminal pair whose program end is $WELREDOR_RUN/<kind> (default /tmp/welredor), listed as a serial port
# in Mono's registry. The program's data folder is $WELREDOR_RUN/data.
# usage: stubs/start.sh [kind ...] [-- program arguments]; needs a display (DISPLAY set, or run under xvfb-run -a).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run=${WELREDOR_RUN:-/tmp/welredor}
out="$root/006_WelreDor/bin/Debug/net48"
kinds=()
while [ $# -gt 0 ] && [ "$1" != "--" ]; do kinds+=("$1"); shift; done
[ $# -gt 0 ] && shift
dotnet build "$root/006_WelreDor/WelreDor.csproj" -nologo -v q >/dev/null
dotnet build "$root/stubs/DeviceStandIn/DeviceStandIn.csproj" -nologo -v q >/dev/null
mkdir -p "$run/data"
gcc -shared -fPIC -O2 -o "$run/ptyshim.so" "$root/stubs/ptyshim/ptyshim.c" -ldl
export LD_PRELOAD="$run/ptyshim.so" MONO_IOMAP=all
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT
for kind in "${kinds[@]}"; do
  socat pty,raw,echo=0,link="$run/$kind-board" pty,raw,echo=0,link="$run/$kind" &
  sleep 1
  csharp -e "Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"HARDWARE\\DEVICEMAP\\SERIALCOMM\").SetValue(\"$(readlink "$run/$kind")\", \"$run/$kind\");"
  sleep infinity | mono "$root/stubs/DeviceStandIn/bin/Debug/net48/DeviceStandIn.exe" "$kind" "$run/$kind-board" &
  echo "$kind stand-in: port $run/$kind"
done
# the program's settings live in the data folder named in its Settings/Configuration.xml
printf '<Root><DataFolder>%s</DataFolder></Root>\n' "$run/data" > "$out/Settings/Configuration.xml"
cd "$out"
mono WelreDor.exe "$@"
