#!/usr/bin/env bash
# Starts QGWinClass from its output folder with the stand-ins it needs (under Xvfb where there is no display).
# Keypad presses: echo "<keyId> <keySN> <mode> <answer>" > /dev/tcp/127.0.0.1/7070
# Teacher's events: mosquitto_pub -h 127.0.0.1 -t shuangshitvmqtopic/301 -m '{"liveaction":"event_startcallname",...}'
set -e
cd "$(dirname "$0")"
./build.sh
source stubs/services.sh
cd src/bin/Debug/net48
if [ -n "$DISPLAY" ]; then mono QGWinClass.exe; else xvfb-run -a -s "-screen 0 1280x800x24" sh -c 'openbox & mono QGWinClass.exe; kill $!'; fi
