#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:8080/ : PostgreSQL, the SQL Server stand-in (which loads db/
# into a new database), the weather stand-in, fastcgi-mono-server4 on the site and nginx in front.
# Everything runs on 127.0.0.1; state, logs and process ids live in data/. Stop with ./stop.sh.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
DATA="$ROOT/data"
PG_BIN=/usr/lib/postgresql/15/bin
mkdir -p "$DATA/logs" "$DATA/run"
export MONO_IOMAP=all

[ -f "$ROOT/web/bin/Web.dll" ] || dotnet build "$ROOT/Irrigation.sln" -v q -nologo

wait_port() { # port, name
  for _ in $(seq 1 120); do
    (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 0.5
  done
  echo "start.sh: $2 did not open port $1 (see $DATA/logs)" >&2; exit 1
}

as_postgres() { if [ "$(id -u)" = 0 ]; then su postgres -s /bin/bash -c "$1"; else bash -c "$1"; fi; }

# PostgreSQL 15 with its own data folder (in /tmp when the postgres user can't reach data/).
PGDATA_DIR="$DATA/pg"
if [ "$(id -u)" = 0 ] && ! su postgres -s /bin/bash -c "test -x '$DATA'"; then
  PGDATA_DIR="/tmp/irrigation-pg-$(echo "$ROOT" | md5sum | cut -c1-8)"
fi
echo "$PGDATA_DIR" > "$DATA/run/pgdata"
if [ ! -f "$PGDATA_DIR/PG_VERSION" ]; then
  mkdir -p "$PGDATA_DIR"
  [ "$(id -u)" = 0 ] && chown postgres "$PGDATA_DIR"
  as_postgres "$PG_BIN/initdb -D '$PGDATA_DIR' -U postgres --auth=trust -E UTF8 >/dev/null"
fi
as_postgres "$PG_BIN/pg_ctl -D '$PGDATA_DIR' -l '$PGDATA_DIR/server.log' -o \"-p 5433 -k /tmp -c listen_addresses=127.0.0.1\" -w start >/dev/null"
as_postgres "$PG_BIN/psql -h 127.0.0.1 -p 5433 -U postgres -tAc \"SELECT 1 FROM pg_database WHERE datname='irrigation'\" | grep -q 1 || $PG_BIN/createdb -h 127.0.0.1 -p 5433 -U postgres irrigation"

start_bg() { # name, command...
  local name=$1; shift
  nohup "$@" > "$DATA/logs/$name.log" 2>&1 &
  echo $! > "$DATA/run/$name.pid"
}

start_bg sqlserver dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" --port 1433 \
  --pg "Host=127.0.0.1;Port=5433;Username=postgres;Database=irrigation" --db "$ROOT/db"
wait_port 1433 "SQL Server stand-in"
start_bg weather dotnet "$ROOT/stubs/Weather/bin/Debug/net10.0/Weather.dll" --port 8090 \
  --data "${WEATHER_DATA:-$ROOT/stubs/Weather/forecasts.csv}"
wait_port 8090 "weather stand-in"
start_bg fastcgi ${SITE_CLOCK:+faketime "$SITE_CLOCK"} fastcgi-mono-server4 /applications=/:"$ROOT/web/" /socket=tcp:127.0.0.1:9000
wait_port 9000 "fastcgi-mono-server4"
nginx -p "$DATA/" -c "$ROOT/nginx.conf"
wait_port 8080 nginx
echo "Site: http://127.0.0.1:8080/Login.aspx"
