#!/usr/bin/env bash
# Installs MariaDB and Redis where they are missing, starts them on 127.0.0.1, creates the
# databases and their user and loads the schemas. Running it again does no harm.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mariadbd >/dev/null || ! command -v redis-server >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server redis-server >/dev/null
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for _ in $(seq 60); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
redis-cli -h 127.0.0.1 ping >/dev/null 2>&1 || redis-server --bind 127.0.0.1 --daemonize yes >/dev/null
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS erp;
CREATE DATABASE IF NOT EXISTS erp_main;
CREATE USER IF NOT EXISTS 'erp'@'127.0.0.1' IDENTIFIED BY 'erp';
GRANT ALL ON erp.* TO 'erp'@'127.0.0.1';
GRANT ALL ON erp_main.* TO 'erp'@'127.0.0.1';
SQL
mariadb erp < src/erp-schema.sql
mariadb erp_main < stubs/main-schema.sql
