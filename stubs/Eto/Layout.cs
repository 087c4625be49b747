// Eto.Forms'un yerine geçen küçük karşılık (stand-in), System.Windows.Forms üzerine yazıldı: kapsayıcılar ve
// pencereler; yalnız EltaVio'nun çağırdığı üyeler. Yerleşimi bu kod hesaplar: Olc (boy), Yerles (konum).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eto.Drawing;
using SD = System.Drawing;
using WF = System.Windows.Forms;

namespace Eto.Forms
{
    // Değişince haber veren liste.
    sealed class Kume<T> : Collection<T>
    {
        readonly Action degisti;

        internal Kume(Action degisti) { this.degisti = degisti; }

        protected override void InsertItem(int i, T o) { base.InsertItem(i, o); degisti(); }
        protected override void RemoveItem(int i) { base.RemoveItem(i); degisti(); }
    }

    public class Panel : Control
    {
        Control icerik;
        Padding dolgu;

        public Panel() : this(new WF.Panel()) { }

        internal Panel(WF.Control yerli) : base(yerli) { }

        public Control Content { get => icerik; set { icerik = value; Degisti(); } }
        public Padding Padding { get => dolgu; set { dolgu = value; Degisti(); } }

        internal override IEnumerable<Control> Cocuklar => new[] { icerik };

        internal override SD.Size Dogal(int genislik)
        {
            var s = icerik == null ? SD.Size.Empty : icerik.Olc(genislik < 0 ? -1 : Math.Max(0, genislik - dolgu.Yatay));
            return new SD.Size(s.Width + dolgu.Yatay, s.Height + dolgu.Dikey);
        }

        internal override void Yerles(SD.Rectangle r)
        {
            base.Yerles(r);
            IcYerles();
        }

        internal void IcYerles()
        {
            var c = Yerli.ClientSize;
            if (icerik != null)
                icerik.Yerles(new SD.Rectangle(dolgu.Sol, dolgu.Ust, Math.Max(0, c.Width - dolgu.Yatay), Math.Max(0, c.Height - dolgu.Dikey)));
        }
    }

    public class StackLayout : Control
    {
        Orientation yon = Orientation.Vertical;
        HorizontalAlignment hizalama;
        int aralik;

        public StackLayout() : base(new WF.Panel()) { Items = new Kume<Control>(Degisti); }

        /// <summary>
        /// This stub's Items holds controls directly. In Eto the items are StackLayoutItem entries,
        /// which also carry per-item alignment and expand settings.
        /// </summary>
        public Collection<Control> Items { get; private set; }
        public Orientation Orientation { get => yon; set { yon = value; Degisti(); } }
        public HorizontalAlignment HorizontalContentAlignment { get => hizalama; set { hizalama = value; Degisti(); } }
        public int Spacing { get => aralik; set { aralik = value; Degisti(); } }

        internal override IEnumerable<Control> Cocuklar => Items;

        // Öğelerin yerleri (gizli öğe: boş dikdörtgen) ve toplam boy.
        SD.Size Diz(int genislik, List<SD.Rectangle> yerler)
        {
            bool yatay = yon == Orientation.Horizontal;
            int x = 0, y = 0, en = 0, boy = 0;
            foreach (var c in Items)
            {
                var r = SD.Rectangle.Empty;
                if (c != null && c.Visible)
                {
                    var s = c.Olc(yatay ? -1 : genislik);
                    if (!yatay && genislik >= 0) s.Width = hizalama == HorizontalAlignment.Stretch ? genislik : Math.Min(s.Width, genislik);
                    r = new SD.Rectangle(new SD.Point(x, y), s);
                    if (yatay) x = r.Right + aralik; else y = r.Bottom + aralik;
                    en = Math.Max(en, r.Right);
                    boy = Math.Max(boy, r.Bottom);
                }
                if (yerler != null) yerler.Add(r);
            }
            return new SD.Size(en, boy);
        }

        internal override SD.Size Dogal(int genislik) => Diz(genislik, null);

