/*
 * Exposes a verifier component whose properties, methods and events all forward to one private
 * engine object, obj, which the constructor creates together with the lock object syncObj that
 * both share. Callers set the inputs (InputFile, InputBytes or InputStream, the certificate, CRL
 * and OCSP lists, and the proxy, socket and TLS settings), call Verify, and then read results such
 * as Signed, AllSignaturesValid, Signatures and the chain validation outcome. The public Fire
 * methods, hidden from code editors, are the entry points that raise events. Each one builds an
 * event-argument object, runs the user's handler either directly or on the InvokeThrough control's
 * thread, and copies any values the handler may change back into single-element arrays. The
 * constructor performs a license check. Config, DoAction and Verify repeat a one-time check when
 * the constructor has not already marked it passed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using sbx220w;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Component whose members forward to the private engine object obj. DefaultEvent names the event a
/// designer wires by default, and LicenseProvider names the provider type that
/// LicenseManager.Validate consults in the constructor.
/// </summary>
[DefaultEvent("OnTLSShutdown")]
[LicenseProvider(typeof(AuthenticodeverifierExtraValues))]
public class Authenticodeverifier : System.ComponentModel.Component, IDisposable, sbx220w.QQp, sbx220w.za
{
  #region Event Declarations

  /// <summary>
  /// Allows to work with underlying SBB component.
  /// </summary>
  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;

  /// <summary>
  /// Raised only by FireSupercoreIntercept. The args carry an operation id, an id string and an
  /// object passed through unchanged from the caller.
  /// </summary>
  public delegate void OnSupercoreInterceptHandler(object sender, AuthenticodeverifierSupercoreInterceptEventArgs e);

  /// <summary>
  /// Fires when there is a need to download a chain element from an online source.
  /// </summary>
  [Description("Fires when there is a need to download a chain element from an online source.")]
  public event OnChainElementDownloadHandler OnChainElementDownload;

  /// <summary>
  /// Handlers may change the Action value in the args. FireChainElementDownload writes it back into
  /// element 0 of the caller's array once the handler has run or failed.
  /// </summary>
  public delegate void OnChainElementDownloadHandler(object sender, AuthenticodeverifierChainElementDownloadEventArgs e);

  /// <summary>
  /// Fires when an element required to validate the chain was not located.
  /// </summary>
  [Description("Fires when an element required to validate the chain was not located.")]
  public event OnChainElementNeededHandler OnChainElementNeeded;

  /// <summary>
  /// Raised by FireChainElementNeeded with the element kind and two RDN strings. No value from the
  /// args is copied back to the caller afterwards.
  /// </summary>
  public delegate void OnChainElementNeededHandler(object sender, AuthenticodeverifierChainElementNeededEventArgs e);

  /// <summary>
  /// Reports the completion of a certificate chain validation.
  /// </summary>
  [Description("Reports the completion of a certificate chain validation.")]
  public event OnChainValidatedHandler OnChainValidated;

  /// <summary>
  /// Raised by FireChainValidated with an RDN and two integers. The handler's changes to the args
  /// are not read back.
  /// </summary>
  public delegate void OnChainValidatedHandler(object sender, AuthenticodeverifierChainValidatedEventArgs e);

  /// <summary>
  /// This event is fired multiple times during chain validation to report various stages of the validation procedure.
  /// </summary>
  [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
  public event OnChainValidationProgressHandler OnChainValidationProgress;

  /// <summary>
  /// Handlers may change Action. FireChainValidationProgress copies it back into element 0 of the
  /// caller's array.
  /// </summary>
  public delegate void OnChainValidationProgressHandler(object sender, AuthenticodeverifierChainValidationProgressEventArgs e);

  /// <summary>
  /// Information about errors during ASiC signature verification.
  /// </summary>
  [Description("Information about errors during ASiC signature verification.")]
  public event OnErrorHandler OnError;

  /// <summary>
  /// Besides FireError, every other Fire method raises this event when its own handler throws,
  /// using a zi created with code -1. A handler that throws here is not reported through this event
  /// again.
  /// </summary>
  public delegate void OnErrorHandler(object sender, AuthenticodeverifierErrorEventArgs e);

  /// <summary>
  /// This event notifies the application about an underlying control flow event.
  /// </summary>
  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;

  /// <summary>
  /// Raised by FireNotification with an event id and a parameter string, both passed one way.
  /// </summary>
  public delegate void OnNotificationHandler(object sender, AuthenticodeverifierNotificationEventArgs e);

  /// <summary>
  /// Signifies the start of signature validation.
  /// </summary>
  [Description("Signifies the start of signature validation.")]
  public event OnSignatureFoundHandler OnSignatureFound;

  /// <summary>
  /// Handlers may change ValidateSignature and ValidateChain. FireSignatureFound copies both back
  /// into the caller's one-element arrays.
  /// </summary>
  public delegate void OnSignatureFoundHandler(object sender, AuthenticodeverifierSignatureFoundEventArgs e);

  /// <summary>
  /// Marks the completion of the signature validation routine.
  /// </summary>
  [Description("Marks the completion of the signature validation routine.")]
  public event OnSignatureValidatedHandler OnSignatureValidated;

  /// <summary>
  /// Raised by FireSignatureValidated with the signer identifiers and an integer result, passed one
  /// way.
  /// </summary>
  public delegate void OnSignatureValidatedHandler(object sender, AuthenticodeverifierSignatureValidatedEventArgs e);

  /// <summary>
  /// Signifies the start of a timestamp validation routine.
  /// </summary>
  [Description("Signifies the start of a timestamp validation routine.")]
  public event OnTimestampFoundHandler OnTimestampFound;

  /// <summary>
  /// Handlers may change ValidateTimestamp and ValidateChain. FireTimestampFound copies both back
  /// to the caller.
  /// </summary>
  public delegate void OnTimestampFoundHandler(object sender, AuthenticodeverifierTimestampFoundEventArgs e);

  /// <summary>
  /// Reports the completion of the timestamp validation routine.
  /// </summary>
  [Description("Reports the completion of the timestamp validation routine.")]
  public event OnTimestampValidatedHandler OnTimestampValidated;

  /// <summary>
  /// Raised by FireTimestampValidated. The time arrives as a string, alongside three integer
  /// results.
  /// </summary>
  public delegate void OnTimestampValidatedHandler(object sender, AuthenticodeverifierTimestampValidatedEventArgs e);

  /// <summary>
  /// Fires when a remote TLS party requests a client certificate.
  /// </summary>
  [Description("Fires when a remote TLS party requests a client certificate.")]
  public event OnTLSCertNeededHandler OnTLSCertNeeded;

  /// <summary>
  /// Raised by FireTLSCertNeeded with the host and a CA names string. Nothing is copied back from
  /// the args.
  /// </summary>
  public delegate void OnTLSCertNeededHandler(object sender, AuthenticodeverifierTLSCertNeededEventArgs e);

  /// <summary>
  /// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
  /// </summary>
  [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
  public event OnTLSCertValidateHandler OnTLSCertValidate;

  /// <summary>
  /// Handlers may change Accept. FireTLSCertValidate writes it back into the caller's array.
  /// </summary>
  public delegate void OnTLSCertValidateHandler(object sender, AuthenticodeverifierTLSCertValidateEventArgs e);

  /// <summary>
  /// Fires when a TLS handshake with Host successfully completes.
  /// </summary>
  [Description("Fires when a TLS handshake with Host successfully completes.")]
  public event OnTLSEstablishedHandler OnTLSEstablished;

  /// <summary>
  /// Handlers may set Abort. FireTLSEstablished copies it back to the caller.
  /// </summary>
  public delegate void OnTLSEstablishedHandler(object sender, AuthenticodeverifierTLSEstablishedEventArgs e);

  /// <summary>
  /// Fires when a new TLS handshake is initiated, before the handshake commences.
  /// </summary>
  [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
  public event OnTLSHandshakeHandler OnTLSHandshake;

  /// <summary>
  /// Handlers may set Abort. FireTLSHandshake copies it back to the caller.
  /// </summary>
  public delegate void OnTLSHandshakeHandler(object sender, AuthenticodeverifierTLSHandshakeEventArgs e);

  /// <summary>
  /// Reports the graceful closure of a TLS connection.
  /// </summary>
  [Description("Reports the graceful closure of a TLS connection.")]
  public event OnTLSShutdownHandler OnTLSShutdown;

  /// <summary>
  /// Raised by FireTLSShutdown with the host name only.
  /// </summary>
  public delegate void OnTLSShutdownHandler(object sender, AuthenticodeverifierTLSShutdownEventArgs e);

  #endregion


  #region Component Implementation

  /// <summary>
  /// Engine object that every property and method forwards to. It is created once in the
  /// constructor and disposed, but not cleared, by MyDispose.
  /// </summary>
  private QQs obj = null;
  /// <summary>
  /// Lock object passed to obj's constructor. Each Fire method holds it while waiting for a handler
  /// marshalled to another thread. SyncRoot goes through obj and does not read this field directly.
  /// </summary>
  private object syncObj = null;
  /// <summary>
  /// Runtime license string. It comes from the constructor argument or the RuntimeLicense setter,
  /// or is filled lazily by the RuntimeLicense getter. Null means none is held.
  /// </summary>
  private string rtk = null;
  /// <summary>
  /// License returned by LicenseManager.Validate in the constructor's last branch. MyDispose
  /// disposes and clears it.
  /// </summary>
  private System.ComponentModel.License lob = null;
  /// <summary>
  /// Control set through InvokeThrough. When it is non-null and reports InvokeRequired, the Fire
  /// methods marshal handlers onto its thread.
  /// </summary>
  private Control invoker;

  /// <summary>
  /// Key passed to LicenseManager.LockContext and UnlockContext. The unlock must use the same
  /// object as the lock, so one static readonly instance serves every component.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

  /// <summary>
  /// Checked first by GetHttpContext. When it is null, the result of GetHttpContextBase is used
  /// instead.
  /// </summary>
  private static object httpCtx = null;
  /// <summary>
  /// Fallback lookup for GetHttpContext. It returns null.
  /// </summary>
  private static object GetHttpContextBase()
  {
    return null;
  }
  /// <summary>
  /// The result decides whether the constructor takes the license-context swap branch. Any
  /// exception during the lookup yields null, so that branch is skipped rather than failing
  /// construction.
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
  /// The Authenticodeverifier component.
  /// </summary>
  public Authenticodeverifier() : this(null, null) { }

  /// <summary>
  /// The Authenticodeverifier component.
  /// </summary>
  public Authenticodeverifier(string rtk) : this(null, rtk) { }

  /// <summary>
  /// The Authenticodeverifier component.
  /// </summary>
  public Authenticodeverifier(IContainer container) : this(container, null) { }

  /// <summary>
  /// Marks that a license path has already run. When the constructor leaves it false, the first
  /// call to Config, DoAction or Verify calls f.L and sets it, so those methods make that call at
  /// most once per instance.
  /// </summary>
  private bool rtk_pass = false;
  /// <summary>
  /// The Authenticodeverifier component.
  /// </summary>
  public Authenticodeverifier(IContainer container, string rtk)
  {
    // Adding the component to a container lets that container dispose it along with its other
    // components.
    if (container != null)
      container.Add(this);

    c.L();

    // Creates the engine with this instance and the shared lock, then applies starting values
    // through the same obj calls the property setters use. The calls match, in order, FIPSMode,
    // IgnoreChainValidationErrors, InputFile, OfflineMode, Profile, RevocationCheck and
    // ValidationMoment. The false and empty-string values match those properties' DefaultValue
    // attributes. A zi thrown anywhere in the block is swallowed, so calls after the failing one
    // are skipped, and obj stays null if its own construction failed.
    try
    {
      syncObj = new object();
      obj = new QQs(this, syncObj);
obj.d(false);
obj.i(false);
obj.f("");
obj.b(false);
obj.Qy("");
obj.E(1);
obj.p("");
    }
    catch (zi) { }

    // License paths are tried in order. If Qyy.H() is true, the check passes at once. If an
    // explicit string was given, it is stored, handed to f.L and c.A, and the check passes. In a
    // runtime-mode context where GetHttpContext is non-null, validation runs under a temporary
    // license context. Otherwise LicenseManager.Validate runs normally. In the last two branches
    // rtk_pass stays false, so the first Config, DoAction or Verify call still runs f.L.
    if (Qyy.H())
    {
      rtk_pass = true;
    }
    else if (rtk != null)
    {
      // Storing the value lets the RuntimeLicense getter return it without its own lookup.
      this.rtk = rtk;
      f.L(217, typeof(Authenticodeverifier), rtk);
      rtk_pass = true;
      c.A(rtk);
    }
    else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
    {
      // lockTaken records whether Monitor.Enter actually acquired the lock, so the outer finally
      // exits only a monitor this thread holds.
      bool lockTaken = false;
      try
      {
        // Locking on the LicenseManager type object serialises this swap of the process-wide
        // CurrentContext with any other code that locks the same object.
        Monitor.Enter(typeof(LicenseManager), ref lockTaken);
        // The previous context is saved so the finally block can restore the context that every
        // caller in the process shares.
        LicenseContext tempContext = LicenseManager.CurrentContext;
        try
        {
          // A new O instance becomes the context for this single Validate call. LockContext then
          // stops other code from replacing it until the matching UnlockContext.
          LicenseManager.CurrentContext = new O();
          LicenseManager.LockContext(licenseManagerLock);
          // The returned license is discarded and any exception is swallowed. This branch
          // therefore never blocks construction and leaves lob null.
          LicenseManager.Validate(typeof(Authenticodeverifier), this);
        }
        catch (System.Exception) { }
        finally
        {
          // Unlocking must come before restoring, because LicenseManager refuses to change
          // CurrentContext while it is locked. The reverse order would throw and leave the
          // temporary context installed.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = tempContext;
        }
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(typeof(LicenseManager));
      }
    }
    else
      lob = LicenseManager.Validate(typeof(Authenticodeverifier), this);
  }

  /// <summary>
  /// Releases the license once: lob is nulled after disposal, so a second call skips it. obj is
  /// disposed whenever it is non-null but is not cleared, so repeated calls reach obj.Dispose
  /// again.
  /// </summary>
  private void MyDispose()
  {
    if (lob != null)
    {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// Runtime license key (derived automatically from the development license).
  /// </summary>
  [Browsable(false)]
  [Category("AuthenticodeVerifier")]
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense
  {
    get
    {
      // A held non-empty value wins. Otherwise the f.S lookup runs on each read until one returns
      // a non-empty string. The code it fills in is not inspected, and an exception leaves rtk as
      // it was.
      if (rtk != null && rtk.Length > 0)
        return rtk;
      try
      {
        int code = 0;
        rtk = f.S(217, typeof(Authenticodeverifier), ref code);
      }
      catch (Exception) { }
      // A value found by the lookup is also passed to c.A, the same call the setter makes.
      if (!string.IsNullOrEmpty(rtk))
      {
        c.A(rtk);
      }
      // Never returns null: a missing value reads as an empty string.
      return rtk == null ? "" : rtk;
    }
    set
    {
      // The single-dash value clears the held string and passes an empty string to c.A. The next
      // read then repeats the f.S lookup.
      if (value == "-")
      {
        rtk = null;
        c.A("");
        return;
      }
      // Null and empty assignments are ignored and keep any earlier value, so clearing requires
      // the dash value.
      if (value != null && value.Length > 0)
      {
        rtk = value;
        c.A(rtk);
      }
    }
  }

  /// <summary>
  /// Runs MyDispose whatever the disposing flag. The base call sits in finally, so base cleanup
  /// still happens if MyDispose throws.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    try
    {
      MyDispose();
    }
    finally
    {
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Information about the component. Click to visit the product web page.
  /// </summary>
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
  [Editor(typeof(AboutAuthenticodeverifierTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [ParenthesizePropertyName(true)]
  public string About
  {
    // Reads always return the same constant string, and the setter discards every assignment.
    get { return "SecureBlackbox 2022 [Build 8874]"; }
    set { }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj)
  {
    // Does nothing when no handler is attached. Otherwise it builds fresh args, takes Charset from
    // obj.IP(), and calls the handler. The call is direct on the current thread, or goes through
    // BeginInvoke when InvokeThrough is set and its control reports InvokeRequired.
    if (OnSupercoreIntercept != null)
    {
      AuthenticodeverifierSupercoreInterceptEventArgs e = new AuthenticodeverifierSupercoreInterceptEventArgs();
      e.Charset = obj.IP();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          // The marshalled call is awaited while holding syncObj, the same object obj received.
          // The loop calls zz.H(syncObj, 10) on each pass until IsCompleted is true, and only then
          // calls EndInvoke.
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnSupercoreIntercept(this, e);
      }
      catch (Exception ex)
      {
        // A handler exception is wrapped in a zi with code -1 and the handler's message appended.
        // It is reported to OnError if one is attached and then handed to obj.f. The catch itself
        // does not rethrow.
        zi exception = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        // OnError is called directly on the current thread here, not through InvokeThrough, with
        // code and description taken from the wrapped exception.
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action)
  {
    // Out-value pattern: action is a one-element array. Element 0 seeds e._Action and, after the
    // try/catch, receives whatever the handler left there. Example: with action = {3}, a handler
    // that sets Action to 1 leaves the caller with {1}, and one that changes nothing leaves {3}.
    // With no handler attached, the array is never touched.
    if (OnChainElementDownload != null)
    {
      AuthenticodeverifierChainElementDownloadEventArgs e = new AuthenticodeverifierChainElementDownloadEventArgs();
      e.Charset = obj.IP();
      e._Kind = kind;
      e._CertRDN = certRDN;
      e._CACertRDN = CACertRDN;
      e._Location = location;
      // Only element 0 is read, so the caller must pass an array with at least one element, or
      // this line throws.
      e._Action = action[0];
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnChainElementDownload, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnChainElementDownload(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
      // This follows the catch block, so a value the handler set before throwing is still passed
      // back whenever the catch completes.
      action[0] = e._Action;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN)
  {
    // Same dispatch and error reporting as the other Fire methods, but nothing is copied back to
    // the caller after the handler runs.
    if (OnChainElementNeeded != null)
    {
      AuthenticodeverifierChainElementNeededEventArgs e = new AuthenticodeverifierChainElementNeededEventArgs();
      e.Charset = obj.IP();
      e._Kind = kind;
      e._CertRDN = certRDN;
      e._CACertRDN = CACertRDN;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnChainElementNeeded, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnChainElementNeeded(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainValidated(string subjectRDN, int validationResult, int validationDetails)
  {
    // The RDN, result and details go to the handler one way. Changes the handler makes to the args
    // are not read back.
    if (OnChainValidated != null)
    {
      AuthenticodeverifierChainValidatedEventArgs e = new AuthenticodeverifierChainValidatedEventArgs();
      e.Charset = obj.IP();
      e._SubjectRDN = subjectRDN;
      e._ValidationResult = validationResult;
      e._ValidationDetails = validationDetails;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnChainValidated, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnChainValidated(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action)
  {
    // Combines a string event kind with the same one-element Action array used by
    // FireChainElementDownload. Element 0 is read into the args before the handler and written
    // back after it.
    if (OnChainValidationProgress != null)
    {
      AuthenticodeverifierChainValidationProgressEventArgs e = new AuthenticodeverifierChainValidationProgressEventArgs();
      e.Charset = obj.IP();
      e._EventKind = eventKind;
      e._CertRDN = certRDN;
      e._CACertRDN = CACertRDN;
      e._Action = action[0];
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnChainValidationProgress, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnChainValidationProgress(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
      // Written back even when the handler threw and the catch completed, so the caller always
      // sees the args' final Action.
      action[0] = e._Action;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description)
  {
    // Unlike the other Fire methods, a throwing OnError handler is not reported to OnError again,
    // which avoids re-entering this handler. The wrapped zi goes straight to obj.f.
    if (OnError != null)
    {
      AuthenticodeverifierErrorEventArgs e = new AuthenticodeverifierErrorEventArgs();
      e.Charset = obj.IP();
      e._ErrorCode = errorCode;
      e._Description = description;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnError, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnError(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.f(exception);
      }
      
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam)
  {
    // Passes the event id and parameter string one way. Handler exceptions are routed to OnError
    // and then obj.f, as in the other Fire methods.
    if (OnNotification != null)
    {
      AuthenticodeverifierNotificationEventArgs e = new AuthenticodeverifierNotificationEventArgs();
      e.Charset = obj.IP();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnNotification, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnNotification(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
  {
    // Two one-element arrays carry values both ways. Example: with validateSignature = {true} and
    // validateChain = {true}, a handler that sets ValidateChain to false leaves the caller with
    // {true} and {false}. Both arrays must hold at least one element.
    if (OnSignatureFound != null)
    {
      AuthenticodeverifierSignatureFoundEventArgs e = new AuthenticodeverifierSignatureFoundEventArgs();
      e.Charset = obj.IP();
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._CertFound = certFound;
      e._ValidateSignature = validateSignature[0];
      e._ValidateChain = validateChain[0];
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnSignatureFound, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnSignatureFound(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
      // Both values are copied back after the catch, so a handler that changes them and then
      // throws still has its changes returned.
      validateSignature[0] = e._ValidateSignature;
      validateChain[0] = e._ValidateChain;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult)
  {
    // Reports the signer identifiers and an integer result one way. The byte arrays are placed in
    // the args as given, not cloned here.
    if (OnSignatureValidated != null)
    {
      AuthenticodeverifierSignatureValidatedEventArgs e = new AuthenticodeverifierSignatureValidatedEventArgs();
      e.Charset = obj.IP();
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._ValidationResult = validationResult;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnSignatureValidated, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnSignatureValidated(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain)
  {
    // Mirrors FireSignatureFound, with ValidateTimestamp in place of ValidateSignature. Each
    // array's element 0 seeds the args and is overwritten with the handler's final value.
    if (OnTimestampFound != null)
    {
      AuthenticodeverifierTimestampFoundEventArgs e = new AuthenticodeverifierTimestampFoundEventArgs();
      e.Charset = obj.IP();
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._CertFound = certFound;
      e._ValidateTimestamp = validateTimestamp[0];
      e._ValidateChain = validateChain[0];
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnTimestampFound, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnTimestampFound(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
      // Copied back after the catch, in the same way as in FireSignatureFound.
      validateTimestamp[0] = e._ValidateTimestamp;
      validateChain[0] = e._ValidateChain;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
  {
    // Passes the timestamp's time string together with three integer results one way. Nothing is
    // read back from the args.
    if (OnTimestampValidated != null)
    {
      AuthenticodeverifierTimestampValidatedEventArgs e = new AuthenticodeverifierTimestampValidatedEventArgs();
      e.Charset = obj.IP();
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._Time = time;
      e._ValidationResult = validationResult;
      e._ChainValidationResult = chainValidationResult;
      e._ChainValidationDetails = chainValidationDetails;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnTimestampValidated, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnTimestampValidated(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertNeeded(string host, string CANames)
  {
    // Passes the host and the CA names string one way. Handler exceptions follow the common
    // OnError then obj.f path.
    if (OnTLSCertNeeded != null)
    {
      AuthenticodeverifierTLSCertNeededEventArgs e = new AuthenticodeverifierTLSCertNeededEventArgs();
      e.Charset = obj.IP();
      e._Host = host;
      e._CANames = CANames;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnTLSCertNeeded, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnTLSCertNeeded(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
  {
    // accept is a one-element array. Its element 0 becomes the args' Accept before the handler
    // runs.
    if (OnTLSCertValidate != null)
    {
      AuthenticodeverifierTLSCertValidateEventArgs e = new AuthenticodeverifierTLSCertValidateEventArgs();
      e.Charset = obj.IP();
      e._ServerHost = serverHost;
      e._ServerIP = serverIP;
      e._Accept = accept[0];
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnTLSCertValidate(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
      // Whatever Accept holds after the handler, or after a handled exception, goes back to the
      // caller. If the handler never changes it, the incoming value is returned unchanged.
      accept[0] = e._Accept;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
  {
    // Version, cipher suite and connection id pass one way, while Abort is seeded from element 0
    // of the caller's array.
    if (OnTLSEstablished != null)
    {
      AuthenticodeverifierTLSEstablishedEventArgs e = new AuthenticodeverifierTLSEstablishedEventArgs();
      e.Charset = obj.IP();
      e._Host = host;
      e._Version = version;
      e._Ciphersuite = ciphersuite;
      e._ConnectionId = connectionId;
      e._Abort = abort[0];
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnTLSEstablished(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
      // Abort is copied back after the catch, so the caller sees the handler's final choice.
      abort[0] = e._Abort;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSHandshake(string host, bool[] abort)
  {
    // Same Abort round-trip as FireTLSEstablished, with only the host passed alongside it.
    if (OnTLSHandshake != null)
    {
      AuthenticodeverifierTLSHandshakeEventArgs e = new AuthenticodeverifierTLSHandshakeEventArgs();
      e.Charset = obj.IP();
      e._Host = host;
      e._Abort = abort[0];
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnTLSHandshake(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
      // Written back whether or not the handler threw, provided the catch completes.
      abort[0] = e._Abort;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSShutdown(string host)
  {
    // Passes only the host. Nothing is copied back.
    if (OnTLSShutdown != null)
    {
      AuthenticodeverifierTLSShutdownEventArgs e = new AuthenticodeverifierTLSShutdownEventArgs();
      e.Charset = obj.IP();
      e._Host = host;
      try
      {
        if (invoker != null && invoker.InvokeRequired)
        {
          lock (syncObj)
          {
            IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, this, e);
            while (!ar.IsCompleted)
              zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
          OnTLSShutdown(this, e);
      }
      catch (Exception ex)
      {
        zi exception = new zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
        if (OnError != null)
        {
          AuthenticodeverifierErrorEventArgs ev = new AuthenticodeverifierErrorEventArgs();
          ev._ErrorCode = exception.p();
          ev._Description = exception.W();
          OnError(this, ev);
        }
        obj.f(exception);
      }
      
    }
  }

  /// <summary>
  /// Null, the default, means handlers always run on the thread that calls the Fire method. A
  /// control makes every Fire method marshal when it is called off that control's thread. A change
  /// takes effect at the next event.
  /// </summary>
  [Browsable(true)]
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public Control InvokeThrough
  {
    get { return invoker; }
    set { invoker = value; }
  }

  /// <summary>
  /// Reads come from obj.O(), and writes go through obj cast to zp. Neither accessor touches the
  /// syncObj field that the Fire methods lock.
  /// </summary>
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot
  {
    get { return obj.O(); }
    set { ((zp)obj).a(value); }
  }

  #endregion

  #region Property Declarations

  /// <summary>
    /// The certificates that must be rejected as trust anchors.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The certificates that must be rejected as trust anchors.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList BlockedCertificates {

      // Each read wraps the engine's list in a new CertificateList, or returns null when obj has
      // none. The second constructor argument is false for every list property here that has a
      // setter and true for every one without a setter.
      get {
        try {
          QnT array = obj.i();
          return array != null ? new CertificateList(array, false, 0) : null;
        }
        catch (zi ex) {
          // Engine errors surface as SecureBlackboxException in list properties, while
          // single-object and scalar properties use SecureBlackboxAuthenticodeverifierException.
          throw new SecureBlackboxException(ex);
        }
      }
      // Assigning null passes null to obj. Otherwise only the wrapper's underlying object is
      // passed on.
      set {
        try {
          obj.n(value != null ? (QnT)value.GetUnderlyingObject() : null);
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// A collection of certificates included in the electronic signature.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("A collection of certificates included in the electronic signature.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public CertificateList Certificates {

      // Read-only list filled by obj. Its wrapper is built with true, like every setter-less list
      // in this class.
      get {
        try {
          QnT array = obj.J();
          return array != null ? new CertificateList(array, true, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// A collection of certificate revocation lists embedded into the signature by the signer.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public CRLList CRLs {

      // Read-only like Certificates, with a new CRLList wrapper built on each read.
      get {
        try {
          Qnv array = obj.lX();
          return array != null ? new CRLList(array, true, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// Additional certificates for chain validation.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Additional certificates for chain validation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList KnownCertificates {

      // A new wrapper is built on each read. Two reads give two wrapper objects around whatever
      // obj returns.
      get {
        try {
          QnT array = obj.GG();
          return array != null ? new CertificateList(array, false, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // Passes the underlying list object, or null, to obj.
      set {
        try {
          obj.K(value != null ? (QnT)value.GetUnderlyingObject() : null);
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// Additional CRLs for chain validation.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Additional CRLs for chain validation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CRLList KnownCRLs {

      // Same read pattern as KnownCertificates, using CRLList.
      get {
        try {
          Qnv array = obj.Gl();
          return array != null ? new CRLList(array, false, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // Hands obj the CRL list's underlying object, or null.
      set {
        try {
          obj.J(value != null ? (Qnv)value.GetUnderlyingObject() : null);
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// Additional OCSP responses for chain validation.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Additional OCSP responses for chain validation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public OCSPResponseList KnownOCSPs {

      // Same read pattern, using OCSPResponseList with the flag false because a setter exists.
      get {
        try {
          QnH array = obj.Go();
          return array != null ? new OCSPResponseList(array, false, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // Hands obj the OCSP list's underlying object, or null.
      set {
        try {
          obj.a(value != null ? (QnH)value.GetUnderlyingObject() : null);
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// A collection of OCSP responses embedded into the signature.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("A collection of OCSP responses embedded into the signature.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public OCSPResponseList OCSPs {

      // Read-only OCSP list. Its wrapper is built with true.
      get {
        try {
          QnH array = obj.lG();
          return array != null ? new OCSPResponseList(array, true, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// The proxy server settings.
    /// </summary>
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("The proxy server settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
public ProxySettings Proxy {

      // Wraps obj's settings object in a new ProxySettings on each read. There is no setter.
      get {
        try {
          Dv array = obj.Gu();
          return array != null ? new ProxySettings(array) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
  /// Windows Forms designers call ShouldSerializeProxy to decide whether to emit code for Proxy.
  /// Returning false keeps it out even though its serialization visibility is Content.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() {
  return false; }
/// <summary>
    /// Contains the signature which is currently being validated.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Contains the signature which is currently being validated.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public AuthenticodeSignature Signature {

      // Returns a new wrapper around obj's current signature object, or null if obj returns none.
      get {
        try {
          QQa array = obj.Gw();
          return array != null ? new AuthenticodeSignature(array) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
  /// False keeps Signature out of designer-generated code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSignature() {
  return false; }
/// <summary>
    /// All signatures found in the executable file.
    /// </summary>
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("All signatures found in the executable file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public AuthenticodeSignatureList Signatures {

      // Read-only list of every signature obj holds. A new wrapper is built on each read, with the
      // flag true.
      get {
        try {
          QQH array = obj.GP();
          return array != null ? new AuthenticodeSignatureList(array, true, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// The certificate of the signature creator.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The certificate of the signature creator.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public Certificate SigningCertificate {

      // Returns a new Certificate around obj's object, or null.
      get {
        try {
          Qnc array = obj.Gk();
          return array != null ? new Certificate(array) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
  /// Designer serialization is suppressed for this property.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCertificate() {
  return false; }
/// <summary>
    /// Manages network connection settings.
    /// </summary>
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("Manages network connection settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
public SocketSettings SocketSettings {

      // Wraps obj's socket settings object on each read. The property is read-only and marked for
      // content serialization.
      get {
        try {
          Db array = obj.GJ();
          return array != null ? new SocketSettings(array) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
  /// False stops the designer from emitting SocketSettings despite its Content visibility.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSocketSettings() {
  return false; }
/// <summary>
    /// Contains the timestamp which is being validated.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Contains the timestamp which is being validated.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public TimestampInfo Timestamp {

      // Returns a new TimestampInfo around obj's object, or null.
      get {
        try {
          iQ array = obj.Gi();
          return array != null ? new TimestampInfo(array) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
  /// Designer serialization is suppressed for Timestamp.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTimestamp() {
  return false; }
/// <summary>
    /// The TLS client certificate chain.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The TLS client certificate chain.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList TLSClientChain {

      // Settable certificate list, so its wrapper is built with false.
      get {
        try {
          QnT array = obj.Gn();
          return array != null ? new CertificateList(array, false, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // Passes the underlying list object, or null, to obj.
      set {
        try {
          obj.x(value != null ? (QnT)value.GetUnderlyingObject() : null);
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// The TLS server's certificate chain.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The TLS server's certificate chain.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public CertificateList TLSServerChain {

      // Read-only chain from obj. Its wrapper is built with true.
      get {
        try {
          QnT array = obj.GS();
          return array != null ? new CertificateList(array, true, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// Manages TLS layer settings.
    /// </summary>
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("Manages TLS layer settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
public TLSSettings TLSSettings {

      // Wraps obj's TLS settings object on each read. The property is read-only.
      get {
        try {
          zQ array = obj.GY();
          return array != null ? new TLSSettings(array) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
  /// False keeps TLSSettings out of designer-generated code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTLSSettings() {
  return false; }
/// <summary>
    /// A list of trusted certificates for chain validation.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("A list of trusted certificates for chain validation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList TrustedCertificates {

      // Settable list read from obj and wrapped with false.
      get {
        try {
          QnT array = obj.GM();
          return array != null ? new CertificateList(array, false, 0) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // Hands the trusted list's underlying object, or null, to obj.
      set {
        try {
          obj.H(value != null ? (QnT)value.GetUnderlyingObject() : null);
        }
        catch (zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
/// <summary>
    /// The certificate of the Time Stamping Authority.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The certificate of the Time Stamping Authority.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public Certificate TSACertificate {

      // Returns a new Certificate around obj's object, or null.
      get {
        try {
          Qnc array = obj.GB();
          return array != null ? new Certificate(array) : null;
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
  /// Designer serialization is suppressed for TSACertificate.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTSACertificate() {
  return false; }
/// <summary>
    /// Returns the executable's checksum computed during signature verification.
    /// </summary>
    [DefaultValue(0)]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Returns the executable's checksum computed during signature verification.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public int ActualChecksum {

      // Plain read of an integer from obj. SpecifiedChecksum reads a different obj member, so the
      // two can be compared.
      get {
        try {
          return obj.M();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// The cumulative validity of all signatures.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The cumulative validity of all signatures.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public bool AllSignaturesValid {

      get {
        try {
          // Read-only boolean from obj. Engine errors are rethrown as the component-specific
          // exception.
          return obj.GA();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// The details of a certificate chain validation outcome.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The details of a certificate chain validation outcome.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(0)]
public int ChainValidationDetails {

      get {
        try {
          return obj.Y();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.
    /// </summary>
    [DefaultValue(AuthenticodeverifierChainValidationResults.cvtValid)]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public AuthenticodeverifierChainValidationResults ChainValidationResult {

      get {
        try {
          // The integer from obj is cast to the enum without a range check, so a value with no
          // named member comes through as a bare number.
          return (AuthenticodeverifierChainValidationResults)obj.n();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// Returns a signature's claimed signing time.
    /// </summary>
    [DefaultValue("")]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Returns a signature's claimed signing time.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public string ClaimedSigningTime {

      get {
        try {
          return obj.GT();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// Reserved.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("Reserved.")]
  public bool FIPSMode {

      // Reads go through obj cast to zp, but writes call obj.d directly, the same call the
      // constructor makes with false.
      get {
        try {
          return ((zp)obj).d();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      set {
        try {
          obj.d(value);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
    /// Makes the component tolerant to chain validation errors.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("Makes the component tolerant to chain validation errors.")]
  public bool IgnoreChainValidationErrors {

      get {
        try {
          return obj.Gd();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      // Uses the same obj.i call the constructor makes with false.
      set {
        try {
          obj.i(value);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
    /// Use this property to pass the input to component in the byte array form.
    /// </summary>
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Use this property to pass the input to component in the byte array form.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public byte[] InputBytes {

      get {
        try {
          return obj.d();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      // A clone is passed, so changing the caller's array afterwards does not alter the bytes
      // handed to obj. Null passes null.
      set {
        try {
          obj.O(value != null ? (byte[])value.Clone() : null);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
    /// A path to the signed executable.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("A path to the signed executable.")]
  public string InputFile {

      get {
        try {
          return obj.Z();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      // Uses the one-string overload of obj.f, the same call the constructor makes with an empty
      // string.
      set {
        try {
          obj.f(value);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
    /// A stream containing the signed executable.
    /// </summary>
    [DefaultValue(null)]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("A stream containing the signed executable.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public System.IO.Stream InputStream {

      get {
        try {
          return obj.GX();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      // The stream object itself is passed to obj. A null value is passed as is.
      set {
        try {
          obj.U(value);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
    /// Switches the component to the offline mode.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("Switches the component to the offline mode.")]
  public bool OfflineMode {

      get {
        try {
          return obj.Gr();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      // Uses the same obj.b call the constructor makes with false.
      set {
        try {
          obj.b(value);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
    /// Specifies a pre-defined profile to apply when creating the signature.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("Specifies a pre-defined profile to apply when creating the signature.")]
  public string Profile {

      get {
        try {
          return obj.ll();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      // Uses the same obj.Qy call the constructor makes with an empty string.
      set {
        try {
          obj.Qy(value);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
    /// Specifies the kind(s) of revocation check to perform.
    /// </summary>
    [DefaultValue(AuthenticodeverifierRevocationChecks.crcAuto)]
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("Specifies the kind(s) of revocation check to perform.")]
  public AuthenticodeverifierRevocationChecks RevocationCheck {

      get {
        try {
          return (AuthenticodeverifierRevocationChecks)obj.Gh();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      // The enum is passed as its integer through obj.E, the call the constructor makes with 1.
      // The getter casts back without a range check.
      set {
        try {
          obj.E((int)value);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// The signature validation result.
    /// </summary>
    [DefaultValue(AuthenticodeverifierSignatureValidationResults.svtValid)]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("The signature validation result.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public AuthenticodeverifierSignatureValidationResults SignatureValidationResult {

      get {
        try {
          // Integer from obj cast to the enum without validation, as with ChainValidationResult.
          return (AuthenticodeverifierSignatureValidationResults)obj.GQ();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// Indicates whether the executable is signed.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Indicates whether the executable is signed.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public bool Signed {

      get {
        try {
          return obj.Gc();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// Returns the checksum of the executable.
    /// </summary>
    [DefaultValue(0)]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Returns the checksum of the executable.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public int SpecifiedChecksum {

      get {
        try {
          return obj.Gf();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// Indicates whether or not the signature is timestamped.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Indicates whether or not the signature is timestamped.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public bool Timestamped {

      get {
        try {
          return obj.Ge();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// Contains the certified signing time.
    /// </summary>
    [DefaultValue("")]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Contains the certified signing time.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public string ValidatedSigningTime {

      get {
        try {
          // Returned as the string obj provides. No parsing happens here.
          return obj.GZ();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
/// <summary>
    /// Contains the complete log of the certificate validation routine.
    /// </summary>
    [DefaultValue("")]
    [Browsable(false)]
    [Category("AuthenticodeVerifier")]
[Description("Contains the complete log of the certificate validation routine.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
public string ValidationLog {

      get {
        try {
          return obj.S();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }
  /// <summary>
    /// The time point at which signature validity is to be established.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Category("AuthenticodeVerifier")]
[Description("The time point at which signature validity is to be established.")]
  public string ValidationMoment {

      get {
        try {
          return obj.Gv();
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
      set {
        try {
          // Stored through obj.p, the same call the constructor makes with an empty string.
          obj.p(value);
        }
        catch (zi ex) {
          throw new SecureBlackboxAuthenticodeverifierException(ex);
        }
      }
    }

  #endregion

  #region Public Methods

  /// <summary>
  /// Runs the one-time f.L call first if rtk_pass is still false. The exact string NodeID is
  /// answered by r.A() without reaching obj. Any other string, including one differing only in
  /// case, is forwarded to obj cast to zp.
  /// </summary>
  public string Config(string configurationString)
  {
    if (!rtk_pass)
    {
      f.L(217, typeof(Authenticodeverifier), rtk);
      rtk_pass = true;
    }
    if (configurationString == "NodeID")
    {
      return r.A();
    }
    try
    {
      return ((zp)obj).S(configurationString);
    }
    catch (zi ex)
    {
      throw new SecureBlackboxAuthenticodeverifierException(ex);
    }
  }
  
  /// <summary>
  /// Applies the same one-time check as Config, then passes both strings to obj.kA and returns its
  /// result.
  /// </summary>
  public string DoAction(string actionID, string actionParams)
  {
    if (!rtk_pass)
    {
      f.L(217, typeof(Authenticodeverifier), rtk);
      rtk_pass = true;
    }
    try
    {
      return obj.kA(actionID, actionParams);
    }
    catch (zi ex)
    {
      throw new SecureBlackboxAuthenticodeverifierException(ex);
    }
  }

  /// <summary>
  /// Applies the one-time check, then calls the argument-less obj.f. Results are then available
  /// through properties such as Signed, AllSignaturesValid and Signatures. Engine errors become
  /// SecureBlackboxAuthenticodeverifierException.
  /// </summary>
  public void Verify() {

    if (!rtk_pass)
    {
      f.L(217, typeof(Authenticodeverifier), rtk);
      rtk_pass = true;
    }
    try
    {
      obj.f();
    }
    catch (zi ex)
    {
      throw new SecureBlackboxAuthenticodeverifierException(ex);
    }
  }

  #endregion



}}
