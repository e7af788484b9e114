#!/usr/bin/env bash
# Stand-in for the FTP side of the SPA-ZC40x IEC 61850 gateway: Debian's pyftpdlib serves this
# folder (SPAZC40x.cid) on 127.0.0.1, port 21, with the user and password the configuration
# wizard logs in with. Starts it in the background unless something already listens there, and
# returns once it listens.
set -eu
dir="$(cd "$(dirname "$0")" && pwd)"
listening() {
  /usr/bin/python3 -c 'import socket, sys; s = socket.socket(); s.settimeout(1); sys.exit(s.connect_ex(("127.0.0.1", 21)))'
}
if listening; then
  exit 0
fi
nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -d "$dir" -u '<ftp-user>' -P '<ftp-password>' \
  >"${TMPDIR:-/tmp}/spazc40x-ftp.log" 2>&1 </dev/null &
for _ in $(seq 50); do
  if listening; then
    exit 0
  fi
  sleep 0.2
done
echo "The gateway's FTP server did not start; see ${TMPDIR:-/tmp}/spazc40x-ftp.log" >&2
exit 1
