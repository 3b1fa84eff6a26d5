#!/usr/bin/env bash
# Builds everything and runs the tests: lays the databases, starts the SQL Server stand-in and the
# IIS stand-in (the service on http://127.0.0.1:8081/), runs dotnet test, and stops what it started.
set -e
cd "$(dirname "$0")/.."
dotnet build MintES.slnx
bash scripts/db.sh
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 127.0.0.1:1433 & sqlserver=$!
mono stubs/IisHost/bin/Debug/net48/IisHost.exe src http://127.0.0.1:8081/ & iis=$!
trap 'kill $sqlserver $iis 2>/dev/null' EXIT
bash scripts/wait-port.sh 1433
bash scripts/wait-port.sh 8081
dotnet test tests/MintES.Tests --no-build
