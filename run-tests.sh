#!/usr/bin/env bash
# Builds the SQL Server stand-in, both libraries and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# One run at a time on a machine: the tests start the stand-in on a fixed port.
exec 9>/tmp/dalravik-tests.lock
flock 9
dotnet build stubs/SqlServer -c Release -nologo -v q
dotnet build tests/Dalravik.Tests -nologo -v q
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe)
set +e
mono "$runner" tests/Dalravik.Tests/bin/Debug/net48/Dalravik.Tests.dll -noshadow "$@" | tee /tmp/dalravik-tests.log
status=${PIPESTATUS[0]}
set -e
# The plain closing line: passed and failed counts of the whole run.
awk '/Total: /{gsub(",","");for(i=1;i<=NF;i++){if($i=="Total:")t=$(i+1);if($i=="Errors:")e=$(i+1);if($i=="Failed:")f=$(i+1);if($i=="Skipped:")s=$(i+1)}}END{printf "%d passed, %d failed, %d skipped\n",t-f-s,f+e,s}' /tmp/dalravik-tests.log
exit $status
