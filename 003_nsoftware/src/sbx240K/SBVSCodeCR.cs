/*
 * Reads the signatures of a file, stream or byte array through SBAuthenticode's TTalveLixManager
 * and reports what it finds. dYs.N checks the input, opens it, and then walks every signature. For
 * each one it raises found and validated events through eventSink, checks the signer's chain with
 * a TElX509CertificateValidator registered on chainSettings, and keeps the details of the last
 * signature in a dYm along with separate signing and timestamp certificate holders. The run
 * collections are cleared at the start of each N call. ddH and ddC are typed lists for
 * certificates and CRLs with index lookups, and dYC is a list whose items are dYm.
 */
namespace sbx240K
{
    /// <summary>
    /// Holds one signature's results. O fills most fields from the manager's signature object. t, G
    /// and evr are filled later by dYs.N from chain validation, and evq from a timestamp whose
    /// Validity is 1, so after O alone those four keep the values J gave them.
    /// </summary>
    public class dYm : Qm
    {
        /// <summary>
        /// t, G and evr receive chainSettings.pf, pl and pr after a chain check in dYs.N; O never
        /// writes them.
        /// </summary>
        protected internal int t;
        protected internal int G;
        protected internal System.DateTime q;
        protected internal string l;
        protected internal int s;
        protected internal string v;
        protected internal string W;
        protected internal string p;
        protected internal byte[] C;
        /// <summary>
        /// F is the result of dnw.T on the signature's Validity. dYs.N treats any F other than 0 as
        /// a failed signature, and J starts it at 1.
        /// </summary>
        protected internal int F;
        /// <summary>
        /// evo is created once in the constructor and afterwards only refilled through Assign or
        /// Reset, never replaced, so O, J and YB all rely on it being non-null.
        /// </summary>
        protected internal SBPKCS7Utils.TElPKCS7Issuer evo;
        protected internal int evp;
        protected internal string U;
        /// <summary>
        /// Set by dYs.N to the timestamp's SigningTime only when that timestamp's Validity is 1;
        /// otherwise it keeps the Qe.X() value from J.
        /// </summary>
        protected internal System.DateTime evq;
        protected internal string evr;

        /// <summary>
        /// W passes FileDigestAlgorithm through GetDigestAlgorithm and then dda.Ly, while p passes
        /// SignatureDigestAlgorithm straight to dda.Ly. The date goes through DateTimeClone and the
        /// signature bytes through CloneArray instead of plain assignment. The signer goes into the
        /// existing evo by Assign.
        /// </summary>
        protected internal void O(SBAuthenticode.TTalveLixSignature authSignature)
        {
            q = SBDateUtils.__Global.DateTimeClone(authSignature.SigningTime);
            l = authSignature.Description;
            s = authSignature.ErrorCode;
            v = authSignature.ErrorMessage;
            W = dda.Ly(SBAuthenticode.__Global.GetDigestAlgorithm(authSignature.FileDigestAlgorithm));
            p = dda.Ly(authSignature.SignatureDigestAlgorithm);
            this.C = SBBufferUtils.__Global.CloneArray(authSignature.SignatureValue);
            F = dnw.T(authSignature.Validity);
            evp = (int)authSignature.StatementType;
            U = authSignature.URL;
            evo.Assign(authSignature.Signer);
        }

        /// <summary>
        /// Sets the starting values: t, s and evp become 0, G becomes 3 and F becomes 1. Strings,
        /// dates and the byte array come from Qe helpers, and evo is cleared with Reset. The
        /// constructor uses it, and YB uses it when given null.
        /// </summary>
        protected internal void J()
        {
            this.t = 0;
            this.G = 3;
            evr = "";
            q = Qe.X();
            l = Qe.G();
            s = 0;
            v = Qe.G();
            W = Qe.G();
            p = Qe.G();
            this.C = Qe.u();
            F = 1;
            evp = 0;
            U = Qe.G();
            evq = Qe.X();
            evr = Qe.G();
            evo.Reset();
        }

        /// <summary>
        /// Copies every field of another dYm into this one after base.YB has run. A null source
        /// resets this object through J instead. Dates go through DateTimeClone and the byte array
        /// through Qe.WM, and evo receives Assign so the existing instance stays in place.
        /// </summary>
        public override void YB(Qm source)
        {
            dYm self = this;
            if (source == null)
            {
                self.J();
                return;
            }

            // A source of another type is handed to Qe.Q() first; every copy below reads the
            // source through an as dYm cast.
            if (!((source) is dYm)) Qe.Q();

            base.YB(source);

            this.t = ((source) as dYm).t;
            this.G = ((source) as dYm).G;
            q = SBDateUtils.__Global.DateTimeClone(((source) as dYm).q);
            l = ((source) as dYm).l;
            s = ((source) as dYm).s;
            v = ((source) as dYm).v;
            W = ((source) as dYm).W;
            p = ((source) as dYm).p;
            this.C = Qe.WM(((source) as dYm).C);
            F = ((source) as dYm).F;
            evp = ((source) as dYm).evp;
            U = ((source) as dYm).U;
            evq = SBDateUtils.__Global.DateTimeClone(((source) as dYm).evq);
            evr = ((source) as dYm).evr;
            evo.Assign(((source) as dYm).evo);
        }

        /// <summary>
        /// Factory override that gives the base type a blank dYm.
        /// </summary>
        public override Qm vS()
        {
            return new dYm();
        }

        /// <summary>
        /// evo has to exist before J runs, because J calls evo.Reset().
        /// </summary>
        public dYm()
        {
            dYm self = this;

            evo = new SBPKCS7Utils.TElPKCS7Issuer();
            self.J();
        }

        /// <summary>
        /// evo is passed to Qe.G by ref and whatever comes back is stored, before the base vo runs.
        /// </summary>
        public override void vo()
        {
            object tmp;

            tmp = evo;
            Qe.G(ref tmp);
            evo = (SBPKCS7Utils.TElPKCS7Issuer)tmp;

            base.vo();
        }

