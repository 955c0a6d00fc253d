/*
 * Opens encrypted PDF content and checks its signatures, and reports each step through the
 * abstract callbacks declared below. For decryption, J tries the stored password as owner password
 * and then as user password. For public-key encryption, J repeats a callback until the recipient
 * certificate in ext matches. V rebuilds the per-signature records in exn and fills the shared
 * lists: exi for certificates, exj for CRLs, exk for OCSP responses and exo for timestamp entries.
 * U then runs S over every signature with one validator, and S expects exn to hold exactly one
 * record per signature, so V has to run first. The validation moment exp, and the stores exl and
 * exm that grow from one signature to the next, are shared state that U, S and K(handler,
 * validator) read and change.
 */
using System;

namespace sbx220w {
/// <summary>
/// Subclasses supply the callbacks declared below. The constructor registers several of them with
/// exq, and the decryption and validation methods call the others directly.
/// </summary>
public abstract class QKJ : QKO
{
    #region Protected members
    /// <summary>
    /// U sets this to true when a validation pass starts. V sets it back to false after rebuilding
    /// the signature records, and S does the same when a signature record's v_ is nonzero.
    /// </summary>
    protected bool exh = false;
    /// <summary>
    /// Certificate list. AddCertificate appends clones to it and returns their positions, which are
    /// stored in QKc.L and in timestamp entries. QOf.y also copies whole certificate storages into
    /// it.
    /// </summary>
    protected QnT exi = null;
    /// <summary>
    /// CRL list, filled by LoadRevocationInfo and LoadCMSRevocationInfo and cleared at the start of
    /// V.
    /// </summary>
    protected Qnv exj = null;
    /// <summary>
    /// OCSP response list, filled by the same two loaders and cleared at the start of V.
    /// </summary>
    protected QnH exk = null;
    /// <summary>
    /// Certificates taken from each validated signature's revocation data by H(handler, validator).
    /// V does not clear this store, so K(handler, validator) gives later signatures the
    /// certificates gathered from earlier ones.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage exl = null;
    /// <summary>
    /// CRL store that grows across signatures in the same way as exl. K(handler, validator) hands
    /// it to the validator after that signature's own CRLs.
    /// </summary>
    protected SBCRLStorage.TElMemoryCRLStorage exm = null;
    /// <summary>
    /// One QKc record per signature, appended by V in the same order as the signatures, so record i
    /// belongs to signature i.
    /// </summary>
    protected QKT exn = null;
    /// <summary>
    /// Timestamp entries from every signature. O tags each entry with J(index), and S selects
    /// entries by comparing By() with the signature index.
    /// </summary>
    protected @in exo = null;
    /// <summary>
    /// Validation moment; an empty date means none is set. U changes it for each signature and
    /// restores the saved value in its finally block. Dn and M convert it to and from a string.
    /// </summary>
    protected DateTime exp;
    /// <summary>
    /// Receives the callback delegates in the constructor, and collects each chain-validation
    /// result that S reads back through UL, UG and Up.
    /// </summary>
    protected Lr exq = null;
    /// <summary>
    /// Validator that exists only for the duration of U; U creates it and passes it to zE.J in its
    /// finally block.
    /// </summary>
    protected SBCertValidator.TElX509CertificateValidator exr = null;
    /// <summary>
    /// Password used by J, tried first as the owner password and then as the user password. Set
    /// with Q and read with l().
    /// </summary>
    protected string exs = "";
    /// <summary>
    /// Certificate for public-key decryption. f replaces it with a clone, and J checks it against
    /// the first recipient.
    /// </summary>
    protected Qnc ext = null;
    /// <summary>
    /// Storage attached to the public-key handler. J rebuilds it holding ext once a recipient match
    /// is found.
    /// </summary>
    protected SBCustomCertStorage.TElCustomCertStorage exu = null;
    /// <summary>
    /// Custom signed attributes of the last PAdES signature S processed, formatted by
    /// FormatAttributes and read through km under the name "CustomSignedAttributes".
    /// </summary>
    protected string exv = null;
    /// <summary>
    /// Custom unsigned attributes, produced and read the same way as exv under the name
    /// "CustomUnsignedAttributes".
    /// </summary>
    protected string exw = null;
    
    /// <summary>
    /// J calls this to ask for credentials. publicKey tells password decryption from certificate
    /// decryption, and needCredential is true while no working credential is known. J reads the
    /// cancel array back afterwards to decide whether to stop.
    /// </summary>
    protected abstract void D(bool publicKey, string issuer, byte[] serialNumber, byte[] subjectKeyId, bool needCredential, bool[] cancel);
    protected abstract void o(string host, string address, bool[] accept);
    protected abstract void u(int code, string message, string detail);
    protected abstract void P(int kind, string name, string value, string extra, int[] result);
    protected abstract void u(string name, string value, string extra, int[] result);
    protected abstract void LF(string host, bool[] abort);
    protected abstract void G(string host, string name, string value, byte[] data, bool[] abort);
    protected abstract void IL(string host);
    protected abstract void Lk(string eventId, string eventParam);
    protected abstract void LL(int code, string message);
    /// <summary>
    /// S calls this before checking a signature. The signer identity comes from the first CMS
    /// signer, and certFound is true when QKc.L is not negative. S reads both flag arrays back to
    /// decide whether to check the signature and its chain.
    /// </summary>
    protected abstract void D(int index, string issuer, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateSignature, bool[] validateChain);
    /// <summary>
    /// Reports the signature result code that S stores in QKc.I.
    /// </summary>
    protected abstract void A(int index, string issuer, byte[] serialNumber, byte[] subjectKeyId, int validationResult);
    /// <summary>
    /// S calls this before checking each timestamp entry. The two arrays return whether to check
    /// the timestamp and whether to check its TSA certificate chain.
    /// </summary>
    protected abstract void B(int index, string issuer, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateTimestamp, bool[] validateChain);
    /// <summary>
    /// Reports one timestamp entry's result code n, its chain validity k_ and the chain details
    /// BG() after S has checked it.
    /// </summary>
    protected abstract void k(int index, string issuer, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidity, int chainValidationDetails);
    /// <summary>
    /// Reports the signer's chain validity and details from exq, together with the subject DN of
    /// the certificate that was validated.
    /// </summary>
    protected abstract void y(int index, string subject, int chainValidity, int chainValidationDetails);
    #endregion
    #region Protected methods

    /// <summary>
    /// Runs C and then J, so a credential is asked for without checking whether the document is
    /// encrypted.
    /// </summary>
    protected void l(Object state) {
        C();
        J();
    }
    
    /// <summary>
    /// Does nothing when ewb is null. For already decrypted content it only resynchronises ewd and
    /// the permissions. For encrypted content it first gets credentials through J, because
    /// ewb.Decrypt needs the password or certificate that J set on the handler.
    /// </summary>
    protected void n() {
        if (ewb == null) return;
        if (ewb.Decrypted) {
            C();
            K();
        } else if (ewb.Encrypted) {
            C();
            J();
            ewb.Decrypt();
            K();
        }
    }
    
