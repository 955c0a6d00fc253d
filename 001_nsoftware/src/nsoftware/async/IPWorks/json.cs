using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Common;
using System.IO;
using nsoftware.IPWorks;

#pragma warning disable CS1591    // missing XML comments
#pragma warning disable CS1573    // missing param comments
#pragma warning disable CS0105    // duplicate using
#pragma warning disable CS1587    // bad XML comment

namespace nsoftware.@async.IPWorks {
  /// <summary>The JSON component is used for creating and validating JSON documents.</summary>
  [DefaultEvent("OnStartElement")]
  [LicenseProvider(typeof(nsoftware.@async.IPWorks.JSONExtraValues))]
  public class JSON : Component, IJsonEventHost {
    private static readonly object licenseManagerLock = new object();
    private static Object httpCtx = null;

    private AsyncJsonEngine obj;
    private EventCallRunner syncObj;

    /// <summary>
    /// Handlers return a Task so that each Fire method can await them one after another in
    /// invocation order.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

    /// <summary>
    /// Returns httpCtx when it is set, otherwise the base lookup. Any exception during the lookup
    /// counts as no context (null), which skips the RuntimeLicenseContext branch in the
    /// constructor.
    /// </summary>
    private static Object GetHttpContext() {try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
    private static Object GetHttpContextBase() {
      
      return null;}
    
    
    
    /// <summary>
    /// Walks the whole InnerException chain and rethrows the first TaskCanceledException found, so
    /// a cancelled call surfaces as cancellation rather than as an IPWorksException. For example, a
    /// MailException wrapping a TaskCanceledException makes the caller see the
    /// TaskCanceledException. Any other OperationCanceledException is not matched and gets wrapped
    /// like other errors.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is System.Threading.Tasks.TaskCanceledException) {
            // Rethrowing with "throw e" replaces the stack trace on that exception with one
            // starting here.
            throw e;
        } 
        e = e.InnerException;
      }
    }
    
    
    public JSON() : this(null, null) {}
    public JSON(string rtk) : this(null, rtk) {}
    public JSON(IContainer container) : this(container, null) {}
    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
    /// <summary>
    /// Order matters: syncObj must exist before obj, which takes it, and syncObj.Context can only
    /// be set once obj exists. The license check runs after all defaults are set and takes exactly
    /// one of three exits: bypass, explicit key, or LicenseManager validation.
    /// </summary>
    public JSON(IContainer container, string rtk) {
      // Registering with the container lets the container dispose this component along with
      // itself.
      if(container != null) container.Add(this);
      
      try {
        // The lock given to syncObj is the same objLock that the public methods and the Fire
        // methods use.
        syncObj = new EventCallRunner(objLock);
        obj = new AsyncJsonEngine(this, syncObj);
        syncObj.Context = obj;
        obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
        obj.SetBuildDOM(true);
        obj.SetInputData("");
        obj.SetInputFile("");
        obj.SetOutputData("");
        obj.SetOutputFile("");
        obj.SetOverwrite(false);
        obj.SetValidate(true);
        obj.SetXElement("");
        obj.SetXErrorPath("");
        obj.SetXPath("");
        obj.SetXText("");
      } catch (MailException) {}
      
      // When the bypass reports true, rtk_pass is set, so every later RTKCheck skips the key check
      // for this instance.
      if (LicenseChecker.IsLicenseCheckBypassed()) {
        rtk_pass = true;
        return;
      }   
      // An explicit key passed to the constructor is checked right away and takes precedence over
      // LicenseManager. rtk_pass is set only if CheckRuntimeKey returns normally.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
        return;
      }   
      // This path runs only when a hosting context is found and LicenseManager reports runtime
      // usage. It validates under a temporary RuntimeLicenseContext.
      if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)  {
        // LicenseManager.CurrentContext is process-wide. Locking on typeof(LicenseManager)
        // serializes this swap with any other code that takes the same lock.
        lock(typeof(LicenseManager)) {
          LicenseContext currCntxt = LicenseManager.CurrentContext;
          try {
            // The context is replaced before LockContext, because LicenseManager refuses changes
            // to CurrentContext while it is locked.
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            // On this path the returned License is not kept, so lob stays null and MyDispose has
            // nothing to release for it.
            LicenseManager.Validate(typeof(JSON), this);
            return;
          } catch (Exception) {
            // The constructor returns whether or not Validate succeeded on this path.
            return;
          } finally {
            // The unlock must come before the previous context is restored, because the
            // CurrentContext setter throws while the context is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = currCntxt;
          }
        }
      }
      // This is the default path. LicenseManager.Validate throws LicenseException when no valid
      // license is found, so construction fails. The returned License is held in lob until
      // MyDispose releases it.
      lob = LicenseManager.Validate(typeof(JSON), this);
    }

    /// <summary>Information about the component. Click to visit the product web page.</summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks 2026 - www.nsoftware.com")]
    [Editor("nsoftware.async.IPWorks.AboutJSONTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyName(true)]
    public string About {
      // The value is a fixed string. The setter discards anything assigned, so the designer can
      // list the property without it changing.
      get { return "IPWorks 2026 [Build 9785]"; }
      set { }
    }

    private string rtk;
    private bool rtk_pass;
    /// <summary>Runtime license key (derived automatically from the development license).</summary>
    [DefaultValue("")]
    [Category("JSON")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A non-empty cached key is returned as is. Otherwise a key is derived and cached. Failures
      // are swallowed and reported as "", and a null result also reads as "".
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        string key = null;
        try {
          int keyState = 0;
          key = LicenseHelper.GetRuntimeKey(68, typeof(JSON), ref keyState);
          rtk = key;
        } catch (Exception) {}
        return (key == null) ? "" : key;
      }
      // A null or empty value leaves the current key unchanged. "-" first passes the length check,
      // then clears rtk to null, so the next read derives the key again.
      set { 
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// The key is checked at most once per instance. Every public method calls this before taking
    /// the lock, so a failed check throws before any work is done and is repeated on the next call.
    /// </summary>
    void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeKey(68, typeof(JSON), rtk);
        rtk_pass = true;
      }  
    }

    private License lob;

    /// <summary>
    /// lob is nulled after disposal, so a repeated call does not dispose it twice. obj is not
    /// nulled, so every call reaches obj.Dispose.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }
    
    private bool disposed;

    /// <summary>
    /// base.Dispose runs in finally, so the container still releases this component if MyDispose
    /// throws. The disposed flag is set only after MyDispose has run. The async methods check it at
    /// entry and before resetting the token.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        if(!this.disposed) {
          this.disposed= true;
        }
      } finally {
        base.Dispose(disposing);
      }
    }



    // <summary>The Characters event is fired for plaintext segments of the input stream.</summary>
    /// <remarks>
    /// The Characters event is fired for plaintext segments of the input stream.
    /// </remarks>
    [Description("This event is fired for plaintext segments of the input stream.")]
    public event AsyncEventHandler<JSONCharactersEventArgs> OnCharacters;
  

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireCharacters(string text, CancellationToken cancellationToken) {
      if (OnCharacters != null) {
        JSONCharactersEventArgs e = new JSONCharactersEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        
        e._Text = text;
        
        // IncrementActive and DecrementActive bracket the time spent in handlers on objLock. The
        // finally guarantees the decrement even when a handler throws.
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<JSONCharactersEventArgs> _handler in OnCharacters.GetInvocationList()) {
            // Cancellation is checked before each handler, not during one. A cancelled token
            // raises OperationCanceledException, which the catch below reports like any other
            // handler error.
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => _handler(this, e));
          }
        } catch (Exception ce) {
          MailException err = new MailException(ce, -1, "An unhandled error occurred in the Characters event handler: " + ce.Message);
          await ReportEventError(err, cancellationToken);
          obj.ReportError(err);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    // <summary>The EndDocument event fires when the end of a JSON document is encountered.</summary>
    /// <remarks>
    /// The EndDocument event is fired when the end of a JSON document is encountered.
    /// </remarks>
    [Description("This event fires when the end of a JSON document is encountered.")]
    public event AsyncEventHandler<JSONEndDocumentEventArgs> OnEndDocument;
  

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireEndDocument(CancellationToken cancellationToken) {
      if (OnEndDocument != null) {
        JSONEndDocumentEventArgs e = new JSONEndDocumentEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<JSONEndDocumentEventArgs> _handler in OnEndDocument.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => _handler(this, e));
          }
        } catch (Exception ce) {
          MailException err = new MailException(ce, -1, "An unhandled error occurred in the EndDocument event handler: " + ce.Message);
          await ReportEventError(err, cancellationToken);
          obj.ReportError(err);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    // <summary>The EndElement event is fired when an end-element tag is encountered.</summary>
    /// <remarks>
    /// The EndElement event is fired when an end-element tag is encountered. 
    /// </remarks>
    [Description("This event is fired when an end-element tag is encountered.")]
    public event AsyncEventHandler<JSONEndElementEventArgs> OnEndElement;
  

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireEndElement(string element, CancellationToken cancellationToken) {
      if (OnEndElement != null) {
        JSONEndElementEventArgs e = new JSONEndElementEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        
        e._Element = element;
        
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<JSONEndElementEventArgs> _handler in OnEndElement.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => _handler(this, e));
          }
        } catch (Exception ce) {
          MailException err = new MailException(ce, -1, "An unhandled error occurred in the EndElement event handler: " + ce.Message);
          await ReportEventError(err, cancellationToken);
          obj.ReportError(err);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    // <summary>Fired when information is available about errors during data delivery.</summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event AsyncEventHandler<JSONErrorEventArgs> OnError;
  

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
      if (OnError != null) {
        JSONErrorEventArgs e = new JSONErrorEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        
        e._ErrorCode = errorCode;
        e._Description = description;
        
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<JSONErrorEventArgs> _handler in OnError.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => _handler(this, e));
          }
        } catch (Exception ce) {
          MailException err = new MailException(ce, -1, "An unhandled error occurred in the Error event handler: " + ce.Message);
          obj.ReportError(err);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    // <summary>The IgnorableWhitespace event is fired when a section of ignorable whitespace is encountered.</summary>
    /// <remarks>
    /// This event is fired when a section of ignorable whitespace is encountered.
    /// </remarks>
    [Description("This event is fired when a section of ignorable whitespace is encountered.")]
    public event AsyncEventHandler<JSONIgnorableWhitespaceEventArgs> OnIgnorableWhitespace;
  

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireIgnorableWhitespace(string text, CancellationToken cancellationToken) {
      if (OnIgnorableWhitespace != null) {
        JSONIgnorableWhitespaceEventArgs e = new JSONIgnorableWhitespaceEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        
        e._Text = text;
        
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<JSONIgnorableWhitespaceEventArgs> _handler in OnIgnorableWhitespace.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => _handler(this, e));
          }
        } catch (Exception ce) {
          MailException err = new MailException(ce, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ce.Message);
          await ReportEventError(err, cancellationToken);
          obj.ReportError(err);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    // <summary>The JSON event fires with the JSON data being written.</summary>
    /// <remarks>
    /// The JSON event fires with the JSON data being written.
    /// </remarks>
    [Description("This event fires with the JSON data being written.")]
    public event AsyncEventHandler<JSONJSONEventArgs> OnJSON;
  

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireJSON(string text, CancellationToken cancellationToken) {
      if (OnJSON != null) {
        JSONJSONEventArgs e = new JSONJSONEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        
        e._Text = text;
        
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<JSONJSONEventArgs> _handler in OnJSON.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => _handler(this, e));
          }
        } catch (Exception ce) {
          MailException err = new MailException(ce, -1, "An unhandled error occurred in the JSON event handler: " + ce.Message);
          await ReportEventError(err, cancellationToken);
          obj.ReportError(err);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    // <summary>The StartDocument event fires when the start of a new JSON document is encountered.</summary>
    /// <remarks>
    /// The StartDocument event is fired when the beginning of a new JSON document is encountered.
    /// </remarks>
    [Description("This event fires when the start of a new JSON document is encountered.")]
    public event AsyncEventHandler<JSONStartDocumentEventArgs> OnStartDocument;
  

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireStartDocument(CancellationToken cancellationToken) {
      if (OnStartDocument != null) {
        JSONStartDocumentEventArgs e = new JSONStartDocumentEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<JSONStartDocumentEventArgs> _handler in OnStartDocument.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => _handler(this, e));
          }
        } catch (Exception ce) {
          MailException err = new MailException(ce, -1, "An unhandled error occurred in the StartDocument event handler: " + ce.Message);
          await ReportEventError(err, cancellationToken);
          obj.ReportError(err);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    // <summary>The StartElement event is fired when a new element is encountered in the document.</summary>
    /// <remarks>
    /// The StartElement event is fired when a new element is encountered in the document.
    /// </remarks>
    [Description("This event is fired when a new element is encountered in the document.")]
    public event AsyncEventHandler<JSONStartElementEventArgs> OnStartElement;
  

    [EditorBrowsable(EditorBrowsableState.Never)]
    public async Task FireStartElement(string element, CancellationToken cancellationToken) {
      if (OnStartElement != null) {
        JSONStartElementEventArgs e = new JSONStartElementEventArgs(cancellationToken);
        e.Charset = obj.GetCharset();
        
        e._Element = element;
        
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<JSONStartElementEventArgs> _handler in OnStartElement.GetInvocationList()) {
            e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => _handler(this, e));
          }
        } catch (Exception ce) {
          MailException err = new MailException(ce, -1, "An unhandled error occurred in the StartElement event handler: " + ce.Message);
          await ReportEventError(err, cancellationToken);
          obj.ReportError(err);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    

    

    /// <summary>
    /// Raises OnError for an exception thrown by another event's handler. Charset is not set on
    /// these args, and the token is not checked between handlers.
    /// </summary>
    private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
      if (OnError != null) {
        JSONErrorEventArgs args = new JSONErrorEventArgs(cancellationToken);
        args._ErrorCode = ce.GetErrorCode();
        args._Description = ce.GetErrorMessage();
        try {
          foreach (AsyncEventHandler<JSONErrorEventArgs> _handler in OnError.GetInvocationList()) {
            await InvokeHandler(() => _handler(this, args));
          }
        } catch (Exception) { }
      }
    }
    
    private SynchronizationContext invoker;

    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get {
        return invoker;
      }
      // Null means handlers run on whatever thread raises the event.
      set {
        invoker = value;
      }
    }
    
    /// <summary>
    /// Runs one event handler, on the InvokeThrough context when one is set and the caller is not
    /// already on it, otherwise inline. The field is read once into ctx so that the comparison and
    /// the Post use the same context even if the property is changed meanwhile.
    /// </summary>
    private async Task InvokeHandler(Func<Task> invoke) {
      SynchronizationContext ctx = invoker;
      if (ctx != null && ctx != SynchronizationContext.Current) {
        // The completion source holds the handler's Task, not its outcome.
        // RunContinuationsAsynchronously keeps the awaiting code from resuming inside the posted
        // callback on the context's thread.
        var tcs = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
        ctx.Post((state) => {
          try {
            // invoke() is called inside the posted delegate, so the handler starts on the target
            // context. A handler that throws before its first await lands in TrySetException and
            // is rethrown at the await below.
            tcs.TrySetResult(invoke());
          } catch (Exception e) {
            tcs.TrySetException(e);
          }
        }, null);
        // The first await completes once the post has run and yields the handler's Task. The
        // second await waits for that Task and rethrows its exception.
        await await tcs.Task;
      } else {
        // With no context set, or when already on it, the handler is awaited directly on the
        // current thread.
        await invoke();
      }
    }

    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get {
        // Unlike the other properties, this one does not translate exceptions from obj.
        return obj.GetSyncRoot();
      }
      set {
        obj.SetSyncRoot(value);
      }
    }
    /// <summary>When True, an internal object model of the JSON document is created.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue(true)]
    [Category("JSON")]
    [Description("When True, an internal object model of the JSON document is created.")]
    public bool BuildDOM {
      get {
        // Every property in this class translates MailException into IPWorksException tagged
        // "JSON". Exceptions of other types pass through unchanged.
        try {
          return obj.GetBuildDOM();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetBuildDOM(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property includes the JSON data to parse.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("JSON")]
    [Description("This property includes the JSON data to parse.")]
    public string InputData {
      get {
        try {
          return obj.GetInputData();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetInputData(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property specifies the file to process.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("JSON")]
    [Description("This property specifies the file to process.")]
    public string InputFile {
      get {
        try {
          return obj.GetInputFile();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetInputFile(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property includes the output JSON after processing.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("JSON")]
    [Description("This property includes the output JSON after processing.")]
    public string OutputData {
      get {
        try {
          return obj.GetOutputData();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetOutputData(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This is the path to a local file where the output will be written.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("JSON")]
    [Description("This is the path to a local file where the output will be written.")]
    public string OutputFile {
      get {
        try {
          return obj.GetOutputFile();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetOutputFile(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property indicates whether or not the component should overwrite files.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue(false)]
    [Category("JSON")]
    [Description("This property indicates whether or not the component should overwrite files.")]
    public bool Overwrite {
      get {
        try {
          return obj.GetOverwrite();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetOverwrite(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property controls whether documents are validated during parsing.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue(true)]
    [Category("JSON")]
    [Description("This property controls whether documents are validated during parsing.")]
    public bool Validate {
      get {
        try {
          return obj.GetValidate();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetValidate(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property includes a collection of child elements of the current element.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("JSON")]
    [Description("This property includes a collection of child elements of the current element.")]
    public JSONElementList XChildren {
      get {
        try {
          // Each read builds a new JSONElementList, so two reads never return the same instance.
          return new JSONElementList(obj.GetXChildren(), false);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
      }
      }
    }

    /// <summary>This property includes the name of the current element.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("XPath")]
    [Description("This property includes the name of the current element.")]
    public string XElement {
      get {
        try {
          return obj.GetXElement();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetXElement(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property indicates the data type of the current element.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(JSONXElementTypes.etObject)]
    [Browsable(true)]
    [Category("JSON")]
    [ReadOnly(true)]
    [Description("This property indicates the data type of the current element.")]
    public JSONXElementTypes XElementType {
      get {
        try {
          // The int is cast to the enum without a range check. A value with no named member passes
          // through as an unnamed enum value.
          return (JSONXElementTypes)obj.GetXElementType();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property includes an XPath to check the server response for errors.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("JSON")]
    [Description("This property includes an XPath to check the server response for errors.")]
    public string XErrorPath {
      get {
        try {
          return obj.GetXErrorPath();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetXErrorPath(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>The parent of the current element.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("XPath")]
    [ReadOnly(true)]
    [Description("The parent of the current element.")]
    public string XParent {
      get {
        try {
          return obj.GetXParent();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      
    }

    /// <summary>This property provides a way to point to a specific element in the response.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("XPath")]
    [Description("This property provides a way to point to a specific element in the response.")]
    public string XPath {
      get {
        try {
          return obj.GetXPath();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetXPath(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    /// <summary>This property includes a snapshot of the current element in the document.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("XPath")]
    [ReadOnly(true)]
    [Description("This property includes a snapshot of the current element in the document.")]
    public string XSubTree {
      get {
        try {
          return obj.GetXSubTree();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      
    }

    /// <summary>This property includes the text of the current element.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("XPath")]
    [Description("This property includes the text of the current element.")]
    public string XText {
      get {
        try {
          return obj.GetXText();
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
      set {
        try {
          obj.SetXText(value);
        } catch (MailException _e) {
          throw new IPWorksException(_e, "JSON");
        }
      }
    }

    
/// <summary>Retrieves or sets the underlying component configuration and data.</summary>
    /// <param name="configurationString">Configuration data to apply to the component. Set to "" to retrieve the full configuration data.</param>
    /// <returns>If set to "EXPORTCONFIG" or if the configurationString does not map to a typical Set/Get property the configuration data is returned. Else no return value significant.</returns>
    public Task<string> Config(string configurationString) => Config(configurationString, CancellationToken.None);
    
    /// <summary>Retrieves or sets the underlying component configuration and data.</summary>
    /// <param name="configurationString">Configuration data to apply to the component. Set to "" to retrieve the full configuration data.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    /// <returns>If set to "EXPORTCONFIG" or if the configurationString does not map to a typical Set/Get property the configuration data is returned. Else no return value significant.</returns>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      // After the disposed check, obj is copied once, so the rest of the call uses one reference
      // even if the field changes.
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      // These four keys are answered without RTKCheck and without taking the lock.
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo") return "26.0.9785";
      if (configurationString == "MajorVersion") return "26";
      if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(68, typeof(JSON), rtk, "");
      // The setting is applied only when the trimmed string starts with the key (case-insensitive,
      // current culture) and contains '=' past index 0. For example, "UseFIPSCompliantAPI=true" is
      // applied here and then still passed on to ConfigAsync, while a bare "UseFIPSCompliantAPI"
      // is not applied here.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) LicenseHelper.ApplyFipsSetting(rtk);
      RTKCheck();
      // When entered is false, the call still reaches ConfigAsync, but it neither takes the key
      // nor installs its token. ReleaseCurrentKey is told so through the same flag.
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        // Only a call that entered the lock installs its token, and only such a call resets it. A
        // call that did not enter therefore leaves the installed token alone.
        if (entered) localObj.SetCancellationToken(cancellationToken);
        return await localObj.ConfigAsync(configurationString);
      } catch (MailException _e) {
        // Cancellation found anywhere in the chain escapes unwrapped. Every other MailException
        // becomes an IPWorksException tagged "JSON", and exceptions of any other type pass through
        // unchanged.
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        // The token is cleared so that a later call made without a token is not cancelled by this
        // one. The reset is skipped once disposed, because obj has already been disposed.
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }



    /// <summary>Ends the current array.</summary>
    /// <remarks>
    /// This method ends the writing of the current array in the document. 
    /// </remarks>
    public Task EndArray() => EndArray(CancellationToken.None);
    
    /// <summary>Ends the current array.</summary>
    /// <remarks>
    /// This method ends the writing of the current array in the document. 
    /// </remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task EndArray(CancellationToken cancellationToken) {
      // This method and the ones below follow the same sequence as Config: disposed check,
      // RTKCheck, lock, token install, call, then token reset and key release in finally.
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.EndArrayAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Ends the current JSON object.</summary>
    public Task EndObject() => EndObject(CancellationToken.None);
    
    /// <summary>Ends the current JSON object.</summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task EndObject(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.EndObjectAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Flushes the buffer to the file or output URL specified.</summary>
    public Task Flush() => Flush(CancellationToken.None);
    
    /// <summary>Flushes the buffer to the file or output URL specified.</summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task Flush(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.FlushAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Checks for the existence of an XPath in the document.</summary>
    /// <remarks>
    /// This method is used to check for the existence of an XPath within the current document.
    /// </remarks>
    /// <param name="XPath">Path of element to navigate to.</param>
    public Task<bool> HasXPath(string XPath) => HasXPath(XPath, CancellationToken.None);
    
    /// <summary>Checks for the existence of an XPath in the document.</summary>
    /// <remarks>
    /// This method is used to check for the existence of an XPath within the current document.
    /// </remarks>
    /// <param name="XPath">Path of element to navigate to.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task<bool> HasXPath(string XPath, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // Unlike TryXPath, this only reports whether the path exists.
        return await localObj.HasXPathAsync(XPath);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Inserts a property.</summary>
    /// <param name="name">Name of inserted element.</param>
    /// <param name="value">Value in inser element.</param>
    /// <param name="valueType">Type of value in element.</param>
    /// <param name="position">Inserting position.</param>
    public Task InsertProperty(string name, string value, int valueType, int position) => InsertProperty(name, value, valueType, position, CancellationToken.None);
    
    /// <summary>Inserts a property.</summary>
    /// <param name="name">Name of inserted element.</param>
    /// <param name="value">Value in inser element.</param>
    /// <param name="valueType">Type of value in element.</param>
    /// <param name="position">Inserting position.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task InsertProperty(string name, string value, int valueType, int position, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.InsertPropertyAsync(name, value, valueType, position);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Inserts a value without any name.</summary>
    /// <remarks>
    /// This method inserts a value without any name.
    /// </remarks>
    /// <param name="value">Value to insert.</param>
    /// <param name="valueType">Type of value inserted.</param>
    /// <param name="position">Position of inserted element.</param>
    public Task InsertValue(string value, int valueType, int position) => InsertValue(value, valueType, position, CancellationToken.None);
    
    /// <summary>Inserts a value without any name.</summary>
    /// <remarks>
    /// This method inserts a value without any name.
    /// </remarks>
    /// <param name="value">Value to insert.</param>
    /// <param name="valueType">Type of value inserted.</param>
    /// <param name="position">Position of inserted element.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task InsertValue(string value, int valueType, int position, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.InsertValueAsync(value, valueType, position);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Starts the JSON parser.</summary>
    /// <remarks>
    /// Parses the current JSON document.
    /// </remarks>
    public Task Parse() => Parse(CancellationToken.None);
    
    /// <summary>Starts the JSON parser.</summary>
    /// <remarks>
    /// Parses the current JSON document.
    /// </remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task Parse(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.ParseAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Puts a name anywhere in the document.</summary>
    /// <remarks>
    /// This method adds a new property name to the document at the current position.
    /// </remarks>
    /// <param name="name">Name of property to add.</param>
    public Task PutName(string name) => PutName(name, CancellationToken.None);
    
    /// <summary>Puts a name anywhere in the document.</summary>
    /// <remarks>
    /// This method adds a new property name to the document at the current position.
    /// </remarks>
    /// <param name="name">Name of property to add.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task PutName(string name, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.PutNameAsync(name);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Puts a property name/value pair anywhere in the document.</summary>
    /// <remarks>
    /// This method puts a new property and value to the document at the current position.
    /// </remarks>
    /// <param name="name">Name of property to add.</param>
    /// <param name="value">Value of property.</param>
    /// <param name="valueType">Data type of value inserted.</param>
    public Task PutProperty(string name, string value, int valueType) => PutProperty(name, value, valueType, CancellationToken.None);
    
    /// <summary>Puts a property name/value pair anywhere in the document.</summary>
    /// <remarks>
    /// This method puts a new property and value to the document at the current position.
    /// </remarks>
    /// <param name="name">Name of property to add.</param>
    /// <param name="value">Value of property.</param>
    /// <param name="valueType">Data type of value inserted.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task PutProperty(string name, string value, int valueType, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.PutPropertyAsync(name, value, valueType);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>The raw unparsed segment of JSON document is passed through to the built Document or stream.</summary>
    /// <remarks>
    /// This method inserts raw unparsed data into the output document.
    /// </remarks>
    /// <param name="text">Character data to push through.</param>
    public Task PutRaw(string text) => PutRaw(text, CancellationToken.None);
    
    /// <summary>The raw unparsed segment of JSON document is passed through to the built Document or stream.</summary>
    /// <remarks>
    /// This method inserts raw unparsed data into the output document.
    /// </remarks>
    /// <param name="text">Character data to push through.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task PutRaw(string text, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.PutRawAsync(text);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Puts a value anywhere in the document.</summary>
    /// <remarks>
    /// This method adds a value into the document at the current position.
    /// </remarks>
    /// <param name="value">Value to insert.</param>
    /// <param name="valueType">Type of value inserted.</param>
    public Task PutValue(string value, int valueType) => PutValue(value, valueType, CancellationToken.None);
    
    /// <summary>Puts a value anywhere in the document.</summary>
    /// <remarks>
    /// This method adds a value into the document at the current position.
    /// </remarks>
    /// <param name="value">Value to insert.</param>
    /// <param name="valueType">Type of value inserted.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task PutValue(string value, int valueType, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.PutValueAsync(value, valueType);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Removes an element.</summary>
    /// <remarks>
    /// This method removes the current element and all child elements along with it.
    /// </remarks>
    public Task Remove() => Remove(CancellationToken.None);
    
    /// <summary>Removes an element.</summary>
    /// <remarks>
    /// This method removes the current element and all child elements along with it.
    /// </remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task Remove(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.RemoveAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Resets the JSON component.</summary>
    /// <remarks>
    /// This method resets all the properties of the JSON instance and all internal state.
    /// </remarks>
    public Task Reset() => Reset(CancellationToken.None);
    
    /// <summary>Resets the JSON component.</summary>
    /// <remarks>
    /// This method resets all the properties of the JSON instance and all internal state.
    /// </remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task Reset(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.ResetAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Saves the current result onto the designated output.</summary>
    /// <remarks>
    /// This method saves the new data to the specified output destination.
    /// </remarks>
    public Task Save() => Save(CancellationToken.None);
    
    /// <summary>Saves the current result onto the designated output.</summary>
    /// <remarks>
    /// This method saves the new data to the specified output destination.
    /// </remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task Save(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.SaveAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Specifies a custom InputStream to be parsed.</summary>
    public Task SetInputStream(Stream inputStream) => SetInputStream(inputStream, CancellationToken.None);
    
    /// <summary>Specifies a custom InputStream to be parsed.</summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task SetInputStream(Stream inputStream, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // The caller's stream is wrapped by StreamAdapter before it is handed over. This call does
        // not dispose it.
        await localObj.SetInputStreamAsync(StreamAdapter.Wrap(inputStream));
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Changes the name of the current element.</summary>
    /// <remarks>
    /// This method changes the name of the current element currently at the XPath.
    /// </remarks>
    /// <param name="name">New element name.</param>
    public Task SetName(string name) => SetName(name, CancellationToken.None);
    
    /// <summary>Changes the name of the current element.</summary>
    /// <remarks>
    /// This method changes the name of the current element currently at the XPath.
    /// </remarks>
    /// <param name="name">New element name.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task SetName(string name, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.SetNameAsync(name);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Specifies a custom OutputStream to be written to.</summary>
    public Task SetOutputStream(Stream outputStream) => SetOutputStream(outputStream, CancellationToken.None);
    
    /// <summary>Specifies a custom OutputStream to be written to.</summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task SetOutputStream(Stream outputStream, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // The output stream is wrapped the same way as the input stream and is not disposed here.
        await localObj.SetOutputStreamAsync(StreamAdapter.Wrap(outputStream));
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Sets the value of the current element.</summary>
    /// <remarks>
    /// This method changes the text of the current element.
    /// </remarks>
    /// <param name="value">New element value.</param>
    /// <param name="valueType">New value's data type.</param>
    public Task SetValue(string value, int valueType) => SetValue(value, valueType, CancellationToken.None);
    
    /// <summary>Sets the value of the current element.</summary>
    /// <remarks>
    /// This method changes the text of the current element.
    /// </remarks>
    /// <param name="value">New element value.</param>
    /// <param name="valueType">New value's data type.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task SetValue(string value, int valueType, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.SetValueAsync(value, valueType);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Starts an array.</summary>
    /// <remarks>
    /// This method starts a new JSON array.
    /// </remarks>
    public Task StartArray() => StartArray(CancellationToken.None);
    
    /// <summary>Starts an array.</summary>
    /// <remarks>
    /// This method starts a new JSON array.
    /// </remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task StartArray(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.StartArrayAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Starts a JSON object.</summary>
    public Task StartObject() => StartObject(CancellationToken.None);
    
    /// <summary>Starts a JSON object.</summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task StartObject(CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.StartObjectAsync();
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }

    /// <summary>Tries to navigate to an element specified by the XPath argument if it exists and returns an indication of success.</summary>
    /// <remarks>
    /// This method tries to navigate to an element specified by the XPath argument.
    /// If the element exists, the method returns True and navigates to the element. 
    /// If the element does not exist, the method returns False and the current element does not change.
    /// </remarks>
    /// <param name="xpath">XPath to navigate to.</param>
    public Task<bool> TryXPath(string xpath) => TryXPath(xpath, CancellationToken.None);
    
    /// <summary>Tries to navigate to an element specified by the XPath argument if it exists and returns an indication of success.</summary>
    /// <remarks>
    /// This method tries to navigate to an element specified by the XPath argument.
    /// If the element exists, the method returns True and navigates to the element. 
    /// If the element does not exist, the method returns False and the current element does not change.
    /// </remarks>
    /// <param name="xpath">XPath to navigate to.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the async operation.</param>
    public async Task<bool> TryXPath(string xpath, CancellationToken cancellationToken) {
      if (disposed) { throw new ObjectDisposedException("JSON"); } var localObj = obj; if (localObj == null) { throw new ObjectDisposedException("JSON"); }
      RTKCheck();
      bool entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        // A false result leaves the current element where it was, so XPath-relative properties
        // still refer to the previous element.
        return await localObj.TryXPathAsync(xpath);
      } catch (MailException _e) {
        CheckCancelException(_e);
        throw new IPWorksException(_e, "JSON");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(System.Threading.CancellationToken.None);
        objLock.ReleaseCurrentKey(entered);
      }
    }
  
  }
  
}
