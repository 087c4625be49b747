using System.IO;
using System.Runtime.InteropServices;

using Rhino.PlugIns;

// Rhino eklentiyi derlemenin Guid'iyle tanır.
[assembly: Guid("6B0E3F52-71C4-4A9D-9E28-3D5A1C7F0B84")]

namespace EltaVio
{
    // Rhino'nun kurduğu eklenti sınıfı: Rhino açılırken yüklenir, lisansı ve araç çubuklarını hazırlar.
    public class EltaVioPlugIn : PlugIn
    {
        // EltaVio.rhp'nin bulunduğu klasör (logo/, python/, EltaVio.rui).
        public static string Klasor
        {
            // Follows wherever the .rhp was loaded from, so logo/, python/ and EltaVio.rui are
            // looked up beside it.
            get { return Path.GetDirectoryName(typeof(EltaVioPlugIn).Assembly.Location); }
        }

        // Lisans her Rhino açılışında yenilenir.
        public override PlugInLoadTime LoadTime { get { return PlugInLoadTime.AtStartup; } }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // The licence starts before the toolbars. Passing false means the toolbars are set
            // only when the toolbar stamp differs from the last one applied.
            Lisans.Baslat();
            AracCubugu.Hazirla(false);
            return LoadReturnCode.Success;
        }
    }
}
