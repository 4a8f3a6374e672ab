#!/usr/bin/env bash
# Starts PostgreSQL (the stand-in for the Oracle server), makes the lmsbank role and database
# if they are missing, and loads every db/*.sql in name order. Safe to run again.
set -euo pipefail
DB="$(cd "$(dirname "$0")" && pwd)"
if ! pg_lsclusters -h | grep -q online; then
    pg_ctlcluster 15 main start
fi
psql_admin() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q "$@"; }
psql_admin -tc "select 1 from pg_roles where rolname = 'lmsbank'" | grep -q 1 \
    || psql_admin -c "create role lmsbank login password 'lmsbank'"
psql_admin -tc "select 1 from pg_database where datname = 'lmsbank'" | grep -q 1 \
    || psql_admin -c "create database lmsbank owner lmsbank"
for f in "$DB"/*.sql; do
    PGPASSWORD=lmsbank PGOPTIONS=--client-min-messages=warning psql -h 127.0.0.1 -U lmsbank -d lmsbank -v ON_ERROR_STOP=1 -q -f "$f" >/dev/null
done
echo "database lmsbank loaded"
