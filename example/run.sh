#!/usr/bin/env bash
# Starts the example site: fastcgi-mono-server4 on a loopback port behind nginx on 127.0.0.1:8080.
# Ctrl-C stops both.
set -euo pipefail
site=$(cd "$(dirname "$0")" && pwd)

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
command -v nginx >/dev/null || missing+=(nginx-light)
if [ ${#missing[@]} -gt 0 ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

dotnet build "$site/../src/ActivityTrackingLog.csproj" -c Release -o "$site/bin"

tmp=$(mktemp -d)
mkdir -p "$tmp/temp"
fastcgi=127.0.0.1:9123
sed -e "s|@SITE@|$site|" -e "s|@FASTCGI@|$fastcgi|" "$site/nginx.conf" > "$tmp/nginx.conf"

pids=()
stop() {
	kill "${pids[@]}" 2>/dev/null || true
	wait 2>/dev/null || true
	rm -rf "$tmp"
}
trap stop EXIT
trap 'exit 0' INT TERM

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:${fastcgi%:*}:${fastcgi#*:} /printlog=false &
pids+=($!)
nginx -p "$tmp" -c "$tmp/nginx.conf" &
pids+=($!)

echo "Site:     http://127.0.0.1:8080/Default.aspx"
echo "Reports:  http://127.0.0.1:8080/report.axd?report=List&cols=TimeUtc,ActivityType,Category,Activity,Sequence"
echo "API:      http://127.0.0.1:8080/api.axd?view=Data&cols=TimeUtc,ActivityType,Activity"
echo "Press Ctrl-C to stop."
wait
