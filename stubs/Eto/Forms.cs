// Eto.Forms'un yerine geçen küçük karşılık (stand-in), System.Windows.Forms üzerine yazıldı: temel denetimler.
// Yalnız EltaVio'nun çağırdığı üyeler var. Her Eto denetimi bir WinForms denetimini sarar (Yerli).
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using SD = System.Drawing;
using WF = System.Windows.Forms;

namespace Eto.Forms
{
    public enum WrapMode { None, Word }
    public enum Orientation { Horizontal, Vertical }
    public enum HorizontalAlignment { Left, Stretch }

    /// <summary>
    /// This stub's MouseEventArgs carries no data, unlike Eto's, which reports the pressed buttons
    /// and the location.
    /// </summary>
    public class MouseEventArgs : EventArgs
    {
        internal MouseEventArgs() { }
    }

    public class Cursor
    {
        internal readonly WF.Cursor Sistem;

        internal Cursor(WF.Cursor c) { Sistem = c; }
    }

    public static class Cursors
    {
        public static Cursor Pointer => new Cursor(WF.Cursors.Hand);
    }

    public abstract class Control
    {
        static readonly WF.ToolTip ipucuBileseni = new WF.ToolTip();
        internal readonly WF.Control Yerli;
        internal int istenenG = -1, istenenY = -1; // -1: kendiliğinden
        bool gorunur = true;
        Cursor imlec;

        internal Control(WF.Control yerli)
        {
            Yerli = yerli;
            yerli.MouseDown += (s, e) => MouseDown?.Invoke(this, new MouseEventArgs());
        }

        public event EventHandler<MouseEventArgs> MouseDown;

        public bool Visible { get => gorunur; set { gorunur = value; Yerli.Visible = value; Degisti(); } }
        public bool Enabled { get => Yerli.Enabled; set => Yerli.Enabled = value; }
        public string ToolTip { get => ipucuBileseni.GetToolTip(Yerli); set => ipucuBileseni.SetToolTip(Yerli, value); }
        public Cursor Cursor { get => imlec; set { imlec = value; Yerli.Cursor = value == null ? null : value.Sistem; } }
        public Color BackgroundColor { get => Color.Donustur(Yerli.BackColor); set => Yerli.BackColor = value.Sistem; }
        public int Width { get => Yerli.Width; set { istenenG = value; Degisti(); } }
        public int Height { get => Yerli.Height; set { istenenY = value; Degisti(); } }
        public Size Size
        {
            get => new Size(Width, Height);
            set { istenenG = value.Width; istenenY = value.Height; Degisti(); }
        }

        // Boyu/içeriği değişti: pencere gösteriliyorsa yerleşim yeniden yapılır.
        internal void Degisti()
        {
            var f = Yerli.FindForm();
            var w = f == null ? null : f.Tag as Window;
            if (w != null) w.DuzenleIste();
        }

        // Eto alt denetimleri (kapsayıcılar için); null: bu denetim yerli alt denetimlerini kendisi yönetir.
        internal virtual IEnumerable<Control> Cocuklar => null;

        // Yerli alt denetimleri Eto alt denetimleriyle eşler (ağaç boyunca).
        internal void Esitle()
        {
            if (Cocuklar == null) return;
            var liste = Cocuklar.Where(c => c != null).ToList();
            foreach (var k in Yerli.Controls.Cast<WF.Control>().Where(k => !liste.Any(c => c.Yerli == k)).ToList())
                Yerli.Controls.Remove(k);
            foreach (var c in liste)
            {
                if (c.Yerli.Parent != Yerli) Yerli.Controls.Add(c.Yerli);
                c.Esitle();
            }
        }

        // Verilen genişlikte (-1: sınırsız) istenen boyut; Width/Height verilmişse onlar.
        internal SD.Size Olc(int genislik)
        {
            if (!gorunur) return SD.Size.Empty;
            var s = Dogal(istenenG >= 0 ? istenenG : genislik);
            return new SD.Size(istenenG >= 0 ? istenenG : s.Width, istenenY >= 0 ? istenenY : s.Height);
        }

        internal virtual SD.Size Dogal(int genislik) => SD.Size.Empty;

        internal virtual void Yerles(SD.Rectangle r) { Yerli.Bounds = r; }

        // Metnin boyu; genişlik verilirse sözcükten kaydırılarak. && tek & sayılır (UseMnemonic).
        internal static SD.Size MetinOlc(WF.Control k, int genislik)
        {
            string t = string.IsNullOrEmpty(k.Text) ? " " : k.Text;
            var b = WF.TextFormatFlags.NoPadding;
            if (genislik < 0) return WF.TextRenderer.MeasureText(t, k.Font, SD.Size.Empty, b);
            var s = WF.TextRenderer.MeasureText(t, k.Font, new SD.Size(Math.Max(1, genislik), int.MaxValue), b | WF.TextFormatFlags.WordBreak);
            return new SD.Size(Math.Min(s.Width, genislik), s.Height);
        }
    }

    // Metinli denetimlerin ortak tabanı; && tek & görünür (WinForms UseMnemonic).
    public abstract class TextControl : Control
    {
        readonly int[] pay; // metne eklenen genişlik/yükseklik, en küçük genişlik/yükseklik
        string metin;

