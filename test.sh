#!/usr/bin/env bash
# Builds everything and runs the tests against the stand-ins, under Xvfb.
set -e -o pipefail
cd "$(dirname "$0")"
./build.sh
source stubs/services.sh
export SUNVOTE_KEYPAD_PORT=7071 QG_RUN_DIR="$RUN_DIR"
runner=$(find "$(dotnet nuget locals global-packages -l | sed "s/^[^:]*: //")/xunit.runner.console/2.9.3" -name xunit.console.exe -path '*net48*' | head -1)
cd tests/QGWinClass.Tests/bin/Debug/net48
status=0
xvfb-run -a sh -c "openbox & sleep 1; mono \"$runner\" QGWinClass.Tests.dll -parallel none -noshadow $XUNIT_ARGS; status=\$?; kill \$!; exit \$status" | tee "$RUN_DIR/tests.log" || status=$?
read -r total errors failed skipped < <(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$RUN_DIR/tests.log")
echo "xunit: $((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
exit $status
