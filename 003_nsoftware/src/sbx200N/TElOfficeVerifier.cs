/*
 * Verifies the digital signatures in an office document read from a file, a stream or a byte
 * buffer, and can extend an existing XAdES signature with a timestamp or validation data. Verify
 * opens the input as a working stream, either in memory or as a temp-file copy. It builds one info
 * entry per signature and one status entry per signed part or entry, then runs FillSignatureInfo
 * for every signature or only for the one chosen by ProcessedSignatureIndex. One
 * XAdESVerificationEngine holds the certificates, chain, revocation and XAdES state for all these
 * steps; it is reset before each signature and cleaned up when the run ends. The Add* methods open
 * the document, bind the chosen signature's XAdES processor, call the engine and have the handler
 * update its signature. Verify and the Add* methods release the document through
 * FinalizeComponentStateAfterDocumentProcessed, which writes output only when that run asks for
 * it.
 */
using System;
using System.IO;

namespace sbx200N {
    /// <summary>
    /// Component registered as OfficeVerifier. Most verification settings and results pass straight
    /// through to FXAdESVerificationEngine, while the fields below hold the state of the document
    /// and of the signature being processed.
    /// </summary>
    [ComponentClass("OfficeVerifier", 4356, "")]
    public class TElOfficeVerifier : TSBCustomComponent {
        /// <summary>
        /// Owns the certificate lists, the chain, revocation and timestamp results and the XAdES
        /// processing. It is created in the constructor and freed in AfterDestruction, and
        /// FillSignatureInfo resets it before each signature so results never mix between
        /// signatures.
        /// </summary>
        protected XAdESVerificationEngine FXAdESVerificationEngine;

        /// <summary>
        /// Set only when the owner passed to the constructor implements TSBVerifierEvents. Every
        /// Fire* wrapper and notification checks it for null, so without such an owner no events
        /// are raised and the validation switches keep their defaults.
        /// </summary>
        protected TSBVerifierEvents FOnEventInternal;

        /// <summary>
        /// Target path for the rewritten document. Both init methods raise if this and
        /// FOutputStream are set together.
        /// </summary>
        protected string FOutputFile;

        protected Stream FOutputStream;

        /// <summary>
        /// Set by ReleaseDocumentStream from the result of StreamUtils.WriteOutput whenever output
        /// is saved, and returned by getOutputBuffer.
        /// </summary>
        protected byte[] FOutputBuffer;

        /// <summary>
        /// Path of the working copy when a temp path is set; otherwise empty. ReleaseDocumentStream
        /// deletes the file only when this is non-empty, so it is cleared at the start of each
        /// document.
        /// </summary>
        protected string FTempFileName;

        /// <summary>
        /// Set true by InitComponentStateForNewDocument before anything is opened.
        /// FinalizeComponentStateAfterDocumentProcessed reads it to choose between closing the
        /// document and only calling ResetState.
        /// </summary>
        protected bool FDocumentOpened;

        /// <summary>
        /// True only while Verify runs: it is set inside Verify's try block and cleared in its
        /// finally block. InitComponentStateForDocumentProcessing then reuses the open document
        /// instead of opening a new one.
        /// </summary>
        protected bool FProcessed;

        /// <summary>
        /// True when an Add* method opened the document itself. Their finally blocks finalize and
        /// clean up only in that case, so an Add* call made while Verify holds the document leaves
        /// the closing to Verify.
        /// </summary>
        protected bool FIsAssignedSignatureProcessed;

        /// <summary>
        /// Changed only through SetComponentValue. When true, VerifyAssignedSignature queues every
        /// verified index, Verify removes those signatures afterwards, and the removal forces the
        /// output to be rewritten.
        /// </summary>
        protected bool FRemoveSignature;

        /// <summary>
        /// One entry per signature handler, in document order, rebuilt on each Verify.
        /// VerifyAssignedSignature picks the entry at the same index as the handler.
        /// </summary>
        protected TElOfficeVerifierSignatureInfoList FSignatureInfo;

        /// <summary>
        /// Flat list of per-part or per-entry statuses for all signatures, each tagged with its
        /// SignatureIndex. A signature's entries are contiguous and in part order, which
        /// FillSignatureInfo relies on when it writes them at consecutive indices.
        /// </summary>
        protected TElOfficeVerifierV1ValidationStatusInfoList FV1ValidationStatusInfo;

        /// <summary>
        /// Reference to the FSignatureInfo entry of the signature being processed. It is not owned
        /// here, so AfterDestruction only clears it.
        /// </summary>
        protected TElOfficeVerifierSignatureInfo FSignatureInfoItem;

        /// <summary>
        /// Result of the last FillSignatureInfo call. A value of 0 is the only one that leads on to
        /// the XAdES and chain checks; every other value is assigned directly by the branches in
        /// that method.
        /// </summary>
        protected int FSignatureValidity;

        /// <summary>
        /// Set true when Verify starts. It is cleared when any verified signature ends with a
        /// nonzero validity, or when the chosen index is out of range.
        /// </summary>
        protected bool FProcessedSignatureContentLoaded;

        /// <summary>
        /// A value of -1 means every signature is verified; any other value is the single signature
        /// to verify or extend. Verify overwrites it with the loop index while looping and restores
        /// -1 afterwards.
        /// </summary>
        protected int FProcessedSignatureIndex;

        /// <summary>
        /// Copy of the signer certificate owned by this component. FillSignatureInfo frees and
        /// replaces it, and AfterDestruction frees it.
        /// </summary>
        protected TElCertificateEntry FSignerCertificate;

        /// <summary>
        /// Handler last filled by FillSignatureInfo or chosen for extension. FinalizeSignature
        /// updates it, and FinalizeComponentStateAfterDocumentProcessed clears it.
        /// </summary>
        protected SBOffice.TElOfficeCustomSignatureHandler FSignatureHandler;

        /// <summary>
        /// Signature-info block copied from handlers that carry one. GetComponentValue reads it
        /// back under the SignatureInfo* property names.
        /// </summary>
        protected SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 FXMLSignatureInfo;

        protected string FSignatureId;

        /// <summary>
        /// Signing time taken from the handler. When it stays empty, getSigningTime falls back to
        /// the engine's claimed signing time.
        /// </summary>
        protected DateTime FSignatureDate;

        protected string FSector370SignerName;

