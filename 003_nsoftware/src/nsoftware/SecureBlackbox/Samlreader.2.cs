/*
 * Exposes a SAML message reader as a designer-ready component, where most properties and methods
 * forward to a single inner Qcz held in obj. Objects that obj returns are wrapped in public types,
 * and its zi exceptions become public exception types. The constructor applies default settings to
 * obj and then settles licensing by one of several paths. It records in rtk_pass whether a
 * deferred license step remains, and each public method runs that step once before its first
 * forwarded call. The public Fire methods fill event-args objects and may marshal handler calls
 * onto the InvokeThrough control's thread while holding syncObj. Handler exceptions go to OnError
 * and then to obj.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using sbx220w;
namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// LicenseManager.Validate in the constructor finds its provider through this attribute.
  /// DefaultEvent names the event a designer opens when the component is double-clicked.
  /// </summary>
  [LicenseProvider(typeof(SamlreaderExtraValues))]
  [DefaultEvent("OnSignatureValidated")]
  public class Samlreader : Component, IDisposable, QTD, za {
  
    /// <summary>
    /// Each handler type pairs a sender with its own args class, and every Fire method passes this
    /// component as the sender.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(object sender, SamlreaderSupercoreInterceptEventArgs e);
    public delegate void OnErrorHandler(object sender, SamlreaderErrorEventArgs e);
    public delegate void OnNotificationHandler(object sender, SamlreaderNotificationEventArgs e);
    public delegate void OnSignatureFoundHandler(object sender, SamlreaderSignatureFoundEventArgs e);
    public delegate void OnSignatureValidatedHandler(object sender, SamlreaderSignatureValidatedEventArgs e);  
  
    /// <summary>
    /// Assigned once in the constructor and never reassigned here. If building it throws a zi, the
    /// constructor's catch leaves it null, and members that dereference it then throw
    /// NullReferenceException instead of a wrapped error.
    /// </summary>
    private Qcz obj;
    /// <summary>
    /// Created before obj and handed to it. When a handler call is marshalled, the Fire methods
    /// hold a lock on this object until the call completes.
    /// </summary>
    private Object syncObj;
  
    /// <summary>
    /// Static key given to LicenseManager.LockContext and UnlockContext. Unlocking needs the same
    /// object that locked, so every instance shares this one.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();
    /// <summary>
    /// Runtime license key. It is set by the constructor argument or the RuntimeLicense setter, or
    /// filled lazily by the RuntimeLicense getter. It may stay null, and the deferred license calls
    /// then pass null on as is.
    /// </summary>
    private String rtk;

    /// <summary>
    /// Static and null at start, and nothing in this class assigns it, so GetHttpContext falls
    /// through to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
  
    /// <summary>
    /// Returns null unconditionally.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }
  
    /// <summary>
    /// Returns httpCtx when it is set and otherwise the base lookup. Any exception is turned into
    /// null, so callers only need to test for null.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// The three shorter constructors all funnel into the (container, rtk) form and pass null for
    /// whatever is omitted. A null rtk leaves the license to be settled by the later branches.
    /// </summary>
    public Samlreader() : this(null, null) { }
  
    public Samlreader(String rtk) : this(null, rtk) { }
  
    public Samlreader(IContainer container) : this(container, null) { }
  
    /// <summary>
    /// License returned by LicenseManager.Validate on the final constructor path, kept so MyDispose
    /// can release it. It stays null on every other licensing path.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// True once no further license step is needed. The Qyy.H and explicit-key paths set it in the
    /// constructor. Otherwise the first public method call runs f.L with the current rtk and then
    /// sets it.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// Order matters here. Container registration and c.L come first, then obj is built around
    /// syncObj and given its defaults, and only then is the license settled.
    /// </summary>
    public Samlreader(IContainer container, string rtk) {
      // Registering with a non-null container lets that container dispose this component along
      // with itself.
      if (container != null) {
        container.Add(this);
      }
      c.L();
      try {
        // syncObj must exist before the Qcz is built, because the same object is passed to its
        // constructor.
        syncObj = new Object();
        obj = new Qcz(this, syncObj);
        // These five calls match the ones made by the FIPSMode, IgnoreChainValidationErrors,
        // OfflineMode, Profile and ValidationMoment setters. Those settings therefore start at
        // false, false, false, empty and empty, in line with their DefaultValue attributes.
        obj.d(false);
        obj.Ph(false);
        obj.Po(false);
        obj.H("");
        obj.Pq("");
      }
      catch(zi se) { }
      // The first matching branch wins. If Qyy.H() is true, all further license work is skipped.
      // An explicit key is stored and registered. A host context at design-free runtime validates
      // under a swapped license context. Anything else validates through LicenseManager and keeps
      // the license.
      if (Qyy.H()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        // The deferred call that public methods would otherwise make is made here at once with the
        // given key, which is why rtk_pass can be set right away.
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
        c.A(rtk);
      } else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
        // Locking on the LicenseManager type serializes this swap of the process-wide
        // CurrentContext across threads and instances.
        lock (typeof(LicenseManager)) {
          LicenseContext prevContext = LicenseManager.CurrentContext;
          try {
            // LockContext stops other code from changing CurrentContext until UnlockContext is
            // called with the same key. The finally block unlocks before restoring prevContext,
            // because assigning CurrentContext while it is locked is refused.
            LicenseManager.CurrentContext = new O();
            LicenseManager.LockContext(licenseManagerLock);
            // On this path the returned license is not stored in lob. A failed validation is
            // swallowed by the empty catch, and rtk_pass stays false, so the deferred step still
            // runs on the first method call.
            LicenseManager.Validate(typeof(Samlreader), this);
          } catch (Exception ex) {

          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = prevContext;
          }
        }
      } else {
        // LicenseManager.Validate throws LicenseException when no valid license is granted, which
        // aborts construction after obj has already been created.
        lob = LicenseManager.Validate(typeof(Samlreader), this);
      }
    }
  
    /// <summary>
    /// Releases the kept license first and then obj. lob is nulled, so a second call skips it, but
    /// obj stays assigned, so each later Dispose reaches obj.Dispose again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    [DefaultValue("")]
    [Category("SAMLReader")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public string RuntimeLicense {
      // Returns the cached key when it is non-empty. Otherwise it asks f.S for one, ignoring any
      // exception, registers a non-empty result with c.A, and maps null to the empty string. Only
      // a non-empty key short-circuits later reads, so an empty result makes the next read call
      // f.S again.
      get { 
        if ((object)rtk != null && rtk.Length > 0) return rtk;
        try {
          // clen is passed by reference, and its value afterwards is not used here.
          int clen = 0;
          rtk = f.S(787, typeof(Samlreader), ref clen);
        } catch (Exception) { }
        if (!String.IsNullOrEmpty(rtk)) {
          c.A(rtk);
        }
        return (object)rtk == null ? "" : rtk;
      }
      // Three cases apply. The string "-" clears the key and registers an empty one with c.A. Null
      // or empty is ignored and keeps the old key. Any other value replaces the key and registers
      // it. The setter never changes rtk_pass.
      set {
        if (value == "-") {
          rtk = null;
          c.A("");
        }
        else if ((object)value != null && value.Length > 0) {
          rtk = value;
          c.A(rtk);
        }
      }
    }

    /// <summary>
    /// The finally block makes the base Component disposal run even if MyDispose throws, so removal
    /// from the container and the Disposed event still happen.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try { MyDispose(); } finally { base.Dispose(disposing); }
    }
 
  [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutSamlreaderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      // The getter returns a fixed build string, and the setter discards its value, so a designer
      // can assign the property with no effect.
      get { return "SecureBlackbox 2022 [Build 8874]"; }
      set { }
    }

    /// <summary>
    /// These events are raised only through the matching Fire methods. Each Fire method first tests
    /// its event for null, so with no handler attached it builds no args and does nothing.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    [Description("Fires to report an error condition.")]
    public event OnErrorHandler OnError;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;

    [Description("Reports the signature validation result.")]
    public event OnSignatureValidatedHandler OnSignatureValidated;

    /// <summary>
    /// Null by default, in which case handlers run on whichever thread called the Fire method.
    /// </summary>
    private Control invoker;
    [DefaultValue((string)null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public Control InvokeThrough {
      // Marshalling happens only while this control reports InvokeRequired. Calls already on the
      // control's thread run handlers directly.
      get { return invoker; }
      set { invoker = value; }
    }
    
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot {
      // Reads and writes go through obj.O and obj.a. This property does not touch the private
      // syncObj field that the Fire methods lock while they wait.
      get { return obj.O(); }
      set { obj.a(value); }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        SamlreaderSupercoreInterceptEventArgs e = new SamlreaderSupercoreInterceptEventArgs();
        // Every args object gets obj.IP() as its Charset before its other fields are set.
        e.Charset = obj.IP();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          // When marshalling, BeginInvoke queues the handler on the control's thread. This thread
          // holds syncObj and calls zz.H with syncObj and 10 until IsCompleted is true. EndInvoke
          // then rethrows any handler exception here, so both the direct and the marshalled path
          // reach the same catch.
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult res = invoker.BeginInvoke(OnSupercoreIntercept, new Object[] { this, e });
              while (!res.IsCompleted)
                zz.H(syncObj, 10);
              invoker.EndInvoke(res);
            }
          }
          else OnSupercoreIntercept(this, e);
        } catch (Exception cbexception) {
          // A handler exception becomes a zi with code -1 and a message naming the event. OnError
          // is raised directly on the current thread, not through the invoker, using that zi's p()
          // and W() values, and the zi is then passed to obj.f.
          zi error = new zi(cbexception, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + cbexception.Message);
          if (OnError != null) {
            SamlreaderErrorEventArgs e2 = new SamlreaderErrorEventArgs();
            e2._ErrorCode = error.p();
            e2._Description = error.W();
            OnError(this, e2);
          }
          obj.f(error);
        }
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        SamlreaderErrorEventArgs e = new SamlreaderErrorEventArgs();
        e.Charset = obj.IP();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult res = invoker.BeginInvoke(OnError, new Object[] { this, e });
              while (!res.IsCompleted)
                zz.H(syncObj, 10);
              invoker.EndInvoke(res);
            }
          }
          else OnError(this, e);
        } catch (Exception cbexception) {
          // A throwing Error handler is not raised a second time. Its zi only goes to obj.f, so a
          // failure here cannot loop back into OnError.
          zi error = new zi(cbexception, -1, "An unhandled error occurred in the Error event handler: " + cbexception.Message);
          obj.f(error);
        }
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        SamlreaderNotificationEventArgs e = new SamlreaderNotificationEventArgs();
        e.Charset = obj.IP();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult res = invoker.BeginInvoke(OnNotification, new Object[] { this, e });
              while (!res.IsCompleted)
                zz.H(syncObj, 10);
              invoker.EndInvoke(res);
            }
          }
          else OnNotification(this, e);
        } catch (Exception cbexception) {
          zi error = new zi(cbexception, -1, "An unhandled error occurred in the Notification event handler: " + cbexception.Message);
          if (OnError != null) {
            SamlreaderErrorEventArgs e2 = new SamlreaderErrorEventArgs();
            e2._ErrorCode = error.p();
            e2._Description = error.W();
            OnError(this, e2);
          }
          obj.f(error);
        }
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
      if (OnSignatureFound != null) {
        SamlreaderSignatureFoundEventArgs e = new SamlreaderSignatureFoundEventArgs();
        e.Charset = obj.IP();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        // These reads sit outside the try block. With a handler attached, a null or empty array
        // throws straight to the caller before any handler runs.
        e._ValidateSignature = validateSignature[0];
        e._ValidateChain = validateChain[0];
        try {
          if ((invoker != null) && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult res = invoker.BeginInvoke(OnSignatureFound, new Object[] { this, e });
              while (!res.IsCompleted)
                zz.H(syncObj, 10);
              invoker.EndInvoke(res);
            }
          }
          else OnSignatureFound(this, e);
        } catch (Exception cbexception) {
          zi error = new zi(cbexception, -1, "An unhandled error occurred in the SignatureFound event handler: " + cbexception.Message);
          if (OnError != null) {
            SamlreaderErrorEventArgs e2 = new SamlreaderErrorEventArgs();
            e2._ErrorCode = error.p();
            e2._Description = error.W();
            OnError(this, e2);
          }
          obj.f(error);
        }
        // The write-back comes after the catch, and under marshalling e is the same object the
        // handler saw. For example, a handler that sets the chain flag in e to false and then
        // throws still leaves validateChain[0] false.
        validateSignature[0] = e._ValidateSignature;
        validateChain[0] = e._ValidateChain;
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
      if (OnSignatureValidated != null) {
        SamlreaderSignatureValidatedEventArgs e = new SamlreaderSignatureValidatedEventArgs();
        e.Charset = obj.IP();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._ValidationResult = validationResult;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock (syncObj) {
              IAsyncResult res = invoker.BeginInvoke(OnSignatureValidated, new Object[] { this, e });
              while (!res.IsCompleted)
                zz.H(syncObj, 10);
              invoker.EndInvoke(res);
            }
          }
          else OnSignatureValidated(this, e);
        } catch (Exception cbexception) {
          zi error = new zi(cbexception, -1, "An unhandled error occurred in the SignatureValidated event handler: " + cbexception.Message);
          if (OnError != null) {
            SamlreaderErrorEventArgs e2 = new SamlreaderErrorEventArgs();
            e2._ErrorCode = error.p();
            e2._Description = error.W();
            OnError(this, e2);
          }
          obj.f(error);
        }
      }
    }
  

/*<property group="5" name="Artifact" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLArtifact" setter="no">
Provides access to SAML artifact object.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Provides access to SAML artifact object.")]
    [ReadOnly(true)]
    public SAMLArtifact Artifact {
      // Each read asks obj.Cy() and wraps a non-null result in a new SAMLArtifact, so two reads
      // give distinct wrapper objects. Null passes through as null, and a zi becomes
      // SecureBlackboxSamlreaderException.
      get {
        try {
          Qca rval = obj.Cy();
          return (rval != null) ? new SAMLArtifact(rval) : null;
        } catch (zi ex54) {
          throw new SecureBlackboxSamlreaderException(ex54);
        }
      }
    }
    /// <summary>
    /// Returning false tells the designer never to write this property into generated code. The
    /// same applies to every ShouldSerialize method here that returns a constant false.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeArtifact() { return (false); }


/*<property group="5" name="AssertionIDRequest" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAssertionIDRequest" setter="no">
Provides access to parameters of AssertionIDRequest element of the message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Provides access to parameters of AssertionIDRequest element of the message.")]
    [ReadOnly(true)]
    public SAMLAssertionIDRequest AssertionIDRequest {
      // Same wrap-or-null pattern as Artifact, over obj.t().
      get {
        try {
          QTQ rval = obj.t();
          return (rval != null) ? new SAMLAssertionIDRequest(rval) : null;
        } catch (zi ex55) {
          throw new SecureBlackboxSamlreaderException(ex55);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeAssertionIDRequest() { return (false); }


/*<property group="4" name="AttrQueryAttributes" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAttributeList" setter="no">
Use this property to access the attribute query element of the message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Use this property to access the attribute query element of the message.")]
    public SAMLAttributeList AttrQueryAttributes {
      // List properties of this kind wrap with the extra arguments true and 0. They convert a zi
      // into SecureBlackboxException, not into SecureBlackboxSamlreaderException as the
      // single-object properties do.
      get {
        try {
          QTU rval = obj.CC();
          return (rval != null) ? new SAMLAttributeList(rval, true, 0) : null;
        } catch (zi ex56) {
          throw new SecureBlackboxException(ex56);
        }
      }
    }
  

/*<property group="5" name="AuthnQuery" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAuthnQuery" setter="no">
Use this property to access the AuthnQuery element of the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Use this property to access the AuthnQuery element of the SAML message.")]
    [ReadOnly(true)]
    public SAMLAuthnQuery AuthnQuery {
      get {
        try {
          // Same wrap-or-null pattern, over obj.CX().
          QcH rval = obj.CX();
          return (rval != null) ? new SAMLAuthnQuery(rval) : null;
        } catch (zi ex57) {
          throw new SecureBlackboxSamlreaderException(ex57);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeAuthnQuery() { return (false); }


/*<property group="5" name="AuthnRequest" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAuthnRequest" setter="no">
Use this property to access the AuthnRequest element of the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Use this property to access the AuthnRequest element of the SAML message.")]
    [ReadOnly(true)]
    public SAMLAuthnRequest AuthnRequest {
      get {
        try {
          // Same wrap-or-null pattern, over obj.CI().
          Qcx rval = obj.CI();
          return (rval != null) ? new SAMLAuthnRequest(rval) : null;
        } catch (zi ex58) {
          throw new SecureBlackboxSamlreaderException(ex58);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeAuthnRequest() { return (false); }


/*<property group="4" name="AuthnRequestConditions" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAssertionConditionList" setter="no">
Provides access to the AuthnRequest condition collection.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Provides access to the AuthnRequest condition collection.")]
    public SAMLAssertionConditionList AuthnRequestConditions {
      get {
        try {
          // List wrapper over obj.CF(), built with true and 0 like AttrQueryAttributes.
          QTs rval = obj.CF();
          return (rval != null) ? new SAMLAssertionConditionList(rval, true, 0) : null;
        } catch (zi ex59) {
          throw new SecureBlackboxException(ex59);
        }
      }
    }
  

/*<property group="4" name="AuthnRequestScopingIDPList" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLIDPEntryList" setter="no">
Provides access to the AuthnRequest scoping IDP list.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Provides access to the AuthnRequest scoping IDP list.")]
    public SAMLIDPEntryList AuthnRequestScopingIDPList {
      get {
        try {
          // List wrapper over obj.CV(), built with true and 0.
          QTH rval = obj.CV();
          return (rval != null) ? new SAMLIDPEntryList(rval, true, 0) : null;
        } catch (zi ex60) {
          throw new SecureBlackboxException(ex60);
        }
      }
    }
  

/*<property group="5" name="AuthzDecisionQuery" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAuthzDecisionQuery" setter="no">
Check this property to access the AuthzDecisionQuery element of the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Check this property to access the AuthzDecisionQuery element of the SAML message.")]
    [ReadOnly(true)]
    public SAMLAuthzDecisionQuery AuthzDecisionQuery {
      get {
        try {
          // Same wrap-or-null pattern, over obj.Cm().
          QTy rval = obj.Cm();
          return (rval != null) ? new SAMLAuthzDecisionQuery(rval) : null;
        } catch (zi ex61) {
          throw new SecureBlackboxSamlreaderException(ex61);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeAuthzDecisionQuery() { return (false); }


/*<property group="5" name="BlockedCertificates" attribs="16:50" type="nsoftware.SecureBlackbox.CertificateList" setter="yes">
The certificates that must be rejected as trust anchors.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("The certificates that must be rejected as trust anchors.")]
    public CertificateList BlockedCertificates {
      get {
        try {
          // Certificate lists are wrapped with false and 0, unlike the SAML lists that pass true.
          QnT rval = obj.ob();
          return (rval != null) ? new CertificateList(rval, false, 0) : null;
        } catch (zi ex62) {
          throw new SecureBlackboxException(ex62);
        }
      }
      set {
        try {
          // Null is forwarded as null. Otherwise the list's underlying object, cast to QnT, is
          // given to obj.PA, so obj receives the inner object and not the wrapper. An underlying
          // object of another type makes the cast throw InvalidCastException, which the zi catch
          // does not convert.
          obj.PA((value != null) ? (QnT)value.GetUnderlyingObject() : null);
        } catch (zi ex63) {
          throw new SecureBlackboxException(ex63);
        }
      }
    }
  

/*<property group="5" name="DecryptionCertificate" attribs="16:50" type="nsoftware.SecureBlackbox.Certificate" setter="yes">
Specifies a decryption certificate.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Specifies a decryption certificate.")]
    public Certificate DecryptionCertificate {
      get {
        try {
          // A new Certificate wrapper is built on each read, or null is returned when obj has
          // none.
          Qnc rval = obj.CR();
          return (rval != null) ? new Certificate(rval) : null;
        } catch (zi ex64) {
          throw new SecureBlackboxSamlreaderException(ex64);
        }
      }
      set {
        try {
          // value.Unwrap() supplies the inner certificate, and assigning null passes null to
          // obj.Pm.
          obj.Pm((value != null) ? value.Unwrap() : null);
        } catch (zi ex65) {
          throw new SecureBlackboxSamlreaderException(ex65);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeDecryptionCertificate() { return (!(this.DecryptionCertificate == null)); }


/*<property group="5" name="KnownCertificates" attribs="16:50" type="nsoftware.SecureBlackbox.CertificateList" setter="yes">
Additional certificates for chain validation.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Additional certificates for chain validation.")]
    public CertificateList KnownCertificates {
      get {
        try {
          // Read from obj.oD() and wrapped with false and 0.
          QnT rval = obj.oD();
          return (rval != null) ? new CertificateList(rval, false, 0) : null;
        } catch (zi ex66) {
          throw new SecureBlackboxException(ex66);
        }
      }
      set {
        try {
          // Uses the obj.d overload taking QnT, distinct from the bool overload that FIPSMode and
          // the constructor use.
          obj.d((value != null) ? (QnT)value.GetUnderlyingObject() : null);
        } catch (zi ex67) {
          throw new SecureBlackboxException(ex67);
        }
      }
    }
  

/*<property group="5" name="KnownCRLs" attribs="16:50" type="nsoftware.SecureBlackbox.CRLList" setter="yes">
Additional CRLs for chain validation.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Additional CRLs for chain validation.")]
    public CRLList KnownCRLs {
      get {
        try {
          // Read from obj.oA(). The setter casts the underlying object to Qnv for obj.PP, with
          // null passed as null.
          Qnv rval = obj.oA();
          return (rval != null) ? new CRLList(rval, false, 0) : null;
        } catch (zi ex68) {
          throw new SecureBlackboxException(ex68);
        }
      }
      set {
        try {
          obj.PP((value != null) ? (Qnv)value.GetUnderlyingObject() : null);
        } catch (zi ex69) {
          throw new SecureBlackboxException(ex69);
        }
      }
    }
  

/*<property group="5" name="KnownOCSPs" attribs="16:50" type="nsoftware.SecureBlackbox.OCSPResponseList" setter="yes">
Additional OCSP responses for chain validation.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Additional OCSP responses for chain validation.")]
    public OCSPResponseList KnownOCSPs {
      get {
        try {
          // Read from obj.om(). The setter casts the underlying object to QnH for obj.PV, with
          // null passed as null.
          QnH rval = obj.om();
          return (rval != null) ? new OCSPResponseList(rval, false, 0) : null;
        } catch (zi ex70) {
          throw new SecureBlackboxException(ex70);
        }
      }
      set {
        try {
          obj.PV((value != null) ? (QnH)value.GetUnderlyingObject() : null);
        } catch (zi ex71) {
          throw new SecureBlackboxException(ex71);
        }
      }
    }
  

/*<property group="5" name="LogoutRequest" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLLogoutRequest" setter="no">
Use this property to access the LogoutRequest element of the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Use this property to access the LogoutRequest element of the SAML message.")]
    [ReadOnly(true)]
    public SAMLLogoutRequest LogoutRequest {
      get {
        try {
          // Same wrap-or-null pattern, over obj.CQ().
          QTn rval = obj.CQ();
          return (rval != null) ? new SAMLLogoutRequest(rval) : null;
        } catch (zi ex72) {
          throw new SecureBlackboxSamlreaderException(ex72);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeLogoutRequest() { return (false); }


/*<property group="5" name="ManageNameIDRequest" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLManageNameIDRequest" setter="no">
Use this property to access the ManageNameIDRequest element of the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Use this property to access the ManageNameIDRequest element of the SAML message.")]
    [ReadOnly(true)]
    public SAMLManageNameIDRequest ManageNameIDRequest {
      get {
        try {
          // Same wrap-or-null pattern, over obj.R().
          Qcp rval = obj.R();
          return (rval != null) ? new SAMLManageNameIDRequest(rval) : null;
        } catch (zi ex73) {
          throw new SecureBlackboxSamlreaderException(ex73);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeManageNameIDRequest() { return (false); }


/*<property group="5" name="NameIDMappingRequest" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLNameIDMappingRequest" setter="no">
Use this property to access the NameIDMappingRequest element of the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Use this property to access the NameIDMappingRequest element of the SAML message.")]
    [ReadOnly(true)]
    public SAMLNameIDMappingRequest NameIDMappingRequest {
      get {
        try {
          // Same wrap-or-null pattern, over obj.Cb().
          Qcm rval = obj.Cb();
          return (rval != null) ? new SAMLNameIDMappingRequest(rval) : null;
        } catch (zi ex74) {
          throw new SecureBlackboxSamlreaderException(ex74);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeNameIDMappingRequest() { return (false); }


/*<property group="4" name="PinnedAssertionAttributes" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAttributeList" setter="no">
Contains a list of attributes included in the pinned assertion.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Contains a list of attributes included in the pinned assertion.")]
    public SAMLAttributeList PinnedAssertionAttributes {
      get {
        try {
          // List wrapper over obj.Cp(), built with true and 0.
          QTU rval = obj.Cp();
          return (rval != null) ? new SAMLAttributeList(rval, true, 0) : null;
        } catch (zi ex75) {
          throw new SecureBlackboxException(ex75);
        }
      }
    }
  

/*<property group="4" name="PinnedAssertionConditions" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAssertionConditionList" setter="no">
Contains a list of conditions included in the pinned assertion.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Contains a list of conditions included in the pinned assertion.")]
    public SAMLAssertionConditionList PinnedAssertionConditions {
      get {
        try {
          // List wrapper over obj.g(), built with true and 0.
          QTs rval = obj.g();
          return (rval != null) ? new SAMLAssertionConditionList(rval, true, 0) : null;
        } catch (zi ex76) {
          throw new SecureBlackboxException(ex76);
        }
      }
    }
  

/*<property group="5" name="PinnedAssertionInfo" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAssertionInfo" setter="no">
Contains information about the pinned assertion.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Contains information about the pinned assertion.")]
    [ReadOnly(true)]
    public SAMLAssertionInfo PinnedAssertionInfo {
      get {
        try {
          // Same wrap-or-null pattern, over obj.Cn().
          Qci rval = obj.Cn();
          return (rval != null) ? new SAMLAssertionInfo(rval) : null;
        } catch (zi ex77) {
          throw new SecureBlackboxSamlreaderException(ex77);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializePinnedAssertionInfo() { return (false); }


/*<property group="4" name="PinnedAssertionStatements" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLAssertionStatementList" setter="no">
Provides the details of statements included with the assertion.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Provides the details of statements included with the assertion.")]
    public SAMLAssertionStatementList PinnedAssertionStatements {
      get {
        try {
          // List wrapper over obj.Co(), built with true and 0.
          QTK rval = obj.Co();
          return (rval != null) ? new SAMLAssertionStatementList(rval, true, 0) : null;
        } catch (zi ex78) {
          throw new SecureBlackboxException(ex78);
        }
      }
    }
  

/*<property group="4" name="PinnedAssertionSubjectConfirmations" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLSubjectConfirmationList" setter="no">
Contains the details of subject confirmations included with the assertion.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Contains the details of subject confirmations included with the assertion.")]
    public SAMLSubjectConfirmationList PinnedAssertionSubjectConfirmations {
      get {
        try {
          // List wrapper over obj.p(), built with true and 0.
          QTp rval = obj.p();
          return (rval != null) ? new SAMLSubjectConfirmationList(rval, true, 0) : null;
        } catch (zi ex79) {
          throw new SecureBlackboxException(ex79);
        }
      }
    }
  

/*<property group="5" name="POSTBinding" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLPOSTBinding" setter="no">
Provides access to the details of the POST binding.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Provides access to the details of the POST binding.")]
    [ReadOnly(true)]
    public SAMLPOSTBinding POSTBinding {
      get {
        try {
          // Same wrap-or-null pattern, over obj.CZ().
          QTG rval = obj.CZ();
          return (rval != null) ? new SAMLPOSTBinding(rval) : null;
        } catch (zi ex80) {
          throw new SecureBlackboxSamlreaderException(ex80);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializePOSTBinding() { return (false); }


/*<property group="5" name="Proxy" attribs="16:34" type="nsoftware.SecureBlackbox.ProxySettings" setter="no">
The proxy server settings.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("SAMLReader")]
    [Description("The proxy server settings.")]
    [ReadOnly(true)]
    public ProxySettings Proxy {
      // Shown in the property grid with Content serialization, but ShouldSerializeProxy returns
      // false, so nothing is written. With no setter, the property itself cannot be replaced.
      get {
        try {
          Dv rval = obj.oU();
          return (rval != null) ? new ProxySettings(rval) : null;
        } catch (zi ex81) {
          throw new SecureBlackboxSamlreaderException(ex81);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeProxy() { return (false); }


/*<property group="5" name="RedirectBinding" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLRedirectBinding" setter="no">
Provides the details of the Redirect binding.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Provides the details of the Redirect binding.")]
    [ReadOnly(true)]
    public SAMLRedirectBinding RedirectBinding {
      get {
        try {
          // Same wrap-or-null pattern, over obj.Ct().
          QTO rval = obj.Ct();
          return (rval != null) ? new SAMLRedirectBinding(rval) : null;
        } catch (zi ex82) {
          throw new SecureBlackboxSamlreaderException(ex82);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeRedirectBinding() { return (false); }


/*<property group="5" name="RedirectBindingCertificate" attribs="16:50" type="nsoftware.SecureBlackbox.Certificate" setter="yes">
Sets the certificate for validating the signature over the redirect binding.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Sets the certificate for validating the signature over the redirect binding.")]
    public Certificate RedirectBindingCertificate {
      get {
        try {
          // Read from obj.Cg(). The setter unwraps the certificate for obj.PN, and null clears it.
          Qnc rval = obj.Cg();
          return (rval != null) ? new Certificate(rval) : null;
        } catch (zi ex83) {
          throw new SecureBlackboxSamlreaderException(ex83);
        }
      }
      set {
        try {
          obj.PN((value != null) ? value.Unwrap() : null);
        } catch (zi ex84) {
          throw new SecureBlackboxSamlreaderException(ex84);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeRedirectBindingCertificate() { return (!(this.RedirectBindingCertificate == null)); }


/*<property group="5" name="Response" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLResponse" setter="no">
Use this property to access the details of the SAML response element.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Use this property to access the details of the SAML response element.")]
    [ReadOnly(true)]
    public SAMLResponse Response {
      get {
        try {
          // Same wrap-or-null pattern, over obj.CE().
          Qcs rval = obj.CE();
          return (rval != null) ? new SAMLResponse(rval) : null;
        } catch (zi ex85) {
          throw new SecureBlackboxSamlreaderException(ex85);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeResponse() { return (false); }


/*<property group="5" name="SigningCertificate" attribs="16:34" type="nsoftware.SecureBlackbox.Certificate" setter="no">
The certificate of the signature creator.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("The certificate of the signature creator.")]
    [ReadOnly(true)]
    public Certificate SigningCertificate {
      get {
        try {
          // Read-only wrapper over obj.S(), returning null when obj reports no certificate.
          Qnc rval = obj.S();
          return (rval != null) ? new Certificate(rval) : null;
        } catch (zi ex86) {
          throw new SecureBlackboxSamlreaderException(ex86);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeSigningCertificate() { return (false); }


/*<property group="5" name="SocketSettings" attribs="16:34" type="nsoftware.SecureBlackbox.SocketSettings" setter="no">
Manages network connection settings.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("SAMLReader")]
    [Description("Manages network connection settings.")]
    [ReadOnly(true)]
    public SocketSettings SocketSettings {
      get {
        try {
          // Same Content-but-not-serialized arrangement as Proxy, over obj.oL().
          Db rval = obj.oL();
          return (rval != null) ? new SocketSettings(rval) : null;
        } catch (zi ex87) {
          throw new SecureBlackboxSamlreaderException(ex87);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeSocketSettings() { return (false); }


/*<property group="4" name="SubjectConfirmations" attribs="16:34" type="nsoftware.SecureBlackbox.SAMLSubjectConfirmationList" setter="no">
Returns a list of subject confirmations from the SubjectQuery element.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("Returns a list of subject confirmations from the SubjectQuery element.")]
    public SAMLSubjectConfirmationList SubjectConfirmations {
      get {
        try {
          // List wrapper over obj.Q(), built with true and 0, with its zi converted to
          // SecureBlackboxException.
          QTp rval = obj.Q();
          return (rval != null) ? new SAMLSubjectConfirmationList(rval, true, 0) : null;
        } catch (zi ex88) {
          throw new SecureBlackboxException(ex88);
        }
      }
    }
  

/*<property group="5" name="TLSSettings" attribs="16:34" type="nsoftware.SecureBlackbox.TLSSettings" setter="no">
Manages TLS layer settings.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("SAMLReader")]
    [Description("Manages TLS layer settings.")]
    [ReadOnly(true)]
    public TLSSettings TLSSettings {
      get {
        try {
          // Same Content-but-not-serialized arrangement as Proxy, over obj.oX().
          zQ rval = obj.oX();
          return (rval != null) ? new TLSSettings(rval) : null;
        } catch (zi ex89) {
          throw new SecureBlackboxSamlreaderException(ex89);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
  	private bool ShouldSerializeTLSSettings() { return (false); }


/*<property group="5" name="TrustedCertificates" attribs="16:50" type="nsoftware.SecureBlackbox.CertificateList" setter="yes">
A list of trusted certificates for chain validation.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [Description("A list of trusted certificates for chain validation.")]
    public CertificateList TrustedCertificates {
      get {
        try {
          // Read from obj.oK(). The setter gives the QnT underlying object to obj.K, an overload
          // distinct from the no-argument K used by InResponseTo.
          QnT rval = obj.oK();
          return (rval != null) ? new CertificateList(rval, false, 0) : null;
        } catch (zi ex90) {
          throw new SecureBlackboxException(ex90);
        }
      }
      set {
        try {
          obj.K((value != null) ? (QnT)value.GetUnderlyingObject() : null);
        } catch (zi ex91) {
          throw new SecureBlackboxException(ex91);
        }
      }
    }
  

/*<property  name="ArtifactResolveQuery" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the content of the ArtifactResolve query.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the content of the ArtifactResolve query.")]
    [ReadOnly(true)]
    public string ArtifactResolveQuery {
      get {
        try {
          // Scalar getters return obj's value unchanged and add only the zi-to-exception
          // conversion. Other exception types pass through as they are.
          return obj.CK();
        } catch (zi ex92) {
          throw new SecureBlackboxSamlreaderException(ex92);
        }
      }
    }
  

/*<property  name="AssertionCount" attribs="16:50" type="Integer" setter="no" default="0">
Returns the number of assertions in the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue(0)]
    [Description("Returns the number of assertions in the SAML message.")]
    [ReadOnly(true)]
    public int AssertionCount {
      get {
        try {
          // Read from obj.CS(). PinAssertion and PinAdviceAssertion forward their indices without
          // comparing them to this count.
          return obj.CS();
        } catch (zi ex93) {
          throw new SecureBlackboxSamlreaderException(ex93);
        }
      }
    }
  

/*<property name="Binding" attribs="16:18" type="nsoftware.SecureBlackbox.SamlreaderBindings" setter="no" default="nsoftware.SecureBlackbox.SamlreaderBindings.csbtNone">
Returns the SAML message binding type.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [Category("SAMLReader")]
    [DefaultValue(SamlreaderBindings.csbtNone)]
    [Description("Returns the SAML message binding type.")]
    [ReadOnly(true)]
    public SamlreaderBindings Binding {
      get {
        try {
          // The int from obj.CD() is cast to the enum without any check, so a value with no named
          // member comes back as an unnamed enum value and not as an error.
          return (SamlreaderBindings) obj.CD();
        } catch (zi ex94) {
          throw new SecureBlackboxSamlreaderException(ex94);
        }
      }
    }
  

/*<property  name="ChainValidationDetails" attribs="16:50" type="Integer" setter="no" default="0">
The details of a certificate chain validation outcome.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue(0)]
    [Description("The details of a certificate chain validation outcome.")]
    [ReadOnly(true)]
    public int ChainValidationDetails {
      get {
        try {
          // Raw int from obj.oo(), not mapped to any enum here.
          return obj.oo();
        } catch (zi ex95) {
          throw new SecureBlackboxSamlreaderException(ex95);
        }
      }
    }
  

/*<property name="ChainValidationResult" attribs="16:50" type="nsoftware.SecureBlackbox.SamlreaderChainValidationResults" setter="no" default="nsoftware.SecureBlackbox.SamlreaderChainValidationResults.cvtValid">
The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue(SamlreaderChainValidationResults.cvtValid)]
    [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
    [ReadOnly(true)]
    public SamlreaderChainValidationResults ChainValidationResult {
      get {
        try {
          // Cast from obj.oC() without validation, as with Binding.
          return (SamlreaderChainValidationResults) obj.oC();
        } catch (zi ex96) {
          throw new SecureBlackboxSamlreaderException(ex96);
        }
      }
    }
  

/*<property  name="Consent" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the Consent parameter of the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the Consent parameter of the SAML message.")]
    [ReadOnly(true)]
    public string Consent {
      get {
        try {
          // Read from obj.Z().
          return obj.Z();
        } catch (zi ex97) {
          throw new SecureBlackboxSamlreaderException(ex97);
        }
      }
    }
  

/*<property  name="Destination" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the Destination parameter of the SAML message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the Destination parameter of the SAML message.")]
    [ReadOnly(true)]
    public string Destination {
      get {
        try {
          // Read from obj.b().
          return obj.b();
        } catch (zi ex98) {
          throw new SecureBlackboxSamlreaderException(ex98);
        }
      }
    }
  

/*<property name="FIPSMode" attribs="17:50" type="Boolean" setter="yes" default="false">
Reserved.
*/
    [Category("SAMLReader")]
    [DefaultValue(false)]
    [Description("Reserved.")]
    [Browsable(true)]
    public bool FIPSMode {
      get {
        try {
          // Reads and writes go through the bool overloads of obj.d, the same setter the
          // constructor calls to start this value at false.
          return obj.d();
        } catch (zi ex99) {
          throw new SecureBlackboxSamlreaderException(ex99);
        }
      }
      set {
        try {
          obj.d(value);
        } catch (zi ex100) {
          throw new SecureBlackboxSamlreaderException(ex100);
        }
      }
    }
  

