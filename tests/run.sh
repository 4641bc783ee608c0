#!/usr/bin/env bash
# Builds everything and runs all tests under Mono, inside a virtual X display.
set -eu
cd "$(dirname "$0")/.."
dotnet build Fentetia.sln
bash setup.sh
cd tests/bin/Debug/net48
MONO_IOMAP=all xvfb-run -a mono xunit.console.exe Fentetia.Tests.dll -noappdomain
