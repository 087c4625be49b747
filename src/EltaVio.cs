/*
 * Registers the EltaVio Rhino commands and connects them to a shared licensing layer and a
 * settings window. Lisans builds one PrilaVan.UrunAyari on first use from the Surum constants and
 * the two-language product texts. It hands that object to PrilaVan.Lisans.Kur and then forwards
 * each call, so every entry point configures the library before using it. Most commands derive
 * from PythonKomutu. It requires a linked account, finds a script under the plug-in's python
 * folder from the subclass's Klasor and Betik, and runs it through Rhino's script runner while a
 * wait indicator shows. The account, settings and help commands act directly, and AyarFormu keeps
 * at most one settings window open and writes the chosen language and toolbar layout back before
 * calling AracCubugu.Hazirla.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Command = Rhino.Commands.Command;

namespace EltaVio
{
    // EltaVio'nun Bool lisans altyapısı (ortak kütüphane).
    public static class Lisans
    {
        /// <summary>
        /// Guards Hazirla so the settings object is built and passed to Kur once per process. It is
        /// static and nothing here resets it.
        /// </summary>
        private static bool kuruldu;

        /// <summary>
        /// Fills a new UrunAyari field by field and registers it with PrilaVan.Lisans.Kur as the
        /// last step. The flag is set before any field is filled, so a later call returns at once
        /// even if the first call is still running or stopped part way through.
        /// </summary>
        private static void Hazirla()
        {
            if (kuruldu) { return; }
            kuruldu = true;
            var a = new PrilaVan.UrunAyari();
            a.Urun = "eltavio";
            a.Ad = "EltaVio";
            a.Klasor = "EltaVio";
            // Version, public key and whether a licence is required come from the Surum constants,
            // so editing them there changes what the licensing library receives.
            a.Surum = Surum.Numara;
            a.AcikAnahtar = Surum.AcikAnahtar;
            a.Zorunlu = Surum.LisansZorunlu;
            // Each product text comes as a Turkish field and a matching En field. When one of the
            // pair is edited, the other needs the same change so both languages describe the same
            // free and paid tiers.
            a.UcretsizMetni =
                "geniş deneme: her araçta 2–4 tip ve düzenleme — " +
                "Stair (düz, ara sahanlıklı, L ve U sahanlıklı; serbest ölçü; " +
                "dikmeli ve cam korkuluk; Merdiveni düzenle), " +
                "Door (iç kapı tek / çift kanat, bütün kanat modelleri, Duvarı del), " +
                "Window (PVC kanatlı ve sürme, çok bölmeli, Duvarı del, Perde yap), " +
                "Roof (beşik, kırma, tek eğimli), Curtain (düz perde, stor), " +
                "Wood Flooring (laminat, lamine; düz 1/2–1/4; süpürgelik), " +
                "Stone & Tile Paving (seramik, mermer, traverten; ızgara, şaşırtmalı), " +
                "Facade Cladding (kaset, perçinli; 6 renk), " +
                "Product Studio (e-ticaret beyaz, koyu, masa üstü; Rhino render), " +
                "Screws (metrik M3–M12, altıgen ve imbus baş, pul), " +
                "Materials (25 malzeme, 1K).";
            a.UcretsizMetniEn =
                "extended trial: 2–4 types and editing in every tool — " +
                "Stair (straight, with mid landing, L and U with landing; custom dimensions; " +
                "baluster and glass railing; Edit stair), " +
                "Door (interior single / double leaf, all leaf models, Cut wall), " +
                "Window (PVC casement and sliding, multi-pane, Cut wall, Make curtain), " +
                "Roof (gable, hip, shed), Curtain (plain curtain, roller blind), " +
                "Wood Flooring (laminate, engineered; straight 1/2–1/4; skirting), " +
                "Stone & Tile Paving (ceramic, marble, travertine; grid, staggered), " +
                "Facade Cladding (cassette, riveted; 6 colours), " +
                "Product Studio (e-commerce white, dark, tabletop; Rhino render), " +
                "Screws (metric M3–M12, hex and socket head, washers), " +
                "Materials (25 materials, 1K).";
            a.UcretliMetni =
                "Bool ve Boolean üyelikte bütün tipler ve özellikler (bütün merdivenler, taşıyıcı " +
                "ve malzeme, dış ve sürme kapı, alüminyum, katlanır, bütün çatılar, lukarne, " +
                "jaluzi, bütün parke / taş / cephe sistemleri, bütün stüdyolar ve V-Ray, bütün " +
                "vida standartları, bütün malzemeler 2K / 4K …). Üyelik bitince ücretsiz " +
                "üyeliğe döner.";
            a.UcretliMetniEn =
                "all types and features with Bool and Boolean membership (all stairs, structure " +
                "and material, exterior and sliding doors, aluminium, folding, all roofs, " +
                "dormers, blinds, all flooring / paving / facade systems, all studios and V-Ray, " +
                "all screw standards, all materials in 2K / 4K …). Returns to the free plan " +
                "when the membership ends.";
            a.Aciklama = "Mimari ve ürün tasarımı araçları — Atlas Works";
            a.AciklamaEn = "Architecture and product design tools — Atlas Works";
            // The list fields hold one short line per array element, a condensed form of the
            // longer free and paid texts. Each Turkish array and its English twin have seven
            // entries in the same order.
            a.UcretsizListe = new[] {
                "Geniş deneme: her araçta 2–4 tip ve düzenleme",
                "Stair: düz, L ve U sahanlıklı · serbest ölçü · düzenleme",
                "Door: iç kapı tek / çift · Window: PVC kanatlı, sürme",
                "Roof: beşik, kırma, tek eğimli · Curtain: perde, stor",
                "Flooring: laminat, lamine · Tile: seramik, mermer · Facade: kaset, perçinli",
                "Studio: beyaz, koyu, masa üstü · Screws: M3–M12 altıgen, imbus",
                "Materials: 25 malzeme, 1K · List: tam" };
            a.UcretsizListeEn = new[] {
                "Extended trial: 2–4 types and editing in every tool",
                "Stair: straight, L and U with landing · custom dimensions · editing",
                "Door: interior single / double · Window: PVC casement, sliding",
                "Roof: gable, hip, shed · Curtain: curtain, roller blind",
                "Flooring: laminate, engineered · Tile: ceramic, marble · Facade: cassette, riveted",
                "Studio: white, dark, tabletop · Screws: M3–M12 hex, socket",
                "Materials: 25 materials, 1K · List: full" };
            a.UcretliListe = new[] {
                "Bool ve Boolean üyelik: bütün özellikler",
                "Bütün merdiven tipleri, taşıyıcı ve malzeme",
                "Dış ve sürme kapı, alüminyum ve katlanır pencere",
                "Bütün çatılar, lukarne; jaluzi, dikey jaluzi",
                "Bütün parke, taş ve cephe sistemleri",
                "Bütün stüdyolar, V-Ray / KeyShot; bütün vidalar",
                "Bütün malzemeler, 2K / 4K doku" };
            a.UcretliListeEn = new[] {
                "Bool and Boolean membership: every feature",
                "All stair types, structure and material",
                "Exterior and sliding doors, aluminium and folding windows",
                "All roofs, dormers; venetian and vertical blinds",
                "All flooring, paving and facade systems",
                "All studios, V-Ray / KeyShot; all screws",
                "All materials, 2K / 4K textures" };
            // The disclaimer pair says stair code checks, quantities and dimensions are for
            // preliminary design only. Like the other texts, it is only stored here and handed to
            // Kur.
            a.Sorumluluk =
                "EltaVio tasarım ve görselleştirme aracıdır: merdiven yönetmelik " +
                "denetimi, metrajlar ve ölçüler ön tasarım içindir; uygulama öncesi yetkili " +
                "bir mimar / mühendis tarafından doğrulanmalıdır.";
            a.SorumlulukEn =
                "EltaVio is a design and visualisation tool: stair building-code checks, " +
                "quantities and dimensions are for preliminary design and must be " +
                "verified by a qualified architect / engineer before construction.";
            a.KilavuzUrl = "https://tools.example/araclar/eltavio/kilavuz/";
            // The logo folder and plug-in folder are both built from EltaVioPlugIn.Klasor, so they
            // follow the installed location. UrunLogo and EklentiDosyasi are bare file names, not
            // full paths.
            a.LogoKlasoru = System.IO.Path.Combine(EltaVioPlugIn.Klasor, "logo");
            a.UrunLogo = "ikon_128.png";
            a.EklentiKlasoru = EltaVioPlugIn.Klasor;
            a.EklentiDosyasi = "EltaVio.rhp";
            // Matches the EnglishName of AccountCommand below, so renaming that command means
            // changing this string with it.
            a.HesapKomutu = "bdaccount";
            PrilaVan.Lisans.Kur(a);
        }

        /// <summary>
        /// Each public member calls Hazirla before touching PrilaVan.Lisans. Callers never
        /// configure the library themselves, and any member can be the first one used.
        /// </summary>
        public static void Baslat() { Hazirla(); PrilaVan.Lisans.Baslat(); }
        public static bool Zorunlu { get { Hazirla(); return PrilaVan.Lisans.Zorunlu; } }
        /// <summary>
        /// Giris is the gate PythonKomutu checks before running any script.
        /// </summary>
        public static bool Giris { get { Hazirla(); return PrilaVan.Lisans.Giris; } }
        public static bool Ucretli { get { Hazirla(); return PrilaVan.Lisans.Ucretli; } }
        public static string DurumJson() { Hazirla(); return PrilaVan.Lisans.DurumJson(); }
        public static void HesapPenceresi() { Hazirla(); PrilaVan.Lisans.HesapPenceresi(); }
    }

    /// <summary>
    /// Rhino identifies a command by this Guid, so each command class needs its own value, kept
    /// fixed across releases.
    /// </summary>
    [Guid("2F6A9D41-8C3B-4B7E-A15D-6E0F2C9B4D73")]
    [CommandStyle(Style.ScriptRunner)]
    public class EltaVioCommand : Command
    {
        public override string EnglishName { get { return "EltaVio"; } }

        /// <summary>
        /// Calls AracCubugu.Hazirla(true), then prints the version, build stamp and the full
        /// command list grouped by toolbar. It returns Success with no checks.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            AracCubugu.Hazirla(true);
            // This command list is a literal. It has to be kept in step with the EnglishName
            // values below and with the same list shown in the settings window.
            RhinoApp.WriteLine(
                "EltaVio {0} ({1}) — Bool4Architecture: bdstair, bdroof, bdfacade, bddoor, bdwindow, bdcurtain, bdplank, bdstone · Bool4Designer: bdstudio, bdscrews, bdscrewhole, bdnut · Bool4Tools: bdlist, bdmaterials, bdsettings, bdaccount, bdhelp",
                Surum.Numara, Surum.Derleme);
            return Result.Success;
        }
    }

    [Guid("A4E1C7B2-3D95-4F60-8B2A-71C9E05D3F18")]
    public class AccountCommand : Command
    {
        public override string EnglishName { get { return "bdaccount"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Baslat runs before HesapPenceresi so the licensing library is set up and started
            // before its account window opens.
            Lisans.Baslat();
            Lisans.HesapPenceresi();
            return Result.Success;
        }
    }

    [Guid("C9E2F741-0B5A-4D38-96E1-3A7D5B2C8F14")]
    public class SettingsCommand : Command
    {
        public override string EnglishName { get { return "bdsettings"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Goster brings an already open settings window forward instead of opening a second
            // one.
            AyarFormu.Goster();
            return Result.Success;
        }
    }

    [Guid("48B3105E-8786-4714-B6CA-9DB7A4D6C1C1")]
    public class HelpCommand : Command
    {
        public override string EnglishName { get { return "bdhelp"; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Baslat runs Hazirla first, so Kur has received the settings object carrying
            // KilavuzUrl before Ayar is read on the next line.
            Lisans.Baslat();
            PrilaVan.Lisans.TarayiciAc(PrilaVan.Lisans.Ayar.KilavuzUrl);
            return Result.Success;
        }
    }

    // Ayarlar penceresi: dil ve araç çubuğu düzeni.
    internal class AyarFormu : Form
    {
        /// <summary>
        /// Holds the single open settings window. The Closed handler clears it, so the next Goster
        /// builds a fresh form with current texts.
        /// </summary>
        private static AyarFormu acik;
        public static void Goster()
        {
            if (acik != null) { acik.BringToFront(); return; }
            acik = new AyarFormu();
            acik.Show();
        }

        /// <summary>
        /// Index 0 is Turkish and index 1 is English. Kaydet maps the selection back to "tr" or
        /// "en" by that order, so the item order must not change.
        /// </summary>
        private readonly RadioButtonList dil = new RadioButtonList
        {
            Orientation = Orientation.Vertical,
            Spacing = new Eto.Drawing.Size(0, 4)
        };
        /// <summary>
        /// Index 0 is separate toolbars, saved as "ayri", and index 1 is the single toolbar, saved
        /// as "tek".
        /// </summary>
        private readonly RadioButtonList duzen = new RadioButtonList
        {
            Orientation = Orientation.Vertical,
            Spacing = new Eto.Drawing.Size(0, 4)
        };

        /// <summary>
        /// Private so the only way in is Goster, which keeps the single-window rule. Builds the
        /// whole layout once and preselects the current language and toolbar layout.
        /// </summary>
        private AyarFormu()
        {
            Title = PrilaVan.Dil.T("EltaVio ayarları", "EltaVio settings");
            Resizable = false;
            Minimizable = false;
            Maximizable = false;
            Padding = new Eto.Drawing.Padding(14);
            // Owner and Rhino styling are both best effort. A failure in either is swallowed, and
            // the window still opens without an owner or with default styling.
            try { Owner = Rhino.UI.RhinoEtoApp.MainWindow; } catch { }
            try { Rhino.UI.EtoExtensions.UseRhinoStyle(this); } catch { }

            dil.Items.Add("Türkçe");
            dil.Items.Add("English");
            // English is preselected when Dil.En is true, otherwise Turkish.
            dil.SelectedIndex = PrilaVan.Dil.En ? 1 : 0;

            duzen.Items.Add(PrilaVan.Dil.T("Ayrı araç çubukları: Bool4Architecture · Bool4Designer · Bool4Tools",
                                         "Separate toolbars: Bool4Architecture · Bool4Designer · Bool4Tools"));
            duzen.Items.Add(PrilaVan.Dil.T("Tek araç çubuğu: Bool4All (hepsi bir arada)",
                                         "Single toolbar: Bool4All (all in one)"));
            // Any Duzen value other than "tek" selects the separate-toolbar item. So an
            // unrecognised stored value is written back as "ayri" if the user presses Save.
            duzen.SelectedIndex = AracCubugu.Duzen == "tek" ? 1 : 0;

            var kaydet = new Button { Text = PrilaVan.Dil.T("Kaydet", "Save") };
            var kapat = new Button { Text = PrilaVan.Dil.T("Kapat", "Close") };
            kaydet.Click += (s, e) => Kaydet();
            // Eto's Close raises Closed, which clears acik. The Save path also ends in Close, so
            // both buttons release the single window.
            kapat.Click += (s, e) => Close();

            var soluk = Eto.Drawing.Colors.Gray;
            var yerlesim = new StackLayout { Spacing = 10, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            yerlesim.Items.Add(new Label
            {
                Text = PrilaVan.Dil.T("Dil / Language", "Language / Dil"),
                Font = Eto.Drawing.Fonts.Sans(9.5f, Eto.Drawing.FontStyle.Bold)
            });
            yerlesim.Items.Add(dil);
            yerlesim.Items.Add(new Label
            {
                Text = PrilaVan.Dil.T(
                    "Bütün BOOL eklentilerinde ortaktır. Açık araç pencereleri yeniden açılınca yeni dilde görünür.",
                    "Shared by all BOOL plug-ins. Open tool windows switch language when reopened."),
                TextColor = soluk,
                Wrap = WrapMode.Word,
                Width = 420
            });
            yerlesim.Items.Add(new Label
            {
                Text = PrilaVan.Dil.T("Araç çubukları", "Toolbars"),
                Font = Eto.Drawing.Fonts.Sans(9.5f, Eto.Drawing.FontStyle.Bold)
            });
            yerlesim.Items.Add(duzen);
            yerlesim.Items.Add(new Label
            {
                Text = PrilaVan.Dil.T("Komutlar: bdstair, bdroof, bdfacade, bddoor, bdwindow, bdcurtain, bdplank, bdstone · bdstudio, bdscrews, bdscrewhole, bdnut · bdlist, bdmaterials, bdsettings, bdaccount, bdhelp",
                                    "Commands: bdstair, bdroof, bdfacade, bddoor, bdwindow, bdcurtain, bdplank, bdstone · bdstudio, bdscrews, bdscrewhole, bdnut · bdlist, bdmaterials, bdsettings, bdaccount, bdhelp"),
                TextColor = soluk,
                Wrap = WrapMode.Word,
                Width = 420
            });
            yerlesim.Items.Add(new Label
            {
                Text = string.Format("EltaVio {0} ({1})", Surum.Numara, Surum.Derleme),
                TextColor = soluk
            });

            // In the outer table, the settings stack row scales to take spare height. The button
            // row starts with an empty scaling cell that pushes Close and Save to the right edge.
            Content = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(0, 10),
                Rows =
                {
                    new TableRow(yerlesim) { ScaleHeight = true },
                    new TableRow(new TableLayout
                    {
                        Spacing = new Eto.Drawing.Size(6, 0),
                        Rows =
                        {
                            new TableRow(new TableCell(null, true), kapat, kaydet)
                        }
                    })
                }
            };
            // The labels are 420 wide. With 14 padding on each side they need 448, which fits
            // inside the 460 client width.
            ClientSize = new Eto.Drawing.Size(460, 350);
            // Resets the static reference on close, however the window was closed, so Goster never
            // brings a disposed form forward.
            Closed += (s, e) => acik = null;
        }

        /// <summary>
        /// Stores the language, then the toolbar layout, and calls AracCubugu.Hazirla(true). It
        /// then prints a confirmation and closes the window.
        /// </summary>
        private void Kaydet()
        {
            var yeniDil = dil.SelectedIndex == 1 ? "en" : "tr";
            var yeniDuzen = duzen.SelectedIndex == 1 ? "tek" : "ayri";
            // Compared before Ayarla is called, so the test is against the language in effect when
            // Save was pressed. For example, switching from Turkish to English gives "en" != "tr",
            // which is true.
            var dilDegisti = yeniDil != PrilaVan.Dil.Kod;
            PrilaVan.Dil.Ayarla(yeniDil);
            AracCubugu.Duzen = yeniDuzen;
            // Called after Duzen is assigned, so it runs with the newly chosen layout value.
            AracCubugu.Hazirla(true);
            // The reopen hint is appended only when the language actually changed. Saving only a
            // toolbar change prints just the confirmation.
            RhinoApp.WriteLine(PrilaVan.Dil.T("EltaVio: ayarlar kaydedildi.", "EltaVio: settings saved.")
                + (dilDegisti ? PrilaVan.Dil.T(" Açık araç pencerelerini kapatıp yeniden açın.", " Close and reopen any open tool windows.") : ""));
            Close();
        }
    }

    // Komutları eklentinin python/<klasor>/<betik>
    // betiğine bağlayan ortak taban.
    public abstract class PythonKomutu : Command
    {
        /// <summary>
        /// Subfolder under the plug-in's python folder; several commands share one, such as
        /// kapipencere, kaplama and vida.
        /// </summary>
        protected abstract string Klasor { get; }
        /// <summary>
        /// Script file name inside Klasor. For example, StairCommand resolves to &lt;plug-in
        /// folder&gt;/python/merdiven/BoolMerdiven.py.
        /// </summary>
        protected abstract string Betik { get; }

        /// <summary>
        /// Checks the login first, then that the script file exists, and only then runs it. Each
        /// early exit prints a message and returns Cancel or Failure without starting the wait
        /// indicator.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Without a linked account, it opens the account window and returns Cancel, so no
            // script runs and no file lookup is attempted.
            if (!Lisans.Giris)
            {
                RhinoApp.WriteLine(PrilaVan.Dil.T("EltaVio: araçları kullanmak için tools.example hesabınızı bağlayın (bdaccount).",
                    "EltaVio: link your tools.example account to use the tools (bdaccount)."));
                Lisans.HesapPenceresi();
                return Result.Cancel;
            }
            string yol = System.IO.Path.Combine(EltaVioPlugIn.Klasor, "python", Klasor, Betik);
            // A missing script is reported with its full path and returns Failure, which makes a
            // wrong Klasor or Betik easy to spot.
            if (!System.IO.File.Exists(yol))
            {
                RhinoApp.WriteLine(PrilaVan.Dil.T("EltaVio: betik bulunamadı: ", "EltaVio: script not found: ") + yol);
                return Result.Failure;
            }
            // Baslat is paired with Bitir in the finally block, so the indicator is closed even if
            // RunScript throws.
            Bekleme.Baslat(PrilaVan.Dil.T("Araç açılıyor…", "Opening tool…"));
            try
            {
                // The path is wrapped in double quotes so a folder with spaces reaches the command
                // as one argument. The underscore selects the English command name and the dash
                // its command-line form; echo is off. RunScript's bool is mapped to Success or
                // Failure.
                return RhinoApp.RunScript("_-RunPythonScript \"" + yol + "\"", false) ? Result.Success : Result.Failure;
            }
            finally { Bekleme.Bitir(); }
        }
    }

    [Guid("E1B47C30-9A2D-4F65-8C17-5D3B0A6E2F91")]
    [CommandStyle(Style.ScriptRunner)]
    public class ListCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdlist"; } }
        protected override string Klasor { get { return "liste"; } }
        protected override string Betik { get { return "BoolList.py"; } }
    }

    [Guid("5C8E2A17-3F64-4B91-A2D0-7E19C4B63F58")]
    [CommandStyle(Style.ScriptRunner)]
    public class MaterialsCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdmaterials"; } }
        protected override string Klasor { get { return "malzeme"; } }
        protected override string Betik { get { return "BoolMaterials.py"; } }
    }

    [Guid("9B2E5C17-4D8A-4F36-B0E1-7A3C6D2F8E45")]
    [CommandStyle(Style.ScriptRunner)]
    public class StairCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdstair"; } }
        protected override string Klasor { get { return "merdiven"; } }
        protected override string Betik { get { return "BoolMerdiven.py"; } }
    }

    [Guid("C3D74A29-1E6B-4C85-9F02-B8A5E1D7C364")]
    [CommandStyle(Style.ScriptRunner)]
    public class RoofCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdroof"; } }
        protected override string Klasor { get { return "cati"; } }
        protected override string Betik { get { return "BoolCati.py"; } }
    }

    [Guid("3B8E6F21-4C7A-4D19-A6E5-9F02C1D7B843")]
    [CommandStyle(Style.ScriptRunner)]
    public class DoorCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bddoor"; } }
        /// <summary>
        /// Door and window scripts live in the same kapipencere folder and differ only by file
        /// name.
        /// </summary>
        protected override string Klasor { get { return "kapipencere"; } }
        protected override string Betik { get { return "BoolKapi.py"; } }
    }

    [Guid("D61F0A94-2B5E-47C8-8E3D-15A7C9B2E604")]
    [CommandStyle(Style.ScriptRunner)]
    public class WindowCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdwindow"; } }
        protected override string Klasor { get { return "kapipencere"; } }
        protected override string Betik { get { return "BoolPencere.py"; } }
    }

    [Guid("7D3A1C58-9E24-4B6F-8A07-C5E2B19D4F36")]
    [CommandStyle(Style.ScriptRunner)]
    public class CurtainCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdcurtain"; } }
        protected override string Klasor { get { return "perde"; } }
        protected override string Betik { get { return "BoolPerde.py"; } }
    }

    [Guid("6C2A9E47-81F3-4B5D-9A06-E3D41B7C2F95")]
    [CommandStyle(Style.ScriptRunner)]
    public class PlankCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdplank"; } }
        /// <summary>
        /// Plank and stone paving share the kaplama folder.
        /// </summary>
        protected override string Klasor { get { return "kaplama"; } }
        protected override string Betik { get { return "BoolParke.py"; } }
    }

    [Guid("F0B37D12-5A84-4E69-B2C1-7D9E04A63B58")]
    [CommandStyle(Style.ScriptRunner)]
    public class StoneCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdstone"; } }
        protected override string Klasor { get { return "kaplama"; } }
        protected override string Betik { get { return "BoolDoseme.py"; } }
    }

    [Guid("497428C9-21FB-4CB2-8F1E-FBFADABA484A")]
    [CommandStyle(Style.ScriptRunner)]
    public class FacadeCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdfacade"; } }
        protected override string Klasor { get { return "cephe"; } }
        protected override string Betik { get { return "BoolCephe.py"; } }
    }

    [Guid("4A7C2E91-6B3D-4F58-9E12-B0D5C8A3F761")]
    [CommandStyle(Style.ScriptRunner)]
    public class ScrewsCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdscrews"; } }
        /// <summary>
        /// The screw, screw hole, nut and screw list commands all read from the vida folder.
        /// </summary>
        protected override string Klasor { get { return "vida"; } }
        protected override string Betik { get { return "BoolScrews.py"; } }
    }

    [Guid("4A7C2E91-6B3D-4F58-9E12-B0D5C8A3F762")]
    [CommandStyle(Style.ScriptRunner)]
    public class ScrewHoleCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdscrewhole"; } }
        protected override string Klasor { get { return "vida"; } }
        protected override string Betik { get { return "BoolScrewHole.py"; } }
    }

    [Guid("4A7C2E91-6B3D-4F58-9E12-B0D5C8A3F763")]
    [CommandStyle(Style.ScriptRunner)]
    public class NutCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdnut"; } }
        protected override string Klasor { get { return "vida"; } }
        protected override string Betik { get { return "BoolNut.py"; } }
    }

    [Guid("8E5D3A17-2C49-4F6B-A0D8-61F7B3C29E45")]
    [CommandStyle(Style.ScriptRunner)]
    public class StudioCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdstudio"; } }
        protected override string Klasor { get { return "studyo"; } }
        protected override string Betik { get { return "BoolStudio.py"; } }
    }

    [Guid("4A7C2E91-6B3D-4F58-9E12-B0D5C8A3F764")]
    [CommandStyle(Style.ScriptRunner)]
    public class ScrewListCommand : PythonKomutu
    {
        public override string EnglishName { get { return "bdscrewlist"; } }
        protected override string Klasor { get { return "vida"; } }
        protected override string Betik { get { return "BoolScrewList.py"; } }
    }
}
