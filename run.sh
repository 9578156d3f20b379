#!/usr/bin/env bash
# Usage: bash run.sh [Login]  (Login: the Android login scene instead of Login-Exe)
# Starts the stand-in server in the background and the player on this console; stops the server when the player ends.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Program.sln -v q -nologo -clp:ErrorsOnly >&2
export STANDIN_SERVER="${STANDIN_SERVER:-http://127.0.0.1:5080}"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 50); do curl -s -o /dev/null "$STANDIN_SERVER" && break; sleep 0.2; done
dotnet example/bin/Debug/net10.0/Example.dll "$@"
