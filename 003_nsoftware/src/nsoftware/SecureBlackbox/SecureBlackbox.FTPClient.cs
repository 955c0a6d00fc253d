using System;
using System.Runtime.InteropServices;
using nsoftware.SecureBlackbox;
#pragma warning disable CS1591, IDE1006
namespace nsoftware.SecureBlackbox {
	/// <summary>The event arguments of OnFileOperationResult event.</summary>
	public class FTPClientFileOperationResultEventArgs : EventArgs{
		
		
		/// <summary>The type of the operation.</summary>
		public int Operation {
			get { return _Operation; }
		}
		/// <summary>
		/// Operation, RemotePath, LocalPath, ErrorCode and Comment have only getters, so handlers
		/// read them while the component fills them through the internal fields.
		/// </summary>
		internal int _Operation;
		
		/// <summary>A remote file or directory involved in the operation.</summary>
		public string RemotePath {
			get { return _RemotePath; }
		}
		/// <summary>
		/// RemotePath, LocalPath and Comment stay null when the component does not set them, so
		/// handlers should check for null before using them.
		/// </summary>
		internal string _RemotePath = null;
		
		/// <summary>A local file involved in the operation.</summary>
		public string LocalPath {
			get { return _LocalPath; }
		}
		internal string _LocalPath = null;
		
		/// <summary>An error code.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode;
		
