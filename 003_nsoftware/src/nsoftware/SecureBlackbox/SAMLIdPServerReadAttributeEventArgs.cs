using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerReadAttributeEventArgs : EventArgs {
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

		internal string _NameID;
		public string NameID {
			get { return _NameID; }
		}

		internal string _NameIDFormat;
		public string NameIDFormat {
			get { return _NameIDFormat; }
		}

		internal string _AttrName;
		public string AttrName {
			get { return _AttrName; }
			set { _AttrName = value; }
		}

		internal string _AttrNameFormat;
		public string AttrNameFormat {
			get { return _AttrNameFormat; }
			set { _AttrNameFormat = value; }
		}

		internal string _AttrFriendlyName;
		public string AttrFriendlyName {
			get { return _AttrFriendlyName; }
			set { _AttrFriendlyName = value; }
		}

		internal string _Value;
		public string Value {
			get { return _Value; }
			set { _Value = value; }
		}

		/// <summary>
		/// Skip is stored apart from the attribute fields, so setting it leaves any name or value
		/// the handler already wrote in place.
		/// </summary>
		internal bool _Skip;
		public bool Skip {
			get { return _Skip; }
			set { _Skip = value; }
		}
	}
}
