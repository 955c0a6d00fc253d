/*
 * Wraps a core authenticator object (Core.Authenticator2) as a designer-friendly component.
 * Properties forward to getter/setter pairs on that object, wrap returned core objects in public
 * types, and turn core exceptions into public exception types. The public methods run a one-time
 * runtime license registration and then forward to the core. The constructor passes this instance
 * to the core object, so the core calls back through the Fire methods. Those methods raise the
 * public events, copy values a handler changed back into single-element arrays, and send handler
 * exceptions to OnError and obj.SetError instead of letting them escape.
 */
using Neo;
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// The constructor passes this instance to the core object, so the event interfaces implemented
  /// here are the channel the core uses to reach this wrapper and its subscribers.
  /// </summary>
  public class Authenticator : Core.IAuthEvents, Core.ISupercoreEvents, IDisposable
  {
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Core object that every property and method forwards to. It is created in the constructor,
    /// and it stays null if that creation throws SecureBlackboxException2, because the constructor
    /// swallows that exception.
    /// </summary>
    private Core.Authenticator2 obj = null;
    /// <summary>
    /// Created once per instance and handed to the core object at construction. SyncRoot reads and
    /// writes the core's context, not this field.
    /// </summary>
    private Object syncObj = null;
    /// <summary>
    /// Runtime license key. It comes from the constructor argument or the RuntimeLicense setter, or
    /// is filled lazily by the RuntimeLicense getter from RuntimeLicenseStore.
    /// </summary>
    private String rtk;
    /// <summary>
    /// Becomes true once registration with RuntimeLicenseStore has run, or immediately when
    /// LicenseChecker.IsSupported() is true. While it is false, the next public method call
    /// registers rtk first.
    /// </summary>
    private Boolean rtk_pass;

    private static System.Object httpCtx = null;

    private static System.Object GetHttpContextBase()
    {
        return null;
    }

    /// <summary>
    /// Returns httpCtx when it is set, and otherwise falls back to GetHttpContextBase, which
    /// returns null. Any exception on the way also results in null, so callers only ever see an
    /// object or null.
    /// </summary>
    private static System.Object GetHttpContext()
    {
        try
        {
            if (httpCtx != null)
            {
                return httpCtx;
            }

            return GetHttpContextBase();
        }
        catch
        {
            return null;
        }
    }

    #region Constructors/Destructor
    /// <summary>
    /// Parameterless constructor: no container and no runtime key, so both the container step and
    /// the key registration are skipped.
    /// </summary>
    public Authenticator():this((IContainer)null,(String)null)
    {
    }

    /// <summary>
    /// Takes only a runtime key, which the two-argument constructor registers unless
    /// LicenseChecker.IsSupported() returns true first.
    /// </summary>
    public Authenticator(String rtk):this((IContainer)null,rtk)
    {
    }

    /// <summary>
    /// Adds the component to the given container without a runtime key, so registration is deferred
    /// to the first method call.
    /// </summary>
    public Authenticator(IContainer container):this(container, null)
    {
    }

    /// <summary>
    /// All other constructors end here. The order is: optional container registration, connect the
    /// endpoint, create and configure the core object, then decide how the license registration is
    /// handled.
    /// </summary>
    public Authenticator(IContainer container, String rtk)
    {
      if (container != null)
      {
        // A null container is allowed and simply skips this step.
        container.Add((object)this as IComponent);
      }

      // Runs before the core object exists, so the endpoint connection is in place for everything
      // the core does afterwards.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
      // Initial values for the core object. These are what the matching properties read back
      // before anything else is set. For example, RevocationCheck returns the value cast from the
      // 1 stored by SetMaxChainLength here. A SecureBlackboxException2 from any of these calls is
      // swallowed, and the settings after the failing call are then not applied.
      try
      {
        this.syncObj = new Object();
        this.obj = new Core.Authenticator2(this, this.syncObj);
        this.obj.SetDefaultMethod("");
        this.obj.SetDirty(false);
        this.obj.SetRequireRevocationCheck(false);
        this.obj.SetStrictMode(false);
        this.obj.SetMaxChainLength((int) 1);
        this.obj.SetBaseTime("");
      }
      catch(Core.SecureBlackboxException2)
      {
      }
      // When this check passes, the constructor returns before storing rtk. For example, new
      // Authenticator("K") leaves the rtk field null, and the key is never registered here.
      if (Core.LicenseChecker.IsSupported())
      {
        this.rtk_pass = true;
        return;
      }
      // A key given here is registered at once, so the methods never repeat the registration. With
      // a null key and the check above failing, rtk_pass stays false and registration waits for
      // the first public method call.
      if (rtk != null)
      {
        this.rtk = rtk;
        Core.RuntimeLicenseStore._I4A(950, typeof(Authenticator), rtk);
        this.rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }
    }

    /// <summary>
    /// License object that MyDispose releases and clears when it is set.
    /// </summary>
    private License lob = null;

    /// <summary>
    /// Releases lob and clears it, then disposes the core object. obj is not cleared, so a second
    /// Dispose call reaches obj.Dispose again.
    /// </summary>
    private void MyDispose()
    {
      if (this.lob != null)
      {
        this.lob.Dispose();
        this.lob = null;
      }
      if (this.obj != null)
      {
        this.obj.Dispose();
      }
    }

    /// <summary>
    /// Never returns null: the getter yields the cached key, a key looked up in
    /// RuntimeLicenseStore, or "".
    /// </summary>
    [Category("Authenticator")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense
    {
      get
      {
          // A non-empty cached key short-circuits the store lookup and the endpoint update.
          if (this.rtk != null && this.rtk.Length > 0)
          {
            return this.rtk;
          }
          // The lookup result replaces rtk even when it is null. The error code is ignored, and
          // any exception is swallowed, which leaves rtk as it was.
          try
          {
            Int32 ecode = 0;
            this.rtk = Core.RuntimeLicenseStore._ysA(950, typeof(Authenticator), ref ecode);
          }
          catch (System.Exception)
          {
          }
          // Only a non-empty key found by the lookup is forwarded to the endpoint.
          if (!String.IsNullOrEmpty(this.rtk))
          {
            Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
          }
          if (this.rtk != null)
          {
            return this.rtk;
          }
          return "";
      }
      set
      {
          // "-" is the only way to clear the key: it nulls the field and sends "" to the endpoint.
          // Null or empty values are ignored and keep the previous key.
          if(value == "-")
          {
            rtk = null;
            Neo.NeoOuterLayerEndpoint.SetRtk("");
            return;
          }
          // Setting a key does not change rtk_pass. If registration has not run yet, the next
          // public method call registers this key. For example, construct with no key, set
          // RuntimeLicense = "K", and StartAuth then registers "K".
          if (value != null && value.Length > 0)
          {
            this.rtk = value;
            Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
          }
      }
    }

    /// <summary>
    /// Only the disposing path does work. The class shown declares no finalizer, so a call with
    /// false releases nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        MyDispose();
      }
    }

    /// <summary>
    /// Releases lob and the core object, and tells the runtime not to finalize this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    #region Events
    /// <summary>
    /// One delegate per event. Each receives this component as sender and a freshly built
    /// event-args object.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(object sender, AuthenticatorSupercoreInterceptEventArgs e);
    public delegate void OnAuthAttemptResultHandler(object sender, AuthenticatorAuthAttemptResultEventArgs e);
    public delegate void OnAuthAttemptStartHandler(object sender, AuthenticatorAuthAttemptStartEventArgs e);
    public delegate void OnAuthStartHandler(object sender, AuthenticatorAuthStartEventArgs e);
    public delegate void OnAuthVerifyHandler(object sender, AuthenticatorAuthVerifyEventArgs e);
    public delegate void OnCustomAuthStartHandler(object sender, AuthenticatorCustomAuthStartEventArgs e);
    public delegate void OnErrorHandler(object sender, AuthenticatorErrorEventArgs e);
    public delegate void OnNotificationHandler(object sender, AuthenticatorNotificationEventArgs e);

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    [Description("Reports the outcome of an authentication attempt.")]
    public event OnAuthAttemptResultHandler OnAuthAttemptResult;
    [Description("Signifies the start of an authentication attempt.")]
    public event OnAuthAttemptStartHandler OnAuthAttemptStart;
    [Description("Signifies the start of an authentication process.")]
    public event OnAuthStartHandler OnAuthStart;
    [Description("Requests the application to validate an authentication token.")]
    public event OnAuthVerifyHandler OnAuthVerify;
    [Description("Reports the beginning of a custom authentication method.")]
    public event OnCustomAuthStartHandler OnCustomAuthStart;
    [Description("Reports information about errors during authentication.")]
    public event OnErrorHandler OnError;
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    /// <summary>
    /// Forwards straight to the core object's context, so whatever was last set here is what the
    /// core reports back.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot
    {
      get
      {
        return this.obj.GetContext();
      }
      set
      {
        this.obj.SetContext(value);
      }
    }

    /// <summary>
    /// All Fire methods follow the same pattern. With no subscriber nothing happens. Otherwise the
    /// method builds args carrying the core's GetName() as Charset and calls the handler. A handler
    /// exception is wrapped with code -1, reported to OnError when subscribed, and stored with
    /// obj.SetError; it never propagates to the core caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
    {
      if (OnSupercoreIntercept != null)
      {
        AuthenticatorSupercoreInterceptEventArgs _retval = new AuthenticatorSupercoreInterceptEventArgs();
        // Every Fire method sets Charset from the core object before the handler runs.
        _retval.Charset = this.obj.GetName();
        _retval._opId = opId;
        _retval._id = id;
        _retval._obj = sbbObj;
        try
        {
          // opId, id and sbbObj are passed through unchanged; nothing is copied back afterwards.
          OnSupercoreIntercept(this, _retval);
        }
        catch(Exception _ex)
        {
          Core.SecureBlackboxException2 _err = new Core.SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);
          if (OnError != null) {
            AuthenticatorErrorEventArgs _errParam = new AuthenticatorErrorEventArgs();
            _errParam._ErrorCode = _err.GetErrorCode();
            _errParam._Description = _err.GetDescription();
            OnError(this, _errParam);
          }
          this.obj.SetError(_err);
        }
      }
    }

    /// <summary>
    /// authRes and remainingAuthMethods are single-element arrays that act as in/out parameters.
    /// Element 0 is read into the args, and the handler's values are written back afterwards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttemptResult(string userID, string authMethod, int[] authRes, string[] remainingAuthMethods)
    {
      if (OnAuthAttemptResult != null)
      {
        AuthenticatorAuthAttemptResultEventArgs _retval = new AuthenticatorAuthAttemptResultEventArgs();
        _retval.Charset = this.obj.GetName();
        _retval._UserID = userID;
        _retval._AuthMethod = authMethod;
        // Only element 0 is read. An empty array throws IndexOutOfRangeException here, before the
        // handler runs.
        _retval._AuthRes = authRes[0];
        _retval._RemainingAuthMethods = remainingAuthMethods[0];
        try
        {
          OnAuthAttemptResult(this, _retval);
        }
        catch(Exception _ex)
        {
          Core.SecureBlackboxException2 _err = new Core.SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the AuthAttemptResult event handler: " + _ex.Message);
          if (OnError != null) {
            AuthenticatorErrorEventArgs _errParam = new AuthenticatorErrorEventArgs();
            _errParam._ErrorCode = _err.GetErrorCode();
            _errParam._Description = _err.GetDescription();
            OnError(this, _errParam);
          }
          this.obj.SetError(_err);
        }
        // The write-back happens after the catch, so values changed before a handler exception
        // still reach the core. For example, authRes {0}, with the handler changing the result to
        // 2, leaves authRes[0] == 2.
        authRes[0] = _retval._AuthRes;
        remainingAuthMethods[0] = _retval._RemainingAuthMethods;
      }
    }

    /// <summary>
    /// Values flow one way only: nothing the handler changes is returned to the core.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttemptStart(string userID, string authMethod, string remainingAuthMethods)
    {
      if (OnAuthAttemptStart != null)
      {
        AuthenticatorAuthAttemptStartEventArgs _retval = new AuthenticatorAuthAttemptStartEventArgs();
        _retval.Charset = this.obj.GetName();
        _retval._UserID = userID;
        _retval._AuthMethod = authMethod;
        _retval._RemainingAuthMethods = remainingAuthMethods;
        try
        {
          OnAuthAttemptStart(this, _retval);
        }
        catch(Exception _ex)
        {
          Core.SecureBlackboxException2 _err = new Core.SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the AuthAttemptStart event handler: " + _ex.Message);
          if (OnError != null) {
            AuthenticatorErrorEventArgs _errParam = new AuthenticatorErrorEventArgs();
            _errParam._ErrorCode = _err.GetErrorCode();
            _errParam._Description = _err.GetDescription();
            OnError(this, _errParam);
          }
          this.obj.SetError(_err);
        }
      }
    }

    /// <summary>
    /// authMethods[0] carries the method list in and out, so a handler can replace the list the
    /// core continues with.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthStart(string userID, string[] authMethods)
    {
      if (OnAuthStart != null)
      {
        AuthenticatorAuthStartEventArgs _retval = new AuthenticatorAuthStartEventArgs();
        _retval.Charset = this.obj.GetName();
        _retval._UserID = userID;
        _retval._AuthMethods = authMethods[0];
        try
        {
          OnAuthStart(this, _retval);
        }
        catch(Exception _ex)
        {
          Core.SecureBlackboxException2 _err = new Core.SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the AuthStart event handler: " + _ex.Message);
          if (OnError != null) {
            AuthenticatorErrorEventArgs _errParam = new AuthenticatorErrorEventArgs();
            _errParam._ErrorCode = _err.GetErrorCode();
            _errParam._Description = _err.GetDescription();
            OnError(this, _errParam);
          }
          this.obj.SetError(_err);
        }
        // Written back even if the handler threw, like the other in/out copies.
        authMethods[0] = _retval._AuthMethods;
      }
    }

    /// <summary>
    /// valid[0] holds the core's starting verdict. The handler may change it, and it is copied
    /// back. For example, valid {false} with the handler setting the flag true returns valid[0] ==
    /// true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthVerify(string userID, string authMethod, string authToken, string authMethodData, bool[] valid)
    {
      if (OnAuthVerify != null)
      {
        AuthenticatorAuthVerifyEventArgs _retval = new AuthenticatorAuthVerifyEventArgs();
        _retval.Charset = this.obj.GetName();
        _retval._UserID = userID;
        _retval._AuthMethod = authMethod;
        _retval._AuthToken = authToken;
        _retval._AuthMethodData = authMethodData;
        _retval._Valid = valid[0];
        try
        {
          OnAuthVerify(this, _retval);
        }
        catch(Exception _ex)
        {
          Core.SecureBlackboxException2 _err = new Core.SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the AuthVerify event handler: " + _ex.Message);
          if (OnError != null) {
            AuthenticatorErrorEventArgs _errParam = new AuthenticatorErrorEventArgs();
            _errParam._ErrorCode = _err.GetErrorCode();
            _errParam._Description = _err.GetDescription();
            OnError(this, _errParam);
          }
          this.obj.SetError(_err);
        }
        valid[0] = _retval._Valid;
      }
    }

    /// <summary>
    /// Two in/out arrays. The handler can supply both the parameters and the data for the custom
    /// method through element 0 of each.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCustomAuthStart(string userID, string authMethod, string[] authMethodPars, string[] authMethodData)
    {
      if (OnCustomAuthStart != null)
      {
        AuthenticatorCustomAuthStartEventArgs _retval = new AuthenticatorCustomAuthStartEventArgs();
        _retval.Charset = this.obj.GetName();
        _retval._UserID = userID;
        _retval._AuthMethod = authMethod;
        _retval._AuthMethodPars = authMethodPars[0];
        _retval._AuthMethodData = authMethodData[0];
        try
        {
          OnCustomAuthStart(this, _retval);
        }
        catch(Exception _ex)
        {
          Core.SecureBlackboxException2 _err = new Core.SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the CustomAuthStart event handler: " + _ex.Message);
          if (OnError != null) {
            AuthenticatorErrorEventArgs _errParam = new AuthenticatorErrorEventArgs();
            _errParam._ErrorCode = _err.GetErrorCode();
            _errParam._Description = _err.GetDescription();
            OnError(this, _errParam);
          }
          this.obj.SetError(_err);
        }
        authMethodPars[0] = _retval._AuthMethodPars;
        authMethodData[0] = _retval._AuthMethodData;
      }
    }

    /// <summary>
    /// Raised directly by the core and also used by the other Fire methods when their handlers
    /// throw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      if (OnError != null)
      {
        AuthenticatorErrorEventArgs _retval = new AuthenticatorErrorEventArgs();
        _retval.Charset = this.obj.GetName();
        _retval._ErrorCode = errorCode;
        _retval._Description = description;
        try
        {
          OnError(this, _retval);
        }
        catch(Exception _ex)
        {
          // A failing OnError handler is not sent back to OnError, which would re-enter this same
          // handler. It is only stored with SetError.
          Core.SecureBlackboxException2 _err = new Core.SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
          this.obj.SetError(_err);
        }
      }
    }

    /// <summary>
    /// eventID and eventParam go to the handler unchanged; nothing is returned to the core.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
      if (OnNotification != null)
      {
        AuthenticatorNotificationEventArgs _retval = new AuthenticatorNotificationEventArgs();
        _retval.Charset = this.obj.GetName();
        _retval._EventID = eventID;
        _retval._EventParam = eventParam;
        try
        {
          OnNotification(this, _retval);
        }
        catch(Exception _ex)
        {
          Core.SecureBlackboxException2 _err = new Core.SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);
          if (OnError != null) {
            AuthenticatorErrorEventArgs _errParam = new AuthenticatorErrorEventArgs();
            _errParam._ErrorCode = _err.GetErrorCode();
            _errParam._Description = _err.GetDescription();
            OnError(this, _errParam);
          }
          this.obj.SetError(_err);
        }
      }
    }

    #endregion

    #region Properties
    /// <summary>
    /// Each read wraps the core's AuthInfoData in a new AuthInfo, so two reads give distinct
    /// wrapper objects. Null stays null, and core errors become
    /// SecureBlackboxAuthenticatorException.
    /// </summary>
    [Category("Authenticator")]
    [Description("Contains details of the current authentication step.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public AuthInfo AuthInfo
    {
      get
      {
        try
        {
        Core.AuthInfoData val = this.obj.GetAuthInfo();
        return (val == null ? null : new AuthInfo(val));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Returning false keeps the designer from writing this property into generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeAuthInfo() {
      return false;
    }
    /// <summary>
    /// The list properties throw SecureBlackboxException, not the Authenticator-specific type. The
    /// getter wraps the core list with arguments false and 0. The setter passes the underlying core
    /// list, and null is forwarded as null.
    /// </summary>
    [Category("Authenticator")]
    [Description("The certificates that must be rejected as trust anchors.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList BlockedCertificates
    {
      get
      {
        try
        {
        Core.CertificateList2 val = this.obj.GetDistrustedCerts();
        return (val == null ? null : new CertificateList(val,false,0));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetDistrustedCerts((value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject()));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Read-only list. Unlike the other certificate lists, its wrapper is built with true as the
    /// second argument.
    /// </summary>
    [Category("Authenticator")]
    [Description("A collection of certificates included in the electronic signature.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList Certificates
    {
      get
      {
        try
        {
        Core.CertificateList2 val = this.obj.GetCertStorage();
        return (val == null ? null : new CertificateList(val,true,0));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Each read wraps the core's external crypto settings in a new ExternalCrypto. There is no
    /// setter, so changes go through the returned object.
    /// </summary>
    [Category("Authenticator")]
    [Description("Provides access to external signing and DC parameters.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto
    {
      get
      {
        try
        {
        Core.ExternalCryptoSettings val = this.obj.GetDcSettings();
        return (val == null ? null : new ExternalCrypto(val));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Never serialized by the designer, like the other read-only settings objects.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }
    /// <summary>
    /// Backed by the core's GetIntermediateCerts/SetIntermediateCerts pair.
    /// </summary>
    [Category("Authenticator")]
    [Description("Additional certificates for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList KnownCertificates
    {
      get
      {
        try
        {
        Core.CertificateList2 val = this.obj.GetIntermediateCerts();
        return (val == null ? null : new CertificateList(val,false,0));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetIntermediateCerts((value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject()));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's GetValidationPolicy/SetValidationPolicy pair, which carries a CrlList.
    /// </summary>
    [Category("Authenticator")]
    [Description("Additional CRLs for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CRLList KnownCRLs
    {
      get
      {
        try
        {
        Core.CrlList val = this.obj.GetValidationPolicy();
        return (val == null ? null : new CRLList(val,false,0));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetValidationPolicy((value == null ? null : (Core.CrlList) value.GetUnderlyingObject()));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's GetChainPolicy/SetChainPolicy pair, which carries an OcspResponseList.
    /// </summary>
    [Category("Authenticator")]
    [Description("Additional OCSP responses for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public OCSPResponseList KnownOCSPs
    {
      get
      {
        try
        {
        Core.OcspResponseList val = this.obj.GetChainPolicy();
        return (val == null ? null : new OCSPResponseList(val,false,0));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetChainPolicy((value == null ? null : (Core.OcspResponseList) value.GetUnderlyingObject()));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Read from the core's GetKeyUsagePolicy, which returns ProxyOptions, and wrapped in a new
    /// ProxySettings on each read.
    /// </summary>
    [Category("Authenticator")]
    [Description("The proxy server settings.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public ProxySettings Proxy
    {
      get
      {
        try
        {
        Core.ProxyOptions val = this.obj.GetKeyUsagePolicy();
        return (val == null ? null : new ProxySettings(val));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return false;
    }
    /// <summary>
    /// The setter passes value.Unwrap() to the core, so the core receives the inner
    /// CertificateEntry. Assigning null is forwarded as null.
    /// </summary>
    [Category("Authenticator")]
    [Description("The certificate to be used for signing.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate SigningCertificate
    {
      get
      {
        try
        {
        Core.CertificateEntry val = this.obj.GetCertificate();
        return (val == null ? null : new Certificate(val));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetCertificate((value == null ? null : value.Unwrap()));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Reading SigningCertificate here makes a core call, so the designer serializes this property
    /// only when the core currently holds a certificate.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() {
      return this.SigningCertificate != null;
    }
    /// <summary>
    /// Read from the core's GetNameMatchPolicy, which returns a SocketSettingsStore.
    /// </summary>
    [Category("Authenticator")]
    [Description("Manages network connection settings.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public SocketSettings SocketSettings
    {
      get
      {
        try
        {
        Core.SocketSettingsStore val = this.obj.GetNameMatchPolicy();
        return (val == null ? null : new SocketSettings(val));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }
    /// <summary>
    /// Read from the core's GetExtendedPolicy, which returns TlsSettingsData.
    /// </summary>
    [Category("Authenticator")]
    [Description("Manages TLS layer settings.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public TLSSettings TLSSettings
    {
      get
      {
        try
        {
        Core.TlsSettingsData val = this.obj.GetExtendedPolicy();
        return (val == null ? null : new TLSSettings(val));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false;
    }
    /// <summary>
    /// Backed by the core's GetTrustedRoots/SetTrustedRoots pair.
    /// </summary>
    [Category("Authenticator")]
    [Description("A list of trusted certificates for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList TrustedCertificates
    {
      get
      {
        try
        {
        Core.CertificateList2 val = this.obj.GetTrustedRoots();
        return (val == null ? null : new CertificateList(val,false,0));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetTrustedRoots((value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject()));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's GetUserStore/SetUserStore pair. Assigning null is forwarded as null.
    /// </summary>
    [Category("Authenticator")]
    [Description("A collection of known users along with their authentication settings.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public UserAccountList Users
    {
      get
      {
        try
        {
        Core.UserCollection val = this.obj.GetUserStore();
        return (val == null ? null : new UserAccountList(val,false,0));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetUserStore((value == null ? null : (Core.UserCollection) value.GetUnderlyingObject()));
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Returns the raw integer from the core's GetRevocationFlags without any conversion.
    /// </summary>
    [DefaultValue(0)]
    [Category("Authenticator")]
    [Description("The details of a certificate chain validation outcome.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int ChainValidationDetails
    {
      get
      {
        try
        {
        return this.obj.GetRevocationFlags();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// A plain cast of GetVerificationStatus. A number outside the enum's named values passes
    /// through unchanged as an unnamed enum value.
    /// </summary>
    [DefaultValue(AuthenticatorChainValidationResults.cvtValid)]
    [Category("Authenticator")]
    [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public AuthenticatorChainValidationResults ChainValidationResult
    {
      get
      {
        try
        {
        return (AuthenticatorChainValidationResults) this.obj.GetVerificationStatus();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's default-method string, which the constructor sets to "".
    /// </summary>
    [DefaultValue("")]
    [Category("Authenticator")]
    [Description("Contains the list of default authentication methods.")]
    [Browsable(true)]
    public string DefaultAuthMethods
    {
      get
      {
        try
        {
        return this.obj.GetDefaultMethod();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetDefaultMethod(value);
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's GetDirty/SetDirty flag, which the constructor sets to false.
    /// </summary>
    [DefaultValue(false)]
    [Category("Authenticator")]
    [Description("Reserved.")]
    [Browsable(true)]
    public bool FIPSMode
    {
      get
      {
        try
        {
        return this.obj.GetDirty();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetDirty(value);
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's GetRequireRevocationCheck/SetRequireRevocationCheck flag, which the
    /// constructor sets to false.
    /// </summary>
    [DefaultValue(false)]
    [Category("Authenticator")]
    [Description("Makes the component tolerant to chain validation errors.")]
    [Browsable(true)]
    public bool IgnoreChainValidationErrors
    {
      get
      {
        try
        {
        return this.obj.GetRequireRevocationCheck();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetRequireRevocationCheck(value);
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's GetStrictMode/SetStrictMode flag, which the constructor sets to false.
    /// </summary>
    [DefaultValue(false)]
    [Category("Authenticator")]
    [Description("Switches the component to offline mode.")]
    [Browsable(true)]
    public bool OfflineMode
    {
      get
      {
        try
        {
        return this.obj.GetStrictMode();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetStrictMode(value);
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Stored through the core's GetMaxChainLength/SetMaxChainLength as an int, cast in both
    /// directions with no range check.
    /// </summary>
    [DefaultValue(AuthenticatorRevocationChecks.crcAuto)]
    [Category("Authenticator")]
    [Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
    [Browsable(true)]
    public AuthenticatorRevocationChecks RevocationCheck
    {
      get
      {
        try
        {
        return (AuthenticatorRevocationChecks) this.obj.GetMaxChainLength();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetMaxChainLength((int) value);
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Read from the core's GetHostName string.
    /// </summary>
    [DefaultValue("")]
    [Category("Authenticator")]
    [Description("Contains the complete log of the certificate validation routine.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string ValidationLog
    {
      get
      {
        try
        {
        return this.obj.GetHostName();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's base-time string, passed through unchanged; the constructor sets it to
    /// "".
    /// </summary>
    [DefaultValue("")]
    [Category("Authenticator")]
    [Description("The time point at which signature validity is to be established.")]
    [Browsable(true)]
    public string ValidationMoment
    {
      get
      {
        try
        {
        return this.obj.GetBaseTime();
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
      set
      {
        try
        {
          this.obj.SetBaseTime(value);
        }
        catch(Core.SecureBlackboxException2 _ex)
        {
          throw new SecureBlackboxAuthenticatorException(_ex);
        }
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// "NodeID" is answered locally from NodeIdentityProvider without calling the core object.
    /// Every other string goes to the core's HandleConfig.
    /// </summary>
    public string Config(string configurationString)
    {
      // Each public method starts with this step. The first call made while rtk_pass is false
      // registers rtk, even when it is null, and sets the flag so later calls skip it. The check
      // and the set are not locked.
      if (this.rtk_pass == false)
      {
        Core.RuntimeLicenseStore._I4A(950, typeof(Authenticator), rtk);
        this.rtk_pass = true;
      }

      // An exact, case-sensitive match. The registration above has already run by the time this is
      // checked.
      if (configurationString == "NodeID")
      {
        return NodeInfo.NodeIdentityProvider._Y2B();
      }

    try
    {
      return this.obj.HandleConfig(configurationString);
    }
    catch(Core.SecureBlackboxException2 _ex)
    {
      throw new SecureBlackboxAuthenticatorException(_ex);
    }
    }

    /// <summary>
    /// Forwards state and authToken to the core's ContinueAuthentication and returns its integer
    /// result unchanged.
    /// </summary>
    public int ContinueAuth(string state, string authToken)
    {
      if (this.rtk_pass == false)
      {
        Core.RuntimeLicenseStore._I4A(950, typeof(Authenticator), rtk);
        this.rtk_pass = true;
      }

    try
    {
      return this.obj.ContinueAuthentication(state, authToken);
    }
    catch(Core.SecureBlackboxException2 _ex)
    {
      throw new SecureBlackboxAuthenticatorException(_ex);
    }
    }

    /// <summary>
    /// Passes the action ID and its parameters to the core and returns the core's string reply
    /// unchanged.
    /// </summary>
    public string DoAction(string actionID, string actionParams)
    {
      if (this.rtk_pass == false)
      {
        Core.RuntimeLicenseStore._I4A(950, typeof(Authenticator), rtk);
        this.rtk_pass = true;
      }

    try
    {
      return this.obj.DoAction(actionID, actionParams);
    }
    catch(Core.SecureBlackboxException2 _ex)
    {
      throw new SecureBlackboxAuthenticatorException(_ex);
    }
    }

    /// <summary>
    /// Resets the core object. Public event subscriptions and the rtk and rtk_pass fields are left
    /// untouched.
    /// </summary>
    public void Reset()
    {
      if (this.rtk_pass == false)
      {
        Core.RuntimeLicenseStore._I4A(950, typeof(Authenticator), rtk);
        this.rtk_pass = true;
      }

    try
    {
      this.obj.Reset();
    }
    catch(Core.SecureBlackboxException2 _ex)
    {
      throw new SecureBlackboxAuthenticatorException(_ex);
    }
    }

    /// <summary>
    /// Passes userID to the core's BegibribeMexation and returns its integer result unchanged.
    /// Events raised during this call arrive through the Fire methods above.
    /// </summary>
    public int StartAuth(string userID)
    {
      if (this.rtk_pass == false)
      {
        Core.RuntimeLicenseStore._I4A(950, typeof(Authenticator), rtk);
        this.rtk_pass = true;
      }

    try
    {
      return this.obj.BegibribeMexation(userID);
    }
    catch(Core.SecureBlackboxException2 _ex)
    {
      throw new SecureBlackboxAuthenticatorException(_ex);
    }
    }

    #endregion
  }
}
