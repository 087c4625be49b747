// Eto.Drawing'in yerine geçen küçük karşılık (stand-in), System.Drawing/WinForms üzerine yazıldı:
// yalnız EltaVio'nun çağırdığı üyeler var.
using System;
using SD = System.Drawing;

namespace Eto.Drawing
{
    // Renk; bileşenler 0–1 arası.
    public struct Color
    {
        public float R { get; private set; }
        public float G { get; private set; }
        public float B { get; private set; }
        public float A { get; private set; }

        // Sıra: kırmızı, yeşil, mavi, saydamlık (0–255).
        public static Color FromArgb(int red, int green, int blue, int alpha = 255)
        {
            return new Color { R = red / 255f, G = green / 255f, B = blue / 255f, A = alpha / 255f };
        }

        static int Bayt(float f) => (int)(f * 255 + 0.5f);

        internal SD.Color Sistem => SD.Color.FromArgb(Bayt(A), Bayt(R), Bayt(G), Bayt(B));

        internal static Color Donustur(SD.Color c) => FromArgb(c.R, c.G, c.B, c.A);
    }

    public static class Colors
    {
        public static Color White => Color.FromArgb(255, 255, 255);
        public static Color Gray => Color.FromArgb(128, 128, 128);
    }

    public static class SystemColors
    {
        public static Color ControlBackground => Color.Donustur(SD.SystemColors.Control);
    }

    public class Bitmap
    {
        internal readonly SD.Bitmap Sistem;

        public Bitmap(string path) { Sistem = new SD.Bitmap(path); }

        public int Width => Sistem.Width;
        public int Height => Sistem.Height;
    }

    public class Icon
    {
        internal readonly SD.Icon Sistem;

        // Ölçek yok sayılır: simge doğrudan resimden kurulur.
        public Icon(float scale, Bitmap bitmap) { Sistem = SD.Icon.FromHandle(bitmap.Sistem.GetHicon()); }
    }

    [Flags]
    public enum FontStyle { None = 0, Bold = 1 }

    public class Font
    {
        internal readonly SD.Font Sistem;

        internal Font(SD.Font f) { Sistem = f; }
    }

    public static class Fonts
    {
        // Windows'un yazı tipine yakın genişlikte olsun diye varsa Liberation Sans (fonts-liberation).
        static readonly SD.FontFamily Aile = Array.Find(SD.FontFamily.Families, a => a.Name == "Liberation Sans") ?? SD.FontFamily.GenericSansSerif;

        public static Font Sans(float size, FontStyle style = FontStyle.None)
        {
            return new Font(new SD.Font(Aile, size, (SD.FontStyle)style, SD.GraphicsUnit.Point));
        }
    }

    public struct Size
    {
        public Size(int width, int height) : this() { Width = width; Height = height; }

        public int Width { get; set; }
        public int Height { get; set; }
    }

    public struct Padding
    {
        /// <summary>
        /// The sides are internal in this stub, while Eto's Padding exposes public Left, Top, Right
        /// and Bottom.
        /// </summary>
        internal readonly int Sol, Ust, Sag, Alt;

        public Padding(int all) : this(all, all) { }
        public Padding(int horizontal, int vertical) { Sol = Sag = horizontal; Ust = Alt = vertical; }

        internal int Yatay => Sol + Sag;
        internal int Dikey => Ust + Alt;
    }

    public struct Point
    {
        internal readonly int X, Y;

        /// <summary>
        /// X, Y and this constructor are internal in this stub, so other code cannot build a Point
        /// from coordinates. In Eto they are public.
        /// </summary>
        internal Point(int x, int y) { X = x; Y = y; }
    }
}
