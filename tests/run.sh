#!/usr/bin/env bash
# Builds LMSBankApi and its tests, starts the host (PostgreSQL, fastcgi-mono-server4, nginx on
# 127.0.0.1:8080), runs the xunit tests under Mono and prints "N passed, N failed".
set -uo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
export MONO_IOMAP=all
dotnet build "$ROOT/tests/LMSBankApi.Tests.csproj" -nologo -v q || exit 1
bash "$ROOT/host/start.sh" || exit 1
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd "$ROOT"
mono "$RUNNER" "$ROOT/tests/bin/Debug/net48/LMSBankApi.Tests.dll" -noshadow -parallel none | tee "$ROOT/run/tests.log"
status=${PIPESTATUS[0]}
totals=$(grep -oE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$ROOT/run/tests.log" | tail -1)
total=$(echo "$totals" | sed -E 's/Total: ([0-9]+).*/\1/')
errors=$(echo "$totals" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$totals" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$totals" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
if [ -z "$totals" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
