using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerReadArtifactEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _RequestID;
		public string RequestID {
			get { return _RequestID; }
		}

		internal string _SP;
		public string SP {
			get { return _SP; }
		}

		internal string _Artifact;
		public string Artifact {
			get { return _Artifact; }
		}

		internal string _Value;
		public string Value {
			get { return _Value; }
			set { _Value = value; }
		}

		/// <summary>
		/// Skip and Value are independent fields, so setting Skip does not clear Value; both keep
		/// their defaults, false and null, if the handler writes nothing.
		/// </summary>
		internal bool _Skip;
		public bool Skip {
			get { return _Skip; }
			set { _Skip = value; }
		}
	}
}