        public int b()
        {
            return this.t;
        }

        public int M()
        {
            return this.G;
        }

        /// <summary>
        /// Dates are not returned as DateTime; u and Ja hand them to Qe.M and return its string.
        /// </summary>
        public string u()
        {
            return Qe.M(q);
        }

        public string O()
        {
            return l;
        }

        public int k()
        {
            return s;
        }

        public string R()
        {
            return v;
        }

        public string E()
        {
            return W;
        }

        public string Jq()
        {
            return p;
        }

        public byte[] JJ()
        {
            return this.C;
        }

        public int Jx()
        {
            return F;
        }

        public int Jb()
        {
            return evp;
        }

        public string Jg()
        {
            return U;
        }

        public string Ja()
        {
            return Qe.M(evq);
        }

        public string JM()
        {
            return evr;
        }
    }

    /// <summary>
    /// List type whose vn makes another dYC and whose vU makes dYm entries, so items created by the
    /// base are dYm.
    /// </summary>
    public class dYC : QC, System.Collections.IList
    {
        public override QC vn()
        {
            return new dYC();
        }

        public override Qm vU()
        {
            return new dYm();
        }

        public dYC()
        {
        }

        public override void vo()
        {
            base.vo();
        }
    }

    /// <summary>
    /// Runs one verification per N call. The constructor and ve both call ResetState, which builds
    /// a new chainSettings and routes its events to the Handle methods; those forward to eventSink
    /// only when the owner was a dYe. Per-run results are kept in the fields below and describe the
    /// last signature that N processed.
    /// </summary>
    public class dYs : zw
    {
        protected dYe eventSink;
        protected int actualChecksum;
        /// <summary>
        /// Set to true at the start of N. It becomes false when the sink declines a signature or a
        /// signature ends with a dYm.F other than 0.
        /// </summary>
        protected bool allSignaturesValid;
        protected ddH certificates;
        protected ddC crls;
        protected dds ocsps;
        protected byte[] inputBytes;
        protected string inputFile;
        protected System.IO.Stream inputStream;
        protected string extraOption;
        /// <summary>
        /// Holds only the most recent signature handled by N; each loop pass drops and replaces it.
        /// </summary>
        protected dYm signature;
        protected bool isSigned;
        protected LH firstList;
        protected ddf signingCertificate;
        protected int specifiedChecksum;
        protected ddf timestampCertificate;
        protected Ji timestamp;
        protected LH secondList;
        protected ddH usedCertificates;
        protected System.DateTime validationMoment;
        /// <summary>
        /// Set to 1048576 by ResetState, exposed as the BufferSize option, and given to the
        /// manager's BufferSize in N.
        /// </summary>
        protected int bufferSize;
        /// <summary>
        /// When true, N calls Validate on each signature itself, but only if the sink left
        /// validateSignature set.
        /// </summary>
        protected bool delayVerification;
        /// <summary>
        /// Yi reports this as SignatureCount, but q has no matching branch, so a write to that name
        /// goes to base.q.
        /// </summary>
        protected int signatureCount;
        protected string tempPath;
        /// <summary>
        /// Only exists between StartValidator and StopValidator inside N.
        /// </summary>
        protected SBCertValidator.TElX509CertificateValidator validator;
        protected OX chainSettings;

        /// <summary>
        /// Builds a new chainSettings and clears the run state. An existing chainSettings first has
        /// its validator stopped, because StopValidator works through chainSettings, and only then
        /// is it passed to Qe.G. The new OX gets TLS handlers on itself, and chain, progress, error
        /// and TLS handlers on its pv() object, so TLS events from either one reach the same Handle
        /// methods.
        /// </summary>
        private void ResetState()
        {
            dYs self = this;

            object tmp;

            if (chainSettings != null)
            {
                self.StopValidator();
                tmp = chainSettings;
                Qe.G(ref tmp);
                chainSettings = (OX)tmp;
            }

            chainSettings = new OX();
            chainSettings.W(new Oe(HandleTLSCertValidate));
            chainSettings.L(new Os(HandleTLSHandshake));
            chainSettings.J(new OG(HandleTLSEstablished));
            chainSettings.Q(new Or(HandleTLSShutdown));
            chainSettings.R(new Ou(HandleTLSCertNeeded));

            chainSettings.pv().dY(new ddG(HandleChainElementNeeded));
            chainSettings.pv().dd(new ddr(HandleChainElementDownload));
            chainSettings.pv().df(new ddu(HandleChainValidationProgress));
            chainSettings.pv().dH(new ddX(HandleError));
            chainSettings.pv().dm(new ddt(HandleTLSHandshake));
            chainSettings.pv().dC(new ddi(HandleTLSEstablished));
            chainSettings.pv().de(new ddw(HandleTLSShutdown));
            chainSettings.pv().ds(new ddB(HandleTLSCertNeeded));

            // These collections must already exist, which is why the constructor creates them
            // before its first call here.
            certificates.Clear();
            this.crls.Clear();
            this.ocsps.Clear();
            usedCertificates.Clear();
            firstList.Clear();
            secondList.Clear();
            inputStream = null;

            tmp = signature;
            Qe.G(ref tmp);
            signature = (dYm)tmp;

            tmp = signingCertificate;
            Qe.G(ref tmp);
            signingCertificate = (ddf)tmp;

            tmp = timestamp;
            Qe.G(ref tmp);
            timestamp = (Ji)tmp;

            tmp = timestampCertificate;
            Qe.G(ref tmp);
            timestampCertificate = (ddf)tmp;

            // Scalar settings return to their defaults as well, so a ve call discards BufferSize
            // and TempPath values set through q.
            this.actualChecksum = 0;
            inputFile = "";
            validationMoment = Qe.X();
            isSigned = false;
            allSignaturesValid = false;
            specifiedChecksum = 0;
            bufferSize = 1048576;
            tempPath = "";
            extraOption = "";
            signatureCount = 0;
        }

