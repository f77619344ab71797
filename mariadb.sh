#!/usr/bin/env bash
# Starts a throwaway MariaDB on 127.0.0.1, port HILO_DB_PORT (3307 by default), with its data folder
# and socket in a temporary folder; creates the database and user hilo (password hilo), runs the
# command given, then stops the server by its process id and exits with the command's status.
set -u
port=${HILO_DB_PORT:-3307}
user=$(id -un)
dir=$(mktemp -d)
mariadb-install-db --no-defaults --user="$user" --datadir="$dir/data" \
  --auth-root-authentication-method=normal >"$dir/log" 2>&1 || { cat "$dir/log"; exit 1; }
mariadbd --no-defaults --user="$user" --datadir="$dir/data" --socket="$dir/sock" \
  --pid-file="$dir/pid" --bind-address=127.0.0.1 --port="$port" --skip-name-resolve >>"$dir/log" 2>&1 &
pid=$!
trap 'kill $pid; wait $pid; rm -rf "$dir"' EXIT
for _ in $(seq 60); do
  mariadb-admin --no-defaults --socket="$dir/sock" -uroot ping >/dev/null 2>&1 && break
  sleep 0.5
done
mariadb --no-defaults --socket="$dir/sock" -uroot -e "CREATE DATABASE hilo;
  CREATE USER hilo@'127.0.0.1' IDENTIFIED BY 'hilo'; GRANT ALL ON *.* TO hilo@'127.0.0.1';" ||
  { cat "$dir/log"; exit 1; }
"$@"
