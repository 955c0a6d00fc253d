/*
 * Holds a string's characters and hands them out in order as bytes, keeping only the low eight
 * bits of each character. The byte-array Read and ReadByte share one read position, and both
 * return -1 once every character has been consumed.
 */
namespace Asn1Support
{
    using System;

    internal class CharArrayReader
    {
        private char[] arrBuffer;
        private int pos;

        public CharArrayReader(string str)
        {
            // A null string is treated as empty, so the first read already returns -1.
            arrBuffer = (str != null) ? str.ToCharArray() : new char[0];
        }

        public int GetCharCount()
        {
            return arrBuffer.Length;
        }

        private int Read(char[] buffer, int startIndex, int count)
        {
            if (pos >= arrBuffer.Length)
            {
                return -1;
            }
            // Clamps count to what is left; with 10 characters left and 16 asked for, 10 are
            // copied.
            if ((pos + count) > arrBuffer.Length)
            {
                count = arrBuffer.Length - pos;
            }
            Array.Copy(arrBuffer, pos, buffer, startIndex, count);
            pos += count;
            return count;
        }

        public int Read(byte[] b, int off, int len)
        {
            char[] bytes = new char[len];
            len = this.Read(bytes, 0, len);
            if (len == -1)
            {
                return -1;
            }
            for (int i = 0; i < len; i++)
            {
                b[off + i] = (byte)(bytes[i] & 255);
            }
            return len;
        }

        public int ReadByte()
        {
            return (pos < arrBuffer.Length) ? (arrBuffer[pos++] & 255) : -1;
        }
    }
}
