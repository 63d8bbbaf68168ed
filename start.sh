#!/bin/bash
# Starts the program with its stand-ins running (see README.md). Arguments are passed on for a
# command-line run: USER PASSWORD [MAPPING] [DATA] [TABLES] [REMAINOPEN]
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
. "$ROOT/stubs/services.sh"
dotnet build "$ROOT/src" -v q -nologo >/dev/null
mono "$ROOT/src/bin/Debug/net48/SystemLink_Offline_Load.exe" "$@"
