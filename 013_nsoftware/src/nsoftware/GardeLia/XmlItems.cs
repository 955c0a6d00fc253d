namespace nsoftware.GardeLia {
	/// <summary>An attribute of the current element of a parsed response.</summary>
	public class XMLAttribute : System.ICloneable {
		private FtpClient.XmlAttribute obj;
		internal XMLAttribute(FtpClient.XmlAttribute obj) { this.obj = obj; }
		internal FtpClient.XmlAttribute Unwrap() { return obj; }
		public object Clone() { return new XMLAttribute(obj); }
	}

	/// <summary>A child element of the current element of a parsed response.</summary>
	public class XMLElement : System.ICloneable {
		private FtpClient.XmlNode obj;
		internal XMLElement(FtpClient.XmlNode obj) { this.obj = obj; }
		internal FtpClient.XmlNode Unwrap() { return obj; }
		public object Clone() { return new XMLElement(obj); }
	}

	/// <summary>A namespace declared in a parsed response.</summary>
	public class XMLNamespace : System.ICloneable {
		private FtpClient.XmlNamespace obj;
		internal XMLNamespace(FtpClient.XmlNamespace obj) { this.obj = obj; }
		internal FtpClient.XmlNamespace Unwrap() { return obj; }
		public object Clone() { return new XMLNamespace(obj); }
	}
}
