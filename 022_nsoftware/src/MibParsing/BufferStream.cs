/*
 * Derives from IMibSource over its member E: reports E's length, returns the array from c(), and
 * Reset rewinds E to position zero and truncates it to empty.
 */
namespace MibParsing
{
    internal sealed class BufferStream : IMibSource
	{
        public long GetLength()
        {
            return this.E.Length;
        }

        public byte[] ToArray()
        {
            return this.c();
        }

        public void Reset()
        {
            this.E.Position = 0;
            this.E.SetLength(0);
        }
	} // class
} // MibParsing
