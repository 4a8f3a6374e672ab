#!/usr/bin/env bash
# Stops the nginx and fastcgi-mono-server4 that host/start.sh started (PostgreSQL keeps running).
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/run"
[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
[ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null
pkill -f "fastcgi-mono-server4.*127.0.0.1:9000" 2>/dev/null
rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
exit 0
