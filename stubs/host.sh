#!/usr/bin/env bash
# Host stand-ins for running and testing the program on Linux, started in one go (see README):
# CUPS with the raw queues Mutfak and Kasa, the thermal printer stand-in behind them
# (printer_device.py), the print server stand-in (print_server.py) and the Windows spooler
# stand-in (winspool.c). Installs what is missing; running it again changes nothing.
#
#   bash stubs/host.sh [FOLDER ...]
#
# Each FOLDER holds an ix_printer_dev.exe: the spooler stand-in is copied beside it, and that
# exe's ApiUrl and UpdateUrl settings are pointed at the print server stand-in.
# IX_STUB_DIR (default /tmp/ix-stubs) holds the printed jobs and logs, IX_API_PORT (8780) is the
# print server's port, and IX_RELEASE_ZIP with IX_RELEASE_VERSION give it a release to offer.
set -euo pipefail
export PATH="$PATH:/usr/sbin:/sbin"
HERE=$(cd "$(dirname "$0")" && pwd)
RUN=${IX_STUB_DIR:-/tmp/ix-stubs}
PORT=${IX_API_PORT:-8780}
mkdir -p "$RUN"

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v xvfb-run >/dev/null || missing+=(xvfb xauth)
command -v cupsd >/dev/null || missing+=(cups)
command -v lpadmin >/dev/null || missing+=(cups-client)
[ -f /usr/include/cups/cups.h ] || missing+=(libcups2-dev)
command -v gcc >/dev/null || missing+=(gcc)
if [ ${#missing[@]} -gt 0 ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -qq
    apt-get install -y -qq --no-install-recommends "${missing[@]}" >/dev/null
fi

listening() { python3 -c "import socket,sys; sys.exit(socket.socket().connect_ex(('127.0.0.1', $1)))"; }
start() { nohup setsid "$@" >>"$RUN/stubs.log" 2>&1 </dev/null & }
wait_for() { for _ in $(seq 100); do "$@" && return 0; sleep 0.1; done; echo "host.sh: not ready: $*" >&2; return 1; }

pgrep -x cupsd >/dev/null || cupsd
wait_for sh -c 'lpstat -r 2>/dev/null | grep -q "is running"'

release=()
[ -n "${IX_RELEASE_ZIP:-}" ] && release=(--release-zip "$IX_RELEASE_ZIP" --release-version "$IX_RELEASE_VERSION")
listening 9100 || start python3 "$HERE/printer_device.py" "$RUN/printer" 9100 9101
listening "$PORT" || start python3 "$HERE/print_server.py" --port "$PORT" "${release[@]}"
wait_for listening 9100
wait_for listening "$PORT"

# Raw queues: the bytes go to the device unchanged (CUPS warns that raw queues are deprecated).
lpadmin -p Mutfak -E -v socket://127.0.0.1:9100 -m raw 2>/dev/null
lpadmin -p Kasa -E -v socket://127.0.0.1:9101 -m raw 2>/dev/null

gcc -shared -fPIC -o "$RUN/libwinspool.drv.so" "$HERE/winspool.c" -lcups
for dir in "$@"; do
    cp "$RUN/libwinspool.drv.so" "$dir/"
    # Mono keeps user-scoped settings in LocalApplicationData/<company>/<exe>_Url_<sha1 of the
    # exe's URL>/user.config; only the two URLs are written, other saved values stay.
    python3 - "$(cd "$dir" && pwd)/ix_printer_dev.exe" "http://127.0.0.1:$PORT/ix/printer" <<'PY'
import hashlib, os, sys, urllib.parse
import xml.etree.ElementTree as ET
exe, api = sys.argv[1], sys.argv[2]
url = "file://" + urllib.parse.quote(exe)
home = os.environ.get("XDG_DATA_HOME") or os.path.expanduser("~/.local/share")
folder = os.path.join(home, "ix_printer_dev", "ix_printer_dev.exe_Url_" + hashlib.sha1(url.encode()).hexdigest())
path = os.path.join(folder, "user.config")
os.makedirs(folder, exist_ok=True)
if not os.path.exists(path):
    with open(path, "w") as f:
        f.write('<?xml version="1.0" encoding="utf-8"?>\n<configuration>\n  <configSections>\n'
                '    <sectionGroup name="userSettings" type="System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089">\n'
                '      <section name="ix_printer_dev.Properties.Settings" type="System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" requirePermission="false" />\n'
                '    </sectionGroup>\n  </configSections>\n  <userSettings>\n    <ix_printer_dev.Properties.Settings />\n  </userSettings>\n</configuration>\n')
tree = ET.parse(path)
section = tree.getroot().find("userSettings/ix_printer_dev.Properties.Settings")
for name, value in (("ApiUrl", api), ("UpdateUrl", api + "/update/check")):
    setting = section.find(f"setting[@name='{name}']")
    if setting is None:
        setting = ET.SubElement(section, "setting", name=name, serializeAs="String")
        ET.SubElement(setting, "value")
    setting.find("value").text = value
tree.write(path, encoding="utf-8", xml_declaration=True)
PY
done
