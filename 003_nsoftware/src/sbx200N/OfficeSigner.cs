/*
 * Wraps one XAdES signer object, xadesSigner, which the constructor creates and wires to this
 * class's event forwarders, so nearly all configuration read or written through the public
 * accessors lives in that object rather than here. Signing preparation goes through pl, which
 * yields no signer unless useXAdES is set. Timestamp and Upgrade share one path: check the input
 * and output choice, call q(), pick the handler at signatureIndex from dqp, bind a fresh vXm
 * verifier to that handler's XAdES processor, apply the change, rewrite the handler's signature if
 * the verifier reports one, and end in a finally block with P(updated). Callbacks from the signer
 * and from each verifier come back through the On* methods, which pass them on to drl when it is
 * set.
 */
namespace sbx200N
{
    /// <summary>
    ///   Signs Office documents and timestamps or upgrades their XAdES signatures.
    /// </summary>
    [fW("OfficeSigner", 4355, "")]
    public class OfficeSigner : vBX
    {
        /// <summary>
        /// Created in the constructor and handed to Di.L in oh; most getters and setters below
        /// forward to it, and pl, Timestamp and Upgrade all configure or read it, so its state is
        /// shared across all of those calls.
        /// </summary>
        protected vNv xadesSigner;
        /// <summary>
        /// Zero-based position in dqp of the signature that Timestamp and Upgrade work on. Nothing
        /// checks it on set; the check happens inside those methods, where a value below zero or at
        /// least SignatureHandlerCount leads to "Failed to load signature data".
        /// </summary>
        protected int signatureIndex;
        /// <summary>
        /// Starts false; while false, pl returns null right after calling xadesSigner.c(), so no
        /// XAdES signer is prepared.
        /// </summary>
        protected bool useXAdES;
        /// <summary>
        /// Only stored and returned by its accessors, starting as an empty string; nothing in this
        /// class passes it to xadesSigner or to the handlers.
        /// </summary>
        protected string extraData;

        /// <summary>
        /// Keeps the events object in drl only when it is a vBN; any other object leaves drl as it
        /// was, so the forwarders below stay silent if drl is still null.
        /// </summary>
        protected override void ol(object eventsObject)
        {
            if (eventsObject is vBN)
            {
                drl = (vBN)eventsObject;
            }
        }

        /// <summary>
        /// Prepares the XAdES signer used for signing. xadesSigner.c() runs first in every case;
        /// only when useXAdES is set does it go on to P(drq, drr), O() on the ll view, and
        /// Mv(false), whose result is what the caller receives.
        /// </summary>
        protected override SBXMLAdESIntf.TElXAdESSigner pl()
        {
            OfficeSigner self = this;
            xadesSigner.c();
            SBXMLAdESIntf.TElXAdESSigner signer;
            if (!useXAdES)
            {
                signer = null;
                return signer;
            }
            xadesSigner.P(drq, drr);
            ((ll)xadesSigner).O();
            signer = xadesSigner.Mv(false);
            // Only Mo(p) is guarded: if it throws, the signer obtained just before is passed to
            // Di.L and the same exception is rethrown, so the caller gets no signer back.
            try
            {
                xadesSigner.Mo(p);
            }
            catch(System.Exception)
            {
                /* clean up */
                object disposed = signer;
                Di.L(ref disposed);
                signer = (SBXMLAdESIntf.TElXAdESSigner)disposed;
                throw;
            }
            // Reached only when Mo(p) succeeded; the signer is passed along with 0 and a fixed key
            // string before it is returned.
            self.O(0, "OfficeSigner.AfterPrepareSigner.XAdESSigner", signer);
            return signer;
        }

        /// <summary>
        /// Does nothing besides calling xadesSigner.oz().
        /// </summary>
        protected override void ps()
        {
            xadesSigner.oz();
        }

