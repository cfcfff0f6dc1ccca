#!/usr/bin/env bash
# Builds, tests and starts the two programs under Mono with the stand-ins from stubs/ (README).
#   ./run.sh build | test | downloader | saver [/t | /s | /c | /p HWND] | preview
set -e
top=$(cd "$(dirname "$0")" && pwd)
bin=bin/Debug/net48
port=${JAPANSORA_PORT:-8765}

# The settings that let the programs run unchanged under Mono, the outside sites reached
# through the stand-in server (README).
settings() {
    export LANG=ja_JP.UTF-8 MONO_IOMAP=all TZDIR="$top/stubs/tz" MONO_BROWSER_ENGINE=webkit
    export MONO_PATH="$top/stubs/mono-webkit/$bin" LD_LIBRARY_PATH="$top/stubs/user32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
    export http_proxy=http://127.0.0.1:$port
}

build() {
    dotnet build "$top/JapanSora.sln" -nologo -v q
    dotnet build "$top/stubs/mono-webkit" -nologo -v q
    gcc -shared -fPIC -o "$top/stubs/user32/libuser32.so" "$top/stubs/user32/user32.c" -lX11
    mcs -r:System.Windows.Forms -r:System.Drawing -out:"$top/stubs/preview/PreviewHost.exe" "$top/stubs/preview/PreviewHost.cs"
}

# The stand-in server for the outside sites, serving folder $1, unless one answers already.
serve() {
    if ! (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null; then
        python3 "$top/stubs/server/serve.py" $port "$1" > /dev/null 2>&1 &
        for i in 1 2 3 4 5 6 7 8 9 10; do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.3; done
    fi
}

# A virtual screen when there is none.
display() {
    if [ -z "$DISPLAY" ]; then
        Xvfb :77 -screen 0 1024x768x24 > /dev/null 2>&1 &
        export DISPLAY=:77
        sleep 1
    fi
}

case "$1" in
build)
    build ;;
test)
    build
    pkgs=${NUGET_PACKAGES:-$HOME/.nuget/packages}
    port=${JAPANSORA_TEST_PORT:-8766}
    tmp=$(mktemp -d)
    trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$tmp"' EXIT
    settings
    export HOME="$tmp/home" JAPANSORA_STUB_ROOT="$tmp/www"
    mkdir -p "$HOME" && cp -r "$top/stubs/server/www" "$tmp/www"
    serve "$tmp/www"
    display
    mono "$pkgs/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" "$top/tests/$bin/JapanSora.Tests.dll" -parallel none -noappdomain ;;
downloader)
    build
    settings
    serve "$top/stubs/server/www"
    exec mono "$top/001_JapanSoraImgDownloader/$bin/JapanSoraImgDownloader.exe" ;;
saver)
    shift
    build
    settings
    serve "$top/stubs/server/www"
    exec mono "$top/002_JapanSoraScreenSaver/$bin/JapanSoraScreenSaver.exe" "$@" ;;
preview)
    build
    settings
    serve "$top/stubs/server/www"
    exec mono "$top/stubs/preview/PreviewHost.exe" "$top/002_JapanSoraScreenSaver/$bin/JapanSoraScreenSaver.exe" ;;
*)
    sed -n 2,3p "$0"; exit 2 ;;
esac
