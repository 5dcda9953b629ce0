#!/usr/bin/env bash
# Runs the game server stand-in and the host together: typed commands go to the host, and the
# server stops when the host ends. Saved data stays in GAME_SERVER_DATA and GAME_DATA_DIR.
set -euo pipefail
cd "$(dirname "$0")"
export GAME_SERVER="${GAME_SERVER:-127.0.0.1:7777}"
data="${TMPDIR:-/tmp}/space-game"
export GAME_SERVER_DATA="${GAME_SERVER_DATA:-$data/server}"
export GAME_DATA_DIR="${GAME_DATA_DIR:-$data/client}"
mkdir -p "$GAME_DATA_DIR"

dotnet build host/Host.csproj --nologo -v q >&2
dotnet build stubs/GameServer/GameServer.csproj --nologo -v q >&2
server_dll=$(dotnet msbuild stubs/GameServer/GameServer.csproj -getProperty:TargetPath)
host_dll=$(dotnet msbuild host/Host.csproj -getProperty:TargetPath)

dotnet "$server_dll" < /dev/null >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/${GAME_SERVER%:*}/${GAME_SERVER##*:}") 2>/dev/null; do
    kill -0 $server
    sleep 0.2
done
dotnet "$host_dll"
