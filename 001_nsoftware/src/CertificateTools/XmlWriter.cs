using System.Text;

namespace CertificateTools {
	// The XML text writer the OData engine and its entries build request bodies with (written from their calls).
	// Names come qualified and namespaces are declared by the callers as xmlns attributes, so the namespace
	// arguments only travel with the names. A start tag stays open for attributes until content or its end.
	internal class XmlWriter {
		private readonly StringBuilder text = new StringBuilder();
		private readonly Asn1Support.ObjectList open = new Asn1Support.ObjectList();
		private bool tagOpen;
		private string indent = "";

		public XmlWriter(object listener, object syncRoot) { }

		public void SetIndent(string value) { indent = value ?? ""; }

		// The declaration with the version; the flags add the UTF-8 encoding and standalone="yes".
		public void WriteStartDocument(string version, bool withEncoding, bool standalone) {
			text.Append("<?xml version=\"").Append(version).Append('"');
			if (withEncoding) text.Append(" encoding=\"utf-8\"");
			if (standalone) text.Append(" standalone=\"yes\"");
			text.Append("?>");
		}

		public void WriteStartElement(string name, string namespaceUri) {
			CloseTag();
			NewLine();
			text.Append('<').Append(name);
			open.Add(name);
			tagOpen = true;
		}

		public void WriteAttribute(string name, string namespaceUri, string value) {
			text.Append(' ').Append(name).Append("=\"").Append(Escape(value, true)).Append('"');
		}

		public void WriteText(string value) {
			CloseTag();
			text.Append(Escape(value, false));
		}

		public void WriteElementString(string name, string namespaceUri, string value) {
			WriteStartElement(name, namespaceUri);
			WriteText(value);
			WriteEndElement();
		}

		public void WriteEndElement() {
			string name = (string)open[open.Count - 1];
			open.RemoveAt(open.Count - 1);
			if (tagOpen) {
				text.Append("/>");
				tagOpen = false;
			} else {
				text.Append("</").Append(name).Append('>');
			}
		}

		public byte[] GetBytes() {
			while (open.Count > 0) WriteEndElement();
			return Encoding.UTF8.GetBytes(text.ToString());
		}
		public byte[] ToBytes() { return GetBytes(); }

		private void CloseTag() {
			if (tagOpen) { text.Append('>'); tagOpen = false; }
		}

		private void NewLine() {
			if (indent.Length == 0 || text.Length == 0) return;
			text.Append("\r\n");
			for (int i = 0; i < open.Count; i++) text.Append(indent);
		}

		private static string Escape(string value, bool attribute) {
			if (value == null) return "";
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value) {
				if (c == '&') sb.Append("&amp;");
				else if (c == '<') sb.Append("&lt;");
				else if (c == '>') sb.Append("&gt;");
				else if (c == '"' && attribute) sb.Append("&quot;");
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
