/*
 * Builds and refreshes a single Rhino-owned Eto window that shows licence status, account actions,
 * a free/paid plan comparison, update status and legal text. Goster allows at most one instance
 * through the static acik field: it refreshes and raises an open window, or creates a new one. The
 * constructor builds every control once, picks theme colors from KoyuTema, subscribes Yenile to
 * Lisans.Degisti and DilDegisti to Dil.Degisti, and drops both subscriptions on Closed. Yenile and
 * GuncellemeYenile only rewrite texts, colors and visibility of existing controls from Lisans and
 * Guncelleme state. A language change instead rebuilds the whole window, because texts set through
 * Dil.T at construction are never rewritten.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;

namespace PrilaVan
{
    /// <summary>
    /// Hesap penceresi: lisans durumu, giriş/çıkış, plan karşılaştırması, güncellemeler ve ürün bilgisi.
    /// </summary>
    internal class HesapFormu : Form
    {
        /// <summary>
        /// The one open instance, or null. Goster and DilDegisti set it. The Closed handler clears
        /// it only while it still points at the closing form, so a replaced window that closes
        /// later cannot clear its successor.
        /// </summary>
        static HesapFormu acik;

        // Hesap alanı
        readonly Label durum;
        /// <summary>
        /// Their visibility and, for bBagla and bAbone, their text are reset on every Yenile
        /// according to the sign-in and approval state.
        /// </summary>
        readonly Button bBagla, bYenile, bCikis, bAbone, bIptal;
        // Üst rozet
        readonly Panel rozet;
        readonly Label rozetYazi;
        // Plan karşılaştırması
        readonly Label baslikUcretsiz, baslikUcretli;
        readonly Label altBilgi;
        // Güncellemeler alanı
        readonly Label gDurum, gNotlar;
        readonly CheckBox gOto;
        readonly Button gDenetle, gKur, gPaket;
        /// <summary>
        /// True while GuncellemeYenile writes gOto.Checked, so the CheckedChanged handler does not
        /// echo that programmatic value back into Guncelleme.Otomatik.
        /// </summary>
        bool gYukleniyor;
        /// <summary>
        /// Assigned once in the constructor. Yenile recolors their backgrounds to mark the current
        /// plan.
        /// </summary>
        Panel kutuUcretsiz, kutuUcretli;
        /// <summary>
        /// Background of the plan box that matches the current plan. The other box keeps vurgu.
        /// </summary>
        Color etkinKutu;
        /// <summary>
        /// Decided once in the constructor. An open window keeps its colors until it is rebuilt.
        /// </summary>
        readonly bool koyu;
        readonly Color soluk, cizgi, vurgu, yaziRengi;

        /// <summary>Eto &amp; geçiş öneklerinden kaçar: &amp; başka metin alanına taşınırken kaybolmasın.</summary>
        static string Amp(string s)
        {
            // Doubling the ampersand makes Eto show one literal ampersand instead of treating it
            // as a mnemonic prefix, so "A & B" becomes "A && B". Null becomes an empty string.
            return (s ?? "").Replace("&", "&&");
        }

        /// <summary>Dile göre metin seçimi: TR alanı tr, EN alanı en doluysa onu verir, değilse tr.</summary>
        static string Sec(string tr, string en)
        {
            // With English active and en set to null or "", the Turkish text is returned.
            return Dil.En && !string.IsNullOrEmpty(en) ? en : tr;
        }

        /// <summary>Büyük harfe çevirir: Türkçe harfli sözcükler ve Türkçede marka/plan adı olmayan sözcükler tr-TR kuralıyla,
        /// diğerleri değişmez kültürle.</summary>
        static string Buyuk(string s)
        {
            // The known-word set is rebuilt on every call from the product and plan names.
            // Example: in Turkish mode a brand word "Lite" in the set becomes "LITE" (invariant),
            // while an ordinary word "bilgi" becomes "BİLGİ" (tr-TR). Any word with a Turkish
            // letter, such as "üyesi", always becomes "ÜYESİ".
            var tr = new CultureInfo("tr-TR"); // i → İ kuralı
            var d = Lisans.Ayar;
            var bilinenler = new HashSet<string>(StringComparer.Ordinal);
            {
                string ucretliAd = "";
                // The delegate is called with the current Lisans.Seviye. If it throws, the
                // exception is swallowed and only its words are missing from the set.
                try { ucretliAd = d.UcretliPlanAdi?.Invoke(Lisans.Seviye) ?? ""; }
                catch { }
                foreach (string m in new[] { d.Ad, d.PlanUcretsiz, d.PlanUcretli, d.PlanUcretsizEn, d.PlanUcretliEn, ucretliAd })
                    foreach (Match k in Regex.Matches(m ?? "", @"\w+"))
                        bilinenler.Add(k.Value);
            }
            // Only runs of word characters are replaced, so spaces and punctuation pass through
            // unchanged.
            return Regex.Replace(s ?? "", @"\w+", w =>
            {
                string v = w.Value;
                if (v.IndexOfAny("çğıöşüÇĞİÖŞÜ".ToCharArray()) >= 0) return v.ToUpper(tr);
                return !bilinenler.Contains(v) && !Dil.En ? v.ToUpper(tr) : v.ToUpperInvariant();
            });
        }

        /// <summary>Dile göre dizi seçimi (boş EN dizisi → TR).</summary>
        static string[] Sec(string[] tr, string[] en)
        {
            // A null or zero-length English array counts as absent and falls back to the Turkish
            // one.
            return Dil.En && en != null && en.Length > 0 ? en : tr;
        }

        public static void Goster()
        {
            // Reuses the existing window rather than opening a second one.
            if (acik != null)
            {
                acik.Yenile();
                acik.BringToFront();
                return;
            }
            acik = new HesapFormu();
            acik.Show();
        }

        void DilDegisti()
        {
            // Dil değişince pencereyi UI iş parçacığında aynı konumda yeniden kur.
            try
            {
                // The rebuild is queued on Rhino's UI thread, whatever thread raised the event.
                // Errors both here and inside the callback are swallowed.
                RhinoApp.InvokeOnUiThread(new Action(() =>
                {
                    try
                    {
                        // This also turns a second queued call for the same old form into a no-op,
                        // because acik already points at the new form.
                        if (!ReferenceEquals(acik, this)) return; // pencere bu arada kapandı
                        var konum = Location;
                        // Closing raises Closed, which unsubscribes this form and clears acik. The
                        // new form subscribes itself in its own constructor.
                        Close();
                        acik = null;
                        var yeni = new HesapFormu();
                        // If the old position cannot be applied, the new window keeps its default
                        // placement.
                        try { yeni.Location = konum; } catch { }
                        yeni.Show();
                        acik = yeni;
                    }
                    catch { }
                }));
            }
            catch { }
        }

        /// <summary>Rhino koyu temada mı (HostUtils; yoksa sistem zemininin parlaklığına bakılır).</summary>
        static bool KoyuTema()
        {
            try
            {
                // The property is looked up by reflection, so a missing RunningInDarkMode falls
                // through to the color test below instead of failing.
                var p = typeof(HostUtils).GetProperty("RunningInDarkMode");
                if (p != null) return (bool)p.GetValue(null, null);
            }
            catch { }
            try
            {
                var c = SystemColors.ControlBackground;
                // Eto color components run from 0 to 1. Pure black gives 0 (dark) and white gives
                // 1.0 (light), with 0.5 as the threshold.
                return (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) < 0.5;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Araç logo/resmi: LogoKlasoru / dosya; yoksa null.</summary>
        static Bitmap Resim(string ad)
        {
            try
            {
                // An empty folder or name, a missing file or any load error all return null.
                // Callers treat null as "no image".
                string klasor = Lisans.Ayar.LogoKlasoru;
                if (string.IsNullOrEmpty(klasor) || string.IsNullOrEmpty(ad)) return null;
                string dosya = Path.Combine(klasor, ad);
                return File.Exists(dosya) ? new Bitmap(dosya) : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Dosyadaki logo, yükseklik sabit (en-boy korunur); yoksa metin etiketi.</summary>
        static Control Logo(string dosya, int yukseklik, string url, string ipucu, string yedekMetin)
        {
            Bitmap bmp = Resim(dosya);
            Control kontrol;
            if (bmp != null)
            {
                // Width keeps the aspect ratio at the given height. A 300×100 image at height 30
                // gives 90. The Max calls keep a zero height from dividing and the width at least
                // 1.
                int genislik = Math.Max(1, (int)Math.Round(yukseklik * (double)bmp.Width / Math.Max(1, bmp.Height)));
                kontrol = new ImageView { Image = bmp, Size = new Size(genislik, yukseklik) };
            }
            else
            {
                kontrol = new Label
                {
                    Text = Amp(yedekMetin),
                    Font = Fonts.Sans(10, FontStyle.Bold)
                };
            }
            // Without a URL the control is only decorative and gets no pointer cursor, tooltip or
            // handler.
            if (!string.IsNullOrEmpty(url))
            {
                kontrol.Cursor = Cursors.Pointer;
                kontrol.ToolTip = ipucu + " — " + url;
                // A mouse press anywhere on the image or fallback label opens the URL in the
                // browser.
                kontrol.MouseDown += (s, e) => Lisans.TarayiciAc(url);
            }
            return kontrol;
        }

        /// <summary>Dış bağlantı: tıklanınca tarayıcıda açılır; ipucu tam adres.</summary>
        static LinkButton Baglanti(string metin, string url)
        {
            var lb = new LinkButton { Text = Amp(metin), ToolTip = url };
            lb.Click += (s, e) => Lisans.TarayiciAc(url);
            return lb;
        }

        Control Ayrac()
        {
            // A 1-pixel-high strip in the theme line color. It is an instance method because it
            // needs cizgi.
            return new Panel { Height = 1, BackgroundColor = cizgi };
        }

        /// <summary>Bölüm başlığı: küçük, kalın, büyük harfli ve soluk renkte.</summary>
        Label Bolum(string metin)
        {
            // The text is uppercased with the culture rule directly, not through Buyuk. In Turkish
            // mode every word, brand names included, follows tr-TR casing.
            return new Label
            {
                Text = Amp(metin.ToUpper(Dil.En ? CultureInfo.InvariantCulture : new CultureInfo("tr-TR"))),
                Font = Fonts.Sans(8.5f, FontStyle.Bold),
                TextColor = soluk
            };
        }

        /// <summary>Metin satırı; küçükse soluk renkte.</summary>
        Label Satir(string metin, bool kucuk = false)
        {
            return new Label
            {
                Text = Amp(metin),
                Wrap = WrapMode.Word,
                Font = Fonts.Sans(kucuk ? 8.5f : 9f),
                TextColor = kucuk ? soluk : yaziRengi
            };
        }

        /// <summary>Planın içindeki madde listesi (yoksa liste=[tek satırlık metin]): bir madde bir satır.</summary>
        Panel PlanSutunu(Label baslik, string[] maddeler, string metin)
        {
            // The header label is always the first item. Bullet rows follow.
            var sutun = new StackLayout
            {
                Spacing = 3,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items = { baslik }
            };
            // A null or empty list falls back to a one-item list holding metin. Blank entries are
            // skipped, so when metin is blank too the box shows only its header.
            foreach (string madde in maddeler != null && maddeler.Length > 0 ? maddeler : new[] { metin })
                if (!string.IsNullOrWhiteSpace(madde))
                {
                    sutun.Items.Add(Satir("•  " + madde));
                }
            // Starts in the neutral vurgu color. Yenile switches it to etkinKutu when this plan is
            // current.
            return new Panel
            {
                Content = sutun,
                Padding = new Padding(10, 8),
                BackgroundColor = vurgu
            };
        }

        HesapFormu()
        {
            // All readonly controls are created first, so the helper methods and event lambdas
            // below can refer to them.
            durum = new Label { Wrap = WrapMode.Word };
            bBagla = new Button { Text = Dil.T("Tarayıcıda giriş yap / üye ol", "Sign in / sign up in browser"), Width = 230 };
            bYenile = new Button { Text = Dil.T("Yenile", "Refresh") };
            bCikis = new Button { Text = Dil.T("Çıkış yap", "Sign out") };
            bAbone = new Button { Text = Dil.T("Abonelik al", "Subscribe") };
            bIptal = new Button { Text = Dil.T("Vazgeç", "Cancel") };
            rozet = new Panel { Padding = new Padding(10, 4) };
            rozetYazi = new Label { Font = Fonts.Sans(9, FontStyle.Bold) };
            baslikUcretsiz = new Label { Font = Fonts.Sans(9.5f, FontStyle.Bold) };
            baslikUcretli = new Label { Font = Fonts.Sans(9.5f, FontStyle.Bold) };
            altBilgi = new Label { Font = Fonts.Sans(8) };
            gDurum = new Label { Wrap = WrapMode.Word };
            gNotlar = new Label { Wrap = WrapMode.Word, Font = Fonts.Sans(8.5f) };
            gOto = new CheckBox { Text = Dil.T("Güncellemeleri otomatik indir ve kur", "Automatically download and install updates") };
            gDenetle = new Button { Text = Dil.T("Şimdi denetle", "Check now") };
            gKur = new Button { Text = Dil.T("Güncellemeyi kur", "Install update") };
            gPaket = new Button { Text = Dil.T("Paket Yöneticisi", "Package Manager") };

            var urun = Lisans.Ayar;
            // Every theme color below depends on this one check.
            koyu = KoyuTema();
            soluk = koyu ? Color.FromArgb(160, 160, 160) : Color.FromArgb(105, 105, 105);
            cizgi = koyu ? Color.FromArgb(75, 75, 75) : Color.FromArgb(214, 214, 214);
            vurgu = koyu ? Color.FromArgb(52, 52, 52) : Color.FromArgb(244, 244, 244);
            etkinKutu = koyu ? Color.FromArgb(36, 62, 48) : Color.FromArgb(228, 244, 234);
            yaziRengi = koyu ? Color.FromArgb(232, 232, 232) : Color.FromArgb(32, 32, 32);
            // Temaya takılan metin alanları bu doğal zeminde de okunaklı kalsın.
            durum.TextColor = yaziRengi;

            Title = urun.Ad + Dil.T(" — hesap ve lisans", " — account and licence");
            Resizable = false;
            Minimizable = false;
            Maximizable = false;
            Padding = new Padding(18, 16);
            // The window is owned by Rhino's main window when that is available. Failures leave it
            // unowned.
            try { Owner = RhinoEtoApp.MainWindow; } catch { }
            try { this.UseRhinoStyle(); } catch { }

            try
            {
                var ikon = Resim(urun.UrunLogo);
                // The product logo becomes the window icon at scale 1. If there is no logo, the
                // default icon stays.
                if (ikon != null) Icon = new Icon(1f, ikon);
            }
            catch { }

            // Üst şerit
            var ad = new Label
            {
                Text = Amp(urun.Ad),
                Font = Fonts.Sans(17, FontStyle.Bold),
                TextColor = yaziRengi
            };
            string aciklama = Sec(urun.Aciklama, urun.AciklamaEn);
            // Example: description "Tool" and version 1.2 give "Tool  ·  version 1.2". An empty
            // description gives just "version 1.2".
            var altYazi = Satir((string.IsNullOrEmpty(aciklama) ? "" : aciklama + "  ·  ")
                                + Dil.T("sürüm ", "version ") + urun.Surum, true);
            var metinYigini = new StackLayout
            {
                Spacing = 1,
                Items = { ad, altYazi }
            };
            rozet.Content = rozetYazi;
            // The name column stretches. The badge sits in a nested table whose empty scaling row
            // keeps it pinned to the top.
            var ustSatir = new TableLayout
            {
                Spacing = new Size(12, 0),
                Rows =
                {
                    new TableRow(
                        new TableCell(metinYigini, true),
                        new TableCell(new TableLayout(
                            new TableRow(new TableCell(rozet)),
                            new TableRow { ScaleHeight = true })))
                }
            };

            // Araç logosu varsa adın soluna, 52×52.
            var aracLogo = Resim(urun.UrunLogo);
            // The logo cell goes in at index 0, left of the name. A separate bitmap is loaded,
            // apart from the one used for the icon.
            if (aracLogo != null)
                ustSatir.Rows[0].Cells.Insert(0, new TableCell(new ImageView
                {
                    Image = aracLogo,
                    Size = new Size(52, 52)
                }));

            // Eylemler
            bBagla.Click += (s, e) => { Lisans.BaglamayiBaslat(); Yenile(); };
            bIptal.Click += (s, e) => Lisans.BaglamayiIptal();
            // The button stays disabled while the request is awaited. Yenile re-enables it, so a
            // second click cannot start a parallel refresh.
            bYenile.Click += async (s, e) => { bYenile.Enabled = false; await Lisans.YenileAsync(); Yenile(); };
            bCikis.Click += (s, e) => { Lisans.CikisYap(); Yenile(); };
            bAbone.Click += (s, e) => Lisans.TarayiciAc(Lisans.AbonelikUrl);
            var eylemler = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                Items = { bBagla, bIptal, bYenile, bCikis, bAbone }
            };

            // Güncelleme eylemleri
            gOto.CheckedChanged += (s, e) => { if (!gYukleniyor) Guncelleme.Otomatik = gOto.Checked == true; };
            // The check task is not awaited. Yenile runs as soon as the call returns.
            gDenetle.Click += (s, e) => { Guncelleme.DenetleAsync(false, true); Yenile(); };
            gKur.Click += (s, e) => { Guncelleme.KurAsync(); Yenile(); };
            gPaket.Click += (s, e) =>
            {
                // Runs Rhino's Package Manager command without echoing it. Errors are ignored.
                try { RhinoApp.RunScript("_PackageManager", false); } catch { }
            };
            var guncellemeSatiri = new TableLayout { Spacing = new Size(10, 0) };
            // Only the checkbox cell scales, so the three buttons keep their natural width on the
            // right.
            guncellemeSatiri.Rows.Add(new TableRow(new TableCell(gOto, true), new TableCell(gDenetle), new TableCell(gKur), new TableCell(gPaket)));

            // İki plan sütunu eşit genişlikte.
            var sutunlar = new TableLayout { Spacing = new Size(10, 0) };
            // Each box gets the list and fallback text for the current language. Both cells scale
            // equally, so the boxes share the width.
            kutuUcretsiz = PlanSutunu(baslikUcretsiz, Sec(urun.UcretsizListe, urun.UcretsizListeEn), Sec(urun.UcretsizMetni, urun.UcretsizMetniEn));
            kutuUcretli = PlanSutunu(baslikUcretli, Sec(urun.UcretliListe, urun.UcretliListeEn), Sec(urun.UcretliMetni, urun.UcretliMetniEn));
            sutunlar.Rows.Add(new TableRow(new TableCell(kutuUcretsiz, true), new TableCell(kutuUcretli, true)));

            // Telif ve lisans koşulları.
            int telifYili = urun.TelifYili > 0 ? urun.TelifYili : DateTime.Now.Year;
            var telif = new StackLayout { Spacing = 5, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            telif.Items.Add(Satir(string.Format(
                Dil.T("© {0} {1}. Tüm hakları saklıdır. {2} tescilli bir yazılımdır; lisans yalnız kullanım hakkı verir, mülkiyet ya da kaynak kod hakkı devretmez.",
                      "© {0} {1}. All rights reserved. {2} is proprietary software; the licence grants a right of use only and transfers no ownership or source code rights."),
                telifYili, urun.Yayinci, urun.Ad)));
            telif.Items.Add(Satir(Dil.T(
                "Lisans kişiseldir ve hesapportali.example hesabınıza bağlıdır: hesap başına sınırlı sayıda bilgisayar bağlanır (sınır aşılınca en eski bağlantı düşer; bağlı cihazlar sitede yönetilir). Lisans paylaşılamaz, kiralanamaz, devredilemez ve yeniden dağıtılamaz; yazılımın değiştirilmesi, tersine mühendisliği ve lisans denetiminin aşılması yasaktır.",
                "The licence is personal and tied to your hesapportali.example account: a limited number of computers can be connected per account (when the limit is exceeded, the oldest connection is dropped; connected devices are managed on the site). The licence may not be shared, rented, transferred or redistributed; modifying or reverse engineering the software and circumventing the licence check are prohibited.")));
            // When OzelPlanAdlari is set, the reversion sentence names both plans through PlanAdi.
            // Otherwise it uses the generic paid and free wording.
            telif.Items.Add(Satir(Lisans.OzelPlanAdlari
                ? string.Format(Dil.T(
                    "İnternet yokken son doğrulama 7 gün geçerlidir. {0} bitince hesap {1} düzeyine döner; modelleriniz ve dosyalarınız etkilenmez.",
                    "Without an internet connection, the last verification remains valid for 7 days. When {0} ends, the account reverts to {1}; your models and files are not affected."),
                    Lisans.PlanAdi(true, "", ""), Lisans.PlanAdi(false, "", ""))
                : Dil.T(
                    "İnternet yokken son doğrulama 7 gün geçerlidir. Ücretli abonelik bitince hesap ücretsiz plana döner; modelleriniz ve dosyalarınız etkilenmez.",
                    "Without an internet connection, the last verification remains valid for 7 days. When a paid subscription ends, the account reverts to the free plan; your models and files are not affected.")));
            string sorum = Sec(urun.Sorumluluk, urun.SorumlulukEn);
            // The disclaimer is added only if the chosen language text is non-empty.
            if (!string.IsNullOrEmpty(sorum)) telif.Items.Add(Satir(sorum));
            // This trademark line is rendered small and in the faded color.
            telif.Items.Add(Satir(string.Format(Dil.T(
                "Rhino® Robert McNeel & Associates'in tescilli markasıdır; {0} bağımsız bir eklentidir.",
                "Rhino® is a registered trademark of Robert McNeel & Associates; {0} is an independent plug-in."), urun.Ad), true));

            // The support link builds a mailto address whose subject is the escaped product name
            // and version. "My Tool 1.0" is sent as "My%20Tool%201.0".
            var altSatir = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                Spacing = 14,
                Items =
                {
                    Baglanti("hesapportali.example", Lisans.Sunucu + "/"),
                    Baglanti(Dil.T("Üye ol", "Sign up"), Lisans.KayitUrl),
                    Baglanti(Dil.T("Planlar ve abonelik", "Plans and subscription"), Lisans.AbonelikUrl),
                    Baglanti(Dil.T("Hizmet Şartları", "Terms of Service"), Lisans.KosullarUrl),
                    Baglanti(Dil.T("Gizlilik Politikası", "Privacy Policy"), Lisans.GizlilikUrl),
                    Baglanti(Dil.T("Destek", "Support"),
                        "mailto:" + urun.DestekEposta + "?subject=" + Uri.EscapeDataString(urun.Ad + " " + urun.Surum))
                }
            }
            ;
            if (!string.IsNullOrEmpty(urun.KilavuzUrl))
            {
                // The manual link is inserted at index 1, right after the first site link.
                altSatir.Items.Insert(1, Baglanti(Dil.T("Kılavuz", "Manual"), urun.KilavuzUrl));
            }

            var logolar = new TableLayout { Spacing = new Size(16, 0) };
            // The empty scaling middle cell pushes the two logos to opposite edges. The image file
            // follows the theme, and the given text stands in when the image is absent.
            logolar.Rows.Add(new TableRow(
                new TableCell(Logo(koyu ? "bcenter_koyu.png" : "bcenter_acik.png", 30, Lisans.Sunucu + "/", "hesapportali.example", "hesapportali.example"), false),
                new TableCell(null, true),
                new TableCell(Logo(koyu ? "bds_koyu.png" : "bds_acik.png", 22, urun.YayinciUrl, urun.Yayinci, urun.Yayinci), false)));
            altBilgi.TextColor = soluk;

            // Bölümlerin görsel tekrarı: ince çizgi + küçük büyük harf başlık; bölümler arası biraz daha nefes.
            var govde = new StackLayout
            {
                Spacing = 10,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items =
                {
                    ustSatir,
                    Ayrac(),
                    Bolum(Dil.T("Hesap", "Account")),
                    durum,
                    eylemler,
                    Ayrac(),
                    Bolum(Dil.T("Planlar", "Plans")),
                    sutunlar,
                    Ayrac(),
                    Bolum(Dil.T("Güncellemeler", "Updates")),
                    gDurum,
                    gNotlar,
                    guncellemeSatiri,
                    Ayrac(),
                    Bolum(Dil.T("Lisans ve haklar", "Licence and rights")),
                    telif,
                    altSatir,
                    Ayrac(),
                    logolar,
                    altBilgi
                }
            };
            // Width is fixed at 680 because the window is not resizable.
            Content = govde;
            Width = 680;
            gDurum.TextColor = yaziRengi;
            gNotlar.TextColor = soluk;
            // Both subscriptions are undone in the Closed handler below. Otherwise a closed form
            // would keep receiving events and stay referenced.
            Lisans.Degisti += Yenile;
            Dil.Degisti += DilDegisti;
            Closed += (s, e) =>
            {
                Lisans.Degisti -= Yenile;
                Dil.Degisti -= DilDegisti;
                if (ReferenceEquals(acik, this)) acik = null;
            };
            // This has to run after every control exists, because it writes to the plan boxes and
            // update controls.
            Yenile();
        }

        /// <summary>
        /// Reads Guncelleme state into the update section. KurulumTuru decides which controls
        /// apply.
        /// </summary>
        void GuncellemeYenile()
        {
            var urun = Lisans.Ayar;
            string tur = Guncelleme.KurulumTuru;
            var y = Guncelleme.Yeni;
            // "rhi" adds no note, "paket" points to the Package Manager, and any other value, null
            // included, is labelled a developer copy.
            string kurulumNotu = tur == "rhi" ? "" : tur == "paket"
                ? Dil.T("  ·  Paket Yöneticisi kurulumu: güncellemeler _PackageManager'dan.", "  ·  Package Manager installation: updates via _PackageManager.")
                : Dil.T("  ·  Geliştirici kopyası: yalnız bildirir.", "  ·  Developer copy: notifications only.");
            string durumMetni = Dil.T("Kurulu sürüm ", "Installed version ") + Guncelleme.Kisa(urun.Surum);
            // The release date is Unix seconds converted to local time and shown as dd.MM.yyyy. A
            // value of zero or less leaves the date out.
            if (y != null)
                durumMetni += string.Format(Dil.T("  ·  Yeni sürüm {0}{1}", "  ·  New version {0}{1}"), Guncelleme.Kisa(y.surum),
                    y.tarih > 0 ? string.Format(" ({0:dd.MM.yyyy})", DateTimeOffset.FromUnixTimeSeconds(y.tarih).ToLocalTime()) : "");
            // The mechanical status is appended only when it is non-empty, so there is no stray
            // separator.
            string mekanik = Guncelleme.DurumMetni();
            gDurum.Text = Amp(durumMetni + (mekanik.Length > 0 ? "  ·  " + mekanik : "") + kurulumNotu);
            gNotlar.Text = Amp(y != null && !string.IsNullOrWhiteSpace(y.notlar) ? y.notlar.Trim() : "");
            // The notes label is hidden when there is no release note, so it takes no space.
            gNotlar.Visible = gNotlar.Text.Length > 0;
            // The guard stops this programmatic assignment from writing back through
            // CheckedChanged.
            gYukleniyor = true;
            gOto.Checked = Guncelleme.Otomatik;
            gYukleniyor = false;
            // Automatic updates can be toggled only for the "rhi" install type. Other install
            // types show the box disabled.
            gOto.Enabled = tur == "rhi";
            // While an update operation runs, the check and install buttons are disabled.
            bool mesgul = Guncelleme.Calisiyor;
            gDenetle.Enabled = !mesgul;
            // Install is offered only when a newer version is known and the install type is "rhi".
            gKur.Visible = y != null && tur == "rhi";
            gKur.Enabled = !mesgul;
            gPaket.Visible = tur == "paket";
        }

        void Rozet(string metin, Color arka, Color yazi)
        {
            // The text is escaped before display. The colors paint both the label and its
            // surrounding panel.
            rozetYazi.Text = Amp(metin);
            rozetYazi.TextColor = yazi;
            rozet.BackgroundColor = arka;
        }

        void Yenile()
        {
            var urun = Lisans.Ayar;
            durum.Text = Amp(Lisans.DurumMetni());

            bool giris = Lisans.Giris;
            bool ucretli = Lisans.Ucretli;
            var beyaz = Colors.White;
            // Cases are tested in order: developer copy, not signed in, paid, then free. A
            // developer copy therefore shows its badge even when signed in.
            if (!Lisans.Zorunlu)
                Rozet(Dil.T("GELİŞTİRİCİ KOPYASI", "DEVELOPER COPY"), Color.FromArgb(90, 107, 125, 255), beyaz);
            else if (!giris)
                Rozet(Dil.T("BAĞLI DEĞİL", "NOT CONNECTED"), Color.FromArgb(197, 48, 48, 255), beyaz);
            else if (ucretli)
                Rozet(Buyuk(
                    Lisans.KademeliAd
                        ? Lisans.KademeAd + Dil.T(" üyesi", " member")
                        : Lisans.EtkinUcretliAd("Ücretli abonelik", "Paid subscription")),
                      Color.FromArgb(47, 133, 90, 255), beyaz);
            else
                Rozet(Buyuk(
                    Lisans.KademeliAd
                        ? Dil.T("Üye (ücretsiz)", "Member (free)")
                        : Lisans.PlanAdi(false, "Ücretsiz üyelik", "Free membership")),
                      Color.FromArgb(245, 166, 33, 255), Color.FromArgb(35, 31, 32, 255));

            // At most one of these can be true, because ucretsiz needs Zorunlu and not paid, while
            // ucretliKutu needs not Zorunlu or paid. When Zorunlu is set and the user is not
            // signed in, both are false and neither box is highlighted.
            bool ucretsiz = Lisans.Zorunlu && giris && !ucretli;
            bool ucretliKutu = !Lisans.Zorunlu || (giris && ucretli);
            baslikUcretsiz.Text = Lisans.PlanAdi(false, "Ücretsiz üyelik", "Free membership")
                                  + (ucretsiz ? Dil.T("   ✓ planınız", "   ✓ your plan") : "");
            baslikUcretli.Text = Lisans.PlanAdi(true, "Ücretli abonelik", "Paid subscription")
                                 + (ucretliKutu ? "   ✓ " + (Lisans.Zorunlu ? Dil.T("planınız", "your plan") : Dil.T("açık (geliştirici)", "enabled (developer)")) : "");
            var yesil = Color.FromArgb(56, 161, 105, 255);
            baslikUcretsiz.TextColor = ucretsiz ? yesil : yaziRengi;
            baslikUcretli.TextColor = ucretliKutu ? yesil : yaziRengi;
            kutuUcretsiz.BackgroundColor = ucretsiz ? etkinKutu : vurgu;
            kutuUcretli.BackgroundColor = ucretliKutu ? etkinKutu : vurgu;

            GuncellemeYenile();
            // The device part is added only when the user is signed in and the licence is
            // enforced.
            altBilgi.Text = Amp(string.Format(
                Dil.T("{0} {1}  ·  ürün: {2}  ·  sunucu: {3}{4}", "{0} {1}  ·  product: {2}  ·  server: {3}{4}"),
                urun.Ad, urun.Surum, urun.Urun, Lisans.Sunucu,
                giris && Lisans.Zorunlu ? Dil.T("  ·  cihaz: ", "  ·  device: ") + Lisans.CihazKisa : ""));

            // Leaving here skips the button logic below, so in a developer copy the account
            // buttons stay hidden.
            if (!Lisans.Zorunlu)
            {
                // Geliştirici kopyası: hesap düğmeleri gizli.
                bBagla.Visible = bIptal.Visible = bYenile.Visible = bCikis.Visible = bAbone.Visible = false;
                return;
            }
            bool bekliyor = Lisans.OnayBekleniyor;
            // Priority is awaiting approval, then signed in, then signed out. Each gives its own
            // label.
            bBagla.Text = bekliyor ? Dil.T("Tarayıcıyı yeniden aç", "Reopen browser")
                         : giris ? Dil.T("Başka hesapla bağla", "Connect another account")
                         : Dil.T("Tarayıcıda giriş yap / üye ol", "Sign in / sign up in browser");
            bBagla.Visible = true;
            // While approval is pending, only the reopen and cancel buttons are visible.
            bIptal.Visible = bekliyor;
            bYenile.Visible = giris && !bekliyor;
            // This re-enables the refresh button that its click handler disabled during the await.
            bYenile.Enabled = true;
            bCikis.Visible = giris && !bekliyor;
            // Subscribe is shown to signed-out users too, but hidden for paid accounts and while
            // approval is pending.
            bAbone.Visible = !ucretli && !bekliyor;
            // The label switches to "renew" only for a signed-in, unpaid account whose
            // subscription has lapsed.
            bAbone.Text = giris && !ucretli && Lisans.AbonelikBitti ? Dil.T("Aboneliği yenile", "Renew subscription") : Dil.T("Abonelik al", "Subscribe");
        }
    }
}
