#!/usr/bin/env bash
# Installs the Firebird 3.0 server from Debian's packages where it is missing, starts it on
# localhost:3050, sets the SYSDBA password to masterkey and creates a fresh database from schema.sql.
set -euo pipefail
cd "$(dirname "$0")"
DB=/var/lib/firebird/3.0/data/daldadex.fdb
PASSWORDS=/etc/firebird/3.0/SYSDBA.password

if ! command -v isql-fb >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq firebird3.0-server
fi
up() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }
if ! up; then
    install -d -o firebird -g firebird /run/firebird3.0
    runuser -u firebird -- /usr/sbin/fbguard -daemon -forever
    for _ in $(seq 30); do up && break; sleep 1; done
fi

. "$PASSWORDS"
rm -f "$DB"
isql-fb -q -u SYSDBA -p "$ISC_PASSWORD" <<SQL
create database 'localhost:$DB';
input schema.sql;
alter user SYSDBA password 'masterkey';
SQL
sed -i 's/^ISC_PASSWORD=.*/ISC_PASSWORD="masterkey"/' "$PASSWORDS"
echo "database ready: localhost:$DB"
