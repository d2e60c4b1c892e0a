#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Xvfb with xunit's console runner.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/ix_printer_dev.Tests -nologo -v q
BIN=tests/ix_printer_dev.Tests/bin/Debug/net48
bash stubs/host.sh "$BIN"
RUNNER=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
set +e
xvfb-run -a mono "$RUNNER" "$BIN/ix_printer_dev.Tests.dll" -noshadow | tee /tmp/ix-xunit.log
rc=${PIPESTATUS[0]}
set -e
# One plain closing line: 'N passed, N failed'.
python3 - <<'PY'
import re
m = re.search(r"Total: (\d+), Errors: (\d+), Failed: (\d+), Skipped: (\d+)", open("/tmp/ix-xunit.log").read())
total, errors, failed, skipped = map(int, m.groups()) if m else (0, 1, 0, 0)
print(f"xunit: {total - failed - errors - skipped} passed, {failed + errors} failed, {skipped} skipped")
PY
exit $rc
