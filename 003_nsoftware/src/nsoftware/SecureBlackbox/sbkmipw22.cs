using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Cryptography.X509Certificates;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	#region Event Arg Classes
	/// <summary>
	/// The arguments to the Intercept event. 
	/// </summary>
	public class KmipclientSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// SuperCore operation identifier.
		/// </summary>
		public int OpId { get { return _opId; } }
		/// <summary>
		/// Read-only to handlers; stays 0 unless set internally.
		/// </summary>
		internal int _opId;
		/// <summary>
		/// The character set used for string values.
		/// </summary>
		public string Charset { get { return _charset; } set { _charset = value; } }
		/// <summary>
		/// Unlike the other argument classes, Charset is public and writable here, so a handler can
		/// change how string values are interpreted.
		/// </summary>
		internal string _charset = null;
		/// <summary>
		/// Additional parameters.
		/// </summary>
		public string Id { get { return _id; } }
		internal string _id = null;
		/// <summary>
		/// Additional parameters.
		/// </summary>
		public object Obj { get { return _obj; } }
		internal object _obj = null;
	} // KmipclientSupercoreInterceptEventArgs

	/// <summary>
	/// The arguments to the Error event. 
	/// </summary>
	public class KmipclientErrorEventArgs : EventArgs {
		/// <summary>
		/// The error code.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode = 0;
		/// <summary>
		/// Text description of the error.
		/// </summary>
		public string Description { get { return _Description; } }
		internal string _Description = null;
		/// <summary>
		/// Internal only; handlers cannot read or change the charset for this event.
		/// </summary>
		internal string Charset = null;
	} // KmipclientErrorEventArgs

	/// <summary>
	/// The arguments to the ExternalSign event. 
	/// </summary>
	public class KmipclientExternalSignEventArgs : EventArgs {
		/// <summary>
		/// Unique operation identifier.
		/// </summary>
		public string OperationId { get { return _OperationId; } }
		internal string _OperationId = null;
		/// <summary>
		/// The hashing algorithm that was used to hash the data prior to signing it.
		/// </summary>
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		internal string _HashAlgorithm = null;
		/// <summary>
		/// Padding/encoding parameters associated with the sign operation.
		/// </summary>
		public string Pars { get { return _Pars; } }
		internal string _Pars = null;
		/// <summary>
		/// The data to be signed.
		/// </summary>
		public string Data { get { return _Data; } }
		internal string _Data = null;
		/// <summary>
		/// The signed data.
		/// </summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
		/// <summary>
		/// The handler's output. It stays null if the handler does not assign it.
		/// </summary>
		internal string _SignedData = null;
		internal string Charset = null;
	} // KmipclientExternalSignEventArgs

	/// <summary>
	/// The arguments to the Notification event. 
	/// </summary>
	public class KmipclientNotificationEventArgs : EventArgs {
		/// <summary>
		/// System-generated event ID.
		/// </summary>
		public string EventID { get { return _EventID; } }
		internal string _EventID = null;
		/// <summary>
		/// System-supplied information on the event, if any is available.
		/// </summary>
		public string EventParam { get { return _EventParam; } }
		internal string _EventParam = null;
		internal string Charset = null;
	} // KmipclientNotificationEventArgs

	/// <summary>
	/// The arguments to the TLSCertNeeded event. 
	/// </summary>
	public class KmipclientTLSCertNeededEventArgs : EventArgs {
		/// <summary>
		/// The server hostname or IP address.
		/// </summary>
		public string Host { get { return _Host; } }
		internal string _Host = null;
		/// <summary>
		/// Acceptable certificate authority (CA) names.
		/// </summary>
		public string CANames { get { return _CANames; } }
		internal string _CANames = null;
		internal string Charset = null;
	} // KmipclientTLSCertNeededEventArgs

	/// <summary>
	/// The arguments to the TLSCertValidate event. 
	/// </summary>
	public class KmipclientTLSCertValidateEventArgs : EventArgs {
		/// <summary>
		/// The server hostname.
		/// </summary>
		public string ServerHost { get { return _ServerHost; } }
		internal string _ServerHost = null;
		/// <summary>
		/// The server IP address.
		/// </summary>
		public string ServerIP { get { return _ServerIP; } }
		internal string _ServerIP = null;
		/// <summary>
		/// Indicate acceptance or rejection of the certificate.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		/// <summary>
		/// Defaults to false, so a handler that does not set Accept rejects the certificate.
		/// </summary>
		internal bool _Accept = false;
		internal string Charset = null;
	} // KmipclientTLSCertValidateEventArgs

	/// <summary>
	/// The arguments to the TLSEstablished event. 
	/// </summary>
	public class KmipclientTLSEstablishedEventArgs : EventArgs {
		/// <summary>
		/// The server hostname or IP address.
		/// </summary>
		public string Host { get { return _Host; } }
		internal string _Host = null;
		/// <summary>
		/// Version of the TLS protocol.
		/// </summary>
		public string Version { get { return _Version; } }
		internal string _Version = null;
		/// <summary>
		/// Name of the used ciphersuite.
		/// </summary>
		public string Ciphersuite { get { return _Ciphersuite; } }
		internal string _Ciphersuite = null;
		/// <summary>
		/// The unique TLS connection identifier.
		/// </summary>
		public byte[] ConnectionId { get { return _ConnectionId; } }
		/// <summary>
		/// The getter returns the stored array itself, not a copy, so changes made by a handler
		/// affect the shared array.
		/// </summary>
		internal byte[] _ConnectionId = null;
		/// <summary>
		/// Indicates whether to abort the handshake.
		/// </summary>
		public bool Abort { get { return _Abort; } set { _Abort = value; } }
		/// <summary>
		/// Defaults to false, so the connection proceeds unless a handler sets Abort to true.
		/// </summary>
		internal bool _Abort = false;
		internal string Charset = null;
	} // KmipclientTLSEstablishedEventArgs

	/// <summary>
	/// The arguments to the TLSHandshake event. 
	/// </summary>
	public class KmipclientTLSHandshakeEventArgs : EventArgs {
		/// <summary>
		/// The server hostname or IP address.
		/// </summary>
		public string Host { get { return _Host; } }
		internal string _Host = null;
		/// <summary>
		/// Indicates whether to abort the handshake.
		/// </summary>
		public bool Abort { get { return _Abort; } set { _Abort = value; } }
		/// <summary>
		/// Defaults to false, so the handshake continues unless a handler sets Abort to true.
		/// </summary>
		internal bool _Abort = false;
		internal string Charset = null;
	} // KmipclientTLSHandshakeEventArgs

	/// <summary>
	/// The arguments to the TLSShutdown event. 
	/// </summary>
	public class KmipclientTLSShutdownEventArgs : EventArgs {
		/// <summary>
		/// The server hostname or IP address.
		/// </summary>
		public string Host { get { return _Host; } }
		internal string _Host = null;
		internal string Charset = null;
	} // KmipclientTLSShutdownEventArgs

	#endregion
}
