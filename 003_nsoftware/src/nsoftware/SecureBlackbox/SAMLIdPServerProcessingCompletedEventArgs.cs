using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerProcessingCompletedEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _Tag;
		public string Tag {
			get { return _Tag; }
		}

		internal int _ProcessingResult;
		public int ProcessingResult {
			get { return _ProcessingResult; }
		}

		internal string _Response;
		public string Response {
			get { return _Response; }
		}

		/// <summary>
		/// Redirect reads false when code in the assembly does not set _Redirect.
		/// </summary>
		internal bool _Redirect;
		public bool Redirect {
			get { return _Redirect; }
		}
	}
}
