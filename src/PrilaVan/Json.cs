/*
 * Converts between JSON text and plain .NET values, and reads one dictionary entry as text or as a
 * whole number. Parsing shares one position index passed by ref. Deger skips whitespace and
 * branches on the next character, and each branch leaves the index just past what it read. Coz
 * then requires that only whitespace follows. Writing recurses over one StringBuilder, and Metin
 * quotes every string and key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PrilaVan
{
    // Küçük JSON okuyucu/yazıcı: nesne → Dictionary<string, object>, dizi → List<object>,
    // tam sayı → long, kesirli → double; sayılar değişmez kültürle. ASCII dışı karakterler \uXXXX yazılır.
    public static class Json
    {
        static readonly CultureInfo Dk = CultureInfo.InvariantCulture;

        /// <summary>
        /// Null text is read as empty and fails at offset 0. Every syntax error is the
        /// FormatException from Hata, which carries the zero-based offset where reading stopped.
        /// </summary>
        public static object Coz(string metin)
        {
            int i = 0;
            metin = metin ?? "";
            object v = Deger(metin, ref i);
            // For "1 2", Sayi stops after the 1 and Bosluk moves to the 2, so the length check
            // fails with offset 2.
            Bosluk(metin, ref i);
            if (i != metin.Length) throw Hata(i);
            return v;
        }

        // Değer metin olarak; yoksa ya da null ise "".
        public static string Str(Dictionary<string, object> d, string ad)
        {
            object v;
            if (d == null || ad == null || !d.TryGetValue(ad, out v) || v == null) return "";
            if (v is string) return (string)v;
            if (v is bool) return (bool)v ? "true" : "false";
            // The round-trip format gives text that parses back to the same double.
            if (v is double) return ((double)v).ToString("R", Dk);
            // Longs from the parser land here, so -5 becomes "-5". Lists and dictionaries are not
            // IConvertible and come back as JSON text.
            if (v is IConvertible) return Convert.ToString(v, Dk);
            return Yaz(v);
        }

        // Değer tam sayı olarak; yoksa 0.
        public static long Long(Dictionary<string, object> d, string ad)
        {
            object v;
            if (d == null || ad == null || !d.TryGetValue(ad, out v) || v == null || v is bool) return 0;
            try
            {
                if (v is string)
                {
                    long l; double x;
                    string s = ((string)v).Trim();
                    // A string is tried as an integer first, then as a float truncated toward
                    // zero: " 12.9 " gives 12, "-3.7" gives -3 and "abc" gives 0.
                    if (long.TryParse(s, NumberStyles.Integer, Dk, out l)) return l;
                    return double.TryParse(s, NumberStyles.Float, Dk, out x) ? (long)x : 0;
                }
                if (v is double || v is float || v is decimal) return (long)Convert.ToDouble(v, Dk);
                // Two cases throw here and are caught as 0: a value out of range, such as a ulong
                // above long.MaxValue, and a non-numeric object such as a list.
                return Convert.ToInt64(v, Dk);
            }
            catch { return 0; }
        }

        public static string Yaz(object v)
        {
            var sb = new StringBuilder();
            Yaz(sb, v);
            return sb.ToString();
        }

        static void Yaz(StringBuilder sb, object v)
        {
            // Strings and dictionaries are both IEnumerable, so they must be tested before the
            // IEnumerable branch. Otherwise "ab" would be written as ["a","b"].
            if (v == null) sb.Append("null");
            else if (v is string || v is char) Metin(sb, v.ToString());
            else if (v is bool) sb.Append((bool)v ? "true" : "false");
            else if (v is double || v is float)
            {
                double x = Convert.ToDouble(v, Dk);
                // NaN and the infinities have no JSON form, so they are written as null and read
                // back as null.
                sb.Append(double.IsNaN(x) || double.IsInfinity(x) ? "null" : x.ToString("R", Dk));
            }
            else if (v is IDictionary)
            {
                sb.Append('{');
                bool ilk = true;
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    if (!ilk) sb.Append(',');
                    ilk = false;
                    // An integer key 5 is written as "5" and comes back as the string key "5".
                    Metin(sb, Convert.ToString(e.Key, Dk));
                    sb.Append(':');
                    Yaz(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (v is IEnumerable)
            {
                sb.Append('[');
                bool ilk = true;
                foreach (object o in (IEnumerable)v)
                {
                    if (!ilk) sb.Append(',');
                    ilk = false;
                    Yaz(sb, o);
                }
                sb.Append(']');
            }
            else if (v is IConvertible && !(v is DateTime)) sb.Append(Convert.ToString(v, Dk));   // tam sayılar, decimal, enum değeri
            else Metin(sb, Convert.ToString(v, Dk));
        }

        static void Metin(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20 || c > 0x7e) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        static FormatException Hata(int i) => new FormatException("Geçersiz JSON (konum " + i + ").");

        /// <summary>
        /// Only space, tab, LF and CR are skipped, so a non-breaking space is a syntax error.
        /// </summary>
        static void Bosluk(string s, ref int i)
        {
            while (i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == '\n' || s[i] == '\r')) i++;
        }

        static object Deger(string s, ref int i)
        {
            Bosluk(s, ref i);
            if (i >= s.Length) throw Hata(i);
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++; Bosluk(s, ref i);
                // Empty containers are caught before the loops, because the loops demand a key or
                // value first. Trailing commas therefore fail: {"a":1,} fails at the brace, and
                // [1,] fails in Sayi at the bracket.
                if (i < s.Length && s[i] == '}') { i++; return d; }
                while (true)
                {
                    Bosluk(s, ref i);
                    if (i >= s.Length || s[i] != '"') throw Hata(i);
                    string ad = Dizgi(s, ref i);
                    Bosluk(s, ref i);
                    if (i >= s.Length || s[i] != ':') throw Hata(i);
                    i++;
                    // A repeated key keeps the last value, so {"a":1,"a":2} gives 2.
                    d[ad] = Deger(s, ref i);
                    Bosluk(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == '}') { i++; return d; }
                    throw Hata(i);
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++; Bosluk(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return l; }
                while (true)
                {
                    l.Add(Deger(s, ref i));
                    Bosluk(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == ']') { i++; return l; }
                    throw Hata(i);
                }
            }
            if (c == '"') return Dizgi(s, ref i);
            // With a length, CompareOrdinal compares only the chars that remain. A cut-off "tru"
            // therefore falls to Sayi and fails. "truex" gives true, and Coz then fails at the x.
            if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
            if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
            if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
            return Sayi(s, ref i);
        }

        /// <summary>
        /// Enters on the opening quote and returns past the closing one. Raw chars below 0x20 are
        /// rejected, and non-ASCII chars are kept as they are.
        /// </summary>
        static string Dizgi(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;                                   // açılış tırnağı
            while (true)
            {
                if (i >= s.Length) throw Hata(i);
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c < 0x20) throw Hata(i - 1);
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) throw Hata(i);
                char k = s[i++];
                switch (k)
                {
                    case '"': case '\\': case '/': sb.Append(k); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int u;
                        // Exactly four hex digits must follow. Each escape gives one UTF-16 char,
                        // so an escaped surrogate pair rebuilds the pair.
                        if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, Dk, out u))
                            throw Hata(i);
                        sb.Append((char)u);
                        i += 4;
                        break;
                    default: throw Hata(i - 1);
                }
            }
        }

        /// <summary>
        /// Leading zeros pass, so "007" gives 7. A leading plus fails at the plus, because no digit
        /// follows it.
        /// </summary>
        static object Sayi(string s, ref int i)
        {
            int bas = i;
            if (i < s.Length && s[i] == '-') i++;
            int rakam = i;
            while (i < s.Length && s[i] >= '0' && s[i] <= '9') i++;
            if (i == rakam) throw Hata(bas);
            bool kesir = false;
            if (i < s.Length && s[i] == '.')
            {
                kesir = true; i++;
                int r = i;
                while (i < s.Length && s[i] >= '0' && s[i] <= '9') i++;
                if (i == r) throw Hata(i);
            }
            if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
            {
                kesir = true; i++;
                if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
                int r = i;
                while (i < s.Length && s[i] >= '0' && s[i] <= '9') i++;
                if (i == r) throw Hata(i);
            }
            string t = s.Substring(bas, i - bas);
            long l;
            // Only text without a fraction or exponent becomes a long, so "2.0" and "1e2" are
            // doubles. An integer beyond the long range, such as 9223372036854775808, fails
            // TryParse and falls back to a double.
            if (!kesir && long.TryParse(t, NumberStyles.AllowLeadingSign, Dk, out l)) return l;
            return double.Parse(t, NumberStyles.Float, Dk);
        }
    }
}