        internal override void Yerles(SD.Rectangle r)
        {
            base.Yerles(r);
            var yerler = new List<SD.Rectangle>();
            Diz(r.Width, yerler);
            for (int i = 0; i < Items.Count; i++)
                if (Items[i] != null && Items[i].Visible) Items[i].Yerles(yerler[i]);
        }
    }

    public class TableCell
    {
        internal readonly Control Icerik;
        internal readonly bool Olcekli;

        public TableCell(Control control, bool scaleWidth = false) { Icerik = control; Olcekli = scaleWidth; }

        public static implicit operator TableCell(Control control) => new TableCell(control);
    }

    public class TableRow
    {
        internal TableLayout Sahip;
        bool olcekli;

        public TableRow() { Cells = new Kume<TableCell>(() => { if (Sahip != null) Sahip.Degisti(); }); }

        public TableRow(params TableCell[] cells) : this() { foreach (var h in cells) Cells.Add(h); }

        public Collection<TableCell> Cells { get; private set; }
        public bool ScaleHeight { get => olcekli; set { olcekli = value; if (Sahip != null) Sahip.Degisti(); } }
    }

    // Izgara: ölçekli sütunlar artan genişliği, ölçekli satırlar artan yüksekliği eşit paylaşır;
    // hiçbiri ölçekli değilse sonuncusu ölçeklidir. Denetim hücresini doldurur.
    public class TableLayout : Control
    {
        Size aralik;

        public TableLayout() : base(new WF.Panel())
        {
            Rows = new Kume<TableRow>(() => { foreach (var s in Rows) s.Sahip = this; Degisti(); });
        }

        public TableLayout(params TableRow[] rows) : this() { foreach (var s in rows) Rows.Add(s); }

        public Collection<TableRow> Rows { get; private set; }
        public Size Spacing { get => aralik; set { aralik = value; Degisti(); } }

        internal override IEnumerable<Control> Cocuklar => Rows.SelectMany(s => s.Cells).Where(h => h != null).Select(h => h.Icerik);

        static Control Hucre(TableRow s, int i) => i < s.Cells.Count && s.Cells[i] != null ? s.Cells[i].Icerik : null;

        // Aralıklarla toplam boy.
        static int Toplam(int[] olcu, int ara) => olcu.Sum() + ara * Math.Max(0, olcu.Length - 1);

        // Verilen alanda (-1: sınırsız) artanı ölçeklilere paylaştırır.
        static void Paylastir(int[] olcu, bool[] olcekli, int alan, int ara)
        {
            if (alan < 0) return;
            if (!olcekli.Contains(true) && olcekli.Length > 0) olcekli[olcekli.Length - 1] = true;
            int n = olcekli.Count(o => o), artan = alan - Toplam(olcu.Select((o, i) => olcekli[i] ? 0 : o).ToArray(), ara);
            for (int i = 0, k = 0; i < olcu.Length; i++)
                if (olcekli[i]) olcu[i] = Math.Max(0, artan / n + (++k == n ? artan % n : 0));
        }

        void Izgara(int genislik, int yukseklik, out int[] en, out int[] boy)
        {
            int sutun = Rows.Count == 0 ? 0 : Rows.Max(s => s.Cells.Count);
            en = new int[sutun];
            boy = new int[Rows.Count];
            var olcekliS = new bool[sutun];
            foreach (var s in Rows)
                for (int i = 0; i < s.Cells.Count; i++)
                {
                    if (s.Cells[i] != null && s.Cells[i].Olcekli) olcekliS[i] = true;
                    var c = Hucre(s, i);
                    if (c != null) en[i] = Math.Max(en[i], c.Olc(-1).Width);
                }
            Paylastir(en, olcekliS, genislik, aralik.Width);
            for (int j = 0; j < Rows.Count; j++)
                for (int i = 0; i < sutun; i++)
                {
                    var c = Hucre(Rows[j], i);
                    if (c != null) boy[j] = Math.Max(boy[j], c.Olc(en[i]).Height);
                }
            Paylastir(boy, Rows.Select(s => s.ScaleHeight).ToArray(), yukseklik, aralik.Height);
        }

