/*
 * Wraps a data protect/unprotect engine as a designer-friendly component. The constructor builds a
 * ComponentEngine, seeds its defaults and picks one of three license-validation paths. Every
 * property and operation then forwards to that engine. RTKCheck registers the runtime key with
 * LicenseHelper once, before the first operation. FireError and FireProgress build event arguments
 * and deliver them either inline or, through InvokeThrough, on a SynchronizationContext, waiting
 * until the handler finishes. A typical sequence sets an input (file, message bytes or stream) and
 * an output, calls Protect or Unprotect, then reads the output.
 */
#undef UNICODE
#undef COMPACT_FRAMEWORK
#define DESIGNTIME
namespace nsoftware.IPWorksEncrypt {
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using XmlEncryption;
using nsoftware.@async.IPWorksEncrypt;



[DefaultEvent("OnProgress"), LicenseProvider(typeof(nsoftware.IPWorksEncrypt.OSDPExtraValues))]
public class OSDP : System.ComponentModel.Component, XmlEncryption.IStreamEvents
{   
  /// <summary>
  /// Any exception while fetching the context yields null, which sends the constructor to its plain
  /// LicenseManager.Validate branch.
  /// </summary>
  private static object GetHttpContext()
  {
    try
    {
      return httpCtx ?? GetHttpContextBase();
    }
    catch
    {
      return null;
    }
  }
  /// <summary>
  /// Always null as written, so GetHttpContext's result depends only on httpCtx.
  /// </summary>
  private static object GetHttpContextBase()
  {
    return null;
  }
  /// <summary>
  /// The three shorter constructors all chain into the (container, rtk) constructor, passing null
  /// for whatever they omit.
  /// </summary>
  public OSDP() : this(null, null) 
  {    
  }

  public OSDP(string rtk) : this(null, rtk)
  {
  }

  public OSDP(System.ComponentModel.IContainer container) : this(container, null)
  {
  }

  /// <summary>
  /// Set after the first RTKCheck so the key is registered once per instance; later changes to
  /// RuntimeLicense are not re-registered.
  /// </summary>
  private bool rtk_pass = false;
  /// <summary>
  /// Adds itself to the container first, so the container owns disposal. An EngineException while
  /// seeding defaults is swallowed, leaving the engine with whatever settings were applied before
  /// the failure.
  /// </summary>
  public OSDP(System.ComponentModel.IContainer container, string rtk)
  {
    if (container != null)
      container.Add(this);

    try
    {
      // Created before the engine because the engine receives it and InvokeEvent locks on the same
      // object.
      syncObj = new object();

      this.obj = new ComponentEngine(this, syncObj);

      this.obj.SetCppBaseType("IPWorksEncrypt");
      this.obj.SetCppKernelVersion("9149");
      this.obj.SetDataDescription("");
      this.obj.SetInputFile("");
      // The input message starts as an empty array rather than null.
      this.obj.SetInputMessageB(new byte[0]);
      this.obj.SetOutputFile("");
      this.obj.SetOverwrite(false);
      this.obj.SetPassword("");
      this.obj.SetPromptTitle("");
      this.obj.SetPromptUser(false);
      this.obj.SetProtectionDescriptor("");
      this.obj.SetUseCNG(false);
      this.obj.SetUseHex(false);
    }
    catch (EngineException)
    {      
    }

    // An explicit key wins: it is stored and registered immediately, and no LicenseManager
    // validation runs, so the license field stays null.
    if (rtk != null)
	  {
    	this.rtk = rtk;
    	RTKCheck();
    }
    else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
    {
      // CurrentContext is process-wide, so the type lock serializes the swap across instances.
      // LockContext keeps other code from replacing it while Validate runs. Validation failures
      // are ignored on this path.
      lock (typeof(LicenseManager))
      {
        LicenseContext prevContext = LicenseManager.CurrentContext;

        try
        {
          LicenseManager.CurrentContext = new XmlEncryption.ExtraLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(OSDP), this);
        }
        catch (Exception)
        {
          // Ignore it.
        }
        finally
        {
          // Unlock must come before restoring, because LicenseManager refuses to set
          // CurrentContext while it is locked.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = prevContext;
        }
      }
    }
    else 
    { 
      // Validate consults OSDPExtraValues through the class's LicenseProvider attribute and throws
      // LicenseException if no license results. The returned license is kept so MyDispose can
      // release it.
      this.license = LicenseManager.Validate(typeof(OSDP), this); 
    }
  }

