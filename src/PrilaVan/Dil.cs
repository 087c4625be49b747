using System;
using System.IO;
using Rhino;

namespace PrilaVan
{
    /// <summary>
    /// <para><b>TR:</b> Asistanın metin dili. Karar <c>%APPDATA%\BOOL\prilavan\dil.txt</c> dosyasında;
    /// hiçbir şey yoksa Rhino'nun o an hangi dilde çalıştığına bakılır — arayüz İngilizce ise
    /// metinler de İngilizce çıkar. Sonradan koyulan dil dosyası, o an açık olan Rhino'da
    /// komutu silip yeniden kurmadan da tutar: dosyanın imzası her okunuşta karşılaştırılır.</para>
    /// <para><b>EN:</b> The assistant's text language. The decision is stored in
    /// <c>%APPDATA%\BOOL\prilavan\dil.txt</c>; without one, Rhino's current language decides — if
    /// the interface is English, so is the text. A language file written later applies to the
    /// Rhino already open as well: its stamp is checked on every read, so there is no need to
    /// remove and reinstall the command.</para>
    /// </summary>
    public static class Dil
    {
        static readonly object Kilit = new object();
        static bool okundu;
        static bool ingilizce;
        static DateTime dosyaAni = DateTime.MinValue;

        static string Yol => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "BOOL", "prilavan", "dil.txt");

        public static bool En
        {
            get
            {
                string yol = Yol;
                DateTime an; try { an = File.Exists(yol) ? File.GetLastWriteTimeUtc(yol) : DateTime.MinValue; }
                catch { an = DateTime.MinValue; }
                lock (Kilit)
                {
                    if (okundu && an == dosyaAni) return ingilizce;
                    ingilizce = Oku(yol, an);
                    dosyaAni = an; okundu = true;
                    return ingilizce;
                }
            }
        }

        static bool Oku(string yol, DateTime an)
        {
            if (an != DateTime.MinValue)
            {
                try
                {
                    string s = File.ReadAllText(yol).Trim().ToLowerInvariant();
                    if (s.Length > 2) s = s.Substring(0, 2);
                    if (s == "en") return true;
                    if (s == "tr") return false;
                }
                catch { }
            }
            // Dil kararı yokken önce Rhino'nun arayüz diline, sonra işletim sisteminin ve
            // geçerli kültürün diline bakılır; hiçbiri Türkçe değilse metinler İngilizce çıkar.
            try { if (Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier == 1055) return false; } catch { }
            try { if (System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "tr") return false; } catch { }
            try { if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "tr") return false; } catch { }
            return true;
        }

        /// <summary>TR/EN çeviri: <c>Dil.T("Çekirdek","Core")</c>.</summary>
        public static string T(string tr, string en)
        {
            return En ? en : tr;
        }

        /// <summary>Geçerli dilin kodu: <c>tr</c> ya da <c>en</c>.</summary>
        public static string Kod
        {
            get { return En ? "en" : "tr"; }
        }

        /// <summary>Dil kararını kalıcı yazar, dinleyenleri uyarır.</summary>
        public static void Ayarla(string kod)
        {
            string k = (kod ?? "").Trim().ToLowerInvariant().StartsWith("en") ? "en" : "tr";
            try
            {
                string yol = Yol;
                Directory.CreateDirectory(Path.GetDirectoryName(yol));
                File.WriteAllText(yol, k);
            }
            catch (Exception x)
            {
                RhinoApp.WriteLine(T("Dil ayarı kaydedilemedi: {0}",
                    "Could not save the language setting: {0}"), x.Message);
            }
            lock (Kilit) { okundu = false; }
            try { if (Degisti != null) Degisti(); } catch { }
        }

        public static event Action Degisti;
    }
}
