using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;


namespace nsoftware.RalsaZa{
#region PipeexecErrorEventArgs

public class PipeexecErrorEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  /// <summary> The error code. </summary>
  public int ErrorCode { 
    get {
      return _ErrorCode;
    }
  }
  internal int _ErrorCode = 0;

  /// <summary> The error description. </summary>
  public String Description { 
    get {
      return _Description;
    }
  }
  internal String _Description = null;

  internal String Charset = null;

  //Constructor
  public PipeexecErrorEventArgs() { }
}

#endregion

#region PipeexecReadyToSendEventArgs

public class PipeexecReadyToSendEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  internal String Charset = null;

  //Constructor
  public PipeexecReadyToSendEventArgs() { }
}

#endregion

#region PipeexecStderrEventArgs

public class PipeexecStderrEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  /// <summary> This parameter contains the data that is being delivered. </summary>
  public byte[] TextB { 
    get {
      return _TextB;
    }
  }
  internal byte[] _TextB = null;

  /// <summary>
  /// Decodes with the system default code page and ignores Charset. The result can therefore differ
  /// between machines, and non-ASCII output may be garbled. Use TextB for exact bytes.
  /// </summary>
  public String Text { 
    get {
      return System.Text.Encoding.Default.GetString(TextB);
    }
  }

  /// <summary> Indicates whether an EOL string has been reached. </summary>
  public bool EOL { 
    get {
      return _EOL;
    }
  }
  internal bool _EOL = false;

  internal String Charset = null;

  //Constructor
  public PipeexecStderrEventArgs() { }
}

#endregion

#region PipeexecStdoutEventArgs

public class PipeexecStdoutEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  /// <summary> This parameter contains the data that is being delivered. </summary>
  public byte[] TextB { 
    get {
      return _TextB;
    }
  }
  internal byte[] _TextB = null;

  /// <summary>
  /// Like the stderr variant, this decodes with Encoding.Default rather than the component's
  /// Charset.
  /// </summary>
  public String Text { 
    get {
      return System.Text.Encoding.Default.GetString(TextB);
    }
  }

  /// <summary> Indicates whether an EOL string has been reached. </summary>
  public bool EOL { 
    get {
      return _EOL;
    }
  }
  internal bool _EOL = false;

  internal String Charset = null;

  //Constructor
  public PipeexecStdoutEventArgs() { }
}

#endregion

#region PipeserverConnectedEventArgs

public class PipeserverConnectedEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  internal String Charset = null;

  //Constructor
  public PipeserverConnectedEventArgs() { }
}

#endregion

#region PipeserverDataInEventArgs

public class PipeserverDataInEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  public byte[] TextB { 
    get {
      return _TextB;
    }
  }
  internal byte[] _TextB = null;

  public String Text { 
    get {
      // Unlike the Pipeexec event arguments, this decodes using the Charset captured when the
      // event was raised.
      return iip220n.Pc.H(TextB, Charset);
    }
  }

  public bool EOL { 
    get {
      return _EOL;
    }
  }
  internal bool _EOL = false;

  internal String Charset = null;

  //Constructor
  public PipeserverDataInEventArgs() { }
}

#endregion

#region PipeserverDisconnectedEventArgs

public class PipeserverDisconnectedEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  internal String Charset = null;

  //Constructor
  public PipeserverDisconnectedEventArgs() { }
}

#endregion

#region PipeserverErrorEventArgs

public class PipeserverErrorEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  /// <summary> The error code. </summary>
  public int ErrorCode { 
    get {
      return _ErrorCode;
    }
  }
  internal int _ErrorCode = 0;

  /// <summary> The error description. </summary>
  public String Description { 
    get {
      return _Description;
    }
  }
  internal String _Description = null;

  internal String Charset = null;

  //Constructor
  public PipeserverErrorEventArgs() { }
}

#endregion

#region PipeserverReadyToSendEventArgs

