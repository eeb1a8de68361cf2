#!/usr/bin/env bash
# Starts the stand-in game server on this machine and runs the game (examples/Start) against it.
# The client's server names are pointed at this machine in /etc/hosts. Usage: ./start.sh [frames]
set -euo pipefail
cd "$(dirname "$0")"
for name in auth.game.example game-server.example session.pvp.example; do
  grep -qE "^127\.0\.0\.1[[:space:]]+$name\b" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
done
dotnet build stubs/GameServer -v q -clp:NoSummary
dotnet build examples/Start -v q -clp:NoSummary
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll & server=$!
trap 'kill $server 2>/dev/null' EXIT INT TERM
sleep 2
(cd examples/Start/bin/Debug/net10.0 && dotnet Start.dll "${1:-1800}")