        /// <summary>
        /// Calls chainSettings.gz, creates a new validator and registers it with chainSettings.gv
        /// and pv().L. If any step throws, StopValidator runs before the exception is rethrown, so
        /// a partly registered validator is taken back out. N pairs this call with StopValidator in
        /// a finally block.
        /// </summary>
        protected void StartValidator()
        {
            dYs self = this;

            try
            {
                chainSettings.gz();
                validator = new SBCertValidator.TElX509CertificateValidator();
                chainSettings.gv(validator);
                chainSettings.pv().L(validator);
            }
            catch (System.Exception)
            {
                self.StopValidator();
                throw;
            }
        }

        /// <summary>
        /// Reverses StartValidator. It removes the validator through pv().O, passes it to Qe.G and
        /// stores the result back, then calls chainSettings.gD(). It is called from ResetState, the
        /// catch in StartValidator, the finally in N, and vo.
        /// </summary>
        protected void StopValidator()
        {
            chainSettings.pv().O(validator);

            object tmp = validator;
            Qe.G(ref tmp);
            validator = (SBCertValidator.TElX509CertificateValidator)tmp;

            chainSettings.gD();
        }

        /// <summary>
        /// Each Handle method forwards to eventSink when one exists and does nothing otherwise.
        /// This one turns the subject RDN into a DN string before forwarding.
        /// </summary>
        protected void HandleChainValidated(SBRDN.TElRelativeDistinguishedName subject, int validity, int details)
        {
            if (eventSink == null) return;
            eventSink.FireChainValidated(subject.SaveToDNString(), validity, details);
        }

        /// <summary>
        /// Signers are reported by issuer DN string, serial number and subject key identifier, the
        /// same way as in the other signer events.
        /// </summary>
        protected void HandleSignatureValidated(SBPKCS7Utils.TElPKCS7Issuer signer, int validity)
        {
            if (eventSink == null) return;
            eventSink.FireSignatureValidated(signer.Issuer.SaveToDNString(), signer.SerialNumber, signer.SubjectKeyIdentifier, validity);
        }

        /// <summary>
        /// The time is formatted by Qe.M, and the last two arguments of FireTimestampValidated are
        /// always 0 here.
        /// </summary>
        protected void HandleTimestampValidated(SBPKCS7Utils.TElPKCS7Issuer signer, System.DateTime time, int validity)
        {
            if (eventSink != null)
                eventSink.FireTimestampValidated(signer.Issuer.SaveToDNString(), signer.SerialNumber, signer.SubjectKeyIdentifier, Qe.M(time), validity, 0, 0);
        }

        /// <summary>
        /// The bool[] and int[] parameters of these forwarders are passed on as the same array
        /// references, so anything the sink writes into them is visible to whoever raised the
        /// event.
        /// </summary>
        protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
        {
            if (eventSink != null) eventSink.FireTLSCertValidate(serverHost, serverIP, accept);
        }

        protected void HandleChainElementNeeded(int kind, string certRef, string uri)
        {
            if (eventSink != null) eventSink.FireChainElementNeeded(kind, certRef, uri);
        }

        protected void HandleChainElementDownload(int kind, string certRef, string uri, string info, int[] action)
        {
            if (eventSink != null) eventSink.FireChainElementDownload(kind, certRef, uri, info, action);
        }

        protected void HandleChainValidationProgress(string eventKind, string certRef, string caRef, int[] action)
        {
            if (eventSink != null) eventSink.FireChainValidationProgress(eventKind, certRef, caRef, action);
        }

        protected void HandleError(int errorCode, string description)
        {
            if (eventSink != null) eventSink.FireError(errorCode, description);
        }

        protected void HandleTLSHandshake(string serverHost, bool[] abort)
        {
            if (eventSink != null) eventSink.FireTLSHandshake(serverHost, abort);
        }

        protected void HandleTLSEstablished(string serverHost, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            if (eventSink != null) eventSink.FireTLSEstablished(serverHost, version, ciphersuite, connectionId, abort);
        }

        protected void HandleTLSShutdown(string serverHost)
        {
            if (eventSink != null) eventSink.FireTLSShutdown(serverHost);
        }