        /// <summary>
        /// Registered on xadesSigner by the constructor. The arrays are passed on as the same
        /// objects, so any element a drl handler assigns is visible to the code that raised the
        /// callback; with drl null the callback is ignored.
        /// </summary>
        protected void OnStoreCertificate(byte[] data, string[] uri)
        {
            if (drl != null)
            {
                ((object)drl as vBN).FireStoreCertificate(data, uri);
            }
        }

        /// <summary>
        /// Same pattern as OnStoreCertificate, for CRL data.
        /// </summary>
        protected void OnStoreCRL(byte[] data, string[] uri)
        {
            if (drl != null)
            {
                ((object)drl as vBN).FireStoreCRL(data, uri);
            }
        }

        /// <summary>
        /// Same pattern as OnStoreCertificate, for OCSP responses.
        /// </summary>
        protected void OnStoreOCSPResponse(byte[] data, string[] uri)
        {
            if (drl != null)
            {
                ((object)drl as vBN).FireStoreOCSPResponse(data, uri);
            }
        }

        /// <summary>
        /// Registered both on xadesSigner and on each verifier built in Timestamp and Upgrade. The
        /// handler's answer travels back through the accept array, not through a return value.
        /// </summary>
        protected void OnTLSCertValidate(string serverHost, string serverIP, bool[] accept)
        {
            if (drl != null)
            {
                ((object)drl as vBN).FireTLSCertValidate(serverHost, serverIP, accept);
            }
        }

        /// <summary>
        /// Registered on xadesSigner and on each verifier. The notification is raised first, so
        /// whatever TimestampResponse value xadesSigner holds after drl's handlers return is what
        /// gets copied into a vXm sender; senders of other types get only the notification, and
        /// nothing happens at all when drl is null.
        /// </summary>
        protected void OnTimestampRequest(DU sender, string request)
        {
            if (drl != null)
            {
                drl.FireNotification("TimestampRequest", request);
                if ((object)sender is vXm)
                {
                    ((object)sender as vXm).to("TimestampResponse", xadesSigner.tX("TimestampResponse"));
                }
            }
        }

        public int GetSignatureIndex()
        {
            return signatureIndex;
        }

        /// <summary>
        /// Takes any int without checking; a bad value surfaces only when Timestamp or Upgrade
        /// runs.
        /// </summary>
        public void SetSignatureIndex(int value)
        {
            signatureIndex = value;
        }

        public bool GetUseXAdES()
        {
            return useXAdES;
        }

        public void SetUseXAdES(bool value)
        {
            // Read by pl the next time it runs; nothing already prepared is touched by this
            // setter.
            useXAdES = value;
        }

        /// <summary>The XAdES version to use.</summary>
        public int GetXAdESVersion()
        {
            return xadesSigner.Ke();
        }

        public void SetXAdESVersion([DX("XAdESVersionEnum")] int value)
        {
            xadesSigner.MJ(value);
        }

        /// <summary>The XAdES form to use.</summary>
        public int GetXAdESForm()
        {
            return xadesSigner.KM();
        }

        public void SetXAdESForm([DX("XAdESFormEnum")] int value)
        {
            xadesSigner.MN(value);
        }

        /// <summary>
        /// From here on, each Get/Set pair forwards straight to one method of xadesSigner and keeps
        /// no copy in this class, so a value read back is whatever xadesSigner currently holds.
        /// </summary>
        public string GetSigningProfile()
        {
            return xadesSigner.KO();
        }

        public void SetSigningProfile(string value)
        {
            xadesSigner.MH(value);
        }

        public string GetTimestampServer()
        {
            return xadesSigner.Ka();
        }

        public void SetTimestampServer(string value)
        {
            xadesSigner.MQ(value);
        }

        public bool GetOfflineMode()
        {
            return xadesSigner.cA();
        }

        public void SetOfflineMode(bool value)
        {
            xadesSigner.dd(value);
        }

        public bool GetIgnoreChainValidationErrors()
        {
            return xadesSigner.cl();
        }

