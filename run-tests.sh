#!/usr/bin/env bash
# Builds every project of Backend.sln and runs the xunit tests under Mono.
# Ends by printing "N passed, N failed" alone on a line; exits non-zero when a test fails.
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Backend.sln -nologo -v q -clp:ErrorsOnly || exit 1
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp -d)
# Windows Forms needs a display: without one, the tests run under Xvfb.
xvfb=()
[ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null 2>&1 && xvfb=(xvfb-run -a)
"${xvfb[@]}" mono "$runner" tests/bin/Debug/net48/Backend.Tests.dll -noshadow -nologo -xml "$out/results.xml"
rc=$?
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find('assembly')
    print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors') or 0)} failed")
except Exception as e:
    print("0 passed, 1 failed")
PY
exit $rc
