#!/usr/bin/env bash
# Starts the stand-in (替身) for the cloud IoT platform: makes a self-signed certificate for
# localhost and *.iot-as-http2.cn-shanghai.localhost once, has Mono trust it, then runs server.js.
# API_PORT (OpenAPI, plain HTTP, default 8080) and TLS_PORT (HTTP/2, default 8443) set the ports.
set -e
here=$(cd "$(dirname "$0")" && pwd)
export CERT_DIR=${CERT_DIR:-$here/.cert}
if [ ! -f "$CERT_DIR/cert.pem" ]; then
    mkdir -p "$CERT_DIR"
    # a subject of its own: Mono's store files certificates by subject, another checkout's would clash
    openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/O=iot-platform $(date +%s%N)/CN=localhost" \
        -addext "subjectAltName=DNS:localhost,DNS:*.iot-as-http2.cn-shanghai.localhost" \
        -keyout "$CERT_DIR/key.pem" -out "$CERT_DIR/cert.pem" 2>/dev/null
fi
# cert-sync makes Mono's user store trust exactly this certificate
cert-sync --user "$CERT_DIR/cert.pem" >&2
exec node "$here/server.js"