    /// <summary>
    /// Passes the current encryption handler to ewd first, then gets a working credential. Only the
    /// password handler and the public-key handler are handled; any other handler type leaves the
    /// method with nothing else done.
    /// </summary>
    protected void J() {
        ewd.R(ewb.EncryptionHandler);
        if (ewb.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler) {
            SBPDFSecurity.TElPDFPasswordSecurityHandler handler = ewb.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
            handler.OwnerPassword = exs;
            // The owner password is tried first. The user password is tried only when the owner
            // check fails, so a string that is both passwords is accepted as the owner password.
            bool valid = handler.IsOwnerPasswordValid();
            if (!valid) {
                handler.UserPassword = exs;
                valid = handler.IsUserPasswordValid();
            }
            bool[] cancel;
            // When the stored password already works, the callback still runs once with
            // needCredential false, so the subclass learns what kind of encryption is used.
            if (valid) {
                cancel = zE.GP(false);
                D(false, "", zE.d(), zE.d(), false, cancel);
            } else {
                // Asks again until a password works. Each round calls the callback with
                // needCredential true and then tries exs again, because the callback may have set
                // it through Q. The loop ends when a password validates; otherwise, once the
                // callback's array reads back as stop, zE.R is called with the invalid-password
                // code.
                while (!valid) {
                    cancel = zE.GP(true);
                    D(false, "", zE.d(), zE.d(), true, cancel);
                    bool stop = zE.GQ(cancel);
                    handler.OwnerPassword = exs;
                    valid = handler.IsOwnerPasswordValid();
                    if (!valid) {
                        handler.UserPassword = exs;
                        valid = handler.IsUserPasswordValid();
                    }
                    if (!valid && stop) zE.R(26214405, "Invalid password");
                }
            }
        } else if (ewb.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
            SBPDFSecurity.TElPDFPublicKeySecurityHandler handler = ewb.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
            // Only the first recipient of the first recipient group is matched. If the handler has
            // no groups, or its first group has no recipients, zE.R is called with the
            // decryption-failure code.
            if ((handler.RecipientGroupCount > 0) && (handler[0].RecipientInfoCount > 0))
            {
                SBPKCS7Utils.TElPKCS7Issuer recipient = handler[0].get_RecipientInfos(0);
                bool matched = false;
                while (true) {
                    // Checked before the callback, so needCredential is false when ext already
                    // holds the matching certificate with a private key.
                    if ((ext != null) && (ext.A != null) && ext.A.PrivateKeyExists && handler[0].RecipientInfoMatch(0, ext.A)) matched = true;
                    bool[] cancel = zE.GP(true);
                    D(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, !matched, cancel);
                    bool stop = zE.GQ(cancel);
                    // Checked again after the callback, so a certificate given through f during
                    // the callback is picked up in the same round. Without a match, the loop calls
                    // the callback again unless stop was requested.
                    if ((ext != null) && (ext.A != null) && ext.A.PrivateKeyExists && handler[0].RecipientInfoMatch(0, ext.A)) matched = true;
                    if (matched) break;
                    if (stop) zE.R(26214406, "Failed to decrypt the file");
                }
                // The old storage goes through zE.J, and then a new memory storage is made that
                // holds ext. A match is only recorded when ext is not null, so ext is set by this
                // point.
                object storage = exu;
                zE.J(ref storage);
                exu = (SBCustomCertStorage.TElCustomCertStorage)storage;
                exu = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                if (ext != null)
                    exu.Add(ext.A, true);
                // The handler decrypts using this storage, so it must already hold ext when
                // ewb.Decrypt runs in n.
                handler.CertStorage = exu;
            } else zE.R(26214406, "Failed to decrypt the file");
        }
    }
    
    /// <summary>
    /// Passes the current encryption handler to ewd, as both n and l(Object) do before any other
    /// step.
    /// </summary>
    protected void C() {
        ewd.R(ewb.EncryptionHandler);
    }
    
    /// <summary>
    /// Returns at once when the content is neither encrypted nor decrypted. Only public-key
    /// handlers change ewd.I, which is taken from the permissions of the first recipient group;
    /// password handlers leave it as it is.
    /// </summary>
    protected void K() {
        if (!ewb.Encrypted && !ewb.Decrypted) return;
        if (ewb.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
            SBPDFSecurity.TElPDFPublicKeySecurityHandler handler = ewb.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
            if (handler.RecipientGroupCount > 0)
                ewd.I = ewd.S(handler[0].Permissions);
        }
    }
    
