using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RhinoKonak;
using Xunit;

namespace EltaVio.Tests
{
    // Her iş için bir kısa test: eklenti Rhino karşılığının yüklediği gibi, komutlar yazıldığı gibi.
    [Collection("Rhino")]
    public class IsTestleri
    {
        /// <summary>
        /// Windows are matched by substring. The Turkish window has a different title, so counts by
        /// this string do not see it.
        /// </summary>
        const string Hesap = "EltaVio — account and licence";

        static Form HesapAc()
        {
            Assert.True(Konak.Calistir("bdaccount"));
            return Ortam.Pencere(Hesap);
        }

        static void Kapat(string baslik)
        {
            // Copies to a list first, because closing a form changes OpenForms while it is being
            // enumerated.
            Konak.Arayuzde(() => { foreach (var f in Application.OpenForms.Cast<Form>().Where(p => p.Text.Contains(baslik)).ToList()) f.Close(); });
        }

        [Fact]
        public void Yukleme_komutlari_lisansi_guncellemeyi_ve_arac_cubuklarini_kurar()
        {
            // Ortam.Yukleme holds everything written during the fixture's single load of the
            // plug-in.
            Assert.Contains("Toolbar group Bool4Architecture: shown", Ortam.Yukleme);
            Assert.Contains("Toolbar group Bool4All: hidden", Ortam.Yukleme);
            // The stored toolbar stamp. Any other stored value makes the next load reinstall the
            // toolbar groups.
            Assert.Equal("7bcb663836fa", Ortam.Oku("BOOL/EltaVio/araccubugu_damga.txt"));
            // Saklı oturum anahtarı arka planda yenilenir; sunucu tanımaz, bağlantı düşer.
            Assert.True(Ortam.Bekle(() => Ortam.Oku("BOOL/EltaVio/hesap.json").Contains("\"token\":\"\"")));
            // Waits until the update check started at load has set a status and finished, so later
            // update tests do not race with it.
            Assert.True(Ortam.Bekle(() => PrilaVan.Guncelleme.DurumMetni() != "" && !PrilaVan.Guncelleme.Calisiyor));
            // İkinci açılış aynı damgada kullanıcının düzenine dokunmaz.
            Ortam.Al();
            // Reloads with the stamp unchanged.
            Konak.Yukle(Ortam.Meta("Eklenti"));
            Assert.DoesNotContain("Toolbar group", Ortam.Al());
            // Araç çubuğu değişince (başka damga) yeniden kurulur; dosyası yoksa söylenir.
            Ortam.Yaz("BOOL/EltaVio/araccubugu_damga.txt", "eski");
            Konak.Yukle(Ortam.Meta("Eklenti"));
            Assert.Contains("Toolbar group Bool4Architecture: shown", Ortam.Al());
            string rui = Path.ChangeExtension(Ortam.Meta("Eklenti"), ".rui");
            // Moved aside and always moved back in finally, because later loads need the .rui
            // file.
            File.Move(rui, rui + ".yok");
            try
            {
                Assert.True(Konak.Calistir("EltaVio"));
                Assert.Contains("EltaVio: toolbar file not found: " + rui, Ortam.Al());
            }
            finally { File.Move(rui + ".yok", rui); }
            // Unknown commands return false.
            Assert.False(Konak.Calistir("nosuch"));
            Assert.Contains("Unknown command: nosuch", Ortam.Al());
        }

        [Fact]
        public void EltaVio_gruplari_gosterir_ve_surumu_yazar()
        {
            Ortam.Al();
            Assert.True(Konak.Calistir("EltaVio"));
            string s = Ortam.Al();
            // The expected text includes the assembly's version and build stamp, so it must change
            // whenever these change.
            Assert.Contains("EltaVio 0.15.0.0 (2026-10-28 16:45) — Bool4Architecture: bdstair,", s);
            Assert.Contains("Toolbar group Bool4Tools: shown", s);
            Assert.Contains("Toolbar group Bool4All: hidden", s);
        }

