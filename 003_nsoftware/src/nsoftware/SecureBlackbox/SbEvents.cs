using System;
using System.Linq;


using Core;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox 
{
	#region SecureBlackboxHTTPClientException

	/// <summary>
	/// Used to raise exceptions from SecureBlackboxHTTPClient
	/// </summary>
	[Serializable]
	public class SecureBlackboxHTTPClientException : SecureBlackboxException
	{
		public SecureBlackboxHTTPClientException() {}

		public SecureBlackboxHTTPClientException(string msg) : base(msg) { }

		public SecureBlackboxHTTPClientException(string msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// Internal constructor that carries a core error into the public exception.
		/// </summary>
		internal SecureBlackboxHTTPClientException(SecureBlackboxException2 e) : base(e) { }
	}

	#endregion
}
namespace nsoftware.SecureBlackbox 
{
	#region HTTPClientSupercoreInterceptEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient supercoreIntercept event. 
	/// </summary>
	public class HTTPClientSupercoreInterceptEventArgs : EventArgs 
	{
		/// <summary>
		/// Unlike the other argument types, this one lets the handler change the charset through a
		/// public property.
		/// </summary>
		internal string _charset;
		public string Charset
		{
			get { return _charset; }
			set { _charset = value; }
		}

		internal int _opId;
		public int OpId
		{
			get { return _opId; }
		}

		internal string _id;
		public string Id
		{
			get { return _id; }
		} 

		internal object _obj;
		public object Obj
		{
			get { return _obj; }
		} 



		public HTTPClientSupercoreInterceptEventArgs(){}
	}
    #endregion

	#region HTTPClientCookieEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient cookie event. 
	/// </summary>
	public class HTTPClientCookieEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _CookieText;
		public string CookieText
		{
			get { return _CookieText; }
		} 



		public HTTPClientCookieEventArgs(){}
	}
    #endregion

	#region HTTPClientDocumentBeginEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient documentBegin event. 
	/// </summary>
	public class HTTPClientDocumentBeginEventArgs : EventArgs 
	{
		internal string Charset;



		public HTTPClientDocumentBeginEventArgs(){}
	}
    #endregion

	#region HTTPClientDocumentEndEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient documentEnd event. 
	/// </summary>
	public class HTTPClientDocumentEndEventArgs : EventArgs 
	{
		internal string Charset;



		public HTTPClientDocumentEndEventArgs(){}
	}
    #endregion

	#region HTTPClientDynamicDataNeededEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient dynamicDataNeeded event. 
	/// </summary>
	public class HTTPClientDynamicDataNeededEventArgs : EventArgs 
	{
		internal string Charset;

		internal int _BytesNeeded;
		public int BytesNeeded
		{
			get { return _BytesNeeded; }
		} 



		public HTTPClientDynamicDataNeededEventArgs(){}
	}
    #endregion

	#region HTTPClientErrorEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient error event. 
	/// </summary>
	public class HTTPClientErrorEventArgs : EventArgs 
	{
		internal string Charset;

		internal int _ErrorCode;
		public int ErrorCode
		{
			get { return _ErrorCode; }
		} 

		internal string _Description;
		public string Description
		{
			get { return _Description; }
		} 



		public HTTPClientErrorEventArgs(){}
	}
    #endregion

	#region HTTPClientExternalSignEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient externalSign event. 
	/// </summary>
	public class HTTPClientExternalSignEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _OperationId;
		public string OperationId
		{
			get { return _OperationId; }
		} 

		internal string _HashAlgorithm;
		public string HashAlgorithm
		{
			get { return _HashAlgorithm; }
		} 

		internal string _Pars;
		public string Pars
		{
			get { return _Pars; }
		} 

		internal string _Data;
		public string Data
		{
			get { return _Data; }
		} 

		/// <summary>
		/// The handler returns the signed result by setting this property.
		/// </summary>
		internal string _SignedData;
		public string SignedData
		{
			get { return _SignedData; }
			set { _SignedData = value; }
		} 



		public HTTPClientExternalSignEventArgs(){}
	}
    #endregion

	#region HTTPClientHeadersPreparedEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient headersPrepared event. 
	/// </summary>
	public class HTTPClientHeadersPreparedEventArgs : EventArgs 
	{
		internal string Charset;



		public HTTPClientHeadersPreparedEventArgs(){}
	}
    #endregion

	#region HTTPClientHeadersReceivedEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient headersReceived event. 
	/// </summary>
	public class HTTPClientHeadersReceivedEventArgs : EventArgs 
	{
		internal string Charset;



		public HTTPClientHeadersReceivedEventArgs(){}
	}
    #endregion

	#region HTTPClientNotificationEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient notification event. 
	/// </summary>
	public class HTTPClientNotificationEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _EventID;
		public string EventID
		{
			get { return _EventID; }
		} 

		internal string _EventParam;
		public string EventParam
		{
			get { return _EventParam; }
		} 



		public HTTPClientNotificationEventArgs(){}
	}
    #endregion

	#region HTTPClientProgressEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient progress event. 
	/// </summary>
	public class HTTPClientProgressEventArgs : EventArgs 
	{
		internal string Charset;

		internal long _Total;
		public long Total
		{
			get { return _Total; }
		} 

		internal long _Current;
		public long Current
		{
			get { return _Current; }
		} 

		/// <summary>
		/// Setting Cancel to true asks the client to stop the transfer.
		/// </summary>
		internal bool _Cancel;
		public bool Cancel
		{
            get { return _Cancel; }
			set { _Cancel = value; }
		} 



		public HTTPClientProgressEventArgs(){}
	}
    #endregion

	#region HTTPClientRedirectionEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient redirection event. 
	/// </summary>
	public class HTTPClientRedirectionEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _OldURL;
		public string OldURL
		{
			get { return _OldURL; }
		} 

		/// <summary>
		/// The handler may replace the redirect target before it is followed.
		/// </summary>
		internal string _NewURL;
		public string NewURL
		{
			get { return _NewURL; }
			set { _NewURL = value; }
		} 

		/// <summary>
		/// The handler decides whether the redirect is followed.
		/// </summary>
		internal bool _AllowRedirection;
		public bool AllowRedirection
		{
            get { return _AllowRedirection; }
			set { _AllowRedirection = value; }
		} 



		public HTTPClientRedirectionEventArgs(){}
	}
    #endregion

	#region HTTPClientTLSCertNeededEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient TLSCertNeeded event. 
	/// </summary>
	public class HTTPClientTLSCertNeededEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _Host;
		public string Host
		{
			get { return _Host; }
		} 

		internal string _CANames;
		public string CANames
		{
			get { return _CANames; }
		} 



		public HTTPClientTLSCertNeededEventArgs(){}
	}
    #endregion

	#region HTTPClientTLSCertValidateEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient TLSCertValidate event. 
	/// </summary>
	public class HTTPClientTLSCertValidateEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _ServerHost;
		public string ServerHost
		{
			get { return _ServerHost; }
		} 

		internal string _ServerIP;
		public string ServerIP
		{
			get { return _ServerIP; }
		} 

		/// <summary>
		/// The handler's choice here decides whether the server certificate is accepted.
		/// </summary>
		internal bool _Accept;
		public bool Accept
		{
            get { return _Accept; }
			set { _Accept = value; }
		} 



		public HTTPClientTLSCertValidateEventArgs(){}
	}
    #endregion

	#region HTTPClientTLSEstablishedEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient TLSEstablished event. 
	/// </summary>
	public class HTTPClientTLSEstablishedEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _Host;
		public string Host
		{
			get { return _Host; }
		} 

		internal string _Version;
		public string Version
		{
			get { return _Version; }
		} 

		internal string _Ciphersuite;
		public string Ciphersuite
		{
			get { return _Ciphersuite; }
		} 

		internal byte[] _ConnectionId;
		public byte[] ConnectionId
		{
			get { return _ConnectionId; }
		} 

		/// <summary>
		/// Setting Abort to true asks the client to drop the connection after the handshake
		/// completes.
		/// </summary>
		internal bool _Abort;
		public bool Abort
		{
            get { return _Abort; }
			set { _Abort = value; }
		} 



		public HTTPClientTLSEstablishedEventArgs(){}
	}
    #endregion

	#region HTTPClientTLSHandshakeEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient TLSHandshake event. 
	/// </summary>
	public class HTTPClientTLSHandshakeEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _Host;
		public string Host
		{
			get { return _Host; }
		} 

		/// <summary>
		/// Setting Abort to true asks the client to stop the handshake.
		/// </summary>
		internal bool _Abort;
		public bool Abort
		{
            get { return _Abort; }
			set { _Abort = value; }
		} 



		public HTTPClientTLSHandshakeEventArgs(){}
	}
    #endregion

	#region HTTPClientTLSPSKEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient TLSPSK event. 
	/// </summary>
	public class HTTPClientTLSPSKEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _Host;
		public string Host
		{
			get { return _Host; }
		} 

		internal string _Hint;
		public string Hint
		{
			get { return _Hint; }
		} 



		public HTTPClientTLSPSKEventArgs(){}
	}
    #endregion

	#region HTTPClientTLSShutdownEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient TLSShutdown event. 
	/// </summary>
	public class HTTPClientTLSShutdownEventArgs : EventArgs 
	{
		internal string Charset;

		internal string _Host;
		public string Host
		{
			get { return _Host; }
		} 



		public HTTPClientTLSShutdownEventArgs(){}
	}
    #endregion

	#region HTTPClientAsyncCompletedEventArgs
	/// <summary>
	/// The argument type for the SecureBlackboxHTTPClient _operationCompletedEvent. 
	/// </summary>
	public class HTTPClientAsyncCompletedEventArgs : EventArgs 
	{
		internal int _ErrorCode;
		public int ErrorCode
		{
			get { return _ErrorCode; }
		} 

		internal string _Description;
		public string Description
		{
			get { return _Description; }
		} 



		public HTTPClientAsyncCompletedEventArgs(){}
	}
	#endregion
}
