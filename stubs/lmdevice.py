#!/usr/bin/env python3
"""A plain stand-in for an LM4 or LM5 light module, which is a device; it is not the module's
firmware. It serves the frames that src/LMControlV2/Module.cs sends on a pseudo-terminal, so the
program can run without a module.

usage: python3 stubs/lmdevice.py PATH IDENT [PULSE]
  PATH   a symbolic link to the pseudo-terminal is made here; the program opens it as its port
  IDENT  10 answers as an LM4 (full duplex, no pulse), 14 as an LM5 (half duplex: echoes each frame)
  PULSE  the period an LM5 reports (default 1500; 0 reports no pulse)
"""
import os
import sys
import tty

ACK, NAK = 0x06, 0x15
DATA_COUNT, SEQ_COUNT, SEQ_BYTES = 29, 16, 25
GET, PUT, RESET, PULSE, GETSEQ, PUTSEQ, RUNSTOP = 0x17, 0x37, 0x5F, 0x67, 0x78, 0x7D, 0x80
# the length of each command's frame, command byte included
LENGTHS = {GET: 1, PUT: DATA_COUNT + 3, RESET: 2, PULSE: 1, GETSEQ: 2, PUTSEQ: SEQ_BYTES + 3, RUNSTOP: 2}


def crc(data):
    """CRC-8/MAXIM: reflected polynomial 0x8C, initial value 0, no final XOR."""
    c = 0
    for b in data:
        c ^= b
        for _ in range(8):
            c = (c >> 1) ^ 0x8C if c & 1 else c >> 1
    return c


class Device:
    def __init__(self, ident, pulse):
        self.ident = ident
        self.pulse = pulse
        self.settings = bytes(DATA_COUNT)
        self.seqs = [bytes(SEQ_BYTES) for _ in range(SEQ_COUNT)]

    def handle(self, frame):
        """Returns the reply to one frame and a line that tells what was done."""
        cmd = frame[0]
        if cmd == GET:
            data = bytes([self.ident]) + self.settings
            return data + bytes([crc(data)]), "GET: settings sent"
        if cmd == PUT:
            if frame[1] != self.ident or crc(frame[1:-1]) != frame[-1]:
                return bytes([NAK]), "PUT: NAK (ident %d)" % frame[1]
            self.settings = frame[2:-1]
            return bytes([ACK]), "PUT: settings stored, ACK"
        if cmd == RESET:
            self.settings = bytes(DATA_COUNT)
            return bytes([ACK]), "RESET: settings cleared, ACK"
        if cmd == PULSE:
            if self.ident != 14:
                return b"", "PULSE: no answer (LM4)"
            data = bytes([self.pulse & 0xFF, self.pulse >> 8, 0x02 if self.pulse > 0 else 0x00])
            return data + bytes([crc(data)]), "PULSE: %d sent" % self.pulse
        if cmd == GETSEQ:
            data = self.seqs[frame[1]]
            return data + bytes([crc(data)]), "GETSEQ %d: sent" % frame[1]
        if cmd == PUTSEQ:
            if crc(frame[2:-1]) != frame[-1]:
                return bytes([NAK]), "PUTSEQ %d: NAK" % frame[1]
            self.seqs[frame[1]] = frame[2:-1]
            return bytes([ACK]), "PUTSEQ %d: stored, ACK" % frame[1]
        if cmd == RUNSTOP:
            return bytes([ACK]), "RUN/STOP: " + ("running" if frame[1] == 1 else "stopped") + ", ACK"
        return bytes([NAK]), "unknown command 0x%02x: NAK" % cmd


def main():
    if len(sys.argv) < 3:
        sys.exit(__doc__)
    path, ident = sys.argv[1], int(sys.argv[2])
    pulse = int(sys.argv[3]) if len(sys.argv) > 3 else 1500
    if ident not in (10, 14):
        sys.exit("unknown IDENT %d: 10 (LM4) or 14 (LM5)" % ident)
    device = Device(ident, pulse)
    master, slave = os.openpty()
    tty.setraw(slave)  # the slave stays open here too, so the master keeps working between opens
    if os.path.lexists(path):
        os.remove(path)
    os.symlink(os.ttyname(slave), path)
    print("ready", path, flush=True)
    pending = b""
    while True:
        pending += os.read(master, 256)
        while pending and len(pending) >= LENGTHS.get(pending[0], 1):
            length = LENGTHS.get(pending[0], 1)
            frame, pending = pending[:length], pending[length:]
            reply, line = device.handle(frame)
            echo = frame if ident == 14 else b""  # the half-duplex bus echo of an LM5
            os.write(master, echo + reply)
            print(line, flush=True)


if __name__ == "__main__":
    main()
