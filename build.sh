#!/usr/bin/env bash
# Builds the program, the stand-ins in stubs/ (with the native ones) and the tests.
set -e
cd "$(dirname "$0")"
mkdir -p stubs/native/bin
gcc -shared -fPIC -O2 -o stubs/native/bin/libwininet.so stubs/native/wininet.c
gcc -shared -fPIC -O2 -o stubs/native/bin/libwinmm.so stubs/native/winmm.c -lpthread
dotnet build -nologo -v q stubs/Server/Server.csproj
dotnet build -nologo -v q tests/QGWinClass.Tests/QGWinClass.Tests.csproj
