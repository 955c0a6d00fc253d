using System;
using nsoftware.SecureBlackbox;
using Core;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxKMIPClientException : SecureBlackboxException
	{
		public SecureBlackboxKMIPClientException()
		{
		}

		public SecureBlackboxKMIPClientException(string msg): base(msg){}
		public SecureBlackboxKMIPClientException(string msg, Exception e): base(msg,  e){}
		internal SecureBlackboxKMIPClientException(SecureBlackboxErrorBase e): base(e){}

	}

	///<summary>
	///Provides access to the low level Supercore events.
	///</summary>
	public class KMIPClientSupercoreInterceptEventArgs : EventArgs
	{
		internal string _charset;
		public string Charset { get { return _charset; } set{ _charset = value;  } }

  
		internal int _opId;
		public int OpId { get { return _opId; } }

  
		internal string _id;
		public string Id { get { return _id; } }

  
		internal object _obj;
		public object Obj { get { return _obj; } }


	}

	public class KMIPClientErrorEventArgs : EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

			/// <summary>
			/// Specifies the error code accompanying the message (if any).
			/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }

			/// <summary>
			/// Contains the description of this event (if any).
			/// </summary>

		public string Description { get { return _Description; } }



	}

	///<summary>
	///Receives a notification for external signature.
	///</summary>
	public class KMIPClientExternalSignEventArgs : EventArgs
	{
		internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		/// <summary>
		/// Handler fills SignedData with the signature over Data; the other fields are read-only
		/// inputs.
		/// </summary>
		internal string _SignedData;

			/// <summary>
			/// Specifies the signing operation type.
			/// </summary>
		public string OperationId { get { return _OperationId; } }

			/// <summary>
			/// Specifies the hash algorithm to be used in the signing operation.
			/// </summary>
		public string HashAlgorithm { get { return _HashAlgorithm; } }

			/// <summary>
			/// Specifies the parameters for the signing operation.
			/// </summary>

		public string Pars { get { return _Pars; } }

			/// <summary>
			/// Specifies the data to be signed.
			/// </summary>
		public string Data { get { return _Data; } }

			/// <summary>
			/// Specifies the component to get the signed data.
			/// </summary>
		public string SignedData { get { return _SignedData; } set{ _SignedData = value;  } }



	}

	///<summary>
	///Notifies the application about various events during KMIP operation.
	///</summary>
	public class KMIPClientNotificationEventArgs : EventArgs
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

			/// <summary>
			/// Is a string identifier for the event.
			/// </summary>
		public string EventID { get { return _EventID; } }

			/// <summary>
			/// Contains parameters for the event.
			/// </summary>
		public string EventParam { get { return _EventParam; } }



	}

	///<summary>
	///This event fires when the KMIPClient prepares to send a portion of data to the server.
	///</summary>
	public class KMIPClientRequestEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _RequestData;

		/// <summary>
		/// The array is handed out directly, so changes made by a handler affect the same buffer.
		/// </summary>
		public byte[] RequestData { get { return _RequestData; } }

	}

	///<summary>
	///This event contains raw data KMIPClient has received from the server.
	///</summary>
	public class KMIPClientResponseEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _ResponseData;

		/// <summary>
		/// Returned without copying, like RequestData.
		/// </summary>
		public byte[] ResponseData { get { return _ResponseData; } }

	}

	///<summary>
	///Requests the client certificate from the application.
	///</summary>
	public class KMIPClientTLSCertNeededEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		internal string _CANames;
		public string Host { get { return _Host; } }
		public string CANames { get { return _CANames; } }
	}

	///<summary>
	///Represents a TLS event.
	///</summary>
	public class KMIPClientTLSCertValidateEventArgs : EventArgs
	{
		internal string Charset;
		internal string _ServerHost;
		internal string _ServerIP;
		internal bool _Accept;
		public string ServerHost { get { return _ServerHost; } }
		public string ServerIP { get { return _ServerIP; } }
		/// <summary>
		/// Set to true in the handler to accept the server certificate.
		/// </summary>
		public bool Accept { get { return _Accept; } set{ _Accept = value;  } }
	}

	///<summary>
	///This event is fired on TLS connection setup.
	///</summary>
	public class KMIPClientTLSEstablishedEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		internal string _Version;
		internal string _Ciphersuite;
		internal byte[] _ConnectionId;
		internal bool _Abort;
		public string Host { get { return _Host; } }
		public string Version { get { return _Version; } }
		public string Ciphersuite { get { return _Ciphersuite; } }
		public byte[] ConnectionId { get { return _ConnectionId; } }
		/// <summary>
		/// Setting Abort to true asks for the established connection to be dropped.
		/// </summary>
		public bool Abort { get { return _Abort; } set{ _Abort = value;  } }
	}

	///<summary>
	///This event is fired when a secure connection is initiated.
	///</summary>
	public class KMIPClientTLSHandshakeEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		internal bool _Abort;
		public string Host { get { return _Host; } }
		/// <summary>
		/// Setting Abort to true asks for the handshake to be cancelled.
		/// </summary>
		public bool Abort { get { return _Abort; } set{ _Abort=value;  } }
	}

	///<summary>
	///Represents a TLS event.
	///</summary>
	public class KMIPClientTLSPSKEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		internal string _Hint;
		public string Host { get { return _Host; } }
		public string Hint { get { return _Hint; } }
	}

	///<summary>
	///Represents a TLS event.
	///</summary>
	public class KMIPClientTLSShutdownEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		public string Host { get { return _Host; } }
	}

	///<summary>
	///Fires when an asynchronous operation completes.
	///</summary>
	public class KMIPClientAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }

	}
}
