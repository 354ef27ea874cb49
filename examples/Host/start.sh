#!/usr/bin/env bash
# Starts the game on this machine: the FTP server with the server list, the data folder whose
# Config/ServerListCfg.txt points at it, and the host running the given number of frames (0: until stopped).
# usage: examples/Host/start.sh [frames] [data folder]
set -euo pipefail
cd "$(dirname "$0")/../.."
frames=${1:-600}
data=$(realpath -m "${2:-data}")
export MONO_IOMAP=all
if ! command -v mono >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi
port=$(bash examples/Host/ftp-server.sh "$data/ftp")
trap 'kill $(cat "$data/ftp/pure-ftpd.pid") 2>/dev/null || true' EXIT
mkdir -p "$data/Config"
printf 'Id\tIp\tPort\tDes\n//\t\t\tftp server\n1\t127.0.0.1\t%s\tftp_server\n' "$port" > "$data/Config/ServerListCfg.txt"
dotnet build examples/Host -nologo -v:q -o "$data/bin"
mono "$data/bin/Host.exe" "$data" "$frames"