        /// <summary>
        /// Verifies one signature handler and stores the outcome in FSignatureValidity,
        /// FSignerCertificate and FSignatureInfoItem. It resets the engine, copies the handler's
        /// certificates into it, and raises SignatureFound so the listener can switch off signature
        /// or chain validation. It then validates through the handler against the engine's
        /// certificate storage. If the result is 0, it runs full XAdES or plain chain validation
        /// and copies the chain, qualified-status and flag results into the info item.
        /// ValidationItemIndex is the first status entry of this signature, and per-part statuses
        /// are written to consecutive entries from there.
        /// </summary>
        protected void FillSignatureInfo(SBOffice.TElOfficeCustomSignatureHandler handler, int ValidationItemIndex) {
            this.FSignatureHandler = handler;
            // Default result, which stays in place when the handler is none of the four supported
            // kinds and the method returns early.
            this.FSignatureValidity = 1;
            // Frees the certificate left from the previous signature before a new one can be
            // cloned into the field.
            object temp = this.FSignerCertificate;
            Rtl.FreeAndNil(ref temp);
            this.FSignerCertificate = (TElCertificateEntry)temp;
            // Clears everything the previous signature left in the engine, so the getters report
            // only this signature.
            this.FXAdESVerificationEngine.Reset();
            this.FXAdESVerificationEngine.ClearSignatureResults();
            this.FXAdESVerificationEngine.ClearXAdESResults();
            this.FXAdESVerificationEngine.ClearRevocationResults();
            this.FXAdESVerificationEngine.ClearTimestampResults();
            this.FXAdESVerificationEngine.GetValidationState().Reset();
            // An empty date lets getSigningTime fall back to the engine's claimed time when the
            // handler supplies none.
            this.FSignatureDate = SBUtils.__Global.EmptyDateTime();
            SBX509.TElX509Certificate SignerCertificate = null;
            SBCustomCertStorage.TElCustomCertStorage IntermediateCertificates;
            // First pass over the handler kinds: it only collects the signer certificate, the
            // intermediates and the metadata, so that SignatureFound can describe the signer
            // before any validation runs.
            if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
            {
                var hdr = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
                // The first certificate in the handler's list is taken as the provisional signer.
                // A handler with an empty list leaves FSignerCertificate null, and SignatureFound
                // is then raised with empty values.
                if (hdr.Certificates.Count > 0)
                {
                    this.FSignerCertificate = new TElCertificateEntry();
                    hdr.Certificates[0].Clone(this.FSignerCertificate.Certificate, true);
                }
                IntermediateCertificates = hdr.Certificates;
                // Copied into the engine's certificate list so they show up in getCertificates and
                // are available when the chain is validated later.
                CertStorageUtils.CopyCertificates(hdr.Certificates, this.FXAdESVerificationEngine.GetCertificates(), true);
				this.FSignatureDate = hdr.SignatureTime.ValueUTC;
                this.FSignatureId = hdr.SignatureId;
                // Only the concrete OpenXML handler carries SignatureInfoV1. Other subclasses of
                // the base handler leave FXMLSignatureInfo as it was.
                if (hdr is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
                    this.FXMLSignatureInfo.Assign((hdr as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
            }
            else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
            {
                var hdr = (handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler);
                // The CryptoAPI handler exposes a single certificate and a separate intermediate
                // storage instead of a certificate list.
                if (hdr.Certificate != null)
                {
                    this.FSignerCertificate = new TElCertificateEntry();
				    hdr.Certificate.Clone(this.FSignerCertificate.Certificate, true);
                }
                IntermediateCertificates = hdr.IntermediateCertificatesStorage;
				CertStorageUtils.CopyCertificates(hdr.IntermediateCertificatesStorage, this.FXAdESVerificationEngine.GetCertificates(), true);
				this.FSignatureDate = hdr.SignTime;
			}
            else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				var hdr = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
                if (hdr.Certificates.Count > 0)
                {
                    this.FSignerCertificate = new TElCertificateEntry();
                    hdr.Certificates[0].Clone(this.FSignerCertificate.Certificate, true);
                }
                IntermediateCertificates = hdr.Certificates;
				CertStorageUtils.CopyCertificates(hdr.Certificates, this.FXAdESVerificationEngine.GetCertificates(), true);
				this.FSignatureDate = hdr.SignatureTime.ValueUTC;
                this.FXMLSignatureInfo.Assign(hdr.SignatureInfoV1);
            }
            else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
            {
                var hdr = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
                if (hdr.Certificates.Count > 0)
                {
                    this.FSignerCertificate = new TElCertificateEntry();
                    hdr.Certificates[0].Clone(this.FSignerCertificate.Certificate, true);
                }
                IntermediateCertificates = hdr.Certificates;
				CertStorageUtils.CopyCertificates(hdr.Certificates, this.FXAdESVerificationEngine.GetCertificates(), true);
				this.FSignatureDate = hdr.SignatureTime.ValueUTC;
                this.FSignatureId = hdr.SignatureId;
            }
            else return;
            // Identity taken from the provisional certificate. It is replaced after validation by
            // the identity of the certificate the handler itself reports.
            if (this.FSignerCertificate != null) this.FSignatureInfoItem.CertificateIdentity = this.FSignerCertificate.GetIdentity();
            // Both switches default to true and keep that value when no event sink is set.
            bool ValidateSignature = true, ValidateChain = true;
            if (this.FOnEventInternal != null)
            {
                // Wrapped in one-element arrays so the event handler can change them by reference;
                // they are unwrapped right after the event.
                bool[] pValidateSignature = Rtl.WrapBool(ValidateSignature);
                bool[] pValidateChain = Rtl.WrapBool(ValidateChain);
                // The boolean argument tells the listener whether certificate details are present.
                // Without a certificate, an empty issuer and empty serial and key ID arrays are
                // sent.
                if (this.FSignerCertificate != null) 
                	this.FOnEventInternal.FireSignatureFound(this.FSignerCertificate.GetIssuerRDN(), this.FSignerCertificate.GetSerialNumber(), this.FSignerCertificate.GetSubjectKeyID(),
                        true, pValidateSignature, pValidateChain);
                else
                    this.FOnEventInternal.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, pValidateSignature, pValidateChain);
                ValidateSignature = Rtl.UnwrapBool(pValidateSignature);
                ValidateChain = Rtl.UnwrapBool(pValidateChain);
            }
            // When the listener turns off signature validation, the result depends only on whether
            // a certificate was found, and no handler, XAdES or chain check runs for this
            // signature.
            if (!ValidateSignature)
            {
                if (this.FSignerCertificate == null)
                    this.FSignatureValidity = 3;
                else
                    this.FSignatureValidity = 1;
                return;
            }

            // The provisional certificate is discarded here. The certificate reported after
            // validation comes from the handler's SignerCertificate.
            temp = this.FSignerCertificate;
            Rtl.FreeAndNil(ref temp);
            this.FSignerCertificate = (TElCertificateEntry)temp;
            // Makes the handler available under this name before validation starts.
            this.ExposeObject(0, "OfficeVerifier.BeforeValidateSignature.Signature", handler);
            
            // Any exception from handler validation becomes result 4 instead of propagating, so
            // one bad signature does not stop Verify from checking the rest.
            try {  
                // Pushes the current property values into the engine before the handler uses the
                // engine's storage.
                this.FXAdESVerificationEngine.ApplyProperties();
                if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
                {
                    var hdr = (handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
                    // Binds the handler's XAdES processor to the engine, so that IsXAdES,
                    // LoadXAdESInfo and VerifyXAdES below work on this signature.
                    this.FXAdESVerificationEngine.SetXAdESVerifier(hdr.XAdESProcessor);
                    // The handler validates against the engine's storage, which already holds the
                    // certificates copied in the first pass.
                    hdr.CertStorage = this.FXAdESVerificationEngine.GetCertStorage();
                    SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus OpenXmlStatus = hdr.Validate();
                    FSignatureValidity = SignatureStatusUtils.OpenXmlValidationStatusToFullValidationStatus(OpenXmlStatus);
                    SignerCertificate = hdr.SignerCertificate;
                    // Each signed part writes its V1 status at consecutive entries starting from
                    // ValidationItemIndex. For example, a signature whose entries start at 3 and
                    // that has two parts writes entries 3 and 4.
                    for (int i = 0; i < hdr.SignedPartCount; i++)
                    {
                        this.FV1ValidationStatusInfo.GetItem(ValidationItemIndex).V1ValidationStatus = SignatureStatusUtils.OpenXmlValidationStatusToV1ValidationStatus(hdr[i].ValidationStatus);
                        ValidationItemIndex++;
                    }
                }
                else if (handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
                {
                    // This handler kind has no XAdES processor, so nothing is bound to the engine
                    // and no per-part statuses are written.
                    SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler hdr = (handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler);
                    hdr.CertStorage = this.FXAdESVerificationEngine.GetCertStorage();
                    SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus BinaryStatus = hdr.Validate();
                    FSignatureValidity = SignatureStatusUtils.BinaryValidationStatusToFullValidationStatus(BinaryStatus);
                    SignerCertificate = hdr.SignerCertificate;
                }
                else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                {
                    var hdr = (handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
                    this.FXAdESVerificationEngine.SetXAdESVerifier(hdr.XAdESProcessor);
                    hdr.CertStorage = this.FXAdESVerificationEngine.GetCertStorage();
                    SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus BinaryStatus = hdr.Validate();
                    FSignatureValidity = SignatureStatusUtils.BinaryValidationStatusToFullValidationStatus(BinaryStatus);
                    SignerCertificate = hdr.SignerCertificate;
                    for (int i = 0; i < hdr.SignedEntryCount; i++)
                    {
                        this.FV1ValidationStatusInfo.GetItem(ValidationItemIndex).V1ValidationStatus = SignatureStatusUtils.BinaryXMLValidationStatusToV1ValidationStatus(hdr[i].ValidationStatus);
                        ValidationItemIndex++;
                    }
                }
                else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                {
                    var hdr = (handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
                    this.FXAdESVerificationEngine.SetXAdESVerifier(hdr.XAdESProcessor);
                    hdr.CertStorage = this.FXAdESVerificationEngine.GetCertStorage();
                    SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus OpenOfficeStatus = hdr.Validate();
                    FSignatureValidity = SignatureStatusUtils.OpenOfficeValidationStatusToFullValidationStatus(OpenOfficeStatus);
                    SignerCertificate = hdr.SignerCertificate;
                    for (int i = 0; i < hdr.SignedEntryCount; i++)
                    {
                        this.FV1ValidationStatusInfo.GetItem(ValidationItemIndex).V1ValidationStatus = SignatureStatusUtils.OpenOfficeValidationStatusToV1ValidationStatus(hdr[i].ValidationStatus);
                        ValidationItemIndex++;
                    }
                }
            } catch (Exception) {
                this.FSignatureValidity = 4;
            }
        
            // The reported signer certificate is cloned from the handler's validated
            // SignerCertificate. If there is none, the identity in the info item is cleared.
            if (SignerCertificate != null)
            {
                this.FSignerCertificate = new TElCertificateEntry();
                SignerCertificate.Clone(this.FSignerCertificate.Certificate, true);
                this.FSignatureInfoItem.CertificateIdentity = this.FSignerCertificate.GetIdentity();
            }
            else
                this.FSignatureInfoItem.CertificateIdentity = "";

            // The XAdES verifier is exposed and checked only when the engine holds one.
            if (this.FXAdESVerificationEngine.GetXAdESVerifier() != null)
            {
                this.ExposeObject(0, "OfficeVerifier.AfterPrepareVerifier.XAdESVerifier", this.FXAdESVerificationEngine.GetXAdESVerifier());
                // A signature that passed the handler check but fails this first VerifyXAdES call,
                // made with both flags false, is downgraded to 2.
                if (this.FSignatureValidity == 0 && this.FXAdESVerificationEngine.IsXAdES()) {
                    this.FXAdESVerificationEngine.LoadXAdESInfo();
                    if (!this.FXAdESVerificationEngine.VerifyXAdES(false, false))
                        this.FSignatureValidity = 2;
                }
            }
            
            // SignatureValidated reports the result after the handler and first XAdES checks,
            // before any chain validation runs.
            if (this.FOnEventInternal != null) 
                if (this.FSignerCertificate != null)
                    this.FOnEventInternal.FireSignatureValidated(this.FSignerCertificate.GetIssuerRDN(), this.FSignerCertificate.GetSerialNumber(), this.FSignerCertificate.GetSubjectKeyID(),
                        this.FSignatureValidity);
                else
                    this.FOnEventInternal.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), this.FSignatureValidity);
            
            // Chain and XAdES validation run only for a signature whose result is still 0 at this
            // point.
            if (this.FSignatureValidity == 0) {
				// XAdES signatures get full XAdES verification, with the listener's ValidateChain
				// passed through. Other signatures get only a chain check, and only if the
				// listener left ValidateChain on.
				if (this.FXAdESVerificationEngine.IsXAdES()) {
                    this.ExposeObject(0, "OfficeVerifier.BeforeVerifyXAdES.Signature", handler);
                    this.ExposeObject(0, "OfficeVerifier.BeforeVerifyXAdES.XAdESVerifier", this.FXAdESVerificationEngine.GetXAdESVerifier());
                    this.FXAdESVerificationEngine.ApplyProperties();
                    try
                    {
                        this.FXAdESVerificationEngine.VerifyXAdES(ValidateChain, true);
                    }
                    finally
                    {
                        // Cleanup runs even when verification throws; the exception then leaves
                        // this method, because this block has no catch.
                        this.FXAdESVerificationEngine.Cleanup();
                    }
                } else if (ValidateChain) {
					this.FXAdESVerificationEngine.ApplyProperties();
					try
                    {
                        this.FXAdESVerificationEngine.ValidateChain(SignerCertificate, IntermediateCertificates);
                    }
                    finally
                    {
                        this.FXAdESVerificationEngine.Cleanup();
                    }
                }

                // The results are copied after both branches. With ValidateChain off on a
                // non-XAdES signature, they hold what the engine had after its reset.
                this.FSignatureInfoItem.ChainValidationResult = this.FXAdESVerificationEngine.GetChainValidationResult();
                this.FSignatureInfoItem.ChainValidationDetails = this.FXAdESVerificationEngine.GetChainValidationDetails();
                this.FSignatureInfoItem.QualifiedStatus = this.FXAdESVerificationEngine.GetQualifiedStatus();
                // Hands the signer certificate to the engine before the validation flags are read
                // from the engine's validation state.
                this.FXAdESVerificationEngine.ProcessSignerCertificate(SignerCertificate);
                this.FSignatureInfoItem.ValidationFlags = this.FXAdESVerificationEngine.GetValidationState().GetFlags();
			}
        }

        /// <summary>
        /// Writes changes made by an Add* method back into the chosen signature by calling
        /// UpdateSignature on its handler. A CryptoAPI handler or a null handler is left untouched.
        /// </summary>
        protected void FinalizeSignature() {
            if (this.FSignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
            {
                var hdr = (this.FSignatureHandler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
                hdr.UpdateSignature();
            }
            else if (this.FSignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
            {
                var hdr = (this.FSignatureHandler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
                hdr.UpdateSignature();
            }
            else if (this.FSignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
            {
                var hdr = (this.FSignatureHandler as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
                hdr.UpdateSignature();
            }
        }

        /// <summary>
        /// Builds a file name in FTempPath that does not yet exist. The base is the input file's
        /// name, or temp.tmp for stream input, with its extension replaced by tmp. While that name
        /// exists, a rising counter is appended to the extension, so a taken tmp name moves on to
        /// tmp1, then tmp2, and so on.
        /// </summary>
        protected void GenerateTempFileName() {
            string BaseName;
            if (!Rtl.IsEmpty(this.FInputFile))
                BaseName = SBStrUtils.__Global.SBExtractFileName(this.FInputFile);
            else
                BaseName = "temp.tmp";
            this.FTempFileName = SBStrUtils.__Global.PathConcatenate(this.FTempPath, SBStrUtils.__Global.ReplaceExt(BaseName, "tmp"));
            int Counter = 0;
            while (File.Exists(this.FTempFileName))
            {
                Counter++;
                this.FTempFileName = SBStrUtils.__Global.PathConcatenate(this.FTempPath, SBStrUtils.__Global.ReplaceExt(BaseName, "tmp" + Rtl.IntToStr(Counter)));
            }
        }

        /// <summary>
        /// Ends use of the working stream. When SaveOutput is true, the stream is first written to
        /// the output file, the output stream or the returned buffer. Then it is freed and any temp
        /// copy is deleted. The write has to come first, because WriteOutput reads FDocumentStream.
        /// </summary>
        protected void ReleaseDocumentStream(bool SaveOutput) {
            if (SaveOutput)
                this.FOutputBuffer = StreamUtils.WriteOutput(this.FDocumentStream, this.FOutputFile, this.FOutputStream, this.FTempPath);
            object temp = this.FDocumentStream;
            Rtl.FreeAndNil(ref temp);
            this.FDocumentStream = (Stream)temp;
            if (!Rtl.IsEmpty(this.FTempFileName)) File.Delete(this.FTempFileName);
        }

        /// <summary>
        /// Opens the input as FDocumentStream and loads it into FOfficeDocument. The input comes
        /// from FInputFile, FInputStream or FInputBuffer. With no temp path the data is copied into
        /// memory; with a temp path it is copied into a generated temp file opened for read and
        /// write, so later writes reach the copy rather than the input. It raises when the document
        /// cannot be loaded or has no signature, after releasing what it opened.
        /// </summary>
        protected void InitComponentStateForNewDocument() {
            // An output file and an output stream cannot both be set.
            if (!Rtl.IsEmpty(this.FOutputFile) && this.FOutputStream != null) Rtl.RaiseError(0x100002, "Either output filename or output stream should be specified, but not both");
            // Set before anything is opened, so that the finalize call on the unsigned-document
            // path knows there is a document to close.
            this.FDocumentOpened = true;
            this.FTempFileName = "";
            if (!Rtl.IsEmpty(this.FInputFile))
            {
                if (Rtl.IsEmpty(this.FTempPath))
                {
                    Stream InputStream = StreamUtils.OpenRead(this.FInputFile);
                    try
                    {
                        this.FDocumentStream = new MemoryStream();
                        // The whole file is copied into memory, and the copy is rewound so Open
                        // reads it from the start.
                        SBStreams.__Global.CopyStream(InputStream, this.FDocumentStream, 0L, SBStreams.__Global.StreamSize(InputStream), false);
                        SBStreams.__Global.SetStreamPosition(this.FDocumentStream, 0L);
                    }
                    finally
                    {
                        object temp = InputStream;
                        Rtl.FreeAndNil(ref temp);
                    }
                }
                else
                {
                    try
                    {
                        this.GenerateTempFileName();
                        // The input file is copied over any existing file of that name, and
                        // FDocumentStream is opened on the copy only after the copy succeeds.
                        File.Copy(this.FInputFile, this.FTempFileName, true);
                    }
                    catch (Exception E)
                    {
                        // Wraps a failure to name or copy the temp file in an error carrying this
                        // message.
                        StreamUtils.RaiseWrapped(E, "Failed to create a temporary file");
                    }
                    this.FDocumentStream = StreamUtils.OpenReadWrite(this.FTempFileName);
                }
            }
            else if (this.FInputStream == null)
                this.FDocumentStream = StreamUtils.CreateMemoryStream(this.FInputBuffer);
            else if (Rtl.IsEmpty(this.FTempPath))
            {
                this.FDocumentStream = new MemoryStream();
                SBStreams.__Global.CopyStream(this.FInputStream, this.FDocumentStream, 0L, SBStreams.__Global.StreamSize(this.FInputStream), true);
                SBStreams.__Global.SetStreamPosition(this.FDocumentStream, 0L);
            }
            else
            {
                try
                {
                    this.GenerateTempFileName();
                }
                catch (Exception E)
                {
                    StreamUtils.RaiseWrapped(E, "Failed to create a temporary file");
                }
                // Creates the temp file under the generated name, fills it from the input stream
                // and rewinds it.
                this.FDocumentStream = StreamUtils.CreateFile(this.FTempFileName);
                SBStreams.__Global.CopyStream(this.FInputStream, this.FDocumentStream, 0L, SBStreams.__Global.StreamSize(this.FInputStream), true);
                SBStreams.__Global.SetStreamPosition(this.FDocumentStream, 0L);
            }
            // The document object reads from the working stream. It is freed together with the
            // stream if loading fails.
            this.FOfficeDocument = new SBOffice.TElOfficeDocument();
            try
            {
                this.FOfficeDocument.Open(this.FDocumentStream);
                this.ExposeObject(0, "OfficeVerifier.AfterOpenDocument.OfficeDocument", this.FOfficeDocument);
                if (this.FOnEventInternal != null) this.FOnEventInternal.FireNotification("DocumentLoaded", "");
            }
            catch (Exception E)
            {
                // On a load failure, the document and the stream are released without writing
                // output before the wrapped error is raised.
                object temp = this.FOfficeDocument;
                Rtl.FreeAndNil(ref temp);
                this.FOfficeDocument = (SBOffice.TElOfficeDocument)temp;
                this.ReleaseDocumentStream(false);
                StreamUtils.RaiseWrapped(E, "Failed to load the Office file");
            }
            // An unsigned document is closed without rewriting output, and then reported as an
            // error.
            if (!this.FOfficeDocument.IsSigned)
            {
                this.FinalizeComponentStateAfterDocumentProcessed(false);
                Rtl.RaiseError(0x1700004, "The document is not signed");
            }
        }

        /// <summary>
        /// Resets the engine flags and the per-run state, then closes the document and releases the
        /// working stream if a document was opened. The stream is written to the output only when
        /// RewriteOutput is true and Close succeeded. A failing Close clears RewriteOutput, still
        /// frees everything in the finally block, and raises a wrapped error.
        /// </summary>
        protected void FinalizeComponentStateAfterDocumentProcessed(bool RewriteOutput) {
            this.FXAdESVerificationEngine.SetProcessing(false);
            this.FXAdESVerificationEngine.Reset();
            this.FXAdESVerificationEngine.SetModified(false);
            this.FIsAssignedSignatureProcessed = false;
            this.FSignatureHandler = null;
            // With no opened document there is nothing to close, so only the base state is reset.
            if (!this.FDocumentOpened)
            {
                this.ResetState();
                return;
            }
            try
            {
                try
                {
                    this.FOfficeDocument.Close();
                }
                catch (Exception E)
                {
                    // Cleared before raising, so the finally block below does not write out a
                    // document that failed to save.
                    RewriteOutput = false;
                    StreamUtils.RaiseWrapped(E, "Failed to save the file");
                }
            }
            finally
            {
                object temp = this.FOfficeDocument;
                Rtl.FreeAndNil(ref temp);
                this.FOfficeDocument = (SBOffice.TElOfficeDocument)temp;
                this.ReleaseDocumentStream(RewriteOutput);
            }
        }

        /// <summary>
        /// Prepares one signature for an Add* method. If Verify is running, it only checks that the
        /// current handler is an XML-based kind with XAdES data, and reuses the open document.
        /// Otherwise it checks the input, opens the document, and sets
        /// FIsAssignedSignatureProcessed so the caller finalizes. It then picks the handler at
        /// FProcessedSignatureIndex, binds its XAdES processor and loads the XAdES info.
        /// </summary>
        protected void InitComponentStateForDocumentProcessing() {
            if (!Rtl.IsEmpty(this.FOutputFile) && this.FOutputStream != null) Rtl.RaiseError(0x100002, "Either output filename or output stream should be specified, but not both");
            if (this.FProcessed)
            {
                // Raises when Verify is running but no document is open.
                if (!this.FDocumentOpened) Rtl.RaiseError("Failed to save the file");
                if (!(this.FSignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) && !(this.FSignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) && !(this.FSignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler))
                    Rtl.RaiseError("Unsupported signature type");
                if (!this.FXAdESVerificationEngine.IsXAdES()) Rtl.RaiseError(0x100003, "The signature is not a XAdES signature");
                return;
            }
            // The same input checks as in Verify; an empty buffer counts as no input.
            if (Rtl.IsEmpty(this.FInputFile) && this.FInputStream == null && (this.FInputBuffer == null || this.FInputBuffer.Length == 0)) Rtl.RaiseError(0x100002, "Neither input filename nor an input stream have been provided");
            if (!Rtl.IsEmpty(this.FInputFile) && this.FInputStream != null) Rtl.RaiseError(0x100002, "Either input filename or input stream should be specified, but not both");
            if (!Rtl.IsEmpty(this.FInputFile) && !File.Exists(this.FInputFile)) Rtl.RaiseError(0x1700001, "The input file does not exist");
            this.InitComponentStateForNewDocument();
            // Set right after the document is opened, so that if a check below raises, the
            // caller's finally block still closes the document.
            this.FIsAssignedSignatureProcessed = true;
            // A value of -1 is rejected here, because extension needs one concrete signature,
            // unlike Verify, which treats -1 as all signatures.
            if (this.FProcessedSignatureIndex < 0 || this.FProcessedSignatureIndex >= this.FOfficeDocument.SignatureHandlerCount) Rtl.RaiseError("Failed to load signature data");
            SBOffice.TElOfficeCustomSignatureHandler SignatureHandler = this.FOfficeDocument[this.FProcessedSignatureIndex];
            this.FSignatureHandler = SignatureHandler;
            // Cleared first, because the OpenOffice branch assigns no signature info and the
            // BinaryXML branch sets no signature id.
            this.FXMLSignatureInfo.Clear();
            this.FSignatureId = "";
            if (SignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
            {
                var hdr = (SignatureHandler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
                this.FXAdESVerificationEngine.SetXAdESVerifier(hdr.XAdESProcessor);
                this.FSignatureId = hdr.SignatureId;
                if (hdr is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
                    this.FXMLSignatureInfo.Assign((hdr as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
            }
            else if (SignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
            {
                var hdr = (SignatureHandler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
                this.FXAdESVerificationEngine.SetXAdESVerifier(hdr.XAdESProcessor);
                this.FXMLSignatureInfo.Assign(hdr.SignatureInfoV1);
            }
            else if (SignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
            {
                var hdr = (SignatureHandler as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
                this.FXAdESVerificationEngine.SetXAdESVerifier(hdr.XAdESProcessor);
                this.FSignatureId = hdr.SignatureId;
            }
            else
                Rtl.RaiseError("Unsupported signature type");
            // Only XAdES signatures can be extended, so other XML signatures are rejected before
            // LoadXAdESInfo runs.
            if (!this.FXAdESVerificationEngine.IsXAdES()) Rtl.RaiseError(0x100003, "The signature is not a XAdES signature");
            this.FXAdESVerificationEngine.LoadXAdESInfo();
        }

        /// <summary>
        /// The constructor gives this wrapper and the ones below to the engine as its event
        /// handlers. Each one forwards to FOnEventInternal when it is set and does nothing
        /// otherwise.
        /// </summary>
        protected void FireChainValidated(string lpSignatureIdentity, int ValidationResult, int ValidationError
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireChainValidated(
                    lpSignatureIdentity,
                    ValidationResult,
                    ValidationError);
            }
            
        } // FireChainValidated

        /// <summary>
        /// SkipCurrent and StopOperation are one-element arrays, so the listener's answers reach
        /// the engine through them.
        /// </summary>
        protected void FireTimestampFound(string lpTimestampId, byte[] lpTimestamp, byte[] lpNonce, bool TimestampStructureValid, bool[] SkipCurrent, bool[] StopOperation
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireTimestampFound(
                    lpTimestampId,
                    lpTimestamp,
                    lpNonce,
                    TimestampStructureValid,
                    SkipCurrent,
                    StopOperation);
            }
            
        } // FireTimestampFound

        protected void FireTimestampValidated(string lpTimestampId, byte[] lpTimestamp, byte[] lpNonce, string lpTSACertHash, int ValidationResult, int ValidationResultInfo, int ValidationError
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireTimestampValidated(
                    lpTimestampId,
                    lpTimestamp,
                    lpNonce,
                    lpTSACertHash,
                    ValidationResult,
                    ValidationResultInfo,
                    ValidationError);
            }
            
        } // FireTimestampValidated

        protected void FireStoreCertificate(byte[] lpCertificate, string[] TrustedFlag
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireStoreCertificate(
                    lpCertificate,
                    TrustedFlag);
            }
            
        } // FireStoreCertificate

        protected void FireStoreCRL(byte[] lpCRL, string[] AttributeCertificateFlag
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireStoreCRL(
                    lpCRL,
                    AttributeCertificateFlag);
            }
            
        } // FireStoreCRL

        protected void FireStoreOCSPResponse(byte[] lpOCSPResponse, string[] UnknownRevocationInfo
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireStoreOCSPResponse(
                    lpOCSPResponse,
                    UnknownRevocationInfo);
            }
            
        } // FireStoreOCSPResponse

        protected void FireRetrieveCertificate(string lpRequestInfo
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireRetrieveCertificate(
                    lpRequestInfo);
            }
            
        } // FireRetrieveCertificate

        protected void FireRetrieveCRL(string lpRequestInfo
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireRetrieveCRL(
                    lpRequestInfo);
            }
            
        } // FireRetrieveCRL

        protected void FireRetrieveOCSPResponse(string lpRequestInfo
        ) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireRetrieveOCSPResponse(
                    lpRequestInfo);
            }
            
        } // FireRetrieveOCSPResponse

        protected void FireTLSCertValidate(string lpServerAddress, string lpServerCert, bool[] Accept) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireTLSCertValidate(lpServerAddress, lpServerCert, Accept);
            }
            
        } // FireTLSCertValidate

        /// <summary>
        /// Sender is not passed on; the request text is raised as a TimestampRequest notification.
        /// </summary>
        protected void FireTimestampRequest(TimestampClient Sender, string lpTimestampRequest) {
            if (this.FOnEventInternal != null) {
                this.FOnEventInternal.FireNotification("TimestampRequest", lpTimestampRequest);
            }
            
        } // FireTimestampRequest

        /// <summary>
        /// The output settings are plain fields. They take effect when ReleaseDocumentStream writes
        /// output at the end of a run that changed the document.
        /// </summary>
        public string getOutputFile() { return this.FOutputFile; }

        public void setOutputFile(string value) {
            this.FOutputFile = value;
        }

        public Stream getOutputStream() { return this.FOutputStream; }

        public void setOutputStream(Stream value) {
            this.FOutputStream = value;
        }

        /// <summary>
        /// Holds whatever the last ReleaseDocumentStream that saved output received from
        /// StreamUtils.WriteOutput.
        /// </summary>
        public byte[] getOutputBuffer() { return this.FOutputBuffer; }

        public TElOfficeVerifierSignatureInfoList getSignatureInfo() { return this.FSignatureInfo; }

        public TElOfficeVerifierV1ValidationStatusInfoList getV1ValidationStatusInfo() { return this.FV1ValidationStatusInfo; }

        /// <summary>
        /// Info entry of the signature processed last. Verify sets it to null at its start and sets
        /// it again for each signature it verifies.
        /// </summary>
        public TElOfficeVerifierSignatureInfo getCurrentSignatureInfo() { return this.FSignatureInfoItem; }

        /// <summary>
        /// Returns the component's own certificate object, which the next FillSignatureInfo call
        /// frees and replaces.
        /// </summary>
        public TElCertificateEntry getSignerCertificate() { return this.FSignerCertificate; }

        public int getSignatureValidity() { return this.FSignatureValidity; }

        public bool getProcessedSignatureContentLoaded() { return this.FProcessedSignatureContentLoaded; }

        /// <summary>
        /// Reads -1 after a Verify over all signatures, because the loop index is restored in a
        /// finally block.
        /// </summary>
        public int getProcessedSignatureIndex() { return this.FProcessedSignatureIndex; }

        public void setProcessedSignatureIndex(int value) {
            this.FProcessedSignatureIndex = value;
        }

        /// <summary>
        /// From here on, the settings pass straight through to the engine, so they persist across
        /// documents until they are changed.
        /// </summary>
        public string getDataFormat() { return this.FXAdESVerificationEngine.GetDataFormat(); }

        public void setDataFormat(string value) {
            this.FXAdESVerificationEngine.SetDataFormat(value);
        }

        public bool getExecutePolicyStepsIfNoSigPolicy() { return this.FXAdESVerificationEngine.GetExecutePolicyStepsIfNoSigPolicy(); }

        public void setExecutePolicyStepsIfNoSigPolicy(bool value) {
            this.FXAdESVerificationEngine.SetExecutePolicyStepsIfNoSigPolicy(value);
        }

        public int getRevocationDataLoadingOptions() { return this.FXAdESVerificationEngine.GetRevocationDataLoadingOptions(); }

        public void setRevocationDataLoadingOptions(int value) {
            this.FXAdESVerificationEngine.SetRevocationDataLoadingOptions(value);
        }

        public bool getAutoLoadUnknownCertificates() { return this.FXAdESVerificationEngine.GetAutoLoadUnknownCertificates(); }

        public void setAutoLoadUnknownCertificates(bool value) {
            this.FXAdESVerificationEngine.SetAutoLoadUnknownCertificates(value);
        }

        public int getRevocationCheck() { return this.FXAdESVerificationEngine.GetRevocationCheck(); }

        public void setRevocationCheck([EnumType("RevocationCheckOption")] int value) {
            this.FXAdESVerificationEngine.SetRevocationCheck(value);
        }

        public bool getOfflineMode() { return this.FXAdESVerificationEngine.GetOfflineMode(); }

        public void setOfflineMode(bool value) {
            this.FXAdESVerificationEngine.SetOfflineMode(value);
        }

        public CertificateList getKnownCertificates() { return this.FXAdESVerificationEngine.GetKnownCertificates(); }

        public void setKnownCertificates(CertificateList value) {
            this.FXAdESVerificationEngine.SetKnownCertificates(value);
        }

        public CertificateList getTrustedCertificates() { return this.FXAdESVerificationEngine.GetTrustedCertificates(); }

        public void setTrustedCertificates(CertificateList value) {
            this.FXAdESVerificationEngine.SetTrustedCertificates(value);
        }

        public CertificateList getBlockedCertificates() { return this.FXAdESVerificationEngine.GetBlockedCertificates(); }

        public void setBlockedCertificates(CertificateList value) {
            this.FXAdESVerificationEngine.SetBlockedCertificates(value);
        }

        public CRLList getKnownCRLs() { return this.FXAdESVerificationEngine.GetKnownCRLs(); }

        public void setKnownCRLs(CRLList value) {
            this.FXAdESVerificationEngine.SetKnownCRLs(value);
        }

        public OCSPResponseList getKnownOCSPs() { return this.FXAdESVerificationEngine.GetKnownOCSPs(); }

        public void setKnownOCSPs(OCSPResponseList value) {
            this.FXAdESVerificationEngine.SetKnownOCSPs(value);
        }

        /// <summary>
        /// Reflects the XAdES verifier currently bound to the engine, which is the one from the
        /// last signature filled or chosen.
        /// </summary>
        public bool getIsXAdES() { return this.FXAdESVerificationEngine.IsXAdES(); }

        public int getXAdESVersion() { return this.FXAdESVerificationEngine.GetXAdESVersion(); }

        public void setXAdESVersion([EnumType("XAdESVersionEnum")] int value) {
            this.FXAdESVerificationEngine.SetXAdESVersion(value);
        }

        public int getXAdESForm() { return this.FXAdESVerificationEngine.GetXAdESForm(); }

        /// <summary>
        /// Prefers the time taken from the handler. An empty date, as left when the handler
        /// supplied none, falls back to the engine's claimed signing time.
        /// </summary>
        public string getSigningTime() {
            if (!Rtl.IsEmptyDateTime(this.FSignatureDate))
                return Rtl.DateTimeToStr(this.FSignatureDate);
            else
                return this.FXAdESVerificationEngine.GetClaimedSigningTime();
        }

        public string getValidatedSigningTime() { return this.FXAdESVerificationEngine.GetValidatedSigningTime(); }

        public string getValidationLog() { return this.FXAdESVerificationEngine.GetValidationLog(); }

        public string getQualifiedStatus() { return this.FXAdESVerificationEngine.GetQualifiedStatus(); }

        public int getChainValidationResult() { return this.FXAdESVerificationEngine.GetChainValidationResult(); }

        public int getChainValidationDetails() { return this.FXAdESVerificationEngine.GetChainValidationDetails(); }

        /// <summary>
        /// The flags come from the engine's validation state, which FillSignatureInfo resets before
        /// each signature.
        /// </summary>
        public int getValidationFlags() { return this.FXAdESVerificationEngine.GetValidationState().GetFlags(); }

        public CertificateList getCertificates() { return this.FXAdESVerificationEngine.GetCertificates(); }

        public CRLList getCRLs() { return this.FXAdESVerificationEngine.GetCRLs(); }

        public OCSPResponseList getOCSPs() { return this.FXAdESVerificationEngine.GetOCSPs(); }

        public TElCertificateEntry getValidationErrorCertificate() { return this.FXAdESVerificationEngine.GetValidationErrorCertificate(); }

        public bool getTimestamped() { return this.FXAdESVerificationEngine.GetTimestamped(); }

        public TimestampInfo getTimestampInfo() { return this.FXAdESVerificationEngine.GetTimestampInfo(); }

        public string getSignaturePolicyID() { return this.FXAdESVerificationEngine.GetSignaturePolicyID(); }

        public string getSignaturePolicyDescription() { return this.FXAdESVerificationEngine.GetSignaturePolicyDescription(); }

        public byte[] getSignaturePolicyHash() { return this.FXAdESVerificationEngine.GetSignaturePolicyHash(); }

        public string getSignaturePolicyHashAlgorithm() { return this.FXAdESVerificationEngine.GetSignaturePolicyHashAlgorithm(); }

        public string getSignaturePolicyURI() { return this.FXAdESVerificationEngine.GetSignaturePolicyURI(); }

        public string getSignaturePolicyExplicitText() { return this.FXAdESVerificationEngine.GetSignaturePolicyExplicitText(); }

        public string getSignaturePolicyUserNoticeOrganization() { return this.FXAdESVerificationEngine.GetSignaturePolicyUserNoticeOrganization(); }

        public string getSignaturePolicyUserNoticeNumbers() { return this.FXAdESVerificationEngine.GetSignaturePolicyUserNoticeNumbers(); }

        public string getProductionPlace() { return this.FXAdESVerificationEngine.GetProductionPlace(); }

        public string getSignerRoles() { return this.FXAdESVerificationEngine.GetSignerRoles(); }

        public string getFallbackPolicyID() { return this.FXAdESVerificationEngine.GetFallbackPolicyID(); }

        public void setFallbackPolicyID(string value) {
            this.FXAdESVerificationEngine.SetFallbackPolicyID(value);
        }

        public string getFallbackPolicyHashAlgorithm() { return this.FXAdESVerificationEngine.GetFallbackPolicyHashAlgorithm(); }

        public void setFallbackPolicyHashAlgorithm(string value) {
            this.FXAdESVerificationEngine.SetFallbackPolicyHashAlgorithm(value);
        }

        public string getFallbackPolicyURI() { return this.FXAdESVerificationEngine.GetFallbackPolicyURI(); }

        public void setFallbackPolicyURI(string value) {
            this.FXAdESVerificationEngine.SetFallbackPolicyURI(value);
        }

        public CommitmentTypeList getCommitmentTypes() { return this.FXAdESVerificationEngine.GetCommitmentTypes(); }

        public SignerRoleInfo getSignerRoleInfo() { return this.FXAdESVerificationEngine.GetSignerRoleInfo(); }

        public ProductionPlaceInfo getProductionPlaceInfo() { return this.FXAdESVerificationEngine.GetProductionPlaceInfo(); }

        public CertificateList getExtraCertificates() { return this.FXAdESVerificationEngine.GetExtraCertificates(); }

        public void setExtraCertificates(CertificateList value) {
            this.FXAdESVerificationEngine.SetExtraCertificates(value);
        }

        public CertificateList getUsedCertificates() { return this.FXAdESVerificationEngine.GetUsedCertificates(); }

        public string getSector370SignerName() { return this.FSector370SignerName; }

        public void setSector370SignerName(string value) {
            this.FSector370SignerName = value;
        }

        /// <summary>
        /// Reads named properties not covered by the typed getters. Names the engine owns are
        /// answered by the engine first. RemoveSignature, the SignatureInfo* fields copied from the
        /// last handler, and SignatureId follow, each matched case-insensitively. Any other name
        /// goes to the base class.
        /// </summary>
        protected override string GetComponentValue(string lpPropName) {
            if (this.FXAdESVerificationEngine.PropertyBelongsToEngine(lpPropName)) return this.FXAdESVerificationEngine.GetEngineValue(lpPropName);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "RemoveSignature", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FRemoveSignature);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoIncluded", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.Included);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoText", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.SignatureText);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoComments", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.SignatureComments);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoDelegateSuggestedSigner", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.DelegateSuggestedSigner);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoDelegateSuggestedSigner2", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.DelegateSuggestedSigner2);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoDelegateSuggestedSignerEmail", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.DelegateSuggestedSignerEmail);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoImage", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.SignatureImage);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoValidLnImage", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.ValidSignatureLnImage);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoInvalidLnImage", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.InvalidSignatureLnImage);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoSignatureType", true)) return this.GetComponentPropertyDescriptor().FormatValue((long)this.FXMLSignatureInfo.SignatureType);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoAddress1", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.SignatureInfoV2.Address1);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureInfoAddress2", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FXMLSignatureInfo.SignatureInfoV2.Address2);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "SignatureId", true)) return this.GetComponentPropertyDescriptor().FormatValue(this.FSignatureId);
            else return base.GetComponentValue(lpPropName);
        }

        /// <summary>
        /// Only engine-owned names and RemoveSignature can be written here; the SignatureInfo*
        /// names are read-only. ParseBool receives the current RemoveSignature value as its second
        /// argument.
        /// </summary>
        protected override void SetComponentValue(string lpPropName, string lpPropValue) {
            if (this.FXAdESVerificationEngine.PropertyBelongsToEngine(lpPropName)) this.FXAdESVerificationEngine.SetEngineValue(lpPropName, lpPropValue);
            else if (SBStrUtils.__Global.StringEquals(lpPropName, "RemoveSignature", true)) this.FRemoveSignature = this.GetComponentPropertyDescriptor().ParseBool(lpPropValue, this.FRemoveSignature);
            else base.SetComponentValue(lpPropName, lpPropValue);
        }

        /// <summary>
        /// Creates the engine and connects its timestamp, chain, store, retrieve, TLS and
        /// timestamp-request events to the Fire* wrappers, which reach the owner only if it
        /// implements TSBVerifierEvents. The initial state is: index -1, validity 1, empty lists,
        /// no signer certificate, no handler and no open document.
        /// </summary>
        public TElOfficeVerifier(object AOwner, object ACustomObject) : base(AOwner, ACustomObject) {
            if (AOwner is TSBVerifierEvents) this.FOnEventInternal = (TSBVerifierEvents)AOwner;
            this.FXAdESVerificationEngine = new XAdESVerificationEngine();
            this.FXAdESVerificationEngine.SetOnTimestampFound(new TimestampFoundEvent(this.FireTimestampFound));
            this.FXAdESVerificationEngine.SetOnTimestampValidated(new TimestampValidatedEvent(this.FireTimestampValidated));
            this.FXAdESVerificationEngine.SetOnChainValidated(new ChainValidatedEvent(this.FireChainValidated));
            this.FXAdESVerificationEngine.SetOnStoreCertificate(new StoreCertificateEvent(this.FireStoreCertificate));
            this.FXAdESVerificationEngine.SetOnStoreCRL(new StoreCRLEvent(this.FireStoreCRL));
            this.FXAdESVerificationEngine.SetOnStoreOCSPResponse(new StoreOCSPResponseEvent(this.FireStoreOCSPResponse));
            this.FXAdESVerificationEngine.SetOnRetrieveCertificate(new RetrieveCertificateEvent(this.FireRetrieveCertificate));
            this.FXAdESVerificationEngine.SetOnRetrieveCRL(new RetrieveCRLEvent(this.FireRetrieveCRL));
            this.FXAdESVerificationEngine.SetOnRetrieveOCSPResponse(new RetrieveOCSPResponseEvent(this.FireRetrieveOCSPResponse));
            this.FXAdESVerificationEngine.SetOnTLSCertValidate(new TLSCertValidateEvent(this.FireTLSCertValidate));
            this.FXAdESVerificationEngine.SetOnTimestampRequest(new TimestampRequestEvent(this.FireTimestampRequest));
            this.FOutputFile = "";
            this.FOutputStream = null;
            this.FSector370SignerName = "";
            this.FSignatureInfo = new TElOfficeVerifierSignatureInfoList();
            this.FV1ValidationStatusInfo = new TElOfficeVerifierV1ValidationStatusInfoList();
            this.FSignatureValidity = 1;
            this.FProcessedSignatureContentLoaded = false;
            this.FSignatureInfoItem = null;
            this.FSignerCertificate = null;
            this.FSignatureHandler = null;
            this.FXMLSignatureInfo = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
            this.FProcessedSignatureIndex = -1;
            this.FSignatureDate = Rtl.EmptyDateTime();
            this.FDocumentOpened = false;
            this.FProcessed = false;
            this.FIsAssignedSignatureProcessed = false;
            this.FRemoveSignature = false;
            // Library setup is requested after all fields have their initial values.
            ComponentLibrary.Instance().EnsureInitialized();
        }

        /// <summary>
        /// Frees the objects the component owns: the engine, the signature-info block, both lists
        /// and the signer certificate. FSignatureInfoItem and FSignatureHandler are only cleared,
        /// because they point into a list and into the document.
        /// </summary>
        public override void AfterDestruction() {
            object temp = this.FXAdESVerificationEngine;
            Rtl.FreeAndNil(ref temp);
            this.FXAdESVerificationEngine = (XAdESVerificationEngine)temp;
            this.FSignatureInfoItem = null;
            this.FSignatureHandler = null;
            temp = this.FXMLSignatureInfo;
            Rtl.FreeAndNil(ref temp);
            this.FXMLSignatureInfo = (SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)temp;
            temp = this.FSignatureInfo;
            Rtl.FreeAndNil(ref temp);
            this.FSignatureInfo = (TElOfficeVerifierSignatureInfoList)temp;
            temp = this.FV1ValidationStatusInfo;
            Rtl.FreeAndNil(ref temp);
            this.FV1ValidationStatusInfo = (TElOfficeVerifierV1ValidationStatusInfoList)temp;
            temp = this.FSignerCertificate;
            Rtl.FreeAndNil(ref temp);
            this.FSignerCertificate = (TElCertificateEntry)temp;
            base.AfterDestruction();
        }

        /// <summary>
        /// Verifies the input document's signatures and writes output only if something changed. It
        /// checks the input, opens the document, rebuilds the info lists for every signature, then
        /// verifies either each signature, when the index is -1, or the selected one. Signatures
        /// queued for removal are removed afterwards. The finally block closes the document in
        /// every case and writes output when RewriteOutput is set.
        /// </summary>
        [ComponentMethod("Verify")]
        public void Verify() {
            // Indices to remove, appended by VerifyAssignedSignature in processing order.
            int[] RemoveSignaturesInfo = null;
            // An empty buffer counts as no input.
            if (Rtl.IsEmpty(this.FInputFile) && this.FInputStream == null && (this.FInputBuffer == null || this.FInputBuffer.Length == 0)) Rtl.RaiseError(0x100002, "Neither input filename nor an input stream have been provided");
            if (!Rtl.IsEmpty(this.FInputFile) && this.FInputStream != null) Rtl.RaiseError(0x100002, "Either input filename or input stream should be specified, but not both");
            if (!Rtl.IsEmpty(this.FInputFile) && !File.Exists(this.FInputFile)) Rtl.RaiseError(0x1700001, "The input file does not exist");
            bool RewriteOutput = false;
            this.InitComponentStateForNewDocument();
            try
            {
                // Marks the document as open for Verify, so Add* calls made meanwhile, for example
                // from event handlers, reuse it.
                this.FProcessed = true;
                this.ExposeObject(0, "OfficeVerifier.AfterOpenDocument.OfficeDocument", this.FOfficeDocument);

                this.FProcessedSignatureContentLoaded = true;
                this.FSignatureInfoItem = null;
                // The lists are rebuilt from scratch on each Verify, so the results of a previous
                // run are discarded.
                this.FSignatureInfo.Clear();
                this.FV1ValidationStatusInfo.Clear();
                for (int i = 0; i < this.FOfficeDocument.SignatureHandlerCount; i++)
                {
                    SBOffice.TElOfficeCustomSignatureHandler SignatureHandler = this.FOfficeDocument[i];

                    TElOfficeVerifierSignatureInfo CurrentElement = new TElOfficeVerifierSignatureInfo();
                    // If loading fails, the new entry is freed before the exception is rethrown,
                    // because it is not yet in the list that would own it.
                    try
                    {
                        CurrentElement.LoadFromSignatureHandler(SignatureHandler);
                    }
                    catch (Exception)
                    {
                        object temp = CurrentElement;
                        Rtl.FreeAndNil(ref temp);
                        CurrentElement = (TElOfficeVerifierSignatureInfo)temp;
                        throw;
                    }

                    // Added in handler order, so entry i of FSignatureInfo matches signature i of
                    // the document.
                    this.FSignatureInfo.Add(CurrentElement);

                    // Statuses for each signed part or entry are added right after the signature's
                    // info entry, which keeps each signature's statuses contiguous and in order. A
                    // CryptoAPI signature adds none.
                    if (SignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
                    {
                        var OpenXMLSignatureHandler = (SignatureHandler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
                        for (int j = 0; j < OpenXMLSignatureHandler.SignedPartCount; j++)
                        {
                            TElOfficeVerifierV1ValidationStatusInfo V1ValidationStatusInfo = new TElOfficeVerifierV1ValidationStatusInfo();
                            try
                            {
                                V1ValidationStatusInfo.FillFromOpenXMLSignedPart(OpenXMLSignatureHandler[j]);
                                // The tag lets VerifyAssignedSignature find the first status entry
                                // of signature i.
                                V1ValidationStatusInfo.SignatureIndex = i;
                            }
                            catch (Exception)
                            {
                                object temp = V1ValidationStatusInfo;
                                Rtl.FreeAndNil(ref temp);
                                V1ValidationStatusInfo = (TElOfficeVerifierV1ValidationStatusInfo)temp;
                                throw;
                            }

                            this.FV1ValidationStatusInfo.Add(V1ValidationStatusInfo);
                        }
                    }
                    else if (SignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                    {
                        var BinaryXMLSignatureHandler = (SignatureHandler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
                        for (int j = 0; j < BinaryXMLSignatureHandler.SignedEntryCount; j++)
                        {
                            TElOfficeVerifierV1ValidationStatusInfo V1ValidationStatusInfo = new TElOfficeVerifierV1ValidationStatusInfo();
                            try
                            {
                                V1ValidationStatusInfo.FillFromBinaryXMLSignedEntry(BinaryXMLSignatureHandler[j]);
                                V1ValidationStatusInfo.SignatureIndex = i;
                            }
                            catch (Exception)
                            {
                                object temp = V1ValidationStatusInfo;
                                Rtl.FreeAndNil(ref temp);
                                V1ValidationStatusInfo = (TElOfficeVerifierV1ValidationStatusInfo)temp;
                                throw;
                            }

                            this.FV1ValidationStatusInfo.Add(V1ValidationStatusInfo);
                        }
                    }
                    else if (SignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                    {
                        var OpenOfficeSignatureHandler = (SignatureHandler as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
                        for (int j = 0; j < OpenOfficeSignatureHandler.SignedEntryCount; j++)
                        {
                            TElOfficeVerifierV1ValidationStatusInfo V1ValidationStatusInfo = new TElOfficeVerifierV1ValidationStatusInfo();
                            try
                            {
                                V1ValidationStatusInfo.FillFromOpenOfficeSignedEntry(OpenOfficeSignatureHandler[j]);
                                V1ValidationStatusInfo.SignatureIndex = i;
                            }
                            catch (Exception)
                            {
                                object temp = V1ValidationStatusInfo;
                                Rtl.FreeAndNil(ref temp);
                                V1ValidationStatusInfo = (TElOfficeVerifierV1ValidationStatusInfo)temp;
                                throw;
                            }

                            this.FV1ValidationStatusInfo.Add(V1ValidationStatusInfo);
                        }
                    }
                }
                if (this.FOnEventInternal != null) this.FOnEventInternal.FireNotification("SignaturesLoaded", "");
                // A value of -1 is accepted here and means all signatures. Values below it, or at
                // or past the signature count, are rejected after the lists are built.
                if (this.FProcessedSignatureIndex < -1 || this.FProcessedSignatureIndex >= this.FOfficeDocument.SignatureHandlerCount)
                {
                    this.FProcessedSignatureContentLoaded = false;
                    Rtl.RaiseError("Failed to load signature data");
                }

                // Starts the removal queue empty.
                RemoveSignaturesInfo = Rtl.SetLength(RemoveSignaturesInfo, 0);

                if (this.FProcessedSignatureIndex == -1)
                {
                    try
                    {
                        // Each iteration sets FProcessedSignatureIndex, so event handlers running
                        // during verification see which signature is current.
                        for (int i = 0; i < this.FOfficeDocument.SignatureHandlerCount; i++)
                        {
                            this.FProcessedSignatureIndex = i;
                            this.VerifyAssignedSignature(i, ref RemoveSignaturesInfo, ref RewriteOutput);
                        }
                    }
                    finally
                    {
                        // Restored even when a verification throws, so the next call again
                        // processes all signatures.
                        this.FProcessedSignatureIndex = -1;
                    }
                }
                else
                {
                    this.VerifyAssignedSignature(this.FProcessedSignatureIndex, ref RemoveSignaturesInfo, ref RewriteOutput);
                }

                int RemoveCount = RemoveSignaturesInfo != null ? RemoveSignaturesInfo.Length : 0;
                if (RemoveCount > 0)
                {
                    // Removes from the last queued index back to the first. Indices are queued in
                    // ascending order, so higher positions go first and earlier removals do not
                    // shift the indices still to be removed. For example, a queue of [0, 2]
                    // removes 2, then 0.
                    for (int i = RemoveCount - 1; i >= 0; i--)
                    {
                        this.FOfficeDocument.RemoveSignature(RemoveSignaturesInfo[i]);
                    }
                    // Removing any signature changes the document, so the output is written.
                    RewriteOutput = true;
                }
            } 
            finally
            {
                // Cleared before finalizing, so a later Add* call opens the document itself
                // instead of reusing it.
                this.FProcessed = false;
                this.FinalizeComponentStateAfterDocumentProcessed(RewriteOutput);
                // Engine cleanup runs after failures as well.
                this.FXAdESVerificationEngine.Cleanup();
            }
        }

        /// <summary>
        /// Adds a timestamp of the given type from TimestampServer to the chosen XAdES signature,
        /// then writes the updated signature back into the document. Result turns true only after
        /// every step succeeds, so a failure closes the document without writing output. This
        /// method calls the engine without a preceding ApplyProperties call.
        /// </summary>
        [ComponentMethod("AddTimestamp")]
        public void AddTimestamp(int TimestampType, string TimestampServer) {
            bool Result = false;
            try
            {
                this.InitComponentStateForDocumentProcessing();
                this.FXAdESVerificationEngine.AddTimestamp(TimestampType, TimestampServer);
                this.FinalizeSignature();
                Result = true;
            } 
            finally
            {
                // Finalization runs only if this call opened the document. When it is called
                // during Verify, Verify finalizes instead.
                if (this.FIsAssignedSignatureProcessed)
                {
                    this.FinalizeComponentStateAfterDocumentProcessed(Result);
                    this.FXAdESVerificationEngine.Cleanup();
                }
            }
        }

        /// <summary>
        /// Adds validation data references to the chosen XAdES signature after pushing the current
        /// properties into the engine. It follows the same open, update and conditional-finalize
        /// pattern as AddTimestamp, and output is written only on success.
        /// </summary>
        [ComponentMethod("AddValidationDataRefs")]
        public void AddValidationDataRefs() {
            bool Result = false;
            try
            {
                this.InitComponentStateForDocumentProcessing();
                this.FXAdESVerificationEngine.ApplyProperties();
                this.FXAdESVerificationEngine.AddValidationDataRefs();
                this.FinalizeSignature();
                Result = true;
            } 
            finally
            {
                if (this.FIsAssignedSignatureProcessed)
                {
                    this.FinalizeComponentStateAfterDocumentProcessed(Result);
                    this.FXAdESVerificationEngine.Cleanup();
                }
            }
        }

        /// <summary>
        /// Adds validation data values to the chosen XAdES signature. It follows the same steps as
        /// AddValidationDataRefs: apply properties, call the engine, update the handler, and
        /// finalize only if this call opened the document.
        /// </summary>
        [ComponentMethod("AddValidationDataValues")]
        public void AddValidationDataValues() {
            bool Result = false;
            try
            {
                this.InitComponentStateForDocumentProcessing();
                this.FXAdESVerificationEngine.ApplyProperties();
                this.FXAdESVerificationEngine.AddValidationDataValues();
                this.FinalizeSignature();
                Result = true;
            } 
            finally
            {
                if (this.FIsAssignedSignatureProcessed)
                {
                    this.FinalizeComponentStateAfterDocumentProcessed(Result);
                    this.FXAdESVerificationEngine.Cleanup();
                }
            }
        }

        /// <summary>
        /// Adds validation data for the signature's timestamps. It follows the same apply, update
        /// and conditional-finalize steps as the other Add* methods, with output written only when
        /// every step succeeds.
        /// </summary>
        [ComponentMethod("AddTimestampValidationData")]
        public void AddTimestampValidationData() {
            bool Result = false;
            try
            {
                this.InitComponentStateForDocumentProcessing();
                this.FXAdESVerificationEngine.ApplyProperties();
                this.FXAdESVerificationEngine.AddTimestampValidationData();
                this.FinalizeSignature();
                Result = true;
            } 
            finally
            {
                if (this.FIsAssignedSignatureProcessed)
                {
                    this.FinalizeComponentStateAfterDocumentProcessed(Result);
                    this.FXAdESVerificationEngine.Cleanup();
                }
            }
        }

        /// <summary>
        /// The hidden properties below are protected wrappers over the public getters and setters,
        /// so each reads or writes the same engine values.
        /// </summary>
        [HiddenProperty]
        protected string SignaturePolicyID {
            get { return this.getSignaturePolicyID(); }
        }

        [HiddenProperty]
        protected string SignaturePolicyDescription {
            get { return this.getSignaturePolicyDescription(); }
        }

        [HiddenProperty]
        protected byte[] SignaturePolicyHash {
            get { return this.getSignaturePolicyHash(); }
        }

        [HiddenProperty]
        protected string SignaturePolicyHashAlgorithm {
            get { return this.getSignaturePolicyHashAlgorithm(); }
        }

        [HiddenProperty]
        protected string SignaturePolicyURI {
            get { return this.getSignaturePolicyURI(); }
        }

        [HiddenProperty]
        protected string SignaturePolicyExplicitText {
            get { return this.getSignaturePolicyExplicitText(); }
        }

        [HiddenProperty]
        protected string SignaturePolicyUserNoticeOrganization {
            get { return this.getSignaturePolicyUserNoticeOrganization(); }
        }

        [HiddenProperty]
        protected string SignaturePolicyUserNoticeNumbers {
            get { return this.getSignaturePolicyUserNoticeNumbers(); }
        }

        [HiddenProperty]
        protected string ProductionPlace {
            get { return this.getProductionPlace(); }
        }

        [HiddenProperty]
        protected string SignerRoles {
            get { return this.getSignerRoles(); }
        }

        [HiddenProperty]
        protected string FallbackPolicyID {
            get { return this.getFallbackPolicyID(); }
            set { this.setFallbackPolicyID(value); }
        }

        [HiddenProperty]
        protected string FallbackPolicyHashAlgorithm {
            get { return this.getFallbackPolicyHashAlgorithm(); }
            set { this.setFallbackPolicyHashAlgorithm(value); }
        }

        [HiddenProperty]
        protected string FallbackPolicyURI {
            get { return this.getFallbackPolicyURI(); }
            set { this.setFallbackPolicyURI(value); }
        }

        [HiddenProperty]
        protected int RevocationDataLoadingOptions {
            get { return this.getRevocationDataLoadingOptions(); }
            set { this.setRevocationDataLoadingOptions(value); }
        }

        [HiddenProperty]
        protected bool AutoLoadUnknownCertificates {
            get { return this.getAutoLoadUnknownCertificates(); }
            set { this.setAutoLoadUnknownCertificates(value); }
        }

        /// <summary>
        /// Public typed properties. The EnumType attribute names the enumeration that each value
        /// belongs to.
        /// </summary>
        [EnumType("SignatureValidity")]
        public int SignatureValidity {
            get { return this.getSignatureValidity(); }
        }

        [EnumType("XAdESVersionEnum")]
        public int XAdESVersion {
            get { return this.getXAdESVersion(); }
            set { this.setXAdESVersion(value); }
        }

        [EnumType("XAdESFormEnum")]
        public int XAdESForm {
            get { return this.getXAdESForm(); }
        }

        [EnumType("RevocationCheckOption")]
        public int RevocationCheck {
            get { return this.getRevocationCheck(); }
            set { this.setRevocationCheck(value); }
        }

        [EnumType("ChainValidity")]
        public int ChainValidationResult {
            get { return this.getChainValidationResult(); }
        }

        [EnumType("QualifiedStatus")]
        public string QualifiedStatus {
            get { return this.getQualifiedStatus(); }
        }

        /// <summary>
        /// Every instance returns the same shared descriptor, which is created once by the
        /// descriptor's static constructor.
        /// </summary>
        public override TPropertyDescriptor GetComponentPropertyDescriptor() {
            return TElOfficeVerifier.OfficeVerifierPropertyDescriptor.Instance;
        }

        /// <summary>
        /// Verifies signature index and records its outcome. It selects the matching info entry,
        /// finds the first status entry tagged with this index, runs FillSignatureInfo, and copies
        /// the validity into the entry. It queues the index for removal when RemoveSignature is on,
        /// and sets RewriteOutput when the engine reports changes.
        /// </summary>
        private void VerifyAssignedSignature(int index, ref int[] RemoveSignaturesInfo, ref bool RewriteOutput) {
            SBOffice.TElOfficeCustomSignatureHandler OfficeSignatureHandler = this.FOfficeDocument[index];

            this.FSignatureInfoItem = this.FSignatureInfo.GetItem(index);

            // Stays -1 when no status entry carries this index, which happens only for handlers
            // that added no entries, so FillSignatureInfo then writes no per-part statuses.
            int ValidationItemIndex = -1;
            for (int j = 0; j < this.FV1ValidationStatusInfo.Count; j++)
            {
                if (this.FV1ValidationStatusInfo.GetItem(j).getSignatureIndex() == index)
                {
                    ValidationItemIndex = j;
                    break;
                }
            }

            this.FillSignatureInfo(OfficeSignatureHandler, ValidationItemIndex);

            this.FSignatureInfoItem.ValidationResult = this.FSignatureValidity;

            // A nonzero result for any signature clears the content-loaded flag for the whole run.
            if (this.FSignatureValidity != 0) this.FProcessedSignatureContentLoaded = false;

            if (this.FRemoveSignature)
            {
                int ItemsCount = RemoveSignaturesInfo != null ? RemoveSignaturesInfo.Length : 0;
                // Grows the array by one slot and stores the index in it; a null array counts as
                // length 0.
                RemoveSignaturesInfo = Rtl.SetLength(RemoveSignaturesInfo, ItemsCount + 1);
                RemoveSignaturesInfo[ItemsCount] = index;
            }

            // Any change the engine reports makes Verify write output at the end, even when no
            // signature is removed.
            if (this.FXAdESVerificationEngine.IsModified()) RewriteOutput = true;
        }

        /// <summary>
        /// Descriptor that tells the component framework the component's type and how to construct
        /// it. A single instance is created by the static constructor.
        /// </summary>
        public class OfficeVerifierPropertyDescriptor : TSBCustomComponent.ComponentPropertyDescriptor {
            internal static readonly OfficeVerifierPropertyDescriptor Instance;

            public OfficeVerifierPropertyDescriptor() {
            }

            public override Type GetComponentType() {
                return typeof(TElOfficeVerifier);
            }

            static OfficeVerifierPropertyDescriptor() {
                Instance = new OfficeVerifierPropertyDescriptor();
            }

            public override object CreateComponent(object AOwner, object ACustomObject) {
                return new TElOfficeVerifier(AOwner, ACustomObject);
            }
        }
    }
}
