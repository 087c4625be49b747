// Rhino'nun yerine geçen karşılık (stand-in): RhinoCommon'dan yalnız EltaVio'nun çağırdığı üyeler.
// Rhino yeniden yazılmaz; bu dosyalar eklentinin kodunun stubs/Rhino ana programında çalışmasına yeter.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("Rhino")]

namespace Rhino
{
    public static class RhinoApp
    {
        // Ana programın pencere döngüsü (çalışıyorsa); yoksa çağrılar hemen yapılır.
        internal static SynchronizationContext Arayuz;

        public static int ExeVersion { get { return 7; } }

        public static UI.ToolbarFileCollection ToolbarFiles { get; } = new UI.ToolbarFileCollection();

        // Komut geçmişi: standart çıktı.
        public static void WriteLine(string message) { Console.WriteLine(message); }
        public static void WriteLine(string format, params object[] args) { Console.WriteLine(format, args); }

        // Betiğin ilk sözcüğü yüklü bir komutun İngilizce adıysa onu çalıştırır.
        public static bool RunScript(string script, bool echo)
        {
            string ad = (script ?? "").Trim().Split(' ')[0].TrimStart('_', '-', '!');
            var komut = Commands.Command.Bul(ad);
            if (komut == null)
            {
                WriteLine("Unknown command: " + ad);
                return false;
            }
            try { return komut.Calistir() == Commands.Result.Success; }
            catch (Exception e)
            {
                WriteLine("Command {0} failed: {1}", ad, e);
                return false;
            }
        }

        public static void InvokeOnUiThread(Delegate method, params object[] args)
        {
            var ui = Arayuz;
            if (ui == null) method.DynamicInvoke(args);
            else ui.Post(_ => method.DynamicInvoke(args), null);
        }
    }

    public class RhinoDoc
    {
        internal static readonly RhinoDoc Etkin = new RhinoDoc();
    }

    public static class ApplicationSettings
    {
        public static class AppearanceSettings
        {
            // Arayüz dilinin LCID'si (1055 Türkçe).
            public static int LanguageIdentifier
            {
                get { return Thread.CurrentThread.CurrentUICulture.LCID; }
            }
        }
    }
}

namespace Rhino.Runtime
{
    // HesapFormu RunningInDarkMode'u yansımayla arar; burada yok, sistem zemini belirler.
    public static class HostUtils { }
}
