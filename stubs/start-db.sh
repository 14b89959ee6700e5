#!/usr/bin/env bash
# Stand-in for the host's company database: installs PostgreSQL 15 when it is absent, starts it,
# and creates the MyCompany database with the ReportMenu and Activity tables. Harmless to rerun.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
if [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
if ! pg_lsclusters -h | grep -q online; then
    # The cluster is down, so a socket lock left here is stale and would stop the start.
    rm -f /var/run/postgresql/.s.PGSQL.*.lock
    pg_ctlcluster 15 main start
fi
as_postgres() { runuser -u postgres -- "$@"; }
as_postgres psql -qc "ALTER ROLE postgres PASSWORD 'postgres'"
as_postgres psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'MyCompany'" | grep -q 1 || as_postgres createdb MyCompany
cat "$here/../src/ReportMenu.sql" "$here/Activity.sql" | PGOPTIONS="-c client_min_messages=warning" as_postgres psql -q -v ON_ERROR_STOP=1 -d MyCompany
