#!/usr/bin/env python3
# Stand-in for the measuring card: a device, not part of the program and not rebuilt with it.
# It plays the card's Modbus RTU slave on stdin/stdout, which socat joins to the device end of a
# pseudo-terminal pair (see start-device.sh); the register map is in the README.
# Standard library only.  Writes, resets and stray bytes are logged on stderr, one line each.
#
# Addressing: every request to --addr (default 1) is answered.  The program reads the registration
# block (holding 8256) and writes the reset (4096) with slave 1 whatever its address setting, so
# when --addr is not 1 those two requests are answered on slave 1 as well; all else on slave 1 is ignored.
# Samples are due at --rate a second from the start (or the last reset) and are computed when a
# request comes (no thread).  SIGUSR1 toggles the over-range state.
import argparse, collections, datetime, math, os, random, select, signal, struct, sys, time

HEADER, HEADER_LEN = 8192, 50
REG_ADDR, CODE_ADDR, FLOW_ADDRS = 8256, 17, (8320, 8336)
RESET_ADDR, RESET_MAGIC = 4096, [17736, 257, 65278, 0]
ACCU_ADDR, ACCU_MAGIC = 12288, [17736, 33924, 31611, 0]
NO_LIMIT, ENTRIES = 0x7FFFFFFF, 40


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def frame(body):
    return bytes(body) + struct.pack('<H', crc16(body))


def log(msg):
    sys.stderr.write('device: %s\n' % msg)
    sys.stderr.flush()


def hi_lo(v):  # 32-bit value as two words, high first (negative numbers as two's complement)
    v &= 0xFFFFFFFF
    return [v >> 16, v & 0xFFFF]


