#!/usr/bin/env bash
# Stops the nginx, fastcgi-mono-server4, bank gateway stand-in and sshd that host/start.sh
# started (PostgreSQL keeps running).
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/run"
[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
[ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null
pkill -f "fastcgi-mono-server4.*127.0.0.1:9000" 2>/dev/null
[ -f "$RUN/gateway.pid" ] && kill "$(cat "$RUN/gateway.pid")" 2>/dev/null
[ -f "$RUN/sshd.pid" ] && kill "$(cat "$RUN/sshd.pid")" 2>/dev/null
rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid" "$RUN/gateway.pid" "$RUN/sshd.pid"
exit 0
