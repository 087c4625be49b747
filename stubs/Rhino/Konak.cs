// Rhino'nun yerine geçen küçük ana program (stand-in). Rhino gibi: .rhp'yi yükler, PlugIn alt sınıfını kurar
// ve OnLoad'u çağırır, komutları kaydeder; sonra standart girdiden yazılan komutları bir WinForms döngüsünün
// UI iş parçacığında RhinoApp.RunScript ile çalıştırır. "Exit" ya da girdinin sonu bitirir.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace RhinoKonak
{
    public static class Konak
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: mono Rhino.exe <plug-in.rhp>");
                return 2;
            }
            Yukle(args[0]);
            string satir;
            while ((satir = Console.ReadLine()) != null)
            {
                satir = satir.Trim();
                if (satir.Length == 0) continue;
                if (satir.TrimStart('_', '-', '!').Equals("Exit", StringComparison.OrdinalIgnoreCase)) break;
                Calistir(satir);
            }
            return 0;
        }

        // Pencere döngüsünü ayrı bir STA iş parçacığında başlatır (bir kez).
        static void DonguBaslat()
        {
            if (RhinoApp.Arayuz != null) return;
            var hazir = new ManualResetEvent(false);
            var t = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                RhinoApp.Arayuz = SynchronizationContext.Current;
                hazir.Set();
                Application.Run();
            }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            hazir.WaitOne();
        }

        // Verilen işi UI iş parçacığında çalıştırır ve bitmesini bekler.
        public static void Arayuzde(Action is_)
        {
            DonguBaslat();
            Exception hata = null;
            RhinoApp.Arayuz.Send(_ => { try { is_(); } catch (Exception e) { hata = e; } }, null);
            if (hata != null) throw new TargetInvocationException(hata);
        }

        public static bool Calistir(string komut)
        {
            bool ok = false;
            Arayuzde(() => ok = RhinoApp.RunScript(komut, true));
            return ok;
        }

        // Rhino'nun başlangıçta yaptığı gibi: derlemeyi yükler, eklentiyi ve komutlarını kurar, OnLoad'u çağırır.
        public static PlugIn Yukle(string rhp)
        {
            var derleme = Assembly.LoadFrom(Path.GetFullPath(rhp));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new AssemblyName(e.Name).Name == derleme.GetName().Name ? derleme : null;
            PlugIn eklenti = null;
            Arayuzde(() =>
            {
                var turler = derleme.GetTypes().Where(t => !t.IsAbstract).ToList();
                eklenti = (PlugIn)Activator.CreateInstance(turler.First(t => typeof(PlugIn).IsAssignableFrom(t)));
                foreach (var t in turler.Where(t => typeof(Command).IsAssignableFrom(t)))
                    Activator.CreateInstance(t);      // Command kurucusu kendini kaydeder
                string hata = "";
                if (eklenti.Yukle(ref hata) != LoadReturnCode.Success)
                    Console.WriteLine("Plug-in {0} failed to load: {1}", Path.GetFileName(rhp), hata);
            });
            return eklenti;
        }
    }
}
