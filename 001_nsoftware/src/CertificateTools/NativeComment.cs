namespace CertificateTools {
	// Absent XML comment record the XMLComment wrapper and XmlEngine's comment list hold. Written from its
	// callers.
	internal class NativeComment : System.ICloneable {
		private string text = "";

		public NativeComment() { }
		public NativeComment(string text) { this.text = text ?? ""; }

		public string GetText() { return text; }
		public void SetText(string value) { text = value ?? ""; }

		public object Clone() { return MemberwiseClone(); }
	}
}
