/*
 * Exposes an FTPS client as a Windows Forms designer component by forwarding every property,
 * method and event to one private ibr90V.BN instance. Construction creates that instance, resets
 * its settings and runs a license check. Each public operation runs one more g.w call, once per
 * instance, before it forwards. Errors of type Vh thrown by the backing object come back to
 * callers as InEDIFtpsException. The backing object reports progress through the public Fire
 * methods, which raise the events either directly or on the thread of the InvokeThrough control.
 */
namespace nsoftware.InEDI {
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using ibr90V;

	/// <summary>
	/// The LicenseProvider attribute names the provider that LicenseManager.Validate uses for this
	/// type in the constructor. DefaultEvent picks the event a designer opens when the component is
	/// double-clicked.
	/// </summary>
	[LicenseProvider(typeof(FtpsExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Ftps : System.ComponentModel.Component , ibr90V.qg, ibr90V.ck, ibr90V.gp {
                /// <summary>
                /// Shared by every instance and passed to LockContext and UnlockContext, so a lock
                /// taken by one constructor is released by the same key.
                /// </summary>
                private static readonly Object licenseManagerLock = new Object();

	/// <summary>
	/// Each event has its own handler delegate, so BeginInvoke in the Fire methods can be handed
	/// the event field directly as the delegate to marshal.
	/// </summary>
	public delegate void OnConnectionStatusHandler(object sender, FtpsConnectionStatusEventArgs e);
	public delegate void OnDirListHandler(object sender, FtpsDirListEventArgs e);
	public delegate void OnEndTransferHandler(object sender, FtpsEndTransferEventArgs e);
	public delegate void OnErrorHandler(object sender, FtpsErrorEventArgs e);
	public delegate void OnPITrailHandler(object sender, FtpsPITrailEventArgs e);
	public delegate void OnSSLServerAuthenticationHandler(object sender, FtpsSSLServerAuthenticationEventArgs e);
	public delegate void OnSSLStatusHandler(object sender, FtpsSSLStatusEventArgs e);
	public delegate void OnStartTransferHandler(object sender, FtpsStartTransferEventArgs e);
	public delegate void OnTransferHandler(object sender, FtpsTransferEventArgs e);

	    /// <summary>
	    /// Backing object that holds all state and does the protocol work; every property and
	    /// method below forwards to it.
	    /// </summary>
	    private ibr90V.BN obj;
		/// <summary>
		/// Lock object created before obj and handed to it; the Fire methods lock it while they
		/// wait for a marshalled handler to finish.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Runtime license key, set by the constructor or RuntimeLicense and read by each g.w call.
		/// </summary>
		private string rtk;

		/// <summary>
		/// Always returns null, and GetHttpContext returns whatever this returns.
		/// </summary>
		private static Object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception from the lookup is turned into null, so the license branch in the
		/// constructor that depends on it cannot throw from here.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return GetHttpContextBase(); } 
			catch {
				return null; }
		}

		/// <summary>
		/// The three public constructors all delegate to the two-argument one, passing null for
		/// whatever was not supplied.
		/// </summary>
		public Ftps() : this(null, null) { }

		public Ftps(string rtk) : this(null, rtk) { }

		public Ftps(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// License returned by LicenseManager.Validate in the final branch of the constructor, held
		/// so MyDispose can dispose it.
		/// </summary>
		private System.ComponentModel.License lob = null;
		/// <summary>
		/// False until one g.w call has been made for this instance; each public method checks it
		/// and sets it, so only the first call makes the g.w call.
		/// </summary>
		private bool rtk_pass = false;
		public Ftps(System.ComponentModel.IContainer container, string rtk) {
			// Registering with the container first means the container will dispose this component
			// along with its other members.
			if (container != null) {container.Add(this);}
			try {
				syncObj = new Object();
				// syncObj must exist before this line because BN receives it.
				obj = new ibr90V.BN(this, syncObj);
				// Each call in this block is one a public setter also makes: LX is Account's, uy
				// LocalFile's, uf Overwrite's, LV Passive's, LL Password's, Lm RemoteFile's, Lh
				// RemoteHost's, Lg RemotePath's, uq SSLStartMode's, f Timeout's, Lc TransferMode's
				// and Lu User's. The result is empty strings, Overwrite false, Passive true,
				// Timeout 60 and TransferMode 0, the same values as the DefaultValue attributes on
				// those properties.
				obj.LX("");
				obj.uy("");
				obj.uf(false);
				obj.LV(true);
				obj.LL("");
				obj.Lm("");
				obj.Lh("");
				obj.Lg("");
				((gV)obj).uq(0);
				obj.f(60);
				obj.Lc(0);
				obj.Lu("");
			} catch (ibr90V.Vh) {}
            // Exactly one branch runs. The first two set rtk_pass. The last two leave it false, so
            // the first public method call still runs g.w.
            if (ibr90V.XX.hw()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            } else if ((GetHttpContext() != null) &&
                (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
                // Locking on the LicenseManager type serialises this swap of the process-wide
                // CurrentContext with other code that locks on the same type.
                lock (typeof(System.ComponentModel.LicenseManager)) {
                    // The current context is saved so the finally block can put it back whether or
                    // not validation succeeds.
                    System.ComponentModel.LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        // LockContext is taken after the context is replaced, so no other code can
                        // change CurrentContext while Validate runs.
                        System.ComponentModel.LicenseManager.CurrentContext = new ibr90V.h();
                        // Any exception from Validate in this branch is discarded by the empty
                        // catch, so construction does not fail here.
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.Validate(typeof(Ftps), this);
                    } catch (Exception) { // do nothing
                    } finally {
                        // Unlock comes before the restore, because a locked context cannot be
                        // changed.
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
                    }
                }
            } else {
                // Design-time and ordinary runtime use goes here; LicenseManager.Validate throws
                // LicenseException if no valid license is granted, which makes the constructor
                // fail.
                lob = System.ComponentModel.LicenseManager.Validate(typeof(Ftps), this);
            }
		}

		/// <summary>
		/// Called from Dispose.
		/// </summary>
		private void MyDispose() {
			// lob is set to null after disposal, so a second Dispose does not dispose the license
			// again; obj is disposed but keeps its reference.
			if (lob != null) {lob.Dispose();lob = null;}
			if (obj!=null) obj.Dispose();
		}

        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("FTPS")]
        [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Browsable(false)]
        public string RuntimeLicense {
            // Getter: an explicit key is returned as is; otherwise it asks g.u once and keeps the
            // result for later reads.
            get {
                // Only a non-empty key counts; a null or "" key falls through to g.u.
                if ((rtk != null) && (rtk.Length > 0)) return rtk;
                {
                    try {
                        int flags = 0;
                        // The flags value filled in by g.u is not used. Any exception leaves rtk
                        // as it was.
                        rtk = g.u(17, typeof(Ftps), ref flags);
                    } catch (Exception) {
                    }
                }
                // Never returns null, so callers always get a string.
                return (rtk == null) ? "" : rtk;
            }
            set {
                // Setter: null and "" leave the stored key unchanged. Setting "ABC" stores "ABC".
                if ((value != null) && (value.Length > 0))
                    rtk = value;
                // "-" is first stored by the check above, since its length is 1, and then cleared
                // here. A later get then calls g.u again.
                if (value == "-")
                    rtk = null;
            }
        }

		/// <summary>
		/// Component.Dispose(true) reaches this override, which releases the license and the
		/// backing object.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			try {
				MyDispose();
			} finally {
				// base.Dispose runs even if MyDispose throws, so the component still leaves its
				// container.
				base.Dispose( disposing );
			}
		}

        [EditorAttribute(typeof(AboutFtpsTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
        [System.ComponentModel.DefaultValue("EDI Integrator V9 - www.nsoftware.com")]
        public string About {
            // The getter returns a fixed text and the setter ignores its value, so a designer can
            // show the property but not change it.
            get {return "EDI Integrator V9 [Build 5111]";}
            set {}
        }

		[System.ComponentModel.Description("Fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

		[System.ComponentModel.Description("Fired when a directory entry is received.")]
		public event OnDirListHandler OnDirList;

		[System.ComponentModel.Description("Fired when a file completes downloading/uploading.")]
		public event OnEndTransferHandler OnEndTransfer;

		[System.ComponentModel.Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[System.ComponentModel.Description("Traces the commands sent to the server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;

		[System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		[System.ComponentModel.Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		[System.ComponentModel.Description("Fired when a file starts downloading/uploading.")]
		public event OnStartTransferHandler OnStartTransfer;

		[System.ComponentModel.Description("Fired during file download/upload.")]
		public event OnTransferHandler OnTransfer;

		[System.ComponentModel.DefaultValue(null), System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		/// <summary>
		/// The same Control value is used by every Fire method. While it is null, or when it
		/// reports InvokeRequired false, handlers run on the thread that raised the event.
		/// </summary>
		private Control invoker;

		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			// Reads and writes go to the backing object. Setting SyncRoot does not replace the
			// syncObj field that the Fire methods lock.
			get { return obj.hh(); }
			set { obj.D(value); }
		}

		/// <summary>
		/// The Fire methods below share one pattern: do nothing if no handler is attached, build
		/// the args with obj.hL() as their Charset, run the handler, and on any handler exception
		/// wrap it as a Vh with code -1, raise OnError and pass the Vh to obj.y.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				FtpsConnectionStatusEventArgs e = new FtpsConnectionStatusEventArgs();
				e.Charset = obj.hL();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
                    // With a control that needs marshalling, the handler is queued to the
                    // control's thread while this thread holds syncObj.
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            // Control.BeginInvoke only queues the call; the loop below calls Vu.hw
                            // with syncObj and 10 until the call completes. EndInvoke then
                            // rethrows any exception the handler threw on the UI thread, so it
                            // reaches the catch below.
                            System.IAsyncResult ar = invoker.BeginInvoke(OnConnectionStatus, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnConnectionStatus(this, e);
                    }
				} catch (System.Exception ex) {
					// A handler exception with message "x" becomes a Vh whose text is "External
					// application error: x" and whose code is -1.
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
                    // OnError is raised directly here, not through InvokeThrough, so it runs on
                    // the calling thread even when a marshalling control is set.
                    if (OnError != null) {
                        FtpsErrorEventArgs ee = new FtpsErrorEventArgs();
                        ee._ErrorCode = le.Xh();
                        ee._Description = le.Xu();
                        OnError(this, ee);
                    }
					// The wrapped exception goes to the backing object after OnError has been
					// raised.
					obj.y(le);
				}
			}
		}

		/// <summary>
		/// Passes one directory entry to OnDirList, in its raw form and as name, directory flag,
		/// size and time.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
			if (OnDirList != null) {
				FtpsDirListEventArgs e = new FtpsDirListEventArgs();
				e.Charset = obj.hL();
				e._DirEntry = dirEntry;
				e._FileName = fileName;
				e._IsDir = isDir;
				e._FileSize = fileSize;
				e._FileTime = fileTime;
				try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnDirList, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnDirList(this, e);
                    }
				} catch (System.Exception ex) {
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        FtpsErrorEventArgs ee = new FtpsErrorEventArgs();
                        ee._ErrorCode = le.Xh();
                        ee._Description = le.Xu();
                        OnError(this, ee);
                    }
					obj.y(le);
				}
			}
		}

		/// <summary>
		/// direction is passed through unchanged; the same int is given to OnStartTransfer and
		/// OnTransfer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				FtpsEndTransferEventArgs e = new FtpsEndTransferEventArgs();
				e.Charset = obj.hL();
				e._Direction = direction;
				try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnEndTransfer, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnEndTransfer(this, e);
                    }
				} catch (System.Exception ex) {
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        FtpsErrorEventArgs ee = new FtpsErrorEventArgs();
                        ee._ErrorCode = le.Xh();
                        ee._Description = le.Xu();
                        OnError(this, ee);
                    }
					obj.y(le);
				}
			}
		}

		/// <summary>
		/// No nested OnError is raised in this catch, because it would call the same handler that
		/// just threw.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				FtpsErrorEventArgs e = new FtpsErrorEventArgs();
				e.Charset = obj.hL();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnError(this, e);
                    }
				} catch (System.Exception ex) {
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
					obj.y(le);
				}
			}
		}

		/// <summary>
		/// Passes each protocol message and its direction to OnPITrail.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null) {
				FtpsPITrailEventArgs e = new FtpsPITrailEventArgs();
				e.Charset = obj.hL();
				e._Direction = direction;
				e._Message = message;
				try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnPITrail, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnPITrail(this, e);
                    }
				} catch (System.Exception ex) {
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        FtpsErrorEventArgs ee = new FtpsErrorEventArgs();
                        ee._ErrorCode = le.Xh();
                        ee._Description = le.Xu();
                        OnError(this, ee);
                    }
					obj.y(le);
				}
			}
		}

		/// <summary>
		/// accept is a one-element in/out array and must not be empty, or indexing it throws
		/// IndexOutOfRangeException before any handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				FtpsSSLServerAuthenticationEventArgs e = new FtpsSSLServerAuthenticationEventArgs();
				e.Charset = obj.hL();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// The handler sees the current decision in e and may change it.
				e._Accept = accept[0];
				try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnSSLServerAuthentication(this, e);
                    }
				} catch (System.Exception ex) {
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        FtpsErrorEventArgs ee = new FtpsErrorEventArgs();
                        ee._ErrorCode = le.Xh();
                        ee._Description = le.Xu();
                        OnError(this, ee);
                    }
					obj.y(le);
				}
				// The decision is copied back even if the handler threw, so a handler that set
				// Accept before failing still has that choice kept.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				FtpsSSLStatusEventArgs e = new FtpsSSLStatusEventArgs();
				e.Charset = obj.hL();
				e._Message = message;
				try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnSSLStatus(this, e);
                    }
				} catch (System.Exception ex) {
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        FtpsErrorEventArgs ee = new FtpsErrorEventArgs();
                        ee._ErrorCode = le.Xh();
                        ee._Description = le.Xu();
                        OnError(this, ee);
                    }
					obj.y(le);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				FtpsStartTransferEventArgs e = new FtpsStartTransferEventArgs();
				e.Charset = obj.hL();
				e._Direction = direction;
				try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnStartTransfer, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnStartTransfer(this, e);
                    }
				} catch (System.Exception ex) {
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        FtpsErrorEventArgs ee = new FtpsErrorEventArgs();
                        ee._ErrorCode = le.Xh();
                        ee._Description = le.Xu();
                        OnError(this, ee);
                    }
					obj.y(le);
				}
			}
		}

		/// <summary>
		/// text is stored as the raw byte array, not decoded, and percentDone and bytesTransferred
		/// are passed through as given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				FtpsTransferEventArgs e = new FtpsTransferEventArgs();
				e.Charset = obj.hL();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnTransfer, new object[]{this, e});
                            while (!ar.IsCompleted) ibr90V.Vu.hw(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnTransfer(this, e);
                    }
				} catch (System.Exception ex) {
					ibr90V.Vh le = new ibr90V.Vh(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) {
                        FtpsErrorEventArgs ee = new FtpsErrorEventArgs();
                        ee._ErrorCode = le.Xh();
                        ee._Description = le.Xu();
                        OnError(this, ee);
                    }
					obj.y(le);
				}
			}
		}

        [Browsable(false), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.Description("Collection of entries resulting in the last directory listing.")]
        [System.ComponentModel.Category("FTPS")]
		public DirEntryList DirList {
			get	{
				// Each read builds a new DirEntryList over obj.Xw(), so the returned object should
				// be read again after a new listing. A Vh here becomes InEDIException rather than
				// InEDIFtpsException.
				try { return new DirEntryList(obj.Xw(), true); }
				catch (Vh e) { throw new InEDIException(e); }
			}
		}

        /// <summary>
        /// All the properties from here on wrap a Vh from the backing object in InEDIFtpsException;
        /// other exception types pass through unchanged.
        /// </summary>
        [System.ComponentModel.Category("FTPS")]
        [System.ComponentModel.Description("A set of properties related to firewall access.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
		public Firewall Firewall {
			get {
				// A new Firewall wrapper is made on each read, and null comes back when the
				// backing object has none.
				try { ibr90V.my o = ((gV)obj).uT(); return o == null ? null : new Firewall(o); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				// null clears the backing value; otherwise the wrapped object from Unwrap() is
				// stored, not the wrapper.
				try { obj.uZ(value == null ? null : value.Unwrap()); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

        /// <summary>
        /// The designer writes Firewall into generated code only when the getter returns a non-null
        /// value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return (Firewall == null ? false : true); }

        [System.ComponentModel.Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("FTPS")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
		public Certificate SSLAcceptServerCert {
			get {
				// The same null-or-new-wrapper pattern as Firewall, used by all three certificate
				// properties.
				try { ibr90V.go o = ((gV)obj).uq(); return o == null ? null : new Certificate(o); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.uo(value == null ? null : value.Unwrap()); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return (SSLAcceptServerCert == null ? false : true); }

        [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return (SSLCert == null ? false : true); }

        [Category("FTPS")]
		[System.ComponentModel.Description("The certificate to be used during SSL negotiation.")]
        [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLCert {
			get {
				try { ibr90V.go o = obj.hq(); return o == null ? null : new Certificate(o); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.hm(value == null ? null : value.Unwrap()); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The server certificate for the last established connection.")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("FTPS")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try { ibr90V.go o = ((gV)obj).uN(); return o == null ? null : new Certificate(o); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		/// <summary>
		/// Always false, so the read-only server certificate is never written by the designer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

		[System.ComponentModel.Description("The user account to login with.")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("FTPS")]
        [Browsable(true)]
		public string Account {
			get {
				try { return obj.Lc(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.LX(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("Used to send additional commands directly to the server.")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("FTPS")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string Command {
			get {
				// The getter always returns "", so reading Command never shows what was last sent;
				// the setter hands the text to obj.Lq.
				try { return ""; }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.Lq(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("Shows whether the component is connected.")]
        [Category("FTPS")]
        [System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public bool Connected {
			get {
				try { return ((gV)obj).Lu(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			// Setting Connected hands the value to obj.LB.
			set {
				try { obj.LB(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("Returns True if the file specified by RemoteFile exists on the remote server.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        [Category("FTPS")]
        [System.ComponentModel.DefaultValue(false)]
		public bool FileExists {
			get {
				try { return obj.Lm(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

        [System.ComponentModel.Category("FTPS")]
        [System.ComponentModel.DefaultValue(0L)]
        [Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Description("The size of the file pointed to by RemoteFile.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long FileSize {
			get {
				try { return obj.Lq(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The last modification time of the file pointed to by RemoteFile.")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.ReadOnly(true)]
        [Category("FTPS")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public string FileTime {
			get {
				try { return obj.Lk(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The current status of the component.")]
        [System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.ReadOnly(true)]
        [Category("FTPS")]
        [Browsable(true)]
        public bool Idle {
			get {
				try { return obj.LZ(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}


		[System.ComponentModel.Description("The last reply from the server.")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.ReadOnly(true)]
        [Browsable(true)]
        [Category("FTPS")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LastReply {
			get {
				try { return obj.hy(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The path to a local file for download/upload.  If the file exists, it is overwritten.")]
        [System.ComponentModel.DefaultValue("")]
        [Browsable(true)]
        [Category("FTPS")]
		public string LocalFile {
			get {
				try { return obj.hA(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.uy(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [Browsable(true)]
        [Category("FTPS")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try { return obj.hN(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.hc(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("Indicates whether or not the component should overwrite files during transfer.")]
        [System.ComponentModel.DefaultValue(false)]
        [Category("FTPS")]
        [Browsable(true)]
		public bool Overwrite {
			get {
				try { return obj.LX(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.uf(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

        [Category("FTPS")]
        [Browsable(true)]
        [System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Description("Controls whether to direct the server into passive mode.  Recommended if behind a firewall.")]
		public bool Passive {
			get {
				try { return obj.LN(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.LV(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The password to log in.")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("FTPS")]
        [Browsable(true)]
		public string Password {
			get {
				try { return obj.LV(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.LL(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The name of the remote file for uploading, downloading, etc.")]
        [System.ComponentModel.DefaultValue("")]
        [Category("FTPS")]
        [Browsable(true)]
		public string RemoteFile {
			get {
				try { return obj.Lr(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.Lm(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The domain name or IP address of the FTP server.")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("FTPS")]
        [Browsable(true)]
		public string RemoteHost {
			get {
				try { return ((gV)obj).uA(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.Lh(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The current path in the FTP server.")]
        [System.ComponentModel.DefaultValue("")]
        [Browsable(true)]
        [Category("FTPS")]
		public string RemotePath {
			get {
				try { return obj.Le(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.Lg(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("The port for the FTP service (default is 21).")]
        [System.ComponentModel.DefaultValue(21)]
        [Browsable(false)]
        [Category("FTPS")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RemotePort {
			get {
				try { return ((gV)obj).uD(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.Lu(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

        [Category("FTPS")]
        [Browsable(true)]
        [System.ComponentModel.DefaultValue(FtpsSSLStartModes.sslAutomatic)]
		[System.ComponentModel.Description("Determines how the component starts the SSL negotiation.")]
		public FtpsSSLStartModes SSLStartMode {
			get {
				// Casting an int to an enum does not check its range, so a value outside
				// FtpsSSLStartModes is returned as a plain number in that type.
				try { return (FtpsSSLStartModes)obj.ug(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { ((gV)obj).uq((int)value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		/// <summary>
		/// The start offset is kept as a string, and its default is "0".
		/// </summary>
		[System.ComponentModel.Description("The byte index in RemoteFile and LocalFile from which to start the transmission.")]
        [System.ComponentModel.DefaultValue("0")]
        [Browsable(false)]
        [Category("FTPS")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StartByte {
			get {
				try { return obj.LT(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.Lk(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		[System.ComponentModel.Description("A timeout for the component.")]
        [System.ComponentModel.DefaultValue(60)]
        [Browsable(true)]
        [Category("FTPS")]
		public int Timeout {
			get {
				try { return ((gg)obj).uu(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.f(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

        [Category("FTPS")]
        [Browsable(true)]
        [System.ComponentModel.DefaultValue(FtpsTransferModes.tmDefault)]
		[System.ComponentModel.Description("The transfer mode (ASCII or Binary).  If the value is 0 (default), the initial server mode will be used.")]
		public FtpsTransferModes TransferMode {
			get {
				// As with SSLStartMode, the int from obj.Lj() is cast without a range check.
				try { return (FtpsTransferModes)obj.Lj(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.Lc((int)value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

        [Category("FTPS")]
        [Browsable(true)]
        [System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The user identifier to use for login.")]
		public string User {
			get {
				try { return obj.Lp(); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
			set {
				try { obj.Lu(value); }
				catch (Vh e) { throw new InEDIFtpsException(e); }
			}
		}

		/// <summary>
		/// Every method from here on first runs g.w(17, typeof(Ftps), rtk) if this instance has not
		/// yet passed it, then forwards to obj and wraps any Vh in InEDIFtpsException.
		/// </summary>
		public void Abort() {
            // The flag is set only after g.w returns, so if g.w throws, the next call tries again.
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.ui(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void Append() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uo(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		/// <summary>
		/// Returns the string from obj.hy, or from X.w for the one key handled here.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			// The match is exact and case-sensitive, so "nodeid" goes to the backing object
			// instead of X.w.
			if (configurationString == "NodeID") {
				return ibr90V.X.w();
			}
			// Every other key, including null and "", is passed unchanged to the backing object.
			try { return obj.hy(configurationString); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void DeleteFile(string fileName) {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.us(fileName); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void DoEvents() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { ((gg)obj).uB(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void Download() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uT(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void Interrupt() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.hg(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void ListDirectory() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uy(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void ListDirectoryLong() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uA(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void Logoff() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uD(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void Logon() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uf(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void MakeDirectory(string newDir) {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uN(newDir); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void RemoveDirectory(string dirName) {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uj(dirName); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void RenameFile(string newName) {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.ui(newName); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void SetDownloadStream(System.IO.Stream downloadStream){
			if (!rtk_pass) {
				g.w(17,typeof(Ftps),rtk);
				rtk_pass = true;
			}
			// The explicit cast needs a stream that is a gs or null; any other Stream throws
			// InvalidCastException, which the Vh catch does not wrap.
			try{ obj.uT((gs)downloadStream); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void SetUploadStream(System.IO.Stream uploadStream){
			if (!rtk_pass) {
				g.w(17,typeof(Ftps),rtk);
				rtk_pass = true;
			}
			// The same cast rule as SetDownloadStream applies to the upload stream.
			try{ obj.uo((gs)uploadStream); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		public void StoreUnique() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.uZ(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}

		/// <summary>
		/// Sends the local file or upload stream to RemoteFile on the server through obj.Lw.
		/// </summary>
		public void Upload() {
            if (!rtk_pass) {
				g.w(17, typeof(Ftps), rtk);
                rtk_pass = true;
            }
			try { obj.Lw(); }
			catch (Vh e) { throw new InEDIFtpsException(e); }
		}
	}
}
