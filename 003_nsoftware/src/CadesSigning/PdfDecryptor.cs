/*
 * Opens an encrypted PDF, decrypts it and writes the result, passing document, notification and
 * encryption callbacks to an event sink the owner supplies. DecryptFile drives the sequence:
 * OpenDocument prepares the input and loads the document, then decryption and info loading run.
 * CloseDocument always releases the document and the decryption certificate storage and finishes
 * output, saving only if every step succeeded. A nested factory creates instances through a single
 * static object.
 */
using System;

namespace CadesSigning {

  /// <summary>The PDFDecryptor component inspects and decrypts encrypted PDF files (the files that implement the standard PDF security handler).</summary>
  [Component("PDFDecryptor", 2054, "")]
  public class PdfDecryptor : PdfSignatureProcessorBase
  {
    /// <summary>
    /// Receives forwarded events; null when the owner does not implement IEncryptionEvents, in
    /// which case each Raise override below does nothing.
    /// </summary>
    protected internal IEncryptionEvents sink;
    protected internal CrlManagerOptions state;

    protected internal override void RaiseProgress(bool[] cancel) {
      if (sink != null) {
        sink.FireDocumentLoaded(cancel);
      }
    }

    protected internal override void NotifyEvent(string eventId, string eventParam) {
      if (sink != null) {
        sink.FireNotification(eventId, eventParam);
      }
    }

    /// <summary>
    /// Passes the encryption details and the shared cancel array to the sink, so a handler's change
    /// to that array is visible to the caller after this returns.
    /// </summary>
    protected internal override void RaisePasswordRequest(bool certUsed, string filter, byte[] encryptionAlgorithm, byte[] keyId, bool encryptMetadata, bool[] cancel) {
      if (sink != null) {
        sink.FireEncrypted(certUsed, filter, encryptionAlgorithm, keyId, encryptMetadata, cancel);
      }
    }

    /// <summary>
    /// The remaining notification overrides are empty, so this component never reports these
    /// events.
    /// </summary>
    protected internal override void RaiseOwnerPasswordRequest(string a, string b, bool[] c) {
    }

    protected internal override void RaiseRevocationChanged(string a, bool[] b) {
    }

    protected internal override void RaiseSignatureValueChanged(string a, string b, string c, byte[] d, bool[] e) {
    }

    protected internal override void RaiseSignatureRemoved(string a) {
    }

    protected internal override void RaiseCrlChanged(string a, string b) {
    }

    protected internal override void RaiseAttributeChanged(int a, string b, string c) {
    }

    protected internal override void RaiseTimestampUpdated(int a, string b, string c, string d, int[] e) {
    }

    protected internal override void RaiseCertificateChanged(string a, string b, string c, int[] d) {
    }

    protected internal override void RaiseOcspChanged(int a, string b) {
    }

    protected internal override void RaiseSignatureValidationStarted(int a, string b, byte[] c, byte[] d, bool e, bool[] f, bool[] g) {
    }

    protected internal override void RaiseSignatureValidated(int a, string b, byte[] c, byte[] d, int e) {
    }

    protected internal override void RaiseTimestampValidationStarted(int a, string b, byte[] c, byte[] d, bool e, bool[] f, bool[] g) {
    }

    protected internal override void RaiseTimestampValidated(int a, string b, byte[] c, byte[] d, string e, int f, int g, int h) {
    }

    protected internal override void RaiseChainValidated(int a, string b, int c, int d) {
    }

