using System;
using System.ComponentModel;
using CertificateTools;

namespace nsoftware.IPWorks {
	/// <summary>
	/// The Telnet component establishes client connections with a Telnet server and sends messages to it.
	/// </summary>
	[DefaultEvent("OnWont")]
	[LicenseProviderAttribute(typeof(nsoftware.IPWorks.TelnetExtraValues))]
	public class Telnet : System.ComponentModel.Component, CertificateTools.ITelnetEventListener, CertificateTools.ISslEventListener {
		/// <summary>
		/// Shared by every instance as the key for LicenseManager.LockContext and UnlockContext, so
		/// each lock in the constructor is released with the same key.
		/// </summary>
		private static readonly System.Object licenseManagerLock = new System.Object();

		/// <summary>
		/// The native client that does the actual work. Every property and method below forwards to
		/// it and rewraps its NativeException as an IPWorksException.
		/// </summary>
		private CertificateTools.TelnetClient obj;
		/// <summary>
		/// Passed to the client at construction. InvokeEvent also holds this monitor while it waits
		/// for a posted handler.
		/// </summary>
		private System.Object syncObj;
		/// <summary>
		/// The runtime license key. Null or empty means none has been supplied or derived yet.
		/// </summary>
		private String rtk;
		/// <summary>
		/// Set once RTKCheck has succeeded, so the key is checked at most once per instance.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// While this is null, GetHttpContext falls back to GetHttpContextBase.
		/// </summary>
		static object httpCtx = null;

		/// <summary>
		/// Any exception becomes null, so the constructor treats a failure here as "no HTTP
		/// context".
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Always null, so while httpCtx is null the runtime-context branch in the constructor is
		/// skipped.
		/// </summary>
		static object GetHttpContextBase() {			return null;		}

		/// <summary>Creates a new instance of Telnet.</summary>
		public Telnet() : this(null, null) {}

		/// <summary>Creates a new instance of Telnet.</summary>
		public Telnet(String rtk) : this(null, rtk) {}

