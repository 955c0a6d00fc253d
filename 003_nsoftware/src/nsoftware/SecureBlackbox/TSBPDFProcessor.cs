/*
 * Opens a PDF document from a file, stream or byte array, checks its password or certificate,
 * mirrors its pages and attachments, and loads and validates its signatures and timestamps.
 * _CheckInput resolves the input into FFile, and FFileOwned records whether this component must
 * free that stream; _MakeOutput or _ReleaseStreams later write and drop it. With FPDF open,
 * _AutoDecrypt or _InitializeSecurities apply the credentials, _BuildInfo mirrors pages and
 * attachments, and _LoadSignatures fills the shared certificate, CRL, OCSP, signature and
 * timestamp lists. _ValidateSignatures or Revalidate then run _ValidateSignature with one
 * short-lived validator per run. _PDFInitialize clears all per-document state, both at
 * construction and on Reset.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBCertValidator;
using SBCMS;
using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBOCSPClient;
using SBPAdES;
using SBPDF;
using SBPDFSecurity;
using SBPKCS7Utils;
using SBStringList;
using SBTSPClient;
using SBX509;
using SBX509Ext;

namespace nsoftware.SecureBlackbox {

    /// <summary>
    /// Abstract component that holds the open document in FPDF and its source stream in FFile. The
    /// lists and storages created in the constructor live as long as the component and are freed in
    /// Destroy. The class info's CreateInstance throws, so only derived components are
    /// instantiated.
    /// </summary>
    public abstract class TSBPDFProcessor : TSBBlackboxComponent {
        /// <summary>
        /// Null after _PDFInitialize. SaveAttachment, DoAction, Revalidate and the
        /// document-dependent config values check for null before using it.
        /// </summary>
        protected TElPDFDocument FPDF;
        /// <summary>
        /// Current input stream, set by _CheckInput and cleared by _MakeOutput, _ReleaseStreams,
        /// _PDFInitialize and Destroy.
        /// </summary>
        protected Stream FFile;
        /// <summary>
        /// True only when this class opened FFile itself, from InputFile or InputBytes. A caller's
        /// InputStream is never freed here.
        /// </summary>
        protected bool FFileOwned;
        /// <summary>
        /// Recreated on every _PDFInitialize and refreshed from the document's encryption handler
        /// by _InitializeEncryptionHandler and _Decrypt. GetConfigValue reads it without a null
        /// check, so it must exist whenever the component does.
        /// </summary>
        protected TSBPDFProcessorEncryption FSecurity;
        protected TSBPDFProcessorAttachmentList FAttachmentList;
        protected TSBPDFProcessorPageInfoList FPageInfoList;
        /// <summary>
        /// These two flags and FUpdateCount are only reset by _PDFInitialize in this class.
        /// </summary>
        protected bool FDocumentModified;
        protected bool FSecurityModified;
        protected int FUpdateCount;
        /// <summary>
        /// Set through the EnableOldSignatures config value. When false, signatures with a plain
        /// TElPDFPublicKeySecurityHandler are loaded but not populated, and validating them raises
        /// "Security handler not found".
        /// </summary>
        protected bool FEnableOldSignatures;
        /// <summary>
        /// One of disabled, auto, hybrid or enabled, compared case-insensitively. SetConfigValue
        /// rejects anything else, and the default "auto" makes _UpdateReassembleMode change
        /// nothing.
        /// </summary>
        protected string FReassembleMode;
        /// <summary>
        /// Passed to each signature's LoadFrom, and it also lets a level-4 signature be considered
        /// for the upgrade to level 8.
        /// </summary>
        protected bool FPreferLegacyLevels;
        /// <summary>
        /// When true, the level upgrades in _ValidateSignature no longer require a good timestamp
        /// chain (CertificateStatus) or a good chain on a later signature.
        /// </summary>
        protected bool FIgnoreTimestampChainValidityForLevelDetection;
        /// <summary>
        /// Names of temporary files created by _GetInputStream under TempPath. They are deleted in
        /// _PDFInitialize and Destroy.
        /// </summary>
        protected TElStringList FTempFiles;
        /// <summary>
        /// This storage and FKnownCRLs collect certificates and CRLs found in each validated
        /// signature's revocation data and in the DSS. _UpdateValidator feeds them to the
        /// validator, so later signatures in the same run can use them. _LoadSignatures clears
        /// both.
        /// </summary>
        protected TElMemoryCertStorage FKnownCertificates;
        protected TElMemoryCRLStorage FKnownCRLs;
        /// <summary>
        /// Indices into CertificateItems, CRLItems and OCSPItems for the document-level DSS
        /// entries. _LoadSignatures fills them, and SelectInfo uses them for kind "DSS".
        /// </summary>
        protected int[] FDSSCertificates;
        protected int[] FDSSCRLs;
        protected int[] FDSSOCSPResponses;
        /// <summary>
        /// Exists only during _ValidateSignatures or Revalidate, which create it, configure it and
        /// free it in a finally block.
        /// </summary>
        protected TElX509CertificateValidator FSignatureValidator;
        /// <summary>
        /// Exposed as the Password property. _Decrypt tries it first as the owner password and then
        /// as the user password.
        /// </summary>
        protected string FOwnerPassword;
        /// <summary>
        /// The component's own clone, made in SetDecryptionCertificate. To decrypt, it must hold a
        /// private key and match recipient 0 of recipient group 0.
        /// </summary>
        protected TSBPDFProcessorCertificate FDecryptionCertificate;
        /// <summary>
        /// Built by _Decrypt to hold the decryption certificate and handed to the public-key
        /// handler as its CertStorage. Freed on reinitialization and in Destroy.
        /// </summary>
        protected TElCustomCertStorage FValidationCertStorage;

        /// <summary>
        /// Creates the long-lived lists and storages before _PDFInitialize runs, because
        /// _PDFInitialize clears them instead of creating them.
        /// </summary>
        public TSBPDFProcessor(object Owner, object Context) : base(Owner, Context) {
            FSecurity = null;
            FPDF = null;
            FFile = null;
            FFileOwned = false;

            FTempFiles = new TElStringList();
            FAttachmentList = new TSBPDFProcessorAttachmentList();
            FPageInfoList = new TSBPDFProcessorPageInfoList();

            FValidationCertStorage = null;
            FDecryptionCertificate = null;

            FKnownCertificates = new TElMemoryCertStorage();
            FKnownCRLs = new TElMemoryCRLStorage();

            SBLicensing.Check();

            _PDFInitialize();
        }

        /// <summary>
        /// Returns the component to its no-document state. It frees the document, the security
        /// object, an owned input stream, the validation storage and the decryption certificate,
        /// clears the mirrored lists and DSS indices, and deletes temp files. Because Reset calls
        /// it too, a password or decryption certificate set before a reset is discarded.
        /// </summary>
        private void _PDFInitialize() {
            object Obj = FSecurity;
            SharedUtils.Free(ref Obj);
            // FSecurity is replaced here, not just cleared, so it is never null between
            // initialization and Destroy.
            FSecurity = new TSBPDFProcessorEncryption();

            Obj = FPDF;
            SharedUtils.Free(ref Obj);
            FPDF = null;

            // The stream is freed only when this class opened it. A caller-supplied stream is
            // merely forgotten.
            if (FFileOwned) {
                Obj = FFile;
                SharedUtils.Free(ref Obj);
            }

            FFile = null;
            FFileOwned = false;

            FUpdateCount = 0;
            FDocumentModified = false;
            FSecurityModified = false;
            FEnableOldSignatures = false;

            // With "auto", _UpdateReassembleMode leaves the document's PromptReassemble flag
            // unchanged.
            FReassembleMode = "auto";

            FPreferLegacyLevels = false;
            FIgnoreTimestampChainValidityForLevelDetection = false;

            FOwnerPassword = "";

            Obj = FValidationCertStorage;
            SharedUtils.Free(ref Obj);
            FValidationCertStorage = (TElCustomCertStorage)Obj;

            // The decryption certificate goes as well, so SetDecryptionCertificate must be called
            // again after a reset.
            Obj = FDecryptionCertificate;
            SharedUtils.Free(ref Obj);
            FDecryptionCertificate = (TSBPDFProcessorCertificate)Obj;

            FAttachmentList.Clear();
            FPageInfoList.Clear();

            FKnownCertificates.Clear();
            FKnownCRLs.Clear();

            // Empty arrays, not null, so their lengths are zero before any signatures load.
            FDSSCertificates = new int[0];
            FDSSCRLs = new int[0];
            FDSSOCSPResponses = new int[0];

            // Temp files from the previous document are removed here, since the document that used
            // them has just been freed.
            PDFUtils.DeleteTempFiles(FTempFiles);
        }

        /// <summary>
        /// Resolves the input source into FFile. At most one of InputFile and InputStream may be
        /// set, and InputBytes is used only when both are absent and non-empty. Every check runs
        /// before anything is opened, so a failure leaves FFile untouched.
        /// </summary>
        protected void _CheckInput() {
            bool NoInput;
            // Example: InputFile empty, InputStream null and a zero-length InputBytes give NoInput
            // true and raise. The same case with 10 bytes gives NoInput false, and FFile becomes a
            // stream over those bytes.
            if (string.IsNullOrEmpty(InputFile) && (InputStream == null)) {
                NoInput = (InputBytes == null) || (InputBytes.Length == 0);
            } else {
                NoInput = false;
            }

            if (NoInput) {
                SharedUtils.Raise(0x100002, "Neither input filename nor an input stream have been provided");
            }

            // InputBytes are not part of this conflict check. When a file or stream is given, the
            // bytes are simply ignored.
            if (!string.IsNullOrEmpty(InputFile) && (InputStream != null)) {
                SharedUtils.Raise(0x100002, "Either input filename or input stream should be specified, but not both");
            }

            if (!string.IsNullOrEmpty(InputFile) && !File.Exists(InputFile)) {
                SharedUtils.Raise(0x1900001, "The input file does not exist");
            }

            // Precedence is file, then stream, then bytes. Only the streams created here are
            // flagged as owned.
            if (!string.IsNullOrEmpty(InputFile)) {
                FFile = StreamUtils.OpenRead(InputFile);
                FFileOwned = true;
            } else {
                if (InputStream == null) {
                    FFile = StreamUtils.FromBytes(InputBytes);
                    FFileOwned = true;
                } else {
                    FFile = InputStream;
                    FFileOwned = false;
                }
            }
        }

        /// <summary>
        /// Drops FFile without producing output, freeing it only when owned, so a caller's stream
        /// stays open after an operation that writes nothing.
        /// </summary>
        protected void _ReleaseStreams() {
            if (FFileOwned) {
                object Obj = FFile;
                SharedUtils.Free(ref Obj);
            }

            FFile = null;
            FFileOwned = false;
        }

        /// <summary>
        /// When DataSet is true, passes FFile with OutputFile, OutputStream and TempPath to
        /// StreamUtils.WriteOutput and stores the returned bytes in OutputBytes. In both cases it
        /// then releases FFile the way _ReleaseStreams does. With DataSet false, OutputBytes keeps
        /// its previous value.
        /// </summary>
        protected void _MakeOutput(bool DataSet) {
            if (DataSet) {
                OutputBytes = StreamUtils.WriteOutput(FFile, OutputFile, OutputStream, TempPath);
            }

            if (FFileOwned) {
                object Obj = FFile;
                SharedUtils.Free(ref Obj);
            }

            FFile = null;
            FFileOwned = false;
        }

        /// <summary>
        /// Rebuilds the page and attachment mirrors from FPDF. With no document open, both lists
        /// keep their contents. Each list is cleared first, so repeated calls do not duplicate
        /// entries.
        /// </summary>
        protected void _BuildInfo() {
            if (FPDF == null) {
                return;
            }

            FPageInfoList.Clear();

            // With PageInfoCount zero, the bound -1 runs no iterations and the page list stays
            // empty.
            for (int i = 0; i <= FPDF.PageInfoCount - 1; i++) {
                TSBPDFProcessorPageInfoListItem Item = new TSBPDFProcessorPageInfoListItem();
                Item.LoadFrom(FPDF[i]);
                FPageInfoList.Add(Item);
            }

            FAttachmentList.Clear();

            // Each attachment is converted by _MirrorAttachedFile, which appends to
            // FAttachmentList. That is why the list is cleared just before this loop.
            for (int i = 0; i <= FPDF.AttachedFileCount - 1; i++) {
                _MirrorAttachedFile(FPDF.get_AttachedFiles(i));
            }
        }

        /// <summary>
        /// Sends the DocumentLoaded notification first and then fires the event with a cancel flag
        /// that starts false. If a handler sets the flag, the operation aborts with an error even
        /// though the notification already went out.
        /// </summary>
        protected void _DocumentLoaded() {
            Notify("DocumentLoaded", "");

            bool[] Cancel = { false };
            DocumentLoaded(Cancel);

            if (Cancel[0]) SharedUtils.Raise(0x100006, "Cancelled by the user");
        }

        /// <summary>
        /// Supplies a scratch stream: a memory stream when TempPath is empty, otherwise a new file
        /// under TempPath. The file's name is recorded in FTempFiles so that it is deleted later.
        /// Owned is set to true in both branches.
        /// </summary>
        protected void _GetInputStream(object Sender, ref Stream Stream, ref bool Owned) {
            if (string.IsNullOrEmpty(TempPath)) {
                Stream = new MemoryStream();
                Owned = true;
            } else {
                string Filename = PDFUtils.GetTempFileName(TempPath);
                FTempFiles.Add(Filename);
                Stream = StreamUtils.CreateFile(Filename);
                Owned = true;
            }
        }

        /// <summary>
        /// Loads FSecurity from the document's encryption handler and then runs the credential
        /// checks in _Decrypt against the same handler.
        /// </summary>
        protected void _InitializeSecurities(object Sender) {
            _InitializeEncryptionHandler();
            _Decrypt();
        }

        /// <summary>
        /// Forwards to the event sink only when one is set. With no sink, Cancel keeps the value
        /// the caller put in it.
        /// </summary>
        protected void DocumentLoaded(bool[] Cancel) {
            if (EventSink != null) (EventSink as TSBPDFProcessorEvents).FireDocumentLoaded(Cancel);
        }

        /// <summary>
        /// SkipThis is an array so a handler can write back. _Decrypt reads element 0 after the
        /// call. With no event sink, that element keeps the caller's value, which is true in the
        /// retry paths, so a failed check raises instead of looping.
        /// </summary>
        protected void Encrypted(bool IsPublicKey, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyIdentifier, bool NeedCredential, bool[] SkipThis) {
            if (EventSink != null) (EventSink as TSBPDFProcessorEvents).FireEncrypted(IsPublicKey, IssuerRDN, SerialNumber, SubjectKeyIdentifier, NeedCredential, SkipThis);
        }

        /// <summary>
        /// Checks credentials against the document's encryption handler without decrypting the
        /// content. A password handler is tried with FOwnerPassword, first as the owner password
        /// and then as the user password. A public-key handler is tried with FDecryptionCertificate
        /// against recipient 0 of group 0. On failure, Encrypted is fired with NeedCredential true
        /// and the check is retried; the method raises when the handler leaves the skip flag set.
        /// </summary>
        protected void _Decrypt() {
            FSecurity.LoadFrom(FPDF.EncryptionHandler);

            if (FPDF.EncryptionHandler is TElPDFPasswordSecurityHandler) {
                TElPDFPasswordSecurityHandler LocalHandler = FPDF.EncryptionHandler as TElPDFPasswordSecurityHandler;

                // A single stored password serves both roles. If it fails as the owner password,
                // it is retried as the user password.
                LocalHandler.OwnerPassword = FOwnerPassword;

                bool LocalIsValidated;
                if (LocalHandler.IsOwnerPasswordValid()) LocalIsValidated = true; else {
                    LocalHandler.UserPassword = FOwnerPassword;
                    LocalIsValidated = LocalHandler.IsUserPasswordValid();
                }

                // On success the event still fires once, with NeedCredential false and empty
                // certificate identifiers, and its skip flag is ignored.
                if (LocalIsValidated) {
                    bool[] LocalCancel = { false };
                    Encrypted(false, "", SharedUtils.EmptyArray(), SharedUtils.EmptyArray(), false, LocalCancel);
                } else while (!LocalIsValidated) {
                        bool[] LocalCancel = { true };
                        Encrypted(false, "", SharedUtils.EmptyArray(), SharedUtils.EmptyArray(), true, LocalCancel);
                        bool LocalSignal = LocalCancel[0];

                        LocalHandler.OwnerPassword = FOwnerPassword;
                        if (LocalHandler.IsOwnerPasswordValid()) LocalIsValidated = true; else {
                            LocalHandler.UserPassword = FOwnerPassword;
                            LocalIsValidated = LocalHandler.IsUserPasswordValid();
                        }

                        if (!LocalIsValidated && LocalSignal) SharedUtils.Raise(0x1900005, "Invalid password");
                    }
            } else {
                if (FPDF.EncryptionHandler is TElPDFPublicKeySecurityHandler) {
                    TElPDFPublicKeySecurityHandler LocalHandler = FPDF.EncryptionHandler as TElPDFPublicKeySecurityHandler;

                    // Only recipient group 0 and its recipient 0 are examined. A handler with no
                    // groups, or with an empty first group, fails at once.
                    if ((LocalHandler.RecipientGroupCount > 0) && (LocalHandler[0].RecipientInfoCount > 0)) {
                        TElPKCS7Issuer LocalIssuer = LocalHandler[0].get_RecipientInfos(0);

                        bool LocalIsValidated = false;

                        // Loops until the certificate matches. The match test runs before the
                        // event, to set NeedCredential, and again after it, in case a handler
                        // called SetDecryptionCertificate. A certificate without a private key
                        // never counts as a match.
                        while (true) {
                            if ((FDecryptionCertificate != null) && (FDecryptionCertificate.GetCertificate() != null) && FDecryptionCertificate.GetCertificate().PrivateKeyExists && LocalHandler[0].RecipientInfoMatch(0, FDecryptionCertificate.GetCertificate())) LocalIsValidated = true;

                            bool[] LocalCancel = { true };
                            // Fired on every pass, including the first pass when the certificate
                            // already matches; NeedCredential is then false. The recipient's
                            // issuer, serial number and key identifier let a handler pick the
                            // right certificate.
                            Encrypted(true, LocalIssuer.Issuer.SaveToDNString(), LocalIssuer.SerialNumber, LocalIssuer.SubjectKeyIdentifier, !LocalIsValidated, LocalCancel);
                            bool LocalSignal = LocalCancel[0];

                            if ((FDecryptionCertificate != null) && (FDecryptionCertificate.GetCertificate() != null) && FDecryptionCertificate.GetCertificate().PrivateKeyExists && LocalHandler[0].RecipientInfoMatch(0, FDecryptionCertificate.GetCertificate())) LocalIsValidated = true;

                            if (LocalIsValidated) break;

                            // Reached only when there is still no match. A skip flag left true
                            // ends the attempt with an error, while false repeats the loop.
                            if (LocalSignal) SharedUtils.Raise(0x1900006, "Failed to decrypt the file");
                        }

                        // After a match, the previous validation storage is freed and a new memory
                        // storage holding the decryption certificate becomes the handler's
                        // CertStorage.
                        object Obj = FValidationCertStorage;
                        SharedUtils.Free(ref Obj);
                        FValidationCertStorage = (TElCustomCertStorage)Obj;
                        FValidationCertStorage = new TElMemoryCertStorage((TSBComponentBase)null);
                        if (FDecryptionCertificate != null) FValidationCertStorage.Add(FDecryptionCertificate.GetCertificate(), true);
                        LocalHandler.CertStorage = FValidationCertStorage;
                    } else SharedUtils.Raise(0x1900006, "Failed to decrypt the file");
                }
            }
        }

        /// <summary>
        /// Handles three cases. With no document it does nothing. An already decrypted document
        /// only gets FSecurity and its permissions refreshed. An encrypted document is checked for
        /// credentials, decrypted, and then has its permissions read. An unencrypted document is
        /// left alone. Permissions come last because _UpdatePermissions returns early unless the
        /// document is encrypted or decrypted.
        /// </summary>
        protected void _AutoDecrypt() {
            if (FPDF == null) return;

            if (FPDF.Decrypted) {
                _InitializeEncryptionHandler();
                _UpdatePermissions();
            } else {
                if (FPDF.Encrypted) {
                    _InitializeEncryptionHandler();
                    _Decrypt();
                    FPDF.Decrypt();
                    _UpdatePermissions();
                }
            }
        }

        protected void _InitializeEncryptionHandler() {
            FSecurity.LoadFrom(FPDF.EncryptionHandler);
        }

        /// <summary>
        /// Overwrites FSecurity.Permissions only for public-key encryption, using the permissions
        /// of recipient group 0. Password-encrypted documents keep whatever FSecurity already
        /// holds.
        /// </summary>
        protected void _UpdatePermissions() {
            if (!FPDF.Encrypted && !FPDF.Decrypted) return;

            if (FPDF.EncryptionHandler is TElPDFPublicKeySecurityHandler) {
                TElPDFPublicKeySecurityHandler LocalHandler = FPDF.EncryptionHandler as TElPDFPublicKeySecurityHandler;

                if (LocalHandler.RecipientGroupCount > 0) {
                    FSecurity.Permissions = PDFUtils.ConvertPermissions(LocalHandler[0].Permissions);
                }
            }
        }

        /// <summary>
        /// Maps FReassembleMode onto the parsed file's PromptReassemble flag. "disabled" forces
        /// false and "enabled" forces true. "hybrid" sets true only when HybridXRefUsed is true.
        /// "auto", and "hybrid" without that condition, leave the flag as it was. Nothing happens
        /// until FPDF.PDFFile exists.
        /// </summary>
        protected void _UpdateReassembleMode() {
            if ((FPDF == null) || (FPDF.PDFFile == null)) return;

            if (SharedUtils.SameText(FReassembleMode, "disabled")) {
                FPDF.PDFFile.PromptReassemble = false;
            } else if (SharedUtils.SameText(FReassembleMode, "enabled")) {
                FPDF.PDFFile.PromptReassemble = true;
            } else if (SharedUtils.SameText(FReassembleMode, "hybrid") && FPDF.PDFFile.HybridXRefUsed) {
                FPDF.PDFFile.PromptReassemble = true;
            }
        }

        /// <summary>
        /// Rebuilds every signature-related mirror from the open document. It clears the item lists
        /// and the known stores, records the DSS entries, then mirrors each signature in document
        /// order. SignaturesValid is set false because nothing has been validated yet;
        /// _ValidateSignatures recomputes it.
        /// </summary>
        protected void _LoadSignatures() {
            ResetSignatureInfo();

            CertificateItems.Clear();
            CRLItems.Clear();
            OCSPItems.Clear();
            SignatureItems.Clear();
            TimestampItems.Clear();

            FKnownCertificates.Clear();
            FKnownCRLs.Clear();

            // DSS certificates, CRLs and OCSP responses are added before any signature's data, and
            // their indices are kept for SelectInfo with kind "DSS".
            FDSSCertificates = AddCertificates((TElCustomCertStorage)FPDF.DSSRevocationInfo.Certificates);
            FDSSCRLs = _UpdateRevocationInfocrlLs(FPDF.DSSRevocationInfo);
            FDSSOCSPResponses = _UpdateRevocationInfoResponses(FPDF.DSSRevocationInfo);

            for (int i = 0; i <= FPDF.SignatureCount - 1; i++) {
                TSBPDFProcessorSignature ProcessorSignature = new TSBPDFProcessorSignature();
                // If LoadFrom throws, the new object is freed and the exception propagates. The
                // lists then hold only the signatures loaded before the failing one.
                try {
                    ProcessorSignature.LoadFrom(FPDF.get_Signatures(i), FPreferLegacyLevels);
                } catch (Exception) {
                    object LocalObj = ProcessorSignature;
                    SharedUtils.Free(ref LocalObj);
                    throw;
                }
                // Appended in document order, so item i pairs with FPDF signature i.
                // _ValidateSignature relies on this pairing and checks that the counts agree.
                SignatureItems.Add(ProcessorSignature);

                ProcessorSignature.Owner = this;

                // Advanced handlers are always populated. Plain public-key handlers are populated
                // only when EnableOldSignatures is on; otherwise the item keeps only what LoadFrom
                // set.
                if (FPDF.get_Signatures(i).Handler is TElPDFAdvancedPublicKeySecurityHandler) _PopulateSignature(ProcessorSignature, FPDF.get_Signatures(i).Handler as TElPDFAdvancedPublicKeySecurityHandler, i); else
                    if ((FPDF.get_Signatures(i).Handler is TElPDFPublicKeySecurityHandler) && FEnableOldSignatures) _PopulateSignature(ProcessorSignature, FPDF.get_Signatures(i).Handler as TElPDFPublicKeySecurityHandler, i);
            }

            SignaturesValid = false;

            Notify("SignaturesLoaded", "");
        }

        /// <summary>
        /// Validates signature Index with the given validator and records the results in the paired
        /// item: signature result, timestamp results, chain result and level. Events let a handler
        /// skip the signature or chain checks. An error-dialog flag set by a handler makes
        /// ValidationHelper.RaiseReconsiderUnsupported run.
        /// </summary>
        protected void _ValidateSignature(int Index, TElX509CertificateValidator Validator) {
            TSBCertificateValidity ChainStatus = default(TSBCertificateValidity);
            int ChainVerificationResult = 0;

            // A count mismatch means the mirrored list no longer matches the document, and the
            // paired index lookups below would be wrong.
            if (FPDF.SignatureCount != SignatureItems.Count) SharedUtils.Raise(0x100003, "Signature index is out of bounds");

            TElPDFSignature Signature = FPDF.get_Signatures(Index);
            TSBPDFProcessorSignature ProcessorSignature = ((TSBPDFProcessorSignatureList)(object)SignatureItems).GetSignature(Index);

            // The result starts at 1, the same value used when a handler declines validation.
            // Reset is called on the item before it is refilled.
            ProcessorSignature.ValidationResult = 1;
            ProcessorSignature.Reset();

            if (Signature.Handler is TElPDFAdvancedPublicKeySecurityHandler) {
                TElPDFAdvancedPublicKeySecurityHandler LocalAdvancedHandler = Signature.Handler as TElPDFAdvancedPublicKeySecurityHandler;

                bool[] LocalValidateSignature = { true };
                bool[] LocalValidateChain = { true };
                // Signer identity comes from the first CMS signer when there is one, otherwise
                // empty values. The boolean tells the handler whether a signing certificate was
                // already mirrored for this signature.
                if (LocalAdvancedHandler.CMS.SignatureCount > 0) SignatureFound(Index, ProcessorSignature.GetEntityLabel(), LocalAdvancedHandler.CMS[0].Signer.Issuer.SaveToDNString(), LocalAdvancedHandler.CMS[0].Signer.SerialNumber, LocalAdvancedHandler.CMS[0].Signer.SubjectKeyIdentifier, ProcessorSignature.CertificateIndex >= 0, LocalValidateSignature, LocalValidateChain); else SignatureFound(Index, ProcessorSignature.GetEntityLabel(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), ProcessorSignature.CertificateIndex >= 0, LocalValidateSignature, LocalValidateChain);
                bool ValidateSignature = LocalValidateSignature[0];
                bool DoChainValidation = LocalValidateChain[0];

                if (ValidateSignature) {
                    // The validator is reloaded only when signature validation is requested. With
                    // ValidateSignature false, timestamp and chain checks are skipped as well,
                    // because they sit inside this branch.
                    _UpdateValidator(LocalAdvancedHandler, Validator);

                    try {
                        NotifyHook(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", Signature);
                        NotifyHook(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", LocalAdvancedHandler);

                        // Both the cryptographic check and IsDocumentSigned must pass for result
                        // 0. A false result gives 2, and any exception gives 4.
                        bool IsValidSignature = Signature.Validate(true) && Signature.IsDocumentSigned();
                        ProcessorSignature.UsePSS = LocalAdvancedHandler.UsePSS;

                        // Revocation data from the handler is mirrored even when validation
                        // returns false, but not when it throws.
                        _MirrorCertFromHandler(ProcessorSignature, LocalAdvancedHandler, Validator);

                        if (IsValidSignature) ProcessorSignature.ValidationResult = 0; else ProcessorSignature.ValidationResult = 2;
                    } catch (Exception) {
                        ProcessorSignature.ValidationResult = 4;
                    }

                    // For a document-timestamp signature, the timestamp time is recorded only
                    // after the signature checked as valid.
                    if ((LocalAdvancedHandler.PAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp) && (ProcessorSignature.ValidationResult == 0)) ProcessorSignature.TimestampTime = LocalAdvancedHandler.DocumentTimestamp.Time;

                    bool[] ErrorDialog = { false };

                    if (LocalAdvancedHandler.CertIDCount > 0) SignatureValidated(Index, ProcessorSignature.GetEntityLabel(), LocalAdvancedHandler.get_CertIDs(0).Issuer.SaveToDNString(), LocalAdvancedHandler.get_CertIDs(0).SerialNumber, LocalAdvancedHandler.get_CertIDs(0).SubjectKeyIdentifier, ProcessorSignature.ValidationResult, ErrorDialog); else SignatureValidated(Index, ProcessorSignature.GetEntityLabel(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), ProcessorSignature.ValidationResult, ErrorDialog);
                    if (ErrorDialog[0]) ValidationHelper.RaiseReconsiderUnsupported();

                    // Tracks the earliest time among timestamps that validated and whose TSA chain
                    // was cvOk. Empty means none has been found yet.
                    DateTime ChainVerificationTime = SBDateUtils.__Global.EmptyDateTime();
                    bool IsValidDocumentTimestamp = false;
                    TSBCertificateValidity TimeVerifyStatus = TSBCertificateValidity.cvStorageError;
                    TSBCertificateValidity CertificateStatus = TSBCertificateValidity.cvStorageError;
                    int TimeVerifyResult = 0;
                    string EntityLabel = ProcessorSignature.GetEntityLabel();
                    int TimestampIndex = 0;

                    // Walks the shared timestamp list and takes only the entries labelled with
                    // this signature. TimestampIndex counts those matches and maps the n-th match
                    // to the n-th CMS timestamp. One match beyond the CMS timestamps maps to the
                    // VRI timestamp, following the order _PopulateSignature used when adding them.
                    // Example: two CMS timestamps plus a VRI timestamp give matches 0 and 1 from
                    // CMS and match 2 from VRITimestamp.
                    for (int j = 0; j <= TimestampItems.Count - 1; j++) {
                        TSBPDFProcessorTimestamp ProcessorTimestamp = TimestampItems.GetTimestamp(j);

                        if (!SBStrUtils.__Global.StringEquals(ProcessorTimestamp.GetSignatureLabel(), EntityLabel)) continue;

                        TElCMSTimestamp CMSTimestamp;
                        TElClientTSPInfo TimestampInfo;
                        if ((TimestampIndex == LocalAdvancedHandler.CMS[0].TimestampCount) && (LocalAdvancedHandler.VRITimestamp != null)) {
                            CMSTimestamp = null;
                            TimestampInfo = LocalAdvancedHandler.VRITimestamp;
                        } else {
                            // More matches than CMS timestamps, with no VRI timestamp to take the
                            // extra one, means the mirror does not fit this handler.
                            if (TimestampIndex >= LocalAdvancedHandler.CMS[0].TimestampCount) SharedUtils.Raise(0x100003, "Inconsistent state");
                            CMSTimestamp = LocalAdvancedHandler.CMS[0].get_Timestamps(TimestampIndex);
                            TimestampInfo = CMSTimestamp.Info;
                        }

                        bool[] LocalValidateTimestamp = { true };
                        bool[] LocalValidateTimestampChain = { true };
                        TimestampFound(j, ProcessorTimestamp.GetEntityLabel(), ProcessorTimestamp.GetIssuerRDN(), ProcessorTimestamp.GetSerialNumber(), ProcessorTimestamp.GetSubjectKeyID(), ProcessorTimestamp.GetCertificateIndex() >= 0, LocalValidateTimestamp, LocalValidateTimestampChain);
                        bool CertIsValid = LocalValidateTimestamp[0];
                        bool CertIsValidChecked = LocalValidateTimestampChain[0];

                        // The known storage is resynchronized when its count differs, so the
                        // lookup below sees every certificate mirrored so far.
                        if (KnownCertStorage.Count != KnownCertificates.Count) SyncKnownCertStorage();

                        TElX509Certificate TimestampCertificate;
                        // A timestamp with no mirrored certificate gets one looked up in the known
                        // storage. When it is found, a clone is added to CertificateItems and its
                        // index is stored, so later runs skip the lookup.
                        if (ProcessorTimestamp.GetCertificateIndex() < 0) {
                            TimestampCertificate = ProcessorTimestamp.FindSignerCertificate((TElCustomCertStorage)KnownCertStorage);

                            if (TimestampCertificate != null) {
                                TSBPDFProcessorCertificate CertificateItem = new TSBPDFProcessorCertificate();
                                TimestampCertificate.Clone(CertificateItem.GetCertificate(), false);
                                ProcessorTimestamp.SetCertificateIndex(CertificateItems.Add(CertificateItem));
                            }
                        } else TimestampCertificate = CertificateItems.GetItem(ProcessorTimestamp.GetCertificateIndex()).GetCertificate();

                        bool TimestampStatus = false;

                        // Timestamp result: 0 when valid, 2 when the timestamp or all of its
                        // signatures fail, 4 on an exception, and 3 when no certificate was found.
                        // If a handler declined validation but a certificate exists, the previous
                        // result stays.
                        if (CertIsValid && (TimestampCertificate != null)) {
                            try {
                                if (CMSTimestamp != null) {
                                    TimestampStatus = CMSTimestamp.Validate();
                                    if (TimestampStatus) {
                                        TimestampStatus = false;
                                        // At least one of the timestamp's CMS signatures must
                                        // validate; the first valid one ends the loop.
                                        for (int i = 0; i <= CMSTimestamp.SignatureCount - 1; i++) {
                                            if (CMSTimestamp[i].Validate() == TSBCMSSignatureValidity.csvValid) {
                                                TimestampStatus = true;
                                                break;
                                            }
                                        }
                                    }
                                } else TimestampStatus = LocalAdvancedHandler.ValidateVRITimestamp();

                                if (TimestampStatus) {
                                    ProcessorTimestamp.ValidationResult = 0;
                                    IsValidDocumentTimestamp = true;
                                } else ProcessorTimestamp.ValidationResult = 2;
                            } catch (Exception) {
                                TimestampStatus = false;
                                ProcessorTimestamp.ValidationResult = 4;
                            }
                        } else {
                            if (TimestampCertificate == null) ProcessorTimestamp.ValidationResult = 3;
                        }

                        // The TSA chain is checked when a handler asks for it and a certificate
                        // exists. Legacy mode validates at the timestamp's own time; otherwise
                        // ValidationMoment is used, which _ValidateSignatures may have moved back
                        // to a later signature's timestamp time.
                        if (CertIsValidChecked && (TimestampCertificate != null)) {
                            NotifyHook(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", Validator);

                            DateTime Moment;
                            if (SBCertValidator.__Global.G_UseLegacyAdESValidation) Moment = TimestampInfo.Time; else Moment = ValidationMoment;

                            if (CMSTimestamp != null) Validator.Validate(TimestampCertificate, CMSTimestamp.Certificates, false, Moment, ref TimeVerifyStatus, ref TimeVerifyResult); else Validator.Validate(TimestampCertificate, (TElCustomCertStorage)null, false, Moment, ref TimeVerifyStatus, ref TimeVerifyResult);
                            ProcessorTimestamp.ChainValidationResult = ValidationUtils.ValidityToResult(TimeVerifyStatus);
                            ProcessorTimestamp.SetChainValidationDetails(ValidationUtils.DetailsToResult(TimeVerifyResult));

                            // The log is copied into the timestamp and then cleared, so the next
                            // chain check starts with an empty log.
                            if (Validator != null) {
                                ProcessorTimestamp.SetValidationLog(Validator.InternalLogger.Log.Text);
                                Validator.InternalLogger.Reset();
                            }

                            // Once any matching timestamp chain is cvOk, CertificateStatus stays
                            // cvOk for the rest of this signature and feeds the level upgrades.
                            if (TimeVerifyStatus == TSBCertificateValidity.cvOk) CertificateStatus = TSBCertificateValidity.cvOk;
                        }

                        // Keeps the earliest good time. Example: good timestamps at 10:00 and then
                        // 09:00 give 10:00 first; because 10:00 is after 09:00, the value becomes
                        // 09:00. A later 11:00 would not replace it.
                        if (TimestampStatus && (TimeVerifyStatus == TSBCertificateValidity.cvOk) && (SBDateUtils.__Global.IsEmptyDateTime(ChainVerificationTime) || SBDateUtils.__Global.DateTimeAfter(ChainVerificationTime, TimestampInfo.Time))) ChainVerificationTime = TimestampInfo.Time;

                        ErrorDialog = new bool[] { false };

                        TimestampValidated(j, ProcessorTimestamp.GetEntityLabel(), ProcessorTimestamp.GetIssuerRDN(), ProcessorTimestamp.GetSerialNumber(), ProcessorTimestamp.GetSubjectKeyID(), ProcessorTimestamp.GetTime(), ProcessorTimestamp.ValidationResult, ProcessorTimestamp.ChainValidationResult, ProcessorTimestamp.GetChainValidationDetails(), ErrorDialog);
                        if (ErrorDialog[0]) ValidationHelper.RaiseReconsiderUnsupported();

                        TimestampIndex++;
                    }

                    // The earliest good timestamp time replaces any document-timestamp time set
                    // above.
                    if (!SBDateUtils.__Global.IsEmptyDateTime(ChainVerificationTime)) ProcessorSignature.TimestampTime = ChainVerificationTime;

                    // Chain time selection. If ValidationMoment is set, legacy mode uses it
                    // outright, while the default mode uses the earlier of it and the earliest
                    // good timestamp. If ValidationMoment is empty and no timestamp was good,
                    // legacy mode uses the signing time when present, else now; the default mode
                    // uses now. Example: ValidationMoment 12:00 and a good timestamp at 09:00 give
                    // 09:00 by default and 12:00 in legacy mode.
                    if (DoChainValidation) {
                        if (!SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment)) {
                            if (SBCertValidator.__Global.G_UseLegacyAdESValidation) ChainVerificationTime = ValidationMoment; else if (SBDateUtils.__Global.IsEmptyDateTime(ChainVerificationTime) || SBDateUtils.__Global.DateTimeAfter(ChainVerificationTime, ValidationMoment)) ChainVerificationTime = ValidationMoment;
                        } else if (SBDateUtils.__Global.IsEmptyDateTime(ChainVerificationTime)) {
                            if (SBCertValidator.__Global.G_UseLegacyAdESValidation) {
                                if (!SBDateUtils.__Global.IsEmptyDateTime(ProcessorSignature.SigningTime)) ChainVerificationTime = ProcessorSignature.SigningTime; else ChainVerificationTime = SBDateUtils.__Global.DateTimeUtcNow();
                            } else ChainVerificationTime = SBDateUtils.__Global.DateTimeUtcNow();
                        }

                        // Finds the signing certificate among the handler's certificates. For
                        // PKCS7 SHA1 signatures it takes the first chain entry. Otherwise it looks
                        // up the first CertID, either by subject key identifier or by issuer and
                        // serial number depending on its issuer type. -1 means not found.
                        int CertificateIndex = -1;
                        if (LocalAdvancedHandler.SignatureType != TSBPDFPublicKeySignatureType.pstPKCS7SHA1) {
                            if (LocalAdvancedHandler.CertIDCount > 0) {
                                TElCertificateLookup CertificateLookup = new TElCertificateLookup((TSBComponentBase)null);

                                try {
                                    CertificateLookup.Criteria = 0;
                                    CertificateLookup.Options = 2;

                                    if (LocalAdvancedHandler.get_CertIDs(0).IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier) {
                                        CertificateLookup.SubjectKeyIdentifier = LocalAdvancedHandler.get_CertIDs(0).SubjectKeyIdentifier;
                                        CertificateLookup.Criteria = 128;
                                    } else {
                                        CertificateLookup.IssuerRDN.Assign(LocalAdvancedHandler.get_CertIDs(0).Issuer);
                                        CertificateLookup.SerialNumber = LocalAdvancedHandler.get_CertIDs(0).SerialNumber;
                                        CertificateLookup.Criteria = 1025;
                                    }

                                    // FindFirst returns the index within Handler.Certificates,
                                    // which the chain check below reads. The lookup object is
                                    // freed in finally whether or not the search succeeds.
                                    CertificateIndex = LocalAdvancedHandler.Certificates.FindFirst(CertificateLookup);
                                } finally {
                                    object LocalObj = CertificateLookup;
                                    SharedUtils.Free(ref LocalObj);
                                }
                            }
                        } else
                            if (LocalAdvancedHandler.Certificates.ChainCount > 0) CertificateIndex = LocalAdvancedHandler.Certificates.get_Chains(0);

                        // Without a signing certificate there is no chain check, no level change
                        // and no ChainValidated event.
                        if (CertificateIndex > -1) {
                            NotifyHook(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", LocalAdvancedHandler);
                            NotifyHook(0, "PDFProcessor.BeforeValidateChain.Validator", Validator);
                            Validator.Validate(LocalAdvancedHandler.Certificates[CertificateIndex], (TElCustomCertStorage)null, false, ChainVerificationTime, ref ChainStatus, ref ChainVerificationResult);
                            ProcessorSignature.SetChainValidationResult(Validator, ChainStatus, ChainVerificationResult);

                            // Level upgrades run only when the chain result leaves the item's
                            // Validity at 0.
                            if (ProcessorSignature.Validity == 0) {
                                // Level 2 becomes 3 when the handler has its own timestamps, one
                                // of them validated, and, unless the ignore flag is set, some
                                // timestamp chain was cvOk.
                                if ((ProcessorSignature.Level == 2) && (LocalAdvancedHandler.TimestampCount > 0) && IsValidDocumentTimestamp
                                    && (FIgnoreTimestampChainValidityForLevelDetection || (CertificateStatus == TSBCertificateValidity.cvOk))) ProcessorSignature.Level = 3;

                                // A signature still at level 2 also becomes 3 when any later
                                // signature of type 3 validated, with a good chain unless that is
                                // ignored. This reads the results of later signatures, which is
                                // why the default mode validates from last to first.
                                if (ProcessorSignature.Level == 2) {
                                    for (int j = Index + 1; j <= SignatureItems.Count - 1; j++) {
                                        TSBPDFProcessorSignature TmpSignature = GetSignatureList().GetSignature(j);

                                        if ((TmpSignature.GetSignatureType() == 3) && (TmpSignature.SignatureValidationResult == 0)
                                            && (FIgnoreTimestampChainValidityForLevelDetection || (TmpSignature.ChainValidationResult == 0))) {
                                            ProcessorSignature.Level = 3;
                                            break;
                                        }
                                    }
                                }

                                // Level 3 becomes 4 when every certificate, CRL and OCSP response
                                // the validator used, apart from the signing certificate, is
                                // present in the DSS. IsLongTerm follows whether the handler has
                                // timestamps. A valid later type-3 signature then lifts the level
                                // to 5.
                                if ((ProcessorSignature.Level == 3) && _ValidateCertificateChain(Validator, LocalAdvancedHandler, LocalAdvancedHandler.Certificates[CertificateIndex], true)) {
                                    ProcessorSignature.Level = 4;
                                    ProcessorSignature.IsLongTerm = LocalAdvancedHandler.TimestampCount > 0;

                                    for (int j = Index + 1; j <= SignatureItems.Count - 1; j++) {
                                        TSBPDFProcessorSignature TmpSignature = GetSignatureList().GetSignature(j);

                                        if ((TmpSignature.GetSignatureType() == 3) && (TmpSignature.SignatureValidationResult == 0)
                                            && (FIgnoreTimestampChainValidityForLevelDetection || (TmpSignature.ChainValidationResult == 0))) {
                                            ProcessorSignature.Level = 5;
                                            break;
                                        }
                                    }
                                }

                                // Levels 2, 3, 6 and 7, and level 4 when PreferLegacyLevels is on,
                                // are tested for level 8. That level requires all used data to be
                                // in the signature's revocation info or the DSS, plus a validated
                                // own timestamp, and a good timestamp chain unless that is
                                // ignored.
                                int Level = ProcessorSignature.Level;
                                bool LevelAllowsArchival = (Level == 2) || (Level == 3) || (Level == 6) || (Level == 7);

                                if (LevelAllowsArchival || (FPreferLegacyLevels && (ProcessorSignature.Level == 4))) {
                                    if (_ValidateCertificateChain(Validator, LocalAdvancedHandler, LocalAdvancedHandler.Certificates[CertificateIndex], false)
                                        && (LocalAdvancedHandler.TimestampCount > 0) && IsValidDocumentTimestamp
                                        && (FIgnoreTimestampChainValidityForLevelDetection || (CertificateStatus == TSBCertificateValidity.cvOk))) {
                                        ProcessorSignature.Level = 8;
                                        ProcessorSignature.IsLongTerm = true;
                                    }
                                }
                            }

                            ErrorDialog = new bool[] { false };

                            // Reports the signing certificate's subject together with the chain
                            // result and details just stored on the item.
                            ChainValidated(Index, ProcessorSignature.GetEntityLabel(), LocalAdvancedHandler.Certificates[CertificateIndex].SubjectRDN.SaveToDNString(), ProcessorSignature.ChainValidationResult, ProcessorSignature.GetChainValidationDetails(), ErrorDialog);
                            if (ErrorDialog[0]) ValidationHelper.RaiseReconsiderUnsupported();
                        }
                    }
                } else ProcessorSignature.ValidationResult = 1;
            } else
                if ((Signature.Handler is TElPDFPublicKeySecurityHandler) && FEnableOldSignatures) {
                    // Path for plain public-key handlers, taken only with EnableOldSignatures. It
                    // fires the same events as the advanced path but has no timestamp processing
                    // and no level changes, and the validator is not reloaded through
                    // _UpdateValidator.
                    TElPDFPublicKeySecurityHandler LocalHandler = Signature.Handler as TElPDFPublicKeySecurityHandler;

                    string IssuerDN = "";
                    byte[] SerialNumber = SBUtils.__Global.EmptyArray();
                    byte[] SubjectKeyIdentifier = SBUtils.__Global.EmptyArray();

                    // Signer identity comes from the signer certificate for PKCS7 SHA1 signatures,
                    // otherwise from the first CertID. The key identifier is read only when the
                    // extensions' Included mask has the 2 flag.
                    if ((LocalHandler.SignatureType == TSBPDFPublicKeySignatureType.pstPKCS7SHA1) && (LocalHandler.GetSignerCertificate() != null)) {
                        IssuerDN = LocalHandler.GetSignerCertificate().IssuerRDN.SaveToDNString();
                        SerialNumber = LocalHandler.GetSignerCertificate().SerialNumber;
                        if ((2 & LocalHandler.GetSignerCertificate().Extensions.Included) == 2) SubjectKeyIdentifier = LocalHandler.GetSignerCertificate().Extensions.SubjectKeyIdentifier.KeyIdentifier;
                    } else if (LocalHandler.CertIDCount > 0) {
                        IssuerDN = LocalHandler.get_CertIDs(0).Issuer.SaveToDNString();
                        SerialNumber = LocalHandler.get_CertIDs(0).SerialNumber;
                        SubjectKeyIdentifier = LocalHandler.get_CertIDs(0).SubjectKeyIdentifier;
                    }

                    bool[] LocalValidateSignature = { true };
                    bool[] LocalValidateChain = { true };
                    SignatureFound(Index, ProcessorSignature.GetEntityLabel(), IssuerDN, SerialNumber, SubjectKeyIdentifier, ProcessorSignature.CertificateIndex >= 0, LocalValidateSignature, LocalValidateChain);
                    bool ValidateSignature = LocalValidateSignature[0];
                    bool DoChainValidation = LocalValidateChain[0];

                    if (ValidateSignature) {
                        try {
                            NotifyHook(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", Signature);
                            NotifyHook(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", LocalHandler);

                            bool IsValidSignature = Signature.Validate(true) && Signature.IsDocumentSigned();
                            ProcessorSignature.UsePSS = false;
                            // Handler certificates are appended to the item's indices on every
                            // validation, and only when Validate does not throw.
                            ProcessorSignature.CertIndices = ValidationHelper.Concat(ProcessorSignature.CertIndices, AddCertificates((TElCustomCertStorage)LocalHandler.Certificates), true);
                            if (IsValidSignature) ProcessorSignature.ValidationResult = 0; else ProcessorSignature.ValidationResult = 2;
                        } catch (Exception) {
                            ProcessorSignature.ValidationResult = 4;
                        }

                        bool[] ErrorDialog = { false };

                        SignatureValidated(Index, ProcessorSignature.GetEntityLabel(), IssuerDN, SerialNumber, SubjectKeyIdentifier, ProcessorSignature.ValidationResult, ErrorDialog);
                        if (ErrorDialog[0]) ValidationHelper.RaiseReconsiderUnsupported();

                        DateTime ChainVerificationTime = SBDateUtils.__Global.EmptyDateTime();

                        if (DoChainValidation) {
                            // Chain time is ValidationMoment when set, otherwise the signing time,
                            // otherwise now. No timestamps are considered on this path.
                            if (!SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment)) ChainVerificationTime = ValidationMoment; else
                                if (SBDateUtils.__Global.IsEmptyDateTime(ChainVerificationTime)) {
                                    if (!SBDateUtils.__Global.IsEmptyDateTime(ProcessorSignature.SigningTime)) ChainVerificationTime = ProcessorSignature.SigningTime; else ChainVerificationTime = SBDateUtils.__Global.DateTimeUtcNow();
                                }

                            int CertificateIndex = -1;
                            if (LocalHandler.SignatureType != TSBPDFPublicKeySignatureType.pstPKCS7SHA1) {
                                if (LocalHandler.CertIDCount > 0) {
                                    TElCertificateLookup CertificateLookup = new TElCertificateLookup((TSBComponentBase)null);

                                    try {
                                        CertificateLookup.Criteria = 0;
                                        CertificateLookup.Options = 2;

                                        if (LocalHandler.get_CertIDs(0).IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier) {
                                            CertificateLookup.SubjectKeyIdentifier = LocalHandler.get_CertIDs(0).SubjectKeyIdentifier;
                                            CertificateLookup.Criteria = 128;
                                        } else {
                                            CertificateLookup.IssuerRDN.Assign(LocalHandler.get_CertIDs(0).Issuer);
                                            CertificateLookup.SerialNumber = LocalHandler.get_CertIDs(0).SerialNumber;
                                            CertificateLookup.Criteria = 1025;
                                        }

                                        CertificateIndex = LocalHandler.Certificates.FindFirst(CertificateLookup);
                                    } finally {
                                        object LocalObj = CertificateLookup;
                                        SharedUtils.Free(ref LocalObj);
                                    }
                                }
                            } else
                                if (LocalHandler.Certificates.ChainCount > 0) CertificateIndex = LocalHandler.Certificates.get_Chains(0);

                            if (CertificateIndex > -1) {
                                NotifyHook(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", LocalHandler);
                                NotifyHook(0, "PDFProcessor.BeforeValidateChain.Validator", Validator);
                                // The chain check uses whatever the validator already holds, since
                                // this path does not clear or reload it.
                                Validator.Validate(LocalHandler.Certificates[CertificateIndex], (TElCustomCertStorage)null, false, ChainVerificationTime, ref ChainStatus, ref ChainVerificationResult);
                                ProcessorSignature.SetChainValidationResult(Validator, ChainStatus, ChainVerificationResult);

                                ErrorDialog = new bool[] { false };
                                ChainValidated(Index, ProcessorSignature.GetEntityLabel(), LocalHandler.Certificates[CertificateIndex].SubjectRDN.SaveToDNString(), ProcessorSignature.ChainValidationResult, ProcessorSignature.GetChainValidationDetails(), ErrorDialog);
                                if (ErrorDialog[0]) ValidationHelper.RaiseReconsiderUnsupported();
                            }
                        }
                    } else ProcessorSignature.ValidationResult = 1;
                } else SharedUtils.Raise(0x190000A, "Security handler not found");

            // Any failed signature clears SignaturesValid. Nothing here sets it back to true, so
            // the aggregate stays false until the next full run.
            if (ProcessorSignature.SignatureValidationResult != 0) SignaturesValid = false;
        }

        /// <summary>
        /// Validates every signature with one freshly configured validator, then frees it and
        /// restores ValidationMoment in finally, even on error. Legacy mode goes first to last with
        /// the caller's moment. Otherwise the order is last to first: before each signature,
        /// ValidationMoment is reset and then moved to the timestamp time of the nearest later
        /// fully valid signature, if that time is earlier. Example: signature 1 validated with
        /// timestamp time T, so signature 0 is checked at T when the moment is empty or later than
        /// T.
        /// </summary>
        protected void _ValidateSignatures() {
            // Starts true, and _ValidateSignature clears it on any failure.
            SignaturesValid = true;
            // The caller's moment is saved so the per-signature adjustments below do not leak out
            // of this method.
            DateTime FValidationMoment = ValidationMoment;

            FSignatureValidator = new TElX509CertificateValidator();

            try {
                ValidatorSettings.Apply(FSignatureValidator);

                if (SBCertValidator.__Global.G_UseLegacyAdESValidation) {
                    for (int i = 0; i <= FPDF.SignatureCount - 1; i++) {
                        _ValidateSignature(i, FSignatureValidator);
                    }
                } else {
                    for (int i = FPDF.SignatureCount - 1; i >= 0; i += -1) {
                        ValidationMoment = FValidationMoment;
                        // Only the nearest later signature that validated and has a timestamp time
                        // is considered; break stops the scan after it, even if that time did not
                        // replace the moment.
                        for (int j = i + 1; j <= FPDF.SignatureCount - 1; j++) {
                            TSBPDFProcessorSignature TmpSignature = ((TSBPDFProcessorSignatureList)(object)SignatureItems).GetSignature(j);

                            if ((TmpSignature.SignatureValidationResult == 0) && (TmpSignature.Validity == 0) && !SBDateUtils.__Global.IsEmptyDateTime(TmpSignature.TimestampTime)) {
                                if (SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment)
                                    || SBDateUtils.__Global.DateTimeAfter(ValidationMoment, TmpSignature.TimestampTime)) {
                                    ValidationMoment = TmpSignature.TimestampTime;
                                }

                                break;
                            }
                        }

                        _ValidateSignature(i, FSignatureValidator);
                    }
                }
            } finally {
                ValidatorSettings.Release(FSignatureValidator);

                object Obj = FSignatureValidator;
                SharedUtils.Free(ref Obj);
                FSignatureValidator = (TElX509CertificateValidator)Obj;

                ValidationMoment = FValidationMoment;
            }
        }

        /// <summary>
        /// Adds each non-null CRL in the revocation info through AddCRL and returns the resulting
        /// indices, trimmed to the number added. Null info gives an empty array. Example: three
        /// slots with the second null give a two-element array.
        /// </summary>
        protected int[] _UpdateRevocationInfocrlLs(TElPDFPublicKeyRevocationInfo RevocationInfo) {
            int[] Result;

            if (RevocationInfo == null) {
                Result = new int[0];
                return Result;
            }

            Result = new int[RevocationInfo.CRLCount];
            int Index = 0;

            for (int i = 0; i <= RevocationInfo.CRLCount - 1; i++) {
                TElAbstractCRL CRL = RevocationInfo[i];

                if (CRL == null) {
                    continue;
                }

                Result[Index] = AddCRL(CRL);
                Index++;
            }

            Array.Resize(ref Result, Index);
            return Result;
        }

        /// <summary>
        /// Parses each stored OCSP response into one reused TElOCSPResponse and adds it. A response
        /// that fails to load, or that AddOCSPResponse reports with a negative index, is skipped.
        /// The array is trimmed to the number kept, and the reused object is freed in finally.
        /// </summary>
        protected int[] _UpdateRevocationInfoResponses(TElPDFPublicKeyRevocationInfo RevocationInfo) {
            int[] Result;

            if (RevocationInfo == null) {
                Result = new int[0];
                return Result;
            }

            Result = new int[RevocationInfo.OCSPResponseCount];
            int Index = 0;

            TElOCSPResponse LocalResponse = new TElOCSPResponse();

            try {
                for (int i = 0; i <= RevocationInfo.OCSPResponseCount - 1; i++) {
                    int Status;

                    try {
                        byte[] Data = RevocationInfo.get_OCSPResponses(i);
                        // Null data is passed with length 0 instead of being dereferenced, and the
                        // resulting load failure, if any, is caught below.
                        LocalResponse.Load(Data, 0, Data != null ? Data.Length : 0);
                        Status = AddOCSPResponse(LocalResponse);
                    } catch (Exception) {
                        Status = -1;
                    }

                    if (Status < 0) {
                        continue;
                    }

                    Result[Index] = Status;
                    Index++;
                }
            } finally {
                object LocalObj = LocalResponse;
                SharedUtils.Free(ref LocalObj);
            }

            Array.Resize(ref Result, Index);
            return Result;
        }

        /// <summary>
        /// Mirrors one advanced signature into the shared lists. It records the signer certificate;
        /// the certificates, CRLs and OCSP responses from the handler, its VRI revocation info and
        /// its CMS; the timestamps; the hash algorithm; custom attributes; and document-timestamp
        /// details. The index arrays tie the signature to its entries in those shared lists.
        /// </summary>
        protected void _PopulateSignature(TSBPDFProcessorSignature ProcessorSignature, TElPDFAdvancedPublicKeySecurityHandler Handler, int StorageIndex) {
            AssignSigningCertificate(ProcessorSignature, Handler.GetSignerCertificate());
            ProcessorSignature.CertIndices = AddCertificates((TElCustomCertStorage)Handler.Certificates);

            if (Handler.VRIRevocationInfo != null) ProcessorSignature.CertIndices = ValidationHelper.Concat(ProcessorSignature.CertIndices, AddCertificates((TElCustomCertStorage)Handler.VRIRevocationInfo.Certificates), true);

            ProcessorSignature.CRLIndices = _UpdateRevocationInfocrlLs(Handler.RevocationInfo);
            if (Handler.VRIRevocationInfo != null) ProcessorSignature.CRLIndices = ValidationHelper.Concat(ProcessorSignature.CRLIndices, _UpdateRevocationInfocrlLs(Handler.VRIRevocationInfo), true);

            ProcessorSignature.OCSPIndices = _UpdateRevocationInfoResponses(Handler.RevocationInfo);
            if (Handler.VRIRevocationInfo != null) ProcessorSignature.OCSPIndices = ValidationHelper.Concat(ProcessorSignature.OCSPIndices, _UpdateRevocationInfoResponses(Handler.VRIRevocationInfo), true);

            if (Handler.CMS != null) {
                ProcessorSignature.CRLIndices = ValidationHelper.Concat(ProcessorSignature.CRLIndices, AddCRLs((TElCustomCRLStorage)Handler.CMS.CRLs), true);
                ProcessorSignature.OCSPIndices = ValidationHelper.Concat(ProcessorSignature.OCSPIndices, AddOCSPResponses(Handler.CMS.OCSPResponses), true);
            }

            // Timestamps are added CMS first and VRI last. _ValidateSignature relies on this order
            // when pairing labelled timestamps with the handler's timestamps.
            if ((Handler.CMS.SignatureCount > 0) && (Handler.CMS[0].TimestampCount > 0)) {

                for (int i = 0; i <= Handler.CMS[0].TimestampCount - 1; i++) {
                    AddTimestamp(StorageIndex, Handler.CMS[0].get_Timestamps(i).Info, 3);
                }

                ProcessorSignature.HasTimestamp = true;
            } else {
                ProcessorSignature.HasTimestamp = false;
            }

            if (Handler.VRITimestamp != null) {
                AddTimestamp(StorageIndex, Handler.VRITimestamp, 3);
                ProcessorSignature.HasTimestamp = true;
            }

            ProcessorSignature.HashAlgorithm = ValidationUtils.HashAlgorithmToString(Handler.HashAlgorithm);

            if (Handler.CMS.SignatureCount > 0) {
                // Attribute errors are swallowed, so a malformed attribute cannot stop loading.
                // One name-value list is reused for both packs, and _MirrorPKCS7AttributePack
                // clears it each time.
                if ((Handler.CMS[0].CustomSignedAttributes.Count > 0) || (Handler.CMS[0].CustomUnsignedAttributes.Count > 0)) {

                    try {
                        TSBNameValueList LocalString = new TSBNameValueList(null, null);
                        try {
                            ProcessorSignature.SignedAttributes = _MirrorPKCS7AttributePack(LocalString, Handler.CMS[0].CustomSignedAttributes);
                            ProcessorSignature.UnsignedAttributes = _MirrorPKCS7AttributePack(LocalString, Handler.CMS[0].CustomUnsignedAttributes);
                        } finally {
                            object LocalObj = LocalString;
                            SharedUtils.Free(ref LocalObj);
                        }
                    } catch (Exception) {
                    }
                }
            }

            if (Handler.PAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp) {
                ProcessorSignature.TimestampTimeString = SharedUtils.DateTimeToString(Handler.DocumentTimestamp.Time);

                if (Handler.DocumentTimestamp.TSANameSet && !Handler.DocumentTimestamp.TSAName.IsEmpty) {
                    // Only a TSA name given as a URI is kept; every other name form becomes an
                    // empty string.
                    if (Handler.DocumentTimestamp.TSAName.NameType == TSBGeneralName.gnUniformResourceIdentifier) ProcessorSignature.TimestampTsaName = Handler.DocumentTimestamp.TSAName.UniformResourceIdentifier; else ProcessorSignature.TimestampTsaName = "";
                } else {
                    ProcessorSignature.TimestampTsaName = "";
                }

                // Accuracy is combined into microseconds. Example: 1 s, 5 ms and 20 µs give
                // 1*1000000 + 5*1000 + 20 = 1005020. Without accuracy the value is 0.
                if (Handler.DocumentTimestamp.AccuracySet) ProcessorSignature.TimestampAccuracy = Handler.DocumentTimestamp.AccuracySec * 1000000 + Handler.DocumentTimestamp.AccuracyMilli * 1000 + Handler.DocumentTimestamp.AccuracyMicro; else ProcessorSignature.TimestampAccuracy = 0L;

                ProcessorSignature.TimestampSerialNumber = SBBufferUtils.__Global.BinaryToString(Handler.DocumentTimestamp.SerialNumber);
            }
        }

        /// <summary>
        /// Mirrors a plain public-key signature. The signer certificate is cloned into a new
        /// certificate item whose index is recorded, then the handler's certificates, CRLs and OCSP
        /// responses are added. This path never records timestamps.
        /// </summary>
        protected void _PopulateSignature(TSBPDFProcessorSignature ProcessorSignature, TElPDFPublicKeySecurityHandler Handler, int StorageIndex) {
            TElX509Certificate LocalCertificate = Handler.GetSignerCertificate();

            if (LocalCertificate != null) {
                TSBPDFProcessorCertificate CertificateItem = new TSBPDFProcessorCertificate();
                LocalCertificate.Clone(CertificateItem.GetCertificate(), false);
                ProcessorSignature.CertificateIndex = CertificateItems.Add(CertificateItem);

                ProcessorSignature.SignerSubjectRDN = LocalCertificate.SubjectRDN.SaveToDNString();
            }

            ProcessorSignature.CertIndices = AddCertificates((TElCustomCertStorage)Handler.Certificates);
            ProcessorSignature.CRLIndices = _UpdateRevocationInfocrlLs(Handler.RevocationInfo);
            ProcessorSignature.OCSPIndices = _UpdateRevocationInfoResponses(Handler.RevocationInfo);

            ProcessorSignature.HasTimestamp = false;

            ProcessorSignature.HashAlgorithm = ValidationUtils.HashAlgorithmToString(Handler.HashAlgorithm);
        }

        /// <summary>
        /// Appends the handler's revocation info to the signature's index lists. It copies that
        /// data and the DSS into FKnownCertificates, FKnownCRLs and the validator's OCSP responses.
        /// The known certificates and CRLs are re-added to the validator by _UpdateValidator for
        /// later signatures in the same run.
        /// </summary>
        protected void _MirrorCertFromHandler(TSBPDFProcessorSignature ProcessorSignature, TElPDFAdvancedPublicKeySecurityHandler Handler, TElX509CertificateValidator Validator) {
            ProcessorSignature.CertIndices = ValidationHelper.Concat(ProcessorSignature.CertIndices, AddCertificates((TElCustomCertStorage)Handler.RevocationInfo.Certificates), true);
            ProcessorSignature.CRLIndices = ValidationHelper.Concat(ProcessorSignature.CRLIndices, _UpdateRevocationInfocrlLs(Handler.RevocationInfo), true);
            ProcessorSignature.OCSPIndices = ValidationHelper.Concat(ProcessorSignature.OCSPIndices, _UpdateRevocationInfoResponses(Handler.RevocationInfo), true);

            Handler.RevocationInfo.Certificates.ExportTo(FKnownCertificates);
            Handler.DSSRevocationInfo.Certificates.ExportTo(FKnownCertificates);

            for (int i = 0; i <= Handler.RevocationInfo.CRLCount - 1; i++) {
                FKnownCRLs.Add(Handler.RevocationInfo[i]);
            }
            for (int i = 0; i <= Handler.DSSRevocationInfo.CRLCount - 1; i++) {
                FKnownCRLs.Add(Handler.DSSRevocationInfo[i]);
            }

            TElOCSPResponse LocalResponse = new TElOCSPResponse();
            try {
                // OCSP responses that fail to parse are skipped silently, so one bad entry does
                // not stop the rest from being added.
                for (int i = 0; i <= Handler.RevocationInfo.OCSPResponseCount - 1; i++) {
                    try {
                        byte[] Data = Handler.RevocationInfo.get_OCSPResponses(i);
                        LocalResponse.Load(Data, 0, Data != null ? Data.Length : 0);
                        Validator.AddKnownOCSPResponses(LocalResponse);
                    } catch (Exception) {
                    }
                }
                for (int i = 0; i <= Handler.DSSRevocationInfo.OCSPResponseCount - 1; i++) {
                    try {
                        byte[] Data = Handler.DSSRevocationInfo.get_OCSPResponses(i);
                        LocalResponse.Load(Data, 0, Data != null ? Data.Length : 0);
                        Validator.AddKnownOCSPResponses(LocalResponse);
                    } catch (Exception) {
                    }
                }
            } finally {
                object LocalObj = LocalResponse;
                SharedUtils.Free(ref LocalObj);
            }
        }

        /// <summary>
        /// Prepares the handler and validator for one signature. It copies the component's chain
        /// options onto the handler and sets its validation moment, using now when ValidationMoment
        /// is empty. It then clears every list in the validator and reloads trusted certificates,
        /// the handler's certificates, CRLs and OCSP responses from revocation info and DSS, and
        /// finally FKnownCertificates and FKnownCRLs.
        /// </summary>
        protected void _UpdateValidator(TElPDFAdvancedPublicKeySecurityHandler Handler, TElX509CertificateValidator Validator) {
            Handler.ForceCompleteChainValidation = ForceCompleteChainValidation;
            Handler.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
            Handler.OfflineMode = OfflineMode;

            Handler.DeepValidation = false;

            if (!SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment)) Handler.ValidationMoment = ValidationMoment; else Handler.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();

            UpdateTrustSettings();

            // The clears come first, so data from a previous signature survives only through the
            // known stores added at the end.
            Validator.ClearTrustedCertificates();
            Validator.ClearBlockedCertificates();
            Validator.ClearKnownCertificates();
            Validator.ClearKnownCRLs();
            Validator.ClearKnownOCSPResponses();
            AddTrustedCertificates(Validator);

            Validator.AddKnownCertificates((TElCustomCertStorage)Handler.Certificates);

            // CRLs go into the shared CRLStorage, which is then handed to the validator as a
            // whole.
            for (int i = 0; i <= Handler.RevocationInfo.CRLCount - 1; i++) {
                CRLStorage.Add(Handler.RevocationInfo[i]);
            }
            for (int i = 0; i <= Handler.DSSRevocationInfo.CRLCount - 1; i++) {
                CRLStorage.Add(Handler.DSSRevocationInfo[i]);
            }

            Validator.AddKnownCRLs((TElCustomCRLStorage)CRLStorage);

            TElOCSPResponse Response = new TElOCSPResponse();
            try {
                for (int i = 0; i <= Handler.RevocationInfo.OCSPResponseCount - 1; i++) {
                    try {
                        byte[] Data = Handler.RevocationInfo.get_OCSPResponses(i);
                        Response.Load(Data, 0, Data != null ? Data.Length : 0);
                        Validator.AddKnownOCSPResponses(Response);
                    } catch (Exception) {}
                }

                for (int i = 0; i <= Handler.DSSRevocationInfo.OCSPResponseCount - 1; i++) {
                    try {
                        byte[] Data = Handler.DSSRevocationInfo.get_OCSPResponses(i);
                        Response.Load(Data, 0, Data != null ? Data.Length : 0);
                        Validator.AddKnownOCSPResponses(Response);
                    } catch (Exception) {}
                }
            } finally {
                object LocalObj = Response;
                SharedUtils.Free(ref LocalObj);
            }

            Validator.AddKnownCertificates((TElCustomCertStorage)FKnownCertificates);
            Validator.AddKnownCRLs((TElCustomCRLStorage)FKnownCRLs);
        }

        /// <summary>
        /// Makes the signature store a TSBPDFProcessorSignatureList, which the casts in
        /// _ValidateSignature, _ValidateSignatures and GetSignatureList expect.
        /// </summary>
        protected override TSBSignatureListBase CreateSignatureList() {
            return new TSBPDFProcessorSignatureList();
        }

        public TSBPDFProcessorEncryption GetEncryption() {
            return FSecurity;
        }

        public TSBPDFProcessorAttachmentList GetAttachments() {
            return FAttachmentList;
        }

        public TSBPDFProcessorPageInfoList GetPages() {
            return FPageInfoList;
        }

        /// <summary>
        /// Saves attachment Index into a memory buffer, rewinds it and passes it to
        /// StreamUtils.WriteOutput with the given file name and stream, returning what that call
        /// returns. Raises when no document is open or Index is outside 0..AttachedFileCount-1.
        /// Example: with 3 attachments, indices 0 to 2 work and 3 raises.
        /// </summary>
        public byte[] SaveAttachment(int Index, string FileName, Stream Output) {
            if (FPDF == null) SharedUtils.Raise(0x100003, "Invalid component state");
            if ((Index < 0) || (Index >= FPDF.AttachedFileCount)) SharedUtils.Raise(0x100001, "Index out of bounds");

            MemoryStream Buffer = new MemoryStream();
            try {
                FPDF.get_AttachedFiles(Index).Save(Buffer);
                // Without rewinding, the output step would start reading at the end of the buffer
                // and get nothing.
                Buffer.Position = 0L;
                return StreamUtils.WriteOutput(Buffer, FileName, Output, TempPath);
            } finally {
                object LocalObj = Buffer;
                SharedUtils.Free(ref LocalObj);
            }
        }

        /// <summary>
        /// Copies one attachment's metadata into a new list item. A non-empty Unicode file name
        /// takes precedence over the plain one.
        /// </summary>
        public void _MirrorAttachedFile(TElPDFFileAttachment Attachment) {
            TSBPDFProcessorAttachment Item = new TSBPDFProcessorAttachment();

            if (!string.IsNullOrEmpty(Attachment.UnicodeFilename)) Item.SetFileName(Attachment.UnicodeFilename); else Item.SetFileName(Attachment.Filename);
            Item.SetDescription(Attachment.Description);
            Item.SetSubType(Attachment.SubType);
            Item.SetSize(Attachment.Size);
            Item.SetCreationDate(Attachment.CreationDate);
            Item.SetModificationDate(Attachment.ModificationDate);
            Item.SetRelationship(Attachment.AssociatedFileRelationshipName);

            FAttachmentList.Add(Item);
        }

        public string GetPassword() {
            return FOwnerPassword;
        }

        public void SetPassword(string Value) {
            FOwnerPassword = Value;
        }

        public TSBPDFProcessorCertificate GetDecryptionCertificate() {
            return FDecryptionCertificate;
        }

        /// <summary>
        /// Frees any previous copy and stores a clone of Value's certificate in a new object owned
        /// by this component. Null only clears the current certificate.
        /// </summary>
        public void SetDecryptionCertificate(TSBPDFProcessorCertificate Value) {
            object Obj = FDecryptionCertificate;
            SharedUtils.Free(ref Obj);
            FDecryptionCertificate = (TSBPDFProcessorCertificate)Obj;

            if (Value != null) {
                FDecryptionCertificate = new TSBPDFProcessorCertificate();
                Value.GetCertificate().Clone(FDecryptionCertificate.GetCertificate(), true);
            }
        }

        public TSBPDFProcessorSignatureList GetSignatureList() {
            return (TSBPDFProcessorSignatureList)(object)SignatureStore;
        }

        /// <summary>
        /// Serves PDF-specific settings by name, case-insensitively, and defers all other names to
        /// the base class. PageInfo and EmptySignatureField keys match by prefix and go to
        /// PDFUtils. XMPMetadataContent and DocumentVersion report an empty string when no document
        /// is open.
        /// </summary>
        protected override string GetConfigValue(string Name) {
            if (SBStrUtils.__Global.StringStartsWith(Name, "PageInfo", true)) return PDFUtils.GetPageInfoValue(FPDF, Name);
            else if (SBStrUtils.__Global.StringStartsWith(Name, "EmptySignatureField", true)) return PDFUtils.GetEmptySignatureFieldValue(FPDF, Name);
            else if (SharedUtils.SameText(Name, "XMPMetadataContent")) {
                if (FPDF == null) return GetConfigConverter().Format(""); else return GetConfigConverter().Format(FPDF.XMPMetadataContent);
            }
            else if (SharedUtils.SameText(Name, "EnableOldSignatures")) return GetConfigConverter().Format(FEnableOldSignatures);
            else if (SharedUtils.SameText(Name, "HardenedKeyGeneration")) return GetConfigConverter().Format(FSecurity.HardenedKeyGeneration);
            else if (SharedUtils.SameText(Name, "RC4KeyBits")) return GetConfigConverter().Format((long)FSecurity.RC4KeyBits);
            else if (SharedUtils.SameText(Name, "EncryptionHandlerName")) return GetConfigConverter().Format(FSecurity.EncryptionHandlerName);
            else if (SharedUtils.SameText(Name, "ReassembleMode")) return GetConfigConverter().Format(FReassembleMode);
            else if (SharedUtils.SameText(Name, "DocumentVersion")) {
                if (FPDF == null) return GetConfigConverter().Format(""); else return GetConfigConverter().Format(PDFUtils.VersionToString(FPDF.DocumentVersion));
            }
            else if (SharedUtils.SameText(Name, "PreferLegacyLevels")) return GetConfigConverter().Format(FPreferLegacyLevels);
            else if (SharedUtils.SameText(Name, "IgnoreTimestampChainValidityForLevelDetection")) return GetConfigConverter().Format(FIgnoreTimestampChainValidityForLevelDetection);
            else return base.GetConfigValue(Name);
        }

        /// <summary>
        /// XMPMetadataContent and DocumentVersion need an open document and throw otherwise. The
        /// other settings are stored in fields and take effect when the code reading them next
        /// runs.
        /// </summary>
        protected override void SetConfigValue(string Name, string Value) {
            if (SharedUtils.SameText(Name, "XMPMetadataContent")) {
                if (FPDF != null) FPDF.XMPMetadataContent = GetConfigConverter().ParseRawString(Value); else throw new ESBComponentError(0x100003, "The document is not opened");
            } else if (SharedUtils.SameText(Name, "EnableOldSignatures")) {
                FEnableOldSignatures = GetConfigConverter().ParseBool(Value);
            } else if (SharedUtils.SameText(Name, "ReassembleMode")) {
                string Mode = GetConfigConverter().ParseString(Value);
                // Example: "Hybrid" passes because the comparison ignores case, while "partial"
                // throws and leaves the mode unchanged.
                if (!SharedUtils.SameText(Mode, "disabled") && !SharedUtils.SameText(Mode, "auto") && !SharedUtils.SameText(Mode, "hybrid") && !SharedUtils.SameText(Mode, "enabled")) throw new ESBComponentError(0x100004, "Invalid value");
                FReassembleMode = Mode;
            } else if (SharedUtils.SameText(Name, "DocumentVersion")) {
                if (FPDF != null) FPDF.DocumentVersion = PDFUtils.StringToVersion(GetConfigConverter().ParseString(Value)); else throw new ESBComponentError(0x100003, "The document is not opened");
            } else if (SharedUtils.SameText(Name, "PreferLegacyLevels")) {
                FPreferLegacyLevels = GetConfigConverter().ParseBool(Value);
            } else if (SharedUtils.SameText(Name, "IgnoreTimestampChainValidityForLevelDetection")) {
                FIgnoreTimestampChainValidityForLevelDetection = GetConfigConverter().ParseBool(Value);
            } else base.SetConfigValue(Name, Value);
        }

        /// <summary>
        /// RemoveEmptySignatureField reads optional Index and UnsignKind parameters. Without Index,
        /// or with one that does not parse, every empty signature field is removed; otherwise only
        /// that field. UnsignKind names or digits map to 0, 1 or 2, and unknown values keep 0.
        /// </summary>
        protected override string DoAction(string ActionID, TSBParamList Params) {
            if (SharedUtils.SameText(ActionID, "RemoveEmptySignatureField")) {
                if (FPDF == null) SharedUtils.Raise(0x100003, "The document is not opened");

                int FieldIndex = -1;
                short UnsignKind = 0;

                for (int i = 0; i <= Params.Count - 1; i++) {
                    if (SharedUtils.SameText(Params.GetItem(i).GetName(), "Index")) {
                        // An unparsable value falls back to -1, which selects the remove-all
                        // branch below.
                        FieldIndex = (int)SharedUtils.StrToInt64Def(Params.GetItem(i).GetValue(), -1L);
                    } else if (SharedUtils.SameText(Params.GetItem(i).GetName(), "UnsignKind")) {
                        string Kind = Params.GetItem(i).GetValue();
                        if (SharedUtils.SameText(Kind, "uskFull") || SharedUtils.SameText(Kind, "uskDefault") || SharedUtils.SameText(Kind, "0") || SharedUtils.SameText(Kind, "1")) UnsignKind = 0;
                        else if (SharedUtils.SameText(Kind, "uskKeepField") || SharedUtils.SameText(Kind, "2")) UnsignKind = 1;
                        else if (SharedUtils.SameText(Kind, "uskKeepAppearance") || SharedUtils.SameText(Kind, "3")) UnsignKind = 2;
                    }
                }

                if (FieldIndex == -1) {
                    // Always removing index 0 ends only when the count reaches zero, so the loop
                    // relies on each removal reducing EmptySignatureFieldCount.
                    while (FPDF.EmptySignatureFieldCount > 0) {
                        FPDF.RemoveEmptySignatureField(0, UnsignKind);
                    }
                } else FPDF.RemoveEmptySignatureField(FieldIndex, UnsignKind);

                return "";
            } else return base.DoAction(ActionID, Params);
        }

        /// <summary>
        /// The base state is reset first, then the PDF-specific state.
        /// </summary>
        protected override void Reset() {
            base.Reset();
            _PDFInitialize();
        }

        /// <summary>
        /// For kind "DSS", the InfoType mask may request only certificates (256), CRLs (512) and
        /// OCSP responses (1024); any of the other checked bits raises. Example: 256|1024 selects
        /// the DSS certificates and OCSP responses. Other kinds go to the base class.
        /// </summary>
        protected override void SelectInfo(string Kind, int InfoType) {
            if (SharedUtils.SameText(Kind, "DSS")) {
                if (((InfoType & 1) > 0) || ((InfoType & 2) > 0) || ((InfoType & 4) > 0) || ((InfoType & 8) > 0) || ((InfoType & 16) > 0) || ((InfoType & 28672) > 0)) SharedUtils.RaiseFmt(0x100001, "Invalid value of parameter \"{0}\"", new object[] { "InfoType" });

                if ((InfoType & 256) > 0) _SelectCertificates(FDSSCertificates);
                if ((InfoType & 512) > 0) _SelectCRLs(FDSSCRLs);
                if ((InfoType & 1024) > 0) _SelectOCSPResponses(FDSSOCSPResponses);
            } else base.SelectInfo(Kind, InfoType);
        }

        /// <summary>
        /// Frees every object the component owns, including an owned input stream. Temp files are
        /// deleted before the list of their names is freed, and the base Destroy runs last.
        /// </summary>
        public override void Destroy() {
            object Obj = FDecryptionCertificate;
            SharedUtils.Free(ref Obj);
            FDecryptionCertificate = (TSBPDFProcessorCertificate)Obj;

            Obj = FValidationCertStorage;
            SharedUtils.Free(ref Obj);
            FValidationCertStorage = (TElCustomCertStorage)Obj;

            Obj = FKnownCertificates;
            SharedUtils.Free(ref Obj);
            FKnownCertificates = (TElMemoryCertStorage)Obj;

            Obj = FKnownCRLs;
            SharedUtils.Free(ref Obj);
            FKnownCRLs = (TElMemoryCRLStorage)Obj;

            Obj = FPDF;
            SharedUtils.Free(ref Obj);
            FPDF = (TElPDFDocument)Obj;

            Obj = FSecurity;
            SharedUtils.Free(ref Obj);
            FSecurity = (TSBPDFProcessorEncryption)Obj;

            Obj = FAttachmentList;
            SharedUtils.Free(ref Obj);
            FAttachmentList = (TSBPDFProcessorAttachmentList)Obj;

            Obj = FPageInfoList;
            SharedUtils.Free(ref Obj);
            FPageInfoList = (TSBPDFProcessorPageInfoList)Obj;

            if (FFileOwned) {
                Obj = FFile;
                SharedUtils.Free(ref Obj);
            }

            FFile = null;
            FFileOwned = false;

            PDFUtils.DeleteTempFiles(FTempFiles);

            Obj = FTempFiles;
            SharedUtils.Free(ref Obj);
            FTempFiles = (TElStringList)Obj;

            base.Destroy();
        }

        /// <summary>
        /// The three wrappers choose SaveAttachment's output: returned bytes only, a named file, or
        /// a caller's stream.
        /// </summary>
        public byte[] GetAttachmentBytes(int Index) {
            return SaveAttachment(Index, "", null);
        }

        public void SaveAttachmentToFile(int Index, string FileName) {
            SaveAttachment(Index, FileName, null);
        }

        public void SaveAttachmentToStream(int Index, Stream Output) {
            SaveAttachment(Index, "", Output);
        }

        /// <summary>
        /// Revalidates one signature, chosen by label, with a fresh validator. It does not reset
        /// SignaturesValid to true, so a failure clears it and a success keeps the earlier
        /// aggregate. It also skips the backward adjustment of ValidationMoment that
        /// _ValidateSignatures performs.
        /// </summary>
        [MethodAlias("Revalidate")]
        public void Revalidate(string SigLabel) {
            if (FPDF == null) SharedUtils.Raise(0x100003, "The document is not opened");

            int Index = SignatureItems.IndexOfID(ValidationHelper.ParseEntityID(SigLabel));
            if (Index < 0) ValidationHelper.RaiseEntityNotFound();
            if ((Index < 0) || (Index >= SignatureItems.Count)) SharedUtils.Raise(0x100001, "Index out of bounds");

            FSignatureValidator = new TElX509CertificateValidator();
            try {
                ValidatorSettings.Apply(FSignatureValidator);
                _ValidateSignature(Index, FSignatureValidator);
                if (SignatureItems.GetItem(Index).SignatureValidationResult != 0) SignaturesValid = false;
            } finally {
                ValidatorSettings.Release(FSignatureValidator);

                object Obj = FSignatureValidator;
                SharedUtils.Free(ref Obj);
                FSignatureValidator = (TElX509CertificateValidator)Obj;
            }
        }

        public override TSBConfig.Converter GetConfigConverter() {
            return PDFProcessorClassInfo.Instance;
        }

        /// <summary>
        /// Fills the selected list with the items at the given indices and makes it the current
        /// list. Negative indices are skipped and a null array selects nothing. The CRL and OCSP
        /// variants below work the same way.
        /// </summary>
        private void _SelectCertificates(int[] Indices) {
            SelectedCertificates.Clear();
            CurrentCertificates = SelectedCertificates;

            int Count = (Indices != null) ? Indices.Length : 0;
            for (int i = 0; i <= Count - 1; i++) {
                if (Indices[i] >= 0) SelectedCertificates.AddItem(CertificateItems.ItemAt(Indices[i]));
            }
        }

        private void _SelectCRLs(int[] Indices) {
            SelectedCRLs.Clear();
            CurrentCRLs = SelectedCRLs;

            int Count = (Indices != null) ? Indices.Length : 0;
            for (int i = 0; i <= Count - 1; i++) {
                if (Indices[i] >= 0) SelectedCRLs.AddItem(CRLItems.ItemAt(Indices[i]));
            }
        }

        private void _SelectOCSPResponses(int[] Indices) {
            SelectedOCSPResponses.Clear();
            CurrentOCSPResponses = SelectedOCSPResponses;

            int Count = (Indices != null) ? Indices.Length : 0;
            for (int i = 0; i <= Count - 1; i++) {
                if (Indices[i] >= 0) SelectedOCSPResponses.AddItem(OCSPItems.ItemAt(Indices[i]));
            }
        }

        /// <summary>
        /// Turns attributes into text, one entry per attribute: the OID string and the encoded
        /// value joined by "=", with entries separated by CRLF. Only the first value of each
        /// attribute is used, or an empty value when there is none. An attribute that fails is
        /// skipped.
        /// </summary>
        private string _MirrorPKCS7AttributePack(TSBNameValueList List, TElPKCS7Attributes Attributes) {
            List.GetItems().Clear();

            for (int i = 0; i <= Attributes.Count - 1; i++) {
                try {
                    byte[] Value;
                    if (Attributes.get_Values(i).Count > 0) Value = Attributes.get_Values(i)[0]; else Value = SharedUtils.EmptyArray();

                    List.Add(SBStrUtils.__Global.OIDToStr(Attributes.GetAttribute(i)), SharedUtils.EncodeBinary(Value, 0, Value != null ? Value.Length : 0));
                } catch (Exception) {
                }
            }

            return List.Join("", "=", "\r\n");
        }

        /// <summary>
        /// Reports whether every certificate, CRL and OCSP response the validator used in its last
        /// run is embedded in the document. With DSSOnly true, each must be in the DSS; with false,
        /// it may be in the signature's revocation info or the DSS. The signing certificate is
        /// exempt from the certificate check. Example: a CRL present only in RevocationInfo passes
        /// with false and fails with true.
        /// </summary>
        private bool _ValidateCertificateChain(TElX509CertificateValidator Validator, TElPDFAdvancedPublicKeySecurityHandler Handler, TElX509Certificate Certificate, bool DSSOnly) {
            bool Result = false;
            int i;

            for (i = 0; i <= Validator.UsedCertificates.Count - 1; i++) {
                if (!Certificate.Equals(Validator.UsedCertificates[i])
                    && (DSSOnly || (Handler.RevocationInfo.Certificates.IndexOf(Validator.UsedCertificates[i]) < 0))
                    && (Handler.DSSRevocationInfo.Certificates.IndexOf(Validator.UsedCertificates[i]) < 0)) {
                    return Result;
                }
            }

            for (i = 0; i <= Validator.UsedCRLs.Count - 1; i++) {
                if ((DSSOnly || !_RevocationInfoContainsCRL(Handler.RevocationInfo, Validator.UsedCRLs[i]))
                    && !_RevocationInfoContainsCRL(Handler.DSSRevocationInfo, Validator.UsedCRLs[i])) {
                    return Result;
                }
            }

            for (i = 0; i <= Validator.UsedOCSPResponses.Count - 1; i++) {
                if ((DSSOnly || !_RevocationInfoContainsOCSPResponse(Handler.RevocationInfo, Validator.UsedOCSPResponses[i] as TElOCSPResponse))
                    && !_RevocationInfoContainsOCSPResponse(Handler.DSSRevocationInfo, Validator.UsedOCSPResponses[i] as TElOCSPResponse)) {
                    return Result;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares size first and then full content, so equal sizes alone do not count as a match.
        /// </summary>
        private bool _RevocationInfoContainsCRL(TElPDFPublicKeyRevocationInfo RevocationInfo, TElAbstractCRL CRL) {
            bool Result = false;

            for (int i = 0; i <= RevocationInfo.CRLCount - 1; i++) {
                if ((RevocationInfo[i].CRLSize == CRL.CRLSize)
                 && SBBufferUtils.__Global.CompareContent(RevocationInfo[i].CRLBinary, CRL.CRLBinary)) {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Matches by comparing the parsed response with each stored response's bytes, stopping at
        /// the first match.
        /// </summary>
        private bool _RevocationInfoContainsOCSPResponse(TElPDFPublicKeyRevocationInfo RevocationInfo, TElOCSPResponse Response) {
            bool Result = false;

            for (int i = 0; i <= RevocationInfo.OCSPResponseCount - 1; i++) {
                if (Response.EqualsToBytes(RevocationInfo.get_OCSPResponses(i))) {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Describes the component type for the config machinery, and its single static Instance
        /// serves as the config converter. CreateInstance throws because the component is abstract.
        /// </summary>
        public class PDFProcessorClassInfo : TSBBlackboxComponent.ClassInfo {
            internal static readonly PDFProcessorClassInfo Instance;

            public PDFProcessorClassInfo() {
            }

            static PDFProcessorClassInfo() {
                Instance = new PDFProcessorClassInfo();
            }

            public override Type GetComponentType() {
                return typeof(TSBPDFProcessor);
            }

            public override object CreateInstance(object Owner, object Context) {
                throw new Exception("abstract method");
            }

            public override void Register() {
                base.Register();
            }

            public override void Unregister() {
                base.Unregister();
            }
        }
    }
}
