#!/bin/bash
# Prepares this machine as the appliance host (needs root): Debian's sudo, apt-show-versions, at and
# dpkg-dev, the systemctl and reboot stand-ins first on sudo's path, atd running, and the local
# package repository that the shipped product config names.
set -e
here=$(cd "$(dirname "$0")" && pwd)
missing=""
for p in sudo apt-show-versions at dpkg-dev; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
install -m 755 "$here/bin/systemctl" "$here/bin/reboot" /usr/local/sbin/
pgrep -x atd >/dev/null || atd
if [ ! -f /var/lib/lanrolia/repo/Packages ]; then
    mkdir -p /var/lib/lanrolia/repo
    (cd /var/lib/lanrolia/repo && dpkg-scanpackages --multiversion . /dev/null > Packages 2>/dev/null)
fi