        internal override SD.Size Dogal(int genislik)
        {
            int[] en, boy;
            Izgara(genislik, -1, out en, out boy);
            return new SD.Size(Toplam(en, aralik.Width), Toplam(boy, aralik.Height));
        }

        internal override void Yerles(SD.Rectangle r)
        {
            base.Yerles(r);
            int[] en, boy;
            Izgara(r.Width, r.Height, out en, out boy);
            for (int j = 0, y = 0; j < Rows.Count; y += boy[j] + aralik.Height, j++)
                for (int i = 0, x = 0; i < en.Length; x += en[i] + aralik.Width, i++)
                {
                    var c = Hucre(Rows[j], i);
                    if (c != null && c.Visible) c.Yerles(new SD.Rectangle(x, y, en[i], boy[j]));
                }
        }
    }

    public abstract class Window : Panel
    {
        SD.Size? istemci;
        Window sahip;
        Icon simge;
        bool istendi;

        internal Window() : base(new WF.Form
        {
            StartPosition = WF.FormStartPosition.CenterScreen,
            Font = Fonts.Sans(8.25f).Sistem   // WinForms'in varsayılan boyu
        })
        {
            Pencere.Tag = this;
            Pencere.FormClosed += (s, e) => Closed?.Invoke(this, EventArgs.Empty);
        }

        internal WF.Form Pencere => (WF.Form)Yerli;

        public event EventHandler<EventArgs> Closed;

        public string Title { get => Pencere.Text; set => Pencere.Text = value; }
        public bool Resizable
        {
            get => Pencere.FormBorderStyle == WF.FormBorderStyle.Sizable;
            set => Pencere.FormBorderStyle = value ? WF.FormBorderStyle.Sizable : WF.FormBorderStyle.FixedSingle;
        }
        public bool Minimizable { get => Pencere.MinimizeBox; set => Pencere.MinimizeBox = value; }
        public bool Maximizable { get => Pencere.MaximizeBox; set => Pencere.MaximizeBox = value; }
        public Window Owner { get => sahip; set { sahip = value; Pencere.Owner = value == null ? null : value.Pencere; } }
        public Icon Icon { get => simge; set { simge = value; Pencere.Icon = value == null ? null : value.Sistem; } }
        public Size ClientSize
        {
            get => new Size(Pencere.ClientSize.Width, Pencere.ClientSize.Height);
            set { istemci = new SD.Size(value.Width, value.Height); Degisti(); }
        }
        public Point Location
        {
            get => new Point(Pencere.Location.X, Pencere.Location.Y);
            set { Pencere.StartPosition = WF.FormStartPosition.Manual; Pencere.Location = new SD.Point(value.X, value.Y); }
        }

        public void Close() => Pencere.Close();

        public void BringToFront()
        {
            Pencere.BringToFront();
            Pencere.Activate();
        }

        // Değişiklikler birikir, tek seferde yerleşir (pencere kurulmadıysa Show yerleştirir).
        internal void DuzenleIste()
        {
            if (istendi || !Pencere.IsHandleCreated) return;
            istendi = true;
            Pencere.BeginInvoke(new Action(Duzenle));
        }

        // Pencere boyu: ClientSize verildiyse o; Width verildiyse genişlik sabit, boy içerikten; yoksa içerikten.
        internal void Duzenle()
        {
            istendi = false;
            if (Pencere.IsDisposed) return;
            Esitle();
            int g = istenenG < 0 ? -1 : istenenG - Pencere.Width + Pencere.ClientSize.Width;
            var s = istemci ?? Dogal(g);
            if (!istemci.HasValue && g >= 0) s.Width = g;
            if (Pencere.ClientSize != s) Pencere.ClientSize = s;
            IcYerles();
        }
    }

    public class Form : Window
    {
        public void Show()
        {
            Duzenle();
            Pencere.Show();
            Duzenle(); // kenar payı pencere kurulunca kesinleşir
        }
    }
}
