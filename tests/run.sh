#!/usr/bin/env bash
# Builds every project of Client.sln, then runs all tests under Mono with xunit's console runner.
# Its last line is "N passed, N failed"; it exits non-zero when the build or any test fails.
set -eu
cd "$(dirname "$0")/.."
dotnet build Client.sln -nologo -v q -clp:ErrorsOnly
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
results=tests/bin/results.xml
rm -f "$results"
set +e
MONO_IOMAP=all mono "$runner" tests/bin/Debug/Tests.dll -noshadow -xml "$results"
rc=$?
set -e
[ -f "$results" ] || { echo "0 passed, 1 failed"; exit 1; }
python3 - "$results" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
PY
exit $rc
