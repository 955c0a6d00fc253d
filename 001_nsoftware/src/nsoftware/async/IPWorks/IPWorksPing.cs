using System;
using Common;
using TlsHandshake;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

    /// <summary>
    /// License provider for Ping. At runtime it tries the saved key first. If there is no saved
    /// key, or outside runtime mode, it requests a key, stores it in the context and returns a
    /// license built from null.
    /// </summary>
    internal class PingExtraValues : System.ComponentModel.LicenseProvider {

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance,
          bool allowExceptions) {
		ProductLicense licenseObject = null;
        // Without a context there is nowhere to read or save a key, so no license is returned at
        // all.
        if  (context == null) {
			return null;
		}
		// Only runtime mode consults the saved key. A runtime lookup that finds nothing falls
		// through to the request path below, the same as design mode.
		if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			string key = null;
			// A failing lookup is treated the same as an absent key, so GetLicense never throws
			// from here.
			try {
				key = context.GetSavedLicenseKey(type, (System.Reflection.Assembly)null);
			}
			catch (Exception) {
			}
			if (key != null) {
				// The key is passed to ProductLicense as bytes in the platform default encoding
				// with a trailing '\0' terminator. For example, a 5-character ASCII key becomes 6
				// bytes.
				licenseObject = new ProductLicense(System.Text.Encoding.Default.GetBytes(key + '\0'));
				((Ping)instance).RuntimeLicense = key;
			}
			if (licenseObject != null) {
				return licenseObject;
			}
		}
		// licenseObject is always null at this point, because a non-null one has already been
		// returned above.
		if (licenseObject == null) {
			string key = null;
			int status = 0;
			// Exceptions from the request are swallowed, so a failed request leaves key null and
			// nothing is saved.
			try {
				key = LicenseHelper.RequestLicenseKey(44, type, ref status);
			}
			catch (Exception) {
			}
			if (key != null) {
				// Saving the key in the context is what lets a later runtime GetSavedLicenseKey
				// call find it.
				context.SetSavedLicenseKey(type, key);
			}
		}
		// This path always yields a license built from null, whether or not a key was obtained and
		// saved.
		return new ProductLicense(null);
		}
	}

	/// <summary>
	///   The event args class for the ConnectionStatus event of IPWorksPOP.
	/// </summary>
	///
	public class POPConnectionStatusEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;
		
		/// <summary>
		///   In verbose mode, this event message will contain status and progress information for the
		///    connection as it is created.
		/// </summary>
		///
		public POPConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   The name of the event taking place.
		/// </summary>
		///
		///
		/// <remarks>
		///   This is the name of the event that has just occurred on the socket. The possible events and
		///    their names will differ among the different classes.
		/// </remarks>
		///
		public string ConnectionEvent {
			get {
				return _ConnectionEvent; }
		}
		
		/// <summary>
		///   An integer indicating the code for the current event, if any.
		/// </summary>
		///
		///
		/// <remarks>
		///   The status code is an integer value that indicates the result of the current event.
		/// </remarks>
		///
		public int StatusCode {
			get {
				return _StatusCode; }
		}
		
		/// <summary>
		///   A description of the event.
		/// </summary>
		///
		///
		/// <remarks>
		///   A description of the event taking place.
		/// </remarks>
		///
		public string Description {
			get {
				return _Description; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the EndTransfer event of IPWorksPOP.
	/// </summary>
	///
    public class POPEndTransferEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal int _Direction;
		
		/// <summary>
		///   This event is fired when a document or part of a document ends transferring
		///    on the connection.
		/// </summary>
		///
		public POPEndTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   Indicates the direction of the document that is ending transfer.
		/// </summary>
		///
		///
		/// <remarks>
		///   This value can be either Upload (0) or Download (1).
		/// </remarks>
		///
		public int Direction {
			get {
				return _Direction; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the Error event of IPWorksPOP.
	/// </summary>
	///
    public class POPErrorEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		
		/// <summary>
		///   This event is fired when exceptions occur.
		/// </summary>
		///
		public POPErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   An error code sent by the control.
		/// </summary>
		///
		///
		/// <remarks>
		///   The possible error codes sent by the component are described in the Error Codes section.
		/// </remarks>
		///
		public int ErrorCode {
			get {
				return _ErrorCode; }
		}
		
		/// <summary>
		///   A description of the error.
		/// </summary>
		///
		///
		/// <remarks>
		///   A textual description of the error that has occurred.
		/// </remarks>
		///
		public string Description {
			get {
				return _Description; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the Header event of IPWorksPOP.
	/// </summary>
	///
    public class POPHeaderEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal string _Field;
		internal string _Value;
		
		/// <summary>
		///   This event is fired once for each header line returned from the server.
		/// </summary>
		///
		public POPHeaderEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   The name of the header field.
		/// </summary>
		///
		///
		/// <remarks>
		///   The name of the header field (e.g. "From").
		/// </remarks>
		///
		public string Field {
			get {
				return _Field; }
		}
		
		/// <summary>
		///   The value of the header field.
		/// </summary>
		///
		///
		/// <remarks>
		///   The value of the header field.
		/// </remarks>
		///
		public string Value {
			get {
				return _Value; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the LaunchBrowser event of IPWorksPOP.
	/// </summary>
	///
    public class POPLaunchBrowserEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal string _URL;
		internal string _Command;
		
		/// <summary>
		///   This event is fired when a browser launch is requested from the control.
		/// </summary>
		///
		public POPLaunchBrowserEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   The URL to open in the browser.
		/// </summary>
		///
		public string URL {
			get {
				return _URL; }
			// The handler may replace the URL before the browser is launched, so this is writable.
			set {
				_URL = value; }
		}
		
		/// <summary>
		///   The command used to launch the browser.
		/// </summary>
		///
		public string Command {
			get {
				return _Command; }
			// Writable so the handler can supply or change the launch command.
			set {
				_Command = value; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the Log event of IPWorksPOP.
	/// </summary>
	///
    public class POPLogEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		
		/// <summary>
		///   This event fires when logging is enabled (see the Config method for details).
		/// </summary>
		///
		public POPLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   An indication of the detail level of the event.
		/// </summary>
		///
		///
		/// <remarks>
		///   The verbosity level of the information being logged.
		/// </remarks>
		///
		public int LogLevel {
			get {
				return _LogLevel; }
		}
		
		/// <summary>
		///   The log message.
		/// </summary>
		///
		///
		/// <remarks>
		///   This is the content of the log message.
		/// </remarks>
		///
		public string Message {
			get {
				return _Message; }
		}
		
		/// <summary>
		///   The type of message being logged.
		/// </summary>
		///
		///
		/// <remarks>
		///   This is the type or context of the message being logged.
		/// </remarks>
		///
		public string LogType {
			get {
				return _LogType; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the MessageList event of IPWorksPOP.
	/// </summary>
	///
    public class POPMessageListEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal int _MessageNumber;
		internal string _MessageUID;
		/// <summary>
		/// The size is an int, so it only covers message sizes up to int.MaxValue bytes.
		/// </summary>
		internal int _MessageSize;
		
		/// <summary>
		///   This event is fired once for each message in the folder when a message list
		///    is returned by the server.
		/// </summary>
		///
		public POPMessageListEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   The message number.
		/// </summary>
		///
		///
		/// <remarks>
		///   The message number corresponding to the message.
		/// </remarks>
		///
		public int MessageNumber {
			get {
				return _MessageNumber; }
		}
		
		/// <summary>
		///   The UID string of the Message.
		/// </summary>
		///
		public string MessageUID {
			get {
				return _MessageUID; }
		}
		
		/// <summary>
		///   The size of this message in the message list.
		/// </summary>
		///
		///
		/// <remarks>
		///   The size of the message in the message list.
		/// </remarks>
		///
		public int MessageSize {
			get {
				return _MessageSize; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the PITrail event of IPWorksPOP.
	/// </summary>
	///
    public class POPPITrailEventArgs : AsyncEventArgs {
		
		internal string Charset;
		/// <summary>
		/// This uses the 0/1/2 PI trail scheme, not the 0 upload / 1 download scheme of the
		/// transfer events.
		/// </summary>
		internal int _Direction;
		internal string _Message;
		
		/// <summary>
		///   This event is fired for informational, command, and status messages
		///    that may be useful in tracing the locally and remotely generated activity.
		/// </summary>
		///
		public POPPITrailEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   The directionality of the PI message.
		/// </summary>
		///
		///
		/// <remarks>
		///   Each time this event fires, this parameter indicates the directionality of the PI message.
		///    Possible values are:
		///    0 (pitSent): PI message sent to the server.
		///    1 (pitReceived): PI message received from the server.
		///    2 (pitInfo): Informational string from the component.
		/// </remarks>
		///
		public int Direction {
			// Unlike the transfer events, Direction here has three values: 0 sent, 1 received, 2
			// informational.
			get {
				return _Direction; }
		}
		
		/// <summary>
		///   A line from the PI trace.
		/// </summary>
		///
		///
		/// <remarks>
		///   Each time this event fires, this parameter contains a line from the POP component PI trace.
		/// </remarks>
		///
		public string Message {
			get {
				return _Message; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the SSLServerAuthentication event of IPWorksPOP.
	/// </summary>
	///
    public class POPSSLServerAuthenticationEventArgs : AsyncEventArgs {
		
		/// <summary>
		/// Charset is the encoding CertEncoded uses to turn the raw certificate bytes into text.
		/// </summary>
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;
		
		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		///
		public POPSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   The encoded certificate.
		/// </summary>
		///
		///
		/// <remarks>
		///   This parameter holds the encoded representation of the certificate being passed.
		/// </remarks>
		///
		public byte[] CertEncodedB {
			get {
				return _CertEncodedB; }
		}

		/// <summary>
		/// The text is decoded again from CertEncodedB on every read and is not cached. Use
		/// CertEncodedB when the exact bytes matter.
		/// </summary>
		public string CertEncoded {
			get {
				return TextCodec.DecodeText(this.CertEncodedB, Charset); }
		}
		
		/// <summary>
		///   The subject of the certificate.
		/// </summary>
		///
		public string CertSubject {
			get {
				return _CertSubject; }
		}
		
		/// <summary>
		///   The issuer of the certificate.
		/// </summary>
		///
		public string CertIssuer {
			get {
				return _CertIssuer; }
		}
		
		/// <summary>
		///   Status of the certificate.
		/// </summary>
		///
		public string Status {
			get {
				return _Status; }
		}
		
		/// <summary>
		///   Indicates whether or not to accept the server certificate.
		/// </summary>
		///
		///
		/// <remarks>
		///   If the connection should proceed with this certificate, Accept should be set to true. Otherwise, it
		///    should be left false.
		/// </remarks>
		///
		public bool Accept {
			get {
				return _Accept; }
			// This is the only writable member here, so the handler can return its decision. The
			// field starts false unless it is assigned before the event is raised, so a handler
			// that leaves it alone does not accept the certificate.
			set {
				_Accept = value; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the SSLStatus event of IPWorksPOP.
	/// </summary>
	///
    public class POPSSLStatusEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal string _Message;
		
		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		///
		public POPSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   Information about the secure connection.
		/// </summary>
		///
		///
		/// <remarks>
		///   This parameter is a text description of what is happening on the secure connection (such as negotiation,
		///    authentication, or errors).
		/// </remarks>
		///
		public string Message {
			get {
				return _Message; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the StartTransfer event of IPWorksPOP.
	/// </summary>
	///
    public class POPStartTransferEventArgs : AsyncEventArgs {
		
		internal string Charset;
		internal int _Direction;
		
		/// <summary>
		///   This event is fired when a document or part of a document begins transferring
		///    on the connection.
		/// </summary>
		///
		public POPStartTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   Indicates the direction of the document that is starting transfer.
		/// </summary>
		///
		///
		/// <remarks>
		///   This value can be either Upload (0) or Download (1).
		/// </remarks>
		///
		public int Direction {
			get {
				return _Direction; }
		}
				
	}
	
	/// <summary>
	///   The event args class for the Transfer event of IPWorksPOP.
	/// </summary>
	///
    public class POPTransferEventArgs : AsyncEventArgs {
		
		/// <summary>
		/// Charset selects the encoding Text uses to decode TextB.
		/// </summary>
		internal string Charset;
		internal int _Direction;
		/// <summary>
		/// The running byte count is a long so totals past int.MaxValue, about 2 GB, do not
		/// overflow. PercentDone stays an int.
		/// </summary>
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
		/// <summary>
		/// EOL reports whether this chunk closes a line of a text file, so a consumer can rebuild
		/// lines from chunks.
		/// </summary>
		internal bool _EOL;
		
		/// <summary>
		///   This event is fired during data transfers.
		/// </summary>
		///
		public POPTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken){
		}
		
		/// <summary>
		///   Indicates the direction of the data transfer.
		/// </summary>
		///
		///
		/// <remarks>
		///   This value can be either Upload 0 or Download 1.
		/// </remarks>
		///
		public int Direction {
			get {
				return _Direction; }
		}
		
		/// <summary>
		///   The total number of bytes transferred.
		/// </summary>
		///
		///
		/// <remarks>
		///   The total number of bytes so far transferred.
		/// </remarks>
		///
		public long BytesTransferred {
			get {
				return _BytesTransferred; }
		}
		
		/// <summary>
		///   Indicates the progress of the data transfer as a percentage of the total.
		/// </summary>
		///
		///
		/// <remarks>
		///   Indicates the progress of the data transfer as a percentage of the total.
		/// </remarks>
		///
		public int PercentDone {
			get {
				return _PercentDone; }
		}
		
		/// <summary>
		///   The text being transferred.
		/// </summary>
		///
		public byte[] TextB {
			get {
				return _TextB; }
		}

		/// <summary>
		/// The text is decoded from TextB with Charset on each access. A chunk that splits a
		/// multi-byte character may not decode cleanly on its own, so TextB is the lossless form.
		/// </summary>
		public string Text {
			get {
				return TextCodec.DecodeText(this.TextB, Charset); }
		}
		
		/// <summary>
		///   Whether the text represents one line of a text file (i.e. ends with CrLf)
		/// </summary>
		///
		public bool EOL {
			get {
				return _EOL; }
		}
				
	}
}
