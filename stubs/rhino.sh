#!/usr/bin/env bash
# Rhino karşılığını (stubs/Rhino) EltaVio eklentisiyle ve lisans sunucusu karşılığıyla (stubs/lisans_sunucusu.py) başlatır.
# Komutlar standart girdiden yazılır (EltaVio, bdaccount, bdsettings, bdhelp, bdstair …; Exit bitirir).
# Kullanım: stubs/rhino.sh [güncelleme paketleri klasörü]
set -e
kok=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$kok/src" -nologo -v q >/dev/null
dotnet build "$kok/stubs/Rhino" -nologo -v q >/dev/null
gecici=$(mktemp -d)
python3 "$kok/stubs/lisans_sunucusu.py" --klasor "$gecici" --paketler "${1:-$gecici}" >"$gecici/adres" &
sunucu=$!
trap 'kill $sunucu' EXIT
until [ -s "$gecici/adres" ]; do kill -0 $sunucu; sleep 0.2; done
cert-sync --quiet --user "$gecici/cert.pem"
ayar="${XDG_CONFIG_HOME:-$HOME/.config}/BOOL/EltaVio"
mkdir -p "$ayar"
cp "$gecici/adres" "$ayar/sunucu.txt"
echo "Lisans sunucusu karşılığı: $(cat "$gecici/adres")"
mono "$kok/stubs/Rhino/bin/Debug/net48/Rhino.exe" "$kok/src/bin/Debug/net48/EltaVio.rhp"