/*<property  name="ID" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the ID of the processed message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the ID of the processed message.")]
    [ReadOnly(true)]
    public string ID {
      get {
        try {
          // Read from obj.CU().
          return obj.CU();
        } catch (zi ex101) {
          throw new SecureBlackboxSamlreaderException(ex101);
        }
      }
    }
  

/*<property name="IgnoreChainValidationErrors" attribs="16:50" type="Boolean" setter="yes" default="false">
Makes the component tolerant to chain validation errors.
*/
    [Category("SAMLReader")]
    [DefaultValue(false)]
    [Description("Makes the component tolerant to chain validation errors.")]
    [Browsable(true)]
    public bool IgnoreChainValidationErrors {
      get {
        try {
          // Read from obj.oI() and written through obj.Ph, the call the constructor uses to start
          // this value at false.
          return obj.oI();
        } catch (zi ex102) {
          throw new SecureBlackboxSamlreaderException(ex102);
        }
      }
      set {
        try {
          obj.Ph(value);
        } catch (zi ex103) {
          throw new SecureBlackboxSamlreaderException(ex103);
        }
      }
    }
  

/*<property name="InputType" attribs="16:18" type="nsoftware.SecureBlackbox.SamlreaderInputTypes" setter="no" default="nsoftware.SecureBlackbox.SamlreaderInputTypes.cstyNone">
Returns the type of the processed message.
*/
    [Category("SAMLReader")]
    [DefaultValue(SamlreaderInputTypes.cstyNone)]
    [Description("Returns the type of the processed message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public SamlreaderInputTypes InputType {
      get {
        try {
          // Cast from obj.oH() without validation.
          return (SamlreaderInputTypes) obj.oH();
        } catch (zi ex104) {
          throw new SecureBlackboxSamlreaderException(ex104);
        }
      }
    }
  

/*<property  name="InputTypeString" attribs="16:18" type="String" setter="no" default="&quot;&quot;">
Returns the type of the processed message, as an original string.
*/
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the type of the processed message, as an original string.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public string InputTypeString {
      get {
        try {
          // Read from obj.E(), as a string alongside the enum form InputType.
          return obj.E();
        } catch (zi ex105) {
          throw new SecureBlackboxSamlreaderException(ex105);
        }
      }
    }
  

/*<property  name="InResponseTo" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the in-response-to parameter of the message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the in-response-to parameter of the message.")]
    [ReadOnly(true)]
    public string InResponseTo {
      get {
        try {
          // The no-argument obj.K(), separate from the K(QnT) overload that TrustedCertificates
          // uses.
          return obj.K();
        } catch (zi ex106) {
          throw new SecureBlackboxSamlreaderException(ex106);
        }
      }
    }
  

/*<property  name="IssueInstant" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the issue time of the message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the issue time of the message.")]
    [ReadOnly(true)]
    public string IssueInstant {
      get {
        try {
          // Read from obj.J() as a string, with no date parsing here.
          return obj.J();
        } catch (zi ex107) {
          throw new SecureBlackboxSamlreaderException(ex107);
        }
      }
    }
  

/*<property  name="Issuer" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the issuer of the message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the issuer of the message.")]
    [ReadOnly(true)]
    public string Issuer {
      get {
        try {
          // Read from obj.n().
          return obj.n();
        } catch (zi ex108) {
          throw new SecureBlackboxSamlreaderException(ex108);
        }
      }
    }
  

/*<property name="OfflineMode" attribs="16:50" type="Boolean" setter="yes" default="false">
Switches the component to the offline mode.
*/
    [Category("SAMLReader")]
    [DefaultValue(false)]
    [Description("Switches the component to the offline mode.")]
    [Browsable(true)]
    public bool OfflineMode {
      get {
        try {
          // Read from obj.oE() and written through obj.Po, which the constructor calls with false.
          return obj.oE();
        } catch (zi ex109) {
          throw new SecureBlackboxSamlreaderException(ex109);
        }
      }
      set {
        try {
          obj.Po(value);
        } catch (zi ex110) {
          throw new SecureBlackboxSamlreaderException(ex110);
        }
      }
    }
  

/*<property  name="PinnedAssertionIssuer" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the pinned assertion issuer.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the pinned assertion issuer.")]
    [ReadOnly(true)]
    public string PinnedAssertionIssuer {
      get {
        try {
          // Read from obj.Cw().
          return obj.Cw();
        } catch (zi ex111) {
          throw new SecureBlackboxSamlreaderException(ex111);
        }
      }
    }
  

/*<property  name="PinnedAssertionSubjectID" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the pinned assertion subject.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the pinned assertion subject.")]
    [ReadOnly(true)]
    public string PinnedAssertionSubjectID {
      get {
        try {
          // Read from obj.V().
          return obj.V();
        } catch (zi ex112) {
          throw new SecureBlackboxSamlreaderException(ex112);
        }
      }
    }
  

/*<property name="Profile" attribs="16:50" type="String" setter="yes" default="&quot;&quot;">
Specifies a pre-defined profile to apply when creating the signature.
*/
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    [Browsable(true)]
    public string Profile {
      get {
        try {
          // The getter reads through obj cast to QTx, while the setter calls the string overload
          // obj.H, which the constructor uses to start Profile empty. The cast throws
          // InvalidCastException if obj is not a QTx.
          return ((QTx)obj).Q();
        } catch (zi ex113) {
          throw new SecureBlackboxSamlreaderException(ex113);
        }
      }
      set {
        try {
          obj.H(value);
        } catch (zi ex114) {
          throw new SecureBlackboxSamlreaderException(ex114);
        }
      }
    }
  

/*<property name="SignatureValidationResult" attribs="16:50" type="nsoftware.SecureBlackbox.SamlreaderSignatureValidationResults" setter="no" default="nsoftware.SecureBlackbox.SamlreaderSignatureValidationResults.xsvValid">
Contains the signature validation result.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue(SamlreaderSignatureValidationResults.xsvValid)]
    [Description("Contains the signature validation result.")]
    [ReadOnly(true)]
    public SamlreaderSignatureValidationResults SignatureValidationResult {
      get {
        try {
          // Cast from obj.oF() without validation.
          return (SamlreaderSignatureValidationResults) obj.oF();
        } catch (zi ex115) {
          throw new SecureBlackboxSamlreaderException(ex115);
        }
      }
    }
  

/*<property  name="Signed" attribs="16:50" type="Boolean" setter="no" default="false">
Returns true it the message is signed.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue(false)]
    [Description("Returns true it the message is signed.")]
    [ReadOnly(true)]
    public bool Signed {
      get {
        try {
          // Read from obj.CA().
          return obj.CA();
        } catch (zi ex116) {
          throw new SecureBlackboxSamlreaderException(ex116);
        }
      }
    }
  

/*<property  name="SubjectID" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns the subject of the message.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns the subject of the message.")]
    [ReadOnly(true)]
    public string SubjectID {
      get {
        try {
          // Read from obj.U().
          return obj.U();
        } catch (zi ex117) {
          throw new SecureBlackboxSamlreaderException(ex117);
        }
      }
    }
  

/*<property name="UseBinding" attribs="16:50" type="Boolean" setter="yes" default="false">
Enables or disables automated binding processing.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue(false)]
    [Description("Enables or disables automated binding processing.")]
    public bool UseBinding {
      get {
        try {
          // The constructor does not set this, so its starting value is whatever obj holds. The
          // DefaultValue attribute only guides the designer.
          return obj.CJ();
        } catch (zi ex118) {
          throw new SecureBlackboxSamlreaderException(ex118);
        }
      }
      set {
        try {
          obj.PT(value);
        } catch (zi ex119) {
          throw new SecureBlackboxSamlreaderException(ex119);
        }
      }
    }
  

/*<property name="ValidateSignatures" attribs="16:50" type="Boolean" setter="yes" default="true">
Enables or disables automated signature validation.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue(true)]
    [Description("Enables or disables automated signature validation.")]
    public bool ValidateSignatures {
      get {
        try {
          // Also left at obj's own starting value. The DefaultValue of true is only a designer
          // hint, and writes go through obj.Pb.
          return obj.CL();
        } catch (zi ex120) {
          throw new SecureBlackboxSamlreaderException(ex120);
        }
      }
      set {
        try {
          obj.Pb(value);
        } catch (zi ex121) {
          throw new SecureBlackboxSamlreaderException(ex121);
        }
      }
    }
  

/*<property  name="ValidationLog" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Contains the complete log of the certificate validation routine.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Contains the complete log of the certificate validation routine.")]
    [ReadOnly(true)]
    public string ValidationLog {
      get {
        try {
          // Read from obj.oQ().
          return obj.oQ();
        } catch (zi ex122) {
          throw new SecureBlackboxSamlreaderException(ex122);
        }
      }
    }
  

/*<property name="ValidationMoment" attribs="16:50" type="String" setter="yes" default="&quot;&quot;">
The time point at which chain validity is to be established.
*/
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("The time point at which chain validity is to be established.")]
    [Browsable(true)]
    public string ValidationMoment {
      get {
        try {
          // Read from obj.oy() and written through obj.Pq, which the constructor calls with an
          // empty string.
          return obj.oy();
        } catch (zi ex123) {
          throw new SecureBlackboxSamlreaderException(ex123);
        }
      }
      set {
        try {
          obj.Pq(value);
        } catch (zi ex124) {
          throw new SecureBlackboxSamlreaderException(ex124);
        }
      }
    }
  

