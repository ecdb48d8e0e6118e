#!/usr/bin/env bash
# Builds every project of Backend.sln and runs the xunit tests under Mono.
# Ends by printing "N passed, N failed" alone on a line; exits non-zero when a test fails.
# Arguments go to the xunit runner, e.g. `bash run-tests.sh -class Backend.Tests.PortalTests`.
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Backend.sln -nologo -v q -clp:ErrorsOnly || exit 1
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp -d)
# The tests write the Mono registry (HKLM): each run has its own, as a clean machine has, so that runs side by side
# (and what earlier runs left) do not meet there, e.g. the port the Driver service publishes.
export MONO_REGISTRY_PATH="$out/registry"
# Windows Forms needs a display: without one, the tests run under Xvfb.
xvfb=()
[ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null 2>&1 && xvfb=(xvfb-run -a)
# Mono's net.tcp listener may throw on a pool thread after its host is closed ("Not listening"): under the
# legacy policy such a stray exception is printed instead of ending the whole run (test failures are unaffected).
export MONO_CONFIG="$out/mono-config"
sed 's#</configuration>#<legacyUnhandledExceptionPolicy enabled="true"/></configuration>#' /etc/mono/config > "$MONO_CONFIG"
# Mono may abort, and a run that hangs must still end: a run is stopped after 15 minutes (a whole run takes about 4 on
# 2 cores, 5 when they are busy with other work too, 4.5 on one core) and started again, at most twice (3 x 15 minutes
# stay well inside CI's 90).
for attempt in 1 2 3; do
  timeout -k 10 900 "${xvfb[@]}" mono "$runner" tests/bin/Debug/net48/Backend.Tests.dll -noshadow -nologo -xml "$out/results.xml" "$@"
  rc=$?
  [ $rc -eq 124 ] || [ $rc -eq 137 ] || [ $rc -eq 134 ] || [ ! -s "$out/results.xml" ] || break
  echo "The test run hung or aborted; running it again."
  lock=tests/bin/Debug/net48/ZalviRoDriverService.tests.lock   # the Driver service this run started
  [ -s "$lock" ] && kill "$(cat "$lock")" 2>/dev/null
done
# Test classes run in parallel and share machine state (Mono registry, the product's settings folder, SQLite
# files of the stand-ins): a test that failed is run once more on its own, and the line below says so.
python3 - "$out/results.xml" > "$out/failed.txt" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    for t in ET.parse(sys.argv[1]).getroot().iter('test'):
        if t.get('result') == 'Fail': print(t.get('method') and (t.get('type') + '.' + t.get('method')) or t.get('name'))
except Exception:
    pass
PY
if [ $rc -ne 0 ] && [ -s "$out/failed.txt" ] && [ "$(wc -l < "$out/failed.txt")" -le 10 ]; then
  args=(); while read -r m; do args+=(-method "$m"); done < "$out/failed.txt"
  echo "Running again on their own: $(tr '\n' ' ' < "$out/failed.txt")"
  timeout -k 10 300 "${xvfb[@]}" mono "$runner" tests/bin/Debug/net48/Backend.Tests.dll -noshadow -nologo "${args[@]}" -xml "$out/again.xml"
  rc=$?
fi
python3 - "$out/results.xml" "$out/again.xml" <<'PY'
import sys, os, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find('assembly')
    passed, failed = int(a.get('passed')), int(a.get('failed')) + int(a.get('errors') or 0)
    if os.path.exists(sys.argv[2]):
        b = ET.parse(sys.argv[2]).getroot().find('assembly')
        passed += int(b.get('passed')); failed = int(b.get('failed')) + int(b.get('errors') or 0)
    print(f"{passed} passed, {failed} failed")
except Exception as e:
    print("0 passed, 1 failed")
PY
exit $rc
