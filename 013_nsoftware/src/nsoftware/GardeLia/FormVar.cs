namespace nsoftware.GardeLia {
	/// <summary>A file field of the Webupload component's form post.</summary>
	public class FileVar : System.ICloneable {
		private FtpClient.FileVar obj;

		internal FileVar(FtpClient.FileVar obj) {
			this.obj = obj;
		}

		internal FtpClient.FileVar Unwrap() {
			return obj;
		}

		public object Clone() {
			return new FileVar(obj);
		}
	}

	/// <summary>A form field of the Webupload component's form post.</summary>
	public class FormVar : System.ICloneable {
		private FtpClient.FormVar obj;

		internal FormVar(FtpClient.FormVar obj) {
			this.obj = obj;
		}

		internal FtpClient.FormVar Unwrap() {
			return obj;
		}

		public object Clone() {
			return new FormVar(obj);
		}
	}
}
