#!/usr/bin/env bash
# test.sh: builds check_files_new once, then runs it as Icinga does, on folders made in a temporary
# directory, and checks its status line and exit code. Last line: 'N passed, N failed'.
set -u
cd "$(dirname "$0")"
project=src/icinga/check_files/check_files_new/check_files_new
dotnet build "$project" -c Release -nologo -v q || exit 1
program=$project/bin/Release/net10.0/check_files_new
passed=0
failed=0

# check NAME EXIT PATTERN ARGS...: the program's output must match PATTERN and its exit code be EXIT
check()
{
    local name=$1 code=$2 pattern=$3 out rc
    shift 3
    out=$("$program" "$@")
    rc=$?
    if [ "$rc" = "$code" ] && [[ $out == $pattern ]]; then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAIL $name: exit $rc, output: $out"
    fi
}

dir=$(mktemp -d)
trap 'rm -rf "$dir"' EXIT
mkdir "$dir/two" "$dir/three"
touch "$dir/two/a.log" "$dir/two/b.log" "$dir/two/c.txt" "$dir/three/1.log" "$dir/three/2.log" "$dir/three/3.log"
touch -d '2 days ago' "$dir/two/old.log"
touch -a -d '+1 hour' "$dir/two/a.log"
usage=$'need aargument, format: path filter warn crit\nexp: C:/runpos/log runpos*.log 3 4'

check ok 0 'OK: 2 files (a.log: *)' "$dir/two" '*.log' 3 4
check warning 1 'WARNING: 2 files (a.log: *)' "$dir/two" '*.log' 2 4
check critical 2 'CRITICAL: 2 files (a.log: *)' "$dir/two" '*.log' 1 2
check defaults 1 'WARNING: 3 files (*)' "$dir/three" '*.log'
check no-files 3 'UNKNOWN: No files found' "$dir/two" 'old*'
check missing-folder 3 $'?*\nUNKNOWN: exception in application' "$dir/none" '*.log'
check usage 3 "$usage"
check usage-no-filter 3 $'?*\n=========\n'"$usage" "$dir/two"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
