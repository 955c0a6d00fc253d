namespace nsoftware.GardeLia {
	/// <summary>An entry of the Ftp component's directory listing.</summary>
	public class DirEntry : System.ICloneable {
		private FtpClient.DirEntry obj;

		internal DirEntry(FtpClient.DirEntry obj) {
			this.obj = obj;
		}

		internal FtpClient.DirEntry Unwrap() {
			return obj;
		}

		public object Clone() {
			return new DirEntry(obj.Clone());
		}
	}
}
