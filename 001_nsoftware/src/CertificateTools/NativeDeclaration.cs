using System;

namespace CertificateTools {
	// Absent XML declaration record (version, encoding, standalone) that XmlEngine reads from "<?xml ...?>"
	// and writes before a document, and that the XMLDeclaration wrapper edits. Written from its callers.
	internal class NativeDeclaration : System.ICloneable {
		private string version = "1.0";
		private string encoding = "utf-8";
		private bool standalone = true;

		public NativeDeclaration() { }
		public NativeDeclaration(string version, string encoding, bool standalone) {
			this.version = version ?? "";
			this.encoding = encoding ?? "";
			this.standalone = standalone;
		}

		public string GetVersion() { return version; }
		public void SetVersion(string value) { version = value ?? ""; }
		public string GetEncoding() { return encoding; }
		public void SetEncoding(string value) { encoding = value ?? ""; }
		public bool GetStandalone() { return standalone; }
		public void SetStandalone(bool value) { standalone = value; }

		// The text of a declaration without its "<?" and "?>", e.g. xml version="1.0" encoding="utf-8".
		public static NativeDeclaration Parse(string text) {
			NativeDeclaration d = new NativeDeclaration("", "", false);
			System.Text.RegularExpressions.MatchCollection m = System.Text.RegularExpressions.Regex.Matches(text, "([A-Za-z]+)\\s*=\\s*(\"([^\"]*)\"|'([^']*)')");
			foreach (System.Text.RegularExpressions.Match x in m) {
				string v = x.Groups[3].Success ? x.Groups[3].Value : x.Groups[4].Value;
				switch (x.Groups[1].Value) {
					case "version": d.version = v; break;
					case "encoding": d.encoding = v; break;
					case "standalone": d.standalone = v == "yes"; break;
				}
			}
			return d;
		}

		public string ToText() {
			return "<?xml version=\"" + version + "\"" + (encoding.Length > 0 ? " encoding=\"" + encoding + "\"" : "") + (standalone ? " standalone=\"yes\"" : "") + "?>";
		}

		public object Clone() { return MemberwiseClone(); }
	}
}
