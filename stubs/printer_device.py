#!/usr/bin/env python3
"""Stand-in for the thermal printers (the devices behind the CUPS queues).

Listens on 127.0.0.1 at each given port and saves the bytes of every job (one connection) to
its own file, FOLDER/<port>/<time>-<n>.bin; the file appears under that name only once the job
is complete. A connection that sends nothing is not saved.

  python3 printer_device.py FOLDER 9100 9101
"""
import itertools
import os
import socketserver
import sys
import threading
import time

counter = itertools.count(1)


def serve(folder, port):
    target = os.path.join(folder, str(port))
    os.makedirs(target, exist_ok=True)

    class Job(socketserver.StreamRequestHandler):
        def handle(self):
            data = self.rfile.read()
            if not data:
                return  # a connection without bytes (a port probe) is no job
            name = os.path.join(target, f"{time.time():.6f}-{next(counter)}.bin")
            with open(name + ".part", "wb") as f:
                f.write(data)
            os.rename(name + ".part", name)

    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer(("127.0.0.1", port), Job).serve_forever()


if __name__ == "__main__":
    folder, ports = sys.argv[1], [int(p) for p in sys.argv[2:]]
    for port in ports:
        threading.Thread(target=serve, args=(folder, port), daemon=True).start()
    threading.Event().wait()
