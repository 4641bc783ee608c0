#!/usr/bin/env bash
# Puts the test sounds where the programs look for them: under Mono the program files folder is
# empty, so with MONO_IOMAP=all it is "/Fentetia/Fentetia Control Center/Sound Files/". Run as root.
set -eu
cd "$(dirname "$0")"
mkdir -p "/Fentetia/Fentetia Control Center"
cp -r "003_VistaHwWrapper/src/VistaHwWrapper/Sound Files" "/Fentetia/Fentetia Control Center/"
