/*
 * Holds a URL, header and text as a mutable record of three strings that can be copied with Clone.
 */
using VPc = AeadCipher.CloneableBase;
namespace norviNor {
	/// <exclude/>
	internal class UrlEntry : VPc {
		protected internal string url;
		protected internal string header;
		protected internal string text;
		/// <summary>
		/// Starts all three fields as empty strings rather than null.
		/// </summary>
		public UrlEntry() : this("", "", "") { }
		public UrlEntry(string url, string header, string text) {
			this.url = url;
			this.header = header;
			this.text = text;
		}

		public string GetUrl() { return url; }
		public string GetHeader() { return header; }
		public string GetText() { return text; }
		public void SetUrl(string url) { this.url = url; }
		public void SetHeader(string header) { this.header = header; }
		public void SetText(string text) { this.text = text; }
		/// <summary>
		/// Shallow copy; the strings are shared, but setters on the copy leave the original
		/// unchanged.
		/// </summary>
		override public object Clone() { return MemberwiseClone(); }
	}
}
