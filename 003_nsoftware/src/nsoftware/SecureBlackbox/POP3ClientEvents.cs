using System;
using System.Runtime.InteropServices;




namespace nsoftware.SecureBlackbox{

	/// <summary>
	///    The argument for the SupercoreIntercept event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientSupercoreInterceptEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientSupercoreInterceptEventArgs : EventArgs {

		/// <summary>
		/// Charset here is a private field with a public property, while the other argument classes
		/// keep Charset as an internal field with no public accessor.
		/// </summary>
		internal String _charset;

		/// <summary>
		/// The fields are internal so the component can fill them before raising the event, while
		/// handlers see only read-only properties.
		/// </summary>
		internal int _opId;
		internal String _id;
		internal object _obj;


		/// <summary>
		///    An integer value that should be returned as is.
		/// </summary><remarks>
		///    An integer value that should be returned as is.
		/// </remarks>
		    public int OpId { 
		        get { return _opId; }
		    } 

		/// <summary>
		///    The ID of intercepted operation.
		/// </summary><remarks>
		///    The name of the operation being intercepted, e.g.  "List", "Delete", etc.  A boolean value should be returned in Data if the operation intercept is intended. Normally, the Data field already holds false.
		/// </remarks>
		    public String Id { 
		        get { return _id; }
		    } 

		/// <summary>
		///    The pointer to the internal operation structure.
		/// </summary><remarks>
		///    This pointer is a void pointer to an internal C Data structure containing all necessary parameters of the intercepted operation. It is never needed by .NET applications, because at the time of the SupercoreIntercept event handler is called, all known operations are already preparsed.
		/// </remarks>
		    public object Obj { 
		        get { return _obj; }
		    } 

		/// <summary>
		///    This property specifies the charset that should be used for encoding strings.
		/// </summary><remarks>
		///    This property specifies the charset that should be used for encoding strings. Syntax and names of this property are same as those of the CodePage attribute of the HTML META tag.
		/// </remarks>
		public String Charset {
			get { return _charset; }
			set { _charset = value; }
		}



