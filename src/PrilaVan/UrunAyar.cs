/*
 * Holds one product's settings as plain public fields that callers fill in directly, with no
 * validation; the text fields start as empty strings, while the string arrays, KilavuzUrl and
 * UcretliPlanAdi start as null.
 */
using System;

namespace PrilaVan
{
    public class UrunAyari
    {
        public string Urun = "";
        public string Ad = "";
        public string Klasor = "";
        public string Surum = "";
        public string AcikAnahtar = "";
        public bool Zorunlu = true;
        /// <summary>
        /// Unlike the string fields, these arrays and their En counterparts have no default, so
        /// code that reads them must handle null.
        /// </summary>
        public string[] UcretsizListe;
        public string[] UcretliListe;
        public string UcretsizMetni = "";
        public string UcretliMetni = "";
        public string PlanUcretsiz = "";
        public string PlanUcretli = "";
        public string Aciklama = "";
        public string Sorumluluk = "";
        public string AciklamaEn = "";
        public string UcretsizMetniEn = "";
        public string UcretliMetniEn = "";
        public string SorumlulukEn = "";
        public string PlanUcretsizEn = "";
        public string PlanUcretliEn = "";
        public string[] UcretsizListeEn;
        public string[] UcretliListeEn;
        /// <summary>
        /// Null until assigned, so invoking it unset throws NullReferenceException.
        /// </summary>
        public Func<string, string> UcretliPlanAdi;
        public string LogoKlasoru = "";
        public string UrunLogo = "";
        public string Yayinci = "Example Publisher";
        public string YayinciUrl = "https://www.publisher.example/";
        public string KilavuzUrl;
        public string DestekEposta = "support@publisher.example";
        public int TelifYili = 2026;
        public bool GuncellemeAcik = true;
        public string EklentiKlasoru = "";
        public string EklentiDosyasi = "";
        public string HesapKomutu = "";
    }
}
