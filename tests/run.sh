#!/bin/bash
# Builds the program and passes its tests on a clean checkout (see README.md).
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
. "$ROOT/stubs/services.sh"
dotnet test "$ROOT/tests"
