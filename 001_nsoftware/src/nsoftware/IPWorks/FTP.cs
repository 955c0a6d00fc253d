/*
 * Wraps an FTP client session object in a designer-friendly component: properties and action
 * methods forward to the session and turn its NativeException into IPWorksException tagged "FTP".
 * The session calls back into the Fire* methods, which build the matching event-args object, copy
 * in the session's charset, raise the public event, and send any handler exception back through
 * the error channel. Every action method first runs a one-time runtime-key check, and the
 * constructor separately validates a license through LicenseManager. A single lock object is
 * created by the component, passed into the session, and reused when events are posted to a
 * SynchronizationContext.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Threading;
using CertificateTools;
using Asn1Support;

namespace nsoftware.IPWorks {
#region Anonymous Types
/// <summary>
/// Event data for one directory entry; the internal fields are filled by FireDirList and exposed
/// read-only, so handlers can inspect but not alter the entry.
/// </summary>
public class FTPDirListEventArgs : EventArgs {
  internal string _DirEntry;
  public string DirEntry { 
    get { return _DirEntry; }
  }

  internal string _FileName;
  public string FileName { 
    get { return _FileName; }
  }

  internal bool _IsDir;
  public bool IsDir { 
    get { return _IsDir; }
  }

  internal long _FileSize;
  public long FileSize { 
    get { return _FileSize; }
  }

  internal string _FileTime;
  public string FileTime { 
    get { return _FileTime; }
  }

  /// <summary>
  /// Starts empty; each Fire method overwrites it with the session's charset before the event is
  /// raised, but ReportEventError leaves it empty.
  /// </summary>
  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}

public class FTPEndTransferEventArgs : EventArgs {
  internal int _Direction;
  public int Direction { 
    get { return _Direction; }
  }

  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}

/// <summary>
/// Unlike most args here, ErrorCode and Description have public setters, so a handler can overwrite
/// them, though the Fire methods never read them back.
/// </summary>
public class FTPErrorEventArgs : EventArgs {
  internal int _ErrorCode;
  public int ErrorCode { 
    get { return _ErrorCode; }
    set { _ErrorCode = value; }
  }

  internal string _Description;
  public string Description { 
    get { return _Description; }
    set { _Description = value; }
  }

  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}

public class FTPPITrailEventArgs : EventArgs {
  internal int _Direction;
  public int Direction { 
    get { return _Direction; }
  }

  internal string _Message;
  public string Message { 
    get { return _Message; }
  }

  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}

public class FTPConnectionStatusEventArgs : EventArgs {
  internal string _ConnectionEvent;
  public string ConnectionEvent { 
    get { return _ConnectionEvent; }
  }

  internal int _StatusCode;
  public int StatusCode { 
    get { return _StatusCode; }
  }

  internal string _Description;
  public string Description { 
    get { return _Description; }
  }

  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}

/// <summary>
/// Certificate details shown to a handler during server authentication; Accept is the only value
/// read back after the handler runs, through FireSSLServerAuthentication.
/// </summary>
public class FTPSSLServerAuthenticationEventArgs : EventArgs {
  internal byte[] _CertEncodedB;
  /// <summary>
  /// Returns the array reference held in the field, so changes made by a handler to its contents
  /// are visible to anything else holding that array.
  /// </summary>
  public byte[] CertEncoded {
     get {return _CertEncodedB;}
  }
  
  internal string _CertSubject;
  public string CertSubject { 
    get { return _CertSubject; }
  }

  internal string _CertIssuer;
  public string CertIssuer { 
    get { return _CertIssuer; }
  }

  internal string _Status;
  public string Status { 
    get { return _Status; }
  }

  internal bool _Accept;
  public bool Accept { 
    get { return _Accept; }
    set { _Accept = value; }
  }

  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}

public class FTPSSLStatusEventArgs : EventArgs {
  internal string _Message;
  public string Message { 
    get { return _Message; }
  }

  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}

public class FTPStartTransferEventArgs : EventArgs {
  internal int _Direction;
  public int Direction { 
    get { return _Direction; }
  }

  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}

/// <summary>
/// Progress data for one transfer step; Text and TextB expose the same bytes as decoded text and as
/// the raw array.
/// </summary>
public class FTPTransferEventArgs : EventArgs {
  internal int _Direction;
  public int Direction { 
    get { return _Direction; }
  }

  internal long _BytesTransferred;
  public long BytesTransferred { 
    get { return _BytesTransferred; }
  }

  internal int _PercentDone;
  public int PercentDone { 
    get { return _PercentDone; }
  }

  internal byte[] _TextB;
  public string Text {
     // Decodes on every read: with an empty Charset it uses UTF-8, so bytes {0x41, 0x42} give
     // "AB"; with a non-empty Charset it uses Encoding.GetEncoding(Charset), which throws for an
     // unknown name, and a null byte array throws in GetString.
     get { return Charset.Length > 0 ? System.Text.Encoding.GetEncoding(Charset).GetString(_TextB) : System.Text.Encoding.UTF8.GetString(_TextB) ; }
  }

  /// <summary>
  /// Returns the raw byte array typed as object, so callers must cast it back to byte[].
  /// </summary>
  public object TextB {
     get { return _TextB; }
  }

  private string _Charset = "";
	public string Charset {
		get { return _Charset;  }
		set { _Charset = value; }
	}
}
#endregion
    
  /// <summary>
  /// Public facade over an FtpSession; it implements the listener interfaces so the session can
  /// raise events on it, and the LicenseProvider attribute is what LicenseManager.Validate consults
  /// in the constructor.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(FTPExtraValues))]
  
  public class FTP : Component, IFtpEventListener, ISslEventListener {
	

#region Event Handling

	public delegate void OnConnectionStatusHandler(object sender, FTPConnectionStatusEventArgs e);
	[Description("Fired to indicate changes in the connection state.")]
	public event OnConnectionStatusHandler OnConnectionStatus;
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			// The args object is built only when at least one handler is attached, so with no
			// subscribers the call does nothing.
			if (OnConnectionStatus != null) {
				FTPConnectionStatusEventArgs e = new FTPConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// Handlers are marshalled through InvokeEvent only when a context is set and
					// the caller is not already running on it; otherwise they run inline on the
					// calling thread.
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnConnectionStatus, e);
					else
						OnConnectionStatus(this, e);
				} catch (Exception ex) {
					// A handler exception is wrapped with code -1, reported to OnError
					// subscribers, and then passed to the session's error path, so it does not
					// propagate out to the session's caller.
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the ConnectionStatus event handler: "+ex.Message);
					ReportEventError(ce);
					obj.FireError(ce);
				}
			}
		}
	
	public delegate void OnDirListHandler(object sender, FTPDirListEventArgs e);
	[Description("This event is fired when a directory entry is received.")]
	public event OnDirListHandler OnDirList;
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
			if (OnDirList != null) {
				FTPDirListEventArgs e = new FTPDirListEventArgs();
				e.Charset = obj.GetCharset();
				e._DirEntry = dirEntry;
				e._FileName = fileName;
				e._IsDir = isDir;
				e._FileSize = fileSize;
				e._FileTime = fileTime;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnDirList, e);
					else
						OnDirList(this, e);
				} catch (Exception ex) {
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the DirList event handler: "+ex.Message);
					ReportEventError(ce);
					obj.FireError(ce);
				}
			}
		}
	
	public delegate void OnEndTransferHandler(object sender, FTPEndTransferEventArgs e);
	[Description("This event is fired when a file finishes downloading or uploading.")]
	public event OnEndTransferHandler OnEndTransfer;
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				FTPEndTransferEventArgs e = new FTPEndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnEndTransfer, e);
					else
						OnEndTransfer(this, e);
				} catch (Exception ex) {
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the EndTransfer event handler: "+ex.Message);
					ReportEventError(ce);
					obj.FireError(ce);
				}
			}
		}
	
	public delegate void OnErrorHandler(object sender, FTPErrorEventArgs e);
	[Description("Fired when information is available about errors during data delivery.")]
	public event OnErrorHandler OnError;
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Same pattern as the other Fire methods, carrying a numeric code and text from the
			// session.
			if (OnError != null) {
				FTPErrorEventArgs e = new FTPErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnError , e);
					else
						OnError(this, e);
				} catch (Exception ex) {
					// ReportEventError is skipped here because it would call the same OnError
					// handler that has just thrown; the failure goes only to the session.
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the Error event handler: "+ex.Message);
					obj.FireError(ce);
				}
			}
		}
	
	public delegate void OnPITrailHandler(object sender, FTPPITrailEventArgs e);
	[Description("This event traces the commands sent to the server, and the respective replies.")]
	public event OnPITrailHandler OnPITrail;
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null) {
				FTPPITrailEventArgs e = new FTPPITrailEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._Message = message;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnPITrail, e);
					else
						OnPITrail(this, e);
				} catch (Exception ex) {
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the PITrail event handler: "+ex.Message);
					ReportEventError(ce);
					obj.FireError(ce);
				}
			}
		}
	
	public delegate void OnSSLServerAuthenticationHandler(object sender, FTPSSLServerAuthenticationEventArgs e);
	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				FTPSSLServerAuthenticationEventArgs e = new FTPSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnSSLServerAuthentication, e);
					else
						OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the SSLServerAuthentication event handler: "+ex.Message);
					ReportEventError(ce);
					obj.FireError(ce);
				}
				// Copied back even when the handler threw, so any change made before the exception
				// still counts; with no subscribers the array is left as passed in.
				accept[0] = e._Accept;
			}
		}
	
	public delegate void OnSSLStatusHandler(object sender, FTPSSLStatusEventArgs e);
	[Description("Fired when secure connection progress messages are available.")]
	public event OnSSLStatusHandler OnSSLStatus;
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				FTPSSLStatusEventArgs e = new FTPSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnSSLStatus, e);
					else
						OnSSLStatus(this, e);
				} catch (Exception ex) {
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the SSLStatus event handler: "+ex.Message);
					ReportEventError(ce);
					obj.FireError(ce);
				}
			}
		}
	
	public delegate void OnStartTransferHandler(object sender, FTPStartTransferEventArgs e);
	[Description("This event fires when a file starts downloading or uploading.")]
	public event OnStartTransferHandler OnStartTransfer;
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				FTPStartTransferEventArgs e = new FTPStartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnStartTransfer, e);
					else
						OnStartTransfer(this, e);
				} catch (Exception ex) {
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the StartTransfer event handler: "+ex.Message);
					ReportEventError(ce);
					obj.FireError(ce);
				}
			}
		}
	
	public delegate void OnTransferHandler(object sender, FTPTransferEventArgs e);
	[Description("This event is fired during the file download or upload.")]
	public event OnTransferHandler OnTransfer;
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				FTPTransferEventArgs e = new FTPTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				// The byte array is stored by reference, and decoding is deferred to the Text
				// getter.
				e._TextB = text;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnTransfer, e);
					else
						OnTransfer(this, e);
				} catch (Exception ex) {
					var ce = new NativeException(ex, -1, 
						"An unhandled error occurred in the Transfer event handler: "+ex.Message);
					ReportEventError(ce);
					obj.FireError(ce);
				}
			}
		}
	  
	/// <summary>
	/// Calls OnError directly on the current thread, without going through InvokeEvent, and leaves
	/// Charset at its empty default.
	/// </summary>
	private void ReportEventError(NativeException ce) {
	    if (OnError != null) {
	      FTPErrorEventArgs e = new FTPErrorEventArgs();
	      e._ErrorCode = ce.GetCode();
	      e._Description = ce.GetDescription();
	      OnError(this, e);
	    }
	}
    
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough { 
      // Both accessors always throw, so the invoker field cannot be set through this property.
      get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "FTP"); }
      set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "FTP"); }
    }
    
    /// <summary>
    /// Runs a handler on the invoker context and blocks until it finishes. It holds syncObj for the
    /// whole round trip, posts a callback that invokes the delegate, then loops until the callback
    /// sets finished. A handler exception is captured inside the callback and rethrown on the
    /// calling thread, where the Fire method's catch handles it.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      bool finished;
      System.Exception handlerError = null;
      lock (syncObj) {
        finished = false;
        invoker.Post((object obj) => {
                                           try {
                                             // DynamicInvoke wraps handler exceptions in
                                             // TargetInvocationException, so the catch below
                                             // unwraps InnerException to rethrow the handler's own
                                             // exception.
                                             onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                                           }
                                           catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
                                           finally {
                                             finished = true;
                                           }},
                                           null);
        // Polls by calling ThreadWaiter.WaitForIdle with syncObj and 10 on each pass until the
        // posted callback reports completion.
        while (!finished) {
          ThreadWaiter.WaitForIdle(syncObj, 10);
        }
        // Rethrowing inside the lock means the lock is released as the exception leaves the lock
        // block.
        if (handlerError != null) throw handlerError;
      }        
    }
    
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Reads and writes go straight to the session, so the component keeps no copy of the
			// sync root.
			get {
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value); 
			}
		}

#endregion

#region Member variables and constructors

	/// <summary>
	/// Static key passed to LicenseManager.LockContext and UnlockContext while the constructor
	/// swaps the license context.
	/// </summary>
	static readonly private object licenseManagerLock = new object();
	/// <summary>
	/// The session that does the protocol work; every property and method forwards to it, and it
	/// calls back into the Fire methods.
	/// </summary>
	private FtpSession obj;
	/// <summary>
	/// Lock shared with the session, which receives it in its constructor, and taken by InvokeEvent
	/// while waiting on a posted handler.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Each shorter constructor chains to FTP(IContainer, string), passing null for any argument it
	/// lacks.
	/// </summary>
	public FTP() : this(null, null) {}
	public FTP(string rtk) : this(null, rtk) {}
	
	public FTP(IContainer container) : this(container, null) {}
	/// <summary>
	/// Registers with the container first, then builds the session and applies default settings,
	/// then validates licensing by one of three routes depending on whether a runtime key was
	/// supplied.
	/// </summary>
	public FTP(IContainer container, string rtk) {
		if (container != null)
			container.Add(this);

		// A NativeException raised while creating or configuring the session is swallowed, so the
		// component can still be constructed; obj may then be null or only partly configured.
		try {
			syncObj = new object();
			obj = new FtpSession(this, syncObj);
			obj.SetProductName("IPWorks");
			obj.SetBuildNumber("9785");
			obj.SetAccount("");
			obj.ClearCachedUpload("");
			obj.SetOverwriteLocal(false);
			obj.SetPassiveMode(true);
			obj.SetPassword("");
			obj.SetRemoteFile("");
			obj.SetHostAddress("");
			obj.SetSSLProvider((0));
			obj.SetSSLStartMode((3));
			obj.SetTimeout(60);
			obj.SetUserName("");
		} catch (NativeException) { }

		
    // A supplied runtime key is validated at once through RTKCheck rather than waiting for the
    // first action method.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Validation here runs under a temporary RuntimeLicenseContext with the manager locked; the
      // finally block unlocks and restores the previous context even if Validate throws, and any
      // exception is ignored.
      lock (typeof(LicenseManager)) {
        LicenseContext oldCtx = LicenseManager.CurrentContext;
        try {
          LicenseManager.CurrentContext = new RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(FTP), this);
        }
        catch (Exception) {}
        finally {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = oldCtx;  
        }
      }
    } else {
      // Outside that branch, LicenseManager.Validate throws LicenseException when no valid license
      // is found, so construction fails; the returned License is kept for MyDispose.
      lob = LicenseManager.Validate(typeof(FTP), this);
		}
	}

  /// <summary>
  /// Set only on the plain LicenseManager.Validate path; disposed and cleared in MyDispose.
  /// </summary>
  private License lob;

  private string rtk;
  /// <summary>
  /// Becomes true only after ValidateRuntimeKey returns without throwing, so a failed check is
  /// retried on the next call.
  /// </summary>
  private bool rtk_pass = false;

#endregion

	[ParenthesizePropertyName(true)]
	[Editor("nsoftware.IPWorks.AboutFTPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks 2026 - www.vendor.example")]
	public string About {
		// Returns a fixed string built from the build number; the setter ignores assignments,
		// which lets the designer show the property without storing anything.
		get { return String.Concat(new String[]{"IPWorks 2026 [Build ", "9785", "]"}); }
		set { }
	}
  [DefaultValue("")]
  [Category("FTP")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string RuntimeLicense {
    get {
      // A non-empty stored key wins; otherwise a key is derived from the development license, with
      // any failure swallowed, and null becomes "".
      if (rtk != null && rtk.Length > 0) return rtk;
      try {  int res = 0; rtk = LicenseHelper.GetRuntimeKey(17, typeof(FTP), ref res); }
      catch (Exception) { }
      return rtk == null ? "" : rtk;
    }
    set { 
      // Null or empty values are ignored; "-" is first stored and then reset to null, so the next
      // read derives the key again instead of returning "-".
      if (value != null && value.Length > 0) rtk = value;
      if(value=="-")
      	rtk = null;  // Reset key to null
    }
  }
	/// <summary>
	/// Runs key validation at most once per instance; each public action method and Config call
	/// this before touching the session.
	/// </summary>
	private void RTKCheck() {
		if (!rtk_pass) {
      LicenseHelper.ValidateRuntimeKey(17, typeof(FTP), rtk);
      rtk_pass = true;
		}
	}


  /// <summary>
  /// Releases the license object before the session; obj is not set to null, so a second dispose
  /// calls the session's Dispose again.
  /// </summary>
  private void MyDispose() {

    if (lob != null) { 
      lob.Dispose();
      lob = null;
    }

    if (obj != null)
      obj.Dispose();
  }
  protected override void Dispose(bool disposing) {
		try {
			// base.Dispose runs in finally so component cleanup happens even if releasing the
			// license or session throws.
			MyDispose();
		}
		finally {
    		base.Dispose(disposing);
    	}
  }

	// Property handlers
	[Category("FTP")]
	[Description("The property includes the user account needed to log in.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Account {
		
		get {
			// Every property accessor follows this shape: forward to the session and rethrow
			// NativeException as IPWorksException tagged "FTP"; property accessors do not run the
			// runtime-key check.
			try {
				return obj.GetAccount();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetAccount(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("Whether the component is connected.")]
	[DefaultValue(false)]
	[ReadOnly(true)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Connected {
		
		get {
			try {
				return obj.GetConnected();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This is a collection of entries resulting in the last directory listing.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Browsable(false)]
	public DirEntryList DirList {
		
		get {
			try {
				// Each read wraps the session's current entries in a new DirEntryList, so two
				// reads return different wrapper objects.
				return new DirEntryList(obj.GetDirEntries(), true);
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	
	[Category("FTP")]
	[Description("A set of properties related to firewall access.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	public Firewall Firewall {
		
		get {
			try {
				FirewallSettings val = obj.GetFirewall();
				// The session's settings object is wrapped on read and unwrapped on write; null
				// passes through in both directions.
				return val==null?null:new Firewall(val);
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetFirewall(value != null ? value.Unwrap() : null);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	Boolean ShouldSerializeFirewall() { return (Firewall != null); }
	
	[Category("FTP")]
	[Description("The current status of the component.")]
	[DefaultValue(true)]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Idle {
		
		get {
			try {
				return obj.IsIdle();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This property indicates the last reply received from the server.")]
	[DefaultValue("")]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LastReply {
		
		get {
			try {
				return obj.GetLastReply();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This is the path to a local file for download or upload. If the file exists, it is overwritten.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string LocalFile {
		
		get {
			try {
				return obj.GetLocalFile();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				// Assigning the path goes through ClearCachedUpload, the same call the constructor
				// makes with an empty string.
				obj.ClearCachedUpload(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LocalHost {
		
		get {
			try {
				return obj.GetLocalHost();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetLocalHost(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This indicates whether or not the component should overwrite files during transfer.")]
	[DefaultValue(false)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool Overwrite {
		
		get {
			try {
				return obj.GetOverwriteLocal();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetOverwriteLocal(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall.")]
	[DefaultValue(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool Passive {
		
		get {
			try {
				return obj.GetPassiveMode();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetPassiveMode(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This is the password used to log in.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Password {
		
		get {
			try {
				return obj.GetPassword();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetPassword(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This is the name of the remote file for uploading, downloading, and performing other operations.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string RemoteFile {
		
		get {
			try {
				return obj.GetRemoteFile();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetRemoteFile(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This is the domain name or IP address of the FTP server.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string RemoteHost {
		
		get {
			try {
				return obj.GetRemoteHost();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				// The setter hands the value to SetHostAddress while the getter reads
				// GetRemoteHost, so the stored and returned forms come from two session calls.
				obj.SetHostAddress(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This is the port for the FTP service (default is 21).")]
	[DefaultValue(21)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int RemotePort {
		
		get {
			try {
				return obj.GetRemotePort();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetRemotePort(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLAcceptServerCert {
		
		get {
			try {
				Certificate2 val = obj.GetSSLAcceptServerCert();
				// A null session certificate yields null rather than an empty Certificate wrapper.
				return val==null?null:new Certificate(val);
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	Boolean ShouldSerializeSSLAcceptServerCert() { return (SSLAcceptServerCert != null); }
	
	[Category("FTP")]
	[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLCert {
		
		get {
			try {
				Certificate2 val = obj.GetSSLCert();
				return val==null?null:new Certificate(val);
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetSSLCert(value != null ? value.Unwrap() : null);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	Boolean ShouldSerializeSSLCert() { return (SSLCert != null); }
	
	[Category("FTP")]
	[Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
	[DefaultValue(false)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool SSLEnabled {
		
		get {
			try {
				return obj.GetSSLEnabled();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetSSLEnabled(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
	[DefaultValue(FTPSSLProviders.sslpAutomatic)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public FTPSSLProviders SSLProvider {
		
		get {
			try {
				// The enum is a cast of the session's integer, so an integer without a named
				// member comes back as an unnamed enum value.
				return (FTPSSLProviders) obj.GetSSLProvider();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetSSLProvider((int) value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("The server certificate for the last established connection.")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	public Certificate SSLServerCert {
		
		get {
			try {
				Certificate2 val = obj.GetSSLServerCert();
				return val==null?null:new Certificate(val);
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	Boolean ShouldSerializeSSLServerCert() { return false; }
	
	[Category("FTP")]
	[Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
	[DefaultValue(FTPSSLStartModes.sslNone)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public FTPSSLStartModes SSLStartMode {
		
		get {
			try {
				return (FTPSSLStartModes) obj.GetSSLStartMode();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetSSLStartMode((int) value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This is the byte index in RemoteFile and LocalFile from which to start a transmission.")]
	[DefaultValue("0")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string StartByte {
		
		get {
			try {
				// Kept as a string, so offsets beyond the int range can be expressed.
				return obj.GetStartByte();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetStartByte(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("The timeout for the component.")]
	[DefaultValue(60)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int Timeout {
		
		get {
			try {
				return obj.GetTimeout();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetTimeout(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This property indicates the transfer mode (ASCII or binary). If the value is 0 (default), the initial server mode will be used.")]
	[DefaultValue(FTPTransferModes.tmDefault)]
	[ReadOnly(true)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public FTPTransferModes TransferMode {
		
		get {
			try {
				// Read-only here; the mode is changed through ChangeTransferMode, which passes an
				// int to the session.
				return (FTPTransferModes) obj.GetTransferType();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	[Category("FTP")]
	[Description("This property contains the user identifier to use to log in.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string User {
		
		get {
			try {
				return obj.GetUserName();
			}
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
		set {
			try {
				obj.SetUserName(value);
			} 
			catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
		}
	}
	
	// Method handlers
	
	public void Abort() {
		// Each action method follows this shape: runtime-key check first, then one session call,
		// with NativeException rethrown as IPWorksException tagged "FTP".
		RTKCheck();
		try {
			obj.RequestAbort();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void Append() {
		RTKCheck();
		try {
			obj.RequestAppendUpload();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void ChangeRemotePath(string remotePath) {
		RTKCheck();
		try {
			obj.AssignRemoteDirectory(remotePath);
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void ChangeTransferMode(int transferMode) {
		RTKCheck();
		try {
			obj.SetTransferType(transferMode);
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public Boolean CheckFileExists() {
		RTKCheck();
		try {
			// The result comes from the session's HasDirectoryEntries call.
			return obj.HasDirectoryEntries();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	/// <summary>
	/// Handles several keys locally before the runtime-key check, so NodeID, BuildInfo,
	/// MajorVersion and LicenseInfo answer even without a valid key; all other strings, including
	/// null, reach the session.
	/// </summary>
	public string Config(string configurationString) {
		if (configurationString == "NodeID") 
			return NodeIdProvider.GetNodeId();
		if (configurationString == "BuildInfo") 
			return "26.0.9785";
		if (configurationString == "MajorVersion") 
			return "26";
		if (configurationString == "LicenseInfo") 
			return LicenseHelper.GetLicenseInfo(17, typeof(FTP), rtk, "");
		if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) { 
			// Passes the text after the prefix, for example "SetEditionAndPlat=X" gives "X", and
			// returns "" without running the key check or reaching the session.
			LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
			return "";
		}
		// The prefix test is case-insensitive on the trimmed string, but IndexOf runs on the
		// untrimmed one: "UseFIPSCompliantAPI=true" has '=' at index 19, so FIPS is enabled, and
		// the call then falls through to the session as well.
		if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)	
			&& configurationString.IndexOf('=') > 0) {
			LicenseHelper.EnableFips(rtk);
		}
		// Reached by every string not answered above, so the session only sees configuration after
		// the key check has passed once.
		RTKCheck();
		try {
			return obj.Config(configurationString);
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	/// <summary>
	/// Calls OpenSession on the session, while Logon below calls RequestConnect; the two map to
	/// different session calls.
	/// </summary>
	public void Connect() {
		RTKCheck();
		try {
			obj.OpenSession();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void DeleteFile(string fileName) {
		RTKCheck();
		try {
			obj.RequestDeleteFile(fileName);
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void Disconnect() {
		RTKCheck();
		try {
			obj.Disconnect();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void DoEvents() {
		RTKCheck();
		try {
			obj.DoEvents();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void Download() {
		RTKCheck();
		try {
			obj.RequestDownload();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void Interrupt() {
		RTKCheck();
		try {
			obj.CancelAction();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void ListDirectory() {
		RTKCheck();
		try {
			obj.RequestNameList();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void ListDirectoryLong() {
		RTKCheck();
		try {
			obj.RequestList();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void Logoff() {
		RTKCheck();
		try {
			obj.RequestDisconnect();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void Logon() {
		RTKCheck();
		try {
			obj.RequestConnect();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void MakeDirectory(string newDir) {
		RTKCheck();
		try {
			obj.RequestMakeDirectory(newDir);
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public long QueryFileSize() {
		RTKCheck();
		try {
			// Returns the session's value unchanged as a long.
			return obj.GetRemoteFileSize();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public string QueryFileTime() {
		RTKCheck();
		try {
			return obj.GetModifiedTime();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public string QueryRemotePath() {
		RTKCheck();
		try {
			return obj.GetRemoteDirectory();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void RemoveDirectory(string dirName) {
		RTKCheck();
		try {
			obj.RequestRemoveDirectory(dirName);
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void RenameFile(string newName) {
		RTKCheck();
		try {
			obj.RequestRenameTo(newName);
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void Reset() {
		RTKCheck();
		try {
			obj.ResetConnection();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void SendCommand(string command) {
		RTKCheck();
		try {
			obj.SendRawCommand(command);
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void SetDownloadStream(Stream downloadStream) {
		RTKCheck();
		try {
			// The Stream is wrapped in a ByteStream before reaching the session, so later
			// transfers write through that wrapper.
			obj.SetDownloadTarget(ByteStream.FromStream(downloadStream));
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void SetUploadStream(Stream uploadStream) {
		RTKCheck();
		try {
			// Same wrapping as SetDownloadStream, used as the source for uploads.
			obj.SetUploadSource(ByteStream.FromStream(uploadStream));
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void StoreUnique() {
		RTKCheck();
		try {
			obj.RequestUniqueUpload();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}
	public void Upload() {
		RTKCheck();
		try {
			obj.RequestUpload();
		}
		catch (NativeException e) { throw new IPWorksException(e, "FTP"); }
	}

  /// <summary>
  /// The context checked by every Fire method; when null, handlers always run inline on the raising
  /// thread.
  /// </summary>
  private SynchronizationContext invoker;
  private static object httpCtx = null;
  private static object GetHttpContext()  {
    // Returns the cached static value when set, otherwise asks GetHttpContextBase; any exception
    // yields null, which routes the constructor away from the HTTP-context branch.
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch (Exception) { return null; }
  }
  /// <summary>
  /// Returns null, so GetHttpContext gives null unless httpCtx has been set.
  /// </summary>
  private static object GetHttpContextBase() { return null; }
}
}
