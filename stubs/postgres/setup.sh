#!/usr/bin/env bash
# Sets up the PostgreSQL stand-in of PosAggregator's databases (idempotent; run as root or as
# the postgres user, with the server running): the login role pos (password pos), the central
# database pos_central and the slave database pos_slave, both owned by pos, and pos.sql in both.
set -eu -o pipefail
here="$(cd "$(dirname "$0")" && pwd)"
as_pg() { if [ "$(id -un)" = postgres ]; then "$@"; else runuser -u postgres -- "$@"; fi; }
psql_pg() { PGOPTIONS="-c client_min_messages=warning" as_pg psql -v ON_ERROR_STOP=1 -q -X "$@"; }

psql_pg -d postgres -c "DO \$\$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'pos') THEN
    CREATE ROLE pos LOGIN PASSWORD 'pos';
  END IF; END \$\$;"
for db in pos_central pos_slave; do
  if [ -z "$(psql_pg -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$db'")" ]; then
    as_pg createdb -O pos "$db"
  fi
  # the objects are created by the superuser (dblink needs it) and handed to pos
  psql_pg -d "$db" < "$here/pos.sql"
  psql_pg -d "$db" -c "GRANT ALL ON ALL TABLES IN SCHEMA public TO pos; GRANT ALL ON ALL SEQUENCES IN SCHEMA public TO pos;"
done
