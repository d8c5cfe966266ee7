#!/usr/bin/env python3
"""Stand-in for the restaurant server's REST events API that the IikoREST plug-in (010) polls.

Serves on 127.0.0.1 the three URLs the plug-in asks for, under any base path:
  .../auth?login=L&pass=SHA1HEX            -> a session key (text), when login and the lowercase hex
                                              SHA-1 of the password match --login/--password
  .../events/metadata?key=K                 -> DATA/metadata.xml (groups of event types)
  .../events?key=K&from_time=T&from_rev=N   -> <eventsList><events>...</events><revision>R</revision></eventsList>
The events come from DATA/events.xml (<events><event>...</event>...</events>), read again on every
request, so events appended while it runs are served: event number i (counted from 1) has
revision i; a request gets the events from revision N on, and R is the last revision it holds
(N - 1 when there is none newer). Every request is printed on stdout.

  iiko_rest_server.py --port 17150 --login user --password secret --data DIR
"""
import argparse, hashlib, os, sys, uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs


def main():
    ap = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    ap.add_argument("--port", type=int, required=True)
    ap.add_argument("--login", required=True)
    ap.add_argument("--password", required=True)
    ap.add_argument("--data", required=True, help="folder with metadata.xml and events.xml")
    args = ap.parse_args()
    digest = hashlib.sha1(args.password.encode("utf-8")).hexdigest()
    keys = set()

    class Handler(BaseHTTPRequestHandler):
        def reply(self, code, body, ctype="application/xml; charset=utf-8"):
            data = body.encode("utf-8")
            self.send_response(code)
            self.send_header("Content-Type", ctype)
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)

        def do_GET(self):
            url = urlsplit(self.path)
            q = {k: v[0] for k, v in parse_qs(url.query).items()}
            path = url.path.rstrip("/")
            print("GET", self.path, flush=True)
            if path.endswith("/auth"):
                if q.get("login") == args.login and q.get("pass") == digest:
                    key = str(uuid.uuid4())
                    keys.add(key)
                    return self.reply(200, key, "text/plain; charset=utf-8")
                return self.reply(401, "wrong login or password", "text/plain; charset=utf-8")
            if q.get("key") not in keys:
                return self.reply(401, "unknown key", "text/plain; charset=utf-8")
            if path.endswith("/events/metadata"):
                with open(os.path.join(args.data, "metadata.xml"), encoding="utf-8") as f:
                    return self.reply(200, f.read())
            if path.endswith("/events"):
                start = max(int(q.get("from_rev", "0")), 1)
                events = list(ET.parse(os.path.join(args.data, "events.xml")).getroot().iter("event"))
                chosen = events[start - 1:]
                body = "<eventsList><events>%s</events><revision>%d</revision></eventsList>" % (
                    "".join(ET.tostring(e, encoding="unicode") for e in chosen),
                    len(events) if chosen else start - 1)
                return self.reply(200, body)
            return self.reply(404, "not found", "text/plain; charset=utf-8")

        def log_message(self, *a):
            pass

    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on 127.0.0.1:%d" % args.port, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    sys.exit(main())
