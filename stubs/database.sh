#!/usr/bin/env bash
# Stand-in for the SQL Server database that VELRANOContext was mapped for, which can't be had here:
# a throwaway PostgreSQL 15 cluster loaded with src/schema.sql.
# Usage: stubs/database.sh COMMAND...  runs COMMAND with ConnectionStrings__VELRANO pointing at it,
# then stops and removes the cluster, and exits with COMMAND's status.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
port=${PGPORT:-55432}
PATH="$PATH:/usr/lib/postgresql/15/bin"
dir=$(mktemp -d)
as_owner() { "$@"; }
if [ "$(id -u)" = 0 ]; then   # initdb refuses to run as root
    chown postgres "$dir"
    as_owner() { runuser -u postgres -- "$@"; }
fi
cleanup() {
    as_owner pg_ctl -D "$dir/data" -m fast stop >/dev/null 2>&1 || true
    rm -rf "$dir"
}
trap cleanup EXIT
as_owner initdb -E UTF8 -U postgres -A trust -D "$dir/data" >/dev/null
as_owner pg_ctl -D "$dir/data" -l "$dir/log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $port -c unix_socket_directories='$dir'" start >/dev/null
psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$port" -U postgres -c 'CREATE DATABASE velrano'
psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$port" -U postgres -d velrano -f "$root/src/schema.sql"
export ConnectionStrings__VELRANO="Host=127.0.0.1;Port=$port;Database=velrano;Username=postgres"
status=0
"$@" || status=$?
exit $status
