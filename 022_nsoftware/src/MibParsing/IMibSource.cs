using System.IO;

namespace MibParsing
{
    /// <summary>Byte source/sink over a stream that the MIB lexer and loaders read.</summary>
    internal class IMibSource
    {
        internal Stream E;
        internal Stream Stream { get { return E; } set { E = value; } }

        internal IMibSource() { E = new MemoryStream(); }
        internal IMibSource(Stream stream) { E = stream; }

        /// <summary>Next byte, or -1 at the end.</summary>
        internal int t() { return E.ReadByte(); }
        /// <summary>Moves to an absolute offset.</summary>
        internal void e(long offset) { E.Seek(offset, SeekOrigin.Begin); }
        internal void j() { E.Close(); }
        internal byte[] c()
        {
            if (E is MemoryStream) return ((MemoryStream)E).ToArray();
            long pos = E.Position;
            E.Position = 0;
            byte[] data = new byte[E.Length];
            int read = 0;
            while (read < data.Length) read += E.Read(data, read, data.Length - read);
            E.Position = pos;
            return data;
        }
    }
}
