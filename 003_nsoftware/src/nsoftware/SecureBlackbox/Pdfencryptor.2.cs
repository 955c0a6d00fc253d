/*
 * Pdfencryptor is a designer-friendly component that encrypts a PDF document. It holds one inner
 * sbx220w.QKm object, built with a shared syncObj, and each property simply forwards to a getter
 * or setter on that object. Any sbx220w.zi raised there is rethrown as
 * SecureBlackboxPdfencryptorException. The constructor sets the inner defaults and then chooses
 * one of several license paths. Config, DoAction and Encrypt each run a one-time f.L call when no
 * path has set rtk_pass. The Fire* methods raise the public events, marshalling them through the
 * InvokeThrough control when needed, and send handler exceptions to OnError and then to obj.f.
 * Callers set the input, output and encryption properties first, then call Encrypt.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using sbx220w;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Property editor behind the About entry in the designer; EditValue hands its arguments to the
/// inherited X together with 793, the same code the component passes to f.L and f.S.
/// </summary>
[ComVisible(false)]
public class AboutPdfencryptorTypeEditor : sbx220w.n {
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
  {
    return X(793, context, provider, value);
  }
}

#region Pdfencryptor Component
[DefaultEvent("OnNotification")]
[LicenseProvider(typeof(PdfencryptorExtraValues))]
public class Pdfencryptor : Component, IDisposable, sbx220w.QKs, sbx220w.za
{
  /// <summary>
  /// Private static token passed to LicenseManager.LockContext and UnlockContext, so only code
  /// holding it can unlock the temporary context while Validate runs.
  /// </summary>
  private static readonly object licenseManagerLock = new Object();

  /// <summary>
  /// Inner object that every property, action and event argument is read from or written to; it is
  /// created once in the constructor and disposed in MyDispose.
  /// </summary>
  private sbx220w.QKm obj;
  /// <summary>
  /// Lock object given to the inner object at construction and held by the Fire* methods while they
  /// wait for a marshalled handler.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime license key, either passed to the constructor or cached by RuntimeLicense; null means
  /// none is known yet.
  /// </summary>
  private string rtk;
  /// <summary>
  /// License object returned by LicenseManager.Validate on the default constructor path; it stays
  /// null on the other paths.
  /// </summary>
  private System.ComponentModel.License lob;

  private static object GetHttpContextBase()
  {
    return null;
  }

  static object httpCtx = null;

  /// <summary>
  /// Returns httpCtx when it is set and otherwise GetHttpContextBase(); any exception is swallowed
  /// and gives null, which makes the constructor skip the web-context license branch.
  /// </summary>
  private static object GetHttpContext()
  {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch {
      return null;
    }
  }

  public Pdfencryptor() : this(null, null)
  {
  }

  public Pdfencryptor(string rtk) : this(null, rtk)
  {
  }

  public Pdfencryptor(IContainer container) : this(container, null)
  {
  }

  /// <summary>
  /// Set once some license path has run; Config, DoAction and Encrypt check it so that f.L is
  /// called at most once per instance.
  /// </summary>
  private bool rtk_pass = false;
  
  public Pdfencryptor(IContainer container, string rtk)
  {
    // The container is registered first, so the container owns and disposes this component even if
    // a later step in the constructor throws.
    if (container != null) {
      container.Add(this);
    }

    c.L();

    try {
      syncObj = new object();
      // The calls that follow put the inner object into the states that the DefaultValue
      // attributes declare: i is the EncryptionAlgorithm setter, V is EncryptMetadata, d(bool) is
      // FIPSMode, and Y, W, n and R are InputFile, OutputFile, OwnerPassword and UserPassword. A
      // zi thrown here is swallowed, so construction still goes on to the license step.
      obj = new sbx220w.QKm(this, syncObj);
      obj.i("AES256");
      obj.V(true);
      obj.d(false);
      obj.Y("");
      obj.W("");
      obj.n("");
      obj.R("");
    }
    catch (sbx220w.zi) {}

    // Only one license branch runs, tried in this order: Qyy.H(), then an explicit key, then a
    // non-null HTTP context at runtime, and last the standard LicenseManager validation.
    if (Qyy.H()) {
      rtk_pass = true;
    }
    else if (rtk != null) {
      this.rtk = rtk;

      // An explicit key is registered through f.L right away and rtk_pass is set, so later method
      // calls do not repeat the registration.
      f.L(793, typeof(Pdfencryptor), rtk);
      rtk_pass = true;

      c.A(rtk);

    }
    else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Monitor.Enter on the LicenseManager type stops other callers of this code from swapping
      // CurrentContext at the same time; lp_taken makes sure Exit runs only if the lock was really
      // acquired.
      bool lp_taken = false;
      try {
        Monitor.Enter(typeof(System.ComponentModel.LicenseManager), ref lp_taken);
        System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;

        try {
          // Validation runs under a temporary O context, and the previous context is restored in
          // the finally block. Exceptions are swallowed, so on this path lob stays null and no
          // exception reaches the caller.
          System.ComponentModel.LicenseManager.CurrentContext = new O();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(Pdfencryptor), this);
        } catch (Exception) {
        } finally {
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = oldContext;
        }
      } finally {
        if (lp_taken) Monitor.Exit(typeof(System.ComponentModel.LicenseManager));
      }
    }
    else {
      // Standard path: LicenseManager.Validate throws if validation fails, and the license it
      // returns is kept so MyDispose can release it.
      this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Pdfencryptor), this);
    }
  }

  private void MyDispose()
  {
    // lob is set to null after disposal, so a later call to MyDispose skips it.
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }

    if (obj != null) {
      obj.Dispose(); 
    }
  }

  [Category("PDFEncryptor")]
  [DefaultValue("")]
  [Browsable(false)]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense 
  { 
    get { 
      // A non-empty cached key is returned at once. Otherwise f.S is asked for one and any failure
      // is ignored; a non-empty result is passed to c.A, and a null result comes back as "".
      if (rtk != null && rtk.Length > 0) return rtk;

      try {
        int lek = 0;
        rtk = f.S(793, typeof(Pdfencryptor), ref lek);
      } catch (Exception) {
      }

      if (!String.IsNullOrEmpty(rtk)) {
        c.A(rtk);
      }

      return rtk == null ? "" : rtk;
    }

    set { 

      // "-" is a reset value: it clears the cached key and passes "" to c.A. A null or empty value
      // is ignored and leaves the current key in place.
      if (value == "-") {
        rtk = null;
        c.A("");
      }
      else if (value != null && value.Length > 0 ) {
        rtk = value;
        c.A(rtk);
      }
    }
  }

  protected override void Dispose(bool disposing)
  {
    // base.Dispose runs in finally, so the Component base disposal still happens if releasing the
    // license or the inner object throws.
    try {
      MyDispose();
    }
    finally {
      base.Dispose(disposing);
    }
  }


  [ParenthesizePropertyName(true)]
  [DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  [Editor(typeof(AboutPdfencryptorTypeEditor), typeof(UITypeEditor))]
  public string About
  {
    // The text is fixed; the empty setter lets designer serialization assign the property without
    // any effect.
    get {
      return "SecureBlackbox 2022 [Build 8874]";
    }
    set {}
  }
  [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  
  public delegate void OnSupercoreInterceptHandler(object sender,
  PdfencryptorSupercoreInterceptEventArgs e);


  [Description("This event is fired when the document has been loaded into memory.")]
    public event OnDocumentLoadedHandler OnDocumentLoaded;
  
  public delegate void OnDocumentLoadedHandler(object sender,
  PdfencryptorDocumentLoadedEventArgs e);


  [Description("Information about errors during encryption.")]
    public event OnErrorHandler OnError;
  
  public delegate void OnErrorHandler(object sender,
  PdfencryptorErrorEventArgs e);


  [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
  
  public delegate void OnNotificationHandler(object sender,
  PdfencryptorNotificationEventArgs e);


  /// <summary>
  /// When this control is set and InvokeRequired is true for it, each Fire* method runs its handler
  /// on the control's thread instead of the calling thread.
  /// </summary>
  private Control invoker = null;

  [Browsable(true)]
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public Control InvokeThrough
  {
    get { return invoker; }
    set { invoker = value; }
  }

  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot
  {
    // Both accessors forward to the inner object; this instance keeps no copy of the sync root.
    get { return obj.O(); }
    set { obj.a(value); }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id,object sbbObj)
  {
    // The event arguments are built only when a handler is subscribed. The thread-crossing wait
    // and the error routing below are the same in every Fire* method.
    if (OnSupercoreIntercept != null) {

      PdfencryptorSupercoreInterceptEventArgs e = 
      new PdfencryptorSupercoreInterceptEventArgs();
      e.Charset = obj.IP();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      try {
        if ((invoker != null) && (invoker.InvokeRequired)){
          // syncObj is held for the whole wait; the loop calls zz.H(syncObj, 10) until
          // BeginInvoke's result reports completion, then EndInvoke ends the call.
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{this, e});
            while (!ar.IsCompleted) zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
        {
          OnSupercoreIntercept(this, e);
        }
      }
      catch (Exception ex) {
        // A handler exception is wrapped with error code -1 and a message naming the event,
        // OnError is raised directly on the current thread, and the wrapped error is then handed
        // to obj.f.
        sbx220w.zi se = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);

        if (OnError != null) {
          PdfencryptorErrorEventArgs err = new PdfencryptorErrorEventArgs();
          err._ErrorCode = se.p();
          err._Description = se.W();
          OnError(this, err);
        }

        obj.f(se);
      }
    }

    
  }


  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDocumentLoaded(bool[] cancel)
  {
    // cancel is a one-element array that works as an in/out flag: element 0 seeds e.Cancel and
    // receives the handler's final value after the try/catch.
    if (OnDocumentLoaded != null) {

      PdfencryptorDocumentLoadedEventArgs e = 
      new PdfencryptorDocumentLoadedEventArgs();
      e.Charset = obj.IP();
      e._Cancel = cancel[0];
      try {
        if ((invoker != null) && (invoker.InvokeRequired)){
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnDocumentLoaded, new object[]{this, e});
            while (!ar.IsCompleted) zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
        {
          OnDocumentLoaded(this, e);
        }
      }
      catch (Exception ex) {
        sbx220w.zi se = new sbx220w.zi(ex, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + ex.Message);

        if (OnError != null) {
          PdfencryptorErrorEventArgs err = new PdfencryptorErrorEventArgs();
          err._ErrorCode = se.p();
          err._Description = se.W();
          OnError(this, err);
        }

        obj.f(se);
      }
      cancel[0] = e._Cancel;
    }

    
  }


  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode,string description)
  {
    // A failing OnError handler is not reported through OnError again, so it cannot re-enter
    // itself; its wrapped error goes only to obj.f.
    if (OnError != null) {

      PdfencryptorErrorEventArgs e = 
      new PdfencryptorErrorEventArgs();
      e.Charset = obj.IP();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if ((invoker != null) && (invoker.InvokeRequired)){
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, e});
            while (!ar.IsCompleted) zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
        {
          OnError(this, e);
        }
      }
      catch (Exception ex) {
        sbx220w.zi se = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);

        obj.f(se);
      }

    }

    
  }


  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID,string eventParam)
  {
    if (OnNotification != null) {

      PdfencryptorNotificationEventArgs e = 
      new PdfencryptorNotificationEventArgs();
      e.Charset = obj.IP();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try {
        if ((invoker != null) && (invoker.InvokeRequired)){
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[]{this, e});
            while (!ar.IsCompleted) zz.H(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        }
        else
        {
          OnNotification(this, e);
        }
      }
      catch (Exception ex) {
        sbx220w.zi se = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);

        if (OnError != null) {
          PdfencryptorErrorEventArgs err = new PdfencryptorErrorEventArgs();
          err._ErrorCode = se.p();
          err._Description = se.W();
          OnError(this, err);
        }

        obj.f(se);
      }

    }

    
  }

  

  [Browsable(false)]
  [Category("PDFEncryptor")]
  [Description("Contains information of the document properties.")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public PDFDocumentInfo DocumentInfo
  {
    // Every read wraps whatever QKG the inner object returns in a new PDFDocumentInfo, or returns
    // null when there is none.
    get {
    try {
      sbx220w.QKG ret = obj.iV();
      return (ret == null) ? null : new PDFDocumentInfo(ret);
    } catch (sbx220w.zi ex2) {
      throw new SecureBlackboxPdfencryptorException(ex2);
    }
    
    }
  }


  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeDocumentInfo()
  {
    return false;
  }


  [Browsable(false)]
  [Category("PDFEncryptor")]
  [Description("The encryption certificate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Certificate EncryptionCertificate
  {
    get {
    try {
      sbx220w.Qnc ret = obj.S();
      return (ret == null) ? null : new Certificate(ret);
    } catch (sbx220w.zi ex2) {
      throw new SecureBlackboxPdfencryptorException(ex2);
    }
    
    }
    set {
    try {
      // A null value passes null to the inner object; any other value is passed as value.Unwrap().
      obj.g((value == null) ? null : value.Unwrap());

    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
  }


  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeEncryptionCertificate()
  {
    // The certificate is serialized only when one is set; the check reads the property, so it
    // builds a wrapper each time.
    return !(EncryptionCertificate == null);
  } 


  [DefaultValue("AES256")]
  [Browsable(true)]
  [Category("PDFEncryptor")]
  [Description("The encryption algorithm to encrypt the document with.")]
  public string EncryptionAlgorithm
  {
    get {
    try {
      return obj.R();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.i(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [DefaultValue(true)]
  [Browsable(true)]
  [Category("PDFEncryptor")]
  [Description("Specifies whether to encrypt the document metadata.")]
  public bool EncryptMetadata
  {
    get {
    try {
      return obj.J();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.V(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [DefaultValue(false)]
  [Browsable(true)]
  [Category("PDFEncryptor")]
  [Description("Reserved.")]
  public bool FIPSMode
  {
    get {
    try {
      return obj.d();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.d(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [Browsable(false)]
  [Category("PDFEncryptor")]
  [Description("Use this property to pass the input to component in the byte array form.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] InputBytes
  {
    get {
    try {
      return obj.E();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      // The array is cloned, so later changes to the caller's array do not alter the stored input;
      // null passes straight through.
      obj.f((value == null) ? null : (byte[])value.Clone());

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [DefaultValue("")]
  [Browsable(true)]
  [Category("PDFEncryptor")]
  [Description("The PDF file to be encrypted.")]
  public string InputFile
  {
    get {
    try {
      return obj.a();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.Y(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [DefaultValue(null)]
  [Browsable(false)]
  [Category("PDFEncryptor")]
  [Description("A stream containing the PDF document.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public System.IO.Stream InputStream
  {
    get {
    try {
      return obj.x();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.p(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [Browsable(false)]
  [Category("PDFEncryptor")]
  [Description("Use this property to read the output the component object has produced.")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] OutputBytes
  {
    get {
    try {
      // Read-only view of what the inner object produced, read with iP.
      return obj.iP();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
  }


  [DefaultValue("")]
  [Browsable(true)]
  [Category("PDFEncryptor")]
  [Description("The file to save the encrypted document to.")]
  public string OutputFile
  {
    get {
    try {
      return obj.@if();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.W(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [DefaultValue(null)]
  [Browsable(false)]
  [Category("PDFEncryptor")]
  [Description("The stream to write the encrypted document to.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public System.IO.Stream OutputStream
  {
    get {
    try {
      return obj.ii();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.d(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [DefaultValue("")]
  [Browsable(true)]
  [Category("PDFEncryptor")]
  [Description("The owner password.")]
  public string OwnerPassword
  {
    get {
    try {
      return obj.K();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.n(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [DefaultValue(0)]
  [Browsable(false)]
  [Category("PDFEncryptor")]
  [Description("Specifies the document permissions associated with the encryption.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int Permissions
  {
    get {
    try {
      return obj.g();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.C(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }


  [DefaultValue("")]
  [Browsable(true)]
  [Category("PDFEncryptor")]
  [Description("The user password.")]
  public string UserPassword
  {
    get {
    try {
      return obj.Y();
    } catch (sbx220w.zi ex1) {
      throw new SecureBlackboxPdfencryptorException(ex1);
    }
    
    }
    set {
    try {
      obj.R(value);

    } catch (sbx220w.zi ex0) {
      throw new SecureBlackboxPdfencryptorException(ex0);
    }
    
    }
  }



  public string Config(string configurationString)
  {
    if (!rtk_pass) {
      f.L(793, typeof(Pdfencryptor), rtk);
      rtk_pass = true;
    }

    // The key "NodeID" is answered by r.A() and never reaches the inner object; any other key goes
    // to obj.S and may throw the wrapped exception.
    if (configurationString == "NodeID") {
      return r.A();
    }
    else {
      try {
        return obj.S(configurationString);
      } catch (sbx220w.zi ex) {
        throw new SecureBlackboxPdfencryptorException(ex);
      }
    }
  }

  
  public string DoAction(string actionID,string actionParams)
  {
    if (!rtk_pass) {
      f.L(793, typeof(Pdfencryptor), rtk);
      rtk_pass = true;
    }

    try {
      // The action ID and parameters pass unchanged to kA, and its string result is returned.
      return obj.kA(actionID, actionParams);
    } catch (sbx220w.zi ex) {
      throw new SecureBlackboxPdfencryptorException(ex);
    }
  }

  
  public void Encrypt()
  {
    if (!rtk_pass) {
      f.L(793, typeof(Pdfencryptor), rtk);
      rtk_pass = true;
    }

    try {
      // Encryption itself runs inside the inner object, using the input, output, password and
      // certificate values set earlier through the properties.
      obj.H();

    }
    catch (sbx220w.zi ex) {
      throw new SecureBlackboxPdfencryptorException(ex);
    }
  }
}
#endregion
}