    /// <summary>
    /// Rebuilds all collected signature data. The lists are cleared first, so repeated calls do not
    /// add duplicates. exl and exm are not cleared here.
    /// </summary>
    protected void V() {
        exi.Clear();
        exj.Clear();
        exk.Clear();
        exn.Clear();
        exo.Clear();
        // With 3 signatures last is 2 and the loop visits 0, 1 and 2. With none, last is -1 and
        // the if skips the do-while, which would otherwise run once with index 0.
        int last = (int)ewb.SignatureCount - 1;
        int index = 0;
        if (index <= last) {
            do {
                QKc info = new QKc();
                try {
                    // If info.V throws, the new record goes through zE.J and the exception is
                    // rethrown. The signatures after this one get no records, and exh is not
                    // reset.
                    info.V(ewb.get_Signatures(index));
                } catch(Exception) {
                    object infoObj = info;
                    zE.J(ref infoObj);
                    info = (QKc)infoObj;
                    throw;
                }
                // PAdES handlers get full certificate, revocation and timestamp collection through
                // O. Plain public-key handlers get only their signer certificate, through H, and
                // only when ewo is true.
                if (ewb.get_Signatures(index).Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
                    O(info, ewb.get_Signatures(index).Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler, index);
                else if ((ewb.get_Signatures(index).Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) && (ewo))
                    H(info, ewb.get_Signatures(index).Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler, index);
                // Every signature gets a record, even one with another handler type, so the
                // positions in exn stay the same as the signature indexes that S checks against.
                exn.i(info);
                index++;
            } while (index != last + 1);
        }
        exh = false;
    }
    
    /// <summary>
    /// Checks one signature and its chains, fills that signature's QKc record, and reports through
    /// the D, A, B, k and y callbacks. It needs the records that V built, and it needs K(handler,
    /// validator) to load the validator for PAdES signatures. Result codes set in QKc.I are 0
    /// valid, 1 not checked, 2 invalid and 4 exception.
    /// </summary>
    protected void S(int index, SBCertValidator.TElX509CertificateValidator validator) {
        SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvOk;
        int reason = 0;
        // If the signatures changed since V ran, the counts differ and zE.R is called before any
        // index is used.
        if (ewb.SignatureCount != exn.get_Count()) zE.R(1048579, "Signature index is out of bounds");
        SBPDF.TElPDFSignature signature = ewb.get_Signatures(index);
        QKc info = exn.IL(index);
        // Starts as 1, meaning not checked. It stays 1 when the callback turns signature checking
        // off.
        info.I = 1;
        exq.U();
        // Clears the validator log, so the text copied into exq later covers only this signature.
        validator.InternalLogger.Reset();
        if (signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) {
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
            bool validateSignature = true;
            bool validateChain = true;
            bool[] validateSignatureFlag = zE.GP(validateSignature);
            bool[] validateChainFlag = zE.GP(validateChain);
            if (handler.CMS.SignatureCount > 0) {
                // Attribute formatting runs only when the first signer has custom attributes. Any
                // failure is swallowed, and exv and exw then keep whatever they held before.
                if ((handler.CMS[0].CustomSignedAttributes.Count > 0) || (handler.CMS[0].CustomUnsignedAttributes.Count > 0)) {
                    try {
                        Dm attributes = new Dm(null, null);
                        try {
                            exv = FormatAttributes(attributes, handler.CMS[0].CustomSignedAttributes);
                            exw = FormatAttributes(attributes, handler.CMS[0].CustomUnsignedAttributes);
                        } finally {
                            object attributesObj = attributes;
                            zE.J(ref attributesObj);
                            attributes = (Dm)attributesObj;
                        }
                    } catch(Exception) {
                    }
                }
                D(index, handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, info.L >= 0, validateSignatureFlag, validateChainFlag);
            } else {
                D(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), info.L >= 0, validateSignatureFlag, validateChainFlag);
            }
            // The callback may have changed the flags, so the values are read back here before
            // they are used.
            validateSignature = zE.GQ(validateSignatureFlag);
            validateChain = zE.GQ(validateChainFlag);
            if (validateSignature) {
                // Sets up the handler and validator before Validate. Without it the validator
                // would still hold the trust and revocation data of the previous signature.
                K(handler, validator);
                bool signatureValid = false;
                try {
                    l(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", signature);
                    l(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", handler);
                    // Valid means the cryptographic check passed and the signature covers the
                    // document. An exception from either call leads to code 4.
                    signatureValid = signature.Validate(true) && signature.IsDocumentSigned();
                    info.exf = handler.UsePSS;
                    // Runs after the check, so the revocation data of this signature goes into
                    // exl, exm and exi for the signatures that are validated after it.
                    H(handler, validator);
                    if (signatureValid) info.I = 0; else info.I = 2;
                } catch(Exception) {
                    info.I = 4;
                }
                // For a document timestamp, the timestamp time becomes the signature's trusted
                // time, but only when the signature is valid; the time string is stored in either
                // case.
                if (handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp) {
                    if (info.I == 0) info.B = handler.DocumentTimestamp.Time;
                    info.T = zE.M(handler.DocumentTimestamp.Time);
                    if ((handler.DocumentTimestamp.TSANameSet && !handler.DocumentTimestamp.TSAName.IsEmpty)) {
                        if (handler.DocumentTimestamp.TSAName.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
                            info.exg = handler.DocumentTimestamp.TSAName.UniformResourceIdentifier;
                        else info.exg = "";
                    }
                    else info.exg = "";
                    // Accuracy is stored in microseconds. For example, 1 s, 5 ms and 7 µs give
                    // 1·1000000 + 5·1000 + 7 = 1005007.
                    if (handler.DocumentTimestamp.AccuracySet)
                        info.N = handler.DocumentTimestamp.AccuracySec * 1000000 + handler.DocumentTimestamp.AccuracyMilli * 1000 + handler.DocumentTimestamp.AccuracyMicro;
                    else
                        info.N = 0;
                    // The timestamp serial number is stored as a string made by BinaryToString.
                    info.h = SBBufferUtils.__Global.BinaryToString(handler.DocumentTimestamp.SerialNumber);
                }
                if (handler.CertIDCount > 0) A(index, handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, info.I);
                else A(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), info.I);
                // Will hold the earliest time among this signature's timestamps that are both
                // valid and have a valid chain. It stays empty when there are none.
                DateTime validationMoment = SBDateUtils.__Global.EmptyDateTime();
                bool timestampValid = false;
                SBX509.TSBCertificateValidity timestampValidity = SBX509.TSBCertificateValidity.cvStorageError;
                int timestampReason = 0;
                // Counts this signature's entries in the order O added them. It is used to pick
                // the matching CMS timestamp.
                int timestampIndex = 0;
                int lastEntry = (int)exo.get_Count() - 1;
                int entry = 0;
                if (entry <= lastEntry) {
                    do {
                        if (exo.S(entry).By() == index) {
                            SBCMS.TElCMSTimestamp timestamp;
                            SBTSPClient.TElClientTSPInfo timestampInfo;
                            // O adds the VRI timestamp after all CMS timestamps. So once every CMS
                            // timestamp has been used, the next matching entry is the VRI
                            // timestamp, and it has no CMS timestamp object.
                            if ((timestampIndex == handler.CMS[0].TimestampCount) && (handler.VRITimestamp != null)) {
                                timestamp = null;
                                timestampInfo = handler.VRITimestamp;
                            } else {
                                // There are more matching entries than CMS timestamps and no VRI
                                // timestamp, so the entries no longer line up with this handler.
                                if (timestampIndex >= handler.CMS[0].TimestampCount) zE.R(1048579, "Inconsistent state");
                                timestamp = handler.CMS[0].get_Timestamps(timestampIndex);
                                timestampInfo = timestamp.Info;
                            }
                            bool validateTimestamp = true;
                            bool validateTimestampChain = true;
                            bool[] validateTimestampFlag = zE.GP(validateTimestamp);
                            bool[] validateTimestampChainFlag = zE.GP(validateTimestampChain);
                            B(entry, exo.S(entry).BC(), exo.S(entry).Bx(), exo.S(entry).BE(), exo.S(entry).BB() >= 0, validateTimestampFlag, validateTimestampChainFlag);
                            validateTimestamp = zE.GQ(validateTimestampFlag);
                            validateTimestampChain = zE.GQ(validateTimestampChainFlag);
                            if (exq.R().Count != exq.a().get_Count()) ((QnD)exq).Q();
                            SBX509.TElX509Certificate certificate = null;
                            // A negative certificate index means O found no signer certificate.
                            // The certificate is then looked for in exq's storage, and a clone of
                            // any match is added to exi and stored on the entry, so later passes
                            // skip the lookup.
                            if (exo.S(entry).BB() < 0) {
                                certificate = exo.S(entry).By((SBCustomCertStorage.TElCustomCertStorage)exq.R());
                                if (certificate != null) {
                                    Qnc copy = new Qnc();
                                    certificate.Clone((SBX509.TElX509Certificate)copy.A, false);
                                    exo.S(entry).O(exi.i(copy));
                                }
                            }
                            else
                                certificate = exi.d(exo.S(entry).BB()).A;
                            timestampValid = false;
                            // Entry result codes: 0 valid, 2 invalid, 4 exception, and 3 when no
                            // TSA certificate is known. If the certificate is known but checking
                            // is turned off, n keeps its previous value.
                            if (validateTimestamp && (certificate != null)) {
                                try {
                                    if (timestamp != null) timestampValid = timestamp.Validate();
                                    else timestampValid = handler.ValidateVRITimestamp();
                                    if (timestampValid) exo.S(entry).n = 0;
                                    else exo.S(entry).n = 2;
                                } catch(Exception) {
                                    timestampValid = false;
                                    exo.S(entry).n = 4;
                                }
                            } else if (certificate == null) exo.S(entry).n = 3;
                            if (validateTimestampChain && (certificate != null)) {
                                l(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", validator);
                                DateTime moment;
                                // In legacy mode the TSA chain is checked at the timestamp's own
                                // time. Otherwise it is checked at exp, which U set from a later
                                // signature.
                                if (SBCertValidator.__Global.G_UseLegacyAdESValidation) moment = timestampInfo.Time;
                                else moment = exp;
                                if (timestamp != null)
                                    validator.Validate(certificate, timestamp.Certificates, false, moment, ref timestampValidity, ref timestampReason);
                                else
                                    validator.Validate(certificate, (SBCustomCertStorage.TElCustomCertStorage)null, false, moment, ref timestampValidity, ref timestampReason);
                                exo.S(entry).k_ = QOG.d(timestampValidity);
                                exo.S(entry).BM(QOG.C(timestampReason));
                                // Copies the validator log into the entry and clears it, so each
                                // entry's log holds only its own chain check.
                                if (validator != null) {
                                    exo.S(entry).Bw(validator.InternalLogger.Log.Text);
                                    validator.InternalLogger.Reset();
                                }
                            }
                            // Keeps the earliest qualifying time. For example, valid timestamps at
                            // 10:00 and then 09:00 leave 09:00. timestampValidity carries over
                            // from earlier entries when this entry's chain was not checked.
                            if (timestampValid && (timestampValidity == SBX509.TSBCertificateValidity.cvOk) && ((SBDateUtils.__Global.IsEmptyDateTime(validationMoment)) || (SBDateUtils.__Global.DateTimeAfter(validationMoment, timestampInfo.Time)))) validationMoment = timestampInfo.Time;
                            k(entry, exo.S(entry).BC(), exo.S(entry).Bx(), exo.S(entry).BE(), exo.S(entry).Bq(), exo.S(entry).n, exo.S(entry).k_, exo.S(entry).BG());
                            timestampIndex++;
                        }
                        entry++;
                    } while (entry != lastEntry + 1);
                }
                // The best timestamp time replaces any document timestamp time set earlier.
                if (!SBDateUtils.__Global.IsEmptyDateTime(validationMoment)) info.B = validationMoment;
                if (validateChain) {
                    // When exp is set, legacy mode uses it as it is. Otherwise the earlier of exp
                    // and the timestamp time is used; for example, a timestamp at 09:00 and an exp
                    // of 11:00 give 09:00.
                    if (!SBDateUtils.__Global.IsEmptyDateTime(exp)) {
                        if (SBCertValidator.__Global.G_UseLegacyAdESValidation) validationMoment = exp;
                        else if ((SBDateUtils.__Global.IsEmptyDateTime(validationMoment)) || (SBDateUtils.__Global.DateTimeAfter(validationMoment, exp))) validationMoment = exp;
                    } else if (SBDateUtils.__Global.IsEmptyDateTime(validationMoment)) {
                        if (SBCertValidator.__Global.G_UseLegacyAdESValidation) {
                            if (!SBDateUtils.__Global.IsEmptyDateTime(info.ewy.SigningTime))
                                validationMoment = info.ewy.SigningTime;
                            else
                                validationMoment = SBDateUtils.__Global.DateTimeUtcNow();
                        }
                        else
                            validationMoment = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                    int certIndex = -1;
                    // For non-PKCS1SHA1 signatures, the signer certificate is found from the first
                    // certificate ID, by key identifier or by issuer and serial number, each with
                    // its own criteria value. certIndex stays -1 when there is no ID or no match.
                    if (handler.SignatureType != SBPDFSecurity.TSBPDFPublicKeySignatureType.pstPKCS1SHA1) {
                        if (handler.CertIDCount > 0) {
                            SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                            try {
                                lookup.Criteria = 0;
                                lookup.Options = 2;
                                if (handler.get_CertIDs(0).IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier)
                                {
                                    lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
                                    lookup.Criteria = 128;
                                }
                                else
                                {
                                    lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
                                    lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
                                    lookup.Criteria = 1025;
                                }
                                certIndex = handler.Certificates.FindFirst(lookup);
                            } finally {
                                object lookupObj = lookup;
                                zE.J(ref lookupObj);
                                lookup = (SBCustomCertStorage.TElCertificateLookup)lookupObj;
                            }
                        }
                    } else if (handler.Certificates.ChainCount > 0) certIndex = handler.Certificates.get_Chains(0);
                    // When no certificate is found, the chain is not checked and y is not called,
                    // so exc and D keep their earlier values.
                    if (certIndex > -1) {
                        l(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", handler);
                        l(0, "PDFProcessor.BeforeValidateChain.Validator", validator);
                        validator.Validate(handler.Certificates[certIndex], (SBCustomCertStorage.TElCustomCertStorage)null, false, validationMoment, ref validity, ref reason);
                        info.exc = validity;
                        info.D = reason;
                        exq.YY(QOG.d(validity));
                        exq.Yd(QOG.C(reason));
                        exq.YI(validator.InternalLogger.Log.Text);
                        info.exd = exq.UL();
                        // F is raised to 3 only when the chain is valid, F was 1 or 2, every item
                        // the validator used is embedded in the signature (see n), and at least
                        // one timestamp is valid and has a valid chain.
                        if ((info.exc == SBX509.TSBCertificateValidity.cvOk) && ((info.F == 1) || (info.F == 2)) && (n(validator, handler)) && (handler.TimestampCount > 0) && (timestampValid) && (timestampValidity == SBX509.TSBCertificateValidity.cvOk)) info.F = 3;
                        y(index, handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), exq.UG(), exq.Up());
                    }
                }
            } else info.I = 1;
        } else if ((signature.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) && (ewo)) {
            SBPDFSecurity.TElPDFPublicKeySecurityHandler handler = signature.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
            string issuer = "";
            byte[] serialNumber = SBUtils.__Global.EmptyArray();
            byte[] subjectKeyId = SBUtils.__Global.EmptyArray();
            // For PKCS1SHA1 the identity comes from the signer certificate itself, and the key
            // identifier is read only when the extension mask has bit 2 set. For other types it
            // comes from the first certificate ID. Otherwise the empty defaults are reported.
            if ((handler.SignatureType == SBPDFSecurity.TSBPDFPublicKeySignatureType.pstPKCS1SHA1) && (handler.GetSignerCertificate() != null)) {
                issuer = handler.GetSignerCertificate().IssuerRDN.SaveToDNString();
                serialNumber = handler.GetSignerCertificate().SerialNumber;
                if ((handler.GetSignerCertificate().Extensions.Included & 2) == 2)
                    subjectKeyId = handler.GetSignerCertificate().Extensions.SubjectKeyIdentifier.KeyIdentifier;
            } else if (handler.CertIDCount > 0) {
                issuer = handler.get_CertIDs(0).Issuer.SaveToDNString();
                serialNumber = handler.get_CertIDs(0).SerialNumber;
                subjectKeyId = handler.get_CertIDs(0).SubjectKeyIdentifier;
            }
            bool validateSignature = true;
            bool validateChain = true;
            bool[] validateSignatureFlag = zE.GP(validateSignature);
            bool[] validateChainFlag = zE.GP(validateChain);
            D(index, issuer, serialNumber, subjectKeyId, info.L >= 0, validateSignatureFlag, validateChainFlag);
            validateSignature = zE.GQ(validateSignatureFlag);
            validateChain = zE.GQ(validateChainFlag);
            if (validateSignature) {
                bool signatureValid = false;
                try {
                    l(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", signature);
                    l(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", handler);
                    signatureValid = signature.Validate(true) && signature.IsDocumentSigned();
                    info.exf = false;
                    // Certificates go into exi only when no exception came before this line. The
                    // signature's validity does not affect it.
                    QOf.y((SBCustomCertStorage.TElCustomCertStorage)handler.Certificates, exi, false);
                    if (signatureValid) info.I = 0;
                    else info.I = 2;
                } catch(Exception) {
                    info.I = 4;
                }
                A(index, issuer, serialNumber, subjectKeyId, info.I);
                DateTime validationMoment = SBDateUtils.__Global.EmptyDateTime();
                if (validateChain) {
                    // validationMoment starts empty here, so without exp it is the signing time,
                    // or the current UTC time when the signing time is empty.
                    if (!SBDateUtils.__Global.IsEmptyDateTime(exp)) validationMoment = exp;
                    else if (SBDateUtils.__Global.IsEmptyDateTime(validationMoment)) {
                        if (!SBDateUtils.__Global.IsEmptyDateTime(info.ewy.SigningTime))
                            validationMoment = info.ewy.SigningTime;
                        else
                            validationMoment = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                    int certIndex = -1;
                    if (handler.SignatureType != SBPDFSecurity.TSBPDFPublicKeySignatureType.pstPKCS1SHA1) {
                        if (handler.CertIDCount > 0) {
                            SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                            try {
                                lookup.Criteria = 0;
                                lookup.Options = 2;
                                if (handler.get_CertIDs(0).IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier)
                                {
                                    lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
                                    lookup.Criteria = 128;
                                }
                                else
                                {
                                    lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
                                    lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
                                    lookup.Criteria = 1025;
                                }
                                certIndex = handler.Certificates.FindFirst(lookup);
                            } finally {
                                object lookupObj = lookup;
                                zE.J(ref lookupObj);
                                lookup = (SBCustomCertStorage.TElCertificateLookup)lookupObj;
                            }
                        }
                    } else if (handler.Certificates.ChainCount > 0) certIndex = handler.Certificates.get_Chains(0);
                    if (certIndex > -1) {
                        l(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", handler);
                        l(0, "PDFProcessor.BeforeValidateChain.Validator", validator);
                        validator.Validate(handler.Certificates[certIndex], (SBCustomCertStorage.TElCustomCertStorage)null, false, validationMoment, ref validity, ref reason);
                        info.exc = validity;
                        info.D = reason;
                        exq.YY(QOG.d(validity));
                        exq.Yd(QOG.C(reason));
                        exq.YI(validator.InternalLogger.Log.Text);
                        info.exd = exq.UL();
                        y(index, handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), exq.UG(), exq.Up());
                    }
                }
            } else info.I = 1;
        } else zE.R(26214410, "Security handler not found");
        // Any nonzero v_ in the record clears exh, whatever result codes were set above.
        if (info.v_ != 0) exh = false;
    }
    
    /// <summary>
    /// Validates every signature with one shared validator, which is attached to exq.d() for the
    /// duration and detached in the finally block. The finally block also restores exp, so the
    /// per-signature moments set in the loop never remain after the pass.
    /// </summary>
    protected void U() {
        exh = true;
        DateTime savedMoment = exp;
        exr = new SBCertValidator.TElX509CertificateValidator();
        try {
            exq.d().H(exr);
            int bound;
            int index;
            // Legacy mode goes forward and uses the same exp for every signature.
            if (SBCertValidator.__Global.G_UseLegacyAdESValidation) {
                bound = (int)ewb.SignatureCount - 1;
                index = 0;
                if (index <= bound) {
                    do {
                        S(index, exr);
                        index++;
                    } while (index != bound + 1);
                }
            } else {
                // Non-legacy mode goes from the last signature to the first, so the later
                // signatures already have their trusted times in B when an earlier one is checked.
                bound = 0;
                index = (int)ewb.SignatureCount - 1;
                if (index >= bound) {
                    do {
                        exp = savedMoment;
                        // Looks at the later signatures in order and stops at the first that is
                        // valid, has a valid chain and has a trusted time. That time becomes exp
                        // if it is earlier than the saved moment. For example, with 3 signatures,
                        // index 0 first checks signature 1 and uses signature 2 only when 1 does
                        // not qualify.
                        int later = index + 1;
                        while (later < (int)ewb.SignatureCount) {
                            QKc info = exn.IL(later);
                            if ((info.v_ == 0) && (info.exc == SBX509.TSBCertificateValidity.cvOk) && !SBDateUtils.__Global.IsEmptyDateTime(info.B)) {
                                if ((SBDateUtils.__Global.IsEmptyDateTime(exp)) || (SBDateUtils.__Global.DateTimeAfter(exp, info.B))) exp = info.B;
                                break;
                            }
                            later++;
                        }
                        S(index, exr);
                        index--;
                    } while (index != bound - 1);
                }
            }
        } finally {
            exq.d().U(exr);
            exp = savedMoment;
            object validatorObj = exr;
            zE.J(ref validatorObj);
            exr = (SBCertValidator.TElX509CertificateValidator)validatorObj;
        }
    }
    
    /// <summary>
    /// Collects a PAdES signature's certificates, revocation data and timestamps into the shared
    /// lists, and fills QKc.L, exa, G and q. G ends up true when any CMS or VRI timestamp exists.
    /// </summary>
    protected void O(QKc info, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, int index) {
        SBX509.TElX509Certificate certificate = handler.GetSignerCertificate();
        if (certificate != null) {
            info.L = AddCertificate(certificate);
            info.exa = certificate.SubjectRDN.SaveToDNString();
        }
        // These copies let S find TSA and chain certificates in exi later.
        QOf.y((SBCustomCertStorage.TElCustomCertStorage)handler.Certificates, exi, false);
        QOf.y((SBCustomCertStorage.TElCustomCertStorage)handler.DSSRevocationInfo.Certificates, exi, false);
        LoadRevocationInfo(handler.DSSRevocationInfo);
        LoadRevocationInfo(handler.RevocationInfo);
        LoadCMSRevocationInfo(handler.CMS);
        // Only the first CMS signer's timestamps are collected, in order, followed by the VRI
        // timestamp. S depends on this order when it pairs the entries with the timestamps.
        if ((handler.CMS.SignatureCount > 0) && (handler.CMS[0].TimestampCount > 0)) {
            int last = handler.CMS[0].TimestampCount - 1;
            int position = 0;
            if (position <= last) {
                do {
                    // Each entry records the timestamp info, the signer certificate's position in
                    // exi and its subject DN when a certificate is present, and the owning
                    // signature index through J.
                    iQ entry = new iQ();
                    entry.Z(handler.CMS[0].get_Timestamps(position).Info);
                    entry.BB(SBCMS.TSBCMSTimestampType.cvtGeneric);
                    certificate = handler.CMS[0].get_Timestamps(position).Info.GetSignerCertificate();
                    if (certificate != null) {
                        entry.O(AddCertificate(certificate));
                        entry.BC(certificate.SubjectRDN.SaveToDNString());
                    }
                    QOf.y(handler.CMS[0].get_Timestamps(position).Info.Certificates, exi, false);
                    entry.J(index);
                    exo.i(entry);
                    position++;
                } while (position != last + 1);
            }
            info.G = true;
        } else info.G = false;
        if (handler.VRITimestamp != null) {
            iQ entry = new iQ();
            entry.Z(handler.VRITimestamp);
            entry.BB(SBCMS.TSBCMSTimestampType.cvtGeneric);
            certificate = handler.VRITimestamp.GetSignerCertificate();
            if (certificate != null) {
                entry.O(AddCertificate(certificate));
                entry.BC(certificate.SubjectRDN.SaveToDNString());
            }
            QOf.y(handler.VRITimestamp.Certificates, exi, false);
            entry.J(index);
            exo.i(entry);
            info.G = true;
        }
        info.q = QOG.Yq(handler.HashAlgorithm);
    }
    
    /// <summary>
    /// For a plain public-key signature only the signer certificate is added to exi. QKc.L is left
    /// unset when the handler returns no certificate.
    /// </summary>
    protected void H(QKc info, SBPDFSecurity.TElPDFPublicKeySecurityHandler handler, int index) {
        SBX509.TElX509Certificate certificate = handler.GetSignerCertificate();
        if (certificate != null) {
            Qnc copy = new Qnc();
            certificate.Clone((SBX509.TElX509Certificate)copy.A, false);
            info.L = exi.i(copy);
            info.exa = certificate.SubjectRDN.SaveToDNString();
        }
        info.G = false;
        info.q = QOG.Yq(handler.HashAlgorithm);
    }
    
    /// <summary>
    /// Runs after a PAdES signature is checked. It adds the signature's revocation certificates to
    /// exi and exl, its CRLs to exm, and its OCSP responses to the validator, so signatures checked
    /// later can use them.
    /// </summary>
    protected void H(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator) {
        QOf.y((SBCustomCertStorage.TElCustomCertStorage)handler.RevocationInfo.Certificates, exi, false);
        handler.RevocationInfo.Certificates.ExportTo(exl);
        handler.DSSRevocationInfo.Certificates.ExportTo(exl);
        int last = handler.RevocationInfo.CRLCount - 1;
        int position = 0;
        if (position <= last) {
            do {
                exm.Add(handler.RevocationInfo[position]);
                position++;
            } while (position != last + 1);
        }
        last = handler.DSSRevocationInfo.CRLCount - 1;
        position = 0;
        if (position <= last) {
            do {
                exm.Add(handler.DSSRevocationInfo[position]);
                position++;
            } while (position != last + 1);
        }
        // One response object is reused and reloaded for each encoded response. A response that
        // fails to load or to be added is skipped, and the rest are still processed.
        SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
        try {
            last = handler.RevocationInfo.OCSPResponseCount - 1;
            position = 0;
            if (position <= last) {
                do {
                    try {
                        response.Load(handler.RevocationInfo.get_OCSPResponses(position), 0, handler.RevocationInfo.get_OCSPResponses(position) == null ? 0 : (int)handler.RevocationInfo.get_OCSPResponses(position).Length);
                        validator.AddKnownOCSPResponses(response);
                    } catch(Exception) {
                    }
                    position++;
                } while (position != last + 1);
            }
            last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
            position = 0;
            if (position <= last) {
                do {
                    try {
                        response.Load(handler.DSSRevocationInfo.get_OCSPResponses(position), 0, handler.DSSRevocationInfo.get_OCSPResponses(position) == null ? 0 : (int)handler.DSSRevocationInfo.get_OCSPResponses(position).Length);
                        validator.AddKnownOCSPResponses(response);
                    } catch(Exception) {
                    }
                    position++;
                } while (position != last + 1);
            }
        } finally {
            object responseObj = response;
            zE.J(ref responseObj);
            response = (SBOCSPClient.TElOCSPResponse)responseObj;
        }
    }
    
    /// <summary>
    /// Prepares the handler and validator for one PAdES signature. The options come from exq, and
    /// the moment is exp, or the current UTC time when exp is empty. All known data is then cleared
    /// and reloaded, so nothing from the previous signature is left.
    /// </summary>
    protected void K(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator) {
        handler.ForceCompleteChainValidation = exq.UR();
        handler.IgnoreChainValidationErrors = exq.UU();
        handler.OfflineMode = exq.Uj();
        handler.DeepValidation = false;
        if (!SBDateUtils.__Global.IsEmptyDateTime(exp)) handler.ValidationMoment = exp;
        else handler.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
        exq.O();
        validator.ClearTrustedCertificates();
        validator.ClearBlockedCertificates();
        validator.ClearKnownCertificates();
        validator.ClearKnownCRLs();
        validator.ClearKnownOCSPResponses();
        // exq.b runs after the validator's lists are cleared, so whatever it adds stays in place
        // for this signature.
        exq.b(validator);
        validator.AddKnownCertificates(handler.Certificates);
        int last = handler.RevocationInfo.CRLCount - 1;
        int position = 0;
        if (position <= last) {
            do {
                ((QnD)exq).M().Add(handler.RevocationInfo[position]);
                position++;
            } while (position != last + 1);
        }
        last = handler.DSSRevocationInfo.CRLCount - 1;
        position = 0;
        if (position <= last) {
            do {
                ((QnD)exq).M().Add(handler.DSSRevocationInfo[position]);
                position++;
            } while (position != last + 1);
        }
        // The CRLs of both revocation sets go through exq's CRL storage and are passed to the
        // validator together.
        validator.AddKnownCRLs(((QnD)exq).M());
        SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
        try {
            last = handler.RevocationInfo.OCSPResponseCount - 1;
            position = 0;
            if (position <= last) {
                do {
                    try {
                        response.Load(handler.RevocationInfo.get_OCSPResponses(position), 0, handler.RevocationInfo.get_OCSPResponses(position) == null ? 0 : (int)handler.RevocationInfo.get_OCSPResponses(position).Length);
                        validator.AddKnownOCSPResponses(response);
                    } catch(Exception) {
                    }
                    position++;
                } while (position != last + 1);
            }
            last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
            position = 0;
            if (position <= last) {
                do {
                    try {
                        response.Load(handler.DSSRevocationInfo.get_OCSPResponses(position), 0, handler.DSSRevocationInfo.get_OCSPResponses(position) == null ? 0 : (int)handler.DSSRevocationInfo.get_OCSPResponses(position).Length);
                        validator.AddKnownOCSPResponses(response);
                    } catch(Exception) {
                    }
                    position++;
                } while (position != last + 1);
            }
        } finally {
            object responseObj = response;
            zE.J(ref responseObj);
            response = (SBOCSPClient.TElOCSPResponse)responseObj;
        }
        // exl and exm are added last. They hold data from the signatures validated earlier in this
        // pass, which for non-legacy order are the later signatures in the document.
        validator.AddKnownCertificates(exl);
        validator.AddKnownCRLs(exm);
    }
    
    /// <summary>
    /// Returns true only when every certificate, CRL and OCSP response the validator used is also
    /// found in the signature's RevocationInfo or DSSRevocationInfo. It returns false at the first
    /// item found in neither. If the validator used nothing, the result is true.
    /// </summary>
    protected bool n(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler) {
        bool result = false;
        int last = validator.UsedCertificates.Count - 1;
        int position = 0;
        if (position <= last) {
            do {
                if ((handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[position]) < 0) && (handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[position]) < 0)) return result;
                position++;
            } while (position != last + 1);
        }
        last = validator.UsedCRLs.Count - 1;
        position = 0;
        if (position <= last) {
            do {
                if ((!ContainsCRL(handler.RevocationInfo, validator.UsedCRLs[position])) && (!ContainsCRL(handler.DSSRevocationInfo, validator.UsedCRLs[position]))) return result;
                position++;
            } while (position != last + 1);
        }
        last = validator.UsedOCSPResponses.Count - 1;
        position = 0;
        if (position <= last) {
            do {
                if ((!ContainsOCSPResponse(handler.RevocationInfo, validator.UsedOCSPResponses[position] as SBOCSPClient.TElOCSPResponse)) && (!ContainsOCSPResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[position] as SBOCSPClient.TElOCSPResponse))) return result;
                position++;
            } while (position != last + 1);
        }
        return true;
    }
    #endregion
    #region Public methods
    public string l() {
        return exs;
    }
    
    public void Q(string value) {
        exs = value;
    }
    
    public Qnc W() {
        return ext;
    }
    
    /// <summary>
    /// The current ext goes through zE.J first. A non-null argument is then cloned into a new
    /// holder, so later changes to the caller's object do not reach ext. With null, ext is whatever
    /// zE.J left in the reference.
    /// </summary>
    public void f(Qnc certificate) {
        object current = ext;
        zE.J(ref current);
        ext = (Qnc)current;
        if (certificate != null) {
            ext = new Qnc();
            certificate.A.Clone((SBX509.TElX509Certificate)ext.A, true);
        }
    }
    
    public QnT E() {
        return exi;
    }
    
    public Qnv i() {
        return exj;
    }
    
    public QnH DP() {
        return exk;
    }
    
    public QKT DD() {
        return exn;
    }
    
    public @in Dy() {
        return exo;
    }

    /// <summary>
    /// Converts exp to a string with zE.M, the same conversion S uses for timestamp times.
    /// </summary>
    public string Dn()
    {
        return zE.M(exp);
    }
    
    /// <summary>
    /// Parses value with zE.i and stores it as exp, the moment that K(handler, validator) and S
    /// use.
    /// </summary>
    public void M(string value) {
        exp = zE.i(value);
    }
    #endregion

    /// <summary>
    /// Answers named settings. Names that do not match here go to the base class. Names starting
    /// with "SignatureDTS" give a document timestamp field from a signature record, or an empty
    /// result when ewb is null or the field is not recognised.
    /// </summary>
    protected override string km(string name) {
        string field = null;
        int signatureIndex = 0;
        string result;
        if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true))
            result = Ly().LB(ewd.x);
        else if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true))
            result = Ly().LB((long)ewd.L);
        else if (SBStrUtils.__Global.StringEquals(name, "EncryptionHandlerName", true))
            result = Ly().LB(ewd.ews);
        else if (SBStrUtils.__Global.StringStartsWith(name, "SignatureDTS", true))
        {
            result = Ly().LB("");
            if (ewb != null)
            {
                // Removing the prefix's 12 characters leaves the suffix. QsK.S gets the record
                // count and returns the signature index and field name that select the record.
                string suffix = SBStrUtils.__Global.StringRemove(name, 0, 12);
                QsK.S(suffix, (int)exn.get_Count(), ref signatureIndex, ref field);
                QKc info = exn.II(signatureIndex);
                if (zE.K(field, "Accuracy"))
                    result = Ly().LB(info.N);
                else if (zE.K(field, "SerialNumber"))
                    result = Ly().LB(info.h);
                else if (zE.K(field, "TSAName"))
                    result = Ly().LB(info.exg);
                else if (zE.K(field, "Time"))
                    result = Ly().LB(info.T);
            }
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CustomSignedAttributes", true))
            result = Ly().LB(exv);
        else if (SBStrUtils.__Global.StringEquals(name, "CustomUnsignedAttributes", true))
            result = Ly().LB(exw);
        else
            result = base.km(name);
        return result;
    }

    /// <summary>
    /// Type descriptor returned by Ly. kF throws instead of creating an instance, and Lr returns
    /// QKJ.
    /// </summary>
    public new class rw : QKO.rG
    {
        public rw()
        {
        }

        public override System.Type Lr()
        {
            return typeof (sbx220w.QKJ);
        }

        public override Object kF(object owner, object options)
        {
            throw new Exception("abstract method");
        }
       
        internal static readonly rw O = new rw();
    }

    #region Constructors
    /// <summary>
    /// Creates the lists and storages, registers the abstract callbacks with exq and exq.d(), and
    /// calls YC(false) and YG(false) on exq. LF, G, IL and Lk are registered twice, once on exq and
    /// once on exq.d(). The two u overloads go to two different delegate types.
    /// </summary>
    public QKJ(object owner, object options): base(owner, options) {
        exs = "";
        exu = null;
        ext = null;
        exi = new QnT();
        exj = new Qnv();
        exk = new QnH();
        exn = new QKT();
        exo = new @in();
        exl = new SBCustomCertStorage.TElMemoryCertStorage();
        exm = new SBCRLStorage.TElMemoryCRLStorage();
        exh = false;
        exq = new Lr();
        exq.E(new LQ(o));
        exq.n(new Ln(LF));
        exq.S(new LO(G));
        exq.R(new LG(IL));
        exq.p(new Lw(Lk));
        exq.d().W(new Qnp(u));
        exq.d().x(new Qns(P));
        exq.d().p(new Qnm(u));
        exq.d().C(new QnE(LL));
        exq.d().Q(new Qnb(LF));
        exq.d().V(new QnL(G));
        exq.d().i(new Qni(IL));
        exq.d().Z(new Qnx(Lk));
        exq.YC(false);
        exq.YG(false);
        exr = null;
    }
    /// <summary>
    /// Passes each object-typed field through zE.J and stores back what it leaves, with base.Lu
    /// running last. The string fields exs, exv and exw are not touched.
    /// </summary>
    public override
    void Lu() {
        object obj = ext;
        zE.J(ref obj);
        ext = (Qnc)obj;
        obj = exu;
        zE.J(ref obj);
        exu = (SBCustomCertStorage.TElCustomCertStorage)obj;
        obj = exi;
        zE.J(ref obj);
        exi = (QnT)obj;
        obj = exj;
        zE.J(ref obj);
        exj = (Qnv)obj;
        obj = exk;
        zE.J(ref obj);
        exk = (QnH)obj;
        obj = exn;
        zE.J(ref obj);
        exn = (QKT)obj;
        obj = exo;
        zE.J(ref obj);
        exo = (@in)obj;
        obj = exq;
        zE.J(ref obj);
        exq = (Lr)obj;
        obj = exr;
        zE.J(ref obj);
        exr = (SBCertValidator.TElX509CertificateValidator)obj;
        obj = exl;
        zE.J(ref obj);
        exl = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        obj = exm;
        zE.J(ref obj);
        exm = (SBCRLStorage.TElMemoryCRLStorage)obj;
        base.Lu();
    }
    public override
    zp.GL Ly() {
        return rw.O;
    }
    #endregion
    #region Other Member Functions
    /// <summary>
    /// Clones the certificate into a new holder, adds it to exi, and returns the position that
    /// exi.i gives, which callers store as a certificate index.
    /// </summary>
    private int AddCertificate(SBX509.TElX509Certificate certificate) {
        Qnc copy = new Qnc();
        certificate.Clone((SBX509.TElX509Certificate)copy.A, false);
        return exi.i(copy);
    }
    
    /// <summary>
    /// Does nothing for null. A CRL that fails to copy is passed to zE.J and the exception is
    /// rethrown, which ends the method. An OCSP response that fails to load is skipped without
    /// notice.
    /// </summary>
    private void LoadRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo) {
        if (revocationInfo == null) return;
        int last = revocationInfo.CRLCount - 1;
        int position = 0;
        if (position <= last) {
            do {
                QnJ crl = new QnJ();
                try {
                    ((SBCRL.TElCertificateRevocationList)crl.B).Assign(revocationInfo[position]);
                } catch(Exception) {
                    object crlObj = crl;
                    zE.J(ref crlObj);
                    crl = (QnJ)crlObj;
                    throw;
                }
                exj.i(crl);
                position++;
            } while (position != last + 1);
        }
        SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
        try {
            last = revocationInfo.OCSPResponseCount - 1;
            position = 0;
            if (position <= last) {
                do {
                    try {
                        response.Load(revocationInfo.get_OCSPResponses(position), 0, revocationInfo.get_OCSPResponses(position) == null ? 0 : (int)revocationInfo.get_OCSPResponses(position).Length);
                        Qna ocsp = new Qna();
                        try {
                            ocsp.S.Assign(response);
                        } catch(Exception) {
                            object ocspObj = ocsp;
                            zE.J(ref ocspObj);
                            ocsp = (Qna)ocspObj;
                            throw;
                        }
                        exk.i(ocsp);
                    } catch(Exception) {
                    }
                    position++;
                } while (position != last + 1);
            }
        } finally {
            object responseObj = response;
            zE.J(ref responseObj);
            response = (SBOCSPClient.TElOCSPResponse)responseObj;
        }
    }
    
