// Stand-in for Rhino's file reading and writing options and archives: Rhino is a CAD host that
// is not available here. An archive is a plain binary stream of chunks.
using System.Collections.Generic;
using System.IO;

namespace Rhino.FileIO
{
    public class FileReadOptions
    {
        public bool ImportMode { get; set; }
        public bool OpenMode { get; set; }
    }

    public class FileWriteOptions
    {
        public int FileVersion { get; set; } = 8;
        public bool WriteSelectedObjectsOnly { get; set; }
    }

    public class FileTypeList
    {
        internal readonly List<string> Extensions = new List<string>();
        internal readonly List<string> Descriptions = new List<string>();
        /// <summary>Adds a file type and returns its index, which ReadFile is given back.</summary>
        public int AddFileType(string extension, string description)
        {
            Extensions.Add(extension);
            Descriptions.Add(description);
            return Extensions.Count - 1;
        }
    }
}

namespace Rhino.FileIO
{
    public class BinaryArchiveWriter
    {
        readonly BinaryWriter mWriter;
        internal BinaryArchiveWriter(Stream stream) { mWriter = new BinaryWriter(stream); }
        public void Write3dmChunkVersion(int major, int minor)
        {
            mWriter.Write(major);
            mWriter.Write(minor);
        }
        public void WriteString(string value) { mWriter.Write(value ?? ""); }
    }

    public class BinaryArchiveReader
    {
        readonly BinaryReader mReader;
        internal BinaryArchiveReader(Stream stream) { mReader = new BinaryReader(stream); }
        public void Read3dmChunkVersion(out int major, out int minor)
        {
            major = mReader.ReadInt32();
            minor = mReader.ReadInt32();
        }
        public string ReadString() { return mReader.ReadString(); }
    }
}
