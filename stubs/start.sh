#!/usr/bin/env bash
# Starts, in the background and on 127.0.0.1 only, the stand-ins the server and the tests use:
# the push-socket relay (ws://localhost:9700/) and the Active Directory stand-in
# (ldap://127.0.0.1:3890/). Each one already running is left as it is.
set -euo pipefail
cd "$(dirname "$0")"
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

start() { # port, folder, script
  if ! listening "$1"; then
    (cd "$2" && { [ -d node_modules ] || npm ci --silent --no-audit --no-fund; } && nohup node "$3" >/dev/null 2>&1 &)
    for _ in $(seq 100); do listening "$1" && break; sleep 0.2; done
  fi
}
start 9700 push-socket relay.js
start 3890 ldap server.js