/*<property  name="Version" attribs="16:50" type="String" setter="no" default="&quot;&quot;">
Returns SAML content version string.
*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("SAMLReader")]
    [DefaultValue("")]
    [Description("Returns SAML content version string.")]
    [ReadOnly(true)]
    public string Version {
      get {
        try {
          // Read from obj.CH().
          return obj.CH();
        } catch (zi ex125) {
          throw new SecureBlackboxSamlreaderException(ex125);
        }
      }
    }
  

/*<method name="CompareIDs" returns="Boolean">
Compares two SAML or XML response IDs for being equal or alphabetically higher.
<param name="ID1" type="String">
ID to compare to.
</param>
<param name="ID2" type="String">
ID to compare with.
</param>
*/
    public bool CompareIDs(string ID1, string ID2) {
      // Like each public method below, this runs the deferred license step first. When rtk_pass is
      // false, it calls f.L with the current rtk, which may be null, and then sets the flag so
      // later calls skip it. If f.L throws, the flag stays false and the next call tries again.
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // Both IDs go to obj.LB unchanged, and null handling is left to obj.
        return obj.LB(ID1, ID2);
      } catch (zi ex126) {
        throw new SecureBlackboxSamlreaderException(ex126);
      }
    }
  

/*<method name="Config">
Sets or retrieves a configuration setting.
<param name="configurationString" type="String">
A configuration string.
</param>
*/
    public string Config(string configurationString) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      // An exact, case-sensitive match on "NodeID" is answered from r.A() without touching obj.
      // Every other string, including null, goes to obj through its zp view.
      if (configurationString == "NodeID") {
        return r.A();
      }
      else {
        try {
          return ((zp)obj).S(configurationString);
        } catch (zi ex127) {
          throw new SecureBlackboxSamlreaderException(ex127);
        }
      }
    }
  

