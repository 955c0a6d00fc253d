/*
 * Wraps a core Office document signer (Core.OfficeSigner3) as a designer-friendly component.
 * Nearly every property getter or setter forwards to a single core call and rethrows the core's
 * error type as a component exception. The core object is handed this instance when it is created,
 * and the Fire methods copy callback arguments into the event-args classes at the top, raise the
 * matching public event, and route any exception a handler throws to OnError and then to the
 * core's SetError. Each public method first runs a one-time runtime-key check guarded by rtk_pass.
 * SignAsync and SignExternalAsync share asyncMethodName, so only one of them can be pending per
 * instance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;

using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {

  /// <summary>
  /// Carries the arguments built by FireSupercoreIntercept. OpId, Id and Obj can be set only
  /// through the internal fields, while Charset also has a public setter a handler can use.
  /// </summary>
  public class OfficeQuickSignerSupercoreInterceptEventArgs : EventArgs
  {
    internal string _charset;
    public int OpId
    {
      get { return this._opId; }
    }
    internal int _opId;
    public string Id
    {
      get { return this._id; }
    }
    internal string _id;
    public object Obj
    {
      get { return this._obj; }
    }
    internal object _obj;
    public string Charset
    {
      get { return this._charset; }
      set { this._charset = value; }
    }

  }

  /// <summary>
  /// Arguments for OnError. They are filled either directly by FireError or, when another Fire
  /// method catches a handler exception, from the error object that wraps that exception.
  /// </summary>
  public class OfficeQuickSignerErrorEventArgs : EventArgs
  {
    /// <summary>
    /// Filled with the core object's GetName() result by FireError; it has no public accessor.
    /// </summary>
    internal string Charset;
    public int ErrorCode
    {
      get { return this._ErrorCode; }
    }
    internal int _ErrorCode;
    public string Description
    {
      get { return this._Description; }
    }
    internal string _Description;

  }

  /// <summary>
  /// Two-way arguments for OnExternalSign. The first four values are read-only inputs. SignedData
  /// is preloaded from the caller's slot and copied back to it after the handler runs, so a handler
  /// answers by assigning SignedData.
  /// </summary>
  public class OfficeQuickSignerExternalSignEventArgs : EventArgs
  {
    internal string Charset;
    public string OperationId
    {
      get { return this._OperationId; }
    }
    internal string _OperationId;
    public string HashAlgorithm
    {
      get { return this._HashAlgorithm; }
    }
    internal string _HashAlgorithm;
    public string Pars
    {
      get { return this._Pars; }
    }
    internal string _Pars;
    public string Data
    {
      get { return this._Data; }
    }
    internal string _Data;
    public string SignedData
    {
      get { return this._SignedData; }
      set { this._SignedData = value; }
    }
    internal string _SignedData;

  }

  /// <summary>
  /// Arguments for OnNotification, filled by FireNotification with the event identifier and
  /// parameter exactly as the core passes them.
  /// </summary>
  public class OfficeQuickSignerNotificationEventArgs : EventArgs
  {
    internal string Charset;
    public string EventID
    {
      get { return this._EventID; }
    }
    internal string _EventID;
    public string EventParam
    {
      get { return this._EventParam; }
    }
    internal string _EventParam;

  }

  /// <summary>
  /// Result passed to SignCompleted or SignExternalCompleted. On success nothing is assigned, so
  /// ErrorCode stays 0 and Description stays null.
  /// </summary>
  public class OfficeQuickSignerAsyncCompletedEventArgs : EventArgs
  {
    public int ErrorCode
    {
      get { return this._ErrorCode; }
    }
    internal int _ErrorCode;
    public string Description
    {
      get { return this._Description; }
    }
    internal string _Description;

  }

  /// <summary>
  /// Implements the core callback interfaces through the Fire methods. The constructor passes this
  /// instance, together with syncObj, to the core object it creates.
  /// </summary>
  public class OfficeQuickSigner : IDisposable, Core.IExternalSignEvents, Core.ISupercoreEvents
    {
  #region Managed Code

    /// <summary>
    /// The core signer that holds all state behind the properties. It is created once in the
    /// constructor and disposed in MyDispose.
    /// </summary>
    private Core.OfficeSigner3 obj;
    private static readonly object licenseManagerLock = new object();
    private object syncObj;

    public delegate void OnSupercoreInterceptHandler(object sender, OfficeQuickSignerSupercoreInterceptEventArgs e);
    public delegate void OnErrorHandler(object sender, OfficeQuickSignerErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, OfficeQuickSignerExternalSignEventArgs e);
    public delegate void OnNotificationHandler(object sender, OfficeQuickSignerNotificationEventArgs e);
    public delegate void OnSignCompletedHandler(object sender, OfficeQuickSignerAsyncCompletedEventArgs e);
    public delegate void OnSignExternalCompletedHandler(object sender, OfficeQuickSignerAsyncCompletedEventArgs e);

    /// <summary>
    /// Runtime key, taken from the constructor argument, the RuntimeLicense setter, or the key
    /// store read by the RuntimeLicense getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Becomes true once the key check has succeeded or FeatureFlags reports support. Public
    /// methods test it, so CheckKey runs at most once per instance after a successful check.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Released and cleared in MyDispose when it is set.
    /// </summary>
    private System.ComponentModel.License lob;
    private static dynamic httpCtx = null;
    private static System.Object GetHttpContextBase()
    {
      return null;
    }

    /// <summary>
    /// Returns the static httpCtx when it is set, otherwise the result of GetHttpContextBase, which
    /// returns null. Any exception during the lookup also yields null.
    /// </summary>
    private static System.Object GetHttpContext()
    {
      dynamic ctx;

      try
      {
        ctx = httpCtx ?? GetHttpContextBase();
      }
      catch
      {
        ctx = null;
      }

      return ctx;
    }

    /// <summary>
    /// Chains to the full constructor with no container and no key, which defers the key check to
    /// the first public method call.
    /// </summary>
    public OfficeQuickSigner() : this((System.ComponentModel.IContainer) null, (string) null) {
    }
    public OfficeQuickSigner(string rtk) :  this((System.ComponentModel.IContainer) null, rtk) {
    }

    public OfficeQuickSigner(System.ComponentModel.IContainer container) : this(container, (string) null) {
    }

    public OfficeQuickSigner(System.ComponentModel.IContainer container, string rtk)
      
    {
      // Registering a handle with the container lets the container dispose this object together
      // with its other components.
      if (container != null)
        container.Add(new ContainerHandle(this));

      // Runs before the core object is created and before any key handling.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

        try
        {
          // The same syncObj is handed to the core object. SyncRoot later reads and replaces the
          // context through GetContext and SetContext.
          this.syncObj = new object();
        this.obj = new Core.OfficeSigner3(this, this.syncObj);
        // Puts the core into the state the public properties report by default: FIPSMode false,
        // HashAlgorithm "SHA256", InputFile and OutputFile empty, SignatureType 0,
        // SignCoreProperties false, SignDocument true and SignSignatureOrigin false.
        this.obj.SetDirty(false);
        this.obj.SetSignatureName("SHA256");
        this.obj.SetServerAddress("");
        this.obj.SetProxyHost("");
        this.obj.SetSignatureType(0);
        this.obj.SetIncludeCoreProperties(false);
        this.obj.SetSignatureVisible(true);
        this.obj.SetIncludeSignatureOrigin(false);
      }
        catch (Core.SecureBlackboxErrorBase ex0)
      {
      }

      // When the feature check passes, a key given to the constructor is neither stored nor
      // checked.
      if(Core.FeatureFlags.IsSupported()) { rtk_pass = true; return; }

      // With an explicit key, CheckKey runs during construction rather than on first use, and the
      // key is also passed to the endpoint. With no key, rtk_pass stays false and the first public
      // method call performs the check.
      if(rtk != null) {
        this.rtk = rtk;
        Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }
    }
    /// <summary>
    /// Disposes lob and clears it, then disposes the core object. The field obj itself is left
    /// assigned.
    /// </summary>
    private void MyDispose()
    {
      if(lob != null)
      {
        lob.Dispose();
        lob = null;
      }

      if(this.obj != null)
      {
        this.obj.Dispose();
      }
    }

    /// <summary>
    /// Name of the pending task-based call, or empty when none is pending. SignAsync and
    /// SignExternalAsync both read and write it.
    /// </summary>
    private string asyncMethodName = "";
    [DefaultValue("")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense
    {
      // A non-empty cached key wins. Otherwise the key store is consulted; any exception it throws
      // is swallowed, leaving rtk as it was.
      get
      {
        if(rtk != null && rtk.Length > 0)
          return rtk;

        try {
          int mode = 0;
          // The mode value returned by reference is not used afterwards.
          rtk = Core.RuntimeKeyStore.ReadKey(813, typeof(OfficeQuickSigner), ref mode);
        }
        catch(Exception) {}

        // Only a non-empty key read from the store is pushed to the endpoint.
        if(!string.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }

        // Never returns null: a missing key is reported as an empty string.
        if(rtk != null)
          return rtk;
        return "";
      }
      set
      {
        // The value "-" clears the stored key and passes an empty string to the endpoint.
        if(value == "-")
        {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }
        // A null or empty value is ignored and the previous key stays in place. For example,
        // setting "" after "abc" keeps "abc".
        if(value != null && value.Length > 0)
        {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    /// <summary>
    /// Cleanup happens only when disposing is true; a call with false does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
      {
          if (disposing)
          {
    MyDispose();
    }
  }
    public void Dispose()
      {
          Dispose(true);
          GC.SuppressFinalize(this);
      }
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    [Description("Information about errors during signing.")]
    public event OnErrorHandler OnError;
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    public event OnSignCompletedHandler SignCompleted;
    public event OnSignExternalCompletedHandler SignExternalCompleted;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      // Reads and writes the core object's context rather than the syncObj field, so a replaced
      // context is what later reads return.
      get
      {
        return this.obj.GetContext();
      }
      set
      {
        this.obj.SetContext(value);
      }
    }
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
      {
          if(OnSupercoreIntercept != null)
          {
              OfficeQuickSignerSupercoreInterceptEventArgs e = new OfficeQuickSignerSupercoreInterceptEventArgs();
              // Charset is seeded from the core object's GetName() before the handler can change
              // it.
              e.Charset = this.obj.GetName();
              e._opId = opId; 
              e._id = id; 
              e._obj = sbbObj ;
              try
              {
                  OnSupercoreIntercept(this, e);
              }
              catch (Exception ex)
                {
                    // A handler exception is wrapped with code -1 and its message, raised through
                    // OnError if a handler is attached, then stored in the core with SetError. It
                    // is not rethrown to the caller.
                    Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
              if(OnError != null)
              {
                OfficeQuickSignerErrorEventArgs errorEventArgs = new OfficeQuickSignerErrorEventArgs();
                errorEventArgs._ErrorCode = ex2.GetErrorCode();
                errorEventArgs._Description = ex2.GetDescription();
                OnError(this, errorEventArgs);
              }
                    obj.SetError(ex2);
                }
          }
          return;
      }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
      {
          if(OnError != null)
          {
              OfficeQuickSignerErrorEventArgs e = new OfficeQuickSignerErrorEventArgs();
              e.Charset = this.obj.GetName();
              e._ErrorCode = errorCode; 
              e._Description = description ;
              try
              {
                  OnError(this, e);
              }
              catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.SetError(ex2);
                }
          }
          return;
      }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
      {
          if(OnExternalSign != null)
          {
              OfficeQuickSignerExternalSignEventArgs e = new OfficeQuickSignerExternalSignEventArgs();
              e.Charset = this.obj.GetName();
              e._OperationId = operationId; 
              e._HashAlgorithm = hashAlgorithm; 
              e._Pars = pars; 
              e._Data = data; 
              e._SignedData = signedData[0];
              try
              {
                  OnExternalSign(this, e);
              }
              catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
              if(OnError != null)
              {
                OfficeQuickSignerErrorEventArgs errorEventArgs = new OfficeQuickSignerErrorEventArgs();
                errorEventArgs._ErrorCode = ex2.GetErrorCode();
                errorEventArgs._Description = ex2.GetDescription();
                OnError(this, errorEventArgs);
              }
                    obj.SetError(ex2);
                }
              // Runs after the try/catch, so a value the handler assigned before throwing is still
              // written back to the slot.
              signedData[0] = e._SignedData;
          }
          return;
      }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
      {
          if(OnNotification != null)
          {
              OfficeQuickSignerNotificationEventArgs e = new OfficeQuickSignerNotificationEventArgs();
              e.Charset = this.obj.GetName();
              e._EventID = eventID; 
              e._EventParam = eventParam ;
              try
              {
                  OnNotification(this, e);
              }
              catch (Exception ex)
                {
                    Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
              if(OnError != null)
              {
                OfficeQuickSignerErrorEventArgs errorEventArgs = new OfficeQuickSignerErrorEventArgs();
                errorEventArgs._ErrorCode = ex2.GetErrorCode();
                errorEventArgs._Description = ex2.GetDescription();
                OnError(this, errorEventArgs);
              }
                    obj.SetError(ex2);
                }
          }
          return;
      }

    [Description("Provides access to external signing and DC parameters.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto {
      // Wraps the settings object from the core's GetAsyncDocument in a new ExternalCrypto on
      // every read. A null result stays null.
      get {

        try
        {
          Core.ExternalCryptoSettings ret1;
          ret1 = this.obj.GetAsyncDocument();
          return ret1 == null ? null : new ExternalCrypto(ret1);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }

    /// <summary>
    /// Returning false keeps the designer from generating code for ExternalCrypto, even though it
    /// is marked for Content serialization.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    bool ShouldSerializeExternalCrypto()
    {
      return false;
    }
    [Description("Defines the format of the Office document.")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(OfficeQuickSignerDocumentFormats.odfUnknown)]
    public OfficeQuickSignerDocumentFormats DocumentFormat {
      // Casts the core's integer straight to the enum with no range check, so a value that has no
      // named member still comes back as an enum value.
      get {

        try
        {
          int ret1;
          ret1 = this.obj.ReadDocumentFormat();
          return (OfficeQuickSignerDocumentFormats) ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Defines the type of the Office document.")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string DocumentType {
      // Read-only string taken from the core's ReadDocumentType, passed through unchanged.
      get {

        try
        {
          string ret1;
          ret1 = this.obj.ReadDocumentType();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Reserved.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    public bool FIPSMode {
      // Backed by the core's GetDirty and SetDirty, which the constructor sets to false.
      get {

        try
        {
          bool ret1;
          ret1 = this.obj.GetDirty();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetDirty(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Specifies the hash algorithm to be used.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("SHA256")]
    public string HashAlgorithm {
      // The name string is passed to the core as given. The constructor seeds it with "SHA256".
      get {

        try
        {
          string ret1;
          ret1 = this.obj.GetSignatureName();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetSignatureName(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Use this property to pass the input to component in byte array form.")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] InputBytes {
      // The getter returns the array from the core's GetRawCertificate. The setter hands the core
      // a clone, so later changes to the caller's array do not reach it, and null is passed
      // through as null.
      get {

        try
        {
          byte[] ret1;
          ret1 = this.obj.GetRawCertificate();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetRawCertificate( value == null ? null : (byte[]) value.Clone() );
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("The file to be signed.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string InputFile {
      // Backed by the core's GetServerAddress and SetServerAddress, which the constructor sets to
      // an empty string.
      get {

        try
        {
          string ret1;
          ret1 = this.obj.GetServerAddress();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetServerAddress(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Stream containing the Office document.")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    public System.IO.Stream InputStream {
      // Hands the stream object to the core's SetCertificateStream and reads it back through
      // GetCertificateStream.
      get {

        try
        {
          System.IO.Stream ret1;
          ret1 = this.obj.GetCertificateStream();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetCertificateStream(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Use this property to read the output the component object has produced.")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] OutputBytes {
      // Read-only. It returns the core's GetSigningData result.
      get {

        try
        {
          byte[] ret1;
          ret1 = this.obj.GetSigningData();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Defines where to save the signed document.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string OutputFile {
      // Backed by the core's GetProxyHost and SetProxyHost, which the constructor sets to an empty
      // string.
      get {

        try
        {
          string ret1;
          ret1 = this.obj.GetProxyHost();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetProxyHost(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("The stream where the signed document would be saved.")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    public System.IO.Stream OutputStream {
      // Backed by the core's GetInputStream and SetInputStream.
      get {

        try
        {
          System.IO.Stream ret1;
          ret1 = this.obj.GetInputStream();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetInputStream(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("The certificate to be used for signing.")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate SigningCertificate {
      // Each read builds a new Certificate wrapper around the core entry. The setter stores the
      // unwrapped entry, and null clears it.
      get {

        try
        {
          Core.CertificateEntry ret1;
          ret1 = this.obj.GetSigningCertificate();
          return ret1 == null ? null : new Certificate(ret1);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetSigningCertificate( value == null ? null : value.Unwrap() );
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }

    /// <summary>
    /// The designer serializes the certificate only when one is set. The check goes through the
    /// getter, so a core error surfaces here as an exception.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    bool ShouldSerializeSigningCertificate()
    {
      return SigningCertificate != null;
    }
    [Description("The signing certificate chain.")]
    [Browsable(false)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList SigningChain {
      // Core errors from both accessors are raised as SecureBlackboxException, not as the
      // component-specific exception the other properties use.
      get {

        try
        {
          Core.CertificateList2 ret1;
          ret1 = this.obj.GetSigningChain();
          return ret1 == null ? null : new CertificateList(ret1, false, 0);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxException( e );
        }
      }
      set {
        try
        {
          // The underlying object is cast to CertificateList2, so a list backed by another type
          // throws InvalidCastException here.
          this.obj.SetSigningChain( value == null ? null : ((Core.CertificateList2) value.GetUnderlyingObject()) );
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxException( e );
        }
      }
    }
    [Description("Specifies the type of the signature to be made.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(OfficeQuickSignerSignatureTypes.ostDefault)]
    public OfficeQuickSignerSignatureTypes SignatureType {
      // Converts between the enum and the core's integer in both directions without validation.
      get {

        try
        {
          int ret1;
          ret1 = this.obj.GetSignatureType();
          return (OfficeQuickSignerSignatureTypes) ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetSignatureType((int) value );
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Whether to sign the core properties of the document.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    public bool SignCoreProperties {
      // Backed by the core's GetIncludeCoreProperties and SetIncludeCoreProperties; the
      // constructor default is false.
      get {

        try
        {
          bool ret1;
          ret1 = this.obj.GetIncludeCoreProperties();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetIncludeCoreProperties(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Whether to sign the document itself.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(true)]
    public bool SignDocument {
      // Backed by the core's IsSignatureVisible and SetSignatureVisible; the constructor default
      // is true.
      get {

        try
        {
          bool ret1;
          ret1 = this.obj.IsSignatureVisible();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetSignatureVisible(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }
    [Description("Whether to sign the signature origin.")]
    [Browsable(true)]
    [Category("OfficeQuickSigner")]
    [ReadOnly(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    public bool SignSignatureOrigin {
      // Backed by the core's GetIncludeSignatureOrigin and SetIncludeSignatureOrigin; the
      // constructor default is false.
      get {

        try
        {
          bool ret1;
          ret1 = this.obj.GetIncludeSignatureOrigin();
          return ret1;
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
      set {
        try
        {
          this.obj.SetIncludeSignatureOrigin(value);
        }
        catch(Core.SecureBlackboxErrorBase e)
        {
          throw new SecureBlackboxOfficeQuickSignerException( e );
        }
      }
    }

    public string Config(string configurationString)
    {

      // Calls CheckKey with whatever rtk holds, possibly null, when no earlier check has passed.
      // If CheckKey throws, rtk_pass stays false and the next call checks again. Every public
      // method below repeats this guard.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      // The exact, case-sensitive string "NodeID" returns the local node identity without
      // consulting the core. Any other string, "nodeid" included, goes to HandleConfig.
      if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();
      string returnValue;
      try {
        returnValue = this.obj.HandleConfig( configurationString );
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxOfficeQuickSignerException( e );
      }
      return returnValue;
    }
    /// <summary>
    /// Passes the action identifier and parameters to the core unchanged and returns its string
    /// result.
    /// </summary>
    public string DoAction(string actionID, string actionParams)
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      string returnValue;
      try {
        returnValue = this.obj.DoAction( actionID, actionParams );
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxOfficeQuickSignerException( e );
      }
      return returnValue;
    }
    /// <summary>
    /// Passes the reply string to the core's ExtractAsyncData and returns its result.
    /// </summary>
    public string ExtractAsyncData(string asyncReply)
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      string returnValue;
      try {
        returnValue = this.obj.ExtractAsyncData( asyncReply );
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxOfficeQuickSignerException( e );
      }
      return returnValue;
    }
    /// <summary>
    /// Resets the status of the component.
    /// </summary>
    public void Reset()
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      try {
        this.obj.Reset( );
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxOfficeQuickSignerException( e );
      }
    }
    /// <summary>
    /// Blocking call on the caller's thread. Core errors are rethrown as component exceptions.
    /// </summary>
    public void Sign()
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      try {
        this.obj.Sign( );
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxOfficeQuickSignerException( e );
      }
    }
    public Task SignAsync()
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      // Refuses to start while another task-based call is pending. For example, calling
      // SignExternalAsync while SignAsync runs throws an error naming 'SignAsync'.
      if (!String.IsNullOrEmpty(this.asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");

      // The name is set before the task starts, so a second call made right away already sees it.
      this.asyncMethodName = "SignAsync";
      // The blocking Sign call runs on a pool thread. Core errors are thrown from the task only
      // when no SignCompleted handler is attached; otherwise they are reported through
      // SignCompleted. Exceptions of any other type propagate and fault the returned Task.
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase exception = null;
        try {
          this.obj.Sign( );
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          exception = ex;
          if (this.SignCompleted == null) throw new SecureBlackboxOfficeQuickSignerException(ex);
        } finally {
          // Cleared in finally before SignCompleted is raised, so the handler can start another
          // task-based call.
          this.asyncMethodName = "";
          if (this.SignCompleted != null) {
            OfficeQuickSignerAsyncCompletedEventArgs e = new OfficeQuickSignerAsyncCompletedEventArgs();
            if(exception != null) {
              e._ErrorCode = exception.GetErrorCode();
              e._Description = exception.GetDescription();
            }
            this.SignCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Returns the core's SignAsyncBegin result unchanged.
    /// </summary>
    public string SignAsyncBegin()
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      string returnValue;
      try {
        returnValue = this.obj.SignAsyncBegin( );
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxOfficeQuickSignerException( e );
      }
      return returnValue;
    }
    /// <summary>
    /// Passes the reply string to the core's SignAsyncEnd.
    /// </summary>
    public void SignAsyncEnd(string asyncReply)
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      try {
        this.obj.SignAsyncEnd( asyncReply );
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxOfficeQuickSignerException( e );
      }
    }
    /// <summary>
    /// Blocking call that runs the core's SignExternal on the caller's thread.
    /// </summary>
    public void SignExternal()
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      try {
        this.obj.SignExternal( );
      }
      catch(Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxOfficeQuickSignerException( e );
      }
    }
    /// <summary>
    /// Follows the same pattern as SignAsync, but reports through SignExternalCompleted and shares
    /// the same pending-call guard.
    /// </summary>
    public Task SignExternalAsync()
    {

      if (!rtk_pass) { Core.RuntimeKeyStore.CheckKey(813, typeof(OfficeQuickSigner), rtk); rtk_pass = true; }

      if (!String.IsNullOrEmpty(this.asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");

      this.asyncMethodName = "SignExternalAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase exception = null;
        try {
          this.obj.SignExternal( );
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          exception = ex;
          // With no SignExternalCompleted handler, the task faults with the wrapped error. With a
          // handler, the error arrives in the event args and the task completes normally.
          if (this.SignExternalCompleted == null) throw new SecureBlackboxOfficeQuickSignerException(ex);
        } finally {
          this.asyncMethodName = "";
          if (this.SignExternalCompleted != null) {
            OfficeQuickSignerAsyncCompletedEventArgs e = new OfficeQuickSignerAsyncCompletedEventArgs();
            if(exception != null) {
              e._ErrorCode = exception.GetErrorCode();
              e._Description = exception.GetDescription();
            }
            this.SignExternalCompleted(this, e);
          }
        }
      });
    }


  #endregion
  }

}
