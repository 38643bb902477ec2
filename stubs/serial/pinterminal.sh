#!/bin/bash
# Stand-in for the payment terminal (pinautomaat) on the device side of a pty pair (ports.sh):
# for every amount line it reads, it answers one status line.
# Usage: pinterminal.sh <device side, e.g. ./COM5.dev> <status to answer, e.g. 0>
exec 3<>"$1"
while IFS= read -r amount <&3; do
    echo "bedrag ${amount%$'\r'} -> status $2" >&2
    echo "$2" >&3
done
