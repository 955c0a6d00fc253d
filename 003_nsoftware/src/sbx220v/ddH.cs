/*
 * Checks Authenticode signatures over input given as a file path, a stream or a byte array, and
 * keeps the results in fields that short accessor methods return. H opens the input with an
 * SBAuthenticode manager and builds a certificate validator through SetupValidator. For each
 * signature it asks the owner whether to validate, checks the signing chain and any timestamp, and
 * records a ddi entry. The Bd chain helper holds the chain settings and routes its TLS and chain
 * events into the On* methods, which pass them on to the owner when it is a ddE. Inputs and
 * settings must be set before H, which clears the previous results when it starts.
 */
using sbx220v;
using System;
using System.IO;

namespace sbx220v
{
    public class ddH : dyM
    {
        /// <summary>
        /// Set only when the constructor's first argument is a ddE; while it is null, every On*
        /// method skips forwarding to it.
        /// </summary>
        protected ddE owner;
        /// <summary>
        /// Holds the chain-validation settings and event wiring; its Q() object gets the validator
        /// attached in SetupValidator and detached in ReleaseValidator, so it must outlive
        /// certValidator.
        /// </summary>
        protected Bd chainHelper;
        /// <summary>
        /// ActualChecksum of the manager, read again after each signature (after the optional
        /// delayed Validate), so it keeps the value from the last signature; 0 for unsigned input.
        /// </summary>
        protected int actualChecksum;
        /// <summary>
        /// Collects the embedded certificates of every signature in one H run; it is cleared only
        /// when H starts.
        /// </summary>
        protected dVF signatureCertificates;
        protected dVJ crlList;
        protected dVG ocspList;
        /// <summary>
        /// Used only when inputFile is empty and inputStream is null; if either of those is set,
        /// this buffer is ignored.
        /// </summary>
        protected byte[] inputBytes;
        /// <summary>
        /// Empty means no file; H rejects a non-empty name together with a non-null inputStream.
        /// </summary>
        protected string inputFile;
        protected System.IO.Stream inputStream;
        /// <summary>
        /// Refers to the signatures entry of the signature handled most recently; null before the
        /// first one, in which case Wk and We return "".
        /// </summary>
        protected ddi currentSignature;
        /// <summary>
        /// Reset to 1 before each signature and overwritten only when that signature is validated,
        /// so after H it describes the last signature.
        /// </summary>
        protected int signatureValidity;
        protected ddG signatures;
        /// <summary>
        /// Result of manager.Open; when false, H returns before any validator is created or any
        /// signature is read.
        /// </summary>
        protected bool isSigned;
        /// <summary>
        /// Set true when H starts and lowered when a signature's check is skipped or its validity
        /// code is not 0; chain and timestamp results never change it.
        /// </summary>
        protected bool allSignaturesValid;
        protected dVk signingCertificate;
        /// <summary>
        /// Checksum reported by the manager right after Open, read even when the input turns out to
        /// be unsigned.
        /// </summary>
        protected int specifiedChecksum;
        protected dVk timestampCertificate;
        /// <summary>
        /// Reset before each signature and filled only when that signature's timestamp is
        /// validated.
        /// </summary>
        protected Bu timestampInfo;
        /// <summary>
        /// Certificates the validator reports using, added to after every signing-chain check in
        /// one H run.
        /// </summary>
        protected dVF usedCertificates;
        /// <summary>
        /// Overrides the signing-chain validation time only while ZS.sb returns false for it;
        /// otherwise H falls back to the timestamp time or the current UTC time.
        /// </summary>
        protected System.DateTime validationMoment;
        /// <summary>
        /// Passed to manager.BufferSize; the default 1048576 equals 1 MiB, and it can be changed
        /// through the "BufferSize" config key.
        /// </summary>
        protected int bufferSize;
        /// <summary>
        /// Passed to manager.DelayValidation; when true, H calls signature.Validate itself before
        /// reading the checksum.
        /// </summary>
        protected bool delayVerification;
        protected string tempPath;
        /// <summary>
        /// Exists only between SetupValidator and ReleaseValidator within a call to H.
        /// </summary>
        protected SBCertValidator.TElX509CertificateValidator certValidator;
        /// <summary>
        /// Only stored by rY and returned by WS.
        /// </summary>
        protected string auxiliaryValue;