public class PipeserverReadyToSendEventArgs : EventArgs {
  public String ConnectionId { 
    get {
      return _ConnectionId;
    }
  }
  internal String _ConnectionId = null;

  internal String Charset = null;

  //Constructor
  public PipeserverReadyToSendEventArgs() { }
}

#endregion


#region Pipeexec Class
/// <summary>
/// The Pipeexec component is used to start an executable and interact
/// with it through its stdin, stdout, and stderr streams.
/// </summary>
[LicenseProviderAttribute(typeof(nsoftware.RalsaZa.PipeexecExtraValues))]
[DefaultEvent("OnStdout")]
#pragma warning disable 1591
public class Pipeexec : System.ComponentModel.Component, iip220n.Pr
#pragma warning restore 1591
{

  #region Shared

  private static object GetHttpContext() { 
    try { 
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }

  private static object GetHttpContextBase() {
    return null;
  }

  #endregion

  #region Constructor/Destructor

  private iip220n.Ok obj;
  private object syncObj;
  private bool rtk_pass = false;

  private static readonly object licenseManagerLock = new object();
  private static object httpCtx=null;

  /// <summary>
  /// Creates a new Pipeexec control.
  /// </summary>
  public Pipeexec() : this((System.ComponentModel.IContainer)null, (string)null) {}
  /// <summary>
  /// Creates a new Pipeexec control.
  /// </summary>
  public Pipeexec(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
  public Pipeexec(System.ComponentModel.IContainer container) : this(container, null) { }
  public Pipeexec(System.ComponentModel.IContainer container, string rtk) {
    if (container!=null)
      container.Add(this);

    // Default setup: no EOL bytes and a 60-second timeout, which matches the DefaultValue of the
    // Timeout property. Errors raised by obj during setup are ignored, so the constructor still
    // completes.
    try {
      syncObj = new object();
      obj = new iip220n.Ok(this, syncObj);
      obj.AL("RalsaZa");
      obj.AF("8506");

      obj.I(new byte[0]);

      obj.a(60);
    } catch (iip220n.OL) {
      // ignore
    }

    // An explicitly supplied runtime key is checked at once. Without one, the check happens
    // through LicenseManager and is repeated on the first method call through RTKCheck.
    if(rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    }
    else {
      // When a web context is present at runtime, validation runs under a temporary license
      // context. The global LicenseManager is locked while this happens, and any validation
      // failure is swallowed. The caller's context is always restored in the finally block, even
      // when validation throws.
      if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // LicenseManager.CurrentContext is process-wide, so the swap and restore are serialized on
        // the LicenseManager type. This stops two components built at the same time from seeing
        // each other's context.
        lock(typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new iip220n.tD();
            // LockContext stops other code from replacing the temporary context until
            // UnlockContext is called with the same lock object in the finally block below.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.RalsaZa.Pipeexec), this);
          } catch(System.Exception) {
          }
          finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = oldContext;
          }
        }
      }
      else {
        // The license returned here is kept in lob so that MyDispose can release it. Unlike the
        // branch above, a validation failure here propagates out of the constructor.
        lob=System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.RalsaZa.Pipeexec), this);
      }
    }
  }

