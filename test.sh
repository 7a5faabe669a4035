#!/usr/bin/env bash
# Builds everything and runs the tests against the stand-ins, under Xvfb.
set -e
cd "$(dirname "$0")"
./build.sh
source stubs/services.sh
export SUNVOTE_KEYPAD_PORT=7071 QG_RUN_DIR="$RUN_DIR"
runner=$(find ~/.nuget/packages/xunit.runner.console/2.9.3 -name xunit.console.exe -path '*net48*' | head -1)
cd tests/QGWinClass.Tests/bin/Debug/net48
xvfb-run -a sh -c "openbox & sleep 1; mono \"$runner\" QGWinClass.Tests.dll -parallel none -noshadow $XUNIT_ARGS"
