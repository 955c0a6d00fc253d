namespace nsoftware.GardeLia {
	/// <summary>A WebDAV property of the Webdav component.</summary>
	public class DAVProperty : System.ICloneable {
		private FtpClient.DavProperty obj;
		internal DAVProperty(FtpClient.DavProperty obj) { this.obj = obj; }
		internal FtpClient.DavProperty Unwrap() { return obj; }
		public object Clone() { return new DAVProperty(obj); }
	}

	/// <summary>A resource the Webdav component listed.</summary>
	public class DAVResource : System.ICloneable {
		private FtpClient.DavResource obj;
		internal DAVResource(FtpClient.DavResource obj) { this.obj = obj; }
		internal FtpClient.DavResource Unwrap() { return obj; }
		public object Clone() { return new DAVResource(obj); }
	}
}
