#!/usr/bin/env bash
# Starts, in the background and on 127.0.0.1 only, the stand-ins the server and the tests use:
# the push-socket relay (ws://localhost:9700/). Each one already running is left as it is.
set -euo pipefail
cd "$(dirname "$0")"
listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

if ! listening 9700; then
  (cd push-socket && { [ -d node_modules ] || npm ci --silent --no-audit --no-fund; } && nohup node relay.js >/dev/null 2>&1 &)
  for _ in $(seq 50); do listening 9700 && break; sleep 0.2; done
fi
