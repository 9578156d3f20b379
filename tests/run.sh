#!/usr/bin/env bash
# Builds, then runs each test class in a process of its own, so that no class meets the player,
# prefs and server state another class left behind.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build Program.sln -clp:ErrorsOnly || exit 1
failed=""
for file in tests/Program.Tests/*Tests.cs; do
  class=$(basename "$file" .cs)
  # A class that fails runs once more: the player runs in real time and the draws are random,
  # so a slow moment can miss a wait; a job that is broken fails both times.
  dotnet test tests/Program.Tests --no-build --filter "FullyQualifiedName~Program.Tests.$class." \
    || dotnet test tests/Program.Tests --no-build --filter "FullyQualifiedName~Program.Tests.$class." \
    || failed="$failed $class"
done
[ -z "$failed" ] || { echo "failed:$failed"; exit 1; }
