#!/usr/bin/env bash
# Starts the game on this machine: the game server stand-in (kept running for the next run with the same data
# folder), the FTP server with the server list naming it, the data folder whose Config/ServerListCfg.txt points at
# the FTP server, and the host running the given number of frames (0: until stopped) with its options.
# usage: examples/Host/start.sh [frames] [data folder] [gf] [offline]
set -euo pipefail
cd "$(dirname "$0")/../.."
frames=${1:-600}
data=$(realpath -m "${2:-data}")
export MONO_IOMAP=all
if ! command -v mono >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi
mkdir -p "$data/server"
if ! kill -0 "$(cat "$data/server/pid" 2>/dev/null)" 2>/dev/null; then
    dotnet build stubs/GameServer -nologo -v:q -o "$data/server/bin" >&2
    python3 -c 'import socket
for i in range(2):
    s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])' > "$data/server/ports"
    setsid mono "$data/server/bin/GameServer.exe" $(cat "$data/server/ports") "$data/ftp/root/ServerList/ServerList.ini" > "$data/server/log" 2>&1 < /dev/null &
    echo $! > "$data/server/pid"
fi
port=$(bash examples/Host/ftp-server.sh "$data/ftp" $(cat "$data/server/ports"))
trap 'kill $(cat "$data/ftp/pure-ftpd.pid") 2>/dev/null || true' EXIT
mkdir -p "$data/Config"
printf 'Id\tIp\tPort\tDes\n//\t\t\tftp server\n1\t127.0.0.1\t%s\tftp_server\n' "$port" > "$data/Config/ServerListCfg.txt"
dotnet build examples/Host -nologo -v:q -o "$data/bin"
mono "$data/bin/Host.exe" "$data" "$frames" "${@:3}"
