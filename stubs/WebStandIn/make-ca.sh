#!/bin/sh
# Stand-in test CA for the web stand-in (stubs/WebStandIn): not a real certificate authority.
# make-ca.sh          makes the local test CA once (openssl) and makes Mono trust it (cert-sync --user)
# make-ca.sh HOST     also makes HOST's certificate signed by that CA, as $dir/hosts/HOST.pfx (empty password),
#                     and prints that file's path
# The CA lives in $WEBSTANDIN_CA_DIR (default ~/.local/share/webstandin-ca); the stand-in calls this script
# for each host asked for by CONNECT. .ci/run and the README's start steps call it before a run.
set -e
dir="${WEBSTANDIN_CA_DIR:-$HOME/.local/share/webstandin-ca}"
mkdir -p "$dir/hosts"
if [ ! -s "$dir/ca.crt" ] || [ ! -s "$dir/ca.key" ]; then
  # A name of its own for each CA made: Mono's store files a certificate under its name's hash, so a
  # CA made again under the same name would be dropped along with the old one by cert-sync.
  openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -subj "/CN=WebStandIn Test CA $(openssl rand -hex 4)" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
    -keyout "$dir/ca.key" -out "$dir/ca.crt" 2>/dev/null
  rm -f "$dir/trusted" "$dir"/hosts/*
fi
if [ ! -e "$dir/trusted" ]; then
  # cert-sync replaces the store's content with the bundle: the system roots go with the test CA.
  bundle="$dir/bundle.crt"
  cat /etc/ssl/certs/ca-certificates.crt "$dir/ca.crt" > "$bundle" 2>/dev/null || cp "$dir/ca.crt" "$bundle"
  cert-sync --quiet --user "$bundle" >/dev/null
  touch "$dir/trusted"
fi
[ -n "$1" ] || exit 0
host="$1"
case "$host" in *[!A-Za-z0-9.-]*) echo "bad host name: $host" >&2; exit 2;; esac
out="$dir/hosts/$host.pfx"
[ -s "$out" ] && { echo "$out"; exit 0; }
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
if expr "$host" : '[0-9.]*$' >/dev/null; then san="IP:$host"; else san="DNS:$host"; fi
printf "subjectAltName=%s\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n" "$san" > "$tmp/ext"
openssl req -newkey rsa:2048 -nodes -sha256 -subj "/CN=$host" -keyout "$tmp/key" -out "$tmp/csr" 2>/dev/null
openssl x509 -req -in "$tmp/csr" -CA "$dir/ca.crt" -CAkey "$dir/ca.key" -set_serial "0x$(openssl rand -hex 8)" -days 825 -sha256 \
  -extfile "$tmp/ext" -out "$tmp/crt" 2>/dev/null
openssl pkcs12 -export -inkey "$tmp/key" -in "$tmp/crt" -certfile "$dir/ca.crt" -passout pass: \
  -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out "$tmp/pfx"
mv "$tmp/pfx" "$out"
echo "$out"
