#!/usr/bin/env bash
# ./run.sh test  - installs what is missing, builds and runs the tests
# ./run.sh start - installs what is missing, builds and starts the program
# Mono and Xvfb come from Debian; stubs/printer.sh sets up the CUPS PDF printer stand-in.
# Without a display, Xvfb on :99 stands in for the screen.
set -e
cd "$(dirname "$0")"
missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v Xvfb >/dev/null || missing="$missing xvfb"
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
bash stubs/printer.sh
if [ -z "$DISPLAY" ]; then
  export DISPLAY=:99
  if ! pgrep -f "Xvfb :99" >/dev/null; then
    Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
    sleep 2
  fi
fi
case "$1" in
  test)
    dotnet test tests/FishBoneChart.Tests
    ;;
  start)
    dotnet build src/FishBoneChart.csproj
    mono src/bin/Debug/net48/FishBoneChart.exe
    ;;
  *)
    echo "usage: ./run.sh test|start" >&2
    exit 2
    ;;
esac
