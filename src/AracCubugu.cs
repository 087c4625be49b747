/*
 * Shows one of two toolbar layouts from EltaVio.rui, which sits next to the plug-in. Hazirla opens
 * the toolbar file or reuses it if already open. It then makes either the three separate groups or
 * the single combined group visible, according to Duzen, and records Surum.AracCubugu as a stamp.
 * Duzen and the stamp are small text files in an EltaVio folder under the user's application data,
 * read and written through Oku and Yaz, which swallow I/O errors.
 */
using System;
using System.IO;

using Rhino;

namespace EltaVio
{
    // Araç çubukları: EltaVio.rui'deki gruplar, bdsettings'te seçilen düzene göre.
    // "ayri": Bool4Architecture · Bool4Designer · Bool4Tools; "tek": Bool4All.
    internal static class AracCubugu
    {
        private static readonly string[] AyriGruplar = { "Bool4Architecture", "Bool4Designer", "Bool4Tools" };
        private const string TekGrup = "Bool4All";

        private static string Klasor
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BOOL", "EltaVio"); }
        }
        private static string DuzenYolu { get { return Path.Combine(Klasor, "araccubugu.txt"); } }
        private static string DamgaYolu { get { return Path.Combine(Klasor, "araccubugu_damga.txt"); } }

        public static string Duzen
        {
            // Any stored value other than "tek" means "ayri", including a missing or unreadable
            // file (Oku returns ""); the setter normalises the same way.
            get { return Oku(DuzenYolu) == "tek" ? "tek" : "ayri"; }
            set { Yaz(DuzenYolu, value == "tek" ? "tek" : "ayri"); }
        }

        // zorla değilse yalnız araç çubuğu damgası son kurulumdakinden farklıysa kurar:
        // kullanıcının kendi düzeni araç çubuğu değişene kadar bozulmaz.
        public static void Hazirla(bool zorla)
        {
            if (!zorla && Oku(DamgaYolu) == Surum.AracCubugu) { return; }
            string yol = Path.Combine(EltaVioPlugIn.Klasor, "EltaVio.rui");
            if (!File.Exists(yol))
            {
                RhinoApp.WriteLine(PrilaVan.Dil.T("EltaVio: araç çubuğu dosyası bulunamadı: ", "EltaVio: toolbar file not found: ") + yol);
                return;
            }
            Rhino.UI.ToolbarFile dosya = null;
            // An already loaded toolbar file is reused, otherwise it is opened; any exception
            // leaves dosya null, which leads to the message below.
            try { dosya = RhinoApp.ToolbarFiles.FindByPath(yol) ?? RhinoApp.ToolbarFiles.Open(yol); } catch { }
            if (dosya == null)
            {
                RhinoApp.WriteLine(PrilaVan.Dil.T("EltaVio: araç çubuğu dosyası açılamadı: ", "EltaVio: could not open the toolbar file: ") + yol);
                return;
            }
            bool tek = Duzen == "tek";
            // The separate groups always get the opposite visibility of the combined group, so the
            // two layouts are switched together.
            foreach (string ad in AyriGruplar) { Goster(dosya, ad, !tek); }
            Goster(dosya, TekGrup, tek);
            // The stamp is written only after the groups are set, so a missing or unopenable file
            // is tried again on the next load.
            Yaz(DamgaYolu, Surum.AracCubugu);
        }

        private static void Goster(Rhino.UI.ToolbarFile dosya, string ad, bool gorunur)
        {
            try
            {
                var grup = dosya.GetGroup(ad);
                if (grup != null) { grup.Visible = gorunur; }
            }
            catch { }
        }

        private static string Oku(string yol)
        {
            try { return File.Exists(yol) ? File.ReadAllText(yol).Trim() : ""; }
            catch { return ""; }
        }

        private static void Yaz(string yol, string deger)
        {
            try
            {
                Directory.CreateDirectory(Klasor);
                File.WriteAllText(yol, deger);
            }
            catch { }
        }
    }
}
