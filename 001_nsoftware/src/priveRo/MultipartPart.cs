using jRU = AeadCipher.CloneableBase;
using jRc = TlsHandshake.ByteBuffer;
namespace priveRo {
	internal sealed class MultipartPart : jRU {
		private string name;

		private string extra;

		public MultipartPart() : this("", "", "") {
		}

		public MultipartPart(string name, string content) : this(name, content, "") {
		}

		private jRc content = new jRc();

		public MultipartPart(string name, string content, string extra) {
			this.name = name;
			// UTF-8 is set before the text is stored.
			this.content.WithEncoding("UTF-8");
			this.content.SetText(content);
			this.extra = extra;
		}

		public string GetName() {
			return name;
		}

		public string GetContent() {
			return content.ToStringWithEncoding();
		}

		public byte[] GetBytes(int offset, int count) {
			// The second argument is an end position, not a count, so the range is offset to
			// offset + count.
			return content.GetRange(offset, offset + count);
		}

		public int GetLength() {
			return content.GetLength();
		}

		public string GetExtra() {
			return extra;
		}

		public void SetName(string value) {
			name = value;
		}

		public void SetContent(string value) {
			content.SetText(value);
		}

		public void SetExtra(string value) {
			extra = value;
		}

		/// <summary>
		/// MemberwiseClone copies shallowly, then the clone is given its own content object, so
		/// SetContent on either copy changes only that copy; name and extra are replaced rather than
		/// mutated, so they stay independent.
		/// </summary>
		public override object Clone() {
			MultipartPart copy = (MultipartPart)MemberwiseClone();
			copy.content = new jRc();
			copy.content.WithEncoding("UTF-8");
			copy.content.SetText(content.ToStringWithEncoding());
			return copy;
		}
	}
}
