#!/usr/bin/env bash
# Stops what start.sh started, by the process ids it wrote in data/run.
ROOT=$(cd "$(dirname "$0")" && pwd)
DATA="$ROOT/data"
[ -f "$DATA/run/nginx.pid" ] && nginx -p "$DATA/" -c "$ROOT/nginx.conf" -s stop 2>/dev/null
for name in fastcgi weather sqlserver; do
  if [ -f "$DATA/run/$name.pid" ]; then
    pid=$(cat "$DATA/run/$name.pid")
    pkill -P "$pid" 2>/dev/null; kill "$pid" 2>/dev/null
    rm -f "$DATA/run/$name.pid"
  fi
done
PGDATA_DIR=$(cat "$DATA/run/pgdata" 2>/dev/null || echo "$DATA/pg")
if [ -f "$PGDATA_DIR/postmaster.pid" ]; then
  if [ "$(id -u)" = 0 ]; then su postgres -s /bin/bash -c "/usr/lib/postgresql/15/bin/pg_ctl -D '$PGDATA_DIR' -m fast -w stop" >/dev/null
  else /usr/lib/postgresql/15/bin/pg_ctl -D "$PGDATA_DIR" -m fast -w stop >/dev/null; fi
fi
exit 0
