/*
 * Drives the update flow end to end against the licence server started by Ortam. Each test drops
 * small .rhi package files into Ortam.Paketler and runs Guncelleme, either directly or through the
 * bdaccount window. It then checks Yeni, DurumMetni, the command-line output and the window texts.
 * Every test ends with Temizle, so later tests see no leftover package.
 */
using System.IO;
using System.Threading.Tasks;
using PrilaVan;
using RhinoKonak;
using Xunit;

namespace EltaVio.Tests
{
    // Güncellemeler: sunucu karşılığının paket klasörü, hesap penceresinin Güncellemeler bölümü.
    [Collection("Rhino")]
    public class GuncellemeTestleri
    {
        static string Paket(string surum, string icerik = "rhi paketi")
        {
            // Package files are named eltavio-<surum>.rhi in the folder given to the server with
            // --paketler; KurAsync later saves the download under the same name.
            string yol = Path.Combine(Ortam.Paketler, "eltavio-" + surum + ".rhi");
            File.WriteAllText(yol, icerik);
            return yol;
        }

        static async Task Temizle()
        {
            foreach (string f in Directory.GetFiles(Ortam.Paketler)) File.Delete(f);
            // A silent check after emptying the folder resets Guncelleme.Yeni before the next
            // test.
            await Guncelleme.DenetleAsync(false, false);
        }

        [Fact]
        public async Task Yeni_surum_hesap_penceresinde_notlariyla_gorunur()
        {
            // A .txt file next to the package carries its release notes, which the window is
            // expected to show.
            File.WriteAllText(Paket("0.16.0.0") + ".txt", "Yeni merdiven tipleri");
            try
            {
                Assert.True(Konak.Calistir("bdaccount"));
                var f = Ortam.Pencere("EltaVio — account and licence");
                Ortam.Al();
                Ortam.Tikla(Ortam.Bul(f, "Check now"));
                // The check runs in the background after the click, so the window text and the
                // command-line line are polled with Bekle.
                Assert.True(Ortam.Bekle(() => Ortam.Metinler(f).Contains("New version 0.16 (")));
                Assert.Contains("Yeni merdiven tipleri", Ortam.Metinler(f));
                Assert.True(Ortam.Bekle(() => Ortam.Cikti.ToString().Contains("EltaVio: new version 0.16 is available")));
            }
            finally { await Temizle(); }
        }

        [Fact]
        public async Task Ayni_surum_guncel_surumler_sayi_olarak_karsilastirilir()
        {
            string surum = PrilaVan.Lisans.Ayar.Surum;
            try
            {
                Paket("0.15.0.0");
                Ortam.Al();
                await Guncelleme.DenetleAsync(false, true);
                Assert.Null(Guncelleme.Yeni);
                Assert.Contains("EltaVio: up to date (version 0.15).", Ortam.Al());
                Paket("0.15.10.0");
                PrilaVan.Lisans.Ayar.Surum = "0.15.9.0";
                await Guncelleme.DenetleAsync(false, false);
                Assert.Equal("0.15.10.0", Guncelleme.Yeni.surum);
                Assert.Equal("0.15.10", Guncelleme.Kisa(Guncelleme.Yeni.surum));
                Assert.Equal("0.15", Guncelleme.Kisa("0.15.0.0"));
                // Lisans API'si olmayan site "güncel" sayılmaz.
                Ortam.Yaz("BOOL/EltaVio/sunucu.txt", Ortam.Adres + "/yok");
                Ortam.Al();
                await Guncelleme.DenetleAsync(false, true);
                Assert.Contains("EltaVio: could not check for updates: Unexpected server response (404).", Ortam.Al());
            }
            finally { PrilaVan.Lisans.Ayar.Surum = surum; Ortam.Yaz("BOOL/EltaVio/sunucu.txt", Ortam.Adres); await Temizle(); }
        }