#region Runtime License

   /// <summary>
   /// Information about the component. Click to visit the product web page.
   /// </summary>
   [ParenthesizePropertyName(true)]
   [Description("Information about the component. Click to visit the product web page.")]
   [DefaultValue("RalsaZa 2022 - www.nsoftware.com")]
   [Editor("nsoftware.RalsaZa.AboutPipeexecTypeEditor, nsoftware.RalsaZa.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
   public String About {
      get{ return "RalsaZa 2022 [Build 8506]"; }
      // The setter ignores the value. It exists only so that designers can show the property.
      set{}
   }


   /// <summary>
   /// Runtime license key (derived automatically from the development license).
   /// </summary>
   [Browsable(false)]
   [Description("Runtime license key (derived automatically from the development license).")]
   [Category("PipeExec")]
   [DefaultValue("")]
   [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
   public virtual String RuntimeLicense {
      get {
        // A non-empty stored key is returned as is. Otherwise one is derived once and cached in
        // rtk, and any failure leaves rtk unchanged. The getter never returns null and yields ""
        // when no key is available.
        if (rtk != null && rtk.Length > 0) return rtk;
        else {
          try {
            int CS = 0;
            rtk = iip220n.tL.a(13, typeof(nsoftware.RalsaZa.Pipeexec), ref CS);
          } catch (Exception) {}
        }
        return rtk != null ? rtk : "";
      }
      set {
	      // Null or empty values are ignored rather than clearing the key. The value "-" is the
	      // only way to reset the key to null.
	      if (value!= null && value.Length > 0){
			    rtk = value;
        }
        if (value == "-") rtk= null;
      }
   }

  private string rtk = null;
#endregion

  /// <summary>
  /// Releases the license obtained at construction before disposing obj. lob is set to null so that
  /// a second Dispose does not release it twice.
  /// </summary>
  private void MyDispose() {
    if(lob != null) {
      lob.Dispose();
      lob = null;
    }

    if (obj!=null) obj.Dispose();
  }

  /// <summary>
  /// The finally block makes sure base component cleanup, including removal from its container,
  /// runs even if releasing obj throws.
  /// </summary>
  protected override void Dispose (bool disposing)
  {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }

  #endregion

  #region OnError Event

  /// <summary>
  /// Information about errors during data delivery.
  /// </summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, PipeexecErrorEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if(OnError != null) {
      PipeexecErrorEventArgs e = new PipeexecErrorEventArgs();
      // The component's current charset is captured at the time of the event, so later changes do
      // not affect arguments that have already been delivered.
      e.Charset = ((iip220n.OJ)obj).x();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        // A handler is marshalled through InvokeThrough only when a context is set and the current
        // thread is not already running under that same context. Otherwise it is called directly,
        // which avoids blocking on a context that is already in use.
        if (invoker!=null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        } else OnError(this, e);
      } catch(Exception ex) {
        // An exception from an Error handler is not sent back through ReportEventError, unlike the
        // other events, so a failing Error handler cannot raise Error again and recurse. The
        // exception is only handed to obj.
        iip220n.OL ce = new iip220n.OL(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.AC(ce);
      }
    }
  }

  #endregion

  #region OnReadyToSend Event

  /// <summary>
  /// Fired when the component is ready to send data.
  /// </summary>
  [Description("Fired when the component is ready to send data.")]
  public event OnReadyToSendHandler OnReadyToSend;
  public delegate void OnReadyToSendHandler(object sender, PipeexecReadyToSendEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReadyToSend() {
    if(OnReadyToSend != null) {
      PipeexecReadyToSendEventArgs e = new PipeexecReadyToSendEventArgs();
      e.Charset = ((iip220n.OJ)obj).x();
      try {
        if (invoker!=null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnReadyToSend, e);
        } else OnReadyToSend(this, e);
      } catch(Exception ex) {
        iip220n.OL ce = new iip220n.OL(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
        ReportEventError(ce);
        obj.AC(ce);
      }
    }
  }

  #endregion

  #region OnStderr Event

  /// <summary>
  /// Fired when data come in through stderr.
  /// </summary>
  [Description("Fired when data come in through stderr.")]
  public event OnStderrHandler OnStderr;
  public delegate void OnStderrHandler(object sender, PipeexecStderrEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStderr(byte[] text, bool EOL) {
    if(OnStderr != null) {
      PipeexecStderrEventArgs e = new PipeexecStderrEventArgs();
      e.Charset = ((iip220n.OJ)obj).x();
      // The byte array is stored without copying. A handler that keeps TextB should copy it if the
      // buffer might be reused.
      e._TextB = text;
      e._EOL = EOL;
      try {
        if (invoker!=null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnStderr, e);
        } else OnStderr(this, e);
      } catch(Exception ex) {
        iip220n.OL ce = new iip220n.OL(ex, -1, "An unhandled error occurred in the Stderr event handler: " + ex.Message);
        ReportEventError(ce);
        obj.AC(ce);
      }
    }
  }

  #endregion

  #region OnStdout Event

  /// <summary>
  /// Fired when data come in through stdout.
  /// </summary>
  [Description("Fired when data come in through stdout.")]
  public event OnStdoutHandler OnStdout;
  public delegate void OnStdoutHandler(object sender, PipeexecStdoutEventArgs e);

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStdout(byte[] text, bool EOL) {
    if(OnStdout != null) {
      PipeexecStdoutEventArgs e = new PipeexecStdoutEventArgs();
      e.Charset = ((iip220n.OJ)obj).x();
      e._TextB = text;
      e._EOL = EOL;
      try {
        if (invoker!=null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnStdout, e);
        } else OnStdout(this, e);
      } catch(Exception ex) {
        iip220n.OL ce = new iip220n.OL(ex, -1, "An unhandled error occurred in the Stdout event handler: " + ex.Message);
        ReportEventError(ce);
        obj.AC(ce);
      }
    }
  }

  #endregion

  /// <summary>
  /// Raises OnError directly, without marshalling through InvokeThrough and without setting
  /// Charset. It is called from inside an event's catch block, which may already be on the
  /// invoker's thread.
  /// </summary>
  private void ReportEventError(iip220n.OL ce) {
    if(OnError != null) {
      PipeexecErrorEventArgs e = new PipeexecErrorEventArgs();
      e._ErrorCode = ce.l();
      e._Description = ce.x();
      OnError(this, e);
    }
  }

  #region Events Support

  private System.Threading.SynchronizationContext invoker;
  /// <summary>
  /// If set to a valid Control, all event calls are synchronized through it.
  /// </summary>
  [DefaultValue(null)]
  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public System.Threading.SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }

  /// <summary>
  /// Hands the event to the InvokeThrough context and blocks the raising thread until the handler
  /// has run, so the event arguments are still valid while the handler reads them. The lock on
  /// syncObj stops two events from being posted at once, and a second raise waits for the first to
  /// finish.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      System.Exception handlerError = null;
      // Post is asynchronous, so completion is signalled through the captured flag. The flag is
      // set in a finally block so that an exception in the handler still releases the wait loop
      // below; that exception is kept and rethrown here.
      invoker.Post((object obj) => { 
        try { 
          onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs } ); 
        } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { 
          finished = true;
        } 
      }, null);
      // Polls the flag in 10 ms steps on syncObj instead of waiting without end. If the target
      // context never runs the posted callback, for example because its thread is blocked on this
      // component, this loop never exits.
      while (!finished)
        iip220n.OV.g(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }
  #endregion


  
  #region Properties

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      // The getter and setter call different interfaces on obj, so they must stay paired to refer
      // to the same lock object.
      get { return ((iip220n.OJ)obj).Q(); }
      set { obj.AA(value); }
    }

    /// <summary>
    /// Enables or disables data reception (the Stdout and Stderr events).
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Enables or disables data reception (the Stdout and Stderr events).")]
    [Category("PipeExec")]
    [DefaultValue(true)]
    public bool AcceptData{
      get {
      try {
        return ((iip220n.OI)obj).Q();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        ((iip220n.Ok)obj).e(value);
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// The number of bytes actually sent after an assignment to Stdin.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The number of bytes actually sent after an assignment to Stdin.")]
    [Category("PipeExec")]
    [DefaultValue(0)]
    [ReadOnly(true)]
    public int BytesSent{
      get {
      try {
        return ((iip220n.Ok)obj).c();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// This property is used to break the incoming data stream into chunks separated by EOL .
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
    [Category("PipeExec")]
    public byte[] EOLB{
      get {
      try {
        return ((iip220n.OI)obj).l();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        ((iip220n.Ok)obj).I((value==null)?((byte[])null):((byte[])value.Clone()));
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// This property is used to break the incoming data stream into chunks separated by EOL .
    /// </summary>
    [Browsable(true)]
    [Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
    [Category("PipeExec")]
    [DefaultValue("")]
    public string EOL{
      get {
      try {
        // The EOL bytes are converted to and from a string using the component's current charset.
        // Changing the charset can alter how an existing EOL reads back.
        return iip220n.Pc.H(((iip220n.OI)obj).l(), ((iip220n.OJ)obj).x());
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        obj.I(iip220n.Pc.g(value, ((iip220n.OJ)obj).x()));
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// Sets EOL from a slice of the array, for example offset 2 and length 2 of {0,0,13,10} gives
    /// {13,10}.
    /// </summary>
    public void SetEOL(byte[] value, int offset, int length) {
      try {
        obj.I(iip220n.Ob.r(value, offset, length));
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
    }

    /// <summary>
    /// The arguments to pass to the process.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The arguments to pass to the process.")]
    [Category("PipeExec")]
    [DefaultValue("")]
    public string ProcessArgs{
      get {
      try {
        return obj.l();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        ((iip220n.Ok)obj).b(value);
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// The path to the file on disk to execute.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The path to the file on disk to execute.")]
    [Category("PipeExec")]
    [DefaultValue("")]
    public string ProcessFileName{
      get {
      try {
        return obj.x();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        ((iip220n.Ok)obj).a(value);
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// Whether the process is running.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Whether the process is running.")]
    [Category("PipeExec")]
    [DefaultValue(false)]
    [ReadOnly(true)]
    public bool ProcessRunning{
      get {
      try {
        return obj.k();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// The working directory of the process.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The working directory of the process.")]
    [Category("PipeExec")]
    [DefaultValue("")]
    public string ProcessWorkingDir{
      get {
      try {
        return obj.a();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        ((iip220n.Ok)obj).d(value);
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// This property includes a special mode for line-oriented protocols.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes a special mode for line-oriented protocols.")]
    [Category("PipeExec")]
    [DefaultValue(false)]
    public bool SingleLineMode{
      get {
      try {
        return ((iip220n.OI)obj).h();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        ((iip220n.OI)obj).Y(value);
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A string of data to be sent over the connected pipe.")]
    [Category("PipeExec")]
    [Obsolete ("Please use the SendStdinBytes method or the SendStdinText method instead.")]
    public byte[] StdinB{
      // Write-only in effect: the getter always returns an empty array, whatever was sent.
      get {
      try {
        return new byte[0];
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        ((iip220n.Ok)obj).Y((value==null)?((byte[])null):((byte[])value.Clone()));
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// A string of data to be sent over the connected pipe.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A string of data to be sent over the connected pipe.")]
    [Category("PipeExec")]
    [DefaultValue("")]
    public string Stdin{
      get {
      try {
        // Always returns "". Assigning a value sends it, encoded with the current charset; the
        // value is not stored.
        return "";
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        obj.Y(iip220n.Pc.g(value, ((iip220n.OJ)obj).x()));
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

    /// <summary>
    /// Sends only the given slice of the array instead of the whole array.
    /// </summary>
    public void SetStdin(byte[] value, int offset, int length) {
      try {
        obj.Y(iip220n.Ob.r(value, offset, length));
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
    }

    /// <summary>
    /// A timeout for the component.
    /// </summary>
    [Description("A timeout for the component.")]
    [Category("PipeExec")]
    [Browsable(true)]
    [DefaultValue(60)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout{
      get {
      try {
        // Value in seconds, with a default of 60 set in the constructor. StopProcess uses it as
        // the grace period before the process is killed.
        return ((iip220n.Os)obj).U();
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
      set {
      try {
        ((iip220n.Ok)obj).a(value);
      }
      catch(iip220n.OL e) {
        throw new RalsaZaPipeexecException(e);
      }
      }
    }

  #endregion  

  #region Methods

  /// <summary>
  /// These four keys are answered locally and skip RTKCheck, so they work before the runtime
  /// license has been checked.
  /// </summary>
  public string Config(string configurationString) {
	if (configurationString=="NodeID") return iip220n.OO.x();
    else if (configurationString=="BuildInfo") return "22.0.8506";
    else if (configurationString=="MajorVersion") return "22";
    else if (configurationString=="LicenseInfo") return iip220n.tL.l(13, typeof(nsoftware.RalsaZa.Pipeexec), rtk, "");

    // A "UseFIPSCompliantAPI=..." setting is passed to tL together with the current key before the
    // normal check. The '=' must come after at least one character, so a bare name read does not
    // trigger it.
    if (configurationString!=null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=')>0) {
      iip220n.tL.r(rtk);
    }

    // Every other configuration string goes through the runtime check before it reaches obj.
    RTKCheck();
    try {
      return obj.FT(configurationString);
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  public void DoEvents() {
    RTKCheck();
    try {
      obj.HH();
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  /// <summary>
  /// Returns a line from Stdout or Stderr. Can be used with or without the SingleLineMode property.
  /// </summary>
  /// <remarks>
  /// Returns a line from either Stdout or Stderr, not including the EOL characters.
  /// This method takes into account the value of the SingleLineMode
  /// property.
  /// To retrieve a line of text. the component may need to read from the pipes. In this case, if the
  /// AcceptData property is not enabled, it will automatically be set
  /// to true.
  /// If the SingleLineMode property is enabled, the EOL property determines the EOL string, and the lines of text
  /// are read from incoming lines, without regard to message boundaries.
  /// If the SingleLineMode property is disabled, the GetLine method reads from internal buffers. Each time that Stdout or Stderr arrives,
  /// the text is appended to the respective internal buffer. This way, the partial lines of text are not lost, and can be delivered on subsequent
  /// calls to GetLine.
  /// <seealso cref="EOL"/>
  /// <seealso cref="SingleLineMode"/>
  /// <seealso cref="AcceptData"/>
  /// </remarks>
  public string GetLine() {
    RTKCheck();
    try {
      return obj.P();
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  /// <summary>
  /// Interrupts the component.
  /// </summary>
  public void Interrupt() {
    RTKCheck();
    try {
      obj.FD();
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  public void Send(byte[] text) {
    RTKCheck();
    try {
      ((iip220n.Ok)obj).h(text);
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  /// <summary>
  /// The file content is written to the process's stdin. Failures from obj are rethrown as
  /// RalsaZaPipeexecException, like every other member.
  /// </summary>
  public void SendFile(string fileName) {
    RTKCheck();
    try {
      ((iip220n.Ok)obj).O(fileName);
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  /// <summary>
  /// Sends a line of text via the pipe, followed by an EOL (newline) string.
  /// </summary>
  /// <remarks>
  /// This method sends a line of text followed by an EOL string through the control's pipe. It works both in "single line mode" and in "normal" mode, and can always
  /// be used to deliver lines of text.
  /// <seealso cref="EOL"/>.
  /// </remarks>
  public void SendLine(string text) {
    RTKCheck();
    try {
      ((iip220n.Ok)obj).fl(text);
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  /// <summary>
  /// Sends a string of bytes to the stdin stream without any modifications.
  /// </summary>
  /// <remarks>
  /// This method sends data without any conversions, post-processing, etc. When the control
  /// is in single line mode, only single lines are allowed (i.e. no EOLs in the string); use the SendLine
  /// method to send lines of text.
  /// </remarks>
  public void SendStdinBytes(byte[] data) {
    RTKCheck();
    try {
      ((iip220n.Ok)obj).c(data);
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  /// <summary>
  /// Sends a string of data to the stdin stream.
  /// </summary>
  /// <remarks>
  /// This method sends data without any conversions, post-processing, etc. When the control
  /// is in single line mode, only single lines are allowed (i.e. no EOLs in the string); use the SendLine
  /// method to send lines of text.
  /// </remarks>
  public void SendStdinText(string text) {
    RTKCheck();
    try {
      ((iip220n.Ok)obj).S(text);
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  /// <summary>
  /// Starts the process and enables interaction via StdinB/Stdin, Stdout, and Stderr.
  /// </summary>
  /// <remarks>
  /// This method starts the process and redirects the streams.  To send data to the stdin stream, assign a value to StdinB or Stdin.
  /// To receive data from the stdout stream, use the Stdout event.  To receive data from the stderr stream, use the Stderr event.
  /// You also have the option to receive stdout like STDIN by setting AcceptData to true and calling GetLine.
  /// This method is required in order to send or receive data with the process.
  /// </remarks>
  public void StartProcess() {
    RTKCheck();
    try {
      ((iip220n.Ok)obj).I();
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  /// <summary>
  /// Stops the process by first disconnecting the streams, then killing the process if needed.
  /// </summary>
  /// <remarks>
  /// This method disconnects the remaining open streams it then checks whether the process has terminated.  
  /// If the process continues to run over the period specified by the Timeout property, it will be forcibly killed.
  /// </remarks>
  public void StopProcess() {
    RTKCheck();
    // Disconnects the streams first and kills the process only if it is still running after
    // Timeout.
    try {
      ((iip220n.Ok)obj).h();
    }
    catch(iip220n.OL e) {
      throw new RalsaZaPipeexecException(e);
    }
  }

  #endregion


  #region Initialization

  /// <summary>
  /// Runs the runtime check only until it first succeeds. If tL.R throws, rtk_pass stays false, the
  /// exception reaches the caller, and the check is repeated on the next call.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      iip220n.tL.R(13, typeof(nsoftware.RalsaZa.Pipeexec), rtk);
      rtk_pass = true;
    }
  }

 private  System.ComponentModel.License lob = null; 

  #endregion

}
#endregion

#region PipeexecExtraValues
/// <summary>
/// LicenseProvider named in the attribute on Pipeexec. At runtime it prefers a key saved in the
/// license context and copies that key into the component. Otherwise it derives a key and saves it
/// in the context.
/// </summary>
internal sealed class PipeexecExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context,
        Type type, object instance, bool allowExceptions) {
      iip220n.tu lobj = null;

      if(context == null) return null;

      if(context.UsageMode == LicenseUsageMode.Runtime) {
        string rt=null;
        try	{
          // A restricted environment can deny access to the saved key. That case is treated the
          // same as having no saved key.
          rt = context.GetSavedLicenseKey(type, null);
        }
        catch(System.Security.SecurityException) { }

        if(rt != null) {
          // The saved key is passed with a terminating NUL character, encoded with the system
          // default code page.
          lobj = new iip220n.tu(System.Text.Encoding.Default.GetBytes(rt + "\0"));
          // Assumes the instance being licensed is a Pipeexec. Any other type will cause an
          // InvalidCastException here.
          Pipeexec c =(Pipeexec)instance;

          c.RuntimeLicense = rt;
        }

        if(lobj != null) return lobj;
      }

      if(lobj == null) {
        string k=null;
        int CS = 0;
        try {
          k = iip220n.tL.a(13, type, ref CS);
        }
        catch(Exception) { }
        // Saves the derived key so that later runtime validations in this context can find it
        // through GetSavedLicenseKey.
        if(k !=null) context.SetSavedLicenseKey(type, k);
      }

      // A null context returns null earlier in this method. Every other path returns a license
      // object, so validation through this provider never fails for lack of a key.
      return new iip220n.tu(null);
    }
}
#endregion
}
