using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Threading;
using iip220n;

namespace nsoftware.RalsaZa {
/// <summary>The PipeClient component is used for creating pipe clients.</summary>
[LicenseProvider(typeof(PipeclientExtraValues))]
[DefaultEvent("OnReadyToSend")]
public class Pipeclient : System.ComponentModel.Component, iip220n.OZ {
	/// <summary>
	/// Passed to LicenseManager.LockContext and UnlockContext so that only the code holding this
	/// object can change the license context while the temporary context is in place.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	
	private iip220n.OW obj;
	private object syncObj;
	private string rtk;
	private System.ComponentModel.License lob;
	private static object httpCtx = null;

	private static object GetHttpContext() {
		try {
			return (httpCtx ?? GetHttpContextBase());
		}catch(Exception) { return null; }
	}
	
	private static object GetHttpContextBase() {
			return null;
	}
	
	///<summary> The <c>Pipeclient</c> component is used for creating client side pipes.</summary>
	public Pipeclient() : this((System.ComponentModel.IContainer)null, (string)null) {}
	
	///<summary> The <c>Pipeclient</c> component is used for creating client side pipes.</summary>
  public Pipeclient(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
  
	///<summary> The <c>Pipeclient</c> component is used for creating client side pipes.</summary>
	public Pipeclient(System.ComponentModel.IContainer container) : this(container, (string)null) {}
	
	bool rtk_pass = false;
	
	///<summary> The <c>Pipeclient</c> component is used for creating client side pipes.</summary>
	public Pipeclient(System.ComponentModel.IContainer container, string rtk) {
		// Registering with the container lets container disposal also dispose this component.
		if (container != null) container.Add(this);
		// An OL thrown during setup is swallowed. The component is still built and the license
		// check below still runs, even if some defaults were not applied.
		try {
			syncObj = new Object();
			obj = new iip220n.OW(this,syncObj);
			obj.AL("RalsaZa");
			obj.AF("8506");
			// The initial EOL is an empty byte array, which matches the empty DefaultValue on EOL.
			byte[] bytEOLB = new byte[0];
			obj.I(bytEOLB);
			obj.c("");
			// Sets the starting timeout to 60, which matches DefaultValue(60) on Timeout.
			obj.a(60);
		}
		catch (OL) {
		}
		// An explicit runtime key takes priority and skips LicenseManager entirely.
		if(rtk != null) {
      this.rtk = rtk;
      RTKCheck();
		} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Swaps in a temporary license context while holding the lock. The finally block
				// always unlocks and restores the previous context, even when validation throws.
				lock (typeof(System.ComponentModel.LicenseManager)) {
          		System.ComponentModel.LicenseContext oldLic = System.ComponentModel.LicenseManager.CurrentContext;
          		try {
          			System.ComponentModel.LicenseManager.CurrentContext = new tD();
          			System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          			System.ComponentModel.LicenseManager.Validate(typeof(Pipeclient), this);
          		} catch (Exception) { }
          		finally {
          			System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          			System.ComponentModel.LicenseManager.CurrentContext = oldLic;
          		} 
        		}
		} else { 
			// LicenseManager.Validate throws LicenseException when no license is granted, so
			// construction fails in that case. The returned license is kept so MyDispose can
			// release it.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(Pipeclient), this); }
	}

	/// <summary>
	/// The check runs at most once per instance. The flag is set only after tL.R returns, so if
	/// tL.R throws, the next public call retries the check.
	/// </summary>
	private void RTKCheck() {
	  if(this.rtk_pass == false) {
	    tL.R(11, typeof(Pipeclient), this.rtk);
	    this.rtk_pass = true;
	  }
	}
	
	/// <summary>Information about the component. Click to visit the product web page.</summary>
	[DefaultValue("RalsaZa 2022 - www.componentmaker.example")]
	[ParenthesizePropertyName(true)]
	[Description("Information about the component. Click to visit the product web page.")]
	[Editor("nsoftware.RalsaZa.AboutPipeclientTypeEditor, nsoftware.RalsaZa.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
 	
 	public string About {
		// Fixed text. The setter ignores any value, which only lets the designer show the
		// property.
		get { return "RalsaZa 2022 [Build 8506]"; }
		set {}
	}
	
	/// <summary> Runtime license key (derived automatically from the development license).</summary>
  [Category("PipeClient")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  [DefaultValue("")]
  public string RuntimeLicense {
		get {
    		// A key supplied to the constructor or setter is returned as is.
    		if(rtk != null && rtk.Length != 0) {  // Did we get one passed in our constructor?
     			return rtk;
    		} else {
					try {
			      int dummy = 0;
			      // Otherwise the key is looked up and cached in rtk. Lookup failures are ignored,
			      // and the getter returns "" instead of null.
			      rtk = tL.a(11, typeof(Pipeclient), ref dummy);
          } catch(Exception) {}
          return (rtk == null) ? "" : rtk;
        }
		}
		set {
		  // Null and empty values are ignored, so they cannot clear a key that is already set.
		  if(value != null && value.Length != 0) {
      	rtk = value; // Use this only when we don't have one from our constructor.
      }
		  // "-" is the only value that clears the stored key.
		  if(value == "-") rtk = null;
		}
	}
	
	// Dispose method
	private void MyDispose() {
		
		// The license is released and nulled first, so a second Dispose does not dispose it twice.
		if( lob != null ){
			lob.Dispose();
			lob = null;
		}
		if(obj!=null) obj.Dispose();
	}
	
	protected override void Dispose( bool disposing ) {   
		// The finally block makes sure base.Dispose runs even if releasing the inner object
		// throws.
		try { MyDispose();}
		finally { base.Dispose(disposing);}
	}
	 	
	/// <summary>Fired immediately after a connection completes.</summary>
	public delegate void OnConnectedHandler(object sender, PipeclientConnectedEventArgs e);
	[Description("Fired immediately after a connection completes.")]
	public event OnConnectedHandler OnConnected;
	[EditorBrowsable(EditorBrowsableState.Never)] 
	public void FireConnected() {
	
		if(OnConnected != null) {
			PipeclientConnectedEventArgs e = new PipeclientConnectedEventArgs();
			e.Charset = ((OJ)obj).x();
		
		try {
			// Goes through the context only when InvokeThrough is set and this thread is not
			// already running in it. Otherwise the handler is called directly on the current
			// thread.
			if (((InvokeThrough != null)) && !((System.Threading.SynchronizationContext.Current == InvokeThrough))) {
		InvokeEvent(OnConnected, e);
		}else
				OnConnected(this, e);
			}catch (Exception ex__) {
				// A handler exception is wrapped with code -1. It is reported through OnError and
				// also passed to the inner object, so the handler's failure is not silently lost.
				OL ex_ = new OL(ex__, -1, "An unhandled error occurred in the Connected event handler: " + ex__.Message);
		ReportEventError(ex_);
		obj.AC(ex_);
			}
		}
	}

	/// <summary>This event is fired when data (complete lines) come in.</summary>
	public delegate void OnDataInHandler(object sender, PipeclientDataInEventArgs e);
	[Description("This event is fired when data (complete lines) come in.")]
	public event OnDataInHandler OnDataIn;
	[EditorBrowsable(EditorBrowsableState.Never)] 
	public void FireDataIn(byte[] text, bool EOL) {
	
		if(OnDataIn != null) {
			PipeclientDataInEventArgs e = new PipeclientDataInEventArgs();
			e.Charset = ((OJ)obj).x();
		e._TextB = text;
		e._EOL = EOL;
		
		try {
			if (((InvokeThrough != null)) && !((System.Threading.SynchronizationContext.Current == InvokeThrough))) {
		InvokeEvent(OnDataIn, e);
		}else
				OnDataIn(this, e);
			}catch (Exception ex__) {
				OL ex_ = new OL(ex__, -1, "An unhandled error occurred in the DataIn event handler: " + ex__.Message);
		ReportEventError(ex_);
		obj.AC(ex_);
			}
		}
	}

	/// <summary>Fired when a connection is closed.</summary>
	public delegate void OnDisconnectedHandler(object sender, PipeclientDisconnectedEventArgs e);
	[Description("Fired when a connection is closed.")]
	public event OnDisconnectedHandler OnDisconnected;
	[EditorBrowsable(EditorBrowsableState.Never)] 
	public void FireDisconnected() {
	
		if(OnDisconnected != null) {
			PipeclientDisconnectedEventArgs e = new PipeclientDisconnectedEventArgs();
			e.Charset = ((OJ)obj).x();
		
		try {
			if (((InvokeThrough != null)) && !((System.Threading.SynchronizationContext.Current == InvokeThrough))) {
		InvokeEvent(OnDisconnected, e);
		}else
				OnDisconnected(this, e);
			}catch (Exception ex__) {
				OL ex_ = new OL(ex__, -1, "An unhandled error occurred in the Disconnected event handler: " + ex__.Message);
		ReportEventError(ex_);
		obj.AC(ex_);
			}
		}
	}

	/// <summary>Information about errors during data delivery.</summary>
	public delegate void OnErrorHandler(object sender, PipeclientErrorEventArgs e);
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	[EditorBrowsable(EditorBrowsableState.Never)] 
	public void FireError(int errorCode, string description) {
	
		if(OnError != null) {
			PipeclientErrorEventArgs e = new PipeclientErrorEventArgs();
			e.Charset = ((OJ)obj).x();
		e._ErrorCode = errorCode;
		e._Description = description;
		
		try {
			if (((InvokeThrough != null)) && !((System.Threading.SynchronizationContext.Current == InvokeThrough))) {
		InvokeEvent(OnError, e);
		}else
				OnError(this, e);
			}catch (Exception ex__) {
				// Unlike the other Fire methods, this one does not call ReportEventError. A
				// failing OnError handler would otherwise call OnError again.
				OL ex_ = new OL(ex__, -1, "An unhandled error occurred in the Error event handler: " + ex__.Message);
		obj.AC(ex_);
			}
		}
	}

	/// <summary>Fired when the component is ready to send data.</summary>
	public delegate void OnReadyToSendHandler(object sender, PipeclientReadyToSendEventArgs e);
	[Description("Fired when the component is ready to send data.")]
	public event OnReadyToSendHandler OnReadyToSend;
	[EditorBrowsable(EditorBrowsableState.Never)] 
	public void FireReadyToSend() {
	
		if(OnReadyToSend != null) {
			PipeclientReadyToSendEventArgs e = new PipeclientReadyToSendEventArgs();
			e.Charset = ((OJ)obj).x();
		
		try {
			if (((InvokeThrough != null)) && !((System.Threading.SynchronizationContext.Current == InvokeThrough))) {
		InvokeEvent(OnReadyToSend, e);
		}else
				OnReadyToSend(this, e);
			}catch (Exception ex__) {
				OL ex_ = new OL(ex__, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex__.Message);
		ReportEventError(ex_);
		obj.AC(ex_);
			}
		}
	}

  /// <summary>
  /// Calls OnError directly, bypassing InvokeThrough, so it runs on the thread that caught the
  /// error. Charset is left null on these args.
  /// </summary>
  private void ReportEventError(OL ce) {
  if(OnError != null) {
    PipeclientErrorEventArgs e = new PipeclientErrorEventArgs();
    e._ErrorCode = ce.l();
    e._Description = ce.x();
    OnError(this, e);
    }
  }
	 	
  /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
  [Browsable(true)]
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough {
    get {return invoker;}
    set {invoker = value;}
  }

  /// <summary>
  /// Posts the handler to the InvokeThrough context and blocks the calling thread until it has run.
  /// The lock on syncObj keeps posted events in order, one at a time. The Fire methods call this
  /// only when the current context differs from InvokeThrough, so the waiting thread is never the
  /// one that has to run the callback.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      // finished is set in a finally block, so the wait ends even when the handler throws. That
      // exception is kept and rethrown here, so it reaches the try/catch in the Fire method.
      invoker.Post(new SendOrPostCallback((obj) => {try { onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});} catch (Exception ex) { handlerError = ex.InnerException ?? ex; } finally {finished = true;}}), null);
      // Polls in 10-unit waits on syncObj instead of blocking indefinitely. The loop ends only
      // after the posted callback has completed.
      while (!finished)
        OV.g(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }
  private SynchronizationContext invoker;

	
	/// <summary> Gets or sets an object that can be used to synchronize access to this component.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		get { return ((OJ)obj).Q(); }
		set { obj.AA(value); }
	}
	
	/// <summary> This property enables or disables data reception (the DataIn event).</summary>
	[Category("PipeClient")]
	[Description("This property enables or disables data reception (the DataIn event).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[DefaultValue(true)]
	public bool AcceptData {
		get {
      try {
			  return obj.Q();
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  obj.e(value);
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}

	/// <summary> This property includes the number of bytes actually sent after an assignment to DataToSend .</summary>
	[Category("PipeClient")]
	[Description("This property includes the number of bytes actually sent after an assignment to DataToSend .")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(0)]
	[Browsable(false)]
	[ReadOnly(true)]
	public int BytesSent {
		get {
      try {
			  return obj.c();
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		
	}

	/// <summary> Triggers a connection or disconnection.</summary>
	[Category("PipeClient")]
	[Description("Triggers a connection or disconnection.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(false)]
	[Browsable(false)]
public bool Connected {
		get {
      try {
			  return obj.S();
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
			// Only the setter checks the license. Reading Connected does not.
			RTKCheck();
      try {
			  ((OI)obj).S(value);
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}

	/// <include file='PipeclientDocs.xml' path='contents/Property[@name="DataToSendB"]/*' />
	[Obsolete ("Please use the SendBytes method or the SendText method instead.")]
	[Category("PipeClient")]
	[Description("A string of data to be sent over the connected pipe.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public byte[] DataToSendB {
		get {
      try {
			  // Always returns a new empty array. Data written here is not readable back.
			  return ((byte[])(new byte[0]));
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  // The array is cloned so the caller's later changes to its own buffer do not alter
			  // what is sent.
			  obj.d((value != null) ? ((byte[])value.Clone()) : null);
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}

	/// <include file='PipeclientDocs.xml' path='contents/Property[@name="DataToSend"]/*' />
	[Category("PipeClient")]
	[Description("A string of data to be sent over the connected pipe.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[Browsable(false)]
	public string DataToSend {
		get {
      try {
			  // Always returns "". Assigned text is not readable back.
			  return "";
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  // Text is encoded using the inner object's current charset before it is handed over.
			  obj.d(Pc.g(value, ((OJ)obj).x()));
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}
	
	public void SetDataToSend(byte[] value, int offset, int length) {
    try {
      obj.d(Ob.r(value, offset, length));
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
    }
  }

	/// <summary> This property is used to break the incoming data stream into chunks separated by EOL .</summary>
	[Category("PipeClient")]
	[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public byte[] EOLB {
		get {
      try {
			  return ((OI)obj).l();
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  // Cloned for the same reason as DataToSendB. A null value is passed through
			  // unchanged.
			  obj.I((value != null) ? ((byte[])value.Clone()) : null);
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}

	/// <summary> This property is used to break the incoming data stream into chunks separated by EOL .</summary>
	[Category("PipeClient")]
	[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
	[DefaultValue("")]
	[Browsable(true)]
	public string EOL {
		get {
      try {
			  // Decodes the stored EOL bytes with the current charset, so EOL and EOLB reflect the
			  // same value.
			  return Pc.H(((OI)obj).l(), ((OJ)obj).x());
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  obj.I(Pc.g(value, ((OJ)obj).x()));
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}
	
	public void SetEOL(byte[] value, int offset, int length) {
    try {
      obj.I(Ob.r(value, offset, length));
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
    }
  }

	/// <summary> The name of the pipe.</summary>
	[Category("PipeClient")]
	[Description("The name of the pipe.")]
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string PipeName {
		get {
      try {
			  return obj.t();
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  obj.c(value);
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}

	/// <summary> The length of received data records.</summary>
	[DefaultValue(0)]
	[Category("PipeClient")]
	[Description("The length of received data records.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public int RecordLength {
		get {
      try {
			  return ((OI)obj).x();
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  obj.Q(value);
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}

	/// <summary> This property includes a special mode for line-oriented protocols.</summary>
	[Category("PipeClient")]
	[Description("This property includes a special mode for line-oriented protocols.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(false)]
	[Browsable(false)]
	public bool SingleLineMode {
		get {
      try {
			  return obj.h();
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  obj.Y(value);
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}

	/// <summary> A timeout for the component.</summary>
	[Category("PipeClient")]
	[Description("A timeout for the component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(60)]
	[Browsable(true)]
	public int Timeout {
		get {
      try {
			  return ((Os)obj).U();
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
		set {
      try {
			  obj.a(value);
      }
      catch (OL ex) {
        throw new RalsaZaPipeclientException(ex);
      }
		}
	}

	/// <summary>Controls the behavior of the component.</summary>
	public string Config(string configurationString) {
	  // These four keys are answered locally, before the license check, so they work even without
	  // a valid runtime key.
	  if(configurationString=="NodeID") return OO.x();
	  else if(configurationString=="BuildInfo") return "22.0.8506";
	  else if(configurationString=="MajorVersion") return "22";
	  else if(configurationString=="LicenseInfo") return tL.l(11, typeof(Pipeclient), this.rtk, "");
		// Matches only when, after leading whitespace is trimmed, the text starts with
		// UseFIPSCompliantAPI in any case and an '=' appears after its first character. In that
		// case the runtime key is passed on before the setting is applied.
		if(configurationString != null && configurationString.TrimStart(null).StartsWith("UseFIPSCompliantAPI",StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
		  tL.r(this.rtk);
	  RTKCheck();
		 try {
      return obj.FT(configurationString);
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}

	/// <summary>Initiates a connection to the pipe.</summary>
	public void Connect() {
	  RTKCheck();
		 try {
      obj.l();
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}
	/// <summary>Disconnects from the named pipe.</summary>
	public void Disconnect() {
	  RTKCheck();
		 try {
      obj.Fi();
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}
	
	///<summary> Processes events from the internal message queue.</summary>
	public void DoEvents() {
	  RTKCheck();
		 try {
      obj.HH();
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}
	
	/// <summary>Retrieves a single line of data from the pipe's input stream.</summary>
	///  <returns>A single line of data from the pipe's input stream.</returns>
	public string GetLine() {
	  RTKCheck();
		 try {
      return obj.x();
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}

	/// <summary>Interrupts a blocking operation.</summary>
	public void Interrupt() {
	  RTKCheck();
		 try {
      obj.FD();
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}
	
	/// <summary>Sends data over the pipe.</summary>
	///  <param name="text">The data to be sent.</param>
	public void Send(byte[] text) {
	  RTKCheck();
		 try {
      obj.h(text);
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}

	///<summary>Sends a chunk of data.</summary>
	///  <param name="data">The data to send.</param>
	public void SendBytes(byte[] data) {
	  RTKCheck();
		 try {
      obj.S(data);
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}
	
	///<summary>Sends a chunk of data.</summary>
	///  <param name="data">The data to send.</param>
	///  <param name="offset"></param>
	///  <param name="lenData"></param>
	public void SendBytes(byte[] data, int offset, int lenData) {
	  RTKCheck();
		 try {
      obj.S(Ob.r(data, offset, lenData));
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}

	/// <summary>Send the contents of a file over the pipe.</summary>
	///  <param name="fileName">The file name (fully qualified).</param>
	public void SendFile(string fileName) {
	  RTKCheck();
		 try {
      obj.O(fileName);
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}

	/// <summary>Sends a line of text, ending in the current value of the <c>EOL</c> property.</summary>
	///  <param name="text">The text to send.</param>
	public void SendLine(string text) {
	  RTKCheck();
		 try {
      obj.fl(text);
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}

	/// <summary>Sends text over opened pipe connection.</summary>
	///  <param name="text">The text to send.</param>
	public void SendText(string text) {
	  RTKCheck();
		 try {
      obj.d(text);
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}

	/// <summary>Sets a stream object for incoming data.</summary>
	///  <param name="receiveStream">A predefined output stream for incoming data.</param>
	public void SetReceiveStream(System.IO.Stream receiveStream) {
	  RTKCheck();
		 try {
      // The Stream is cast to Ph. Any other Stream type throws InvalidCastException, which is not
      // an OL and so reaches the caller unwrapped.
      obj.b((Ph)receiveStream);
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}

	/// <summary>Sets a stream object for sending data.</summary>
	///  <param name="sendStream">A stream from which to read the data to be sent.</param>
	public void SetSendStream(System.IO.Stream sendStream) {
	  RTKCheck();
		 try {
      // Same cast rule as SetReceiveStream.
      obj.a((Ph)sendStream);
    }
    catch (OL ex) {
      throw new RalsaZaPipeclientException(ex);
		}
	}
}

/// <summary>
/// Supplies licenses for Pipeclient. At runtime it uses a saved key when one exists. Otherwise it
/// looks up a key, saves it into the context, and returns an empty license.
/// </summary>
internal sealed class PipeclientExtraValues : LicenseProvider {

	public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		iip220n.tu lic = null;

		// With no context there is nothing to validate against, so no license is returned.
		if( context == null )
			return null;
		if( context.UsageMode == LicenseUsageMode.Runtime ) {
		  string savedLicenseKey = null;
      try {
        // A SecurityException while reading the saved key is treated the same as having no saved
        // key.
        savedLicenseKey = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException) {
      }
			if( savedLicenseKey != null ) {
				// The key is passed as bytes in the system default encoding with a trailing '\0'
				// appended. The key is also copied onto the instance so later RTKCheck calls use
				// it.
				lic = new tu(System.Text.Encoding.Default.GetBytes(savedLicenseKey + '\0'));
				((Pipeclient)instance).RuntimeLicense = savedLicenseKey;
			}
			if( lic != null ) {
				return lic;
			}
		}
		// This point is reached at design time, or at runtime when no key was saved. The key found
		// here is stored so a later runtime context can retrieve it.
		if(lic == null) {
			string key = null;
			int rd = 0;
			try {
				key = tL.a(11, type, ref rd);
			}
			catch (Exception) { }
			if(key != null)
				context.SetSavedLicenseKey(type, key);
		}
		// Returned on every path that has no saved runtime key.
		return new tu(null);
	} // GetLicense
} // LicenseProvider

/// <summary>The PipeconnectedEventArgs type represents the event handler parameter for the Pipeclient Connected event.</summary>

public class PipeclientConnectedEventArgs : EventArgs {
	internal string Charset = null;

	
}
 
 

/// <summary>The PipedataInEventArgs type represents the event handler parameter for the Pipeclient DataIn event.</summary>

public class PipeclientDataInEventArgs : EventArgs {
	internal string Charset = null;
  /// <summary>
  /// Alternate parameter definition for the DataIn event.
  /// </summary>
  public byte[] TextB { get { return _TextB; } }
  /// <summary>
  /// Holds the array passed to FireDataIn without a copy, so handlers see the same buffer.
  /// </summary>
  internal byte[] _TextB = null;

  /// <summary>
  /// 
  /// </summary>
  public string Text {
    // Decoded on each read using the charset captured when the event fired. When the args come
    // from ReportEventError, that charset is null.
    get { return Pc.H(TextB, Charset);}
  }
  /// <summary>
  /// Signifies the end of a line.
  /// </summary>
  public bool EOL { get { return _EOL; } }
  internal bool _EOL = false;

	
}
 
 

/// <summary>The PipedisconnectedEventArgs type represents the event handler parameter for the Pipeclient Disconnected event.</summary>

public class PipeclientDisconnectedEventArgs : EventArgs {
	internal string Charset = null;

	
}
 
 

/// <summary>The PiperrorEventArgs type represents the event handler parameter for the Pipeclient Error event.</summary>

public class PipeclientErrorEventArgs : EventArgs {
	internal string Charset = null;
  /// <summary>
  /// 
  /// </summary>
  public int ErrorCode {
    get { return _ErrorCode;}
  }
  internal int _ErrorCode = 0;

  /// <summary>
  /// 
  /// </summary>
  public string Description {
    get { return _Description;}
  }
  internal string _Description = null;

	
}
 
 

/// <summary>The PipereadyToSendEventArgs type represents the event handler parameter for the Pipeclient ReadyToSend event.</summary>

public class PipeclientReadyToSendEventArgs : EventArgs {
	internal string Charset = null;

	
}
 
 

public class PipeexecErrorEventArgs : EventArgs {
	internal string Charset = null;
  /// <summary>
  /// Error code reported by Pipeexec.
  /// </summary>
  public int ErrorCode {
    get { return _ErrorCode;}
  }
  internal int _ErrorCode = 0;

  /// <summary>
  /// The component's description of the error.
  /// </summary>
  public string Description {
    get { return _Description;}
  }
  internal string _Description = null;

	
}
 
 

public class PipeexecReadyToSendEventArgs : EventArgs {
	internal string Charset = null;

	
}
 
 

public class PipeexecStderrEventArgs : EventArgs {
	internal string Charset = null;
  /// <summary>
  /// Alternate parameter definition for the Stderr event.
  /// </summary>
  public byte[] TextB { get { return _TextB; } }
  internal byte[] _TextB = null;

  /// <summary>
  /// The string of data sent.
  /// </summary>
  public string Text {
    // Decoded on each read from TextB using the captured charset.
    get { return Pc.H(TextB, Charset);}
  }
  /// <summary>
  /// Signifies the end of a line.
  /// </summary>
  public bool EOL { get { return _EOL; } }
  internal bool _EOL = false;

	
}
 
 

public class PipeexecStdoutEventArgs : EventArgs {
	internal string Charset = null;
  /// <summary>
  /// Alternate parameter definition for the Stdout event.
  /// </summary>
  public byte[] TextB { get { return _TextB; } }
  internal byte[] _TextB = null;

  /// <summary>
  /// 
  /// </summary>
  public string Text {
    // Decoded on each read from TextB using the captured charset.
    get { return Pc.H(TextB, Charset);}
  }
  /// <summary>
  /// Signifies the end of a line.
  /// </summary>
  public bool EOL { get { return _EOL; } }
  internal bool _EOL = false;

	
}
 
}
