/*
 * Reads, decrypts and validates the signatures of the loaded PDF document (FPDFDocument) and
 * reports each step through abstract Raise methods that a subclass implements. Decryption first
 * obtains credentials through RaisePasswordRequest, repeating the request until a password or
 * recipient certificate fits, then decrypts the document and loads its permissions. LoadSignatures
 * must run before validation. It rebuilds SignatureList in document order, adds one TimestampList
 * entry per embedded or VRI timestamp tagged with its signature index, and gathers certificates,
 * CRLs and OCSP responses into the public stores. ValidateAllSignatures then lends one certificate
 * validator to every ValidateSignature call, which checks integrity, timestamps and the signer
 * chain, and revocation data exported after each advanced signature is offered to those checked
 * later. GetSetting exposes document timestamp details and custom attribute text as string
 * settings.
 */
using System;
using SBCertValidator;
using SBCMS;
using SBCustomCertStorage;
using SBOCSPClient;
using SBPAdES;
using SBPDF;
using SBPDFSecurity;
using SBPKCS7Utils;
using SBTSPClient;
using SBX509;

namespace CadesSigning {
    /// <summary>
    /// Derived classes supply all fifteen Raise methods. The fields below are protected internal,
    /// so derived code can read and change the stores directly as well as through the getters.
    /// </summary>
    public abstract class PdfSignatureProcessorBase : PdfDocumentBase {
        #region Property Implementers
        /// <summary>
        /// Set true when ValidateAllSignatures starts. LoadSignatures clears it, and so does any
        /// ValidateSignature call that leaves its signature's SignatureValidity nonzero, so after a
        /// full run it stays true only if no call cleared it.
        /// </summary>
        protected internal bool ValidationInProgress = false;
        protected internal CertificateCollection CertificateStore;
        protected internal ChainSettings CrlStore;
        protected internal CipherNode OcspStore;
        /// <summary>
        /// Revocation material that accumulates across signatures. UpdateSigRevInfoProperties
        /// exports each checked advanced signature's certificates and CRLs here, and
        /// PrepareSigValidation hands them to the validator for every signature checked afterwards.
        /// LoadSignatures does not empty these two stores.
        /// </summary>
        protected internal TElMemoryCertStorage FExtractedCerts;
        protected internal SBCRLStorage.TElMemoryCRLStorage FExtractedCrls;
        /// <summary>
        /// SignatureList[i] describes document signature i, because LoadSignatures adds exactly one
        /// wrapper per document signature in order, and ValidateSignature relies on this.
        /// TimestampList entries point back to their signature through a chain index.
        /// </summary>
        protected internal SignatureCollection SignatureList;
        protected internal TimestampCollection TimestampList = null;
        /// <summary>
        /// An empty date means the caller set no moment. Outside G_UseLegacyAdESValidation mode,
        /// ValidateAllSignatures rewrites this field for each signature and restores the caller's
        /// value afterwards. PrepareSigValidation and the chain checks read it.
        /// </summary>
        protected internal DateTime ValidationMoment;
        /// <summary>
        /// Supplies validator settings, known certificates and known CRLs to each validation. It
        /// receives the chain validity, reason and log text of the signature checked last. The
        /// constructor routes its events, and those of its ValidatorHost, to the Raise methods.
        /// </summary>
        protected internal CmsSignerState ValidationContextStore = null;
        protected internal TElX509CertificateValidator FValidator;
        /// <summary>
        /// Tried first as the owner password and then as the user password. A password request
        /// handler may replace it through SetPassword before the next try.
        /// </summary>
        protected internal string Password = "";
        /// <summary>
        /// A private copy made by SetRecipientCertificate. It counts as usable for decryption only
        /// when it has a private key and matches the first recipient info.
        /// </summary>
        protected internal CertificateInfo CurrentRecipientCertificate = null;
        /// <summary>
        /// Owned by this object. EnsureDecryptionCredentials rebuilds it for each public key
        /// decryption and hands it to the security handler as CertStorage, and Dispose frees it.
        /// </summary>
        protected internal TElCustomCertStorage FDecryptionCertStorage = null;
        /// <summary>
        /// Saves the custom attributes containing OID=Value pairs, separated by "\r\n". 
        /// </summary>
        protected internal string CustomSignedAttributesText;
        /// <summary>
        /// Saves the custom unsigned attributes containing OID=Value pairs, separated by "\r\n". 
        /// </summary>
        protected internal string CustomUnsignedAttributesText;
        #endregion

        #region Event Handlers
        /// <summary>
        /// The bool[] and int[] parameters act as by-reference slots. Callers create them with
        /// ErrorUtils.CreateFlag and read them back with ReadFlag after the call, so an
        /// implementation changes the outcome by writing into them.
        /// </summary>
        protected internal abstract void RaisePasswordRequest(bool AIsPKI, string AFriendlyName, byte[] AIssuer, byte[] ASKI, bool AForce, bool[] AContinue);
        protected internal abstract void RaiseOwnerPasswordRequest(string ALevel, string AMessage, bool[] AContinue);
        protected internal abstract void RaiseAttributeChanged(int AIndex, string ALevel, string AMessage);
        protected internal abstract void RaiseTimestampUpdated(int AIndex, string ALevel, string AMessage, string ACertificateSubject, int[] AReason);
        protected internal abstract void RaiseCertificateChanged(string ALevel, string AMessage, string ACertificateSubject, int[] AReason);
        protected internal abstract void RaiseRevocationChanged(string Level, bool[] Success);
        protected internal abstract void RaiseSignatureValueChanged(string AFriendlyName, string ASubjectRDN, string AIssuerRDN, byte[] ASKI, bool[] Valid);
        protected internal abstract void RaiseSignatureRemoved(string ACertIssuer);
        protected internal abstract void RaiseCrlChanged(string AIssuer, string ASubject);
        protected internal abstract void RaiseOcspChanged(int ASignatureIndex, string ACertIssuer);
        /// <summary>
        /// Both slots start true. Clearing IsIntegrityValid skips the whole check for the signature
        /// and leaves its code at 1. Clearing IsRecognized skips only the signer chain check.
        /// </summary>
        protected internal abstract void RaiseSignatureValidationStarted(int AIndex, string AIssuerRDN, byte[] ASerial, byte[] ASKI, bool AIsCertificatePresent, bool[] IsRecognized, bool[] IsIntegrityValid);
        protected internal abstract void RaiseSignatureValidated(int AIndex, string AIssuerRDN, byte[] ASerial, byte[] ASKI, int AIntegrityStatus);
        /// <summary>
        /// Same slot pattern for each timestamp entry. Clearing the integrity slot skips the
        /// timestamp signature check, and clearing the recognized slot skips the TSA chain check.
        /// </summary>
        protected internal abstract void RaiseTimestampValidationStarted(int AIndex, string AIssuerRDN, byte[] ASerial, byte[] ASKI, bool AIsCertificatePresent, bool[] AIsRecognized, bool[] AIsIntegrityValid);
        protected internal abstract void RaiseTimestampValidated(int AIndex, string AIssuerRDN, byte[] ASerial, byte[] ASKI, string AEntryPath, int AIntegrityStatus, int ACertValidity, int AValidityReason);
        protected internal abstract void RaiseChainValidated(int AIndex, string ASubject, int AValidity, int AChainValidationResult);
        #endregion

        /// <summary>
        /// Boxes the typed reference into an object so ErrorUtils.FreeAndNil can take it by ref,
        /// then casts it back. The caller's field ends up holding whatever that call leaves in the
        /// holder.
        /// </summary>
        private static void FreeAndNil<T>(ref T instance) where T : class {
            object holder = instance;
            ErrorUtils.FreeAndNil(ref holder);
            instance = (T)holder;
        }

        /// <summary>
        /// This method is intended for internal use only and is not documented fully.
        /// </summary>
        protected internal void HandleEncryptionChanged(object sender) {
            // Refreshes the encryption settings from the document's current handler before
            // credentials are requested, so the request works against the new encryption details.
            ApplyEncryptionInfo();
            EnsureDecryptionCredentials();
        }

        /// <summary>
        /// This method is intended for internal use only.
        /// </summary>
        protected internal void DecryptDocumentIfNeeded() {
            // Without a document there is nothing to decrypt, so the call does nothing.
            if (FPDFDocument == null)
                return;

            // An already decrypted document only needs its encryption details and permissions
            // reread; Decrypt is not called a second time.
            if (FPDFDocument.Decrypted) {
                ApplyEncryptionInfo();
                LoadDocumentPermissions();
            }
            else
                if (FPDFDocument.Encrypted) {
                    ApplyEncryptionInfo();

                    // Credentials must be on the handler before Decrypt runs. This call sets the
                    // password on a password handler, or attaches the recipient certificate
                    // storage on a public key handler.
                    EnsureDecryptionCredentials();

                    FPDFDocument.Decrypt(); //may raise an exception
                    // Permissions are loaded only if Decrypt returned normally, so a failed
                    // decryption leaves them as they were.
                    LoadDocumentPermissions();
                }
        }

