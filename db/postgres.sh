# Throwaway PostgreSQL for the clan database: 127.0.0.1:${TANKS_PG_PORT:-55432}, database "tanks",
# schema ${TANKS_SCHEMA:-db/schema.sql} (path relative to the repo root), connection string in $TANKS_DB.
# Source it from the repo root (.ci/run does; so can a shell before `dotnet run --project example`).
# It sets an EXIT trap (replacing any earlier one) that stops the server; tanks_psql runs psql on it.
if ! ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql \
        || { echo "tanks: cannot install postgresql" >&2; return 1; }
fi
TANKS_PG_BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
TANKS_PG_PORT=${TANKS_PG_PORT:-55432}
TANKS_PG_DIR=$(mktemp -d /tmp/tanks-pg.XXXXXX) || return 1
TANKS_PG_PASSWORD=$(od -An -N16 -tx1 /dev/urandom | tr -d ' \n')

if [ "$(id -u)" = 0 ]; then
    chown postgres: "$TANKS_PG_DIR"
    tanks_as_pg() { (cd / && runuser -u postgres -- "$@"); }
else
    tanks_as_pg() { "$@"; }
fi

tanks_pg_stop() {
    tanks_as_pg "$TANKS_PG_BIN/pg_ctl" -D "$TANKS_PG_DIR/data" -m fast -w stop >/dev/null 2>&1 || true
    rm -rf "$TANKS_PG_DIR"
}
trap tanks_pg_stop EXIT

tanks_pg_start() {
    local psql="$TANKS_PG_BIN/psql -h $TANKS_PG_DIR -p $TANKS_PG_PORT -U postgres -v ON_ERROR_STOP=1 -q"
    printf '%s\n' "$TANKS_PG_PASSWORD" > "$TANKS_PG_DIR/pw" || return 1
    tanks_as_pg "$TANKS_PG_BIN/initdb" -D "$TANKS_PG_DIR/data" -U postgres -E UTF8 --no-locale \
        --auth-local=trust --auth-host=scram-sha-256 --pwfile="$TANKS_PG_DIR/pw" >/dev/null || return 1
    rm -f "$TANKS_PG_DIR/pw"
    tanks_as_pg "$TANKS_PG_BIN/pg_ctl" -D "$TANKS_PG_DIR/data" -l "$TANKS_PG_DIR/log" -w -t 60 \
        -o "-c listen_addresses=127.0.0.1 -c port=$TANKS_PG_PORT -c unix_socket_directories=$TANKS_PG_DIR" \
        start >/dev/null || return 1
    tanks_as_pg $psql -d postgres -c 'create database tanks' || return 1
    tanks_as_pg $psql -d tanks < "${TANKS_SCHEMA:-db/schema.sql}" || return 1
}
if ! tanks_pg_start; then
    echo "tanks: PostgreSQL setup failed" >&2
    cat "$TANKS_PG_DIR/log" >&2 2>/dev/null
    return 1
fi
export TANKS_DB="Host=127.0.0.1;Port=$TANKS_PG_PORT;Database=tanks;Username=postgres;Password=$TANKS_PG_PASSWORD"
tanks_psql() { tanks_as_pg "$TANKS_PG_BIN/psql" -h "$TANKS_PG_DIR" -p "$TANKS_PG_PORT" -U postgres -d tanks "$@"; }