/*<method name="DoAction" returns="String">
Performs a supplementary action on the component.
<param name="actionID" type="String">
ID of the action to perform.
</param>
<param name="actionParams" type="String">
Action parameters.
</param>
*/
    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // actionID and actionParams are forwarded unchanged to obj.kA, and its string result is
        // returned as is.
        return obj.kA(actionID, actionParams);
      } catch (zi ex128) {
        throw new SecureBlackboxSamlreaderException(ex128);
      }
    }
  

/*<method name="GetIDProp" returns="String">
Queries the properties of the SAML or XML ID.
<param name="ID" type="String">
ID to query data from.
</param>
<param name="propName" type="String">
Property name.
</param>
*/
    public string GetIDProp(string ID, string propName) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // Forwards to obj.LD with both arguments as given.
        return obj.LD(ID, propName);
      } catch (zi ex129) {
        throw new SecureBlackboxSamlreaderException(ex129);
      }
    }
  

/*<method name="Open">
Populates the component from a SAML content.
<param name="input" type="String">
SAML message text.
</param>
*/
    public void Open(string input) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // The text is forwarded to obj.PF. A zi raised while the message is processed becomes
        // SecureBlackboxSamlreaderException.
        obj.PF(input);
      } catch (zi ex130) {
        throw new SecureBlackboxSamlreaderException(ex130);
      }
    }
  

