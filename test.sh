#!/usr/bin/env bash
# Builds every part into run/, copies it to a fresh test-run/ and runs the tests there under Xvfb.
set -e
cd "$(dirname "$0")"
rm -rf test-run
dotnet build tests -nologo -v q
cp -r run/. test-run/
rm -f test-run/dotNetHost.xml
cd test-run
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
MONO_IOMAP=all xvfb-run -a mono "$runner" Tests.dll -parallel none -noshadow
