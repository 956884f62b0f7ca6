#!/usr/bin/env python3
"""Stand-in for the maker's registration server, on localhost (FormMain.UploadRegistration).

Usage: python3 stubs/regserver.py [--port 8090]   (binds 127.0.0.1; any POST path is accepted,
e.g. <upload base URL>/card/register). Standard library only.

Request body: url-safe Base64 ("+"->"-", "/"->"_", "=" kept) of the UTF-8 compact JSON
  {"uuid": <installation id>, "card": {"sn": ..., <code A>, <code B>, <date>}, "sum": <int>}
Checksum: sum of the UTF-8 bytes of the installation id string + sum of the UTF-8 bytes of the
device object's compact JSON text (as JObject.ToString(Formatting.None): keys in order, no spaces,
non-ASCII not escaped).
Answer, always HTTP 200, url-safe Base64 of UTF-8 JSON:
  bad body or checksum mismatch -> {"success": false, "error": 210}
  serial already registered     -> {"success": false, "error": 338}
  otherwise                     -> {"success": true, "data": {"sn": ..., "date": "yyyy-MM-dd HH:mm:ss"}}
Registrations are kept in memory only.
"""
import argparse
import base64
import json
import sys
import threading
from collections import OrderedDict
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

ID_KEY, DEVICE_KEY, SUM_KEY, SERIAL_KEY = "uuid", "card", "sum", "sn"
registered = {}  # serial -> (installation id, device object, date)
lock = threading.Lock()


def decode(text):
    return base64.b64decode(text.strip().replace("-", "+").replace("_", "/"), validate=True).decode("utf-8")


def encode(obj):
    raw = json.dumps(obj, separators=(",", ":"), ensure_ascii=False).encode("utf-8")
    return base64.b64encode(raw).decode("ascii").replace("+", "-").replace("/", "_")


def checksum(installation_id, device):
    device_text = json.dumps(device, separators=(",", ":"), ensure_ascii=False)
    return sum(installation_id.encode("utf-8")) + sum(device_text.encode("utf-8"))


def register(body):
    try:
        req = json.loads(decode(body), object_pairs_hook=OrderedDict)
        uid, device, given = req[ID_KEY], req[DEVICE_KEY], req[SUM_KEY]
        if not isinstance(uid, str) or not isinstance(device, dict) or not device \
                or not isinstance(given, int) or isinstance(given, bool) or checksum(uid, device) != given:
            raise ValueError("checksum")
    except Exception:
        return {"success": False, "error": 210}
    # the serial is "sn"; failing that, the first member (FormMain adds the serial first)
    serial = device[SERIAL_KEY] if SERIAL_KEY in device else next(iter(device.values()))
    key = json.dumps(serial)
    with lock:
        if key in registered:
            return {"success": False, "error": 338}
        date = datetime.now().strftime("%Y-%m-%d %H:%M:%S")
        registered[key] = (uid, device, date)
    print("regserver: registered %s=%s for %s at %s (%d in all)"
          % (SERIAL_KEY, serial, uid, date, len(registered)), file=sys.stderr, flush=True)
    return {"success": True, "data": {SERIAL_KEY: serial, "date": date}}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length).decode("ascii", "replace")
        answer = encode(register(body)).encode("ascii")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    def log_message(self, fmt, *args):
        sys.stderr.write("regserver: %s %s\n" % (self.address_string(), fmt % args))


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the maker's registration server.")
    parser.add_argument("--port", type=int, default=8090)
    port = parser.parse_args().port
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("regserver: listening on http://127.0.0.1:%d/ (any POST path)" % port, file=sys.stderr, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
