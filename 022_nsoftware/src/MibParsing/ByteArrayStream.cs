/*
 * Gives the IMibSource base a MemoryStream over a byte array, either all of it or only the length
 * bytes starting at offset.
 */
using System.IO;

namespace MibParsing
{
    internal sealed class ByteArrayStream : IMibSource
	{
        internal ByteArrayStream(byte[] data)
            : base(new MemoryStream(data))
        {
        }

        internal ByteArrayStream(byte[] data, int offset, int length)
            : base(new MemoryStream(data, offset, length))
        {
        }

		#region Fields
		internal static char[] SharedCharBuffer;
		#endregion
	} // class
} // MibParsing
