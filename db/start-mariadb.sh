#!/usr/bin/env bash
# Sobe um MariaDB local (127.0.0.1) com a pasta de dados em $GARMEREL_DB_DIR e cria o banco do GARMEREL
# com os scripts db/*.sql, em ordem de nome. O "||" junta texto, como no SQL que o produto escreve (PIPES_AS_CONCAT), e funções como MAX aceitam espaço antes do parêntese (IGNORE_SPACE). Uso: bash db/start-mariadb.sh   (para parar: bash db/start-mariadb.sh stop)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="${GARMEREL_DB_DIR:-/tmp/garmerel-mariadb}"
port="${GARMEREL_DB_PORT:-3306}"
sock="$dir/mysqld.sock"

if [ "${1:-}" = "stop" ]; then
  [ -f "$dir/mysqld.pid" ] && kill "$(cat "$dir/mysqld.pid")" || true
  exit 0
fi

if [ ! -d "$dir/data/mysql" ]; then
  mkdir -p "$dir/data"
  mariadb-install-db --no-defaults --user="$(whoami)" --datadir="$dir/data" --auth-root-authentication-method=normal >/dev/null
fi
if ! mariadb-admin --no-defaults --socket="$sock" -uroot ping >/dev/null 2>&1; then
  mariadbd --no-defaults --user="$(whoami)" --datadir="$dir/data" --socket="$sock" --pid-file="$dir/mysqld.pid" \
    --bind-address=127.0.0.1 --port="$port" --lower-case-table-names=1 --log-error="$dir/mysqld.log" &
  for _ in $(seq 1 60); do mariadb-admin --no-defaults --socket="$sock" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
fi

sql() { mariadb --no-defaults --socket="$sock" -uroot "$@"; }
sql -e "SET GLOBAL sql_mode = 'PIPES_AS_CONCAT,IGNORE_SPACE,STRICT_TRANS_TABLES,ERROR_FOR_DIVISION_BY_ZERO,NO_AUTO_CREATE_USER,NO_ENGINE_SUBSTITUTION';
        DROP DATABASE IF EXISTS garmerel; CREATE DATABASE garmerel CHARACTER SET utf8mb4;
        CREATE USER IF NOT EXISTS 'garmerel'@'127.0.0.1' IDENTIFIED BY 'garmerel';
        GRANT ALL ON garmerel.* TO 'garmerel'@'127.0.0.1';"
for f in "$here"/*.sql; do
  [ -e "$f" ] || continue
  sql garmerel < "$f"
done
echo "MariaDB em 127.0.0.1:$port, banco garmerel (usuário garmerel/garmerel)"
