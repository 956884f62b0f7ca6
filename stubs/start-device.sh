#!/usr/bin/env bash
# Starts one stand-in for the measuring card (a device, not part of the program): socat makes a
# pseudo-terminal pair, links the program's end as /dev/ttyUSB<n> (listed by Mono's
# SerialPort.GetPortNames()) and runs stubs/device.py on the other end.  Builds stubs/ptyioctl.so
# (the LD_PRELOAD helper Mono needs to open a pty) if missing.  Needs root for /dev, socat, gcc, python3.
#
#   bash stubs/start-device.sh <n> [device.py options...]     e.g. bash stubs/start-device.sh 9 --kind 0 --range 2
#
# Prints "port", "pid" (socat; kill it to stop the device: the link goes with it), "device"
# (device.py; kill -USR1 toggles over range) and "log" (device.py's stderr: writes, resets, dropped bytes).
# socat is not a child of your shell afterwards: wait for the link to vanish, not for the pid.
# Then run the program (or a test) with LD_PRELOAD=<dir>/ptyioctl.so.
set -euo pipefail
dir=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)

if [ $# -lt 1 ] || ! [[ $1 =~ ^[0-9]+$ ]]; then
    echo "usage: bash $0 <n> [device.py options...]   (device at /dev/ttyUSB<n>)" >&2
    exit 2
fi
n=$1; shift
port=/dev/ttyUSB$n
log=${TMPDIR:-/tmp}/talleza-device-ttyUSB$n.log

if [ ! -f "$dir/ptyioctl.so" ] || [ "$dir/ptyioctl.c" -nt "$dir/ptyioctl.so" ]; then
    gcc -shared -fPIC -O2 -o "$dir/ptyioctl.so" "$dir/ptyioctl.c" -ldl
fi

# socat splits its EXEC string itself (no shell): keep to characters it does not treat specially.
bad='[][[:space:],:!"'"'"'\\(){}]'
for a in "$dir" "$@"; do
    if [[ $a =~ $bad ]]; then
        echo "start-device: '$a' holds a character socat's EXEC cannot pass" >&2
        exit 2
    fi
done
python3 "$dir/device.py" --check "$@" || exit 2    # bad options: say so here, not in the log

if [ -e "$port" ] || [ -L "$port" ]; then
    if [ -L "$port" ] && [ ! -e "$port" ]; then
        rm -f "$port"                       # dangling link left by a device that was killed hard
    else
        echo "start-device: $port exists already (stop that device first: kill its socat)" >&2
        exit 1
    fi
fi

cmd="python3 -u $dir/device.py"
[ $# -gt 0 ] && cmd="$cmd $*"                # no trailing blank: socat would pass an empty argument
socat "pty,link=$port,raw,echo=0" "EXEC:$cmd" </dev/null >"$log" 2>&1 &
pid=$!

# ready when the link exists and device.py has said hello in the log
for _ in $(seq 100); do
    [ -e "$port" ] && grep -q '^device: pid' "$log" && break
    if ! kill -0 "$pid" 2>/dev/null; then
        echo "start-device: socat ended; see $log:" >&2
        cat "$log" >&2
        exit 1
    fi
    sleep 0.05
done
if [ ! -e "$port" ] || ! kill -0 "$pid" 2>/dev/null; then
    echo "start-device: $port did not come up; see $log" >&2
    kill "$pid" 2>/dev/null || true
    exit 1
fi
child=$(cat "/proc/$pid/task/$pid/children" 2>/dev/null | awk '{print $1}')
echo "port $port"
echo "pid $pid"
echo "device ${child:-?}"
echo "log $log"
