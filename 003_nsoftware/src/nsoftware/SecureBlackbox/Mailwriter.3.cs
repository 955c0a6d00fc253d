namespace nsoftware.SecureBlackbox {
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

/// <summary>
///   The MailWriter class lets you prepare S/MIME messages and attachments.
/// </summary>
/// <remarks>
///   <para>The MailWriter class should be used to prepare e-mail messages for later sending
///         by another component.</para>
///   <para>Use the various properties of the class to add attachments and to specify message
///         headers.  The HeaderEncoding, TextEncoding and AttachEncoding properties determine
///         the encodings used.
///         An S/MIME-compliant entity can be created if the SigningCertificate or
///         EncryptionCertificates properties are specified.</para>
///   <para>Use the SaveToBytes, SaveToFile or SaveToStream methods to save the
///         generated message.</para>
/// </remarks>
///
[LicenseProvider(typeof(MailwriterExtraValues))]
[DefaultEvent("OnNotification")]
public class Mailwriter : System.ComponentModel.Component, IDisposable, sbx220w.Qrn, sbx220w.za
{
  private sbx220w.QrO obj;
  private Object syncObj;
  private static readonly Object licenseManagerLock = new Object();

  private String rtk;
  private bool rtk_pass = false;

  /// <summary>
  /// When this is non-null and reports InvokeRequired, event handlers are marshalled through this
  /// control and waited for.
  /// </summary>
  private Control invoker;

  private static Object httpCtx = null;

  static Object GetHttpContextBase() {
    return null;
  }

  static Object GetHttpContext()
  {
    try {
      // Any exception while resolving the context yields null, so the constructor falls through to
      // the plain LicenseManager.Validate branch.
      return (Object)(httpCtx != null ? httpCtx : GetHttpContextBase());
    }
    catch (Exception) {
      return null;
    }
  }

  private License lob;

  /// <summary>
  ///   Creates a new Mailwriter instance.
  /// </summary>
  ///
  public Mailwriter()	: this(null, null)
  {
  }

  public Mailwriter(String rtk)	: this(null, rtk)
  {
  }

  /// <summary>
  ///   Creates a new Mailwriter instance.
  /// </summary>
  ///
  public Mailwriter(IContainer container) : this(container, null)
  {
  }

  public Mailwriter(IContainer container, String rtk)
  {
    // Adding the component to the container lets the container dispose it along with the form that
    // hosts it.
    if (container != null)
      container.Add(this);

    sbx220w.c.L();
    // These calls back the AttachEncoding, Charset, FIPSMode, HeaderEncoding, Mailer, Profile and
    // TextEncoding setters. The designer omits a property whose value equals its DefaultValue, so
    // a start value changed here needs the matching attribute changed too. An sbx220w.zi thrown
    // during this setup is swallowed, and construction goes on to the license checks.
    try
    {
      syncObj = new Object();
      obj = new sbx220w.QrO(this, syncObj);
      obj.p(0);
      obj.t("utf-8");
      obj.d(false);
      obj.CC(0);
      obj.Co("");
      obj.CA("");
      obj.Cb(0);
    }
    catch (sbx220w.zi) {}

    // When sbx220w.Qyy.H() returns true, the key checks below are skipped and rtk_pass is set at
    // once.
    if (sbx220w.Qyy.H())
    {
      rtk_pass = true;
    }
    else
    {
      // An explicit key is stored, registered through f.L and marked as passed, so the public
      // methods below skip their own f.L call.
      if (rtk != null)
      {
        this.rtk = rtk;
        sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
        rtk_pass = true;
        sbx220w.c.A(rtk);
      }
      else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
      {
        // Locks on the LicenseManager type so that two instances created at the same time do not
        // interleave their swaps of the process-wide license context.
        lock (typeof(LicenseManager))
        {
          LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
          // Failures from Validate in this branch are swallowed and lob stays null, so
          // construction continues.
          try
          {
            // CurrentContext must be replaced before LockContext and restored only after
            // UnlockContext, because LicenseManager refuses to change the context while it is
            // locked. The finally block restores the caller's context even when Validate fails.
            LicenseManager.CurrentContext = new sbx220w.O();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Mailwriter), this);
          }
          catch (Exception) {}
          finally
          {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedLicenseContext;
          }
        }
      }
      else
        lob = LicenseManager.Validate(typeof(Mailwriter), this);
    }
  }

  void MyDispose()
  {
    // lob is cleared after disposal, so a second Dispose call does not release it again.
    if (lob != null)
    {
      lob.Dispose();
      lob = null;
    }
    if (obj != null)
      obj.Dispose();
  }

  [Browsable(false)]
  [Category("MailWriter")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  public String RuntimeLicense
  {
    get
    {
      // A cached non-empty key is returned without calling f.S again.
      if (rtk != null && rtk.Length > 0)
        return rtk;

      // Lookup failures are swallowed, so this getter does not throw. It returns "" rather than
      // null when no key is found.
      try
      {
        // f.S writes a value into rsRef that is not used here.
        int rsRef = 0;
        rtk = sbx220w.f.S(300, typeof(nsoftware.SecureBlackbox.Mailwriter), ref rsRef);
      }
      catch (Exception) {}

      if (!String.IsNullOrEmpty(rtk))
      {
        sbx220w.c.A(rtk);
      }

      return rtk == null ? "" : rtk;
    }
    set
    {
      // "-" is the reset value: it clears the cached key and passes "" to c.A. A null or empty
      // value is ignored and keeps the current key. Neither branch changes rtk_pass.
      if (value == "-")
      {
        rtk = null;
        sbx220w.c.A("");
      }
      else if (value != null && value.Length > 0)
      {
        rtk = value;
        sbx220w.c.A(rtk);
      }
    }
  }


  /// <summary>
  /// The finally block makes sure base.Dispose runs, which removes the component from its container
  /// and raises Disposed, even when MyDispose throws.
  /// </summary>
  protected override void Dispose(bool disposing) 
  {
    try { MyDispose(); }
    finally
    {
      base.Dispose(disposing);
    }
  }

  [DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  [ParenthesizePropertyName(true)]
  [Editor(typeof(AboutMailwriterTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public String About
  {
    get { return "SecureBlackbox 2022 [Build 8874]"; }
    // Values assigned by the designer are discarded; the getter always returns the same fixed
    // text.
    set { ; }
  }

  #region Methods and Event Handlers

  /// <summary>
  ///   Allows to work with underlying SBB component. 
  /// </summary>
  ///
  /// <remarks>
  ///   This event allows access to calling underlying SBB components when necessary.
  ///   It is never called if product is normally licensed and is intended for troubleshooting purposes only.
  /// </remarks>
  ///
  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;

  /// <summary>
  /// Hidden from IntelliSense, yet public and callable from outside the component.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, String id, Object sbbObj) {
    // Nothing is built or raised when no handler is subscribed; the same holds for every Fire
    // method.
    if (OnSupercoreIntercept != null) {
    MailwriterSupercoreInterceptEventArgs e = new MailwriterSupercoreInterceptEventArgs();
    
    // Every event argument carries the component's current Charset, read from the same source as
    // the Charset property.
    e.Charset = obj.IP();
    
    e._opId = opId;
    e._id = id;
    e._obj = sbbObj;
    try {
      if (invoker != null && invoker.InvokeRequired) {
        lock(syncObj) {
          IAsyncResult iar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
          // Polls until the handler has finished on the control's thread, so the event stays
          // synchronous for the component: fields the handler writes into e are read only after
          // this loop ends. EndInvoke then rethrows any exception the handler raised, and that
          // exception lands in the catch below.
          while(!iar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
          invoker.EndInvoke(iar);
        }
      } else {
        OnSupercoreIntercept(this, e);
      }
    } catch (Exception err) {
      // A handler exception is wrapped with code -1 and the event name in its message. It is
      // reported to OnError directly on the current thread, not marshalled through InvokeThrough,
      // and then passed to obj.f. It does not propagate from this method.
      sbx220w.zi IPPiIok = new sbx220w.zi(err, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + err.Message);
      if (OnError != null) { 
        MailwriterErrorEventArgs err_e = new MailwriterErrorEventArgs();
        err_e._ErrorCode = IPPiIok.p();
        err_e._Description = IPPiIok.W();
        OnError(this, err_e); }
      obj.f(IPPiIok);
    }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, String description) {
    if (OnError != null) {
    MailwriterErrorEventArgs e = new MailwriterErrorEventArgs();
    
    e.Charset = obj.IP();
    
    e._ErrorCode = errorCode;
    e._Description = description;
    try {
      if (invoker != null && invoker.InvokeRequired) {
        lock(syncObj) {
          IAsyncResult iar = invoker.BeginInvoke(OnError, new object[] { this, e });
          while(!iar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
          invoker.EndInvoke(iar);
        }
      } else {
        OnError(this, e);
      }
    } catch (Exception err) {
      // Unlike the other Fire methods, this one raises no OnError here. A failing Error handler
      // would otherwise be called again with its own failure.
      sbx220w.zi IPPiIok = new sbx220w.zi(err, -1, "An unhandled error occurred in the Error event handler: " + err.Message);
      obj.f(IPPiIok);
    }
    }
  }

  /// <summary>
  ///   Reports information about errors during e-mail message assembling or saving.
  /// </summary>
  ///
  /// <remarks>
  ///   This event notifies the application about errors and warnings detected during message or
  ///   attachment preparation procedure.
  /// </remarks>
  ///
  [Description("Reports information about errors during e-mail message assembling or saving.")]
  public event OnErrorHandler OnError;

  /// <summary>
  /// Raises OnExternalSign with the data to sign and hands the handler's SignedData back to the
  /// caller.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExternalSign(String operationId, String hashAlgorithm, String pars, String data, String[] signedData) {
    if (OnExternalSign != null) {
    MailwriterExternalSignEventArgs e = new MailwriterExternalSignEventArgs();
    
    e.Charset = obj.IP();
    
    e._OperationId = operationId;
    e._HashAlgorithm = hashAlgorithm;
    e._Pars = pars;
    e._Data = data;
    // When a handler is attached, signedData must be non-null with at least one element. Otherwise
    // this line throws before the handler runs.
    e._SignedData = signedData[0];
    try {
      if (invoker != null && invoker.InvokeRequired) {
        lock(syncObj) {
          IAsyncResult iar = invoker.BeginInvoke(OnExternalSign, new object[] { this, e });
          while(!iar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
          invoker.EndInvoke(iar);
        }
      } else {
        OnExternalSign(this, e);
      }
    } catch (Exception err) {
      sbx220w.zi IPPiIok = new sbx220w.zi(err, -1, "An unhandled error occurred in the ExternalSign event handler: " + err.Message);
      if (OnError != null) { 
        MailwriterErrorEventArgs err_e = new MailwriterErrorEventArgs();
        err_e._ErrorCode = IPPiIok.p();
        err_e._Description = IPPiIok.W();
        OnError(this, err_e); }
      obj.f(IPPiIok);
    }
    // The handler's result goes back through signedData[0]. The one-element array acts as an out
    // parameter, and the caller reads it after this method returns. With no handler attached, the
    // array is left untouched.
    signedData[0] = e._SignedData;
    }
  }

  /// <summary>
  ///   Handles remote or external signing initiated by the SignExternal method or other source.
  /// </summary>
  ///
  /// <remarks>
  /// 	<para>This event is triggered when the component needs data to be signed externally.</para>
  ///   <para>The handler receives the data and hash algorithm and returns the signed data.</para>
  /// </remarks>
  ///
  [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
  public event OnExternalSignHandler OnExternalSign;

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(String eventID, String eventParam) {
    if (OnNotification != null) {
    MailwriterNotificationEventArgs e = new MailwriterNotificationEventArgs();
    
    e.Charset = obj.IP();
    
    e._EventID = eventID;
    e._EventParam = eventParam;
    try {
      if (invoker != null && invoker.InvokeRequired) {
        lock(syncObj) {
          IAsyncResult iar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
          while(!iar.IsCompleted) { sbx220w.zz.H(syncObj, 10); }
          invoker.EndInvoke(iar);
        }
      } else {
        OnNotification(this, e);
      }
    } catch (Exception err) {
      sbx220w.zi IPPiIok = new sbx220w.zi(err, -1, "An unhandled error occurred in the Notification event handler: " + err.Message);
      if (OnError != null) { 
        MailwriterErrorEventArgs err_e = new MailwriterErrorEventArgs();
        err_e._ErrorCode = IPPiIok.p();
        err_e._Description = IPPiIok.W();
        OnError(this, err_e); }
      obj.f(IPPiIok);
    }
    }
  }

  /// <summary>
  ///   This event notifies the application about an underlying control flow event.
  /// </summary>
  ///
  /// <remarks>
  ///   The component fires this event to let the application know what is currently happening internally.
  /// 	<para>This information is intended for debugging, logging and troubleshooting purposes mostly.</para>
  /// </remarks>
  ///
  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;

  /// <summary>
  ///   If set to a valid Control, all event calls are synchronized through it.
  /// </summary>
  ///
  /// <remarks>
  ///   When set to a non-null value, all event calls will be routed through the specified
  ///   Control.  If the Control is in a different thread than the component, the call is
  ///   marshalled through the Control and waited for before returning.
  /// </remarks>
  ///
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  [Browsable(true)]
  public Control InvokeThrough 
  {
    get { return invoker; }
    set { invoker = value; }
  }

  /// <summary>
  ///   Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  ///
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public Object SyncRoot
  {
    get { return ((sbx220w.zp)obj).O(); }
    set { obj.a(value); }
  }
  #endregion



  public delegate void OnErrorHandler(object sender, MailwriterErrorEventArgs e);
  public delegate void OnExternalSignHandler(object sender, MailwriterExternalSignEventArgs e);
  public delegate void OnNotificationHandler(object sender, MailwriterNotificationEventArgs e);
  public delegate void OnSupercoreInterceptHandler(object sender, MailwriterSupercoreInterceptEventArgs e);

  /// <summary>
  ///   Contains a list of attachments to the message.
  /// </summary>
  ///
  /// <remarks>
  ///   This collection lists the attachments to be added to the message to be created.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("Contains a list of attachments to the message.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public MailAttachmentList Attachments
  {
    // Each read wraps obj's list in a new MailAttachmentList, so two reads give two wrapper
    // objects, and null from obj maps to null. Errors surface as SecureBlackboxException, while
    // the scalar properties throw SecureBlackboxMailwriterException.
    get
    {
      try
      {
      sbx220w.Qwx retVal;
      retVal = obj.g();
      return retVal != null ? new MailAttachmentList(retVal, false, 0) : null;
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
      // A null value is passed to obj as null; otherwise the list's underlying object is passed.
      obj.V(value != null ? (sbx220w.Qwx) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   The BCC header of the Message.
  /// </summary>
  ///
  /// <remarks>
  ///   The BCC header of the Message. The BCC header contains the list of receivers whose addresses are
  ///   hidden from the other recipients of the message.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The BCC header of the Message.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public MailAddressList Bcc
  {
    // Same pattern as Attachments: a new MailAddressList on each read, null for null, and
    // SecureBlackboxException on failure. Cc, From, ReplyTo, SendTo, OtherHeaders,
    // EncryptionCertificates and SigningChain follow it as well.
    get
    {
      try
      {
      sbx220w.QwL retVal;
      retVal = obj.C();
      return retVal != null ? new MailAddressList(retVal, false, 0) : null;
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
      obj.J(value != null ? (sbx220w.QwL) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   The CC header of the Message.
  /// </summary>
  ///
  /// <remarks>
  ///   The CC (carbon copy) header of the Message. The CC header contains contains the list of e-mail
  ///   addresses of the recipients who should receive a copy of the message.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The CC header of the Message.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public MailAddressList Cc
  {
    get
    {
      try
      {
      sbx220w.QwL retVal;
      retVal = obj.Q();
      return retVal != null ? new MailAddressList(retVal, false, 0) : null;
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
      obj.g(value != null ? (sbx220w.QwL) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   The recipients' encryption certificates.
  /// </summary>
  ///
  /// <remarks>
  ///   If message encryption is requested, this collection should contain the encryption certificates
  ///   of the message recipients.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The recipients' encryption certificates.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public CertificateList EncryptionCertificates
  {
    get
    {
      try
      {
      sbx220w.QnT retVal;
      retVal = obj.O();
      return retVal != null ? new CertificateList(retVal, false, 0) : null;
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
      obj.Z(value != null ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   Provides access to external signing and DC parameters.
  /// </summary>
  ///
  /// <remarks>
  ///   This property allows applications to configure external signing.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("Provides access to external signing and DC parameters.")]
  [Browsable(true)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public ExternalCrypto ExternalCrypto
  {
    get
    {
      try
      {
      sbx220w.QOQ retVal;
      retVal = obj.iy();
      return retVal != null ? new ExternalCrypto(retVal) : null;
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  /// Returning false keeps ExternalCrypto out of designer-generated code. The property has no
  /// setter, so there would be nothing to assign back anyway.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeExternalCrypto() { return false; }

  /// <summary>
  ///   The From header of the Message.
  /// </summary>
  ///
  /// <remarks>
  ///   The From header of the message. The From header is required. The address in the From
  ///   header should typically correspond to the one used during message submission.
  ///   However, if this is not the case, please specify a correct value in the Sender header.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The From header of the Message.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public MailAddressList From
  {
    get
    {
      try
      {
      sbx220w.QwL retVal;
      retVal = obj.a();
      return retVal != null ? new MailAddressList(retVal, false, 0) : null;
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
      obj.CH(value != null ? (sbx220w.QwL) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   The message that is currently being composed.
  /// </summary>
  ///
  /// <remarks>
  ///   This object is an MailMessage class instance representing the created MIME entity.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The message that is currently being composed.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public MailMessage Message
  {
    get
    {
      try
      {
      sbx220w.QwD retVal;
      retVal = obj.@if();
      return retVal != null ? new MailMessage(retVal) : null;
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.CF(value != null ? (sbx220w.QwD) value.Unwrap() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  /// The Message is serialized only when it is non-null. Calling the getter here builds a wrapper
  /// and can throw SecureBlackboxMailwriterException during designer serialization; the same holds
  /// for Sender and SigningCertificate.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeMessage() { return Message != null; }

  /// <summary>
  ///   Provides access to secondary message headers.
  /// </summary>
  ///
  /// <remarks>
  ///   The OtherHeaders header contains the list of user-defined header fields that are not directly
  ///   supported by the component.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("Provides access to secondary message headers.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public StringNameValuePairList OtherHeaders
  {
    get
    {
      try
      {
      sbx220w.Qyi retVal;
      retVal = obj.ii();
      return retVal != null ? new StringNameValuePairList(retVal, false, 0) : null;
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
      obj.CQ(value != null ? (sbx220w.Qyi) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   The value of the Reply-To header field of the Message.
  /// </summary>
  ///
  /// <remarks>
  ///   The value of the Reply-To header field of the Message. The Reply-To can
  ///   specify one or more addresses where the message originator expects to receive
  ///   reply messages. In most cases, it has the same value as the From or Sender header.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The value of the Reply-To header field of the Message.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public MailAddressList ReplyTo
  {
    get
    {
      try
      {
      sbx220w.QwL retVal;
      retVal = obj.iP();
      return retVal != null ? new MailAddressList(retVal, false, 0) : null;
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
      obj.CU(value != null ? (sbx220w.QwL) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   A container for the message's security settings.
  /// </summary>
  ///
  /// <remarks>
  ///   Container for various message security-related settings and values.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("A container for the message's security settings.")]
  [Browsable(true)]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public MailSecuritySettings SecuritySettings
  {
    get
    {
      try
      {
      sbx220w.Qry retVal;
      retVal = obj.iV();
      return retVal != null ? new MailSecuritySettings(retVal) : null;
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  /// Returning false keeps SecuritySettings out of designer-generated code, as with ExternalCrypto.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSecuritySettings() { return false; }

  /// <summary>
  ///   The value of the Sender header field of the Message.
  /// </summary>
  ///
  /// <remarks>
  ///   The value of the Sender header field of the Message.  The Sender header
  ///   specifies the actual sender of the message. It is typically the same as the
  ///   From header or, alternatively, the value of the person who sends a message on
  ///   behalf of another user. The Sender header is required for third-party sending.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The value of the Sender header field of the Message.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public MailAddress Sender
  {
    get
    {
      try
      {
      sbx220w.Qwb retVal;
      retVal = obj.iR();
      return retVal != null ? new MailAddress(retVal) : null;
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.CL(value != null ? (sbx220w.Qwb) value.Unwrap() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSender() { return Sender != null; }

  /// <summary>
  ///   The value of the To header field of the Message.
  /// </summary>
  ///
  /// <remarks>
  ///   The To header of the Message. The To header is the main destination of the message.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The value of the To header field of the Message.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public MailAddressList SendTo
  {
    get
    {
      try
      {
      sbx220w.QwL retVal;
      retVal = obj.ih();
      return retVal != null ? new MailAddressList(retVal, false, 0) : null;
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
      obj.CX(value != null ? (sbx220w.QwL) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   The certificate to be used for signing.
  /// </summary>
  ///
  /// <remarks>
  ///   If message signing is requested, this property must contain a valid signing certificate.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The certificate to be used for signing.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Certificate SigningCertificate
  {
    get
    {
      try
      {
      sbx220w.Qnc retVal;
      retVal = obj.ik();
      return retVal != null ? new Certificate(retVal) : null;
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.CK(value != null ? (sbx220w.Qnc) value.Unwrap() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }

  /// <summary>
  ///   The signing certificate chain.
  /// </summary>
  ///
  /// <remarks>
  ///   This property contains additional certificates for inclusion into the message.
  ///   It may include other certificates required for signer authentication (certificate chain), or
  ///   those required for third-party service validation (such as OCSP or TSA responses).
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The signing certificate chain.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public CertificateList SigningChain
  {
    get
    {
      try
      {
      sbx220w.QnT retVal;
      retVal = obj.@in();
      return retVal != null ? new CertificateList(retVal, false, 0) : null;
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
      obj.CD(value != null ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  ///   The encoding to be applied to the attachments.
  /// </summary>
  ///
  /// <remarks>
  ///   The encoding applied to the attachments of the message.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The encoding to be applied to the attachments.")]
  [Browsable(true)]
  [DefaultValue(MailwriterAttachEncodings.meAuto)]
  public MailwriterAttachEncodings AttachEncoding
  {
    get
    {
      try
      {
      // The integer from obj is cast straight to the enum, so a value with no matching member
      // comes through as an unnamed enum value. The setter likewise passes the raw integer without
      // checking it.
      return (MailwriterAttachEncodings) obj.n();
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.p( (int) value);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  ///   The charset to apply to Message .
  /// </summary>
  ///
  /// <remarks>
  ///   The Charset property defines the code page (charset) to be used for encoding the message or attachment
  ///   during message assembly.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The charset to apply to Message .")]
  [Browsable(true)]
  [DefaultValue("utf-8")]
  public String Charset
  {
    get
    {
      try
      {
      return obj.IP();
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      // The new value also becomes the Charset of every event argument raised afterwards.
      obj.t(value);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  ///   Reserved.
  /// </summary>
  ///
  [Category("MailWriter")]
  [Description("Reserved.")]
  [Browsable(true)]
  [DefaultValue(false)]
  public bool FIPSMode
  {
    get
    {
      try
      {
      return obj.d();
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.d(value);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  ///   The encoding to be applied to the message header.
  /// </summary>
  ///
  /// <remarks>
  ///   The HeaderEncoding property defines the encoding of the message header.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The encoding to be applied to the message header.")]
  [Browsable(true)]
  [DefaultValue(MailwriterHeaderEncodings.meAuto)]
  public MailwriterHeaderEncodings HeaderEncoding
  {
    get
    {
      try
      {
      return (MailwriterHeaderEncodings) obj.x();
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.CC( (int) value);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  ///   The name of the software used to compose and/or send the message.
  /// </summary>
  ///
  /// <remarks>
  ///   The Mailer property specifies the contents of the X-Mailer header. It allows to specify the
  ///   name and version of the software used to create the message.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The name of the software used to compose and/or send the message.")]
  [Browsable(true)]
  [DefaultValue("")]
  public String Mailer
  {
    get
    {
      try
      {
      return obj.E();
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.Co(value);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  ///   Specifies a pre-defined profile to apply when creating the signature.
  /// </summary>
  ///
  /// <remarks>
  ///   Profiles allow easy create various types of signatures.
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("Specifies a pre-defined profile to apply when creating the signature.")]
  [Browsable(true)]
  [DefaultValue("")]
  public String Profile
  {
    get
    {
      try
      {
      return obj.iT();
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.CA(value);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  ///   The encoding to be applied to the message.
  /// </summary>
  ///
  /// <remarks>
  ///   The TextEncoding property defines the encoding to be applied to the message itself (not to the individual attachments).
  /// </remarks>
  ///
  [Category("MailWriter")]
  [Description("The encoding to be applied to the message.")]
  [Browsable(true)]
  [DefaultValue(MailwriterTextEncodings.meAuto)]
  public MailwriterTextEncodings TextEncoding
  {
    get
    {
      try
      {
      return (MailwriterTextEncodings) obj.ig();
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
    set
    {
      try
      {
      obj.Cb( (int) value);
      }
      catch (sbx220w.zi e)
      {
      throw new SecureBlackboxMailwriterException(e);
      }
    }
  }

  /// <summary>
  ///   Use this method to attach an in-memory BLOB to the message.
  /// </summary>
  ///
  /// <remarks>
  ///   Use this method to attach an MS Word document, a PDF, an image or other BLOB data to the message.
  /// </remarks>
  ///
  public int AttachBytes(byte[] data)
  {
    // Runs the f.L check at most once per instance. rtk_pass is set only after f.L returns, so if
    // f.L throws, the next call tries again. The same guard opens every public method below.
    if (!rtk_pass)
    {
      sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
      rtk_pass = true;
    }
    try
    {
      return obj.E(data);
    }
    catch (sbx220w.zi e)
    {
      throw new SecureBlackboxMailwriterException(e);
    }
  }

  /// <summary>
  ///   Use this method to attach a file to the message.
  /// </summary>
  ///
  /// <remarks>
  ///   Use this method to attach an MS Word document, a PDF, an image or other file to the message.
  /// </remarks>
  ///
  public int AttachFile(String filename)
  {
    if (!rtk_pass)
    {
      sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
      rtk_pass = true;
    }
    try
    {
      return obj.n(filename);
    }
    catch (sbx220w.zi e)
    {
      throw new SecureBlackboxMailwriterException(e);
    }
  }

  /// <summary>
  ///   Use this method to attach an image embedded into the message's HTML body part.
  /// </summary>
  ///
  /// <remarks>
  ///   Use this method to attach an HTML image, imported with &lt;img src="cid:{ID}"&gt;
  ///   resource, to the message.
  /// </remarks>
  ///
  public int AttachImage(String ID, byte[] data)
  {
    if (!rtk_pass)
    {
      sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
      rtk_pass = true;
    }
    try
    {
      return obj.i(ID, data);
    }
    catch (sbx220w.zi e)
    {
      throw new SecureBlackboxMailwriterException(e);
    }
  }

  /// <summary>
  ///   Sets or retrieves a configuration parameter of the class.
  /// </summary>
  ///
  /// <remarks>
  ///   This method is provided for fine-tuning the class and for compatibility with future versions.
  ///   Applications in general have no reason to call it.
  /// </remarks>
  ///
  public string Config(string configurationString)
  {
    if (!rtk_pass)
    {
      sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
      rtk_pass = true;
    }
    // "NodeID" is matched exactly, case included, and answered by sbx220w.r.A() without reaching
    // obj. Every other key goes to obj.
    if (configurationString == "NodeID")
    {
      return sbx220w.r.A();
    }

    try
    {
      return ((sbx220w.zp)obj).S(configurationString);
    }
    catch (sbx220w.zi e)
    {
      throw new SecureBlackboxMailwriterException(e);
    }
  }

  /// <summary>
  ///   Performs an additional action.
  /// </summary>
  ///
  /// <remarks>
  ///   This method is provided for compatibility with other components built over SecureBlackbox.
  /// </remarks>
  ///
  public string DoAction(string actionID, string actionParams)
  {
    if (!rtk_pass)
    {
      sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
      rtk_pass = true;
    }
    try
    {
      return obj.kA(actionID, actionParams);
    }
    catch (sbx220w.zi e)
    {
      throw new SecureBlackboxMailwriterException(e);
    }
  }

  /// <summary>
  ///   Use this method to save the message to a byte array.
  /// </summary>
  ///
  /// <remarks>
  ///   Use the SaveToBytes method to save the constructed message to a byte array.
  /// </remarks>
  ///
  public byte[] SaveToBytes()
  {
    if (!rtk_pass)
    {
      sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
      rtk_pass = true;
    }
    try
    {
      return obj.R();
    }
    catch (sbx220w.zi e)
    {
      throw new SecureBlackboxMailwriterException(e);
    }
  }

  /// <summary>
  ///   Use this method to save the message to a file.
  /// </summary>
  ///
  /// <remarks>
  ///   Use the SaveToFile method to save the constructed message to a file.
  /// </remarks>
  ///
  public void SaveToFile(String filename)
  {
    if (!rtk_pass)
    {
      sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
      rtk_pass = true;
    }
    try
    {
      obj.S(filename);
    }
    catch (sbx220w.zi e)
    {
      throw new SecureBlackboxMailwriterException(e);
    }
  }

  /// <summary>
  ///   Use this method to save the message to a data stream.
  /// </summary>
  ///
  /// <remarks>
  ///   Use the SaveToStream method to save the constructed message to a data stream.
  /// </remarks>
  ///
  public void SaveToStream(System.IO.Stream stream)
  {
    if (!rtk_pass)
    {
      sbx220w.f.L(300, typeof(nsoftware.SecureBlackbox.Mailwriter), rtk);
      rtk_pass = true;
    }
    try
    {
      obj.R(stream);
    }
    catch (sbx220w.zi e)
    {
      throw new SecureBlackboxMailwriterException(e);
    }
  }


}

}