    protected internal void OpenDocument() {
      PrepareInputStream();
      FPDFDocument = new SBPDF.TElPDFDocument();
      object temp;
      try {
        // Handlers are attached before Open so that decryption information requested while opening
        // reaches HandleEncryptionChanged.
        FPDFDocument.OwnActivatedSecurityHandlers = true;
        FPDFDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(HandleEncryptionChanged);
        FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTempStream);
        FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTempStream);
        RaiseInternalEvent(0, "CPDFDecryptor.BeforeOpenDocument.PDFDocument", FPDFDocument);
        FPDFDocument.Open(workingStream);
        RaiseInternalEvent(0, "CPDFDecryptor.AfterOpenDocument.PDFDocument", FPDFDocument);
      } catch (Exception ex) {
        // On a load failure the document and certificate storage are released and output is
        // finished unsaved before rethrowing; the ref round trip through temp writes FreeAndNil's
        // result back into each typed field.
        temp = FPDFDocument;
        ErrorUtils.FreeAndNil(ref temp);
        FPDFDocument = (SBPDF.TElPDFDocument)temp;
        FinishOutput(false);
        temp = FDecryptionCertStorage;
        ErrorUtils.FreeAndNil(ref temp);
        FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)temp;
        ErrorLogger.Rethrow(ex, "Failed to load the file");
      }
      // A document that is neither encrypted nor already decrypted is refused with error 26214403,
      // after the same cleanup as a load failure.
      if (!FPDFDocument.Encrypted && !FPDFDocument.Decrypted) {
        temp = FPDFDocument;
        ErrorUtils.FreeAndNil(ref temp);
        FPDFDocument = (SBPDF.TElPDFDocument)temp;
        temp = FDecryptionCertStorage;
        ErrorUtils.FreeAndNil(ref temp);
        FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)temp;
        FinishOutput(false);
        ErrorUtils.RaiseError(26214403, "The file is not encrypted");
      }
    }

    protected internal void CloseDocument(bool save) {
      try {
        try {
          FPDFDocument.Close(save);
        } catch (Exception ex) {
          // A failed save clears save, so the finally block passes false to FinishOutput.
          save = false;
          ErrorLogger.Rethrow(ex, "Failed to save the file");
        }
      } finally {
        object temp = FPDFDocument;
        ErrorUtils.FreeAndNil(ref temp);
        FPDFDocument = (SBPDF.TElPDFDocument)temp;
        temp = FDecryptionCertStorage;
        ErrorUtils.FreeAndNil(ref temp);
        FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)temp;
        FinishOutput(save);
      }
    }

    public CrlManagerOptions GetState() {
      return state;
    }

    public byte[] GenerateKey() {
      return ErrorUtils.EmptyArray();
    }

    public void SetKey(byte[] key) {
    }

    public PdfDecryptor(object owner, object context) : base(owner, context) {
      if (owner is IEncryptionEvents) {
        sink = (IEncryptionEvents)owner;
      }
      state = new CrlManagerOptions();
      // Security handlers and the component registry are set up here so they exist before any
      // document is opened.
      SecureBlackboxConstants.EnsureSecurityHandlersRegistered();
      ComponentRegistry.GetInstance().EnsureInitialized();
    }

    public override void Dispose() {
      object temp = state;
      ErrorUtils.FreeAndNil(ref temp);
      state = (CrlManagerOptions)temp;
      base.Dispose();
    }

    [Action("Decrypt")]
    public void DecryptFile() {
      bool succeeded = false;
      // Output is reset before opening so a failed run does not leave bytes from an earlier call.
      outputBytes = ErrorUtils.EmptyArray();
      // OpenDocument sits outside the try because it does its own cleanup when it fails.
      OpenDocument();
      try {
        DecryptDocumentIfNeeded();
        LoadDocumentInfo();
        FireDocumentLoaded();
        // Reached only when decryption, info loading and the event all complete, so CloseDocument
        // saves only on full success.
        succeeded = true;
      } finally {
        CloseDocument(succeeded);
      }
    }

    public CrlManagerOptions State {
      get { return GetState(); }
    }

    public override ComponentHost.ValueConverter GetFactory() {
      return Factory.Instance16;
    }

    public class Factory : PdfSignatureProcessorBase.PdfSignatureProcessorTypeInfo {
      public static readonly Factory Instance16;

      protected internal Factory() {
      }

      static Factory() {
        // The single instance is created once, when the Factory type is first used.
        Instance16 = new Factory();
      }

      public override Type GetManagedType() {
        return typeof(PdfDecryptor);
      }

      public override object CreateInstance(object owner, object context) {
        return new PdfDecryptor(owner, context);
      }
    }
  }
}
