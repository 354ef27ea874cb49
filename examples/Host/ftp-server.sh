#!/usr/bin/env bash
# Starts Debian's pure-ftpd on 127.0.0.1 (installing it when missing) with the account that StartUp
# signs in with, serving a ServerList.ini made for the run (two servers on 127.0.0.1 at the given ports, 10006 and
# 10007 by default), and prints the port it listens on.
# usage: ftp-server.sh FOLDER [PORT PORT]   (FOLDER receives the served files, the account database and the pid file)
set -euo pipefail
dir=$(realpath -m "$1")
if ! command -v pure-ftpd >/dev/null 2>&1; then
    apt-get update >&2
    DEBIAN_FRONTEND=noninteractive apt-get install -y pure-ftpd >&2
fi
mkdir -p "$dir/root/ServerList"
chmod a+rx "$dir"
cat > "$dir/root/ServerList/ServerList.ini" <<INI
[Version]
1
[AD]
Welcome to the local servers.
[ServerList]
Local 1<>127.0.0.1:${2:-10006}
Local 2<>127.0.0.1:${3:-10007}
[GMList]
gmadmin01
INI
chown -R nobody:nogroup "$dir/root"
rm -f "$dir/passwd" "$dir/pdb"
printf '%s\n%s\n' '<ftp-password>' '<ftp-password>' |
    pure-pw useradd get_server_info -u nobody -g nogroup -d "$dir/root" -f "$dir/passwd" -m -F "$dir/pdb" >/dev/null
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
pure-ftpd -B -S "127.0.0.1,$port" -l "puredb:$dir/pdb" -E -p 40000:40999 -g "$dir/pure-ftpd.pid" >&2
echo "$port"