        [Fact]
        public void Hesap_penceresi_acilir_ikincisi_ayni_pencereyi_one_getirir()
        {
            var f = HesapAc();
            string m = Ortam.Metinler(f);
            foreach (string parca in new[] { "NOT CONNECTED", "ACCOUNT", "PLANS", "UPDATES", "LICENCE AND RIGHTS",
                "Installed version 0.15", "Sign in / sign up in browser", "Subscribe", "Terms of Service", "All rights reserved" })
                Assert.Contains(parca, m);
            // Planlar yan yana.
            Point a = Point.Empty, b = Point.Empty;
            // Controls are read on the UI thread.
            Konak.Arayuzde(() =>
            {
                a = Ortam.Bul(f, "Free membership").PointToScreen(Point.Empty);
                b = Ortam.Bul(f, "Paid subscription").PointToScreen(Point.Empty);
            });
            Assert.Equal(a.Y, b.Y);
            // Side by side means the same top edge, with the second plan more than 200 px to the
            // right.
            Assert.True(b.X > a.X + 200);
            // A second bdaccount brings the open window forward instead of opening another.
            Assert.True(Konak.Calistir("bdaccount"));
            Assert.Equal(1, Ortam.PencereSayisi(Hesap));
            Assert.Same(f, Ortam.Pencere(Hesap));
        }

        [Fact]
        public void Giris_reddedilir_vazgecilir_site_yoksa_soylenir()
        {
            var f = HesapAc();
            Ortam.Al();
            // The test server declines the approval, so the flow ends with the declined message.
            Ortam.Tikla(Ortam.Bul(f, "Sign in / sign up in browser"));
            Assert.True(Ortam.Bekle(() => Ortam.Metinler(f).Contains("Waiting for approval in the browser — code: ")));
            Assert.NotNull(Ortam.Bul(f, "Cancel"));
            // Browser addresses are written to output as "Address: …" instead of opening a
            // browser.
            Assert.True(Ortam.Bekle(() => Ortam.Al().Contains("Address: " + Ortam.Adres + "/onay/")));
            Assert.True(Ortam.Bekle(() => Ortam.Metinler(f).Contains("The connection was declined on the site.")));
            Assert.Null(Ortam.Bul(f, "Cancel"));
            Assert.NotNull(Ortam.Bul(f, "Sign in / sign up in browser"));

            // Beklerken Vazgeç akışı bitirir.
            Ortam.Tikla(Ortam.Bul(f, "Sign in / sign up in browser"));
            Assert.True(Ortam.Bekle(() => Ortam.Bul(f, "Cancel") != null));
            Ortam.Tikla(Ortam.Bul(f, "Cancel"));
            // Also waits for OnayBekleniyor to clear, so the next click starts a new flow.
            Assert.True(Ortam.Bekle(() => Ortam.Bul(f, "Cancel") == null && !PrilaVan.Lisans.OnayBekleniyor));
            Assert.DoesNotContain("Waiting for approval", Ortam.Metinler(f));
            Assert.DoesNotContain("declined", Ortam.Metinler(f));

            // Site kapalıyken.
            Ortam.Yaz("BOOL/EltaVio/sunucu.txt", "https://localhost:1");
            try
            {
                Ortam.Tikla(Ortam.Bul(f, "Sign in / sign up in browser"));
                Assert.True(Ortam.Bekle(() => Ortam.Metinler(f).Contains("Could not reach the site.")));
            }
            finally { Ortam.Yaz("BOOL/EltaVio/sunucu.txt", Ortam.Adres); }
        }

        [Fact]
        public void Abonelik_ve_baglantilar_adresi_tarayiciya_verir()
        {
            var f = HesapAc();
            // The Support subject carries the installed version, with the space escaped as %20.
            var adresler = new Dictionary<string, string>
            {
                ["Subscribe"] = Ortam.Adres + "/uyelik/",
                ["Manual"] = "https://tools.example/araclar/eltavio/kilavuz/",
                ["Sign up"] = Ortam.Adres + "/kayit-formu/",
                ["Plans and subscription"] = Ortam.Adres + "/uyelik/",
                ["Terms of Service"] = Ortam.Adres + "/giris/?bp-auth=1&action=bpnoaccess#terms-modal",
                ["Privacy Policy"] = Ortam.Adres + "/giris/?bp-auth=1&action=bpnoaccess#privacy-modal",
                ["Support"] = "mailto:support@publisher.example?subject=EltaVio%200.15.0.0",
                ["hesapportali.example"] = Ortam.Adres + "/"
            };
            foreach (var a in adresler)
            {
                // Clears before each click so EndsWith only sees this click's address.
                Ortam.Al();
                Ortam.Tikla(Ortam.Bul(f, a.Key));
                Assert.EndsWith("Address: " + a.Value, Ortam.Al().Trim());
            }
        }