		/// <summary>An error description or status message.</summary>
		public string Comment {
			get { return _Comment; }
		}
		internal string _Comment = null;
		
		
		/// <summary>The Cancel parameter signals the component whether it should cancel the processing of the current file operation and further operations in the batch.</summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value;}
		}
		internal bool _Cancel;
		/// <summary>
		/// Charset is internal and every event argument class here carries one, so handlers never
		/// see or change it.
		/// </summary>
		internal string Charset;
		/// <summary>Creates new FTPClientFileOperationResultEventArgs.</summary>
		public FTPClientFileOperationResultEventArgs() {
			// Cancel starts false, so a handler that never touches it lets the batch go on;
			// setting it true stops this file operation and the ones after it in the batch.
			_Cancel = false; // default value
		}
		
	}
	/// <summary>The event arguments of OnListEntry event.</summary>
	public class FTPClientListEntryEventArgs : EventArgs{
		
		
		/// <summary>The name parameter contains the next name in the listing.</summary>
		public string FileName {
			get { return _FileName; }
		}
		internal string _FileName = null;
		internal string Charset;
		/// <summary>Creates new FTPClientListEntryEventArgs.</summary>
		public FTPClientListEntryEventArgs() {
		}
	}
	/// <summary>The event arguments of OnNotification event.</summary>
	public class FTPClientNotificationEventArgs : EventArgs{
		
		
		/// <summary>The event to which this message corresponds.</summary>
		public string EventID {
			get { return _EventID; }
		}
		internal string _EventID = null;
		
		/// <summary>The event parameter.</summary>
		public string EventParam {
			get { return _EventParam; }
		}
		internal string _EventParam = null;
		internal string Charset;
		/// <summary>Creates new FTPClientNotificationEventArgs.</summary>
		public FTPClientNotificationEventArgs() {
		}
	}
	/// <summary>The event arguments of OnProgress event.</summary>
	public class FTPClientProgressEventArgs : EventArgs{
		
		
		/// <summary>Expected transfer size in bytes.</summary>
		public long Total {
			get { return _Total; }
		}
		/// <summary>
		/// Total and Current are byte counts kept as long, so transfers beyond 2 GB do not
		/// overflow; a progress fraction is Current divided by Total, for example 512 of 2048 is 25
		/// percent, and needs a guard when Total is zero.
		/// </summary>
		internal long _Total;
		
		/// <summary>Current transfer size in bytes.</summary>
		public long Current {
			get { return _Current; }
		}
		internal long _Current;
		
		
		/// <summary>The Cancel parameter signals the component whether it should cancel the current operation.</summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value;}
		}
		internal bool _Cancel;
		internal string Charset;
		/// <summary>Creates new FTPClientProgressEventArgs.</summary>
		public FTPClientProgressEventArgs() {
			// Cancel starts false, so progress reports keep the transfer going unless a handler
			// sets it to true.
			_Cancel = false; // default value
		}
		
	}
	/// <summary>The event arguments of OnTextDataLine event.</summary>
	public class FTPClientTextDataLineEventArgs : EventArgs{
		
		
		/// <summary>The TextLine parameter contains a single line of text received from the server. Any newline symbols are not passed to the event handler.</summary>
		public string TextLine {
			get { return _TextLine; }
		}
		/// <summary>
		/// Line breaks are stripped before the line reaches the handler, so an empty string stands
		/// for a blank line received from the server.
		/// </summary>
		internal string _TextLine = null;
		internal string Charset;
		/// <summary>Creates new FTPClientTextDataLineEventArgs.</summary>
		public FTPClientTextDataLineEventArgs() {
		}
	}
	/// <summary>The event arguments of OnTLSCertNeeded event.</summary>
	public class FTPClientTLSCertNeededEventArgs : EventArgs{
		
		
		/// <summary>The name of the host the component is going to connect to.</summary>
		public string Host {
			get { return _Host; }
		}
		internal string _Host = null;
		
		/// <summary>Comma-separated list of the certificate authority names as specified by the server in its certificate request.</summary>
		public string CANames {
			get { return _CANames; }
		}
		/// <summary>
		/// CANames holds several names joined by commas, so a handler that picks a certificate by
		/// issuer must split it first.
		/// </summary>
		internal string _CANames = null;
		internal string Charset;
		/// <summary>Creates new FTPClientTLSCertNeededEventArgs.</summary>
		public FTPClientTLSCertNeededEventArgs() {
		}
	}
	/// <summary>The event arguments of OnTLSCertValidate event.</summary>
	public class FTPClientTLSCertValidateEventArgs : EventArgs{
		
		
		/// <summary>The name of the host the component has connected to.</summary>
		public string ServerHost {
			get { return _ServerHost; }
		}
		internal string _ServerHost = null;
		
		/// <summary>The IP of the host the component has connected to.</summary>
		public string ServerIP {
			get { return _ServerIP; }
		}
		internal string _ServerIP = null;
		
		
		/// <summary>The Accept parameter lets the handler signal whether the certificate should be accepted or not.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value;}
		}
		/// <summary>
		/// Accept gets no explicit default, unlike Cancel and Abort elsewhere, so it stays at the
		/// bool default of false until a handler sets it.
		/// </summary>
		internal bool _Accept;
		internal string Charset;
		/// <summary>Creates new FTPClientTLSCertValidateEventArgs.</summary>
		public FTPClientTLSCertValidateEventArgs() {
		}
	}
	/// <summary>The event arguments of OnTLSEstablished event.</summary>
	public class FTPClientTLSEstablishedEventArgs : EventArgs{
		
		
		/// <summary>The name of the host the component has connected to.</summary>
		public string Host {
			get { return _Host; }
		}
		internal string _Host = null;
		
		/// <summary>TLS version as a string.</summary>
		public string Version {
			get { return _Version; }
		}
		internal string _Version = null;
		
		/// <summary>TLS ciphersuite as a string.</summary>
		public string Ciphersuite {
			get { return _Ciphersuite; }
		}
		internal string _Ciphersuite = null;
		
		/// <summary>Unique TLS connection identifier.</summary>
		public byte[] ConnectionId {
			get { return _ConnectionId; }
		}
		/// <summary>
		/// ConnectionId is handed out as the array itself, not a copy, so a handler that changes
		/// its bytes changes what this object holds.
		/// </summary>
		internal byte[] _ConnectionId = null;
		
		
		/// <summary>Set this parameter to True to break the connection.</summary>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value;}
		}
		internal bool _Abort;
		internal string Charset;
		/// <summary>Creates new FTPClientTLSEstablishedEventArgs.</summary>
		public FTPClientTLSEstablishedEventArgs() {
			// Abort starts false, so an established connection stays up unless a handler sets it
			// to true.
			_Abort = false; // default value
		}
		
	}
	/// <summary>The event arguments of OnTLSHandshake event.</summary>
	public class FTPClientTLSHandshakeEventArgs : EventArgs{
		
		
		/// <summary>The host the component is going to connect to.</summary>
		public string Host {
			get { return _Host; }
		}
		internal string _Host = null;
		
		
		/// <summary>Set this parameter to True to break the connection.</summary>
		public bool Abort {
			get { return _Abort; }
			set { _Abort = value;}
		}
		internal bool _Abort;
		internal string Charset;
		/// <summary>Creates new FTPClientTLSHandshakeEventArgs.</summary>
		public FTPClientTLSHandshakeEventArgs() {
			// Abort starts false, so the handshake goes on unless a handler asks to break the
			// connection.
			_Abort = false; // default value
		}
		
	}
	/// <summary>The event arguments of OnTLSPSK event.</summary>
	public class FTPClientTLSPSKEventArgs : EventArgs{
		
		
		/// <summary>The name of the host the record is being sent to.</summary>
		public string Host {
			get { return _Host; }
		}
		internal string _Host = null;
		
		/// <summary>The PSK identity provided by the host.</summary>
		public string Hint {
			get { return _Hint; }
		}
		/// <summary>
		/// Hint is the identity offered by the host and stays null when none was given.
		/// </summary>
		internal string _Hint = null;
		internal string Charset;
		/// <summary>Creates new FTPClientTLSPSKEventArgs.</summary>
		public FTPClientTLSPSKEventArgs() {
		}
	}
	/// <summary>The event arguments of OnTLSShutdown event.</summary>
	public class FTPClientTLSShutdownEventArgs : EventArgs{
		
		
		/// <summary>The name of the host the component is shutting the connection down with.</summary>
		public string Host {
			get { return _Host; }
		}
		internal string _Host = null;
		internal string Charset;
		/// <summary>Creates new FTPClientTLSShutdownEventArgs.</summary>
		public FTPClientTLSShutdownEventArgs() {
		}
	}
	/// <summary>The event arguments of an asynchronous operation completion.</summary>
	public class FTPClientAsyncCompletedEventArgs : EventArgs{
		
		/// <summary>Result of the operation. 0 means success.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		/// <summary>
		/// ErrorCode 0 means the background operation succeeded; any other value is a failure, and
		/// Description may then give details or stay null.
		/// </summary>
		internal int _ErrorCode;
		
		/// <summary>Optional detailed error description.</summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;
		/// <summary>Creates new FTPClientAsyncCompletedEventArgs.</summary>
		public FTPClientAsyncCompletedEventArgs() {
		}
	}
}
#pragma warning restore CS1591, IDE1006
