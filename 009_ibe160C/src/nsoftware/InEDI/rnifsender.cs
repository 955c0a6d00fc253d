using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace nsoftware.InEDI {
	/// <summary>
	///   The Rnifsender component is a client to RosettaNet servers.
	/// </summary>
	/// <remarks>
	///   Rnifsender is an HTTP client, the RNIFSender component enables a user to send messages to RosettaNet servers. RosettaNet Implementation Framework (RNIF) is a standard based on XML and other guidelines that define how RosettaNet partners will exchange messages and information. The <B>PreambleHeaderXML</B>, <B>DeliveryHeaderXML</B>, <B>ServiceHeaderXML</B>, and <B>ServiceContent</B> properties hold the headers and the content of the request.  Once a message is complete, use the <A HREF="rnifsender.html#method-post">Post</A> method to deliver the message.
	/// <para>
	///   <B>HTTP Operation</B>
	/// </para>
	/// <para>
	///   The RNIFSender component uses HTTP operations for transferring messages. HTTP allows two-way messages to be sent and received using a single operation; control over the HTTP headers allows integration across firewalls and the Internet in general.
	/// </para>
	/// <para>
	///   <B>SSL Support</B>
	/// </para>
	/// <para>
	///   TLS/SSL is a standard means using public/private key encryption to establish secure Internet connections. The <B>SSLCert</B>, <B>SSLAcceptServerCert</B> and <B>SSLServerCert</B> properties control the secure connection.
	/// </para>
	/// <para>
	///   <B>Message Security</B>
	/// </para>
	/// <para>
	///   Messages to partners can be encrypted and signed using the <B>Certificate</B>, <B>SignerCert</B> and <B>RecipientCert</B> properties.
	/// </para>
	/// <para>
	///   <B>Quality of Service and Signals</B>
	/// </para>
	/// <para>
	///   The Rnifsender component supports setting quality of service. Signal messages are also supported.
	/// </para>
	/// </remarks>
	[LicenseProvider(typeof(RnifsenderExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Rnifsender : System.ComponentModel.Component
	, ibe160C.IJf
	, ibe160C.JS
	{
		/// <summary>
		/// Event delegates for the On* events. Each Fire* method below raises one of them with a
		/// freshly built args object.
		/// </summary>
		public delegate void OnConnectedHandler(System.Object sender, RnifsenderConnectedEventArgs e);
		public delegate void OnDisconnectedHandler(System.Object sender, RnifsenderDisconnectedEventArgs e);
		public delegate void OnEndTransferHandler(System.Object sender, RnifsenderEndTransferEventArgs e);
		public delegate void OnErrorHandler(System.Object sender, RnifsenderErrorEventArgs e);
		public delegate void OnHeaderHandler(System.Object sender, RnifsenderHeaderEventArgs e);
		public delegate void OnRedirectHandler(System.Object sender, RnifsenderRedirectEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(System.Object sender, RnifsenderSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(System.Object sender, RnifsenderSSLStatusEventArgs e);
		public delegate void OnSetCookieHandler(System.Object sender, RnifsenderSetCookieEventArgs e);
		public delegate void OnStartTransferHandler(System.Object sender, RnifsenderStartTransferEventArgs e);
		public delegate void OnTransferHandler(System.Object sender, RnifsenderTransferEventArgs e);
		
		/// <summary>
		/// Inner object that holds every property value and does the work. Every public member
		/// forwards to it.
		/// </summary>
		private ibe160C.RnifSenderEngine obj;
		/// <summary>
		/// Shared lock for this instance. It serializes the Fire* methods when events are
		/// marshalled through InvokeThrough.
		/// </summary>
		private object syncObj;
		private string rtk;
		private static readonly object licenseManagerLock = new object();
		private static Object httpCtx = null;
		private static object GetHttpContextBase() {
		  return null;
		}
		/// <summary>
		/// Never throws. Any failure while looking up the context yields null, so the constructor
		/// falls through to the ordinary LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContext() {
		  try
		  {
		    return httpCtx !=null ? httpCtx : GetHttpContextBase();
		  }
		  catch
		  {
		    return null;
		  }
		}
		private System.ComponentModel.License lob;
		//default constructor
	public Rnifsender() : this(null, null) {}
		//constructor for user-specified runtime key
	public Rnifsender(string rtk) : this(null, rtk) {}
		//constructor for dialog box (designer)
	public Rnifsender(System.ComponentModel.IContainer container) : this(container, null) { }
		private bool rtk_pass = false;
	/// <summary>
	/// All other constructors chain here with null for the missing container or key.
	/// </summary>
	public Rnifsender(System.ComponentModel.IContainer container, string rtk) {
		// The component joins the container before the inner object exists, so the container holds
		// it even if setup below fails.
		if (container != null) container.Add((IComponent)this);
		// Seeds the inner object with the defaults that the DefaultValue attributes on the
		// properties advertise. "3DES" matches EncryptionAlgorithm, "sha-256" matches
		// SignatureAlgorithm and 60 matches Timeout. Keep these pairs in step, or the designer
		// will serialize values that look changed when they are not.
		try {
		syncObj = new object();
		obj = new ibe160C.RnifSenderEngine(this, syncObj);
		obj.SetActionCode("");
		obj.SetActionMessage((bool) false);
		obj.SetActionMessageStandardName("");
		obj.SetActionMessageStandardVersion("");
		obj.SetBusinessActivity("");
		obj.SetDeliveryHeaderXML("");
		obj.SetEncryptionAlgorithm("3DES");
		obj.SetFromRole("");
		obj.SetFromService("");
		obj.SetGlobalUsageCode((int) 0);
		obj.SetMessageDateTime("");
		obj.SetMessageReceiverId("");
		obj.SetMessageReceiverLocation("");
		obj.SetMessageSenderId("");
		obj.SetMessageSenderLocation("");
		obj.SetMessageTrackingId("");
		obj.SetOriginalActionCode("");
		obj.SetOriginalMessageStandardName("");
		obj.SetOriginalMessageStandardVersion("");
		obj.SetOriginalMessageTrackingId("");
		obj.SetPartnerId("");
		obj.SetPartnerKnown((bool) false);
		obj.SetPartnerLocation("");
		obj.SetPartnerPIPBindingId("");
		obj.SetPartnerURL("");
		obj.SetPIPCode("");
		obj.SetPIPInstanceId("");
		obj.SetPIPVersion("");
		obj.SetPreambleHeaderXML("");
		obj.SetReplyMessage((bool) false);
		obj.SetSecureTransportRequired((bool) false);
		obj.SetServiceContent("");
		obj.SetServiceHeaderXML("");
		obj.SetSignalCode("");
		obj.SetSignalMessage((bool) false);
		obj.SetSignalVersion("");
		obj.SetSignatureAlgorithm("sha-256");
		obj.SetStandardName("");
		obj.SetStandardVersion("");
		obj.SetTimeout((int) 60);
		obj.SetToRole("");
		obj.SetToService("");
		obj.SetURL("");
		} catch (ibe160C.EdiEngineException) {
		}
		// Each of the three branches below ends with rtk_pass set or with a license validated.
		// Methods that check rtk_pass skip their own check afterwards.
		if (ibe160C.um.T()) {
		rtk_pass = true;
		return;
		}
		// A key passed in by the caller is kept in rtk, so the RuntimeLicense getter returns it
		// unchanged.
		if (rtk != null) {
		this.rtk = rtk;
		ibe160C.n.s(89, typeof(Rnifsender), rtk);
		rtk_pass = true;
		return;
		}
		// Runs only when a context object is found and LicenseManager reports runtime use. The
		// global license context is swapped for the duration of one Validate call.
		if ((GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
		// The lock on the LicenseManager type serializes context swaps across all instances.
		// Without it, two constructors could overwrite each other's saved context.
		lock (typeof(LicenseManager)) {
		LicenseContext savedContext = LicenseManager.CurrentContext;
		try {
		LicenseManager.CurrentContext = new ibe160C.f();
		LicenseManager.LockContext(licenseManagerLock);
		LicenseManager.Validate(typeof(Rnifsender), this);
		}
		catch (Exception ) {
		}
		finally {
		LicenseManager.UnlockContext(licenseManagerLock);
		LicenseManager.CurrentContext = savedContext;
		}
		}
		} else lob = LicenseManager.Validate(typeof(Rnifsender), this);

		}

		/// <summary>
		/// lob is set to null after disposal, so a second Dispose does not release the License
		/// twice. obj is not set to null, so obj.Dispose can run on each Dispose call.
		/// </summary>
		private void MyDispose() {
		if (lob != null) { lob.Dispose(); lob = null; }
		if (obj != null) obj.Dispose();
		}
		[Browsable(false)]
		[Category("RNIFSender")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
		// The getter caches its result in rtk. The first successful lookup is reused, and later
		// lookups are skipped.
		get {
		if (rtk != null && rtk.Length > 0) return rtk;
		try {
		int flags = 0;
		rtk = ibe160C.n.E(89, typeof(Rnifsender), ref flags);
		}
		catch (Exception ) {
		}
		// Never returns null. An empty string means no key is available.
		return rtk != null ? rtk : "";
		}
		// Null and empty values are ignored and keep the current key. "-" is the only value that
		// clears it: the first test briefly stores "-", then the second test sets rtk to null.
		set {
		if (value != null && value.Length > 0) rtk = value;
		if (value == "-") rtk = null;
		}
		}
		/// <summary>
		/// The finally block makes base.Dispose run even when releasing the License or the inner
		/// object throws.
		/// </summary>
		protected override void Dispose(bool disposing) { 
		try { MyDispose(); } finally { base.Dispose(disposing); }
		}
		
		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		/// <remarks>
		///   Clicking on the value of this field will take you to the product web page.
		/// </remarks>
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutRnifsenderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("EDI Integrator 2016 - www.components.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The value is fixed. The empty setter lets the designer write the property back
			// without error, and it discards whatever is assigned.
			get { return "EDI Integrator 2016 [Build 7259]"; }
			set { }
		}

		
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		[Description("Fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[Description("Fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		[Description("Fired when a redirection is received from the server.")]
		public event OnRedirectHandler OnRedirect;
		[Description("Fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie;
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		[Description("Fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer;
		[Description("Fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;
		/// <summary>
		/// When set to a control, events raised off its UI thread run on that control's thread. The
		/// raising thread waits until the handler finishes.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public Control InvokeThrough {
			get { return invoker;  }
			set {	invoker = value; }
		}
		private Control invoker = null;
		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		///   The SyncRoot property can be used to synchronize access to the component. Each component
		///   will a return a unique object to synchronize on. This is typically used to synchronize
		///   access to the component in multi-threaded scenarios.
		/// </remarks>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Reading and writing go through two different interfaces of the inner object. Whether
			// a value that is set here is the one that is read back depends on that object.
			get { return ((ibe160C.um) obj).GetSyncRoot(); }
			set { ((ibe160C.TcpClientEngineBase) obj).SetSyncRoot(value); }
		}
		#region FireEvents
		/// <summary>
		/// Every Fire* method follows the same pattern: it does nothing when no handler is
		/// attached; it fills the args, including the charset, from the inner object; it raises the
		/// event directly or through InvokeThrough; and it turns an exception thrown by a handler
		/// into an OnError report plus a call to obj.z.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				RnifsenderConnectedEventArgs e = new RnifsenderConnectedEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// Marshalling happens only when a control is set and the caller is not on its
					// thread. Otherwise the handler runs synchronously on the raising thread.
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						// Holding syncObj keeps a second Fire* call on this instance from starting
						// another marshalled call until this one finishes.
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnConnected, new object[] { this, e});
							// The raising thread polls for completion in 10-unit waits instead of
							// blocking on the handle. The wait helper receives syncObj, the object
							// whose lock this thread holds.
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							// EndInvoke rethrows any exception from the handler on the UI thread,
							// so the catch below also sees exceptions from marshalled handlers.
							invoker.EndInvoke(ar);
						}
					} else OnConnected(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					// If no OnError handler is attached, the wrapped exception goes only to obj.z.
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				RnifsenderDisconnectedEventArgs e = new RnifsenderDisconnectedEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnDisconnected, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnDisconnected(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				RnifsenderEndTransferEventArgs e = new RnifsenderEndTransferEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._Direction = direction;
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnEndTransfer, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnEndTransfer(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}
			}
		}

		/// <summary>
		/// This method never raises OnError again from its own catch. A handler that throws goes
		/// straight to obj.z, so a failing OnError cannot re-enter itself.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				RnifsenderErrorEventArgs e = new RnifsenderErrorEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnError, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnError(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					obj.z(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				RnifsenderHeaderEventArgs e = new RnifsenderHeaderEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._Field = field;
				e._Value = value;
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnHeader, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnHeader(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}
			}
		}

		/// <summary>
		/// accept is a one-element array that acts as an in/out flag. Element 0 is read into the
		/// args, and the handler's choice is written back into it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool [] accept) {
			if (OnRedirect != null) {
				RnifsenderRedirectEventArgs e = new RnifsenderRedirectEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._Location = location;
				// accept must hold at least one element. An empty array throws here, before any
				// handler runs.
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnRedirect, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnRedirect(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}

				// The write-back runs even after a handler throws, so the flag keeps whatever
				// value the handler had set before it failed.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (OnSetCookie != null) {
				RnifsenderSetCookieEventArgs e = new RnifsenderSetCookieEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnSetCookie, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnSetCookie(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}
			}
		}

		/// <summary>
		/// Same in/out accept convention as FireRedirect. The caller reads accept[0] afterwards to
		/// decide whether to trust the server certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool [] accept) {
			if (OnSSLServerAuthentication != null) {
				RnifsenderSSLServerAuthenticationEventArgs e = new RnifsenderSSLServerAuthenticationEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}

				// Runs whether or not the handler threw. When the handler left Accept unchanged,
				// the flag passed in is returned as it was.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				RnifsenderSSLStatusEventArgs e = new RnifsenderSSLStatusEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnSSLStatus(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				RnifsenderStartTransferEventArgs e = new RnifsenderStartTransferEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._Direction = direction;
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnStartTransfer, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnStartTransfer(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}
			}
		}

		/// <summary>
		/// text is handed to the args as is, with no copy, so the handler sees the same array that
		/// the caller passed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				RnifsenderTransferEventArgs e = new RnifsenderTransferEventArgs();
				e.Charset = ((ibe160C.um) obj).GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if (invoker != null && invoker.InvokeRequired)
					{
						object sync = syncObj;
						lock(sync)
						{
							IAsyncResult ar;
							ar = invoker.BeginInvoke(OnTransfer, new object[] { this, e});
							while (!ar.IsCompleted) { ibe160C.wx.J(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnTransfer(this, e);
				} catch (Exception ex) {
					ibe160C.EdiEngineException ex2 = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message);  
					if (OnError != null) {
						RnifsenderErrorEventArgs err = new RnifsenderErrorEventArgs();
						err._ErrorCode = ex2.U();
						err._Description = ex2.w();
						OnError(this, err);
					}
					obj.z(ex2);
				}
			}
		}


		#endregion
		/// <summary>
		///   A collection of files attached to the current RNIF message.
		/// </summary>
		/// <remarks>
		///   This is the list of files that are attached to the current RNIF message.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A collection of files attached to the current RNIF message.")]
		[Browsable(false)]//readonly
		[Category("RNIFSender")]
		public RNIFAttachmentList Attachments {
			// Each read builds a new list wrapper over the inner collection. The false argument is
			// passed to every collection wrapper in this file. Failures here surface as
			// InEDIException, not InEDIRnifsenderException.
			get {
				try {
					return new RNIFAttachmentList(obj.GetAttachments(), false);
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIException(ex);
				}
			}

		}


		/// <summary>
		///   The encryption certificate of the sender.
		/// </summary>
		/// <remarks>
		///   End entity Certificate to be used in encrypting and signing contents of message exchanges.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The encryption certificate of the sender.")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("RNIFSender")]
		[Browsable(true)]
		public Certificate Certificate {
			// All certificate properties follow this pattern: null from the inner object becomes
			// null, and anything else is wrapped in a new Certificate on every read.
			get {
				try {
					ibe160C.CertificateObject val = obj.GetCertificate();
					return val != null ? new Certificate(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			// Assigning null passes null through to the inner object instead of a value from
			// Unwrap.
			set {
				try {
					obj.SetCertificate(value != null ? value.Unwrap() : null);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		/// The designer writes the certificate only when one is set. A null certificate is left out
		/// of the generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return this.Certificate != null;
		}

		/// <summary>
		///   Collection of cookies.
		/// </summary>
		/// <remarks>
		///   This is a collection of cookies as sent by the server and parsed by Rnifsender.  Cookies received by Rnifsender are added to the end of the collection. 
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Collection of cookies.")]
		[Browsable(false)]//readonly
		[Category("RNIFSender")]
		public HTTPCookieList Cookies {
			// Same wrapper pattern as Attachments. Each read returns a new list object over the
			// same cookies.
			get {
				try {
					return new HTTPCookieList(obj.GetCookies(), false);
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIException(ex);
				}
			}

		}


		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		/// <remarks>
		///   Firewall is a collection of all firewall-related properties that the component uses. These properties are used if the firewall in the local network needs to be traversed before the actual remote host can be contacted.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		[Category("RNIFSender")]
		[Browsable(true)]
		public Firewall Firewall {
			// Each read wraps the inner settings in a new Firewall object.
			get {
				try {
					ibe160C.FirewallSettings val = obj.oo();
					return val != null ? new Firewall(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.Bx(value != null ? value.Unwrap() : null);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		/// <summary>
		///   A set of properties related to proxy access.
		/// </summary>
		/// <remarks>
		///   A Proxy is a collection of all proxy related properties that the component uses. Please refer to the Proxy type for a description of its members.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to proxy access.")]
		[Category("RNIFSender")]
		[Browsable(true)]
		public Proxy Proxy {
			get {
				try {
					ibe160C.ProxySettings val = obj.GetProxy();
					return val != null ? new Proxy(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetProxy(value != null ? value.Unwrap() : null);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return this.Proxy != null;
		}

		/// <summary>
		///   Specifies quality of service constraints for this message.
		/// </summary>
		/// <remarks>
		///   This is a list of QOS specification for this mesage.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Specifies quality of service constraints for this message.")]
		[Browsable(false)]//readonly
		[Category("RNIFSender")]
		public QOSSpecificationList QOSSpecifications {
			// Each read returns a new list object over the inner collection. The property has no
			// setter, so the collection is changed through that list.
			get {
				try {
					return new QOSSpecificationList(obj.GetQOSSpecifications(), false);
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIException(ex);
				}
			}

		}


		/// <summary>
		///   The public key certificate for the receipt signature.
		/// </summary>
		/// <remarks>
		///   End entity Certificate to be used to verify the signer of a receipt.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("The public key certificate for the receipt signature.")]
		[Category("RNIFSender")]
		public Certificate ReceiptSignerCert {
			get {
				try {
					ibe160C.CertificateObject val = obj.GetReceiptSignerCert();
					return val != null ? new Certificate(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetReceiptSignerCert(value != null ? value.Unwrap() : null);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeReceiptSignerCert() {
			return ReceiptSignerCert != null;
		}

		/// <summary>
		///   The encryption certificate of the recipient.
		/// </summary>
		/// <remarks>
		///   End entity Certificate to be used in encrypting outgoing messages for the recipient.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("The encryption certificate of the recipient.")]
		[Category("RNIFSender")]
		public Certificate RecipientCert {
			get {
				try {
					ibe160C.CertificateObject val = obj.GetRecipientCert();
					return val != null ? new Certificate(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetRecipientCert(value != null ? value.Unwrap() : null);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientCert() {
			return RecipientCert != null;
		}

		/// <summary>
		///   Contains the certificate to use when signing messages.
		/// </summary>
		/// <remarks>
		///   <B>SignerCert</B> is the Certificate to use when signing messages.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Contains the certificate to use when signing messages.")]
		[Category("RNIFSender")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(false)]
		public Certificate SignerCert {
			get {
				try {
					ibe160C.CertificateObject val = obj.GetSignerCert();
					return val != null ? new Certificate(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetSignerCert(value != null ? value.Unwrap() : null);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert() {
			return SignerCert != null;
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		/// <remarks>
		///   Use this property to unconditionally accept a server certificate that otherwise fails validation. This property accepts a Certificate object that contains the certificate to be accepted.
		/// <para>
		///   Before accepting a certificate, the component evaluates the certificate to determine whether it is valid. If a certificate is valid, the component automatically accepts it; otherwise the component rejects it. However, if the certificate is not valid and matches the settings of this property, the component automatically accepts it.
		/// </para>
		/// <para>
		///   When the certificate has been acceptedprogrammatically or automaticallythis property contains the accepted certificate.
		/// </para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("RNIFSender")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					ibe160C.CertificateObject val = obj.vm();
					return val != null ? new Certificate(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.Tm(value != null ? value.Unwrap() : null);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		/// <remarks>
		///   When establishing a connection, the client may be required to send a certificate, depending on the server's configuration.
		/// <para>
		///   <A HREF="rnifsender.html#prop-sslcert">SSLCert</A> contains the certificate the client is to send to the server.
		/// </para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("The certificate to be used during SSL negotiation.")]
		[Category("RNIFSender")]
		public Certificate SSLCert {
			get {
				try {
					ibe160C.CertificateObject val = obj.cW();
					return val != null ? new Certificate(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.cR(value != null ? value.Unwrap() : null);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   This property contains the SSL certificate sent by the remote host.  Please see the Certificate type for information about its members.
		/// </remarks>
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("RNIFSender")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					ibe160C.CertificateObject val = obj.vQ();
					return val != null ? new Certificate(val) : null;
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		/// The designer never writes this property. It always reports that there is nothing to
		/// serialize.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>
		///   The code for this action.
		/// </summary>
		/// <remarks>
		///   Code specifying the type of action.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("RNIFSender")]
		[Description("The code for this action.")]
		public string ActionCode {
			get {
				try {
					return obj.GetActionCode();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetActionCode(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Whether or not this message is an action message.
		/// </summary>
		/// <remarks>
		///   If true, this element indicates that the message is an action message. If false, the message is not an action message.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Whether or not this message is an action message.")]
		public bool ActionMessage {
			get {
				try {
					return obj.IsActionMessage();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetActionMessage(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The name of the standard used to create this action.
		/// </summary>
		/// <remarks>
		///   The name of the standard used to create this action.
		/// </remarks>
		[Description("The name of the standard used to create this action.")]
		[DefaultValue("")]
		[Category("RNIFSender")]
		[Browsable(true)]
		public string ActionMessageStandardName {
			get {
				try {
					return obj.GetActionMessageStandardName();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetActionMessageStandardName(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The version of the standard used to create this action.
		/// </summary>
		/// <remarks>
		///   The version of the standard used to create this action.
		/// </remarks>
		[Description("The version of the standard used to create this action.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("RNIFSender")]
		public string ActionMessageStandardVersion {
			get {
				try {
					return obj.GetActionMessageStandardVersion();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetActionMessageStandardVersion(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   This property denotes the type of business activity.
		/// </summary>
		/// <remarks>
		///   This property denotes the type of business activity.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("This property denotes the type of business activity.")]
		public string BusinessActivity {
			get {
				try {
					return obj.GetBusinessActivity();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetBusinessActivity(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The complete XML data from the Delivery Header.
		/// </summary>
		/// <remarks>
		///   This property gives the sender a quick method to interpret the exact XML data of the Delivery Header element.
		/// </remarks>
		[Browsable(true)]
		[Category("RNIFSender")]
		[Description("The complete XML data from the Delivery Header.")]
		[DefaultValue("")]
		public string DeliveryHeaderXML {
			get {
				try {
					return obj.GetDeliveryHeaderXML();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetDeliveryHeaderXML(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The algorithm used to encrypt the EDI data.
		/// </summary>
		/// <remarks>
		///   
		///                     Specifies the corresponding algorithm.  Options (an empty string denotes no encryption):
		///                     <TABLE>
		///                       <TR>
		///                         <TD><B>Code</B></TD>
		///                         <TD><B>Algorithm</B></TD>
		///                       </TR>
		///                       <TR>
		///                         <TD>3DES</TD>
		///                         <TD>Triple DES (168-bit keyblock)</TD>
		///                       </TR>
		///                       <TR>
		///                         <TD>RC2</TD>
		///                         <TD>RC2</TD>
		///                       </TR>
		///                       <TR>
		///                         <TD>BLOWFISH</TD>
		///                         <TD>Blowfish</TD>
		///                       </TR>
		///                       <TR>
		///                         <TD>CAST</TD>
		///                         <TD>Cast</TD>
		///                       </TR>
		///                       <TR>
		///                         <TD>IDEA</TD>
		///                         <TD>IDEA (PGP only)</TD>
		///                       </TR>
		///                     </TABLE>
		///                   
		/// </remarks>
		[Description("The algorithm used to encrypt the EDI data.")]
		[Browsable(true)]
		[DefaultValue("3DES")]
		[Category("RNIFSender")]
		public string EncryptionAlgorithm {
			// The getter and setter go through different inner members, so the value read back is
			// whatever the inner object reports after the set.
			get {
				try {
					return obj.GetEncryptionAlgorithm();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetEncryptionAlgorithm(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The encryption type for RNIF 2.0.
		/// </summary>
		/// <remarks>
		///   If set to etNoEncryption (the default) the content of the message in ServiceContent will not be encrypted or decrypted.
		/// <para>
		///   
		///               If set to etBodyOnly the content of the message in ServiceContent will be encrypted but not the headers.
		///             
		/// </para>
		/// <para>
		///   
		///               If set to etHeadersAndBody the content of the message and the headers in ServiceContent will be encrypted.
		///             
		/// </para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The encryption type for RNIF 2.0.")]
		[DefaultValue(RnifsenderEncryptionTypes.etNoEncryption)]
		[Browsable(false)]
		[Category("RNIFSender")]
		public RnifsenderEncryptionTypes EncryptionType {
			// The stored integer is cast to the enum without a range check. An integer with no
			// named member comes back as an unnamed enum value.
			get {
				try {
					return(RnifsenderEncryptionTypes) obj.GetEncryptionType();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetEncryptionType((int) value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The business role of the entity that originated this message.
		/// </summary>
		/// <remarks>
		///   The role that the default ActionMessageStandard has defined for the entity that originated this <B>ActionMessage</B>.
		/// </remarks>
		[Description("The business role of the entity that originated this message.")]
		[DefaultValue("")]
		[Category("RNIFSender")]
		[Browsable(true)]
		public string FromRole {
			get {
				try {
					return obj.GetFromRole();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetFromRole(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The service that originated this message.
		/// </summary>
		/// <remarks>
		///   The service that the default ActionMessageStandard has defined for the entity that originated this <B>ActionMessage</B>.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("The service that originated this message.")]
		public string FromService {
			get {
				try {
					return obj.GetFromService();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetFromService(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   A universal code describing basic usage for this message.
		/// </summary>
		/// <remarks>
		///   A universal usage code describes the basic purpose of a message within a transaction sequence.
		/// <para>
		///   <B>Code</B> - <B>Value</B>
		/// </para>
		/// <para>
		///   gucTest - Test
		/// </para>
		/// <para>
		///   gucProduction - Production
		/// </para>
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[Description("A universal code describing basic usage for this message.")]
		[DefaultValue(RnifsenderGlobalUsageCodes.gucTest)]
		public RnifsenderGlobalUsageCodes GlobalUsageCode {
			// Same unchecked cast as EncryptionType. The constructor seeds 0 for this property
			// through SetGlobalUsageCode.
			get {
				try {
					return(RnifsenderGlobalUsageCodes) obj.GetGlobalUsageCode();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetGlobalUsageCode((int) value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		/// <remarks>
		///   Use <B>LocalHost</B> to bind the component to a local IP address so it is possible to specify which network interface the component will use to make or accept network connections.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("RNIFSender")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The time at which this message was sent.
		/// </summary>
		/// <remarks>
		///   A string that represents the date and time this message was created.
		/// </remarks>
		[Browsable(true)]
		[Description("The time at which this message was sent.")]
		[Category("RNIFSender")]
		[DefaultValue("")]
		public string MessageDateTime {
			get {
				try {
					return obj.GetMessageDateTime();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetMessageDateTime(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Identity of the entity receiving this message.
		/// </summary>
		/// <remarks>
		///   Set to the identity of the entity receiving this message.
		/// </remarks>
		[Description("Identity of the entity receiving this message.")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("RNIFSender")]
		public string MessageReceiverId {
			get {
				try {
					return obj.GetMessageReceiverId();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetMessageReceiverId(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Location of the entity receiving this message.
		/// </summary>
		/// <remarks>
		///   Set to the location of the entity receiving this message.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[Description("Location of the entity receiving this message.")]
		[DefaultValue("")]
		public string MessageReceiverLocation {
			get {
				try {
					return obj.GetMessageReceiverLocation();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetMessageReceiverLocation(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Identity of the entity that sent this message.
		/// </summary>
		/// <remarks>
		///   Set to the identity of the entity that sent this message.
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Identity of the entity that sent this message.")]
		[Category("RNIFSender")]
		public string MessageSenderId {
			get {
				try {
					return obj.GetMessageSenderId();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetMessageSenderId(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Location of the entity that sent this message.
		/// </summary>
		/// <remarks>
		///   Set to the location of the entity that sent this message.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[Description("Location of the entity that sent this message.")]
		[DefaultValue("")]
		public string MessageSenderLocation {
			get {
				try {
					return obj.GetMessageSenderLocation();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetMessageSenderLocation(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Unique value that identifies this message.
		/// </summary>
		/// <remarks>
		///   This property supplies the tracking identifier for this message.
		/// </remarks>
		[Browsable(true)]
		[Description("Unique value that identifies this message.")]
		[DefaultValue("")]
		[Category("RNIFSender")]
		public string MessageTrackingId {
			get {
				try {
					return obj.GetMessageTrackingId();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetMessageTrackingId(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The action code of the original message.
		/// </summary>
		/// <remarks>
		///   Code specifying the type of action.
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The action code of the original message.")]
		[Category("RNIFSender")]
		public string OriginalActionCode {
			get {
				try {
					return obj.GetOriginalActionCode();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetOriginalActionCode(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The name of the standard used to create the original message.
		/// </summary>
		/// <remarks>
		///   The name of the standard used to create the original message.
		/// </remarks>
		[Description("The name of the standard used to create the original message.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("RNIFSender")]
		public string OriginalMessageStandardName {
			get {
				try {
					return obj.GetOriginalMessageStandardName();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetOriginalMessageStandardName(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The version of the standard used to create the original message.
		/// </summary>
		/// <remarks>
		///   The version of the standard used to create the original message.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[Description("The version of the standard used to create the original message.")]
		[DefaultValue("")]
		public string OriginalMessageStandardVersion {
			get {
				try {
					return obj.GetOriginalMessageStandardVersion();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetOriginalMessageStandardVersion(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Tracking identifier for the original message.
		/// </summary>
		/// <remarks>
		///   This property supplies the tracking identifier for the original message.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[Description("Tracking identifier for the original message.")]
		[DefaultValue("")]
		public string OriginalMessageTrackingId {
			get {
				try {
					return obj.GetOriginalMessageTrackingId();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetOriginalMessageTrackingId(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Identity of the partner.
		/// </summary>
		/// <remarks>
		///   This property supplies the partner identification.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Identity of the partner.")]
		public string PartnerId {
			get {
				try {
					return obj.GetPartnerId();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPartnerId(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Whether or not the partner is known.
		/// </summary>
		/// <remarks>
		///   This property indicates whether the partner is known.
		/// </remarks>
		[Description("Whether or not the partner is known.")]
		[Browsable(true)]
		[Category("RNIFSender")]
		[DefaultValue(false)]
		public bool PartnerKnown {
			get {
				try {
					return obj.IsPartnerKnown();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPartnerKnown(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Location of the partner.
		/// </summary>
		/// <remarks>
		///   This property supplies the location of the partner.
		/// </remarks>
		[Description("Location of the partner.")]
		[Category("RNIFSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string PartnerLocation {
			get {
				try {
					return obj.GetPartnerLocation();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPartnerLocation(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The partner-defined PIP payload binding ID.
		/// </summary>
		/// <remarks>
		///   A unique identifier of the PIP payload that is defined by the PIP partners.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("The partner-defined PIP payload binding ID.")]
		public string PartnerPIPBindingId {
			get {
				try {
					return obj.GetPartnerPIPBindingId();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPartnerPIPBindingId(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   A URL to which replies must be sent if the partner is unknown.
		/// </summary>
		/// <remarks>
		///   This property supplies URL to which replies should be sent if the partner is unknown.  
		/// </remarks>
		[DefaultValue("")]
		[Description("A URL to which replies must be sent if the partner is unknown.")]
		[Category("RNIFSender")]
		[Browsable(true)]
		public string PartnerURL {
			get {
				try {
					return obj.GetPartnerURL();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPartnerURL(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   RosettaNet PIP code of this message.
		/// </summary>
		/// <remarks>
		///   Code that identifies the specific PIP.
		/// </remarks>
		[Browsable(true)]
		[Category("RNIFSender")]
		[Description("RosettaNet PIP code of this message.")]
		[DefaultValue("")]
		public string PIPCode {
			get {
				try {
					return obj.GetPIPCode();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPIPCode(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The Id of this PIP instance.
		/// </summary>
		/// <remarks>
		///   Identifies the business process instance in the sender's process flow engine that generated the message content.
		/// </remarks>
		[Description("The Id of this PIP instance.")]
		[Category("RNIFSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string PIPInstanceId {
			get {
				try {
					return obj.GetPIPInstanceId();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPIPInstanceId(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   RosettaNet PIP version of this message.
		/// </summary>
		/// <remarks>
		///   Version of the PIP identified by the <A HREF="rnifsender.html#prop-pipcode">PIPCode</A> element.
		/// </remarks>
		[Description("RosettaNet PIP version of this message.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("RNIFSender")]
		public string PIPVersion {
			get {
				try {
					return obj.GetPIPVersion();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPIPVersion(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The complete XML data from the Preamble Header.
		/// </summary>
		/// <remarks>
		///   This property gives the sender a quick method to interpret the exact XML data of the preamble element.
		/// </remarks>
		[Browsable(true)]
		[Description("The complete XML data from the Preamble Header.")]
		[Category("RNIFSender")]
		[DefaultValue("")]
		public string PreambleHeaderXML {
			get {
				try {
					return obj.GetPreambleHeaderXML();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetPreambleHeaderXML(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}
		/// <summary>
		///   This property is used to retrieve synchronous reply message content.
		/// </summary>
		/// <remarks>
		///   It exposes the response content for <B>RNIFSender</B> as bytes.
		/// </remarks>
		[Description("This property is used to retrieve synchronous reply message content.")]
		[ReadOnly(true)]
		[Category("RNIFSender")]
		[Browsable(false)]//ReadOnly
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ReplyDataB {
			// Returns the array from the inner object as is, with no copy.
			get {
				try {
					return obj.GetReplyDataB();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}

			}

		}

		/// <summary>
		///   This property is used to retrieve synchronous reply message content.
		/// </summary>
		/// <remarks>
		///   This is a string property. It exposes the response content for <B>RNIFSender</B>.
		/// </remarks>
		[Browsable(true)]
		[Description("This property is used to retrieve synchronous reply message content.")]
		[Category("RNIFSender")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string ReplyData {
			// The reply bytes are turned into text with the component's current charset. Changing
			// that charset changes how the same reply reads.
			get {
				try {
					return ibe160C.Kb.U(obj.GetReplyDataB(), ((ibe160C.um) obj).GetCharset());
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}

			}

		}

		/// <summary>
		///   This property is used to retrieve headers from synchronous reply messages.
		/// </summary>
		/// <remarks>
		///   This is a string property. It exposes the header content for <B>ReplyData</B>
		/// </remarks>
		[Browsable(true)]
		[Description("This property is used to retrieve headers from synchronous reply messages.")]
		[Category("RNIFSender")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string ReplyHeaders {
			get {
				try {
					return obj.GetReplyHeaders();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}
		/// <summary>
		///   Whether or not this message is a reply to another message.
		/// </summary>
		/// <remarks>
		///   If <B>True</B>, set this element to indicate that the message is a reply to another message.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[Description("Whether or not this message is a reply to another message.")]
		[DefaultValue(false)]
		public bool ReplyMessage {
			get {
				try {
					return obj.IsReplyMessage();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetReplyMessage(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Requested response type. Available only in RNIF 2.0.
		/// </summary>
		/// <remarks>
		///   Set this value to indicate the requested type of response.
		/// <para>
		///   <B>Value</B> - <B>Description</B>
		/// </para>
		/// <para>
		///   rtSync - Synchronous
		/// </para>
		/// <para>
		///   rtAsync - Asynchronous
		/// </para>
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("RNIFSender")]
		[Description("Requested response type. Available only in RNIF 2.0.")]
		[DefaultValue(RnifsenderResponseTypes.rtSync)]
		public RnifsenderResponseTypes ResponseType {
			// Unchecked integer-to-enum cast, like EncryptionType.
			get {
				try {
					return(RnifsenderResponseTypes) obj.GetResponseType();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetResponseType((int) value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The RNIF Standard Version used to generate this message.
		/// </summary>
		/// <remarks>
		///   Selects the version of the RosettaNet Implementation Framework used for the message.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The RNIF Standard Version used to generate this message.")]
		[DefaultValue(RnifsenderRNIFVersions.v1)]
		[Browsable(false)]
		[Category("RNIFSender")]
		public RnifsenderRNIFVersions RNIFVersion {
			// Unchecked integer-to-enum cast, like EncryptionType.
			get {
				try {
					return(RnifsenderRNIFVersions) obj.GetRNIFVersion();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetRNIFVersion((int) value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Indicates that security is required when forwarding this message.
		/// </summary>
		/// <remarks>
		///   If true, indicates that security is required when forwarding this message.
		/// </remarks>
		[Category("RNIFSender")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Indicates that security is required when forwarding this message.")]
		public bool SecureTransportRequired {
			get {
				try {
					return obj.IsSecureTransportRequired();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetSecureTransportRequired(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}

			}

		}

		/// <summary>
		///   The PIP message data.
		/// </summary>
		/// <remarks>
		///   The PIP message data. In the case of attachments this is the text content of the attachment (message PIP).
		/// </remarks>
		[Browsable(true)]
		[Description("The PIP message data.")]
		[DefaultValue("")]
		[Category("RNIFSender")]
		public string ServiceContent {
			get {
				try {
					return obj.GetServiceContent();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetServiceContent(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The complete XML data from the Service Header.
		/// </summary>
		/// <remarks>
		///   This property gives the sender a quick method to interpret the exact XML data of the Service Header element.
		/// </remarks>
		[DefaultValue("")]
		[Description("The complete XML data from the Service Header.")]
		[Browsable(true)]
		[Category("RNIFSender")]
		public string ServiceHeaderXML {
			get {
				try {
					return obj.GetServiceHeaderXML();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetServiceHeaderXML(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The code for this signal.
		/// </summary>
		/// <remarks>
		///   Code identifying the signal.
		/// </remarks>
		[Description("The code for this signal.")]
		[DefaultValue("")]
		[Category("RNIFSender")]
		[Browsable(true)]
		public string SignalCode {
			get {
				try {
					return obj.GetSignalCode();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetSignalCode(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Whether or not this message is a signal.
		/// </summary>
		/// <remarks>
		///   If <B>True</B>, indicates that the message is a signal.
		/// </remarks>
		[Category("RNIFSender")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Whether or not this message is a signal.")]
		public bool SignalMessage {
			get {
				try {
					return obj.IsSignalMessage();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetSignalMessage(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The version of this signal.
		/// </summary>
		/// <remarks>
		///   The version of this signal.
		/// </remarks>
		[Category("RNIFSender")]
		[Browsable(true)]
		[Description("The version of this signal.")]
		[DefaultValue("")]
		public string SignalVersion {
			get {
				try {
					return obj.GetSignalVersion();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetSignalVersion(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   Signature algorithm to be used in outgoing messages.
		/// </summary>
		/// <remarks>
		///   Signature algorithm (accepted values "sha-1", "sha-256", "sha-512")
		/// </remarks>
		[Browsable(true)]
		[Category("RNIFSender")]
		[Description("Signature algorithm to be used in outgoing messages.")]
		[DefaultValue("sha-256")]
		public string SignatureAlgorithm {
			get {
				try {
					return obj.GetSignatureAlgorithm();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetSignatureAlgorithm(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The name of the standard used to create this message.
		/// </summary>
		/// <remarks>
		///   The name of the standard used to create this message.
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The name of the standard used to create this message.")]
		[Category("RNIFSender")]
		public string StandardName {
			get {
				try {
					return obj.GetStandardName();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetStandardName(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The version of the standard used to create this message.
		/// </summary>
		/// <remarks>
		///   The version of the standard used to create this message.
		/// </remarks>
		[Browsable(true)]
		[Category("RNIFSender")]
		[Description("The version of the standard used to create this message.")]
		[DefaultValue("")]
		public string StandardVersion {
			get {
				try {
					return obj.GetStandardVersion();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetStandardVersion(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   A timeout for the component.
		/// </summary>
		/// <remarks>
		///   This property indicates the amount of time in seconds until the component times out.
		/// <para>
		///   If the <B>Timeout</B> property is set to <B>0</B>, the component will not time out. In this case the component will block until the requested operation succeeds or an error occurs (e.g. a network error).
		/// </para>
		/// <para>
		///   If the <B>Timeout</B> property is set to a positive value, the component will wait for the operation to complete before returning control. If the configured <B>Timeout</B> expires before the operation completes an error will be returned.
		/// </para>
		/// </remarks>
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		[Category("RNIFSender")]
		[Browsable(true)]
		public int Timeout {
			// Read through a separate interface of the inner object and written through SetTimeout. The
			// constructor seeds 60, matching the DefaultValue attribute. Zero means no timeout.
			get {
				try {
					return ((ibe160C.Jt) obj).GetTimeout();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetTimeout(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The role of the entity receiving this message.
		/// </summary>
		/// <remarks>
		///   The role that the default ActionMessageStandard has defined for the entity receiving this <B>ActionMessage</B>.
		/// </remarks>
		[DefaultValue("")]
		[Category("RNIFSender")]
		[Browsable(true)]
		[Description("The role of the entity receiving this message.")]
		public string ToRole {
			get {
				try {
					return obj.GetToRole();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetToRole(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The service for which this message is bound.
		/// </summary>
		/// <remarks>
		///   The service that the default ActionMessageStandard has defined for the entity receiving this <B>ActionMessage</B>.
		/// </remarks>
		[Browsable(true)]
		[Category("RNIFSender")]
		[DefaultValue("")]
		[Description("The service for which this message is bound.")]
		public string ToService {
			get {
				try {
					return obj.GetToService();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetToService(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}

		/// <summary>
		///   The URL to which requests are sent.
		/// </summary>
		/// <remarks>
		///   The URL of the remote RosettaNet server to which the message is posted.
		/// </remarks>
		[Description("The URL to which requests are sent.")]
		[Browsable(true)]
		[Category("RNIFSender")]
		[DefaultValue("")]
		public string URL {
			get {
				try {
					return obj.GetURL();
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
			set {
				try {
					obj.SetURL(value);
		
				} catch (ibe160C.EdiEngineException ex) {
					throw new InEDIRnifsenderException(ex);
				}
			}
		}



		/// <summary>
		///   Gets the value of the specified configuration setting.
		/// </summary>
		/// <remarks>
		///   This method is used to retrieve the value of a configuration setting.
		/// </remarks>
		public string Config(string configurationString) {
			// A lazy license check runs only when the constructor did not finish one. rtk_pass is
			// set afterwards, so the check runs at most once per instance. The same check opens
			// Post, Reset, ResetHeaders and SetRequestHeader.
			if (!rtk_pass) {
		  ibe160C.n.s(89, typeof(Rnifsender), rtk);
		  rtk_pass = true;
		  }
			// "NodeID" is answered before the inner object is consulted. This key never reaches
			// the inner settings.
			if (configurationString=="NodeID") return ibe160C.J.m();
			try {
				// Every other setting name is passed to the inner object. Its errors are rethrown
				// as InEDIRnifsenderException.
				return ((ibe160C.um) obj).Config(configurationString);
			} catch (ibe160C.EdiEngineException ex) {
				throw new InEDIRnifsenderException(ex);
			}
		}
		/// <summary>
		///   Sends a message to the remote server.
		/// </summary>
		/// <remarks>
		///   The message should be set up through the properties of the component before this method is called; it is then delivered to <A HREF="rnifsender.html#prop-url">URL</A>.
		/// </remarks>
		public void Post() {
			if (!rtk_pass) {
		  ibe160C.n.s(89, typeof(Rnifsender), rtk);
		  rtk_pass = true;
		  }
			try {
				// The call blocks the caller. Events raised during the post fire on this thread,
				// or are marshalled through InvokeThrough.
				obj.Post();
			} catch (ibe160C.EdiEngineException ex) {
				throw new InEDIRnifsenderException(ex);
			}
		}

		/// <summary>
		///   Resets the component.
		/// </summary>
		/// <remarks>
		///   This method is used to reset the state of the component.
		/// </remarks>
		public void Reset() {
			if (!rtk_pass) {
		  ibe160C.n.s(89, typeof(Rnifsender), rtk);
		  rtk_pass = true;
		  }
			try {
				// Reset and ResetHeaders call different inner members, so clearing headers does
				// not clear the rest of the message state.
				obj.ca();
			} catch (ibe160C.EdiEngineException ex) {
				throw new InEDIRnifsenderException(ex);
			}
		}

		/// <summary>
		///   Resets the RNIFSender component headers.
		/// </summary>
		/// <remarks>
		///   This method is used to clear all header fields.
		/// </remarks>
		public void ResetHeaders() {
			if (!rtk_pass) {
		  ibe160C.n.s(89, typeof(Rnifsender), rtk);
		  rtk_pass = true;
		  }
			try {
				obj.ResetHeaders();
			} catch (ibe160C.EdiEngineException ex) {
				throw new InEDIRnifsenderException(ex);
			}
		}

		/// <summary>
		///   Sets a header of the HTTP request.
		/// </summary>
		/// <remarks>
		/// <para>
		///   <B>Header</B> is the header to add or modify in the HTTP request.
		/// </para>
		/// <para>
		///   <B>Value</B> is the value of the header <B>Header</B>.
		/// </para>
		/// </remarks>
		public void SetRequestHeader(string header, string value) {
			if (!rtk_pass) {
		  ibe160C.n.s(89, typeof(Rnifsender), rtk);
		  rtk_pass = true;
		  }
			try {
				// The header and value are passed through without checks. Whether a repeated
				// header replaces the earlier value or adds another one depends on the inner
				// object.
				obj.SetRequestHeader(header, value);
			} catch (ibe160C.EdiEngineException ex) {
				throw new InEDIRnifsenderException(ex);
			}
		}

	}
}