/*<method name="OpenBytes">
Populates the component from a byte array containing the SAML message.
<param name="inputBytes" type="Byte[]">
SAML message body.
</param>
*/
    public void OpenBytes(byte[] inputBytes) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // The byte array is forwarded to obj.Pr as is, and this wrapper neither copies nor checks
        // it.
        obj.Pr(inputBytes);
      } catch (zi ex131) {
        throw new SecureBlackboxSamlreaderException(ex131);
      }
    }
  

/*<method name="OpenFile">
Populates the component from the specified file.
<param name="inputFile" type="String">
The path to the input file.
</param>
*/
    public void OpenFile(string inputFile) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // Only the path is passed. Opening and reading the file happen in obj, and only zi
        // failures are converted.
        obj.Pc(inputFile);
      } catch (zi ex132) {
        throw new SecureBlackboxSamlreaderException(ex132);
      }
    }
  

/*<method name="OpenStream">
Populates the component from the specified stream.
<param name="inStrm" type="System.IO.Stream">
Stream containing the message body.
</param>
*/
    public void OpenStream(System.IO.Stream inStrm) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // The stream goes to obj.Pe as given, and this wrapper neither rewinds nor closes it.
        obj.Pe(inStrm);
      } catch (zi ex133) {
        throw new SecureBlackboxSamlreaderException(ex133);
      }
    }
  

