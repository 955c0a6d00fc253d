/*
 * Wraps a StringBuilder with chainable Append overloads, truncation and range removal, and
 * converts to a string with ToText or to bytes through SnmpCodec.
 */
using System;
using System.Text;

namespace MibParsing
{
	internal sealed class TextBuffer
	{
        [System.Runtime.CompilerServices.SpecialName]
        public int Length()
        {
            return builder.Length;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetLength(int num)
        {
            // Setting a larger length pads with '\0' characters, and a negative one throws
            // ArgumentOutOfRangeException.
            builder.Length = num;
        }

		internal TextBuffer(String s)
            : this()
		{
			Append(s);
		}

		internal TextBuffer()
		{
			builder = new StringBuilder();
		}

		/// <summary>
		/// The capacity only presizes storage; the buffer starts empty.
		/// </summary>
		internal TextBuffer(int capacity)
		{
			builder = new StringBuilder(capacity);
		}

		internal void Truncate(int len)
		{
			SetLength(len);
		}

		public TextBuffer Append(byte b)
		{
			// Appends the byte's decimal text, so 65 adds "65", not 'A'.
			builder.Append(b); 
			return this; 
		}

		public TextBuffer Append(Object o)
		{
			// A null argument throws NullReferenceException from ToString.
			return this.Append(o.ToString());
		}

		public TextBuffer Append(TextBuffer sb)
		{
			return this.Append(sb.ToText()); 	
		}

		public TextBuffer Append(byte[] bytes)
		{
			return this.AppendDecoded(bytes, 0, bytes.Length);
		}

		public TextBuffer AppendDecoded(byte[] bytes, int offset, int count)
		{
			builder.Append(SnmpCodec.i().GetChars(bytes, offset, count));
			return this;
		}

		public TextBuffer Append(String @string)
		{
			builder.Append(@string);
			return this;
		}

		public TextBuffer Append(char chr)
		{
			builder.Append(chr);
			return this;
		}
	
		public TextBuffer AppendChars(char[] chars, int offset, int count)
		{
			builder.Append(chars, offset, count);
			return this;
		}

		/// <summary>
		/// end is exclusive: RemoveRange(2, 5) on "abcdefg" leaves "abfg".
		/// </summary>
		public TextBuffer RemoveRange(int start, int end)
		{
			builder.Remove(start, end - start); 
			return this; 
		}

		public byte[] ToBytes()
		{
			return SnmpCodec.D(ToText());
		}

		public string ToText()
		{
			return builder.ToString();
		}

        #region Fields
        private StringBuilder builder;
        #endregion
    }
}