  #region Properties
  [DefaultValue("IPWorks Encrypt 2024 - www.componentvendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  [ParenthesizePropertyName(true)]
  [Editor(typeof(AboutDpapiTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]

  public string About
  {
    // The setter discards values, so the designer can show this property but never change it.
    get { return "IPWorks Encrypt " + "2024" + " [Build " + "9149" + "]"; }
    set { }
  }


  [Category("OSDP")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Browsable(false)]

  public string RuntimeLicense
  {
    // Returns a cached non-empty key; otherwise derives one through LicenseHelper and caches it in
    // rtk. Failures are swallowed, so the result is "" rather than null.
    get { 
		if (rtk != null && rtk.Length > 0) 
			return rtk; 
		else
		{
			try
			{
				int res = 0;
				rtk = LicenseHelper.SetLicenses(77, typeof(nsoftware.IPWorksEncrypt.OSDP), ref res);
			}
			catch (Exception) {}

			return rtk ?? "";
		}
    }
    // Null or empty values are ignored. "-" is non-empty, so it is first stored and then cleared
    // to null, which makes the next get derive a key again.
    set 
    {
		if (value != null && value.Length > 0)
		{
			rtk = value;
		}

		if (value == "-")
			rtk = null;
    }
  }

  #endregion
  #region Methods

  /// <summary>
  /// Called at the start of Protect, Unprotect, Reset, both stream setters and the engine branch of
  /// Config. It may pass a null rtk when no key was ever supplied.
  /// </summary>
  private void RTKCheck()
  {
	  if (!rtk_pass)
	  {
			LicenseHelper.SetLicenseKey(77, typeof(nsoftware.IPWorksEncrypt.OSDP), rtk);
		  rtk_pass = true;
	  }
  }



  /// <summary>
  /// The license is nulled after disposal, so a repeated Dispose skips it; the engine is disposed
  /// whenever the field is non-null.
  /// </summary>
  private void MyDispose()
  {    
    if (this.license != null)
    {
      this.license.Dispose();
      this.license = null;
    }
    if (obj != null) this.obj.Dispose();
  }

 /// <summary>
 /// The finally block guarantees that Component's own cleanup (leaving the container, raising
 /// Disposed) runs even if engine disposal throws.
 /// </summary>
 protected override void Dispose( bool disposing )
 {
    try
    {
      MyDispose();
    }
    finally
    {
      base.Dispose( disposing );
    }
 }

  #endregion Methods

  #region Events

  /// <summary>
  /// The same static object must be passed to both LockContext and UnlockContext, or the unlock
  /// fails.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;

  // OnError

  public delegate void OnErrorHandler(object sender, OSDPErrorEventArgs e);
  [Description("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler OnError
  {
    // Lock-free subscription: take a snapshot, build the combined delegate, and install it only if
    // the field still holds the snapshot; if another thread changed it meanwhile, the loop retries
    // with the fresh value.
    add
    {
      OnErrorHandler handler;
      do
      {
        handler = onErrorHandler;
        OnErrorHandler newHandler = (OnErrorHandler)System.Delegate.Combine(handler, value);

        #pragma warning disable 0420
        if (handler == System.Threading.Interlocked.CompareExchange(ref onErrorHandler, newHandler, handler))
          break;
        #pragma warning restore 0420
      }
      while (true);
    }
    // Mirrors add. Removing a handler that was never added leaves the list unchanged but still
    // completes the compare-and-swap.
    remove
    {
      OnErrorHandler handler;
      do
      {
        handler = onErrorHandler;
        OnErrorHandler newHandler = (OnErrorHandler)System.Delegate.Remove(handler, value);

        #pragma warning disable 0420
        if (handler == System.Threading.Interlocked.CompareExchange(ref onErrorHandler, newHandler, handler))
          break;
        #pragma warning restore 0420
      }
      while (true);
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description)
  {
    // With no subscribers, no arguments are built. Charset comes from the engine so handlers
    // decode strings the same way the component does.
    if (onErrorHandler != null)
    {
      OSDPErrorEventArgs e = new OSDPErrorEventArgs();
      e.Charset = this.obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try
      {
        // Marshals only when a context is set and it is not the one already current; otherwise the
        // handler runs on the firing thread.
        if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
        {
          InvokeEvent(onErrorHandler, e);
        }
        else
          onErrorHandler(this, e);
      }
      catch (Exception ex)
      {
        // Unlike FireProgress, a failing Error handler is not reported back through
        // ReportEventError, so the Error event is not re-entered from its own failure.
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        this.obj.RaiseLastError(ex2);
      }
    }
  }


  // OnProgress

  public delegate void OnProgressHandler(object sender, OSDPProgressEventArgs e);
  [Description("Fired as progress is made.")]
  public event OnProgressHandler OnProgress
  {
    add
    {
      OnProgressHandler handler;
      do
      {
        handler = onProgressHandler;
        OnProgressHandler newHandler = (OnProgressHandler)System.Delegate.Combine(handler, value);

        #pragma warning disable 0420
        if (handler == System.Threading.Interlocked.CompareExchange(ref onProgressHandler, newHandler, handler))
          break;
        #pragma warning restore 0420
      }
      while (true);
    }
    remove
    {
      OnProgressHandler handler;
      do
      {
        handler = onProgressHandler;
        OnProgressHandler newHandler = (OnProgressHandler)System.Delegate.Remove(handler, value);

        #pragma warning disable 0420
        if (handler == System.Threading.Interlocked.CompareExchange(ref onProgressHandler, newHandler, handler))
          break;
        #pragma warning restore 0420
      }
      while (true);
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireProgress(long bytesProcessed, int percentProcessed)
  {
    if (onProgressHandler != null)
    {
      OSDPProgressEventArgs e = new OSDPProgressEventArgs();
      e.Charset = this.obj.GetCharset();
      e._BytesProcessed = bytesProcessed;
      e._PercentProcessed = percentProcessed;
      try
      {
        // Same delivery rule as FireError.
        if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current))
        {
          InvokeEvent(onProgressHandler, e);
        }
        else
          onProgressHandler(this, e);
      }
      catch (Exception ex)
      {
        EngineException ex2 = new EngineException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
        // A throwing Progress handler is first shown to Error subscribers, then handed to the
        // engine, with code -1 and the handler's message.
        ReportEventError(ex2);
        this.obj.RaiseLastError(ex2);
      }
    }
  }
  
  /// <summary>
  /// Invokes Error handlers directly on the current thread, bypassing InvokeThrough, and leaves
  /// Charset unset, so it stays null.
  /// </summary>
  private void ReportEventError(EngineException ex)
  {
    if (onErrorHandler != null)
    {
      OSDPErrorEventArgs e = new OSDPErrorEventArgs();
      e._ErrorCode = ex.GetErrorCode();
      e._Description = ex.GetDescription();
      onErrorHandler(this, e);
    }
  }
  

  // invokeThrough

  private System.Threading.SynchronizationContext invoker;
  /// <summary>
  /// Null, the default, means events run inline on whatever thread fires them.
  /// </summary>
  [DefaultValue(null)]
  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public System.Threading.SynchronizationContext InvokeThrough
  {
    get { return this.invoker; }
    set { this.invoker = value; }
  }

  /// <summary>
  /// Post is asynchronous, so the caller polls the finished flag, waiting in 10 ms slices via
  /// ThreadWaiter.AsyncWait on syncObj. This makes delivery synchronous for the firing code.
  /// DynamicInvoke wraps handler exceptions, so InnerException is preferred. The captured exception
  /// is rethrown on the firing thread, where the Fire methods catch it.
  /// </summary>
  private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
  {
    lock (syncObj)
    {
      bool finished = false;
      Exception handlerError = null;

      invoker.Post(delegate(object obj)
      {
        try
        {
          onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
        }
        catch (Exception ex)
        {
          handlerError = ex.InnerException ?? ex;
        }
        finally
        {
          finished = true;
        }
      }, null);
      while (!finished)
        ThreadWaiter.AsyncWait(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }

  #endregion Events
  #region Properties

  /// <summary>
  /// Shared with the engine and held by InvokeEvent for the whole marshalled call.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Backs every property and operation; disposed by MyDispose.
  /// </summary>
  private ComponentEngine obj;
  private string rtk;
  /// <summary>
  /// Set only by the plain Validate branch of the constructor; null on the explicit-key and
  /// web-context paths.
  /// </summary>
  private System.ComponentModel.License license;

  private OnErrorHandler onErrorHandler;
  private OnProgressHandler onProgressHandler;


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot
  {
    // The getter reads through the engine's CharsetProvider view; the setter hands the object
    // straight to the engine.
    get { return ((CharsetProvider) this.obj).GetSyncRoot(); }
    set { this.obj.SetSyncRoot(value); }
  }

  [Category("OSDP")]
  [Description("The description of data.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
  public string DataDescription
  {
      // Like every property below, engine failures surface as IPWorksEncryptException tagged
      // "OSDP"; other exception types pass through unwrapped.
      get
      {
        try
        {
          return this.obj.GetDataDescription();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          this.obj.SetDataDescription(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("The file to process.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
  public string InputFile
  {
      get
      {
        try
        {
          return this.obj.GetInputFile();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          this.obj.SetInputFile(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("The message to process.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] InputMessageB
  {
      get
      {
        try
        {
          return this.obj.GetInputMessageB();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          // The clone means later edits to the caller's array do not change the stored input; null
          // is forwarded as null.
          this.obj.SetInputMessageB(value == null ? null : (byte[])(value.Clone()));
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("The message to process.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
  public string InputMessage
  {
      get
      {
        try
        {
          // This and InputMessageB are two views of one byte buffer: strings are encoded and
          // decoded with the engine's current charset, and setting either one replaces the other.
          return StringCodec.CharsetFromBytes(this.obj.GetInputMessageB(), this.obj.GetCharset());
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          this.obj.SetInputMessageB(StringCodec.BytesFromCharset(value, this.obj.GetCharset()));
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  public void SetInputMessage(byte[] value, int offset, int length)
  {
      try
      {
        // Only the selected range is copied into the engine, so the caller's array can be reused
        // afterwards.
        this.obj.SetInputMessageB(ByteArrayHelper.CopyRange(value, offset, length));
      }
      catch (EngineException ex)
      {
        throw new IPWorksEncryptException(ex
        ,"OSDP");
      }
  }

  [Category("OSDP")]
  [Description("The output file when encrypting or decrypting.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("")]
  public string OutputFile
  {
      get
      {
        try
        {
          return this.obj.GetOutputFile();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          this.obj.SetOutputFile(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("The output message after processing.")]
  [Browsable(false)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] OutputMessageB
  {
      get
      {
        try
        {
          // No setter; the engine fills this buffer.
          return this.obj.GetOutputMessageB();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("The output message after processing.")]
  [Browsable(false)]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OutputMessage
  {
      get
      {
        try
        {
          // Decoded with the same engine charset as the input conversions, so text round-trips
          // only when the output bytes are valid in that charset.
          return StringCodec.CharsetFromBytes(this.obj.GetOutputMessageB(), this.obj.GetCharset());
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("Indicates whether or not the component should overwrite files.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(false)]
  public bool Overwrite
  {
      get
      {
        try
        {
          return this.obj.GetOverwrite();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          // The engine default, set in the constructor, is false.
          this.obj.SetOverwrite(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("An optional password to further protect data.")]
  [Category("OSDP")]
  [DefaultValue("")]
  public string Password
  {
      get
      {
        try
        {
          return this.obj.GetPassword();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          // Passed to the engine unchanged; the constructor seeds it with "".
          this.obj.SetPassword(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The title of the prompt window.")]
  [Category("OSDP")]
  [DefaultValue("")]
  public string PromptTitle
  {
      get
      {
        try
        {
          return this.obj.GetPromptTitle();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          this.obj.SetPromptTitle(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("Whether to display a prompt.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(false)]
  public bool PromptUser
  {
      get
      {
        try
        {
          return this.obj.GetPromptUser();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          this.obj.SetPromptUser(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The CNG protection descriptor.")]
  [Category("OSDP")]
  [DefaultValue("")]
  public string ProtectionDescriptor
  {
      get
      {
        try
        {
          return this.obj.GetProtectionDescriptor();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          this.obj.SetProtectionDescriptor(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("Whether to use CNG DPAPI.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(false)]
  public bool UseCNG
  {
      get
      {
        try
        {
          return this.obj.GetUseCNG();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          // The constructor seeds this as false, and ProtectionDescriptor as "", in the engine.
          this.obj.SetUseCNG(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }

  [Category("OSDP")]
  [Description("Whether input or output is hex encoded.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(false)]
  public bool UseHex
  {
      get
      {
        try
        {
          return this.obj.GetUseHex();
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
      set
      {
        try
        {
          this.obj.SetUseHex(value);
        }
        catch (EngineException ex)
        {
          throw new IPWorksEncryptException(ex
          ,"OSDP");
        }
      }
  }


  #endregion Properties
  #region Methods

  /// <summary>
  /// Four exact, case-sensitive keys are answered locally without RTKCheck or the engine. For
  /// example, "BuildInfo" returns a fixed string, while "buildinfo" falls through to the engine. A
  /// null argument passes the equality tests but throws NullReferenceException at the prefix check.
  /// </summary>
  public string Config(string configurationString)
  {
    if (configurationString == "NodeID") return NodeIdProvider.GetNodeID();
    else if (configurationString == "BuildInfo") return "24.0.9149";
    else if (configurationString == "MajorVersion") return "24";
    else if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(77, typeof(nsoftware.IPWorksEncrypt.OSDP), rtk, "");
    else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture))
    {
      // Everything after the prefix goes to LicenseHelper; the engine never sees this setting.
      LicenseHelper.SetLicenseEditionAndPlat(configurationString.Substring("SetEditionAndPlat=".Length));
      return "";
    }
    else
    {
      // The match ignores case and leading whitespace and needs an '=' after the first character.
      // For example, " usefipscompliantapi=true" selects the FIPS provider first and is then still
      // forwarded to the engine.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
      {
        LicenseHelper.SetFIPSProvider(rtk);
      }
      // Registration happens before the engine call, so even the first Config that reaches the
      // engine runs licensed.
      RTKCheck();

      try
      {
        return this.obj.Config(configurationString);
      }
      catch (EngineException ex)
      {
        throw new IPWorksEncryptException(ex
        ,"OSDP");
      }
    }
  }

  public void Protect()
  {
    RTKCheck();

    try
    {
      // Inputs and outputs must be configured beforehand; the engine reads whichever ones are set.
      this.obj.Protect();
    }
    catch (EngineException ex)
    {
      throw new IPWorksEncryptException(ex
      ,"OSDP");
    }
  }

  public void Reset()
  {
    RTKCheck();

    try
    {
      this.obj.Reset();
    }
    catch (EngineException ex)
    {
      throw new IPWorksEncryptException(ex
      ,"OSDP");
    }
  }

  public void SetInputStream(System.IO.Stream inputStream)
  {
    RTKCheck();

    try
    {
      // The .NET stream is wrapped in a StreamAdapter for the engine; null clears the engine's
      // stream.
      this.obj.SetInputStream(inputStream == null ? null : new StreamAdapter(inputStream));
    }
    catch (EngineException ex)
    {
      throw new IPWorksEncryptException(ex
      ,"OSDP");
    }
  }

  public void SetOutputStream(System.IO.Stream outputStream)
  {
    RTKCheck();

    try
    {
      // Same wrapping and null handling as SetInputStream.
      this.obj.SetOutputStream(outputStream == null ? null : new StreamAdapter(outputStream));
    }
    catch (EngineException ex)
    {
      throw new IPWorksEncryptException(ex
      ,"OSDP");
    }
  }

  public void Unprotect()
  {
    RTKCheck();

    try
    {
      this.obj.Unprotect();
    }
    catch (EngineException ex)
    {
      throw new IPWorksEncryptException(ex
      ,"OSDP");
    }
  }


  #endregion Methods
}

// OSDPExtraValues

internal sealed class OSDPExtraValues : System.ComponentModel.LicenseProvider
{
  /// <summary>
  /// A null context yields no license, which makes LicenseManager.Validate throw. At runtime a
  /// saved key is wrapped, NUL-terminated, into an EmbeddedLicense and also pushed into the
  /// instance's RuntimeLicense. The cast assumes instance is an OSDP, so any other type throws.
  /// Otherwise a key is derived and saved into the context, and an empty EmbeddedLicense is
  /// returned whether or not that succeeded.
  /// </summary>
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    EmbeddedLicense extra = null;

    if (context == null)
      return null;

    // Running at runtime, see if the license is in the context.
    if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
    {
      string licenseKey = null;
      try
      {
        licenseKey = context.GetSavedLicenseKey(type, null);
      }
      catch (Exception)
      {
        // Ignore it.
      }

      if (licenseKey != null)
      {
        // The key is converted with the system default encoding and given a trailing '\0' before
        // wrapping.
        extra = new EmbeddedLicense(System.Text.Encoding.Default.GetBytes(licenseKey + '\0'));
        OSDP c = (OSDP) instance;
        c.RuntimeLicense = licenseKey;
      }

      if (extra != null)
        return extra;      
    }

    if (extra == null)
    {
		string licenseKey = null;
		int res = 0;
		try
		{
			licenseKey = LicenseHelper.SetLicenses(77, type, ref res);
		}
		catch (Exception)
		{
        // Ignore it.
		}

		// Saving the derived key lets a later runtime context find it through GetSavedLicenseKey.
		if (licenseKey != null)
			 context.SetSavedLicenseKey(type, licenseKey);
    }

    return new EmbeddedLicense(null);
  }
}

/// <summary>
/// Read-only event arguments: producers fill the internal fields directly, and Charset is never
/// exposed. ErrorCode and Description read 0 and null until they are set.
/// </summary>
public class PBKDFErrorEventArgs : EventArgs
{
  public int ErrorCode
  {
    get { return _ErrorCode; } 
  }

  public string Description
  {
    get { return _Description; }
  }


  // Event arguments' fields.
  internal string Charset = null;
  internal int _ErrorCode = 0;
  internal string _Description = null;
  // Event arguments' constructor.
  public PBKDFErrorEventArgs() { }
}

}
