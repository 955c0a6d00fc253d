using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerSAMLMessagePreparedEventArgs : EventArgs {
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

		internal string _Destination;
		public string Destination {
			get { return _Destination; }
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
		/// MessageBody and RequestBody are separate fields, so rewriting MessageBody leaves the
		/// request text unchanged in RequestBody.
		/// </summary>
		internal string _MessageBody;
		public string MessageBody {
			get { return _MessageBody; }
			set { _MessageBody = value; }
		}

		/// <summary>
		/// Success reads false by default and stays false unless code in the assembly or the
		/// handler sets it.
		/// </summary>
		internal bool _Success;
		public bool Success {
			get { return _Success; }
			set { _Success = value; }
		}
	}
}
