#!/bin/sh
# Starts BrineRex with its stand-ins on this machine: store server, PAX terminal, printer, then the app.
# The environment passes on to the app: DEVICE_SCREEN=1920x1200@1.5 ./start.sh starts the device as a POS tablet.
set -e
cd "$(dirname "$0")"
STORE=${STORE_PORT:-5080} STORE_IP=${STORE_IP:-127.0.10.1} PAX=${PAX_PORT:-10009} PRINTER=${PRINTER_IP:-127.0.0.1}
DATA=${XDG_CONFIG_HOME:-$HOME/.config}
mkdir -p "$DATA"
dotnet build BrineRex.sln -v q -nologo
dotnet run --no-build --project stubs/StoreServer -- --port "$STORE" --address "$STORE_IP" --data "$DATA/store.json" > "$DATA/storeserver.log" & S=$!
dotnet run --no-build --project stubs/Devices -- pax "$PAX" > "$DATA/pax.log" & P=$!
dotnet run --no-build --project stubs/Devices -- printer 9100 "$DATA" "$PRINTER" > "$DATA/printer.log" & R=$!
trap 'kill $S $P $R' EXIT INT TERM
echo "first run: type #1 $STORE_IP:$STORE;local;storeuser;storepass, type #2 <business name>, enter #1; then start again, pass code 1234" >&2
dotnet run --no-build --project stubs/AndroidHost
