#!/usr/bin/env bash
# Builds, starts the game server stand-in, runs the example on the commands typed or piped in, and stops
# the server when the example ends. Options go to the server: --balance N, --pending N (--port is taken
# from GAME_SERVER_PORT, default 5080).
set -e
cd "$(dirname "$0")"
dotnet build example/Example.csproj -nologo -v quiet >&2
dotnet build stubs/GameServer/GameServer.csproj -nologo -v quiet >&2
port=${GAME_SERVER_PORT:-5080}
export GAME_API_URL="http://127.0.0.1:$port"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$port" "$@" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 100); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.1
done
dotnet example/bin/Debug/net10.0/Example.dll
