// Stand-in for Rhino's command classes: Rhino is a CAD host that is not available here.
using System;

namespace Rhino.Commands
{
    public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3, UnknownCommand = 4, CancelModelessDialog = 5, ExitRhino = 0x0fffffff }
    public enum RunMode { Interactive = 0, Scripted = 1 }
    [Flags]
    public enum Style { None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4, DoNotRepeat = 8, NotUndoable = 16 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles) { Styles = styles; }
        public Style Styles { get; private set; }
    }

    public abstract class Command
    {
        public abstract Guid Id { get; }
        public abstract string EnglishName { get; }
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
        /// <summary>
        /// Calls RunCommand directly, whereas Rhino runs commands itself from its command line.
        /// </summary>
        internal Result Run(RhinoDoc doc, RunMode mode) { return RunCommand(doc, mode); }
    }
}
