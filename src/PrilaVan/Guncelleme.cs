/*
 * Asks the licence server for the product's newest package. For a .rhi install with automatic
 * updates switched on, it downloads the package, checks its SHA-256 against the server's value and
 * hands it to the shell. DenetleAsync and KurAsync share the mesgul flag, so only one of them runs
 * at a time. Both report progress through Durum, which stores a text-building delegate and calls
 * Lisans.Bildir. Yeni holds the package last found newer than A.Surum, and that is what KurAsync
 * installs; KurulumTuru decides from the plug-in folder whether installing is allowed at all.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Rhino;

namespace PrilaVan
{
    // Güncellemeler: sunucudan ürünün en yeni paketini sorar (POST guncelleme); .rhi kurulumunda
    // paketi %APPDATA%\BOOL\<klasör>\guncelleme'ye indirir, SHA-256'sını denetler ve Rhino'nun
    // kurucusuyla açar. Paket Yöneticisi kurulumu ve geliştirici kopyası yalnız bildirir.
    public static class Guncelleme
    {
        public class Paket
        {
            public string surum = "", notlar = "", url = "", sha256 = "";
            public long tarih;
        }

        /// <summary>
        /// basladi makes Baslat start the check only once; mesgul is 1 while a check or download
        /// runs. Both are changed only through Interlocked.Exchange.
        /// </summary>
        static int basladi, mesgul;
        /// <summary>
        /// A delegate rather than a string, so the status text is built anew on every read, in the
        /// language chosen at that moment; volatile because background tasks replace it.
        /// </summary>
        static volatile Func<string> durum = () => "";

        public static Paket Yeni { get; private set; }
        public static bool Calisiyor => mesgul != 0;
        public static string DurumMetni() { try { return durum() ?? ""; } catch { return ""; } }

        static UrunAyari A => Lisans.Ayar;

        static void Durum(Func<string> f)
        {
            durum = f;
            Lisans.Bildir();
        }

        // Eklenti açılışında bir kez, arka planda.
        public static void Baslat()
        {
            // When updates are off, basladi stays 0, so a later call can still start the check.
            if (!A.GuncellemeAcik || Interlocked.Exchange(ref basladi, 1) != 0) return;
            Task.Run(() => DenetleAsync(true, false));
        }

        // "paket": Paket Yöneticisi (klasörde manifest.yml), "rhi": .rhi kurulumu (üstte Plug-ins klasörü), "": geliştirici kopyası.
        public static string KurulumTuru
        {
            get
            {
                try
                {
                    // Trailing separators are trimmed so DirectoryInfo.Parent starts from the
                    // plug-in folder itself; manifest.yml wins over a Plug-ins ancestor. For
                    // example, …/Rhino/Plug-ins/EltaVio without a manifest gives "rhi".
                    string k = (A.EklentiKlasoru ?? "").TrimEnd('/', '\\');
                    if (k.Length == 0) return "";
                    if (File.Exists(Path.Combine(k, "manifest.yml"))) return "paket";
                    for (var d = new DirectoryInfo(k).Parent; d != null; d = d.Parent)
                        if (string.Equals(d.Name, "Plug-ins", StringComparison.OrdinalIgnoreCase)) return "rhi";
                }
                catch { }
                return "";
            }
        }

        static string OtoYolu => Path.Combine(Lisans.Klasor, "guncelleme.txt");

        public static bool Otomatik
        {
            get { try { return File.Exists(OtoYolu) && File.ReadAllText(OtoYolu).Trim() == "1"; } catch { return false; } }
            set
            {
                try
                {
                    Directory.CreateDirectory(Lisans.Klasor);
                    File.WriteAllText(OtoYolu, value ? "1" : "0");
                }
                catch { }
            }
        }

        // "0.15.0.0" → "0.15", "0.15.2.0" → "0.15.2".
        public static string Kisa(string surum)
        {
            var p = new List<string>((surum ?? "").Trim().Split('.'));
            while (p.Count > 2 && p[p.Count - 1] == "0") p.RemoveAt(p.Count - 1);
            return string.Join(".", p);
        }

        // Sürümler parça parça sayı olarak (eksik parça = 0).
        static int Karsilastir(string a, string b)
        {
            string[] x = (a ?? "").Trim().Split('.'), y = (b ?? "").Trim().Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int c = Parca(i < x.Length ? x[i] : "").CompareTo(Parca(i < y.Length ? y[i] : ""));
                if (c != 0) return c;
            }
            return 0;
        }

        static long Parca(string s)
        {
            long n;
            return long.TryParse(s, out n) ? n : 0;
        }

        static readonly Func<string> SiteYok = () => Dil.T("Siteye ulaşılamadı.", "Could not reach the site.");

        static Func<string> Beklenmedik(int kod) =>
            () => string.Format(Dil.T("Sunucu yanıtı beklenmedik ({0}).", "Unexpected server response ({0})."), kod);

        // Sunucuya en yeni paketi sorar; otomatik + Otomatik + .rhi kurulumunda kurar; elle ise sonucu komut satırına yazar.
        public static async Task DenetleAsync(bool otomatik, bool elle)
        {
            // A call made while another check or download holds the flag returns at once with no
            // output, even when elle is set.
            if (Interlocked.Exchange(ref mesgul, 1) != 0) return;
            bool basarili = false, kur = false;
            try
            {
                Durum(() => Dil.T("Güncellemeler denetleniyor…", "Checking for updates…"));
                var r = await Lisans.PostAsync("guncelleme", new Dictionary<string, object> { ["surum"] = A.Surum }).ConfigureAwait(false);
                var g = r.Item2;
                // A 404 naming "paket_yok" means the server has no package; it counts as a
                // successful check with nothing new. Any other non-200 answer, including a
                // different 404, is reported as unexpected.
                if (r.Item1 == 404 && Json.Str(g, "durum") == "paket_yok")
                {
                    Yeni = null;
                    basarili = true;
                }
                else if (r.Item1 != 200) Durum(Beklenmedik(r.Item1));
                else if (Json.Str(g, "surum").Length == 0 || Json.Str(g, "url").Length == 0)
                    Durum(() => Dil.T("Sunucu yanıtı anlaşılamadı.", "The server's answer could not be understood."));
                else
                {
                    var p = new Paket
                    {
                        surum = Json.Str(g, "surum"),
                        tarih = Json.Long(g, "tarih"),
                        notlar = Json.Str(g, "notlar"),
                        url = Json.Str(g, "url"),
                        sha256 = Json.Str(g, "sha256").Trim()
                    };
                    // A package that is not newer than the running version is dropped, so Yeni is
                    // null both for "no package" and for "up to date".
                    Yeni = Karsilastir(p.surum, A.Surum) > 0 ? p : null;
                    basarili = true;
                    // Installing without asking needs all of these: a startup call, a newer
                    // package, a .rhi install and the user's Otomatik choice.
                    kur = otomatik && Yeni != null && KurulumTuru == "rhi" && Otomatik;
                }
                if (basarili) Durum(Yeni == null ? (Func<string>)(() => Dil.T("Güncel.", "Up to date.")) : () => "");
            }
            catch { Durum(SiteYok); }
            finally
            {
                // The flag is released before KurAsync is awaited below, because KurAsync takes
                // the same flag itself and would otherwise return at once.
                Interlocked.Exchange(ref mesgul, 0);
                Lisans.Bildir();
            }

            var y = Yeni;
            // Messages go to the command line only when elle is set; a failure reuses the status
            // text set above.
            if (!basarili)
            {
                if (elle) Yaz(Dil.T("güncellemeler denetlenemedi: ", "could not check for updates: ") + DurumMetni());
            }
            else if (y == null)
            {
                if (elle) Yaz(string.Format(Dil.T("güncel (sürüm {0}).", "up to date (version {0})."), Kisa(A.Surum)));
            }
            else if (kur) await KurAsync().ConfigureAwait(false);
            else if (elle)
            {
                string tur = KurulumTuru;
                Yaz(string.Format(Dil.T("yeni sürüm {0} var", "new version {0} is available"), Kisa(y.surum))
                    + (tur == "rhi" ? string.Format(Dil.T(" — hesap penceresinden kurabilirsiniz{0}.", " — install it from the account window{0}."),
                           string.IsNullOrEmpty(A.HesapKomutu) ? "" : " (" + A.HesapKomutu + ")")
                       : tur == "paket" ? Dil.T(" — _PackageManager ile güncelleyin.", " — update it with _PackageManager.") : "."));
            }
        }

        static void Yaz(string metin)
        {
            try { RhinoApp.WriteLine("{0}: {1}", A.Ad, metin); } catch { }
        }

        // Yeni'yi indirir, SHA-256'sını denetler ve .rhi'yi kabukla açar (Rhino'nun kurucusu alır).
        public static async Task KurAsync()
        {
            var p = Yeni;
            if (p == null || KurulumTuru != "rhi") return;
            if (Interlocked.Exchange(ref mesgul, 1) != 0) return;
            string yol = null;
            bool indi = false;
            try
            {
                Durum(() => Dil.T("Güncelleme indiriliyor…", "Downloading the update…"));
                string klasor = Path.Combine(Lisans.Klasor, "guncelleme");
                Directory.CreateDirectory(klasor);
                // The local file name is the last segment of the URL path, so a URL ending in
                // /eltavio-0.16.0.0.rhi saves to guncelleme/eltavio-0.16.0.0.rhi; an existing file
                // of that name is overwritten.
                yol = Path.Combine(klasor, Path.GetFileName(new Uri(p.url).AbsolutePath));
                // ResponseHeadersRead lets the body stream straight into the file instead of being
                // buffered in memory first.
                using (var yanit = await Lisans.Http.GetAsync(p.url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    if (!yanit.IsSuccessStatusCode)
                    {
                        Durum(Beklenmedik((int)yanit.StatusCode));
                        return;
                    }
                    using (var dosya = File.Create(yol))
                        await yanit.Content.CopyToAsync(dosya).ConfigureAwait(false);
                }
                // From here on the file is complete, so a later exception keeps it on disk; the
                // catch below deletes only a partial download.
                indi = true;
                string ozet;
                using (var sha = SHA256.Create())
                using (var f = File.OpenRead(yol))
                    ozet = BitConverter.ToString(sha.ComputeHash(f)).Replace("-", "");
                // BitConverter gives upper-case hex, so the comparison ignores case to let a
                // lower-case server value match as well.
                if (!string.Equals(ozet, p.sha256, StringComparison.OrdinalIgnoreCase))
                {
                    try { File.Delete(yol); } catch { }
                    Durum(() => Dil.T("İndirilen dosyanın SHA-256 özeti tutmadı; dosya silindi.",
                        "The downloaded file's SHA-256 checksum did not match; the file was deleted."));
                    return;
                }
                try
                {
                    // UseShellExecute opens the .rhi with whatever program the system associates
                    // with it; if that fails, the status points the user to the kept file.
                    Process.Start(new ProcessStartInfo(yol) { UseShellExecute = true });
                    Durum(() => Dil.T("Kurulum başlatıldı; yeni sürüm Rhino yeniden açılınca yüklenir.",
                        "The installer has started; the new version loads the next time Rhino starts."));
                }
                catch
                {
                    Durum(() => string.Format(Dil.T("Kurulum dosyası açılamadı; dosya burada: {0}",
                        "Could not open the installer; the file is at {0}"), yol));
                }
            }
            catch (Exception e)
            {
                if (yol != null && !indi) try { File.Delete(yol); } catch { }
                // Network failures and timeouts, which HttpClient reports as
                // TaskCanceledException, show the same "could not reach the site" text as a failed
                // check.
                Durum(e is HttpRequestException || e is TaskCanceledException ? SiteYok
                    : () => Dil.T("İndirilemedi: ", "Download failed: ") + e.Message);
            }
            finally
            {
                Interlocked.Exchange(ref mesgul, 0);
                Lisans.Bildir();
                // Every outcome, including the early returns, ends with the status written to the
                // command line.
                Yaz(DurumMetni());
            }
        }
    }
}