        [Fact]
        public async Task Rhi_kurulumu_indirir_ozeti_tutmayani_siler()
        {
            string klasor = PrilaVan.Lisans.Ayar.EklentiKlasoru;
            // A folder under Rhino/Plug-ins makes KurulumTuru report "rhi", which KurAsync
            // requires.
            PrilaVan.Lisans.Ayar.EklentiKlasoru = Path.Combine(Ortam.Ayarlar, "Rhino", "Plug-ins", "EltaVio");
            try
            {
                string paket = Paket("0.16.0.0");
                string indirilen = Path.Combine(Ortam.Ayarlar, "BOOL", "EltaVio", "guncelleme", "eltavio-0.16.0.0.rhi");
                await Guncelleme.DenetleAsync(false, false);
                // Yeni already holds the checksum of the original content, so changing the served
                // file makes the downloaded digest differ, and the download is deleted.
                File.WriteAllText(paket, "değiştirilmiş paket");
                await Guncelleme.KurAsync();
                Assert.Contains("checksum did not match", Guncelleme.DurumMetni());
                Assert.False(File.Exists(indirilen));

                // Restoring the original content makes the digest match. The test expects opening
                // the .rhi to fail in this environment, so the status names the kept file.
                Paket("0.16.0.0");
                await Guncelleme.KurAsync();
                Assert.Equal("rhi paketi", File.ReadAllText(indirilen));
                Assert.Contains("Could not open the installer; the file is at " + indirilen, Guncelleme.DurumMetni());
            }
            finally { PrilaVan.Lisans.Ayar.EklentiKlasoru = klasor; await Temizle(); }
        }

        [Fact]
        public async Task Kurulum_turleri_hesap_penceresinde_dogru_dugmeleri_gosterir()
        {
            string klasor = PrilaVan.Lisans.Ayar.EklentiKlasoru;
            string rhi = Path.Combine(Ortam.Ayarlar, "Rhino", "Plug-ins", "EltaVio");
            string paket = Path.Combine(Ortam.Ayarlar, "paket", "EltaVio");
            Directory.CreateDirectory(paket);
            // A manifest.yml makes this folder a Package Manager install; the third folder, with
            // neither a manifest nor a Plug-ins ancestor, is a developer copy.
            File.WriteAllText(Path.Combine(paket, "manifest.yml"), "name: EltaVio");
            try
            {
                Paket("0.16.0.0");
                await Guncelleme.DenetleAsync(false, false);

                PrilaVan.Lisans.Ayar.EklentiKlasoru = rhi;
                Assert.True(Konak.Calistir("bdaccount"));
                var f = Ortam.Pencere("EltaVio — account and licence");
                Assert.NotNull(Ortam.Bul(f, "Install update"));
                Assert.Null(Ortam.Bul(f, "Package Manager"));
                var oto = Ortam.Bul(f, "Automatically download and install updates");
                Assert.True(oto.Enabled);
                Ortam.Tikla(oto);
                Assert.True(Guncelleme.Otomatik);
                Assert.Equal("1", Ortam.Oku("BOOL/EltaVio/guncelleme.txt"));
                Ortam.Tikla(oto);

                PrilaVan.Lisans.Ayar.EklentiKlasoru = paket;
                // The same form f is checked again after each bdaccount run, so the command is
                // expected to refresh the open account window rather than open another.
                Assert.True(Konak.Calistir("bdaccount"));
                Assert.Null(Ortam.Bul(f, "Install update"));
                Ortam.Al();
                Ortam.Tikla(Ortam.Bul(f, "Package Manager"));
                // The host has no PackageManager command, so the button's effect shows up as this
                // unknown-command line.
                Assert.Contains("Unknown command: PackageManager", Ortam.Al());
                Assert.Contains("Package Manager installation", Ortam.Metinler(f));

                PrilaVan.Lisans.Ayar.EklentiKlasoru = Path.Combine(Ortam.Ayarlar, "gelistirici");
                Assert.True(Konak.Calistir("bdaccount"));
                Assert.Null(Ortam.Bul(f, "Install update"));
                Assert.Null(Ortam.Bul(f, "Package Manager"));
                Assert.False(oto.Enabled);
                Assert.Contains("Developer copy: notifications only.", Ortam.Metinler(f));
            }
            finally { PrilaVan.Lisans.Ayar.EklentiKlasoru = klasor; await Temizle(); }
        }
    }
}
