namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// Every value is read-only; the handler is informed of the error but cannot change how it is
	/// handled.
	/// </summary>
	public class WebSocketClientErrorEventArgs : EventArgs {

		internal string Charset;
		internal int _ErrorCode;
		internal bool _Fatal;
		internal bool _Remote;
		internal string _Description;

		/// <summary>Error code.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// <summary>Is this a fatal error?</summary>
		public bool Fatal {
			get { return _Fatal; }
		}

		/// <summary>Is this a remote error?</summary>
		public bool Remote {
			get { return _Remote; }
		}

		/// <summary>Error message.</summary>
		public string Description {
			get { return _Description; }
		}

		/// <summary>Creates a new WebSocketClientErrorEventArgs</summary>
		public WebSocketClientErrorEventArgs() {

		}
	}
}
