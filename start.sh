#!/usr/bin/env bash
# The start: runs the stand-in game server on 127.0.0.1 and the player (the game) against it.
# The player reads its commands on standard input; the server stops when the player ends.
set -e
cd "$(dirname "$0")"
port=${GAME_SERVER_PORT:-5443}
mkdir -p run
dotnet build stubs/GameServer -nologo -v q >/dev/null
dotnet build stubs/Player -nologo -v q >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$port" >run/server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.5; done
url=https://127.0.0.1:$port/
GAME_API_URL=${url}api/game/ FACEBOOK_GRAPH_URL=${url}graph/ OG_POST_URL=${url}service_og_post.php/ \
	dotnet stubs/Player/bin/Debug/net10.0/Player.dll
