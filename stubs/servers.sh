#!/usr/bin/env bash
# Stand-in for the SQL Server and MSMQ hosts the library talks to: installs what is missing
# (mono-complete, mariadb-server, rabbitmq-server), starts MariaDB and RabbitMQ on 127.0.0.1
# and loads db/schema.sql afresh.
set -e
cd "$(dirname "$0")/.."
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v mariadbd >/dev/null || need="$need mariadb-server"
command -v rabbitmq-server >/dev/null || need="$need rabbitmq-server"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

data=/tmp/mideno-mariadb
if ! mariadb-admin --socket=$data/sock ping >/dev/null 2>&1; then
  rm -rf $data
  mariadb-install-db --user=root --datadir=$data --auth-root-authentication-method=normal \
    --lower-case-table-names=1 >/dev/null
  mariadbd --user=root --datadir=$data --socket=$data/sock --port=3306 --bind-address=127.0.0.1 \
    --lower-case-table-names=1 --sql-mode=MSSQL,NO_BACKSLASH_ESCAPES >$data.log 2>&1 &
  for i in $(seq 60); do mariadb-admin --socket=$data/sock ping >/dev/null 2>&1 && break; sleep 1; done
fi

if ! HOME=/var/lib/rabbitmq rabbitmqctl -q status >/dev/null 2>&1; then
  RABBITMQ_NODE_IP_ADDRESS=127.0.0.1 HOME=/var/lib/rabbitmq rabbitmq-server >/tmp/mideno-rabbitmq.log 2>&1 &
  for i in $(seq 60); do HOME=/var/lib/rabbitmq rabbitmqctl -q await_startup >/dev/null 2>&1 && break; sleep 2; done
fi

mariadb --socket=$data/sock < db/schema.sql
