/*
 * Wraps a GisbSenderEngine in a .NET Component. Properties and public methods forward to the
 * engine, and each engine EdiEngineException is rethrown as an InEDI exception type. The
 * constructor builds the engine around a shared lock object and pushes the default settings into
 * it. It then runs one of several license branches, which set rtk_pass or lob. The engine receives
 * this instance, and the public Fire methods turn callbacks into events: each builds an event-args
 * object, can marshal the handler onto the InvokeThrough control's thread, and routes handler
 * exceptions to OnError and then to the engine.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ibe160C;

namespace nsoftware.InEDI {
	/// <summary>
	/// The designer picks OnTransfer as the default event. LicenseManager.Validate finds its
	/// license provider through the LicenseProvider attribute on this type.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProviderAttribute(typeof(GisbsenderExtraValues))]
	public class Gisbsender : System.ComponentModel.Component, Iut, JS {
		/// <summary>
		/// A static token shared by all instances and passed to both LicenseManager.LockContext and
		/// UnlockContext. The unlock call must use the same object that locked the context.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// A static value checked before GetHttpContextBase. While it is null, GetHttpContext falls
		/// through to the base lookup.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Returns null. So when httpCtx is also null, GetHttpContext yields null and the
		/// constructor skips its swapped-context license branch.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Any exception from the lookup is swallowed and reported as null. The constructor treats
		/// that the same as having no context.
		/// </summary>
		private static object GetHttpContext(){
			try{
				return httpCtx ?? GetHttpContextBase();
			}catch{
				return null;
			}
		}
		#region Member Fields

		/// <summary>
		/// The engine that stores the settings and does the work. Most properties and every public
		/// method forward to it, and the Fire methods read its charset.
		/// </summary>
		private GisbSenderEngine obj;
		/// <summary>
		/// A lock object given to the engine at construction. Each Fire method holds it while it
		/// waits for a marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Holds the runtime license string. It comes from the constructor argument, from the
		/// RuntimeLicense setter, or lazily from the RuntimeLicense getter's n.E call.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate on the last constructor branch
		/// only. MyDispose disposes it and clears the field.
		/// </summary>
		private System.ComponentModel.License lob;
		
		#region Event Declarations
		
		/// <summary>
		/// Every handler type takes this component as sender plus a matching event-args class,
		/// which the Fire method of the same name fills in.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, GisbsenderConnectedEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, GisbsenderDisconnectedEventArgs e);
		public delegate void OnEndTransferHandler(object sender, GisbsenderEndTransferEventArgs e);
		public delegate void OnErrorHandler(object sender, GisbsenderErrorEventArgs e);
		public delegate void OnHeaderHandler(object sender, GisbsenderHeaderEventArgs e);
		public delegate void OnLogHandler(object sender, GisbsenderLogEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, GisbsenderSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, GisbsenderSSLStatusEventArgs e);
		public delegate void OnSetCookieHandler(object sender, GisbsenderSetCookieEventArgs e);
		public delegate void OnStartTransferHandler(object sender, GisbsenderStartTransferEventArgs e);
		public delegate void OnTransferHandler(object sender, GisbsenderTransferEventArgs e);

		#endregion

		#endregion
		
		#region Constructors and Destructor



		/// <summary>
		/// The three shorter constructors all forward to the (container, rtk) constructor, passing
		/// null for whatever they leave out.
		/// </summary>
		public Gisbsender() : this((System.ComponentModel.IContainer)null, (string)null) {}

		public Gisbsender(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
		
		public Gisbsender(System.ComponentModel.IContainer container) : this(container, (string)null) {}
		/// <summary>
		/// Becomes true on the um.T or rtk constructor branches. The LicenseManager branches leave
		/// it false, so the first public method call then runs n.s with rtk and sets it.
		/// </summary>
		bool rtk_pass = false;
		/// <summary>
		/// The component joins the container first, so the container disposes it along with its
		/// other components.
		/// </summary>
		public Gisbsender(System.ComponentModel.IContainer container, string rtk) {
			System.ComponentModel.LicenseContext oldContext = null;
			if (container != null) { 
				container.Add(this); 
			}
			// Creates the engine and seeds it with the same values the DefaultValue attributes
			// below declare, so a new instance matches what the designer treats as default. If the
			// engine throws an EdiEngineException during setup, construction still continues to
			// the license branches.
			try {
				// syncObj must exist before the engine is built, because the engine's constructor
				// receives it.
				this.syncObj = new object();
				obj = new GisbSenderEngine(this, syncObj);
				obj.SetDataFrom("");
				obj.SetDataTo("");
				obj.SetEncryptData(false);
				obj.SetGISBVersion("1.6");
				obj.SetLogDirectory("");
				obj.SetPGPProvider("");
				obj.SetReceiptSecurity("signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5");
				obj.SetReceiptTo("");
				obj.SetReceiptType("gisb-acknowledgement-receipt");
				obj.SetSignData(false);
				obj.SetSubject("");
				obj.SetTimeout(60);
				obj.SetURL("");
				obj.SetUserAgent("EDI Integrator GISBSender Component - www.nsoftware.com");
			} catch (EdiEngineException) {}
			// The branches are tried in order: um.T(), then an explicit rtk, then validation under
			// a swapped context when GetHttpContext is non-null at runtime, and otherwise plain
			// LicenseManager validation.
			if (ibe160C.um.T()) { rtk_pass = true; }
			else if (rtk != null){
				// Stores the supplied key, so the RuntimeLicense getter returns it without calling
				// n.E.
				this.rtk = rtk;
                n.s(0x61, typeof(Gisbsender), rtk);
				rtk_pass = true;
			} else if (GetHttpContext() != null && 
				System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serialises the swap of the process-wide
				// CurrentContext among callers that lock the same type object.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					// Saved so the finally block can restore the previous context even when
					// validation throws.
					oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// Validation runs against an ibe160C.f context instead of the current one.
						// LockContext then stops other callers from replacing CurrentContext until
						// UnlockContext is called with the same licenseManagerLock.
						System.ComponentModel.LicenseManager.CurrentContext = new ibe160C.f();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// Any exception here is caught. The returned License is not kept, so lob
						// stays null on this branch.
						System.ComponentModel.LicenseManager.Validate(typeof(Gisbsender), this);
					} catch (System.Exception) {
					} finally {
						// The context must be unlocked before it is restored: LicenseManager
						// refuses to assign CurrentContext while a context lock is held.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;
					}
				}
			} else {
				// Unlike the branch above, a failed check here propagates out of the constructor.
				// LicenseManager.Validate throws LicenseException when no valid license is
				// granted.
				this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Gisbsender), this); 
			}
		}


		/// <summary>
		/// Releases the License before the engine. lob is cleared after disposal, so a second call
		/// skips that step.
		/// </summary>
		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {obj.Dispose();}
		}
		#endregion

		#region Properties
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("GISBSender")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense { 
			// When no key is held, asks n.E for one, passing a status variable that is not read
			// afterwards. If n.E throws, rtk keeps its previous value.
			get {
				if (this.rtk == null || this.rtk.Length <= 0) {
					try {
						int status = 0;
						rtk = n.E(0x61, typeof(Gisbsender), ref status);
					} catch (System.Exception) {
					}
				}
				// Callers never get null from this getter: a missing key reads as an empty string.
				return (rtk == null ? "" : rtk);
			}
			// Null and empty values leave the current key in place. Assigning "-" is first stored
			// as the key and then cleared to null by the next line, so a later read calls n.E
			// again.
			set {
				if (value != null && value.Length > 0) { rtk = value; }
				if (value == "-") { rtk = null; }
			}
		}

		#endregion
		
		#region Protected Methods

		/// <summary>
		/// MyDispose runs inside try, so base.Dispose still runs even if disposing the engine
		/// throws. base.Dispose removes the component from its container and raises Disposed.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {MyDispose();}
			finally {base.Dispose(disposing);}
		}
		#endregion

		#region Designer Hooks


		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutGisbsenderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("EDI Integrator 2016 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Returns a fixed string. The setter discards whatever is assigned, so reads never
			// change.
			get {
				return "EDI Integrator 2016 [Build 7259]";
		    }
			set {}
		}

		#endregion
		
		#region Events
		/// <summary>
		/// Handlers attach to these events. Each Fire method returns at once when its event has no
		/// subscribers, so no event-args object is built and the engine charset is not read.
		/// </summary>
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
		[Description("Fires with log information during processing.")]
		public event OnLogHandler OnLog;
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
		#region InvokeThrough
		/// <summary>
		/// The control whose thread receives marshalled event calls. When null, handlers run on
		/// whichever thread calls the Fire method.
		/// </summary>
		Control invoker;

		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return this.invoker; }
			set { this.invoker = value; }
		}
		#endregion

		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// The getter reads through the um interface and the setter through
			// TcpClientEngineBase, so obj has to convert to both types.
			get { return ((um)obj).GetSyncRoot(); }
			set { ((TcpClientEngineBase)obj).SetSyncRoot(value); }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected == null) {
				return;
			}
			// Each args object receives the engine's current charset along with the callback
			// values before any handler sees it.
			GisbsenderConnectedEventArgs e = new GisbsenderConnectedEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._StatusCode = statusCode;
			e._Description = description;

			
			try {
				// InvokeRequired is true when the caller is not on the control's thread. The
				// handler is then posted with BeginInvoke while this thread, holding syncObj,
				// calls wx.J(syncObj, 10) until the post completes. Any exception EndInvoke raises
				// lands in the catch below.
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnConnected, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					// Without a control, or when already on the control's thread, the handler runs
					// synchronously on the calling thread.
					OnConnected(this, e);
				}
			} catch (System.Exception ex) {
				// A handler exception is wrapped with code -1, and its message is prefixed: "bad
				// value" becomes "External application error: bad value". The wrapped exception's
				// U() and w() fill the OnError args before obj.z receives it.
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					// OnError is called directly here, not through the invoker, so it runs on the
					// thread that caught the exception.
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		/// <summary>
		/// Same dispatch and error routing as FireConnected, carrying a status code and
		/// description.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected == null) {
				return;
			}
			GisbsenderDisconnectedEventArgs e = new GisbsenderDisconnectedEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._StatusCode = statusCode;
			e._Description = description;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnDisconnected, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnDisconnected(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		/// <summary>
		/// Same dispatch and error routing as FireConnected, carrying only the direction value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer == null) {
				return;
			}
			GisbsenderEndTransferEventArgs e = new GisbsenderEndTransferEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._Direction = direction;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnEndTransfer, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnEndTransfer(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		/// <summary>
		/// An exception from an OnError handler is not reported back to OnError, which would
		/// re-enter the failing handler. It goes only to obj.z.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError == null) {
				return;
			}
			GisbsenderErrorEventArgs e = new GisbsenderErrorEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnError, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnError(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				obj.z(ie);
			}
		}
		/// <summary>
		/// Called once per header field and value pair, with the same dispatch and error routing as
		/// FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader == null) {
				return;
			}
			GisbsenderHeaderEventArgs e = new GisbsenderHeaderEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._Field = field;
			e._Value = value;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnHeader, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnHeader(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		/// <summary>
		/// The log message arrives as bytes and is stored unconverted in _LogMessageB, with the
		/// engine charset set on the same args.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage) {
			if (OnLog == null) {
				return;
			}
			GisbsenderLogEventArgs e = new GisbsenderLogEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._LogType = logType;
			e._LogMessageB = logMessage;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnLog, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnLog(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		/// <summary>
		/// Copies all six cookie attributes into the args. Dispatch and error routing match
		/// FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (OnSetCookie == null) {
				return;
			}
			GisbsenderSetCookieEventArgs e = new GisbsenderSetCookieEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._Name = name;
			e._Value = value;
			e._Expires = expires;
			e._Domain = domain;
			e._Path = path;
			e._Secure = secure;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnSetCookie, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnSetCookie(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		/// <summary>
		/// accept is a one-element array used as an in/out flag. Element 0 seeds e._Accept, and
		/// afterwards receives the value the handler left there.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication == null) {
				return;
			}
			GisbsenderSSLServerAuthenticationEventArgs e = new GisbsenderSSLServerAuthenticationEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// Only element 0 is read, so accept must have at least one element before any handler
			// runs.
			e._Accept = accept[0];

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnSSLServerAuthentication(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
			// Written back after the try, so a value a handler set before throwing still reaches
			// the caller. With no subscribers the method already returned and accept is left
			// untouched.
			accept[0] = e._Accept;
		}
		/// <summary>
		/// Passes a single progress message through the same dispatch and error routing as
		/// FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus == null) {
				return;
			}
			GisbsenderSSLStatusEventArgs e = new GisbsenderSSLStatusEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._Message = message;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnSSLStatus, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnSSLStatus(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		/// <summary>
		/// Counterpart of FireEndTransfer, carrying only the direction value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer == null) {
				return;
			}
			GisbsenderStartTransferEventArgs e = new GisbsenderStartTransferEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._Direction = direction;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnStartTransfer, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnStartTransfer(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		/// <summary>
		/// Carries the direction, a running byte count as a long, a percentage and the chunk's
		/// bytes. The chunk stays raw in _TextB.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer == null) {
				return;
			}
			GisbsenderTransferEventArgs e = new GisbsenderTransferEventArgs();

			e.Charset = ((um)obj).GetCharset();
			e._Direction = direction;
			e._BytesTransferred = bytesTransferred;
			e._PercentDone = percentDone;
			e._TextB = text;

			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult async = invoker.BeginInvoke(OnTransfer, new object[] { this, e });
						while (!async.IsCompleted) {
							wx.J(syncObj, 10);
						}
						invoker.EndInvoke(async);
					}
				} else {
					OnTransfer(this, e);
				}
			} catch (System.Exception ex) {
				EdiEngineException ie = new EdiEngineException(ex, -1, "External application error: " + ex.Message);
				if (OnError != null) {
					GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
					ee._ErrorCode = ie.U();
					ee._Description = ie.w();
					OnError(this, ee);
				}
				obj.z(ie);
			}
		}
		#endregion 

		#region Public Properties

		/// <summary>
		/// Each read wraps the engine's cookie collection in a new HTTPCookieList. Engine errors
		/// here become InEDIException, not the InEDIGisbsenderException most other properties
		/// throw.
		/// </summary>
		[Description("Collection of cookies.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("GISBSender")]
		[Browsable(false)]
		public HTTPCookieList Cookies { 
			get {
				try {
					return new HTTPCookieList(obj.GetCookies(), false); 
				} catch(EdiEngineException e) {
					throw new InEDIException(e);
				}
			}
		}

		/// <summary>
		/// Each read wraps the engine's element collection in a new GISBElementList. Engine errors
		/// also surface as InEDIException here.
		/// </summary>
		[Description("Collection of extra data elements for the outgoing request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("GISBSender")]
		[Browsable(false)]
		public GISBElementList DataElements { 
			get {
				try {
					return new GISBElementList(obj.GetDataElements(), false); 
				} catch(EdiEngineException e) {
					throw new InEDIException(e);
				}
			}
		}

		/// <summary>
		/// Each read wraps the engine's FirewallSettings in a new Firewall, or returns null. The
		/// setter passes the unwrapped settings, or null, to obj.Bx.
		/// </summary>
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("GISBSender")]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try { FirewallSettings v = obj.oo();
					return v == null ? null : new Firewall(v);
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try { obj.Bx(value == null ? null : value.Unwrap());}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}
		/// <summary>
		/// Designer serialisation hook: the property is written to generated code only when its
		/// getter, which calls the engine, returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return Firewall != null;
		}

		/// <summary>
		/// Hidden from designer serialisation. SetUploadStream writes into the same engine object
		/// that this getter wraps.
		/// </summary>
		[Description("The EDI Payload of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("GISBSender")]
		[Browsable(false)]
		public GISBData GISBData {
			get {
				try { Iln v = obj.GetGISBData();
					return v == null ? null : new GISBData(v);
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try { obj.SetGISBData(value == null ? null : value.Unwrap());}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}
		/// <summary>
		/// Like the Firewall hook, this serialises only a non-null value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeGISBData() {
			return GISBData != null;
		}

		/// <summary>
		/// Each read builds a new Proxy around the engine's ProxySettings. Assigning null passes
		/// null to SetProxy.
		/// </summary>
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("GISBSender")]
		[Browsable(true)]
		public Proxy Proxy {
			get {
				try { ProxySettings v = obj.GetProxy();
					return v == null ? null : new Proxy(v);
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try { obj.SetProxy(value == null ? null : value.Unwrap());}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return Proxy != null;
		}

		/// <summary>
		/// Read through obj.vm and written through obj.Tm, wrapping or unwrapping a
		/// CertificateObject. Null passes through both ways.
		/// </summary>
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("GISBSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLAcceptServerCert {
			get {
				try { CertificateObject v = obj.vm();
					return v == null ? null : new Certificate(v);
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try { obj.Tm(value == null ? null : value.Unwrap());}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		/// Read through obj.cW and written through obj.cR, in the same wrap and unwrap pattern as
		/// SSLAcceptServerCert.
		/// </summary>
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor(typeof(nsoftware.InEDI.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("GISBSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLCert {
			get {
				try { CertificateObject v = obj.cW();
					return v == null ? null : new Certificate(v);
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try { obj.cR(value == null ? null : value.Unwrap());}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>
		/// Read-only: each read wraps obj.vQ's CertificateObject in a new Certificate, or returns
		/// null.
		/// </summary>
		[Description("The server certificate for the last established connection.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert {
			get {
				try { CertificateObject v = obj.vQ();
					return v == null ? null : new Certificate(v);
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}
		/// <summary>
		/// Returns false, so the designer does not write this read-only certificate into generated
		/// code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>
		/// The string and bool properties from here on each map to one engine getter and setter and
		/// rethrow engine errors as InEDIGisbsenderException. Their DefaultValue matches what the
		/// constructor seeded.
		/// </summary>
		[Description("The identity of the sending system.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string DataFrom {
			get {
				try {
					return obj.GetDataFrom();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetDataFrom(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("The identity of the receiving system.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string DataTo {
			get {
				try {
					return obj.GetDataTo();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetDataTo(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("Whether or not to encrypt the data.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool EncryptData {
			get {
				try {
					return obj.GetEncryptData();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetEncryptData(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// The constructor seeds "1.6", matching the DefaultValue above.
		/// </summary>
		[Description("The version of GISB/NAESB being used.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("1.6")]
		public string GISBVersion {
			get {
				try {
					return obj.GetGISBVersion();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetGISBVersion(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Not seeded by the constructor, so its starting value is whatever the engine holds. It is
		/// also hidden from designer serialisation.
		/// </summary>
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("The path to a directory for logging.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string LogDirectory {
			get {
				try {
					return obj.GetLogDirectory();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetLogDirectory(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Read-only, with no setter. The value comes straight from the engine.
		/// </summary>
		[Description("The log file written.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LogFile {
			get {
				try {
					return obj.GetLogFile();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("The PGP provider provides an interface to the PGP cryptography software.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string PGPProvider {
			get {
				try {
					return obj.GetPGPProvider();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetPGPProvider(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// The default string here is identical to the one the constructor passes to
		/// SetReceiptSecurity.
		/// </summary>
		[Description("[1.6] Used to indicate the security options requested for the receipt.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5")]
		public string ReceiptSecurity {
			get {
				try {
					return obj.GetReceiptSecurity();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetReceiptSecurity(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Read-only and hidden from serialisation. It reports what the engine holds.
		/// </summary>
		[Description("[1.6] Indicates the protocol used to sign the receipt.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ReceiptSigningProtocol {
			get {
				try {
					return obj.GetReceiptSigningProtocol();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("[1.6] Used to request a receipt.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ReceiptTo {
			get {
				try {
					return obj.GetReceiptTo();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetReceiptTo(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("[1.6] The type of receipt requested.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("gisb-acknowledgement-receipt")]
		public string ReceiptType {
			get {
				try {
					return obj.GetReceiptType();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetReceiptType(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Read-only and hidden from serialisation. It returns the engine's header text as a single
		/// string.
		/// </summary>
		[Description("The HTTP headers provided for the Response .")]
		[Category("GISBSender")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ReplyHeaders {
			get {
				try {
					return obj.GetReplyHeaders();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Read-only despite the "ok" DefaultValue. The value always comes from the engine.
		/// </summary>
		[Description("The status of the request.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("ok")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string RequestStatus {
			get {
				try {
					return obj.GetRequestStatus();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Returns the engine's raw response bytes unchanged.
		/// </summary>
		[Description("The response returned from the server.")]
		[Category("GISBSender")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ResponseContentB {
			get {
				try {
					return obj.GetResponseContentB();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Reads the same bytes as ResponseContentB and converts them on every read with Kb.U and
		/// the engine's current charset.
		/// </summary>
		[Description("The response returned from the server.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ResponseContent {
			get {
				try {
					return Kb.U(obj.GetResponseContentB(), ((um)obj).GetCharset());
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("Whether or not to sign the data.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool SignData {
			get {
				try {
					return obj.GetSignData();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetSignData(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("The subject of the message.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Subject {
			get {
				try {
					return obj.GetSubject();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetSubject(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		[Description("A timeout for the component.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					// The getter reads through the Jt interface, while the setter calls SetTimeout
					// directly on obj. Both must refer to the same stored value.
					return ((Jt)obj).GetTimeout();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Read-only and hidden from serialisation. It returns the engine's current value.
		/// </summary>
		[Description("The transaction ID of the message.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransactionId {
			get {
				try {
					return obj.GetTransactionId();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// Seeded empty by the constructor. Post is the method that uses the settings held by the
		/// engine.
		/// </summary>
		[Description("The URL to post to.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("")]
		public string URL {
			get {
				try {
					return obj.GetURL();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetURL(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		/// <summary>
		/// The default string matches the value the constructor passes to SetUserAgent.
		/// </summary>
		[Description("Information about the user agent.")]
		[Category("GISBSender")]
		[Browsable(true)]
		[DefaultValue("EDI Integrator GISBSender Component - www.nsoftware.com")]
		public string UserAgent {
			get {
				try {
					return obj.GetUserAgent();
				} catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
			set {
				try {
					obj.SetUserAgent(value);
				}
				catch(EdiEngineException e) {
					throw new InEDIGisbsenderException(e);
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// If no constructor branch set rtk_pass, runs n.s with the stored rtk and then sets the
		/// flag, so later calls skip it once n.s returns. The exact string "NodeID" is answered by
		/// J.m() without reaching the engine. Any other string, including "nodeid", goes to the
		/// engine's Config.
		/// </summary>
		public string Config(string configurationString) {
			if (!this.rtk_pass) {
				n.s(0x61, typeof(Gisbsender), rtk);
				rtk_pass = true;
			}if (configurationString == "NodeID") {
				return J.m();
			}
			try {
				return ((um)obj).Config(configurationString);
			} catch (EdiEngineException ex) {
				throw new InEDIGisbsenderException(ex);
			}
		}

		/// <summary>
		/// Same one-time n.s step as Config, then forwards to the engine.
		/// </summary>
		public void DoEvents() {
			if (!this.rtk_pass) {
				n.s(0x61, typeof(Gisbsender), rtk);
				rtk_pass = true;
			}
			try {
				obj.DoEvents();
			} catch (EdiEngineException ex) {
				throw new InEDIGisbsenderException(ex);
			}
		}

		/// <summary>
		/// Same one-time n.s step, then obj.Post(). Engine failures surface as
		/// InEDIGisbsenderException.
		/// </summary>
		public void Post() {
			if (!this.rtk_pass) {
				n.s(0x61, typeof(Gisbsender), rtk);
				rtk_pass = true;
			}
			try {
				obj.Post();
			} catch (EdiEngineException ex) {
				throw new InEDIGisbsenderException(ex);
			}
		}

		/// <summary>
		/// Same one-time n.s step, then forwards to obj.ca().
		/// </summary>
		public void Reset() {
			if (!this.rtk_pass) {
				n.s(0x61, typeof(Gisbsender), rtk);
				rtk_pass = true;
			}
			try {
				obj.ca();
			} catch (EdiEngineException ex) {
				throw new InEDIGisbsenderException(ex);
			}
		}

		/// <summary>
		/// Same one-time n.s step. The name and value pass unchanged to the engine.
		/// </summary>
		public void SetPGPParam(string name, string value) {
			if (!this.rtk_pass) {
				n.s(0x61, typeof(Gisbsender), rtk);
				rtk_pass = true;
			}
			try {
				obj.SetPGPParam(name, value);
			} catch (EdiEngineException ex) {
				throw new InEDIGisbsenderException(ex);
			}
		}

		/// <summary>
		/// Writes the stream into the payload object the engine currently holds, through its T
		/// method. A null uploadStream passes the cast and reaches T as null.
		/// </summary>
		public void SetUploadStream(System.IO.Stream uploadStream) {
			if (!this.rtk_pass) {
				n.s(0x61, typeof(Gisbsender), rtk);
				rtk_pass = true;
			}
			try {
				// The direct cast throws InvalidCastException for a stream that is not a EngineStream. That
				// exception is not a EdiEngineException, so it is not wrapped and reaches the caller unchanged.
				obj.GetGISBData().T((EngineStream)uploadStream);
			} catch (EdiEngineException ex) {
				throw new InEDIGisbsenderException(ex);
			}
		}
		#endregion
	}
}
