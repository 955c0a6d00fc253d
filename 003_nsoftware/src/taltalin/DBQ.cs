/*
 * Base component logic for opening a PDF from a file name, a byte buffer or a caller stream,
 * unlocking it with a password or a certificate, and collecting its pages, attachments, DSS data
 * and signatures before validating those signatures and assigning levels. The document in fql and
 * the input stream in fqm, with its ownership flag fqn, are shared by nearly every method and are
 * emptied by ResetState. J() must run before rv("DSS") or the validation methods, because it fills
 * the certificate, CRL, OCSP, signature and timestamp lists that the index arrays and signature
 * objects point into. b() validates every signature with one validator. Outside legacy mode it
 * runs from last to first, so that times found for later signatures become the validation moment
 * for earlier ones.
 */
using System;
using System.IO;

namespace taltalin {
    public abstract class DBQ : cm {

        /// <summary>
        /// Loaded document. It is null before loading and after ResetState, so Y, A, e and rp check
        /// it, and the public actions report "not opened".
        /// </summary>
        protected SBPDF.TElPDFDocument fql;
        /// <summary>
        /// Stream the document is read from. It is set by m() and dropped by V(), G(bool), ys and
        /// ResetState.
        /// </summary>
        protected Stream fqm;
        /// <summary>
        /// True when fqm was created here, from a file or a buffer, and must be passed to pW.e on
        /// release. It is false for a caller stream, which is only forgotten.
        /// </summary>
        protected bool fqn;
        /// <summary>
        /// Encryption details returned by Tl. ResetState replaces the object, and w() refills it
        /// from the document's EncryptionHandler.
        /// </summary>
        protected Dgz fqo;
        protected Dag l; // attachments
        protected DBa fqp; // page info
        protected bool fqq;
        protected bool fqr;
        protected int fqs;
        /// <summary>
        /// EnableOldSignatures setting. Only when it is true are signatures with a plain public-key
        /// handler loaded by J() and validated by J(int, ...); otherwise they end with "Security
        /// handler not found".
        /// </summary>
        protected bool r;
        /// <summary>
        /// ReassembleMode setting, restricted by M to disabled, auto, hybrid or enabled. The
        /// default is auto, and e() applies the value.
        /// </summary>
        protected string fqt;
        /// <summary>
        /// PreferLegacyLevels setting. It is passed to each signature's loader, and it lets a
        /// level-4 signature qualify for the upgrade to level 8 in J(int, ...).
        /// </summary>
        protected bool fqu;
        /// <summary>
        /// IgnoreTimestampChainValidityForLevelDetection setting. When it is true, level upgrades
        /// accept a timestamp without a cvOk TSA chain, and accept later signatures regardless of
        /// their h value.
        /// </summary>
        protected bool E;
        /// <summary>
        /// Names of files opened for output by G(sender, ...). Before the list is released or
        /// reset, it is passed to DBo.fG.
        /// </summary>
        protected SBStringList.TElStringList fqv;
        /// <summary>
        /// Certificates gathered by w() from every validated advanced signature's revocation and
        /// DSS data. D() hands them to the validator for each later signature, and J() clears them
        /// on every reload.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage fqw;
        /// <summary>
        /// CRL counterpart of fqw. It has the same life cycle: it is filled by w(), read by D() and
        /// cleared by J().
        /// </summary>
        protected SBCRLStorage.TElMemoryCRLStorage fqx;
        /// <summary>
        /// Positions of the document-level DSS certificates in the certificate list, built by J()
        /// and read by rv("DSS") when bit 256 is set. fqz and fra hold the same for CRLs (bit 512)
        /// and OCSP responses (bit 1024).
        /// </summary>
        protected int[] fqy;
        protected int[] fqz;
        protected int[] fra;
        /// <summary>
        /// Validator for the current run. b() and w(string) create it, and their finally blocks
        /// release it.
        /// </summary>
        protected SBCertValidator.TElX509CertificateValidator frb;
        /// <summary>
        /// Password tried first as the owner password and then as the user password. The Encrypted
        /// event handler can change it through f(string) between attempts.
        /// </summary>
        protected string frc;
        /// <summary>
        /// Decryption certificate. Q(DJX) stores a private copy, so later changes to the caller's
        /// object do not affect it.
        /// </summary>
        protected DJX frd;
        /// <summary>
        /// Storage built by G() around frd and assigned to the public-key handler's CertStorage. It
        /// is replaced on every decryption.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage fre;

        /// <summary>
        /// The long-lived containers are created before ResetState, because ResetState calls Clear
        /// on l, fqp, fqw and fqx and would hit a null reference otherwise.
        /// </summary>
        public DBQ(object owner, object context) : base(owner, context) {
            fqo = null;
            fql = null;
            fqm = null;
            fqn = false;
            fqv = new SBStringList.TElStringList();
            l = new Dag();
            fqp = new DBa();
            fre = null;
            frd = null;
            fqw = new SBCustomCertStorage.TElMemoryCertStorage();
            fqx = new SBCRLStorage.TElMemoryCRLStorage();
            Dmn.Q();
            ResetState();
        }

        /// <summary>
        /// Releases every owned object by passing each field through pW.e by reference and storing
        /// back what it returns. base.ys runs last, after this class's state is gone.
        /// </summary>
        public override void ys() {
            object disposable = frd;
            pW.e(ref disposable);
            frd = (DJX) disposable;
            disposable = fre;
            pW.e(ref disposable);
            fre = (SBCustomCertStorage.TElCustomCertStorage) disposable;
            disposable = fqw;
            pW.e(ref disposable);
            fqw = (SBCustomCertStorage.TElMemoryCertStorage) disposable;
            disposable = fqx;
            pW.e(ref disposable);
            fqx = (SBCRLStorage.TElMemoryCRLStorage) disposable;
            disposable = fql;
            pW.e(ref disposable);
            fql = (SBPDF.TElPDFDocument) disposable;
            disposable = fqo;
            pW.e(ref disposable);
            fqo = (Dgz) disposable;
            disposable = l;
            pW.e(ref disposable);
            l = (Dag) disposable;
            disposable = fqp;
            pW.e(ref disposable);
            fqp = (DBa) disposable;
            // A caller-supplied stream is never passed to pW.e. Only the reference is dropped, so
            // the caller still owns it.
            if (fqn && fqm != null) {
                disposable = fqm;
                pW.e(ref disposable);
                fqm = (Stream) disposable;
            }
            fqm = null;
            // The recorded output file names are handed to DBo.fG before the list holding them is
            // released.
            DBo.fG(fqv);
            disposable = fqv;
            pW.e(ref disposable);
            fqv = (SBStringList.TElStringList) disposable;
            base.ys();
        }

        /// <summary>
        /// Returns every setting and cached object to its initial value. It runs from the
        /// constructor and from yk, after the base class has reset.
        /// </summary>
        private void ResetState() {
            object disposable;
            if (fqo != null) {
                disposable = fqo;
                pW.e(ref disposable);
                fqo = (Dgz) disposable;
            }

            // A fresh object is created rather than cleared, so a reference taken earlier from Tl
            // no longer reflects this component after a reset.
            fqo = new Dgz();

            if (fql != null) {
                disposable = fql;
                pW.e(ref disposable);
                fql = (SBPDF.TElPDFDocument) disposable;
                fql = null;
            }
            if (fqn && fqm != null) {
                disposable = fqm;
                pW.e(ref disposable);
                fqm = (Stream) disposable;
            }
            fqm = null;
            fqn = false;

            fqs = 0;
            fqq = false;
            fqr = false;

            this.r = false;
            // Default reassemble mode. e() leaves PromptReassemble untouched under auto.
            fqt = "auto";
            fqu = false;
            this.E = false;
            frc = "";

            if (fre != null) {
                disposable = fre;
                pW.e(ref disposable);
                fre = (SBCustomCertStorage.TElCustomCertStorage) disposable;
            }
            if (frd != null) {
                disposable = frd;
                pW.e(ref disposable);
                frd = (DJX) disposable;
            }

            // These collections are cleared in place rather than replaced, so objects already
            // returned by TT and TI remain this component's live lists.
            l.Clear();
            fqp.Clear();
            fqw.Clear();
            fqx.Clear();
            fqy = pW.Q(fqy, 0);
            fqz = pW.Q(fqz, 0);
            fra = pW.Q(fra, 0);

            DBo.fG(fqv);
        }
        /// <summary>
        /// Chooses the input source and opens fqm. Exactly one of file name (ejy) and caller stream
        /// (ejz) may be given, or neither when the byte buffer eka is non-empty. An empty buffer
        /// with no other source counts as no input.
        /// </summary>
        protected void m() {
            if (pW.J(ejy) && ejz == null && ((eka == null) ? 0 : eka.Length) == 0) pW.R(1048578, "Neither input filename nor an input stream have been provided");
            if (!pW.J(ejy) && ejz != null) pW.R(1048578, "Either input filename or input stream should be specified, but not both");
            // A named file must exist before any stream is opened, so a missing file leaves fqm
            // unset.
            if (!pW.J(ejy) && !System.IO.File.Exists(ejy)) pW.R(26214401, "The input file does not exist");

            // The file name wins over the buffer, and the buffer is used only when no caller
            // stream is given. Streams opened here are owned (fqn true), while the caller's stream
            // is borrowed (fqn false).
            if (!pW.J(ejy)) {
                fqm = lm.b(ejy);
                fqn = true;
            } else
                if (ejz == null) {
                    fqm = lm.e(eka);
                    fqn = true;
                }
                else {
                    fqm = ejz;
                    fqn = false;
                }
        }
        /// <summary>
        /// Ends processing without output. An owned stream goes through pW.e, a borrowed one is
        /// only forgotten, and both fields return to their empty state.
        /// </summary>
        protected void V() {
            if (fqn && fqm != null) {
                object disposable = fqm;
                pW.e(ref disposable);
                fqm = (Stream) disposable;
            }
            fqm = null;
            fqn = false;
        }
        /// <summary>
        /// Finishes processing. When output is wanted, fqm and the output settings ekb, ekc and eke
        /// go to lm.k, whose result lands in ekd. This has to happen before fqm is released below,
        /// because it is the stream being passed.
        /// </summary>
        protected void G(bool produceOutput) {
            if (produceOutput)
                ekd = lm.k(fqm, ekb, ekc, eke);

            if (fqn && fqm != null) {
                object disposable = fqm;
                pW.e(ref disposable);
                fqm = (Stream) disposable;
            }
            fqm = null;
            fqn = false;
        }

