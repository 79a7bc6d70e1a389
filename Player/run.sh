#!/usr/bin/env bash
# Starts the program: the game-server stand-in on 127.0.0.1, then Player, which runs Bootstrap on the
# engine stand-in against it. Both logs go to the terminal; the exit code is Player's.
# Settings: GAME_SERVER_PORT (default 5080), PLAYER_MAX_FRAMES (default 3600). The game's shipped data
# (Resources) is read from 001_EvvaRel (UNITY_DATA_PATH).
set -e
cd "$(dirname "$0")/.."
PORT="${GAME_SERVER_PORT:-5080}"
for project in Player/Player.csproj stubs/Server/Server.csproj; do
	out=$(dotnet build "$project" -v q -nologo 2>&1) || { echo "$out"; exit 1; }
done
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$PORT" &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.1; done
set +e
GAME_SERVER_URL="http://127.0.0.1:$PORT/mobile/api/" PLAYERPREFS_PATH="Player/bin/PlayerPrefs.txt" UNITY_DATA_PATH=001_EvvaRel \
	dotnet Player/bin/Debug/net10.0/Player.dll "$@"