        /// <summary>
        /// This method is intended for internal use only and is not documented fully.
        /// </summary>
        protected internal void EnsureDecryptionCredentials() {
            // Both credential paths below work on the handler the document currently has. A
            // handler of any other type falls through with no credentials set and no error raised.
            settings.SetEncryptionInfo(FPDFDocument.EncryptionHandler);

            if (FPDFDocument.EncryptionHandler is TElPDFPasswordSecurityHandler) {
                TElPDFPasswordSecurityHandler _PasswordHandler = FPDFDocument.EncryptionHandler as TElPDFPasswordSecurityHandler;
                //we start with the current password
                //if anyone wants to specify the password at the password request
                //it can. otherwise we throw an exception

                bool _Retry = false;
                // The stored Password is tried as the owner password first. Only if that fails is
                // it set as the user password and checked. Either success ends the search without
                // looping.
                _PasswordHandler.OwnerPassword = Password;
                if (_PasswordHandler.IsOwnerPasswordValid())
                    _Retry = true;
                else {
                    _PasswordHandler.UserPassword = Password;
                    _Retry = _PasswordHandler.IsUserPasswordValid();
                }

                // With a working password the request is still raised once, with AForce false, so
                // the handler is informed. Whatever it writes into the slot is never read.
                if (_Retry) {
                    bool[] _DataSent1 = ErrorUtils.CreateFlag(false);
                    RaisePasswordRequest(false, "", ErrorUtils.EmptyBytes(), ErrorUtils.EmptyBytes(), false, _DataSent1);
                }
                else
                    while(!_Retry) {
                        // Each round starts the continue slot at true and raises the request with
                        // AForce true, which gives the handler a chance to call SetPassword.
                        bool[] _DataSent2 = ErrorUtils.CreateFlag(true);
                        RaisePasswordRequest(false, "", ErrorUtils.EmptyBytes(), ErrorUtils.EmptyBytes(), true, _DataSent2);

                        // The slot is read before the recheck. If the handler left it true and the
                        // new Password still fails both checks, RaiseError follows. If it cleared
                        // the slot, the loop raises the request again.
                        bool _NeedNew = ErrorUtils.ReadFlag(_DataSent2);
                        // Re-reads the Password field because the request handler may have changed
                        // it. The same owner-then-user order as the first attempt applies.
                        _PasswordHandler.OwnerPassword = Password;
                        if (_PasswordHandler.IsOwnerPasswordValid())
                            _Retry = true;
                        else {
                            _PasswordHandler.UserPassword = Password;
                            _Retry = _PasswordHandler.IsUserPasswordValid();
                        }

                        if (!_Retry && _NeedNew)
                            ErrorUtils.RaiseError(26214405, "Invalid password");
                    }
            }
            else if (FPDFDocument.EncryptionHandler is TElPDFPublicKeySecurityHandler) {
                // Only the first recipient group and its first recipient info are considered. A
                // handler with no groups, or with an empty first group, goes straight to the
                // decrypt error at the end of this branch.
                TElPDFPublicKeySecurityHandler _PublicKeyHandler = 
                    FPDFDocument.EncryptionHandler as TElPDFPublicKeySecurityHandler;

                //The document is encrypted with a public key and
                //the password request must be raised with the necessary information.
                if ((_PublicKeyHandler.RecipientGroupCount > 0) && (_PublicKeyHandler[0].RecipientInfoCount > 0)) {
                    //checking for the first recipient
                    TElPKCS7Issuer Issuer = _PublicKeyHandler[0].get_RecipientInfos(0);
                    // Once set, Decrypted is never reset. A certificate that already matched
                    // before the request therefore lets the loop end after a single request.
                    bool Decrypted = false;

                    while(true) {
                        // A certificate is usable only if it exists, holds a private key and
                        // matches recipient info 0 of group 0. This check runs before the request
                        // so that AForce tells the handler whether a certificate is still needed.
                        if (((CurrentRecipientCertificate != null) && (CurrentRecipientCertificate.NativeCertificate != null) && CurrentRecipientCertificate.NativeCertificate.PrivateKeyExists) &&
                            (_PublicKeyHandler[0].RecipientInfoMatch(0, CurrentRecipientCertificate.NativeCertificate)))
                            Decrypted = true;

                        bool[] _DataSent4 = ErrorUtils.CreateFlag(true);
                        // Passes the recipient's issuer DN, serial number and subject key
                        // identifier, so the handler can choose a matching certificate and install
                        // it through SetRecipientCertificate.
                        RaisePasswordRequest(true, Issuer.Issuer.SaveToDNString(), Issuer.SerialNumber, Issuer.SubjectKeyIdentifier, !Decrypted, _DataSent4);
                        bool _NeedNew = ErrorUtils.ReadFlag(_DataSent4);

                        // Checked again because the handler may have installed a different
                        // recipient certificate during the request.
                        if (((CurrentRecipientCertificate != null) && (CurrentRecipientCertificate.NativeCertificate != null) && CurrentRecipientCertificate.NativeCertificate.PrivateKeyExists) &&
                            (_PublicKeyHandler[0].RecipientInfoMatch(0, CurrentRecipientCertificate.NativeCertificate)))
                            Decrypted = true;

                        if (Decrypted)
                            break; //exit loop

                        // As with passwords, a slot left true with no matching certificate ends in
                        // the decrypt error, while a cleared slot sends the request again.
                        if (_NeedNew)
                            ErrorUtils.RaiseError(26214406, "Failed to decrypt the file");
                    }
                    //the handler must know the certificate because we should 
                    //count on the handler to figure out, whether the certificate
                    //was used for decrypting the data.
                    FreeAndNil(ref FDecryptionCertStorage);

                    // A fresh storage holding only the recipient certificate replaces the one
                    // freed just above. The public key handler is given it as CertStorage, so
                    // decryption works from that certificate.
                    FDecryptionCertStorage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);

                    if (CurrentRecipientCertificate != null)
                        FDecryptionCertStorage.Add(CurrentRecipientCertificate.NativeCertificate, true);

                    _PublicKeyHandler.CertStorage = FDecryptionCertStorage;
                }
                else
                    ErrorUtils.RaiseError(26214406, "Failed to decrypt the file");
            }
        }

        /// <summary>
        /// This method is intended for internal use only.
        /// </summary>
        protected internal void ApplyEncryptionInfo() {
            // Shared by DecryptDocumentIfNeeded and HandleEncryptionChanged. It copies the current
            // handler's encryption details into settings.
            settings.SetEncryptionInfo(FPDFDocument.EncryptionHandler);
        }
    
        /// <summary>
        /// This method is intended for internal use only.
        /// </summary>
        protected internal void LoadDocumentPermissions() {
            // A document that is neither encrypted nor decrypted keeps its settings unchanged.
            if (!(FPDFDocument.Encrypted || FPDFDocument.Decrypted))
                return;

            // Only public key encryption supplies permissions here, taken from the first recipient
            // group. Password-encrypted documents, and public key handlers with no groups, leave
            // settings.Permissions as it was.
            if (FPDFDocument.EncryptionHandler is TElPDFPublicKeySecurityHandler) {
                TElPDFPublicKeySecurityHandler _Handler = FPDFDocument.EncryptionHandler as TElPDFPublicKeySecurityHandler;

                if (_Handler.RecipientGroupCount > 0)
                    settings.Permissions = settings.LoadPermissions(_Handler[0].Permissions);
            }
        }

        /// <summary>
        /// This method is intended for internal use only.
        /// </summary>
        protected internal void LoadSignatures() {
            // All five collections are emptied so a reload does not mix old and new entries.
            // Certificate indices stored later in wrappers and timestamp entries point into the
            // freshly filled CertificateStore.
            CertificateStore.Clear();
            CrlStore.Clear();
            OcspStore.Clear();
            SignatureList.Clear();
            TimestampList.Clear();

            // Builds one wrapper per document signature in document order, which keeps
            // SignatureList[i] aligned with get_Signatures(i).
            for (int i = 0; i < FPDFDocument.SignatureCount; i++) {
                SignatureWrapper SigDesc = new SignatureWrapper();
                // If AssignSignature throws, the half-built wrapper is freed before the exception
                // continues, and SignatureList keeps only the signatures added so far.
                try {
                    SigDesc.AssignSignature(FPDFDocument.get_Signatures(i));
                }
                catch (System.Exception) {
                    FreeAndNil(ref SigDesc);
                    throw;
                }

                // Advanced handlers get full details: certificates, revocation data and
                // timestamps. Plain public key handlers are read only when enableOldSignatures is
                // set. Any other handler still gets a wrapper holding just the assigned signature
                // data.
                if (FPDFDocument.get_Signatures(i).Handler is TElPDFAdvancedPublicKeySecurityHandler)
                    UpdateSigProperties(SigDesc, FPDFDocument.get_Signatures(i).Handler as TElPDFAdvancedPublicKeySecurityHandler, i);
                else
                    if ((FPDFDocument.get_Signatures(i).Handler is TElPDFPublicKeySecurityHandler) && enableOldSignatures)
                        UpdateOldSigProperties(SigDesc, FPDFDocument.get_Signatures(i).Handler as TElPDFPublicKeySecurityHandler, i);

                SignatureList.Add(SigDesc);
            }

            ValidationInProgress = false;
        }

