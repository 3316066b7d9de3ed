#!/bin/bash
# Builds the site and serves it on http://localhost:8080/ until stopped: the SQL Server stand-in
# on the SQLite file given (db/college.db by default), Mono's FastCGI server, and nginx.
set -e
cd "$(dirname "$0")"
dotnet build src
dotnet build stubs/SqlServer
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "${1:-db/college.db}" 1433 &
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD" -c nginx.conf &
wait -n
