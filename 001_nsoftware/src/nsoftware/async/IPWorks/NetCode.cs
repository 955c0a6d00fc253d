/*
 * Presents an encode/decode engine held in a TlsHandshake.Base64Armor instance (obj) as a
 * component with async methods, forwarding every property get and set to obj and rethrowing its
 * MailException as IPWorksException. Each public operation follows one sequence: reject use after
 * dispose, run the one-time runtime-key check, take a key on the shared objLock, hand the caller's
 * cancellation token to obj, await obj's async call, then clear the token and release the key. obj
 * reports back through FireError and FireProgress, which run the OnError and OnProgress handlers
 * one at a time, optionally posted to the InvokeThrough SynchronizationContext. Licensing is
 * settled in the constructor, either through an explicit runtime key or through LicenseManager and
 * the NetCodeExtraValues provider. The event-args classes at the end carry the values passed to
 * handlers.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Common;

namespace nsoftware.async.IPWorks
{
  /// <summary>
	/// The NetCode component is used for encoding a file in different formats.
	/// </summary>
	/// <remarks>
  /// 	NetCode is used for encoding a file in different formats. It allows encoding a file in UUEncode, XXEncode, BinHex,  Base64, and 4-bit (Gray) formats. In addition to encoding data, it can decode data encoded in these formats.
  /// </remarks>
  [DefaultEvent("OnProgress")]
  [LicenseProviderAttribute(typeof(NetCodeExtraValues))]
  public class NetCode : System.ComponentModel.Component, TlsHandshake.INetCodeComponent
  {

    /// <summary>
    /// Returns httpCtx when set, otherwise whatever GetHttpContextBase gives. Any exception becomes
    /// null. Since httpCtx keeps its initial null in this class and GetHttpContextBase returns
    /// null, the result here is null.
    /// </summary>
    private static object GetHttpContext()
    {
      try { return httpCtx ?? GetHttpContextBase(); }
      catch { return null; }
    }

    private static object GetHttpContextBase()
    {
      return null;
    }

    /// <summary>
    /// Walks the InnerException chain from e outward. If any link is a TaskCanceledException, that
    /// link is thrown, so callers see cancellation rather than a wrapped component error. Otherwise
    /// it returns, and the caller wraps e as usual.
    /// </summary>
    private void CheckCancelException(Exception e)
    {
      for (; e != null; e = e.InnerException)
      {
        if (e is System.Threading.Tasks.TaskCanceledException)
          throw e;
      }
    }

    // Constructors

    public NetCode() : this(null, null)
    {
    }

    /// <summary>
    /// A non-null rtk is validated at once by the main constructor through RTKCheck. It does not go
    /// through LicenseManager.
    /// </summary>
    public NetCode(string rtk) : this(null, rtk)
    {
    }

    public NetCode(System.ComponentModel.IContainer container) : this(container, null)
    { }

    /// <summary>
    /// Shared by the public methods, which take and release keys on it, and by FireError and
    /// FireProgress, which mark handler activity on it. The EventCallRunner also receives it.
    /// </summary>
    readonly TlsHandshake.AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();
    /// <summary>
    /// Builds obj and loads its defaults, then settles licensing. Licensing goes one of three ways:
    /// skipped entirely, through an explicit key, or through LicenseManager.Validate.
    /// </summary>
    public NetCode(System.ComponentModel.IContainer container, string rtk)
    {
      // Registering with a container lets the container dispose this component when the container
      // itself is disposed.
      if (container != null)
      container.Add(this);

      // A MailException during setup is swallowed, so construction still continues. If the
      // Base64Armor constructor is what threw, obj stays null, and the async methods then report
      // ObjectDisposedException through their localObj check.
      try
      {
        this.syncObj = new TlsHandshake.EventCallRunner(objLock);
        this.obj = new TlsHandshake.Base64Armor(this, this.syncObj);
        // The runner and obj reference each other. obj needs syncObj at construction, so the
        // runner's Context can only be filled in afterwards.
        this.syncObj.Context = this.obj;
        this.obj.SetProduct("IPWorks");
        this.obj.SetBuild("9785");
		    // These starting values match the DefaultValue attributes on the properties below,
		    // e.g. Mode "0755", Overwrite false and ProgressStep 1. This keeps designer
		    // serialization of unchanged values consistent.
		    this.obj.SetDecodedFile("");
		    this.obj.SetEncodedFile("");
		    this.obj.SetFileName("");
		    this.obj.SetFormat((int)0);
		    this.obj.SetMode("0755");
		    this.obj.SetOverwrite(false);
		    this.obj.SetProgressStep(1);

      }
      catch(TlsHandshake.MailException)
      {
      }

      // Marking rtk_pass here makes every later RTKCheck return without calling
      // ValidateRuntimeKey.
      if (TlsHandshake.LicenseChecker.IsLicenseCheckSkipped())
      {
        this.rtk_pass = true;
        return;
      }

      // With an explicit key, validation happens once and immediately. RTKCheck sets rtk_pass only
      // after ValidateRuntimeKey returns.
      if (rtk != null)
      {
        this.rtk = rtk;
        this.RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime)
      {
        // LicenseManager.CurrentContext is process-wide. Locking on the LicenseManager type
        // serializes this swap with other code using the same lock, and LockContext blocks other
        // changes to the context while Validate runs.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new TlsHandshake.RuntimeLicenseContext();
            // Validate failures are swallowed in this branch, so lob is not assigned here.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(NetCode), this);
          }
          catch (Exception) { }
          finally {
            // Unlocking before restoring matters: CurrentContext cannot be reassigned while the
            // context is locked. The finally guarantees the previous context returns even when
            // Validate throws.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = prevContext;
          }
        }
      }
      else
      {
        // Validate asks the provider named in LicenseProviderAttribute, NetCodeExtraValues, for a
        // license. The result is kept in lob so MyDispose can dispose it.
        this.lob = System.ComponentModel.LicenseManager.Validate(typeof(NetCode), this);
      }
    }

    // About box and licensing stuff

    [DefaultValue("IPWorks 2026 - www.nsoftware.example")]
    [Editor("nsoftware.async.IPWorks.AboutNetCodeTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About
    {
      // Fixed text unrelated to instance state. The empty setter discards any value, so assigning
      // About has no effect.
      get
      {
        return "IPWorks 2026 [Build 9785]";
      }
      set {}
    }

    [DefaultValue("")]
    [CategoryAttribute("NetCode")]
		[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
    {
  		// A non-empty cached rtk wins. Otherwise the key is fetched from LicenseHelper and cached
  		// even if it is null. Failures and the returned retCode are ignored.
  		get
  		{
        if (rtk != null && rtk.Length > 0)
          return rtk;
        
        try{
          int retCode = 0;
          rtk = (string)TlsHandshake.LicenseHelper.GetLicenseKey(14, typeof(NetCode), ref retCode);
        } catch (System.Exception) { }
        // A null key is reported as an empty string, never as null.
        return rtk ?? "";
	    }

  		// Null or empty values are ignored. The value "-" clears the key: it is first stored as
  		// "-", then replaced by null, so the next get fetches from LicenseHelper again.
  		set
  		{
        if (value != null && value.Length > 0)
          rtk = value;
        
        if (value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// Validation happens at most once per instance. After the first success, every public
    /// operation skips this call's work.
    /// </summary>
    private void RTKCheck()
    {
      if (!rtk_pass)
      {
        TlsHandshake.LicenseHelper.ValidateRuntimeKey(14, typeof(NetCode), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Disposes the license and obj. obj itself is not set to null, so later calls are refused
    /// through the disposed flag rather than the null check.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null)
      {
        lob.Dispose();
        lob = null;
      }

      if (this.obj != null)
			{
				this.obj.Dispose();
			}
    }

    /// <summary>
    /// MyDispose runs on every call, whatever disposing is. Putting base.Dispose in finally ensures
    /// the base component still disposes even if MyDispose throws.
    /// </summary>
    protected override void
    Dispose(bool disposing)
    {
      try
      {
        this.MyDispose();

        if (!this.disposed)
        {
          this.disposed = true;
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    #region Events

    /// <summary>
    /// Handlers return Task so FireError and FireProgress can await each one before starting the
    /// next.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    /// <summary>
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<NetCodeErrorEventArgs> OnError;

    /// <summary>
    /// Exits early with no handlers, so no args object is built. Handlers run in invocation-list
    /// order, each awaited before the next starts. The first exception stops the rest and is passed
    /// to obj.HandleEventError. It is not routed back through OnError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, CancellationToken cancellationToken)
    {
      if (OnError == null)
        return;
      // Args take obj's charset at the moment of firing, so a later charset change does not alter
      // args already delivered.
      NetCodeErrorEventArgs e = new NetCodeErrorEventArgs(cancellationToken);
      e.Charset = this.obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      // Handler execution is bracketed on objLock. The finally decrement keeps the count balanced
      // even when a handler throws.
      this.objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<NetCodeErrorEventArgs> h in OnError.GetInvocationList())
        {
          // A cancelled token throws OperationCanceledException here. The catch below treats it
          // like a handler failure, wrapped with code -1.
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => h(this, e));
        }
      }
      catch (Exception ex)
      {
        // The code -1 and the message prefix mark the failure as coming from a handler rather than
        // from obj's own work.
        TlsHandshake.MailException ex2 = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
        this.obj.HandleEventError(ex2);
      }
      finally
      {
        this.objLock.DecrementActive();
      }
    }

    /// <summary>
    /// This event occurs when  <b> PercentDone</b>  of the input is read.
    /// </summary>
    /// <remarks>
    /// This event fires when <b> PercentDone</b>  of the input is read. It gives an indication of the progress of an Encode or Decode ( <b> Download</b>  or  <b> Upload</b> ) method.
    /// </remarks>
    [Description("This event occurs when PercentDone of the input is read.")]
    public event AsyncEventHandler<NetCodeProgressEventArgs> OnProgress;

    /// <summary>
    /// Follows the same handler loop as FireError. A failure is reported to OnError handlers first
    /// and only then passed to obj.HandleEventError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireProgress(int percentDone, CancellationToken cancellationToken)
    {
      if (OnProgress == null)
        return;
      NetCodeProgressEventArgs e = new NetCodeProgressEventArgs(cancellationToken);
      e.Charset = this.obj.GetCharset();
      e._PercentDone = percentDone;
      this.objLock.IncrementActive();
      try
      {
        foreach (AsyncEventHandler<NetCodeProgressEventArgs> h in OnProgress.GetInvocationList())
        {
          e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => h(this, e));
        }
      }
      catch (Exception ex)
      {
        TlsHandshake.MailException ce = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Progress event handler: "+ex.Message);
        // Awaiting here means the OnError handlers finish before HandleEventError sees the
        // exception.
        await ReportEventError(ce, cancellationToken);
        this.obj.HandleEventError(ce);
      }
      finally
      {
        this.objLock.DecrementActive();
      }
    }

    /// <summary>
    /// Builds OnError args from the MailException's code and message. Charset is not set,
    /// cancellation is not checked between handlers, and objLock is not marked active.
    /// </summary>
    private async Task ReportEventError(TlsHandshake.MailException ce, CancellationToken cancellationToken)
    {
      if (OnError == null)
        return;
      NetCodeErrorEventArgs args = new NetCodeErrorEventArgs(cancellationToken);
      args._ErrorCode = ce.GetErrorCode();
      args._Description = ce.GetErrorMessage();
      // Exceptions from these handlers are dropped. This ensures the original progress failure
      // still reaches HandleEventError.
      try
      {
        foreach (AsyncEventHandler<NetCodeErrorEventArgs> h in OnError.GetInvocationList())
        {
          await InvokeHandler(() => h(this, args));
        }
      }
      catch (Exception)
      { // ignore exceptions from within the error handler
      }
    }


		/// <summary>
		/// Null means handlers run on whatever context fires the event.
		/// </summary>
		private SynchronizationContext invoker = null;
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
		  set {
		    invoker = value;
		  }
		  get {
		    return invoker;
		  }
		}

    /// <summary>
    /// Runs a handler either directly or on the configured SynchronizationContext. The returned
    /// task completes only when the handler's own task completes.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke)
    {
      SynchronizationContext invoker = this.invoker;
		  // When the caller is already on the invoker context, the handler runs inline and no Post
		  // is queued.
		  if (invoker != null && invoker != SynchronizationContext.Current) {
        // The completion source holds the handler's Task. RunContinuationsAsynchronously keeps the
        // awaiting code from resuming inline inside the posted callback.
        var posted = new System.Threading.Tasks.TaskCompletionSource<System.Threading.Tasks.Task>(TaskCreationOptions.RunContinuationsAsynchronously);
        invoker.Post(state => {
          try { posted.TrySetResult(invoke()); }
          catch (Exception e) { posted.TrySetException(e); }
        }, null);
        // The first await waits for the posted callback to start the handler. The second waits for
        // the handler's Task itself. An exception from the synchronous part of invoke surfaces
        // through the first await.
        await await posted.Task;
		  }
      else {
        await invoke();
      }
    }

    #endregion


    /// <summary>
    /// Both directions pass straight to obj, so the value lives there and not in this wrapper.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot
    {
      get
      {
        return this.obj.GetSyncRoot();
      }
      set
      {
        this.obj.SetSyncRoot(value);
      }
    }


    //********************************************************************************
    //
    //                                       NetCode
    //
    //********************************************************************************

    // Properties

		/// <summary>This property includes the decoded data.</summary>
		[DescriptionAttribute("This property includes the decoded data.")]
		[CategoryAttribute("NetCode")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DecodedDataB
    {
      get
      {
		// Every property accessor below follows this shape. It forwards to obj and converts a
		// MailException into an IPWorksException tagged "NetCode". Other exception types pass
		// through unchanged.
		try
		{
		  return (Byte[])this.obj.GetDecodedData();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  // The setter clones a non-null array, so later changes to the caller's array do not
		  // reach obj. Null is passed through as is, and the getter does no copying in this
		  // wrapper.
		  this.obj.SetDecodedData((value == null ? value : (Byte[])value.Clone()));
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property includes the decoded data.</summary>
		[DescriptionAttribute("This property includes the decoded data.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		public string DecodedData
    {
      get
      {
		try
		{
		  // Bytes are turned into text using obj's current charset. The same bytes can therefore
		  // read differently after a charset change.
		  return Common.TextCodec.DecodeText(this.obj.GetDecodedData(), this.obj.GetCharset());
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  // Text is encoded with obj's current charset before storing. Reading DecodedDataB
		  // afterwards returns those encoded bytes.
		  this.obj.SetDecodedData(Common.TextCodec.EncodeText(value, this.obj.GetCharset()));
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>
		/// Stores only the slice produced by StringUtil.Subarray from offset for length bytes, e.g.
		/// offset 2, length 3 of a 10-byte array selects bytes 2 to 4.
		/// </summary>
		public void SetDecodedData(byte[] value, int offset, int length)
		{
		  try
		  {
		    this.obj.SetDecodedData(TlsHandshake.StringUtil.Subarray(value, offset, length));
		  }
		  catch(TlsHandshake.MailException e)
		  {
		    throw new IPWorksException(e, "NetCode");
		  }
		}

		/// <summary>This property includes the filename of the decoded data.</summary>
		[DescriptionAttribute("This property includes the filename of the decoded data.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string DecodedFile
    {
      get
      {
		try
		{
		  return (String)this.obj.GetDecodedFile();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  this.obj.SetDecodedFile(value);
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property includes the encoded data.</summary>
		[DescriptionAttribute("This property includes the encoded data.")]
		[CategoryAttribute("NetCode")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] EncodedDataB
    {
      get
      {
		try
		{
		  return (Byte[])this.obj.GetEncodedData();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  // Clones as the DecodedDataB setter does, so the caller's array stays independent of
		  // obj.
		  this.obj.SetEncodedData(value == null ? value : (Byte[])value.Clone());
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property includes the encoded data.</summary>
		[DescriptionAttribute("This property includes the encoded data.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		public string EncodedData
    {
      get
      {
		try
		{
		  // Decoded with obj's charset, like DecodedData, but over the encoded bytes.
		  return Common.TextCodec.DecodeText(this.obj.GetEncodedData(), this.obj.GetCharset());
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  this.obj.SetEncodedData(Common.TextCodec.EncodeText(value, this.obj.GetCharset()));
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>
		/// Takes a slice of value like SetDecodedData, but stores it as encoded data.
		/// </summary>
		public void SetEncodedData(byte[] value, int offset, int length)
		{
		  try
		  {
		    this.obj.SetEncodedData(TlsHandshake.StringUtil.Subarray(value, offset, length));
		  }
		  catch(TlsHandshake.MailException e)
		  {
		    throw new IPWorksException(e, "NetCode");
		  }
		}

		/// <summary>This property includes the filename of the encoded data.</summary>
		[DescriptionAttribute("This property includes the filename of the encoded data.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string EncodedFile
    {
      get
      {
		try
		{
		  return (String)this.obj.GetEncodedFile();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  this.obj.SetEncodedFile(value);
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property shows the number of encoded files the component has read from or written into.</summary>
		[DescriptionAttribute("This property shows the number of encoded files the component has read from or written into.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue((int)0)]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int FileCnt
    {
      // Read-only: no setter exists, and the value is whatever count obj keeps.
      get
      {
		try
		{
		  return (int)this.obj.GetFileCount();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property includes the destination filename for the encoded data.</summary>
		[DescriptionAttribute("This property includes the destination filename for the encoded data.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue("")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string FileName
    {
      get
      {
		try
		{
		  return (String)this.obj.GetFileName();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  this.obj.SetFileName(value);
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property includes the type of encoding to be used.</summary>
		[DescriptionAttribute("This property includes the type of encoding to be used.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue(NetCodeFormats.fmtUUEncode)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public NetCodeFormats Format
    {
      get
      {
		try
		{
		  // obj stores the format as an int. The value is cast to the enum without a range check,
		  // so an int outside the enum's members still comes back as a NetCodeFormats value.
		  return (NetCodeFormats)(int)this.obj.GetFormat();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  // The enum's underlying int goes to obj unchanged.
		  this.obj.SetFormat((int)value);
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property includes the UNIX-style filemode when uuencoding and uudecoding.</summary>
		[DescriptionAttribute("This property includes the UNIX-style filemode when uuencoding and uudecoding.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue("0755")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Mode
    {
      get
      {
		try
		{
		  return (String)this.obj.GetMode();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  this.obj.SetMode(value);
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property controls whether created file(s) should overwrite already existing file(s).</summary>
		[DescriptionAttribute("This property controls whether created file(s) should overwrite already existing file(s).")]
		[CategoryAttribute("NetCode")]
		[DefaultValue(false)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Overwrite
    {
      get
      {
		try
		{
		  return (bool)this.obj.GetOverwrite();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  this.obj.SetOverwrite(value);
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

		/// <summary>This property controls the granularity at which the  Progress  event is fired. Values are 0-100.</summary>
		/// <remarks>
		/// This property controls the granularity at which the  Progress  event is fired. Values are 0-100.
		/// </remarks>
		[DescriptionAttribute("This property controls the granularity at which the Progress event is fired. Values are 0-100.")]
		[CategoryAttribute("NetCode")]
		[DefaultValue(1)]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ProgressStep
    {
      get
      {
		try
		{
		  return (int)this.obj.GetProgressStep();
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
      set
      {
		try
		{
		  // No range check happens here. The value goes straight to obj, which decides how values
		  // outside 0 to 100 are treated.
		  this.obj.SetProgressStep(value);
		}
		catch(TlsHandshake.MailException e)
		{
		  throw new IPWorksException(e, "NetCode");
		}
      }
    }

    // Methods

    
    /// <summary>
		/// Use this method to assign a value to one of the component's special-purpose properties.
    /// </summary>
    /// <param name="configurationString">Configuration string containing the syntax PROPERTY=VALUE, where PROPERTY is the full name of the special-purpose property to set.</param>
    /// <returns>Returns the result of the method's invocation.</returns>
    public Task<string> Config(string configurationString)
    {
      // Uses CancellationToken.None, so the call cannot be cancelled.
      return Config(configurationString, CancellationToken.None);
    }

    /// <summary>
		/// Use this method to assign a value to one of the component's special-purpose properties.
    /// </summary>
    /// <param name="configurationString">Configuration string containing the syntax PROPERTY=VALUE, where PROPERTY is the full name of the special-purpose property to set.</param>
    /// <param name="cancellationToken">A cancellation token which when cancelled will attempt to interrupt the method's execution.</param>
    /// <returns>Returns the result of the method's invocation.</returns>
    public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken)
    {
      // The disposed check runs before anything else. After Dispose, even the locally answered
      // keys below raise ObjectDisposedException.
      if (disposed)
      throw new System.ObjectDisposedException("NetCode");

      // A local copy is used throughout, so the finally block works on the same object that was
      // called.
      TlsHandshake.Base64Armor localObj = this.obj;
      if (localObj == null)
      throw new System.ObjectDisposedException("NetCode");

      // These keys match only exactly: case-sensitive, untrimmed, with no "=". They are answered
      // without RTKCheck, the lock or obj.
      if(configurationString == "NodeID")
        return TlsHandshake.NodeIdProvider.GetNodeId();
      if(configurationString == "BuildInfo")
        return "26.0.9785";
      if(configurationString == "MajorVersion")
        return "26";
      if(configurationString == "LicenseInfo")
        return (string)TlsHandshake.LicenseHelper.GetLicenseInfo(14, typeof(NetCode), this.rtk, "");
      // Prefix test with trimming and case-insensitive comparison, requiring '=' after the first
      // character. For example, " usefipscompliantapi=true" triggers ValidateFipsUse, while
      // "UseFIPSCompliantAPI" alone does not. The string is still forwarded to obj afterwards.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        TlsHandshake.LicenseHelper.ValidateFipsUse(this.rtk);
      RTKCheck();
      // WaitForLockAsync reports whether a key was granted. When entered is false the call still
      // proceeds, but it neither acquires a key nor touches obj's token.
      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try
      {
        // Only a call that holds the key installs its token on obj.
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        return (String)(await localObj.ConfigAsync((String)configurationString));
      }
      catch(TlsHandshake.MailException e)
      {
        // Cancellation found anywhere in the exception chain is rethrown as is. Other failures
        // become an IPWorksException.
        CheckCancelException(e);
        throw new IPWorksException(e, "NetCode");
      }
      finally
      {
        // The token is reset to None after the call so a later operation does not observe this
        // caller's token. The reset is skipped if the component was disposed meanwhile.
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        // Given entered, so the release matches whether a key was actually taken.
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
		/// Decodes a file or data in the appropriate format.
    /// </summary>
    public Task Decode()
    {
      return Decode(CancellationToken.None);
    }

    /// <summary>
		/// Decodes a file or data in the appropriate format.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token which when cancelled will attempt to interrupt the method's execution.</param>
    public async Task Decode(System.Threading.CancellationToken cancellationToken)
    {
      // Encode, Reset, ResetData, SetInputStream and SetOutputStream repeat this sequence exactly,
      // differing only in the obj call awaited.
      if (disposed)
      throw new System.ObjectDisposedException("NetCode");

      TlsHandshake.Base64Armor localObj = this.obj;
      if (localObj == null)
      throw new System.ObjectDisposedException("NetCode");

      RTKCheck();
      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try
      {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // The result of decoding lands in obj's state, read back through the DecodedData or
        // DecodedFile properties.
        await localObj.DecodeAsync();
      }
      catch(TlsHandshake.MailException e)
      {
        CheckCancelException(e);
        throw new IPWorksException(e, "NetCode");
      }
      finally
      {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
		/// Encodes a file or data in the appropriate format.
    /// </summary>
    public Task Encode()
    {
      return Encode(CancellationToken.None);
    }

    /// <summary>
		/// Encodes a file or data in the appropriate format.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token which when cancelled will attempt to interrupt the method's execution.</param>
    public async Task Encode(System.Threading.CancellationToken cancellationToken)
    {
      if (disposed)
      throw new System.ObjectDisposedException("NetCode");

      TlsHandshake.Base64Armor localObj = this.obj;
      if (localObj == null)
      throw new System.ObjectDisposedException("NetCode");

      RTKCheck();
      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try
      {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // The output is left in obj's state for the EncodedData properties to read.
        await localObj.EncodeAsync();
      }
      catch(TlsHandshake.MailException e)
      {
        CheckCancelException(e);
        throw new IPWorksException(e, "NetCode");
      }
      finally
      {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
		/// Resets the state of the control.
    /// </summary>
    public Task Reset()
    {
      return Reset(CancellationToken.None);
    }

    /// <summary>
		/// Resets the state of the control.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token which when cancelled will attempt to interrupt the method's execution.</param>
    public async Task Reset(System.Threading.CancellationToken cancellationToken)
    {
      if (disposed)
      throw new System.ObjectDisposedException("NetCode");

      TlsHandshake.Base64Armor localObj = this.obj;
      if (localObj == null)
      throw new System.ObjectDisposedException("NetCode");

      RTKCheck();
      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try
      {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // Delegates to obj's ResetAsync under the same lock and token handling as Decode.
        await localObj.ResetAsync();
      }
      catch(TlsHandshake.MailException e)
      {
        CheckCancelException(e);
        throw new IPWorksException(e, "NetCode");
      }
      finally
      {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>
		/// Reset the object's data.
    /// </summary>
    public Task ResetData()
    {
      return ResetData(CancellationToken.None);
    }

    /// <summary>
		/// Reset the object's data.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token which when cancelled will attempt to interrupt the method's execution.</param>
    public async Task ResetData(System.Threading.CancellationToken cancellationToken)
    {
      if (disposed)
      throw new System.ObjectDisposedException("NetCode");

      TlsHandshake.Base64Armor localObj = this.obj;
      if (localObj == null)
      throw new System.ObjectDisposedException("NetCode");

      RTKCheck();
      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try
      {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // Same sequence as Reset, but calls obj's ResetDataAsync.
        await localObj.ResetDataAsync();
      }
      catch(TlsHandshake.MailException e)
      {
        CheckCancelException(e);
        throw new IPWorksException(e, "NetCode");
      }
      finally
      {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    public Task SetInputStream(System.IO.Stream inputStream)
    {
      return SetInputStream(inputStream, CancellationToken.None);
    }

    public async Task SetInputStream(System.IO.Stream inputStream, System.Threading.CancellationToken cancellationToken)
    {
      if (disposed)
      throw new System.ObjectDisposedException("NetCode");

      TlsHandshake.Base64Armor localObj = this.obj;
      if (localObj == null)
      throw new System.ObjectDisposedException("NetCode");

      RTKCheck();
      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try
      {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // The stream is wrapped by StreamAdapter before obj receives it, so obj reads through the
        // adapter rather than the stream directly.
        await localObj.SetInputStreamAsync(Common.StreamAdapter.Wrap(inputStream));
      }
      catch(TlsHandshake.MailException e)
      {
        CheckCancelException(e);
        throw new IPWorksException(e, "NetCode");
      }
      finally
      {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

    public Task SetOutputStream(System.IO.Stream outputStream)
    {
      return SetOutputStream(outputStream, CancellationToken.None);
    }

    public async Task SetOutputStream(System.IO.Stream outputStream, System.Threading.CancellationToken cancellationToken)
    {
      if (disposed)
      throw new System.ObjectDisposedException("NetCode");

      TlsHandshake.Base64Armor localObj = this.obj;
      if (localObj == null)
      throw new System.ObjectDisposedException("NetCode");

      RTKCheck();
      bool entered = await this.objLock.WaitForLockAsync(cancellationToken);
      if (entered)
        this.objLock.AcquireKey();
      try
      {
        if (entered)
          localObj.SetCancellationToken(cancellationToken);
        // Wrapped like the input stream. The wrapper does not close or flush it here.
        await localObj.SetOutputStreamAsync(Common.StreamAdapter.Wrap(outputStream));
      }
      catch(TlsHandshake.MailException e)
      {
        CheckCancelException(e);
        throw new IPWorksException(e, "NetCode");
      }
      finally
      {
        if (entered && !disposed)
          localObj.SetCancellationToken(CancellationToken.None);
        this.objLock.ReleaseCurrentKey(entered);
      }
    }

	// access to internals

	private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// Static and private; nothing in this class assigns it, so GetHttpContext reads its initial
  /// null.
  /// </summary>
  private static object httpCtx = null;

  /// <summary>
  /// The engine behind every property and method. It is disposed by MyDispose but not cleared.
  /// </summary>
  private TlsHandshake.Base64Armor obj;
  /// <summary>
  /// Created before obj and passed to it. It shares objLock with this component.
  /// </summary>
  private TlsHandshake.EventCallRunner syncObj;
  /// <summary>
  /// Set once by Dispose and checked at the start of every async method and in their finally
  /// blocks.
  /// </summary>
  private bool disposed;
  /// <summary>
  /// Runtime key from the constructor, the RuntimeLicense setter or NetCodeExtraValues. Null means
  /// none set.
  /// </summary>
  private string rtk;
  /// <summary>
  /// True once validation has succeeded or been skipped. After that, RTKCheck does no work.
  /// </summary>
  private bool rtk_pass;
  /// <summary>
  /// License returned by LicenseManager.Validate, kept only so it can be disposed.
  /// </summary>
  private System.ComponentModel.License lob;
  }

/// <summary>The arguments fired with the <c>NetCode.OnError</c> event.</summary>
public class NetCodeErrorEventArgs : AsyncEventArgs {
  /// <summary>
  /// Filled by FireError but not exposed through a public property. ReportEventError leaves it
  /// null.
  /// </summary>
  internal string Charset;
  internal int _ErrorCode;
  internal string _Description;

  /// <summary>
  /// Internal, so only this assembly creates these args.
  /// </summary>
  internal NetCodeErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
  }

  /// <summary>Error code.</summary>
  public int ErrorCode {
    get { return _ErrorCode; } }

  /// <summary>Error description</summary>
  public string Description {
    get { return _Description; } }
}

/// <summary>The arguments fired with the <c>NetCode.OnProgress</c> event.</summary>
public class NetCodeProgressEventArgs : AsyncEventArgs {
  /// <summary>
  /// Copied from obj at firing time, but not exposed publicly.
  /// </summary>
  internal string Charset;
  internal int _PercentDone;

  internal NetCodeProgressEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
  }

  /// <summary>Percent done</summary>
  public int PercentDone {
    get { return _PercentDone; } }
}

    /// <summary>
    /// Supplies licenses to LicenseManager for NetCode through the LicenseProviderAttribute on the
    /// class.
    /// </summary>
    internal class NetCodeExtraValues : System.ComponentModel.LicenseProvider
    {
      public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
      {
        TlsHandshake.ProductLicense lic = null;

        // No context yields no license. LicenseManager.Validate then refuses the license.
        if (context == null)
        {
          return null;
        }
        
        // At runtime, a key saved in the context is turned into a license and also copied into the
        // instance's RuntimeLicense.
        if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
        {
          string savedLicenseKey = null;
          try
          {
            // Failures while reading the saved key are ignored and treated as no key.
            savedLicenseKey = context.GetSavedLicenseKey(type, null);
          }
          catch (System.Exception) { }
        
          if (savedLicenseKey != null)
          {
            // The key's text plus a trailing NUL is encoded with the system default encoding. The
            // cast requires instance to be a NetCode.
            lic = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(savedLicenseKey + "\0"));
            ((NetCode)instance).RuntimeLicense = savedLicenseKey;
          }
          
          if (lic != null)
          {
            return lic;
          }
        }

        // Reached only with lic still null: at design time, or at runtime with no saved key.
        if (lic == null)
        {
          string licenseKey = null;
          int retCode = 0;
          try
          {
            licenseKey = (string)TlsHandshake.LicenseHelper.GetLicenseKey(14, type, ref retCode);
          }
          catch (System.Exception) { }

          if (licenseKey != null)
          {
            // Stores the fetched key in the context, where a later runtime context can return it
            // through GetSavedLicenseKey.
            context.SetSavedLicenseKey(type, licenseKey);
          }
        }
        // Whatever happened above, this path returns a license built from null, never null.
        return new TlsHandshake.ProductLicense(null);
      }
    }
}
