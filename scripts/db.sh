#!/usr/bin/env bash
# Starts MariaDB and lays the two databases anew: `mint` (the MySql connection) and `backoffice`
# (what the SQL Server stand-in serves as `Con`), each with its schema and the sample client's data.
set -e
cd "$(dirname "$0")/.."
service mariadb start >/dev/null
mysql <<'SQL'
DROP DATABASE IF EXISTS mint;
DROP DATABASE IF EXISTS backoffice;
CREATE DATABASE mint;
CREATE DATABASE backoffice;
CREATE USER IF NOT EXISTS 'mint'@'localhost' IDENTIFIED BY 'mint';
CREATE USER IF NOT EXISTS 'mint'@'127.0.0.1' IDENTIFIED BY 'mint';
GRANT ALL ON mint.* TO 'mint'@'localhost', 'mint'@'127.0.0.1';
GRANT ALL ON backoffice.* TO 'mint'@'localhost', 'mint'@'127.0.0.1';
SQL
mysql mint < db/mint.sql
mysql mint < tests/data/mint.sql
mysql backoffice < db/backoffice.sql
mysql backoffice < tests/data/backoffice.sql