        /// <summary>
        /// This method is intended for internal use only and is not documented fully.
        /// </summary>
        protected internal void ValidateSignature(int Index, TElX509CertificateValidator Validator) {
            SBX509.TSBCertificateValidity SignerChainValidity = default(SBX509.TSBCertificateValidity);
            int SignerChainReason = 0;

            // The list must hold as many entries as the document has signatures, which is true
            // only after LoadSignatures has run on the current document. Index itself is not range
            // checked here.
            if (FPDFDocument.SignatureCount != SignatureList.Count)
                ErrorUtils.RaiseError(1048579, "Signature index is out of bounds");

            TElPDFSignature _Signature = FPDFDocument.get_Signatures(Index);
            SignatureWrapper _SigDescr = SignatureList.GetSignature(Index);
            // Starts at 1, the value kept when the handler clears the integrity slot. It later
            // becomes 0 for a valid signature, 2 for an invalid one, or 4 when validation throws.
            _SigDescr.signatureValidityCode = 1;

            // Resetting the validator log here means the text later copied into a timestamp's
            // Policy or into ValidationLog starts with this signature's work.
            ValidationContextStore.ClearCertificates();
            Validator.InternalLogger.Reset();

            if (_Signature.Handler is TElPDFAdvancedPublicKeySecurityHandler) {
                TElPDFAdvancedPublicKeySecurityHandler Handler = _Signature.Handler as TElPDFAdvancedPublicKeySecurityHandler;

                bool SigIntegrityValid = true, SigRecognized = true;
                bool[] _Valid1 = ErrorUtils.CreateFlag(SigIntegrityValid);
                bool[] _Valid1_ = ErrorUtils.CreateFlag(SigRecognized);
                // A CMS with no signer entries still raises the start event, with an empty issuer,
                // serial number and key identifier.
                if (Handler.CMS.SignatureCount > 0) {
                    // The attribute text is refreshed only for signatures that carry custom
                    // attributes; otherwise both fields keep the text of an earlier signature. A
                    // failure is swallowed, so if the unsigned text throws after the signed text
                    // was built, only the signed text changes.
                    if ((Handler.CMS[0].CustomSignedAttributes.Count > 0) || (Handler.CMS[0].CustomUnsignedAttributes.Count > 0)) {
                        try {
                            AttributeStringBuilder AUtils = new AttributeStringBuilder(null, null);
                            try {
                                //we have either signed or unsigned attributes to retrieve
                                CustomSignedAttributesText = BuildAttributeText(AUtils, Handler.CMS[0].CustomSignedAttributes);
                                CustomUnsignedAttributesText = BuildAttributeText(AUtils, Handler.CMS[0].CustomUnsignedAttributes);
                            }
                            finally {
                                FreeAndNil(ref AUtils);
                            }
                        }
                        catch (System.Exception) {
                            //this is only to ignore exceptions in the first place
                        }
                    }

                    // UpdateSigProperties sets validityCode to the signer's CertificateStore
                    // index, so a non-negative value is reported as a certificate being present.
                    RaiseSignatureValidationStarted(Index, Handler.CMS[0].Signer.Issuer.SaveToDNString(), Handler.CMS[0].Signer.SerialNumber, Handler.CMS[0].Signer.SubjectKeyIdentifier, 
                        _SigDescr.validityCode >= 0, _Valid1, _Valid1_);
                }
                else
                    RaiseSignatureValidationStarted(Index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), _SigDescr.validityCode >= 0, _Valid1, _Valid1_);

                // Read back after the event because the handler may have cleared either slot.
                SigIntegrityValid = ErrorUtils.ReadFlag(_Valid1);
                SigRecognized = ErrorUtils.ReadFlag(_Valid1_);
                if (SigIntegrityValid) {
                    //first, prepare signatures
                    PrepareSigValidation(Handler, Validator);
                    try {
                        InvokeHook(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", _Signature);
                        InvokeHook(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", Handler);
                        
                        // Both the cryptographic check and IsDocumentSigned must pass. An
                        // exception from either lands in the catch below and gives code 4.
                        bool SigValid = _Signature.Validate(true) && _Signature.IsDocumentSigned();

                        _SigDescr.isLoaded = Handler.UsePSS;
                        // Runs after Validate so that this signature's revocation data reaches
                        // CertificateStore and the extracted stores used by later signatures. Its
                        // OCSP responses also reach the validator before the timestamp and chain
                        // checks below.
                        UpdateSigRevInfoProperties(Handler, Validator);

                        if (SigValid)
                            _SigDescr.signatureValidityCode = 0;
                        else
                            _SigDescr.signatureValidityCode = 2;
                    }
                    catch (System.Exception) {
                        _SigDescr.signatureValidityCode = 4;
                    }

                    // Document timestamp signatures keep their timestamp details in the wrapper,
                    // where the SignatureDTS settings in GetSetting read them. The signing date
                    // comes from the timestamp only when the signature proved valid.
                    if (Handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp) {
                        if (_SigDescr.signatureValidityCode == 0)
                            _SigDescr.signingDate = Handler.DocumentTimestamp.Time;

                        // The ISO 8601 time text is stored even when the signature failed, unlike
                        // signingDate above.
                        _SigDescr.placeholderLabel = ErrorUtils.DateTimeToIso8601(Handler.DocumentTimestamp.Time);

                        // The TSA name is kept only when it is set, not empty and of URI type. Any
                        // other general name type gives an empty note.
                        if (Handler.DocumentTimestamp.TSANameSet && !Handler.DocumentTimestamp.TSAName.IsEmpty) {
                            if (Handler.DocumentTimestamp.TSAName.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
                                _SigDescr.placeholderNote = Handler.DocumentTimestamp.TSAName.UniformResourceIdentifier;
                            else
                                _SigDescr.placeholderNote = "";
                        }
                        else
                            _SigDescr.placeholderNote = "";
                      
                        // Accuracy is folded into microseconds: seconds × 1,000,000 + milliseconds
                        // × 1,000 + microseconds. For example, 1 s, 5 ms and 20 µs give 1,005,020.
                        // Without an accuracy field the value is 0.
                        if (Handler.DocumentTimestamp.AccuracySet)
                            _SigDescr.placeholderTicks = Handler.DocumentTimestamp.AccuracySec * 1000000 +
                                Handler.DocumentTimestamp.AccuracyMilli * 1000 + Handler.DocumentTimestamp.AccuracyMicro;
                        else
                            _SigDescr.placeholderTicks = 0;

                        // The serial number is turned into text with BinaryToString and later
                        // served by the SignatureDTS SerialNumber entry.
                        _SigDescr.placeholderText = SBBufferUtils.__Global.BinaryToString(Handler.DocumentTimestamp.SerialNumber);
                    }

                    // The validated event names the signer by the first certificate ID when one
                    // exists, and otherwise passes empty values.
                    if (Handler.CertIDCount > 0)
                        RaiseSignatureValidated(Index, Handler.get_CertIDs(0).Issuer.SaveToDNString(), Handler.get_CertIDs(0).SerialNumber,
                            Handler.get_CertIDs(0).SubjectKeyIdentifier, _SigDescr.signatureValidityCode);
                    else
                        RaiseSignatureValidated(Index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), _SigDescr.signatureValidityCode);
                   
                    // Tracks the earliest time among this signature's timestamps that validated
                    // with a good TSA chain. An empty value means no timestamp qualified.
                    DateTime LastTimestampTime = SBDateUtils.__Global.EmptyDateTime();
                    bool TimestampValid = false;

                    // Both variables are declared outside the loop. An entry whose chain is not
                    // checked leaves the previous value in place, and the level check further down
                    // reads the values left by the last entry. Starting at cvStorageError means a
                    // signature with no checked TSA chain keeps its level.
                    SBX509.TSBCertificateValidity ChainValidationResult = SBX509.TSBCertificateValidity.cvStorageError;
                    int ChainValidationReason = 0;

                    // Counts only this signature's entries and pairs them with the CMS timestamps
                    // by position. This relies on UpdateSigProperties adding the CMS timestamps
                    // first and the VRI timestamp last.
                    int NestedTimestampIndex = 0;
                    for (int i=0; i < TimestampList.Count; i++) {
                        if (TimestampList.GetTimestamp(i).GetChainIndex() != Index)
                            continue;

                        SBCMS.TElCMSTimestamp Timestamp;
                        SBTSPClient.TElClientTSPInfo TspInfo;
                        // For example, with two CMS timestamps and a VRI timestamp, the first two
                        // entries map to get_Timestamps(0) and get_Timestamps(1). The third entry,
                        // reaching index 2, maps to VRITimestamp with Timestamp left null.
                        if ((NestedTimestampIndex == Handler.CMS[0].TimestampCount) && (Handler.VRITimestamp != null)) {
                            //this means that the processed timestamp is the VRITimestamp
                            Timestamp = null;
                            TspInfo = Handler.VRITimestamp;
                        }
                        else {
                            //a nested timestamp. Validate it now
                            if (NestedTimestampIndex >= Handler.CMS[0].TimestampCount)
                                ErrorUtils.RaiseError(1048579, "Inconsistent state"); //shouldn't happen
                            Timestamp = Handler.CMS[0].get_Timestamps(NestedTimestampIndex);
                            TspInfo = Timestamp.Info;
                        }

                        bool EntryIntegrityValid = true, EntryRecognized = true;
                        bool[] _Valid2 = ErrorUtils.CreateFlag(EntryIntegrityValid);
                        bool[] _Valid2_ = ErrorUtils.CreateFlag(EntryRecognized);

                        // The index i passed here is the entry's position in TimestampList across
                        // all signatures, not its position within this signature.
                        RaiseTimestampValidationStarted(i, TimestampList.GetTimestamp(i).IssuerRdn, TimestampList.GetTimestamp(i).SignerSerialNumber, TimestampList.GetTimestamp(i).SubjectKeyIdentifier, TimestampList.GetTimestamp(i).GetCertificateIndex() >= 0, _Valid2, _Valid2_);

                        EntryIntegrityValid = ErrorUtils.ReadFlag(_Valid2);
                        EntryRecognized = ErrorUtils.ReadFlag(_Valid2_);

                        //now, validate tsp certificate
                        if (ValidationContextStore.NativeKnownCertificates.Count != ValidationContextStore.KnownCertificates.Count)
                            ValidationContextStore.SyncKnownCertificates();

                        //Get from storage
                        TElX509Certificate Certificate;
                        // A negative index means no TSA certificate was stored at load time, so
                        // the context store's known certificates are searched instead. A
                        // certificate found there is cloned into CertificateStore, and its new
                        // index is saved on the entry so later passes skip the search.
                        if (TimestampList.GetTimestamp(i).GetCertificateIndex() < 0)
                        {
                            Certificate = TimestampList.GetTimestamp(i).FindNativeSignerCertificate(ValidationContextStore.NativeKnownCertificates);
                            if (Certificate != null)
                            {
                                CertificateInfo _NewCert = new CertificateInfo();
                                Certificate.Clone(_NewCert.NativeCertificate, false);
                                TimestampList.GetTimestamp(i).SetCertificateIndex(CertificateStore.Add(_NewCert));
                            }
                        }
                        else
                            Certificate = CertificateStore[TimestampList.GetTimestamp(i).GetCertificateIndex()].NativeCertificate;

                        //check
                        TimestampValid = false;
                        // Outcome codes are 0 when the timestamp validates, 2 when it does not, 4
                        // when the check throws, and 3 when no TSA certificate was found. If a
                        // certificate exists but the integrity slot was cleared, the entry keeps
                        // its earlier value.
                        if (EntryIntegrityValid && (Certificate != null)) {
                            try {
                                if (Timestamp != null)
                                    TimestampValid = Timestamp.Validate();
                                else
                                    TimestampValid = Handler.ValidateVRITimestamp();

                                if (TimestampValid)
                                    TimestampList.GetTimestamp(i).SignatureValidity = 0;
                                else
                                    TimestampList.GetTimestamp(i).SignatureValidity = 2;
                            }
                            catch (System.Exception) {
                                TimestampValid = false;
                                TimestampList.GetTimestamp(i).SignatureValidity = 4;
                            }
                        }
                        else
                            if (Certificate == null)
                                TimestampList.GetTimestamp(i).SignatureValidity = 3;

                        if (EntryRecognized && (Certificate != null)) {
                            InvokeHook(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", Validator);
                            DateTime Time;
                            //to minimize compatibility issues we will validate
                            //tsp certificates at tsp signingtime only when
                            //G_UseLegacyAdESValidation was set. In any other case
                            //we need the tsp cert to be valid at current/override time
                            if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
                                Time = TspInfo.Time;
                            else
                                Time = ValidationMoment;

                            // CMS timestamps offer their embedded certificates as extra chain
                            // material. The VRI timestamp offers none. Outside
                            // G_UseLegacyAdESValidation mode the chain time may be a later
                            // signature's signing date set by ValidateAllSignatures.
                            if (Timestamp != null)
                                Validator.Validate(Certificate, Timestamp.Certificates, false, Time, ref ChainValidationResult, ref ChainValidationReason);
                            else
                                Validator.Validate(Certificate, (TElCustomCertStorage)null, false, Time, ref ChainValidationResult, ref ChainValidationReason);

                            // The converted result and reason stay on the entry, and
                            // RaiseTimestampValidated reports them from there.
                            TimestampList.GetTimestamp(i).ChainValidity = AlgorithmMapper.ConvertCertificateValidity(ChainValidationResult);
                            TimestampList.GetTimestamp(i).Flags = AlgorithmMapper.ReasonToString(ChainValidationReason);

                            //Keep original validation log for reference
                            if (Validator != null) {
                                // Storing the log and then resetting it keeps each TSA's log apart
                                // from the next entry and from the signer chain log copied later.
                                TimestampList.GetTimestamp(i).Policy = Validator.InternalLogger.Log.Text;
                                Validator.InternalLogger.Reset();
                            }
                        }

                        // Keeps the earliest qualifying time. The first one fills the empty value,
                        // and a later one replaces it only when DateTimeAfter reports the current
                        // value as after it. For example, valid times of 10:00 and then 09:30
                        // leave 09:30.
                        if (TimestampValid && (ChainValidationResult == SBX509.TSBCertificateValidity.cvOk) &&
                            ((SBDateUtils.__Global.IsEmptyDateTime(LastTimestampTime)) || (SBDateUtils.__Global.DateTimeAfter(LastTimestampTime, TspInfo.Time))))
                            LastTimestampTime = TspInfo.Time;

                        // Reports the codes stored on the entry, which may be values kept from
                        // before when this pass did not set them.
                        RaiseTimestampValidated(i, TimestampList.GetTimestamp(i).IssuerRdn, TimestampList.GetTimestamp(i).SignerSerialNumber, TimestampList.GetTimestamp(i).SubjectKeyIdentifier, TimestampList.GetTimestamp(i).Time, TimestampList.GetTimestamp(i).SignatureValidity,
                            TimestampList.GetTimestamp(i).ChainValidity, TimestampList.GetTimestamp(i).Flags);

                        NestedTimestampIndex++;
                    }

                    // A proven timestamp time overrides the signing date, including one set from a
                    // document timestamp above.
                    if (!SBDateUtils.__Global.IsEmptyDateTime(LastTimestampTime))
                        _SigDescr.signingDate = LastTimestampTime;

                    if (SigRecognized) {
                        // Picks the date for the signer chain. Outside G_UseLegacyAdESValidation
                        // mode, an earliest timestamp of 10:00 with a moment of 12:00 gives 10:00,
                        // and with a moment of 09:00 gives 09:00. No timestamp and no moment gives
                        // the current UTC time. Legacy mode uses any set moment as it is and,
                        // lacking both, tries the signature's signing time before the current
                        // time.
                        DateTime UsedDate = LastTimestampTime;
                        if (!SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment)) {
                            if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
                                UsedDate = ValidationMoment;
                            else 
                                if ((SBDateUtils.__Global.IsEmptyDateTime(UsedDate)) || (SBDateUtils.__Global.DateTimeAfter(UsedDate, ValidationMoment)))
                                    UsedDate = ValidationMoment;
                        }
                        else
                            if (SBDateUtils.__Global.IsEmptyDateTime(UsedDate))
                                if (SBCertValidator.__Global.G_UseLegacyAdESValidation) {
                                    if (!SBDateUtils.__Global.IsEmptyDateTime(_SigDescr.FSignature.SigningTime))
                                        UsedDate = _SigDescr.FSignature.SigningTime;
                                    else
                                        UsedDate = SBDateUtils.__Global.DateTimeUtcNow();
                                }
                                else
                                    UsedDate = SBDateUtils.__Global.DateTimeUtcNow();

                        // first, check the chain
                        int CertIndex = -1;

                        // For signature types other than pstX509RSASHA1, the signer is found
                        // through the first certificate ID, either by subject key identifier or by
                        // issuer and serial number. For pstX509RSASHA1, the index of the first
                        // chain is taken. With no match CertIndex stays -1, and both the chain
                        // check and its event are skipped.
                        if (Handler.SignatureType != SBPDFSecurity.TSBPDFPublicKeySignatureType.pstX509RSASHA1) {
                            if (Handler.CertIDCount > 0) {
                                TElCertificateLookup Lookup = new TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                                try {
                                    Lookup.Criteria = 0;
                                    Lookup.Options = 2;

                                    if (Handler.get_CertIDs(0).IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier) {
                                        Lookup.SubjectKeyIdentifier = Handler.get_CertIDs(0).SubjectKeyIdentifier;
                                        Lookup.Criteria |= (1 << 7);
                                    }
                                    else {
                                        Lookup.IssuerRDN.Assign(Handler.get_CertIDs(0).Issuer);
                                        Lookup.SerialNumber = Handler.get_CertIDs(0).SerialNumber;
                                        // This branch assigns rather than ORs, replacing the
                                        // criteria with bits 10 and 0 (1024 + 1 = 1025). The key
                                        // identifier branch ends with bit 7 alone (128).
                                        Lookup.Criteria = (1 << 10) + (1 << 0);
                                    }

                                    CertIndex = Handler.Certificates.FindFirst(Lookup);
                                }
                                finally {
                                    FreeAndNil(ref Lookup);
                                }
                            }
                        }
                        else
                            if (Handler.Certificates.ChainCount > 0)
                                CertIndex = Handler.Certificates.get_Chains(0);
                                            
                        if (CertIndex > -1) {
                            InvokeHook(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", Handler);
                            InvokeHook(0, "PDFProcessor.BeforeValidateChain.Validator", Validator);

                            // Validates against UsedDate with no extra storage. The raw result and
                            // reason go onto the wrapper, and the converted ones go onto the
                            // context store. The log gathered since the last reset becomes the
                            // wrapper's validationMessage.
                            Validator.Validate(Handler.Certificates[CertIndex], (TElCustomCertStorage)null, false, UsedDate, ref SignerChainValidity, ref SignerChainReason);
                            _SigDescr.FChainValidationResult = SignerChainValidity;
                            _SigDescr.chainResultCode = SignerChainReason;

                            ValidationContextStore.ChainValidity = AlgorithmMapper.ConvertCertificateValidity(SignerChainValidity);
                            ValidationContextStore.ChainValidityReason = AlgorithmMapper.ReasonToString(SignerChainReason);

                            //Keep original validation log for reference
                            ValidationContextStore.ValidationLog = Validator.InternalLogger.Log.Text;
                            _SigDescr.validationMessage = ValidationContextStore.ValidationLog;

                            // Raises signatureLevel from 1 or 2 to 3 only when all of these hold:
                            // the signer chain is good, every certificate, CRL and OCSP response
                            // the validator used is embedded in the signature's revocation data,
                            // the handler has at least one timestamp, and the last timestamp entry
                            // checked both validated and had a good chain.
                            if ((_SigDescr.FChainValidationResult == SBX509.TSBCertificateValidity.cvOk) &&
                                ((_SigDescr.signatureLevel == 2) || (_SigDescr.signatureLevel == 1)) &&
                                (RevInfoComplete(Validator, Handler) && (Handler.TimestampCount > 0) && TimestampValid) &&
                                (ChainValidationResult == SBX509.TSBCertificateValidity.cvOk))
                                _SigDescr.signatureLevel = 3;

                            RaiseChainValidated(Index, Handler.Certificates[CertIndex].SubjectRDN.SaveToDNString(), ValidationContextStore.ChainValidity, ValidationContextStore.ChainValidityReason);
                        }
                    }
                }
                else
                    _SigDescr.signatureValidityCode = 1;
            }
            else
                if ((_Signature.Handler is TElPDFPublicKeySecurityHandler) && enableOldSignatures) {
                    TElPDFPublicKeySecurityHandler Handler = _Signature.Handler as TElPDFPublicKeySecurityHandler;

                    string IssuerRDN = "";
                    byte[] Serial = SBUtils.__Global.EmptyArray(), SKI = SBUtils.__Global.EmptyArray();
                    // The signer is identified from the signer certificate for pstX509RSASHA1, and
                    // otherwise from the first certificate ID. With neither available, the event
                    // gets an empty issuer, serial number and key identifier.
                    if ((Handler.SignatureType == SBPDFSecurity.TSBPDFPublicKeySignatureType.pstX509RSASHA1) && (Handler.GetSignerCertificate() != null)) {
                        IssuerRDN = Handler.GetSignerCertificate().IssuerRDN.SaveToDNString();
                        Serial = Handler.GetSignerCertificate().SerialNumber;

                        // The subject key identifier is read only when bit 1 of Included is set,
                        // which makes the masked value equal 2.
                        if ((Handler.GetSignerCertificate().Extensions.Included & (1 << 1)) == 2)
                            SKI = Handler.GetSignerCertificate().Extensions.SubjectKeyIdentifier.KeyIdentifier;
                    }
                    else
                        if (Handler.CertIDCount > 0) {
                            IssuerRDN = Handler.get_CertIDs(0).Issuer.SaveToDNString();
                            Serial = Handler.get_CertIDs(0).SerialNumber;
                            SKI = Handler.get_CertIDs(0).SubjectKeyIdentifier;
                        }

                    bool SigIntegrityValid = true, SigRecognized = true;
                    bool[] _Valid3 = ErrorUtils.CreateFlag(SigIntegrityValid);
                    bool[] _Valid3_ = ErrorUtils.CreateFlag(SigRecognized);
                    RaiseSignatureValidationStarted(Index, IssuerRDN, Serial, SKI, _SigDescr.validityCode >= 0, _Valid3, _Valid3_);
                    SigIntegrityValid = ErrorUtils.ReadFlag(_Valid3);
                    SigRecognized = ErrorUtils.ReadFlag(_Valid3_);
                    if (SigIntegrityValid) {
                        try {
                            InvokeHook(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", _Signature);
                            InvokeHook(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", Handler);
                            
                            // On this path certificates reach CertificateStore during validation,
                            // because UpdateOldSigProperties stored only the signer certificate at
                            // load time.
                            bool SigValid = _Signature.Validate(true) && _Signature.IsDocumentSigned();

                            _SigDescr.isLoaded = false;

                            // copy all the acquired certificates to verifier's store to save
                            // for the consequential use
                            CertificateCopier.CopyCertificates(Handler.Certificates, CertificateStore, false);

                            if (SigValid)
                                _SigDescr.signatureValidityCode = 0;
                            else
                                _SigDescr.signatureValidityCode = 2;

                        }
                        catch (System.Exception) {
                            _SigDescr.signatureValidityCode = 4;
                        }

                        RaiseSignatureValidated(Index, IssuerRDN, Serial, SKI, _SigDescr.signatureValidityCode);

                        // A set ValidationMoment wins, then the signature's signing time, then the
                        // current UTC time. Timestamps play no part for these signatures.
                        DateTime UsedDate = SBDateUtils.__Global.EmptyDateTime();
                        if (SigRecognized) {
                            if (!SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment))
                                UsedDate = ValidationMoment;
                            else
                                if (SBDateUtils.__Global.IsEmptyDateTime(UsedDate))
                                    if (!SBDateUtils.__Global.IsEmptyDateTime(_SigDescr.FSignature.SigningTime))
                                        UsedDate = _SigDescr.FSignature.SigningTime;
                                    else
                                        UsedDate = SBDateUtils.__Global.DateTimeUtcNow();

                            // first, check the chain
                            int CertIndex = -1;

                            // The signer lookup works exactly as on the advanced path, including
                            // skipping the chain check when nothing matches.
                            if (Handler.SignatureType != SBPDFSecurity.TSBPDFPublicKeySignatureType.pstX509RSASHA1) {
                                if (Handler.CertIDCount > 0) {
                                    TElCertificateLookup Lookup = new TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                                    try {
                                        Lookup.Criteria = 0;
                                        Lookup.Options = 2;

                                        if (Handler.get_CertIDs(0).IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier) {
                                            Lookup.SubjectKeyIdentifier = Handler.get_CertIDs(0).SubjectKeyIdentifier;
                                            Lookup.Criteria |= (1 << 7);
                                        }
                                        else {
                                            Lookup.IssuerRDN.Assign(Handler.get_CertIDs(0).Issuer);
                                            Lookup.SerialNumber = Handler.get_CertIDs(0).SerialNumber;
                                            Lookup.Criteria = (1 << 10) + (1 << 0);
                                        }

                                        CertIndex = Handler.Certificates.FindFirst(Lookup);
                                    }
                                    finally {
                                        FreeAndNil(ref Lookup);
                                    }
                                }
                            }
                            else
                                if (Handler.Certificates.ChainCount > 0)
                                    CertIndex = Handler.Certificates.get_Chains(0);
                                            
                            if (CertIndex > -1) {
                                InvokeHook(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", Handler);
                                InvokeHook(0, "PDFProcessor.BeforeValidateChain.Validator", Validator);
                            
                                Validator.Validate(Handler.Certificates[CertIndex], (TElCustomCertStorage)null, false, UsedDate, ref SignerChainValidity, ref SignerChainReason);
                                _SigDescr.FChainValidationResult = SignerChainValidity;
                                _SigDescr.chainResultCode = SignerChainReason;
                                ValidationContextStore.ChainValidity = AlgorithmMapper.ConvertCertificateValidity(SignerChainValidity);
                                ValidationContextStore.ChainValidityReason = AlgorithmMapper.ReasonToString(SignerChainReason);

                                //Keep original validation log for reference
                                ValidationContextStore.ValidationLog = Validator.InternalLogger.Log.Text;
                                _SigDescr.validationMessage = ValidationContextStore.ValidationLog;

                                RaiseChainValidated(Index, Handler.Certificates[CertIndex].SubjectRDN.SaveToDNString(), ValidationContextStore.ChainValidity, ValidationContextStore.ChainValidityReason);
                            }
                        }
                    }
                    else
                        _SigDescr.signatureValidityCode = 1;
                }
                else
                    ErrorUtils.RaiseError(26214410, "Security handler not found");

            // Any signature whose SignatureValidity is nonzero clears ValidationInProgress. This
            // method never sets the flag back to true.
            if (_SigDescr.SignatureValidity != 0)
                ValidationInProgress = false;
        }

        /// <summary>
        /// This method is intended for internal use only.
        /// </summary>
        protected internal void ValidateAllSignatures() {
            ValidationInProgress = true;

            // The caller's moment is saved because the loop below rewrites ValidationMoment for
            // each signature. The finally block restores it even when validation throws.
            DateTime __ValidationMoment = ValidationMoment;

            // One validator serves every signature. PrepareSigValidation clears and refills its
            // lists before each advanced signature is checked.
            FValidator = new TElX509CertificateValidator();

            try {
                // The validator stays attached to the host only for the duration of the run and is
                // detached before it is freed.
                ValidationContextStore.ValidatorHost.Attach(FValidator);

                // With G_UseLegacyAdESValidation set, signatures are checked in document order
                // with the caller's moment throughout.
                if (SBCertValidator.__Global.G_UseLegacyAdESValidation) {
                    for (int i = 0; i < FPDFDocument.SignatureCount; i++)
                        ValidateSignature(i, FValidator);
                }
                else {
                    // Otherwise signatures run from last to first, so later signatures already
                    // have signing dates and chain results when an earlier one needs them.
                    for (int i = FPDFDocument.SignatureCount - 1; i >= 0; i--) {
                        //set the date to the oldest SigTST, as described in RFC
                        ValidationMoment = __ValidationMoment;

                        // Looks at later signatures, nearest first, and stops at the first one
                        // that validated with a good chain and a signing date. That date becomes
                        // the moment when the caller's moment is empty or after it. For example,
                        // with three signatures where signature 2 is valid with date T2, signature
                        // 1 is checked at T2, and signature 0 uses signature 1's date if signature
                        // 1 qualifies, or T2 otherwise.
                        for (int j = i + 1; j < FPDFDocument.SignatureCount; j++) {
                            SignatureWrapper _Sig = SignatureList.GetSignature(j);
                            if ((_Sig.SignatureValidity == 0) &&
                                (_Sig.FChainValidationResult == SBX509.TSBCertificateValidity.cvOk) && (!SBDateUtils.__Global.IsEmptyDateTime(_Sig.signingDate))) {
                                if ((SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment)) || (SBDateUtils.__Global.DateTimeAfter(ValidationMoment, _Sig.signingDate)))
                                    ValidationMoment = _Sig.signingDate;
                                break;
                            }
                        }

                        ValidateSignature(i, FValidator);
                    }
                }
            }
            finally {
                // make sure processor doesn't have a dangling pointer
                ValidationContextStore.ValidatorHost.Detach(FValidator);
                FreeAndNil(ref FValidator);
                ValidationMoment = __ValidationMoment;
            }
        }

        /// <summary>
        /// This method is intended for internal use only and is not documented fully.
        /// </summary>
        protected internal void UpdateSigProperties(SignatureWrapper Sig, TElPDFAdvancedPublicKeySecurityHandler Handler, int SigIndex) {
            // The signer certificate is stored first, so Sig.validityCode holds its
            // CertificateStore index. ValidateSignature later tests that index to report whether
            // the certificate is present.
            TElX509Certificate SignerCert = Handler.GetSignerCertificate();
            if (SignerCert != null) {
                // if there were any signer certificate, add it to the collection and find its index
                Sig.validityCode = StoreCertificate(SignerCert);
                Sig.signingTimeText = SignerCert.SubjectRDN.SaveToDNString();
            }

            // copy all the acquired certificates to verifier's store to save
            // for the consequential use
            CertificateCopier.CopyCertificates(Handler.Certificates, CertificateStore, false);
            CertificateCopier.CopyCertificates(Handler.DSSRevocationInfo.Certificates, CertificateStore, false);

            // Revocation data from DSS, from the signature's own revocation info and from the CMS
            // all goes into the public CRL and OCSP stores. A CRL that fails to copy aborts the
            // load, whereas an unreadable OCSP response is skipped.
            StoreRevocationInfo(Handler.DSSRevocationInfo);
            StoreRevocationInfo(Handler.RevocationInfo);
            StoreCmsRevocationInfo(Handler.CMS);

            // Adds one TimestampInfo per CMS timestamp, in CMS order, each tagged with this
            // signature's index, because ValidateSignature pairs entries with CMS timestamps by
            // that order. When a timestamp has no signer certificate, its index is left for
            // ValidateSignature's search.
            if ((Handler.CMS.SignatureCount > 0) && (Handler.CMS[0].TimestampCount > 0)) {
                for (int i = 0; i < Handler.CMS[0].TimestampCount; i++) {
                    TimestampInfo TimestampDescr = new TimestampInfo();
                    TimestampDescr.AssignTSPInfo(Handler.CMS[0].get_Timestamps(i).Info);
                    TimestampDescr.SetNativeTimestampType(SBCMS.TSBCMSTimestampType.cvtGeneric);
                    SignerCert = Handler.CMS[0].get_Timestamps(i).Info.GetSignerCertificate();
                    if (SignerCert != null) {
                        TimestampDescr.SetCertificateIndex(StoreCertificate(SignerCert));
                        TimestampDescr.TsaName = SignerCert.SubjectRDN.SaveToDNString();
                    }

                    // copies the certificates to global certificate list
                    CertificateCopier.CopyCertificates(Handler.CMS[0].get_Timestamps(i).Info.Certificates, CertificateStore, false);

                    TimestampDescr.SetChainIndex(SigIndex);
                    
                    TimestampList.Add(TimestampDescr);
                }

                // isValidated records whether the signature carries any timestamp, CMS or VRI.
                Sig.isValidated = true;
            }
            else
                Sig.isValidated = false;
      
            // The VRI timestamp is added after the CMS ones. ValidateSignature relies on this to
            // recognise it as the entry that follows the last CMS timestamp.
            if (Handler.VRITimestamp != null) {
                TimestampInfo TimestampDescr = new TimestampInfo();
                TimestampDescr.AssignTSPInfo(Handler.VRITimestamp);
                TimestampDescr.SetNativeTimestampType(SBCMS.TSBCMSTimestampType.cvtGeneric);
                SignerCert = Handler.VRITimestamp.GetSignerCertificate();
                if (SignerCert != null) {
                    TimestampDescr.SetCertificateIndex(StoreCertificate(SignerCert));
                    TimestampDescr.TsaName = SignerCert.SubjectRDN.SaveToDNString();
                }

                // copies the certificates to global certificate list
                CertificateCopier.CopyCertificates(Handler.VRITimestamp.Certificates, CertificateStore, false);

                TimestampDescr.SetChainIndex(SigIndex);
                TimestampList.Add(TimestampDescr);
                Sig.isValidated = true;
            }

            Sig.hashAlgorithm = AlgorithmMapper.HashAlgorithmFromId(Handler.HashAlgorithm);
        }

        /// <summary>
        /// This method is intended for internal use only and is not documented fully.
        /// </summary>
        protected internal void UpdateOldSigProperties(SignatureWrapper Sig, TElPDFPublicKeySecurityHandler Handler, int SigIndex) {
            // Old-style signatures get only the signer certificate index, its subject DN and the
            // hash algorithm. No revocation data or timestamps are collected, and isValidated is
            // always false.
            TElX509Certificate SignerCert = Handler.GetSignerCertificate();
            if (SignerCert != null) {
                // if there were any signer certificate, add it to the collection and find its index
                CertificateInfo NewCert = new CertificateInfo();
                SignerCert.Clone(NewCert.NativeCertificate, false);
                Sig.validityCode = CertificateStore.Add(NewCert);
                Sig.signingTimeText = SignerCert.SubjectRDN.SaveToDNString();
            }

            Sig.isValidated = false;
            Sig.hashAlgorithm = AlgorithmMapper.HashAlgorithmFromId(Handler.HashAlgorithm);
        }

        /// <summary>
        /// This method is intended for internal use only.
        /// </summary>
        protected internal void UpdateSigRevInfoProperties(TElPDFAdvancedPublicKeySecurityHandler Handler, TElX509CertificateValidator Validator) {
            // copy all the acquired certificates to verifier's store to save
            // for the consequential use
            CertificateCopier.CopyCertificates(Handler.RevocationInfo.Certificates, CertificateStore, false);

            // copy all the rev.info into global rev.info
            Handler.RevocationInfo.Certificates.ExportTo(FExtractedCerts);
            // DSS certificates and CRLs join the extracted stores along with the signature's own,
            // so signatures checked later see both sets.
            Handler.DSSRevocationInfo.Certificates.ExportTo(FExtractedCerts);
            for (int i = 0; i < Handler.RevocationInfo.CRLCount; i++)
                FExtractedCrls.Add(Handler.RevocationInfo[i]);
            for (int i = 0; i < Handler.DSSRevocationInfo.CRLCount; i++)
                FExtractedCrls.Add(Handler.DSSRevocationInfo[i]);

            // copy all the OCSP responses into the validator
            TElOCSPResponse OCSP = new TElOCSPResponse();
            // One response object is reloaded for each encoded response, and a null entry is
            // loaded with length 0. A response that fails to load or to be added is skipped
            // silently.
            try {
                for (int i = 0; i < Handler.RevocationInfo.OCSPResponseCount; i++)
                    try {
                        OCSP.Load(Handler.RevocationInfo.get_OCSPResponses(i), 0, Handler.RevocationInfo.get_OCSPResponses(i) != null ? Handler.RevocationInfo.get_OCSPResponses(i).Length : 0);
                        Validator.AddKnownOCSPResponses(OCSP);
                    }
                    catch (System.Exception) {
                    }

                for (int i = 0; i < Handler.DSSRevocationInfo.OCSPResponseCount; i++)
                    try {
                        OCSP.Load(Handler.DSSRevocationInfo.get_OCSPResponses(i), 0, Handler.DSSRevocationInfo.get_OCSPResponses(i) != null ? Handler.DSSRevocationInfo.get_OCSPResponses(i).Length : 0);
                        Validator.AddKnownOCSPResponses(OCSP);
                    }
                    catch (System.Exception) {
                    }
            }
            finally {
                FreeAndNil(ref OCSP);
            }
    
        }

        /// <summary>
        /// This method is intended for internal use only and is not documented fully.
        /// </summary>
        protected internal void PrepareSigValidation(TElPDFAdvancedPublicKeySecurityHandler Handler, TElX509CertificateValidator Validator) {
            // Options are copied from the context store on every call, so changes made between
            // signatures take effect.
            Handler.ForceCompleteChainValidation = ValidationContextStore.ForceCompleteChainValidation;
            Handler.IgnoreChainValidationErrors = ValidationContextStore.IgnoreChainValidationErrors;
            Handler.OfflineMode = ValidationContextStore.OfflineMode;

            Handler.DeepValidation = false;

            // An empty ValidationMoment makes the handler validate at the current UTC time.
            if (!SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment))
                Handler.ValidationMoment = ValidationMoment;
            else
                Handler.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();

            // Everything is cleared before ApplyCertValidatorSettings, so the applied settings are
            // not wiped afterwards and nothing is kept from the previous signature apart from what
            // is re-added below.
            ValidationContextStore.ClearKnownRevocationInfo();
            Validator.ClearTrustedCertificates();
            Validator.ClearBlockedCertificates();
            Validator.ClearKnownCertificates();
            Validator.ClearKnownCRLs();
            Validator.ClearKnownOCSPResponses();
            ValidationContextStore.ApplyCertValidatorSettings(Validator);

            // add known validation info
            Validator.AddKnownCertificates(Handler.Certificates);

            // CRLs from both revocation sets are gathered into the context store's native list and
            // handed to the validator in a single call.
            for (int i = 0; i < Handler.RevocationInfo.CRLCount; i++)
                ValidationContextStore.NativeKnownCRLs.Add(Handler.RevocationInfo[i]);

            for (int i = 0; i < Handler.DSSRevocationInfo.CRLCount; i++)
                ValidationContextStore.NativeKnownCRLs.Add(Handler.DSSRevocationInfo[i]);

            Validator.AddKnownCRLs(ValidationContextStore.NativeKnownCRLs);

            TElOCSPResponse OCSP = new TElOCSPResponse();
            try {
                for (int i = 0; i < Handler.RevocationInfo.OCSPResponseCount; i++)
                    try {
                        OCSP.Load(Handler.RevocationInfo.get_OCSPResponses(i), 0, Handler.RevocationInfo.get_OCSPResponses(i) != null ? Handler.RevocationInfo.get_OCSPResponses(i).Length : 0);
                        Validator.AddKnownOCSPResponses(OCSP);
                    }
                    catch (System.Exception) {
                    }

                for (int i = 0; i < Handler.DSSRevocationInfo.OCSPResponseCount; i++)
                    try {
                        OCSP.Load(Handler.DSSRevocationInfo.get_OCSPResponses(i), 0, Handler.DSSRevocationInfo.get_OCSPResponses(i) != null ? Handler.DSSRevocationInfo.get_OCSPResponses(i).Length : 0);
                        Validator.AddKnownOCSPResponses(OCSP);
                    }
                    catch (System.Exception) {
                    }
            }
            finally {
                FreeAndNil(ref OCSP);
            }

            // Added last: the certificates and CRLs exported from signatures checked earlier by
            // this processor, which can help complete chains for this one.
            Validator.AddKnownCertificates(FExtractedCerts);
            Validator.AddKnownCRLs(FExtractedCrls);
        }

        /// <summary>
        /// This method is intended for internal use only and is not documented fully.
        /// </summary>
        protected internal bool RevInfoComplete(TElX509CertificateValidator Validator, TElPDFAdvancedPublicKeySecurityHandler SecHandler) {
            // Returns true only when every certificate, CRL and OCSP response the validator used
            // also appears in the signature's RevocationInfo or DSS data. It stops at the first
            // item missing from both. When nothing was used, all loops are skipped and the result
            // is true.
            bool INNER_RESULT = false;
            for (int i = 0; i < Validator.UsedCertificates.Count; i++)
                if ((SecHandler.RevocationInfo.Certificates.IndexOf(Validator.UsedCertificates[i]) < 0) &&
                    (SecHandler.DSSRevocationInfo.Certificates.IndexOf(Validator.UsedCertificates[i]) < 0))
                    return INNER_RESULT;

            // CRLs are matched by size and binary content through ContainsCrl, and OCSP responses
            // by their encoding through ContainsOcspResponse.
            for (int i = 0; i < Validator.UsedCRLs.Count; i++)
                if (!ContainsCrl(SecHandler.RevocationInfo, Validator.UsedCRLs[i]) &&
                    !ContainsCrl(SecHandler.DSSRevocationInfo, Validator.UsedCRLs[i]))
                    return INNER_RESULT;

            for (int i = 0; i < Validator.UsedOCSPResponses.Count; i++)
                if (!ContainsOcspResponse(SecHandler.RevocationInfo, Validator.UsedOCSPResponses[i] as TElOCSPResponse) &&
                    !ContainsOcspResponse(SecHandler.DSSRevocationInfo, Validator.UsedOCSPResponses[i] as TElOCSPResponse))
                    return INNER_RESULT;

            INNER_RESULT = true;
            return INNER_RESULT;
        }

        /// <summary>
        /// Holds password necessary to decrypt document contents.
        /// </summary>
        public string GetPassword() {
            string Result = Password;
            return Result;
        }

        public void SetPassword(string value) {
            Password = value;
        }

        /// <summary>
        /// Holds a valid certificate if the document was encrypted with a public key.
        /// </summary>
        public CertificateInfo GetRecipientCertificate() {
            CertificateInfo Result = CurrentRecipientCertificate;
            return Result;
        }

        public void SetRecipientCertificate(CertificateInfo value) {
            // The old copy is freed before the new one is made, and passing null just clears it.
            // The copy is made with true as the second Clone argument, whereas StoreCertificate
            // passes false.
            FreeAndNil(ref CurrentRecipientCertificate);
            if (value != null) {
                CurrentRecipientCertificate = new CertificateInfo();
                value.NativeCertificate.Clone(CurrentRecipientCertificate.NativeCertificate, true);
            }
        }

        /// <summary>
        /// The collection of certificates found in VRI entries and signatures in document Security Store.
        /// </summary>
        public CertificateCollection GetCertificates() {
            CertificateCollection Result = CertificateStore;
            return Result;
        }

        /// <summary>
        /// The collection of CRLs found in VRI entries and signatures in document Security Store.
        /// </summary>
        public ChainSettings GetCrls() {
            ChainSettings Result = CrlStore;
            return Result;
        }

        /// <summary>
        /// The collection of OCSP responses found in VRI entries and signatures in document Security Store.
        /// </summary>
        public CipherNode GetOcspResponses() {
            CipherNode Result = OcspStore;
            return Result;
        }

        /// <summary>
        /// Signature descriptors obtained as a result of verification.
        /// </summary>
        public SignatureCollection GetSignatures() {
            SignatureCollection Result = SignatureList;
            return Result;
        }

        /// <summary>
        /// Timestamp descriptors obtained as a result of verification.
        /// </summary>
        public TimestampCollection GetTimestamps() {
            TimestampCollection Result = TimestampList;
            return Result;
        }

        /// <summary>
        /// Specifies the validation moment in a string, in ISO 8601 format.
        /// </summary>
        public string GetValidationMoment() {
            string Result = ErrorUtils.DateTimeToIso8601(ValidationMoment);
            return Result;
        }

        public void SetValidationMoment(string ATimeInISO8601) {
            // Parsed with ErrorUtils.Iso8601ToDateTime, and GetValidationMoment converts it back
            // the same way.
            ValidationMoment = ErrorUtils.Iso8601ToDateTime(ATimeInISO8601);
        }

        /// <summary>
        /// Encryption keys are answered from settings. SignatureDTS keys are answered from the
        /// document timestamp fields that ValidateSignature fills. The custom attribute keys return
        /// the text built most recently. Any other key goes to the base class.
        /// </summary>
        protected internal override string GetSetting(string AKey) {
            string Result;

            string _Entry = null;
            int _EntryIdx = 0;

            if (SBStrUtils.__Global.StringEquals(AKey, "HardenedKeyGeneration", true)){
                Result = GetFactory().FromBoolean(settings.HardenedKeyGeneration);
            }
            else if (SBStrUtils.__Global.StringEquals(AKey, "RC4KeyBits", true)){
                Result = GetFactory().FromInteger(settings.RC4KeyBits);
            }
            else if (SBStrUtils.__Global.StringEquals(AKey, "EncryptionHandlerName", true)){
                Result = GetFactory().FromString(settings.EncryptionHandlerName);
            }
            else if (SBStrUtils.__Global.StringStartsWith(AKey, "SignatureDTS", true)){
                // The empty string is the answer when no document is loaded or the entry name
                // matches none of the four below.
                Result = GetFactory().FromString("");
                if (FPDFDocument != null) {
                    // Removes the 12 characters of "SignatureDTS". ParsePropertyIndex then splits
                    // the remaining suffix into an entry index bounded by SignatureList.Count and
                    // an entry name.
                    string _SigIndexStr = SBStrUtils.__Global.StringRemove(AKey, 0, 12);

                    ZalreNoConstants.ParsePropertyIndex(_SigIndexStr, SignatureList.Count, ref _EntryIdx, ref _Entry);
                    SignatureWrapper _SigDescr = SignatureList[_EntryIdx];

                    // Accuracy returns microseconds, SerialNumber the serial text, TSAName the URI
                    // note and Time the ISO 8601 label, all as stored by ValidateSignature.
                    if (ErrorUtils.SameText(_Entry, "Accuracy")){
                        Result = GetFactory().FromInteger(_SigDescr.placeholderTicks);
                    }
                    else if (ErrorUtils.SameText(_Entry, "SerialNumber")){
                        Result = GetFactory().FromString(_SigDescr.placeholderText);
                    }
                    else if (ErrorUtils.SameText(_Entry, "TSAName")){
                        Result = GetFactory().FromString(_SigDescr.placeholderNote);
                    }
                    else if (ErrorUtils.SameText(_Entry, "Time")){
                        Result = GetFactory().FromString(_SigDescr.placeholderLabel);
                    }
                }
            }
            else if (SBStrUtils.__Global.StringEquals(AKey, "CustomSignedAttributes", true)){
                Result = GetFactory().FromString(CustomSignedAttributesText);
            }
            else if (SBStrUtils.__Global.StringEquals(AKey, "CustomUnsignedAttributes", true)){
                Result = GetFactory().FromString(CustomUnsignedAttributesText);
            }
            else{
                Result = base.GetSetting(AKey);
            }
            return Result;
        }
        #region Constructor
        /// <summary>
        /// This method is intended for internal use only.
        /// </summary>
        public PdfSignatureProcessorBase(object AOwner, object AParent)
            : base(AOwner, AParent) {
            // Each store created here is owned by this object until Dispose, so the getters return
            // live collections from construction onward.
            Password = "";

            FDecryptionCertStorage = null;
            CurrentRecipientCertificate = null;

            CertificateStore = new CertificateCollection();
            CrlStore = new ChainSettings();
            OcspStore = new CipherNode();
            SignatureList = new SignatureCollection();
            TimestampList = new TimestampCollection();
            FExtractedCerts = new TElMemoryCertStorage();
            FExtractedCrls = new SBCRLStorage.TElMemoryCRLStorage();

            ValidationInProgress = false;
            ValidationContextStore = new CmsSignerState();

            // Context store events and validator host events are routed to the abstract Raise
            // methods, so a subclass learns of validation activity through them.
            ValidationContextStore.OnLog += new TlsCertValidateHandler(RaiseOwnerPasswordRequest);
            ValidationContextStore.OnCertificateValidityChange += new HostStopHandler(RaiseRevocationChanged);
            ValidationContextStore.OnRevocationInfoRetrieve += new TlsEstablishedHandler(RaiseSignatureValueChanged);
            ValidationContextStore.OnCertListRetrieve += new HostHandler(RaiseSignatureRemoved);
            ValidationContextStore.OnOCSPResponseRetrieve += new HostCertNeededHandler(RaiseCrlChanged);

            ValidationContextStore.ValidatorHost.OnLog += new ChainElementNeededHandler(RaiseAttributeChanged);
            ValidationContextStore.ValidatorHost.OnValidationRevocationCheckFailure += new ChainElementDownloadHandler(RaiseTimestampUpdated);
            ValidationContextStore.ValidatorHost.OnValidationError += new ChainValidationProgressHandler(RaiseCertificateChanged);
            ValidationContextStore.ValidatorHost.OnValidationSourcesObtained += new ErrorHandler(RaiseOcspChanged);
            ValidationContextStore.ValidatorHost.OnCertificateValidityChange += new HostAbortHandler(RaiseRevocationChanged);
            ValidationContextStore.ValidatorHost.OnRevocationInfoRetrieve += new TlsSessionHandler(RaiseSignatureValueChanged);
            ValidationContextStore.ValidatorHost.OnCertListRetrieve += new HostHandler2(RaiseSignatureRemoved);
            ValidationContextStore.ValidatorHost.OnOCSPResponseRetrieve += new CaNamesHandler(RaiseCrlChanged);

            // defaults
            ValidationContextStore.ForceCompleteChainValidation = false; //UseCompleteChainValidation
            ValidationContextStore.SingleValidator = false; //SingleValidator
            FValidator = null;
        }
        #endregion
        #region Destructor
        /// <summary>
        /// This method is intended for internal use only.
        /// </summary>
        public override void Dispose() {
            
            // Frees every owned object. FValidator is included even though ValidateAllSignatures
            // already frees its validator in a finally block.
            FreeAndNil(ref CurrentRecipientCertificate);
            FreeAndNil(ref FDecryptionCertStorage);

            FreeAndNil(ref CertificateStore);
            FreeAndNil(ref CrlStore);
            FreeAndNil(ref OcspStore);
            FreeAndNil(ref SignatureList);
            FreeAndNil(ref TimestampList);
            FreeAndNil(ref ValidationContextStore);
            FreeAndNil(ref FValidator);
            FreeAndNil(ref FExtractedCerts);
            FreeAndNil(ref FExtractedCrls);
            base.Dispose();

        }
        #endregion

        #region Properties

        /// <summary>
        /// Specifies the validation moment in a string, in ISO 8601 format.
        /// </summary>
        public string ValidationMomentText { get { return GetValidationMoment(); } set { SetValidationMoment(value); } }
        /// <summary>
        /// Holds password necessary to decrypt document contents.
        /// </summary>
        public string Password2 { get { return GetPassword(); } set { SetPassword(value); } }
        /// <summary>
        /// Holds a valid certificate if the document was encrypted with a public key.
        /// </summary>
        public CertificateInfo RecipientCertificate { get { return GetRecipientCertificate(); } set { SetRecipientCertificate(value); } }
        /// <summary>
        /// The collection of certificates found in VRI entries and signatures in document Security Store.
        /// </summary>
        public CertificateCollection Certificates { get { return GetCertificates(); } }
        /// <summary>
        /// The collection of CRLs found in VRI entries and signatures in document Security Store.
        /// </summary>
        public ChainSettings Crls { get { return GetCrls(); } }
        /// <summary>
        /// The collection of OCSP responses found in VRI entries and signatures in document Security Store.
        /// </summary>
        public CipherNode OcspResponses { get { return GetOcspResponses(); } }

        /// <summary>
        /// Returns the settings value converter of this class.
        /// </summary>
        /// <returns>The value converter.</returns>
        public override ComponentHost.ValueConverter GetFactory() {return PdfSignatureProcessorTypeInfo.Instance;}
        /// <summary>
        /// Reuses the caller's builder and clears its entries first, so each call yields text for
        /// one attribute collection only. Only the first value of each attribute is used, encoded
        /// with ErrorUtils.EncodeBytes, and an attribute with no values gets an empty byte array.
        /// </summary>
        internal static string BuildAttributeText(AttributeStringBuilder AUtils, SBPKCS7Utils.TElPKCS7Attributes AAttributes) {
            AUtils.Entries.Clear();

            for (int i = 0; i < AAttributes.Count; i++) {
                // For now we'll take only the FIRST attribute value.
                byte[] _Value0;

                try {
                    if (AAttributes.get_Values(i).Count > 0)
                        _Value0 = AAttributes.get_Values(i)[0];
                    else
                        _Value0 = ErrorUtils.EmptyBytes();

                    // The name comes from the attribute's OID through OIDToStr. Any failure drops
                    // only that attribute.
                    string _Name = SBStrUtils.__Global.OIDToStr(AAttributes.GetAttribute(i));
                    AUtils.AddEntry(_Name, ErrorUtils.EncodeBytes(_Value0, 0, _Value0 != null ? _Value0.Length : 0));
                }
                catch (System.Exception) {
                    //if any problem arises, we just ignore the attribute
                }
            }

            // Passes "=" and "\r\n" to ToText as the separators between a name and its value and
            // between entries.
            string _Result = AUtils.ToText("", new string('=', 1), "\r\n");
            return _Result;
        }

        /// <summary>
        /// This method is intended for internal use only and is not documented fully.
        /// </summary>
        /// <remarks>
        ///   use this function to enlist certificates in certificate collection.
        /// </remarks>
        internal int StoreCertificate(SBX509.TElX509Certificate Certificate) {
            // The certificate is cloned into a new wrapper with false as the second Clone
            // argument. The returned index is what wrappers and timestamp entries keep as their
            // certificate index.
            CertificateInfo _Cert = new CertificateInfo();
            Certificate.Clone(_Cert.NativeCertificate, false);
            int _Result = CertificateStore.Add(_Cert);
            return _Result;
        }

        /// <summary>
        /// A null argument is accepted and ignored, since callers pass handler properties straight
        /// in.
        /// </summary>
        internal void StoreRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo RevInfo) {
            if (RevInfo == null)
                return;

            // Each CRL is copied into a new wrapper. If the copy fails, the wrapper is freed and
            // the exception propagates to the caller, which aborts LoadSignatures.
            for (int i = 0; i < RevInfo.CRLCount; i++) {
                CertificateRevocationList InternalCRL = new CertificateRevocationList();
                try {
                    ((SBCRL.TElCertificateRevocationList)InternalCRL.NativeCRL).Assign(RevInfo[i]);
                }
                catch (System.Exception) {
                    FreeAndNil(ref InternalCRL);
                    throw;
                }

                CrlStore.Add(InternalCRL);
            }

            TElOCSPResponse OCSP = new TElOCSPResponse();
            try {
                // Each encoded response is parsed into the reused object and then copied into a
                // new item with Assign. Any failure for one response skips just that response.
                for (int i = 0; i < RevInfo.OCSPResponseCount; i++)
                    try {
                        OCSP.Load(RevInfo.get_OCSPResponses(i), 0, RevInfo.get_OCSPResponses(i) != null ? RevInfo.get_OCSPResponses(i).Length : 0);
                        
                        OcspResponseItem InternalOCSP = new OcspResponseItem();
                        try {
                            InternalOCSP.NativeResponse.Assign(OCSP);
                        }
                        catch (System.Exception) {
                            FreeAndNil(ref InternalOCSP);
                            throw;
                        }
                        OcspStore.Add(InternalOCSP);
                    }
                    catch (System.Exception) {
                    }
            }
            finally {
                FreeAndNil(ref OCSP);
            }
        }

        /// <summary>
        /// Does the same for the CMS message's own CRLs and OCSP responses. There the responses are
        /// objects, so they must be re-encoded before loading.
        /// </summary>
        internal void StoreCmsRevocationInfo(SBCMS.TElSignedCMSMessage CMS) {
            if (CMS == null)
                return;

            for (int i = 0; i < CMS.CRLs.Count; i++) {
                CertificateRevocationList InternalCRL = new CertificateRevocationList();
                try {
                    ((SBCRL.TElCertificateRevocationList)InternalCRL.NativeCRL).Assign(CMS.CRLs[i]);
                }
                catch (System.Exception) {
                    FreeAndNil(ref InternalCRL);
                    throw;
                }

                CrlStore.Add(InternalCRL);
            }

            TElOCSPResponse OCSP = new TElOCSPResponse();
            try {
                byte[] Data = null;
                for (int i = 0; i < CMS.OCSPResponses.Count; i++)
                    try {
                        int __Len = 0;
                        // The first Save, made with a zero length, is used to learn the size.
                        // After SetLength the second Save fills the buffer, and __Len bounds the
                        // Load. __Len is reset on every pass, while Data is reused.
                        CMS.OCSPResponses[i].Save(ref Data, 0, ref __Len);
                        SBUtils.__Global.SetLength(ref Data, __Len);
                        CMS.OCSPResponses[i].Save(ref Data, 0, ref __Len);

                        OCSP.Load(Data, 0, __Len);

                        OcspResponseItem InternalOCSP = new OcspResponseItem();
                        try {
                            InternalOCSP.NativeResponse.Assign(OCSP);
                        }
                        catch (System.Exception) {
                            FreeAndNil(ref InternalOCSP);
                            throw;
                        }
                        OcspStore.Add(InternalOCSP);
                    }
                    catch (System.Exception) {
                    }
            }
            finally {
                FreeAndNil(ref OCSP);
            }
        }

        internal static bool ContainsCrl(SBPDF.TElPDFPublicKeyRevocationInfo RevInfo, SBCRL.TElAbstractCRL Crl) {
            bool _Result = false;
            // Sizes are compared first, so byte content is compared only for CRLs of equal size.
            // The first match ends the search.
            for (int i = 0; i < RevInfo.CRLCount; i++)
                if ((RevInfo[i].CRLSize == Crl.CRLSize) && SBBufferUtils.__Global.CompareContent(RevInfo[i].CRLBinary, Crl.CRLBinary)) {
                    _Result = true;
                    break;
                }
            return _Result;
        }

        internal static bool ContainsOcspResponse(SBPDF.TElPDFPublicKeyRevocationInfo RevInfo, SBOCSPClient.TElOCSPResponse Ocsp) {
            bool _Result = false;
            // Each stored encoding is compared with EqualsToBytes, and the first match ends the
            // search.
            for (int i = 0; i < RevInfo.OCSPResponseCount; i++)
                if (Ocsp.EqualsToBytes(RevInfo.get_OCSPResponses(i))) {
                    _Result = true;
                    break;
                }
            return _Result;
        }

        /// <summary>
        /// A single shared instance, created in the static constructor, serves as the settings
        /// value converter that GetFactory returns.
        /// </summary>
        public class PdfSignatureProcessorTypeInfo : PdfDocumentBase.DocumentAccessor {
            public static readonly PdfSignatureProcessorBase.PdfSignatureProcessorTypeInfo Instance;
            protected internal PdfSignatureProcessorTypeInfo() {}
            static PdfSignatureProcessorTypeInfo() {
                Instance = new PdfSignatureProcessorBase.PdfSignatureProcessorTypeInfo();
            }
            public override System.Type GetManagedType() { return typeof(PdfSignatureProcessorBase); }
            /// <summary>
            /// Throws because PdfSignatureProcessorBase is abstract, so instances cannot be created
            /// through this accessor.
            /// </summary>
            public override object CreateInstance(object owner, object parent) { throw new System.Exception("abstract method"); }
        }
        #endregion
    }

}
