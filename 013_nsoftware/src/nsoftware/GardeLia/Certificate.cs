namespace nsoftware.GardeLia {
	/// <summary>A certificate as the components show it.</summary>
	public class Certificate {
		private FtpClient.CertificateHandle obj;

		internal Certificate(FtpClient.CertificateHandle obj) {
			this.obj = obj;
		}

		internal FtpClient.CertificateHandle Unwrap() {
			return obj;
		}
	}

	/// <summary>The firewall settings as the components show them.</summary>
	public class Firewall {
		private FtpClient.FirewallSettings obj;

		internal Firewall(FtpClient.FirewallSettings obj) {
			this.obj = obj;
		}

		internal FtpClient.FirewallSettings Unwrap() {
			return obj;
		}
	}

	/// <summary>A header of an HTTP response.</summary>
	public class Header : System.ICloneable {
		private FtpClient.TokenBuilder obj;

		internal Header(FtpClient.TokenBuilder obj) {
			this.obj = obj;
		}

		internal FtpClient.TokenBuilder Unwrap() {
			return obj;
		}

		public object Clone() {
			return new Header((FtpClient.TokenBuilder) obj.Clone());
		}
	}

	/// <summary>A cookie of the Http component.</summary>
	public class HTTPCookie : System.ICloneable {
		private FtpClient.CookieEntry obj;

		internal HTTPCookie(FtpClient.CookieEntry obj) {
			this.obj = obj;
		}

		internal FtpClient.CookieEntry Unwrap() {
			return obj;
		}

		public object Clone() {
			return new HTTPCookie((FtpClient.CookieEntry) obj.Clone());
		}
	}

	/// <summary>A recipient of a message: an address of its To or Cc header.</summary>
	public class MessageRecipient : System.ICloneable {
		private FtpClient.NamedEndpoint obj;

		internal MessageRecipient(FtpClient.NamedEndpoint obj) {
			this.obj = obj;
		}

		internal FtpClient.NamedEndpoint Unwrap() {
			return obj;
		}

		public object Clone() {
			return new MessageRecipient(obj);
		}
	}
}
