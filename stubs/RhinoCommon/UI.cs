// Rhino'nun yerine geçen karşılık (stand-in): Rhino.UI — ana pencere, Rhino görünümü, durum çubuğu, araç çubuğu dosyaları.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Rhino.UI
{
    /// <summary>
    /// Status and toolbar visibility changes print to standard output; a .rui file that loads is
    /// cached by full path for later Open and FindByPath calls.
    /// </summary>
    public static class RhinoEtoApp
    {
        // Bu ana programın Eto ana penceresi yok.
        public static Eto.Forms.Window MainWindow { get { return null; } }
    }

    public static class EtoExtensions
    {
        /// <summary>
        /// Empty in this stub, unlike Rhino, which applies its own styling to the window.
        /// </summary>
        public static void UseRhinoStyle(this Eto.Forms.Window window) { }
    }

    // Durum çubuğunun ileti alanı: standart çıktıya yazılır.
    public static class StatusBar
    {
        public static void SetMessagePane(string message) { Console.WriteLine("[status] " + message); }
        public static void ClearMessagePane() { Console.WriteLine("[status]"); }
    }

    public class ToolbarFileCollection
    {
        readonly List<ToolbarFile> acik = new List<ToolbarFile>();

        public ToolbarFile FindByPath(string path)
        {
            string tam = Path.GetFullPath(path);
            return acik.Find(d => string.Equals(d.Path, tam, StringComparison.OrdinalIgnoreCase));
        }

        // .rui dosyasındaki grup adlarını okur; açılamazsa null.
        public ToolbarFile Open(string path)
        {
            var d = FindByPath(path);
            if (d != null) return d;
            try
            {
                var gruplar = XDocument.Load(path).Descendants("tool_bar_group")
                    .Select(g => new ToolbarGroup((string)g.Element("text").Elements().First()));
                d = new ToolbarFile(Path.GetFullPath(path), gruplar.ToList());
            }
            catch { return null; }
            acik.Add(d);
            return d;
        }
    }

    public class ToolbarFile
    {
        readonly List<ToolbarGroup> gruplar;
        internal ToolbarFile(string yol, List<ToolbarGroup> gruplar) { Path = yol; this.gruplar = gruplar; }

        public string Path { get; private set; }
        public ToolbarGroup GetGroup(string name) { return gruplar.Find(g => g.Name == name); }
    }

    public class ToolbarGroup
    {
        bool gorunur;
        internal ToolbarGroup(string ad) { Name = ad; }

        public string Name { get; private set; }
        public bool Visible
        {
            get { return gorunur; }
            set
            {
                gorunur = value;
                Console.WriteLine("Toolbar group {0}: {1}", Name, value ? "shown" : "hidden");
            }
        }
    }
}
