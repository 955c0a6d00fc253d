using System;
using System.IO;
using System.ComponentModel;
using FtpClient;

namespace nsoftware.GardeLia {
	/// <summary>
	///   The Pop component is used to receive messages using POP3.
	/// </summary>
	/// <remarks>
	///   The Pop component provides a simple API to communicate with a POP3 email (mail) server.
	///   
	///   To access a particular mailbox User, Password, and MailServer are set to the correct values.
	///   Then a mailbox message is selected using MessageNumber, and LocalFile is set to the full path 
	///   where the selected message is to be stored.
	///   
	///   The primary functions of this component are Connect, Retrieve, and Delete. <b>Connect</b>
	///   opens a connection to MailServer, <b>Retrieve</b> downloads the selected message from the
	///   mailbox, and <b>Delete</b> erases the selected message from the mailbox.
	///   
	///   Additionally several helpful options are available:
	///   
	///   RetrieveHeaders returns the message headers without retrieving the remainder of the message.
	///   ListMessageUIDs and ListMessageSizes will return the list of unique message IDs or the sizes
	///   of the messages in the mailbox. <b>Reset</b> resets the server session.
	/// </remarks>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(PopExtraValues))]
	public class Pop : System.ComponentModel.Component, IIPWorksComponent, IComponentControl {
		private Pop3Session2 controlImpl;
		private string rtk;
		private System.ComponentModel.License license;
		/// <summary>
		/// Any exception while probing is turned into null, which sends the constructor to the
		/// default validation path.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch (Exception) {
				return null;
			}
		}
		private static object GetHttpContextBase() {
			return null;
		}

		#region Constructors
		public Pop() : this(null, null) {
		}
		public Pop(string rtk) : this(null, rtk) {
		}
		public Pop(System.ComponentModel.IContainer container) : this(container, null) {
		}
		/// <summary>
		/// Becomes true only after a successful runtime key check.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// All other constructors chain here; container may be null, and rtk chooses between an
		/// explicit runtime key and the LicenseManager paths below.
		/// </summary>
		public Pop(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			// Session defaults are applied before any licence check; an EngineException2 during
			// setup is swallowed so construction still reaches the licence logic.
			try {
				// syncObj is created before the session because the session is given the same lock
				// object that InvokeEvent uses.
				syncObj = new object();
				controlImpl = new Pop3Session2(this, syncObj);
				controlImpl.SetProductCode("GardeLia");
				controlImpl.SetBuildNumber("8648");
				controlImpl.SetAuthMechanism(0);
				controlImpl.SetIncludeHeaders(false);
				controlImpl.SetLocalFile("");
				controlImpl.SetMailServer("");
				controlImpl.SetTopLines(0);
				// MessageNumber starts at 1, matching the first message in the mailbox; 0 is left
				// for MaxLines, where it means the whole message.
				controlImpl.SetCurrentMessage(1);
				controlImpl.SetPassword("");
				controlImpl.SetSSLProvider(0);
				controlImpl.SetSSLStartMode(0);
				// Timeout is in seconds.
				controlImpl.SetTimeout(60);
				controlImpl.SetUser("");
			} catch (EngineException2) {
			}
            
            // With an explicit key, validation is done only by RTKCheck and LicenseManager is not
            // consulted.
            if (rtk != null) {
			  this.rtk = rtk;
			  RTKCheck();
			} else if (GetHttpContext() != null
				   && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			  // LicenseManager.CurrentContext is process-wide, so it is swapped under a lock on
			  // the LicenseManager type and LockContext keeps others from replacing it while
			  // Validate runs.
			  lock(typeof(LicenseManager)) {
				LicenseContext currentContext = LicenseManager.CurrentContext;
				try {
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// A validation failure here is swallowed, so construction succeeds and
						// license stays null on this path.
						LicenseManager.Validate(typeof(Pop), this);
					} catch(Exception) {
					}
				} finally	{
					// Always restores the previous context in finally, even when Validate throws,
					// so other components still see the context they expect.
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = currentContext;
				}
			  }
			} else {
			  // On this default path a failed validation throws out of the constructor, and the
			  // returned licence is kept for disposal.
			  license = LicenseManager.Validate(typeof(Pop), this);
			}

		}
		#endregion

		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("GardeLia 2022 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.GardeLia.AboutPopTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// The setter ignores its value so the designer can show this read-only text as a
			// settable property.
			get { return "GardeLia 2022 [Build 8648]"; }
			set { }
		}

		#region Runtime License
		/// <summary>
		/// Shared by all instances because the LicenseManager context being locked is process-wide.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		[Category("POP")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
	    public string RuntimeLicense {
			// An explicit non-empty key wins; otherwise a key is derived from the development
			// licence and cached in rtk.
			get { 
				if (rtk != null && rtk.Length > 0) 
					return rtk; 
	            try {
					int __ret_val = 0;
					// __ret_val is required by the call signature and is not used here.
					rtk = LicenseHelper2.GetRuntimeLicense(24, typeof(Pop), ref __ret_val);
				} catch (Exception) {
					// Several things could go wrong resulting in an exception. In this case
					// the valiation will probably not be successful so return an empty string.
				}
				// Never returns null; an empty string means no key could be obtained.
				return (rtk == null ? "" : rtk);
			}
			// Null or empty values are ignored so a designer cannot clear an existing key by
			// accident; the value "-" is the only way to clear it.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// Runs after the assignment above, so "-" is first stored and then reset to null.
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// Validates the key at most once per instance; once rtk_pass is true, later calls cost
		/// nothing. If the check throws, rtk_pass stays false and the next public call checks
		/// again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper2.CheckRuntimeLicense(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
		}
	
		#endregion

		/// <summary>
		/// Releases the licence before the session; both steps are guarded, and license is set to
		/// null so a second Dispose does not dispose it twice.
		/// </summary>
		private void MyDispose() {
			if (license != null) {
				license.Dispose();
				license = null;
			}
			if (controlImpl != null)
				controlImpl.Dispose();
		}

		/// <summary>
		/// The finally makes sure base.Dispose runs even if releasing the session throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#region Events

		/// <summary>
		///   This event is fired to indicate changes in the connection state.
		/// </summary>
		/// <remarks>
		///   The ConnectionStatus event is fired when a connection status changes.
		/// </remarks>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		
		/// <summary>
		///   This event is fired when the message completes transferring.
		/// </summary>
		/// <remarks>
		///   The EndTransfer event is fired when a message is completely transferred.
		/// </remarks>
		[Description("This event is fired when the message completes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		
		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   The Error event is fired in case of exceptional conditions during
		///   data delivery. The <i>ErrorCode</i> and <i>Description</i>
		///   parameters respectively report the error code and a textual
		///   description of the error condition.
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		/// <summary>
		///   This event is fired for every message header being retrieved.
		/// </summary>
		/// <remarks>
		///   The Header event is fired for each header to be processed.
		/// </remarks>
		[Description("This event is fired for every message header being retrieved.")]
		public event OnHeaderHandler OnHeader;
		
		/// <summary>
		///   This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .
		/// </summary>
		/// <remarks>
		///   The MessageList event is fired whenever a list request is performed.
		/// </remarks>
		[Description("This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .")]
		public event OnMessageListHandler OnMessageList;
		
		/// <summary>
		///   Traces the commands sent to the mail server, and the respective replies.
		/// </summary>
		/// <remarks>
		///   The PITrail event is fired every time a command is sent to the mail server, and every time
		///   a reply is received from the mail server.
		///   
		///   <i>Direction</i> indicates whether the command is being sent or received.
		///   
		///   <i>Message</i> contains the text of the message that was sent, or the text of the
		///   response that was received from the server.
		/// </remarks>
		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		
		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		/// <remarks>
		///   The SSLServerAuthentication event is fired after the server has sent its certificate,
		///   and that certificate has been validated. At this time the server's credentials are made
		///   available to the client.
		///   
		///   CertEncoded is the server's certificate.
		///   
		///   CertSubject is the subject of the certificate presented by the server.
		///   
		///   CertIssuer contains the issuer of the certificate presented by the server.
		///   
		///   Status is a message describing the status of the certificate at the time of presentation.
		///   
		///   Accept indicates whether the certificate is accepted. Its value should be True only if you are
		///   sure that the credentials presented by the server are valid and trusted.
		/// </remarks>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		
		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		/// <remarks>
		///   The SSLStatus event is fired for status updates about an SSL/TLS connection while a secure connection is being established.
		/// </remarks>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		
		/// <summary>
		///   This event is fired when the message starts transferring.
		/// </summary>
		/// <remarks>
		///   The StartTransfer event is fired when a message transfer starts.
		/// </remarks>
		[Description("This event is fired when the message starts transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		
		/// <summary>
		///   This event is fired when the message is transferred from MailServer .
		/// </summary>
		/// <remarks>
		///   The Transfer event is fired periodically during a POP operation
		///   when a block of text is received.
		/// </remarks>
		[Description("This event is fired when the message is transferred from MailServer .")]
		public event OnTransferHandler OnTransfer;

		public delegate void OnConnectionStatusHandler(object sender, PopConnectionStatusEventArgs e);

		public delegate void OnEndTransferHandler(object sender, PopEndTransferEventArgs e);

		public delegate void OnErrorHandler(object sender, PopErrorEventArgs e);

		public delegate void OnHeaderHandler(object sender, PopHeaderEventArgs e);

		public delegate void OnMessageListHandler(object sender, PopMessageListEventArgs e);

		public delegate void OnPITrailHandler(object sender, PopPITrailEventArgs e);

		public delegate void OnSSLServerAuthenticationHandler(object sender, PopSSLServerAuthenticationEventArgs e);

		public delegate void OnSSLStatusHandler(object sender, PopSSLStatusEventArgs e);

		public delegate void OnStartTransferHandler(object sender, PopStartTransferEventArgs e);

		public delegate void OnTransferHandler(object sender, PopTransferEventArgs e);
		#endregion
		
		#region Event handler invocation methods 

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			// Nothing is built and no charset is read when no handler is attached.
			if (OnConnectionStatus != null)
			{
				PopConnectionStatusEventArgs e = new PopConnectionStatusEventArgs();
				// Charset goes on the args so handlers can turn the byte-backed values into
				// strings with the same encoding the session uses.
				e.Charset = controlImpl.GetCharset();
                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;
				try {
					// Marshals only when a context was supplied and the current thread is not
					// already running on it; otherwise the handler is called directly, which also
					// avoids waiting on a post to the very context that must run it.
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					} else OnConnectionStatus(this, e);
				} catch (Exception ex) {
					// A handler exception is wrapped with code -1 and stored on the session with
					// SetEventError instead of being rethrown here, so it does not unwind through
					// the session code that raised the event.
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
		{
			if (OnEndTransfer != null)
			{
				PopEndTransferEventArgs e = new PopEndTransferEventArgs();
				e.Charset = controlImpl.GetCharset();
                e._Direction = direction;
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, e);
					} else OnEndTransfer(this, e);
				} catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				PopErrorEventArgs e = new PopErrorEventArgs();
				e.Charset = controlImpl.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ex) {
					// Unlike the other Fire methods this one does not call ReportEventError, so a
					// throwing Error handler is not fed back into OnError again, which would
					// repeat the failure.
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					controlImpl.SetEventError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value)
		{
			if (OnHeader != null)
			{
				PopHeaderEventArgs e = new PopHeaderEventArgs();
				e.Charset = controlImpl.GetCharset();
                e._Field = field;
                e._Value = value;
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnHeader, e);
					} else OnHeader(this, e);
				} catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageList(int messageNumber, string messageUID, int messageSize)
		{
			if (OnMessageList != null)
			{
				PopMessageListEventArgs e = new PopMessageListEventArgs();
				e.Charset = controlImpl.GetCharset();
                e._MessageNumber = messageNumber;
                e._MessageUID = messageUID;
                e._MessageSize = messageSize;
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnMessageList, e);
					} else OnMessageList(this, e);
				} catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the MessageList event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message)
		{
			if (OnPITrail != null)
			{
				PopPITrailEventArgs e = new PopPITrailEventArgs();
				e.Charset = controlImpl.GetCharset();
                e._Direction = direction;
                e._Message = message;
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnPITrail, e);
					} else OnPITrail(this, e);
				} catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLServerAuthentication != null)
			{
				PopSSLServerAuthenticationEventArgs e = new PopSSLServerAuthenticationEventArgs();
				e.Charset = controlImpl.GetCharset();
                // The certificate bytes are handed over as given, so the handler sees the same
                // array the caller passed in.
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                // The caller passes Accept as a one-element array so it can act as an in/out
                // value; the array must hold at least one element.
                e._Accept = accept[0];
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
				// The handler may change Accept; writing it back into the one-element array is how
				// the decision reaches the caller, and it happens even if the handler threw,
				// keeping whatever value was set before the throw.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null)
			{
				PopSSLStatusEventArgs e = new PopSSLStatusEventArgs();
				e.Charset = controlImpl.GetCharset();
                e._Message = message;
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					} else OnSSLStatus(this, e);
				} catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
		{
			if (OnStartTransfer != null)
			{
				PopStartTransferEventArgs e = new PopStartTransferEventArgs();
				e.Charset = controlImpl.GetCharset();
                e._Direction = direction;
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, e);
					} else OnStartTransfer(this, e);
				} catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL)
		{
			if (OnTransfer != null)
			{
				PopTransferEventArgs e = new PopTransferEventArgs();
				e.Charset = controlImpl.GetCharset();
                e._Direction = direction;
                e._BytesTransferred = bytesTransferred;
                e._PercentDone = percentDone;
                // Text carries the raw received block as bytes; EOL tells the handler whether the
                // block ended a line.
                e._TextB = text;
                e._EOL = EOL;
				try {
					if (invoker != null
					    && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, e);
					} else OnTransfer(this, e);
				} catch (Exception ex) {
					EngineException2 ie = new EngineException2(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ie);
					controlImpl.SetEventError(ie);
				}
			}
		}
		#endregion

		/// <summary>
		/// Passes an exception raised inside another event handler to OnError, invoked directly on
		/// the current thread without InvokeThrough marshalling; it is skipped when no Error
		/// handler is attached.
		/// </summary>
		void ReportEventError(EngineException2 ex) {
			if (OnError != null) {
				PopErrorEventArgs e = new PopErrorEventArgs();
				e._ErrorCode = ex.GetCode();
				e._Description = ex.GetDescription();
				OnError(this, e);
			}
		}		
		#region Event marshalling

		private System.Threading.SynchronizationContext invoker;

		[DefaultValue((System.Threading.SynchronizationContext)null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough
		{
			// Null means handlers run on the thread that raised the event.
			get {return invoker;}
			set {invoker = value;}
		}

		/// <summary>
		/// Runs an event handler on the InvokeThrough context and waits for it to finish;
		/// precondition is that invoker is non-null, which every caller checks first.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// Post queues the handler on the target context and returns at once; this thread
				// then polls until the handler has run, so every Fire method still behaves as a
				// blocking call and can read back values the handler changed.
				invoker.Post(delegate {
					try {
						onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
					} catch (System.Reflection.TargetInvocationException tie) {
						handlerError = tie.InnerException != null ? tie.InnerException : tie;
					} catch (Exception ex) {
						handlerError = ex;
					} finally {
						// Set in finally so the polling loop below ends even when the handler
						// throws; that exception is kept and rethrown on the calling thread,
						// where the caller's catch block reports it.
						finished = true;
					}
				}, null);
				// Polls in steps of 10 while holding syncObj, so only one marshalled event is
				// outstanding per component at a time.
				while (!finished)
					ThreadWaiter2.DoEvents(syncObj, 10);
				if (handlerError != null)
					throw handlerError;
			}
		}

		#endregion
		#region SyncObject
		private object syncObj;
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot
		{
			// Read through ISyncRootProvider and written straight to the session; setting it
			// changes the lock the session uses, not the private syncObj field used by
			// InvokeEvent.
			get { return ((ISyncRootProvider)controlImpl).GetSyncRoot(); }
			set { controlImpl.SetSyncRoot(value); }
		}
		#endregion

		#region Properties
		
		/// <summary>
		///   This property includes the authentication mechanism to be used when connecting to the mail server.
		/// </summary>
		/// <remarks>
		///   <i>AuthMechanism</i> indicates which <i>AuthMechanism</i> to use when authenticating with the mailbox.
		/// </remarks>
		[DefaultValue(PopAuthMechanisms.amUserPassword)]
		[Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
		[Category("POP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PopAuthMechanisms AuthMechanism {
			get {
				try {
					// The session stores the mechanism as an int; casting back assumes it holds a
					// defined PopAuthMechanisms value.
					return (PopAuthMechanisms) controlImpl.GetAuthMechanism();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					// The enum's numeric value is what the session stores; 0 is what the
					// constructor sets as the default.
					controlImpl.SetAuthMechanism((int) value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   Used to send additional commands directly to the server.
		/// </summary>
		/// <remarks>
		///   This property is depricated. Use the SendCommand method instead.
		/// </remarks>
		[Obsolete("Please use the SendCommand method instead.")]
		[Description("Used to send additional commands directly to the server.")]
		[Category("POP")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Command {
			// Always returns an empty string; commands are only ever written through the setter.
			get {
				try {
					return "";
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetCommand(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This shows whether the component is connected.
		/// </summary>
		/// <remarks>
		///   This property indicates whether the component is connected. Set this property to
		///   True to establish a connection, and False to close a connection.
		/// </remarks>
		[DefaultValue(false)]
		[Description("This shows whether the component is connected.")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Connected {
			get {
				try {
					return controlImpl.IsConnected();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					// Setting true connects and false disconnects, so this setter can do network
					// work and throw.
					controlImpl.SetConnected(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[Description("A set of properties related to firewall access.")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try {
					FirewallSettings v = controlImpl.GetFirewall();
					// A null from the session stays null instead of becoming an empty wrapper.
					return v == null ? null : new Firewall(v);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					// Null clears the setting; otherwise the underlying settings object is passed
					// to the session.
					controlImpl.SetFirewall(value == null ? null : value.Unwrap());
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall()
		{
			// The designer stores Firewall only when one is set.
			return Firewall != null;
		}

		/// <summary>
		///   The current status of the component.
		/// </summary>
		/// <remarks>
		///   This property shows the current status of the control.
		/// </remarks>
		[ReadOnly(true)]
		[DefaultValue(true)]
		[Description("The current status of the component.")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public bool Idle {
			get {
				try {
					return controlImpl.IsIdle();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property instructs the component to include the headers in the MessageText and LocalFile.
		/// </summary>
		/// <remarks>
		///   While this property is True any messages retrieved will include the
		///   message header in LocalFile and the MessageText property value.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("POP")]
		[Description("This property instructs the component to include the headers in the MessageText and LocalFile.")]
		public bool IncludeHeaders {
			get {
				try {
					return controlImpl.GetIncludeHeaders();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetIncludeHeaders(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   The last reply from the server.
		/// </summary>
		/// <remarks>
		///   This property contains the last reply from the server as text.
		/// </remarks>
		[DefaultValue("")]
		[Description("The last reply from the server.")]
		[Category("POP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string LastReply {
			get {
				try {
					return controlImpl.GetLastReply();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).
		/// </summary>
		[DefaultValue("")]
		[Description("This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).")]
		[Category("POP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			get {
				try {
					return controlImpl.GetLocalFile();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetLocalFile(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		/// <remarks>
		///   The name of the local host or user-assigned IP interface through which connections are
		///   initiated or accepted.
		///   
		///   This property allows the user to explicitly choose which interface to use for
		///   communication.
		/// </remarks>
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("POP")]
		[Browsable(true)]
		public string LocalHost {
			get {
				try {
					return controlImpl.GetLocalHost();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetLocalHost(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property includes the server port for POP (default 110).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(110)]
		[Category("POP")]
		[Description("This property includes the server port for POP (default 110).")]
		public int MailPort {
			get {
				try {
					return controlImpl.GetMailPort();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetMailPort(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property includes the name or address of a mail server (internet post office server).
		/// </summary>
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Description("This property includes the name or address of a mail server (internet post office server).")]
		[Category("POP")]
		public string MailServer {
			get {
				try {
					return controlImpl.GetMailServer();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetMailServer(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property includes the maximum number of message lines other than headers to retrieve.
		/// </summary>
		/// <remarks>
		///   This property may be set to an integer value that specifies the maximum number of message lines other than the headers to retrieve. If this
		///   property is not 0, only the headers and a specified number of message lines are retrieved, which is useful for previewing messages that contain a
		///   short introduction (such as many newsletters). If this property is 0 (default), the entire message is retrieved.
		/// </remarks>
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the maximum number of message lines other than headers to retrieve.")]
		[Category("POP")]
		public int MaxLines {
			get {
				try {
					// 0 means the whole message is retrieved; any other value limits the body
					// lines fetched after the headers.
					return controlImpl.GetTopLines();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetTopLines(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property provides the raw message content.
		/// </summary>
		[Description("This property provides the raw message content.")]
		[Category("POP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] MessageB {
			get {
				try {
					return controlImpl.GetMessageBytes();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property provides the raw message content.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property provides the raw message content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		public string Message {
			get {
				try {
					// Decoded with the session charset on every read; MessageB returns the same
					// content as raw bytes without decoding.
					return FtpClient.StringConverter.BytesToString(controlImpl.GetMessageBytes(), controlImpl.GetCharset());
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
        }

        /// <summary>
        ///   This property includes the value of the CC header of the last retrieved message.
        /// </summary>
        /// <remarks>
        ///   This property includes the value of the CC header of the last retrieved message.
        /// </remarks>
        [Description("This property includes the value of the CC header of the last retrieved message.")]
        [DefaultValue("")]
        [Category("POP")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public string MessageCc
        {
            get
            {
                try
                {
                    return controlImpl.GetCc();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the number of messages in the mailbox.
        /// </summary>
        /// <remarks>
        ///   This property indicates the number of messages present in the user's mailbox. This information
        ///   may be retrieved after a call to Connect.
        /// </remarks>
        [Description("This property includes the number of messages in the mailbox.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("POP")]
        [DefaultValue(0)]
        [ReadOnly(true)]
        [Browsable(true)]
        public int MessageCount
        {
            get
            {
                try
                {
                    return controlImpl.GetMessageCount();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the value of the date header of the last retrieved message.
        /// </summary>
        /// <remarks>
        ///   This property includes the value of the date header of the last retrieved message.
        /// </remarks>
        [DefaultValue("")]
        [Description("This property includes the value of the date header of the last retrieved message.")]
        [Category("POP")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        public string MessageDate
        {
            get
            {
                try
                {
                    return controlImpl.GetDate();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the value of the from header of the last retrieved message.
        /// </summary>
        /// <remarks>
        ///   This property includes the value of the from header of the last retrieved message.
        /// </remarks>
        [Description("This property includes the value of the from header of the last retrieved message.")]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Browsable(true)]
        [ReadOnly(true)]
        public string MessageFrom
        {
            get
            {
                try
                {
                    return controlImpl.GetFrom();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes a collection of the message headers as retrieved from the server.
        /// </summary>
        /// <remarks>
        ///   This property includes a collection of the message headers as retrieved from the server.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("This property includes a collection of the message headers as retrieved from the server.")]
        [Category("POP")]
        [Browsable(true)]
        public HeaderList MessageHeaders {

	        get {
		        try {
			        // A new HeaderList wrapper is built on every read; keep a reference rather
			        // than reading the property repeatedly in a loop.
			        return new HeaderList(controlImpl.GetHeaders(), true);
		        } catch (EngineException2 e) {
			        throw new GardeLiaPopException(e);
		        }
	        }
        }

        /// <summary>
        ///   This property includes a string representation of the full headers of the message as retrieved from the server.
        /// </summary>
        /// <remarks>
        ///   This property includes a string representation of the full headers of the message as retrieved from the server.
        /// </remarks>
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("This property includes a string representation of the full headers of the message as retrieved from the server.")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("POP")]
        public string MessageHeadersString
        {
            get
            {
                try
                {
                    return controlImpl.GetMessageHeaders();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the current (selected) message.
        /// </summary>
        /// <remarks>
        ///   This property includes the number of the current message. Set this property to the message
        ///   number of the message you wish to process.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(1)]
        [Browsable(true)]
        [Category("POP")]
        [Description("This property includes the current (selected) message.")]
        public int MessageNumber {
            get {
                try {
                    return controlImpl.GetCurrentMessage();
                } catch (EngineException2 e) {
                    throw new GardeLiaPopException(e);
                }
            }
            set {
                try {
                    // Methods that act on one message use the value set here.
                    controlImpl.SetCurrentMessage(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes a collection of recipients for the current message.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("POP")]
        [Browsable(false)]
        [Description("This property includes a collection of recipients for the current message.")]
        public MessageRecipientList MessageRecipients {

	        get {
		        try {
			        // As with MessageHeaders, every read builds a new wrapper over the session's
			        // recipient data.
			        return new MessageRecipientList(controlImpl.GetEmailAddresses(), true);
		        } catch (EngineException2 e) {
			        throw new GardeLiaPopException(e);
		        }
	        }
        }

        /// <summary>
        ///   This property includes the value of the Reply-To header of the last retrieved message.
        /// </summary>
        /// <remarks>
        ///   This property includes the value of the Reply-To header of the last retrieved message.
        /// </remarks>
        [DefaultValue("")]
        [Description("This property includes the value of the Reply-To header of the last retrieved message.")]
        [Category("POP")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        public string MessageReplyTo
        {
            get
            {
                try
                {
                    return controlImpl.GetReplyTo();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the size in bytes of the current message.
        /// </summary>
        /// <remarks>
        ///   This property is depricated. Please use the QueryMessageSize method instead.
        /// </remarks>
        [Obsolete("Please use the QueryMessageSize method instead.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0)]
        [Category("POP")]
        [Description("This property includes the size in bytes of the current message.")]
        [ReadOnly(true)]
        [Browsable(true)]
        public int MessageSize
        {
            get
            {
                try
                {
                    return controlImpl.GetMessageSize();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the value of the Subject header of the last retrieved message.
        /// </summary>
        /// <remarks>
        ///   This property includes the value of the Subject header of the last retrieved message.
        /// </remarks>
        [DefaultValue("")]
        [Description("This property includes the value of the Subject header of the last retrieved message.")]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [ReadOnly(true)]
        public string MessageSubject
        {
            get
            {
                try
                {
                    return controlImpl.GetSubject();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the full text of the message as retrieved from the server.
        /// </summary>
        /// <remarks>
        ///   This property includes the full text of the message as retrieved from the server.
        /// </remarks>
        [Description("This property includes the full text of the message as retrieved from the server.")]
        [DefaultValue("")]
        [Category("POP")]
        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageText
        {
            get
            {
                try
                {
                    return controlImpl.GetMessageText();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the value of the To header of the last retrieved message.
        /// </summary>
        /// <remarks>
        ///   This property includes the value of the To header of the last retrieved message.
        /// </remarks>
        [Description("This property includes the value of the To header of the last retrieved message.")]
        [DefaultValue("")]
        [Category("POP")]
        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string MessageTo
        {
            get
            {
                try
                {
                    return controlImpl.GetTo();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the unique identifier of the message as specified by the server.
        /// </summary>
        /// <remarks>
        ///   This property is depricated. Please use the QueryMessageUID method instead.
        /// </remarks>
        [Obsolete("Please use the QueryMessageUID method instead.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Category("POP")]
        [Description("This property includes the unique identifier of the message as specified by the server.")]
        [ReadOnly(true)]
        [Browsable(true)]
        public string MessageUID
        {
            get
            {
                try
                {
                    return controlImpl.GetMessageUid();
                }
                catch (EngineException2 e)
                {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   This property includes the password for the mailbox user.
        /// </summary>
        /// <remarks>
        ///   This property is used to access password protected POP accounts. It must be set before calling
        ///   <b>Connect</b>.
        /// </remarks>
        [DefaultValue("")]
        [Browsable(true)]
        [Description("This property includes the password for the mailbox user.")]
        [Category("POP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Password {
            get {
                try {
                    return controlImpl.GetPassword();
                } catch (EngineException2 e) {
                    throw new GardeLiaPopException(e);
                }
            }
            set {
                try {
                    controlImpl.SetPassword(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaPopException(e);
                }
            }
        }

        /// <summary>
        ///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
        /// </summary>
        /// <remarks>
        ///   Setting this property indicates to the component that it should accept the supplied certificate 
        ///   if it is chosen by the server for authentication.
        /// </remarks>
        [Category("POP")]
        [Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Certificate SSLAcceptServerCert {
        		get {
				try {
					CertificateHandle v = controlImpl.GetSSLAcceptServerCert();
					// A null handle means no certificate is configured and maps to null.
					return v == null ? null : new Certificate(v);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					// Assigning null clears the accepted certificate.
					controlImpl.SetSSLAcceptServerCert(value == null ? null : value.Unwrap());
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert()
		{
			// Serialized only when set, so an empty value never lands in designer code.
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		/// <remarks>
		///   Assigning a value to this property specifies a certificate for doing SSL client authentication.
		/// </remarks>
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("POP")]
		[Browsable(true)]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLCert {
			get {
				try {
					CertificateHandle v = controlImpl.GetSSLCert();
					return v == null ? null : new Certificate(v);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetSSLCert(value == null ? null : value.Unwrap());
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert()
		{
			// Serialized only when a client certificate has been assigned.
			return SSLCert != null;
		}

		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		[DefaultValue(PopSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[Category("POP")]
		public PopSSLProviders SSLProvider
		{
			get {
				try {
					// The int from the session is cast straight to the enum, with no range check
					// here.
					return (PopSSLProviders) controlImpl.GetSSLProvider();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetSSLProvider((int) value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   This is the certificate that the client receives from the server during the SSL negotiation. It is a read-only certificate.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("POP")]
		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateHandle v = controlImpl.GetSSLServerCert();
					// Null until a secure connection has presented a certificate.
					return v == null ? null : new Certificate(v);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert()
		{
			// Always false: the server certificate is read-only, comes from the last connection,
			// and is never persisted.
			return false;
		}

		/// <summary>
		///   Determines how the component starts the SSL negotiation.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(PopSSLStartModes.sslAutomatic)]
		[Browsable(true)]
		[Category("POP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		public PopSSLStartModes SSLStartMode
		{
			get {
				try {
					// Same cast as SSLProvider; the constructor sets 0 as the default mode.
					return (PopSSLStartModes) controlImpl.GetSSLStartMode();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetSSLStartMode((int) value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   A timeout for the component.
		/// </summary>
		/// <remarks>
		///   This property includes a timeout for the component in seconds (default 60).
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("POP")]
		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					// The read goes through ITimeoutControl while the setter calls the session
					// directly; both refer to the same session object.
					return ((ITimeoutControl)controlImpl).GetTimeout();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetTimeout(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property includes cumulative size in bytes of messages in the mailbox (including headers).
		/// </summary>
		/// <remarks>
		///   This property is depricated. Please use the QueryTotalSize method instead.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Browsable(true)]
		[Obsolete("Please use the QueryTotalSize method instead.")]
		[Description("This property includes cumulative size in bytes of messages in the mailbox (including headers).")]
		[DefaultValue(0L)]
		[ReadOnly(true)]
		public long TotalSize {
			get {
				try {
					return controlImpl.GetMailboxSize();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		/// <summary>
		///   This property includes the user identifier for the mailbox.
		/// </summary>
		/// <remarks>
		///   This property is used to access password protected POP accounts. It must be set before calling
		///   <b>Connect</b>.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("POP")]
		[Browsable(true)]
		[Description("This property includes the user identifier for the mailbox.")]
		[DefaultValue("")]
		public string User {
			get {
				try {
					return controlImpl.GetUser();
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
			set {
				try {
					controlImpl.SetUser(value);
				} catch (EngineException2 e) {
					throw new GardeLiaPopException(e);
				}
			}
		}

		#endregion
		#region Methods
		
		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// These keys are answered locally and return before RTKCheck, so build and licence
			// information can be read even when the runtime key is not valid.
			if (configurationString == "NodeID") return NodeIdentity.GetNodeId();
			else if (configurationString == "BuildInfo") return "22.0.8648";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return LicenseHelper2.GetLicenseInfo(24, typeof(Pop), rtk, "");
			// A setting that starts with UseFIPSCompliantAPI and contains '=' after its first
			// character is a write; it needs the FIPS licence check before being passed on. Plain
			// reads of the name skip it.
			if (configurationString != null && configurationString.TrimStart(null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper2.CheckFipsLicense(rtk);
			}
			// Every other setting passes through the runtime key check and then to the session.
			RTKCheck();
			try {
				return controlImpl.Config(configurationString);
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Connects to the POP3 server.
		/// </summary>
		public void Connect() {
			// Each public method checks the runtime key first, so an unlicensed instance fails
			// before any network traffic.
			RTKCheck();
			try {
				// EngineException2 is turned into GardeLiaPopException so callers only deal with
				// the public exception type; all methods and properties follow this pattern.
				controlImpl.Connect();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Deletes the message.
		/// </summary>
		public void Delete() {
			RTKCheck();
			try {
				controlImpl.Delete();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Disconnects from the mail server.
		/// </summary>
		public void Disconnect() {
			RTKCheck();
			try {
				controlImpl.Disconnect();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Processes events from the internal message queue.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				((ITimeoutControl)controlImpl).DoEvents();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Interrupt the current method.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				controlImpl.Interrupt();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Returns a list of message sizes.
		/// </summary>
		public void ListMessageSizes() {
			RTKCheck();
			try {
				controlImpl.ListMessageSizes();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Returns a list of message unique IDs (servers supporting this feature only).
		/// </summary>
		public void ListMessageUIDs() {
			RTKCheck();
			try {
				controlImpl.ListMessageUids();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}

		/// <summary>
		///   Converts a date-time to a localized date-time.
		/// </summary>
		/// <remarks>
		///   This method converts an RFC-822 formatted datetime to a localized datetime. An
		///   RFC-822 formatted datetime is the date format used to format an email message header.
		/// </remarks>
		public string LocalizeDate(string dateTime) {
			RTKCheck();
			try {
				return controlImpl.LocalizeDate(dateTime);
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Query the size of the current message in bytes.
		/// </summary>
		/// <remarks>
		///   This method queries the server for the message size in bytes of the current message.
		/// </remarks>
		public long QueryMessageSize() {
			RTKCheck();
			try {
				return controlImpl.QueryMessageSize();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Query the unique identifier of the current message.
		/// </summary>
		/// <remarks>
		///   This method queries the server for the unique identifier of the current message.
		/// </remarks>
		public string QueryMessageUID() {
			RTKCheck();
			try {
				return controlImpl.QueryMessageUid();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Query the size of the entire mailbox in bytes.
		/// </summary>
		/// <remarks>
		///   This method queries the server for the size of the entire mailbox in bytes, including headers.
		/// </remarks>
		public long QueryTotalSize() {
			RTKCheck();
			try {
				return controlImpl.QueryMailboxSize();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Resets the server session.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				controlImpl.Reset();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Retrieves the message.
		/// </summary>
		public void Retrieve() {
			RTKCheck();
			try {
				controlImpl.Retrieve();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Retrieves message headers.
		/// </summary>
		public void RetrieveHeaders() {
			RTKCheck();
			try {
				controlImpl.RetrieveHeaders();
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Used to send commands directly to the Post Office server.
		/// </summary>
		/// <remarks>
		///   This method is used to send commands that aren't supported by the component to the POP3 server.
		/// </remarks>
		public void SendCommand(string command) {
			RTKCheck();
			try {
				controlImpl.ExecuteCommand(command);
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		
		/// <summary>
		///   Specify an output stream to receive the contents of a message.
		/// </summary>
		public void SetMessageStream(Stream messageStream) {
			// The stream is cast to MessageStream, so a stream of any other type causes an
			// InvalidCastException, which is not wrapped like engine errors are.
			RTKCheck();
			try {
				controlImpl.SetOutputStream((MessageStream)messageStream);
			} catch (EngineException2 e) {
				throw new GardeLiaPopException(e);
			}
		}
		

		#endregion

	}
}
