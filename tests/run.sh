#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono (windows under Xvfb).
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build IxroFen.slnx -c Release -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
# The runner sits beside the tests, so that Application.StartupPath is the folder that holds
# the program's data files (Connector.xml, Translations-connector.xml, settings.xml).
cp "$packages"/xunit.runner.console/2.9.3/tools/net48/* tests/bin/Release/net48/
runner=tests/bin/Release/net48/xunit.console.exe
export MONO_IOMAP=all
# A fresh home: the program keeps its settings, log and work files under the user's folders.
export HOME=$(mktemp -d) && unset XDG_CONFIG_HOME XDG_DATA_HOME
# Mono reads its registry path once: the tests write theirs there, never in the machine's.
export MONO_REGISTRY_PATH="$HOME/registry"
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Release/net48/Tests.dll -noshadow -parallel none "$@" 2>&1 | tee /tmp/xunit-output.txt
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" /tmp/xunit-output.txt | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
[ "$failed" = "0" ] && [ -n "$total" ] && [ "$total" != "0" ]
