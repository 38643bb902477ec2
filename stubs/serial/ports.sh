#!/bin/bash
# Stand-in for the serial ports (card readers, turnstiles, payment terminal) named in a settings.xml:
# one socat pty pair per <Comport> (Readers/Reader, Tourniquets/Tourniquet, Pin).
# Mono's SerialPort opens its PortName as a path, so "COM3" is ./COM3 in the program's working directory.
# Program side: <dir>/<port> (an absolute port path is used as it is); device side: <that>.dev, for a
# test or a person to write card codes to / read pulses from. Mono needs LD_PRELOAD=libptyserial.so (Makefile).
# Usage: ports.sh <settings.xml> [dir, default: .]   The socat pids go to <dir>/ports.pids.
set -e
settings=$1
dir=${2:-.}
mkdir -p "$dir"
for port in $(grep -o '<Comport>[^<]*</Comport>' "$settings" | sed 's/<[^>]*>//g' | sort -u); do
    case $port in
        /*) link=$port ;;
        *) link=$dir/$port ;;
    esac
    socat pty,rawer,echo=0,link="$link" pty,rawer,echo=0,link="$link.dev" &
    echo $! >> "$dir/ports.pids"
    for i in $(seq 50); do [ -e "$link.dev" ] && [ -e "$link" ] && break; sleep 0.1; done
    echo "$port: $link <-> $link.dev"
done
