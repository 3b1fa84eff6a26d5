#!/usr/bin/env bash
# Waits up to a minute for something to listen on 127.0.0.1:<port>.
for i in $(seq 120); do
  (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null && exit 0
  sleep 0.5
done
echo "nothing listens on port $1" >&2
exit 1
