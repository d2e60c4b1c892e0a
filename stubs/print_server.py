#!/usr/bin/env python3
"""Stand-in for the print server (print API and update check) that the client talks to.

Serves, on 127.0.0.1, the JSON endpoints ApiService and UpdateService call, under any prefix
(the client's ApiUrl / UpdateUrl settings point here):
  abone/kontrol        subscription (licence) check: always refused, whatever the key
  yazici/ekle          keeps the printer names sent per token, answers how many were new
  kuyruk/bekleyenler   pending jobs of a token, up to 'limit'
  kuyruk/onayla        confirmed jobs leave the queue
  kuyruk/geri-koy      handed-back jobs stay pending
  update/check         compares 'version' numerically with the release given on the command line
  indir/<file>         the release zip itself (its download_url)
and, for the point-of-sale side, tries and tests:
  POST pos/isler {"token", "isler": [job, ...]}   puts jobs in a token's queue
  GET  pos/isler?token=T                          every job of T with its state
  GET  pos/yazicilar?token=T                      the printers registered for T
A job has the fields the client reads: uuid, yztype, yzname, yzmodel, type, data, timestamp.

  python3 print_server.py --port 8780 [--release-zip update.zip --release-version 20270101]
"""
import argparse
import hashlib
import json
import os
import threading
import time
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

lock = threading.Lock()
queues = {}    # token -> list of jobs (dicts with 'durum' and 'geri_konma' beside the job fields)
printers = {}  # token -> list of printer names
args = None


def release():
    """(version, file name, sha256) of the release zip, or None."""
    if not args.release_zip:
        return None
    with open(args.release_zip, "rb") as f:
        digest = hashlib.sha256(f.read()).hexdigest()
    return args.release_version, os.path.basename(args.release_zip), digest


def as_number(text):
    try:
        return int(str(text))
    except ValueError:
        return None


def jobs_of(token, uuids):
    wanted = set(uuids or [])
    return [j for j in queues.get(token, []) if j["uuid"] in wanted]


class Handler(BaseHTTPRequestHandler):
    def log_message(self, fmt, *a):
        pass

    def send(self, body, status=200, ctype="application/json; charset=utf-8"):
        data = body if isinstance(body, bytes) else json.dumps(body).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        token = parse_qs(url.query).get("token", [""])[0]
        with lock:
            if url.path.endswith("/pos/isler"):
                return self.send({"status": True, "data": queues.get(token, [])})
            if url.path.endswith("/pos/yazicilar"):
                return self.send({"status": True, "data": printers.get(token, [])})
        rel = release()
        if rel and url.path.endswith("/indir/" + rel[1]):
            with open(args.release_zip, "rb") as f:
                return self.send(f.read(), ctype="application/zip")
        self.send({"status": False, "msg": "Bulunamadı"}, 404)

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        try:
            body = json.loads(self.rfile.read(length) or b"{}")
        except ValueError:
            return self.send({"status": False, "error": True, "msg": "Geçersiz JSON"}, 400)
        path = urlparse(self.path).path.rstrip("/")
        for suffix, handler in ROUTES:
            if path.endswith(suffix):
                with lock:
                    return self.send(handler(body))
        self.send({"status": False, "msg": "Bulunamadı"}, 404)


def abone_kontrol(body):
    # The subscription server is not rebuilt: this stand-in never accepts a key.
    return {"status": False, "error": False,
            "msg": "Abonelik doğrulanamadı: bu sunucu hiçbir anahtarı kabul etmez"}


def yazici_ekle(body):
    token = body.get("token") or ""
    if not token:
        return {"status": False, "error": True, "msg": "Token gerekli"}
    known = printers.setdefault(token, [])
    new = [p for p in dict.fromkeys(body.get("yazicilar") or []) if p not in known]
    known.extend(new)
    return {"status": True, "error": False, "msg": f"{len(new)} yazıcı eklendi",
            "data": {"eklenen_yazici_sayisi": len(new), "yazicilar": list(known)}}


def bekleyenler(body):
    token = body.get("token") or ""
    if not token:
        return {"status": False, "msg": "Token gerekli"}
    limit = int(body.get("limit") or 50)
    pending = [j for j in queues.get(token, []) if j["durum"] == "bekliyor"][:limit]
    fields = ("uuid", "yztype", "yzname", "yzmodel", "type", "data", "timestamp")
    return {"status": True, "data": [{k: j[k] for k in fields} for j in pending]}


def onayla(body):
    jobs = jobs_of(body.get("token"), body.get("uuids"))
    for j in jobs:
        j["durum"] = "onaylandi"
    return {"status": True, "msg": f"{len(jobs)} iş onaylandı"}


def geri_koy(body):
    jobs = jobs_of(body.get("token"), body.get("uuids"))
    for j in jobs:
        j["durum"] = "bekliyor"
        j["geri_konma"] += 1
    return {"status": True, "msg": f"{len(jobs)} iş kuyruğa geri kondu"}


def update_check(body):
    rel = release()
    current, newest = as_number(body.get("version")), as_number(rel[0]) if rel else None
    if current is None or newest is None or newest <= current:
        return {"status": True, "update_available": False, "msg": "Uygulama güncel"}
    host = f"http://127.0.0.1:{args.port}"
    return {"status": True, "update_available": True, "version": rel[0],
            "download_url": f"{host}/indir/{rel[1]}", "hash": rel[2]}


def pos_isler(body):
    token = body.get("token") or ""
    added = []
    for job in body.get("isler") or []:
        job = dict(job)
        job.setdefault("uuid", str(uuid.uuid4()))
        job.setdefault("yztype", 1)
        job.setdefault("yzmodel", 1)
        job.setdefault("timestamp", time.strftime("%Y-%m-%d %H:%M:%S"))
        job.update(durum="bekliyor", geri_konma=0)
        queues.setdefault(token, []).append(job)
        added.append(job["uuid"])
    return {"status": True, "data": added}


ROUTES = [("/abone/kontrol", abone_kontrol), ("/yazici/ekle", yazici_ekle),
          ("/kuyruk/bekleyenler", bekleyenler), ("/kuyruk/onayla", onayla),
          ("/kuyruk/geri-koy", geri_koy), ("/update/check", update_check),
          ("/pos/isler", pos_isler)]


def main():
    global args
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8780)
    parser.add_argument("--release-zip")
    parser.add_argument("--release-version")
    args = parser.parse_args()
    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