		/// <summary>Creates a new instance of Telnet.</summary>
		public Telnet(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>Creates a new instance of Telnet.</summary>
		public Telnet(System.ComponentModel.IContainer container, String rtk) {
			// Registering with the container means the container disposes this component along
			// with its other members.
			if (container != null) {
				container.Add(this);
			}
			// Applies the initial property values to the native client. A NativeException here is
			// swallowed, so every setter after the failing one leaves the client's own value in
			// place.
			try {
				syncObj = new System.Object();
				obj = new CertificateTools.TelnetClient(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				obj.SetKeepAlive(false);
				obj.SetLinger(true);
				obj.SetLocalPort(0);
				obj.SetRemoteHost("");
				obj.SetSslProviderIndex((int) 0);
				obj.SetSslStartMode((int) 3);
				obj.SetTimeout(0);
				obj.SetPassThrough(false);
			} catch (CertificateTools.NativeException) {
			}

			// An explicit key skips LicenseManager entirely. It is checked at once, so a bad key
			// fails in the constructor rather than on first use.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
				return;
			}

			// Taken only at runtime when an HTTP context is present. Locking on the LicenseManager
			// type serializes this global context swap with other threads doing the same.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				lock (typeof(LicenseManager)) {
					LicenseContext ctx = LicenseManager.CurrentContext;
					try {
						// Swaps in the runtime license context and locks it, so nothing can
						// replace it while Validate runs.
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Telnet), this);

						// In this branch no License is kept in lob, and a failed validation
						// returns without throwing.
						return;
					} catch (Exception) {
						return;
					}
					finally {
						// The context is unlocked before it is restored, because a locked
						// CurrentContext cannot be reassigned. The saved context is restored
						// whether or not validation succeeded.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = ctx;
					}
				}
			}

			// Throws a LicenseException if there is no valid license. The License is kept so
			// MyDispose can release it.
			lob = LicenseManager.Validate(typeof(Telnet), this);

		}

		[DefaultValue("IPWorks 2026 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutTelnetTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		public String About
		{
			// Fixed text. The setter ignores assignments, so designer serialization of this
			// property has no effect.
			get { return "IPWorks 2026 [Build 9785]"; }
			set { }
		}

		[DefaultValue("")]
		[CategoryAttribute("Telnet")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public String RuntimeLicense
		{
			// Returns an explicit key if one is set. Otherwise it derives a key and caches it in
			// rtk; a failed derivation returns "" and is retried on the next read.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}

				try {
					int r = 0;
					rtk = CertificateTools.LicenseHelper.GetRuntimeKey(19, typeof(nsoftware.IPWorks.Telnet), ref r);
				} catch (Exception) {
				}

				return (rtk == null) ? "" : rtk;

			}
			set {
				// Null or empty assignments leave the current key unchanged. "-" is the only value
				// that clears it back to null, after which the next read derives a key again.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") {
					rtk = null;
				}
			}
		}

		/// <summary>
		/// Called first by every public operation. rtk_pass is set only after CheckRuntimeKey
		/// returns, so a check that throws is repeated on the next call.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				CertificateTools.LicenseHelper.CheckRuntimeKey(19, typeof(nsoftware.IPWorks.Telnet), rtk);
				rtk_pass = true;
			}
		}

		System.ComponentModel.License lob = null;

		/// <summary>
		/// lob is nulled after disposal, so a second call does not release the license twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
		if (obj != null) {
			obj.Dispose();
		}}

		/// <summary>
		/// base.Dispose runs in finally, so the component is still removed from its container if
		/// releasing native resources throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

    /// <summary>
		/// This event is fired when a Telnet command comes from the Telnet server.
    /// </summary>
		[Description("This event is fired when a Telnet command comes from the Telnet server.")]
		public event OnCommandHandler OnCommand;
    public delegate void OnCommandHandler(object sender, TelnetCommandEventArgs e);

    /// <summary>
    /// Called by the native client. It does nothing when there are no subscribers. A handler
    /// exception is wrapped with code -1, raised through OnError, then reported to the client
    /// instead of being rethrown. The other Fire methods follow the same pattern.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommand(int commandCode) {
			if (OnCommand != null) {
				TelnetCommandEventArgs e = new TelnetCommandEventArgs();
				// Charset is read from the client at the moment the event is raised.
				e.Charset = obj.GetCharset();
				e.@_CommandCode = commandCode;
				try {
					// While invoker is null this is false, so the handler runs on the thread that
					// raised the event. Otherwise the call is marshalled unless it is already on
					// invoker's context. The single & evaluates both sides.
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnCommand, e);
					} else {
						OnCommand(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Command event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// Fired immediately after a connection completes (or fails).
    /// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
    public delegate void OnConnectedHandler(object sender, TelnetConnectedEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				TelnetConnectedEventArgs e = new TelnetConnectedEventArgs();
				e.Charset = obj.GetCharset();
				e.@_StatusCode = statusCode;
				e.@_Description = description;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnConnected, e);
					} else {
						OnConnected(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// Fired to indicate changes in the connection state.
    /// </summary>
		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnConnectionStatusHandler(object sender, TelnetConnectionStatusEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				TelnetConnectionStatusEventArgs e = new TelnetConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e.@_ConnectionEvent = connectionEvent;
				e.@_StatusCode = statusCode;
				e.@_Description = description;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					} else {
						OnConnectionStatus(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// This event is fired when data are received from the remote host.
    /// </summary>
		[Description("This event is fired when data are received from the remote host.")]
		public event OnDataInHandler OnDataIn;
    public delegate void OnDataInHandler(object sender, TelnetDataInEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] text) {
			if (OnDataIn != null) {
				TelnetDataInEventArgs e = new TelnetDataInEventArgs();
				e.Charset = obj.GetCharset();
				e.@_TextB = text;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnDataIn, e);
					} else {
						OnDataIn(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// Fired when a connection is closed.
    /// </summary>
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnDisconnectedHandler(object sender, TelnetDisconnectedEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				TelnetDisconnectedEventArgs e = new TelnetDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				e.@_StatusCode = statusCode;
				e.@_Description = description;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, e);
					} else {
						OnDisconnected(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// This event is fired when a Telnet DO OPTION command comes from the Telnet server.
    /// </summary>
		[Description("This event is fired when a Telnet DO OPTION command comes from the Telnet server.")]
		public event OnDoHandler OnDo;
    public delegate void OnDoHandler(object sender, TelnetDoEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDo(int optionCode) {
			if (OnDo != null) {
				TelnetDoEventArgs e = new TelnetDoEventArgs();
				e.Charset = obj.GetCharset();
				e.@_OptionCode = optionCode;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnDo, e);
					} else {
						OnDo(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Do event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// This event is fired when a Telnet DONT OPTION command comes from the Telnet server.
    /// </summary>
		[Description("This event is fired when a Telnet DONT OPTION command comes from the Telnet server.")]
		public event OnDontHandler OnDont;
    public delegate void OnDontHandler(object sender, TelnetDontEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDont(int optionCode) {
			if (OnDont != null) {
				TelnetDontEventArgs e = new TelnetDontEventArgs();
				e.Charset = obj.GetCharset();
				e.@_OptionCode = optionCode;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnDont, e);
					} else {
						OnDont(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Dont event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// Fired when information is available about errors during data delivery.
    /// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, TelnetErrorEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				TelnetErrorEventArgs e = new TelnetErrorEventArgs();
				e.Charset = obj.GetCharset();
				e.@_ErrorCode = errorCode;
				e.@_Description = description;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// This event is fired when the component is ready to send data.
    /// </summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;
    public delegate void OnReadyToSendHandler(object sender, TelnetReadyToSendEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (OnReadyToSend != null) {
				TelnetReadyToSendEventArgs e = new TelnetReadyToSendEventArgs();
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnReadyToSend, e);
					} else {
						OnReadyToSend(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// Fired after the server presents its certificate to the client.
    /// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    public delegate void OnSSLServerAuthenticationHandler(object sender, TelnetSSLServerAuthenticationEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				TelnetSSLServerAuthenticationEventArgs e = new TelnetSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e.@_CertEncodedB = certEncoded;
				e.@_CertSubject = certSubject;
				e.@_CertIssuer = certIssuer;
				e.@_Status = status;
				e.@_Accept = accept[0];
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else {
						OnSSLServerAuthentication(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
				// The write-back comes after the catch, so a choice made before a handler threw
				// still takes effect.
				accept[0] = e.@_Accept;
			}
		}


    /// <summary>
		/// Fired when secure connection progress messages are available.
    /// </summary>
		[Description("Fired when secure connection progress messages are available.")]
		public event OnSSLStatusHandler OnSSLStatus;
    public delegate void OnSSLStatusHandler(object sender, TelnetSSLStatusEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				TelnetSSLStatusEventArgs e = new TelnetSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e.@_Message = message;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					} else {
						OnSSLStatus(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// This event is fired when a Telnet SubOption command comes from the Telnet server.
    /// </summary>
		[Description("This event is fired when a Telnet SubOption command comes from the Telnet server.")]
		public event OnSubOptionHandler OnSubOption;
    public delegate void OnSubOptionHandler(object sender, TelnetSubOptionEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSubOption(byte[] subOption) {
			if (OnSubOption != null) {
				TelnetSubOptionEventArgs e = new TelnetSubOptionEventArgs();
				e.Charset = obj.GetCharset();
				e.@_SubOptionB = subOption;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSubOption, e);
					} else {
						OnSubOption(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SubOption event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// This event is fired when a Telnet WILL OPTION command comes from the Telnet server.
    /// </summary>
		[Description("This event is fired when a Telnet WILL OPTION command comes from the Telnet server.")]
		public event OnWillHandler OnWill;
    public delegate void OnWillHandler(object sender, TelnetWillEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireWill(int optionCode) {
			if (OnWill != null) {
				TelnetWillEventArgs e = new TelnetWillEventArgs();
				e.Charset = obj.GetCharset();
				e.@_OptionCode = optionCode;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnWill, e);
					} else {
						OnWill(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Will event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


    /// <summary>
		/// This event is fired when a Telnet WONT OPTION command comes from the Telnet server.
    /// </summary>
		[Description("This event is fired when a Telnet WONT OPTION command comes from the Telnet server.")]
		public event OnWontHandler OnWont;
    public delegate void OnWontHandler(object sender, TelnetWontEventArgs e);

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireWont(int optionCode) {
			if (OnWont != null) {
				TelnetWontEventArgs e = new TelnetWontEventArgs();
				e.Charset = obj.GetCharset();
				e.@_OptionCode = optionCode;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnWont, e);
					} else {
						OnWont(this, e);
					}
				} catch (System.Exception ex) {
					CertificateTools.NativeException iex = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Wont event handler: " + ex.Message);
					ReportEventError(iex);
					obj.ReportError(iex);
				}
			}
		}


		/// <summary>
		/// Calls OnError directly on the current thread, bypassing invoker. Charset is left null in
		/// these arguments.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce) {
			if (OnError != null) {
				TelnetErrorEventArgs e = new TelnetErrorEventArgs();
				e.@_ErrorCode = ce.GetCode();
				e.@_Description = ce.GetMessage();
				OnError(this, e);
			}
		}

		/// <summary>
		/// Nothing in this class assigns this field, and both accessors of InvokeThrough always
		/// throw on this target.
		/// </summary>
		private System.Threading.SynchronizationContext invoker = null;
		[DefaultValue(null),
	 	Description("If set to a valid Control, all event calls are synchronized through it."),
		Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough {
		get {
			throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "Telnet");
		}
		set {
			throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "Telnet");
		}
		}

		/// <summary>
		/// Posts the handler to invoker and polls every 10 ms, holding syncObj, until the handler
		/// has run. finished is set in finally, so a throwing handler does not leave the loop
		/// spinning. The handler's exception is kept and rethrown here.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(new System.Threading.SendOrPostCallback((state) => { 
					try { onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs}); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; }
				}), null);

				while (!finished)
					CertificateTools.ThreadWaiter.Wait(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}


	/// <summary>
	///  An object that can be used to synchronize access to this component.
	/// </summary>
		[
		  Browsable(false),
		  Description("Gets or sets an object that can be used to synchronize access to this component."),
		  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public System.Object SyncRoot {
			// This reads and writes the client's sync root, which is separate from syncObj.
			get { return (System.Object) obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}
	

    /// <summary>
		/// This property indicates whether data reception is currently enabled.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("This property indicates whether data reception is currently enabled."),
		DefaultValue(true),
		ReadOnly(true),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool AcceptData
		{
			get {
				try {
					return (bool) obj.GetAcceptData();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// This property includes the number of bytes actually sent after a call to the SendBytes method.
    /// </summary>
		/// <remarks>
		/// After each call to SendBytes, this property is set to the number of bytes actually sent.
		/// This number may or may not match the number that you are sending, depending on how much
		/// data the remote host is willing to accept.  The remote host may be temporarily unable to
		/// accept any data at all, in which case this property will be set to 0.  This is NOT an error.
		/// 
		/// When BytesSent is returned as 0 or when it is less than the number you are attempting to send,
		/// the component will not complete sending the data.  It is your responsibility to deal with
		/// the data being left over, to keep track, and to resend it at a later time.
		/// 
		/// You can determine when the component will accept more data by checking the AcceptData
		/// property and handling the OnReadyToSend event.
		/// </remarks>
		[
		CategoryAttribute("Telnet"),
		Description("This property includes the number of bytes actually sent after a call to the SendBytes method."),
		DefaultValue(0),
		ReadOnly(true),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int BytesSent
		{
			get {
				try {
					return (int) obj.GetBytesSent();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// This property indicates whether the component is connected.
    /// </summary>
		/// <remarks>
		/// To connect to a server, set the RemoteHost property and then call the Connect method.
		/// Connection may take some time to complete (and may be interrupted by the user).  Whether
		/// or not it completes properly, OnConnectionStatus will fire to indicate the result of the
		/// operation. 
		/// 
		/// If the operation completes successfully, the Connected property will be set to True
		/// (meaning the component is able to immediately transfer data).  Otherwise, the Connected
		/// property will return False.
		/// 
		/// At any time while the component is connected, the connection may be closed by means
		/// of a call to the Disconnect method.  This may be done, for example, if it is known
		/// that the remote server will disconnect after sending a response.  The OnDisconnected
		/// event is fired whenever the connection is closed - either normally or abnormally.
		/// </remarks>
		[
		CategoryAttribute("Telnet"),
		Description("This property indicates whether the component is connected."),
		DefaultValue(false),
		ReadOnly(true),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool Connected
		{
			get {
				try {
					return (bool) obj.IsConnected();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}


    /// <summary>
		/// A set of properties related to firewall access.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("A set of properties related to firewall access."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(true)
		]
		public Firewall Firewall
		{
			get {
				try {
					CertificateTools.FirewallSettings settings = obj.GetFirewall();
					// Returns a new wrapper on every read, or null when the client has no
					// settings.
					return settings != null ? new Firewall(settings) : null;
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					// Assigning null clears the client's settings. Otherwise the unwrapped native
					// settings are passed on.
					obj.SetFirewall(value != null ? value.Unwrap() : null);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		/* hidden */
		private bool ShouldSerializeFirewall() {
		// The designer writes Firewall only when the client returns settings.
		return(Firewall == null)?false:true;
		}

    /// <summary>
		/// When True, KEEPALIVE packets are enabled (for long connections).
    /// </summary>
		/// <remarks>
		/// If this property is True, KEEPALIVE packets are sent at two hour intervals to ensure that
		/// a connection remains active.
		/// </remarks>
		[
		CategoryAttribute("Telnet"),
		Description("When True, KEEPALIVE packets are enabled (for long connections)."),
		DefaultValue(false),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public bool KeepAlive
		{
			get {
				try {
					return (bool) obj.GetKeepAlive();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetKeepAlive(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// When set to True, this property ensures that connections are terminated gracefully.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("When set to True, this property ensures that connections are terminated gracefully."),
		DefaultValue(true),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public bool Linger
		{
			get {
				try {
					return (bool) obj.GetLinger();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetLinger(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
		/// <remarks>
		/// LocalHost should be set to the name of a local network interface.
		/// It may be specified by name, IP address, or fully qualified domain name.
		/// 
		/// If this property is not set, the default local interface will be used.
		/// </remarks>
		[
		CategoryAttribute("Telnet"),
		Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),
		DefaultValue(""),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string LocalHost
		{
			get {
				try {
					return (string) obj.GetLocalHost();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// This property includes the Transmission Control Protocol (TCP) port in the local host where the TCPClient binds.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the TCPClient binds."),
		DefaultValue(0),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public int LocalPort
		{
			get {
				try {
					return (int) obj.GetLocalPort();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetLocalPort(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// This property includes the address of the remote host. Domain names are resolved to IP addresses.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("This property includes the address of the remote host. Domain names are resolved to IP addresses."),
		DefaultValue(""),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string RemoteHost
		{
			get {
				try {
					return (string) obj.GetRemoteHost();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetRemoteHost(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// This property includes the secure Telnet port in the remote host (default is 23).
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("This property includes the secure Telnet port in the remote host (default is 23)."),
		DefaultValue(23),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int RemotePort
		{
			get {
				try {
					return (int) obj.GetRemotePort();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetRemotePort(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(true),
		Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
		]
		public Certificate SSLAcceptServerCert
		{
			get {
				try {
					CertificateTools.Certificate2 cert = obj.GetSslAcceptServerCert();
					// Returns a new wrapper on every read, or null when no certificate is set.
					return cert != null ? new Certificate(cert) : null;
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetSslAcceptServerCert(value != null ? value.Unwrap() : null);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		/* hidden */
		private bool ShouldSerializeSSLAcceptServerCert() {
		// The certificate is serialized only when one is set.
		return(SSLAcceptServerCert == null)?false:true;
		}

    /// <summary>
		/// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(true),
		Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
		]
		public Certificate SSLCert
		{
			get {
				try {
					CertificateTools.Certificate2 cert = obj.GetSslCert();
					return cert != null ? new Certificate(cert) : null;
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetSslCert(value != null ? value.Unwrap() : null);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		/* hidden */
		private bool ShouldSerializeSSLCert() {
		// The certificate is serialized only when one is set.
		return(SSLCert == null)?false:true;
		}

    /// <summary>
		/// This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled."),
		DefaultValue(false),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool SSLEnabled
		{
			get {
				try {
					return (bool) obj.GetSslEnabled();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetSslEnabled(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use."),
		DefaultValue(TelnetSSLProviders.sslpAutomatic),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public TelnetSSLProviders SSLProvider
		{
			get {
				try {
					// The client's int is cast to the enum with no range check, so an unexpected
					// value yields an unnamed enum value.
					return (TelnetSSLProviders) obj.GetSslProviderIndex();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetSslProviderIndex((int) value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// The server certificate for the last established connection.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("The server certificate for the last established connection."),
		ReadOnly(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(true)
		]
		public Certificate SSLServerCert
		{
			get {
				try {
					CertificateTools.Certificate2 cert = obj.GetSslServerCert();
					return cert != null ? new Certificate(cert) : null;
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		/* hidden */
		private bool ShouldSerializeSSLServerCert() {
		// Never serialized, because the value only describes the last live connection.
		return false;
		}

    /// <summary>
		/// This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.
    /// </summary>
		[
		CategoryAttribute("Telnet"),
		Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation."),
		DefaultValue(TelnetSSLStartModes.sslNone),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public TelnetSSLStartModes SSLStartMode
		{
			get {
				try {
					// The client's int is cast to the enum with no range check.
					return (TelnetSSLStartModes) obj.GetSslStartMode();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetSslStartMode((int) value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// This property specifies the timeout for the component.
    /// </summary>
		/// <remarks>
		/// This property determines the amount of time that the component will wait for
		/// completion of certain functions.  If, for any reason, such an operation is
		/// not able to complete within the time span specified by this property, the
		/// component returns an error.
		/// 
		/// Note: if this property is set to 0, then the component will wait forever
		/// for an operation to complete.
		/// </remarks>
		[
		CategoryAttribute("Telnet"),
		Description("This property specifies the timeout for the component."),
		DefaultValue(0),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public int Timeout
		{
			get {
				try {
					return (int) obj.GetTimeout();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}

    /// <summary>
		/// When this property is True, Telnet command processing is disabled.
    /// </summary>
		/// <remarks>
		/// Typically Telnet will receive all occurances of the special characters IAC
		/// (255), DO (253), SB (250), SE (240), as well as a subneogtiateBytes whenever
		/// they occur.  Setting this property True will disable this default behaviour and
		/// The Telnet communication will be indistinguisable from Raw TCP.
		/// </remarks>
		[
		CategoryAttribute("Telnet"),
		Description("When this property is True, Telnet command processing is disabled."),
		DefaultValue(false),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public bool Transparent
		{
			get {
				try {
					// Transparent maps to the client's pass-through mode.
					return (bool) obj.IsPassThrough();
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
			set {
				try {
					obj.SetPassThrough(value);
				}
				catch (CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "Telnet");
				}
			}
		}
	
    /// <summary>
    /// Sets or retrieves a configuration setting.
    /// </summary>
    public String Config(string configurationString) {
			// These keys are answered locally before RTKCheck, so they work without passing the
			// runtime key check and never reach the client.
			if (configurationString == "NodeID") {
				return (string) CertificateTools.NodeIdProvider.GetNodeId();
			}

			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}

			if (configurationString == "MajorVersion") {
				return "26";
			}
			if (configurationString == "LicenseInfo") {
				// Uses rtk as it is currently set, which may still be null.
				return (string) CertificateTools.LicenseHelper.GetLicenseInfo(19, typeof(nsoftware.IPWorks.Telnet), rtk, "");
			}

		// The prefix is 18 characters long, so "SetEditionAndPlat=X" passes "X". This returns ""
		// without RTKCheck and without forwarding to the client.
		if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
			CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring(18));
			return "";
		}
		// Matched case-insensitively after trimming, and only when an '=' follows at least one
		// character. FIPS is enabled whatever value follows, and the string is still forwarded to
		// the client below.
		if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				CertificateTools.LicenseHelper.EnableFips(rtk);
			}
		// Every other key, including the FIPS one, must pass the runtime key check before it
		// reaches the client.
		RTKCheck();
			try {
				return (String) obj.Config(configurationString);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Connects to the remote host.
    /// </summary>
		/// <remarks>
		/// Connect will attempt to connect to the remote host indicated by the RemoteHost property on the port indicated by the
		/// RemotePort property.
		/// 
		/// If the connection cannot be established, an error will be thrown. If the connection is
		/// established, the OnConnectionStatus event will fire in nonblocking mode to report the
		/// status. To check the current connection status at any time, simply check the
		/// Connected property.
		/// </remarks>
		public void Connect() {
		RTKCheck();
			try {
				obj.LoginWithPassword();
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Connects to the remote host designated by the host parameter.
    /// </summary>
		/// <remarks>
		/// ConnectTo will attempt to connect to the remote host host on the port indicated by the
		/// RemotePort property.
		/// 
		/// If the connection cannot be established, an error will be thrown. If the connection is
		/// established, the OnConnectionStatus event will fire in non-blocking mode to report the
		/// status. To check the current connection status at any time, simply check the
		/// Connected property.
		/// </remarks>
		public void ConnectTo(string host) {
		RTKCheck();
			try {
				obj.SendLine(host);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Closes the current connection.
    /// </summary>
		/// <remarks>
		/// Disconnect attempts to close the connection.  If a connection is not open,
		/// an exception will be thrown.
		/// </remarks>
		public void Disconnect() {
		RTKCheck();
			try {
				obj.Disconnect();
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Processes events from the event queue.
    /// </summary>
		/// <remarks>
		/// DoEvents checks the event queue and calls its associated event handler for every
		/// event in the queue.  The event handler may either handle the event or ignore it.
		/// </remarks>
		public void DoEvents() {
		RTKCheck();
			try {
				obj.DoEvents();
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Causes the component to stop processing data.
    /// </summary>
		/// <remarks>
		/// When called, the component will not respond to events that fire. This function will not block.
		/// </remarks>
		public void PauseData() {
		RTKCheck();
			try {
				obj.PauseData();
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Causes the component to resume processing when blocked by the PauseData function.
    /// </summary>
		/// <remarks>
		/// When called, this function will cause the component to resume reading data from the connection.  This function will
		/// return immediately and will not block the application.
		/// </remarks>
		public void ProcessData() {
		RTKCheck();
			try {
				obj.ProcessData();
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Reset the component to its initial state.
    /// </summary>
		public void Reset() {
		RTKCheck();
			try {
				obj.ResetSession();
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a block of binary data.
    /// </summary>
		/// <remarks>
		/// SendBytes will send data to the Telnet server.  This method waits until data is sent before
		/// returning.
		/// </remarks>
		public void SendBytes(byte[] data) {
		RTKCheck();
			try {
				obj.SendBytes((byte[]) data);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a block of binary data.
    /// </summary>
    /// <remarks>
    /// SendBytes will send data to the Telnet server.  This method waits until data is sent before
    /// returning.
    /// </remarks>
		public void SendBytes(byte[] data, int offset, int lenData) {
		RTKCheck();
			try {
				// Only the lenData bytes that start at offset are passed to the client.
				obj.SendBytes((byte[]) CertificateTools.StringUtil.Slice(data,offset,lenData));
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a Telnet command to the server.
    /// </summary>
		/// <remarks>
		/// SendCommand will send command to the Telnet server.  This method waits until data is sent before
		/// returning.
		/// </remarks>
		public void SendCommand(int command) {
		RTKCheck();
			try {
				// The command value goes straight to SendIac with no range check here.
				obj.SendIac((int) command);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a Telnet internal DONT option to the server.
    /// </summary>
		/// <remarks>
		/// SendDontOption will send dontOption to the Telnet server as DONT option. This method waits until data is sent before
		/// returning.
		/// </remarks>
		public void SendDontOption(int dontOption) {
		RTKCheck();
			try {
				obj.SendDont((int) dontOption);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a Telnet internal do option to the server.
    /// </summary>
		/// <remarks>
		/// SendDoOption will send dooption to the Telnet server as a DO internal option. This method waits until data is sent before
		/// returning.
		/// </remarks>
		public void SendDoOption(int doOption) {
		RTKCheck();
			try {
				obj.SendDo((int) doOption);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a Telnet internal do suboption to the server.
    /// </summary>
		/// <remarks>
		/// SendDoSubOption will send doSubOption to the Telnet server as a suboption. This method waits until data is sent before
		/// returning.
		/// </remarks>
		public void SendDoSubOption(byte[] doSubOption) {
		RTKCheck();
			try {
				obj.SendSubOptionBytes((byte[]) doSubOption);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a block of data.
    /// </summary>
    /// <remarks>
    /// SendText will send data to the Telnet server.  This method waits until data is sent before
    /// returning.
    /// </remarks>
		public void SendText(string text) {
		RTKCheck();
			try {
				obj.SendString((string) text);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a block of urgent data.
    /// </summary>
		/// <remarks>
		/// SendUrgentBytes will send out-of-band data to the Telnet server. This method triggers TCP/IP's out-of-band feature.
		/// Not all platforms allow this feature.
		/// 
		/// This method waits until data is sent before returning.
		/// </remarks>
		public void SendUrgentBytes(byte[] urgentBytes) {
		RTKCheck();
			try {
				obj.SendAll((byte[]) urgentBytes);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a block of urgent data.
    /// </summary>
    /// <remarks>
    /// SendUrgentBytes will send out-of-band data to the Telnet server. This method triggers TCP/IP's out-of-band feature.
    /// Not all platforms allow this feature.
    /// 
    /// This method waits until data is sent before returning.
    /// </remarks>
		public void SendUrgentBytes(byte[] urgentBytes, int offset, int lenUrgentBytes) {
		RTKCheck();
			try {
				// Only the lenUrgentBytes bytes that start at offset are passed to the client.
				obj.SendAll((byte[]) CertificateTools.StringUtil.Slice(urgentBytes,offset,lenUrgentBytes));
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends urgent data.
    /// </summary>
		/// <remarks>
		/// SendUrgentText will send out-of-band data to the Telnet server. This method triggers TCP/IP's out-of-band feature.
		/// Not all platforms allow this feature.
		/// 
		/// This method waits until data is sent before returning.
		/// </remarks>
		public void SendUrgentText(string urgentText) {
		RTKCheck();
			try {
				obj.SendText((string) urgentText);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a Telnet internal WILL option to the server.
    /// </summary>
		/// <remarks>
		/// SendWillOption will send willOption to the Telnet server as WILL option. This method waits until data is sent before
		/// returning.
		/// </remarks>
		public void SendWillOption(int willOption) {
		RTKCheck();
			try {
				obj.SendWill((int) willOption);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
	
    /// <summary>
    /// Sends a Telnet internal wont option to the server.
    /// </summary>
		/// <remarks>
		/// SendWontOption will send Wontoption to the Telnet server as won't option. This method waits until data is sent before
		/// returning.
		/// </remarks>
		public void SendWontOption(int wontOption) {
		RTKCheck();
			try {
				obj.SendWont((int) wontOption);
			}
			catch (CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "Telnet");
			}
		}
}

}
