#!/usr/bin/env bash
# The start: builds the player and the backend stand-in, runs the backend on a free loopback port and the player against it
# (through http_proxy; the game's own URLs stay as written) with standard input passed through, and stops the backend at exit.
# The backend keeps its players in UNITY_DATA too, so one data folder is one device with its backend.
set -euo pipefail
cd "$(dirname "$0")"
export UNITY_DATA="${UNITY_DATA:-$PWD/.data}"
mkdir -p "$UNITY_DATA"
for p in example/Player.csproj stubs/GameServer/GameServer.csproj; do
	dotnet build -nologo -v q -clp:NoSummary "$p" >"$UNITY_DATA/build.log" 2>&1 || { cat "$UNITY_DATA/build.log" >&2; exit 1; }
done
while PORT=$((20000 + RANDOM % 30000)); (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do :; done
URL="http://127.0.0.1:$PORT"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls "$URL" --data src/Resources --state "$UNITY_DATA/server.json" </dev/null >"$UNITY_DATA/server.log" 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null || true' EXIT
for i in $(seq 100); do
	curl -sf --noproxy '*' -o /dev/null "$URL/serverTime.php" && break
	kill -0 $SERVER 2>/dev/null || { cat "$UNITY_DATA/server.log" >&2; exit 1; }
	sleep 0.1
done
http_proxy="$URL" HTTP_PROXY="$URL" dotnet example/bin/Debug/net10.0/Player.dll