        /// <summary>
        /// After the event, every entry of chainSettings.M() is added to pv().L() as the
        /// TElX509Certificate from its fL(), with true as the second argument. This happens whether
        /// or not a sink exists. With 2 entries, last starts at 1 and becomes 2, so indices 0 and 1
        /// are added; with 0 entries the loop is skipped.
        /// </summary>
        protected void HandleTLSCertNeeded(string serverHost, string caNames)
        {
            if (eventSink != null) eventSink.FireTLSCertNeeded(serverHost, caNames);

            int last = chainSettings.M().get_Count() - 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    chainSettings.pv().L().Add((SBX509.TElX509Certificate)chainSettings.M().E(index).fL(), true);
                    index++;
                }
                while (index != last);
            }
        }

        /// <summary>
        /// Without a sink, both ref flags stay as the caller set them. Otherwise they go to the
        /// sink as bool[] values from Qe.vq and are read back with Qe.vj after the event, which
        /// lets a handler turn off signature or chain validation for this signer.
        /// </summary>
        protected void HandleSignatureFound(SBPKCS7Utils.TElPKCS7Issuer signer, bool certFound, ref bool validateSignature, ref bool validateChain)
        {
            if (eventSink == null) return;
            bool[] signatureFlag = Qe.vq(validateSignature);
            bool[] chainFlag = Qe.vq(validateChain);
            eventSink.FireSignatureFound(signer.Issuer.SaveToDNString(), signer.SerialNumber, signer.SubjectKeyIdentifier, certFound, signatureFlag, chainFlag);
            validateSignature = Qe.vj(signatureFlag);
            validateChain = Qe.vj(chainFlag);
        }

        /// <summary>
        /// Works like HandleSignatureFound but for the timestamp's signer; N sets both flags back
        /// to true before calling it.
        /// </summary>
        protected void HandleTimestampFound(SBPKCS7Utils.TElPKCS7Issuer signer, bool certFound, ref bool validateSignature, ref bool validateChain)
        {
            if (eventSink == null) return;
            bool[] signatureFlag = Qe.vq(validateSignature);
            bool[] chainFlag = Qe.vq(validateChain);
            eventSink.FireTimestampFound(signer.Issuer.SaveToDNString(), signer.SerialNumber, signer.SubjectKeyIdentifier, certFound, signatureFlag, chainFlag);
            validateSignature = Qe.vj(signatureFlag);
            validateChain = Qe.vj(chainFlag);
        }

        /// <summary>
        /// Option getter. Names that chainSettings.vH recognizes are answered by chainSettings
        /// first, so they take precedence over the local names. Local values are formatted through
        /// the vl() metadata object, and unknown names go to base.Yi.
        /// </summary>
        protected override string Yi(string name)
        {
            if (chainSettings.vH(name))
                return chainSettings.vS(name);
            else if (Qe.d(name, "BufferSize"))
                return vl().vo((long)bufferSize);
            else if (Qe.d(name, "DelayVerification"))
                return vl().vo(delayVerification);
            else if (Qe.d(name, "TempPath"))
                return vl().vo(tempPath);
            else if (Qe.d(name, "SignatureCount"))
                return vl().vo((long)signatureCount);
            else
                return base.Yi(name);
        }

        /// <summary>
        /// Option setter, checked in the same order as Yi. BufferSize, DelayVerification and
        /// TempPath are parsed by vl().W, V and E. There is no SignatureCount branch here.
        /// </summary>
        protected override void q(string name, string value)
        {
            if (chainSettings.vH(name))
                chainSettings.YH(name, value);
            else if (Qe.d(name, "BufferSize"))
                bufferSize = vl().W(value);
            else if (Qe.d(name, "DelayVerification"))
                delayVerification = vl().V(value);
            else if (Qe.d(name, "TempPath"))
                tempPath = vl().E(value);
            else
                base.q(name, value);
        }

        /// <summary>
        /// base.ve runs before ResetState, so the rebuilt chainSettings and cleared fields come
        /// last.
        /// </summary>
        protected override void ve()
        {
            dYs self = this;
            base.ve();
            self.ResetState();
        }

        /// <summary>
        /// ResetState tests chainSettings and passes the result fields to Qe.G, so those are set to
        /// null first. The lists it clears are created before it runs. Because chainSettings is
        /// null, the first ResetState call skips its StopValidator branch.
        /// </summary>
        public dYs(object owner, object data) : base(owner, data)
        {
            dYs self = this;

            if (owner is dYe) eventSink = (dYe)owner;

            chainSettings = null;
            signature = null;
            signingCertificate = null;
            timestamp = null;
            timestampCertificate = null;

            certificates = new ddH();
            this.crls = new ddC();
            this.ocsps = new dds();
            firstList = new LH();
            secondList = new LH();
            usedCertificates = new ddH();

            self.ResetState();
            ddO.gz().gt();
        }

        /// <summary>
        /// StopValidator runs first because it uses chainSettings and validator, and chainSettings
        /// itself goes to Qe.G only after that. Each owned object is passed to Qe.G and stored back
        /// before base.vo runs.
        /// </summary>
        public override void vo()
        {
            dYs self = this;

            self.StopValidator();

            object tmp;

            tmp = certificates;
            Qe.G(ref tmp);
            certificates = (ddH)tmp;

            tmp = this.crls;
            Qe.G(ref tmp);
            this.crls = (ddC)tmp;

            tmp = this.ocsps;
            Qe.G(ref tmp);
            this.ocsps = (dds)tmp;

            tmp = signature;
            Qe.G(ref tmp);
            signature = (dYm)tmp;

            tmp = signingCertificate;
            Qe.G(ref tmp);
            signingCertificate = (ddf)tmp;

            tmp = timestamp;
            Qe.G(ref tmp);
            timestamp = (Ji)tmp;

            tmp = timestampCertificate;
            Qe.G(ref tmp);
            timestampCertificate = (ddf)tmp;

            tmp = usedCertificates;
            Qe.G(ref tmp);
            usedCertificates = (ddH)tmp;

            tmp = chainSettings;
            Qe.G(ref tmp);
            chainSettings = (OX)tmp;

            tmp = firstList;
            Qe.G(ref tmp);
            firstList = (LH)tmp;

            tmp = secondList;
            Qe.G(ref tmp);
            secondList = (LH)tmp;

            base.vo();
        }

        /// <summary>
        /// Verifies the configured input. It checks the input source, clears the run results, opens
        /// the input in a TTalveLixManager and, when the input is signed, walks every signature
        /// with the validator started. Nested finally blocks run in this order: stop the validator,
        /// close the manager, hand the manager to Qe.G, then hand any stream built from inputBytes
        /// to Qe.G.
        /// </summary>
        public void N()
        {
            dYs self = this;

            bool noInput;

            // noInput can only be true when Qe.W(inputFile) holds and inputStream is null; in that
            // case inputBytes decides, and a null or zero-length array both count as no input.
            // Example: no stream and inputBytes null give length 0, noInput is true, and Qe.y
            // receives code 1048578.
            if (!Qe.W(inputFile) ? false : inputStream == null)
            {
                byte[] bytes = inputBytes;
                int length;

                if (bytes != null)
                    length = ((System.Array)bytes).Length;
                else
                {
                    length = 0;
                }

                noInput = length == 0;
            }
            else noInput = false;

            if (noInput) Qe.y(1048578, "Neither input filename nor an input stream have been provided");
            // A file name together with a stream is reported when Qe.W(inputFile) is false and
            // inputStream is set. A file that File.Exists rejects is reported with its own code.
            if (Qe.W(inputFile) ? false : !(inputStream == null)) Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
            if (Qe.W(inputFile) ? false : !System.IO.File.Exists(inputFile)) Qe.y(28311553, "The input file does not exist");

            // These are cleared once per call, not once per signature, so whatever dfY.J puts into
            // certificates and usedCertificates stays there for every signature of this call.
            allSignaturesValid = true;
            this.actualChecksum = 0;
            certificates.Clear();
            this.crls.Clear();
            this.ocsps.Clear();
            signatureCount = 0;
            isSigned = false;
            specifiedChecksum = 0;
            usedCertificates.Clear();

            // stream stays null when a file name is used. Otherwise it is the caller's
            // inputStream, or a stream made by zs.X from inputBytes, which the outer finally later
            // passes to Qe.G because it is not inputStream.
            System.IO.Stream stream = null;
            if (Qe.W(inputFile))
                if (inputStream == null)
                    stream = zs.X(inputBytes);
                else
                    stream = inputStream;

            SBAuthenticode.TTalveLixManager manager;
            int bound, index;
            object tmp;

            try
            {
                manager = new SBAuthenticode.TTalveLixManager();

                try
                {
                    manager.BufferSize = bufferSize;
                    manager.DelayValidation = delayVerification;

                    try
                    {
                        // An exception from Open or SignatureCount is handed to zs.dt(ex) instead
                        // of leaving this block unhandled.
                        if (!Qe.W(inputFile))
                            isSigned = manager.Open(inputFile);
                        else
                            isSigned = manager.Open(stream);

                        signatureCount = manager.SignatureCount;
                    }
                    catch (System.Exception ex)
                    {
                        zs.dt(ex);
                    }

                    try
                    {
                        // SpecifiedChecksum is read even for unsigned input, before the early
                        // return. That return still runs the finally that closes the manager, and
                        // StartValidator has not been called on that path.
                        specifiedChecksum = (int)manager.SpecifiedChecksum;
                        self.J(0, "AuthenticodeVerifier.Manager", (object)manager);

                        if (!isSigned)
                            return;

                        // The validator is started once for all signatures and stopped in the
                        // finally below.
                        self.StartValidator();

                        try
                        {
                            // Loop shape: bound ends up equal to SignatureCount. With 3
                            // signatures, index runs 0, 1, 2; with 0 signatures the body is
                            // skipped.
                            bound = manager.SignatureCount - 1;
                            index = 0;

                            if (index <= bound)
                            {
                                bound++;

                                do
                                {
                                    // The previous signature's results are dropped at the top of
                                    // each pass and chainSettings.gt() is called, so after the
                                    // loop these fields describe only the last signature.
                                    tmp = signature;
                                    Qe.G(ref tmp);
                                    signature = (dYm)tmp;

                                    tmp = signingCertificate;
                                    Qe.G(ref tmp);
                                    signingCertificate = (ddf)tmp;

                                    tmp = timestamp;
                                    Qe.G(ref tmp);
                                    timestamp = (Ji)tmp;

                                    tmp = timestampCertificate;
                                    Qe.G(ref tmp);
                                    timestampCertificate = (ddf)tmp;

                                    chainSettings.gt();

                                    SBAuthenticode.TTalveLixSignature authSignature = manager[index];
                                    self.J(0, "AuthenticodeVerifier.Signature", (object)authSignature);

                                    dfY.J((SBCustomCertStorage.TElCustomCertStorage)authSignature.Certificates, certificates, false);

                                    // Both flags start true for every signature; only the sink can
                                    // clear them.
                                    bool validateSignature = true;
                                    bool validateChain = true;

                                    // certFound reflects whether this signature carries its
                                    // signing certificate.
                                    self.HandleSignatureFound(authSignature.Signer, !(authSignature.SigningCertificate == null), ref validateSignature, ref validateChain);

                                    // Validate signature if in delayed mode
                                    if (delayVerification && validateSignature)
                                    {
                                        authSignature.Validate();
                                    }
                                    // ActualChecksum is read again after the optional Validate on
                                    // every pass, so the stored value is the one seen after the
                                    // last signature.
                                    this.actualChecksum = (int)manager.ActualChecksum;

                                    // A signature the sink declined marks the run as not all valid
                                    // and skips result capture, chain validation and timestamp
                                    // handling for that signature.
                                    if (!validateSignature)
                                        allSignaturesValid = false;
                                    else
                                    {
                                        signature = new dYm();
                                        signature.O(authSignature);
                                        if (authSignature.SigningCertificate != null)
                                        {
                                            signingCertificate = new ddf();
                                            authSignature.SigningCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.fL(), false);
                                        }

                                        // The event receives F, the value dnw.T derived from the
                                        // manager's Validity; any F other than 0 also clears
                                        // allSignaturesValid.
                                        self.HandleSignatureValidated(authSignature.Signer, signature.F);

                                        if (signature.F != 0) allSignaturesValid = false;

                                        System.DateTime validationTime;

                                        // Validate chain
                                        if (!validateChain ? false : !(authSignature.SigningCertificate == null))
                                        {
                                            // A chain check needs both the sink's consent and a
                                            // signing certificate. The validator is passed to J
                                            // under this key before Validate runs.
                                            self.J(0, "AuthenticodeVerifier.BeforeSignatureChainValidate.Validator", (object)validator);

                                            // The validation time is chosen in this order:
                                            // validationMoment when Qe.F(validationMoment) is
                                            // false; otherwise the timestamp's SigningTime when a
                                            // timestamp exists with Validity 1; otherwise the
                                            // current UTC time. Example: if Qe.F(validationMoment)
                                            // is true and there is no timestamp, the current UTC
                                            // time is used.
                                            if (!Qe.F(validationMoment))
                                                validationTime = validationMoment;
                                            else if (authSignature.Timestamp != null && (int)authSignature.Timestamp.Validity == 1)
                                                validationTime = authSignature.Timestamp.SigningTime;
                                            else
                                                validationTime = SBDateUtils.__Global.DateTimeUtcNow();

                                            // validity and reason start as cvChainUnvalidated and
                                            // 0 and are overwritten by ref in Validate. They go
                                            // into chainSettings through dda.h and dda.V and the
                                            // validator log through gl, then are read back by pl,
                                            // pf and pr into signature.G, t and evr.
                                            SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                                            int reason = 0;
                                            validator.Validate(authSignature.SigningCertificate, (SBCustomCertStorage.TElCustomCertStorage)authSignature.Certificates,
                                                false, validationTime, ref validity, ref reason);
                                            chainSettings.gm(dda.h(validity));
                                            chainSettings.ge(dda.V(reason));
                                            chainSettings.gl(validator.InternalLogger.Log.Text);

                                            signature.G = chainSettings.pl();
                                            signature.t = chainSettings.pf();
                                            signature.evr = chainSettings.pr();

                                            // After every chain check, the validator's
                                            // UsedCertificates are passed to dfY.J with
                                            // usedCertificates; this happens for the signer and
                                            // again for a timestamp.
                                            dfY.J((SBCustomCertStorage.TElCustomCertStorage)validator.UsedCertificates, usedCertificates, false);

                                            self.HandleChainValidated(authSignature.SigningCertificate.SubjectRDN, chainSettings.pl(), chainSettings.pf());
                                        }

                                        // For a timestamp, the sink is asked again with both flags
                                        // reset to true, independent of its answer for the
                                        // signature.
                                        if (authSignature.Timestamp != null)
                                        {
                                            self.J(0, "AuthenticodeVerifier.Timestamp", (object)authSignature.Timestamp);

                                            validateSignature = true; validateChain = true;
                                            self.HandleTimestampFound(authSignature.Timestamp.Signer, !(authSignature.Timestamp.SigningCertificate == null), ref validateSignature, ref validateChain);

                                            if (validateSignature)
                                            {
                                                // The timestamp summary takes its digest name
                                                // through dda.Ly, and its type and validity through
                                                // dnw.b and dnw.T.
                                                timestamp = new Ji();
                                                timestamp.Ln(dda.Ly(authSignature.Timestamp.SignatureDigestAlgorithm));
                                                timestamp.P(authSignature.Timestamp.SigningTime);
                                                timestamp.q = dnw.b(authSignature.Timestamp.TimestampType);
                                                timestamp.l_ = dnw.T(authSignature.Timestamp.Validity);
                                                timestamp.l_ = dnw.T(authSignature.Timestamp.Validity);

                                                // Only a timestamp with Validity 1 sets
                                                // signature.evq; any other value leaves evq as J set
                                                // it.
                                                if ((int)authSignature.Timestamp.Validity == 1)
                                                    signature.evq = authSignature.Timestamp.SigningTime;

                                                if (authSignature.Timestamp.SigningCertificate != null)
                                                {
                                                    timestampCertificate = new ddf();
                                                    authSignature.Timestamp.SigningCertificate.Clone((SBX509.TElX509Certificate)timestampCertificate.fL(), false);
                                                }

                                                self.HandleTimestampValidated(authSignature.Timestamp.Signer, authSignature.Timestamp.SigningTime, timestamp.l_);

                                                // The timestamp chain is checked at the timestamp's
                                                // own SigningTime, not at the time chosen above. Its
                                                // result goes only to the event through dda.h and
                                                // dda.V, so chainSettings and signature keep the
                                                // signer chain's result.
                                                if (!validateChain ? false : !(authSignature.Timestamp.SigningCertificate == null))
                                                {
                                                    self.J(0, "AuthenticodeVerifier.BeforeTimestampChainValidate.Validator", (object)validator);
                                                    SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                                                    int reason = 0;
                                                    validator.Validate(authSignature.Timestamp.SigningCertificate, (SBCustomCertStorage.TElCustomCertStorage)authSignature.Certificates,
                                                        false, authSignature.Timestamp.SigningTime, ref validity, ref reason);
                                                    dfY.J((SBCustomCertStorage.TElCustomCertStorage)validator.UsedCertificates, usedCertificates, false);
                                                    self.HandleChainValidated(authSignature.Timestamp.SigningCertificate.SubjectRDN, dda.h(validity), dda.V(reason));
                                                }
                                            }
                                        }
                                    }

                                    index++;
                                }
                                while (index != bound);
                            }
                        }
                        finally
                        {
                            self.StopValidator();
                        }
                    }
                    finally
                    {
                        manager.Close();
                    }
                }
                finally
                {
                    tmp = manager;
                    Qe.G(ref tmp);
                    manager = (SBAuthenticode.TTalveLixManager)tmp;
                }
            }
            finally
            {
                // Only a stream built here from inputBytes is passed to Qe.G; a caller-supplied
                // inputStream is left to the caller.
                if (stream != null && !((object)stream == (object)inputStream))
                {
                    tmp = stream;
                    Qe.G(ref tmp);
                    stream = (System.IO.Stream)tmp;
                    stream = null;
                }
            }
        }

        /// <summary>
        /// Both checksums come from the manager during the last N call: actualChecksum after the
        /// last signature, and specifiedChecksum right after opening.
        /// </summary>
        public int d()
        {
            return this.actualChecksum;
        }

        public bool L()
        {
            return allSignaturesValid;
        }

        /// <summary>
        /// Many getters and setters from here on delegate to chainSettings. ResetState replaces
        /// chainSettings, so values set through them do not survive a ve call.
        /// </summary>
        public ddH P()
        {
            return chainSettings.pp();
        }

        public ddH b()
        {
            return certificates;
        }

        public ddC s()
        {
            return this.crls;
        }

        public bool M()
        {
            return chainSettings.pn();
        }

        public byte[] u()
        {
            return inputBytes;
        }

        public string JC()
        {
            return inputFile;
        }

        public System.IO.Stream JJ()
        {
            return inputStream;
        }

        public ddH Jy()
        {
            return chainSettings.pD();
        }

        public ddC Jv()
        {
            return chainSettings.pK();
        }

        public dds Jo()
        {
            return chainSettings.pH();
        }

        public dds JX()
        {
            return this.ocsps;
        }

        public bool Ji()
        {
            return chainSettings.po();
        }

        public string JN()
        {
            return extraOption;
        }

        public aY Jt()
        {
            return chainSettings.pU();
        }

        public int Jg()
        {
            return chainSettings.pS();
        }

        public dYm JH()
        {
            return signature;
        }

        public bool Jf()
        {
            return isSigned;
        }

        public LH Ja()
        {
            return firstList;
        }

        public ddf Je()
        {
            return signingCertificate;
        }

        public @as Jd()
        {
            return chainSettings.pm();
        }

        public int JL()
        {
            return specifiedChecksum;
        }

        public Ji JP()
        {
            return timestamp;
        }

        /// <summary>
        /// True when the last signature processed had a timestamp that the sink let through and
        /// whose signing certificate was present.
        /// </summary>
        public bool JK()
        {
            return !(timestampCertificate == null);
        }

        public ddH Jq()
        {
            return chainSettings.M();
        }

        public ddH Jw()
        {
            return chainSettings.u();
        }

        public aw Jr()
        {
            return chainSettings.pe();
        }

        public ddH Jb()
        {
            return chainSettings.pg();
        }

        public ddf Js()
        {
            return timestampCertificate;
        }

        public LH JM()
        {
            return secondList;
        }

        /// <summary>
        /// validationMoment is parsed from text by Qe.N in T and returned as text by Qe.M here. N
        /// uses it only when Qe.F(validationMoment) is false.
        /// </summary>
        public string Ju()
        {
            return Qe.M(validationMoment);
        }

        public void V(ddH value)
        {
            chainSettings.gD(value);
        }

        public void b(bool value)
        {
            chainSettings.gU(value);
        }

        /// <summary>
        /// inputBytes is stored through Qe.WM rather than by keeping the passed reference directly.
        /// </summary>
        public void L(byte[] value)
        {
            inputBytes = Qe.WM(value);
        }

        /// <summary>
        /// N accepts a file name or inputStream, but not both; inputBytes is read only when
        /// Qe.W(inputFile) holds and no stream is set.
        /// </summary>
        public void s(string value)
        {
            inputFile = value;
        }

        public void E(System.IO.Stream value)
        {
            inputStream = value;
        }

        public void u(ddH value)
        {
            chainSettings.gK(value);
        }

        public void G(ddC value)
        {
            chainSettings.gH(value);
        }

        public void d(dds value)
        {
            chainSettings.gS(value);
        }

        public void O(bool value)
        {
            chainSettings.gn(value);
        }

        public void y(string value)
        {
            extraOption = value;
        }

        public void W(int value)
        {
            chainSettings.go(value);
        }

        public void F(ddH value)
        {
            chainSettings.I(value);
        }

        public void Q(ddH value)
        {
            chainSettings.gp(value);
        }

        public void T(string value)
        {
            validationMoment = Qe.N(value);
        }

        /// <summary>
        /// Returns the shared XP.C instance, which Yi and q use to format and parse option values.
        /// </summary>
        public override QH.Xe vl()
        {
            return dYs.XP.C;
        }

        /// <summary>
        /// Metadata type for dYs. vf reports typeof(dYs), w builds a new dYs from owner and data,
        /// and the static constructor creates the single C instance before it is first used.
        /// </summary>
        public class XP : zw.Xd
        {
            internal static readonly dYs.XP C;

            public XP()
            { }

            public override System.Type vf()
            {
                return typeof(dYs);
            }

            static XP()
            {
                C = new dYs.XP();
            }

            public override object w(object owner, object data)
            {
                return new dYs(owner, data);
            }

            public override void vr()
            {
                base.vr();
            }

            public override void vq()
            {
                base.vq();
            }
        }
    }

    /// <summary>
    /// The classes from here to ddY have no members other than a public constructor; each carries
    /// only an aQ attribute with a name string.
    /// </summary>
    [aQ("ChainElementKind")]
    public class dYG
    {
        public dYG() { }
    }
    [aQ("ValidationEventAction")]
    public class dYr
    {
        public dYr() { }
    }
    [aQ("ChainValidity")]
    public class dYu
    {
        public dYu() { }
    }
    [aQ("CertificateValidityReason")]
    public class dYX
    {
        public dYX() { }
    }
    [aQ("SignatureValidity")]
    public class dYt
    {
        public dYt() { }
    }
    [aQ("CertStatus")]
    public class dYi
    {
        public dYi() { }
    }
    [aQ("RevocationReason")]
    public class dYw
    {
        public dYw() { }
    }
    [aQ("CertKeyUsage")]
    public class dYB
    {
        public dYB() { }
    }
    [aQ("CertFileFormat")]
    public class dYn
    {
        public dYn() { }
    }
    [aQ("NetscapeCertType")]
    public class dYp
    {
        public dYp() { }
    }
    [aQ("CertExtState")]
    public class dYL
    {
        public dYL() { }
    }
    [aQ("CrossCertificationValidationStrategy")]
    public class dYO
    {
        public dYO() { }
    }
    [aQ("WeakAlgorithmHandlingMode")]
    public class dYJ
    {
        public dYJ() { }
    }
    [aQ("AsyncSignMethod")]
    public class dYv
    {
        public dYv() { }
    }
    [aQ("QualifiedServiceStatus")]
    public class dYK
    {
        public dYK() { }
    }
    [aQ("ExternalCryptoMode")]
    public class dYa
    {
        public dYa() { }
    }
    [aQ("PKCS11SessionType")]
    public class dYQ
    {
        public dYQ() { }
    }
    [aQ("QualifiedStatementsType")]
    public class dYz
    {
        public dYz() { }
    }
    [aQ("CertTypes")]
    public class ddY
    {
        public ddY() { }
    }

    /// <summary>
    /// List of ddf entries. vn and vU make the base create ddH lists and ddf items. Each lookup
    /// below returns the first matching index, or -1 when nothing matches.
    /// </summary>
    [aO("CertificateList", "Certificate")]
    public class ddH : QC, System.Collections.IList
    {
        internal static byte[] JN;

        public override QC vn()
        {
            return new ddH();
        }

        public override Qm vU()
        {
            return new ddf();
        }

        /// <summary>
        /// Casts the base item directly to ddf, where ddC.J uses as instead.
        /// </summary>
        public ddf A(int index)
        {
            ddH self = this;
            return (ddf)self.Q(index);
        }

        /// <summary>
        /// Finds the index of an entry that issued cert. It returns -1 at once when zs.dB(cert)
        /// fails, or when cert is self-signed and, with validate true, cert.Validate() also
        /// succeeds. Entries where zs.dB fails on the item or its fL() are skipped. A match needs
        /// IsIssuerCertificate with checkKeyIds, must not be cert itself, and with validate true
        /// must pass ValidateWithCA. Example: validate false and a self-signed cert give -1 without
        /// scanning.
        /// </summary>
        public int l(SBX509.TElX509Certificate cert, bool checkKeyIds, bool validate)
        {
            ddH self = this;

            int result = -1;

            if (!zs.dB(cert)) return result;

            if (cert.SelfSigned && (validate ? cert.Validate() : true))
                return result;

            int bound = self.get_Count() - 1;
            int index = 0;
            if (index <= bound)
            {
                bound++;

                do
                {
                    ddf item = self.A(index);

                    if (!zs.dB(item) ? true : !zs.dB(item.fL()))
                    {
                    }
                    else if (SBCustomCertStorage.__Global.IsIssuerCertificate(cert, item.fL(), checkKeyIds))
                        if (!cert.SameCertificate(item.fL()) && (validate ? cert.ValidateWithCA(item.fL()) : true))
                        {
                            result = index;
                            break;
                        }

                    index++;
                }
                while (index != bound);
            }

            return result;
        }

        /// <summary>
        /// Returns the index of the first entry for which cert.SameCertificate is true, or -1;
        /// unlike l, it applies no zs.dB test to the entries.
        /// </summary>
        public int J(SBX509.TElX509Certificate cert)
        {
            ddH self = this;

            int result = -1;

            if (!zs.dB(cert)) return result;

            int bound = self.get_Count() - 1;
            int index = 0;
            if (index <= bound)
            {
                bound++;

                do
                {
                    if (cert.SameCertificate(self.A(index).fL()))
                    {
                        result = index;
                        break;
                    }

                    index++;
                }
                while (index != bound);
            }

            return result;
        }

        public ddH()
        {
        }

        public override void vo()
        {
            base.vo();
        }

        /// <summary>
        /// Only another ddH is expected; any other source is handed to Qe.Q() before base.Ya.
        /// </summary>
        public override void Ya(QC source)
        {
            if (!((source) is ddH)) Qe.Q();
            base.Ya(source);
        }

        /// <summary>
        /// Finds a signer's certificate. IssuerType 0 matches the issuer name through CompareRDN
        /// and the serial number through CompareContent. Any other type matches
        /// SubjectKeyIdentifier, but only on certificates whose Extensions.Included has the 2 bit
        /// set. Example: Included 6 gives 6 &amp; 2 = 2, so it is compared; Included 4 gives 0, so
        /// it is passed over.
        /// </summary>
        public int L(SBPKCS7Utils.TElPKCS7Issuer issuer)
        {
            ddH self = this;

            int result = -1;

            int bound = self.get_Count() - 1;
            int index = 0;
            if (index <= bound)
            {
                bound++;

                do
                {
                    SBX509.TElX509Certificate cert = self.A(index).fL();

                    if ((int)issuer.IssuerType == 0)
                    {
                        if (SBRDN.__Global.CompareRDN(issuer.Issuer, cert.IssuerRDN) &&
                            SBBufferUtils.__Global.CompareContent(cert.SerialNumber, issuer.SerialNumber))
                        {
                            result = index;
                            break;
                        }
                    }
                    else if ((2 & cert.Extensions.Included) == 2 &&
                        SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier))
                    {
                        result = index;
                        break;
                    }

                    index++;
                }
                while (index != bound);
            }

            return result;
        }

        /// <summary>
        /// Same result as A(index).
        /// </summary>
        public ddf E(int index)
        {
            ddH self = this;
            return self.A(index);
        }
    }

    /// <summary>
    /// List of ddm entries. vn and vU make the base create ddC lists and ddm items.
    /// </summary>
    [aO("CRLList", "CRL")]
    public class ddC : QC
    {
        public override QC vn()
        {
            return new ddC();
        }

        public override Qm vU()
        {
            return new ddm();
        }

        /// <summary>
        /// Uses as, so an entry that is not a ddm comes back as null rather than raising a cast
        /// exception.
        /// </summary>
        public ddm J(int index)
        {
            ddC self = this;
            return self.Q(index) as ddm;
        }

        /// <summary>
        /// Returns -1 when zs.dB(crl) fails. Otherwise it calls crl.Equals on each entry's Y and
        /// returns the first match, so what counts as equal depends on the CRL type's Equals.
        /// </summary>
        public int b(SBCRL.TElAbstractCRL crl)
        {
            ddC self = this;

            int result = -1;

            if (!zs.dB(crl)) return result;

            int bound = self.get_Count() - 1;
            int index = 0;
            if (index <= bound)
            {
                bound++;

                do
                {
                    if (crl.Equals(self.J(index).Y))
                    {
                        result = index;
                        break;
                    }

                    index++;
                }
                while (index != bound);
            }

            return result;
        }

        public ddC()
        {
        }

        public override void vo()
        {
            base.vo();
        }

        /// <summary>
        /// Only another ddC is expected; any other source is handed to Qe.Q() before base.Ya.
        /// </summary>
        public override void Ya(QC source)
        {
            if (!((source) is ddC)) Qe.Q();
            base.Ya(source);
        }

        /// <summary>
        /// Same result as J(index).
        /// </summary>
        public ddm M(int index)
        {
            ddC self = this;
            return self.J(index);
        }
    }
}