        public void SetIgnoreChainValidationErrors(bool value)
        {
            xadesSigner.dt(value);
        }

        public int GetRevocationCheck()
        {
            return xadesSigner.cq();
        }

        public void SetRevocationCheck([DX("RevocationCheckOption")] int value)
        {
            xadesSigner.dh(value);
        }

        /// <summary>
        /// Reads through the ll view of xadesSigner, the same cast pl uses, while the setter calls
        /// O(value) on xadesSigner directly.
        /// </summary>
        public lX GetSigningCertificates()
        {
            return ((ll)xadesSigner).S();
        }

        public void SetSigningCertificates(lX value)
        {
            xadesSigner.O(value);
        }

        public lX GetSigningChain()
        {
            return xadesSigner.cc();
        }

        public void SetSigningChain(lX value)
        {
            xadesSigner.j(value);
        }

        public lX GetKnownCertificates()
        {
            return xadesSigner.ct();
        }

        public void SetKnownCertificates(lX value)
        {
            xadesSigner.x(value);
        }

        public lN GetKnownCRLs()
        {
            return xadesSigner.cO();
        }

        public void SetKnownCRLs(lN value)
        {
            xadesSigner.I(value);
        }

        public lU GetKnownOCSPs()
        {
            return xadesSigner.cJ();
        }

        public void SetKnownOCSPs(lU value)
        {
            xadesSigner.Z(value);
        }

        /// <summary>
        /// Result-only values with no setters here; each reads its current value from xadesSigner.
        /// </summary>
        public int GetChainValidationResult()
        {
            return xadesSigner.cf();
        }

        public int GetChainValidationDetails()
        {
            return xadesSigner.cy();
        }

        public string GetValidationLog()
        {
            return xadesSigner.cb();
        }

        public string GetPolicyIdentifier()
        {
            return xadesSigner.KS();
        }

        public void SetPolicyIdentifier(string value)
        {
            xadesSigner.MI(value);
        }

        public string GetPolicyHashAlgorithm()
        {
            return xadesSigner.Ku();
        }

        public void SetPolicyHashAlgorithm(string value)
        {
            xadesSigner.MZ(value);
        }

        public byte[] GetPolicyHash()
        {
            return xadesSigner.Kh();
        }

        public void SetPolicyHash(byte[] value)
        {
            xadesSigner.yM(value);
        }

        public string GetPolicyDescription()
        {
            return xadesSigner.Kz();
        }

        public void SetPolicyDescription(string value)
        {
            xadesSigner.yy(value);
        }

        public string GetPolicyUri()
        {
            return xadesSigner.tV();
        }

        public void SetPolicyUri(string value)
        {
            xadesSigner.yk(value);
        }

        public string GetClaimedRoleText()
        {
            return xadesSigner.tK();
        }

        public void SetClaimedRoleText(string value)
        {
            xadesSigner.yE(value);
        }

        public string GetCommitmentType()
        {
            return xadesSigner.tr();
        }

        public void SetCommitmentType(string value)
        {
            xadesSigner.yv(value);
        }

        public string GetProductionPlaceCity()
        {
            return xadesSigner.tO();
        }

        public void SetProductionPlaceCity(string value)
        {
            xadesSigner.yl(value);
        }

        public string GetProductionPlaceRegion()
        {
            return xadesSigner.tj();
        }

        public void SetProductionPlaceRegion(string value)
        {
            xadesSigner.yW(value);
        }

        public string GetProductionPlaceCountry()
        {
            return xadesSigner.ty();
        }

        public void SetProductionPlaceCountry(string value)
        {
            xadesSigner.yU(value);
        }

        public string GetProductionPlacePostalCode()
        {
            return xadesSigner.rd();
        }

        public void SetProductionPlacePostalCode(string value)
        {
            xadesSigner.yf(value);
        }

        public string GetProductionPlaceStreet()
        {
            return xadesSigner.rM();
        }

