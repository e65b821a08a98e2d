// Stand-in for Rhino's document: Rhino is a CAD host that is not available here.
using System.Linq;
using Rhino.PlugIns;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; private set; }

        /// <summary>Makes a new empty document, which becomes the active one.</summary>
        public static RhinoDoc Create(string modelTemplateFileName)
        {
            ActiveDoc = new RhinoDoc();
            return ActiveDoc;
        }

        /// <summary>Imports a file through the loaded file-import plug-in that reads its type.</summary>
        public bool Import(string filePath)
        {
            foreach (FileImportPlugIn plugIn in PlugIn.Loaded.OfType<FileImportPlugIn>())
            {
                bool? read = plugIn.Import(filePath, this);
                if (read.HasValue)
                    return read.Value;
            }
            RhinoApp.WriteLine("No plug-in reads " + filePath);
            return false;
        }
    }
}
