using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using nsoftware.IPWorks;


namespace nsoftware.IPWorks {
	/// <summary>
	/// Wraps XmppCore: each property and method forwards to obj, and the core gets this instance as
	/// its listener. The public Fire* methods build event args and run the host's handlers. A
	/// NativeException from the core reaches callers as an IPWorksException tagged "XMPP".
	/// DefaultEvent makes OnTransfer the handler a designer creates by default. The LicenseProvider
	/// attribute is what the LicenseManager.Validate calls in the constructor use.
	/// </summary>
	[System.ComponentModel.DefaultEventAttribute("OnTransfer")]
	[System.ComponentModel.LicenseProviderAttribute(typeof(XMPPExtraValues))]
	public class XMPP : System.ComponentModel.Component, CertificateTools.IInstantMessageListener, CertificateTools.ISslEventListener {
		
		#region Methods
		/// <summary>
		/// Token for LicenseManager.LockContext and UnlockContext. The same object must be passed
		/// to both, so it is one static instance shared by every XMPP instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static Object httpCtx = null;
		/// <summary>
		/// Any exception while probing is swallowed and reported as null, which sends the
		/// constructor down the plain LicenseManager.Validate branch.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static Object GetHttpContextBase() {
			return null;
		}
		// Declare the class constructors.
		public XMPP() : this(null, null) {
		}
		public XMPP(string rtk) : this(null, rtk) {
		}
		public XMPP(System.ComponentModel.IContainer container) : this(container, null) {
		}
		/// <summary>
		/// Every public constructor ends here. A container, when given, takes the component and
		/// disposes it along with itself.
		/// </summary>
		public XMPP(System.ComponentModel.IContainer container, string rtk) {
			if (container != null)
				container.Add(this);

			// A NativeException while applying defaults is swallowed so construction still reaches
			// the license check. Any defaults after the failing call are then left unapplied.
			try {
				
				// Created before obj because the core receives it. InvokeEvent also locks it, so
				// both share one lock object.
				syncObj = new object();
				obj = new CertificateTools.XmppCore(this, syncObj);
				obj.SetProductName("IPWorks");
				// The build number set here must agree with the About text and with the BuildInfo
				// answer in Config.
				obj.SetBuildNumber("9785");
				// These values should match the DefaultValue attributes on the matching
				// properties. If they differ, the designer treats the default as a change and
				// serializes it.
				obj.SetAuthDomain("");
				obj.SetAuthMethods("*");
				obj.SetIMPort(5222);
				obj.SetIMServer("");
				obj.SetLocalDirectory("");
				obj.SetLocalFile("");
				obj.SetMessageOtherData("");
				obj.SetPassword("");
				obj.SetResource("IPWorks XMPP Agent");
				obj.SetServerDomain("");
				obj.SetSSLProvider(0);
				obj.SetSSLStartMode(3);
				obj.SetTimeout(60);
				obj.SetUser("");
				obj.SetUserDomain("");
			} catch (CertificateTools.NativeException) { }
			// A key given to the constructor is checked at once, so an exception from the check
			// leaves the constructor. Once it passes, later method calls skip the check.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else {
				// We're either at design time or runtime with no key.
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// Bypass huge assertion cost when running in ASP.NET
					lock (typeof (System.ComponentModel.LicenseManager)) {
						// The current context is saved so it can be put back after validating
						// under a temporary runtime context.
						LicenseContext licenseContext = LicenseManager.CurrentContext;
						try {
							LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
							// While the context is locked, no other code can replace
							// LicenseManager.CurrentContext during this validation.
							LicenseManager.LockContext(licenseManagerLock);
							// Any failure here is swallowed, and the result is not kept, so lob
							// stays null on this path.
							LicenseManager.Validate(typeof(XMPP), this);
						} catch (Exception) {
						} finally {
							// Unlock must come before the context is restored, because setting
							// CurrentContext while it is locked throws InvalidOperationException.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = licenseContext;
						}
					}
				} else {
					// Validate throws LicenseException when no license is granted, so construction
					// fails here. The returned license is held in lob until disposal.
					lob = LicenseManager.Validate(typeof(XMPP), this);
				}
			}
		}
		
		#endregion

		#region Properties
		[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
		[System.ComponentModel.DescriptionAttribute("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[System.ComponentModel.Editor("nsoftware.IPWorks.AboutXMPPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { return "IPWorks 2026 [Build 9785]"; }
			// The setter does nothing: designers can show and serialize the property, but the text
			// never changes.
			set { }
		}

		private string rtk;
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A cached non-empty key wins. A lookup happens only while rtk is null or empty.
				if (this.rtk != null && this.rtk.Length > 0) {
					return rtk;
				}

				try {
					int _ret_code = 0;
					// If the helper throws or returns null, the getter returns "" rather than
					// null.
					this.rtk = CertificateTools.LicenseHelper.GetRuntimeLicense(70, typeof(XMPP), ref _ret_code);
				} catch (Exception) { }

				return this.rtk ?? "";
			}
			set {
				// Null or empty is ignored, so neither can clear the key. For "-", the first
				// branch stores "-" and the second then replaces it with null, so the next read
				// looks the key up again.
				if (value != null && value.Length > 0) {
					this.rtk = value;
				}
				if (value == "-") {
					this.rtk = null;
				}
			}
		}

		bool rtk_pass;
		/// <summary>
		/// Checks at most once per instance. If the check throws, rtk_pass stays false and the next
		/// call repeats it. Setting RuntimeLicense after a pass does not trigger a new check.
		/// </summary>
		private void RTKCheck() {
			if (!this.rtk_pass) {
				CertificateTools.LicenseHelper.CheckRuntimeLicense(70, typeof(XMPP), rtk);
				this.rtk_pass = true;
			}
		}

		#endregion

		#region Events

		/// <summary>
		///  This event is fired whenever a roster entry is updated.
		/// </summary>
		[System.ComponentModel.Description("This event is fired whenever a roster entry is updated.")]
		public event OnBuddyUpdateHandler OnBuddyUpdate;
		public delegate void OnBuddyUpdateHandler(object sender, XMPPBuddyUpdateEventArgs e);

		/// <summary>
		/// Pattern for every Fire* method. With no subscribers it returns before building args. A
		/// handler runs on the calling thread unless invoker holds a context other than the current
		/// one; then InvokeEvent posts it there and waits. A handler exception is wrapped as a
		/// NativeException with code -1, raised through OnError and handed to obj.ReportError, and
		/// is not rethrown here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBuddyUpdate(int buddyIdx) {
			if (OnBuddyUpdate == null)
				return;

			XMPPBuddyUpdateEventArgs e = new XMPPBuddyUpdateEventArgs();
			e.Charset = obj.GetCharset();
			// The args carry only the roster index, not the entry itself.
			e._BuddyIdx = buddyIdx;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnBuddyUpdate, e);
				}
				else {
					OnBuddyUpdate(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the BuddyUpdate event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired when a connection to the IM server is completed.
		/// </summary>
		[System.ComponentModel.Description("This event is fired when a connection to the IM server is completed.")]
		public event OnConnectedHandler OnConnected;
		public delegate void OnConnectedHandler(object sender, XMPPConnectedEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected == null)
				return;

			XMPPConnectedEventArgs e = new XMPPConnectedEventArgs();
			e.Charset = obj.GetCharset();
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnConnected, e);
				}
				else {
					OnConnected(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  Fired to indicate changes in the connection state.
		/// </summary>
		[System.ComponentModel.Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, XMPPConnectionStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus == null)
				return;

			XMPPConnectionStatusEventArgs e = new XMPPConnectionStatusEventArgs();
			e.Charset = obj.GetCharset();
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnConnectionStatus, e);
				}
				else {
					OnConnectionStatus(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired when the chat service connection is lost.
		/// </summary>
		[System.ComponentModel.Description("This event is fired when the chat service connection is lost.")]
		public event OnDisconnectedHandler OnDisconnected;
		public delegate void OnDisconnectedHandler(object sender, XMPPDisconnectedEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected == null)
				return;

			XMPPDisconnectedEventArgs e = new XMPPDisconnectedEventArgs();
			e.Charset = obj.GetCharset();
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnDisconnected, e);
				}
				else {
					OnDisconnected(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired when a file transfer completes.
		/// </summary>
		[System.ComponentModel.Description("This event is fired when a file transfer completes.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, XMPPEndTransferEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction, string fileId, string fileName, bool success) {
			if (OnEndTransfer == null)
				return;

			XMPPEndTransferEventArgs e = new XMPPEndTransferEventArgs();
			e.Charset = obj.GetCharset();
			e._Direction = direction;
			e._FileId = fileId;
			e._FileName = fileName;
			e._Success = success;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnEndTransfer, e);
				}
				else {
					OnEndTransfer(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired when the server sends a protocol error message.
		/// </summary>
		[System.ComponentModel.Description("This event is fired when the server sends a protocol error message.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, XMPPErrorEventArgs e);

		/// <summary>
		/// Unlike the other Fire* methods, a failing OnError handler is not passed to
		/// ReportEventError, so it cannot re-enter OnError. It only goes to obj.ReportError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError == null)
				return;

			XMPPErrorEventArgs e = new XMPPErrorEventArgs();
			e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnError, e);
				}
				else {
					OnError(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired for IQ messages not normally supported by the component.
		/// </summary>
		[System.ComponentModel.Description("This event is fired for IQ messages not normally supported by the component.")]
		public event OnIQHandler OnIQ;
		public delegate void OnIQHandler(object sender, XMPPIQEventArgs e);

		/// <summary>
		/// ignore is a one-element array that carries the handler's answer back to the core. Ignore
		/// starts from ignore[0]. With no subscribers the array is left as the core filled it. The
		/// array must hold at least one element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIQ(string iq, string id, string from, string iqType, bool[] ignore) {
			if (OnIQ == null)
				return;

			XMPPIQEventArgs e = new XMPPIQEventArgs();
			e.Charset = obj.GetCharset();
			e._Iq = iq;
			e._Id = id;
			e._From = from;
			e._IqType = iqType;
			e._Ignore = ignore[0];
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnIQ, e);
				}
				else {
					OnIQ(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the IQ event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
			// Written back after the catch, so a value set before a handler threw is still
			// returned.
			ignore[0] = e._Ignore;
		}
		/// <summary>
		///  This event is fired upon receipt of a message.
		/// </summary>
		[System.ComponentModel.Description("This event is fired upon receipt of a message.")]
		public event OnMessageInHandler OnMessageIn;
		public delegate void OnMessageInHandler(object sender, XMPPMessageInEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageIn(string messageId, string from, string domain, string resource, int messageType, string subject, string messageThread, string messageText, string messageHTML, string other) {
			if (OnMessageIn == null)
				return;

			XMPPMessageInEventArgs e = new XMPPMessageInEventArgs();
			e.Charset = obj.GetCharset();
			e._MessageId = messageId;
			e._From = from;
			e._Domain = domain;
			e._Resource = resource;
			e._MessageType = messageType;
			e._Subject = subject;
			e._MessageThread = messageThread;
			e._MessageText = messageText;
			e._MessageHTML = messageHTML;
			e._Other = other;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnMessageIn, e);
				}
				else {
					OnMessageIn(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the MessageIn event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired for all protocol messages.
		/// </summary>
		[System.ComponentModel.Description("This event is fired for all protocol messages.")]
		public event OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(object sender, XMPPPITrailEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string pi) {
			if (OnPITrail == null)
				return;

			XMPPPITrailEventArgs e = new XMPPPITrailEventArgs();
			e.Charset = obj.GetCharset();
			e._Direction = direction;
			e._Pi = pi;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnPITrail, e);
				}
				else {
					OnPITrail(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired when the presence of a subscribed entity changes.
		/// </summary>
		[System.ComponentModel.Description("This event is fired when the presence of a subscribed entity changes.")]
		public event OnPresenceHandler OnPresence;
		public delegate void OnPresenceHandler(object sender, XMPPPresenceEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePresence(string user, string domain, string resource, int availability, string status) {
			if (OnPresence == null)
				return;

			XMPPPresenceEventArgs e = new XMPPPresenceEventArgs();
			e.Charset = obj.GetCharset();
			e._User = user;
			e._Domain = domain;
			e._Resource = resource;
			e._Availability = availability;
			e._Status = status;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnPresence, e);
				}
				else {
					OnPresence(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Presence event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired when the component is ready to send data.
		/// </summary>
		[System.ComponentModel.Description("This event is fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;
		public delegate void OnReadyToSendHandler(object sender, XMPPReadyToSendEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (OnReadyToSend == null)
				return;

			XMPPReadyToSendEventArgs e = new XMPPReadyToSendEventArgs();
			e.Charset = obj.GetCharset();
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnReadyToSend, e);
				}
				else {
					OnReadyToSend(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  Fired after the server presents its certificate to the client.
		/// </summary>
		[System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, XMPPSSLServerAuthenticationEventArgs e);

		/// <summary>
		/// Accept starts from accept[0] as the core set it, and a handler may change it either way.
		/// The result is written back even if the handler threw. With no subscribers, the core's
		/// value stands unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication == null)
				return;

			XMPPSSLServerAuthenticationEventArgs e = new XMPPSSLServerAuthenticationEventArgs();
			e.Charset = obj.GetCharset();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			e._Accept = accept[0];
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnSSLServerAuthentication, e);
				}
				else {
					OnSSLServerAuthentication(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
			accept[0] = e._Accept;
		}
		/// <summary>
		///  Fired when secure connection progress messages are available.
		/// </summary>
		[System.ComponentModel.Description("Fired when secure connection progress messages are available.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, XMPPSSLStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus == null)
				return;

			XMPPSSLStatusEventArgs e = new XMPPSSLStatusEventArgs();
			e.Charset = obj.GetCharset();
			e._Message = message;
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnSSLStatus, e);
				}
				else {
					OnSSLStatus(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired when a file transfer begins.
		/// </summary>
		[System.ComponentModel.Description("This event is fired when a file transfer begins.")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, XMPPStartTransferEventArgs e);

		/// <summary>
		/// Two values flow back: a handler may rename the file through FileName and decline through
		/// Accept. Both are copied to fileName[0] and accept[0] after the handler, even if it
		/// threw, so each array needs at least one element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction, string fileId, string user, string domain, string resource, string[] fileName, string datetime, long size, bool[] accept) {
			if (OnStartTransfer == null)
				return;

			XMPPStartTransferEventArgs e = new XMPPStartTransferEventArgs();
			e.Charset = obj.GetCharset();
			e._Direction = direction;
			e._FileId = fileId;
			e._User = user;
			e._Domain = domain;
			e._Resource = resource;
			e._FileName = fileName[0];
			e._Datetime = datetime;
			e._Size = size;
			e._Accept = accept[0];
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnStartTransfer, e);
				}
				else {
					OnStartTransfer(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
			fileName[0] = e._FileName;
			accept[0] = e._Accept;
		}
		/// <summary>
		///  This event fires when a subscription request is received.
		/// </summary>
		[System.ComponentModel.Description("This event fires when a subscription request is received.")]
		public event OnSubscriptionRequestHandler OnSubscriptionRequest;
		public delegate void OnSubscriptionRequestHandler(object sender, XMPPSubscriptionRequestEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSubscriptionRequest(string from, string domain, bool[] accept) {
			if (OnSubscriptionRequest == null)
				return;

			XMPPSubscriptionRequestEventArgs e = new XMPPSubscriptionRequestEventArgs();
			e.Charset = obj.GetCharset();
			e._From = from;
			e._Domain = domain;
			e._Accept = accept[0];
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnSubscriptionRequest, e);
				}
				else {
					OnSubscriptionRequest(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the SubscriptionRequest event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
			accept[0] = e._Accept;
		}
		/// <summary>
		///  This event fires upon a complete information synchronization with the server.
		/// </summary>
		[System.ComponentModel.Description("This event fires upon a complete information synchronization with the server.")]
		public event OnSyncHandler OnSync;
		public delegate void OnSyncHandler(object sender, XMPPSyncEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSync() {
			if (OnSync == null)
				return;

			XMPPSyncEventArgs e = new XMPPSyncEventArgs();
			e.Charset = obj.GetCharset();
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnSync, e);
				}
				else {
					OnSync(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Sync event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
		}
		/// <summary>
		///  This event is fired during file transfer.
		/// </summary>
		[System.ComponentModel.Description("This event is fired during file transfer.")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, XMPPTransferEventArgs e);

		/// <summary>
		/// Cancel starts from cancel[0]. Setting it in a handler is returned to the core, also when
		/// the handler then throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, string fileId, string fileName, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
			if (OnTransfer == null)
				return;

			XMPPTransferEventArgs e = new XMPPTransferEventArgs();
			e.Charset = obj.GetCharset();
			e._Direction = direction;
			e._FileId = fileId;
			e._FileName = fileName;
			e._BytesTransferred = bytesTransferred;
			e._PercentDone = percentDone;
			e._TextB = text;
			e._Cancel = cancel[0];
			try {
				if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnTransfer, e);
				}
				else {
					OnTransfer(this, e);
				}
			} catch (Exception ex) {
				CertificateTools.NativeException _ipwCtlException = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
				ReportEventError(_ipwCtlException);
				obj.ReportError(_ipwCtlException);
			}
			cancel[0] = e._Cancel;
		}
		/// <summary>
		/// Raises OnError directly on the current thread, without invoker and without setting
		/// Charset. An exception from an OnError handler here is not caught and leaves the Fire
		/// method from inside its catch block.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce) {
			if (OnError != null) {
				XMPPErrorEventArgs e = new XMPPErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		#endregion
		#region Types

		/// <summary>
		///  If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			// Both accessors always throw IPWorksException on this target.
			get {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "XMPP");
			}
			set {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "XMPP");
			}
		}

		private SynchronizationContext invoker;
		/// <summary>
		/// Posts the handler to invoker and blocks until it has run. The lock on syncObj lets only
		/// one marshalled event per instance be in flight. finished is set in finally, so a
		/// throwing handler still ends the wait. That exception is kept and rethrown here, so
		/// the Fire method's catch sees it.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post(new System.Threading.SendOrPostCallback((obj) => {
				
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						finished = true;
					}
					}), null);
					// Polls in 10 ms steps until the posted callback has finished.
					while (!finished) {
						CertificateTools.ThreadWaiter.Wait(syncObj, 10);
					}
					if (handlerError != null) throw handlerError;
				}
		}
	
		#endregion
		#region Variables
		private CertificateTools.XmppCore obj;
		private object syncObj;
		#endregion

		private System.ComponentModel.License lob = null;

		#region Methods

		private void MyDispose() {
			// lob is set to null after disposal so a repeated Dispose skips it.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary> Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing) {
			// base.Dispose runs in finally, so container removal and the Disposed event still
			// happen when disposing the core throws.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Properties
		/// <summary>
		///  Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get {
				// The value lives in the core, and the wrapper keeps no copy of it.
				return (object)obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}

		/// <summary>
		///  This property includes the domain under which the user will be authenticated.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes the domain under which the user will be authenticated.")]
		public string AuthDomain {
			get {
				// Same shape for every property below. A NativeException from the core becomes an
				// IPWorksException carrying the native error. Other exceptions pass through
				// unchanged.
				try {
					return obj.GetAuthDomain();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetAuthDomain(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property controls how the component authenticates itself with the XMPP server.
		/// </summary>
		[DefaultValue("*")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property controls how the component authenticates itself with the XMPP server.")]
		public string AuthMethods {
			get {
				try {
					return obj.GetAuthMethods();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetAuthMethods(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property includes a collection of buddies in the buddy list.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes a collection of buddies in the buddy list.")]
		public XMPPBuddyList Buddies {
			get {
				try {
					// A new XMPPBuddyList wrapper is built on every read, so two reads return
					// different objects over the core's list.
					return new XMPPBuddyList(obj.GetBuddies(), true);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property indicates whether the component is connected and logged in.
		/// </summary>
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property indicates whether the component is connected and logged in.")]
		public bool Connected {
			get {
				try {
					return obj.IsConnected();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}

		/// <summary>
		///  A set of properties related to firewall access.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
					CertificateTools.FirewallSettings _ipwCtlRet = obj.GetFirewall();
					// A null from the core reads as null rather than as an empty Firewall.
					return (_ipwCtlRet == null) ? null : new Firewall(_ipwCtlRet);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					// Setting null hands null to the core instead of clearing individual fields.
					obj.SetFirewall((value == null) ? null : value.Unwrap());
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}

		/// <summary>
		/// Found by name through designer reflection. Firewall is persisted whenever the getter
		/// returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		/// <summary>
		///  This property includes the server port for XMPP (default 5222).
		/// </summary>
		[DefaultValue(5222)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes the server port for XMPP (default 5222).")]
		public int IMPort {
			get {
				try {
					return obj.GetIMPort();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetIMPort(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property is the instant messaging server.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property is the instant messaging server.")]
		public string IMServer {
			get {
				try {
					return obj.GetIMServer();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetIMServer(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property includes the directory to which received files are saved.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes the directory to which received files are saved.")]
		public string LocalDirectory {
			get {
				try {
					return obj.GetLocalDirectory();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetLocalDirectory(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property includes the path to the file that will be sent.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes the path to the file that will be sent.")]
		public string LocalFile {
			get {
				try {
					return obj.GetLocalFile();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetLocalFile(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property includes the HTML version of the current message.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes the HTML version of the current message.")]
		public string MessageHTML {
			get {
				try {
					return obj.GetMessageHTML();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetMessageHTML(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property contains extra data elements for the current message.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property contains extra data elements for the current message.")]
		public string MessageOtherData {
			get {
				try {
					return obj.GetMessageOtherData();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetMessageOtherData(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property is the subject of the current message.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property is the subject of the current message.")]
		public string MessageSubject {
			get {
				try {
					return obj.GetMessageSubject();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetMessageSubject(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property is the plaintext version of the current message.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property is the plaintext version of the current message.")]
		public string MessageText {
			get {
				try {
					return obj.GetMessageText();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetMessageText(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property is the thread name of the current message.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property is the thread name of the current message.")]
		public string MessageThread {
			get {
				try {
					return obj.GetMessageThread();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetMessageThread(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property is the type of the current message.
		/// </summary>
		[DefaultValue(XMPPMessageTypes.jmtNormal)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property is the type of the current message.")]
		public XMPPMessageTypes MessageType {
			get {
				try {
					// The cast does not validate: an int from the core outside XMPPMessageTypes
					// still comes back typed as that enum.
					return (XMPPMessageTypes)obj.GetMessageType();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetMessageType((int)value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property is the user's password.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property is the user's password.")]
		public string Password {
			get {
				try {
					return obj.GetPassword();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetPassword(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property indicates the availability of the entity.
		/// </summary>
		[DefaultValue(XMPPPresences.pcChat)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property indicates the availability of the entity.")]
		public XMPPPresences Presence {
			get {
				// There is no setter, and Status below is also read-only. Both report what the
				// core holds.
				try {
					return (XMPPPresences)obj.GetPresence();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property is the resource for the current session.
		/// </summary>
		[DefaultValue("IPWorks XMPP Agent")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property is the resource for the current session.")]
		public string Resource {
			get {
				try {
					return obj.GetResource();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetResource(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property includes the XMPP server's domain.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes the XMPP server's domain.")]
		public string ServerDomain {
			get {
				try {
					return obj.GetServerDomain();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetServerDomain(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[System.ComponentModel.Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateTools.Certificate2 _ipwCtlRet = obj.GetSSLAcceptServerCert();
					// null passes through in both directions here and in the setter.
					return (_ipwCtlRet == null) ? null : new Certificate(_ipwCtlRet);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetSSLAcceptServerCert((value == null) ? null : value.Unwrap());
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}

		/// <summary>
		/// The accepted certificate is persisted only while one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		///  The certificate to be used during Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[System.ComponentModel.Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					CertificateTools.Certificate2 _ipwCtlRet = obj.GetSSLCert();
					return (_ipwCtlRet == null) ? null : new Certificate(_ipwCtlRet);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetSSLCert((value == null) ? null : value.Unwrap());
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>
		///  This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
		public bool SSLEnabled {
			get {
				try {
					return obj.GetSSLEnabled();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetSSLEnabled(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
		/// </summary>
		[DefaultValue(XMPPSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		public XMPPSSLProviders SSLProvider {
			get {
				try {
					// As with MessageType, an out-of-range int from the core is cast without a
					// check.
					return (XMPPSSLProviders)obj.GetSSLProvider();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetSSLProvider((int)value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  The server certificate for the last established connection.
		/// </summary>
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateTools.Certificate2 _ipwCtlRet = obj.GetSSLServerCert();
					return (_ipwCtlRet == null) ? null : new Certificate(_ipwCtlRet);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}

		/// <summary>
		/// Always false: the server certificate comes from the last connection and is never written
		/// to designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>
		///  This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[DefaultValue(XMPPSSLStartModes.sslNone)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
		public XMPPSSLStartModes SSLStartMode {
			get {
				try {
					return (XMPPSSLStartModes)obj.GetSSLStartMode();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetSSLStartMode((int)value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property holds the description of the availability of this entity.
		/// </summary>
		[DefaultValue("Available for Chat.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property holds the description of the availability of this entity.")]
		public string Status {
			get {
				try {
					return obj.GetStatus();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  The timeout for the component.
		/// </summary>
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("The timeout for the component.")]
		public int Timeout {
			get {
				try {
					return obj.GetTimeout();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property includes the user portion of this entity's Jabber Id.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes the user portion of this entity's Jabber Id.")]
		public string User {
			get {
				try {
					return obj.GetUser();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetUser(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property gets or sets the domain value used for Jabber Ids.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property gets or sets the domain value used for Jabber Ids.")]
		public string UserDomain {
			get {
				try {
					return obj.GetUserDomain();
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
			set {
				try {
					obj.SetUserDomain(value);
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This property includes the collection of named registration fields.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[System.ComponentModel.Category("XMPP")]
		[System.ComponentModel.Description("This property includes the collection of named registration fields.")]
		public XMPPUserInfoMap UserInfo {
			get {
				try {
					return new XMPPUserInfoMap(obj.GetUserInfo());
				} catch (CertificateTools.NativeException _ipwCtlE) {
					throw new IPWorksException(_ipwCtlE, "XMPP");
				}
			}
		}
		/// <summary>
		///  This method adds additional information in a new subscription request.
		/// </summary>
		///
		/// <param name="jabberId"> The value of the jabberID parameter. </param>
		/// <param name="name"> The value of the name parameter for a group name. </param>
		/// <param name="groups"> The value of the groupName parameter. </param>
		/// <remarks>
		/// This method adds additional information in a new subscription request.
		///
		/// The Add method is used for adding additional information to the roster
		/// entry or DataKey corresponding to the specified JabberId when sending a
		/// subscription request. Two types of information can be included in a
		/// subscription request: a private name assigned to the user within
		/// the subscriber's roster, and the group under which the user should be
		/// categorized in the subscriber's roster.
		/// </remarks>
		public void Add(string jabberId, string name, string groups) {
			// Every public method starts with RTKCheck, so an instance whose check fails throws
			// before anything reaches the core. A core NativeException is translated as in the
			// properties.
			RTKCheck();
			try {
				obj.Add(jabberId, name, groups);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method cancels an outgoing subscription request.
		/// </summary>
		///
		/// <param name="jabberId"> The value of the jabberId parameter. </param>
		/// <remarks>
		/// This method cancels an outgoing subscription request.
		///
		/// The Cancel method is used to cancel an outgoing subscription request that
		/// has yet to be fulfilled. In order to accomplish this, the component
		/// simply sends a cancellation message to the server on behalf of the current
		/// user. Since no response is received from the server after the cancel
		/// message is sent, the component fires the OnPresence event to notify the
		/// caller of the successful cancellation of the subscription request.
		/// </remarks>
		public void Cancel(string jabberId) {
			RTKCheck();
			try {
				obj.Cancel(jabberId);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method changes the user's current password on the server.
		/// </summary>
		///
		/// <param name="password"> The value of the password parameter. </param>
		/// <remarks>
		/// This method changes the user's current password on the server.
		///
		/// Before sending the ChangePassword request, the Login object must
		/// be in a connected state. Otherwise, the Login object raises a
		/// error.
		///
		/// The ChangePassword method is used to change the password for the current
		/// connection. It can be used only for changing the password of an existing
		/// account.  Note that the password is immediately changed on the server,
		/// so make sure this is what you want. If the user specified in the
		/// ConnectTo method does not already exist on the server, or
		/// if the new password is not valid, an error is raised.
		/// </remarks>
		public void ChangePassword(string password) {
			RTKCheck();
			try {
				obj.ChangePassword(password);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method sends a change of presence state.
		/// </summary>
		///
		/// <param name="presenceCode"> The value of the presenceCode parameter. </param>
		/// <param name="status"> The value of the status message parameter. </param>
		/// <remarks>
		/// This method sends a change of presence state.
		///
		/// Before sending the ChangePresence request, the Login object must
		/// be in a connected state. Otherwise, the Login object raises a
		/// error.
		///
		/// The ChangePresence method is used for setting a change of this user's
		/// presence to the server.
		/// </remarks>
		public void ChangePresence(int presenceCode, string status) {
			RTKCheck();
			try {
				obj.ChangePresence(presenceCode, status);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  Set or retrieve a configuration setting.
		/// </summary>
		///
		/// <param name="configurationString"> A configuration string as a name/value pair (&quot;PropertyName=Value&quot;). </param>
		/// <remarks>
		///  Set or retrieve a configuration setting.
		/// </remarks>
		public string Config(string configurationString) {
			// These names are answered here, before RTKCheck, so they work even when the license
			// check would fail. Matching is exact and case-sensitive. A null string skips every
			// local case and goes to the core.
			if (configurationString == "NodeID") {
				return CertificateTools.NodeIdProvider.GetNodeId();
			}

			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}

			if (configurationString == "MajorVersion") {
				return "26";
			}

			// Passes the current rtk, which may still be null if no key was given or read.
			if (configurationString == "LicenseInfo")
				return CertificateTools.LicenseHelper.GetLicenseInfo(70, typeof(XMPP), rtk, "");

			// Everything after the prefix goes to the helper. The call returns "" and never
			// reaches the core.
			if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}

			// The name is matched case-insensitively after trimming, and only when an '=' follows
			// position 0. The value after '=' is not inspected here. The string then still goes to
			// the core below.
			if ((configurationString != null) && (configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)) && configurationString.IndexOf('=') > 0)
				CertificateTools.LicenseHelper.EnableFips(rtk);

			// The license is checked only after all locally answered names.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method is used to connect to the XMPP server.
		/// </summary>
		///
		/// <remarks>
		/// This method is used to connect to the XMPP server.
		///
		/// The Connect method provides an alternative to the common Send methods
		/// used for communicating with XMPP and related servers. It may be used
		/// when connecting to servers that do not require the client to send
		/// authentication information immediately on connecting. The LocalHost
		/// property may be used to specify the IP interface to be used when connecting.
		///
		/// IMServer is used to specify the server to connect to.
		/// This should be specified before Connect is called.
		///
		/// When a connection is established successfully, the OnConnected event is
		/// fired. Otherwise the OnError event is fired.
		///
		/// When Connect is called, the component extracts connection information
		/// from the IMServer where the connection information consists of three parts:
		/// IMServer, authDomain, and user.
		/// For example, if IMServer = user&#64;fooChat, the component
		/// first separates the whole string using the character '&#64;'. The part before
		/// '&#64;' is treated as user, just as if user had been specified directly
		/// using the User property. The part after '&#64;'
		/// may be broken further using '/'. The rule here is that the string
		/// after '/' is designated as Resource, just as if Resource had been set.
		/// If there is more than one '/', only the first one is treated as a
		/// separator between Resource and the server. Resource is set to
		/// IPWorks XMPP Agent by default. As a result of this string extracting
		/// process, the parts left in the string are treated as AuthDomain and
		/// ServerDomain in that order. So if ServerDomain is set before Connect
		/// is called, this Connect will overwrite it with the new value extracted
		/// from the string '&#64;fooChat'. If AuthDomain is set, this
		/// Connect method also overwrites it, too.
		///
		/// If Connect is called with some combinations of IMServer, User,
		/// AuthDomain and ServerDomain set, the server tries to set up the connection
		/// using only the first part processed and ignores the others, where the
		/// server processes in the following order: IMServer, User, AuthDomain,
		/// and ServerDomain.
		/// For example, if there are IMServer=foo&#64;aChat, User=Joe,
		/// AuthDomain=a.com and ServerDomain=domain.jabber.org, by
		/// Connect method, IMServer processed first, then User, AuthDomain,
		/// and ServerDomain. However, because there is an IMServer below,
		/// the server tries the connection only with IMServer=foo&#64;aChat and
		/// ignores others. Actually, this foo&#64;aChat setting makes the component
		/// overwrite User, AuthDomain, and ServerDomain values with foo,
		/// a and aChat.
		///
		/// If there is no IMServer specified, the server tries it with User,
		/// AuthDomain, and ServerDomain.
		/// For example, User=Joe, AuthDomain=a3.example, and
		/// ServerDomain=a4.example are set. In the same manner above, Connect
		/// method tries, first with IMServer. Since there is no IMServer value,
		/// it goes next to User, AuthDomain, and ServerDomain. Finally, the server
		/// tries the connection with User=Joe and AuthDomain=a3.example.
		///
		/// If both IMServer and ServerDomain are set but User and AuthDomain are not set,
		/// the server connects with IMServer only.
		/// </remarks>
		public void Connect() {
			RTKCheck();
			try {
				obj.Connect();
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method logs the current user into the XMPP server.
		/// </summary>
		///
		/// <param name="user"> The value of the user parameter. </param>
		/// <param name="password"> The value of the password parameter. </param>
		/// <remarks>
		/// This method logs the current user into the XMPP server.
		/// </remarks>
		public void ConnectTo(string user, string password) {
			RTKCheck();
			try {
				obj.ConnectTo(user, password);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method disconnects from the XMPP server.
		/// </summary>
		///
		/// <remarks>
		/// This method disconnects from the XMPP server.
		///
		/// The Disconnect method is used to disconnect from the XMPP server. It may
		/// be called at any time to close the connection. No parameters can be specified.
		///
		/// If a connection is in place, Disconnect will close it immmediately. Otherwise,
		/// this method has no effect.
		/// </remarks>
		public void Disconnect() {
			RTKCheck();
			try {
				obj.Disconnect();
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method processes events in the queue.
		/// </summary>
		///
		/// <remarks>
		/// This method processes events in the queue.
		///
		/// Used when called while inside an event handler.
		/// </remarks>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.DoEvents();
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method interrupts the current action.
		/// </summary>
		///
		/// <remarks>
		/// This method interrupts the current action.
		///
		/// This method will interrupt any blocking operations such as when a
		/// command is waiting for a response. The OnIQ event fires with IqType = jiIQcancel.
		/// Note that you may need to call DoEvents after calling Interrupt before you own
		/// the XMPP thread again, and can fire processing to stop the blocking operation.
		/// </remarks>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Interrupt();
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method sends a probe presence packet to the named JabberId.
		/// </summary>
		///
		/// <param name="jabberId"> The value of the JabberId parameter. </param>
		/// <remarks>
		/// This method sends a probe presence packet to the named JabberId.
		///
		/// The ProbePresence method is used for sending a presence type packet
		/// to the specified JabberId.
		/// </remarks>
		public void ProbePresence(string jabberId) {
			RTKCheck();
			try {
				obj.ProbePresence(jabberId);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method is used to query the server for user information.
		/// </summary>
		///
		/// <param name="XMPPServer"> The value of the XMPPServer parameter. </param>
		/// <remarks>
		/// This method is used to query the server for user information.
		///
		/// The QueryRegister method contacts a remote XMPP server and inquires
		/// of its capabilities regarding creation of user accounts and registration
		/// information. QueryRegister uses ServerDomain if XMPPServer is an empty
		/// string. If the server is configured to accept account registrations,
		/// the component fires the OnPITrail afterwards with the response.
		/// </remarks>
		public void QueryRegister(string XMPPServer) {
			RTKCheck();
			try {
				obj.QueryRegister(XMPPServer);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method registers a user's account with the XMPP server.
		/// </summary>
		///
		/// <param name="XMPPServer"> The value of the XMPPServer parameter. </param>
		/// <remarks>
		/// This method registers a user's account with the XMPP server.
		///
		/// The Register method registers a user's account with the specified
		/// Xmpp server. The server may be specified by either its IP address or
		/// domain name. Before the Register method is called, the
		/// caller should set UserInfo and Password to a valid name and password.
		/// </remarks>
		public void Register(string XMPPServer) {
			RTKCheck();
			try {
				obj.Register(XMPPServer);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method removes additional information set from a subscription event.
		/// </summary>
		///
		/// <param name="jabberId"> The value of the jabberId parameter. </param>
		/// <param name="name"> The value of the name parameter for the additional information. </param>
		/// <param name="group"> The value of the group parameter for the additional information. </param>
		/// <remarks>
		/// This method removes additional information set from a subscription event.
		///
		/// The Remove method removes additional presence information associated with
		/// a subscription to a user that was received via the OnSubscriptionRequest event.
		/// </remarks>
		public void Remove(string jabberId, string name, string group) {
			RTKCheck();
			try {
				obj.Remove(jabberId, name, group);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method resets the XMPP component.
		/// </summary>
		///
		/// <remarks>
		/// This method resets the XMPP component.
		///
		/// The Reset method returns the component to its default state. No parameters
		/// are required and any property or data field associated with the previous
		/// state of the component is cleared.
		/// </remarks>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method retrieves the roster set from the server.
		/// </summary>
		///
		/// <remarks>
		/// This method retrieves the roster set from the server.
		///
		/// The RetrieveRoster method sends a query to the server requesting the
		/// user's roster. This event fires once the roster transfer is complete.
		/// </remarks>
		public void RetrieveRoster() {
			RTKCheck();
			try {
				obj.RetrieveRoster();
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method sends a complete command to the server.
		/// </summary>
		///
		/// <param name="command"> The value of the command parameter. </param>
		/// <remarks>
		/// This method sends a complete command to the server.
		///
		/// The SendCommand method is used to send a command to XMPP server. The
		/// command is higher-level interface than IQ request and both of them are
		/// wrappers of submitting XML message to the server. The SendCommand method
		/// is used for the cases when the command is supported to be sent to the
		/// server by this component.
		///
		/// Before sending SendCommand request, the XMPP object must be connected
		/// to the XMPP server (Connected == true). Otherwise, the XMPP object shall
		/// cause the error.
		/// </remarks>
		public void SendCommand(string command) {
			RTKCheck();
			try {
				obj.SendCommand(command);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method sends a file to the recipient.
		/// </summary>
		///
		/// <param name="jabberId"> The value of the jabberId parameter. </param>
		/// <remarks>
		/// This method sends a file to the recipient.
		///
		/// The SendFile method sends a file offer to the specified recipient. The recipient
		/// will initiate the transfer after the offer.
		/// </remarks>
		public void SendFile(string jabberId) {
			RTKCheck();
			try {
				obj.SendFile(jabberId);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method creates a message to be sent.
		/// </summary>
		///
		/// <param name="jabberId"> The value of the jabberId parameter. </param>
		/// <returns> The value of the result parameter. </returns>
		/// <remarks>
		/// This method creates a message to be sent.
		///
		/// A unique message identifier will be returned in the result from this method. When a MessageIn event is
		/// fired it will also contain the MessageId so the sender may be identified for replies.
		/// </remarks>
		public string SendMessage(string jabberId) {
			RTKCheck();
			try {
				return obj.SendMessage(jabberId);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method sets the receive stream for receiving a file.
		/// </summary>
		///
		/// <param name="receiveStream"> A Stream object for writing received data. </param>
		/// <remarks>
		/// This method sets the receive stream for receiving a file.
		///
		/// The SetReceiveStream method allows the supplying of a stream for the received file.
		/// Rather than setting the LocalFile, it may be specified through a stream. The Stream object must be opened and ready for writing.
		/// </remarks>
		public void SetReceiveStream(Stream receiveStream) {
			RTKCheck();
			try {
				// The Stream is wrapped with ByteStream.FromStream before it reaches the core. Per
				// the method's contract it must already be open for writing.
				obj.SetReceiveStream(Asn1Support.ByteStream.FromStream(receiveStream));
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method sets the send stream for send a file.
		/// </summary>
		///
		/// <param name="sendStream"> A Stream object for reading transfered data. </param>
		/// <param name="fileName"> The name of the file that will be transfered. </param>
		/// <remarks>
		/// This method sets the send stream for send a file.
		///
		/// The SetSendStream method allows the specification of an input stream for the file to be sent.
		/// Rather than the LocalFile, this input stream will be used as the contents of that file.
		/// The Stream object must be opened and ready for reading.
		/// </remarks>
		public void SetSendStream(Stream sendStream, string fileName) {
			RTKCheck();
			try {
				// Same wrapping as SetReceiveStream. The stream must already be open for reading,
				// and fileName travels separately from it.
				obj.SetSendStream(Asn1Support.ByteStream.FromStream(sendStream), fileName);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method sets the value a user should supply for a specific registration field.
		/// </summary>
		///
		/// <param name="field"> The name of the current field. </param>
		/// <param name="value"> The value the user should supply. </param>
		/// <remarks>
		/// This method sets the value a user should supply for a specific registration field.
		///
		/// The SetUserInputFieldName method is used for
		/// setting values for specific registration fields that the server requested
		/// during an account registration request. The Register method
		/// initiates a TCP connection with the XMPP server and requests from
		/// the server what registration fields it would like the registration client
		/// to provide. The component then uses this information to fire the OnPITrail
		/// event, which provides info about the response received from the server,
		/// including any field names and descriptions.
		///
		/// After being presented with the
		/// associated field (field = &quot;username&quot;) and description (value =
		/// &quot;Username&quot;), the caller may set it  to a specific value (value =
		/// &quot;jsmith&quot;;) by calling SetUserInputFieldName with field =
		/// &quot;username&quot; and value = &quot;jsmith&quot;.
		///
		/// The component can transform values which identify the registration field
		/// (such as the username field name shown above) but not values which
		/// describe the fields (&quot;Username&quot; shown above). For example,
		/// SetUserInputFieldName may be used to specify a value for the field
		/// &quot;first&quot; or &quot;nick&quot;, but not for the corresponding
		/// descriptions &quot;First Name&quot; or &quot;Nickname&quot;.
		/// </remarks>
		public void SetUserInputFieldName(string field, string value) {
			RTKCheck();
			try {
				obj.SetUserInputFieldName(field, value);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method subscribes to a user's presence.
		/// </summary>
		///
		/// <param name="jabberId"> The value of the jabberId parameter. </param>
		/// <remarks>
		/// This method subscribes to a user's presence.
		///
		/// The SubscribeTo method is used for subscribing to the presence of
		/// a user as specified by their JabberId. The jabberId must be the complete
		/// jabberId of the form user@authDomain. The presence of
		/// all subscribed contacts is updated via the OnPresence event
		/// for all events received prior to the call to Sync,
		/// such as those arriving in the authentication process.
		/// </remarks>
		public void SubscribeTo(string jabberId) {
			RTKCheck();
			try {
				obj.SubscribeTo(jabberId);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method unregisters the user's account with the XMPP server.
		/// </summary>
		///
		/// <remarks>
		/// This method unregisters the user's account with the XMPP server.
		///
		/// The Unregister method is used to remove the user account information
		/// from the host.
		/// </remarks>
		public void Unregister() {
			RTKCheck();
			try {
				obj.Unregister();
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method unsubscribe to a message sent from a entity.
		/// </summary>
		///
		/// <param name="jabberId"> The value of the jabberId parameter. </param>
		/// <remarks>
		/// This method unsubscribe to a message sent from a entity.
		///
		/// The UnsubscribeTo is the convenience method
		/// called when a user simply wants to end it's presence subscription to an entity.
		/// </remarks>
		public void UnsubscribeTo(string jabberId) {
			RTKCheck();
			try {
				obj.UnsubscribeTo(jabberId);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		/// <summary>
		///  This method updates the group information for the buddy specified by buddyIndex.
		/// </summary>
		///
		/// <param name="buddyIndex"> The index of the buddy to update. </param>
		/// <param name="group"> The value of the group parameter for the buddy. </param>
		/// <remarks>
		/// This method updates the group information for the buddy specified by buddyIndex.
		///
		/// The UpdateBuddyGroup updates the group information for the buddy specified by buddyIndex.
		/// </remarks>
		public void UpdateBuddyGroup(int buddyIndex, string group) {
			RTKCheck();
			try {
				// buddyIndex is passed through without a range check in this wrapper.
				obj.UpdateBuddyGroup(buddyIndex, group);
			} catch (CertificateTools.NativeException _ipwCtlE) {
				throw new IPWorksException(_ipwCtlE, "XMPP");
			}
		}
		#endregion
	}
}
