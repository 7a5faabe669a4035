# Starts the stand-ins that the program talks to, on 127.0.0.1, with their output in $RUN_DIR:
# the MQTT broker (mosquitto), the school's server (stubs/Server) and the mail sink (stubs/smtpsink.py).
# Sourced by test.sh and start.sh; everything started here is stopped when that script exits.
RUN_DIR="$PWD/run"
mkdir -p "$RUN_DIR"
pids=()
# (the tests restart the broker: the one they start is stopped here too)
trap 'kill "${pids[@]}" 2>/dev/null; pkill -f "mosquitto -c .*stubs/mosquitto.conf"; wait 2>/dev/null' EXIT

wait_port() {
    for _ in $(seq 50); do
        (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.2
    done
    echo "nothing listens on port $1" >&2
    return 1
}

mosquitto -c stubs/mosquitto.conf > "$RUN_DIR/mosquitto.log" 2>&1 & pids+=($!)
wait_port 1883
(cd stubs/Server/bin/Debug/net48 && exec mono QGServerStandIn.exe) > "$RUN_DIR/server.log" 2>&1 & pids+=($!)
# the mail sink's certificate for localhost, trusted in a Mono certificate store of this run's own ($XDG_CONFIG_HOME)
export XDG_CONFIG_HOME="$RUN_DIR/config"
rm -rf "$XDG_CONFIG_HOME/.mono"
openssl req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost -addext subjectAltName=DNS:localhost -keyout "$RUN_DIR/smtp.key" -out "$RUN_DIR/smtp.pem" 2> /dev/null
cert-sync --quiet --user "$RUN_DIR/smtp.pem" > /dev/null
/usr/bin/python3 -u stubs/smtpsink.py "$RUN_DIR/smtp.pem" "$RUN_DIR/smtp.key" 2525 > "$RUN_DIR/smtp.log" 2>&1 & pids+=($!)
wait_port 8080
wait_port 2525

# the program's settings: the server's domain, the proxy for its plain-http addresses, the mail server, the sound card
export QG_DOMAIN=http://api.classroom.example/ http_proxy=http://127.0.0.1:8080/ SMTP_HOST=localhost SMTP_PORT=2525
export ALSA_CONFIG_PATH="$PWD/stubs/asound.conf"
