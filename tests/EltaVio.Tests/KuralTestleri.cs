/*
 * Checks rules that other code relies on: culture-independent JSON reading and writing, and
 * reading an RSA public key from PEM for signature checks. It also checks that only https server
 * addresses are accepted, and that the interface language comes from a file or from Rhino's
 * culture. Tests that change the culture or shared files restore them in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using PrilaVan;
using Xunit;

namespace EltaVio.Tests
{
    // İşlerin dayandığı kurallar: JSON, imza doğrulaması için açık anahtar, sunucu adresi, dil seçimi.
    [Collection("Rhino")]
    public class KuralTestleri
    {
        [Fact]
        public void Json_kacislari_ve_sayilari_kultursuz_gidip_gelir()
        {
            var kultur = Thread.CurrentThread.CurrentCulture;
            // Turkish culture writes 1.5 as "1,5", so running under tr-TR shows whether Json
            // depends on the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                var d = (Dictionary<string, object>)Json.Coz("{\"a\":\"çığ \\\"x\\\"\\n\\u00e7\",\"n\":12,\"k\":1.5,\"l\":[true,null],\"b\":null}");
                Assert.Equal("çığ \"x\"\nç", Json.Str(d, "a"));
                Assert.Equal(12L, Json.Long(d, "n"));
                Assert.Equal(1.5, (double)d["k"]);
                // Str turns a JSON null into "", and Long turns a missing key into 0.
                Assert.Equal("", Json.Str(d, "b"));
                Assert.Equal(0L, Json.Long(d, "yok"));
                var geri = (Dictionary<string, object>)Json.Coz(Json.Yaz(d));
                Assert.Equal(Json.Yaz(d), Json.Yaz(geri));
                Assert.Contains("1.5", Json.Yaz(d));
                Assert.Throws<FormatException>(() => Json.Coz("{\"a\":"));
            }
            finally { Thread.CurrentThread.CurrentCulture = kultur; }
        }

        static string Openssl(string argumanlar, string girdi = null)
        {
            var p = Process.Start(new ProcessStartInfo("openssl", argumanlar)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = girdi != null });
            if (girdi != null) { p.StandardInput.Write(girdi); p.StandardInput.Close(); }
            // Standard output is read to the end before WaitForExit, so a large output cannot fill
            // the pipe and block both processes.
            string s = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return s;
        }

        [Fact]
        public void Pem_acik_anahtari_imzayi_dogrular_degisen_veriyi_reddeder()
        {
            string klasor = Path.Combine(Ortam.Ayarlar, "anahtar");
            Directory.CreateDirectory(klasor);
            string gizli = Path.Combine(klasor, "gizli.pem"), veri = Path.Combine(klasor, "veri.txt"), imza = Path.Combine(klasor, "imza");
            File.WriteAllText(gizli, Openssl("genrsa 2048"));
            File.WriteAllText(veri, "eyJ2IjoxfQ==");
            // openssl signs the bytes of veri.txt with SHA-256 and PKCS#1 v1.5, the same scheme
            // VerifyData is given below, so the file must hold exactly the ASCII string that is
            // verified.
            Openssl("dgst -sha256 -sign \"" + gizli + "\" -out \"" + imza + "\" \"" + veri + "\"");
            using (var rsa = RSA.Create())
            {
                // Pem.AcikAnahtar must turn the -pubout PEM text into RSAParameters that
                // RSA.ImportParameters accepts.
                rsa.ImportParameters(Pem.AcikAnahtar(Openssl("rsa -pubout -in \"" + gizli + "\"")));
                byte[] i = File.ReadAllBytes(imza);
                Assert.True(rsa.VerifyData(Encoding.ASCII.GetBytes("eyJ2IjoxfQ=="), i, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                Assert.False(rsa.VerifyData(Encoding.ASCII.GetBytes("eyJ2IjoyfQ=="), i, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }

        [Fact]
        public void Sunucu_yalniz_https_adresini_kabul_eder()
        {
            try
            {
                Ortam.Yaz("BOOL/EltaVio/sunucu.txt", "http://localhost:1");
                // An http address in the product's sunucu.txt is ignored, and the default server
                // is used instead.
                Assert.Equal(PrilaVan.Lisans.VarsayilanSunucu, PrilaVan.Lisans.Sunucu);
                Ortam.Yaz("BOOL/prilavan/sunucu.txt", "https://localhost:2/");
                // The https address in the shared prilavan file is accepted, with its trailing
                // slash removed.
                Assert.Equal("https://localhost:2", PrilaVan.Lisans.Sunucu);
            }
            finally
            {
                File.Delete(Path.Combine(Ortam.Ayarlar, "BOOL/prilavan/sunucu.txt"));
                Ortam.Yaz("BOOL/EltaVio/sunucu.txt", Ortam.Adres);
            }
        }

        [Fact]
        public void Dil_dosyadan_yoksa_Rhino_dilinden_ve_degisince_haber_verir()
        {
            string dosya = Path.Combine(Ortam.Ayarlar, "BOOL/prilavan/dil.txt");
            var kultur = Thread.CurrentThread.CurrentUICulture;
            var kultur2 = Thread.CurrentThread.CurrentCulture;
            int haber = 0;
            Action say = () => haber++;
            Dil.Degisti += say;
            try
            {
                Dil.Ayarla("tr");
                Assert.Equal(1, haber);
                Assert.Equal("tr", Dil.Kod);
                Assert.Equal("evet", Dil.T("evet", "yes"));
                Dil.Ayarla("English");
                // A full language name is stored as its two-letter code.
                Assert.Equal("en", File.ReadAllText(dosya));
                Assert.Equal("yes", Dil.T("evet", "yes"));

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("tr-TR");
                File.Delete(dosya);
                // Without the file, the choice falls back to Rhino's UI language, here tr-TR, so
                // En is false.
                Assert.False(Dil.En);

                Dil.Ayarla("tr");
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                File.Delete(dosya);
                // With both cultures set to en-US and no file, the test expects the result to
                // follow the installed UI culture.
                Assert.Equal(CultureInfo.InstalledUICulture.TwoLetterISOLanguageName != "tr", Dil.En);
            }
            finally
            {
                Dil.Degisti -= say;
                Thread.CurrentThread.CurrentUICulture = kultur;
                Thread.CurrentThread.CurrentCulture = kultur2;
                // Restores English, the language Ortam sets up for all tests.
                Dil.Ayarla("en");
            }
        }
    }
}
