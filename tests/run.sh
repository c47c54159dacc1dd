#!/usr/bin/env bash
# Builds everything, starts the stand-in server from stubs/ on STUB_PORT (default 17443), points
# the program's settings and SSL_CERT_FILE at it, and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${STUB_PORT:-17443}

dotnet build AlriRia.slnx

work=$(mktemp -d)
dotnet stubs/bin/Debug/net10.0/ServerStub.dll "$port" "$work/stub.pem" > "$work/stub.log" 2>&1 &
stub=$!
trap 'kill $stub 2>/dev/null || true; rm -rf "$work"' EXIT
for _ in $(seq 150); do
  [[ -s $work/stub.pem ]] && break
  kill -0 $stub 2>/dev/null || break
  sleep 0.2
done
[[ -s $work/stub.pem ]] || { echo "the stand-in server did not start:"; cat "$work/stub.log"; exit 1; }

export SSL_CERT_FILE=$work/stub.pem
export ALRIRIA_STORAGE_DOMAINS=127.0.0.1:$port
export ALRIRIA_REPORT_URL=https://127.0.0.1:$port/report
dotnet test tests --no-build
