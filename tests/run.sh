#!/bin/bash
# Builds the program, serves stubs/ as the download server on loopback and runs each case in a new empty folder.
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/src/WELRALIX-Solroza" -nologo -v q || exit 1
exe=$root/src/WELRALIX-Solroza/bin/Debug/net48/WELRALIX-Solroza.exe
port=18051
python3 -m http.server $port --bind 127.0.0.1 --directory "$root/stubs" >/dev/null 2>&1 &
server=$!
cases=$(mktemp -d)
trap 'kill $server; rm -rf "$cases"' EXIT
for i in $(seq 50); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
passed=0 failed=0
check() { if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }
run() # check URL, then the program's arguments; runs in a new empty folder $dir, sets $rc
{
    dir=$(mktemp -d -p "$cases")
    (cd "$dir" && MONO_IOMAP=all SOLROZA_BASE_URL=http://127.0.0.1:$port/nl/ SOLROZA_CHECK_URL=$1 mono "$exe" "${@:2}" 2>/dev/null)
    rc=$?
}
online=http://127.0.0.1:$port/
run $online sample.udp 2026 51
check "good download" 'cmp -s "$dir/Udp/sample.udp" "$root/stubs/nl/2026/51/sample.udp"'
run $online sample.udp 2O26 51
bad_year=$dir
run $online sample.txt 2026 51
check "bad arguments make no Udp folder" '[ ! -e "$bad_year/Udp" ] && [ ! -e "$dir/Udp" ]'
run http://127.0.0.1:9/ sample.udp 2026 51
check "offline downloads nothing and ends with 0" '[ $rc = 0 ] && [ -z "$(ls -A "$dir/Udp")" ]'
run $online missing.udp 2026 51
check "missing file ends non-zero and leaves no file" '[ $rc != 0 ] && [ -z "$(ls -A "$dir/Udp")" ]'
echo "$passed passed, $failed failed"
[ $failed = 0 ]
