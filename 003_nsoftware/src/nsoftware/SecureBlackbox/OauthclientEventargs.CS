using System;

namespace nsoftware.SecureBlackbox {
	public class OauthclientSupercoreInterceptEventArgs : EventArgs {
		internal int _opId;
		public int OpId {
			get {
				return _opId;
			}
		}

		internal string _charset = null;
		internal string _id = null;
		public string Id {
			get {
				return _id;
			}
		}

		internal object _obj = null;
		public object Obj {
			get {
				return _obj;
			}
		}

		public string Charset {
			get {
				return _charset;
			}
			set {
				_charset = value;

			}
		}

	}

	public class OauthclientErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		internal string _Description = null;
		public string Description {
			get {
				return _Description;
			}
		}

	}

	public class OauthclientExternalSignEventArgs : EventArgs {
		internal string Charset = null;
		internal string _OperationId = null;
		public string OperationId {
			get {
				return _OperationId;
			}
		}

		internal string _HashAlgorithm = null;
		public string HashAlgorithm {
			get {
				return _HashAlgorithm;
			}
		}

		internal string _Pars = null;
		public string Pars {
			get {
				return _Pars;
			}
		}

		internal string _Data = null;
		public string Data {
			get {
				return _Data;
			}
		}

		internal string _SignedData = null;
		public string SignedData {
			get {
				return _SignedData;
			}
			set {
				_SignedData = value;

			}
		}

	}

	public class OauthclientLaunchBrowserEventArgs : EventArgs {
		internal string Charset = null;
		internal string _URL = null;
		public string URL {
			get {
				return _URL;
			}
		}

		internal bool _Handled = false;
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;

			}
		}

	}

	public class OauthclientTLSCertNeededEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		public string Host {
			get {
				return _Host;
			}
		}

		internal string _CANames = null;
		public string CANames {
			get {
				return _CANames;
			}
		}

	}

	public class OauthclientTLSCertValidateEventArgs : EventArgs {
		internal string Charset = null;
		internal string _ServerHost = null;
		public string ServerHost {
			get {
				return _ServerHost;
			}
		}

		internal string _ServerIP = null;
		public string ServerIP {
			get {
				return _ServerIP;
			}
		}

		internal bool _Accept = false;
		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;

			}
		}

	}

	public class OauthclientTLSEstablishedEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		public string Host {
			get {
				return _Host;
			}
		}

		internal string _Version = null;
		public string Version {
			get {
				return _Version;
			}
		}

		internal string _Ciphersuite = null;
		public string Ciphersuite {
			get {
				return _Ciphersuite;
			}
		}

		internal byte[] _ConnectionId = null;
		public byte[] ConnectionId {
			get {
				return _ConnectionId;
			}
		}

		internal bool _Abort = false;
		public bool Abort {
			get {
				return _Abort;
			}
			set {
				_Abort = value;

			}
		}

	}

	public class OauthclientTLSHandshakeEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		public string Host {
			get {
				return _Host;
			}
		}

		internal bool _Abort = false;
		public bool Abort {
			get {
				return _Abort;
			}
			set {
				_Abort = value;

			}
		}

	}

	public class OauthclientTLSPSKEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		public string Host {
			get {
				return _Host;
			}
		}

		internal string _Hint = null;
		public string Hint {
			get {
				return _Hint;
			}
		}

	}

	public class OauthclientTLSShutdownEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Host = null;
		public string Host {
			get {
				return _Host;
			}
		}

	}

	public class OauthclientWaitEventArgs : EventArgs {
		internal string Charset = null;
		internal int _TimeLeft = 0;
		public int TimeLeft {
			get {
				return _TimeLeft;
			}
		}

		internal bool _Stop = false;
		public bool Stop {
			get {
				return _Stop;
			}
			set {
				_Stop = value;

			}
		}

	}

}
