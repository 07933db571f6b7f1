#!/usr/bin/env bash
# Starts the loyalty service stand-in (stubs/LoyaltyApi) and the phone stand-in (stubs/Phone) together;
# the phone reads a person's commands from standard input. Stopping the phone stops the service.
set -e
cd "$(dirname "$0")/.."
dotnet build DrareVia.sln -nologo -v q
export LOYALTY_URL="${LOYALTY_URL:-http://127.0.0.1:5080}"
export DORREVIO_API="${DORREVIO_API:-$LOYALTY_URL}"
# The service keeps its members and sessions beside the phone's storage, so the two start afresh together.
export LOYALTY_DATA="${LOYALTY_DATA:-${DEVICE_DATA:-${XDG_DATA_HOME:-$HOME/.local/share}/DrareVia.Phone}/loyalty.json}"
dotnet stubs/LoyaltyApi/bin/Debug/net10.0/LoyaltyApi.dll &
trap 'kill $! 2>/dev/null' EXIT
until curl -s -o /dev/null "$LOYALTY_URL"; do sleep 0.2; done
dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll
