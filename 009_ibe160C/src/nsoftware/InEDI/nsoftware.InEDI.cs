namespace nsoftware.InEDI {
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Resources;
	using ibe160C;

	// Event parameter class definitions.

	/// <summary>The argument type for the OnConnectionStatus event of As1sender.</summary>
	public class As1senderConnectionStatusEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;
		/// <summary>The type of connection event which occurred.</summary>
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		internal string _ConnectionEvent;
		/// <summary>The status code associated with this event.</summary>
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode;
		/// <summary>A description of the event.</summary>
		public string Description { get { return _Description; } }
		internal string _Description;
	}

	/// <summary>The argument type for the OnEndTransfer event of As1sender.</summary>
	public class As1senderEndTransferEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;

		public As1senderEndTransferEventArgs() {
		}
	}

	/// <summary>The argument type for the OnError event of As1sender.</summary>
	public class As1senderErrorEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;
		/// <summary>The error code.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode;
		/// <summary>Returns a description of the error.</summary>
		public string Description { get { return _Description; } }
		internal string _Description;
	}

	/// <summary>The argument type for the OnHeader event of As1sender.</summary>
	public class As1senderHeaderEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;
		/// <summary>The name of the header field that was received.</summary>
		public string Field { get { return _Field; } }
		internal string _Field;
		/// <summary>The value of the header field that was received.</summary>
		public string Value { get { return _Value; } }
		internal string _Value;
	}

	/// <summary>The argument type for the OnLog event of As1sender.</summary>
	public class As1senderLogEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;
		/// <summary>Displays the log type.</summary>
		public string LogType { get { return _LogType; } }
		internal string _LogType;
		/// <summary>Displays the log message.</summary>
		public byte[] LogMessageB { get { return _LogMessageB; } }
		internal byte[] _LogMessageB;
	}

	/// <summary>The argument type for the OnPITrail event of As1sender.</summary>
	public class As1senderPITrailEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;
		/// <summary>The direction of the traced communication.</summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;
		/// <summary>The communications message.</summary>
		public string Message { get { return _Message; } }
		internal string _Message;
	}

	/// <summary>The argument type for the OnSSLServerAuthentication event of As1sender.</summary>
	public class As1senderSSLServerAuthenticationEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;
		/// <summary>Contains the server certificate.</summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		internal byte[] _CertEncodedB;
		/// <summary>Contains the name of the server to which the client connected.</summary>
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertSubject;
		/// <summary>Contains the name of the entity that issued the certificate.</summary>
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _CertIssuer;
		/// <summary>A string that describes the status of the connection attempt.</summary>
		public string Status { get { return _Status; } }
		internal string _Status;
		/// <summary>Instructs the component to either accept or disconnect from the host.</summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal bool _Accept;
	}

	/// <summary>The argument type for the OnSSLStatus event of As1sender.</summary>
	public class As1senderSSLStatusEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;
		/// <summary>Contains status information about the connection.</summary>
		public string Message { get { return _Message; } }
		internal string _Message;
	}

	/// <summary>The argument type for the OnStartTransfer event of As1sender.</summary>
	public class As1senderStartTransferEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;

		public As1senderStartTransferEventArgs() {
		}
	}

	/// <summary>The argument type for the OnTransfer event of As1sender.</summary>
	public class As1senderTransferEventArgs : System.EventArgs {
		/// <summary>The Charset of the strings sent to the control.</summary>
		public string Charset { get { return _Charset; } set { _Charset = value; } }
		internal string _Charset;
		/// <summary>The total number of bytes of the data stream that have been transferred (uploaded or downloaded) to date.</summary>
		public long BytesTransferred { get { return _BytesTransferred; } }
		internal long _BytesTransferred;
	}

	#pragma warning disable 1591

	/// <summary>This component provides an easy interface for sending AS1 encrypted and/or signed messages over the Internet.</summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(nsoftware.InEDI.As1senderExtraValues))]
	public class As1sender : System.ComponentModel.Component, IuY, JS {
		private As1SenderEngine obj;
		private static readonly object licenseManagerLock = new object();
		private object syncObj;
		private string rtk;
		private System.ComponentModel.License lob = null;

		private static object httpCtx = null;
		/// <summary>
		/// Always returns null; GetHttpContext falls back to it when httpCtx is null.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		private static object GetHttpContext() {
			// Any exception while probing is treated as there being no context.
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		public As1sender() : this(null, null) { }
		public As1sender(string rtk) : this(null, rtk) { }
		public As1sender(System.ComponentModel.IContainer container) : this(container, null) { }
		private bool rtk_pass = false;
		/// <summary>
		/// The constructor applies defaults before any license check, so the property defaults
		/// below hold even if validation later throws.
		/// </summary>
		public As1sender(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {container.Add(this);}
			try {
				syncObj = new object();
				obj = new As1SenderEngine(this, syncObj);
				// Each setter call here matches a public property's DefaultValue attribute.
				// Change a default in both places or
				// the designer will serialize values that look like changes.
				obj.SetCompressionFormat(0);
				obj.SetEncryptionAlgorithm("3DES");
				obj.SetFrom("");
				((As2SenderEngine)obj).SetLogDirectory("");
				obj.SetMailServer("");
				// This string must stay identical to the DefaultValue on MDNOptions; otherwise the
				// designer treats the constructed value as non-default and writes it into
				// generated code.
				obj.SetMDNOptions("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1");
				obj.SetMDNTo("");
				obj.SetOriginalContentMIC("");
				obj.SetPassword("");
				obj.SetSendTo("");
				obj.SetSignatureAlgorithm("sha-256");
				// This raw value has to stay in step with the
				// sslNone default declared on the SSLStartMode property.
				obj.SetSSLStartMode(3);
				obj.SetSubject("AS1 Message");
				obj.SetUser("");
			} catch (EdiEngineException) { }
			// License handling has three exclusive paths: um.T() passing, an explicit runtime key,
			// or LicenseManager validation. Only the last keeps a License object in lob.
			if (um.T()) {
				rtk_pass = true;
			} else {
			// A caller-supplied key is stored first so RuntimeLicense returns it without
			// recomputing, and rtk_pass is set so the public methods skip their lazy check.
			if (rtk != null) {
				this.rtk = rtk; n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;
			} else {
			// This path only runs when GetHttpContext returns non-null and the license context is
			// in runtime mode.
			if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {	
				// The lock on the LicenseManager type serializes the temporary swap of the
				// process-wide CurrentContext, so concurrent constructors never see each other's
				// context.
				lock(typeof(System.ComponentModel.LicenseManager)) {
				System.ComponentModel.LicenseContext o = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					// CurrentContext is replaced only for this one Validate call. LockContext
					// stops other code from changing it while the swap is in effect.
					System.ComponentModel.LicenseManager.CurrentContext = new f();
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.InEDI.As1sender), this);
				} catch (Exception e1) {
				} finally {
					// Unlock must come before the original context is restored, because
					// CurrentContext cannot be assigned while the context is locked. Doing this in
					// finally keeps the process-wide state intact even if Validate throws.
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = o;
				}
				}
			} else {
				// LicenseManager.Validate throws LicenseException on failure, so on this path a
				// failed check aborts construction. The returned License is kept so it can be
				// disposed with the component.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.InEDI.As1sender), this);
			}}}
		}
		/// <summary>
		/// lob is cleared after disposal so a second Dispose call does not dispose it again. obj is
		/// not cleared and gets its Dispose call each time.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose(); lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[Category("AS1Sender")]
		public string RuntimeLicense {
			get {
				// A non-empty key is cached and returned as is. An empty one is treated as missing
				// and recomputed on every get.
				if (rtk != null && rtk.Length > 0) return rtk;
				// The ref argument's value is ignored, and any failure leaves rtk unchanged, so
				// the getter never throws.
				try { int i = 0; rtk = n.E(95, typeof(nsoftware.InEDI.As1sender), ref i); } catch (Exception e1) {}
				// The getter never returns null; a missing key reads back as an empty string.
				return (rtk == null) ? "" : rtk; 
			}
			// Null or empty assignments are ignored, so the designer writing back the "" default
			// does not erase a key. "-" is the only way to clear the key to null.
			set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null;}
		}
	
		/// <summary>
		/// MyDispose runs before base.Dispose, and the finally ensures base cleanup happens even if
		/// releasing the license or obj throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[ParenthesizePropertyName(true)]
		[DefaultValue("EDI Integrator 2016 - www.nsoftware.com")]
		[Editor(typeof(nsoftware.InEDI.AboutAs1senderTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The build text here differs from the DefaultValue string, and the setter discards
			// input, so assignments from serialized designer code have no effect.
			get { return "EDI Integrator 2016 [Build 7259]"; }
			set { }
		}
		/// <summary>Fired to indicate changes in connection state.</summary>
		public delegate void OnConnectionStatusHandler(object sender, As1senderConnectionStatusEventArgs e);
		/// <summary>Fired to indicate changes in connection state.</summary>
		[Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		/// <summary>Fired when the message text completes transferring.</summary>
		public delegate void OnEndTransferHandler(object sender, As1senderEndTransferEventArgs e);
		/// <summary>Fired when the message text completes transferring.</summary>
		[Description("Fired when the message text completes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		/// <summary>Information about errors during data delivery.</summary>
		public delegate void OnErrorHandler(object sender, As1senderErrorEventArgs e);
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>Fired for every message header being retrieved.</summary>
		public delegate void OnHeaderHandler(object sender, As1senderHeaderEventArgs e);
		/// <summary>Fired for every message header being retrieved.</summary>
		[Description("Fired for every message header being retrieved.")]
		public event OnHeaderHandler OnHeader;
		/// <summary>Fires with log information during processing.</summary>
		public delegate void OnLogHandler(object sender, As1senderLogEventArgs e);
		/// <summary>Fires with log information during processing.</summary>
		[Description("Fires with log information during processing.")]
		public event OnLogHandler OnLog;
		/// <summary>Traces the commands sent to the mail server, and the respective replies.</summary>
		public delegate void OnPITrailHandler(object sender, As1senderPITrailEventArgs e);
		/// <summary>Traces the commands sent to the mail server, and the respective replies.</summary>
		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		public delegate void OnSSLServerAuthenticationHandler(object sender, As1senderSSLServerAuthenticationEventArgs e);
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary>Shows the progress of the secure connection.</summary>
		public delegate void OnSSLStatusHandler(object sender, As1senderSSLStatusEventArgs e);
		/// <summary>Shows the progress of the secure connection.</summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		/// <summary>Fired when the message text starts transferring (on either a send or receive).</summary>
		public delegate void OnStartTransferHandler(object sender, As1senderStartTransferEventArgs e);
		/// <summary>Fired when the message text starts transferring (on either a send or receive).</summary>
		[Description("Fired when the message text starts transferring (on either a send or receive).")]
		public event OnStartTransferHandler OnStartTransfer;
		/// <summary>Fired while the message text gets transferred to or from MailServer .</summary>
		public delegate void OnTransferHandler(object sender, As1senderTransferEventArgs e);
		/// <summary>Fired while the message text gets transferred to or from MailServer .</summary>
		[Description("Fired while the message text gets transferred to or from MailServer .")]
		public event OnTransferHandler OnTransfer;
	
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null), Browsable(true)]
		public Control InvokeThrough { get { return invoker;} set {invoker = value;}}
		private Control invoker;
	
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public Object SyncRoot { get { return ((um)obj).GetSyncRoot(); } set { ((TcpClientEngineBase)obj).SetSyncRoot(value); } }
	
		#pragma warning restore 1591

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description){
			// Every Fire method follows the same pattern. Args are built only when a handler is
			// attached, Charset is taken from obj, and the handler runs on the InvokeThrough
			// control's thread when that is required, otherwise directly on the calling thread.
			if (this.OnConnectionStatus != null) {
				As1senderConnectionStatusEventArgs e = new As1senderConnectionStatusEventArgs();
				// Charset is read when the event fires, so a Config change between events is
				// reflected in the next one.
				e._Charset = ((um)obj).GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// When the marshalled call is needed, the work happens under syncObj.
					// BeginInvoke is polled with wx.J(syncObj, 10) until it completes instead of
					// blocking on Invoke. EndInvoke then rethrows any exception raised by the
					// handler, so it reaches the catch below.
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnConnectionStatus, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnConnectionStatus(this, e);
					}
				} catch (Exception e1) {
					// A handler exception is wrapped with code -1 and its message prefixed,
					// reported through OnError if attached, and then passed to obj.z. It does not
					// propagate out of this method directly.
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						// OnError is called directly here, not through the invoker, so it runs on
						// the firing thread even when InvokeThrough is set.
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(){
			if (this.OnEndTransfer != null) {
				As1senderEndTransferEventArgs e = new As1senderEndTransferEventArgs();
				e._Charset = ((um)obj).GetCharset();
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnEndTransfer, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnEndTransfer(this, e);
					}
				} catch (Exception e1) {
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description){
			if (this.OnError != null) {
				As1senderErrorEventArgs e = new As1senderErrorEventArgs();
				e._Charset = ((um)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnError, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnError(this, e);
					}
				} catch (Exception e1) {
					// FireError's own catch does not raise OnError again, so a throwing error
					// handler cannot re-enter itself; the failure only reaches obj.z.
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					obj.z(e2);
				}
				
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value){
			if (this.OnHeader != null) {
				As1senderHeaderEventArgs e = new As1senderHeaderEventArgs();
				e._Charset = ((um)obj).GetCharset();
				e._Field = field;
				e._Value = value;
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnHeader, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnHeader(this, e);
					}
				} catch (Exception e1) {
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage){
			if (this.OnLog != null) {
				As1senderLogEventArgs e = new As1senderLogEventArgs();
				e._Charset = ((um)obj).GetCharset();
				e._LogType = logType;
				// The log bytes are passed by reference, not copied, so a handler that changes the
				// array changes what the caller holds.
				e._LogMessageB = logMessage;
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnLog, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnLog(this, e);
					}
				} catch (Exception e1) {
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message){
			if (this.OnPITrail != null) {
				As1senderPITrailEventArgs e = new As1senderPITrailEventArgs();
				e._Charset = ((um)obj).GetCharset();
				e._Direction = direction;
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnPITrail, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnPITrail(this, e);
					}
				} catch (Exception e1) {
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept){
			if (this.OnSSLServerAuthentication != null) {
				As1senderSSLServerAuthenticationEventArgs e = new As1senderSSLServerAuthenticationEventArgs();
				e._Charset = ((um)obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept is a one-element array acting as an in/out parameter. Element 0 supplies
				// the initial Accept value and receives the handler's decision.
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnSSLServerAuthentication, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnSSLServerAuthentication(this, e);
					}
				} catch (Exception e1) {
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				// The write-back sits outside the try, so even when the handler throws, whatever
				// Accept held at that moment is returned to the caller. With no handler attached,
				// accept[0] is left untouched.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message){
			if (this.OnSSLStatus != null) {
				As1senderSSLStatusEventArgs e = new As1senderSSLStatusEventArgs();
				e._Charset = ((um)obj).GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnSSLStatus, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnSSLStatus(this, e);
					}
				} catch (Exception e1) {
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(){
			if (this.OnStartTransfer != null) {
				As1senderStartTransferEventArgs e = new As1senderStartTransferEventArgs();
				e._Charset = ((um)obj).GetCharset();
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnStartTransfer, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnStartTransfer(this, e);
					}
				} catch (Exception e1) {
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				
			}
		}

		/// <summary>Used internally - app should not call.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(long bytesTransferred){
			if (this.OnTransfer != null) {
				As1senderTransferEventArgs e = new As1senderTransferEventArgs();
				e._Charset = ((um)obj).GetCharset();
				e._BytesTransferred = bytesTransferred;
				try {
					if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						IAsyncResult __wait = invoker.BeginInvoke(this.OnTransfer, new object[] {this, e});
						while(!__wait.IsCompleted) wx.J(syncObj, 10);
						invoker.EndInvoke(__wait);
					  }
					} else {
						this.OnTransfer(this, e);
					}
				} catch (Exception e1) {
					EdiEngineException e2 = new EdiEngineException(e1, -1, "External application error: " + e1.Message);
					if (this.OnError != null) {
						As1senderErrorEventArgs e3 = new As1senderErrorEventArgs();
						e3._ErrorCode = e2.U(); e3._Description = e2.w(); this.OnError(this, e3);
					}
					obj.z(e2);
				}
				
			}
		}


/// <summary>Collection of files attached to the current message.</summary>
	/// <remarks>Note that EDI files can also be added as attachments if needed.</remarks>
	[Description("Collection of files attached to the current message.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Browsable(false)]
	[Category("AS1Sender")]
	public EDIAttachmentList Attachments { get { try { return new EDIAttachmentList(obj.GetAttachments(), false); } catch (EdiEngineException e) { throw new nsoftware.InEDI.InEDIException(e); } } }
	/// <summary>The EDI or other data to be sent.</summary>
	[Description("The EDI or other data to be sent.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("AS1Sender")]
	public EDIData EDIData { get { try { Ivx retVal__ = ((As2SenderEngine)obj).GetEDIData(); return (retVal__ == null) ? null : (new EDIData(retVal__)); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetEDIData((value == null) ? null : value.Unwrap()); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>
	/// The designer serializes EDIData only when it is non-null. The other ShouldSerialize methods
	/// below follow the same rule for their properties.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeEDIData() {
		return (this.EDIData == null) ? false : true;
	}

	/// <summary>A set of properties related to firewall access.</summary>
	/// <remarks>Use this property to set information about an external firewall through which to tunnel the connection. This includes the address of the firewall host, the firewall type, port number, and username and password (if required).</remarks>
	[Description("A set of properties related to firewall access.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("AS1Sender")]
	public Firewall Firewall { get { try { FirewallSettings retVal__ = obj.GetFirewall(); return (retVal__ == null) ? null : (new Firewall(retVal__)); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetFirewall((value == null) ? null : value.Unwrap()); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() {
		return (this.Firewall == null) ? false : true;
	}

	/// <summary>The MDN receipt returned from the server.</summary>
	/// <remarks>Check this property to get information about the MDN receipt returned by the server.</remarks>
	[Description("The MDN receipt returned from the server.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("AS1Sender")]
	public MDNReceipt MDNReceipt { get { try { Ilx retVal__ = obj.GetMDNReceipt(); return (retVal__ == null) ? null : (new MDNReceipt(retVal__)); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetMDNReceipt((value == null) ? null : value.Unwrap()); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeMDNReceipt() {
		return (this.MDNReceipt == null) ? false : true;
	}

	/// <summary>The public key certificate for the MDN receipt signature.</summary>
	/// <remarks>Use this property to set the certificate for your recipient's MDN receipt signature. This is the public key certificate.</remarks>
	[Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(UITypeEditor))]
	[Description("The public key certificate for the MDN receipt signature.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("AS1Sender")]
	public Certificate ReceiptSignerCert { get { try { CertificateObject retVal__ = ((As2SenderEngine)obj).GetReceiptSignerCert(); return (retVal__ == null) ? null : (new Certificate(retVal__)); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetReceiptSignerCert((value == null) ? null : value.Unwrap()); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeReceiptSignerCert() {
		return (ReceiptSignerCert == null) ? false : true;
	}

	/// <summary>The public key certificates of the recipients for this message.</summary>
	/// <remarks>Use this property to set the certificate to encrypt the message with. This is the public key certificate for the person this message is being sent to.</remarks>
	[Description("The public key certificates of the recipients for this message.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Browsable(false)]
	[Category("AS1Sender")]
	public CertificateList RecipientCerts { get { try { return new CertificateList(obj.GetRecipientCerts(), false); } catch (EdiEngineException e) { throw new nsoftware.InEDI.InEDIException(e); } } }

	/// <summary>Contains the certificate to use when signing messages.</summary>
	/// <remarks>Use this property to set the certificate to sign messages with. This is the private key for the certificate.</remarks>
	[Description("Contains the certificate to use when signing messages.")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(UITypeEditor))]
	[Category("AS1Sender")]
	public Certificate SigningCert { get { try { CertificateObject retVal__ = obj.GetSigningCert(); return (retVal__ == null) ? null : (new Certificate(retVal__)); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetSigningCert((value == null) ? null : value.Unwrap()); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSigningCert() {
		return (SigningCert == null) ? false : true;
	}

	/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
	/// <remarks>Use this property to set a certificate that will be accepted automatically if the server certificate matches it.</remarks>
	[Browsable(true)]
	[Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(UITypeEditor))]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("AS1Sender")]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	public Certificate SSLAcceptServerCert { get { try { CertificateObject retVal__ = obj.GetSSLAcceptServerCert(); return (retVal__ == null) ? null : (new Certificate(retVal__)); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetSSLAcceptServerCert((value == null) ? null : value.Unwrap()); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() {
		return (SSLAcceptServerCert == null) ? false : true;
	}

	/// <summary>The certificate to be used during SSL negotiation.</summary>
	/// <remarks>Use this property to set the client certificate when client certificate authentication is required by the server.</remarks>
	[Browsable(true)]
	[Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(UITypeEditor))]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("The certificate to be used during SSL negotiation.")]
	[Category("AS1Sender")]
	public Certificate SSLCert { get { try { CertificateObject retVal__ = obj.GetSSLCert(); return (retVal__ == null) ? null : (new Certificate(retVal__)); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetSSLCert((value == null) ? null : value.Unwrap()); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {
		return (SSLCert == null) ? false : true;
	}

	/// <summary>The server certificate for the last established connection.</summary>
	/// <remarks>This property, read-only, will contain the server certificate for the last-established connection.</remarks>
	[Description("The server certificate for the last established connection.")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("AS1Sender")]
	public Certificate SSLServerCert { get { try { CertificateObject retVal__ = obj.GetSSLServerCert(); return (retVal__ == null) ? null : (new Certificate(retVal__)); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>
	/// SSLServerCert is read-only and reflects the last connection, so it is never written to
	/// designer code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() {
		return false;
	}

	/// <summary>The compression format (if any) to use.</summary>
	/// <remarks>This property will specify whether the EDI data should be compressed, and if so, what compression method to use.</remarks>
	[DefaultValue(As1senderCompressionFormats.cfNone)]
	[Browsable(true)]
	[Description("The compression format (if any) to use.")]
	[Category("AS1Sender")]
	public As1senderCompressionFormats CompressionFormat { get { try { return (As1senderCompressionFormats)((As2SenderEngine)obj).GetCompressionFormat(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetCompressionFormat((int)value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>Shows whether the component is connected.</summary>
	/// <remarks>Set this property to True to create a connection to the mail server, using the connection parameters initially entered. Set this property to False to close the connection.</remarks>
	[Description("Shows whether the component is connected.")]
	[Category("AS1Sender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(false)]
	[Browsable(false)]
	public bool Connected { get { try { return obj.IsConnected(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetConnected(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The algorithm used to encrypt the EDI data.</summary>
	/// <remarks>Used to specify what encryption algorithm to use to encrypt this message.</remarks>
	[DefaultValue("3DES")]
	[Description("The algorithm used to encrypt the EDI data.")]
	[Browsable(true)]
	[Category("AS1Sender")]
	public string EncryptionAlgorithm { get { try { return ((As2SenderEngine)obj).GetEncryptionAlgorithm(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetEncryptionAlgorithm(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The sender of the original message.</summary>
	/// <remarks>Use this property to set the complete email address of the user sending the message. This may appear on the recipient's computer in the Inbox folder to indicate who the message is from.  Note that you may also prefix this with an optional free-form name of the user.</remarks>
	[DefaultValue("")]
	[Description("The sender of the original message.")]
	[Browsable(true)]
	[Category("AS1Sender")]
	public string From { get { try { return obj.GetFrom(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetFrom(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
	/// <remarks><para>Use this property to specify the local network interface for initiating connections.  This is particularly useful for machines with multiple IP addresses assigned to the same physical network interface.</para><para>Valid settings include any host or user-defined name that is capable of being resolved to a valid local IP interface, or a string representation of the IP address itself.</para></remarks>
	[DefaultValue("")]
	[Category("AS1Sender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(true)]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	public string LocalHost { get { try { return obj.GetLocalHost(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetLocalHost(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The path to a directory for logging.</summary>
	/// <remarks><para>This property specifies the directory where log files will be placed. The name of the file written is available through the <code>LogFile</code> property.</para></remarks>
	[Browsable(true)]
	[Description("The path to a directory for logging.")]
	[DefaultValue("")]
	[Category("AS1Sender")]
	public string LogDirectory { get { try { return obj.GetLogDirectory(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { ((As2SenderEngine)obj).SetLogDirectory(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The log file written.</summary>
	/// <remarks>This property contains the name of the active log file.</remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	[Description("The log file written.")]
	[Category("AS1Sender")]
	[DefaultValue("")]
	public string LogFile { get { try { return obj.GetLogFile(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The value of the Cc header of the mail message.</summary>
	/// <remarks>The value of the Cc header of the mail message.</remarks>
	[Description("The value of the Cc header of the mail message.")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("AS1Sender")]
	[DefaultValue("")]
	public string MailMessageCc { get { try { return obj.GetMailMessageCc(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The number of messages waiting in the mailbox.</summary>
	/// <remarks>Once a connection to the server is established, this property is automatically set to the number of messages waiting in the user's mailbox.</remarks>
	[ReadOnly(true)]
	[Description("The number of messages waiting in the mailbox.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(true)]
	[Category("AS1Sender")]
	[DefaultValue(0)]
	public int MailMessageCount { get { try { return obj.GetMailMessageCount(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The message date for the currently selected message.</summary>
	/// <remarks>The message date for the currently selected message.</remarks>
	[DefaultValue("")]
	[Description("The message date for the currently selected message.")]
	[Category("AS1Sender")]
	[Browsable(true)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string MailMessageDate { get { try { return obj.GetMailMessageDate(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The sender of the mail message.</summary>
	/// <remarks>The sender of the mail message.</remarks>
	[Description("The sender of the mail message.")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	[Browsable(true)]
	[Category("AS1Sender")]
	public string MailMessageFrom { get { try { return obj.GetMailMessageFrom(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The message headers for the currently selected message.</summary>
	/// <remarks>The message headers for the currently selected message.</remarks>
	[DefaultValue("")]
	[ReadOnly(true)]
	[Description("The message headers for the currently selected message.")]
	[Browsable(true)]
	[Category("AS1Sender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string MailMessageHeaders { get { try { return obj.GetMailMessageHeaders(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The message number on the incoming mail server.</summary>
	/// <remarks>Use this property to select a new message from the mail server.</remarks>
	[DefaultValue(0)]
	[Description("The message number on the incoming mail server.")]
	[Browsable(false)]
	[Category("AS1Sender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int MailMessageNumber { get { try { return obj.GetMailMessageNumber(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetMailMessageNumber(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The value of the ReplyTo header of the mail message.</summary>
	/// <remarks>The value of the ReplyTo header of the mail message.</remarks>
	[ReadOnly(true)]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The value of the ReplyTo header of the mail message.")]
	[Category("AS1Sender")]
	[Browsable(true)]
	public string MailMessageReplyTo { get { try { return obj.GetMailMessageReplyTo(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The size of the mail message.</summary>
	/// <remarks>The size of the mail message.</remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(0)]
	[Browsable(true)]
	[Description("The size of the mail message.")]
	[Category("AS1Sender")]
	[ReadOnly(true)]
	public int MailMessageSize { get { try { return obj.GetMailMessageSize(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The subject of the mail message.</summary>
	/// <remarks>The subject of the mail message.</remarks>
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("AS1Sender")]
	[ReadOnly(true)]
	[Browsable(true)]
	[Description("The subject of the mail message.")]
	public string MailMessageSubject { get { try { return obj.GetMailMessageSubject(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The text of the mail message.</summary>
	/// <remarks>The text of the mail message.</remarks>
	[Description("The text of the mail message.")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("AS1Sender")]
	[ReadOnly(true)]
	[Browsable(true)]
	public string MailMessageText { get { try { return obj.GetMailMessageText(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The recipient of the mail message.</summary>
	/// <remarks>The recipient of the mail message.</remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	[Browsable(true)]
	[Description("The recipient of the mail message.")]
	[DefaultValue("")]
	[Category("AS1Sender")]
	public string MailMessageTo { get { try { return obj.GetMailMessageTo(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The unique id of the mail message.</summary>
	/// <remarks>The unique id of the mail message. Not supported by all servers.</remarks>
	[Description("The unique id of the mail message.")]
	[DefaultValue("")]
	[Category("AS1Sender")]
	[Browsable(true)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string MailMessageUID { get { try { return obj.GetMailMessageUID(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The address of your mail server.</summary>
	/// <remarks><para>This property specifies the hostname or IP address of the mail server.</para><para>The <code>Connect</code> method will connect to this mail server.</para></remarks>
	[Browsable(true)]
	[Description("The address of your mail server.")]
	[DefaultValue("")]
	[Category("AS1Sender")]
	public string MailServer { get { try { return obj.GetMailServer(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetMailServer(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>Used to indicate the options requested for the MDN receipt.</summary>
	/// <remarks>This property sets the values of the Disposition-Notification-Options header to return with the MDN receipt.</remarks>
	[DefaultValue("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1")]
	[Browsable(true)]
	[Category("AS1Sender")]
	[Description("Used to indicate the options requested for the MDN receipt.")]
	public string MDNOptions { get { try { return obj.GetMDNOptions(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetMDNOptions(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The system to which an MDN should be directed.</summary>
	/// <remarks>Use this property to specify the address to which the Message Disposition Notification should be returned.</remarks>
	[Description("The system to which an MDN should be directed.")]
	[Browsable(true)]
	[Category("AS1Sender")]
	[DefaultValue("")]
	public string MDNTo { get { try { return ((As2SenderEngine)obj).GetMDNTo(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetMDNTo(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The Id of the message.</summary>
	/// <remarks>Used to set the Message ID for the Sent message. This is the unique identifier used when replying with a Message Disposition Notification (MDN).</remarks>
	[Description("The Id of the message.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[DefaultValue("")]
	[Category("AS1Sender")]
	public string MessageId { get { try { return obj.GetMessageId(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetMessageId(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The Message Integrity Check(s) (one-way hash) of the outgoing message.</summary>
	/// <remarks>Use this property to set the original content MIC from the outgoing message.</remarks>
	[DefaultValue("")]
	[Browsable(true)]
	[Category("AS1Sender")]
	[Description("The Message Integrity Check(s) (one-way hash) of the outgoing message.")]
	public string OriginalContentMIC { get { try { return ((As2SenderEngine)obj).GetOriginalContentMIC(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetOriginalContentMIC(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The password for your incoming mail server.</summary>
	/// <remarks>This property specifies the password associated with the <code>User</code>.</remarks>
	[Browsable(true)]
	[Description("The password for your incoming mail server.")]
	[DefaultValue("")]
	[Category("AS1Sender")]
	public string Password { get { try { return obj.GetPassword(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetPassword(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The recipient of the message.</summary>
	/// <remarks>Use this property to set the email address of the user to whom the email is to be sent. Note that you may also prefix this with a free-form name of the recipient.</remarks>
	[Browsable(true)]
	[Description("The recipient of the message.")]
	[Category("AS1Sender")]
	[DefaultValue("")]
	public string SendTo { get { try { return obj.GetSendTo(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetSendTo(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>Signature algorithm to be used in outgoing messages.</summary>
	/// <remarks>Use this property to set the signature algorithm to be used in creating a signature to send with outgoing messages.</remarks>
	[DefaultValue("sha-256")]
	[Description("Signature algorithm to be used in outgoing messages.")]
	[Category("AS1Sender")]
	[Browsable(true)]
	public string SignatureAlgorithm { get { try { return obj.GetSignatureAlgorithm(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetSignatureAlgorithm(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>Determines how the component starts the SSL negotiation. By default, SSL will not be used.</summary>
	/// <remarks>This property determines how the component secures the connection to the mail server.</remarks>
	[Category("AS1Sender")]
	[Browsable(true)]
	[Description("Determines how the component starts the SSL negotiation. By default, SSL will not be used.")]
	[DefaultValue(As1senderSSLStartModes.sslNone)]
	public As1senderSSLStartModes SSLStartMode { get { try { return (As1senderSSLStartModes)obj.GetSSLStartMode(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetSSLStartMode((int)value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The subject of the message.</summary>
	/// <remarks>Use this property to set the subject of the email message. This may appear on the recipient's computer in the Inbox folder next to the name of the message's author.</remarks>
	[DefaultValue("AS1 Message")]
	[Description("The subject of the message.")]
	[Category("AS1Sender")]
	[Browsable(true)]
	public string Subject { get { try { return obj.GetSubject(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetSubject(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
	/// <summary>The username for your incoming mail server.</summary>
	/// <remarks>Set the <code>User</code> property with your username.</remarks>
	[Browsable(true)]
	[Description("The username for your incoming mail server.")]
	[DefaultValue("")]
	[Category("AS1Sender")]
	public string User { get { try { return obj.GetUser(); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } set { try { obj.SetUser(value); } catch (EdiEngineException e__) { throw new nsoftware.InEDI.InEDIAs1senderException(e__); } } }
		/// <summary>Returns information about the current component version, or assigns a user-defined string to the component.</summary>
		/// <param name="configurationString">A configuration keyword.</param>
		/// <returns>The value of the keyword.</returns>
	public string Config(string configurationString) {
		// Every public method runs the key check from the constructor's runtime-key path lazily,
		// once per instance, the first time any method is called when the constructor did not
		// already pass it.
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		// "NodeID" is answered by J.m() before obj is consulted, so obj never sees this keyword.
		if (configurationString == "NodeID") {
			return J.m();
		}
		try {
			// All other keywords, including unknown ones, go to obj, and its failures surface as
			// InEDIAs1senderException.
			return ((um)obj).Config(configurationString);
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}
	/// <summary>Create a connection to the MailServer using the connection parameters initially specified.</summary>
	/// <remarks>This method is synchronous and as such does not return until the connection attempt has either succeeded or failed.</remarks>
	public void Connect() {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 // Synchronous: returns only after the attempt has succeeded or failed. Failures are
			 // rethrown as InEDIAs1senderException, like every method below.
			 obj.Connect();
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Delete the current message.</summary>
	/// <remarks>Deletes the message that is currently selected by the <code>MailMessageNumber</code> property.</remarks>
	public void DeleteMessage() {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 // Acts on whichever message MailMessageNumber currently selects.
			 obj.DeleteMessage();
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Closes a connection if one is opened.</summary>
	/// <remarks>If there is an open connection to a mail server then it is closed when this method is called.</remarks>
	public void Disconnect() {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 obj.Disconnect();
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Process the local outgoing queue.</summary>
	/// <param name="directory">The path of a local directory to process.</param>
	public void ProcessQueue(string directory) {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 // The directory is passed on unchanged; what counts as a valid path is decided by
			 // obj.
			 obj.ProcessQueue(directory);
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Queue a message for delivery.</summary>
	/// <param name="directory">The path of a local directory to process.</param>
	/// <remarks>Use this method to queue a message for an asynchronous processing operation. The data in the component will be stored to a file in the specified local directory, where it will wait until a processing operation is initiated at a later time.</remarks>
	public void Queue(string directory) {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 // Writes the current component state to a file in the directory instead of sending it
			 // now; ProcessQueue handles it later.
			 obj.Queue(directory);
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Reads the MDN receipt from the mail server.</summary>
	public void ReadReceipt() {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 obj.ReadReceipt();
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Reinitializes the class, resetting all properties to their default values.</summary>
	public void Reset() {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 // Reset goes through obj, so the defaults applied in the constructor must match what
			 // it restores, or a reset component will differ from a new one.
			 obj.ca();
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Send a message to the mail server.</summary>
	public void Send() {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 obj.Send();
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Set the value of a request header in subsequent requests.</summary>
	/// <param name="headerName">The header name.</param>
	/// <param name="headerValue">The header value.</param>
	public void SetRequestHeader(string headerName, string headerValue) {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 // The header applies to later requests, not to one already in progress.
			 obj.SetRequestHeader(headerName, headerValue);
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	/// <summary>Verify an incoming receipt.</summary>
	public void VerifyReceipt() {
		if (!rtk_pass) { n.s(95, typeof(nsoftware.InEDI.As1sender), rtk); rtk_pass = true;}
		try {
			 obj.VerifyReceipt();
		}
		catch (EdiEngineException pae) {
			throw new nsoftware.InEDI.InEDIAs1senderException(pae);
		}
	}

	}

	#pragma warning restore 1591

}
