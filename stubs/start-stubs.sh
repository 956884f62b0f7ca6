#!/usr/bin/env bash
# Starts, afresh, the stand-ins the tests run against (see README):
#   /dev/ttyUSB0  the default card (kind 100)
#   /dev/ttyUSB1  kind 0 in sequence 2 (accumulation)
#   /dev/ttyUSB2  kind 10, over range
#   the registration server on 127.0.0.1:8090
# Stops the ones a previous run left first. Run the program or the tests with LD_PRELOAD=stubs/ptyioctl.so.
set -euo pipefail
dir=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)

pkill -f "socat pty,link=/dev/ttyUSB[012]," 2>/dev/null || true
pkill -f "regserver.py --port 8090" 2>/dev/null || true
for n in 0 1 2; do
    for _ in $(seq 60); do [ -e /dev/ttyUSB$n ] || break; sleep 0.05; done
    rm -f /dev/ttyUSB$n
done

bash "$dir/start-device.sh" 0
bash "$dir/start-device.sh" 1 --kind 0 --range 2
bash "$dir/start-device.sh" 2 --kind 10 --range 1 --over-range
python3 "$dir/regserver.py" --port 8090 >"${TMPDIR:-/tmp}/talleza-regserver.log" 2>&1 &
for _ in $(seq 100); do
    (exec 3<>/dev/tcp/127.0.0.1/8090) 2>/dev/null && break
    sleep 0.05
done
echo "registration server 127.0.0.1:8090"