        /// <summary>
        /// ZS.sh takes a ref object, which cannot bind to a ref T, so the value goes through an
        /// object local and whatever ZS.sh leaves there is cast back into the caller's variable.
        /// </summary>
        private static void Free<T>(ref T obj) where T : class
        {
            object boxed = obj;
            ZS.sh(ref boxed);
            obj = (T)boxed;
        }

        /// <summary>
        /// Prepares chainHelper, creates a new validator, lets chainHelper configure it and
        /// attaches it to chainHelper.Q(); on any failure ReleaseValidator undoes the partial setup
        /// before the exception is rethrown.
        /// </summary>
        protected void SetupValidator()
        {
            try
            {
                chainHelper.d();
                certValidator = new SBCertValidator.TElX509CertificateValidator();
                chainHelper.V(certValidator);
                chainHelper.Q().sv(certValidator);
            }
            catch (Exception)
            {
                ReleaseValidator();
                throw;
            }
        }

        /// <summary>
        /// Undoes SetupValidator in reverse order: detach from chainHelper.Q(), free the validator,
        /// then call chainHelper.rt(); H calls it in a finally, and sG calls it during disposal.
        /// </summary>
        protected void ReleaseValidator()
        {
            chainHelper.Q().sz(certValidator);
            Free(ref certValidator);
            chainHelper.rt();
        }

        /// <summary>
        /// Passes the subject to the owner as a DN string, together with the validity and details
        /// codes.
        /// </summary>
        protected void OnChainValidated(SBRDN.TElRelativeDistinguishedName subject, int validity, int details)
        {
            if (owner == null)
                return;
            owner.FireChainValidated(subject.SaveToDNString(), validity, details);
        }

        /// <summary>
        /// The owner identifies the signer by issuer DN, serial number and subject key identifier.
        /// </summary>
        protected void OnSignatureValidated(SBPKCS7Utils.TElPKCS7Issuer signer, int validity)
        {
            if (owner == null)
                return;
            owner.FireSignatureValidated(signer.Issuer.SaveToDNString(), signer.SerialNumber, signer.SubjectKeyIdentifier, validity);
        }

        /// <summary>
        /// The signing time is formatted by ZS.sD, and the last two arguments are always passed as
        /// 0.
        /// </summary>
        protected void OnTimestampValidated(SBPKCS7Utils.TElPKCS7Issuer signer, System.DateTime signingTime, int validity)
        {
            if (owner != null)
                owner.FireTimestampValidated(signer.Issuer.SaveToDNString(), signer.SerialNumber, signer.SubjectKeyIdentifier, ZS.sD(signingTime), validity, 0, 0);
        }

        protected void OnTLSCertValidate(string serverHost, string serverIP, bool[] accept)
        {
            if (owner != null)
                owner.FireTLSCertValidate(serverHost, serverIP, accept);
        }

        protected void OnChainElementNeeded(int kind, string certRDN, string caCertRDN)
        {
            if (owner != null)
                owner.FireChainElementNeeded(kind, certRDN, caCertRDN);
        }

        protected void OnChainElementDownload(int kind, string certRDN, string caCertRDN, string location, int[] action)
        {
            if (owner != null)
                owner.FireChainElementDownload(kind, certRDN, caCertRDN, location, action);
        }

        protected void OnChainValidationProgress(string eventKind, string certRDN, string caCertRDN, int[] action)
        {
            if (owner != null)
                owner.FireChainValidationProgress(eventKind, certRDN, caCertRDN, action);
        }

