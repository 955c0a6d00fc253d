/*
 * Exposes an XML signing and verification engine from the XmlEncryption namespace as a
 * designer-friendly Component. Properties and action methods forward to that engine and rethrow
 * its EngineException as IPWorksEncryptException tagged "XMLSig". The engine reports back through
 * the ISignatureEvents Fire methods, which raise the public events directly or marshal them onto
 * the InvokeThrough SynchronizationContext. Licensing is checked once in the constructor through
 * LicenseManager and the XMLSigExtraValues provider, and again through RTKCheck at the start of
 * each action method.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using System.IO;


using ipw = nsoftware.IPWorksEncrypt;
using ipc = global::XmlEncryption;
using nsoftware.IPWorksEncrypt;
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
// OnStatus is the event a designer opens by default; the LicenseProvider attribute that follows is
// what makes LicenseManager.Validate in the constructor call XMLSigExtraValues.GetLicense.
[DefaultEvent("OnStatus")]
[LicenseProviderAttribute(typeof(XMLSigExtraValues))]
#pragma warning disable 1591
public partial class XMLSig : Component, ipc.ISignatureEvents {

  /// <summary>
  /// Static key passed to LicenseManager.LockContext and UnlockContext, so the temporary license
  /// context cannot be replaced by other code until the matching unlock with this same object.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// Checked first by GetHttpContext; while it is null, GetHttpContextBase supplies the answer.
  /// </summary>
  private static object httpCtx = null;
  /// <summary>
  /// The engine that every property, action method and event argument charset goes through; if its
  /// construction throws EngineException the constructor swallows it and obj keeps whatever value
  /// it reached.
  /// </summary>
  private ipc.SignatureEngine obj;
  /// <summary>
  /// Lock object handed to the engine at construction and held by InvokeEvent while a posted
  /// handler runs.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime key, set by the constructor argument, the RuntimeLicense setter, XMLSigExtraValues, or
  /// filled lazily by the RuntimeLicense getter; passed to CheckRuntimeKey, GetLicenseInfo and
  /// ApplyFipsMode.
  /// </summary>
  private string rtk;
  /// <summary>
  /// License returned by LicenseManager.Validate on the ordinary constructor path; the web-context
  /// path discards its result, so lob stays null there.
  /// </summary>
  private License lob;


  /// <summary>
  /// Any exception while looking up the context becomes null, so the constructor then takes the
  /// ordinary LicenseManager.Validate path.
  /// </summary>
  private static object GetHttpContext() {
      try {
          return httpCtx ?? GetHttpContextBase();
      } catch {
          return null;
      }
  }


  /// <summary>
  /// Returns null as written, so the constructor's runtime-context branch is taken only when
  /// httpCtx has been set.
  /// </summary>
  private static object GetHttpContextBase() {
      return null;
  }

  /// <summary>
  /// All public constructors chain to the two-argument one, passing null for the container or key
  /// they omit.
  /// </summary>
  public XMLSig() : this((IContainer)null, (string)null) {
  }
  public XMLSig(string rtk) : this((IContainer)null, rtk) {
  }
  public XMLSig(IContainer container) : this(container, (string)null) {
  }
  /// <summary>
  /// Set once CheckRuntimeKey returns without throwing; later RTKCheck calls then skip the check
  /// entirely.
  /// </summary>
  private bool rtk_pass = false;
  /// <summary>
  /// Picks one of three licensing paths: an explicit key is checked at once, a detected web context
  /// validates under a swapped RuntimeLicenseContext, and otherwise LicenseManager.Validate runs
  /// and its License is kept for disposal.
  /// </summary>
  public XMLSig(IContainer container, string rtk)  {
    // Adding to the container lets the container dispose this component along with its other
    // members.
    if (container != null) container.Add(this);
    try {
      syncObj = new object();
      // The engine receives this component as its event sink, which is how the Fire methods get
      // called.
      obj = new ipc.SignatureEngine(this, syncObj);
      ((ipc.CharsetProvider)obj).SetProductName("IPWorksEncrypt");
      obj.SetBuildNumber("9149");
      // Matches the DefaultValue(false) declared on the Overwrite property.
      obj.SetOverwrite(false);
    } catch (ipc.EngineException){}
    if (rtk != null) {
      this.rtk = rtk;
      // A failing runtime key check throws out of the constructor, and rtk_pass stays false.
      RTKCheck();
    }
    else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) { 
      lock (typeof(LicenseManager)) {
        LicenseContext savedContext = LicenseManager.CurrentContext;
        try {
          LicenseManager.CurrentContext = new ipc.RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(XMLSig), this);
        } catch(Exception) {
        } finally {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = savedContext;
        }
      }
    }
    else lob = LicenseManager.Validate(typeof(XMLSig), this);
  }

  [Editor(typeof(nsoftware.IPWorksEncrypt.AboutXmlsigTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  [Description("Information about the component. Click to visit the product web page.")]
  [ParenthesizePropertyName(true)]
  [DefaultValue("IPWorks Encrypt 2024 - www.nsoftware.example")]
  public string About {
    // The setter ignores its value, so designer edits to About have no effect.
    get { return "IPWorks Encrypt 2024 [Build 9149]"; } set {   }
  }


  [Category("XMLSig")]
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    // Returns the cached key when non-empty; otherwise asks LicenseHelper once, swallows any
    // error, caches whatever came back, and turns null into "".
    get {
      if (rtk != null && rtk.Length > 0) return rtk;
      else {
        try {
          int ret_code = 0;
          rtk = ipc.LicenseHelper.GetRuntimeKey(45, typeof(XMLSig), ref ret_code);
        } catch (Exception) {}
        return (rtk == null) ? "" : rtk;
      }
      
    }
    // Null or empty values leave the key unchanged, and "-" clears it: for "-", the first test
    // stores "-" and the second then resets rtk to null.
    set {
      if (value != null && value.Length > 0) {
        rtk = value;
      }
      if (value == "-") rtk = null;
    }
  }
  /// <summary>
  /// Runs CheckRuntimeKey with the current rtk, which may be null. A throwing check leaves rtk_pass
  /// false, so the next action method repeats the check.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      ipc.LicenseHelper.CheckRuntimeKey(45, typeof(XMLSig), rtk);
      rtk_pass = true;
    }
  }


  /// <summary>
  /// lob is nulled after disposal so a second call does not dispose it again.
  /// </summary>
  private void MyDispose()  {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null)
      obj.Dispose();
  }

  /// <summary>
  /// The finally ensures Component's own disposal still runs when releasing the license or the
  /// engine throws.
  /// </summary>
  protected override void Dispose(bool disposing)  {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Each Fire method is an engine callback that does nothing without subscribers, builds its args
  /// with the engine's charset, posts to InvokeThrough when that is set and differs from the
  /// current context, and wraps handler exceptions as EngineException code -1 reported back to the
  /// engine.
  /// </summary>
  public delegate void OnErrorHandler(object sender, XMLSigErrorEventArgs e);
  [Description("Fired when information is available about errors during data delivery.")]
  public event OnErrorHandler OnError;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description)  {
    if (OnError != null)
    {
      XMLSigErrorEventArgs e = new XMLSigErrorEventArgs();
      e.Charset = ((ipc.CharsetProvider)obj).GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnError, e);
        } else OnError(this, e);
      }
      catch (Exception ex) {
        // Unlike the other Fire methods, this one does not call ReportEventError, so a failing
        // OnError handler is not raised again from its own error.
        ipc.EngineException ce = new ipc.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(ce);
      }
    }
  }
  public delegate void OnProgressHandler(object sender, XMLSigProgressEventArgs e);
  [Description("Fired as progress is made.")]
  public event OnProgressHandler OnProgress;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireProgress(long bytesProcessed, int percentProcessed, int operation, bool[] isEOF)  {
    if (OnProgress != null)
    {
      XMLSigProgressEventArgs e = new XMLSigProgressEventArgs();
      e.Charset = ((ipc.CharsetProvider)obj).GetCharset();
      e._BytesProcessed = bytesProcessed;
      e._PercentProcessed = percentProcessed;
      e._Operation = operation;
      e._IsEOF = isEOF[0];
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnProgress, e);
        } else OnProgress(this, e);
      }
      catch (Exception ex) {
        ipc.EngineException ce = new ipc.EngineException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
      // Runs after the handler returns, or after its error has been reported, so a change the
      // handler made to IsEOF is still passed back.
      isEOF[0] = e._IsEOF;
    }
  }
  public delegate void OnSignatureInfoHandler(object sender, XMLSigSignatureInfoEventArgs e);
  [Description("Fired when a signature is found.")]
  public event OnSignatureInfoHandler OnSignatureInfo;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignatureInfo(string signatureId, bool signerCertParsed)  {
    if (OnSignatureInfo != null)
    {
      XMLSigSignatureInfoEventArgs e = new XMLSigSignatureInfoEventArgs();
      e.Charset = ((ipc.CharsetProvider)obj).GetCharset();
      e._SignatureId = signatureId;
      e._SignerCertParsed = signerCertParsed;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSignatureInfo, e);
        } else OnSignatureInfo(this, e);
      }
      catch (Exception ex) {
        ipc.EngineException ce = new ipc.EngineException(ex, -1, "An unhandled error occurred in the SignatureInfo event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }
  public delegate void OnStatusHandler(object sender, XMLSigStatusEventArgs e);
  [Description("Provides information about the current operation.")]
  public event OnStatusHandler OnStatus;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStatus(string message)  {
    if (OnStatus != null)
    {
      XMLSigStatusEventArgs e = new XMLSigStatusEventArgs();
      e.Charset = ((ipc.CharsetProvider)obj).GetCharset();
      e._Message = message;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnStatus, e);
        } else OnStatus(this, e);
      }
      catch (Exception ex) {
        ipc.EngineException ce = new ipc.EngineException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportError(ce);
      }
    }
  }
  /// <summary>
  /// Raises OnError synchronously on the calling thread, bypassing InvokeThrough, with no Charset
  /// set; an exception thrown here escapes the Fire method before obj.ReportError runs.
  /// </summary>
  private void ReportEventError(ipc.EngineException ce)  {
    if (OnError != null) {
      XMLSigErrorEventArgs e = new XMLSigErrorEventArgs();
      e._ErrorCode = ce.GetErrorCode();
      e._Description = ce.GetDescription();
      OnError(this, e);
    }
  }
  /// <summary>
  /// When non-null and not the current context, every event is posted to this context, and the
  /// engine's thread blocks until the handler finishes.
  /// </summary>
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [Browsable(true)]
  [DefaultValue(null)]
  public SynchronizationContext InvokeThrough {
    get { return invoker; }
    set { invoker = value; }
  }
  private SynchronizationContext invoker;
  /// <summary>
  /// Holds syncObj, posts the handler, and polls every 10 ms until the posted callback sets
  /// finished; the flag is set in a finally block, so the loop ends even when the handler throws.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      invoker.Post((obj) => {
        try {
          onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
        }
        catch (Exception ex) { handlerError = ex.InnerException ?? ex; }
        finally {
          finished = true;
        }
      }, null);
      while (!finished) {
        ipc.ThreadWaiter.Wait(syncObj, 10);
      }
      // Rethrowing on the engine's thread lets the calling Fire method wrap and report the
      // handler's error.
      if (handlerError != null) throw handlerError;
    }
  }
#pragma warning restore 1591


/// <summary>This member is present for internal use only and is not intended to be used by applications.</summary>
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // Both directions go straight to the engine; the component keeps no lock object of its own for
    // this.
    get { return ((ipc.CharsetProvider)obj).GetSyncRoot(); }
    set { obj.SetSyncRoot(value); }
  }


  /// <summary>The canonicalization method applied to the signature.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The canonicalization method applied to the signature.")]
  [Category("XMLSig")]
  [DefaultValue(XMLSigCanonicalizationMethods.cmC14N)]
  public XMLSigCanonicalizationMethods CanonicalizationMethod {
    // The enum is converted by plain integer cast in both directions, so enum member order must
    // match the engine's canonicalization indices.
    get {
      try {
        return (XMLSigCanonicalizationMethods)(obj.GetCanonicalizationIndex());
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetCanonicalization((int)value);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>The certificate used for signing.</summary>
  [Browsable(true)]
  [Description("The certificate used for signing.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("XMLSig")]
  [Editor(typeof(nsoftware.IPWorksEncrypt.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public Certificate Certificate {
    // Each read wraps the engine's handle in a new Certificate, and null maps to null in both
    // directions.
    get {
      try {
        ipc.CertificateHandle retVal_c = obj.GetSignerCertificate();
        return (retVal_c == null ? null : new Certificate(retVal_c));
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetSignerCertificate((value == null) ? null : value.Unwrap());
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCertificate() {
    return this.Certificate != null;
  }


/// <summary>The HMAC key used with the 'HMAC-SHA1' signing algorithm.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The HMAC key used with the 'HMAC-SHA1' signing algorithm.")]
  [Category("XMLSig")]
  public byte[] HMACKeyB {
    // The setter stores a clone, so later changes to the caller's array do not reach the engine;
    // the getter makes no copy of its own.
    get {
      try {
        return (byte[])obj.GetHmacKey();
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetHmacKey((value == null) ? null : (byte[])value.Clone());
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>The HMAC key used with the 'HMAC-SHA1' signing algorithm.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The HMAC key used with the 'HMAC-SHA1' signing algorithm.")]
  [Category("XMLSig")]
  [DefaultValue("")]
  public string HMACKey {
    // The string form encodes and decodes with the engine's current charset, and it reads and
    // writes the same key as HMACKeyB.
    get {
      try {
        return ipc.StringCodec.Decode((byte[])obj.GetHmacKey(), ((ipc.CharsetProvider)obj).GetCharset());
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetHmacKey(ipc.StringCodec.Encode((String)value, ((ipc.CharsetProvider)obj).GetCharset()));
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }
  /// <summary>
  /// Stores only the given range; for example, offset 2 and length 4 on a 10-byte array store bytes
  /// 2 through 5.
  /// </summary>
  public void SetHMACKey(byte[] value, int offset, int length) {
    try {
      obj.SetHmacKey(ipc.ByteArrayHelper.Slice(value, offset, length));
    }
    catch (ipc.EngineException e) {
      throw new IPWorksEncryptException(e, "XMLSig");
    }
  }


/// <summary>The XML file to process.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The XML file to process.")]
  [Category("XMLSig")]
  [DefaultValue("")]
  public string InputFile {
    // Reads of InputFile, InputXML, OutputFile, OutputXML and Overwrite go through the engine's
    // IFileSettings view, while writes call the engine's own setters.
    get {
      try {
        return (String)((ipc.IFileSettings)obj).GetInputFile();
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetInputFile(value);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>The XML to process.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The XML to process.")]
  [Category("XMLSig")]
  [DefaultValue("")]
  public string InputXML {
    get {
      try {
        return (String)((ipc.IFileSettings)obj).GetInputXML();
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetInputXML(value);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>The output file.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The output file.")]
  [Category("XMLSig")]
  [DefaultValue("")]
  public string OutputFile {
    get {
      try {
        return (String)((ipc.IFileSettings)obj).GetOutputFile();
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetOutputFile(value);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>The output XML after processing.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The output XML after processing.")]
  [Category("XMLSig")]
  [DefaultValue("")]
  public string OutputXML {
    get {
      try {
        return (String)((ipc.IFileSettings)obj).GetOutputXML();
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetOutputXML(value);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>Indicates whether or not the component should overwrite files.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Indicates whether or not the component should overwrite files.")]
  [Category("XMLSig")]
  [DefaultValue(false)]
  public bool Overwrite {
    // Starts false because the constructor calls SetOverwrite(false).
    get {
      try {
        return (bool)((ipc.IFileSettings)obj).GetOverwrite();
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetOverwrite(value);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>A collection of references.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("A collection of references.")]
  [Category("XMLSig")]
  public XMLSigReferenceList References {
    // Each read builds a new XMLSigReferenceList over the engine's reference list.
    get {
      try {
        return new XMLSigReferenceList(obj.GetReferences(), false);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>The XPath of the signature.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The XPath of the signature.")]
  [Category("XMLSig")]
  [DefaultValue("/")]
  public string SignatureXPath {
    // Passed to the engine as a string with no checking here; the declared default is "/".
    get {
      try {
        return obj.GetXPath();
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetXPath(value);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>The certificate used for signature verification.</summary>
  [Browsable(true)]
  [DescriptionAttribute("The certificate used for signature verification.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("XMLSig")]
  [Editor(typeof(nsoftware.IPWorksEncrypt.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public Certificate SignerCert {
    // Kept apart from Certificate: this property uses the engine's Certificates slot, while
    // Certificate uses its signer certificate slot.
    get {
      try {
        ipc.CertificateHandle retVal_c = obj.GetCertificates();
        return (retVal_c == null ? null : new Certificate(retVal_c));
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetCertificates((value == null) ? null : value.Unwrap());
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSignerCert() {
    return this.SignerCert != null;
  }


/// <summary>The signing algorithm.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The signing algorithm.")]
  [Category("XMLSig")]
  [DefaultValue("")]
  public string SigningAlgorithm {
    // The algorithm name is passed as a string to the engine's signature method, with no
    // validation at this level.
    get {
      try {
        return obj.GetSignatureMethod();
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    } set {
      try {
        obj.SetSignatureMethod(value);
      }
      catch (ipc.EngineException e) {
        throw new IPWorksEncryptException(e, "XMLSig");
      }
    }
  }


/// <summary>
/// NodeID, BuildInfo, MajorVersion, LicenseInfo and the SetEditionAndPlat= prefix are answered
/// locally, before RTKCheck; for example, "SetEditionAndPlat=XY" passes "XY" to the helper and
/// returns "".
/// </summary>
public string Config(string configurationString) {
  if (configurationString == "NodeID") return ipc.NodeIdProvider.GetNodeId();
  else if (configurationString == "BuildInfo") return "24.0.9149";
  else if (configurationString == "MajorVersion") return "24";
  else if (configurationString == "LicenseInfo") return ipc.LicenseHelper.GetLicenseInfo(45, typeof(XMLSig), this.rtk, "");
  else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) { ipc.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return "";}
  // A UseFIPSCompliantAPI setting whose '=' comes after the first character applies FIPS mode with
  // the current key before the string is also forwarded to the engine.
  if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
    ipc.LicenseHelper.ApplyFipsMode(rtk);
  }
  // Every other string is license-checked and then handled by the engine's own Config.
  RTKCheck();
  try {
    return obj.Config(configurationString);
  }
  catch (ipc.EngineException e) {
    throw new IPWorksEncryptException(e, "XMLSig");
  }
}

/// <summary>
/// Runs the license check, then calls the engine's GetOutput through its XmlEncryptionProcessor
/// view.
/// </summary>
public void DoEvents() {
  RTKCheck();
  try {
    ((ipc.XmlEncryptionProcessor)obj).GetOutput();
  }
  catch (ipc.EngineException e) {
    throw new IPWorksEncryptException(e, "XMLSig");
  }
}

/// <summary>Resets the component to its initial state.</summary>
public void Reset() {
  // Reset, the stream setters, Sign and VerifySignature all run RTKCheck first, so an unlicensed
  // call fails before the engine is touched.
  RTKCheck();
  try {
    obj.Reset();
  }
  catch (ipc.EngineException e) {
    throw new IPWorksEncryptException(e, "XMLSig");
  }
}

/// <summary>Sets the source from which to read input.</summary>
public void SetInputStream(Stream inputStream) {
  RTKCheck();
  try {
    // The stream is handed over by explicit conversion to ipc.StreamAdapter.
    obj.SetInputStream((ipc.StreamAdapter)inputStream);
  }
  catch (ipc.EngineException e) {
    throw new IPWorksEncryptException(e, "XMLSig");
  }
}

/// <summary>Sets the destination to which to write output.</summary>
public void SetOutputStream(Stream outputStream) {
  RTKCheck();
  try {
    obj.SetOutputStream((ipc.StreamAdapter)outputStream);
  }
  catch (ipc.EngineException e) {
    throw new IPWorksEncryptException(e, "XMLSig");
  }
}

/// <summary>Signs the input XML.</summary>
public void Sign() {
  RTKCheck();
  try {
    // Signing reads whatever input, key, certificate, references and algorithm are set on the
    // engine at this moment.
    obj.Sign();
  }
  catch (ipc.EngineException e) {
    throw new IPWorksEncryptException(e, "XMLSig");
  }
}

/// <summary>Verifies the signature.</summary>
public void VerifySignature() {
  RTKCheck();
  try {
    // Calls the engine's Verify; signatures found along the way are reported through
    // OnSignatureInfo.
    obj.Verify();
  }
  catch (ipc.EngineException e) {
    throw new IPWorksEncryptException(e, "XMLSig");
  }
}
}

/// <summary>
/// License provider behind the LicenseProviderAttribute: it turns a saved runtime key into an
/// EmbeddedLicense, or saves a freshly fetched key into the context.
/// </summary>
internal sealed class XMLSigExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    ipc.EmbeddedLicense license = null;
    // A null result makes LicenseManager.Validate throw LicenseException.
    if (context == null) return null;
    if (context.UsageMode == LicenseUsageMode.Runtime)
    {
      string lk = null;
      // Errors while reading the saved key are swallowed, and the result is treated as no key.
      try { lk = context.GetSavedLicenseKey(type, null); } catch (Exception) {}
      if (lk != null)
      {
        // The key is encoded with Encoding.Default and given a trailing NUL byte before it is
        // wrapped; the same key is pushed into the instance's RuntimeLicense.
        license = new ipc.EmbeddedLicense(System.Text.Encoding.Default.GetBytes(lk + "\0"));
        // The instance is cast directly to XMLSig, since this provider is attached only to that
        // class.
        XMLSig ctl = (XMLSig)instance;
        ctl.RuntimeLicense = lk;
      }
      if (license!=null) return license;
    }
    // Reached at design time, or at runtime when no saved key exists: a key is fetched from
    // LicenseHelper and, if one is returned, stored in the context.
    if (license == null)
    {
      string lk = null;
      int ret_code = 0;
      try { lk = ipc.LicenseHelper.GetRuntimeKey(45, type, ref ret_code); } catch (Exception) {}
      if (lk != null) context.SetSavedLicenseKey(type, lk);
    }
    // Returns a license built from null rather than failing, so Validate succeeds on this path.
    return new ipc.EmbeddedLicense(null);
  }
}


}
