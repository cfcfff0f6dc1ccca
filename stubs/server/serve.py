#!/usr/bin/env python3
"""Stand-in for the outside web servers: the Kochi HDFE archive, the Digital Typhoon archive and
the version site (none can be reached here).

A proxy target: the programs reach it through http_proxy=http://127.0.0.1:PORT, so the request
line holds the whole URL and the host names in the code stay as they are. It serves
ROOT/<host>/<path>: a file as it is, a folder as a listing page of <a href="name">name</a>
links, like the archive's day pages (a folder asked for without its last slash is redirected).

Usage: serve.py PORT ROOT
"""
import http.server
import os
import sys
import urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        url = urllib.parse.urlsplit(path)
        host = url.hostname or self.headers.get("Host", "").split(":")[0]
        parts = [p for p in urllib.parse.unquote(url.path).split("/") if p not in ("", ".", "..")]
        return os.path.join(ROOT, host, *parts)


if __name__ == "__main__":
    ROOT = os.path.abspath(sys.argv[2])
    http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
