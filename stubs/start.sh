#!/usr/bin/env bash
# Starts, in the background and on 127.0.0.1 only, the stand-ins the server and the tests use:
# the push-socket relay (ws://localhost:9700/) and the Active Directory stand-in
# (ldap://127.0.0.1:3890/), and Debian's MariaDB for the MySQL data source (127.0.0.1:3306, its
# data in a temp folder, with mariadb/sample.sql), and the log service stand-in
# (net.tcp://localhost:8010/) and the SQL Server stand-in (127.0.0.1:1433, databases in a temp folder),
# both built here when missing, and the Entra ID / Graph stand-in (https://localhost:9443/, its
# certificate made here once and put into the user's Mono trust store). Each one already running is left as it is.
set -euo pipefail
cd "$(dirname "$0")"
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
await() { for _ in $(seq 100); do listening "$1" && break; sleep 0.2; done; }

start() { # port, folder, script
  if ! listening "$1"; then
    (cd "$2" && { [ -d node_modules ] || npm ci --silent --no-audit --no-fund; } && nohup node "$3" >/dev/null 2>&1 &)
    await "$1"
  fi
}
start_mono() { # port, project folder named as its program
  if ! listening "$1"; then
    [ -f "$2/bin/Debug/$2.exe" ] || dotnet build "$2" -v q >/dev/null
    (cd "$2" && nohup mono "bin/Debug/$2.exe" >/dev/null 2>&1 &)
    await "$1"
  fi
}
start 9700 push-socket relay.js
start 3890 ldap server.js
if ! listening 3306; then
  data="${TMPDIR:-/tmp}/wf-mariadb"
  [ -d "$data/mysql" ] || mariadb-install-db --datadir="$data" --user="$(id -un)" >/dev/null 2>&1
  (nohup mariadbd --datadir="$data" --user="$(id -un)" --bind-address=127.0.0.1 --port=3306 --socket="$data/mariadb.sock" >/dev/null 2>&1 &)
  await 3306
  mariadb --socket="$data/mariadb.sock" -u root < mariadb/sample.sql
fi
start_mono 8010 LogService
start_mono 1433 SqlServer
if ! listening 9443; then
  tls="${TMPDIR:-/tmp}/wf-entra-tls"
  if [ ! -f "$tls/cert.pem" ]; then
    mkdir -p "$tls"
    openssl req -x509 -newkey rsa:2048 -nodes -keyout "$tls/key.pem" -out "$tls/cert.pem" -days 3650 \
      -subj "/CN=localhost/O=Entra stand-in $(date +%s)" -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" 2>/dev/null
  fi
  cert-sync --user "$tls/cert.pem" >/dev/null
  (cd entra && nohup node server.js "$tls" >/dev/null 2>&1 &)
  await 9443
fi
