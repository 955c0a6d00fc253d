/*
 * A designer-friendly ElGamal component that forwards every property and operation to one
 * XmlEncryption.EncryptionEngine3 and rethrows its EngineException as IPWorksEncryptException
 * tagged "ElGamal". The constructor configures the engine first and then performs license
 * validation, since the license provider may write RuntimeLicense back onto this instance. Config,
 * CreateKey, Decrypt, Encrypt, Reset and SetInputStream run RTKCheck before reaching the engine.
 * The engine reports errors through FireError, which can marshal the OnError handler onto the
 * InvokeThrough context and waits there for it to finish.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading;

using nsoftware.IPWorksEncrypt;
using nsoftware.@async.IPWorksEncrypt;

#pragma warning disable 1591

namespace nsoftware.IPWorksEncrypt {
  [DefaultEvent("OnError")]
  [LicenseProvider(typeof(ElGamalExtraValues))]
  public class ElGamal : Component, XmlEncryption.IFailureEvents {
    /// <summary>
    /// Passed to LockContext and UnlockContext, so the temporary license context cannot be swapped
    /// by other code while Validate runs.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    /// Holds all processing state; every property getter and setter reads or writes it.
    /// </summary>
    private XmlEncryption.EncryptionEngine3 obj;
    /// <summary>
    /// Shared with the engine at construction and used by InvokeEvent both as its lock and as the
    /// object it waits on.
    /// </summary>
    private object syncObj;
    private string runtimeKey;
    private License license;

    /// <summary>
    /// GetHttpContextBase returns null, so this yields httpCtx when it is set and null otherwise;
    /// any exception also yields null.
    /// </summary>
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
    }

    private static object GetHttpContextBase() { return null; }


    public ElGamal() : this(null, null) { }

    public ElGamal(string rtk) : this(null, rtk) { }

    public ElGamal(System.ComponentModel.IContainer container) : this(container, null) { }

    /// <summary>
    /// Set after the first CheckRuntimeKey call returns, so later operations skip the check; if the
    /// check throws, the flag stays false and the next call retries.
    /// </summary>
    private bool rtk_pass = false;
    public ElGamal(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new object();
        // Defaults are applied here, before licensing, because the provider may call
        // RuntimeLicense on this instance during Validate.
        obj = new XmlEncryption.EncryptionEngine3(this, syncObj);
        obj.SetProductName("IPWorksEncrypt");
        obj.SetBuildNumber("9149");
        obj.SetInputFile("");
        obj.SetInputMessage(new byte[0]);
        obj.SetOutputFile("");
        obj.SetOverwrite(false);
        obj.SetUseHex(false);
      }
      catch (XmlEncryption.EngineException) { }

      // Three license paths: an explicit key is checked immediately; with an HTTP context at
      // runtime, validation runs under a temporary context; otherwise the standard LicenseManager
      // path is used and its license is kept for disposal.
      if (rtk != null) {
        this.runtimeKey = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // The previous CurrentContext is restored in finally even when Validate throws, and errors
        // here are ignored; this path does not keep the returned license.
        lock (typeof(LicenseManager)) {
          LicenseContext prev_ctx = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new XmlEncryption.RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(ElGamal), this);
          }
          catch(Exception) {}
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = prev_ctx;
          }
        }
      }
      else {
        license = LicenseManager.Validate(typeof(ElGamal), this);
      }
    }

    [DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
    [Editor(typeof(AboutElgamalTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
    ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // Returns a fixed string, and the setter discards its value so designers can still assign
      // the property.
      get { return "IPWorks Encrypt 2024 [Build 9149]"; }
      set { }
    }

    #region Runtime License
    /// <summary>
    ///   Runtime license key (derived automatically from the development license).
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("ElGamal")]
    [Browsable(false)]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // Returns the cached key when it is non-empty; otherwise asks the helper for one under
      // product code 43 and caches it, returning "" if that fails or yields null.
      get {
        if (runtimeKey != null && runtimeKey.Length > 0) return runtimeKey;
        try {
          int diagnostics_ = 0;
          runtimeKey = XmlEncryption.LicenseHelper.GetRuntimeKey(43, typeof(ElGamal), ref diagnostics_);
        }
        catch (Exception) { }
        return runtimeKey != null ? runtimeKey : "";
      }
      // Null and empty values are ignored. "-" clears the key: it is stored first and then set to
      // null, so the next get derives a key again.
      set {
        if (value != null && value.Length > 0) {
          runtimeKey = value;
        }
        if (value == "-") runtimeKey = null;
      }
    }

    private void RTKCheck() {
      if (!rtk_pass) {
        XmlEncryption.LicenseHelper.CheckRuntimeKey(43, typeof(ElGamal), runtimeKey);
        rtk_pass = true;
      }
    }

    #endregion

    /// <summary>
    /// The license is cleared after it is disposed so a second Dispose skips it; obj keeps its
    /// reference after disposal.
    /// </summary>
    private void MyDispose() {
      if (license != null) { license.Dispose(); license = null; }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// finally guarantees that base.Dispose runs even if disposing the license or engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try { MyDispose(); } finally { base.Dispose(disposing); }
    }

    #region Events

    #region OnError
    public delegate void OnErrorHandler(object sender, ElGamalErrorEventArgs e);

    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;

    /// <summary>
    ///   This method is provided to make it easier for you to cause an event. 
    ///   While it is public, you will not usually call it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // The charset comes from the engine. When InvokeThrough is set and is not the current
      // context, the handler is marshalled through InvokeEvent; otherwise it runs on this thread.
      if (OnError != null) {
        ElGamalErrorEventArgs e = new ElGamalErrorEventArgs();
        e.Charset = ((XmlEncryption.CharsetProvider)obj).GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) { InvokeEvent(OnError, e); } else OnError(this, e);
        } catch (Exception ex) {
          // A handler exception goes back to the engine instead of reaching the caller of
          // FireError, also when it was thrown on the InvokeThrough thread.
          XmlEncryption.EngineException error = new XmlEncryption.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.ReportError(error);
        }
      }
    }

    /// <summary>
    /// Unlike FireError, this sets no charset, ignores InvokeThrough and lets handler exceptions
    /// propagate to the caller.
    /// </summary>
    void ReportEventError(XmlEncryption.EngineException ce) {
      if (OnError != null) {
        ElGamalErrorEventArgs e = new ElGamalErrorEventArgs();
        e._ErrorCode = ce.GetCode();
        e._Description = ce.GetMessage();
        OnError(this, e);
      }
    }
    #endregion

    #region InvokeThrough
    private SynchronizationContext invoker;

    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Posts the handler to invoker, then polls every 10 ms on syncObj until the callback's finally
    /// marks it done, so the call returns only after the handler has run. A handler exception is
    /// rethrown here, with the TargetInvocationException from DynamicInvoke unwrapped through
    /// InnerException.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;

        invoker.Post((obj) =>
        {
          try {
            onEventDelegate.DynamicInvoke(this, onEventArgs);
          }
          catch (Exception ex) { handlerError = ex.InnerException ?? ex; }
          finally {
            finished = true;
          }
        }, null);

        while (!finished) XmlEncryption.ThreadWaiter.Wait(syncObj, 10);
        if (handlerError != null) throw handlerError;
      }
    }
    #endregion

    #endregion
    #region Properties

    #region SyncRoot
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot {
      // Reads and writes go to the engine, so this object is the one the engine itself uses.
      get { return ((XmlEncryption.CharsetProvider)obj).GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }
    #endregion

    #region InputFile Property
    /// <summary>
    ///   The file to process.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("ElGamal")]
    [Description("The file to process.")]
    public string InputFile {
      // Like every wrapper in this class, an engine failure surfaces as IPWorksEncryptException
      // tagged "ElGamal".
      get {
        try {
          return obj.GetInputFile();
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
      set {
        try {
          obj.SetInputFile(value);
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }

    #endregion

    #region InputMessage Property
    /// <summary>
    ///   The message to process.
    /// </summary>
    [Category("ElGamal")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The message to process.")]
    public byte[] InputMessageB {
      get {
        try {
          return obj.GetInputMessage();
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
      set {
        try {
          // The array is cloned, so changes the caller makes to it afterwards do not reach the
          // engine; null is passed through as null.
          obj.SetInputMessage(value != null ? (byte[])value.Clone() : null);
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }

    /// <summary>
    ///   The message to process.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("The message to process.")]
    [Category("ElGamal")]
    public string InputMessage {
      get {
        try {
          // Decoded and encoded with the engine's current charset, so this and InputMessageB view
          // the same stored bytes.
          return XmlEncryption.StringCodec.Decode(obj.GetInputMessage(), ((XmlEncryption.CharsetProvider)obj).GetCharset());
        } catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
      set {
        try {
          obj.SetInputMessage(XmlEncryption.StringCodec.Encode(value, ((XmlEncryption.CharsetProvider)obj).GetCharset()));
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }

    /// <summary>
    /// The engine receives only what ByteArrayHelper.Slice returns for offset and length, not the
    /// whole array.
    /// </summary>
    public void SetInputMessage(byte[] value, int offset, int length) {
      try {
        obj.SetInputMessage(XmlEncryption.ByteArrayHelper.Slice(value, offset, length));
      }
      catch(XmlEncryption.EngineException e) {
        throw new IPWorksEncryptException(e, "ElGamal");
      }
    }
    #endregion

    #region Key Property
    /// <summary>
    ///   The ElGamal key used for decryption.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("ElGamal")]
    [Browsable(true)]
    [Description("The ElGamal key used for decryption.")]
    public ElGamalKey Key {
      get {
        try {
          // Each read builds a new ElGamalKey around the engine's parameters; the setter hands the
          // engine the unwrapped parameters, or null to clear them.
          XmlEncryption.ElGamalKeyParameters value = obj.GetKey();
          return value != null ? new ElGamalKey(value) : null;
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
      set {
        try {
          obj.SetKey(value != null ? value.Unwrap() : null);
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }
    /// <summary>
    /// Lets the designer serialize Key only when it is non-null; this reads Key, so it can throw
    /// like the getter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeKey() { return Key != null; }
    #endregion

    #region OutputFile Property
    /// <summary>
    ///   The output file when encrypting or decrypting.
    /// </summary>
    [Category("ElGamal")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Description("The output file when encrypting or decrypting.")]
    public string OutputFile {
      get {
        try {
          return obj.GetOutputFile();
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
      set {
        try {
          obj.SetOutputFile(value);
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }

    #endregion

    #region OutputMessage Property
    /// <summary>
    ///   The output message after processing.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("ElGamal")]
    [Description("The output message after processing.")]
    public byte[] OutputMessageB {
      // Read-only: the engine produces this output after Encrypt or Decrypt.
      get {
        try {
          return obj.GetOutputMessage();
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }

    /// <summary>
    ///   The output message after processing.
    /// </summary>
    [Category("ElGamal")]
    [Description("The output message after processing.")]
    [Browsable(false)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OutputMessage {
      get {
        try {
          // Decoded with the engine's current charset, so changing the charset changes how the
          // same bytes read.
          return XmlEncryption.StringCodec.Decode(obj.GetOutputMessage(), ((XmlEncryption.CharsetProvider)obj).GetCharset());
        } catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }

    #endregion

    #region Overwrite Property
    /// <summary>
    ///   Indicates whether or not the component should overwrite files.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("ElGamal")]
    [DefaultValue(false)]
    [Description("Indicates whether or not the component should overwrite files.")]
    public bool Overwrite {
      get {
        try {
          return obj.GetOverwrite();
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
      set {
        try {
          obj.SetOverwrite(value);
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }

    #endregion

    #region RecipientKey Property
    /// <summary>
    ///   The recipient's public key used when encrypting.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The recipient's public key used when encrypting.")]
    [Browsable(true)]
    [Category("ElGamal")]
    public ElGamalKey RecipientKey {
      get {
        try {
          // Follows the same wrapping as Key; the engine uses this key when encrypting, and Key
          // when decrypting.
          XmlEncryption.ElGamalKeyParameters value = obj.GetRecipientKey();
          return value != null ? new ElGamalKey(value) : null;
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
      set {
        try {
          obj.SetRecipientKey(value != null ? value.Unwrap() : null);
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }
    /// <summary>
    /// Same rule as ShouldSerializeKey, applied to RecipientKey.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeRecipientKey() { return RecipientKey != null; }
    #endregion


    #region UseHex Property
    /// <summary>
    ///   Whether input or output is hex encoded.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("ElGamal")]
    [Description("Whether input or output is hex encoded.")]
    public bool UseHex {
      get {
        try {
          return obj.GetUseHex();
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
      set {
        try {
          obj.SetUseHex(value);
        }
        catch(XmlEncryption.EngineException e) {
          throw new IPWorksEncryptException(e, "ElGamal");
        }
      }
    }

    #endregion

    #endregion

    #region Methods
    /// <summary>
    ///   Sets or retrieves a configuration setting.
    /// </summary>
    public string Config(string configurationString) {
      // NodeID, BuildInfo, MajorVersion, LicenseInfo and SetEditionAndPlat= are answered here,
      // before RTKCheck; with SetEditionAndPlat=, the text after the prefix goes to the helper and
      // "" is returned.
      if (configurationString == "NodeID") return XmlEncryption.NodeIdProvider.GetNodeId();
      else if (configurationString == "BuildInfo") return "24.0.9149";
      else if (configurationString == "MajorVersion") return "24";
      else if (configurationString == "LicenseInfo") return XmlEncryption.LicenseHelper.GetLicenseInfo(43, typeof(ElGamal), runtimeKey, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", System.StringComparison.InvariantCulture)) { XmlEncryption.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return ""; }
      // Assigning UseFIPSCompliantAPI, e.g. "UseFIPSCompliantAPI=true" where '=' is at index 19,
      // first requires a FIPS license check; a bare query without '=' skips the check.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { XmlEncryption.LicenseHelper.CheckFipsLicense(runtimeKey); }
      RTKCheck();

      try {
        return obj.Config(configurationString);
      }
      catch(XmlEncryption.EngineException e) {
        throw new IPWorksEncryptException(e, "ElGamal");
      }
    }

    /// <summary>
    ///   Creates a key for use in encryption or decryption.
    /// </summary>
    public void CreateKey() {
      // RTKCheck runs outside the try, so its exceptions are not turned into
      // IPWorksEncryptException.
      RTKCheck();
      try {
        obj.CreateKey();
      }
      catch(XmlEncryption.EngineException e) {
        throw new IPWorksEncryptException(e, "ElGamal");
      }
    }

    /// <summary>
    ///   Decrypts a message or a file.
    /// </summary>
    public void Decrypt() {
      RTKCheck();
      try {
        obj.Decrypt();
      }
      catch(XmlEncryption.EngineException e) {
        throw new IPWorksEncryptException(e, "ElGamal");
      }
    }

    /// <summary>
    ///   Encrypts a message or a file.
    /// </summary>
    public void Encrypt() {
      RTKCheck();
      try {
        obj.Encrypt();
      }
      catch(XmlEncryption.EngineException e) {
        throw new IPWorksEncryptException(e, "ElGamal");
      }
    }

    /// <summary>
    ///   Resets the component.
    /// </summary>
    public void Reset() {
      RTKCheck();
      try {
        obj.Reset();
      }
      catch(XmlEncryption.EngineException e) {
        throw new IPWorksEncryptException(e, "ElGamal");
      }
    }

    /// <summary>
    ///   Sets the stream to be processed.
    /// </summary>
    public void SetInputStream(Stream inputStream) {
      RTKCheck();
      try {
        // A non-null stream is wrapped in a StreamAdapter for the engine; null is passed through
        // as null to clear the input stream.
        obj.SetInputStream(inputStream == null ? null : new XmlEncryption.StreamAdapter(inputStream));
      }
      catch(XmlEncryption.EngineException e) {
        throw new IPWorksEncryptException(e, "ElGamal");
      }
    }

    #endregion

  }

  ///<summary>EventArgs for the ElGamal.OnError event.</summary>
  public class ElGamalErrorEventArgs : EventArgs {
    /// <summary>
    /// Values are assigned by the component through the internal fields; Charset is filled in only
    /// by FireError.
    /// </summary>
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }

    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;
  }
}
#pragma warning restore 1591
