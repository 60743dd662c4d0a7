#!/usr/bin/env bash
# Run as root. Points this machine at the update server stand-in: makes a CA and a certificate for
# download.updates.example in certs/ beside this script, trusts the CA system-wide
# (update-ca-certificates also reaches Mono's store) and maps the name to 127.0.0.1 in /etc/hosts.
set -euo pipefail
name=download.updates.example
dir="$(cd "$(dirname "$0")" && pwd)/certs"
mkdir -p "$dir" && cd "$dir"
if [ ! -f server.pem ]; then
  # A name of its own for each CA, so that CAs made by other checkouts stay trusted beside it.
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Update Server Stand-in CA $(openssl rand -hex 4)" -keyout ca.key -out ca.pem
  openssl req -newkey rsa:2048 -nodes -subj "/CN=$name" -keyout server.key -out server.csr
  printf 'subjectAltName=DNS:%s\nextendedKeyUsage=serverAuth\n' "$name" > server.ext
  openssl x509 -req -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -days 825 -extfile server.ext -out server.pem
fi
cp ca.pem "/usr/local/share/ca-certificates/update-server-stand-in-$(openssl x509 -in ca.pem -noout -hash).crt"
update-ca-certificates
grep -q "[[:space:]]$name\$" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
