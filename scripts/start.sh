#!/usr/bin/env bash
# Builds everything, lays the databases with the sample client, starts the SQL Server stand-in and
# serves the site through the IIS stand-in on http://127.0.0.1:8080/ until stopped (Ctrl-C).
set -e
cd "$(dirname "$0")/.."
dotnet build MintES.slnx
bash scripts/db.sh
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 127.0.0.1:1433 & sqlserver=$!
trap 'kill $sqlserver' EXIT
bash scripts/wait-port.sh 1433
mono stubs/IisHost/bin/Debug/net48/IisHost.exe src http://127.0.0.1:8080/