/*<method name="PinAdviceAssertion">
Assumes subsequent processing to be performed within the context of the given assertion, which belongs to the Advice element of this assertion.
<param name="assertionIndex" type="Integer">
The index of the assertion.
</param>
<param name="adviceAssertionIndex" type="Integer">
The index of the Advice assertion.
</param>
*/
    public void PinAdviceAssertion(int assertionIndex, int adviceAssertionIndex) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // Both indices go to the two-int overload of obj.H, separate from the string overload that
        // Profile uses.
        obj.H(assertionIndex, adviceAssertionIndex);
      } catch (zi ex134) {
        throw new SecureBlackboxSamlreaderException(ex134);
      }
    }
  

/*<method name="PinAssertion">
Assumes subsequent processing to be performed within the context of the given assertion.
<param name="assertionIndex" type="Integer">
The index of the pinned assertion.
</param>
*/
    public void PinAssertion(int assertionIndex) {
      if (!rtk_pass) {
        f.L(787, typeof(Samlreader), rtk);
        rtk_pass = true;
      }
      try {
        // The index goes to obj.Pw unchecked, so an out-of-range value surfaces only as whatever
        // obj raises, with a zi converted to SecureBlackboxSamlreaderException.
        obj.Pw(assertionIndex);
      } catch (zi ex135) {
        throw new SecureBlackboxSamlreaderException(ex135);
      }
    }
  }
}
