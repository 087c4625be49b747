#!/usr/bin/env python3
# Sitenin lisans API'sinin (prilavan) yerine geçen karşılık (stand-in): lisansı HER ZAMAN reddeder.
# Yalnız 127.0.0.1 üzerinde HTTPS sunar; kendinden imzalı sertifikayı açılışta openssl ile üretir.
# Güncelleme paketlerini --paketler klasöründen (<urun>-<sürüm>.rhi [+ .rhi.txt notlar]) verir.
# Açılışta tek satır yazar: https://localhost:PORT
import argparse
import hashlib
import json
import os
import re
import secrets
import ssl
import subprocess
import tempfile
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit

API = "/wp-json/prilavan/v1/"


def sertifika(klasor):
    os.makedirs(klasor, exist_ok=True)
    cert, key = os.path.join(klasor, "cert.pem"), os.path.join(klasor, "key.pem")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-sha256", "-days", "30",
                    "-keyout", key, "-out", cert, "-subj", "/O=prilavan %s/CN=localhost" % secrets.token_hex(4),  # her açılışta ayrı özne: Mono'nun deposunda eskisiyle karışmasın
                    "-addext", "subjectAltName=DNS:localhost,IP:127.0.0.1",
                    "-addext", "basicConstraints=critical,CA:TRUE"],
                   check=True, stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)
    return cert, key


def surum_anahtari(s, uzunluk=8):
    a = [int(p) for p in s.split(".")]     # sayısal karşılaştırma; eksik parça = 0
    return a + [0] * (uzunluk - len(a))


class Isleyici(BaseHTTPRequestHandler):
    server_version = "prilavan-stand-in"
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):  # istek satırları yazılmaz
        pass

    def gonder(self, kod, govde, tur="application/json; charset=utf-8"):
        if not isinstance(govde, bytes):
            govde = json.dumps(govde).encode("utf-8")
        self.send_response(kod)
        self.send_header("Content-Type", tur)
        self.send_header("Content-Length", str(len(govde)))
        self.end_headers()
        self.wfile.write(govde)

    def do_POST(self):
        yol = urlsplit(self.path).path
        n = int(self.headers.get("Content-Length") or 0)
        ham = self.rfile.read(n) if n > 0 else b""
        try:
            g = json.loads(ham.decode("utf-8") or "{}")
            if not isinstance(g, dict):
                g = {}
        except ValueError:
            g = {}
        if not yol.startswith(API):
            return self.gonder(404, {"durum": "yok"})
        islem = yol[len(API):].strip("/")
        s = self.server
        if islem == "cihaz/baslat":
            kod = secrets.token_hex(16)
            kullanici = "%s-%04d" % ("".join(secrets.choice("ABCDEFGHJKLMNPQRSTUVWXYZ") for _ in range(4)),
                                     secrets.randbelow(10000))
            with s.kilit:
                s.cihazlar.add(kod)
            return self.gonder(200, {"cihaz_kodu": kod, "kullanici_kodu": kullanici,
                                     "dogrulama_url": s.adres + "/onay/?kod=" + kullanici, "aralik": 2, "sure": 60})
        if islem == "cihaz/token":
            with s.kilit:
                bilinen = str(g.get("cihaz_kodu", "")) in s.cihazlar
            return self.gonder(200, {"durum": "reddedildi" if bilinen else "gecersiz"})
        if islem == "lisans":
            return self.gonder(401, {"durum": "gecersiz_token"})
        if islem == "cikis":
            return self.gonder(200, {})
        if islem == "guncelleme":
            p = self.en_yeni(str(g.get("urun", "")))
            if p is None:
                return self.gonder(404, {"durum": "paket_yok"})
            return self.gonder(200, p)
        return self.gonder(404, {"durum": "yok"})

    def en_yeni(self, urun):
        klasor = self.server.paketler
        if not urun or not klasor or not os.path.isdir(klasor):
            return None
        desen = re.compile(re.escape(urun) + r"-(\d+(?:\.\d+)*)\.rhi$", re.IGNORECASE)
        adaylar = []
        for ad in os.listdir(klasor):
            m = desen.match(ad)
            if m and os.path.isfile(os.path.join(klasor, ad)):
                adaylar.append((surum_anahtari(m.group(1)), m.group(1), ad))
        if not adaylar:
            return None
        _, surum, ad = max(adaylar)
        dosya = os.path.join(klasor, ad)
        with open(dosya, "rb") as f:
            ozet = hashlib.sha256(f.read()).hexdigest()
        notlar = ""
        if os.path.isfile(dosya + ".txt"):
            with open(dosya + ".txt", encoding="utf-8", errors="replace") as f:
                notlar = f.read()
        return {"surum": surum, "tarih": int(os.path.getmtime(dosya)), "notlar": notlar,
                "url": self.server.adres + "/paket/" + ad, "sha256": ozet}

    def do_GET(self):
        yol = urlsplit(self.path).path
        if yol.startswith("/paket/"):
            ad = unquote(yol[len("/paket/"):])
            klasor = self.server.paketler
            if not klasor or ad != os.path.basename(ad) or not os.path.isfile(os.path.join(klasor, ad)):
                return self.gonder(404, {"durum": "yok"})
            with open(os.path.join(klasor, ad), "rb") as f:
                return self.gonder(200, f.read(), "application/octet-stream")
        if yol == "/onay" or yol.startswith("/onay/"):
            metin = ("<!doctype html><meta charset=utf-8><title>prilavan stand-in</title>"
                     "<h1>prilavan stand-in</h1><p>Bu, lisans sunucusunun yerine geçen karşılıktır; "
                     "bağlantıyı reddeder. / This is the licence server stand-in; it declines the connection.</p>")
            return self.gonder(200, metin.encode("utf-8"), "text/html; charset=utf-8")
        return self.gonder(404, {"durum": "yok"})


class Sunucu(ThreadingHTTPServer):
    daemon_threads = True

    def handle_error(self, request, client_address):  # TLS el sıkışma hataları vb. sessiz
        pass


def main():
    ap = argparse.ArgumentParser(description="prilavan lisans API karşılığı (her zaman reddeder), yalnız HTTPS, 127.0.0.1")
    ap.add_argument("--port", type=int, default=0, help="0 = boş herhangi bir port")
    ap.add_argument("--klasor", default="", help="cert.pem / key.pem klasörü (yoksa geçici klasör)")
    ap.add_argument("--paketler", default="", help="güncelleme paketleri klasörü (<urun>-<sürüm>.rhi)")
    a = ap.parse_args()

    klasor = a.klasor or tempfile.mkdtemp(prefix="prilavan-")
    cert, key = sertifika(klasor)
    sunucu = Sunucu(("127.0.0.1", a.port), Isleyici)
    bag = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    bag.load_cert_chain(cert, key)
    # el sıkışma kabul döngüsünde değil, isteğin kendi iş parçacığında olsun
    sunucu.socket = bag.wrap_socket(sunucu.socket, server_side=True, do_handshake_on_connect=False)
    sunucu.adres = "https://localhost:%d" % sunucu.server_address[1]
    sunucu.paketler = os.path.abspath(a.paketler) if a.paketler else ""
    sunucu.cihazlar = set()
    sunucu.kilit = threading.Lock()
    print(sunucu.adres, flush=True)
    try:
        sunucu.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        sunucu.server_close()


if __name__ == "__main__":
    main()