        /// <summary>
        /// Rebuilds the page list and the attachment list from the loaded document, so both mirror
        /// its current contents. With no document, it returns and leaves the old lists unchanged.
        /// </summary>
        protected void Y() {
            if (fql == null)
                return;

            fqp.Clear();
            for (int i = 0; i <= fql.PageInfoCount - 1; i++) {
                DBD newInfo = new DBD();
                newInfo.o(fql[i]);

                fqp.N(newInfo);
            }

            l.Clear();

            for (int i = 0; i <= fql.AttachedFileCount - 1; i++)
                t(fql.get_AttachedFiles(i));
        }
        /// <summary>
        /// Raises DocumentLoaded, first by name through rl and then through L with a one-element
        /// flag that starts as false. If the handler sets the flag, processing stops with code
        /// 1048582, "Cancelled by the user".
        /// </summary>
        protected void x() {
            this.rl("DocumentLoaded", "");
            bool shutdown = false;
            bool[] shutdownRef = pW.Wq(shutdown);
            L(shutdownRef);
            shutdown = pW.Wx(shutdownRef);
            if (shutdown) pW.R(1048582, "Cancelled by the user");
        }
        /// <summary>
        /// Supplies the stream for writing output. When pW.J(eke) holds, no output file is named
        /// and a MemoryStream is returned. Otherwise the name derived by DBo.fW is recorded in fqv
        /// before the file stream is made. In both cases the receiver is told it owns the stream.
        /// </summary>
        protected void G(object sender, ref System.IO.Stream stream, ref bool ownsStream) {
            if (pW.J(eke)) {
                stream = new MemoryStream();
                ownsStream = true;
            } else {
                string fileName = DBo.fW(eke);
                fqv.Add(fileName);
                stream = lm.w(fileName);
                ownsStream = true;
            }
        }
        /// <summary>
        /// Refreshes the encryption details, then runs the credential negotiation in G(). This is
        /// the same pair of steps A() uses before decrypting.
        /// </summary>
        protected void u(object sender) {
            w();
            G();
        }
        /// <summary>
        /// Forwards DocumentLoaded to ejw cast as DBB. With no ejw, nothing is raised and the flag
        /// keeps its incoming value.
        /// </summary>
        protected void L(bool[] shutdown) {
            if (ejw != null) ((object) ejw as DBB).FireDocumentLoaded(shutdown);
        }
        /// <summary>
        /// Raises Encrypted with the recipient's issuer, serial number and key identifier, which
        /// are empty for passwords. needCredentials tells the handler a password or certificate is
        /// still required, and the flag array lets it abort.
        /// </summary>
        protected void k(bool isPublicKey, string issuer, byte[] serialNumber, byte[] subjectKeyId, bool needCredentials, bool[] shutdown) {
            if (ejw != null) ((object) ejw as DBB).FireEncrypted(isPublicKey, issuer, serialNumber, subjectKeyId, needCredentials, shutdown);
        }
        /// <summary>
        /// Obtains working credentials for the document's security handler. For a password handler,
        /// frc is tried as the owner password, then as the user password. For a public-key handler,
        /// only the first recipient of the first group is matched against frd. Any other handler
        /// type is accepted without checks.
        /// </summary>
        protected void G() {
            fqo.G(fql.EncryptionHandler);

            bool[] shutdownRef;
            bool shutdown;
            if (fql.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler) {
                var passwordHandler = fql.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
                passwordHandler.OwnerPassword = frc;
                bool passwordValid;
                if (passwordHandler.IsOwnerPasswordValid()) passwordValid = true;
                else {
                    passwordHandler.UserPassword = frc;
                    passwordValid = passwordHandler.IsUserPasswordValid();
                }
                // With a valid password, the event fires once with needCredentials false.
                // Otherwise the loop asks, re-reads frc, which the handler may have set with
                // f(string), and tries again.
                if (passwordValid) {
                    shutdownRef = pW.Wq(false);
                    k(false, "", pW.ar(), pW.ar(), false, shutdownRef);
                } else
                    while (!passwordValid) {
                        // The flag is preset to true, so a handler that neither supplies a valid
                        // password nor clears the flag ends the loop with "Invalid password". A
                        // handler that clears the flag is asked again on every pass.
                        shutdownRef = pW.Wq(true);
                        k(false, "", pW.ar(), pW.ar(), true, shutdownRef);
                        shutdown = pW.Wx(shutdownRef);
                        passwordHandler.OwnerPassword = frc;
                        if (passwordHandler.IsOwnerPasswordValid())
                            passwordValid = true;
                        else {
                            passwordHandler.UserPassword = frc;
                            passwordValid = passwordHandler.IsUserPasswordValid();
                        }
                        if (!passwordValid && shutdown) pW.R(26214405, "Invalid password");
                    }
            } else
                if (fql.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
                    SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = fql.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;

                    // A handler with no recipient groups, or no recipients in the first group, is
                    // reported as "Failed to decrypt the file" without any event.
                    if (publicKeyHandler.RecipientGroupCount > 0 && publicKeyHandler[0].RecipientInfoCount > 0) {
                        SBPKCS7Utils.TElPKCS7Issuer recipient = publicKeyHandler[0].get_RecipientInfos(0);
                        bool certificateMatches = false;
                        while (true) {
                            // The match is tested both before and after the event. A certificate
                            // already present makes needCredentials false, and one supplied by the
                            // handler through Q(DJX) is picked up on the same pass. The loop exits
                            // on a match and fails if the handler leaves the flag true.
                            if (frd != null && frd.ms() != null && frd.ms().PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, frd.ms()))
                                certificateMatches = true;
                            shutdownRef = pW.Wq(true);
                            k(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, !certificateMatches, shutdownRef);
                            shutdown = pW.Wx(shutdownRef);
                            if (frd != null && frd.ms() != null && frd.ms().PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, frd.ms())) certificateMatches = true;

                            if (certificateMatches) break;
                            if (shutdown) pW.R(26214406, "Failed to decrypt the file");
                        }

                        // The previous storage is released and a new one is built that holds only
                        // the current decryption certificate. The handler then decrypts with the
                        // key of that certificate.
                        object storage = fre;
                        pW.e(ref storage);
                        fre = (SBCustomCertStorage.TElCustomCertStorage) storage;

                        fre = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
                        if (frd != null)
                            fre.Add(frd.ms(), true);

                        publicKeyHandler.CertStorage = fre;
                    } else pW.R(26214406, "Failed to decrypt the file");
                }
        }

        /// <summary>
        /// Prepares an opened document for reading. An already decrypted one only needs its
        /// encryption details and permissions. An encrypted one needs credentials from G() and a
        /// call to Decrypt before its permissions are read. An unencrypted document is left as it
        /// is.
        /// </summary>
        protected void A() {
            if (fql == null) return;

            if (fql.Decrypted) {
                w();
                H();
            }
            else if (fql.Encrypted) {
                w();
                G();
                fql.Decrypt();
                H();
            }
        }
        /// <summary>
        /// Copies the document's current security handler details into fqo.
        /// </summary>
        protected void w() {
            fqo.G(fql.EncryptionHandler);
        }
        /// <summary>
        /// Converts permissions only for a public-key handler, taking those of its first recipient
        /// group. For password handlers fqo.u is left as fqo.G set it.
        /// </summary>
        protected void H() {
            if (!fql.Encrypted && !fql.Decrypted) return;

            // convert permissions
            if (fql.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
                var publicKeyHandler = fql.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
                if (publicKeyHandler.RecipientGroupCount > 0) {
                    fqo.u = DBo.ff(publicKeyHandler[0].Permissions);
                }
            }
        }
        /// <summary>
        /// Applies ReassembleMode. disabled and enabled force the prompt flag off and on. hybrid
        /// turns it on only when the file uses a hybrid cross-reference table. auto, and hybrid
        /// without one, keep the file's own setting.
        /// </summary>
        protected void e() {
            if (fql == null || fql.PDFFile == null) return;

            if (pW.x(fqt, "disabled"))
                fql.PDFFile.PromptReassemble = false;
            else
                if (pW.x(fqt, "enabled"))
                    fql.PDFFile.PromptReassemble = true;
                else
                    if (pW.x(fqt, "hybrid") && fql.PDFFile.HybridXRefUsed) fql.PDFFile.PromptReassemble = true;
        }

        /// <summary>
        /// Reloads all signature data. The shared certificate, CRL, OCSP, signature and timestamp
        /// lists and the caches are cleared first, because c, K and i append to those lists and
        /// return positions in them. The DSS index arrays built next are only meaningful against
        /// the freshly emptied lists.
        /// </summary>
        protected void J() {
            dI();

            eku.Clear();
            ekx.Clear();
            ela.Clear();
            ena.Clear();
            eng.Clear();

            // clean cached storages
            fqw.Clear();
            fqx.Clear();

            // process DSS CA storage
            fqy = c((SBCustomCertStorage.TElCustomCertStorage) fql.DSSRevocationInfo.Certificates);

            // process DSS CRLs
            fqz = K(fql.DSSRevocationInfo);

            // process DSS OCSP
            fra = i(fql.DSSRevocationInfo);

            // A signature that fails to load is released and the exception is rethrown. It is
            // never added to the list, and the loop stops at that signature.
            for (int i = 0; i <= fql.SignatureCount - 1; i++) {
                DBX signature = new DBX();
                try {
                    signature.G(fql.get_Signatures(i), fqu);
                }
                catch (Exception) {
                    object disposable = signature;
                    pW.e(ref disposable);
                    signature = (DBX) disposable;
                    throw;
                }
                // Once added to the list, the signature keeps a back reference to this component.
                // Data collection then depends on the handler: advanced handlers go to R, plain
                // public-key handlers go to m only when EnableOldSignatures is on, and other
                // handlers get only the basic load.
                ena.N(signature);
                signature.enj = this;

                if (fql.get_Signatures(i).Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
                    R(signature, fql.get_Signatures(i).Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler, i);
                else
                    if (fql.get_Signatures(i).Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler && this.r)
                        m(signature, fql.get_Signatures(i).Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler, i);
            }

            // ems is false after loading. b() sets it to true before a validation run, and J(int,
            // ...) clears it whenever a signature ends with a nonzero r_.
            ems = false;
            this.rl("SignaturesLoaded", "");
        }

        /// <summary>
        /// Validates one signature and sets its status codes and level. ens starts at 1 and becomes
        /// 0 when valid, 2 when invalid or 4 when validation throws. It stays 1 if the handler
        /// skips signature validation. Handlers are consulted through T, d and h before and after
        /// each step.
        /// </summary>
        protected void J(int index, SBCertValidator.TElX509CertificateValidator validator) {
            SBX509.TSBCertificateValidity chainValidity = default(SBX509.TSBCertificateValidity);
            int chainReason = 0;
            if (fql.SignatureCount != ena.get_Count()) pW.R(1048579, "Signature index is out of bounds");
            SBPDF.TElPDFSignature pdfSignature = fql.get_Signatures(index);
            DBX signature = ((DBg) (object) ena).G(index);
            signature.ens = 1;
            ((cW) signature).Gi();

            bool validateSignature, validateChain;
            bool[] validateSignatureRef, validateChainRef, cancelRef;

            // T asks the handler whether to check the signature and its chain, with both
            // defaulting to true. The identity comes from the first CMS signer, or is empty when
            // the CMS holds none.
            if (pdfSignature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) {
                var handler = pdfSignature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;

                validateSignatureRef = pW.Wq(true);
                validateChainRef = pW.Wq(true);
                if (handler.CMS.SignatureCount > 0)
                    T(index, ((cW) signature).Ga(), handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber,
                        handler.CMS[0].Signer.SubjectKeyIdentifier, signature.enm >= 0, validateSignatureRef, validateChainRef);
                else
                    T(index, ((cW) signature).Ga(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signature.enm >= 0, validateSignatureRef, validateChainRef);

                validateSignature = pW.Wx(validateSignatureRef);
                validateChain = pW.Wx(validateChainRef);

                if (validateSignature) {
                    // The handler and validator must be configured by D before Validate runs,
                    // because D sets the validation moment and loads the known certificates, CRLs
                    // and OCSP responses.
                    D(handler, validator);

                    try {
                        k(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", pdfSignature);
                        k(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", handler);
                        // A signature counts as valid only if its cryptographic check passes and
                        // it covers the document. The call to w() follows Validate, so it is
                        // skipped when Validate throws.
                        bool valid = pdfSignature.Validate(true) && pdfSignature.IsDocumentSigned();
                        signature.q = handler.UsePSS;
                        w(signature, handler, validator);
                        if (valid)
                            signature.ens = 0;
                        else
                            signature.ens = 2;
                    } catch (Exception) {
                        signature.ens = 4;
                    }

                    // For signature type 2, a valid signature takes the document timestamp's time
                    // as its T.
                    if ((int) handler.PAdESSignatureType == 2 && signature.ens == 0) ((cW) signature).T = handler.DocumentTimestamp.Time;

                    cancelRef = pW.Wq(false);
                    if (handler.CertIDCount > 0)
                        d(index, ((cW) signature).Ga(), handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber,
                            handler.get_CertIDs(0).SubjectKeyIdentifier, signature.ens, cancelRef);
                    else
                        d(index, ((cW) signature).Ga(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signature.ens, cancelRef);
                    if (pW.Wx(cancelRef)) cT.G();

                    // validate CMS timestamps
                    var validationTime = SBDateUtils.__Global.EmptyDateTime();
                    bool timestampValid = false;
                    bool anyTimestampValid = false;
                    var tsaValidity = SBX509.TSBCertificateValidity.cvStorageError;
                    var bestTsaValidity = SBX509.TSBCertificateValidity.cvStorageError;
                    int tsaReason = 0;
                    string signatureId = ((cW) signature).Ga();
                    int timestampIndex = 0;
                    // The whole timestamp list is scanned, but only entries whose GL equals this
                    // signature's identifier are processed. timestampIndex counts those matches
                    // and maps them in order onto the CMS timestamps. One match beyond the CMS
                    // count maps onto the VRI timestamp. For example, with two CMS timestamps and
                    // a VRI timestamp, matches 0 and 1 are CMS and match 2 is VRI, and a fourth
                    // match reports "Inconsistent state".
                    for (int i = 0; i <= eng.get_Count() - 1; i++) {
                        TQ timestamp = eng.G(i);
                        if (!SBStrUtils.__Global.StringEquals(timestamp.GL(), signatureId)) continue;

                        SBCMS.TElCMSTimestamp cmsTimestamp;
                        SBTSPClient.TElClientTSPInfo tspInfo;
                        if (timestampIndex == handler.CMS[0].TimestampCount && handler.VRITimestamp != null) {
                            cmsTimestamp = null;
                            tspInfo = handler.VRITimestamp;
                        }
                        else {
                            if (timestampIndex >= handler.CMS[0].TimestampCount) pW.R(1048579, "Inconsistent state");
                            cmsTimestamp = handler.CMS[0].get_Timestamps(timestampIndex);
                            tspInfo = cmsTimestamp.Info;
                        }

                        bool[] validateTimestampRef = pW.Wq(true);
                        bool[] validateTsaRef = pW.Wq(true);
                        h(i, timestamp.Gn(), timestamp.GK(), timestamp.Gv(), timestamp.GC(), timestamp.Gh() >= 0, validateTimestampRef, validateTsaRef);
                        bool validateTimestamp = pW.Wx(validateTimestampRef);
                        bool validateTsa = pW.Wx(validateTsaRef);

                        // When the counts of ekr and ekj differ, the base Y() runs before
                        // timestamp.D reads ekr.
                        if (ekr.Count != ekj.get_Count()) ((cm) this).Y();

                        SBX509.TElX509Certificate tsaCertificate;
                        if (timestamp.Gh() < 0) { // not validated
                            // The TSA certificate is cloned into a new DJX and appended to the
                            // certificate list, and its position is stored on the timestamp.
                            tsaCertificate = timestamp.D(ekr);
                            if (tsaCertificate != null) {
                                DJX tsaCertificateCopy = new DJX();
                                tsaCertificate.Clone((SBX509.TElX509Certificate) tsaCertificateCopy.ms(), false);
                                timestamp.i(eku.N(tsaCertificateCopy));
                            }
                        }
                        else { // already validated on event handler
                            tsaCertificate = eku.Q(timestamp.Gh()).ms();
                        }

                        // Timestamp result codes: 0 valid, 2 invalid, 4 on an exception, and 3
                        // when no TSA certificate was found. If validation was declined and a
                        // certificate exists, o_ keeps its previous value.
                        timestampValid = false;
                        if (validateTimestamp && tsaCertificate != null) {
                            try {
                                if (cmsTimestamp != null)
                                    timestampValid = cmsTimestamp.Validate();
                                else
                                    timestampValid = handler.ValidateVRITimestamp();

                                if (timestampValid) {
                                    timestamp.o_ = 0;
                                    anyTimestampValid = true;
                                }
                                else
                                    timestamp.o_ = 2;
                            } catch (Exception) {
                                timestampValid = false;
                                timestamp.o_ = 4;
                            }
                        } else if (tsaCertificate == null) {
                            timestamp.o_ = 3;
                        }

                        if (validateTsa && tsaCertificate != null) {
                            k(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", validator);

                            // In legacy mode, the TSA chain is checked at the time the timestamp
                            // itself states. Otherwise it is checked at elz, the moment b()
                            // derived from later signatures.
                            System.DateTime tsaValidationMoment;
                            if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
                                tsaValidationMoment = tspInfo.Time;
                            else
                                tsaValidationMoment = elz;
                            if (cmsTimestamp != null)
                                validator.Validate(tsaCertificate, cmsTimestamp.Certificates, false, tsaValidationMoment, ref tsaValidity, ref tsaReason);
                            else
                                validator.Validate(tsaCertificate, (SBCustomCertStorage.TElCustomCertStorage) null, false, tsaValidationMoment, ref tsaValidity, ref tsaReason);
                            timestamp.y = DJz.yO(tsaValidity);
                            timestamp.Ra(DJz.yE(tsaReason));
                            if (validator != null) {
                                timestamp.RJ(validator.InternalLogger.Log.Text);
                                validator.InternalLogger.Reset();
                            }
                            // bestTsaValidity records whether any TSA chain for this signature
                            // reached cvOk. The level upgrades below use it.
                            if (tsaValidity == SBX509.TSBCertificateValidity.cvOk) bestTsaValidity = SBX509.TSBCertificateValidity.cvOk;
                        }
                        // validationTime keeps the earliest time among timestamps that are valid
                        // and have a cvOk TSA chain. For example, qualifying times of 10:05 and
                        // 10:00 leave 10:00, which becomes the signature's T below.
                        if (timestampValid && validateTsa && tsaValidity == SBX509.TSBCertificateValidity.cvOk && (SBDateUtils.__Global.IsEmptyDateTime(validationTime) || SBDateUtils.__Global.DateTimeAfter(validationTime, tspInfo.Time)))
                            validationTime = tspInfo.Time;

                        cancelRef = pW.Wq(false);
                        h(i, timestamp.Gn(), timestamp.GK(), timestamp.Gv(), timestamp.GC(), timestamp.Gr(), timestamp.o_, timestamp.y, timestamp.Gf(), cancelRef);
                        if (pW.Wx(cancelRef)) cT.G();

                        timestampIndex++;
                    }
                    if (!SBDateUtils.__Global.IsEmptyDateTime(validationTime)) ((cW) signature).T = validationTime;

                    // Chooses the chain validation moment. A set elz is used as is in legacy mode,
                    // and otherwise only when it is earlier than the timestamp time. Without elz
                    // or a timestamp time, legacy mode uses the signing time signature.l and falls
                    // back to the current time, while non-legacy mode uses the current time.
                    if (validateChain) {
                        if (!SBDateUtils.__Global.IsEmptyDateTime(elz)) {
                            if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
                                validationTime = elz;
                            else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime) || SBDateUtils.__Global.DateTimeAfter(validationTime, elz))
                                validationTime = elz;
                        }
                        else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime)) {
                            if (SBCertValidator.__Global.G_UseLegacyAdESValidation) {
                                if (!SBDateUtils.__Global.IsEmptyDateTime(signature.l))
                                    validationTime = signature.l;
                                else
                                    validationTime = SBDateUtils.__Global.DateTimeUtcNow();
                            }
                            else
                                validationTime = SBDateUtils.__Global.DateTimeUtcNow();
                        }

                        // Locates the signer certificate. A nonzero SignatureType searches by the
                        // first CertID, using the subject key identifier (criteria 128) when
                        // IssuerType is 1 and issuer plus serial number (criteria 1025) otherwise.
                        // Type 0 uses the first chain entry. If nothing is found, certIndex stays
                        // -1, the chain check is skipped and no h event is raised.
                        int certIndex = -1;
                        if ((int) handler.SignatureType != 0) {
                            if (handler.CertIDCount > 0) {
                                var lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase) null);
                                try {
                                    lookup.Criteria = 0;
                                    lookup.Options = 2;
                                    if ((int) handler.get_CertIDs(0).IssuerType == 1) {
                                        lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
                                        lookup.Criteria = 128;
                                    }
                                    else {
                                        lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
                                        lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
                                        lookup.Criteria = 1025;
                                    }

                                    certIndex = handler.Certificates.FindFirst(lookup);
                                } finally {
                                    object disposable = lookup;
                                    pW.e(ref disposable);
                                    lookup = (SBCustomCertStorage.TElCertificateLookup) disposable;
                                }
                            }
                        }
                        else
                            if (handler.Certificates.ChainCount > 0)
                                certIndex = handler.Certificates.get_Chains(0);

                        if (certIndex > -1) {
                            k(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", handler);
                            k(0, "PDFProcessor.BeforeValidateChain.Validator", validator);
                            validator.Validate(handler.Certificates[certIndex], (SBCustomCertStorage.TElCustomCertStorage) null, false, validationTime, ref chainValidity, ref chainReason);
                            // Any level change below happens only when enq is 0 after the chain
                            // result is recorded.
                            signature.J(validator, chainValidity, chainReason);

                            if (signature.enq == 0) {
                                // Level 2 becomes 3 when the signature has timestamps, at least
                                // one validated, and either E is set or a TSA chain was cvOk.
                                if (signature.D == 2 && handler.TimestampCount > 0 && anyTimestampValid && (this.E || bestTsaValidity == SBX509.TSBCertificateValidity.cvOk))
                                    signature.D = 3;

                                // Level 2 also becomes 3 when any later signature reports Gi() of
                                // 3 with r_ of 0, and either E is set or its h is 0.
                                if (signature.D == 2) {
                                    for (int later = index + 1; later <= ena.get_Count() - 1; later++) {
                                        DBX laterSignature = Tm().G(later);
                                        if (laterSignature.Gi() == 3 && laterSignature.r_ == 0 && (this.E || ((cW) laterSignature).h == 0)) {
                                            signature.D = 3;
                                            break;
                                        }
                                    }
                                }

                                // Level 3 becomes 4 when all validation data the validator used
                                // lies in the document's DSS. It then becomes 5 if a later
                                // signature meets the same test as above.
                                if (signature.D == 3 && IsValidationDataEmbedded(validator, handler, handler.Certificates[certIndex], true)) {
                                    signature.D = 4;
                                    signature.r = handler.TimestampCount > 0;
                                    for (int later = index + 1; later <= ena.get_Count() - 1; later++) {
                                        DBX laterSignature = Tm().G(later);
                                        if (laterSignature.Gi() == 3 && laterSignature.r_ == 0 && (this.E || ((cW) laterSignature).h == 0)) {
                                            signature.D = 5;
                                            break;
                                        }
                                    }
                                }

                                bool levelAllowsUpgrade;
                                switch (signature.D) {
                                    case 6:
                                    case 7:
                                    case 2:
                                    case 3:
                                        levelAllowsUpgrade = true;
                                        break;
                                    default:
                                        levelAllowsUpgrade = false;
                                        break;
                                }

                                // Levels 2, 3, 6 and 7, and level 4 when PreferLegacyLevels is
                                // set, become 8 when all used data is embedded in the signature or
                                // the DSS and the timestamp conditions hold. For example, a
                                // level-4 signature with one valid timestamp, a cvOk TSA chain and
                                // fqu set ends at 8.
                                if (levelAllowsUpgrade || (fqu && signature.D == 4))
                                    if (IsValidationDataEmbedded(validator, handler, handler.Certificates[certIndex], false) && handler.TimestampCount > 0 && anyTimestampValid
                                        && (this.E || bestTsaValidity == SBX509.TSBCertificateValidity.cvOk)) {
                                        signature.D = 8;
                                        signature.r = true;
                                    }
                            }

                            cancelRef = pW.Wq(false);
                            // h reports the chain outcome with the signer's subject name. A
                            // handler that requests cancellation triggers cT.G().
                            h(index, ((cW) signature).Ga(), handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), ((cW) signature).h, signature.Gw(), cancelRef);
                            if (pW.Wx(cancelRef)) cT.G();
                        }
                    }
                } else
                    signature.ens = 1;
            } else
                if (pdfSignature.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler && this.r) {
                    var handler = pdfSignature.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
                    string issuer = "";
                    byte[] serialNumber = SBUtils.__Global.EmptyArray();
                    byte[] subjectKeyId = SBUtils.__Global.EmptyArray();
                    if ((int) handler.SignatureType == 0 && handler.GetSignerCertificate() != null) {
                        issuer = handler.GetSignerCertificate().IssuerRDN.SaveToDNString();
                        serialNumber = handler.GetSignerCertificate().SerialNumber;
                        if ((2 & handler.GetSignerCertificate().Extensions.Included) == 2)
                            subjectKeyId = handler.GetSignerCertificate().Extensions.SubjectKeyIdentifier.KeyIdentifier;
                    }
                    else
                        if (handler.CertIDCount > 0) {
                            issuer = handler.get_CertIDs(0).Issuer.SaveToDNString();
                            serialNumber = handler.get_CertIDs(0).SerialNumber;
                            subjectKeyId = handler.get_CertIDs(0).SubjectKeyIdentifier;
                        }

                    validateSignatureRef = pW.Wq(true);
                    validateChainRef = pW.Wq(true);
                    T(index, ((cW) signature).Ga(), issuer, serialNumber, subjectKeyId, signature.enm >= 0, validateSignatureRef, validateChainRef);

                    validateSignature = pW.Wx(validateSignatureRef);
                    validateChain = pW.Wx(validateChainRef);

                    if (validateSignature) {
                        try {
                            k(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", pdfSignature);
                            k(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", handler);
                            bool valid = pdfSignature.Validate(true) && pdfSignature.IsDocumentSigned();
                            signature.q = false;
                            // The handler's certificates are merged into the signature's
                            // certificate indexes, and q is false because plain handlers here
                            // never report PSS.
                            signature.U = cT.I(signature.U, c((SBCustomCertStorage.TElCustomCertStorage) handler.Certificates), true);

                            if (valid)
                                signature.ens = 0;
                            else
                                signature.ens = 2;
                        } catch (Exception) {
                            signature.ens = 4;
                        }

                        cancelRef = pW.Wq(false);
                        d(index, ((cW) signature).Ga(), issuer, serialNumber, subjectKeyId, signature.ens, cancelRef);
                        if (pW.Wx(cancelRef)) cT.G();

                        var validationTime = SBDateUtils.__Global.EmptyDateTime();
                        // The chain moment is elz when set, then the signing time, then the
                        // current time. Timestamp times play no part for plain handlers.
                        if (validateChain) {
                            if (!SBDateUtils.__Global.IsEmptyDateTime(elz))
                                validationTime = elz;
                            else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime)) {
                                if (!SBDateUtils.__Global.IsEmptyDateTime(signature.l))
                                    validationTime = signature.l;
                                else
                                    validationTime = SBDateUtils.__Global.DateTimeUtcNow();
                            }

                            int certIndex = -1;
                            if ((int) handler.SignatureType != 0) {
                                if (handler.CertIDCount > 0) {
                                    var lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase) null);
                                    try {
                                        lookup.Criteria = 0;
                                        lookup.Options = 2;
                                        if ((int) handler.get_CertIDs(0).IssuerType == 1)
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
                                        object disposable = lookup;
                                        pW.e(ref disposable);
                                        lookup = (SBCustomCertStorage.TElCertificateLookup) disposable;
                                    }
                                }
                            }
                            else
                                if (handler.Certificates.ChainCount > 0)
                                    certIndex = handler.Certificates.get_Chains(0);

                            if (certIndex > -1) {
                                k(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", handler);
                                k(0, "PDFProcessor.BeforeValidateChain.Validator", validator);
                                validator.Validate(handler.Certificates[certIndex], (SBCustomCertStorage.TElCustomCertStorage) null, false, validationTime, ref chainValidity, ref chainReason);
                                signature.J(validator, chainValidity, chainReason);
                                cancelRef = pW.Wq(false);
                                h(index, ((cW) signature).Ga(), handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), ((cW) signature).h, signature.Gw(), cancelRef);
                                if (pW.Wx(cancelRef)) cT.G();
                            }
                        }
                    } else
                        signature.ens = 1;
                } else
                    pW.R(26214410, "Security handler not found");
            // A signature ending with a nonzero r_ clears ems. b() set ems to true beforehand, so
            // one such signature clears it for the whole run.
            if (signature.r_ != 0) ems = false;
        }

        /// <summary>
        /// Validates every signature with one shared validator and restores elz afterwards. In
        /// legacy mode, signatures are checked first to last at the caller's elz.
        /// </summary>
        protected void b() {
            ems = true;
            System.DateTime savedValidationMoment = elz;
            frb = new SBCertValidator.TElX509CertificateValidator();
            try {
                emd.m(frb);
                if (SBCertValidator.__Global.G_UseLegacyAdESValidation) {
                    for (int i = 0; i <= fql.SignatureCount - 1; i++) J(i, frb);
                }
                else {
                    // Non-legacy mode walks from the last signature to the first, so each later
                    // signature already has its T by the time an earlier one is checked.
                    for (int i = fql.SignatureCount - 1; i >= 0; i--) {
                        // find next timestamp
                        elz = savedValidationMoment;

                        // For signature i, elz becomes the T of the first later signature with r_
                        // and enq both 0 and a non-empty T, unless the caller's elz is earlier.
                        // For example, with three signatures where index 2 has T of 12:00 and no
                        // caller moment, index 1 and index 0 are both checked at 12:00.
                        for (int later = i + 1; later < fql.SignatureCount; later++) {
                            DBX laterSignature = ((DBg) (object) ena).G(later);
                            if (laterSignature.r_ == 0 && laterSignature.enq == 0 && !SBDateUtils.__Global.IsEmptyDateTime(((cW) laterSignature).T)) {
                                if (SBDateUtils.__Global.IsEmptyDateTime(elz) || SBDateUtils.__Global.DateTimeAfter(elz, ((cW) laterSignature).T))
                                    elz = ((cW) laterSignature).T;
                                break;
                            }
                        }

                        J(i, frb);
                    }
                }
            } finally {
                emd.Y(frb);
                object disposable = frb;
                pW.e(ref disposable);
                frb = (SBCertValidator.TElX509CertificateValidator) disposable;

                elz = savedValidationMoment;
            }
        }
        /// <summary>
        /// Adds each CRL in the revocation data to the CRL list through z and returns the resulting
        /// positions. Null entries are skipped and the array is trimmed to the count kept, and null
        /// revocation data gives an empty array.
        /// </summary>
        protected int[] K(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo) {
            int[] result = default(int[]);
            if (revocationInfo == null) {
                result = pW.Q(result, 0);
                return result;
            }
            result = pW.Q(result, revocationInfo.CRLCount);
            int count = 0;
            for (int i = 0; i <= revocationInfo.CRLCount - 1; i++) {
                SBCRL.TElAbstractCRL item = revocationInfo[i];
                if (item == null) continue;
                result[count++] = z(item);
            }
            return pW.Q(result, count);
        }
        /// <summary>
        /// Parses each OCSP response into one reused object and records its position from RR. A
        /// response that fails to parse, or whose position is negative, is skipped, so three
        /// responses with the second broken give two positions.
        /// </summary>
        protected int[] i(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo) {
            int[] result = default(int[]);
            if (revocationInfo == null) {
                result = pW.Q(result, 0);
                return result;
            }
            result = pW.Q(result, revocationInfo.OCSPResponseCount);
            int count = 0;
            SBOCSPClient.TElOCSPResponse tmp;
            tmp = new SBOCSPClient.TElOCSPResponse();
            try {
                for (int I = 0; I <= revocationInfo.OCSPResponseCount - 1; I++) {
                    int index;
                    try {
                        tmp.Load(revocationInfo.get_OCSPResponses(I), 0, (revocationInfo.get_OCSPResponses(I) == null) ? 0 : revocationInfo.get_OCSPResponses(I).Length);
                        index = RR(tmp);
                    } catch (Exception) {
                        index = -1;
                    }
                    if (index >= 0) result[count++] = index;
                }
            } finally {
                object disposable = tmp;
                pW.e(ref disposable);
                tmp = (SBOCSPClient.TElOCSPResponse) disposable;
            }
            return pW.Q(result, count);
        }
        /// <summary>
        /// Collects everything an advanced signature carries before validation. This covers the
        /// signer, certificates from the handler and VRI, CRLs and OCSP responses from the
        /// revocation data, VRI and CMS, and the timestamps. Each merge goes through cT.I, so lists
        /// grow across sources.
        /// </summary>
        protected void R(DBX signature, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, int signatureIndex) {
            N(signature, handler.GetSignerCertificate());
            signature.U = c((SBCustomCertStorage.TElCustomCertStorage) handler.Certificates);
            if (handler.VRIRevocationInfo != null)
                signature.U = cT.I(signature.U, c((SBCustomCertStorage.TElCustomCertStorage) handler.VRIRevocationInfo.Certificates), true);
            signature.eoe = K(handler.RevocationInfo);
            if (handler.VRIRevocationInfo != null)
                signature.eoe = cT.I(signature.eoe, K(handler.VRIRevocationInfo), true);
            signature.eof = i(handler.RevocationInfo);
            if (handler.VRIRevocationInfo != null)
                signature.eof = cT.I(signature.eof, i(handler.VRIRevocationInfo), true);
            if (handler.CMS != null) {
                signature.eoe = cT.I(signature.eoe, RG(handler.CMS.CRLs), true);
                signature.eof = cT.I(signature.eof, Rm(handler.CMS.OCSPResponses), true);
            }
            // Each CMS timestamp, and the VRI timestamp if present, is registered through L with
            // this signature's index. enu records whether any exists. J(int, ...) later maps these
            // entries back by position.
            if (handler.CMS.SignatureCount > 0 && handler.CMS[0].TimestampCount > 0) {
                for (int k = 0; k <= handler.CMS[0].TimestampCount - 1; k++)
                    L(signatureIndex, handler.CMS[0].get_Timestamps(k).Info, 3);

                signature.enu = true;
            }
            else
                signature.enu = false;
            if (handler.VRITimestamp != null) {
                L(signatureIndex, handler.VRITimestamp, 3);
                signature.enu = true;
            }
            signature.eny = DJz.dC(handler.HashAlgorithm);
            // Custom attributes are formatted only when the first CMS signer has some. Any
            // exception here is swallowed, so fqk and X keep whatever they held before.
            if (handler.CMS.SignatureCount > 0)
                if (handler.CMS[0].CustomSignedAttributes.Count > 0 || handler.CMS[0].CustomUnsignedAttributes.Count > 0) {
                    try {
                        var stream = new HY(null, null);
                        try {
                            signature.fqk = FormatAttributes(stream, handler.CMS[0].CustomSignedAttributes);
                            signature.X = FormatAttributes(stream, handler.CMS[0].CustomUnsignedAttributes);
                        } finally {
                            object disposable = stream;
                            pW.e(ref disposable);
                            stream = (HY) disposable;
                        }
                    } catch (Exception) {
                    }
                }

            if ((int) handler.PAdESSignatureType == 2) {
                signature.I = pW.u(handler.DocumentTimestamp.Time);
                // The TSA name is kept only when its NameType is 4, in which case its
                // UniformResourceIdentifier is read. Otherwise it is empty.
                if (handler.DocumentTimestamp.TSANameSet && !handler.DocumentTimestamp.TSAName.IsEmpty && (int) handler.DocumentTimestamp.TSAName.NameType == 4)
                    signature.fqj = handler.DocumentTimestamp.TSAName.UniformResourceIdentifier;
                else
                    signature.fqj = "";
                // Accuracy is combined into microseconds: 1 s, 5 ms and 20 µs give 1,005,020.
                // Without accuracy data the value is 0.
                if (handler.DocumentTimestamp.AccuracySet)
                    signature.fqh = handler.DocumentTimestamp.AccuracySec * 1000000 + handler.DocumentTimestamp.AccuracyMilli * 1000 + handler.DocumentTimestamp.AccuracyMicro;
                else
                    signature.fqh = 0L;
                signature.fqi = SBBufferUtils.__Global.BinaryToString(handler.DocumentTimestamp.SerialNumber);
            }
        }

        /// <summary>
        /// Collects data for a plain public-key signature. The signer certificate is copied into
        /// the certificate list with its position in enm and its subject in enp. Certificates,
        /// CRLs, OCSP responses and the hash algorithm come from the handler, and enu is false
        /// because no timestamps are gathered here.
        /// </summary>
        protected void m(DBX signature, SBPDFSecurity.TElPDFPublicKeySecurityHandler handler, int signatureIndex) {
            SBX509.TElX509Certificate signerCert = handler.GetSignerCertificate();
            if (signerCert != null) {
                DJX signingCert = new DJX();
                signerCert.Clone((SBX509.TElX509Certificate) signingCert.ms(), false);
                signature.enm = eku.N(signingCert);
                signature.enp = signerCert.SubjectRDN.SaveToDNString();
            }

            signature.U = c((SBCustomCertStorage.TElCustomCertStorage) handler.Certificates);
            signature.eoe = K(handler.RevocationInfo);
            signature.eof = i(handler.RevocationInfo);
            signature.enu = false;
            signature.eny = DJz.dC(handler.HashAlgorithm);
        }

        /// <summary>
        /// Runs after a successful Validate call. It merges the handler's post-validation
        /// revocation data into the signature and copies the revocation and DSS certificates and
        /// CRLs into fqw and fqx, which D then feeds into every later signature's validator. OCSP
        /// responses go straight to the validator instead, and unparsable ones are ignored.
        /// </summary>
        protected void w(DBX signature, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator) {
            signature.U = cT.I(signature.U, c((SBCustomCertStorage.TElCustomCertStorage) handler.RevocationInfo.Certificates), true);
            signature.eoe = cT.I(signature.eoe, K(handler.RevocationInfo), true);
            signature.eof = cT.I(signature.eof, i(handler.RevocationInfo), true);

            handler.RevocationInfo.Certificates.ExportTo(fqw);
            handler.DSSRevocationInfo.Certificates.ExportTo(fqw);
            for (int i = 0; i <= handler.RevocationInfo.CRLCount - 1; i++) {
                fqx.Add(handler.RevocationInfo[i]);
            }

            for (int i = 0; i <= handler.DSSRevocationInfo.CRLCount - 1; i++) {
                fqx.Add(handler.DSSRevocationInfo[i]);
            }

            SBOCSPClient.TElOCSPResponse tmp;
            tmp = new SBOCSPClient.TElOCSPResponse();
            try {
                for (int I = 0; I <= handler.RevocationInfo.OCSPResponseCount - 1; I++) {
                    try {
                        tmp.Load(handler.RevocationInfo.get_OCSPResponses(I), 0, handler.RevocationInfo.get_OCSPResponses(I) == null ? 0 : handler.RevocationInfo.get_OCSPResponses(I).Length);
                        validator.AddKnownOCSPResponses(tmp);
                    } catch (Exception) {
                    }
                }

                for (int I = 0; I <= handler.DSSRevocationInfo.OCSPResponseCount - 1; I++) {
                    try {
                        tmp.Load(handler.DSSRevocationInfo.get_OCSPResponses(I), 0, handler.DSSRevocationInfo.get_OCSPResponses(I) == null ? 0 : handler.DSSRevocationInfo.get_OCSPResponses(I).Length);
                        validator.AddKnownOCSPResponses(tmp);
                    } catch (Exception) {
                    }
                }
            } finally {
                object disposable = tmp;
                pW.e(ref disposable);
                tmp = (SBOCSPClient.TElOCSPResponse) disposable;
            }
        }

        /// <summary>
        /// Configures the handler from the component's chain settings with deep validation off, at
        /// elz or the current time. The validator is emptied of trusted, blocked and known data and
        /// then refilled. This order means only the fqw and fqx caches carry data over from earlier
        /// signatures.
        /// </summary>
        protected void D(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator) {
            handler.ForceCompleteChainValidation = elg;
            handler.IgnoreChainValidationErrors = elh;
            handler.OfflineMode = elf;
            handler.DeepValidation = false;
            if (!SBDateUtils.__Global.IsEmptyDateTime(elz))
                handler.ValidationMoment = elz;
            else
                handler.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();

            ((cm) this).V();
            validator.ClearTrustedCertificates();
            validator.ClearBlockedCertificates();
            validator.ClearKnownCertificates();
            validator.ClearKnownCRLs();
            validator.ClearKnownOCSPResponses();
            L(validator);

            validator.AddKnownCertificates((SBCustomCertStorage.TElCustomCertStorage) handler.Certificates);
            // CRLs from this signature and the DSS are added to eks before eks goes to the
            // validator. OCSP responses are parsed one at a time, and unparsable ones are skipped.
            for (int s = 0; s <= handler.RevocationInfo.CRLCount - 1; s++) {
                eks.Add(handler.RevocationInfo[s]);
            }
            for (int s = 0; s <= handler.DSSRevocationInfo.CRLCount - 1; s++) {
                eks.Add(handler.DSSRevocationInfo[s]);
            }
            validator.AddKnownCRLs((SBCRLStorage.TElCustomCRLStorage) eks);
            SBOCSPClient.TElOCSPResponse tmp;
            tmp = new SBOCSPClient.TElOCSPResponse();
            try {
                for (int s = 0; s <= handler.RevocationInfo.OCSPResponseCount - 1; s++) {
                    try {
                        tmp.Load(handler.RevocationInfo.get_OCSPResponses(s), 0, handler.RevocationInfo.get_OCSPResponses(s) == null ? 0 : handler.RevocationInfo.get_OCSPResponses(s).Length);
                        validator.AddKnownOCSPResponses(tmp);
                    } catch (Exception) {
                    }
                }
                for (int s = 0; s <= handler.DSSRevocationInfo.OCSPResponseCount - 1; s++) {
                    try {
                        tmp.Load(handler.DSSRevocationInfo.get_OCSPResponses(s), 0, handler.DSSRevocationInfo.get_OCSPResponses(s) == null ? 0 : handler.DSSRevocationInfo.get_OCSPResponses(s).Length);
                        validator.AddKnownOCSPResponses(tmp);
                    } catch (Exception) {
                    }
                }
            } finally {
                object disposable = tmp;
                pW.e(ref disposable);
                tmp = (SBOCSPClient.TElOCSPResponse) disposable;
            }

            validator.AddKnownCertificates((SBCustomCertStorage.TElCustomCertStorage) fqw);
            validator.AddKnownCRLs((SBCRLStorage.TElCustomCRLStorage) fqx);
        }

        protected override cY yp() {
            // Supplies DBg as the signature list type, which Tm and the casts in J(int, ...) rely
            // on.
            return new DBg();
        }

        /// <summary>Returns the encryption data of the document.</summary>
        public Dgz Tl() {
            // ResetState replaces this object, so callers should fetch it again after a reset.
            return fqo;
        }

        /// <summary>Returns the list of files attached to the document.</summary>
        public Dag TT() {
            // Cleared and refilled by Y() rather than replaced, so a held reference stays current.
            return l;
        }

        /// <summary>Returns the information about the pages of the document.</summary>
        public DBa TI() {
            return fqp;
        }

        /// <summary>Saves the specified attached file to a buffer, a file or a stream.</summary>
        public byte[] x(int index, string fileName, System.IO.Stream stream) {
            // The bounds check uses the document's own attachment count, not the list in l. The
            // attachment is saved into a temporary stream, rewound to position 0 so lm.k receives
            // it from the start, and released in the finally block.
            if (fql == null)
                pW.R(1048579, "Invalid component state");
            if (index < 0 || index >= fql.AttachedFileCount)
                pW.R(1048577, "Index out of bounds");
            MemoryStream tmp = new MemoryStream();
            try {
                fql.get_AttachedFiles(index).Save(tmp);
                tmp.Position = 0;
                return lm.k(tmp, fileName, stream, eke);
            } finally {
                object disposable = tmp;
                pW.e(ref disposable);
                tmp = (MemoryStream) disposable;
            }
        }
        /// <summary>
        /// Builds an attachment record and appends it to l. The Unicode file name is used when it
        /// is non-empty, and the plain Filename otherwise.
        /// </summary>
        public void t(SBPDF.TElPDFFileAttachment attachment) {
            DaX item = new DaX();

            string unicodeFilename = attachment.UnicodeFilename;
            item.Rm(((unicodeFilename != null) ? unicodeFilename.Length : 0) > 0 ? attachment.UnicodeFilename : attachment.Filename);
            item.RR(attachment.Description);
            item.D(attachment.SubType);
            item.RJ(attachment.Size);
            item.z(attachment.CreationDate);
            item.Rx(attachment.ModificationDate);
            item.P(attachment.AssociatedFileRelationshipName);
            l.N(item);
        }

        /// <summary>Password used to decrypt the document.</summary>
        public string Tq() {
            // Returns the password as stored, without any check.
            return frc;
        }
        public void f(string password) {
            // Stored as given. It takes effect the next time G() tries credentials, including
            // between Encrypted events in its retry loop.
            frc = password;
        }

        public DJX Tu() {
            // Returns the component's own copy, not the object passed to Q.
            return frd;
        }
        public void Q(DJX certificate) {
            // The old certificate is released first. A non-null argument is cloned together with
            // its private key, and null leaves no certificate.
            object disposable = frd;
            pW.e(ref disposable);
            frd = (DJX) disposable;
            if (certificate != null) {
                frd = new DJX();
                certificate.ms().Clone((SBX509.TElX509Certificate) frd.ms(), true);
            }
        }

        /// <summary>Returns the list of signatures found in the document.</summary>
        public DBg Tm() {
            // Returns end cast to DBg, the list type created by yp.
            return (DBg) (object) end;
        }

        protected override string rp(string j) {
            // Names starting with PageInfo or EmptySignatureField, compared case-insensitively,
            // are resolved by DBo against the document. XMPMetadataContent and DocumentVersion
            // return an empty value when no document is loaded.
            if (SBStrUtils.__Global.StringStartsWith(j, "PageInfo", true))
                return DBo.yr(fql, j);
            if (SBStrUtils.__Global.StringStartsWith(j, "EmptySignatureField", true))
                return DBo.yy(fql, j);
            if (pW.x(j, "XMPMetadataContent"))
                if (fql == null)
                    return yn().yB("");
                else
                    return yn().yB(fql.XMPMetadataContent);
            if (pW.x(j, "EnableOldSignatures"))
                return yn().yB(this.r);
            if (pW.x(j, "HardenedKeyGeneration"))
                return yn().yB(fqo.D);
            if (pW.x(j, "RC4KeyBits"))
                return yn().yB((long) fqo.y);
            if (pW.x(j, "EncryptionHandlerName"))
                return yn().yB(fqo.T);
            if (pW.x(j, "ReassembleMode"))
                return yn().yB(fqt);
            if (pW.x(j, "DocumentVersion"))
                if (fql == null)
                    return yn().yB("");
                else
                    return yn().yB(DBo.fl(fql.DocumentVersion));
            if (pW.x(j, "PreferLegacyLevels"))
                return yn().yB(fqu);
            if (pW.x(j, "IgnoreTimestampChainValidityForLevelDetection"))
                return yn().yB(this.E);
            return base.rp(j);
        }

        protected override void M(string j, string q) {
            // XMPMetadataContent and DocumentVersion can be written only while a document is
            // loaded. ReassembleMode accepts only disabled, auto, hybrid or enabled and keeps its
            // old value on anything else. Unknown names go to the base class.
            if (pW.x(j, "XMPMetadataContent"))
                if (fql != null)
                    fql.XMPMetadataContent = yn().L(q);
                else
                    throw new pT(1048579, "The document is not opened");
            else
                if (pW.x(j, "EnableOldSignatures"))
                this.r = yn().u(q);
            else
                    if (pW.x(j, "ReassembleMode"))
                {
                    var Value = yn().G(q);
                    if (!pW.x(Value, "disabled") && !pW.x(Value, "auto") && !pW.x(Value, "hybrid") && !pW.x(Value, "enabled")) throw new pT(1048580, "Invalid value");
                    fqt = Value;
                }
            else
                        if (pW.x(j, "DocumentVersion"))
                    if (fql != null)
                        fql.DocumentVersion = DBo.fI(yn().G(q));
                    else
                        throw new pT(1048579, "The document is not opened");
            else
                            if (pW.x(j, "PreferLegacyLevels"))
                fqu = yn().u(q);
            else
                                if (pW.x(j, "IgnoreTimestampChainValidityForLevelDetection"))
                this.E = yn().u(q);
            else
                                    base.M(j, q);
        }

        protected override string p(string j, lc q) {
            // Handles RemoveEmptySignatureField. Index is parsed with a default of -1, so a
            // missing or unparsable Index removes every empty field by repeatedly removing the
            // first one. UnsignKind maps uskFull, uskDefault, 0 and 1 to 0, uskKeepField and 2 to
            // 1, and uskKeepAppearance and 3 to 2. Other values keep the default of 0.
            if (pW.x(j, "RemoveEmptySignatureField")) {
                if (fql == null) pW.R(1048579, "The document is not opened");
                int Index = -1;
                short UnsignKind = 0;
                for (int i = 0; i <= q.get_Count() - 1; i++) {
                    if (pW.x(q.f(i).i(), "Index")) Index = (int) pW.z(q.f(i).t(), -1L);
                    else
                        if (pW.x(q.f(i).i(), "UnsignKind")) {
                        var Value = q.f(i).t();
                        if (pW.x(Value, "uskFull") || pW.x(Value, "uskDefault") || pW.x(Value, "0") || pW.x(Value, "1"))
                            UnsignKind = 0;
                        else
                            if (pW.x(Value, "uskKeepField") || pW.x(Value, "2")) UnsignKind = 1;
                        else
                                    if (pW.x(Value, "uskKeepAppearance") || pW.x(Value, "3")) UnsignKind = 2;
                        }
                }

                if (Index == -1)
                    while (fql.EmptySignatureFieldCount > 0) fql.RemoveEmptySignatureField(0, UnsignKind);
                else
                    fql.RemoveEmptySignatureField(Index, UnsignKind);
                return "";
            }
            return base.p(j, q);
        }

        protected override void yk() {
            // The base class resets first, then this class's own state.
            base.yk();
            ResetState();
        }

        protected override void rv(string j, int q) {
            // DSS selection takes a bit mask. Bits 1, 2, 4, 8 and 16, and any bit in 28672, are
            // rejected. Bits 256, 512 and 1024 select the certificates, CRLs and OCSP responses
            // that J() indexed from the document DSS. For example, 768 selects certificates and
            // CRLs.
            if (pW.x(j, "DSS")) {
                if ((q & 1) > 0 || (q & 2) > 0 || (q & 4) > 0 || (q & 8) > 0 || (q & 16) > 0 || (q & 28672) > 0) pW.J(1048577, "Invalid value of parameter \"{0}\"", new object[]{"InfoType"});
                if ((q & 256) > 0)
                    SelectDssCertificates(fqy);
                if ((q & 512) > 0)
                    SelectDssCrls(fqz);
                if ((q & 1024) > 0)
                    SelectDssOcspResponses(fra);
            }
            else
                base.rv(j, q);
        }

        /// <summary>
        /// Clears the certificate selection, points ekw at it, and adds the certificate at each
        /// non-negative index. A null array selects nothing. The CRL and OCSP variants below follow
        /// the same pattern.
        /// </summary>
        private void SelectDssCertificates(int[] indexes) {
            ekv.Clear();
            ekw = ekv;
            int count = (indexes != null) ? indexes.Length : 0;
            for (int v = 0; v < count; v++) {
                if (indexes[v] >= 0)
                    ((pm) ekv).f(eku.J(indexes[v]));
            }
        }
        private void SelectDssCrls(int[] indexes) {
            eky.Clear();
            ekz = eky;
            int count = (indexes != null) ? indexes.Length : 0;
            for (int v = 0; v < count; v++) {
                if (indexes[v] >= 0)
                    eky.f(ekx.yg(indexes[v]));
            }
        }

        private void SelectDssOcspResponses(int[] indexes) {
            elb.Clear();
            elc = elb;
            int count = (indexes != null) ? indexes.Length : 0;
            for (int v = 0; v < count; v++) {
                if (indexes[v] >= 0)
                    elb.f(ela.J(indexes[v]));
            }
        }

        /// <summary>
        /// The stream is cleared first because one stream is reused for the signed and unsigned
        /// sets. Each attribute contributes its OID string and its first value, or the value of
        /// pW.ar() when it has none. An attribute that throws is skipped, and the rest are joined
        /// by stream.m with "=" between parts and CRLF between entries.
        /// </summary>
        private string FormatAttributes(HY stream, SBPKCS7Utils.TElPKCS7Attributes attributes) {
            stream.aT().Clear();
            for (int I = 0; I <= attributes.Count - 1; I++) {
                try {
                    byte[] tmp;
                    if (attributes.get_Values(I).Count > 0)
                        tmp = attributes.get_Values(I)[0];
                    else
                        tmp = pW.ar();
                    stream.rk(SBStrUtils.__Global.OIDToStr(attributes.GetAttribute(I)), pW.V(tmp, 0, (tmp == null) ? 0 : tmp.Length));
                } catch (Exception) {
                }
            }
            return stream.m("", "=", "\r\n");
        }

        /// <summary>
        /// True when every certificate, CRL and OCSP response the validator used is found in the
        /// DSS. When dssOnly is false, the signature's own revocation data also counts. The signer
        /// certificate itself is exempt, and empty used-lists give true.
        /// </summary>
        private bool IsValidationDataEmbedded(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBX509.TElX509Certificate signerCert, bool dssOnly) {
            for (int i = 0; i <= validator.UsedCertificates.Count - 1; i++) {
                if (!signerCert.Equals(validator.UsedCertificates[i]) && (dssOnly || handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[i]) < 0) && handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[i]) < 0)
                    return false;
            }

            for (int i = 0; i <= validator.UsedCRLs.Count - 1; i++) {
                if ((dssOnly || !ContainsCrl(handler.RevocationInfo, validator.UsedCRLs[i])) && !ContainsCrl(handler.DSSRevocationInfo, validator.UsedCRLs[i]))
                    return false;
            }

            for (int i = 0; i <= validator.UsedOCSPResponses.Count - 1; i++) {
                if ((dssOnly || !ContainsOcspResponse(handler.RevocationInfo, validator.UsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse)) && !ContainsOcspResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse))
                    return false;
            }
            // all validation data is included
            return true;
        }

        /// <summary>
        /// A CRL matches only when both its size and its bytes are equal.
        /// </summary>
        private bool ContainsCrl(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl) {
            bool result = false;
            for (int i = 0; i <= revocationInfo.CRLCount - 1; i++) {
                if (revocationInfo[i].CRLSize == crl.CRLSize && SBBufferUtils.__Global.CompareContent(revocationInfo[i].CRLBinary, crl.CRLBinary)) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// An OCSP response matches when its encoding equals a stored response's bytes.
        /// </summary>
        private bool ContainsOcspResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response) {
            bool result = false;
            for (int i = 0; i <= revocationInfo.OCSPResponseCount - 1; i++) {
                if (response.EqualsToBytes(revocationInfo.get_OCSPResponses(i))) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public byte[] m(int j) {
            // Returns the attachment as a buffer only, with no file or stream target.
            return x(j, "", (System.IO.Stream) null);
        }
        public void f(int j, string q) {
            x(j, q, (System.IO.Stream) null);
        }
        public void Q(int j, System.IO.Stream q) {
            x(j, "", q);
        }

        /// <summary>Validates the given signature in the document.</summary>
        [pf("Revalidate")]
        public void w(string j) {
            // Revalidates a single signature, looked up by identifier through ena.A. A negative
            // index first calls cT.m, then falls under the bounds check. The validator is new for
            // this call and released in finally. Unlike b(), elz is used here as it stands.
            if (fql == null) pW.R(1048579, "The document is not opened");
            int Index = ena.A(cT.yv(j));

            if (Index < 0)
                cT.m();
            if (Index < 0 || Index >= ena.get_Count()) pW.R(1048577, "Index out of bounds");
            frb = new SBCertValidator.TElX509CertificateValidator();
            try {
                emd.m(frb);
                J(Index, frb);
                if (ena.i(Index).r_ != 0) ems = false;
            } finally {
                emd.Y(frb);
                object disposable = frb;
                pW.e(ref disposable);
                frb = (SBCertValidator.TElX509CertificateValidator) disposable;
            }
        }

        public override pu.wy yn() {
            // All instances share the single descriptor held in av.J.
            return av.J;
        }

        /// <summary>
        /// Descriptor for DBQ. It reports typeof(DBQ) as its type, and the static constructor
        /// creates the shared instance J.
        /// </summary>
        public class av : cm.wB {

            internal static readonly av J;

            public av() {
            }

            public override System.Type yZ() {
                return typeof(DBQ);
            }

            static av() {
                J = new av();
            }

            /// <summary>
            /// DBQ is abstract, so creation through the descriptor always throws.
            /// </summary>
            public override object W(object instance, object args) {
                throw new System.Exception("abstract method");
            }

            public override void dT() {
                base.dT();
            }

            public override void dr() {
                base.dr();
            }
        }
    }
}
