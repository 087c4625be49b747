using Rhino.UI;

namespace EltaVio
{
    // Araç betiği Rhino'ya verilirken durum çubuğunda bekleme bildirimi.
    internal static class Bekleme
    {
        public static void Baslat(string metin)
        {
            // Status bar errors are swallowed, so a tool still runs without the notice.
            try { StatusBar.SetMessagePane(metin); } catch { }
        }

        public static void Bitir()
        {
            try { StatusBar.ClearMessagePane(); } catch { }
        }
    }
}
