/*
 * Keeps a name, a tag and content in a ByteBuffer, filled from text or bytes and read back as text
 * or a byte range; clones share that buffer.
 */
namespace FtpClient
{
    internal sealed class TextEntry : CloneableRecord
    {
        private string name;

        public TextEntry() : this("", "", "")
        {
        }
        public TextEntry(string entryName, string text) : this(entryName, text, "")
        {
        }
        /// <summary>
        /// Initialized before any constructor body runs, so buffer is never null there.
        /// </summary>
        private ByteBuffer buffer = new ByteBuffer();
        public TextEntry(string entryName, string text, string entryTag)
        {
            name = entryName;
            buffer.T("UTF-8");
            buffer.P(text);
            tag = entryTag;
        }
        /// <summary>
        /// Tag is left null here, while the string constructors default it to empty.
        /// </summary>
        public TextEntry(string entryName, byte[] data, int length)
        {
            name = entryName;
            buffer.T("UTF-8");
            buffer.P(data, length);
        }

        public string GetName()
        {
            return name;
        }

        public string ReadText()
        {
            return buffer.j();
        }

        public byte[] ReadBytes(int start, int count)
        {
            // Count becomes an end index: start 4 and count 3 pass 4 and 7.
            return buffer.u(start, start + count);
        }

        public int GetLength()
        {
            return buffer.o();
        }

        private string tag;
        public string GetTag()
        {
            return tag;
        }

        public void SetName(string entryName)
        {
            name = entryName;
        }

        public void AppendText(string text)
        {
            buffer.P(text);
        }

        public void SetTag(string entryTag)
        {
            tag = entryTag;
        }

        public override object Clone()
        {
            // Shallow copy: both objects share one ByteBuffer, so AppendText on either shows in
            // both, while name and tag stay separate.
            return this.MemberwiseClone();
        }
    }
}
