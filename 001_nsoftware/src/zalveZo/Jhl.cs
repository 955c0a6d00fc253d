/*
 * Holds a name, a type string and a text value stored in a UTF-8 byte buffer, with accessors for
 * the text, its length and byte ranges, and a clone that gets its own buffer.
 */
using KKp = AeadCipher.CloneableBase;
using KQS = TlsHandshake.ByteBuffer;
namespace zalveZo
{
	internal sealed class Jhl : KKp
	{
		private string name;
		private string type;

		public Jhl() : this("", "", "")
		{
		}

		public Jhl(string name, string value) : this(name, value, "")
		{
		}

		private KQS content = new KQS();

		public Jhl(string name, string value, string type)
		{
			this.name = name;
			content.WithEncoding("UTF-8");
			content.SetText(value);
			this.type = type;
		}

		public string NI()
		{
			return name;
		}

		public string Nk()
		{
			return content.ToStringWithEncoding();
		}

		public byte[] T(int offset, int count)
		{
			// The second argument is offset plus count: offset 4, count 3 passes 4 and 7.
			return content.GetRange(offset, offset + count);
		}

		public int NS()
		{
			return content.GetLength();
		}

		public string Nq()
		{
			return type;
		}

		public void Q(string value)
		{
			name = value;
		}

		public void p(string value)
		{
			content.SetText(value);
		}

		public void u(string value)
		{
			type = value;
		}

		public override object Clone()
		{
			Jhl copy = (Jhl)this.MemberwiseClone();
			// MemberwiseClone copies only the buffer reference, so without a fresh buffer, calling
			// p on the copy would also change the original's text.
			copy.content = new KQS();
			copy.content.WithEncoding("UTF-8");
			copy.content.SetText(content.ToStringWithEncoding());
			return copy;
		}

	}
}