        public void SetProductionPlaceStreet(string value)
        {
            xadesSigner.yx(value);
        }

        public string GetSignatureComment()
        {
            return xadesSigner.rO();
        }

        public void SetSignatureComment(string value)
        {
            xadesSigner.yB(value);
        }

        public string GetSignatureDescription()
        {
            return xadesSigner.ra();
        }

        public void SetSignatureDescription(string value)
        {
            xadesSigner.yC(value);
        }

        public int GetCanonicalizationMethod()
        {
            return xadesSigner.cW();
        }

        public void SetCanonicalizationMethod(int value)
        {
            xadesSigner.dr(value);
        }

        public bool GetIncludeKeyValue()
        {
            return xadesSigner.Ki();
        }

        public void SetIncludeKeyValue(bool value)
        {
            xadesSigner.Mf(value);
        }

        public bool GetIncludeSigningTime()
        {
            return xadesSigner.cH();
        }

        public void SetIncludeSigningTime(bool value)
        {
            xadesSigner.dm(value);
        }

        /// <summary>
        /// These three expose objects held by xadesSigner and have no setters here.
        /// </summary>
        public Wm GetExternalCrypto()
        {
            return xadesSigner.cv();
        }

        public WE GetTLSSettings()
        {
            return xadesSigner.cR();
        }

        public Wf GetProxySettings()
        {
            return xadesSigner.cp();
        }

        public lX GetTrustedCertificates()
        {
            return xadesSigner.N();
        }

        public void SetTrustedCertificates(lX value)
        {
            xadesSigner.g(value);
        }

        /// <summary>
        /// Read-only, unlike the trusted certificates just above it.
        /// </summary>
        public lX GetValidatedCertificates()
        {
            return xadesSigner.x();
        }

        public string GetExtraData()
        {
            return extraData;
        }

        public void SetExtraData(string value)
        {
            extraData = value;
        }
        /// <summary>
        /// Settings lookup by key: when xadesSigner.tQ(key) accepts the key, the value comes from
        /// xadesSigner.tX, otherwise from the base class. OnTimestampRequest reads
        /// "TimestampResponse" from xadesSigner with tX directly, without this routing.
        /// </summary>
        protected override string td(string key)
        {
            if (xadesSigner.tQ(key))
            {
                return xadesSigner.tX(key);
            }
            else
            {
                return base.td(key);
            }
        }

        /// <summary>
        /// Mirror of td for writes: keys accepted by xadesSigner.tQ are stored in xadesSigner with
        /// to, all others go to the base class, so a single key never lands in both places.
        /// </summary>
        protected override void s(string key, string value)
        {
            if (xadesSigner.tQ(key))
            {
                xadesSigner.to(key, value);
            }
            else
            {
                base.s(key, value);
            }
        }

        /// <summary>
        /// The base constructor runs before this body, so xadesSigner is still null while it runs.
        /// The five callbacks are registered right after creation, then the defaults follow: index
        /// 0, XAdES off, empty extra data.
        /// </summary>
        public OfficeSigner(object owner, object events) : base(owner, events)
        {
            xadesSigner = new vNv();
            xadesSigner.yD(new vXD(this.OnStoreCertificate));
            xadesSigner.yI(new vXA(OnStoreCRL));
            xadesSigner.yZ(new vXZ(OnStoreOCSPResponse));
            xadesSigner.H(new lP(OnTLSCertValidate));
            xadesSigner.ka(new vNc(OnTimestampRequest));
            signatureIndex = 0;
            useXAdES = false;
            extraData = "";
        }

        /// <summary>
        /// Passes xadesSigner to Di.L by reference and keeps what comes back before handing on to
        /// base.oh(), so this class's part is handled before the base class's.
        /// </summary>
        public override void oh()
        {
            object disposed = xadesSigner;
            Di.L(ref disposed);
            xadesSigner = (vNv)disposed;
            base.oh();
        }

