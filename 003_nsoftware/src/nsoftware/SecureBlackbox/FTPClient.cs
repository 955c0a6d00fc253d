/*
 * Wraps a core FTP/FTPS client (Core.SecureFtpClient) in a component with properties, events, and
 * both blocking and Task-based methods. The constructor creates the core object, writes its
 * default settings and settles the runtime license. Every public method repeats a lazy license
 * check through rtk_pass before forwarding to the core, and properties and methods turn
 * Core.SecureBlackboxException2 into the public exception types. The core calls back through the
 * Fire* methods, which fill an event-args object, run the user's handler, copy the settable values
 * back into the one-element arrays the core passed, and convert handler exceptions into an Error
 * event plus obj.SetError. The *Async methods run the same core call on a task, allow one pending
 * call at a time through asyncMethodName, and report the outcome through a matching *Completed
 * event.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;

namespace nsoftware.SecureBlackbox {
	#region EventArg Classes

	

	/// <summary>Contains parameters for the SupercoreIntercept event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// _opId, _id and _obj are written by FireSupercoreIntercept straight from the core's
		/// arguments before any handler sees the object, and no setter exists for them.
		/// </summary>
		internal int _opId;
		internal string _id;
		internal object _obj;
	

		int OpId {
			get { return _opId; }
		}

		string Id {
			get { return _id; }
		}

		object SbbObj {
			get { return _obj; }
		}
	

		/// <summary>
		/// Charset is a public field, not a property; each Fire* method sets it from obj.GetName()
		/// before calling the handler, and nothing reads it back afterwards, so changing it in a
		/// handler has no effect on the core.
		/// </summary>
		public string Charset;
	}

	/// <summary>Contains parameters for the ControlReceive event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientControlReceiveEventArgs : EventArgs {
		/// <summary>
		/// Set once by FireControlReceive from the core's textLine; handlers can read it through
		/// TextLine but cannot replace it.
		/// </summary>
		internal string _TextLine;
	

		/// <summary>Data that was received from the server.</summary>
		public string TextLine {
			get { return _TextLine; }
		} 

		public string Charset;
	}

	/// <summary>Contains parameters for the ControlSend event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientControlSendEventArgs : EventArgs {
		/// <summary>
		/// Read-only to handlers: FireControlSend copies nothing back to the core, so a handler can
		/// observe the outgoing text but not alter it.
		/// </summary>
		internal string _TextLine;
	

		/// <summary>Contains the text being sent.</summary>
		public string TextLine {
			get { return _TextLine; }
		} 

		public string Charset;
	}

	/// <summary>Contains parameters for the Error event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientErrorEventArgs : EventArgs {
		/// <summary>
		/// Filled either by FireError from the core's own error arguments, or by the other Fire*
		/// methods' catch blocks from a SecureBlackboxException2 built with code -1 around a
		/// handler exception.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;
	

		/// <summary>Code of the error.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		} 
	

		/// <summary>Text description of the error.</summary>
		public string Description {
			get { return _Description; }
		} 

		/// <summary>
		/// When OnError is raised from another Fire* method's catch block, this field is left unset
		/// because those paths never call obj.GetName() for the error object.
		/// </summary>
		public string Charset;
	}

	/// <summary>Contains parameters for the ExternalSign event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientExternalSignEventArgs : EventArgs {
		/// <summary>
		/// All five fields are seeded by FireExternalSign; only _SignedData travels back to the
		/// core, through signedData[0], once the handler returns.
		/// </summary>
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;
	

		string OperationId {
			get { return _OperationId; }
		}

		string HashAlgorithm {
			get { return _HashAlgorithm; }
		}

		string Pars {
			get { return _Pars; }
		}

		string Data {
			get { return _Data; }
		}
	

		/// <summary>This is the output property. Format: Base64 encoded raw signature.</summary>
		public string SignedData {
			// Starts as whatever the core placed in signedData[0]; a handler that leaves it
			// untouched hands that same value back.
			get { return _SignedData; }
			set { this._SignedData = value; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the FileNameChangeNeeded event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientFileNameChangeNeededEventArgs : EventArgs {
		/// <summary>
		/// Both fields are two-way: FireFileNameChangeNeeded seeds them from fileName[0] and
		/// force[0] and writes both back after the handler, even if the handler threw.
		/// </summary>
		internal string _FileName;
		internal bool _Force;
	

		/// <summary>The originally sent file name.</summary>
		public string FileName {
			get { return _FileName; }
			// Whatever string is here when the handler finishes, including null, is copied into
			// fileName[0] for the core.
			set { this._FileName = value; }
		}
	

		/// <summary>Forces the component to adjust the name.</summary>
		public bool Force {
			get { return _Force; }
			// Starts at the core's force[0] value, so a handler that sets only FileName keeps the
			// core's own choice for Force.
			set { this._Force = value; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the FileOperation event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientFileOperationEventArgs : EventArgs {
		/// <summary>
		/// Seeded by FireFileOperation; _Skip and _Cancel are the only fields copied back, into
		/// skip[0] and cancel[0].
		/// </summary>
		internal int _Operation;
		internal string _RemotePath;
		internal string _LocalPath;
		internal bool _Skip;
		internal bool _Cancel;
	

		int Operation {
			get { return _Operation; }
		}
	

		/// <summary>The file that is being transferred.</summary>
		public string RemotePath {
			get { return _RemotePath; }
		} 
	

		/// <summary>Contains the name of the file on the local filesystem.</summary>
		public string LocalPath {
			get { return _LocalPath; }
		} 
	

		/// <summary>Determines whether the current operation should be skipped.</summary>
		public bool Skip {
			// Starts at the core's incoming skip[0], so with no change in the handler the core's
			// default stands.
			get { return _Skip; }
			set { this._Skip = value; }
		}
	

		/// <summary>Stops the transfer.</summary>
		public bool Cancel {
			// Starts at the core's cancel[0]; the final value is written back after the handler,
			// including after a handler exception.
			get { return _Cancel; }
			set { this._Cancel = value; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the FileOperationResult event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientFileOperationResultEventArgs : EventArgs {
		/// <summary>
		/// Only _Cancel returns to the core, through cancel[0]; ErrorCode and Comment describe an
		/// outcome the handler can read but not change.
		/// </summary>
		internal int _Operation;
		internal string _RemotePath;
		internal string _LocalPath;
		internal int _ErrorCode;
		internal string _Comment;
		internal bool _Cancel;
	

		int Operation {
			get { return _Operation; }
		}

		string RemotePath {
			get { return _RemotePath; }
		}
	

		/// <summary>The file name of the corresponding temporary file on the local filesystem.</summary>
		public string LocalPath {
			get { return _LocalPath; }
		} 
	

		/// <summary>The error code of the operation.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		} 
	

		/// <summary>Contains the details of the operation result.</summary>
		public string Comment {
			get { return _Comment; }
		} 
	

		/// <summary>Stops the transfer.</summary>
		public bool Cancel {
			get { return _Cancel; }
			set { this._Cancel = value; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the ListEntry event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientListEntryEventArgs : EventArgs {
		/// <summary>
		/// Holds the fileName string the core passes to FireListEntry; structured details come
		/// separately from the CurrentListEntry property, which asks the core for its last list
		/// entry.
		/// </summary>
		internal string _FileName;
	

		/// <summary>Contains information about the file entry.</summary>
		public string FileName {
			get { return _FileName; }
		} 

		public string Charset;
	}

	/// <summary>Contains parameters for the Notification event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientNotificationEventArgs : EventArgs {
		/// <summary>
		/// Copied from FireNotification's eventID and eventParam; both are read-only to handlers
		/// and nothing flows back to the core.
		/// </summary>
		internal string _EventID;
		internal string _EventParam;
	

		public string EventID {
			get { return _EventID; }
		} 
	

		public string EventParam {
			get { return _EventParam; }
		} 

		public string Charset;
	}

	/// <summary>Contains parameters for the Progress event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientProgressEventArgs : EventArgs {
		/// <summary>
		/// _Total and _Current are passed through unchanged; for a 4096-byte transfer a call with
		/// current 1024 reports a quarter done. Only _Cancel flows back, through cancel[0].
		/// </summary>
		internal long _Total;
		internal long _Current;
		internal bool _Cancel;
	

		/// <summary>The total file size (bytes).</summary>
		public long Total {
			get { return _Total; }
		} 
	

		/// <summary>The number of bytes transferred thus far.</summary>
		public long Current {
			get { return _Current; }
		} 
	

		/// <summary>Stops the transfer.</summary>
		public bool Cancel {
			get { return _Cancel; }
			set { this._Cancel = value; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the TextDataLine event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientTextDataLineEventArgs : EventArgs {
		/// <summary>
		/// Set by FireTextDataLine from the core's textLine; no value returns to the core from this
		/// event.
		/// </summary>
		internal string _TextLine;
	

		/// <summary>The transferred data line.</summary>
		public string TextLine {
			get { return _TextLine; }
		} 

		public string Charset;
	}

	/// <summary>Contains parameters for the TLSCertNeeded event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientTLSCertNeededEventArgs : EventArgs {
		/// <summary>
		/// FireTLSCertNeeded fills host and CANames and copies nothing back to the core afterwards.
		/// </summary>
		internal string _Host;
		internal string _CANames;
	

		string Host {
			get { return _Host; }
		}

		string CANames {
			get { return _CANames; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the TLSCertValidate event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientTLSCertValidateEventArgs : EventArgs {
		/// <summary>
		/// _Accept is seeded from whatever the core passed in accept[0], and FireTLSCertValidate
		/// writes the handler's final value back.
		/// </summary>
		internal string _ServerHost;
		internal string _ServerIP;
		internal bool _Accept;
	

		string ServerHost {
			get { return _ServerHost; }
		}

		string ServerIP {
			get { return _ServerIP; }
		}
	

		/// <summary>Set to true to accept the certificate and to false to terminate the TLS negotiation.</summary>
		public bool Accept {
			get { return _Accept; }
			set { this._Accept = value; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the TLSEstablished event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientTLSEstablishedEventArgs : EventArgs {
		/// <summary>
		/// _ConnectionId holds the core's byte array reference as given, since a cast from byte[]
		/// to byte[] does not copy; _Abort returns to the core through abort[0].
		/// </summary>
		internal string _Host;
		internal string _Version;
		internal string _Ciphersuite;
		internal byte[] _ConnectionId;
		internal bool _Abort;
	

		string Host {
			get { return _Host; }
		}

		string Version {
			get { return _Version; }
		}

		string Ciphersuite {
			get { return _Ciphersuite; }
		}

		byte[] ConnectionId {
			get { return _ConnectionId; }
		}
	

		public bool Abort {
			get { return _Abort; }
			set { this._Abort = value; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the TLSHandshake event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientTLSHandshakeEventArgs : EventArgs {
		/// <summary>
		/// _Abort starts at the core's abort[0] and is written back after the handler, so setting
		/// it true is the only way this event influences the core.
		/// </summary>
		internal string _Host;
		internal bool _Abort;
	

		string Host {
			get { return _Host; }
		}
	

		/// <summary>Set to true to terminate the handshake.</summary>
		public bool Abort {
			get { return _Abort; }
			set { this._Abort = value; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the TLSPSK event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientTLSPSKEventArgs : EventArgs {
		/// <summary>
		/// FireTLSPSK fills host and hint only and returns nothing to the core.
		/// </summary>
		internal string _Host;
		internal string _Hint;
	

		string Host {
			get { return _Host; }
		}

		string Hint {
			get { return _Hint; }
		}

		public string Charset;
	}

	/// <summary>Contains parameters for the TLSShutdown event of an FTPClient component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FTPClientTLSShutdownEventArgs : EventArgs {
		/// <summary>
		/// Set by FireTLSShutdown from the core's host argument; the event is purely informational.
		/// </summary>
		internal string _Host;
	

		string Host {
			get { return _Host; }
		}

		public string Charset;
	}

	/// <summary>
	/// Shared by all 28 *Completed events. The async wrappers fill _ErrorCode and _Description only
	/// when the core call threw, so on success ErrorCode stays 0 and Description stays null.
	/// </summary>
	public class FTPClientAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
	
		/// <summary>Code of the error, if the operation failed.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		} 
	

		/// <summary>Error message, if an error occurred.</summary>
		public string Description {
			get { return _Description; }
		} 

		public string Charset;
	}
	// End of EventArgs classes
	#endregion

	/// <summary><para>The client component for uploading and downloading files and streams over the FTP/FTPS protocols.</para><para><para>The FTP Client component allows you to upload and download files and streams as part of an integrated application or stand-alone utility. The component implements all key features of the FTP protocol (RFC 959) and also supports encryption and authentication of the data transfers via SSL/TLS (FTPS connections, otherwise known as FTP over SSL). The component also supports all mainstream transport setups (active and passive), and has a rich set of functional capabilities such as multi-file transfer (download/upload whole directories), resume, and customizable data stream compression.</para></para></summary>
	public class FTPClient : IDisposable, Core.IFileTransferEvents2, Core.ISupercoreEvents {
		/// <summary>
		/// The core client that every property, method and Fire* callback goes through; the
		/// constructor passes this component to it together with syncObj.
		/// </summary>
		private Core.SecureFtpClient obj;
		/// <summary>
		/// A fresh object handed to the core constructor; SyncRoot does not return it but reads the
		/// core's context instead.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Runtime license key; null until given to the constructor, assigned through
		/// RuntimeLicense, or fetched by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// True once a license check has passed or the platform checker reports support; methods
		/// run CheckLicense only while it is false, while properties never check it.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Name of the async call in flight, or empty; the *Async methods refuse to start while it
		/// is set, and each task's finally block clears it.
		/// </summary>
		private string asyncMethodName = "";


private License lob;


/// <summary>
/// Called from Dispose(bool) only on the disposing path; it releases lob when present and then the
/// core object.
/// </summary>
private void MyDispose() {
	if (lob != null) {
		lob.Dispose();
		lob = null;
	}
	if (obj != null) {
		obj.Dispose();
	}
}



		/// <summary>
		/// Creates an instance of the component.
		/// </summary>
		public FTPClient() : this(null, null) {
		}

		/// <summary>
		/// Creates an instance of the component with a Runtime License.
		/// </summary>
		public FTPClient(string rtk) : this(null, rtk) {
		}

		/// <summary>
		/// Creates an instance of the component in a container.
		/// </summary>
		public FTPClient(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// Creates an instance of the component in a container with a Runtime License.
		/// </summary>
		public FTPClient(IContainer container, string rtk) {
			// A container-hosted component is added through a ContainerHandle wrapper rather than
			// directly, before any core object exists.
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}
			// Runs on every construction, ahead of creating the core object and ahead of the
			// license logic below.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			
			// If creating the core object or any default setter throws SecureBlackboxException2,
			// the error is swallowed and the remaining defaults are skipped; obj stays null only
			// when the Core constructor itself fails.
			try {
				syncObj = new Object();
				// this is passed as the core's owner, so core callbacks arrive at the Fire*
				// methods of this instance.
				obj = new Core.SecureFtpClient(this, syncObj);
				

				
				// Set default values in the SBB component.
				
				obj.SetAccountInfo("");
				// These values match the DefaultValue attributes on AdjustPasvAddress,
				// EncryptDataChannel, FIPSMode, ModeZ, PassiveMode, Password, RestartAt and
				// Username, so a designer sees a freshly built component as unchanged and persists
				// nothing for them.
				obj.SetAdjustPasvAddress(true);
				// FileTransferMode is the core setting behind ConflictResolutionMode; 0 is written
				// here as a raw int rather than through the enum.
				obj.SetFileTransferMode(0);
				obj.SetEncryptDataChannel(true);
				// Dirty is the core setting behind the FIPSMode property, which starts false here.
				obj.SetDirty(false);
				obj.SetModeZ(true);
				obj.SetPassiveMode(true);
				obj.SetPassword("");
				// -1 matches RestartAt's DefaultValue of -1L; the wrapper passes it through
				// without interpretation.
				obj.SetRestartOffset(-1L);
				// TransferType is written as a raw int; the TransferType property casts the same
				// core value to FTPClientTransferTypes.
				obj.SetTransferType(1);
				obj.SetUsername("");
			} catch (Core.SecureBlackboxException2) {}

			// When the checker reports support, the component counts as licensed and returns
			// early, so a key passed to this constructor is neither stored in rtk nor forwarded.
			if (Core.LicenseChecker.IsSupported()) {
				rtk_pass = true;
				return;
			}
			// A key passed in is checked at once, stored, and handed to the Neo endpoint; rtk_pass
			// is set only after CheckLicense returns. With no key and no checker support, rtk_pass
			// stays false and the first method call runs CheckLicense with whatever rtk holds
			// then.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
			
		}

		/// <summary>
		/// Gets or sets the run-time license key used to unlock the component.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[Category("FTPClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty stored key wins outright; otherwise the license store is asked, and
			// whatever it returns, even null, replaces rtk.
			get {
				if (this.rtk != null && this.rtk.Length > 0) {
					return rtk;
				}
				// Any exception from the store is ignored, leaving rtk as it was before the call.
				try {
					Int32 rtkcheck = 0;
					rtk = Core.RuntimeLicenseStore.GetLicenseKey(701, typeof(FTPClient), ref rtkcheck);
				} catch (Exception) {
				}
				// Only a non-empty key is forwarded to the Neo endpoint.
				if (!String.IsNullOrEmpty(rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				// Null becomes an empty string, so the getter never returns null.
				if (rtk != null) {
					return rtk;
				} else {
					return "";
				}
			}
			// "-" clears both the stored key and the Neo endpoint's copy; null or "" is ignored,
			// so assigning "" leaves an existing key in place. Neither branch touches rtk_pass, so
			// a component that already passed its check stays passed.
			set {
				if (value == "-") {
					this.rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
				}
				else if (value != null && value.Length > 0) {
					this.rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// With disposing false nothing is released; all cleanup runs through MyDispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				MyDispose();
			}
		}

		/// <summary>
		/// Dispose this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Standard dispose pattern: after explicit disposal the GC is told not to run a
			// finalizer for this object.
			GC.SuppressFinalize(this);
		}



		#region Events

		/// <summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	

		/// <summary>Fires when data is received via the control channel.</summary>
		[Description("Fires when data is received via the control channel.")]
		public event OnControlReceiveHandler OnControlReceive;
	

		/// <summary>Fires when data is about to be set via the control channel.</summary>
		[Description("Fires when data is about to be set via the control channel.")]
		public event OnControlSendHandler OnControlSend;
	

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
	

		/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
	

		/// <summary>Asks the application for a new file name.</summary>
		[Description("Asks the application for a new file name.")]
		public event OnFileNameChangeNeededHandler OnFileNameChangeNeeded;
	

		/// <summary>Marks the start of a file transfer.</summary>
		[Description("Marks the start of a file transfer.")]
		public event OnFileOperationHandler OnFileOperation;
	

		/// <summary>Reports the result of a file transfer operation.</summary>
		[Description("Reports the result of a file transfer operation.")]
		public event OnFileOperationResultHandler OnFileOperationResult;
	

		/// <summary>Reports a single entry from the requested directory listing.</summary>
		[Description("Reports a single entry from the requested directory listing.")]
		public event OnListEntryHandler OnListEntry;
	

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
	

		/// <summary>Reports the data transfer progress.</summary>
		[Description("Reports the data transfer progress.")]
		public event OnProgressHandler OnProgress;
	

		/// <summary>Reports next transferred data line.</summary>
		[Description("Reports next transferred data line.")]
		public event OnTextDataLineHandler OnTextDataLine;
	

		/// <summary>Fires when a remote TLS party requests a client certificate.</summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
	

		/// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
	

		/// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
	

		/// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
	

		/// <summary>Notifies the application about the PSK key exchange.</summary>
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;
	

		/// <summary>Reports the graceful closure of a TLS connection.</summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
	

		/// <summary>
		/// These events are raised on the task's thread inside the finally block, after
		/// asyncMethodName has been cleared, so a handler may start the next *Async call. An
		/// exception thrown by a Completed handler escapes into the task.
		/// </summary>
		public event OnAbortCompletedHandler AbortCompleted;
		public event OnAcctCompletedHandler AcctCompleted;
		public event OnAppendBytesCompletedHandler AppendBytesCompleted;
		public event OnAppendFileCompletedHandler AppendFileCompleted;
		public event OnAppendStreamCompletedHandler AppendStreamCompleted;
		public event OnChangeDirCompletedHandler ChangeDirCompleted;
		public event OnClearCommandChannelCompletedHandler ClearCommandChannelCompleted;
		public event OnConnectCompletedHandler ConnectCompleted;
		public event OnDeleteDirCompletedHandler DeleteDirCompleted;
		public event OnDeleteFileCompletedHandler DeleteFileCompleted;
		public event OnDirExistsCompletedHandler DirExistsCompleted;
		public event OnDisconnectCompletedHandler DisconnectCompleted;
		public event OnDownloadBytesCompletedHandler DownloadBytesCompleted;
		public event OnDownloadFileCompletedHandler DownloadFileCompleted;
		public event OnDownloadFilesCompletedHandler DownloadFilesCompleted;
		public event OnDownloadStreamCompletedHandler DownloadStreamCompleted;
		public event OnFileExistsCompletedHandler FileExistsCompleted;
		public event OnGetCurrentDirCompletedHandler GetCurrentDirCompleted;
		public event OnGetFileSizeCompletedHandler GetFileSizeCompleted;
		public event OnListDirCompletedHandler ListDirCompleted;
		public event OnMakeDirCompletedHandler MakeDirCompleted;
		public event OnNoopCompletedHandler NoopCompleted;
		public event OnRenameCompletedHandler RenameCompleted;
		public event OnSendCommandCompletedHandler SendCommandCompleted;
		public event OnUploadBytesCompletedHandler UploadBytesCompleted;
		public event OnUploadFileCompletedHandler UploadFileCompleted;
		public event OnUploadFilesCompletedHandler UploadFilesCompleted;
		public event OnUploadStreamCompletedHandler UploadStreamCompleted;


		#endregion
		// Events

		#region Properties

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Reads the core's context object rather than syncObj; setting it replaces the context
			// inside the core.
			get {
				return obj.GetContext();
			}
			set {
				obj.SetContext(value);
			}
		}


		/// <summary>The certificates that must be rejected as trust anchors.</summary>
		[Browsable(false)]
		[Category("FTPClient")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			// Each read wraps the core's current list in a new CertificateList; a null core list
			// yields null.
			get {
				try {
					Core.CertificateList2 val = obj.GetBlockedCertificates();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch(Core.SecureBlackboxException2 e) {
					// List properties rethrow as SecureBlackboxException, while the scalar and
					// settings properties use SecureBlackboxFTPClientException.
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// Null is passed to the core as a null list; otherwise the wrapper's
					// underlying core list, from GetUnderlyingObject, is what the core receives.
					obj.SetBlockedCertificates((value == null) ? (Core.CertificateList2)null : (Core.CertificateList2)value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
	

		/// <summary>Returns the details of the control connection setup.</summary>
		[Browsable(true)]
		[Category("FTPClient")]
		[Description("Returns the details of the control connection setup.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public TLSConnectionInfo ControlConnectionInfo {
			get {
				try {
					// Read-only; each read builds a new TLSConnectionInfo over the core's
					// control-connection data, or returns null when the core has none.
					Core.ConnectionInfoCore val = obj.GetControlConnectionInfo();
					return (val == null) ? null : new TLSConnectionInfo(val);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		}
		/// <summary>Determines whether the current value of the ControlConnectionInfo property should be persisted.</summary> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeControlConnectionInfo() {
			// Returning false tells the designer never to persist this object; the ShouldSerialize
			// naming convention lets designers find the private method by reflection.
			return false;
		}

		/// <summary>Contains the details of the file entry reported by ListEntry .</summary>
		[Browsable(false)]
		[Category("FTPClient")]
		[Description("Contains the details of the file entry reported by ListEntry .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public FTPListEntry CurrentListEntry {
			get {
				try {
					// Returns a new FTPListEntry around whatever GetLastListEntry yields at the
					// moment of the call, so its content depends on when it is read.
					Core.FtpListEntryData val = obj.GetLastListEntry();
					return (val == null) ? null : new FTPListEntry(val);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		}
		/// <summary>Determines whether the current value of the CurrentListEntry property should be persisted.</summary> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCurrentListEntry() {
			return false;
		}

		/// <summary>Returns the details of the data connection setup.</summary>
		[Browsable(true)]
		[Category("FTPClient")]
		[Description("Returns the details of the data connection setup.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public TLSConnectionInfo DataConnectionInfo {
			get {
				try {
					// Same pattern as ControlConnectionInfo, but over the core's data-connection
					// details.
					Core.ConnectionInfoCore val = obj.GetDataConnectionInfo();
					return (val == null) ? null : new TLSConnectionInfo(val);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		}
		/// <summary>Determines whether the current value of the DataConnectionInfo property should be persisted.</summary> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDataConnectionInfo() {
			return false;
		}

		/// <summary>Provides access to external signing and DC parameters.</summary>
		[Browsable(true)]
		[Category("FTPClient")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					// Backed by the core's signing-policy object; there is no setter, so settings
					// can only be reached through the returned object.
					Core.ExternalCryptoSettings val = obj.GetSigningPolicy();
					return (val == null) ? null : new ExternalCrypto(val);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		}
		/// <summary>Determines whether the current value of the ExternalCrypto property should be persisted.</summary> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		/// <summary>Additional certificates for chain validation.</summary>
		[Browsable(false)]
		[Category("FTPClient")]
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			get {
				try {
					// Same wrap-on-read and unwrap-on-write pattern as BlockedCertificates.
					Core.CertificateList2 val = obj.GetKnownCertificates();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetKnownCertificates((value == null) ? (Core.CertificateList2)null : (Core.CertificateList2)value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
	

		/// <summary>Additional CRLs for chain validation.</summary>
		[Browsable(false)]
		[Category("FTPClient")]
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs {
			get {
				try {
					// Same pattern as the certificate lists, over a Core.CrlList wrapped in
					// CRLList.
					Core.CrlList val = obj.GetKnownCrls();
					return (val == null) ? null : new CRLList(val, false, 0);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetKnownCrls((value == null) ? (Core.CrlList)null : (Core.CrlList)value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
	

		/// <summary>Additional OCSP responses for chain validation.</summary>
		[Browsable(false)]
		[Category("FTPClient")]
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					// Same pattern again, over a Core.OcspResponseList wrapped in
					// OCSPResponseList.
					Core.OcspResponseList val = obj.GetKnownOcsps();
					return (val == null) ? null : new OCSPResponseList(val, false, 0);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetKnownOcsps((value == null) ? (Core.OcspResponseList)null : (Core.OcspResponseList)value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
	

		/// <summary>The proxy server settings.</summary>
		[Browsable(true)]
		[Category("FTPClient")]
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ProxySettings Proxy {
			get {
				try {
					// Backed by the core's protocol-settings object; read-only at this level.
					Core.ProxyOptions val = obj.GetProtocolSettings();
					return (val == null) ? null : new ProxySettings(val);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		}
		/// <summary>Determines whether the current value of the Proxy property should be persisted.</summary> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		/// <summary>Manages network connection settings.</summary>
		[Browsable(true)]
		[Category("FTPClient")]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			get {
				try {
					// Each read wraps the core's socket settings store in a new SocketSettings
					// object.
					Core.SocketSettingsStore val = obj.GetSocketSettings();
					return (val == null) ? null : new SocketSettings(val);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		}
		/// <summary>Determines whether the current value of the SocketSettings property should be persisted.</summary> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		/// <summary>The TLS client certificate chain.</summary>
		[Browsable(false)]
		[Category("FTPClient")]
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TLSClientChain {
			get {
				try {
					// Backed by the core's client chain; read and written like the other
					// certificate lists.
					Core.CertificateList2 val = obj.GetClientChain();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetClientChain((value == null) ? (Core.CertificateList2)null : (Core.CertificateList2)value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
	

		/// <summary>The TLS server's certificate chain.</summary>
		[Browsable(false)]
		[Category("FTPClient")]
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain {
			get {
				try {
					// Getter only; the chain comes from the core's received certificates, and the
					// wrapper is built with true as its second argument where the other lists pass
					// false.
					Core.CertificateList2 val = obj.GetReceivedCertificates();
					return (val == null) ? null : new CertificateList(val, true, 0);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
	

		/// <summary>Manages TLS layer settings.</summary>
		[Browsable(true)]
		[Category("FTPClient")]
		[Description("Manages TLS layer settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings {
			get {
				try {
					// Backed by the core's session settings; read-only here, with no
					// ShouldSerialize persistence.
					Core.TlsSettingsData val = obj.GetSessionSettings();
					return (val == null) ? null : new TLSSettings(val);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		}
		/// <summary>Determines whether the current value of the TLSSettings property should be persisted.</summary> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		/// <summary>A list of trusted certificates for chain validation.</summary>
		[Browsable(false)]
		[Category("FTPClient")]
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates {
			get {
				try {
					// Same list pattern as KnownCertificates, over the core's trusted
					// certificates.
					Core.CertificateList2 val = obj.GetTrustedCertificates();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch(Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetTrustedCertificates((value == null) ? (Core.CertificateList2)null : (Core.CertificateList2)value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
	

		/// <summary>Parameters for the ACCT command.</summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTPClient")]
		[Description("Parameters for the ACCT command.")]
		public string AccountInfo {
			get {
				try {
					// Forwarded to the core's AccountInfo, which the constructor sets to an empty
					// string.
					return obj.GetAccountInfo();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetAccountInfo(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Enables or disables automatic adjustment of passive-mode addresses.</summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("FTPClient")]
		[Description("Enables or disables automatic adjustment of passive-mode addresses.")]
		public bool AdjustPasvAddress {
			get {
				try {
					// Stored only in the core; the constructor sets it to true to match the
					// DefaultValue attribute.
					return obj.GetAdjustPasvAddress();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetAdjustPasvAddress(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Defines the approach that should be used to resolve various conflicts during batch processing.</summary>
		[Browsable(true)]
		[DefaultValue(FTPClientConflictResolutionModes.cftmOverwrite)]
		[Category("FTPClient")]
		[Description("Defines the approach that should be used to resolve various conflicts during batch processing.")]
		public FTPClientConflictResolutionModes ConflictResolutionMode {
			get {
				try {
					// The enum is cast to and from the core's int FileTransferMode, so an int the
					// enum does not name comes back as an unnamed enum value rather than an error.
					return (FTPClientConflictResolutionModes) obj.GetFileTransferMode();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetFileTransferMode((int)value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Indicates whether the component is connected to the server.</summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("FTPClient")]
		[Description("Indicates whether the component is connected to the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool Connected {
			get {
				try {
					// Reflects the core's Active flag at the moment of the call; nothing is cached
					// in this class.
					return obj.GetActive();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Contains the control channel log of the FTP session.</summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTPClient")]
		[Description("Contains the control channel log of the FTP session.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string ControlChannelLog {
			get {
				try {
					// The log text is read from the core on every access; this wrapper keeps no
					// copy.
					return obj.GetControlChannelLog();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Enables or disables data channel encryption.</summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("FTPClient")]
		[Description("Enables or disables data channel encryption.")]
		public bool EncryptDataChannel {
			get {
				try {
					// Stored in the core, where the constructor sets it to true.
					return obj.GetEncryptDataChannel();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetEncryptDataChannel(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Reserved.</summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("FTPClient")]
		[Description("Reserved.")]
		public bool FIPSMode {
			get {
				try {
					// Stored in the core's Dirty setting; the constructor starts it at false.
					return obj.GetDirty();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetDirty(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Switches on data compression.</summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("FTPClient")]
		[Description("Switches on data compression.")]
		public bool ModeZ {
			get {
				try {
					// Stored in the core; the constructor sets it to true to match the
					// DefaultValue attribute.
					return obj.GetModeZ();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetModeZ(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Enables or disables passive transfer mode.</summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("FTPClient")]
		[Description("Enables or disables passive transfer mode.")]
		public bool PassiveMode {
			get {
				try {
					// Stored in the core; the constructor sets it to true to match the
					// DefaultValue attribute.
					return obj.GetPassiveMode();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetPassiveMode(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>The connecting user's authentication password.</summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTPClient")]
		[Description("The connecting user's authentication password.")]
		public string Password {
			get {
				try {
					// Handed to the core as given; the getter returns the core's stored value.
					return obj.GetPassword();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>The offset to restart the file transfer from.</summary>
		[Browsable(true)]
		[DefaultValue(-1L)]
		[Category("FTPClient")]
		[Description("The offset to restart the file transfer from.")]
		public long RestartAt {
			get {
				try {
					// -1 is the constructor default; the long passes through without range checks
					// in this wrapper.
					return obj.GetRestartOffset();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetRestartOffset(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>Sets the file transfer mode.</summary>
		[Browsable(true)]
		[DefaultValue(FTPClientTransferTypes.cttBinary)]
		[Category("FTPClient")]
		[Description("Sets the file transfer mode.")]
		public FTPClientTransferTypes TransferType {
			get {
				try {
					// Cast between FTPClientTransferTypes and the core's int in both directions,
					// with no validation here.
					return (FTPClientTransferTypes) obj.GetTransferType();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetTransferType((int)value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	

		/// <summary>The connecting user's username (login name).</summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTPClient")]
		[Description("The connecting user's username (login name).")]
		public string Username {
			get {
				try {
					// Handed to the core as given; the constructor starts it as an empty string.
					return obj.GetUsername();
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
			set {
				try {
					obj.SetUsername(value);
				}
				catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxFTPClientException(e);
				}
			}
		} 
	 

		#endregion //Properties


		#region Subscriptions

		/// <summary>
		/// Core callback for SupercoreIntercept. Like every Fire* method, it is hidden from
		/// IntelliSense by EditorBrowsable but still public.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// When no handler is attached nothing is built, so the core's own values stand
			// unchanged.
			if (OnSupercoreIntercept != null)
			{
				FTPClientSupercoreInterceptEventArgs e = new FTPClientSupercoreInterceptEventArgs();
 				// obj.GetName() is read fresh for each event and placed in Charset.
 				e.Charset = obj.GetName();
				e._opId = (int)(opId);
				e._id = (string)(id);
				e._obj = (object)(sbbObj);
				
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					// A handler exception is wrapped with code -1 and a message naming the event;
					// OnError hears about it first, then obj.SetError hands it to the core.
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						// OnError is invoked directly here, not through FireError, so err.Charset
						// stays unset.
						OnError(this, err);
					}
					// SetError runs whether or not an OnError handler exists.
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback for each line received on the control channel; it passes the text to
		/// OnControlReceive and returns nothing to the core.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireControlReceive(string textLine) {
			if (OnControlReceive != null)
			{
				FTPClientControlReceiveEventArgs e = new FTPClientControlReceiveEventArgs();
 				e.Charset = obj.GetName();
				// The line is stored as given, with no trimming or decoding in this wrapper.
				e._TextLine = (string)(textLine);
				
				try {
					OnControlReceive(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ControlReceive event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					// A failing ControlReceive handler is reported to the core through SetError,
					// like every other handler failure in this region.
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback for outgoing control-channel text; handlers only observe it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireControlSend(string textLine) {
			if (OnControlSend != null)
			{
				FTPClientControlSendEventArgs e = new FTPClientControlSendEventArgs();
 				e.Charset = obj.GetName();
				e._TextLine = (string)(textLine);
				
				try {
					OnControlSend(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ControlSend event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					// The core learns of a handler failure through SetError; the text already sent
					// is not affected by anything in this method.
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback for errors; it raises OnError with the core's own code and description.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null)
			{
				FTPClientErrorEventArgs e = new FTPClientErrorEventArgs();
 				e.Charset = obj.GetName();
				e._ErrorCode = (int)(errorCode);
				e._Description = (string)(description);
				
				try {
					OnError(this, e);
				} catch (Exception ex) {
					// No OnError re-raise here: an exception from the Error handler goes only to
					// obj.SetError, which keeps OnError from being called from within itself.
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback for external signing; the handler's SignedData is the only value returned
		/// to the core.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null)
			{
				FTPClientExternalSignEventArgs e = new FTPClientExternalSignEventArgs();
 				e.Charset = obj.GetName();
				e._OperationId = (string)(operationId);
				e._HashAlgorithm = (string)(hashAlgorithm);
				e._Pars = (string)(pars);
				e._Data = (string)(data);
				// signedData is a one-element array used as a by-reference argument: index 0 is
				// read before the handler and rewritten after it.
				e._SignedData = (string)(signedData[0]);
				
				try {
					OnExternalSign(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				// The write-back follows the try/catch, so it happens even when the handler threw,
				// returning whatever SignedData held at that point.
				signedData[0] = (string)e._SignedData;
			}
		}
		

		/// <summary>
		/// Core callback asking for a new file name; both fileName[0] and force[0] may be changed
		/// by the handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileNameChangeNeeded(string[] fileName, bool[] force) {
			if (OnFileNameChangeNeeded != null)
			{
				FTPClientFileNameChangeNeededEventArgs e = new FTPClientFileNameChangeNeededEventArgs();
 				e.Charset = obj.GetName();
				// Index 0 of each array is the only slot read or written.
				e._FileName = (string)(fileName[0]);
				e._Force = (bool)(force[0]);
				
				try {
					OnFileNameChangeNeeded(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FileNameChangeNeeded event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				// Both values are written back even if the handler threw, so partial changes made
				// before the exception still reach the core.
				fileName[0] = (string)e._FileName;
				force[0] = (bool)e._Force;
			}
		}
		

		/// <summary>
		/// Core callback before each file operation; the handler can skip this file or cancel the
		/// whole run through the two bool arrays.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileOperation(int operation, string remotePath, string localPath, bool[] skip, bool[] cancel) {
			if (OnFileOperation != null)
			{
				FTPClientFileOperationEventArgs e = new FTPClientFileOperationEventArgs();
 				e.Charset = obj.GetName();
				e._Operation = (int)(operation);
				e._RemotePath = (string)(remotePath);
				e._LocalPath = (string)(localPath);
				// Both flags start from the core's values, so leaving them alone keeps the core's
				// defaults.
				e._Skip = (bool)(skip[0]);
				e._Cancel = (bool)(cancel[0]);
				
				try {
					OnFileOperation(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FileOperation event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				// Written back after the catch block, so a handler that threw after setting Skip
				// still has that choice honoured in skip[0].
				skip[0] = (bool)e._Skip;
				cancel[0] = (bool)e._Cancel;
			}
		}
		

		/// <summary>
		/// Core callback after each file operation; cancel[0] is the only value the handler can
		/// return.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileOperationResult(int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel) {
			if (OnFileOperationResult != null)
			{
				FTPClientFileOperationResultEventArgs e = new FTPClientFileOperationResultEventArgs();
 				e.Charset = obj.GetName();
				e._Operation = (int)(operation);
				e._RemotePath = (string)(remotePath);
				e._LocalPath = (string)(localPath);
				e._ErrorCode = (int)(errorCode);
				e._Comment = (string)(comment);
				e._Cancel = (bool)(cancel[0]);
				
				try {
					OnFileOperationResult(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FileOperationResult event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				// The Cancel value is returned even when the handler threw.
				cancel[0] = (bool)e._Cancel;
			}
		}
		

		/// <summary>
		/// Core callback for one directory listing entry; the handler receives the core's fileName
		/// string.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListEntry(string fileName) {
			if (OnListEntry != null)
			{
				FTPClientListEntryEventArgs e = new FTPClientListEntryEventArgs();
 				e.Charset = obj.GetName();
				e._FileName = (string)(fileName);
				
				try {
					OnListEntry(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ListEntry event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					// Handler failures are reported to the core through SetError.
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback for control-flow notifications; eventID and eventParam are forwarded as
		/// given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null)
			{
				FTPClientNotificationEventArgs e = new FTPClientNotificationEventArgs();
 				e.Charset = obj.GetName();
				e._EventID = (string)(eventID);
				e._EventParam = (string)(eventParam);
				
				try {
					OnNotification(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					// A failing Notification handler is reported to the core through SetError and,
					// when attached, OnError.
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback for transfer progress; setting Cancel in the handler is returned through
		/// cancel[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) {
			if (OnProgress != null)
			{
				FTPClientProgressEventArgs e = new FTPClientProgressEventArgs();
 				e.Charset = obj.GetName();
				// total and current pass through unchanged; no percentage is computed here.
				e._Total = (long)(total);
				e._Current = (long)(current);
				e._Cancel = (bool)(cancel[0]);
				
				try {
					OnProgress(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				// Cancel is copied back after the catch, so it reaches the core whether or not the
				// handler threw.
				cancel[0] = (bool)e._Cancel;
			}
		}
		

		/// <summary>
		/// Core callback for each transferred text line; nothing flows back to the core.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTextDataLine(string textLine) {
			if (OnTextDataLine != null)
			{
				FTPClientTextDataLineEventArgs e = new FTPClientTextDataLineEventArgs();
 				e.Charset = obj.GetName();
				e._TextLine = (string)(textLine);
				
				try {
					OnTextDataLine(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TextDataLine event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback when the peer requests a client certificate; host and CANames are
		/// forwarded and nothing is returned through this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null)
			{
				FTPClientTLSCertNeededEventArgs e = new FTPClientTLSCertNeededEventArgs();
 				e.Charset = obj.GetName();
				e._Host = (string)(host);
				e._CANames = (string)(CANames);
				
				try {
					OnTLSCertNeeded(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback for the server certificate check; the handler's Accept value becomes
		/// accept[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null)
			{
				FTPClientTLSCertValidateEventArgs e = new FTPClientTLSCertValidateEventArgs();
 				e.Charset = obj.GetName();
				e._ServerHost = (string)(serverHost);
				e._ServerIP = (string)(serverIP);
				// Starts from the core's accept[0], so with no handler attached the method returns
				// without touching the array and the core keeps its own value.
				e._Accept = (bool)(accept[0]);
				
				try {
					OnTLSCertValidate(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				// Written back after the catch, so a handler that threw after setting Accept still
				// returns that value.
				accept[0] = (bool)e._Accept;
			}
		}
		

		/// <summary>
		/// Core callback after a completed TLS handshake; abort[0] is the only value returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null)
			{
				FTPClientTLSEstablishedEventArgs e = new FTPClientTLSEstablishedEventArgs();
 				e.Charset = obj.GetName();
				e._Host = (string)(host);
				e._Version = (string)(version);
				e._Ciphersuite = (string)(ciphersuite);
				// The same array reference the core passed is exposed to the handler, and the cast
				// does not copy it.
				e._ConnectionId = (byte[])(connectionId);
				e._Abort = (bool)(abort[0]);
				
				try {
					OnTLSEstablished(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				// Abort goes back to the core even when the handler threw.
				abort[0] = (bool)e._Abort;
			}
		}
		

		/// <summary>
		/// Core callback before a TLS handshake; abort[0] carries the handler's decision back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null)
			{
				FTPClientTLSHandshakeEventArgs e = new FTPClientTLSHandshakeEventArgs();
 				e.Charset = obj.GetName();
				e._Host = (string)(host);
				e._Abort = (bool)(abort[0]);
				
				try {
					OnTLSHandshake(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				// Written back after the catch, matching the other two-way events.
				abort[0] = (bool)e._Abort;
			}
		}
		

		/// <summary>
		/// Core callback for the PSK exchange; host and hint are forwarded and nothing returns to
		/// the core.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint) {
			if (OnTLSPSK != null)
			{
				FTPClientTLSPSKEventArgs e = new FTPClientTLSPSKEventArgs();
 				e.Charset = obj.GetName();
				e._Host = (string)(host);
				e._Hint = (string)(hint);
				
				try {
					OnTLSPSK(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				
			}
		}
		

		/// <summary>
		/// Core callback for a graceful TLS closure; the handler only observes it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null)
			{
				FTPClientTLSShutdownEventArgs e = new FTPClientTLSShutdownEventArgs();
 				e.Charset = obj.GetName();
				e._Host = (string)(host);
				
				try {
					OnTLSShutdown(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 exc = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null)
					{
						FTPClientErrorEventArgs err = new FTPClientErrorEventArgs();
						err._ErrorCode = exc.GetErrorCode();
						err._Description = exc.GetDescription();
						OnError(this, err);
					}
					obj.SetError(exc);
				}
				
			}
		}
				#endregion //Subscriptions


		#region Methods
		
		/// <summary>Sends the ABOR command over the control channel.</summary>
		public void Abort()
		{
			// Lazy license check: CheckLicense runs with the stored rtk only while rtk_pass is
			// false, then the flag latches true so later calls skip it.
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// Runs on the caller's thread; a core failure becomes
				// SecureBlackboxFTPClientException with the core exception passed in.
				obj.Abort();
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Sends the ABOR command over the control channel.</summary>
		public Task AbortAsync() {
// The license check runs on the caller's thread before any task exists.
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
// Only one async call may be pending per component; a second call while one runs throws
// InvalidOperationException naming the first. The synchronous methods do not consult this guard.
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
// Set on the caller's thread before the task is scheduled, so the guard is already active when
// this method returns.
asyncMethodName = "AbortAsync";
// Core failures are caught and reported through AbortCompleted, and the returned Task still
// completes normally; with no AbortCompleted handler attached they fault the Task.
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		obj.Abort();
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		// Throwing inside the catch still runs the finally block, so the name is cleared even when
		// the task faults.
		if (AbortCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		// Cleared before AbortCompleted runs, so the handler may start another async call.
		asyncMethodName = "";
		if (AbortCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			AbortCompleted(this, e);
		}
	}
};
// StartNew queues the delegate on the current task scheduler, which is the thread pool unless the
// caller is already running under a custom scheduler.
return Task.Factory.StartNew(action);
		}
		/// <summary>Sends the ACCT command over the control channel.</summary>
		public void Acct(string acctInfo)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// acctInfo goes to the core as given; the AccountInfo property is not consulted by
				// this wrapper.
				obj.Acct(acctInfo);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Sends the ACCT command over the control channel.</summary>
		public Task AcctAsync(string acctInfo) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
// Same single-flight guard as AbortAsync; the message names whichever async call is still pending.
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "AcctAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// acctInfo is captured by the lambda and read when the task runs.
		obj.Acct(acctInfo);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (AcctCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (AcctCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			// Raised once per call, carrying the error details only when the core call failed.
			AcctCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Uploads the data from an array of bytes in memory to the remote file.</summary>
		public void AppendBytes(byte[] bytes, string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// Both arguments are passed to the core unchanged; an empty or null array is not
				// checked here.
				obj.AppendBytes(bytes, remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Uploads the data from an array of bytes in memory to the remote file.</summary>
		public Task AppendBytesAsync(byte[] bytes, string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
// Refused while another async call is pending, including one of a different kind such as a
// download.
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "AppendBytesAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// The byte array is captured by reference, so changes the caller makes before the task
		// runs can reach the core.
		obj.AppendBytes(bytes, remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (AppendBytesCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (AppendBytesCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			AppendBytesCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Uploads the local file to the end of the remote file.</summary>
		public void AppendFile(string localFile, string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// Paths go to the core as given; this wrapper neither resolves nor checks them.
				obj.AppendFile(localFile, remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Uploads the local file to the end of the remote file.</summary>
		public Task AppendFileAsync(string localFile, string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "AppendFileAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// localFile and remoteFile are captured as the strings passed in.
		obj.AppendFile(localFile, remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (AppendFileCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (AppendFileCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			AppendFileCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Uploads data from the exposed byte stream to the remote server.</summary>
		public void AppendStream(System.IO.Stream localStream, string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// This method itself does not open, rewind or close localStream.
				obj.AppendStream(localStream, remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Uploads data from the exposed byte stream to the remote server.</summary>
		public Task AppendStreamAsync(System.IO.Stream localStream, string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "AppendStreamAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// localStream is captured by the lambda, so the caller has to keep it open until the task
		// finishes.
		obj.AppendStream(localStream, remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (AppendStreamCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (AppendStreamCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			AppendStreamCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Changes the current server directory and issues the CWD command.</summary>
		public void ChangeDir(string remoteDir)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// remoteDir is passed to the core unchanged; failures surface as
				// SecureBlackboxFTPClientException.
				obj.ChangeDir(remoteDir);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Changes the current server directory and issues the CWD command.</summary>
		public Task ChangeDirAsync(string remoteDir) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "ChangeDirAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// Runs on the task's thread, so a change of directory is visible to later calls only after
		// the task completes.
		obj.ChangeDir(remoteDir);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (ChangeDirCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (ChangeDirCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			ChangeDirCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Cleans the pending data on the command channel.</summary>
		public void ClearCommandChannel(bool gracefulSSLClosure)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// gracefulSSLClosure is forwarded as given; its effect is decided in the core.
				obj.ClearCommandChannel(gracefulSSLClosure);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Cleans the pending data on the command channel.</summary>
		public Task ClearCommandChannelAsync(bool gracefulSSLClosure) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "ClearCommandChannelAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// The flag is captured at call time and read when the task runs.
		obj.ClearCommandChannel(gracefulSSLClosure);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (ClearCommandChannelCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (ClearCommandChannelCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			ClearCommandChannelCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Sets or retrieves a configuration setting.</summary>
		public string Config(string configurationString)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			// The exact, case-sensitive string "NodeID" is answered locally from
			// NodeInfo.NodeIdentityProvider and never reaches the core; any other string goes to
			// obj.HandleConfig, whose string result is returned.
			if (configurationString == "NodeID") return NodeInfo.NodeIdentityProvider.GetNodeId();
			try
			{
				return obj.HandleConfig(configurationString);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Connects to an FTP server and logs in.</summary>
		public void Connect(string address, int port)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// A blocking connect on the caller's thread; the core reports progress through the
				// TLS and control-channel Fire* callbacks.
				obj.Connect(address, port);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Connects to an FTP server and logs in.</summary>
		public Task ConnectAsync(string address, int port) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
// While ConnectAsync is pending, every other *Async call throws InvalidOperationException until
// the task's finally block runs.
asyncMethodName = "ConnectAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// address and port are captured when ConnectAsync is called, so later changes to the
		// caller's variables do not affect this task.
		obj.Connect(address, port);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (ConnectCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (ConnectCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			// A ConnectCompleted handler turns a failed connect into a completed Task; ErrorCode
			// and Description on the args tell failure from success.
			ConnectCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Issues the RMD command and removes a directory on the remote server.</summary>
		public void DeleteDir(string remoteDir)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// remoteDir is passed to the core unchanged.
				obj.DeleteDir(remoteDir);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Issues the RMD command and removes a directory on the remote server.</summary>
		public Task DeleteDirAsync(string remoteDir) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "DeleteDirAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// Same pattern as MakeDirAsync: a void task, with any core error routed to
		// DeleteDirCompleted when attached.
		obj.DeleteDir(remoteDir);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (DeleteDirCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (DeleteDirCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			DeleteDirCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Deletes a file on the remote file system.</summary>
		public void DeleteFile(string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// remoteFile is passed to the core unchanged.
				obj.DeleteFile(remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Deletes a file on the remote file system.</summary>
		public Task DeleteFileAsync(string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "DeleteFileAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// A failure here faults the task only when DeleteFileCompleted has no handler.
		obj.DeleteFile(remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (DeleteFileCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (DeleteFileCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			DeleteFileCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Attempts to change the current directory to a given value.</summary>
		public bool DirExists(string remoteDir)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// The boolean comes straight from the core; a core failure raises an exception
				// rather than returning false.
				return obj.DirExists(remoteDir);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Attempts to change the current directory to a given value.</summary>
		public Task<bool> DirExistsAsync(string remoteDir) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "DirExistsAsync";
// With a handler attached, the Task result on failure is the default false, which looks the same
// as "does not exist". DirExistsCompleted's ErrorCode and Description are the only way to tell
// them apart. With no handler the Task faults.
Func<bool> func = () => {
	Core.SecureBlackboxException2 ex = null;
	// Starts at false so a failure with a handler attached leaves the result at its default.
	bool __retval = false;
	try {
		__retval = obj.DirExists(remoteDir);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (DirExistsCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (DirExistsCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			DirExistsCompleted(this, e);
		}
	}
	// Returned after finally has run, so the value is whatever __retval held when the core
	// returned or failed.
	return __retval;
};
return Task.Factory.StartNew(func);
		}
		/// <summary>Terminates the connection with the server.</summary>
		public void Disconnect()
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// Failures of the core disconnect become SecureBlackboxFTPClientException.
				obj.Disconnect();
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Terminates the connection with the server.</summary>
		public Task DisconnectAsync() {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "DisconnectAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// Clears asyncMethodName in finally like the other wrappers, so a new async call can
		// follow even when disconnect fails.
		obj.Disconnect();
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (DisconnectCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (DisconnectCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			DisconnectCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Performs a custom subcomponent action.</summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// No async counterpart; actionID and actionParams go straight to the core and its
				// string result is returned.
				return obj.DoAction(actionID, actionParams);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Downloads a file and returns its contents as an array of bytes.</summary>
		public byte[] DownloadBytes(string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// The returned array comes from the core as is.
				return obj.DownloadBytes(remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Downloads a file and returns its contents as an array of bytes.</summary>
		public Task<byte[]> DownloadBytesAsync(string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "DownloadBytesAsync";
// On failure the Task result is null rather than an exception when DownloadBytesCompleted is
// attached; check it for the error. With no handler the Task faults.
Func<byte[]> func = () => {
	Core.SecureBlackboxException2 ex = null;
	// null is the starting value, which is what the Task yields when the core call fails and a
	// handler is attached.
	byte[] __retval = null;
	try {
		__retval = obj.DownloadBytes(remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (DownloadBytesCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (DownloadBytesCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			DownloadBytesCompleted(this, e);
		}
	}
	// Returned only when no exception escaped; a rethrow in the catch faults the task before this
	// line.
	return __retval;
};
return Task.Factory.StartNew(func);
		}
		/// <summary>Downloads a remote file to the local filesystem.</summary>
		public void DownloadFile(string remoteFile, string localFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// remoteFile and localFile are handed to the core without checks.
				obj.DownloadFile(remoteFile, localFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Downloads a remote file to the local filesystem.</summary>
		public Task DownloadFileAsync(string remoteFile, string localFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "DownloadFileAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// The parameters are captured for the task; the local file is handled entirely by the
		// core.
		obj.DownloadFile(remoteFile, localFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (DownloadFileCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (DownloadFileCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			DownloadFileCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Downloads a file or a group of files from the remote server.</summary>
		public void DownloadFiles(string remotePath, string localDir, bool recursive, int errorHandling)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// recursive and errorHandling pass through unchanged; the int errorHandling is not
				// validated here.
				obj.DownloadFiles(remotePath, localDir, recursive, errorHandling);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Downloads a file or a group of files from the remote server.</summary>
		public Task DownloadFilesAsync(string remotePath, string localDir, bool recursive, int errorHandling) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "DownloadFilesAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// Per-file progress still arrives through the Fire* callbacks while this task runs, on
		// whatever thread the core uses.
		obj.DownloadFiles(remotePath, localDir, recursive, errorHandling);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (DownloadFilesCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (DownloadFilesCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			DownloadFilesCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Downloads a remote file and writes the contents to the provided stream.</summary>
		public void DownloadStream(string remoteFile, System.IO.Stream localStream)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// localStream receives the data; this method does not rewind, flush or close it.
				obj.DownloadStream(remoteFile, localStream);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Downloads a remote file and writes the contents to the provided stream.</summary>
		public Task DownloadStreamAsync(string remoteFile, System.IO.Stream localStream) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "DownloadStreamAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// The stream is captured by the lambda and must remain writable until the task completes.
		obj.DownloadStream(remoteFile, localStream);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (DownloadStreamCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (DownloadStreamCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			DownloadStreamCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Determines whether a remote file exists.</summary>
		public bool FileExists(string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// The boolean comes straight from the core; a core failure raises an exception
				// rather than returning false.
				return obj.FileExists(remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Determines whether a remote file exists.</summary>
		public Task<bool> FileExistsAsync(string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "FileExistsAsync";
// On failure the Task result is the default false and FileExistsCompleted carries the error;
// with no handler attached the Task faults.
Func<bool> func = () => {
	Core.SecureBlackboxException2 ex = null;
	bool __retval = false;
	try {
		// __retval keeps its default false when the core call throws.
		__retval = obj.FileExists(remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (FileExistsCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (FileExistsCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			FileExistsCompleted(this, e);
		}
	}
	// Returned after the finally block, once FileExistsCompleted has run.
	return __retval;
};
return Task.Factory.StartNew(func);
		}
		/// <summary>Retrieves the current server directory (accessed with PWD).</summary>
		public string GetCurrentDir()
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// The directory string comes from the core unchanged.
				return obj.GetCurrentDir();
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Retrieves the current server directory (accessed with PWD).</summary>
		public Task<string> GetCurrentDirAsync() {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "GetCurrentDirAsync";
// On failure the Task result is null and the error is reported through GetCurrentDirCompleted;
// with no handler attached the Task faults.
Func<string> func = () => {
	Core.SecureBlackboxException2 ex = null;
	string __retval = null;
	try {
		__retval = obj.GetCurrentDir();
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (GetCurrentDirCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (GetCurrentDirCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			GetCurrentDirCompleted(this, e);
		}
	}
	// null here means the core call failed with a handler attached.
	return __retval;
};
return Task.Factory.StartNew(func);
		}
		/// <summary>Retrieves the size of a remote file.</summary>
		public long GetFileSize(string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// The long comes from the core unchanged; failures raise an exception instead of a
				// sentinel.
				return obj.GetFileSize(remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Retrieves the size of a remote file.</summary>
		public Task<long> GetFileSizeAsync(string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "GetFileSizeAsync";
// On failure the Task result is 0, which cannot be told apart from an empty file without
// GetFileSizeCompleted; with no handler attached the Task faults.
Func<long> func = () => {
	Core.SecureBlackboxException2 ex = null;
	long __retval = 0;
	try {
		__retval = obj.GetFileSize(remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (GetFileSizeCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (GetFileSizeCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			GetFileSizeCompleted(this, e);
		}
	}
	// 0 is returned both for a real zero size and for a failure with a handler attached.
	return __retval;
};
return Task.Factory.StartNew(func);
		}
		/// <summary>Lists the entries in the current remote directory.</summary>
		public string ListDir(bool includeFiles, bool includeDirectories)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// Both flags are forwarded unchanged and the core's string result is returned as
				// is.
				return obj.ListDir(includeFiles, includeDirectories);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Lists the entries in the current remote directory.</summary>
		public Task<string> ListDirAsync(bool includeFiles, bool includeDirectories) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "ListDirAsync";
// On failure the Task result is null and the error is reported through ListDirCompleted;
// with no handler attached the Task faults.
Func<string> func = () => {
	Core.SecureBlackboxException2 ex = null;
	string __retval = null;
	try {
		__retval = obj.ListDir(includeFiles, includeDirectories);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (ListDirCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (ListDirCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			ListDirCompleted(this, e);
		}
	}
	// Returned after ListDirCompleted has been raised, so the handler runs before the awaiting
	// code sees the result.
	return __retval;
};
return Task.Factory.StartNew(func);
		}
		/// <summary>Issues the MKD command and creates a new remote directory.</summary>
		public void MakeDir(string remoteDir)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// remoteDir is passed to the core unchanged.
				obj.MakeDir(remoteDir);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Issues the MKD command and creates a new remote directory.</summary>
		public Task MakeDirAsync(string remoteDir) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "MakeDirAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// A void task; any core error goes to MakeDirCompleted when attached, otherwise it faults
		// the task.
		obj.MakeDir(remoteDir);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (MakeDirCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (MakeDirCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			MakeDirCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Issues a NOOP command.</summary>
		public void Noop()
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// No arguments; the core performs the call and any failure becomes
				// SecureBlackboxFTPClientException.
				obj.Noop();
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Issues a NOOP command.</summary>
		public Task NoopAsync() {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "NoopAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// Core errors here follow the same route as the other void wrappers.
		obj.Noop();
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (NoopCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (NoopCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			NoopCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Renames a file on the remote server.</summary>
		public void Rename(string sourceFile, string destFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// sourceFile and destFile go to the core in that order.
				obj.Rename(sourceFile, destFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Renames a file on the remote server.</summary>
		public Task RenameAsync(string sourceFile, string destFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "RenameAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// Both names are captured when RenameAsync is called.
		obj.Rename(sourceFile, destFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (RenameCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (RenameCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			RenameCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Resets the connection.</summary>
		public void Reset()
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// Reset has no async form and does not consult asyncMethodName, so it can be
				// called while an async call is pending.
				obj.Reset();
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>
		/// Returns the int the core's SendCommand yields for the raw command text.
		/// </summary>
		public int SendCommand(string command)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.SendCommand(command);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Sends an arbitrary command to the server, returning the numeric response code.</summary>
		public Task<int> SendCommandAsync(string command) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "SendCommandAsync";
// On failure the Task result is 0, not a server reply code, and the error is reported through
// SendCommandCompleted; with no handler attached the Task faults.
Func<int> func = () => {
	Core.SecureBlackboxException2 ex = null;
	int __retval = 0;
	try {
		// command is forwarded verbatim; no trimming or line ending is added in this wrapper.
		__retval = obj.SendCommand(command);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (SendCommandCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (SendCommandCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			SendCommandCompleted(this, e);
		}
	}
	// Returned after SendCommandCompleted has run.
	return __retval;
};
return Task.Factory.StartNew(func);
		}
		/// <summary>Uploads the data from an array of bytes in memory to the remote server.</summary>
		public void UploadBytes(byte[] bytes, string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// Both arguments pass to the core unchanged.
				obj.UploadBytes(bytes, remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Uploads the data from an array of bytes in memory to the remote server.</summary>
		public Task UploadBytesAsync(byte[] bytes, string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "UploadBytesAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// The byte array is captured by reference for the task.
		obj.UploadBytes(bytes, remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (UploadBytesCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (UploadBytesCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			UploadBytesCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Uploads a file to the remote server.</summary>
		public void UploadFile(string localFile, string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// localFile and remoteFile are handed to the core unchanged.
				obj.UploadFile(localFile, remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Uploads a file to the remote server.</summary>
		public Task UploadFileAsync(string localFile, string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "UploadFileAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// Core errors go to UploadFileCompleted when attached, otherwise they fault the task.
		obj.UploadFile(localFile, remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (UploadFileCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (UploadFileCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			UploadFileCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Uploads a file or a group of files to the remote server.</summary>
		public void UploadFiles(string localPath, string remoteDir, bool recursive, int errorHandling)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// recursive and errorHandling are forwarded unchanged, as in DownloadFiles.
				obj.UploadFiles(localPath, remoteDir, recursive, errorHandling);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Uploads a file or a group of files to the remote server.</summary>
		public Task UploadFilesAsync(string localPath, string remoteDir, bool recursive, int errorHandling) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "UploadFilesAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// Per-file events still arrive through FireFileOperation and FireFileOperationResult while
		// this task runs.
		obj.UploadFiles(localPath, remoteDir, recursive, errorHandling);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (UploadFilesCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (UploadFilesCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			UploadFilesCompleted(this, e);
		}
	}
};
return Task.Factory.StartNew(action);
		}
		/// <summary>Uploads data from the exposed byte stream to the remote server.</summary>
		public void UploadStream(System.IO.Stream localStream, string remoteFile)
		{
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
				rtk_pass = true;
			}
			try
			{
				// This method does not rewind, close or dispose localStream.
				obj.UploadStream(localStream, remoteFile);
			}
			catch (Core.SecureBlackboxException2 e)
			{
				throw new SecureBlackboxFTPClientException(e);
			}
		}

		/// <summary>Uploads data from the exposed byte stream to the remote server.</summary>
		public Task UploadStreamAsync(System.IO.Stream localStream, string remoteFile) {
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckLicense(701, typeof(FTPClient), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName)) {
	throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
}
asyncMethodName = "UploadStreamAsync";
Action action = () => {
	Core.SecureBlackboxException2 ex = null;
	try {
		// localStream is captured and read when the task runs, so it must stay open until
		// completion.
		obj.UploadStream(localStream, remoteFile);
	} catch (Core.SecureBlackboxException2 e) {
		ex = e;
		if (UploadStreamCompleted == null) throw new SecureBlackboxFTPClientException(e);
	} finally {
		asyncMethodName = "";
		if (UploadStreamCompleted != null) {
			FTPClientAsyncCompletedEventArgs e = new FTPClientAsyncCompletedEventArgs();
			if (ex != null) {
				e._ErrorCode = ex.GetErrorCode();
				e._Description = ex.GetDescription();
			}
			UploadStreamCompleted(this, e);
		}
	}
};
// The returned Task completes after UploadStreamCompleted has been raised, or faults when no
// handler is attached and the core call failed.
return Task.Factory.StartNew(action);
		}

		#endregion //Methods

		#region Event Delegates

	
		/// <summary>Allows to work with underlying SBB component.</summary>
		public delegate void OnSupercoreInterceptHandler(object sender, FTPClientSupercoreInterceptEventArgs e);

		/// <summary>Fires when data is received via the control channel.</summary>
		public delegate void OnControlReceiveHandler(object sender, FTPClientControlReceiveEventArgs e);

		/// <summary>Fires when data is about to be set via the control channel.</summary>
		public delegate void OnControlSendHandler(object sender, FTPClientControlSendEventArgs e);

		/// <summary>Information about errors during data delivery.</summary>
		public delegate void OnErrorHandler(object sender, FTPClientErrorEventArgs e);

		/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		public delegate void OnExternalSignHandler(object sender, FTPClientExternalSignEventArgs e);

		/// <summary>Asks the application for a new file name.</summary>
		public delegate void OnFileNameChangeNeededHandler(object sender, FTPClientFileNameChangeNeededEventArgs e);

		/// <summary>Marks the start of a file transfer.</summary>
		public delegate void OnFileOperationHandler(object sender, FTPClientFileOperationEventArgs e);

		/// <summary>Reports the result of a file transfer operation.</summary>
		public delegate void OnFileOperationResultHandler(object sender, FTPClientFileOperationResultEventArgs e);

		/// <summary>Reports a single entry from the requested directory listing.</summary>
		public delegate void OnListEntryHandler(object sender, FTPClientListEntryEventArgs e);

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		public delegate void OnNotificationHandler(object sender, FTPClientNotificationEventArgs e);

		/// <summary>Reports the data transfer progress.</summary>
		public delegate void OnProgressHandler(object sender, FTPClientProgressEventArgs e);

		/// <summary>Reports next transferred data line.</summary>
		public delegate void OnTextDataLineHandler(object sender, FTPClientTextDataLineEventArgs e);

		/// <summary>Fires when a remote TLS party requests a client certificate.</summary>
		public delegate void OnTLSCertNeededHandler(object sender, FTPClientTLSCertNeededEventArgs e);

		/// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		public delegate void OnTLSCertValidateHandler(object sender, FTPClientTLSCertValidateEventArgs e);

		/// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
		public delegate void OnTLSEstablishedHandler(object sender, FTPClientTLSEstablishedEventArgs e);

		/// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
		public delegate void OnTLSHandshakeHandler(object sender, FTPClientTLSHandshakeEventArgs e);

		/// <summary>Notifies the application about the PSK key exchange.</summary>
		public delegate void OnTLSPSKHandler(object sender, FTPClientTLSPSKEventArgs e);

		/// <summary>Reports the graceful closure of a TLS connection.</summary>
		public delegate void OnTLSShutdownHandler(object sender, FTPClientTLSShutdownEventArgs e);

		/// <summary>
		/// All 28 *Completed delegates share FTPClientAsyncCompletedEventArgs; the separate
		/// delegate types only give each event its own named handler type.
		/// </summary>
		public delegate void OnAbortCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnAcctCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnAppendBytesCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnAppendFileCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnAppendStreamCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnChangeDirCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnClearCommandChannelCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnConnectCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnDeleteDirCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnDeleteFileCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnDirExistsCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnDisconnectCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnDownloadBytesCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnDownloadFileCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnDownloadFilesCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnDownloadStreamCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnFileExistsCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnGetCurrentDirCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnGetFileSizeCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnListDirCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnMakeDirCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnNoopCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnRenameCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnSendCommandCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnUploadBytesCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnUploadFileCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnUploadFilesCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);
		public delegate void OnUploadStreamCompletedHandler(object sender, FTPClientAsyncCompletedEventArgs e);


		#endregion
		// Event Delegates
	}
}
