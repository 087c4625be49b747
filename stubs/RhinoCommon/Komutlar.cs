// Rhino'nun yerine geçen karşılık (stand-in): komut ve eklenti tabanları.
using System;
using System.Collections.Generic;

namespace Rhino.Commands
{
    /// <summary>
    /// Commands register themselves on construction; Bul looks one up by EnglishName ignoring case,
    /// and Calistir runs it interactively on one shared document.
    /// </summary>
    public enum Result { Success, Cancel, Failure }
    public enum RunMode { Interactive }
    public enum Style { ScriptRunner }

    [AttributeUsage(AttributeTargets.Class)]
    public class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles) { }
    }

    public abstract class Command
    {
        // Ana programın kurduğu bütün komutlar.
        static readonly List<Command> kayitli = new List<Command>();

        protected Command() { lock (kayitli) kayitli.Add(this); }

        public abstract string EnglishName { get; }
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal Result Calistir() { return RunCommand(RhinoDoc.Etkin, RunMode.Interactive); }

        internal static Command Bul(string ad)
        {
            lock (kayitli)
                return kayitli.Find(k => string.Equals(k.EnglishName, ad, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success }
    public enum PlugInLoadTime { AtStartup, WhenNeeded }

    public abstract class PlugIn
    {
        public virtual PlugInLoadTime LoadTime { get { return PlugInLoadTime.WhenNeeded; } }
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) { return LoadReturnCode.Success; }

        internal LoadReturnCode Yukle(ref string hata) { return OnLoad(ref hata); }
    }
}
