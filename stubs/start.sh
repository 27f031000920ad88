#!/usr/bin/env bash
# Start programu tutaj (Linux, Mono, Xvfb, lokalna MariaDB): buduje program, robi dane przykładowe
# zastępstwa VFPOLEDB w folderze (domyślnie ./run), kieruje na nie ustawienia Path* zbudowanego programu
# (ścieżki bezwzględne) i uruchamia go z MONO_IOMAP=all w tym folderze (tam jest log c:\cv_log).
# Użycie: bash stubs/start.sh [FOLDER]
set -e
repo=$(cd "$(dirname "$0")/.." && pwd)
mkdir -p "${1:-$repo/run}"
cel=$(cd "${1:-$repo/run}" && pwd)
dotnet build "$repo/src/CV_MONITOR.csproj" -nologo -v q
bash "$repo/stubs/dane.sh" "$cel"
exe=$repo/src/bin/Debug/net48/CV_MONITOR.exe
for s in MGZ SRV SPS; do
    sed -i -E "s#(key=\"Path$s\" value=\")[^\"]*#\1$cel/WIN_$s#" "$exe.config"
done
cd "$cel"
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then exec xvfb-run -a mono "$exe"; else exec mono "$exe"; fi
