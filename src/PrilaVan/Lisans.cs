/*
 * Manages a per-product membership licence by keeping a device id, an encrypted session token and
 * a server-signed licence payload in a JSON file, and exposes the resulting login, plan and tier
 * state to the rest of the plugin. Kur should run first so product settings are in place, then
 * Baslat loads the file and, if a token is stored, refreshes the licence from the server in the
 * background. Binding a device posts a start request, opens the browser at the returned
 * verification address and polls until the site approves, then stores the token and licence. Every
 * licence accepted from disk or from the server passes Dogrula, which checks the RSA-SHA256
 * signature, product, device, expiry and plan. Listeners learn about changes through Degisti,
 * which Bildir raises on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rhino;
using Eto.Forms;
using Eto.Drawing;

namespace PrilaVan
{
    // Üyelik sistemi (tarayıcı onayıyla cihaz bağlama; sunucu: GET/POST /wp-json/prilavan/v1/...).
    // Hesap bilgisi (cihaz id'si + oturum anahtarı) %APPDATA%\BOOL\<klasör>\hesap.json'da,
    // sunucunun imzaladığı lisans doğrulanır (RSA-SHA256, gömülü açık anahtar).
    // Eklentiye özel değerler (ürün adı, anahtar, plan adları) UrunAyari üzerinden geliyor.
    public static class Lisans
    {
        // sunucu.txt yoksa kullanılan site.
        public const string VarsayilanSunucu = "https://uyelik.example";

    #region Hesap dosyası kalıcılığı

        /// <summary>
        /// Kur replaces this with a default instance instead of null, so A is never null; this
        /// matters because Klasor, Dogrula and PostAsync read its members without a null check.
        /// </summary>
        static UrunAyari A = new UrunAyari();               // Kur ile atanır
        /// <summary>
        /// Guards the lazy load of hesap and the swaps of token and licence fields; cevrimdisi,
        /// sonHata and the pending-code fields are assigned outside it.
        /// </summary>
        static readonly object Kilit = new object();
        /// <summary>
        /// In-memory account with the token already decrypted; it stays null until Oku runs.
        /// </summary>
        static Hesap hesap;
        /// <summary>
        /// Last licence payload that passed Dogrula; null means not signed in.
        /// </summary>
        static LisansYuk gecerli;
        /// <summary>
        /// Set when the last refresh got no answer or a non-200 answer, so DurumMetni shows the
        /// stored licence as an offline verification.
        /// </summary>
        static bool cevrimdisi;
        static string sonHata = "";
        /// <summary>
        /// User code and verification address of a running binding flow; the flow's finally block
        /// resets both to empty.
        /// </summary>
        static string bekleyenKod = "", bekleyenUrl = "";
        /// <summary>
        /// Non-null from the moment a binding flow starts until its task finishes; it blocks a
        /// second flow and is the handle BaglamayiIptal cancels.
        /// </summary>
        static CancellationTokenSource bagla;        // bağlama akışı
        internal static readonly HttpClient Http = YeniHttp();

        static HttpClient YeniHttp()
        {
            // OR-ing adds TLS 1.2 without disabling protocols already enabled; a runtime that
            // rejects the setting is ignored.
            try { ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; } catch { }
            // The 20-second timeout applies to each request separately, including each poll of the
            // binding loop.
            return new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        }

        /// <summary>
        /// Raised only through Bildir, so subscribers run on the Rhino UI thread.
        /// </summary>
        public static event Action Degisti;

        /// <summary>
        /// A null argument gives default settings instead of leaving A empty.
        /// </summary>
        public static void Kur(UrunAyari ayar)
        {
            A = ayar ?? new UrunAyari();
        }

        public static UrunAyari Ayar { get { return A; } }

        // Plan adı: UrunAyari'daki ad, yoksa verilen varsayılan (TR/EN).
        public static string PlanAdi(bool ucretli, string varsayilanTr, string varsayilanEn)
        {
            // English mode falls back from the English name to the Turkish name and then to the
            // English default; for example PlanUcretliEn empty and PlanUcretli "Pro" gives "Pro"
            // in both languages.
            string ad = A == null ? "" : (ucretli ? A.PlanUcretli : A.PlanUcretsiz);
            string adEn = A == null ? "" : (ucretli ? A.PlanUcretliEn : A.PlanUcretsizEn);
            if (Dil.En) return string.IsNullOrEmpty(adEn)
                ? (string.IsNullOrEmpty(ad) ? varsayilanEn : ad) : adEn;
            return string.IsNullOrEmpty(ad) ? varsayilanTr : ad;
        }

        // Özel plan adları verilmişse üye iğnelerinin bayrakları gizlenir.
        public static bool OzelPlanAdlari
        {
            get
            {
                // Both names must be non-empty; setting only one keeps the flags visible.
                return A != null && !string.IsNullOrEmpty(A.PlanUcretli)
                    && !string.IsNullOrEmpty(A.PlanUcretsiz);
            }
        }

        // Ücretli plan adı: önce seviyeye göre UcretliPlanAdi, boşsa PlanAdi.
        public static string EtkinUcretliAd(string varsayilanTr, string varsayilanEn)
        {
            // The delegate receives the licence's Seviye; an exception or an empty result falls
            // back to PlanAdi for the paid plan.
            var kademeli = A == null ? null : A.UcretliPlanAdi;
            if (kademeli != null)
            {
                try
                {
                    string r = kademeli(Seviye);
                    if (!string.IsNullOrEmpty(r)) return r;
                }
                catch { }
            }
            return PlanAdi(true, varsayilanTr, varsayilanEn);
        }

        /// <summary>
        /// Empty when no licence is held.
        /// </summary>
        public static string Seviye { get { return gecerli?.seviye ?? ""; } }

        // "boolean" / "bool" / "uye"
        public static string Kademe
        {
            get
            {
                // With checks off every feature tier is "boolean"; with checks on, anyone not
                // paying, including users who are not signed in, is "uye".
                if (!Zorunlu) return "boolean";
                if (!Ucretli) return "uye";
                // An explicit "bool" or "boolean" in the payload wins over the level text.
                string k = (gecerli?.kademe ?? "").Trim().ToLowerInvariant();
                if (k == "bool" || k == "boolean") return k;
                // Otherwise the leading run of letters and digits of the level decides: "Bool
                // Plus" yields "bool" and gives "bool", while "Boolean Yearly" yields "boolean"
                // and gives "boolean".
                string s = Seviye.Trim().ToLowerInvariant();
                int i = 0;
                while (i < s.Length && char.IsLetterOrDigit(s[i])) i++;
                return s.Substring(0, i) == "bool" ? "bool" : "boolean";
            }
        }

        public static bool KademeliAd
        {
            // True only when neither custom plan names nor a level-based name delegate are
            // configured.
            get { return A != null && !OzelPlanAdlari && A.UcretliPlanAdi == null; }
        }

        public static string KademeAd
        {
            get
            {
                // The server's display name is used only when its kademe matches the computed
                // tier; for example an empty kademe with level "Bool 1" gives tier "bool", ignores
                // kademe_ad and shows "Bool".
                string k = Kademe;
                if (k == "uye") return Dil.T("Üye", "Member");
                string ad = gecerli?.kademe_ad;
                if (Zorunlu && !string.IsNullOrEmpty(ad)
                    && (gecerli.kademe ?? "").ToLowerInvariant() == k) return ad;
                return k == "bool" ? "Bool" : "Boolean";
            }
        }

        internal static string BoolKlasoru =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BOOL");

        /// <summary>
        /// Product subfolder under the shared folder, named by A.Klasor or, when that is empty, by
        /// the product name.
        /// </summary>
        internal static string Klasor => Path.Combine(BoolKlasoru, string.IsNullOrEmpty(A.Klasor) ? A.Urun : A.Klasor);
        static string HesapYolu => Path.Combine(Klasor, "hesap.json");
        static long Simdi => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // sunucu.txt yoksa varsayılan; yalnız https adresi kabul edilir.
        public static string Sunucu
        {
            get
            {
                // The product folder's file is tried before the shared one; the first file holding
                // an https address wins, and files holding anything else are skipped.
                foreach (string dosya in new[] { Path.Combine(Klasor, "sunucu.txt"), Path.Combine(BoolKlasoru, "prilavan", "sunucu.txt") })
                {
                    try
                    {
                        if (!File.Exists(dosya)) continue;
                        // The trailing slash is removed so that Api and the page URLs do not end
                        // up with a double slash.
                        string s = File.ReadAllText(dosya).Trim().TrimEnd('/');
                        if (s.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) return s;
                    }
                    catch { }
                }
                return VarsayilanSunucu;
            }
        }

        /// <summary>
        /// Every server endpoint is built from the current Sunucu, so a changed sunucu.txt takes
        /// effect on the next call.
        /// </summary>
        static string Api(string yol) => Sunucu + "/wp-json/prilavan/v1/" + yol;

        /// <summary>
        /// All shown callers hold Kilit. An unreadable or corrupt file yields a fresh account, and
        /// a missing device id is generated here but is written to disk only by a later Yaz.
        /// </summary>
        static void Oku()
        {
            Hesap h = null;
            try
            {
                if (File.Exists(HesapYolu))
                    h = Hesap.Oku(Json.Coz(File.ReadAllText(HesapYolu)));
            }
            catch { h = null; }
            if (h == null) h = new Hesap();
            if (string.IsNullOrEmpty(h.cihaz_id)) h.cihaz_id = Guid.NewGuid().ToString();
            h.token = Coz(h.token);
            // hesap is assigned before Dogrula so the licence's device field is checked against
            // this file's device id.
            hesap = h;
            gecerli = Dogrula(h.veri, h.imza);
            // The error text is set only when a payload was stored but failed, not on a first run
            // with no licence.
            if (!string.IsNullOrEmpty(h.veri) && gecerli == null)
                sonHata = Dil.T("Saklı lisansın süresi dolmuş ya da geçersiz.", "The stored licence has expired or is invalid.");
        }

        /// <summary>
        /// A copy of the account is written with the token encrypted, while the in-memory token
        /// stays plain.
        /// </summary>
        static void Yaz()
        {
            try
            {
                Directory.CreateDirectory(Klasor);
                var h = new Hesap
                {
                    cihaz_id = hesap.cihaz_id,
                    token = Sifrele(hesap.token),
                    veri = hesap.veri,
                    imza = hesap.imza
                };
                // The file is written to a temporary name and then moved into place; the old file
                // is deleted first because File.Move does not overwrite.
                string gecici = HesapYolu + ".tmp";
                File.WriteAllText(gecici, Json.Yaz(h.Sozluk()));
                if (File.Exists(HesapYolu)) File.Delete(HesapYolu);
                File.Move(gecici, HesapYolu);
            }
            catch (Exception e)
            {
                // A failed save only prints to the command line, so the in-memory state can differ
                // from the disk until the next successful Yaz.
                RhinoApp.WriteLine(Dil.T("{0}: hesap bilgisi kaydedilemedi: {1}", "{0}: could not save account information: {1}"),
                    A.Ad, e.Message);
            }
        }

        // ProtectedData önce ayrı paketten, yoksa System.Security'den aranır.
        static Type DpTur(string ad) =>
            Type.GetType("System.Security.Cryptography." + ad + ", System.Security.Cryptography.ProtectedData")
            ?? Type.GetType("System.Security.Cryptography." + ad + ", System.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");

        /// <summary>
        /// Resolved by reflection on every use; null when neither assembly can be loaded.
        /// </summary>
        static Type DpTuru => DpTur("ProtectedData");
        static Type DpKapsam => DpTur("DataProtectionScope");

        // Oturum anahtarı yalnız aynı Windows kullanıcısı tarafından çözülebilir (CurrentUser).
        static string Sifrele(string s)
        {
            // Returns "dp:" plus base64 when data protection is available, otherwise the plain
            // token, which Coz later passes through unchanged because it lacks the prefix.
            if (string.IsNullOrEmpty(s)) return "";
            try
            {
                var t = DpTuru;
                if (t == null) return s;
                // Enum value 0 of DataProtectionScope is CurrentUser; no extra entropy is passed.
                byte[] b = (byte[])t.GetMethod("Protect", new[] { typeof(byte[]), typeof(byte[]), DpKapsam })
                    .Invoke(null, new object[] { Encoding.UTF8.GetBytes(s), null, Enum.ToObject(DpKapsam, 0) });
                return "dp:" + Convert.ToBase64String(b);
            }
            catch { return s; }
        }
        static string Coz(string s)
        {
            // Values without the "dp:" prefix are returned as they are, and null becomes empty.
            if (string.IsNullOrEmpty(s) || !s.StartsWith("dp:")) return s ?? "";
            try
            {
                // A failed decryption, for example under another Windows user, yields an empty
                // token, so Baslat skips the refresh and the user has to bind again.
                byte[] b = (byte[])DpTuru.GetMethod("Unprotect", new[] { typeof(byte[]), typeof(byte[]), DpKapsam })
                    .Invoke(null, new object[] { Convert.FromBase64String(s.Substring(3)), null, Enum.ToObject(DpKapsam, 0) });
                return Encoding.UTF8.GetString(b);
            }
            catch { return ""; }
        }

        /// <summary>
        /// Returns null instead of throwing on any failure, so callers treat every bad, foreign or
        /// expired payload as no licence.
        /// </summary>
        static LisansYuk Dogrula(string veri, string imza)
        {
            if (string.IsNullOrEmpty(veri) || string.IsNullOrEmpty(imza)
                || string.IsNullOrEmpty(A.AcikAnahtar)) return null;
            try
            {
                using (var rsa = RSA.Create())
                {
                    rsa.ImportParameters(Pem.AcikAnahtar(A.AcikAnahtar));
                    // The signature covers the ASCII bytes of the base64 text itself; only after
                    // it matches is that text decoded and parsed as JSON.
                    bool gecerli = rsa.VerifyData(Encoding.ASCII.GetBytes(veri),
                        Convert.FromBase64String(imza), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    if (!gecerli) return null;
                }
                var l = LisansYuk.Oku(Json.Coz(Encoding.UTF8.GetString(Convert.FromBase64String(veri))));
                if (l == null || l.v != 1) return null;
                if (!string.Equals(l.urun, A.Urun, StringComparison.OrdinalIgnoreCase)) return null;
                // The device check is skipped when no account is loaded yet.
                if (hesap != null && !string.Equals(l.cihaz, hesap.cihaz_id, StringComparison.OrdinalIgnoreCase)) return null;
                // Expiry is exclusive: with gecerlilik 1700000000 the payload is already rejected
                // when the clock reads exactly 1700000000.
                if (Simdi >= l.gecerlilik) return null;
                // Any plan value other than these two exact strings is rejected.
                if (l.plan != "ucretli" && l.plan != "ucretsiz") return null;
                return l;
            }
            catch { return null; }
        }

    #endregion

    #region Okuma arayüzü (eklentinin kullandığı)

        // Saklı hesabı okur; oturum anahtarı varsa lisansı arka planda yeniler.
        public static void Baslat()
        {
            // The refresh is started without awaiting it, so the stored licence is used until the
            // server answers; update-check failures are swallowed.
            lock (Kilit) { if (hesap == null) Oku(); }
            if (!string.IsNullOrEmpty(hesap.token)) _ = YenileAsync();
            try { Guncelleme.Baslat(); } catch { }
        }

        /// <summary>
        /// When false, every check below reports full access without an account.
        /// </summary>
        public static bool Zorunlu => A.Zorunlu;

        public static bool Giris
        {
            get
            {
                if (!Zorunlu) return true;
                lock (Kilit)
                {
                    if (hesap == null) Oku();
                    // A licence that expires while Rhino stays open is dropped here, even if no
                    // refresh has run.
                    if (gecerli != null && Simdi >= gecerli.gecerlilik) gecerli = null;
                    return gecerli != null;
                }
            }
        }

        public static bool Ucretli
        {
            get
            {
                // Existing comment applies; with checks on, being signed in is a precondition for
                // a paid plan.
                if (!Zorunlu) return true;          // lisans denetimi kapalı = tam sürüm
                if (!Giris) return false;
                var l = gecerli;
                // ucretli_bitis of zero or less means the paid plan has no end date of its own and
                // lasts as long as the licence.
                return l != null && l.plan == "ucretli" && (l.ucretli_bitis <= 0 || Simdi < l.ucretli_bitis);
            }
        }

        // ücretli plan geçti mi (yenilenmeyince) → 'ücretsiz' + üyelik satın alma ikilisi.
        internal static bool AbonelikBitti =>
            gecerli != null && gecerli.plan == "ucretli" && gecerli.ucretli_bitis > 0 && Simdi >= gecerli.ucretli_bitis;
        /// <summary>
        /// The disabled-checks branch returns a fixed payload that includes "gelistirici"; only the
        /// enforced branch includes "abonelik_bitti".
        /// </summary>
        public static string DurumJson()
        {
            if (!Zorunlu) return Json.Yaz(new Dictionary<string, object> {
                ["giris"] = true, ["plan"] = "ucretli", ["ad"] = Dil.T("Geliştirici kopyası", "Developer copy"),
                ["seviye"] = Dil.T("lisans denetimi kapalı", "licence check disabled"), ["gecerlilik"] = 0, ["ucretli_bitis"] = 0,
                ["cevrimdisi"] = false, ["bekleyen_kod"] = "", ["abonelik_url"] = "", ["gelistirici"] = true,
                ["kademe"] = "boolean", ["kademe_ad"] = "Boolean"
            });
            // Giris is read once so every field below uses the same signed-in answer.
            bool giris = Giris;
            return Json.Yaz(new Dictionary<string, object> {
                ["giris"] = giris,
                ["plan"] = giris ? (Ucretli ? "ucretli" : "ucretsiz") : null,
                ["ad"] = giris ? gecerli.ad : "",
                ["seviye"] = giris ? gecerli.seviye : "",
                ["gecerlilik"] = giris ? gecerli.gecerlilik : 0L,
                ["ucretli_bitis"] = giris ? gecerli.ucretli_bitis : 0L,
                ["abonelik_bitti"] = giris && AbonelikBitti,
                ["cevrimdisi"] = cevrimdisi,
                ["bekleyen_kod"] = bekleyenKod,
                ["abonelik_url"] = AbonelikUrl,
                ["kademe"] = Kademe,
                ["kademe_ad"] = KademeAd
            });
        }

        /// <summary>
        /// These page addresses follow Sunucu, so they move with the server set in sunucu.txt.
        /// </summary>
        public static string KayitUrl => Sunucu + "/kayit-formu/";
        public static string KosullarUrl => Sunucu + "/giris/?bp-auth=1&action=bpnoaccess#terms-modal";
        public static string GizlilikUrl => Sunucu + "/giris/?bp-auth=1&action=bpnoaccess#privacy-modal";

        // Cihaz kimliğinin ilk 8 karakteri.
        public static string CihazKisa
        {
            get
            {
                // Loads the account on demand so a device id exists; a 36-character GUID is
                // shortened to its first 8 characters.
                lock (Kilit) { if (hesap == null) Oku(); }
                string id = hesap?.cihaz_id ?? "";
                return id.Length <= 8 ? id : id.Substring(0, 8);
            }
        }

        /// <summary>
        /// Falls back to the server's membership page when the licence carries no subscription
        /// address.
        /// </summary>
        public static string AbonelikUrl =>
            string.IsNullOrEmpty(gecerli?.abonelik_url) ? Sunucu + "/uyelik/" : gecerli.abonelik_url;
        /// <summary>
        /// True only after the server has answered the start request, because bekleyenKod is set
        /// from that answer.
        /// </summary>
        public static bool OnayBekleniyor => bagla != null && !string.IsNullOrEmpty(bekleyenKod);

        /// <summary>
        /// Precedence is disabled checks, then a pending approval, then the not-signed-in text
        /// (last error first), and only then the plan line followed by a validity line.
        /// </summary>
        public static string DurumMetni()
        {
            if (!Zorunlu) return Dil.T("Lisans denetimi şu an kapalı: bütün özellikler açık, hesap bağlamak gerekmiyor.",
                "Licence checking is currently disabled: all features are available and no account connection is required.");
            if (OnayBekleniyor) return Dil.T("Tarayıcıda onay bekleniyor — kod: ", "Waiting for approval in the browser — code: ") + bekleyenKod;
            if (!Giris)
            {
                if (!string.IsNullOrEmpty(sonHata)) return sonHata;
                return string.Format(Dil.T("Bağlı değil. {0} için uyelik.example hesabınızı bağlayın ({1} yeterli).",
                    "Not connected. Connect your uyelik.example account to use {0} ({1} is enough)."),
                    A.Ad, PlanAdi(false, "ücretsiz üyelik", "a free membership"));
            }
            var l = gecerli;
            // A paid plan shows its name, the level in brackets and the paid end date; an expired
            // subscription shows the free plan with a renewal note.
            string plan = Ucretli ? EtkinUcretliAd("Ücretli üyelik", "Paid membership") + (string.IsNullOrEmpty(l.seviye) ? "" : " (" + l.seviye + ")")
                              + (l.ucretli_bitis > 0 ? string.Format(Dil.T(" · {0:dd.MM.yyyy} tarihine kadar", " · until {0:dd.MM.yyyy}"),
                                    DateTimeOffset.FromUnixTimeSeconds(l.ucretli_bitis).ToLocalTime()) : "")
                          : AbonelikBitti ? PlanAdi(false, "Ücretsiz üyelik", "Free membership") + Dil.T(" (aboneliğin süresi doldu — yenileyince bütün özellikler açılır)",
                                " (your subscription has expired — renew it to unlock all features)")
                          : PlanAdi(false, "Ücretsiz üyelik", "Free membership");
            string ilkSatir = (string.IsNullOrEmpty(l.ad) ? "" : l.ad + " · ") + plan;
            var gecerlilik = DateTimeOffset.FromUnixTimeSeconds(l.gecerlilik).ToLocalTime();
            // The second line shows date and time while offline but only the date after a
            // successful check.
            return ilkSatir + (cevrimdisi
                ? string.Format(Dil.T("\nÇevrimdışı: son doğrulama {0:dd.MM.yyyy HH:mm} tarihine kadar geçerli.",
                    "\nOffline: the last verification remains valid until {0:dd.MM.yyyy HH:mm}."), gecerlilik)
                : string.Format(Dil.T("\nDoğrulandı; {0:dd.MM.yyyy} tarihine kadar geçerli (her açılışta yenilenir).",
                    "\nVerified; valid until {0:dd.MM.yyyy} (renewed each time Rhino starts)."), gecerlilik));
        }

    #endregion

    #region Sunucu iletişimi

        /// <summary>
        /// Adds the product name to the caller's dictionary, so the argument is modified. A body
        /// that is empty, not JSON or not an object becomes an empty dictionary next to the status
        /// code, while network failures and cancellation surface as exceptions.
        /// </summary>
        internal static async Task<Tuple<int, Dictionary<string, object>>> PostAsync(
            string yol, Dictionary<string, object> govde, CancellationToken ct = default)
        {
            govde["urun"] = A.Urun;
            var icerik = new StringContent(Json.Yaz(govde), Encoding.UTF8, "application/json");
            using (var yanit = await Http.PostAsync(Api(yol), icerik, ct).ConfigureAwait(false))
            {
                string metin = await yanit.Content.ReadAsStringAsync().ConfigureAwait(false);
                Dictionary<string, object> e = null;
                try { e = Json.Coz(string.IsNullOrWhiteSpace(metin) ? "{}" : metin) as Dictionary<string, object>; }
                catch { }
                return Tuple.Create((int)yanit.StatusCode, e ?? new Dictionary<string, object>());
            }
        }

        /// <summary>
        /// Thin wrapper so response fields are read the same way throughout.
        /// </summary>
        private static string Al(Dictionary<string, object> e, string ad)
        {
            return Json.Str(e, ad);
        }
        /// <summary>
        /// Stores payload and signature only after they verify; it does not save the file, which is
        /// left to the caller's Yaz.
        /// </summary>
        static bool LisansiAl(object o)
        {
            var v = o as Dictionary<string, object>;
            if (v == null) return false;
            string veri = Al(v, "veri"), imza = Al(v, "imza");
            var l = Dogrula(veri, imza);
            if (l == null) { sonHata = Dil.T("Sunucudan gelen lisans doğrulanamadı.", "The licence received from the server could not be verified."); return false; }
            lock (Kilit) { hesap.veri = veri; hesap.imza = imza; gecerli = l; }
            sonHata = "";
            return true;
        }

        /// <summary>
        /// The "durum" field is checked before status codes, so "urun_yok" wins even on a 503, and
        /// "anahtar_yok" gives the server-not-ready text for any code.
        /// </summary>
        static string SunucuHatasi(int kod, Dictionary<string, object> g)
        {
            string durum = Al(g, "durum");
            if (durum == "urun_yok") return string.Format(Dil.T("Sunucuda '{0}' ürünü tanımlı değil (site yöneticisine bildirin).",
                "The product '{0}' is not registered on the server (please inform the site administrator)."), A.Urun);
            if (kod == 503 || durum == "anahtar_yok") return Dil.T("Lisans sunucusu hazır değil (site yöneticisine bildirin).",
                "The licence server is not ready (please inform the site administrator).");
            if (kod == 429) return Dil.T("Çok fazla deneme; biraz sonra yeniden deneyin.", "Too many attempts; please try again later.");
            if (kod == 404) return string.Format(Dil.T("Sitede lisans sunucusu bulunamadı ({0} üzerinde prilavan-lisans eklentisi kurulu ve etkin olmalı).",
                "No licence server found on the site (the prilavan-lisans plug-in must be installed and active on {0})."), Sunucu);
            return string.Format(Dil.T("Sunucu yanıtı beklenmedik ({0}).", "Unexpected server response ({0})."), kod);
        }

        // Saklı oturum anahtarıyla lisansı sunucudan yeniler.
        public static async Task YenileAsync()
        {
            if (hesap == null || string.IsNullOrEmpty(hesap.token)) return;
            try
            {
                var r = await PostAsync("lisans", new Dictionary<string, object>
                {
                    ["token"] = hesap.token,
                    ["cihaz_id"] = hesap.cihaz_id,
                    ["surum"] = A.Surum
                }).ConfigureAwait(false);
                int kod = r.Item1;
                var g = r.Item2;
                // Cleared first so any answer from the server ends a previous offline state.
                cevrimdisi = false;
                object l;
                // A 200 whose licence fails verification saves nothing and leaves the error set by
                // LisansiAl, without going offline.
                if (kod == 200 && g.TryGetValue("lisans", out l) && LisansiAl(l))
                {
                    Yaz();
                }
                else if (kod == 401)   // bu cihazın bağlantısı sitede kaldırılmış
                {
                    // Clearing the token means the next Baslat does not try to refresh.
                    lock (Kilit) { hesap.token = ""; hesap.veri = ""; hesap.imza = ""; gecerli = null; }
                    sonHata = Dil.T("Bu bilgisayarın bağlantısı sitede kaldırılmış. Yeniden bağlayın.",
                        "This computer's connection has been removed on the site. Please connect again.");
                    Yaz();
                }
                else if (kod != 200)
                {
                    cevrimdisi = true;   // sunucu sorunu → saklı lisansla çevrimdışı doğrulama
                    sonHata = SunucuHatasi(kod, g);
                }
            }
            catch (Exception)
            {
                cevrimdisi = true;
            }
            Bildir();
        }

        // Tarayıcı onaylı cihaz bağlama akışını arka planda başlatır.
        public static void BaglamayiBaslat()
        {
            // A second request while a flow runs only reopens the browser; before the server has
            // answered the address is still empty and TarayiciAc does nothing.
            if (bagla != null) { TarayiciAc(bekleyenUrl); return; }
            // The account is loaded so a device id exists to send.
            lock (Kilit) { if (hesap == null) Oku(); }
            bagla = new CancellationTokenSource();
            sonHata = "";
            var ct = bagla.Token;
            Task.Run(async () =>
            {
                try
                {
                    // Device label shown on the site, built from the machine name and Rhino
                    // version.
                    string cihazAdi = Environment.MachineName + " · Rhino " + RhinoApp.ExeVersion;
                    var r = await PostAsync("cihaz/baslat", new Dictionary<string, object>
                    {
                        ["cihaz_id"] = hesap.cihaz_id,
                        ["cihaz_adi"] = cihazAdi,
                        ["surum"] = A.Surum
                    }, ct).ConfigureAwait(false);
                    int kod = r.Item1;
                    var g = r.Item2;
                    if (kod != 200)
                    {
                        sonHata = Dil.T("Bağlantı başlatılamadı: ", "Could not start the connection: ") + SunucuHatasi(kod, g);
                        return;
                    }
                    string cihazKodu = Al(g, "cihaz_kodu");
                    bekleyenKod = Al(g, "kullanici_kodu");          // kullanıcıya gösterilir
                    bekleyenUrl = Al(g, "dogrulama_url");
                    // Polling interval has a floor of 2 seconds and defaults to 5; a server value
                    // of 1 becomes 2. The flow's lifetime defaults to 900 seconds.
                    int aralik = g.ContainsKey("aralik") ? (int)Math.Max(2, Json.Long(g, "aralik")) : 5;
                    int sure = g.ContainsKey("sure") ? (int)Json.Long(g, "sure") : 900;
                    // Bildir is called before the browser opens so the window can show the user
                    // code.
                    Bildir();
                    TarayiciAc(bekleyenUrl);
                    var bitis = DateTime.UtcNow.AddSeconds(sure);
                    // Each pass waits first and then polls, so the first poll comes one interval
                    // after the browser opens.
                    while (DateTime.UtcNow < bitis && !ct.IsCancellationRequested)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(aralik), ct).ConfigureAwait(false);
                        var t = await PostAsync("cihaz/token", new Dictionary<string, object>
                        {
                            ["cihaz_kodu"] = cihazKodu
                        }, ct).ConfigureAwait(false);
                        kod = t.Item1;
                        var c = t.Item2;
                        string durum = Al(c, "durum");
                        if (kod == 200 && durum == "tamam")
                        {
                            // The token is kept and saved even if the accompanying licence fails
                            // verification, so a later refresh can still fetch one.
                            lock (Kilit) { hesap.token = Al(c, "token"); }
                            object l;
                            if (c.TryGetValue("lisans", out l)) LisansiAl(l);
                            cevrimdisi = false;
                            Yaz();
                            return;
                        }
                        // Declined, expired or unknown-code answers end the flow at once with
                        // their own message; any other status keeps polling.
                        if (durum == "reddedildi") { sonHata = Dil.T("Bağlantı sitede reddedildi.", "The connection was declined on the site."); return; }
                        if (durum == "suresi_doldu" || durum == "gecersiz") { sonHata = Dil.T("Bağlantı kodunun süresi doldu; yeniden deneyin.", "The connection code has expired; please try again."); return; }
                        if (durum == "urun_yok") { sonHata = SunucuHatasi(kod, c); return; }
                        // onay_bekleniyor / cok_fazla_deneme(429) → beklemeye devam et
                    }
                    // Reached when the lifetime runs out without approval; a cancelled flow leaves
                    // no error.
                    if (!ct.IsCancellationRequested) sonHata = Dil.T("Bağlantı onaylanmadı (süre doldu); yeniden deneyin.", "The connection was not approved in time; please try again.");
                }
                catch (TaskCanceledException) when (ct.IsCancellationRequested) { /* kullanıcı iptal etti */ }
                catch (Exception) { sonHata = Dil.T("Siteye ulaşılamadı. İnternet bağlantınızı kontrol edin.", "Could not reach the site. Please check your internet connection."); cevrimdisi = true; }
                finally
                {
                    // Clearing bagla here lets a new flow start, whatever way this one ended.
                    bagla = null;
                    bekleyenKod = ""; bekleyenUrl = "";
                    Bildir();
                }
            });
        }
        /// <summary>
        /// Cancels the pending delay or request; the flow's finally block then resets the pending
        /// state.
        /// </summary>
        public static void BaglamayiIptal() { try { bagla?.Cancel(); } catch { } }

    #endregion

    #region Hesap işlemleri

        public static void CikisYap()
        {
            // The token is captured before it is cleared so the server can still be told about the
            // sign-out.
            string tok = hesap?.token;
            lock (Kilit)
            {
                if (hesap != null)
                {
                    hesap.token = ""; hesap.veri = ""; hesap.imza = "";
                    // cihaz_id KALIR — bu kurulum aynı cihazdan yeniden bağlanabilir.
                }
                gecerli = null;
            }
            // Local state is cleared and saved first; the server call runs afterwards without
            // being awaited, and its failures are ignored.
            sonHata = "";
            Yaz();
            if (!string.IsNullOrEmpty(tok))
                Task.Run(async () =>
                {
                    try { await PostAsync("cikis", new Dictionary<string, object> { ["token"] = tok }).ConfigureAwait(false); }
                    catch { /* yerel çıkış yine de geçerli */ }
                });
            Bildir();
        }

        public static void TarayiciAc(string url)
        {
            if (string.IsNullOrEmpty(url)) return;
            // UseShellExecute is needed so the address opens in the default browser instead of
            // being run as a program.
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch (Exception ex)
            {
                // On failure the address is printed so the user can open it by hand.
                RhinoApp.WriteLine(Dil.T("{0}: tarayıcı açılamadı ({1}). Adres: {2}", "{0}: could not open the browser ({1}). Address: {2}"),
                    A.Ad, ex.Message, url);
            }
        }

        /// <summary>
        /// Marshals the event onto the UI thread; exceptions from subscribers are swallowed so they
        /// cannot break the caller's flow.
        /// </summary>
        internal static void Bildir()
        {
            try
            {
                RhinoApp.InvokeOnUiThread((Action)(() =>
                {
                    try { Degisti?.Invoke(); } catch { }
                }));
            }
            catch { /* CLI oturumunda UI yok */ }
        }

        /// <summary>
        /// Opens the account window.
        /// </summary>
        public static void HesapPenceresi() => HesapFormu.Goster();

    #endregion

    #region Veri sınıfları

        /// <summary>
        /// Persisted account record; on disk the token has the "dp:" encrypted form, in memory it
        /// is plain.
        /// </summary>
        private class Hesap
        {
            public string cihaz_id = "";
            public string token = "";
            public string veri = "";
            public string imza = "";

            /// <summary>
            /// A value that is not a JSON object gives null, and Lisans.Oku then starts a fresh
            /// account.
            /// </summary>
            public static Hesap Oku(object o)
            {
                var d = o as Dictionary<string, object>;
                if (d == null) return null;
                return new Hesap
                {
                    cihaz_id = Json.Str(d, "cihaz_id"),
                    token = Json.Str(d, "token"),
                    veri = Json.Str(d, "veri"),
                    imza = Json.Str(d, "imza")
                };
            }

            /// <summary>
            /// Writes the same four keys Oku reads, so a saved file loads back into the same
            /// fields.
            /// </summary>
            public Dictionary<string, object> Sozluk()
            {
                return new Dictionary<string, object>
                {
                    ["cihaz_id"] = cihaz_id,
                    ["token"] = token,
                    ["veri"] = veri,
                    ["imza"] = imza
                };
            }
        }

        /// <summary>
        /// Decoded licence payload; gecerlilik and ucretli_bitis are Unix seconds compared with
        /// Simdi, and v must be 1 to be accepted.
        /// </summary>
        private class LisansYuk
        {
            public long v;
            public long kullanici;
            public long verildi;
            public long gecerlilik;
            public long ucretli_bitis;
            public string urun = "";
            public string ad = "";
            public string plan = "";
            public string seviye = "";
            public string cihaz = "";
            public string abonelik_url = "";
            public string kademe = "";
            public string kademe_ad = "";

            /// <summary>
            /// A value that is not a JSON object gives null, which Dogrula treats as an invalid
            /// licence.
            /// </summary>
            public static LisansYuk Oku(object o)
            {
                var d = o as Dictionary<string, object>;
                if (d == null) return null;
                return new LisansYuk
                {
                    v = Json.Long(d, "v"),
                    urun = Json.Str(d, "urun"),
                    kullanici = Json.Long(d, "kullanici"),
                    ad = Json.Str(d, "ad"),
                    plan = Json.Str(d, "plan"),
                    seviye = Json.Str(d, "seviye"),
                    cihaz = Json.Str(d, "cihaz"),
                    verildi = Json.Long(d, "verildi"),
                    gecerlilik = Json.Long(d, "gecerlilik"),
                    ucretli_bitis = Json.Long(d, "ucretli_bitis"),
                    abonelik_url = Json.Str(d, "abonelik_url"),
                    kademe = Json.Str(d, "kademe"),
                    kademe_ad = Json.Str(d, "kademe_ad")
                };
            }
        }

    #endregion
    }
}
