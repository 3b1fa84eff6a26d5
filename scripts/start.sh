#!/usr/bin/env bash
# Builds everything, lays the databases with the sample client, starts the SQL Server stand-in and
# the IIS stand-in, and leaves the service serving on http://127.0.0.1:8080/ (logs and process ids
# in /tmp/mintes.*; stop it with: kill $(cat /tmp/mintes.pids)).
set -e
cd "$(dirname "$0")/.."
[ -f /tmp/mintes.pids ] && kill $(cat /tmp/mintes.pids) 2>/dev/null || true
dotnet build MintES.slnx
bash scripts/db.sh
nohup mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 127.0.0.1:1433 > /tmp/mintes.sqlserver.log 2>&1 &
echo $! > /tmp/mintes.pids
bash scripts/wait-port.sh 1433
nohup mono stubs/IisHost/bin/Debug/net48/IisHost.exe src http://127.0.0.1:8080/ > /tmp/mintes.iis.log 2>&1 &
echo $! >> /tmp/mintes.pids
bash scripts/wait-port.sh 8080
cat /tmp/mintes.iis.log
