/*
 * Extracts the RSA modulus and exponent from the first PEM public key block. AcikAnahtar strips
 * whitespace from the text between the markers and base64-decodes it. It then walks the DER bytes
 * with one index shared by ref: Ic checks a tag and reads a length, and Tamsayi copies an INTEGER.
 * The algorithm identifier is skipped unread.
 */
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace PrilaVan
{
    // "-----BEGIN PUBLIC KEY-----" (X.509 SubjectPublicKeyInfo, DER) → RSA açık anahtarı.
    // net48'de içe aktarıcı yok: DER elle okunur.
    public static class Pem
    {
        public static RSAParameters AcikAnahtar(string pem)
        {
            var m = Regex.Match(pem ?? "", "-----BEGIN PUBLIC KEY-----(.*?)-----END PUBLIC KEY-----", RegexOptions.Singleline);
            if (!m.Success) throw new FormatException("PUBLIC KEY bloğu yok.");
            byte[] b = Convert.FromBase64String(Regex.Replace(m.Groups[1].Value, @"\s", ""));
            int i = 0;
            Ic(b, ref i, 0x30);                       // SubjectPublicKeyInfo
            int alg = Ic(b, ref i, 0x30);             // AlgorithmIdentifier: atla
            i += alg;
            Ic(b, ref i, 0x03);                       // BIT STRING
            // The first content byte of the BIT STRING counts unused bits and must be 0.
            if (b[i++] != 0) throw new FormatException("BIT STRING beklenmedik.");
            Ic(b, ref i, 0x30);                       // RSAPublicKey
            byte[] n = Tamsayi(b, ref i), e = Tamsayi(b, ref i);
            return new RSAParameters { Modulus = n, Exponent = e };
        }

        // Etiketi denetler, uzunluğu okur; i içeriğin başında kalır.
        static int Ic(byte[] b, ref int i, byte etiket)
        {
            if (b[i++] != etiket) throw new FormatException("DER etiketi beklenmedik.");
            // In the short form, a byte below 0x80 is the length itself. In the long form, 0x8N is
            // followed by N big-endian length bytes, with N from 1 to 3, so 82 01 0A gives 266.
            int u = b[i++];
            if (u >= 0x80)
            {
                int n = u & 0x7f;
                if (n < 1 || n > 3) throw new FormatException("DER uzunluğu beklenmedik.");
                u = 0;
                while (n-- > 0) u = (u << 8) | b[i++];
            }
            if (i + u > b.Length) throw new FormatException("DER kısa.");
            return u;
        }

        // INTEGER; öndeki sıfır baytlar atılır.
        static byte[] Tamsayi(byte[] b, ref int i)
        {
            int u = Ic(b, ref i, 0x02), bas = i;
            i += u;
            // DER prefixes a 0 byte when the top bit is set, so a 2048-bit modulus is stored in
            // 257 bytes and copied as 256. The u > 1 test keeps one byte for the value zero.
            while (u > 1 && b[bas] == 0) { bas++; u--; }
            var r = new byte[u];
            Array.Copy(b, bas, r, 0, u);
            return r;
        }
    }
}
