#!/usr/bin/env bash
# Builds everything and runs the tests against the stand-ins, under Xvfb.
set -e -o pipefail
cd "$(dirname "$0")"
# the tests run in a network of their own: loopback and one link, qgnet0, that a test takes down
if [ -z "$QG_TEST_NETWORK" ]; then ./build.sh; QG_TEST_NETWORK=1 exec unshare -nm bash "$PWD/test.sh" "$@"; fi
mount -t sysfs sysfs /sys
ip link set lo up
ip link add qgnet0 type veth peer name qgnet1
ip link set qgnet0 up
ip link set qgnet1 up
source stubs/services.sh
export SUNVOTE_KEYPAD_PORT=7071 QG_RUN_DIR="$RUN_DIR"
runner=$(find "$(dotnet nuget locals global-packages -l | sed "s/^[^:]*: //")/xunit.runner.console/2.9.3" -name xunit.console.exe -path '*net48*' | head -1)
cd tests/QGWinClass.Tests/bin/Debug/net48
status=0
xvfb-run -a sh -c "openbox & sleep 1; mono \"$runner\" QGWinClass.Tests.dll -parallel none -noshadow $XUNIT_ARGS; status=\$?; kill \$!; exit \$status" | tee "$RUN_DIR/tests.log" || status=$?
read -r total errors failed skipped < <(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$RUN_DIR/tests.log")
echo "xunit: $((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
exit $status
