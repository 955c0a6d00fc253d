/*
 * Holds a named text value with a tag, keeping the value in a UTF-8 TextBuffer so it can be read
 * back as a string, a length or a byte range. The shorter constructors chain to the three-argument
 * one, filling missing arguments with empty strings.
 */
using System.Text;
using nsoftware.IPWorks;

namespace ipw240T
{
	internal sealed class TextPart : PartBase
	{
		private string name;
		private string tag;

		public TextPart() : this("","","")
		{
		}

		public TextPart(string name, string value) : this(name, value,"")
		{
		}
		/// <summary>
		/// This initializer runs before any constructor body, so the buffer already exists when the
		/// constructor sets its encoding and value.
		/// </summary>
		TextBuffer buffer = new TextBuffer();
		public TextPart(string name, string value, string tag)
		{
			this.name = name;
			buffer.SetEncoding("UTF-8");
			buffer.SetString(value);
			this.tag = tag;
		}
		public string GetName()
		{
			return name;
		}
		public string GetValue()
		{
			return buffer.GetString();
		}
		public byte[] GetBytes(int offset, int count)
		{
			// The second argument is offset plus count, so offset 4 and count 3 pass 4 and 7.
			return buffer.GetBytes(offset, offset + count);
		}
		public int GetLength()
		{
			return buffer.GetLength();
		}
		public string GetTag()
		{
			return this.tag;
		}
		public void SetName(string name)
		{
			this.name = name;
		}
		public void SetValue(string value)
		{
			buffer.SetString(value);
		}
		public void SetTag(string tag)
		{
			this.tag = tag;
		}
		/// <summary>
		/// MemberwiseClone copies fields shallowly, then the copy is given its own TextBuffer;
		/// SetValue on either part changes only that part's value.
		/// </summary>
		public override object Clone()
		{
			TextPart copy = (TextPart)this.MemberwiseClone();
			copy.buffer = new TextBuffer();
			copy.buffer.SetEncoding("UTF-8");
			copy.buffer.SetString(buffer.GetString());
			return copy;
		}
	}
}