        /// <summary>Adds a timestamp to a signature of an office document.</summary>
        [fZ("Timestamp")]
        public void Timestamp(int level)
        {
            OfficeSigner self = this;
            bool noInput;
            // noInput ends up true only when Di.N(dqr) returns true, dqt is null and dqs is null
            // or empty; for example dqs = new byte[0] with no stream counts as no input, while a
            // non-empty dqs does not. These input checks all run before q().
            if (!Di.N(dqr) ? false : dqt == null)
            {
                byte[] inputBytes = dqs;
                int inputLength;
                if (inputBytes != null)
                {
                    inputLength = ((System.Array)inputBytes).Length;
                }
                else
                {
                    inputLength = 0;
                }

                noInput = inputLength == 0;
            }
            else
            {
                noInput = false;
            }

            if (noInput)
            {
                Di.w(1048578, "Neither input filename nor an input stream have been provided");
            }

            // Raised when Di.N(dqr) returns false while dqt is non-null; it shares error code
            // 1048578 with the other selection checks.
            if (Di.N(dqr) ? false : !(dqt == null))
            {
                Di.w(1048578, "Either input filename or input stream should be specified, but not both");
            }

            // The file check is made only when Di.N(dqr) returns false, and uses its own code,
            // 24117249.
            if (Di.N(dqr) ? false : !System.IO.File.Exists(dqr))
            {
                Di.w(24117249, "The input file does not exist");
            }

            // Only the output pair is checked for conflict; there is no check here that any output
            // was chosen.
            if (Di.N(drn) ? false : !(dro == null))
            {
                Di.w(1048578, "Either output filename or output stream should be specified, but not both");
            }

            // Set true only after UpdateSignature; the outer finally hands it to P, so P gets
            // false when LY() is false or any step throws.
            bool updated = false;
            self.q();
            try
            {
                // True for a negative index or one at or past the count: with 3 handlers, -1 and 3
                // fail while 0, 1 and 2 pass. dqp is read only after q() has run.
                if (signatureIndex >= 0 ? signatureIndex >= dqp.SignatureHandlerCount : true)
                {
                    Di.T("Failed to load signature data");
                }

                // A fresh verifier per call, given the same TLS and timestamp callbacks as
                // xadesSigner so its events reach drl, and handed to xadesSigner through Mk before
                // any handler is bound to it.
                vXm verifier = new vXm();
                try
                {
                    verifier.H(new lP(OnTLSCertValidate));
                    verifier.XO(new vNc(OnTimestampRequest));
                    xadesSigner.Mk(verifier);
                    SBOffice.TElOfficeCustomSignatureHandler handler = dqp[signatureIndex];
                    SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
                    SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryHandler;
                    SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
                    // Each of the three handler types exposes its own XAdESProcessor, which is
                    // cast to TElXAdESVerifier and bound to the verifier; a handler of any other
                    // type leads to "Unsupported signature type". The same three-way test is
                    // repeated further down when the signature is rewritten.
                    if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
                    {
                        openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                        verifier.b((SBXMLAdESIntf.TElXAdESVerifier)(object)openXmlHandler.XAdESProcessor);
                    }
                    else if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                    {
                        binaryHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                        verifier.b((SBXMLAdESIntf.TElXAdESVerifier)(object)binaryHandler.XAdESProcessor);
                    }
                    else if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                    {
                        openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                        verifier.b((SBXMLAdESIntf.TElXAdESVerifier)(object)openOfficeHandler.XAdESProcessor);
                    }
                    else
                    {
                        Di.T("Unsupported signature type");
                    }

                    // Checked after binding; a non-XAdES signature gets code 1048579, distinct
                    // from the code used by the input checks.
                    if (!verifier.Lk())
                    {
                        Di.w(1048579, "The signature is not a XAdES signature");
                    }

                    // level is passed on unchanged together with the timestamp server URL taken
                    // from xadesSigner's settings; ME(verifier) then runs whether or not anything
                    // changed.
                    verifier.A(level, self.GetTimestampServerUrl());
                    xadesSigner.ME(verifier);
                    // Only when LY() reports true is the handler's signature rewritten and updated
                    // set; the type test mirrors the binding above and has no fallback branch.
                    if (verifier.LY())
                    {
                        if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
                        {
                            openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                            openXmlHandler.UpdateSignature();
                        }
                        else if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                        {
                            binaryHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                            binaryHandler.UpdateSignature();
                        }
                        else if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                        {
                            openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                            openOfficeHandler.UpdateSignature();
                        }

                        updated = true;
                    }
                }
                finally
                {
                    /* clean up */
                    object disposed = verifier;
                    // The verifier goes to Di.L in this inner finally, before the outer finally
                    // calls P(updated).
                    Di.L(ref disposed);
                    verifier = (vXm)disposed;
                }
            }
            finally
            {
                self.P(updated);
            }
        }

