/*
 * Wraps an inner object, obj, in a designer-friendly component that exposes FTP client settings,
 * certificate and revocation lists, transfer methods and events. Construction sets starting option
 * values on obj and then runs a license check. Every public method repeats a one-time check,
 * guarded by rtk_pass, before forwarding to obj. Properties and methods turn obj's sbx220w.zi
 * exceptions into the component's own exception types. The public Fire methods each build an
 * event-arguments object, run handlers directly or through InvokeThrough, report handler
 * exceptions via OnError and obj.f, and copy settable results back into caller arrays.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.IO; 
  using sbx220w;

    /// <summary>
  ///  The Ftpclient class implements a client FTP/S component.
  /// </summary>
	[LicenseProvider(typeof(FtpclientExtraValues))]
  [DefaultEvent("OnTLSShutdown")]
	public class Ftpclient : System.ComponentModel.Component, System.IDisposable, sbx220w.xE, sbx220w.za
{

    /// <summary>
    /// The inner object that every property, method and Fire method delegates to. It is created
    /// once in the constructor with this component and syncObj, and disposed in MyDispose.
    /// </summary>
    private sbx220w.xb obj;
    /// <summary>
    /// Shared lock object. It is passed to obj at construction, and each Fire method holds it while
    /// waiting for a marshalled handler to finish.
    /// </summary>
    private object syncObj;

    /// <summary>
    /// Runtime license string. It comes from the constructor argument, the RuntimeLicense setter,
    /// or a lazy lookup in the RuntimeLicense getter, and is what each f.L check receives.
    /// </summary>
    private string rtk;

    /// <summary>
    /// License returned by LicenseManager.Validate on the plain validation path; MyDispose disposes
    /// and clears it. It stays null on every other constructor path.
    /// </summary>
    private License lob;

    /// <summary>
    /// Always returns null. GetHttpContext uses it as the fallback when httpCtx is null.
    /// </summary>
    static object GetHttpContextBase(){
      return null;
    }

    /// <summary>
    /// Returns httpCtx when it is set and the fallback otherwise. Any exception is swallowed and
    /// reported as null, so the constructor treats a failure the same as having no context.
    /// </summary>
    static object GetHttpContext(){
      try{
        return httpCtx ?? GetHttpContextBase();
      }catch{
        return null;
      }
    }

    /// <summary>
    /// All overloads delegate to the two-argument constructor, passing null for the missing
    /// container or runtime license.
    /// </summary>
    public Ftpclient(): this(null, null){ }
    public Ftpclient(string rtk): this(null, rtk){  }
    public Ftpclient(IContainer container): this(container, null){ }

    /// <summary>
    /// Set to true once a license check has run or been satisfied, and never reset to false
    /// anywhere in this class. Each public method tests it and runs the check itself the first time
    /// it finds false.
    /// </summary>
    bool rtk_pass = false;
    public Ftpclient(IContainer container, string rtk) {
      // Adding the component to the container means the container disposes it along with its other
      // components.
      if (container != null) {
        container.Add(this);
      }

      sbx220w.c.L();

      try {
        // Created before obj, because obj receives it in its constructor and the Fire methods lock
        // on it.
        syncObj = new object();
        obj = new sbx220w.xb(this ,syncObj);
        // These starting values must match the DefaultValue attributes on the corresponding
        // properties. The designer persists a property only when its value differs from that
        // attribute. If any call throws sbx220w.zi, the remaining calls are skipped and the
        // exception is ignored.
        obj.NO(""); // AccountInfo
        obj.Q(true); // AdjustPasvAddress
        obj.l(true); // EncryptDataChannel
        obj.d(false); // FIPSMode
        obj.NN(true); // ModeZ
        obj.Y(true); // PassiveMode
        obj.x(""); // Password
        // The same -1 that RestartAt declares as its DefaultValue.
        obj.Z((long)(-1)); // RestartAt
        // Passed as an int, the same way the TransferType setter casts the enum. Keep it in step
        // with TransferType's DefaultValue attribute.
        obj.V(1); // TransferType
        obj.W(""); // Username
      } catch (sbx220w.zi) { }
     
      // When this check passes, rtk_pass is set and every other branch is skipped, so rtk and lob
      // stay untouched.
      bool rtk_is_valid = sbx220w.Qyy.H();
      if (rtk_is_valid)
      {
        rtk_pass = true;
      }
      else
      {
        // A license string given to the constructor is stored, checked with f.L and then passed to
        // c.A. rtk_pass is set straight after the check, so later method calls skip it; if f.L
        // throws, construction fails.
        if (rtk != null)
        {
            this.rtk = rtk;
          sbx220w.f.L(701, typeof(Ftpclient), rtk);
          rtk_pass = true;
          sbx220w.c.A(rtk);
        }
        else
        {
          // The context-swapping path runs only when GetHttpContext returns non-null and the
          // license manager reports runtime use. Otherwise the standard Validate call in the else
          // branch runs.
          if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
          {
            // LicenseManager.CurrentContext is process-wide, so locking on typeof(LicenseManager)
            // serialises this swap with any other code that locks the same type object.
            lock(typeof(LicenseManager))
            {
              // Saved so the finally block can restore the process-wide context whatever Validate
              // does.
              LicenseContext formerContext = LicenseManager.CurrentContext;

              try
              {
                // Replaces the context, locks it with licenseManagerLock so other callers cannot
                // change it, then validates. Any exception is discarded. lob stays null and
                // rtk_pass stays false on this path, so the first public method call runs f.L.
                LicenseManager.CurrentContext = new sbx220w.O(); LicenseManager.LockContext(licenseManagerLock); LicenseManager.Validate(typeof(Ftpclient), this);
              }
              catch (Exception)
              {
              }
              finally
              {
                // Unlock must come before the restore, because assigning CurrentContext while it
                // is locked throws InvalidOperationException. UnlockContext needs the same key
                // object that LockContext received.
                LicenseManager.UnlockContext(licenseManagerLock);
                LicenseManager.CurrentContext = formerContext;
              }
            }
          }
          else
          {
            // LicenseManager.Validate throws LicenseException when no valid license is found, so
            // on this path a failed check aborts construction. The returned License is kept in lob
            // for disposal, and rtk_pass stays false.
            lob = LicenseManager.Validate(typeof(Ftpclient), this);
          }
        }
      }
    }

    /// <summary>
    /// Releases the license before the inner object. lob is set to null, so a second call skips it;
    /// obj is not, so every call reaches obj.Dispose.
    /// </summary>
    void MyDispose()
    {
      if (lob != null)
      {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) obj.Dispose();
    }

#region RuntimeLicense Property
    /// <summary>
    ///   Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false)]
    [DefaultValue("")]
    [Category("FTPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense
    {
      // Returns the cached string when it is non-empty; otherwise it tries f.S on each read,
      // caches the result and passes a non-empty one to c.A. Exceptions from f.S are swallowed,
      // and the property never returns null: an empty or failed lookup yields "".
      get
      {
        if (rtk != null && rtk.Length > 0) return rtk;
        try
        {
          int length = 0;
          // The length value returned through ref is never used afterwards.
          this.rtk = sbx220w.f.S(701, typeof(Ftpclient), ref length);
        } catch (Exception) { }
        if (!(string.IsNullOrEmpty(rtk)))
        {
          sbx220w.c.A(rtk);
        }
        // Example: with rtk null and f.S returning null, this read returns "", and the next read
        // calls f.S again.
        return rtk ?? "";
      }
      set
      {
        // "-" clears the stored string and passes an empty string to c.A. A null or empty value is
        // ignored entirely, leaving rtk as it was.
        if (value == "-")
        {
            rtk = null;
            sbx220w.c.A("");
        }
        else if (value != null && value.Length > 0)
        {
            // Setting a value does not change rtk_pass. It affects the once-per-instance check
            // only if no public method call has run it yet.
            rtk = value;
            sbx220w.c.A(rtk);
        }
      }
    }
#endregion

	/// <summary>
	/// Key for LockContext and UnlockContext. A single static instance guarantees that lock and
	/// unlock always present the same key.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Static and initially null; only GetHttpContext reads it.
	/// </summary>
	private static object httpCtx = null;

		/// <summary>
		/// MyDispose runs whichever value disposing has. base.Dispose sits in finally, so the base
		/// component cleanup runs even if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {

      try
      {
        MyDispose();
      }
			finally {
				base.Dispose(disposing);
			}
		}

#region About
		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[Editor(typeof(AboutFtpclientTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			// Fixed text. The setter discards what it is given, so the property always returns
			// this string.
			get { 
        return "SecureBlackbox 2022 [Build 8874]";
			}
			set {}
		}
		#endregion


		#region OnSuppercoreIntercept

		#region Supporting Handler

    /// <summary>
    /// Every event in this class follows the same pattern: a delegate type, a public event, and a
    /// Fire method that raises it.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(object sender, FtpclientSupercoreInterceptEventArgs e);

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Marked EditorBrowsable Never, so it is hidden from code-completion lists even though it
		/// is public.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {

      // With no subscriber the method does nothing: no arguments object is built and nothing
      // reaches OnError or obj.f.
      if (OnSupercoreIntercept != null) {

        FtpclientSupercoreInterceptEventArgs e = new FtpclientSupercoreInterceptEventArgs();
				
        // Charset is fetched from obj on every raise, so each arguments object gets the value
        // current at that moment.
        e.Charset = obj.IP();
        e._opId = opId; e._id = id; e._obj = sbbObj; 
				try {

          // Handlers are marshalled only when InvokeThrough is set and the current thread is not
          // the control's thread. Otherwise they run synchronously on the calling thread.
          if (invoker != null && invoker.InvokeRequired)
          {
            // The lock on syncObj is held for the whole wait. Another thread that needs to marshal
            // an event blocks here until this handler completes.
            lock (syncObj)
            {
              // BeginInvoke queues the handler on the control's thread. The loop that follows
              // checks IsCompleted and calls zz.H with syncObj and 10 between checks.
              System.IAsyncResult r = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              // EndInvoke collects the completed call. An exception the handler threw on the
              // control's thread surfaces here and goes to the catch below.
              invoker.EndInvoke(r);
			      }
					}
					else {
            // Direct multicast call. If one subscriber throws, the subscribers after it are not
            // called and the exception goes to the catch below.
            OnSupercoreIntercept(this, e);
          }				
				}
        catch (Exception ex) {
          // The handler's exception is wrapped together with -1 and a message that names the event
          // and includes the original message.
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          // OnError is raised directly here, not through InvokeThrough. An exception from an error
          // handler is not caught by this method and propagates to its caller.
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            // ErrorCode and Description are read from the wrapper, not from the original
            // exception. Charset is left null on this path.
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          // obj.f receives the wrapper after OnError, whether or not an error handler is attached.
          obj.f(eSBB);
        }
				
			}
			
		}
		
		#endregion

		#endregion

		#region OnControlReceive

		#region Supporting Handler

    /// <summary>
    /// Raising control-channel input follows the same marshal-and-report pattern as
    /// FireSupercoreIntercept, with the received line as the only payload.
    /// </summary>
    public delegate void OnControlReceiveHandler(object sender, FtpclientControlReceiveEventArgs e);

    [Description("Fires when data is received via the control channel.")]
    public event OnControlReceiveHandler OnControlReceive;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireControlReceive(string textLine) {

      if (OnControlReceive != null) {

        FtpclientControlReceiveEventArgs e = new FtpclientControlReceiveEventArgs();
				
        e.Charset = obj.IP();
        e._TextLine = textLine; 
				try {

          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnControlReceive, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnControlReceive(this, e);
          }				
				}
        catch (Exception ex) {
          // The message names ControlReceive, so the Description reported to OnError identifies
          // which handler failed.
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ControlReceive event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
				
			}
			
		}
		
		#endregion

		#endregion

		#region OnControlSend

		#region Supporting Handler

    /// <summary>
    /// Raising outgoing control-channel lines works exactly like FireControlReceive. No value comes
    /// back from the handler.
    /// </summary>
    public delegate void OnControlSendHandler(object sender, FtpclientControlSendEventArgs e);

    [Description("Fires when data is about to be set via the control channel.")]
    public event OnControlSendHandler OnControlSend;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireControlSend(string textLine) {

      if (OnControlSend != null) {

        FtpclientControlSendEventArgs e = new FtpclientControlSendEventArgs();
				
        e.Charset = obj.IP();
        e._TextLine = textLine; 
				try {

          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnControlSend, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnControlSend(this, e);
          }				
				}
        catch (Exception ex) {
          // Reported like the other handler failures, with ControlSend in the message.
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ControlSend event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
				
			}
			
		}
		
		#endregion

		#endregion

		#region OnError

		#region Supporting Handler

    /// <summary>
    /// The error event is also the target of every other Fire method's catch block.
    /// </summary>
    public delegate void OnErrorHandler(object sender, FtpclientErrorEventArgs e);

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {

      // If nothing handles errors, this method does nothing at all; obj.f is not called either.
      if (OnError != null) {

        FtpclientErrorEventArgs e = new FtpclientErrorEventArgs();
				
        e.Charset = obj.IP();
        e._ErrorCode = errorCode; e._Description = description; 
				try {

          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnError, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnError(this, e);
          }				
				}
        catch (Exception ex) {
          // Unlike the other Fire methods, a failing error handler is not reported back to
          // OnError, which would re-enter the handler that just threw. The wrapper goes only to
          // obj.f.
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.f(eSBB);
        }

			}
			
        }

    #endregion

    #endregion

    #region OnExternalSign

    #region Supporting Handler

    public delegate void OnExternalSignHandler(object sender, FtpclientExternalSignEventArgs e);

    /// <include file='DocumentationSummaries/Ftpclient_DocSummaries.xml' path='DocSummaries[@name="OnExternalSignEventSummary"]/item' />
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
    {

      if (OnExternalSign != null)
      {

        FtpclientExternalSignEventArgs e = new FtpclientExternalSignEventArgs();

        e.Charset = obj.IP();
        // When a handler is attached, signedData must be a non-null array with at least one
        // element. Slot 0 is read here, outside the try block, so a bad array throws straight to
        // the caller.
        e._OperationId = operationId; e._HashAlgorithm = hashAlgorithm; e._Pars = pars; e._Data = data; e._SignedData = signedData[0];
        try
        {

            if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnExternalSign, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnExternalSign(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }

        // Runs after the try/catch, so the handler's SignedData is written back even if the
        // handler threw, provided the catch block returns normally.
        signedData[0] = e._SignedData;
      }
    }

    #endregion

    #endregion

    #region OnFileOperation

    #region Supporting Handler

    public delegate void OnFileOperationHandler(object sender, FtpclientFileOperationEventArgs e);

    [Description("Marks the start of a file transfer.")]
    public event OnFileOperationHandler OnFileOperation;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFileOperation(int operation, string remotePath, string localPath, bool[] skip, bool[] cancel)
    {

      if (OnFileOperation != null)
      {

        FtpclientFileOperationEventArgs e = new FtpclientFileOperationEventArgs();

        e.Charset = obj.IP();
        // Both flags are seeded from the caller's arrays. A handler that ignores them hands back
        // the same values, and both arrays need at least one element.
        e._Operation = operation; e._RemotePath = remotePath; e._LocalPath = localPath; e._Skip = skip[0]; e._Cancel = cancel[0];
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnFileOperation, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnFileOperation(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FileOperation event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }

        // Example: with skip = {false} and cancel = {false}, a handler that sets only Cancel
        // leaves skip[0] false and cancel[0] true afterwards.
        skip[0] = e._Skip; cancel[0] = e._Cancel;
      }
    }

    #endregion

    #endregion

    #region OnFileOperationResult

    #region Supporting Handler

    public delegate void OnFileOperationResultHandler(object sender, FtpclientFileOperationResultEventArgs e);

    [Description("Reports the result of a file transfer operation.")]
    public event OnFileOperationResultHandler OnFileOperationResult;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFileOperationResult(int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel)
    {

      if (OnFileOperationResult != null)
      {

        FtpclientFileOperationResultEventArgs e = new FtpclientFileOperationResultEventArgs();

        e.Charset = obj.IP();
        // ErrorCode and Comment are passed to the handler to inspect; only Cancel returns to the
        // caller.
        e._Operation = operation; e._RemotePath = remotePath; e._LocalPath = localPath; e._ErrorCode = errorCode; e._Comment = comment; e._Cancel = cancel[0];
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnFileOperationResult, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnFileOperationResult(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FileOperationResult event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }

        // Written back after the try/catch, as in every Fire method that has an output array.
        cancel[0] = e._Cancel;
      }
    }

    #endregion

    #endregion

    #region OnListEntry

    #region Supporting Handler

    public delegate void OnListEntryHandler(object sender, FtpclientListEntryEventArgs e);

    [Description("Reports a single entry from the requested directory listing.")]
    public event OnListEntryHandler OnListEntry;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireListEntry(string filename)
    {

      // Nothing tells the code raising this event whether any handler listened. Without a
      // subscriber, no per-entry work is done.
      if (OnListEntry != null)
      {

        FtpclientListEntryEventArgs e = new FtpclientListEntryEventArgs();

        e.Charset = obj.IP();
        // Only the name is placed in the arguments.
        e._Filename = filename;
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnListEntry, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnListEntry(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ListEntry event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
      }
    }

    #endregion

    #endregion

    #region OnNotification

    #region Supporting Handler

    public delegate void OnNotificationHandler(object sender, FtpclientNotificationEventArgs e);

    /// <include file='DocumentationSummaries/Ftpclient_DocSummaries.xml' path='DocSummaries[@name="OnNotificationEventSummary"]/item' />
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {

      if (OnNotification != null)
      {

        FtpclientNotificationEventArgs e = new FtpclientNotificationEventArgs();

        e.Charset = obj.IP();
        // Both strings are passed on unchanged, with no parsing or checking.
        e._EventID = eventID; e._EventParam = eventParam;
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnNotification, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnNotification(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
      }
    }

    #endregion

    #endregion

    #region OnProgress

    #region Supporting Handler

    public delegate void OnProgressHandler(object sender, FtpclientProgressEventArgs e);

    [Description("Reports the data transfer progress.")]
    public event OnProgressHandler OnProgress;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(long total, long current, bool[] cancel)
    {

      if (OnProgress != null)
      {

        FtpclientProgressEventArgs e = new FtpclientProgressEventArgs();

        e.Charset = obj.IP();
        // Total and current are copied unchanged; nothing checks that current lies within total.
        // cancel needs at least one element.
        e._Total = total; e._Current = current; e._Cancel = cancel[0];
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnProgress, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnProgress(this, e);
          }
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
        // Example: cancel = {false}, and a handler sets Cancel at Current 500 of Total 1000, so
        // cancel[0] is true on return. What the caller does with it is outside this method.
        cancel[0] = e._Cancel;

      }
    }

    #endregion

    #endregion

    #region OnTextDataLine

    #region Supporting Handler

    public delegate void OnTextDataLineHandler(object sender, FtpclientTextDataLineEventArgs e);

    [Description("Reports next transferred data line.")]
    public event OnTextDataLineHandler OnTextDataLine;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTextDataLine(string textLine)
    {

      if (OnTextDataLine != null)
      {

        FtpclientTextDataLineEventArgs e = new FtpclientTextDataLineEventArgs();

        e.Charset = obj.IP();
        // Each transferred text line arrives as its own event; nothing is returned.
        e._TextLine = textLine;
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnTextDataLine, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnTextDataLine(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TextDataLine event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
      }
    }

    #endregion

    #endregion

    #region OnTLSCertNeeded

    #region Supporting Handler

    public delegate void OnTLSCertNeededHandler(object sender, FtpclientTLSCertNeededEventArgs e);

    /// <include file='DocumentationSummaries/Ftpclient_DocSummaries.xml' path='DocSummaries[@name="OnTLSCertNeededEventSummary"]/item' />
    [Description("Fires when a remote TLS party requests a client certificate.")]
    public event OnTLSCertNeededHandler OnTLSCertNeeded;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames)
    {

      if (OnTLSCertNeeded != null)
      {

        FtpclientTLSCertNeededEventArgs e = new FtpclientTLSCertNeededEventArgs();

        e.Charset = obj.IP();
        // Host and CA names are handed over as strings, and nothing is written back.
        e._Host = host; e._CANames = CANames;
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnTLSCertNeeded, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnTLSCertNeeded(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
      }
    }

    #endregion

    #endregion

    #region OnTLSCertValidate

    #region Supporting Handler

    public delegate void OnTLSCertValidateHandler(object sender, FtpclientTLSCertValidateEventArgs e);

    /// <include file='DocumentationSummaries/Ftpclient_DocSummaries.xml' path='DocSummaries[@name="OnTLSCertValidateEventSummary"]/item' />
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
    {

      if (OnTLSCertValidate != null)
      {

        FtpclientTLSCertValidateEventArgs e = new FtpclientTLSCertValidateEventArgs();

        e.Charset = obj.IP();
        // Seeded from accept[0], so a handler that does nothing leaves the caller's default in
        // place.
        e._ServerHost = serverHost; e._ServerIP = serverIP; e._Accept = accept[0];
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnTLSCertValidate, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnTLSCertValidate(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
        // Example: with accept = {false}, a handler that sets Accept = true makes accept[0] true.
        // If the handler throws first, accept[0] keeps its seeded value.
        accept[0] = e._Accept;
      }
    }

    #endregion

    #endregion

    #region OnTLSEstablished

    #region Supporting Handler

    public delegate void OnTLSEstablishedHandler(object sender, FtpclientTLSEstablishedEventArgs e);

    /// <include file='DocumentationSummaries/Ftpclient_DocSummaries.xml' path='DocSummaries[@name="OnTLSEstablishedEventSummary"]/item' />
    [Description("Fires when a TLS handshake with Host successfully completes.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
    {

      if (OnTLSEstablished != null)
      {

        FtpclientTLSEstablishedEventArgs e = new FtpclientTLSEstablishedEventArgs();

        e.Charset = obj.IP();
        // connectionId is stored by reference, so the handler sees the caller's array itself.
        // abort needs at least one element.
        e._Host = host; e._Version = version; e._Ciphersuite = ciphersuite; e._ConnectionId = connectionId; e._Abort = abort[0];
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnTLSEstablished, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnTLSEstablished(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
        // Copied back after the try/catch, so a handler's Abort choice survives even if the
        // handler later threw.
        abort[0] = e._Abort;
      }
    }

    #endregion

    #endregion

    #region OnTLSHandshake

    #region Supporting Handler

    public delegate void OnTLSHandshakeHandler(object sender, FtpclientTLSHandshakeEventArgs e);

    /// <include file='DocumentationSummaries/Ftpclient_DocSummaries.xml' path='DocSummaries[@name="OnTLSHandshakeEventSummary"]/item' />
    [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort)
    {

      if (OnTLSHandshake != null)
      {

        FtpclientTLSHandshakeEventArgs e = new FtpclientTLSHandshakeEventArgs();

        e.Charset = obj.IP();
        // Abort is seeded from abort[0] so an idle handler returns the caller's own value.
        e._Host = host; e._Abort = abort[0];
        try
        {
          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnTLSHandshake, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnTLSHandshake(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
        // The handler's Abort value goes back to abort[0] whether or not the handler threw.
        abort[0] = e._Abort;
      }
    }

    #endregion

    #endregion

    #region OnTLSPSK

    #region Supporting Handler

    public delegate void OnTLSPSKHandler(object sender, FtpclientTLSPSKEventArgs e);

    [Description("Notifies the application about the PSK key exchange.")]
    public event OnTLSPSKHandler OnTLSPSK;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(string host, string hint)
    {

      if (OnTLSPSK != null)
      {

        FtpclientTLSPSKEventArgs e = new FtpclientTLSPSKEventArgs();

        e.Charset = obj.IP();
        // Host and hint are passed on unchanged. This event has no output array, so nothing comes
        // back.
        e._Host = host; e._Hint = hint;
        try
        {
            if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnTLSPSK, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnTLSPSK(this, e);
          }				
				}
        catch (Exception ex)
        {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
			}
			
		}
		
		#endregion

		#endregion

		#region OnTLSShutdown

		#region Supporting Handler

    public delegate void OnTLSShutdownHandler(object sender, FtpclientTLSShutdownEventArgs e);

    [Description("Reports the graceful closure of a TLS connection.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {

      if (OnTLSShutdown != null) {

        FtpclientTLSShutdownEventArgs e = new FtpclientTLSShutdownEventArgs();
				
        e.Charset = obj.IP();
        // Only the host is reported. This is the event named in the DefaultEvent attribute on the
        // class.
        e._Host = host; 
				try {

          if (invoker != null && invoker.InvokeRequired)
          {
            lock (syncObj)
            {
              System.IAsyncResult r = invoker.BeginInvoke(OnTLSShutdown, new object[] { this, e });
              while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(r);
			      }
					}
					else {
            OnTLSShutdown(this, e);
          }				
				}
        catch (Exception ex) {
          sbx220w.zi eSBB = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
            FtpclientErrorEventArgs eError = new FtpclientErrorEventArgs();
            eError._ErrorCode = eSBB.p();
            eError._Description = eSBB.W();
            OnError(this, eError);
          }
          obj.f(eSBB);
        }
				
			}
			
		}
		
		#endregion

		#endregion

    #region Invoker.
		/// <summary>
		/// Null by default. In that case every Fire method calls its handlers on the thread that
		/// raised the event.
		/// </summary>
		private System.Windows.Forms.Control invoker;

		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			get { 
				return invoker;
			}
			// Nothing checks the control here. InvokeRequired is tested each time an event fires,
			// so setting or clearing this takes effect on the next event.
			set {
				invoker = value;
			}
		}
    #endregion

		#region SyncRoot

		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get { 
				// Both accessors forward to obj after casting it to sbx220w.zp. The attributes
				// hide the property from the designer and stop it from being serialised.
				return ((sbx220w.zp)this.obj).O(); 
			}
			set { 
				((sbx220w.zp)this.obj).a(value);
			}
		}

		#endregion


		#region ShouldSerialize Methods
		/// <summary>
		/// The designer finds these private methods by naming convention. Returning false keeps
		/// these object-valued properties out of generated designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeControlConnectionInfo(){
			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDataConnectionInfo(){
			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings(){
			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings(){
			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy(){
			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCurrentListEntry(){
			return false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto(){
			return false;
		}
		#endregion
		#region BlockedCertificates
		
/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="CertificateListPropertySummary"]/item[@name="DefaultProp"]' />
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("FTPClient")]
    [Description("The certificates that must be rejected as trust anchors.")]
    public CertificateList BlockedCertificates
    {
      get
      {
        try
        {
          // Every read builds a new CertificateList around obj's list, so two reads are not
          // reference-equal. The result is null when obj returns none.
          sbx220w.QnT o = ((sbx220w.QOT)obj).J();
          return o != null ? new CertificateList(o, false, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          // The certificate, CRL and OCSP list properties rethrow with this wrapper type; the
          // other properties and methods use a different exception type.
          throw new SecureBlackboxException(e);
        }
      }

      set
      {
        try
        {
          // Null is passed straight to obj. Any other value is unwrapped with GetUnderlyingObject
          // and cast; a failed cast throws InvalidCastException unwrapped, because only sbx220w.zi
          // is caught.
          obj.QG(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }
		#endregion

		#region ClientChain
		
/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="CertificateListPropertySummary"]/item[@name="ClientChainProp"]' />
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("FTPClient")]
    [Description("The TLS client certificate chain.")]
    public CertificateList ClientChain
    {
      get
      {
        try
        {
          // Read through obj's QOT view like the other certificate lists, but written through
          // obj's own Qf.
          sbx220w.QnT o = ((sbx220w.QOT)obj).p();
          return o != null ? new CertificateList(o, false, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }

      set
      {
        try
        {
          // Same null-or-unwrap rule as BlockedCertificates.
          obj.Qf(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }
		#endregion

		#region ControlConnectionInfo
		/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ConnectionInfoPropertySummary"]/item[@name="DefaultProp"]' />
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
    [Category("FTPClient")]
		[Description("Returns the details of the control connection setup.")]
    public ConnectionInfo ControlConnectionInfo
    {
      get
      {
        try
        {
          // Read-only. Each read builds a new ConnectionInfo around whatever obj currently
          // returns, or gives null.
          sbx220w.QQr r = obj.b();
          return r != null ? new ConnectionInfo(r) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }
    #endregion

    #region CurrentListEntry
    /// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="FTPListEntryPropertySummary"]/item[@name="DefaultProp"]' />
    		[Browsable(false)]
    		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    		[ReadOnly(true)]
        [Category("FTPClient")]
		[Description("Contains the details of the file entry reported by ListEntry .")]
    public FTPListEntry CurrentListEntry
    {
      get
      {
        try
        {
          // A wrapper is built on each read around obj's current entry; null when obj has none.
          sbx220w.xc r = obj.t();
          return r != null ? new FTPListEntry(r) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

		#endregion


    #region DataConnectionInfo
    /// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ConnectionInfoPropertySummary"]/item[@name="DataConnectionInfoProp"]' />
    		[Browsable(true)]
    		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    		[ReadOnly(true)]
        [Category("FTPClient")]
		[Description("Returns the details of the data connection setup.")]
    public ConnectionInfo DataConnectionInfo
    {
      get
      {
        try
        {
          // Same pattern as ControlConnectionInfo, but reading obj's second connection object
          // through E.
          sbx220w.QQr r = obj.E();
          return r != null ? new ConnectionInfo(r) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

		#endregion

    #region ExternalCrypto
    /// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ExternalCryptoPropertySummary"]/item[@name="DefaultProp"]' />
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    [Category("FTPClient")]
    [Description("Provides access to external signing and DC parameters.")]
    public ExternalCrypto ExternalCrypto
    {
      get
      {
        try
        {
          // Read-only wrapper. Settings changed through it act on obj's object, not on anything
          // stored in this class.
          sbx220w.QOQ r = obj.QQ();
          return r != null ? new ExternalCrypto(r) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


    #region KnownCertificates
    /// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="CertificateListPropertySummary"]/item[@name="KnownCertificatesProp"]' />
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("FTPClient")]
    [Description("Additional certificates for chain validation.")]
    public CertificateList KnownCertificates
    {
      get
      {
        try
        {
          // Read through the QOT view with the same wrapper rules as BlockedCertificates.
          sbx220w.QnT o = ((sbx220w.QOT)obj).K();
          return o != null ? new CertificateList(o, false, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }

      set
      {
        try
        {
          // Same null-or-unwrap rule; a list of a different underlying type fails the cast.
          obj.QO(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }
		#endregion

		#region KnownCRLs
		
/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="CRLListPropertySummary"]/item[@name="KnownCRLsProp"]' />
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("FTPClient")]
    [Description("Additional CRLs for chain validation.")]
    public CRLList KnownCRLs
    {
      get
      {
        try
        {
          // Unlike the certificate lists, this is read directly from obj without the QOT cast.
          sbx220w.Qnv o = obj.a();
          return o != null ? new CRLList(o, false, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }

      set
      {
        try
        {
          // The CRL list is unwrapped and cast to sbx220w.Qnv; null is passed through.
          obj.Qw(value != null ? (sbx220w.Qnv)value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }
		#endregion

		#region KnownOCSPs
		
/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="OCSPResponseListPropertySummary"]/item[@name="KnownOCSPsProp"]' />
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("FTPClient")]
    [Description("Additional OCSP responses for chain validation.")]
    public OCSPResponseList KnownOCSPs
    {
      get
      {
        try
        {
          // The OCSP list comes through the QOT view; a new wrapper is created on every read.
          sbx220w.QnH o = ((sbx220w.QOT)obj).H();
          return o != null ? new OCSPResponseList(o, false, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }

      set
      {
        try
        {
          // Same null-or-unwrap rule, casting to sbx220w.QnH.
          obj.Qr(value != null ? (sbx220w.QnH)value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }
		#endregion

		#region Proxy
		/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ProxySettingsPropertySummary"]/item[@name="DefaultProp"]' />
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
    [Category("FTPClient")]
		[Description("The proxy server settings.")]
    public ProxySettings Proxy
    {
      get
      {
        try
        {
          // Read-only property. Changes go through the returned wrapper, which is rebuilt on every
          // read.
          sbx220w.Dv r = ((sbx220w.QOT)obj).b();
          return r != null ? new ProxySettings(r) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }
		#endregion


		#region ServerChain
		/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="CertificateListPropertySummary"]/item[@name="ServerChainProp"]' />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("FTPClient")]
		[Description("The TLS server's certificate chain.")]
    public CertificateList ServerChain
    {
      get
      {
        try
        {
          // Has no setter, and unlike the other lists it passes true as the wrapper's second
          // constructor argument.
          sbx220w.QnT o = ((sbx220w.QOT)obj).E();
          return o != null ? new CertificateList(o, true, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }
		#endregion

    #region SocketSettings
    /// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="SocketSettingsPropertySummary"]/item[@name="DefaultProp"]' />
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Category("FTPClient")]
    [Description("Manages network connection settings.")]
    public SocketSettings SocketSettings
    {
      get
      {
        try
        {
          // Read-only; a new SocketSettings wrapper is built on every read, or null is returned.
          sbx220w.Db r = obj.i();
          return r != null ? new SocketSettings(r) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }
		#endregion


		#region TLSSettings
		/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="TLSSettingsPropertySummary"]/item[@name="DefaultProp"]' />
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
    [Category("FTPClient")]
		[Description("Manages TLS layer settings.")]
    public TLSSettings TLSSettings
    {
      get
      {
        try
        {
          // Read-only; a new TLSSettings wrapper is built on every read, or null is returned.
          sbx220w.zQ r = obj.x();
          return r != null ? new TLSSettings(r) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }
		#endregion


		#region TrustedCertificates
		
/// <include file='PropTypeDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="CertificateListPropertySummary"]/item[@name="TrustedCertificatesProp"]' />
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("FTPClient")]
    [Description("A list of trusted certificates for chain validation.")]
    public CertificateList TrustedCertificates
    {
      get
      {
        try
        {
          // Read through the QOT view with the same new-wrapper-per-read rule as the other lists.
          sbx220w.QnT o = ((sbx220w.QOT)obj).U();
          return o != null ? new CertificateList(o, false, 0) : null;
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }

      set
      {
        try
        {
          // Same null-or-unwrap rule as the other list setters.
          obj.Qn(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxException(e);
        }
      }
    }
		#endregion


    #region AccountInfo
    /// <summary>
    ///   Parameters for the ACCT command.
    /// </summary>
    [Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("Parameters for the ACCT command.")]
    public string AccountInfo
    {
      get
      {
        try
        {
          // The value lives on obj; the constructor starts it at "", matching DefaultValue.
          return obj.V();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          // Passed on as given, including null; this wrapper does no checking.
          obj.NO((value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


    #region AdjustPasvAddress
    /// <summary>
    ///   Enables or disables automatic adjustment of passive-mode addresses.
    /// </summary>
    [Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("Enables or disables automatic adjustment of passive-mode addresses.")]
    public bool AdjustPasvAddress
    {
      get
      {
        try
        {
          // Read from obj's R and written through Q; the constructor starts it true.
          return obj.R();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          obj.Q((value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


		#region Connected
		/// <summary>
		///   Indicates whether the component is connected to the server.
		/// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("FTPClient")]
    [ReadOnly(true)]
    [Description("Indicates whether the component is connected to the server.")]
    [DefaultValue(false)]
    public bool Connected
    {
      get
      {
        try
        {
          // Read-only and never cached here, so each read asks obj afresh.
          return obj.Z();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


    #region ControlChannelLog
    /// <summary>
    ///   Contains the control channel log of the FTP session.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("FTPClient")]
    [ReadOnly(true)]
    [Description("Contains the control channel log of the FTP session.")]
    [DefaultValue("")]
    public string ControlChannelLog
    {
      get
      {
        try
        {
          // Fetched from obj on each read. The attributes keep this read-only value out of
          // designer code.
          return obj.g();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }
    #endregion


    #region EncryptDataChannel
    /// <summary>
    ///   Enables or disables data channel encryption.
    /// </summary>
    [Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("Enables or disables data channel encryption.")]
    public bool EncryptDataChannel
    {
      get
      {
        try
        {
          // The getter reads S and the setter writes l; the constructor starts it true.
          return obj.S();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          obj.l((value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }
		#endregion


		#region FIPSMode
		/// <summary>
		///   Reserved.
		/// </summary>
    [Category("FTPClient")]
		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Reserved.")]
		public bool FIPSMode {
			get {
				try {
					// The getter casts obj's result to bool and the setter forwards through d; the
					// constructor starts it false.
					return (bool)(obj.d());
				}	catch (sbx220w.zi e) {
					throw new SecureBlackboxFtpclientException(e);
				}
			}
			set {
				try {
					obj.d((value));
				}	catch (sbx220w.zi e) {
					throw new SecureBlackboxFtpclientException(e);
				}
			}
		}
    #endregion


    #region ModeZ
    /// <summary>
    ///   Switches on data compression.
    /// </summary>
    [Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("Switches on data compression.")]
    public bool ModeZ
    {
      get
      {
        try
        {
          // The getter reads J while the setter writes NN; the constructor starts it true.
          return obj.J();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          obj.NN((value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


    #region PassiveMode
    /// <summary>
    ///   Enables or disables passive transfer mode.
    /// </summary>
    [Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("Enables or disables passive transfer mode.")]
    public bool PassiveMode
    {
      get
      {
        try
        {
          // The getter reads K and the setter writes Y; the constructor starts it true.
          return obj.K();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          obj.Y((value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


    #region Password
    /// <summary>
    ///   The connecting user's authentication password.
    /// </summary>
    [Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("The connecting user's authentication password.")]
    public string Password
    {
      get
      {
        try
        {
          // Held on obj, not in this class, so the getter returns whatever obj currently holds.
          return obj.U();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          obj.x((value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


    #region RestartAt
    /// <summary>
    ///   The offset to restart the file transfer from.
    /// </summary>
    [Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue((long)(-1))]
    [Description("The offset to restart the file transfer from.")]
    public long RestartAt
    {
      get
      {
        try
        {
          // No range check here. The constructor and DefaultValue both use -1.
          return obj.p();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          obj.Z((value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


    #region TransferType
    /// <summary>
    ///   Sets the file transfer mode.
    /// </summary>
		[Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue(FtpclientTransferTypes.cttBinary)]
    [Description("Sets the file transfer mode.")]
    public FtpclientTransferTypes TransferType
    {
      get
      {
        try
        {
          // Cast from int with no range check, so an int that matches no enum member comes back as
          // an unnamed enum value.
          return (FtpclientTransferTypes)(obj.n());
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          // The enum is cast back to int, the same form the constructor uses.
          obj.V((int)(value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }

    #endregion


    #region Username
    /// <summary>
    ///   The connecting user's username (login name).
    /// </summary>
    [Category("FTPClient")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("The connecting user's username (login name).")]
    public string Username
    {
      get
      {
        try
        {
          // Stored on obj; the setter passes null through unchanged.
          return obj.Q();
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

      set
      {
        try
        {
          obj.W((value));
        }
        catch (sbx220w.zi e)
        {
          throw new SecureBlackboxFtpclientException(e);
        }
      }
    }
		#endregion


		#region Public Methods

    
    
#region Abort Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AbortMethodSummary"]/item'/>
public void Abort() {
  // Every public method starts with this guard. If no check has passed yet, f.L runs with the
  // stored rtk and rtk_pass is set only afterwards, so if f.L throws, the next call tries again.
  // Exceptions from f.L are not wrapped.
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Forwarded to obj. Only sbx220w.zi exceptions are turned into the component's exception type;
    // anything else propagates as is.
    obj.CX();
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region Acct Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AcctMethodSummary"]/item'/>

/// <param name="acctInfo"></param>
public void Acct(string acctInfo) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // acctInfo goes to obj unchanged. This method neither reads nor updates the AccountInfo
    // property.
    obj.Nc(acctInfo);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region AppendBytes Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendBytesMethodSummary"]/item'/>

/// <param name="bytes">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendBytesMethodSummarytrid_ftpclient_lds81"]/item'/>
/// </param>
/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendBytesMethodSummarytrid_ftpclient_lds82"]/item'/>
/// </param>
public void AppendBytes(byte[] bytes, string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The byte array reference is passed on as is, followed by the remote name.
    obj.O(bytes, remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region AppendFile Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendFileMethodSummary"]/item'/>

/// <param name="localFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendFileMethodSummarytrid_ftpclient_lds83"]/item'/>
/// </param>
/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendFileMethodSummarytrid_ftpclient_lds82"]/item'/>
/// </param>
public void AppendFile(string localFile, string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Takes the local path first, then the remote name.
    obj.p(localFile, remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region AppendStream Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendStreamMethodSummary"]/item'/>

/// <param name="localStream">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendStreamMethodSummarytrid_ftpclient_lds84"]/item'/>
/// </param>
/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="AppendStreamMethodSummarytrid_ftpclient_lds82"]/item'/>
/// </param>
public void AppendStream(System.IO.Stream localStream, string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // This wrapper does not open, rewind or close the stream; it hands the caller's stream to obj
    // as is.
    obj.E(localStream, remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region ChangeDir Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ChangeDirMethodSummary"]/item'/>

/// <param name="remoteDir">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ChangeDirMethodSummarytrid_ftpclient_lds2"]/item'/>
/// </param>
public void ChangeDir(string remoteDir) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The directory string is passed as given; no path normalisation happens here.
    obj.Ne(remoteDir);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region ClearCommandChannel Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ClearCommandChannelMethodSummary"]/item'/>

/// <param name="gracefulSSLClosure">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ClearCommandChannelMethodSummarytrid_ftpclient_lds63"]/item'/>
/// </param>
public void ClearCommandChannel(bool gracefulSSLClosure) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The flag is forwarded unchanged to obj.
    obj.Nk(gracefulSSLClosure);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region Config Method

    
/// <summary>
/// Sets a configuration setting, or queries the current value.
/// </summary>
/// <param name="configurationString">
///   The configuration string being set or queried.
/// </param>
    public string Config(string configurationString) {
// Same once-per-instance guard as the other methods, written with a local copy of the flag.
bool ctrl = rtk_pass;
      if (!ctrl)
      {
        sbx220w.f.L(701, typeof(Ftpclient), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered here without consulting obj. The comparison is exact and
      // case-sensitive, so "nodeid" goes to obj instead.
      if (configurationString == "NodeID")
      {
        // This call is outside the try block, so an exception from it reaches the caller
        // unwrapped.
        return sbx220w.r.A();
      }
      else
      {
        try {
          // Every other key goes to obj through its zp view, with zi exceptions rewrapped.
          return ((sbx220w.zp)obj).S(configurationString);
        }
        catch (sbx220w.zi e) {
          throw new SecureBlackboxFtpclientException(e);
        }
      }

    }
    
    
#endregion



#region Connect Method

    
/// <summary>
///   Opens a connection to the remote FTP server.
/// </summary>

/// <param name="address">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ConnectMethodSummarytrid_ftpclient_lds49"]/item'/>
/// </param>
/// <param name="port">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ConnectMethodSummarytrid_ftpclient_lds50"]/item'/>
/// </param>
public void Connect(string address, int port) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Address and port are passed without validation; range checks, if any, are obj's.
    obj.K(address, port);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region DeleteDir Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DeleteDirMethodSummary"]/item'/>

/// <param name="remoteDir">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DeleteDirMethodSummarytrid_ftpclient_lds2"]/item'/>
/// </param>
public void DeleteDir(string remoteDir) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The directory name is forwarded unchanged; failures arrive as the wrapped exception.
    obj.NA(remoteDir);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region DeleteFile Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DeleteFileMethodSummary"]/item'/>

/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DeleteFileMethodSummarytrid_ftpclient_lds82"]/item'/>
/// </param>
public void DeleteFile(string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The remote name is forwarded unchanged.
    obj.NT(remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region DirExists Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DirExistsMethodSummary"]/item'/>

/// <param name="remoteDir">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DirExistsMethodSummarytrid_ftpclient_lds88"]/item'/>
/// </param>
public bool DirExists(string remoteDir) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Returns obj's answer unchanged. A zi exception from obj becomes a thrown exception, not a
    // false result.
    return obj.NM(remoteDir);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region Disconnect Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DisconnectMethodSummary"]/item'/>
public void Disconnect() {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Forwarded with no local state change; rtk and lob are kept.
    obj.CU();
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region DoAction Method

    
/// <summary>
///   Executes advanced configuration commands.
/// </summary>

/// <param name="actionID">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DoActionMethodSummarytrid_ftpclient_lds64"]/item'/>
/// </param>
/// <param name="actionParams">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DoActionMethodSummarytrid_ftpclient_lds65"]/item'/>
/// </param>
    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass)
      {
        sbx220w.f.L(701, typeof(Ftpclient), rtk);
        rtk_pass = true;
      }
      try {
        // Both strings go to obj unchanged and its result is returned as is. Unlike Config, no
        // action is handled locally.
        return obj.kA(actionID, actionParams);
      }
      catch (sbx220w.zi e) {
        throw new SecureBlackboxFtpclientException(e);
      }
    }
    
    
#endregion



#region DownloadBytes Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadBytesMethodSummary"]/item'/>

/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadBytesMethodSummarytrid_ftpclient_lds93"]/item'/>
/// </param>
public byte[] DownloadBytes(string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Returns the array obj produces, unchanged.
    return obj.NF(remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region DownloadFile Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadFileMethodSummary"]/item'/>

/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadFileMethodSummarytrid_ftpclient_lds94"]/item'/>
/// </param>
/// <param name="localFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadFileMethodSummarytrid_ftpclient_lds83"]/item'/>
/// </param>
public void DownloadFile(string remoteFile, string localFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Takes the remote name first and the local path second, the reverse of UploadFile.
    obj.f(remoteFile, localFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region DownloadFiles Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadFilesMethodSummary"]/item'/>

/// <param name="remotePath">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadFilesMethodSummarytrid_ftpclient_lds95"]/item'/>
/// </param>
/// <param name="localDir">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadFilesMethodSummarytrid_ftpclient_lds96"]/item'/>
/// </param>
public void DownloadFiles(string remotePath, string localDir) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Takes the remote path and the local directory, in that order.
    obj.VB(remotePath, localDir);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region DownloadStream Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadStreamMethodSummary"]/item'/>

/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadStreamMethodSummarytrid_ftpclient_lds1"]/item'/>
/// </param>
/// <param name="localStream">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="DownloadStreamMethodSummarytrid_ftpclient_lds84"]/item'/>
/// </param>
public void DownloadStream(string remoteFile, System.IO.Stream localStream) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Takes the remote name first, then the caller's stream, which this wrapper neither rewinds
    // nor closes.
    obj.Z(remoteFile, localStream);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region FileExists Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="FileExistsMethodSummary"]/item'/>

/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="FileExistsMethodSummarytrid_ftpclient_lds98"]/item'/>
/// </param>
public bool FileExists(string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Returns obj's result unchanged; errors are thrown rather than reported as false.
    return obj.NW(remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region GetCurrentDir Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="GetCurrentDirMethodSummary"]/item'/>
public string GetCurrentDir() {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Returns obj's string unchanged; nothing is cached here.
    return obj.CL();
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region GetFileSize Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="GetFileSizeMethodSummary"]/item'/>

/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="GetFileSizeMethodSummarytrid_ftpclient_lds98"]/item'/>
/// </param>
public long GetFileSize(string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Returned as a long, so sizes beyond the int range pass through.
    return obj.Nx(remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region ListDir Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ListDirMethodSummary"]/item'/>

/// <param name="includeFiles">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ListDirMethodSummarytrid_ftpclient_lds14"]/item'/>
/// </param>
/// <param name="includeDirectories">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="ListDirMethodSummarytrid_ftpclient_lds15"]/item'/>
/// </param>
public string ListDir(bool includeFiles, bool includeDirectories) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Both flags go to obj, and its string result is returned unchanged.
    return obj.VV(includeFiles, includeDirectories);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region MakeDir Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="MakeDirMethodSummary"]/item'/>

/// <param name="remoteDir">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="MakeDirMethodSummarytrid_ftpclient_lds2"]/item'/>
/// </param>
public void MakeDir(string remoteDir) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The directory name is forwarded unchanged.
    obj.NP(remoteDir);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region Noop Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="NoopMethodSummary"]/item'/>
public void Noop() {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Forwarded with no arguments or result.
    obj.CK();
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region Rename Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="RenameMethodSummary"]/item'/>

/// <param name="sourceFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="RenameMethodSummarytrid_ftpclient_lds79"]/item'/>
/// </param>
/// <param name="destFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="RenameMethodSummarytrid_ftpclient_lds80"]/item'/>
/// </param>
public void Rename(string sourceFile, string destFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Source first, destination second, both forwarded unchanged.
    obj.VR(sourceFile, destFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region SendCommand Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="SendCommandMethodSummary"]/item'/>

/// <param name="command">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="SendCommandMethodSummarytrid_ftpclient_lds26"]/item'/>
/// </param>
public int SendCommand(string command) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The command text goes to obj as is, and its int result is returned unchanged.
    return obj.Nj(command);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region UploadBytes Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadBytesMethodSummary"]/item'/>

/// <param name="bytes">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadBytesMethodSummarytrid_ftpclient_lds97"]/item'/>
/// </param>
/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadBytesMethodSummarytrid_ftpclient_lds82"]/item'/>
/// </param>
public void UploadBytes(byte[] bytes, string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The byte array comes first and the remote name second, the same order as AppendBytes.
    obj.H(bytes, remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region UploadFile Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadFileMethodSummary"]/item'/>

/// <param name="localFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadFileMethodSummarytrid_ftpclient_lds83"]/item'/>
/// </param>
/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadFileMethodSummarytrid_ftpclient_lds82"]/item'/>
/// </param>
public void UploadFile(string localFile, string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Local path first, remote name second.
    obj.S(localFile, remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region UploadFiles Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadFilesMethodSummary"]/item'/>

/// <param name="localPath">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadFilesMethodSummarytrid_ftpclient_lds99"]/item'/>
/// </param>
/// <param name="remoteDir">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadFilesMethodSummarytrid_ftpclient_lds2"]/item'/>
/// </param>
public void UploadFiles(string localPath, string remoteDir) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // Local path first, remote directory second, the reverse of DownloadFiles.
    obj.l(localPath, remoteDir);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



#region UploadStream Method

    
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadStreamMethodSummary"]/item'/>

/// <param name="localStream">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadStreamMethodSummarytrid_ftpclient_lds100"]/item'/>
/// </param>
/// <param name="remoteFile">
/// <include file='MethodDocSummaries/DocSummaries_Ftpclient.xml' path='DocSummaries[@name="UploadStreamMethodSummarytrid_ftpclient_lds82"]/item'/>
/// </param>
public void UploadStream(System.IO.Stream localStream, string remoteFile) {
  if(!rtk_pass){
    sbx220w.f.L(701, typeof(Ftpclient), rtk);
    rtk_pass = true;
  }

  try {
    // The stream comes first and the remote name second, the reverse of DownloadStream; the stream
    // is handed over untouched.
    obj.g(localStream, remoteFile);
  }
  catch (sbx220w.zi e) {
    throw new SecureBlackboxFtpclientException(e);
  }
}
#endregion



		#endregion


  
  
}
}
