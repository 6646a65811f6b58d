#!/bin/bash
# Builds PortSettings and runs it under Mono against a registry kept in a fresh temporary folder.
cd "$(dirname "$0")/.." && dotnet build -v q src/PortSettings || exit 1
exe=$PWD/src/PortSettings/bin/Debug/net48/PortSettings.exe
cd "$(mktemp -d)" && export MONO_REGISTRY_PATH=$PWD/reg
passed=0 failed=0
check() { if [ $? -eq 0 ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }

out=$(mono "$exe"); [[ $out == Fehler:* ]]; check "no FTDIBUS key: error reported"

ftdibus=$MONO_REGISTRY_PATH/LocalMachine/system/currentcontrolset/enum/ftdibus
mkdir -p "$ftdibus/vid_0403+pid_6010+c3"; out=$(mono "$exe")
[ "$(grep -c Fehler: <<<"$out") $(grep -c Fehler: *Portsettungs.txt)" = "1 2" ]; check "device without 0000: error reported once"
for key in vid_0403+pid_6001+a1 vid_0403+pid_6015+b2 other; do mkdir -p "$ftdibus/$key/0000/device parameters"; done
printf '<values>\n<value name="LatencyTimer"\ntype="int">16</value>\n</values>\n' > "$ftdibus/vid_0403+pid_6015+b2/0000/device parameters/values.xml"
out=$(mono "$exe")
[[ $out == *"Gefunde Einträge: 4"* ]]; check "reports 4 entries"
for key in vid_0403+pid_6001+a1 vid_0403+pid_6015+b2; do
  tr -d '\n' < "$ftdibus/$key/0000/device parameters/values.xml" | grep -q 'name="LatencyTimer"type="int">1<'; check "$key: LatencyTimer 1"
  grep -q "Bearbeite Einttaf: $key" *Portsettungs.txt; check "$key: logged"
done
[ ! -e "$ftdibus/other/0000/device parameters/values.xml" ]; check "entry without + gets no value"

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
