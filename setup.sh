#!/usr/bin/env bash
# Installs and starts what the tests and the example need on this machine (Debian, as root):
# MariaDB with src/DataLinkMesWork/schema.sql in each database that DataLinkMesWork.json names,
# LibreOffice with a CJK font for the Spire.Xls stand-in, and poppler-utils, whose pdftotext the
# tests read PDFs back with. It can run again over itself.
set -euo pipefail
cd "$(dirname "$0")"

packages="mariadb-server mariadb-client libreoffice-calc-nogui fonts-wqy-microhei poppler-utils"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    service mariadb start || (mysqld_safe >/dev/null 2>&1 &)
    for _ in $(seq 60); do
        mariadb-admin ping --silent >/dev/null 2>&1 && break
        sleep 1
    done
fi

for db in mesdownload mesdownload_13 mesdownload_16; do
    mariadb -e "CREATE DATABASE IF NOT EXISTS $db CHARACTER SET utf8mb4;
        CREATE USER IF NOT EXISTS 'mesdownload'@'localhost' IDENTIFIED BY 'mesdownload';
        CREATE USER IF NOT EXISTS 'mesdownload'@'127.0.0.1' IDENTIFIED BY 'mesdownload';
        GRANT ALL ON $db.* TO 'mesdownload'@'localhost';
        GRANT ALL ON $db.* TO 'mesdownload'@'127.0.0.1';"
    mariadb --default-character-set=utf8mb4 "$db" < src/DataLinkMesWork/schema.sql
done