        /// <summary>Upgrades a signature of an office document to a higher form.</summary>
        [fZ("Upgrade")]
        public void Upgrade(int level)
        {
            // Same steps as Timestamp except for the call made on the verifier; a change to the
            // shared checks or the handler dispatch needs to be made in both methods.
            OfficeSigner self = this;
            bool noInput;
            if (!Di.N(dqr) ? false : dqt == null)
            {
                byte[] inputBytes = dqs;
                int inputLength;
                if (inputBytes != null)
                {
                    inputLength = ((System.Array)inputBytes).Length;
                }
                else
                {
                    inputLength = 0;
                }

                noInput = inputLength == 0;
            }
            else
            {
                noInput = false;
            }

            if (noInput)
            {
                Di.w(1048578, "Neither input filename nor an input stream have been provided");
            }

            if (Di.N(dqr) ? false : !(dqt == null))
            {
                Di.w(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (Di.N(dqr) ? false : !System.IO.File.Exists(dqr))
            {
                Di.w(24117249, "The input file does not exist");
            }

            if (Di.N(drn) ? false : !(dro == null))
            {
                Di.w(1048578, "Either output filename or output stream should be specified, but not both");
            }

            bool updated = false;
            self.q();
            try
            {
                if (signatureIndex >= 0 ? signatureIndex >= dqp.SignatureHandlerCount : true)
                {
                    Di.T("Failed to load signature data");
                }

                vXm verifier = new vXm();
                try
                {
                    verifier.H(new lP(OnTLSCertValidate));
                    verifier.XO(new vNc(OnTimestampRequest));
                    xadesSigner.Mk(verifier);
                    SBOffice.TElOfficeCustomSignatureHandler handler = dqp[signatureIndex];
                    SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler openXmlHandler;
                    SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryHandler;
                    SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler;
                    if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
                    {
                        openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                        verifier.b((SBXMLAdESIntf.TElXAdESVerifier)(object)openXmlHandler.XAdESProcessor);
                    }
                    else if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                    {
                        binaryHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                        verifier.b((SBXMLAdESIntf.TElXAdESVerifier)(object)binaryHandler.XAdESProcessor);
                    }
                    else if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                    {
                        openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                        verifier.b((SBXMLAdESIntf.TElXAdESVerifier)(object)openOfficeHandler.XAdESProcessor);
                    }
                    else
                    {
                        Di.T("Unsupported signature type");
                    }

                    if (!verifier.Lk())
                    {
                        Di.w(1048579, "The signature is not a XAdES signature");
                    }

                    // The one step that differs from Timestamp: H gets level, the timestamp server
                    // URL and xadesSigner.rQ(), where Timestamp calls A with only level and the
                    // URL.
                    verifier.H(level, self.GetTimestampServerUrl(), xadesSigner.rQ());
                    xadesSigner.ME(verifier);
                    if (verifier.LY())
                    {
                        if ((object)handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
                        {
                            openXmlHandler = (object)handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
                            openXmlHandler.UpdateSignature();
                        }
                        else if ((object)handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
                        {
                            binaryHandler = (object)handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
                            binaryHandler.UpdateSignature();
                        }
                        else if ((object)handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
                        {
                            openOfficeHandler = (object)handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
                            openOfficeHandler.UpdateSignature();
                        }

                        updated = true;
                    }
                }
                finally
                {
                    /* clean up */
                    object disposed = verifier;
                    Di.L(ref disposed);
                    verifier = (vXm)disposed;
                }
            }
            finally
            {
                self.P(updated);
            }
        }

        /// <summary>
        /// These [Dv] protected properties each wrap the matching public Get/Set pair, so reads and
        /// writes still end up in xadesSigner.
        /// </summary>
        [Dv]
        protected string PolicyIdentifier
        {
            get
            {
                OfficeSigner self = this;
                return self.GetPolicyIdentifier();
            }

            set
            {
                OfficeSigner self = this;
                self.SetPolicyIdentifier(value);
            }
        }

        [Dv]
        protected string PolicyHashAlgorithm
        {
            get
            {
                OfficeSigner self = this;
                return self.GetPolicyHashAlgorithm();
            }

            set
            {
                OfficeSigner self = this;
                self.SetPolicyHashAlgorithm(value);
            }
        }

        [Dv]
        protected byte[] PolicyHash
        {
            get
            {
                OfficeSigner self = this;
                return self.GetPolicyHash();
            }

            set
            {
                OfficeSigner self = this;
                self.SetPolicyHash(value);
            }
        }

        [Dv]
        protected string PolicyDescription
        {
            get
            {
                OfficeSigner self = this;
                return self.GetPolicyDescription();
            }

            set
            {
                OfficeSigner self = this;
                self.SetPolicyDescription(value);
            }
        }

        [Dv]
        protected string PolicyUri
        {
            get
            {
                OfficeSigner self = this;
                return self.GetPolicyUri();
            }

            set
            {
                OfficeSigner self = this;
                self.SetPolicyUri(value);
            }
        }

        [Dv]
        protected string ClaimedRoleText
        {
            get
            {
                OfficeSigner self = this;
                return self.GetClaimedRoleText();
            }

            set
            {
                OfficeSigner self = this;
                self.SetClaimedRoleText(value);
            }
        }

        [Dv]
        protected string CommitmentType
        {
            get
            {
                OfficeSigner self = this;
                return self.GetCommitmentType();
            }

            set
            {
                OfficeSigner self = this;
                self.SetCommitmentType(value);
            }
        }

        [Dv]
        protected string ProductionPlaceCity
        {
            get
            {
                OfficeSigner self = this;
                return self.GetProductionPlaceCity();
            }

            set
            {
                OfficeSigner self = this;
                self.SetProductionPlaceCity(value);
            }
        }

        [Dv]
        protected string ProductionPlaceRegion
        {
            get
            {
                OfficeSigner self = this;
                return self.GetProductionPlaceRegion();
            }

            set
            {
                OfficeSigner self = this;
                self.SetProductionPlaceRegion(value);
            }
        }

        [Dv]
        protected string ProductionPlaceCountry
        {
            get
            {
                OfficeSigner self = this;
                return self.GetProductionPlaceCountry();
            }

            set
            {
                OfficeSigner self = this;
                self.SetProductionPlaceCountry(value);
            }
        }

        [Dv]
        protected string ProductionPlacePostalCode
        {
            get
            {
                OfficeSigner self = this;
                return self.GetProductionPlacePostalCode();
            }

            set
            {
                OfficeSigner self = this;
                self.SetProductionPlacePostalCode(value);
            }
        }

        [Dv]
        protected string ProductionPlaceStreet
        {
            get
            {
                OfficeSigner self = this;
                return self.GetProductionPlaceStreet();
            }

            set
            {
                OfficeSigner self = this;
                self.SetProductionPlaceStreet(value);
            }
        }

        [Dv]
        protected string SignatureComment
        {
            get
            {
                OfficeSigner self = this;
                return self.GetSignatureComment();
            }

            set
            {
                OfficeSigner self = this;
                self.SetSignatureComment(value);
            }
        }

        [Dv]
        protected string SignatureDescription
        {
            get
            {
                OfficeSigner self = this;
                return self.GetSignatureDescription();
            }

            set
            {
                OfficeSigner self = this;
                self.SetSignatureDescription(value);
            }
        }

        [Dv]
        protected bool IncludeKeyValue
        {
            get
            {
                OfficeSigner self = this;
                return self.GetIncludeKeyValue();
            }

            set
            {
                OfficeSigner self = this;
                self.SetIncludeKeyValue(value);
            }
        }

        [Dv]
        protected int CanonicalizationMethod
        {
            get
            {
                OfficeSigner self = this;
                return self.GetCanonicalizationMethod();
            }

            set
            {
                OfficeSigner self = this;
                self.SetCanonicalizationMethod(value);
            }
        }

        [Dv]
        protected bool IncludeSigningTime
        {
            get
            {
                OfficeSigner self = this;
                return self.GetIncludeSigningTime();
            }

            set
            {
                OfficeSigner self = this;
                self.SetIncludeSigningTime(value);
            }
        }

        /// <summary>The XAdES version to use.</summary>
        [DX("XAdESVersionEnum")]
        public int XAdESVersion
        {
            // Public, like XAdESForm, RevocationCheck and ChainValidationResult below, and tagged
            // with the same DX label as the parameter of its setter.
            get
            {
                OfficeSigner self = this;
                return self.GetXAdESVersion();
            }

            set
            {
                OfficeSigner self = this;
                self.SetXAdESVersion(value);
            }
        }

        /// <summary>The XAdES form to use.</summary>
        [DX("XAdESFormEnum")]
        public int XAdESForm
        {
            get
            {
                OfficeSigner self = this;
                return self.GetXAdESForm();
            }

            set
            {
                OfficeSigner self = this;
                self.SetXAdESForm(value);
            }
        }

        /// <summary>
        /// Alias for GetTimestampServer; Timestamp and Upgrade read the URL through it.
        /// </summary>
        public string GetTimestampServerUrl()
        {
            OfficeSigner self = this;
            return self.GetTimestampServer();
        }

        [DX("RevocationCheckOption")]
        public int RevocationCheck
        {
            get
            {
                OfficeSigner self = this;
                return self.GetRevocationCheck();
            }

            set
            {
                OfficeSigner self = this;
                self.SetRevocationCheck(value);
            }
        }

        /// <summary>
        /// Read-only: only a getter exists, reporting xadesSigner's chain validation result.
        /// </summary>
        [DX("ChainValidity")]
        public int ChainValidationResult
        {
            get
            {
                OfficeSigner self = this;
                return self.GetChainValidationResult();
            }
        }
        /// <summary>
        /// Returns one shared TypeInfo, built once by its static constructor, rather than a new
        /// object per call.
        /// </summary>
        public override Dr.Az oB()
        {
            return OfficeSigner.TypeInfo.Instance;
        }

        /// <summary>
        /// Type descriptor for OfficeSigner: oR reports the type and C builds a new OfficeSigner
        /// from owner and events, which runs the constructor above and so gives each instance its
        /// own xadesSigner.
        /// </summary>
        public class TypeInfo : vBX.Uf
        {
            /// <summary>
            /// Set once by the static constructor and shared by every call to oB.
            /// </summary>
            internal static readonly OfficeSigner.TypeInfo Instance;

            public TypeInfo()
            {
            }

            public override System.Type oR()
            {
                return typeof(OfficeSigner);
            }

            static TypeInfo()
            {
                Instance = new OfficeSigner.TypeInfo();
            }

            public override object C(object owner, object events)
            {
                return new OfficeSigner(owner, events);
            }
        }
    }
}
