#!/usr/bin/env bash
# Does the installer's part on this machine: puts the test sounds where the programs look for them
# (under Mono the program files folder is empty, so with MONO_IOMAP=all it is
# "/Fentetia/Fentetia Control Center/Sound Files/") and creates the program's registry key,
# HKLM\SOFTWARE\Fentetia\Fentetia Control Center, with no values (Mono keeps the registry under
# /etc/mono/registry). Run as root.
set -eu
cd "$(dirname "$0")"
mkdir -p "/Fentetia/Fentetia Control Center"
cp -r "003_VistaHwWrapper/src/VistaHwWrapper/Sound Files" "/Fentetia/Fentetia Control Center/"
mkdir -p "/etc/mono/registry/LocalMachine/software/fentetia/fentetia control center"
