// Stand-in for Rhino's document: Rhino is a CAD host that is not available here. A saved
// document holds, for each loaded plug-in that asks to write, its id and the bytes it wrote.
using System;
using System.IO;
using System.Linq;
using Rhino.FileIO;
using Rhino.PlugIns;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; private set; }
        public Rhino.DocObjects.Tables.ObjectTable Objects { get; }
        public Rhino.DocObjects.Tables.ViewTable Views { get; } = new Rhino.DocObjects.Tables.ViewTable();
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;
        /// <summary>Raised before an object leaves a document.</summary>
        public static event EventHandler<Rhino.DocObjects.RhinoObjectEventArgs> DeleteRhinoObject;
        internal static void OnDeleteRhinoObject(RhinoDoc doc, Rhino.DocObjects.RhinoObject obj) { DeleteRhinoObject?.Invoke(doc, new Rhino.DocObjects.RhinoObjectEventArgs(obj)); }
        RhinoDoc() { Objects = new Rhino.DocObjects.Tables.ObjectTable(this); }

        /// <summary>Makes a new empty document, which becomes the active one.</summary>
        public static RhinoDoc Create(string modelTemplateFileName)
        {
            ActiveDoc = new RhinoDoc();
            return ActiveDoc;
        }

        const string Magic = "RhinoStandInDocument";

        /// <summary>Saves the document with each plug-in's data.</summary>
        public bool Write3dmFile(string path, FileWriteOptions options)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Magic);
                foreach (PlugIn plugIn in PlugIn.Loaded.Where(p => p.CallShouldWrite(options)).ToList())
                {
                    MemoryStream chunk = new MemoryStream();
                    plugIn.CallWrite(this, new BinaryArchiveWriter(chunk), options);
                    writer.Write(plugIn.Id.ToString());
                    writer.Write((int)chunk.Length);
                    writer.Write(chunk.ToArray());
                }
            }
            return true;
        }

        /// <summary>Opens a saved document as the active one; each loaded plug-in reads the data it wrote.</summary>
        public static RhinoDoc Open(string path)
        {
            RhinoDoc doc = Create(null);
            FileReadOptions options = new FileReadOptions { OpenMode = true };
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                if (reader.ReadString() != Magic)
                    throw new InvalidDataException(path + " is not a document");
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    Guid id = new Guid(reader.ReadString());
                    byte[] chunk = reader.ReadBytes(reader.ReadInt32());
                    PlugIn.Find(id)?.CallRead(doc, new BinaryArchiveReader(new MemoryStream(chunk)), options);
                }
            }
            return doc;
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
