#!/usr/bin/env bash
# ./run.sh test     builds the tests and runs them under a 32-bit Mono
# ./run.sh example  builds the example and runs it under a 32-bit Mono
# The 32-bit runtime is installed on first use (Debian: i386, or armhf on Arm).
set -euo pipefail
cd "$(dirname "$0")"
case "$(uname -m)" in aarch64 | arm*) arch=armhf ;; *) arch=i386 ;; esac
mono32=/opt/mono32-$arch
packages="mono-devel libc6:$arch libgssapi-krb5-2:$arch zlib1g:$arch"

if ! dpkg -s $packages > /dev/null 2>&1; then
    dpkg --add-architecture "$arch"
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends $packages > /dev/null
fi
if [ ! -f "$mono32/config" ]; then
    download=$(mktemp -d)
    chmod 777 "$download"
    (cd "$download" && apt-get download -qq "mono-runtime-sgen:$arch" "mono-runtime-common:$arch")
    for deb in "$download"/*.deb; do dpkg -x "$deb" "$mono32"; done
    rm -rf "$download"
    sed "s|\$mono_libdir|$mono32/usr/lib|g" "$mono32/etc/mono/config" > "$mono32/config"
fi
mono() { MONO_CONFIG="$mono32/config" "$mono32/usr/bin/mono-sgen" "$@"; }

case "${1:-}" in
test)
    dotnet build tests/Tests.csproj -c Release -nologo -v q
    runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
    mono "$runner" tests/bin/Release/net48/Tests.dll -noappdomain
    ;;
example)
    dotnet build example/Example.csproj -c Release -nologo -v q
    mono example/bin/Release/net48/Example.exe
    ;;
*)
    echo "usage: $0 test|example" >&2
    exit 2
    ;;
esac
