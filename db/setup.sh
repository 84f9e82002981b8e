#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it, makes the two databases of
# the connection strings (DefaultConnection: sgr_default, CoreConnection: sgr_core) with the login
# sgr/sgr, and loads the project's SQL files into them.
set -euo pipefail
cd "$(dirname "$0")"
if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS sgr_default;
CREATE DATABASE IF NOT EXISTS sgr_core;
CREATE USER IF NOT EXISTS 'sgr'@'localhost' IDENTIFIED BY 'sgr';
GRANT ALL ON sgr_default.* TO 'sgr'@'localhost';
GRANT ALL ON sgr_core.* TO 'sgr'@'localhost';
SQL
mariadb sgr_default < DefaultConnection.sql
mariadb sgr_core < CoreConnection.sql