class Card:
    def __init__(self, a):
        self.a = a
        self.rng = random.Random(a.seed)
        self.num = 20 if a.kind == 100 else 10
        self.length = self.num + 88                      # 108 on the default card, 98 otherwise
        code = a.code.encode('gbk')[:3].ljust(3, b'\0')
        self.code = [code[0] << 8 | code[1], code[2] << 8]
        d = datetime.datetime.now()
        self.registration = [(a.serial >> s) & 0xFFFF for s in (48, 32, 16, 0)] + hi_lo(a.code_a) + \
            hi_lo(a.code_b) + hi_lo(int(d.strftime('%Y%m%d'))) + hi_lo(int(d.strftime('%H%M%S')))
        self.over = a.over_range
        self.reset(a.token)

    def reset(self, token=0):
        self.t0, self.count, self.token0 = time.monotonic(), 0, token
        self.entries = collections.deque([0] * ENTRIES, maxlen=ENTRIES)
        self.accu = 0

    def sample(self, n):
        t = n / self.a.rate
        v = self.a.base + self.a.amp * math.sin(2 * math.pi * t / self.a.period) + self.rng.gauss(0, self.a.noise)
        return max(-0x7FFFFFFF, min(0x7FFFFFFE, int(round(v))))

    def advance(self):
        due = int((time.monotonic() - self.t0) * self.a.rate) + 1   # sample 0 is taken at the start
        if due - self.count > 100000:                                # long idle: skip, count the base
            skip = due - self.count - ENTRIES
            self.accu += skip * self.a.base
            self.count += skip
        while self.count < due:
            v = self.sample(self.count)
            self.entries.appendleft(v)                               # entries[0] is the newest
            self.accu += v
            self.count += 1

    def record(self):
        self.advance()
        a, w = self.a, [0] * self.length
        w[0:2] = hi_lo(NO_LIMIT if self.over else self.entries[0])
        w[2], w[3], w[4] = a.range, a.rate, a.origin & 0xFFFF
        w[5:7] = hi_lo(a.level)
        w[7] = int(round(a.temp * 2)) & 0xFFFF
        w[8] = (0x8000 if a.inactive else 0) | (a.condition & 0x7FFF)
        if a.kind == 100:
            w[10], w[11] = a.digits, a.unit
        n = self.num
        w[n:n + 2] = hi_lo(self.token0 + self.count)
        for i, v in enumerate(self.entries):
            w[n + 2 + 2 * i:n + 4 + 2 * i] = hi_lo(v)
        w[n + 82:n + 84] = hi_lo(sum(w[:n + 82]))                   # checksum: plain sum of the words before it
        acc = self.accu & 0xFFFFFFFFFFFFFFFF
        w[n + 84:n + 88] = [(acc >> s) & 0xFFFF for s in (48, 32, 16, 0)]
        return w

    def header(self):
        h = [0] * HEADER_LEN
        h[0], h[1], h[2], h[3], h[4] = 0, self.a.kind, 500, 1000, 1   # mode, kind, low/high bits (x100), slot
        h[49] = 262                                                   # version
        return h

    def inputs(self, start, count):
        if start == 0 and count <= self.length:
            return self.record()[:count]
        if start >= HEADER and start + count <= HEADER + HEADER_LEN:
            return self.header()[start - HEADER:start - HEADER + count]
        return None

    def holdings(self, start, count, slave1_only):
        blocks = [(REG_ADDR, self.registration)]
        if not slave1_only:
            flow = [0x5A5A] + hi_lo(self.a.coef)
            blocks += [(CODE_ADDR, self.code)] + [(f, flow) for f in FLOW_ADDRS]
        for base, words in blocks:
            if base <= start and start + count <= base + len(words):
                return words[start - base:start - base + count]
        return None

    def write(self, start, words, slave1_only):  # returns None (done) or a Modbus exception code
        if start == RESET_ADDR and len(words) == 4:
            if words != RESET_MAGIC:
                return 3
            log('reset: token, samples and accumulation restart')
            self.reset()
            return None
        if slave1_only:
            return 2
        if start == ACCU_ADDR and len(words) == 4 and self.a.kind == 0:
            if words != ACCU_MAGIC:
                return 3
            self.advance()                               # samples due so far belong to the old sum
            self.accu = 0
            return None
        if CODE_ADDR <= start and start + len(words) <= CODE_ADDR + 2:
            self.code[start - CODE_ADDR:start - CODE_ADDR + len(words)] = words
            raw = bytes([self.code[0] >> 8, self.code[0] & 0xFF, self.code[1] >> 8])
            log('device code now %r' % raw.rstrip(b'\0').decode('gbk', 'replace'))
            return None
        return 2

    def handle(self, req):  # req: a whole frame with a good CRC, addressed to us; returns the reply
        slave, fn = req[0], req[1]
        start, count = struct.unpack('>HH', req[2:6])
        slave1_only = slave != self.a.addr
        err = None
        if fn in (3, 4):
            if not 1 <= count <= 125:
                err = 3
            else:
                words = self.holdings(start, count, slave1_only) if fn == 3 else \
                    (None if slave1_only else self.inputs(start, count))
                if words is None:
                    err = 2
                else:
                    return frame(bytes([slave, fn, 2 * count]) + struct.pack('>%dH' % count, *words))
        elif fn == 16:
            words = list(struct.unpack('>%dH' % count, req[7:7 + 2 * count])) if req[6] == 2 * count else []
            err = 3 if not 1 <= count <= 123 or req[6] != 2 * count else self.write(start, words, slave1_only)
            log('write slave %d at %d <- %s: %s' % (slave, start, words, 'ok' if err is None else 'ignored' if slave1_only
                                                     else 'exception %d' % err))
            if err is None:
                return frame(req[:6])
        else:
            err = 1
        if slave1_only and err is not None:
            return None                                  # not ours after all: a slave-1 request we don't serve
        return frame(bytes([slave, fn | 0x80, err]))


def frame_length(buf):  # length of the frame at the start of buf, or None while it is incomplete
    if len(buf) < 2:
        return None
    if buf[1] in (3, 4):
        return 8
    if buf[1] == 16:
        return 9 + buf[6] if len(buf) >= 7 else None
    for n in range(4, len(buf) + 1):                     # other functions: the first length whose CRC fits
        if crc16(buf[:n - 2]) == struct.unpack('<H', buf[n - 2:n])[0]:
            return n
    return -1


