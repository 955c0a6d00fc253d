// Written from the callers: the members of the first-commit TElHTTPSServer (TElHTTPSServer.Authentication.cs, out of the build)
// that the SAML identity provider (TElSAMLIdentityProvider's constructor and ProcessGenericRequest) uses on the written
// server: the transport and TLS events pass through to the TLS server engine (OnData gives the decrypted bytes with this
// server as the sender, so a handler can feed them to IntDoData), GetControl gives that engine, CertStorage is its storage.
// SendForbiddenAuto is held (the written server sends no automatic 403). OnRequestHeadersReceived is held and not raised:
// the written parser reports a request once, complete, through OnRequestBodyReceived.
using SBCustomCertStorage;
using SBUtils;

namespace SBHTTPSServer
{
	public delegate void TSBHTTPRequestHeadersEvent(object Sender, TElHTTPServerRequestParams RequestInfo, ref bool Accept);

	public partial class TElHTTPSServer
	{
		protected internal bool FSendForbiddenAuto = true;
		protected internal TSBDataEvent FOnData;

		public bool SendForbiddenAuto { get { return FSendForbiddenAuto; } set { FSendForbiddenAuto = value; } }

		public object GetControl() { return FSSLServer; }

		public TElCustomCertStorage CertStorage { get { return FSSLServer.CertStorage; } set { FSSLServer.CertStorage = value; } }

		public bool Active { get { return GetActive(); } }

		public event TSBHTTPRequestHeadersEvent OnRequestHeadersReceived;

		public event TSBSendEvent OnSend { add { FSSLServer.OnSend += value; } remove { FSSLServer.OnSend -= value; } }

		public event TSBReceiveEvent OnReceive { add { FSSLServer.OnReceive += value; } remove { FSSLServer.OnReceive -= value; } }

		public event TSBOpenConnectionEvent OnOpenConnection { add { FSSLServer.OnOpenConnection += value; } remove { FSSLServer.OnOpenConnection -= value; } }

		public event TSBCloseConnectionEvent OnCloseConnection { add { FSSLServer.OnCloseConnection += value; } remove { FSSLServer.OnCloseConnection -= value; } }

		public event TSBErrorEvent OnSSLError { add { FSSLServer.OnError += value; } remove { FSSLServer.OnError -= value; } }

		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate { add { FSSLServer.OnCertificateValidate += value; } remove { FSSLServer.OnCertificateValidate -= value; } }

		public event TSBDataEvent OnData
		{
			add
			{
				if (FOnData == null)
					FSSLServer.OnData += RaiseData;
				FOnData += value;
			}
			remove
			{
				FOnData -= value;
				if (FOnData == null)
					FSSLServer.OnData -= RaiseData;
			}
		}

		void RaiseData(object Sender, byte[] Buffer)
		{
			if (FOnData != null)
				FOnData(this, Buffer);
		}
	}
}
