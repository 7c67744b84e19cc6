#!/bin/bash
# Starts the local PostgreSQL server if it is not running, creates the login and database if missing, loads the schema.
set -e
cd "$(dirname "$0")"
pg_isready -q || service postgresql start
until pg_isready -q; do sleep 1; done
q() { runuser -u postgres -- psql -qtAc "$1"; }
[ "$(q "SELECT 1 FROM pg_roles WHERE rolname = 'loyalty'")" = 1 ] || q "CREATE ROLE loyalty LOGIN PASSWORD 'loyalty'"
[ "$(q "SELECT 1 FROM pg_database WHERE datname = 'loyalty'")" = 1 ] || q "CREATE DATABASE loyalty OWNER loyalty ENCODING 'UTF8' TEMPLATE template0"
PGPASSWORD=loyalty PGOPTIONS=--client-min-messages=warning psql -q -h localhost -U loyalty -d loyalty -v ON_ERROR_STOP=1 -f schema.sql