		/// <summary>
		/// Fields start at their defaults: null strings, zero OpId and null Obj, until the
		/// component assigns them.
		/// </summary>
		public POP3ClientSupercoreInterceptEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the AuthFailed event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientAuthFailedEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientAuthFailedEventArgs : EventArgs {

		/// <summary>
		/// This class and the ones after it keep Charset as an internal field, so handlers cannot
		/// read or change it.
		/// </summary>
		internal String Charset;
		internal String _Auth;
		internal int _ErrorCode;
		internal String _ErrorMessage;
		internal String _ServerReply;
		/// <summary>
		/// TryAgain is the one value a handler can write back here; it starts false, so the client
		/// makes no new attempt unless a handler sets it.
		/// </summary>
		internal bool _TryAgain;


		/// <summary>
		///    The requested authentication method.
		/// </summary><remarks>
		///    The requested authentication method.
		/// </remarks>
		    public String Auth { 
		        get { return _Auth; }
		    } 

		/// <summary>
		///    The error code.
		/// </summary><remarks>
		///    The error code.
		/// </remarks>
		    public int ErrorCode { 
		        get { return _ErrorCode; }
		    } 

		/// <summary>
		///    The error message.
		/// </summary><remarks>
		///    The error message returned by the server.
		/// </remarks>
		    public String ErrorMessage { 
		        get { return _ErrorMessage; }
		    } 

		/// <summary>
		///    The reply from the server.
		/// </summary><remarks>
		///    The reply from the server.
		/// </remarks>
		    public String ServerReply { 
		        get { return _ServerReply; }
		    } 

		/// <summary>
		///    Provides a manual retry option.
		/// </summary><remarks>
		///    Provides a manual retry option. Setting this parameter to true will cause another attempt to authenticate.
		/// </remarks>
		public bool TryAgain {
			// The component reads TryAgain after the handler returns, so a value set on a copy of
			// this object or after the event ends has no effect.
			get { return _TryAgain; }
			set { _TryAgain = value; }
		}



		public POP3ClientAuthFailedEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the AuthStart event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientAuthStartEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientAuthStartEventArgs : EventArgs {

		internal String Charset;
		/// <summary>
		/// UsableAuths is a single string and is not split into mechanisms by this class.
		/// </summary>
		internal String _UsableAuths;


		/// <summary>
		///    This is a list of the possible authentication mechanisms to be tried.
		/// </summary><remarks>
		///    This is a list of the possible authentication mechanisms to be tried. This list applies to POP3 AUTH or IMAP AUTHENTICATE.
		/// </remarks>
		    public String UsableAuths { 
		        get { return _UsableAuths; }
		    } 


		public POP3ClientAuthStartEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the AuthSucceeded event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientAuthSucceededEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientAuthSucceededEventArgs : EventArgs {

		internal String Charset;
		internal String _Auth;


		/// <summary>
		///    This specifies which authentication mechanism has succeeded.
		/// </summary><remarks>
		///    This specifies which authentication mechanism has succeeded.
		/// </remarks>
		    public String Auth { 
		        get { return _Auth; }
		    } 


		public POP3ClientAuthSucceededEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the Command event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientCommandEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientCommandEventArgs : EventArgs {

		internal String Charset;
		/// <summary>
		/// Cmd is read-only, so a handler can look at the outgoing command but cannot change it.
		/// </summary>
		internal String _Cmd;


		/// <summary>
		///    The command text.
		/// </summary><remarks>
		///    The command text.
		/// </remarks>
		    public String Cmd { 
		        get { return _Cmd; }
		    } 


		public POP3ClientCommandEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the CommandReply event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientCommandReplyEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientCommandReplyEventArgs : EventArgs {

		internal String Charset;
		internal String _Cmd;
		/// <summary>
		/// Reply holds the reply line and CommandReplyData carries the data that follows it, so a
		/// multi-line reply comes through both events.
		/// </summary>
		internal String _Reply;


		/// <summary>
		///    The command text.
		/// </summary><remarks>
		///    The command text.
		/// </remarks>
		    public String Cmd { 
		        get { return _Cmd; }
		    } 

		/// <summary>
		///    The reply seen.
		/// </summary><remarks>
		///    The reply seen.
		/// </remarks>
		    public String Reply { 
		        get { return _Reply; }
		    } 


		public POP3ClientCommandReplyEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the CommandReplyData event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientCommandReplyDataEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientCommandReplyDataEventArgs : EventArgs {

		internal String Charset;
		internal String _Cmd;
		/// <summary>
		/// Data is a string, so any conversion from bytes has already taken place before the
		/// handler sees it.
		/// </summary>
		internal String _Data;


		/// <summary>
		///    The command text.
		/// </summary><remarks>
		///    The command text.
		/// </remarks>
		    public String Cmd { 
		        get { return _Cmd; }
		    } 

		/// <summary>
		///    The data seen.
		/// </summary><remarks>
		///    The data seen.
		/// </remarks>
		    public String Data { 
		        get { return _Data; }
		    } 


		public POP3ClientCommandReplyDataEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the Error event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientErrorEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientErrorEventArgs : EventArgs {

		internal String Charset;
		/// <summary>
		/// An ErrorCode of zero here does not by itself mean success; only AsyncCompleted defines
		/// zero that way.
		/// </summary>
		internal int _ErrorCode;
		internal String _Description;


		/// <summary>
		///    The error code.
		/// </summary><remarks>
		///    The error code.
		/// </remarks>
		    public int ErrorCode { 
		        get { return _ErrorCode; }
		    } 

		/// <summary>
		///    The error description.
		/// </summary><remarks>
		///    The error description.
		/// </remarks>
		    public String Description { 
		        get { return _Description; }
		    } 


		public POP3ClientErrorEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the ExternalSign event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientExternalSignEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientExternalSignEventArgs : EventArgs {

		internal String Charset;
		internal String _OperationId;
		internal String _HashAlgorithm;
		internal String _Pars;
		internal String _Data;
		/// <summary>
		/// SignedData is the only writable field in this class; if a handler leaves it null, no
		/// signature value is returned to the component.
		/// </summary>
		internal String _SignedData;


		/// <summary>
		///    A unique string identifying the current operation.
		/// </summary><remarks>
		///    A unique string identifying the current operation. Typically this id is needed when calling the C++ library's SetOperationData and GetOperationData methods.
		/// </remarks>
		    public String OperationId { 
		        get { return _OperationId; }
		    } 

		/// <summary>
		///    The hash algorithm used in signature.
		/// </summary><remarks>
		///    The hash algorithm used in signature.
		/// </remarks>
		    public String HashAlgorithm { 
		        get { return _HashAlgorithm; }
		    } 

		/// <summary>
		///    Designates the source of input parameters in the event.
		/// </summary><remarks>
		///    Designates the source of input parameters in the event. The parameter is set up in a custom way by the component user. Typically, it is a complex structure storing various parameters of the signing operation.
		/// </remarks>
		    public String Pars { 
		        get { return _Pars; }
		    } 

		/// <summary>
		///    Specifies the data buffer to be signed.
		/// </summary><remarks>
		///    Specifies the data buffer to be signed. The format of the buffer is controlled by the caller.  Typically the buffer is already hashed, so the external signer implementation just does the signing, without any hashing.
		/// </remarks>
		    public String Data { 
		        get { return _Data; }
		    } 

		/// <summary>
		///    Holds the signed value.
		/// </summary><remarks>
		///    Holds the signed value.
		/// </remarks>
		public String SignedData {
			// A handler should sign Data exactly as given and store the result here, without
			// hashing it again, since Data usually holds a digest already.
			get { return _SignedData; }
			set { _SignedData = value; }
		}



		public POP3ClientExternalSignEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the Notification event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientNotificationEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientNotificationEventArgs : EventArgs {

		internal String Charset;
		internal String _EventID;
		/// <summary>
		/// EventParam is defined by EventID, so it should be read only after checking EventID.
		/// </summary>
		internal String _EventParam;


		/// <summary>
		///    A textual indicator of the event type.
		/// </summary><remarks>
		///    A textual indicator of the event type. For the list of and formatting of possible values, please see the overview of this module.
		/// </remarks>
		    public String EventID { 
		        get { return _EventID; }
		    } 

		/// <summary>
		///    Additional event-dependent information.
		/// </summary><remarks>
		///    Additional event-dependent information.
		/// </remarks>
		    public String EventParam { 
		        get { return _EventParam; }
		    } 


		public POP3ClientNotificationEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the Progress event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientProgressEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientProgressEventArgs : EventArgs {

		internal String Charset;
		/// <summary>
		/// Total and Current are long, so transfers past 2 GB are counted correctly; for example
		/// Current 3,000,000,000 of Total 6,000,000,000 is 50%.
		/// </summary>
		internal long _Total;
		internal long _Current;
		/// <summary>
		/// Cancel starts false, so a transfer goes on unless a handler sets it to true.
		/// </summary>
		internal bool _Cancel;


		/// <summary>
		///    Total amount of data to transmit.
		/// </summary><remarks>
		///    Total amount of data to transmit. This value is set during the Prepare operation and must remain constant until the transmission is finished.
		/// </remarks>
		    public long Total { 
		        get { return _Total; }
		    } 

		/// <summary>
		///    Current position in the transmitted buffer.
		/// </summary><remarks>
		///    Current position in the transmitted buffer. This value must range from 0 to the Total and must steadily increase during the Transmit phase. This Transmit takes over when the Prepare phase is finished.
		/// </remarks>
		    public long Current { 
		        // Current should stay between 0 and Total. When working out a percentage, guard
		        // against a Total of zero so the division does not fail.
		        get { return _Current; }
		    } 

		/// <summary>
		///    Indicator of whether a transmission must be interrupted.
		/// </summary><remarks>
		///    Indicator of whether a transmission must be interrupted. It is possible that the preparation phase of a particular request takes substantial time, in which case users can interrupt it. Setting this flag to true in a Prepare event instructs the library to interrupt the transmission. In an Transmit event this flag must be set when an operation needs to be interrupted.
		/// </remarks>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}


		public POP3ClientProgressEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the TLSCertNeeded event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientTLSCertNeededEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientTLSCertNeededEventArgs : EventArgs {

		internal String Charset;
		internal String _Host;
		/// <summary>
		/// CANames is a comma-separated string, and a DN may itself contain commas, so splitting it
		/// naively on ',' can break names apart.
		/// </summary>
		internal String _CANames;


		/// <summary>
		///    A string identifying the party that requests the client certificate.
		/// </summary><remarks>
		///    A string identifying the party that requests the client certificate.
		/// </remarks>
		    public String Host { 
		        get { return _Host; }
		    } 

		/// <summary>
		///    A string containing a comma-separated list of distinguished names of certification authorities that are acceptable to the requestor.
		/// </summary><remarks>
		///    A string containing a comma-separated list of distinguished names of certification authorities that are acceptable to the requestor. Please note that both DN syntax and "AND" syntax are supported here.
		/// </remarks>
		    public String CANames { 
		        get { return _CANames; }
		    } 


		public POP3ClientTLSCertNeededEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the TLSCertValidate event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientTLSCertValidateEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientTLSCertValidateEventArgs : EventArgs {

		internal String Charset;
		internal String _ServerHost;
		internal String _ServerIP;
		/// <summary>
		/// Accept starts false, so a handler that does not set it leaves the default validation
		/// outcome untouched.
		/// </summary>
		internal bool _Accept;


		/// <summary>
		///    The name of the server.
		/// </summary><remarks>
		///    The name of the server.
		/// </remarks>
		    public String ServerHost { 
		        get { return _ServerHost; }
		    } 

		/// <summary>
		///    The IP address of the server.
		/// </summary><remarks>
		///    The IP address of the server.
		/// </remarks>
		    public String ServerIP { 
		        get { return _ServerIP; }
		    } 

		/// <summary>
		///    Tells whether the certificate should be accepted.
		/// </summary><remarks>
		///    Tells whether the certificate should be accepted.
		/// </remarks>
		public bool Accept {
			get { return _Accept; }
			// A handler that sets Accept to true overrides the validation result, so set it only
			// after checking the certificate yourself.
			set { _Accept = value; }
		}


		public POP3ClientTLSCertValidateEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the TLSEstablished event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientTLSEstablishedEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientTLSEstablishedEventArgs : EventArgs {

		internal String Charset;
		internal String _Host;
		internal String _Version;
		internal String _Ciphersuite;
		/// <summary>
		/// ConnectionId is handed out as the stored array with no copy, so changes made by a
		/// handler change the stored value too.
		/// </summary>
		internal byte[] _ConnectionId;
		/// <summary>
		/// Abort here ends a connection that is already established, after the handler returns,
		/// whereas TLSHandshake's Abort stops the handshake itself.
		/// </summary>
		internal bool _Abort;


		/// <summary>
		///    A string identifying the party with which the secure connection has been established.
		/// </summary><remarks>
		///    A string identifying the party with which the secure connection has been established.
		/// </remarks>
		    public String Host { 
		        get { return _Host; }
		    } 

		/// <summary>
		///    The protocol version established.
		/// </summary><remarks>
		///    The protocol version established.
		/// </remarks>
		    public String Version { 
		        get { return _Version; }
		    } 

		/// <summary>
		///    The cipher suite established.
		/// </summary><remarks>
		///    The cipher suite established.
		/// </remarks>
		    public String Ciphersuite { 
		        get { return _Ciphersuite; }
		    } 

		/// <summary>
		///    The unique connection ID assigned to the connection.
		/// </summary><remarks>
		///    The unique connection ID assigned to the connection.
		/// </remarks>
		    public byte[] ConnectionId { 
		        get { return _ConnectionId; }
		    } 

		/// <summary>
		///    Tells whether the connection should be closed immediately after this event is processed.
		/// </summary><remarks>
		///    Tells whether the connection should be closed immediately after this event is processed.
		/// </remarks>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}


		public POP3ClientTLSEstablishedEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the TLSHandshake event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientTLSHandshakeEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientTLSHandshakeEventArgs : EventArgs {

		internal String Charset;
		internal String _Host;
		/// <summary>
		/// Abort starts false, so the handshake continues unless a handler asks to drop the
		/// connection.
		/// </summary>
		internal bool _Abort;


		/// <summary>
		///    A string identifying the party with which the secure connection is being established.
		/// </summary><remarks>
		///    A string identifying the party with which the secure connection is being established.
		/// </remarks>
		    public String Host { 
		        get { return _Host; }
		    } 

		/// <summary>
		///    Tells whether the connection should be dropped instead of continuing the handshake.
		/// </summary><remarks>
		///    Tells whether the connection should be dropped instead of continuing the handshake.
		/// </remarks>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value; }
		}


		public POP3ClientTLSHandshakeEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the TLSPSK event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientTLSPSKEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientTLSPSKEventArgs : EventArgs {

		internal String Charset;
		internal String _Host;
		/// <summary>
		/// The only key material here is Hint; this class has no field where a handler could return
		/// a key.
		/// </summary>
		internal String _Hint;


		/// <summary>
		///    A string identifying the party with which the secure connection is being established.
		/// </summary><remarks>
		///    A string identifying the party with which the secure connection is being established.
		/// </remarks>
		    public String Host { 
		        get { return _Host; }
		    } 

		/// <summary>
		///    A hint for determining the PSK key to accept.
		/// </summary><remarks>
		///    A hint for determining the PSK key to accept.
		/// </remarks>
		    public String Hint { 
		        get { return _Hint; }
		    } 


		public POP3ClientTLSPSKEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the TLSShutdown event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientTLSShutdownEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientTLSShutdownEventArgs : EventArgs {

		internal String Charset;
		internal String _Host;


		/// <summary>
		///    A string identifying the party with which the secure connection is being closed.
		/// </summary><remarks>
		///    A string identifying the party with which the secure connection is being closed.
		/// </remarks>
		    public String Host { 
		        get { return _Host; }
		    } 


		public POP3ClientTLSShutdownEventArgs() : base() {}

	}


	/// <summary>
	///    The argument for the AsyncCompleted event.
	/// </summary><remarks>
	///    This event argument provides the event data for the POP3ClientAsyncCompletedEventArgs event of the POP3Client control.
	/// </remarks>
	public class POP3ClientAsyncCompletedEventArgs : EventArgs {

		/// <summary>
		/// AsyncCompleted has no Charset field, unlike the other argument classes in this file.
		/// </summary>
		internal int _ErrorCode;
		internal String _Description;


		/// <summary>
		///    The Error code.
		/// </summary><remarks>
		///    The Error code. A value of 0 indicates success. An error code greater than 0 indicates an error. Details are in the 'Description' event parameter.
		/// </remarks>
		    public int ErrorCode { 
		        // Zero means success and a value above zero means failure, with details in
		        // Description; negative values are not defined.
		        get { return _ErrorCode; }
		    } 

		/// <summary>
		///    The error description.
		/// </summary><remarks>
		///    The error description.
		/// </remarks>
		    public String Description { 
		        // Description is meaningful only when ErrorCode is not zero.
		        get { return _Description; }
		    } 


		public POP3ClientAsyncCompletedEventArgs() : base() {}

	}
}
