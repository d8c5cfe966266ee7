#!/usr/bin/env python3
"""Stand-in for an ESPA 4.4.4 control station (the nurse-call system's master on the serial line).

Written by hand from the protocol: it polls, selects and sends data frames
(SOH header STX record{RS record} ETX BCC, record = number US text, BCC = XOR of the bytes after
SOH up to and including ETX) to the station under test (the host with Espa.dll), and prints the
answer it gets to each (EOT, ACK, NAK with its prefix).

  espa_device.py --listen 17301            TCP server on 127.0.0.1 (the host connects)
  espa_device.py --tty /tmp/espa-device    one end of a serial line (e.g. a socat pty pair)

Exit code 0 when every answer is the one expected.
"""
import argparse, os, select, socket, sys, time

SOH, STX, ETX, EOT, ENQ, ACK, NAK, RS, US = 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x15, 0x1E, 0x1F
NAMES = {SOH: "SOH", STX: "STX", ETX: "ETX", EOT: "EOT", ENQ: "ENQ", ACK: "ACK", NAK: "NAK", RS: "RS", US: "US"}


def frame(header, records):
    body = bytes([STX]) + bytes([RS]).join(
        str(num).encode() + bytes([US]) + text.encode("latin-1") for num, text in records) + bytes([ETX])
    bcc = 0
    for b in str(header).encode() + body:
        bcc ^= b
    return bytes([SOH]) + str(header).encode() + body + bytes([bcc])


def show(data):
    """Control bytes by name (NAK prefixes as digits), text runs quoted."""
    out, text = [], ""
    for i, b in enumerate(data):
        if 32 <= b < 127:
            text += chr(b)
            continue
        if text:
            out.append("'%s'" % text)
            text = ""
        nak_prefix = i + 1 < len(data) and data[i + 1] == NAK
        out.append("%d" % b if nak_prefix else NAMES.get(b, "%02X" % b))
    if text:
        out.append("'%s'" % text)
    return " ".join(out) or "(nothing)"


class Line:
    def __init__(self, args):
        if args.tty:
            self.fd = os.open(args.tty, os.O_RDWR | os.O_NOCTTY)
            self.sock = None
        else:
            server = socket.socket()
            server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
            server.bind(("127.0.0.1", args.listen))
            server.listen(1)
            server.settimeout(args.timeout * 10)
            print("listening on 127.0.0.1:%d" % args.listen, flush=True)
            self.sock, _ = server.accept()
            server.close()
            self.fd = self.sock.fileno()

    def send(self, data):
        os.write(self.fd, data)

    def read(self, count, timeout):
        """Reads up to count bytes, waiting at most timeout seconds for them."""
        data, end = b"", time.time() + timeout
        while len(data) < count:
            ready, _, _ = select.select([self.fd], [], [], max(0, end - time.time()))
            if not ready:
                break
            chunk = os.read(self.fd, count - len(data))
            if not chunk:
                break
            data += chunk
        return data


def main():
    parser = argparse.ArgumentParser()
    where = parser.add_mutually_exclusive_group(required=True)
    where.add_argument("--listen", type=int)
    where.add_argument("--tty")
    parser.add_argument("--control", default="1", help="address of this control station")
    parser.add_argument("--station", default="2", help="address of the station under test")
    parser.add_argument("--timeout", type=float, default=2.0)
    args = parser.parse_args()
    line = Line(args)
    c, s = args.control.encode(), args.station.encode()

    frames = [frame(1, [(1, "1234"), (2, "Room 12 bed 1"), (3, "2")]),
              frame(1, [(1, "5678"), (2, "Room 14 bed 2"), (3, "1")])]
    steps = [
        ("station start", None, bytes([EOT])),
        ("data frame while not selected", frames[0], bytes([3, NAK])),
        ("poll of station " + args.station, s + bytes([ENQ]), bytes([EOT])),
        ("selection of station " + args.station, c + bytes([ENQ]) + s + bytes([ENQ]), bytes([ACK])),
        ("data frame 1", frames[0], bytes([ACK])),
        ("data frame 2", frames[1], bytes([ACK])),
        ("second selection while selected", c + bytes([ENQ]) + s + bytes([ENQ]), bytes([2, NAK])),
        ("end of transmission", bytes([EOT]), b""),
    ]
    ok = True
    for name, sent, expected in steps:
        if sent is not None:
            line.send(sent)
        # The station may be started after this stand-in: wait longer for its first EOT.
        wait = args.timeout * (10 if sent is None else 1) if expected else 0.5
        answer = line.read(max(len(expected), 1), wait)
        good = answer == expected
        ok &= good
        print("%-32s sent %-44s answer %-8s %s" % (name, show(sent or b""), show(answer), "ok" if good else "EXPECTED " + show(expected)), flush=True)
    print("all answers as expected" if ok else "some answers differ", flush=True)
    return 0 if ok else 1


if __name__ == "__main__":
    sys.exit(main())
