/*
 * Shared test setup. The constructor builds a fresh temporary root, points application data at it,
 * starts a Python licence server and loads the plug-in once through Konak. The static helpers let
 * tests read and write settings files, collect console output, find open windows and controls, and
 * click them on the UI thread. Dispose closes the windows and stops the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using RhinoKonak;
using Xunit;

namespace EltaVio.Tests
{
    // Ortak düzen: ayrı bir %APPDATA%, kendi lisans sunucusu karşılığı ve Rhino karşılığının bir kez yüklediği eklenti.
    public class Ortam : IDisposable
    {
        /// <summary>
        /// Once the constructor redirects Console.Out, all console output from any thread is
        /// collected here; Al takes it and clears it.
        /// </summary>
        public static readonly StringWriter Cikti = new StringWriter();
        public static string Ayarlar, Paketler, Adres, Yukleme;
        readonly Process sunucu;

        public static string Meta(string ad)
        {
            return typeof(Ortam).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == ad).Value;
        }

        public Ortam()
        {
            string kok = Path.Combine(Path.GetTempPath(), "eltavio-test-" + Guid.NewGuid().ToString("N"));
            Ayarlar = Path.Combine(kok, "config");
            Paketler = Path.Combine(kok, "paketler");
            Directory.CreateDirectory(Paketler);
            // On Linux, .NET resolves SpecialFolder.ApplicationData from XDG_CONFIG_HOME, so every
            // settings path the plug-in uses lands under Ayarlar.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Ayarlar);
            sunucu = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}/stubs/lisans_sunucusu.py\" --port 0 --klasor \"{1}/sertifika\" --paketler \"{2}\"",
                Meta("Kok"), kok, Paketler)) { UseShellExecute = false, RedirectStandardOutput = true });
            // Port 0 lets the server pick a free port; its first output line is expected to
            // contain the https address it listens on.
            Adres = Regex.Match(sunucu.StandardOutput.ReadLine() ?? "", @"https://\S+").Value;
            if (Adres == "") throw new InvalidOperationException("Lisans sunucusu karşılığı başlamadı.");
            // cert-sync adds the server's certificate to the user's trust store so that HTTPS
            // requests to it succeed.
            Process.Start(new ProcessStartInfo("cert-sync", "--quiet --user \"" + kok + "/sertifika/cert.pem\"") { UseShellExecute = false }).WaitForExit();
            Yaz("BOOL/EltaVio/sunucu.txt", Adres);
            Yaz("BOOL/prilavan/dil.txt", "en");
            // Saklı hesap: oturum anahtarı ve sahte imzalı bir lisans.
            Yaz("BOOL/EltaVio/hesap.json", "{\"cihaz_id\":\"test-cihaz\",\"token\":\"eski-anahtar\",\"veri\":\"eyJ2IjoxfQ==\",\"imza\":\"QUFBQQ==\"}");
            Console.SetOut(TextWriter.Synchronized(Cikti));
            // The plug-in's load-time output is kept in Yukleme before tests start reading Cikti.
            Konak.Yukle(Meta("Eklenti"));
            Yukleme = Al();
        }

        public void Dispose()
        {
            // Forms must be closed on the UI thread that owns them; errors during shutdown are
            // ignored.
            try { Konak.Arayuzde(() => { foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); }); } catch { }
            try { sunucu.Kill(); } catch { }
        }

        public static void Yaz(string yol, string metin)
        {
            yol = Path.Combine(Ayarlar, yol);
            Directory.CreateDirectory(Path.GetDirectoryName(yol));
            File.WriteAllText(yol, metin);
        }

        public static string Oku(string yol)
        {
            yol = Path.Combine(Ayarlar, yol);
            return File.Exists(yol) ? File.ReadAllText(yol) : null;
        }

        // Şimdiye kadar yazılanı verir ve siler.
        public static string Al()
        {
            lock (Cikti)
            {
                string s = Cikti.ToString();
                Cikti.GetStringBuilder().Clear();
                return s;
            }
        }

        /// <summary>
        /// Polls every 100 ms until the condition holds or the time runs out, 20 seconds by
        /// default.
        /// </summary>
        public static bool Bekle(Func<bool> kosul, int saniye = 20)
        {
            var bitis = DateTime.UtcNow.AddSeconds(saniye);
            while (DateTime.UtcNow < bitis)
            {
                if (kosul()) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public static Form Pencere(string baslik)
        {
            Form f = null;
            // When several windows match, the last one in Application.OpenForms is taken;
            // OpenForms is read on the UI thread.
            Konak.Arayuzde(() => f = Application.OpenForms.Cast<Form>().LastOrDefault(p => p.Text.Contains(baslik)));
            return f;
        }

        public static int PencereSayisi(string baslik)
        {
            int n = 0;
            Konak.Arayuzde(() => n = Application.OpenForms.Cast<Form>().Count(p => p.Text.Contains(baslik)));
            return n;
        }

        /// <summary>
        /// Walks the control tree depth-first, yielding each parent before its children.
        /// </summary>
        public static IEnumerable<Control> Hepsi(Control c)
        {
            foreach (Control k in c.Controls)
            {
                yield return k;
                foreach (var a in Hepsi(k)) yield return a;
            }
        }

        // Pencerede metni tam bu olan görünür denetim (yoksa null).
        public static Control Bul(Form f, string metin)
        {
            Control c = null;
            // Only exact, visible matches count, so hidden buttons read as absent.
            Konak.Arayuzde(() => c = Hepsi(f).FirstOrDefault(k => k.Text == metin && k.Visible));
            return c;
        }

        public static string Metinler(Form f)
        {
            string s = "";
            Konak.Arayuzde(() => s = string.Join("\n", Hepsi(f).Where(k => k.Visible && k.Text.Length > 0).Select(k => k.Text)));
            return s;
        }

        public static void Tikla(Control c)
        {
            // Calls the protected OnClick through reflection, which raises Click as a user click
            // would, without a real mouse event.
            Konak.Arayuzde(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty }));
        }
    }

    /// <summary>
    /// Every test class in the "Rhino" collection shares one Ortam, and xUnit runs those classes
    /// one after another rather than in parallel.
    /// </summary>
    [CollectionDefinition("Rhino")]
    public class RhinoKoleksiyonu : ICollectionFixture<Ortam> { }
}