    /// <summary>
    /// Copies a CMS message's CRLs into exj and its OCSP responses into exk. It does nothing for a
    /// null message. CRL failures are rethrown and OCSP failures are skipped, as in
    /// LoadRevocationInfo.
    /// </summary>
    private void LoadCMSRevocationInfo(SBCMS.TElSignedCMSMessage message) {
        byte[] buffer = null;
        if (message == null) return;
        int last = message.CRLs.Count - 1;
        int position = 0;
        if (position <= last) {
            do {
                QnJ crl = new QnJ();
                try {
                    ((SBCRL.TElCertificateRevocationList)crl.B).Assign(message.CRLs[position]);
                } catch(Exception) {
                    object crlObj = crl;
                    zE.J(ref crlObj);
                    crl = (QnJ)crlObj;
                    throw;
                }
                exj.i(crl);
                position++;
            } while (position != last + 1);
        }
        SBOCSPClient.TElOCSPResponse response = new SBOCSPClient.TElOCSPResponse();
        try {
            last = message.OCSPResponses.Count - 1;
            position = 0;
            if (position <= last) {
                do {
                    try {
                        int size = 0;
                        // The first Save call runs with the current buffer and a size of 0. The
                        // size it returns is used to set the buffer length before the second Save
                        // call writes the data that is then loaded.
                        message.OCSPResponses[position].Save(ref buffer, 0, ref size);
                        SBUtils.__Global.SetLength(ref buffer, size);
                        message.OCSPResponses[position].Save(ref buffer, 0, ref size);
                        response.Load(buffer, 0, size);
                        Qna ocsp = new Qna();
                        try {
                            ocsp.S.Assign(response);
                        } catch(Exception) {
                            object ocspObj = ocsp;
                            zE.J(ref ocspObj);
                            ocsp = (Qna)ocspObj;
                            throw;
                        }
                        exk.i(ocsp);
                    } catch(Exception) {
                    }
                    position++;
                } while (position != last + 1);
            }
        } finally {
            object responseObj = response;
            zE.J(ref responseObj);
            response = (SBOCSPClient.TElOCSPResponse)responseObj;
        }
    }
    