        protected void OnError(int errorCode, string description)
        {
            if (owner != null)
                owner.FireError(errorCode, description);
        }

        protected void OnTLSHandshake(string serverHost, bool[] abort)
        {
            if (owner != null)
                owner.FireTLSHandshake(serverHost, abort);
        }

        protected void OnTLSEstablished(string serverHost, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            if (owner != null)
                owner.FireTLSEstablished(serverHost, version, ciphersuite, connectionId, abort);
        }

        protected void OnTLSShutdown(string serverHost)
        {
            if (owner != null)
                owner.FireTLSShutdown(serverHost);
        }

        /// <summary>
        /// After notifying the owner, and even when there is none, copies every certificate from
        /// chainHelper.H() into the list at chainHelper.Q().Jo().
        /// </summary>
        protected void OnTLSCertNeeded(string serverHost, string caNames)
        {
            if (owner != null)
                owner.FireTLSCertNeeded(serverHost, caNames);
            // Counted loop: with Count 3, last is 2, raised to 3, and indexes 0, 1 and 2 are
            // copied; with Count 0, last is -1 and the body never runs.
            int last = chainHelper.H().get_Count() - 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    chainHelper.Q().Jo().Add((SBX509.TElX509Certificate)chainHelper.H().m(index).J, true);
                    index++;
                }                while (index != last);
            }
        }

        /// <summary>
        /// Lets the owner turn off signature or chain validation. The ref flags are wrapped in
        /// arrays by ZS.rq so the handler can change them, then read back with ZS.rC; with no
        /// owner, both keep the values H passed in (true).
        /// </summary>
        protected void OnSignatureFound(SBPKCS7Utils.TElPKCS7Issuer signer, bool certFound, ref bool validateSignature, ref bool validateChain)
        {
            if (owner == null)
                return;
            bool[] signatureFlag = ZS.rq(validateSignature);
            bool[] chainFlag = ZS.rq(validateChain);
            owner.FireSignatureFound(signer.Issuer.SaveToDNString(), signer.SerialNumber, signer.SubjectKeyIdentifier, certFound, signatureFlag, chainFlag);
            validateSignature = ZS.rC(signatureFlag);
            validateChain = ZS.rC(chainFlag);
        }

        /// <summary>
        /// Same pattern as OnSignatureFound, applied to the timestamp flags and the chain flag.
        /// </summary>
        protected void OnTimestampFound(SBPKCS7Utils.TElPKCS7Issuer signer, bool certFound, ref bool validateTimestamp, ref bool validateChain)
        {
            if (owner == null)
                return;
            bool[] timestampFlag = ZS.rq(validateTimestamp);
            bool[] chainFlag = ZS.rq(validateChain);
            owner.FireTimestampFound(signer.Issuer.SaveToDNString(), signer.SerialNumber, signer.SubjectKeyIdentifier, certFound, timestampFlag, chainFlag);
            validateTimestamp = ZS.rC(timestampFlag);
            validateChain = ZS.rC(chainFlag);
        }

        /// <summary>
        /// Reads a config value by name: names accepted by chainHelper.ss go to chainHelper first,
        /// then BufferSize, DelayVerification and TempPath are formatted through si(), and any
        /// other name goes to the base class.
        /// </summary>
        protected override string Cw(string f)
        {
            if (chainHelper.ss(f))
                return chainHelper.sr(f);
            else if (ZS.H(f, "BufferSize"))
                return si().so((long)bufferSize);
            else if (ZS.H(f, "DelayVerification"))
                return si().so(delayVerification);
            else if (ZS.H(f, "TempPath"))
                return si().so(this.tempPath);
            else
                return base.Cw(f);
        }

        /// <summary>
        /// Counterpart of Cw for writing, with the same lookup order, so a name claimed by
        /// chainHelper never reaches the local keys; values are parsed through si().
        /// </summary>
        protected override void z(string f, string h)
        {
            if (chainHelper.ss(f))
                chainHelper.Cf(f, h);
            else if (ZS.H(f, "BufferSize"))
                bufferSize = si().K(h);
            else if (ZS.H(f, "DelayVerification"))
                delayVerification = si().g(h);
            else if (ZS.H(f, "TempPath"))
                this.tempPath = si().X(h);
            else
                base.z(f, h);
        }

        /// <summary>
        /// Describes ddH: sn reports typeof(ddH), and Cq builds a new ddH from its two arguments;
        /// the one shared instance is kept in b and returned by si().
        /// </summary>
        public class kd
        : dyM.LZ
        {
            /// <summary>
            /// Created once by the static constructor.
            /// </summary>
            internal static readonly ddH.kd b;

            public kd()
            {
            }

            public override System.Type sn()
            {
                return typeof(ddH);
            }

            static kd()
            {
                b = new ddH.kd();
            }

            public override object Cq(object f, object h)
            {
                return new ddH(f, h);
            }

            public override void sz()
            {
                base.sz();
            }

            public override void rq()
            {
                base.rq();
            }
        }

        /*
         * Creates and initializes an instance of ddH.
         */
        public ddH(object f, object h) : base(f, h)
                {
            // For any other kind of f, owner stays null and the On* methods forward nothing.
            if (f is ddE)
                owner = (ddE)f;
            chainHelper = new Bd();
            // Routes every TLS and chain callback of chainHelper and of chainHelper.Q() into the
            // On* methods, so those events reach the owner without further wiring.
            chainHelper.d(new ou(OnTLSCertValidate));
            chainHelper.y(new oW(OnTLSHandshake));
            chainHelper.T(new oR(OnTLSEstablished));
            chainHelper.V(new oZ(OnTLSShutdown));
            chainHelper.WE(new By(OnTLSCertNeeded));
            chainHelper.Q().rs(new dVE(OnChainElementNeeded));
            chainHelper.Q().rr(new dVH(OnChainElementDownload));
            chainHelper.Q().rJ(new dVC(OnChainValidationProgress));
            chainHelper.Q().ro(new dVS(OnError));
            chainHelper.Q().ru(new dVX(OnTLSHandshake));
            chainHelper.Q().rY(new dVa(OnTLSEstablished));
            chainHelper.Q().rE(new dVt(OnTLSShutdown));
            chainHelper.Q().rt(new dVQ(OnTLSCertNeeded));
            actualChecksum = 0;
            signatureCertificates = new dVF();
            crlList = new dVJ();
            ocspList = new dVG();
            inputFile = "";
            this.inputStream = null;
            currentSignature = null;
            signatures = new ddG();
            // Same starting value that H sets before each signature.
            signatureValidity = 1;
            isSigned = false;
            allSignaturesValid = false;
            signingCertificate = null;
            specifiedChecksum = 0;
            timestampCertificate = null;
            this.timestampInfo = new Bu();
            usedCertificates = new dVF();
            // H uses this value only when ZS.sb returns false for it.
            validationMoment = ZS.H();
            bufferSize = 1048576;
            this.tempPath = "";
            auxiliaryValue = "";
            dVB.Js().JC();
        }

        /*
         * Frees resources occupied by ddH.
         */
        public override void sG()
        {
            // The validator is released before chainHelper is freed, because ReleaseValidator
            // still calls chainHelper.Q(); base.sG runs last.
            this.ReleaseValidator();
            Free(ref this.timestampInfo);
            Free(ref signatureCertificates);
            Free(ref crlList);
            Free(ref ocspList);
            Free(ref signatures);
            Free(ref signingCertificate);
            Free(ref timestampCertificate);
            Free(ref usedCertificates);
            Free(ref chainHelper);
            base.sG();
        }

        /*
         * Verifies the Authenticode signatures of the input file, stream or byte buffer.
         */
        public void H()
        {
            // Error 1048578 is reported through ZS.j when there is no input at all, or when both a
            // file name and a stream are given; a byte array given alongside either of them is
            // simply ignored.
            bool noInput = ZS.sf(inputFile) && this.inputStream == null && (inputBytes == null || inputBytes.Length == 0);
            if (noInput)
                ZS.j(1048578, "Neither input filename nor an input stream have been provided");
            if (!ZS.sf(inputFile) && !(this.inputStream == null))
                ZS.j(1048578, "Either input filename or input stream should be specified, but not both");
            // The file is checked for existence only when a name is given.
            if (!ZS.sf(inputFile) && !System.IO.File.Exists(inputFile))
                ZS.j(28311553, "The input file does not exist");
            // Clears every result of an earlier run so the accessors reflect only this call.
            allSignaturesValid = true;
            actualChecksum = 0;
            signatureCertificates.Clear();
            crlList.Clear();
            ocspList.Clear();
            signatures.Clear();
            currentSignature = null;
            isSigned = false;
            specifiedChecksum = 0;
            usedCertificates.Clear();
            Free(ref signingCertificate);
            Free(ref timestampCertificate);
            timestampInfo.WN();
            // source is set only when there is no file name: to the caller's stream if one was
            // given, otherwise to a stream built from inputBytes by dyH.X.
            System.IO.Stream source = null;
            if (ZS.sf(inputFile))
            if (this.inputStream == null)
            source = dyH.X(inputBytes);
            else
            source = inputStream;
            try
            {
                SBAuthenticode.TTalveLixManager manager = new SBAuthenticode.TTalveLixManager();
                try
                {
                    // The settings have to be applied before Open for it to use them.
                    manager.BufferSize = bufferSize;
                    manager.DelayValidation = delayVerification;
                    try
                    {
                        // A non-empty file name takes precedence; Open's return value becomes
                        // isSigned.
                        if (!ZS.sf(inputFile))
                            isSigned = manager.Open(inputFile);
                        else
                            isSigned = manager.Open(source);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from Open are handed to dyH.Mt.
                        dyH.Mt(ex);
                    }
                    try
                    {
                        specifiedChecksum = (int)manager.SpecifiedChecksum;
                        this.W(0, "AuthenticodeVerifier.Manager", manager);
                        // This early return still passes through the finally blocks that close and
                        // free the manager.
                        if (!isSigned)
                            return;
                        // The validator is created only for signed input and is released by the
                        // finally that follows.
                        this.SetupValidator();
                        try
                        {
                            // Same counted-loop pattern as in OnTLSCertNeeded; with SignatureCount
                            // 0, no signature is handled.
                            int last = manager.SignatureCount - 1;
                            int index = 0;
                            if (index <= last)
                            {
                                last++;
                                do
                                {
                                    // Per-signature reset, so the single-signature fields describe
                                    // only the signature now being handled.
                                    Free(ref signingCertificate);
                                    Free(ref timestampCertificate);
                                    timestampInfo.WN();
                                    chainHelper.y();
                                    currentSignature = null;
                                    signatureValidity = 1;
                                    SBAuthenticode.TTalveLixSignature signature = manager[index];
                                    this.W(0, "AuthenticodeVerifier.Signature", signature);
                                    // The certificates of each signature are added to those of
                                    // earlier signatures, not put in their place.
                                    dnV.L(signature.Certificates, signatureCertificates, false);
                                    bool validate = true;
                                    bool validateChain = true;
                                    // certFound is true when the signature has a signing
                                    // certificate; the owner may clear validate or validateChain.
                                    OnSignatureFound(signature.Signer, !(signature.SigningCertificate == null), ref validate, ref validateChain);
                                    // With delayed verification the manager has not validated yet,
                                    // so it is done here; actualChecksum is read afterwards.
                                    if (delayVerification && validate)
                                    {
                                        signature.Validate();
                                    }
                                    actualChecksum = (int)manager.ActualChecksum;
                                    // If ddi.K fails, the half-built ddi is freed before the
                                    // exception is rethrown.
                                    ddi info = new ddi();
                                    try
                                    {
                                        info.K(signature);
                                    }
                                    catch (Exception)
                                    {
                                        Free(ref info);
                                        throw;
                                    }
                                    // currentSignature becomes the entry just added, at index
                                    // Count - 1.
                                    signatures.B(info);
                                    currentSignature = signatures.X(signatures.get_Count() - 1);
                                    // A skipped signature also skips its chain and timestamp
                                    // handling.
                                    if (!validate)
                                        allSignaturesValid = false;
                                    else
                                    {
                                        // dtL.F converts the manager's validity into an int code;
                                        // any code other than 0 clears allSignaturesValid.
                                        signatureValidity = dtL.F(signature.Validity);
                                        if (!(signature.SigningCertificate == null))
                                        {
                                            // A clone is stored, not the manager's object, because
                                            // the manager is closed and freed before H returns.
                                            signingCertificate = new dVk();
                                            signature.SigningCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.J, false);
                                        }
                                        OnSignatureValidated(signature.Signer, signatureValidity);
                                        if (signatureValidity != 0)
                                            allSignaturesValid = false;
                                        if (validateChain && !(signature.SigningCertificate == null))
                                        {
                                            this.W(0, "AuthenticodeVerifier.BeforeSignatureChainValidate.Validator", certValidator);
                                            System.DateTime moment;
                                            // Time order: an explicit validationMoment, then the
                                            // timestamp time when the timestamp Validity equals 1,
                                            // then the current UTC time.
                                            if (!ZS.sb(validationMoment))
                                                moment = validationMoment;
                                            else if (signature.Timestamp != null && (int)signature.Timestamp.Validity == 1)
                                            moment = signature.Timestamp.SigningTime;
                                            else
                                            moment = SBDateUtils.__Global.DateTimeUtcNow();
                                            // Starting values passed by ref to Validate.
                                            SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                                            int reason = 0;
                                            // The chain is built against the certificates carried
                                            // in the signature itself, at the chosen moment.
                                            certValidator.Validate(signature.SigningCertificate, (SBCustomCertStorage.TElCustomCertStorage)signature.Certificates, false, moment, ref validity, ref reason);
                                            // The converted results go into chainHelper and are
                                            // then copied into currentSignature, so each ddi keeps
                                            // its own chain validity, details and log, while
                                            // chainHelper and the T, P and y accessors hold only
                                            // the last ones.
                                            chainHelper.ee(dVZ.j(validity));
                                            chainHelper.eL(dVZ.g(reason));
                                            chainHelper.eQ(certValidator.InternalLogger.Log.Text);
                                            currentSignature.W = chainHelper.dp();
                                            currentSignature.J = chainHelper.dJ();
                                            currentSignature.o = chainHelper.di();
                                            // Used certificates are added across all signatures.
                                            dnV.L(certValidator.UsedCertificates, usedCertificates, false);
                                            OnChainValidated(signature.SigningCertificate.SubjectRDN, chainHelper.dp(), chainHelper.dJ());
                                        }
                                        if (signature.Timestamp != null)
                                        {
                                            this.W(0, "AuthenticodeVerifier.Timestamp", signature.Timestamp);
                                            // The flags are reset to true before asking the owner
                                            // about the timestamp, whatever it chose for the
                                            // signature.
                                            validate = true;
                                            validateChain = true;
                                            OnTimestampFound(signature.Timestamp.Signer, !(signature.Timestamp.SigningCertificate == null), ref validate, ref validateChain);
                                            if (validate)
                                            {
                                                timestampInfo.RQ(dVZ.Wr(signature.Timestamp.SignatureDigestAlgorithm));
                                                timestampInfo.RR(signature.Timestamp.SigningTime);
                                                timestampInfo.p_ = dtL.O(signature.Timestamp.TimestampType);
                                                timestampInfo.q_ = dtL.F(signature.Timestamp.Validity);
                                                timestampInfo.q_ = dtL.F(signature.Timestamp.Validity);
                                                // currentSignature.m, which We returns, is set only
                                                // when the timestamp Validity equals 1.
                                                if ((int)signature.Timestamp.Validity == 1)
                                                    currentSignature.m = signature.Timestamp.SigningTime;
                                                if (!(signature.Timestamp.SigningCertificate == null))
                                                {
                                                    timestampCertificate = new dVk();
                                                    signature.Timestamp.SigningCertificate.Clone((SBX509.TElX509Certificate)timestampCertificate.J, false);
                                                }
                                                // The owner receives the converted code in
                                                // timestampInfo.q_, not the raw validity.
                                                OnTimestampValidated(signature.Timestamp.Signer, signature.Timestamp.SigningTime, timestampInfo.q_);
                                                // The timestamp chain is checked at the timestamp's
                                                // own signing time, not at validationMoment. Its
                                                // result goes only to the owner and is not stored in
                                                // chainHelper, in currentSignature or in
                                                // allSignaturesValid.
                                                if (validateChain && signature.Timestamp.SigningCertificate != null)
                                                {
                                                    this.W(0, "AuthenticodeVerifier.BeforeTimestampChainValidate.Validator", certValidator);
                                                    SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                                                    int reason = 0;
                                                    certValidator.Validate(signature.Timestamp.SigningCertificate, (SBCustomCertStorage.TElCustomCertStorage)signature.Certificates, false, signature.Timestamp.SigningTime, ref validity, ref reason);
                                                    OnChainValidated(signature.Timestamp.SigningCertificate.SubjectRDN, dVZ.j(validity), dVZ.g(reason));
                                                }
                                            }
                                        }
                                    }
                                    index++;
                                }                                while (index != last);
                            }
                        }
                        finally
                        {
                            // The nested finally blocks release the validator, close the manager,
                            // then free it, so each step runs even when an earlier one throws.
                            this.ReleaseValidator();
                        }
                    }
                    finally
                    {
                        manager.Close();
                    }
                }
                finally
                {
                    Free(ref manager);
                }
            }
            finally
            {
                // Frees source only when H built it from inputBytes; the caller's stream is left
                // open, and source is null when a file was used.
                if (source != null && !(source == this.inputStream))
                {
                    Free(ref source);
                    source = null;
                }
            }
        }

        /// <summary>
        /// Checksum of the last signature handled, or 0.
        /// </summary>
        public int N()
        {
            return actualChecksum;
        }

        public dVF m()
        {
            return ((dVM)chainHelper).W();
        }

        public dVF g()
        {
            return signatureCertificates;
        }

        /// <summary>
        /// Chain results from chainHelper; after H they describe the last signing-chain check only.
        /// </summary>
        public int P()
        {
            return chainHelper.dJ();
        }

        public int T()
        {
            return chainHelper.dp();
        }

        public string y()
        {
            return chainHelper.di();
        }

        public byte[] F()
        {
            return inputBytes;
        }

        public string R()
        {
            return inputFile;
        }

        public System.IO.Stream U()
        {
            return inputStream;
        }

        public dVF e()
        {
            return chainHelper.R();
        }

        public dVJ S()
        {
            return chainHelper.Z();
        }

        public dVG Z()
        {
            return chainHelper.dy();
        }

        public ddi WJ()
        {
            return currentSignature;
        }

        public ddG WW()
        {
            return signatures;
        }

        /// <summary>
        /// Validity code of the last signature; 1 if it was skipped or there were none.
        /// </summary>
        public int WI()
        {
            return signatureValidity;
        }

        public bool WH()
        {
            return isSigned;
        }

        /// <summary>
        /// True only if H ran and no signature was skipped or had a nonzero validity code.
        /// </summary>
        public bool WN()
        {
            return allSignaturesValid;
        }

        public dVk Wl()
        {
            return signingCertificate;
        }

        public int WD()
        {
            return specifiedChecksum;
        }

        public dVF Wm()
        {
            return chainHelper.B();
        }

        public dVk Wg()
        {
            return timestampCertificate;
        }

        /// <summary>
        /// True when the last signature handled had a validated timestamp with a signing
        /// certificate.
        /// </summary>
        public bool WP()
        {
            return !(timestampCertificate == null);
        }

        public Bu Wb()
        {
            return timestampInfo;
        }

        /// <summary>
        /// Formats validationMoment with ZS.sD, including the starting value from ZS.H().
        /// </summary>
        public string WT()
        {
            return ZS.sD(validationMoment);
        }

        public RJ Wy()
        {
            return chainHelper.dL();
        }

        public RX Wq()
        {
            return chainHelper.dk();
        }

        public Ru WF()
        {
            return chainHelper.dF();
        }

        public dVF WR()
        {
            return chainHelper.H();
        }

        public dVF Wv()
        {
            return chainHelper.N();
        }

        public int Wo()
        {
            return chainHelper.dd();
        }

        public bool WC()
        {
            return chainHelper.dV();
        }

        public bool WU()
        {
            return chainHelper.dn();
        }

        /// <summary>
        /// Formatted currentSignature.s, or "" before any signature has been handled.
        /// </summary>
        public string Wk()
        {
            if (!(currentSignature == null))
                return ZS.sD(currentSignature.s);
            else
                return "";
        }

        /// <summary>
        /// Timestamp time set only for timestamps whose Validity equals 1; "" when there is no
        /// current signature.
        /// </summary>
        public string We()
        {
            if (!(currentSignature == null))
                return ZS.sD(currentSignature.m);
            else
                return "";
        }

        public dVJ Wa()
        {
            return crlList;
        }

        public dVG Wx()
        {
            return ocspList;
        }

        public string WS()
        {
            return auxiliaryValue;
        }

        public void si(dVF f)
        {
            chainHelper.T(f);
        }

        /// <summary>
        /// Stores the result of ZS.rG(f), not f itself.
        /// </summary>
        public void sn(byte[] f)
        {
            inputBytes = ZS.rG(f);
        }

        /// <summary>
        /// Setting both a file name and a stream makes H report an error.
        /// </summary>
        public void sp(string f)
        {
            inputFile = f;
        }

        public void sl(System.IO.Stream f)
        {
            inputStream = f;
        }

        public void sv(dVF f)
        {
            ((dVM)chainHelper).m(f);
        }

        public void sz(dVJ f)
        {
            chainHelper.O(f);
        }

        public void rq(dVG f)
        {
            chainHelper.F(f);
        }

        public void rC(dVF f)
        {
            chainHelper.B(f);
        }

        /// <summary>
        /// Parsed by ZS.sk; H uses it only while ZS.sb returns false for it.
        /// </summary>
        public void rs(string f)
        {
            validationMoment = ZS.sk(f);
        }

        public void rr(int f)
        {
            chainHelper.H(f);
        }

        public void rJ(bool f)
        {
            chainHelper.Z(f);
        }

        public void ro(bool f)
        {
            chainHelper.eu(f);
        }

        public void ru(dVF f)
        {
            chainHelper.c(f);
        }

        public void rY(string f)
        {
            auxiliaryValue = f;
        }
        #region Properties
        /// <summary>
        /// Exposes WI under the Zp name "SignatureValidity".
        /// </summary>
        [Zp("SignatureValidity")]
        public int s
        {
            get
            {
                return WI();
            }
        }

        /// <summary>
        /// Exposes T, the chain validity kept by chainHelper, under the Zp name "ChainValidity".
        /// </summary>
        [Zp("ChainValidity")]
        public int u_
        {
            get
            {
                return T();
            }
        }

        /// <summary>
        /// Returns the shared kd instance that Cw and z use to format and parse config values.
        /// </summary>
        public override ZE.LR si()
        {
            return ddH.kd.b;
        }

        #endregion
    }
}
