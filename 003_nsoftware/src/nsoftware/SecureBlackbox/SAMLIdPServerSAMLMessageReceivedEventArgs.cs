using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerSAMLMessageReceivedEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _MessageID;
		public string MessageID {
			get { return _MessageID; }
		}

		internal string _Issuer;
		public string Issuer {
			get { return _Issuer; }
		}

		internal string _IssueInstant;
		public string IssueInstant {
			get { return _IssueInstant; }
		}

		internal string _InResponseTo;
		public string InResponseTo {
			get { return _InResponseTo; }
		}

		internal string _RequestBody;
		public string RequestBody {
			get { return _RequestBody; }
		}

		internal string _MessageType;
		public string MessageType {
			get { return _MessageType; }
		}

		/// <summary>
		/// Unlike in SAMLIdPServerSAMLMessagePreparedEventArgs, MessageBody has no setter here, so
		/// a handler cannot alter the received text through these arguments.
		/// </summary>
		internal string _MessageBody;
		public string MessageBody {
			get { return _MessageBody; }
		}

		internal bool _IsSigned;
		public bool IsSigned {
			get { return _IsSigned; }
		}

		/// <summary>
		/// Action is stored as written with no range check.
		/// </summary>
		internal int _Action;
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
	}
}