    /// <summary>
    /// Clears list and then adds one item per attribute: the attribute's OID string and its first
    /// value, or zE.d() when the attribute has no values. An attribute that throws is skipped. The
    /// result comes from list.S with "=" and CRLF as arguments.
    /// </summary>
    private string FormatAttributes(Dm list, SBPKCS7Utils.TElPKCS7Attributes attributes) {
        list.U().Clear();
        int last = attributes.Count - 1;
        int position = 0;
        if (position <= last) {
            do {
                try {
                    byte[] value;
                    if (attributes.get_Values(position).Count > 0) value = attributes.get_Values(position)[0];
                    else value = zE.d();
                    Dm target = list;
                    string oid = SBStrUtils.__Global.OIDToStr(attributes.GetAttribute(position));
                    byte[] data = value;
                    int offset = 0;
                    byte[] source = value;
                    int length;
                    // A null value is given a length of 0, so zE.H gets a valid range.
                    if (value != null) length = ((System.Array)source).Length;
                    else length = 0;
                    target.l(oid, zE.H(data, offset, length));
                } catch(Exception) {
                }
                position++;
            } while (position != last + 1);
        }
        return list.S("", "=", "\r\n");
    }
    
    /// <summary>
    /// Compares the size first and then the bytes, and stops at the first CRL that matches. An
    /// empty revocation set gives false.
    /// </summary>
    private bool ContainsCRL(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl) {
        bool found = false;
        int last = revocationInfo.CRLCount - 1;
        int position = 0;
        if (position <= last) {
            do {
                if ((revocationInfo[position].CRLSize == crl.CRLSize) && (SBBufferUtils.__Global.CompareContent(revocationInfo[position].CRLBinary, crl.CRLBinary))) {
                    found = true;
                    break;
                }
                position++;
            } while (position != last + 1);
        }
        return found;
    }
    
    /// <summary>
    /// Checks whether the response matches any stored encoded response, using EqualsToBytes, and
    /// stops at the first match. An empty set gives false.
    /// </summary>
    private bool ContainsOCSPResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response) {
        bool found = false;
        int last = revocationInfo.OCSPResponseCount - 1;
        int position = 0;
        if (position <= last) {
            do {
                if (response.EqualsToBytes(revocationInfo.get_OCSPResponses(position))) {
                    found = true;
                    break;
                }
                position++;
            } while (position != last + 1);
        }
        return found;
    }
    #endregion
}
}
