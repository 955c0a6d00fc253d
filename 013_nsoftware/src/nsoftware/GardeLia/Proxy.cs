using FtpClient;

namespace nsoftware.GardeLia {
	/// <summary>
	/// The proxy a component connects through, over the engine's AuthenticationInfo: its service
	/// port holds the SSL type, its last flag (named NtlmPreAuth there) the AutoDetect choice, as
	/// AuthenticationInfo's constructor orders them.
	/// </summary>
	public class Proxy {
		private AuthenticationInfo obj;

		internal Proxy(AuthenticationInfo obj) {
			this.obj = obj;
		}

		internal AuthenticationInfo Unwrap() {
			return obj;
		}

		public bool AutoDetect {
			get { return obj.IsNtlmPreAuth(); }
			set { obj.SetNtlmPreAuth(value); }
		}

		public string Password {
			get { return obj.GetPassword(); }
			set { obj.SetPassword(value); }
		}

		public int Port {
			get { return obj.GetPort(); }
			set { obj.SetPort(value); }
		}

		public string Server {
			get { return obj.GetServer(); }
			set { obj.SetServer(value); }
		}

		public ProxySSLTypes SSL {
			get { return (ProxySSLTypes) obj.GetServicePort(); }
			set { obj.SetServicePort((int) value); }
		}

		public string User {
			get { return obj.GetUser(); }
			set { obj.SetUser(value); }
		}
	}
}