        [Fact]
        public void Ayarlar_dili_ve_duzeni_kaydeder_hesap_penceresi_yeni_dilde_kurulur()
        {
            // Opens the account window first, so the test can see it rebuilt in the new language.
            HesapAc();
            try
            {
                Assert.True(Konak.Calistir("bdsettings"));
                var f = Ortam.Pencere("EltaVio settings");
                // Choices take effect only on Save.
                Ortam.Tikla(Ortam.Bul(f, "Türkçe"));
                Ortam.Tikla(Ortam.Bul(f, "Single toolbar: Bool4All (all in one)"));
                Ortam.Al();
                Ortam.Tikla(Ortam.Bul(f, "Save"));
                string s = Ortam.Al();
                Assert.Contains("Toolbar group Bool4All: shown", s);
                Assert.Contains("Toolbar group Bool4Designer: hidden", s);
                Assert.Contains("EltaVio: ayarlar kaydedildi. Açık araç pencerelerini kapatıp yeniden açın.", s);
                Assert.Equal("tr", Ortam.Oku("BOOL/prilavan/dil.txt"));
                Assert.Equal("tek", Ortam.Oku("BOOL/EltaVio/araccubugu.txt"));
                Assert.Equal(0, Ortam.PencereSayisi("EltaVio settings"));
                // The English-titled window closes and a Turkish-titled one replaces it.
                Assert.True(Ortam.Bekle(() => Ortam.PencereSayisi("EltaVio — hesap ve lisans") == 1 && Ortam.PencereSayisi(Hesap) == 0));
                Assert.Contains("BAĞLI DEĞİL", Ortam.Metinler(Ortam.Pencere("EltaVio — hesap ve lisans")));
            }
            finally
            {
                // Restores English and separate toolbars. The labels are Turkish at this point.
                Assert.True(Konak.Calistir("bdsettings"));
                var f = Ortam.Pencere("EltaVio ayarları");
                Ortam.Tikla(Ortam.Bul(f, "English"));
                Ortam.Tikla(Ortam.Bul(f, "Ayrı araç çubukları: Bool4Architecture · Bool4Designer · Bool4Tools"));
                Ortam.Tikla(Ortam.Bul(f, "Kaydet"));
                Assert.Equal("ayri", Ortam.Oku("BOOL/EltaVio/araccubugu.txt"));
            }
        }

        [Fact]
        public void Yardim_kilavuzun_adresini_tarayiciya_verir()
        {
            Ortam.Al();
            Assert.True(Konak.Calistir("bdhelp"));
            Assert.Contains("Address: https://tools.example/araclar/eltavio/kilavuz/", Ortam.Al());
        }

        [Fact]
        public void Arac_komutlari_lisanssiz_hesaba_yonlendirir()
        {
            foreach (string k in "bdlist bdmaterials bdstair bdroof bddoor bdwindow bdcurtain bdplank bdstone bdfacade bdscrews bdscrewhole bdnut bdstudio bdscrewlist".Split(' '))
            {
                // Closes the window first, so a count of 1 proves the command itself opened it.
                Kapat(Hesap);
                Ortam.Al();
                // Without a licence every tool command fails and sends the user to the account
                // window.
                Assert.False(Konak.Calistir(k));
                Assert.Contains("EltaVio: link your tools.example account to use the tools (bdaccount).", Ortam.Al());
                Assert.Equal(1, Ortam.PencereSayisi(Hesap));
            }
        }

        [Fact]
        public void Lisans_durumu_bagli_olmayani_soyler()
        {
            // The token was dropped at load, so the user is not signed in: tier "uye" with no
            // plan.
            Assert.True(EltaVio.Lisans.Zorunlu);
            Assert.False(EltaVio.Lisans.Giris);
            Assert.False(EltaVio.Lisans.Ucretli);
            var d = (Dictionary<string, object>)PrilaVan.Json.Coz(EltaVio.Lisans.DurumJson());
            Assert.Equal(false, d["giris"]);
            Assert.Null(d["plan"]);
            Assert.Equal("uye", d["kademe"]);
        }
    }
}
