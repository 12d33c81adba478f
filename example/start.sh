#!/usr/bin/env bash
# Starts the server stand-in on 127.0.0.1 and the example host pointed at it; commands come from
# standard input. PORT chooses the server's port (5080).
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-5080}
dotnet build stubs/ShellServer/ShellServer.csproj -v q -nologo >&2
dotnet build example/Example.csproj -v q -nologo >&2
dotnet stubs/ShellServer/bin/Debug/net10.0/ShellServer.dll 127.0.0.1:$port >&2 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
url=http://127.0.0.1:$port/
export WWW_URL_MAP="https://balanced.service.example/=$url;https://failover1.service.example/=$url;https://failover2.service.example/=$url"
dotnet example/bin/Debug/net10.0/Example.dll
