/*
 * Wraps a Core.ArchiveReader2 instance in a component that opens an archive from a path, a byte
 * array or a stream, lists its entries and extracts them. Every property and action forwards to
 * that inner object, and Core.SecureBlackboxException2 is rethrown as a public exception type. The
 * inner object is built with this instance as its event sink, so it calls back into the Fire
 * methods. These copy arguments into event-args objects, run the user's handler, and write any
 * changes back through one-element arrays. Close, Config, DoAction and the Open, Extract and Reset
 * methods run EnsureLicense first. Both async methods share the asyncMethodName field.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Implements the two Core event interfaces so that the inner ArchiveReader2, which receives this
  /// instance in the constructor, can call the Fire methods below.
  /// </summary>
  public class ArchiveReader : IDisposable, Core.IArchiveEvents2, Core.ISupercoreEvents {
    /// <summary>
    /// Passed together with typeof(ArchiveReader) to each RuntimeLicenseStore call in this class.
    /// </summary>
    private const int ProductId = 822;

    /// <summary>
    /// Inner object that holds all archive state; each property, action and Fire method reads from
    /// or writes to it.
    /// </summary>
    private Core.ArchiveReader2 obj;
    /// <summary>
    /// Created in the constructor and handed to ArchiveReader2; this class does not lock on it
    /// itself.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Key exposed by RuntimeLicense and given to Validate; null until set by the constructor
    /// argument, the setter or the getter's lookup.
    /// </summary>
    private string rtk;
    /// <summary>
    /// EnsureLicense skips validation while this is true; it is set when the checker reports
    /// support or after Validate returns.
    /// </summary>
    private bool rtk_pass;
    private System.ComponentModel.License lob;
    /// <summary>
    /// Name of the async extraction in progress, or empty when none is running.
    /// </summary>
    private string asyncMethodName = "";

    /// <summary>
    /// The shorter constructors forward to the two-argument one, passing null for whatever is
    /// omitted.
    /// </summary>
    public ArchiveReader() : this((IContainer)null, (string)null) {
    }
    public ArchiveReader(string rtk) : this((IContainer)null, rtk) {
    }
    public ArchiveReader(IContainer container) : this(container, (string)null) {
    }
    public ArchiveReader(IContainer container, string rtk) {
      if (container != null) {
        container.Add(new ContainerHandle(this));
      }
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
      // Sets the defaults: an empty password, the Dirty flag behind FIPSMode off, and overwrite
      // off. A Core.SecureBlackboxException2 thrown in this block is swallowed. If
      // ArchiveReader2's constructor is what threw, obj stays null.
      try {
        syncObj = new object();
        obj = new Core.ArchiveReader2(this, syncObj);
        obj.SetPassword("");
        obj.SetDirty(false);
        obj.SetOverwriteExisting(false);
      } catch (Core.SecureBlackboxException2) {
      }
      // When the checker reports support, rtk_pass is set and the method returns, so the rtk
      // argument is neither validated nor stored.
      if (Core.LicenseChecker.IsSupported()) {
        rtk_pass = true;
        return;
      }
      // A supplied key is validated at once, and rtk_pass is set only after Validate returns. An
      // exception from Validate therefore leaves the constructor with the flag false. With a null
      // key, validation waits until EnsureLicense runs on the first action call.
      if (rtk != null) {
        this.rtk = rtk;
        Core.RuntimeLicenseStore.Validate(ProductId, typeof(ArchiveReader), rtk);
        rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
    }

    /// <summary>
    /// Called only from Dispose(true), after which the inner object has been disposed.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) {
        obj.Dispose();
      }
    }

    /// <summary>
    /// Performs validation that the constructor did not do. If no key was passed and none was set
    /// through RuntimeLicense, Validate receives a null rtk. The flag is set only after Validate
    /// returns, so a throwing validation is tried again on the next call.
    /// </summary>
    private void EnsureLicense() {
      if (!rtk_pass) {
        Core.RuntimeLicenseStore.Validate(ProductId, typeof(ArchiveReader), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Wraps an exception from a user's event handler in a Core error with code -1 and a message
    /// naming the event. For example, eventName "Progress" with message "boom" gives "An unhandled
    /// error occurred in the Progress event handler: boom". When raiseError is true and OnError has
    /// subscribers, OnError is raised with that code and description. The error is then stored on
    /// the inner object through SetError.
    /// </summary>
    private void ReportHandlerError(string eventName, Exception ex, bool raiseError) {
      Core.SecureBlackboxException2 err = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the " + eventName + " event handler: " + ex.Message);
      if (raiseError && OnError != null) {
        ArchiveReaderErrorEventArgs args = new ArchiveReaderErrorEventArgs();
        args._ErrorCode = err.GetErrorCode();
        args._Description = err.GetDescription();
        OnError(this, args);
      }
      obj.SetError(err);
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [Category("ArchiveReader")]
    [DefaultValue("")]
    public string RuntimeLicense {
      // Returns the cached key if it is non-empty. Otherwise it asks RuntimeLicenseStore for one
      // and ignores any exception from that lookup. The result is cached in rtk and pushed to Neo
      // only when non-empty. Returns "" rather than null.
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        try {
          int state = 0;
          rtk = Core.RuntimeLicenseStore.GetRuntimeKey(ProductId, typeof(ArchiveReader), ref state);
        } catch (Exception) {
        }
        if (!string.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
        return rtk ?? "";
      }
      // The value "-" clears the key and sends an empty key to Neo. Null or empty values are
      // ignored and leave the current key in place. The setter does not touch rtk_pass, so a key
      // set after validation has passed is not checked again.
      set {
        if (value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }
        if (value != null && value.Length > 0) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    /// <summary>
    /// Nothing is released when disposing is false; this class has no finalizer that would call it
    /// that way.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>
    /// Releases the inner object and tells the runtime no finalization is needed.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    [Description("Requests a decision from the application in case of a conflict.")]
    public event OnActionNeededHandler OnActionNeeded;
    [Description("Marks the completion of extraction of an archived file.")]
    public event OnAfterExtractFileHandler OnAfterExtractFile;
    [Description("Marks the start of extraction of an archived file.")]
    public event OnBeforeExtractFileHandler OnBeforeExtractFile;
    [Description("Requests a decryption password, when needed.")]
    public event OnDecryptionPasswordNeededHandler OnDecryptionPasswordNeeded;
    [Description("Reports information about errors during archive processing.")]
    public event OnErrorHandler OnError;
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    [Description("Reports the progress of data extraction.")]
    public event OnProgressHandler OnProgress;
    [Description("Informs the application that an archive is encrypted with a digital certificate.")]
    public event OnRecipientFoundHandler OnRecipientFound;
    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;
    /// <summary>
    /// Raised from inside the started task once the operation ends, whether it failed or not.
    /// Attaching a handler also changes how a Core error surfaces, as described in the async
    /// methods.
    /// </summary>
    public event OnExtractCompletedHandler ExtractCompleted;
    public event OnExtractAllCompletedHandler ExtractAllCompleted;

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Stored and returned by the inner object as its context.
      get {
        return obj.GetContext();
      }
      set {
        obj.SetContext(value);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        ArchiveReaderSupercoreInterceptEventArgs ev = new ArchiveReaderSupercoreInterceptEventArgs();
        ev.Charset = obj.GetName();
        ev._opId = opId;
        ev._id = id;
        ev._obj = sbbObj;
        // A handler's exception is caught here rather than returned to the inner object's
        // processing. ReportHandlerError raises OnError and stores the error.
        try {
          OnSupercoreIntercept(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("SupercoreIntercept", ex, true);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireActionNeeded(int whatFor, string entryPath, string destPath, string description, int[] action) {
      if (OnActionNeeded != null) {
        ArchiveReaderActionNeededEventArgs ev = new ArchiveReaderActionNeededEventArgs();
        ev.Charset = obj.GetName();
        ev._WhatFor = whatFor;
        ev._EntryPath = entryPath;
        ev._DestPath = destPath;
        ev._Description = description;
        ev._Action = action[0];
        try {
          OnActionNeeded(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("ActionNeeded", ex, true);
        }
        // The write-back runs after the catch, so it also happens when the handler threw. It
        // returns whatever _Action held at that point.
        action[0] = ev._Action;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterExtractFile(string path, long fileSize, int dataSource) {
      if (OnAfterExtractFile != null) {
        ArchiveReaderAfterExtractFileEventArgs ev = new ArchiveReaderAfterExtractFileEventArgs();
        ev.Charset = obj.GetName();
        ev._Path = path;
        ev._FileSize = fileSize;
        ev._DataSource = dataSource;
        try {
          OnAfterExtractFile(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("AfterExtractFile", ex, true);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeExtractFile(string path, long fileSize, int[] dataSource, string[] extractionPath, bool[] skip) {
      if (OnBeforeExtractFile != null) {
        ArchiveReaderBeforeExtractFileEventArgs ev = new ArchiveReaderBeforeExtractFileEventArgs();
        ev.Charset = obj.GetName();
        ev._Path = path;
        ev._FileSize = fileSize;
        ev._DataSource = dataSource[0];
        ev._ExtractionPath = extractionPath[0];
        ev._Skip = skip[0];
        try {
          OnBeforeExtractFile(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("BeforeExtractFile", ex, true);
        }
        dataSource[0] = ev._DataSource;
        extractionPath[0] = ev._ExtractionPath;
        skip[0] = ev._Skip;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDecryptionPasswordNeeded(string passwordTarget, bool[] cancel) {
      if (OnDecryptionPasswordNeeded != null) {
        ArchiveReaderDecryptionPasswordNeededEventArgs ev = new ArchiveReaderDecryptionPasswordNeededEventArgs();
        ev.Charset = obj.GetName();
        ev._PasswordTarget = passwordTarget;
        ev._Cancel = cancel[0];
        try {
          OnDecryptionPasswordNeeded(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("DecryptionPasswordNeeded", ex, true);
        }
        cancel[0] = ev._Cancel;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        ArchiveReaderErrorEventArgs ev = new ArchiveReaderErrorEventArgs();
        ev.Charset = obj.GetName();
        ev._ErrorCode = errorCode;
        ev._Description = description;
        try {
          OnError(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("Error", ex, false);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        ArchiveReaderNotificationEventArgs ev = new ArchiveReaderNotificationEventArgs();
        ev.Charset = obj.GetName();
        ev._EventID = eventID;
        ev._EventParam = eventParam;
        try {
          OnNotification(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("Notification", ex, true);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel) {
      if (OnProgress != null) {
        ArchiveReaderProgressEventArgs ev = new ArchiveReaderProgressEventArgs();
        ev.Charset = obj.GetName();
        ev._Processed = processed;
        ev._Total = total;
        ev._OverallProcessed = overallProcessed;
        ev._OverallTotal = overallTotal;
        ev._Cancel = cancel[0];
        try {
          OnProgress(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("Progress", ex, true);
        }
        cancel[0] = ev._Cancel;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRecipientFound(string publicKeyHash, bool certFound) {
      if (OnRecipientFound != null) {
        ArchiveReaderRecipientFoundEventArgs ev = new ArchiveReaderRecipientFoundEventArgs();
        ev.Charset = obj.GetName();
        ev._PublicKeyHash = publicKeyHash;
        ev._CertFound = certFound;
        try {
          OnRecipientFound(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("RecipientFound", ex, true);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
      if (OnSignatureFound != null) {
        ArchiveReaderSignatureFoundEventArgs ev = new ArchiveReaderSignatureFoundEventArgs();
        ev.Charset = obj.GetName();
        ev._IssuerRDN = issuerRDN;
        ev._SerialNumber = serialNumber;
        ev._SubjectKeyID = subjectKeyID;
        ev._CertFound = certFound;
        ev._ValidateSignature = validateSignature[0];
        ev._ValidateChain = validateChain[0];
        try {
          OnSignatureFound(this, ev);
        } catch (Exception ex) {
          ReportHandlerError("SignatureFound", ex, true);
        }
        validateSignature[0] = ev._ValidateSignature;
        validateChain[0] = ev._ValidateChain;
      }
    }

    [Description("A collection of decryption certificates.")]
    [Category("ArchiveReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList DecryptionCertificates {
      // Each read builds a new CertificateList wrapper over the inner list, or returns null when
      // the inner list is null. A Core error here becomes SecureBlackboxException, not the
      // ArchiveReader-specific type most other members throw.
      get {
        try {
          Core.CertificateList2 list = obj.GetRecipientCertificates();
          return list != null ? new CertificateList(list, false, 0) : null;
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // Passes the wrapper's underlying Core list to the inner object, or null when value is null.
      set {
        try {
          obj.SetRecipientCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Description("Lists all files contained in the archive.")]
    [Browsable(false)]
    [Category("ArchiveReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ArchivedFileList Files {
      // Read-only, and a new wrapper is built on each access, so two reads give two different
      // wrapper objects.
      get {
        try {
          Core.ArchivedFileList2 list = obj.GetItems();
          return list != null ? new ArchivedFileList(list, false, 0) : null;
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [Category("ArchiveReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("A collection of certificates to be used for signature validation.")]
    public CertificateList KnownCertificates {
      // Maps to the inner signer certificate list. It follows the same wrapper and exception rules
      // as DecryptionCertificates.
      get {
        try {
          Core.CertificateList2 list = obj.GetSignerCertificates();
          return list != null ? new CertificateList(list, false, 0) : null;
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetSignerCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [Category("ArchiveReader")]
    [ReadOnly(true)]
    [Description("The certificate of the signature creator.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate SigningCertificate {
      // Null when the inner object returns no signature certificate.
      get {
        try {
          Core.CertificateEntry cert = obj.GetSignatureCertificate();
          return cert != null ? new Certificate(cert) : null;
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() {
      return false;
    }

    [Description("The type of the archive file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("ArchiveReader")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue(ArchiveReaderArchiveTypes.aftUnknown)]
    public ArchiveReaderArchiveTypes ArchiveType {
      // Cast directly from the inner integer. A value with no matching enum member is returned as
      // is, without an error.
      get {
        try {
          return (ArchiveReaderArchiveTypes)obj.GetArchiveKind();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [Category("ArchiveReader")]
    [DefaultValue("")]
    [Browsable(true)]
    [Description("The decryption password.")]
    public string DecryptionPassword {
      // Starts as the empty string set in the constructor.
      get {
        try {
          return obj.GetPassword();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
      set {
        try {
          obj.SetPassword(value);
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The contents of the last extracted file.")]
    [Category("ArchiveReader")]
    public byte[] FileData {
      // Returns whatever array the inner object gives, without copying it here.
      get {
        try {
          return obj.GetOutputBytes();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
      // Stores a clone, so later edits to the caller's array do not reach the component. A null
      // value is passed on as null.
      set {
        try {
          obj.SetOutputBytes(value != null ? (byte[])value.Clone() : null);
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [DefaultValue((object)null)]
    [Description("The stream to extract the compressed file contents to.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("ArchiveReader")]
    [Browsable(false)]
    public System.IO.Stream FileStream {
      // The stream is passed through as is; this class never disposes or rewinds it.
      get {
        try {
          return obj.GetOutputStream();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
      set {
        try {
          obj.SetOutputStream(value);
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [DefaultValue(false)]
    [Browsable(true)]
    [Category("ArchiveReader")]
    [Description("Reserved.")]
    public bool FIPSMode {
      // Maps to the inner Dirty flag, which the constructor sets to false.
      get {
        try {
          return obj.GetDirty();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
      set {
        try {
          obj.SetDirty(value);
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [DefaultValue("")]
    [Description("Returns the hash algorithm that was used to generate the signature.")]
    [Category("ArchiveReader")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string HashAlgorithm {
      // Maps to the inner object's signature algorithm name.
      get {
        try {
          return obj.GetSignatureAlgorithm();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("ArchiveReader")]
    [Description("Indicates if the component is in the open state.")]
    [DefaultValue(false)]
    [ReadOnly(true)]
    [Browsable(true)]
    public bool Opened {
      // Maps to the inner object's IsOpen result.
      get {
        try {
          return obj.IsOpen();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [DefaultValue(false)]
    [Description("Whether the component should overwrite existing files.")]
    [Category("ArchiveReader")]
    [Browsable(true)]
    public bool Overwrite {
      // Maps to the inner OverwriteExisting flag, which the constructor sets to false.
      get {
        try {
          return obj.GetOverwriteExisting();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
      set {
        try {
          obj.SetOverwriteExisting(value);
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    [Category("ArchiveReader")]
    [Description("The signature validation result.")]
    [Browsable(false)]
    [DefaultValue(ArchiveReaderSignatureValidationResults.svtValid)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public ArchiveReaderSignatureValidationResults SignatureValidationResult {
      // Cast from the inner status integer, with the same unchecked enum cast as ArchiveType.
      get {
        try {
          return (ArchiveReaderSignatureValidationResults)obj.GetSignatureStatus();
        } catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxArchiveReaderException(ex);
        }
      }
    }

    public void Close() {
      EnsureLicense();
      try {
        obj.Close();
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    /// <summary>
    /// Only the exact string "NodeID" is answered locally from NodeIdentityProvider, without
    /// calling the inner object. Any other string, including "nodeid", goes to HandleConfig.
    /// </summary>
    public string Config(string configurationString) {
      EnsureLicense();
      if (configurationString == "NodeID") {
        return NodeInfo.NodeIdentityProvider.GetNodeId();
      }
      try {
        return obj.HandleConfig(configurationString);
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    public string DoAction(string actionID, string actionParams) {
      EnsureLicense();
      try {
        return obj.DoAction(actionID, actionParams);
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    /// <summary>
    /// Runs the extraction synchronously on the caller's thread through Extract2 and rethrows a
    /// Core error as SecureBlackboxArchiveReaderException.
    /// </summary>
    public void Extract(string path, string localPath, bool preserveFullPath) {
      EnsureLicense();
      try {
        obj.Extract2(path, localPath, preserveFullPath);
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    /// <summary>
    /// Refuses to start while asyncMethodName is non-empty, which includes a pending
    /// ExtractAllAsync because both methods share the field. The name is set before the task is
    /// queued and cleared in its finally block. Once the task ends, even by faulting, a new call is
    /// accepted.
    /// </summary>
    public Task ExtractAsync(string path, string localPath, bool preserveFullPath) {
      EnsureLicense();
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "ExtractAsync";
      return Task.Factory.StartNew(() => {
        // Only SecureBlackboxException2 is caught here and turned into event data, or into a fault
        // of the returned Task when no ExtractCompleted handler is attached. Any other exception is
        // not caught and faults the returned Task, although the finally block still runs.
        Core.SecureBlackboxException2 error = null;
        try {
          obj.Extract2(path, localPath, preserveFullPath);
        } catch (Core.SecureBlackboxException2 ex) {
          error = ex;
          if (ExtractCompleted == null) throw new SecureBlackboxArchiveReaderException(ex);
        } finally {
          asyncMethodName = "";
          if (ExtractCompleted != null) {
            ArchiveReaderAsyncCompletedEventArgs args = new ArchiveReaderAsyncCompletedEventArgs();
            if (error != null) {
              args._ErrorCode = error.GetErrorCode();
              args._Description = error.GetDescription();
            }
            // Raised after asyncMethodName is cleared, so a handler may start the next async call.
            // The args keep their default code and description on success.
            ExtractCompleted(this, args);
          }
        }
      });
    }

    /// <summary>
    /// The synchronous counterpart of ExtractAllAsync; a Core error is rethrown as
    /// SecureBlackboxArchiveReaderException.
    /// </summary>
    public void ExtractAll(string outputPath) {
      EnsureLicense();
      try {
        obj.ExtractAll(outputPath);
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    /// <summary>
    /// Mirrors ExtractAsync. With no ExtractAllCompleted handler, a Core error faults the returned
    /// Task with SecureBlackboxArchiveReaderException. With a handler attached, the Task completes
    /// normally and the error code and description arrive in the event args.
    /// </summary>
    public Task ExtractAllAsync(string outputPath) {
      EnsureLicense();
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "ExtractAllAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxException2 error = null;
        try {
          obj.ExtractAll(outputPath);
        } catch (Core.SecureBlackboxException2 ex) {
          error = ex;
          if (ExtractAllCompleted == null) throw new SecureBlackboxArchiveReaderException(ex);
        } finally {
          asyncMethodName = "";
          if (ExtractAllCompleted != null) {
            ArchiveReaderAsyncCompletedEventArgs args = new ArchiveReaderAsyncCompletedEventArgs();
            if (error != null) {
              args._ErrorCode = error.GetErrorCode();
              args._Description = error.GetDescription();
            }
            ExtractAllCompleted(this, args);
          }
        }
      });
    }

    /// <summary>
    /// archiveType is passed to the inner object as a raw int; no check against
    /// ArchiveReaderArchiveTypes is made here.
    /// </summary>
    public void Open(int archiveType, string archivePath) {
      EnsureLicense();
      try {
        obj.Open(archiveType, archivePath);
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    /// <summary>
    /// The same as Open, except that the archive is read from the given byte array.
    /// </summary>
    public void OpenBytes(int archiveType, byte[] archiveBytes) {
      EnsureLicense();
      try {
        obj.OpenBytes(archiveType, archiveBytes);
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    /// <summary>
    /// The same as Open, except that the archive is read from the given stream.
    /// </summary>
    public void OpenStream(int archiveType, System.IO.Stream archiveStream) {
      EnsureLicense();
      try {
        obj.OpenStream(archiveType, archiveStream);
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    /// <summary>
    /// Forwards to the inner Reset after the license check.
    /// </summary>
    public void Reset() {
      EnsureLicense();
      try {
        obj.Reset();
      } catch (Core.SecureBlackboxException2 ex) {
        throw new SecureBlackboxArchiveReaderException(ex);
      }
    }

    /// <summary>
    /// Both completion delegates use ArchiveReaderAsyncCompletedEventArgs; every other event has
    /// its own args type.
    /// </summary>
    public delegate void OnActionNeededHandler(object sender, ArchiveReaderActionNeededEventArgs e);
    public delegate void OnAfterExtractFileHandler(object sender, ArchiveReaderAfterExtractFileEventArgs e);
    public delegate void OnBeforeExtractFileHandler(object sender, ArchiveReaderBeforeExtractFileEventArgs e);
    public delegate void OnDecryptionPasswordNeededHandler(object sender, ArchiveReaderDecryptionPasswordNeededEventArgs e);
    public delegate void OnErrorHandler(object sender, ArchiveReaderErrorEventArgs e);
    public delegate void OnExtractAllCompletedHandler(object sender, ArchiveReaderAsyncCompletedEventArgs e);
    public delegate void OnExtractCompletedHandler(object sender, ArchiveReaderAsyncCompletedEventArgs e);
    public delegate void OnNotificationHandler(object sender, ArchiveReaderNotificationEventArgs e);
    public delegate void OnProgressHandler(object sender, ArchiveReaderProgressEventArgs e);
    public delegate void OnRecipientFoundHandler(object sender, ArchiveReaderRecipientFoundEventArgs e);
    public delegate void OnSignatureFoundHandler(object sender, ArchiveReaderSignatureFoundEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, ArchiveReaderSupercoreInterceptEventArgs e);
  }
}
