using System;

namespace ixdeZo {
	internal sealed class FileAttachment : dxN {
		private string name;
		private String fileName;

		public FileAttachment() : this("", "", "") {
		}

		public FileAttachment(string name, String value) : this(name, value, "") {
		}

		private dxo content = new dxo();

		public FileAttachment(string name, string value, String fileName) {
			this.name = name;
			content.g("UTF-8");
			content.P(value);
			this.fileName = fileName;
		}

		/// <summary>
		/// This constructor never sets fileName, so GetFileName returns null here rather than an
		/// empty string.
		/// </summary>
		public FileAttachment(string name, byte[] data, int length) {
			this.name = name;
			content.g("UTF-8");
			content.k(data, length);
		}

		public string GetName() {
			return name;
		}

		public String GetValue() {
			return content.DB();
		}

		public byte[] GetValue(int offset, int length) {
			// The second argument is an end position, so offset 4 with length 3 passes 4 and 7.
			return content.g(offset, offset + length);
		}

		public int GetLength() {
			return content.DM();
		}

		public String GetFileName() {
			return fileName;
		}

		public void SetName(string name) {
			this.name = name;
		}

		public void SetValue(String value) {
			content.P(value);
		}

		public void SetFileName(String fileName) {
			this.fileName = fileName;
		}

		/// <summary>
		/// MemberwiseClone copies only the field references, so the clone is given its own content
		/// object holding a copy of the value; SetValue on either copy changes only that copy.
		/// </summary>
		public override object Clone() {
			FileAttachment copy = (FileAttachment)this.MemberwiseClone();
			copy.content = new dxo();
			copy.content.g("UTF-8");
			copy.content.k(GetValue(0, GetLength()), GetLength());
			return copy;
		}
	}
}