        internal TextControl(WF.Control yerli, params int[] pay) : base(yerli) { this.pay = pay; }

        public string Text
        {
            get => metin;
            set { metin = value; Yerli.Text = value; Degisti(); }
        }

        internal override SD.Size Dogal(int genislik)
        {
            var s = MetinOlc(Yerli, (this as Label)?.Wrap == WrapMode.Word ? genislik : -1);
            return new SD.Size(Math.Max(pay[2], s.Width + pay[0]), Math.Max(pay[3], s.Height + pay[1]));
        }
    }

    public class Label : TextControl
    {
        Font yazi;
        Color renk;
        WrapMode sarma = WrapMode.Word;

        public Label() : base(new WF.Label { AutoSize = false }, 2, 2, 0, 0) { }

        public Font Font { get => yazi; set { yazi = value; Yerli.Font = value.Sistem; Degisti(); } }
        public Color TextColor { get => renk; set { renk = value; Yerli.ForeColor = value.Sistem; } }
        public WrapMode Wrap { get => sarma; set { sarma = value; Degisti(); } }
    }

    public class Button : TextControl
    {
        public Button() : base(new WF.Button(), 24, 10, 80, 26) { Yerli.Click += (s, e) => Click?.Invoke(this, EventArgs.Empty); }

        public event EventHandler<EventArgs> Click;
    }

    public class LinkButton : TextControl
    {
        // Mono'nun LinkLabel'ı son harfi kırpar: bağlantı mavi bir etiket.
        public LinkButton() : base(new WF.Label { AutoSize = false, ForeColor = SD.Color.Blue, Cursor = WF.Cursors.Hand }, 2, 0, 0, 0)
        {
            Yerli.Click += (s, e) => Click?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> Click;
    }

    public class CheckBox : TextControl
    {
        public CheckBox() : base(new WF.CheckBox(), 24, 6, 0, 24)
        {
            ((WF.CheckBox)Yerli).CheckedChanged += (s, e) => CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> CheckedChanged;
        /// <summary>
        /// In this stub the getter never gives null, and setting null unchecks the box. In Eto,
        /// null stands for the indeterminate state of a three-state check box.
        /// </summary>
        public bool? Checked { get => ((WF.CheckBox)Yerli).Checked; set => ((WF.CheckBox)Yerli).Checked = value == true; }
    }

    // RadioButtonList.Items: yalnız metin ekleme.
    public class ListItemCollection
    {
        readonly RadioButtonList sahip;

        internal ListItemCollection(RadioButtonList sahip) { this.sahip = sahip; }

        public void Add(string text) { sahip.Ekle(text); }
    }

    public class RadioButtonList : Control
    {
        readonly List<WF.RadioButton> dugmeler = new List<WF.RadioButton>();
        Orientation yon;
        Size aralik;

        public RadioButtonList() : base(new WF.Panel()) { Items = new ListItemCollection(this); }

        public ListItemCollection Items { get; private set; }
        public Orientation Orientation { get => yon; set { yon = value; Degisti(); } }
        public Size Spacing { get => aralik; set { aralik = value; Degisti(); } }
        public int SelectedIndex
        {
            get => dugmeler.FindIndex(d => d.Checked);
            set { for (int i = 0; i < dugmeler.Count; i++) dugmeler[i].Checked = i == value; }
        }

        internal void Ekle(string metin)
        {
            var d = new WF.RadioButton { Text = metin, AutoSize = false };
            dugmeler.Add(d);
            Yerli.Controls.Add(d);
            Degisti();
        }

        // Düğmelerin konumları ve toplam boy.
        SD.Size Diz(List<SD.Rectangle> yerler)
        {
            int x = 0, y = 0, en = 0, boy = 0;
            foreach (var d in dugmeler)
            {
                var m = MetinOlc(d, -1);
                var r = new SD.Rectangle(x, y, m.Width + 24, Math.Max(22, m.Height + 4));
                if (yerler != null) yerler.Add(r);
                if (yon == Orientation.Vertical) y = r.Bottom + aralik.Height; else x = r.Right + aralik.Width;
                en = Math.Max(en, r.Right);
                boy = Math.Max(boy, r.Bottom);
            }
            return new SD.Size(en, boy);
        }

        internal override SD.Size Dogal(int genislik) => Diz(null);

        internal override void Yerles(SD.Rectangle r)
        {
            base.Yerles(r);
            var yerler = new List<SD.Rectangle>();
            Diz(yerler);
            for (int i = 0; i < dugmeler.Count; i++) dugmeler[i].Bounds = yerler[i];
        }
    }

    public class ImageView : Control
    {
        Bitmap resim;

        public ImageView() : base(new WF.PictureBox { SizeMode = WF.PictureBoxSizeMode.Zoom }) { }

        /// <summary>
        /// This stub types Image as Bitmap, while Eto's ImageView.Image takes any Image.
        /// </summary>
        public Bitmap Image
        {
            get => resim;
            set { resim = value; ((WF.PictureBox)Yerli).Image = value == null ? null : value.Sistem; Degisti(); }
        }

        internal override SD.Size Dogal(int genislik) => resim == null ? SD.Size.Empty : new SD.Size(resim.Width, resim.Height);
    }
}