def main():
    p = argparse.ArgumentParser(description='Stand-in for the measuring card (Modbus RTU slave on stdin/stdout).')
    p.add_argument('--kind', type=int, choices=(0, 1, 10, 100), default=100, help='header kind (100 = default card)')
    p.add_argument('--range', type=int, default=0, help='w2 sequence: range index (kinds 0/1: 0..3, kind 10: 0..6; '
                   'kind 0 with 2 or 3 = accumulating mode)')
    p.add_argument('--unit', type=int, default=0, help='unit index 0..31 (default card, w11)')
    p.add_argument('--digits', type=int, default=2, help='digits index 0..9 (default card, w10)')
    p.add_argument('--rate', type=int, default=10, help='samples a second (w3)')
    p.add_argument('--over-range', action='store_true', help='identifier 0x7FFFFFFF (SIGUSR1 toggles it)')
    p.add_argument('--addr', type=int, default=1, help='slave address (1..247)')
    p.add_argument('--seed', type=int, default=None, help='noise seed')
    p.add_argument('--origin', type=int, default=0, help='w4 origin')
    p.add_argument('--level', type=int, default=0, help='w5-6 level')
    p.add_argument('--temp', type=float, default=25.5, help='temperature, sent x2 in w7')
    p.add_argument('--condition', type=int, default=1234, help='w8 low 15 bits: value x100')
    p.add_argument('--inactive', action='store_true', help='set bit 15 of w8 (not active)')
    p.add_argument('--base', type=int, default=10000, help='signal base, raw units (card digits)')
    p.add_argument('--amp', type=int, default=2000, help='sine amplitude, raw units')
    p.add_argument('--period', type=float, default=5.0, help='sine period, seconds')
    p.add_argument('--noise', type=float, default=50.0, help='gaussian noise sigma, raw units')
    p.add_argument('--token', type=lambda s: int(s, 0), default=0, help='initial token (to try the 32-bit wrap)')
    p.add_argument('--code', default='A01', help='device code, at most 3 GBK bytes (holding 17-18)')
    p.add_argument('--serial', type=lambda s: int(s, 0), default=20240001, help='registration serial (64 bits)')
    p.add_argument('--code-a', type=int, default=1001, help='registration code A')
    p.add_argument('--code-b', type=int, default=2002, help='registration code B')
    p.add_argument('--coef', type=int, default=36, help='flow coefficient at holding 8320 and 8336 (<= 0: invalid)')
    p.add_argument('--check', action='store_true', help='only check the options and exit')
    a = p.parse_args()
    limit = 3 if a.kind in (0, 1) else 6 if a.kind == 10 else 3
    if not (0 <= a.range <= limit and 0 <= a.unit <= 31 and 0 <= a.digits <= 9 and 1 <= a.rate <= 65535
            and 1 <= a.addr <= 247 and 0 <= a.serial < 1 << 64):
        p.error('--range 0..%d on kind %d, --unit 0..31, --digits 0..9, --rate 1..65535, --addr 1..247, '
                '--serial 0..2^64-1' % (limit, a.kind))
    if len(a.code.encode('gbk')) > 3:
        p.error('--code takes at most 3 GBK bytes')
    if a.check:
        return
    card = Card(a)

    def toggle(*_):
        card.over = not card.over
        log('over range %s' % ('on' if card.over else 'off'))
    signal.signal(signal.SIGUSR1, toggle)
    signal.signal(signal.SIGTERM, lambda *_: (log('terminated'), os._exit(0)))
    log('pid %d: kind %d, addr %d, rate %d/s, record %d words' % (os.getpid(), a.kind, a.addr, a.rate, card.length))

    buf = bytearray()
    while True:
        try:
            ready = select.select([0], [], [], 0.5)[0]
        except InterruptedError:
            continue
        if not ready:
            if buf:
                log('dropped %d stray bytes after silence: %s' % (len(buf), buf.hex()))
                buf.clear()
            continue
        data = os.read(0, 4096)
        if not data:
            log('input closed, exit')
            return
        buf += data
        while True:
            n = frame_length(buf)
            if n is None or (n > 0 and len(buf) < n):
                break                                    # wait for the rest
            if n < 0 or crc16(buf[:n - 2]) != struct.unpack('<H', buf[n - 2:n])[0]:
                del buf[0]                               # bad CRC or unknown: resync by one byte
                continue
            req = bytes(buf[:n])
            del buf[:n]
            if req[0] == a.addr or req[0] == 1:
                reply = card.handle(req)
                if reply:
                    os.write(1, reply)


if __name__ == '__main__':
    main()
