#!/bin/bash
# Starts the program with its stand-ins running (see README.md). Arguments are passed on for a
# command-line run: USER PASSWORD [MAPPING] [DATA] [TABLES] [REMAINOPEN]
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
. "$ROOT/stubs/services.sh"
dotnet build "$ROOT/src" -v q -nologo >/dev/null
dotnet build "$ROOT/stubs/SystemLinkServer" -v q -nologo >/dev/null
#--the SystemLink servlet stand-in, on the config's PortNo, with the XA user of stubs/xa.sql
PORT=$(grep -A1 '"PortNo"' "$ROOT/src/App.config" | grep -o '[0-9]\+')
mono "$ROOT/stubs/SystemLinkServer/bin/Debug/net48/SystemLinkServer.exe" "$PORT" xauser xapass &
trap "kill $!" EXIT
mono "$ROOT/src/bin/Debug/net48/SystemLink_Offline_Load.exe" "$@"
