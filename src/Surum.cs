/*
 * Compile-time constants that Lisans copies into the licensing settings: version and build stamp,
 * a PEM public key, and whether a licence is required.
 */
namespace EltaVio
{
    internal static class Surum
    {
        public const string Numara = "0.15.0.0";
        public const string Derleme = "2026-10-28 16:45";
        public const string AracCubugu = "7bcb663836fa";
        /// <summary>
        /// PEM text, keeping its line breaks as \n inside the string; passed as AcikAnahtar.
        /// </summary>
        public const string AcikAnahtar = "-----BEGIN PUBLIC KEY-----\n" +
"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAtAJCSvgKnZ467E7SXTuT\n" +
"DvIF5928FpkrE010N17bp6kWxt4OsZ7B//vA/BkJKjf7/UTJLJTIZ23f4NI7cq5Q\n" +
"HEBaOmkYRt/5P0cTGtFcrAL3am1k0GxAc4Mk/HD6QSpvod0Khht2FeM/AVxYVfOj\n" +
"DOt1ru+3q11YZt1dn7uGhelmtBPC0/huB7keWvkNHAmWAOv1MBfOnKiSzPfL0UVI\n" +
"3NzE1ezV7VavSL7oPEEg3XRdtvLrmPuAj0gEH32nBUHpTeevt0kMRciz3zUKM1oL\n" +
"Jd+MdFcNV5MEJJG3hYaoouUmExZSfL6zyxlLFzTBydNXwDvkZwqpn3BEzevv6OKX\n" +
"jQIDAQAB\n" +
"-----END PUBLIC KEY-----";
        /// <summary>
        /// Feeds UrunAyari.Zorunlu; being const, the value is fixed at build time.
        /// </summary>
        public const bool LisansZorunlu = true;
    }
}
