/*
 * Wraps an XAdES verifier so its signature checks, lookups, timestamp callbacks and upgrades are
 * exposed as flat string, bool and int properties and simple events. A verifier is created by
 * CreateVerificator or adopted by BindToVerificator. SetupBulkProcessorFromConfig then clears
 * stored results, copies settings onto it and subscribes the ip_ handlers, which turn its
 * callbacks into this class's events and search the known certificate, CRL and OCSP storages. Most
 * getters read the bound verifier and otherwise fall back to mf_ fields saved by
 * SaveXAdESParameters and SaveSignatureValidationResult. Upgrade methods change the bound
 * signature and set SignatureModified on success.
 */
namespace sbx200N {
    using System;
    using System.IO;

    public class TElXAdES_Blackbox_Verifier : TSBBlackboxVerifierBase {
        protected XAdESTimestampValidationStartEvent FOnTimestampValidationStart;
        protected XAdESTimestampValidationResultEvent FOnTimestampValidationResult;
        protected XAdESCertificateValidatedEvent FOnCertificateValidated;
        protected XAdESStoreCertificateEvent FOnStoreCertificate;
        protected XAdESStoreCRLEvent FOnStoreCRL;
        protected XAdESStoreOCSPResponseEvent FOnStoreOCSPResponse;
        protected XAdESRetrieveCertificateEvent FOnRetrieveCertificate;
        protected XAdESRetrieveCRLEvent FOnRetrieveCRL;
        protected XAdESRetrieveOCSPResponseEvent FOnRetrieveOCSPResponse;
        protected TimestampRequestEvent FOnTimestampRequest;
        /// <summary>
        /// The verifier that all XAdES reads and writes go through; null means unbound, and getters
        /// then fall back to the saved mf_ fields. Methods that dereference it without a null check
        /// need it bound first: SetupBulkProcessorFromConfig, AddTimestamp, the Add* data methods
        /// and UpgradeSignature.
        /// </summary>
        protected SBXMLAdESIntf.TElXAdESVerifier _BulkProcessor;
        /// <summary>
        /// True only when CreateVerificator built the verifier with IsInternal set. DestroyAll,
        /// CreateVerificator, BindToVerificator and UnbindVerificator free the verifier only in
        /// that case, so one passed to BindToVerificator is dropped but never freed here.
        /// </summary>
        protected bool _OwnBulkProcessor;
        /// <summary>
        /// Set after a timestamp or validation data has been added without error; in this class
        /// only the public setter clears it.
        /// </summary>
        protected bool _SignatureModified;
        /// <summary>
        /// Filled by SaveSignatureValidationResult from the verifier's embedded certificates and
        /// emptied by ResetLogs; FCRLs and FOCSPs below follow the same pattern.
        /// </summary>
        protected CertificateList FCertStorage;
        protected CRLList FCRLs;
        protected OCSPResponseList FOCSPs;
        /// <summary>
        /// Copy of the signer certificate of the last timestamp handled by
        /// ip_TimestampValidationStart or LoadTimestampInfo, or null when no signer was found. It
        /// is freed and replaced on each new timestamp, so callers must not keep the holder across
        /// calls.
        /// </summary>
        protected CertificateHolder mf_CounterTimestampSigner;
        /// <summary>
        /// The single TimestampInfo instance this class owns and reuses for every timestamp; it is
        /// cleared, never replaced, until DestroyAll.
        /// </summary>
        protected TimestampInfo pvt_ResidentCounterTimestampValidationResult;
        /// <summary>
        /// Public view of the result: either null, meaning no timestamp is loaded, or the same
        /// object as pvt_ResidentCounterTimestampValidationResult. This lets
        /// TimestampValidationResult report nothing without freeing the owned instance.
        /// </summary>
        protected TimestampInfo mf_ResidentCounterTimestampValidationResult;
        /// <summary>
        /// Moment used for certificate validation. It starts as the construction time and is copied
        /// to the verifier by SetupBulkProcessorFromConfig, where an empty value becomes
        /// DateTime.MinValue.
        /// </summary>
        protected System.DateTime FValidationMoment;
        /// <summary>
        /// mf_XAdESEnabled through mf_LastArchivalTime hold values stored by SaveXAdESParameters or
        /// the public setters; getters return them only while no verifier is bound.
        /// </summary>
        protected bool mf_XAdESEnabled;
        protected short mf_XAdESVersion;
        protected short mf_XAdESForm;
        /// <summary>
        /// Set when XAdESVersion is assigned 4 while unbound. AddTimestamp, UpgradeSignature and
        /// the three Add* data methods then call UpgradeToXAdESv141 before changing the signature.
        /// </summary>
        protected bool mf_ConvertOldArchiveTimestamps;
        protected bool mf_LongTermVerified;
        protected string mf_CertifiedSigningTime;
        protected string mf_SigningTime;
        protected string mf_LastArchivalTime;
        protected string mf_ProductionPlace;
        protected string mf_SigPolicyID;
        protected string mf_SigPolicyDescription;
        protected byte[] mf_SigPolicyHash;
        protected string mf_SigPolicyHashAlgorithm;
        protected string mf_SigPolicyURI;
        protected string mf_SigPolicyExplicitText;
        protected int[] mf_SigPolicyNoticeNumbers;
        protected string mf_SigPolicyNoticeOrganization;
        protected string mf_ClaimedRoleText;
        protected string mf_ClaimedRolesList;
        protected SBXMLAdES.TElXMLDataObjectFormatList mf_DataObjectFormats;
        protected SBXMLAdES.TElXMLCommitmentTypeIndicationList mf_CommitmentTypeIndication;
        /// <summary>
        /// Bit sets passed to the verifier's validation-data methods. The string properties convert
        /// them through XAdESUtils, and each setter hands the current bits to the parser as its
        /// fallback.
        /// </summary>
        protected short mf_ValidationDataRefsDetails;
        protected short mf_ValidationDataValuesDetails;
        protected short mf_TimestampValidationDataDetails;
        /// <summary>
        /// Integer code that AddTimestamp turns into a URI through
        /// XAdESUtils.CanonicalizationMethodToURI on each call.
        /// </summary>
        protected int mf_TimestampCanonicalizationMethod;
        protected bool mf_IncludeKnownRevocationInfoToSignature;
        protected string mf_TspHashAlgorithm;
        protected string mf_TspReqPolicy;
        /// <summary>
        /// Reply to the latest virtual timestamp request. ip_TimestampNeeded clears it, and the
        /// OnTimestampRequest handler sets it through SetPropertyByName("TimestampResponse") before
        /// returning.
        /// </summary>
        protected string mf_TimestampResponse;
        /// <summary>
        /// Non-null only while Verify runs. While it is set, the before- and
        /// after-certificate-validate handlers return at once, because Verify has configured this
        /// validator itself.
        /// </summary>
        protected SBCertValidator.TElX509CertificateValidator FValidator;
        /// <summary>
        /// Holds the TSL settings and the status set by CheckQualifiedStatus; exposed as
        /// TSLSettings and reset by SetupBulkProcessorFromConfig.
        /// </summary>
        protected TSLChecker mf_TSLChecker;

        /// <summary>
        /// Reads the live flag when a verifier is bound, otherwise the saved one; the getters below
        /// apply the same bound-or-saved rule.
        /// </summary>
        protected bool GetXAdESEnabled() {
            if (_BulkProcessor != null)
                return _BulkProcessor.IsEnabled;
            else
                return mf_XAdESEnabled;
        }

        /// <summary>
        /// Returns 0 when XAdES is disabled on whichever source is active, otherwise the version
        /// converted to int by XAdESUtils.
        /// </summary>
        protected int GetXAdESVersion() {
            if (_BulkProcessor != null) {
                if (_BulkProcessor.IsEnabled)
                    return XAdESUtils.XAdESVersionToInt(_BulkProcessor.XAdESVersion);
                else
                    return 0;
            } else
                if (mf_XAdESEnabled)
                    return XAdESUtils.XAdESVersionToInt(mf_XAdESVersion);
                else
                    return 0;
        }

        /// <summary>
        /// Assigning the current value does nothing. Without a verifier, the property only toggles
        /// mf_ConvertOldArchiveTimestamps: 4 sets it, and any other value clears it if set or
        /// raises a read-only error if not. With a verifier bound, only 4 is accepted and the
        /// verifier is upgraded at once.
        /// </summary>
        protected void SetXAdESVersion(int NewXAdESVersion) {
            if (NewXAdESVersion == this.XAdESVersion) return;

            if (_BulkProcessor == null) {
                // Example with XAdES disabled, so the getter returns 0: setting 4 sets the flag;
                // setting 3 then clears it; setting 3 again raises the read-only error; setting 0
                // is a no-op.
                if (NewXAdESVersion == 4) {
                    mf_ConvertOldArchiveTimestamps = true;
                    return;
                }
                if (mf_ConvertOldArchiveTimestamps) {
                    mf_ConvertOldArchiveTimestamps = false;
                    return;
                }
                // Without a verifier, a value other than 4 reaches this error only when no
                // conversion was pending.
                Utils.RaiseError(1048580, "The property is read-only");
            }
            // Reached only with a verifier bound.
            if (NewXAdESVersion != 4)
                Utils.RaiseError(1048580, "Invalid XAdES version");

            // The upgrade runs on the bound verifier right away. Any failure is re-raised with the
            // same code and message as a bad version.
            try
            {
                _BulkProcessor.UpgradeToXAdESv141();
            }
            catch (Exception Subscript) {
                ExceptionUtils.Reraise(Subscript, 1048580, "Invalid XAdES version");
            }
        }

        /// <summary>
        /// Same bound-or-saved rule as GetXAdESVersion, returning 0 when XAdES is disabled.
        /// </summary>
        protected int GetXAdESForm() {
            if (_BulkProcessor != null) {
                if (_BulkProcessor.IsEnabled)
                    return XAdESUtils.XAdESFormToInt(_BulkProcessor.XAdESForm);
                else
                    return 0;
            } else
                if (mf_XAdESEnabled)
                    return XAdESUtils.XAdESFormToInt(mf_XAdESForm);
                else
                    return 0;
        }

        /// <summary>
        /// With a verifier, true when any of the six timestamp counts is above zero; for example,
        /// one archive timestamp and no others gives true. Without a verifier, the saved flag is
        /// returned, and the result is false whenever the saved state has XAdES disabled.
        /// </summary>
        protected bool GetLongTermVerified() {
            if (_BulkProcessor != null) {
                if (_BulkProcessor.IsEnabled)
                    return (_BulkProcessor.SignatureTimestampCount > 0) || (_BulkProcessor.SigAndRefsTimestampCount > 0) || (_BulkProcessor.RefsOnlyTimestampCount > 0) || (_BulkProcessor.ArchiveTimestampCount > 0) || (_BulkProcessor.IndividualDataObjectsTimestampCount > 0) || (_BulkProcessor.AllDataObjectsTimestampCount > 0);
                else
                    return false;
            } else
                if (mf_XAdESEnabled)
                    return mf_LongTermVerified;
                else
                    return false;
        }

        /// <summary>
        /// A verifier SigningTime equal to DateTime.MinValue is treated as absent and gives an
        /// empty string, as does a disabled verifier. The two getters below follow the same rule
        /// for their own times.
        /// </summary>
        protected string GetSigningTime() {
            if (_BulkProcessor != null) {
                if (_BulkProcessor.IsEnabled && !_BulkProcessor.SigningTime.Equals(System.DateTime.MinValue))
                    return Utils.DateTimeToString(_BulkProcessor.SigningTime);
                else
                    return "";
            } else
                if (this.mf_XAdESEnabled)
                    return mf_SigningTime;
                else
                    return "";
        }

        protected string GetCertifiedSigningTime() {
            if (_BulkProcessor != null) {
                if (_BulkProcessor.IsEnabled && !_BulkProcessor.CertifiedSigningTime.Equals(System.DateTime.MinValue))
                    return Utils.DateTimeToString(_BulkProcessor.CertifiedSigningTime);
                else
                    return "";
            } else
                if (this.mf_XAdESEnabled)
                    return mf_CertifiedSigningTime;
                else
                    return "";
        }

        protected string GetLastArchivalTime() {
            if (_BulkProcessor != null) {
                if (_BulkProcessor.IsEnabled && !_BulkProcessor.LastArchivalTime.Equals(System.DateTime.MinValue))
                    return Utils.DateTimeToString(_BulkProcessor.LastArchivalTime);
                else
                    return "";
            } else
                if (this.mf_XAdESEnabled)
                    return mf_LastArchivalTime;
                else
                    return "";
        }

        /// <summary>
        /// ValidationTime round-trips FValidationMoment through the Utils string conversions.
        /// </summary>
        protected string GetValidationTime() {
            return Utils.DateTimeToString(FValidationMoment);
        }

        /// <summary>
        /// The parsed value is used by ValidateExplicitCertificate, CheckQualifiedStatus and the
        /// next SetupBulkProcessorFromConfig.
        /// </summary>
        protected void SetValidationTime(string Value) {
            FValidationMoment = Utils.StringToDateTime(Value);
        }

        /// <summary>
        /// Joins the notice numbers with commas. Each number is appended after a comma, and the
        /// leading comma is then cut by copying all but the first character. For {3, 7} the loop
        /// builds ",3,7" and the result is "3,7". A null or empty array gives an empty string.
        /// </summary>
        protected string GetSigPolicyNoticeNumbers() {
            string vResult = "";
            int vCount = (mf_SigPolicyNoticeNumbers != null) ? mf_SigPolicyNoticeNumbers.Length : 0;
            for (int i = 0; i < vCount; i++)
                vResult = vResult + "," + Utils.IntToStr(mf_SigPolicyNoticeNumbers[i]);
            int vLength = (vResult != null) ? vResult.Length : 0;
            if (vLength > 0)
                vResult = Utils.StrCopy(vResult, Utils.StringStartOffset() + 1, vLength - 1);
            return vResult;
        }

        /// <summary>
        /// Stores a clone, so later changes to the caller's array do not alter the stored hash.
        /// </summary>
        protected void SetSigPolicyHash(byte[] Value) {
            mf_SigPolicyHash = Utils.CloneBytes(Value);
        }

        /// <summary>
        /// An empty value is accepted and clears the choice, which makes AddTimestamp fall back to
        /// its default algorithm. A non-empty value is stored only if
        /// CryptoUtils.StringToHashAlgorithm parses it. Any parse failure becomes an "Unsupported
        /// hash algorithm" error, and the old value stays.
        /// </summary>
        protected void SetTspHashAlgorithm(string Value) {
            if (Utils.IsEmpty(Value)) {
                mf_TspHashAlgorithm = Value;
                return;
            }
            try {
                CryptoUtils.StringToHashAlgorithm(Value);
                mf_TspHashAlgorithm = Value;
            } catch (Exception) {
                Utils.RaiseError(1048580, "Unsupported hash algorithm");
            }
        }

        protected void SetTspReqPolicy(string Value) {
            this.mf_TspReqPolicy = Value;
        }

        protected string GetValidationDataRefsDetails() {
            return XAdESUtils.RefsTypesToString(mf_ValidationDataRefsDetails);
        }

        /// <summary>
        /// The current bits are passed as fallback, so what unparseable input yields is decided by
        /// XAdESUtils.
        /// </summary>
        protected void SetValidationDataRefsDetails(string Value) {
            mf_ValidationDataRefsDetails = XAdESUtils.StringToRefsTypes(Value, mf_ValidationDataRefsDetails);
        }

        protected string GetValidationDataValuesDetails() {
            return XAdESUtils.ValuesTypesToString(mf_ValidationDataValuesDetails);
        }

        protected void SetValidationDataValuesDetails(string Value) {
            mf_ValidationDataValuesDetails = XAdESUtils.StringToValuesTypes(Value, mf_ValidationDataValuesDetails);
        }

        protected string GetTimestampValidationDataDetails() {
            return XAdESUtils.TimestampDataTypesToString(mf_TimestampValidationDataDetails);
        }

        protected void SetTimestampValidationDataDetails(string Value) {
            mf_TimestampValidationDataDetails = XAdESUtils.StringToTimestampDataTypes(Value, mf_TimestampValidationDataDetails);
        }

        /// <summary>
        /// Raises the public event. The bool arrays carry values the handler may change, and the
        /// caller reads them back afterwards.
        /// </summary>
        protected void DoTimestampValidationStart(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] UseOwnValidator, bool[] IgnoreValidity) {
            if (FOnTimestampValidationStart != null)
                FOnTimestampValidationStart.Invoke(IssuerRDN, SerialNumber, SubjectKeyID, CertFound, UseOwnValidator, IgnoreValidity);
        }

        /// <summary>
        /// Passes a finished timestamp result to the public event; it is called only from
        /// ip_TimestampValidationResult.
        /// </summary>
        protected void DoTimestampValidationResult(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int Validity, int ValidityDetails) {
            if (FOnTimestampValidationResult != null)
                FOnTimestampValidationResult.Invoke(IssuerRDN, SerialNumber, SubjectKeyID, Time, ValidationResult, Validity, ValidityDetails);
        }

        /// <summary>
        /// Raised by Verify and ValidateExplicitCertificate after each validation they run.
        /// </summary>
        protected void DoCertificateValidated(string SubjectRDN, int Validity, int ValidityDetails) {
            if (FOnCertificateValidated != null)
                FOnCertificateValidated.Invoke(SubjectRDN, Validity, ValidityDetails);
        }

        /// <summary>
        /// Called by the verifier before a certificate check outside Verify. It configures the
        /// verifier-supplied validator from this object's settings and attaches the validator
        /// events. ip_AfterCertificateValidate detaches them, so the two handlers must run in
        /// pairs.
        /// </summary>
        protected void ip_BeforeCertificateValidate(object Sender, SBX509.TElX509Certificate Certificate, SBCertValidator.TElX509CertificateValidator Validator)
        {
            if (FValidator != null)
                return;
            SetupCertValidatorFromConfig(Validator);
            FValidatorEvents.Attach(Validator);
            // Every validator set up in this class gets this flag, so checks behave the same
            // whichever path created the validator.
            Validator.LookupCRLByNameIfDPNotPresent = true;
        }

        /// <summary>
        /// Appends the validator's log rather than replacing it, so several certificate checks
        /// within one operation accumulate in FValidationLog. The last validity and reason are
        /// stored as ints.
        /// </summary>
        protected void ip_AfterCertificateValidate(object Sender, SBX509.TElX509Certificate Certificate, SBCertValidator.TElX509CertificateValidator Validator, SBX509.TSBCertificateValidity Validity, int Reason)
        {
            if (FValidator != null)
                return;
            FValidationLog += Validator.InternalLogger.Log.Text;
            FLastCertificateValidity = CryptoUtils.ValidityToInt(Validity);
            FLastCertificateValidityReason = CryptoUtils.ReasonToInt(Reason);
            FValidatorEvents.Detach(Validator);
        }

        /// <summary>
        /// Resets the counter-timestamp state, loads the new timestamp's info and resolves its
        /// signer certificate. It then lets the OnTimestampValidationStart handler change
        /// UseOwnValidator and IgnoreValidity. The signer is looked for first inside the timestamp,
        /// then in the known storage. If both fail and the known list's count no longer matches the
        /// storage, the storage is reloaded and searched once more.
        /// </summary>
        protected void ip_TimestampValidationStart(object Sender, SBTSPClient.TElClientTSPInfo Info, int HashAlgorithm, ref bool UseOwnValidator, ref bool IgnoreValidity)
        {
            // Frees the previous signer copy, so a timestamp whose signer cannot be found leaves
            // CounterTimestampSigner null.
            object tmpRef = mf_CounterTimestampSigner;
            Utils.FreeAndNil(ref tmpRef);
            mf_CounterTimestampSigner = (CertificateHolder)tmpRef;
            pvt_ResidentCounterTimestampValidationResult.Clear();
            // Publishes the reused result object before it is filled, so TimestampValidationResult
            // is non-null from here on.
            mf_ResidentCounterTimestampValidationResult = this.pvt_ResidentCounterTimestampValidationResult;
            SBX509.TElX509Certificate vCert;

            if (Info != null) {
                vCert = Info.GetSignerCertificate();
                // When the timestamp carries no signer certificate, the known certificate storage
                // is tried.
                if (vCert == null)
                    vCert = Info.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)FKnownCertStorage);
                if (vCert != null) {
                    mf_CounterTimestampSigner = new CertificateHolder();
                    // The found certificate is cloned into the holder's own certificate rather
                    // than stored by reference.
                    vCert.Clone((SBX509.TElX509Certificate)mf_CounterTimestampSigner.Certificate, false);
                }
                this.pvt_ResidentCounterTimestampValidationResult.LoadFromInfo(Info);
            }
            // The hash algorithm is stored as a name even when the timestamp info was null.
            this.pvt_ResidentCounterTimestampValidationResult.HashAlgorithm = XAdESUtils.HashAlgorithmToName(HashAlgorithm);
            // The ref parameters are turned into arrays so the event handler can change them, and
            // are copied back after the event returns.
            bool[] vUseOwnValidator = Utils.BoolToRefArray(UseOwnValidator);
            bool[] vIgnoreValidity = Utils.BoolToRefArray(IgnoreValidity);
            if (Info != null)
                DoTimestampValidationStart(Info.GetSignerIssuerRDN(), Info.GetSignerSerialNumber(), Info.GetSignerSubjectKeyIdentifier(), mf_CounterTimestampSigner != null, vUseOwnValidator, vIgnoreValidity);
            else
                DoTimestampValidationStart("", Utils.EmptyBytes(), Utils.EmptyBytes(), mf_CounterTimestampSigner != null, vUseOwnValidator, vIgnoreValidity);
            UseOwnValidator = Utils.RefArrayToBool(vUseOwnValidator);
            IgnoreValidity = Utils.RefArrayToBool(vIgnoreValidity);

            // CertFound, as passed to the handler, reflects the search before this reload. A
            // handler that supplies the certificate therefore sees false, but the signer is still
            // filled in here.
            if ((mf_CounterTimestampSigner == null) &&
                (Info != null) &&
                !(FKnownCertStorage.Count == FKnownCertificates.Count))
            {
                ReloadKnownCertificates();
                vCert = Info.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)FKnownCertStorage);
                if (vCert != null)
                {
                    mf_CounterTimestampSigner = new CertificateHolder();
                    vCert.Clone((SBX509.TElX509Certificate)mf_CounterTimestampSigner.Certificate, false);
                }
            }
        }

        /// <summary>
        /// ValidationResult becomes 0 when valid, 2 when invalid with timestamp info, and 4 when
        /// there is no info. Certificate validity and reason are stored as ints alongside.
        /// </summary>
        protected void ip_TimestampValidationResult(object Sender, SBTSPClient.TElClientTSPInfo Info, int HashAlgorithm, bool Valid, SBX509.TSBCertificateValidity Validity, int Reason)
        {
            if (Valid)
                this.pvt_ResidentCounterTimestampValidationResult.ValidationResult = 0;
            else
                if (Info != null)
                    this.pvt_ResidentCounterTimestampValidationResult.ValidationResult = 2;
                else
                    this.pvt_ResidentCounterTimestampValidationResult.ValidationResult = 4;
            // Validity and details are filled for valid and invalid outcomes alike.
            this.pvt_ResidentCounterTimestampValidationResult.CertificateValidity = CryptoUtils.ValidityToInt(Validity);
            this.pvt_ResidentCounterTimestampValidationResult.SetValidityDetails(CryptoUtils.ReasonToInt(Reason));
            // Only during Verify does this object hold the validator. Only then is its log copied
            // into the result and reset, which gives each timestamp its own log.
            if (FValidator != null) {
                this.pvt_ResidentCounterTimestampValidationResult.SetValidationLog(FValidator.InternalLogger.Log.Text);
                FValidator.InternalLogger.Reset();
            }

            // Without info, the issuer name, serial number and key ID are passed empty.
            if (Info != null)
                DoTimestampValidationResult(Info.GetSignerIssuerRDN(), Info.GetSignerSerialNumber(), Info.GetSignerSubjectKeyIdentifier(), this.pvt_ResidentCounterTimestampValidationResult.GetTime(), this.pvt_ResidentCounterTimestampValidationResult.ValidationResult, this.pvt_ResidentCounterTimestampValidationResult.CertificateValidity, this.pvt_ResidentCounterTimestampValidationResult.GetValidityDetails());
            else
                DoTimestampValidationResult("", Utils.EmptyBytes(), Utils.EmptyBytes(), this.pvt_ResidentCounterTimestampValidationResult.GetTime(), this.pvt_ResidentCounterTimestampValidationResult.ValidationResult, this.pvt_ResidentCounterTimestampValidationResult.CertificateValidity, this.pvt_ResidentCounterTimestampValidationResult.GetValidityDetails());
        }

        /// <summary>
        /// Passes the certificate's binary form and the file name to OnStoreCertificate, then
        /// writes back whatever name the handler set. A null certificate returns without raising
        /// the event.
        /// </summary>
        protected void ip_StoreCertificate(object Sender, SBX509.TElX509Certificate Certificate, ref string FileName)
        {
            if (Certificate == null)
                return;
            byte[] vCertificate = Certificate.CertificateBinary;
            string[] vFileName = Utils.StringToRefArray(FileName);
            if (FOnStoreCertificate != null)
                FOnStoreCertificate.Invoke(vCertificate, vFileName);
            FileName = Utils.RefArrayToString(vFileName);
        }

        /// <summary>
        /// Same as ip_StoreCertificate, with the CRL serialized through SaveToBuffer.
        /// </summary>
        protected void ip_StoreCRL(object Sender, SBCRL.TElAbstractCRL CRL, ref string FileName)
        {
            if (CRL == null)
                return;
            byte[] vCRL = CRL.SaveToBuffer();
            string[] vFileName = Utils.StringToRefArray(FileName);
            if (FOnStoreCRL != null)
                FOnStoreCRL.Invoke(vCRL, vFileName);
            FileName = Utils.RefArrayToString(vFileName);
        }

        /// <summary>
        /// Save is called once with an empty buffer to get the size in vSize, the buffer is sized
        /// to match, and Save runs again to fill it. The bytes and the file name then go to
        /// OnStoreOCSPResponse, and the name the handler sets is written back.
        /// </summary>
        protected void ip_StoreOCSPResponse(object Sender, SBOCSPClient.TElOCSPResponse Response, ref string FileName)
        {
            byte[] vResponse = null;
            if (Response == null)
                return;
            int vSize = 0;
            Response.Save(ref vResponse, 0, ref vSize);
            SBUtils.__Global.SetLength(ref vResponse, vSize);
            Response.Save(ref vResponse, 0, ref vSize);
            SBUtils.__Global.SetLength(ref vResponse, vSize);
            string[] vFileName = Utils.StringToRefArray(FileName);
            if (FOnStoreOCSPResponse != null)
                FOnStoreOCSPResponse.Invoke(vResponse, vFileName);
            FileName = Utils.RefArrayToString(vFileName);
        }

        /// <summary>
        /// Returns the first certificate in the known storage that matches CertIDObj. On a miss,
        /// OnRetrieveCertificate gets the ID. If the known-certificate list count then differs from
        /// the storage count, the storage is reloaded and searched again. When nothing matches,
        /// Certificate stays null.
        /// </summary>
        protected void ip_RetrieveCertificate(object Sender, string CertID, SBXMLAdES.TElXMLCertID CertIDObj, ref SBX509.TElX509Certificate Certificate, ref bool Retrieved)
        {
            Certificate = null;
            Retrieved = false;
            // The first pass uses only what is already stored, so the handler is not raised for
            // certificates that are already known.
            for (int i = 0, vForEndI = FKnownCertStorage.Count - 1; i <= vForEndI; i++)
            {
                if (CertIDObj.IsMatch(FKnownCertStorage[i]))
                {
                    Certificate = FKnownCertStorage[i];
                    return;
                }
            }
            if (FOnRetrieveCertificate != null)
                FOnRetrieveCertificate.Invoke(CertID);
            // Equal counts are read as the handler having added nothing, so the reload and second
            // search are skipped.
            if (FKnownCertificates.Count == FKnownCertStorage.Count)
                return;
            ReloadKnownCertificates();
            for (int i = 0, vForEndI = FKnownCertStorage.Count - 1; i <= vForEndI; i++)
            {
                if (CertIDObj.IsMatch(FKnownCertStorage[i]))
                {
                    Certificate = FKnownCertStorage[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Same two-pass lookup as ip_RetrieveCertificate, for the version-2 certificate
        /// identifier.
        /// </summary>
        protected void ip_RetrieveCertificateV2(object Sender, string CertID, SBXMLAdES.TElXMLCertIDV2 CertIDObj, ref SBX509.TElX509Certificate Certificate, ref bool Retrieved)
        {
            Certificate = null;
            Retrieved = false;
            for (int i = 0, vForEndI = FKnownCertStorage.Count - 1; i <= vForEndI; i++)
            {
                if (CertIDObj.IsMatch(FKnownCertStorage[i]))
                {
                    Certificate = FKnownCertStorage[i];
                    return;
                }
            }
            if (FOnRetrieveCertificate != null)
                FOnRetrieveCertificate.Invoke(CertID);
            if (FKnownCertificates.Count == FKnownCertStorage.Count)
                return;
            ReloadKnownCertificates();
            for (int i = 0, vForEndI = FKnownCertStorage.Count - 1; i <= vForEndI; i++)
            {
                if (CertIDObj.IsMatch(FKnownCertStorage[i]))
                {
                    Certificate = FKnownCertStorage[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Same two-pass lookup over the known CRL storage, with OnRetrieveCRL and ReloadKnownCRLs
        /// between the passes.
        /// </summary>
        protected void ip_RetrieveCRL(object Sender, string CRLInfo, SBXMLAdES.TElXMLCRLRef CRLInfoObj, ref SBCRL.TElAbstractCRL CRL, ref bool Retrieved)
        {
            CRL = null;
            Retrieved = false;
            for (int i = 0, vForEndI = FKnownCRLStorage.Count - 1; i <= vForEndI; i++)
            {
                if (CRLInfoObj.IsMatch(FKnownCRLStorage[i]))
                {
                    CRL = FKnownCRLStorage[i];
                    return;
                }
            }
            if (FOnRetrieveCRL != null)
                FOnRetrieveCRL.Invoke(CRLInfo);
            if (FKnownCRLs.Count == FKnownCRLStorage.Count)
                return;
            ReloadKnownCRLs();
            for (int i = 0, vForEndI = FKnownCRLStorage.Count - 1; i <= vForEndI; i++)
            {
                if (CRLInfoObj.IsMatch(FKnownCRLStorage[i]))
                {
                    CRL = FKnownCRLStorage[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Same two-pass lookup over the known OCSP response storage, with OnRetrieveOCSPResponse
        /// and ReloadKnownOCSPs between the passes.
        /// </summary>
        protected void ip_RetrieveOCSPResponse(object Sender, string ResponseInfo, SBXMLAdES.TElXMLOCSPRef ResponseInfoObj, ref SBOCSPClient.TElOCSPResponse Response, ref bool Retrieved)
        {
            Response = null;
            Retrieved = false;
            for (int i = 0, vForEndI = FKnownOCSPStorage.Count - 1; i <= vForEndI; i++)
            {
                if (ResponseInfoObj.IsMatch(FKnownOCSPStorage[i]))
                {
                    Response = FKnownOCSPStorage[i];
                    return;
                }
            }
            if (FOnRetrieveOCSPResponse != null)
                FOnRetrieveOCSPResponse.Invoke(ResponseInfo);
            if (FKnownOCSPs.Count == FKnownOCSPStorage.Count)
                return;
            ReloadKnownOCSPs();
            for (int i = 0, vForEndI = FKnownOCSPStorage.Count - 1; i <= vForEndI; i++)
            {
                if (ResponseInfoObj.IsMatch(FKnownOCSPStorage[i]))
                {
                    Response = FKnownOCSPStorage[i];
                    return;
                }
            }
        }

        protected void ip_TimestampNeeded(object Sender, Stream RequestStream, Stream ReplyStream, ref bool Succeeded) {
            byte[] vRequest = null;
            Succeeded = false;
            // The buffer is sized to the stream length and reading starts at position 0, wherever
            // the caller left the stream.
            SBUtils.__Global.SetLength(ref vRequest, (int)RequestStream.Length);
            RequestStream.Position = 0L;
            RequestStream.Read(vRequest, 0, (vRequest != null) ? vRequest.Length : 0);
            string vRequestStr = Utils.BytesToString(vRequest, 0, (vRequest != null) ? vRequest.Length : 0);
            // Cleared before the event so a reply left from an earlier request is never sent.
            mf_TimestampResponse = "";
            if (FOnTimestampRequest != null)
                FOnTimestampRequest.Invoke(this, vRequestStr);
            // With no handler, or a handler that leaves the response empty, Succeeded stays false.
            // A failure while converting or writing the reply is swallowed and also leaves it
            // false.
            if (!string.IsNullOrEmpty(mf_TimestampResponse)) {
                try {
                    byte[] vReply = Utils.StringToBytes(mf_TimestampResponse);
                    ReplyStream.Write(vReply, 0, (vReply != null) ? vReply.Length : 0);
                    Succeeded = true;
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Defaults: unbound, XAdES disabled with saved version 3 and form 2, validation moment
        /// now, refs and values detail bits 63, timestamp data detail bits 7, canonicalization code
        /// 1, and empty policy and role values.
        /// </summary>
        public TElXAdES_Blackbox_Verifier() : base() {
            _BulkProcessor = null;
            _OwnBulkProcessor = false;
            _SignatureModified = false;
            FCertStorage = new CertificateList();
            FCRLs = new CRLList();
            FOCSPs = new OCSPResponseList();
            mf_CounterTimestampSigner = null;
            pvt_ResidentCounterTimestampValidationResult = new TimestampInfo();
            mf_ResidentCounterTimestampValidationResult = null;
            // Validation uses the construction time, not the time of each call, until
            // ValidationTime is assigned.
            FValidationMoment = Utils.Now();
            FValidator = null;
            mf_XAdESEnabled = false;
            mf_XAdESVersion = 3;
            mf_XAdESForm = 2;
            mf_ConvertOldArchiveTimestamps = false;
            mf_LongTermVerified = false;
            mf_CertifiedSigningTime = "";
            mf_SigningTime = "";
            mf_LastArchivalTime = "";
            mf_TspHashAlgorithm = "";
            mf_TspReqPolicy = "";
            mf_ProductionPlace = "";
            mf_SigPolicyID = "";
            mf_SigPolicyDescription = "";
            mf_SigPolicyHash = Utils.EmptyBytes();
            mf_SigPolicyHashAlgorithm = "";
            mf_SigPolicyURI = "";
            mf_SigPolicyExplicitText = "";
            mf_SigPolicyNoticeNumbers = new int[0];
            mf_ClaimedRoleText = "";
            mf_ClaimedRolesList = "";
            mf_DataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
            mf_CommitmentTypeIndication = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
            // 63 sets bits 1 through 32. AddValidationDataRefs tests bit 64 separately, so by
            // default 63 & 64 = 0 and that argument is false.
            mf_ValidationDataRefsDetails = 63;
            mf_ValidationDataValuesDetails = 63;
            mf_TimestampValidationDataDetails = 7;
            mf_TimestampCanonicalizationMethod = 1;
            mf_IncludeKnownRevocationInfoToSignature = false;
            mf_TSLChecker = new TSLChecker();
        }

        /// <summary>
        /// Frees the verifier only if it is owned, then every list, holder and checker this class
        /// created. FreeAndNil leaves each field null, and the base class is torn down last.
        /// </summary>
        public override void DestroyAll() {
            object tmpRef;
            // An external verifier is only dropped, not freed.
            if (_OwnBulkProcessor) {tmpRef = _BulkProcessor; Utils.FreeAndNil(ref tmpRef); _BulkProcessor = (SBXMLAdESIntf.TElXAdESVerifier)tmpRef;}
            _BulkProcessor = null;
            tmpRef = mf_DataObjectFormats; Utils.FreeAndNil(ref tmpRef); mf_DataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)tmpRef;
            tmpRef = mf_CommitmentTypeIndication; Utils.FreeAndNil(ref tmpRef); mf_CommitmentTypeIndication = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)tmpRef;
            tmpRef = FCertStorage; Utils.FreeAndNil(ref tmpRef); FCertStorage = (CertificateList)tmpRef;
            tmpRef = FCRLs; Utils.FreeAndNil(ref tmpRef); FCRLs = (CRLList)tmpRef;
            tmpRef = FOCSPs; Utils.FreeAndNil(ref tmpRef); FOCSPs = (OCSPResponseList)tmpRef;
            tmpRef = mf_CounterTimestampSigner; Utils.FreeAndNil(ref tmpRef); mf_CounterTimestampSigner = (CertificateHolder)tmpRef;
            tmpRef = pvt_ResidentCounterTimestampValidationResult; Utils.FreeAndNil(ref tmpRef); pvt_ResidentCounterTimestampValidationResult = (TimestampInfo)tmpRef;
            mf_ResidentCounterTimestampValidationResult = null;
            FValidator = null;
            tmpRef = mf_TSLChecker; Utils.FreeAndNil(ref tmpRef); mf_TSLChecker = (TSLChecker)tmpRef;
            base.DestroyAll();
        }

        /// <summary>
        /// Reports the extra names this class handles on top of the base class. ProductionPlace,
        /// the SigPolicy names other than those also listed in SetPropertyByName, ClaimedRoleText
        /// and ClaimedRolesXML appear only in GetPropertyByName; SetPropertyByName passes them on
        /// to the base class.
        /// </summary>
        public override bool HasProperty(string PropertyName) {
            return base.HasProperty(PropertyName)||
                SBStrUtils.__Global.StringEquals(PropertyName, "ValidationDataRefsDetails", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "ValidationDataValuesDetails", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "TimestampValidationDataDetails", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "TimestampCanonicalizationMethod", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "UseDefaultTSLs", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "CustomTSLs", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "TspHashAlgorithm", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "TspReqPolicy", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "TimestampResponse", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "IncludeKnownRevocationInfoToSignature", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "ProductionPlace", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyID", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyDescription", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyHash", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyHashAlgorithm", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyURI", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyExplicitText", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyNoticeNumbers", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyNoticeOrganization", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "ClaimedRoleText", true)||
                SBStrUtils.__Global.StringEquals(PropertyName, "ClaimedRolesXML", true)||
                XAdESUtils.IsDataObjectFormatProperty(PropertyName)||
                XAdESUtils.IsCommitmentTypeProperty(PropertyName)||
                TSLUtils.IsTSLProperty(PropertyName);
        }

        /// <summary>
        /// The first matching name wins. Data-object-format and commitment-type names go through
        /// XAdESUtils helpers. UseDefaultTSLs and CustomTSLs are tested before the general TSL
        /// check, so those two are formatted here rather than by TSLSettings. Unknown names go to
        /// the base class.
        /// </summary>
        public override string GetPropertyByName(string PropertyName) {
            if (SBStrUtils.__Global.StringEquals(PropertyName, "ProductionPlace", true))
                return ValueConverter.Instance().Format(this.ProductionPlace);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyID", true))
                return ValueConverter.Instance().Format(this.SigPolicyID);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyDescription", true))
                return ValueConverter.Instance().Format(this.SigPolicyDescription);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyHash", true))
                return ValueConverter.Instance().Format(this.SigPolicyHash);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyHashAlgorithm", true))
                return ValueConverter.Instance().Format(this.SigPolicyHashAlgorithm);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyURI", true))
                return ValueConverter.Instance().Format(this.SigPolicyURI);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyExplicitText", true))
                return ValueConverter.Instance().Format(this.SigPolicyExplicitText);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyNoticeNumbers", true))
                return ValueConverter.Instance().Format(this.SigPolicyNoticeNumbersArray);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "SigPolicyNoticeOrganization", true))
                return ValueConverter.Instance().Format(this.SigPolicyNoticeOrganization);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "ClaimedRoleText", true))
                return ValueConverter.Instance().Format(this.ClaimedRoleText);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "ClaimedRolesXML", true))
                return ValueConverter.Instance().Format(this.ClaimedRolesXML);
            else if (XAdESUtils.IsDataObjectFormatProperty(PropertyName))
                return ValueConverter.Instance().Format(XAdESUtils.GetDataObjectFormatProperty(this.DataObjectFormats, PropertyName));
            else if (XAdESUtils.IsCommitmentTypeProperty(PropertyName))
                return ValueConverter.Instance().Format(XAdESUtils.GetCommitmentTypeProperty(this.CommitmentTypeIndications, PropertyName));
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "ValidationDataRefsDetails", true))
                return ValueConverter.Instance().Format(this.ValidationDataRefsDetails);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "ValidationDataValuesDetails", true))
                return ValueConverter.Instance().Format(this.ValidationDataValuesDetails);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TimestampValidationDataDetails", true))
                return ValueConverter.Instance().Format(this.TimestampValidationDataDetails);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TimestampCanonicalizationMethod", true))
                return ValueConverter.Instance().Format((long)this.TimestampCanonicalizationMethod);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "UseDefaultTSLs", true))
                return ValueConverter.Instance().Format(this.TSLSettings.UseDefaultTSLs);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "CustomTSLs", true))
                return ValueConverter.Instance().Format(this.TSLSettings.CustomTSLs);
            else if (TSLUtils.IsTSLProperty(PropertyName))
                return this.TSLSettings.GetPropertyByName(PropertyName);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TspHashAlgorithm", true))
                return ValueConverter.Instance().Format(this.TspHashAlgorithm);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TspReqPolicy", true))
                return ValueConverter.Instance().Format(this.TspReqPolicy);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TimestampResponse", true))
                return ValueConverter.Instance().Format(mf_TimestampResponse);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "IncludeKnownRevocationInfoToSignature", true))
                return ValueConverter.Instance().Format(this.IncludeKnownRevocationInfoToSignature);
            else
                return base.GetPropertyByName(PropertyName);
        }

        /// <summary>
        /// Parses strings into the typed setters. The int and bool parsers get a fallback: the
        /// current canonicalization method, the current revocation flag, or true for
        /// UseDefaultTSLs. TimestampResponse is written straight to its field because it has no
        /// property.
        /// </summary>
        public override void SetPropertyByName(string PropertyName, string Value) {
            if (SBStrUtils.__Global.StringEquals(PropertyName, "ValidationDataRefsDetails", true))
                this.ValidationDataRefsDetails = ValueConverter.Instance().ParseString(Value);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "ValidationDataValuesDetails", true))
                this.ValidationDataValuesDetails = ValueConverter.Instance().ParseString(Value);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TimestampValidationDataDetails", true))
                this.TimestampValidationDataDetails = ValueConverter.Instance().ParseString(Value);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TimestampCanonicalizationMethod", true))
                this.TimestampCanonicalizationMethod = ValueConverter.Instance().ParseInt(Value, this.TimestampCanonicalizationMethod);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "UseDefaultTSLs", true))
                this.TSLSettings.UseDefaultTSLs = ValueConverter.Instance().ParseBool(Value, true);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "CustomTSLs", true))
                this.TSLSettings.CustomTSLs = ValueConverter.Instance().ParseString(Value);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TspHashAlgorithm", true))
                this.TspHashAlgorithm = ValueConverter.Instance().ParseString(Value);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TspReqPolicy", true))
                this.TspReqPolicy = ValueConverter.Instance().ParseString(Value);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "TimestampResponse", true))
                mf_TimestampResponse = ValueConverter.Instance().ParseString(Value);
            else if (SBStrUtils.__Global.StringEquals(PropertyName, "IncludeKnownRevocationInfoToSignature", true))
                this.IncludeKnownRevocationInfoToSignature = ValueConverter.Instance().ParseBool(Value, this.IncludeKnownRevocationInfoToSignature);
            else
                base.SetPropertyByName(PropertyName, Value);
        }

        /// <summary>
        /// Clears the extracted certificates, CRLs and OCSP responses along with every policy,
        /// role, data-object-format and commitment value. A new signature therefore never shows
        /// data left from the previous one.
        /// </summary>
        public void ResetLogs() {
            FCertStorage.Clear();
            FCRLs.Clear();
            FOCSPs.Clear();
            mf_ProductionPlace = "";
            mf_SigPolicyID = "";
            mf_SigPolicyDescription = "";
            mf_SigPolicyHash = Utils.EmptyBytes();
            mf_SigPolicyHashAlgorithm = "";
            mf_SigPolicyURI = "";
            mf_SigPolicyExplicitText = "";
            mf_SigPolicyNoticeNumbers = new int[0];
            mf_SigPolicyNoticeOrganization = "";
            mf_ClaimedRoleText = "";
            mf_ClaimedRolesList = "";
            mf_DataObjectFormats.Clear();
            mf_CommitmentTypeIndication.Clear();
        }

        /// <summary>
        /// Restores the saved XAdES values to the constructor defaults. This affects getters only
        /// while no verifier is bound.
        /// </summary>
        public void ResetXAdESParameters() {
            mf_XAdESEnabled = false;
            mf_XAdESVersion = 3;
            mf_XAdESForm = 2;
            mf_LongTermVerified = false;
            mf_CertifiedSigningTime = "";
            mf_SigningTime = "";
            mf_LastArchivalTime = "";
        }

        /// <summary>
        /// Frees the signer copy and hides the result, while keeping the reused TimestampInfo
        /// object.
        /// </summary>
        public void ResetCounterTimestampParams() {
            object tmpRef;
            tmpRef = mf_CounterTimestampSigner; Utils.FreeAndNil(ref tmpRef); mf_CounterTimestampSigner = (CertificateHolder)tmpRef;
            pvt_ResidentCounterTimestampValidationResult.Clear();
            mf_ResidentCounterTimestampValidationResult = null;
        }

        /// <summary>
        /// Frees any owned verifier and creates a new one, marking it owned when IsInternal is
        /// true. It neither subscribes handlers nor copies settings; SetupBulkProcessorFromConfig
        /// must be called for that.
        /// </summary>
        public SBXMLAdESIntf.TElXAdESVerifier CreateVerificator(bool IsInternal) {
            object tmpRef;
            // An external verifier bound earlier is dropped here without being freed.
            if (_OwnBulkProcessor) {
                tmpRef = _BulkProcessor;
                Utils.FreeAndNil(ref tmpRef);
                _BulkProcessor = (SBXMLAdESIntf.TElXAdESVerifier)tmpRef;
            }
            _OwnBulkProcessor = IsInternal;
            _BulkProcessor = new SBXMLAdESIntf.TElXAdESVerifier((System.ComponentModel.Component)null);
            return _BulkProcessor;
        }

        /// <summary>
        /// Clears every stored result and resets the TSL checker. It then copies the validation
        /// moment, offline mode, grace period and chain options onto the verifier and subscribes
        /// the ip_ handlers. Settings changed afterwards reach the verifier only if this runs
        /// again.
        /// </summary>
        public void SetupBulkProcessorFromConfig() {
            // The resets run before configuration, so lists and saved values from a previous
            // signature do not carry over.
            ResetLogs();
            ResetXAdESParameters();
            ResetValidationResults();
            ResetCounterTimestampParams();
            mf_TSLChecker.Reset();
            // An empty validation moment is passed as DateTime.MinValue. UpgradeSignature later
            // replaces MinValue with the current UTC time before adding references.
            if (Utils.IsEmptyDateTime(FValidationMoment))
                _BulkProcessor.ValidationMoment = System.DateTime.MinValue;
            else
                _BulkProcessor.ValidationMoment = FValidationMoment;
            _BulkProcessor.OfflineMode = FOfflineMode;
            _BulkProcessor.GracePeriod = FGracePeriod;
            _BulkProcessor.ForceCompleteChainValidation = FForceCompleteChainValidation;
            _BulkProcessor.IgnoreChainValidationErrors = FIgnoreChainValidationErrors;

            // From here on, certificate, CRL and OCSP lookups, store requests and timestamp checks
            // made by the verifier are routed to the ip_ handlers.
            _BulkProcessor.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(ip_BeforeCertificateValidate);
            _BulkProcessor.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(ip_AfterCertificateValidate);
            _BulkProcessor.OnTimestampValidationStart += new SBXMLAdESIntf.TSBXAdESTimestampValidationStartEvent(ip_TimestampValidationStart);
            _BulkProcessor.OnTimestampValidationResult += new SBXMLAdESIntf.TSBXAdESTimestampValidationResultEvent(ip_TimestampValidationResult);
            _BulkProcessor.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(ip_StoreCertificate);
            _BulkProcessor.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(ip_StoreCRL);
            _BulkProcessor.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(ip_StoreOCSPResponse);
            _BulkProcessor.OnRetrieveCertificate += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateEvent(ip_RetrieveCertificate);
            _BulkProcessor.OnRetrieveCertificateV2 += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateV2Event(ip_RetrieveCertificateV2);
            _BulkProcessor.OnRetrieveCRL += new SBXMLAdESIntf.TSBXAdESRetrieveCRLEvent(ip_RetrieveCRL);
            _BulkProcessor.OnRetrieveOCSPResponse += new SBXMLAdESIntf.TSBXAdESRetrieveOCSPResponseEvent(ip_RetrieveOCSPResponse);
        }

        /// <summary>
        /// Adopts an external verifier without taking ownership, so UnbindVerificator and
        /// DestroyAll will not free it, and configures it at once.
        /// </summary>
        public void BindToVerificator(SBXMLAdESIntf.TElXAdESVerifier Verificator) {
            object tmpRef;
            if (_OwnBulkProcessor) {
                tmpRef = _BulkProcessor;
                Utils.FreeAndNil(ref tmpRef);
                _BulkProcessor = (SBXMLAdESIntf.TElXAdESVerifier)tmpRef;
            }
            _OwnBulkProcessor = false;
            _BulkProcessor = Verificator;
            // Configuration resets all stored results, so values saved from a previous verifier
            // are lost.
            SetupBulkProcessorFromConfig();
        }

        /// <summary>
        /// Afterwards every getter falls back to the saved mf_ values. SaveXAdESParameters and
        /// SaveSignatureValidationResult must run first if those values are wanted.
        /// </summary>
        public void UnbindVerificator() {
            object tmpRef;
            if (_OwnBulkProcessor) {
                tmpRef = _BulkProcessor;
                Utils.FreeAndNil(ref tmpRef);
                _BulkProcessor = (SBXMLAdESIntf.TElXAdESVerifier)tmpRef;
            }
            _BulkProcessor = null;
            _OwnBulkProcessor = false;
        }

        /// <summary>
        /// Returns false when no verifier is bound or XAdES is disabled. Otherwise a fresh
        /// validator is configured, lent to the verifier and kept in FValidator for the call. The
        /// last validity, reason and log are copied out, and OnCertificateValidated is raised with
        /// the signer's DN or an empty name.
        /// </summary>
        public bool Verify(bool ValidateReferences, bool ValidateChain) {
            int vValidationReason = 0;
            bool vResult;

            // A disabled or missing verifier counts as a failed verification, and no events are
            // raised.
            if ((_BulkProcessor == null) || !_BulkProcessor.IsEnabled) {
                return false;
            }
            SBXMLAdESIntf.TSBXAdESValidity vValidityV2;
            // With neither references nor chain requested, Validate runs without a validator.
            // FLastCertificateValidity, the log and the event are then left as they were.
            if (!ValidateReferences && !ValidateChain) {
                vValidityV2 = _BulkProcessor.Validate((SBX509.TElX509Certificate)null, ValidateReferences, ValidateChain, ref vValidationReason);
                return vValidityV2 == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
            }
            // A non-null FValidator also makes ip_BeforeCertificateValidate and
            // ip_AfterCertificateValidate return at once, until the finally block clears it.
            this.FValidator = new SBCertValidator.TElX509CertificateValidator();
            try {
                FValidatorEvents.Attach(this.FValidator);
                SetupCertValidatorFromConfig(this.FValidator);
                this.FValidator.LookupCRLByNameIfDPNotPresent = true;
                // The verifier uses this validator for chain checks during Validate.
                _BulkProcessor.CertificateValidator = this.FValidator;
                vValidityV2 = _BulkProcessor.Validate((SBX509.TElX509Certificate)null, ValidateReferences, ValidateChain, ref vValidationReason);
                vResult = vValidityV2 == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;

                FLastCertificateValidity = CryptoUtils.ValidityToInt(_BulkProcessor.LastCertificateValidity);
                FLastCertificateValidityReason = CryptoUtils.ReasonToInt(_BulkProcessor.LastCertificateValidityReason);
                // The log is replaced here, not appended as in ip_AfterCertificateValidate.
                FValidationLog = this.FValidator.InternalLogger.Log.Text;

                // A missing signer still raises the event, with an empty name.
                SBX509.TElX509Certificate Signer = _BulkProcessor.GetSignerCertificate();
                if (Signer != null)
                    DoCertificateValidated(Signer.SubjectRDN.SaveToDNString(), FLastCertificateValidity, FLastCertificateValidityReason);
                else
                    DoCertificateValidated("", FLastCertificateValidity, FLastCertificateValidityReason);
            } finally {
                // The verifier's reference is cleared before the validator is freed. FreeAndNil
                // also returns FValidator to null, which re-enables the per-certificate handlers.
                _BulkProcessor.CertificateValidator = null;
                FValidatorEvents.Detach(this.FValidator);
                object tmpRef = this.FValidator;
                Utils.FreeAndNil(ref tmpRef);
                this.FValidator = (SBCertValidator.TElX509CertificateValidator)tmpRef;
            }
            return vResult;
        }

        /// <summary>
        /// Validates one certificate with a throwaway validator built from this object's settings.
        /// The check runs at FValidationMoment, with AdditionalCertificates as extra chain
        /// material. It then stores validity, reason and log and raises OnCertificateValidated with
        /// the subject DN. A null certificate raises the event with an empty name and the previous
        /// validity values.
        /// </summary>
        public void ValidateExplicitCertificate(SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates) {
            SBX509.TSBCertificateValidity vValidity = default(SBX509.TSBCertificateValidity);
            int vReason = 0;

            if (Cert == null) {
                DoCertificateValidated("", FLastCertificateValidity, FLastCertificateValidityReason);
                return;
            }

            // The validator is freed in the finally block even if validation throws.
            SBCertValidator.TElX509CertificateValidator vValidator = new SBCertValidator.TElX509CertificateValidator();
            try {
                FValidatorEvents.Attach(vValidator);
                SetupCertValidatorFromConfig(vValidator);
                vValidator.LookupCRLByNameIfDPNotPresent = true;
                vValidator.Validate(Cert, AdditionalCertificates, FForceCompleteChainValidation, FValidationMoment, ref vValidity, ref vReason);
                FLastCertificateValidity = CryptoUtils.ValidityToInt(vValidity);
                FLastCertificateValidityReason = CryptoUtils.ReasonToInt(vReason);
                FValidationLog = vValidator.InternalLogger.Log.Text;
                DoCertificateValidated(Cert.SubjectRDN.SaveToDNString(), FLastCertificateValidity, FLastCertificateValidityReason);
            } finally {
                FValidatorEvents.Detach(vValidator);
                object tmpRef = vValidator;
                Utils.FreeAndNil(ref tmpRef);
                vValidator = (SBCertValidator.TElX509CertificateValidator)tmpRef;
            }
        }

        /// <summary>
        /// Copies data out of the verifier so it stays readable after unbinding. ResetLogs runs
        /// first, so with no verifier or XAdES disabled the lists end up empty. Certificates, CRLs
        /// and OCSP responses pass through temporary memory storages into the public lists.
        /// Production place, policy, roles, formats and commitments are read after that.
        /// </summary>
        public void SaveSignatureValidationResult() {
            ResetLogs();
            if ((_BulkProcessor == null) || !_BulkProcessor.IsEnabled)
                return;
            // The temporary storages are freed in the finally block; only what was transferred is
            // kept.
            SBCustomCertStorage.TElCustomCertStorage vStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            SBCRLStorage.TElMemoryCRLStorage vCRLStorage = new SBCRLStorage.TElMemoryCRLStorage();
            SBOCSPStorage.TElOCSPResponseStorage vOCSPStorage = new SBOCSPStorage.TElOCSPResponseStorage();
            try {
                _BulkProcessor.ExtractAllCertificates(vStorage);
                StorageUtils.TransferCertificates(vStorage, FCertStorage, true);
                _BulkProcessor.ExtractAllCRLs(vCRLStorage);
                StorageUtils.TransferCRLs(vCRLStorage, FCRLs, true);
                _BulkProcessor.ExtractAllOCSPResponses(vOCSPStorage);
                StorageUtils.TransferOCSPResponses(vOCSPStorage, FOCSPs, true);
            } finally {
                object tmpRef = vStorage;
                Utils.FreeAndNil(ref tmpRef);
                vStorage = (SBCustomCertStorage.TElCustomCertStorage)tmpRef;
                tmpRef = vCRLStorage;
                Utils.FreeAndNil(ref tmpRef);
                vCRLStorage = (SBCRLStorage.TElMemoryCRLStorage)tmpRef;
                tmpRef = vOCSPStorage;
                Utils.FreeAndNil(ref tmpRef);
                vOCSPStorage = (SBOCSPStorage.TElOCSPResponseStorage)tmpRef;
            }
            // Bit 2 of Included selects ProductionPlace and bit 8 selects ProductionPlaceV2. When
            // both are set the first wins, and with neither the field stays empty from ResetLogs.
            if ((_BulkProcessor.Included & 2) != 0)
                this.mf_ProductionPlace = _BulkProcessor.ProductionPlace.SaveToDNString();
            else
                if ((_BulkProcessor.Included & 8) != 0)
                    this.mf_ProductionPlace = _BulkProcessor.ProductionPlaceV2.SaveToDNString();

            // Without a policy in the verifier, the policy fields keep the empty values set by
            // ResetLogs.
            if (_BulkProcessor.PolicyId != null) {
                mf_SigPolicyID = _BulkProcessor.PolicyId.SigPolicyId.Identifier;
                mf_SigPolicyDescription = _BulkProcessor.PolicyId.SigPolicyId.Description;
                mf_SigPolicyHash = _BulkProcessor.PolicyId.SigPolicyHash.DigestValue;
                // The digest URI is mapped to a hash name. If any step of the mapping throws, the
                // raw URI is kept instead, so the value is either a name or a URI.
                if (!SBStrUtils.__Global.StringIsEmpty(_BulkProcessor.PolicyId.SigPolicyHash.DigestMethod)) {
                    try {
                        mf_SigPolicyHashAlgorithm = CryptoUtils.HashAlgorithmToString(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(_BulkProcessor.PolicyId.SigPolicyHash.DigestMethod)));
                    } catch (Exception) {
                        mf_SigPolicyHashAlgorithm = _BulkProcessor.PolicyId.SigPolicyHash.DigestMethod;
                    }
                }
                // Only qualifiers of the expected class are read: type 1 gives the URI and type 2
                // the user notice. A later qualifier of the same type overwrites an earlier one.
                for (int i = 0, vForEndI = _BulkProcessor.PolicyId.SigPolicyQualifiers.Count - 1; i <= vForEndI; i++) {
                    if ((object)_BulkProcessor.PolicyId.SigPolicyQualifiers[i] is SBXMLAdES.TElXMLSigPolicyQualifier) {
                        SBXMLAdES.TElXMLSigPolicyQualifier el = (object)_BulkProcessor.PolicyId.SigPolicyQualifiers[i] as SBXMLAdES.TElXMLSigPolicyQualifier;
                        if (el.QualifierType == 1) {
                            mf_SigPolicyURI = el.SigPolicyURI.URI;
                        } else {
                            if (el.QualifierType == 2) {
                                mf_SigPolicyExplicitText = el.SigPolicyUserNotice.ExplicitText;
                                mf_SigPolicyNoticeOrganization = el.SigPolicyUserNotice.NoticeRef.Organization;
                                mf_SigPolicyNoticeNumbers = el.SigPolicyUserNotice.NoticeRef.NoticeNumbers;
                            }
                        }
                    }
                }
            }
            // Bit 1 of Included selects SignerRole and bit 4 selects SignerRoleV2, with bit 1
            // winning when both are set. With neither, the role fields stay empty.
            if ((_BulkProcessor.Included & 1) != 0)
                RecalcClaimedRoles(_BulkProcessor.SignerRole.ClaimedRoles);
            else
                if ((_BulkProcessor.Included & 4) != 0)
                    RecalcClaimedRoles(_BulkProcessor.SignerRoleV2.ClaimedRoles);

            // Assign fills the lists owned by this class from the verifier's lists.
            mf_DataObjectFormats.Assign(_BulkProcessor.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats);
            mf_CommitmentTypeIndication.Assign(_BulkProcessor.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications);
        }

        /// <summary>
        /// With ApplyAll false, the saved values are reset first. With ApplyAll true and no usable
        /// verifier, the old values survive. With a bound, enabled verifier, its version, form,
        /// long-term flag and three times are stored; the getters read the verifier here because it
        /// is bound.
        /// </summary>
        public void SaveXAdESParameters(bool ApplyAll) {
            if (!ApplyAll)
                ResetXAdESParameters();
            if ((_BulkProcessor == null) || !_BulkProcessor.IsEnabled)
                return;

            mf_XAdESEnabled = _BulkProcessor.IsEnabled;
            mf_XAdESVersion = _BulkProcessor.XAdESVersion;
            mf_XAdESForm = _BulkProcessor.XAdESForm;
            mf_LongTermVerified = GetLongTermVerified();
            mf_CertifiedSigningTime = GetCertifiedSigningTime();
            mf_SigningTime = GetSigningTime();
            mf_LastArchivalTime = GetLastArchivalTime();
        }

        /// <summary>
        /// Role text comes only from the first role, and only when its value node has node type 1;
        /// that node is then read as an element's text content. The XML string covers all roles. An
        /// empty list gives empty text.
        /// </summary>
        public void RecalcClaimedRoles(SBXMLAdES.TElXMLClaimedRolesList ClaimedRoles) {
            mf_ClaimedRoleText = "";
            if (ClaimedRoles.Count > 0) {
                SBXMLAdES.TElXMLClaimedRole vCrtRole = (SBXMLAdES.TElXMLClaimedRole)(object)ClaimedRoles[0];
                if ((vCrtRole.Value != null) && (vCrtRole.Value.NodeType == 1))
                    mf_ClaimedRoleText = ((object)vCrtRole.Value as SBXMLCore.TElXMLDOMElement).TextContent;
            }
            mf_ClaimedRolesList = XAdESUtils.ClaimedRolesToXML(ClaimedRoles);
        }

        /// <summary>
        /// Runs the TSL checker on one certificate. A null certificate sets status 1 and returns
        /// without a check; otherwise status 0 is set first. An HTTP client and a validator are
        /// created only when the checker says it needs them. They are configured from this object's
        /// settings and freed afterwards.
        /// </summary>
        public void CheckQualifiedStatus(SBX509.TElX509Certificate Cert) {
            mf_TSLChecker.Reset();
            if (Cert == null) {
                mf_TSLChecker.SetStatus(1);
                return;
            }
            mf_TSLChecker.SetStatus(0);
            SBHTTPSClient.TElHTTPSClient vHTTPClient;
            if (mf_TSLChecker.NeedsHTTPClient())
                vHTTPClient = new SBHTTPSClient.TElHTTPSClient();
            else
                vHTTPClient = null;
            SBCertValidator.TElX509CertificateValidator vValidator;
            if (mf_TSLChecker.NeedsValidator())
                vValidator = new SBCertValidator.TElX509CertificateValidator();
            else
                vValidator = null;
            try {
                if (vHTTPClient != null) {
                    GetNetworkSettings().Update();
                    SetupHTTPClient(vHTTPClient);
                    SetupTLSClient(vHTTPClient);
                    vHTTPClient.AutoValidateCertificates = false;
                    SetNetworkActive(true);
                }
                if (vValidator != null) {
                    SetupCertValidatorFromConfig(vValidator);
                    FValidatorEvents.Attach(vValidator);
                    vValidator.LookupCRLByNameIfDPNotPresent = true;
                }
                // Check receives null for any client or validator the checker said it did not
                // need.
                mf_TSLChecker.Check(Cert, vHTTPClient, vValidator, FValidationMoment);
            } finally {
                // Network activity is switched off in the finally block even when no HTTP client
                // was created or the check threw.
                SetNetworkActive(false);
                object tmpRef;
                if (vValidator != null) {
                    FValidatorEvents.Detach(vValidator);
                    tmpRef = vValidator;
                    Utils.FreeAndNil(ref tmpRef);
                    vValidator = (SBCertValidator.TElX509CertificateValidator)tmpRef;
                }
                tmpRef = vHTTPClient;
                Utils.FreeAndNil(ref tmpRef);
                vHTTPClient = (SBHTTPSClient.TElHTTPSClient)tmpRef;
            }
        }

        public void AddTimestamp(int TimestampType, string TimeServer) {
            SBTSPClient.TElCustomTSPClient vClient = null;
            // The type and server are checked before any client is created, so invalid input
            // raises without network activity.
            if ((TimestampType != 12) && (TimestampType != 13) && (TimestampType != 14) && (TimestampType != 7))
                Utils.RaiseError(1048578, "Invalid timestamp type");
            if (Utils.IsEmpty(TimeServer))
                Utils.RaiseError(1048578, "No timestamp server specified");
            if (SBStrUtils.__Global.StringStartsWith(TimeServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(TimeServer, "https://", true)) {
                vClient = new SBHTTPTSPClient.TElHTTPTSPClient();
            } else if (SBStrUtils.__Global.StringStartsWith(TimeServer, "virtual://", true)) {
                vClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
            } else
                Utils.RaiseError(1048584, "Unsupported timestamp type");
            // This HTTPS client is configured from the network and TLS settings, handed to the
            // HTTP TSP client, and freed in the finally block together with it.
            SBHTTPSClient.TElHTTPSClient vCRLHTTPClient = new SBHTTPSClient.TElHTTPSClient();
            try {
                GetNetworkSettings().Update();
                SetupHTTPClient(vCRLHTTPClient);
                SetupTLSClient(vCRLHTTPClient);
                // With TspHashAlgorithm empty, the default code 28932 is used. The chosen
                // algorithm is also passed by name to the virtual client setup.
                if (!string.IsNullOrEmpty(mf_TspHashAlgorithm))
                    vClient.HashAlgorithm = CryptoUtils.StringToHashAlgorithm(mf_TspHashAlgorithm);
                else
                    vClient.HashAlgorithm = 28932;
                // ReqPolicy is set only when a policy OID string was given.
                if (!string.IsNullOrEmpty(mf_TspReqPolicy))
                    vClient.ReqPolicy = SBStrUtils.__Global.StrToOID(mf_TspReqPolicy);
                if (SBStrUtils.__Global.StringStartsWith(TimeServer, "virtual://", true)) {
                    CryptoUtils.SetupVirtualTSPClient(vClient as SBTSPClient.TElFileTSPClient, TimeServer, CryptoUtils.HashAlgorithmToString(vClient.HashAlgorithm));
                    (vClient as SBTSPClient.TElFileTSPClient).OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(ip_TimestampNeeded);
                } else {
                    (vClient as SBHTTPTSPClient.TElHTTPTSPClient).HTTPClient = vCRLHTTPClient;
                    (vClient as SBHTTPTSPClient.TElHTTPTSPClient).URL = TimeServer;
                }

                int vRetCode = 0;
                // Applied on every call, so each timestamp uses the canonicalization code current
                // at call time.
                this._BulkProcessor.TimestampCanonicalizationMethod = XAdESUtils.CanonicalizationMethodToURI(mf_TimestampCanonicalizationMethod);
                // Old archive timestamps are converted before adding when XAdESVersion was set to
                // 4 while unbound.
                if (mf_ConvertOldArchiveTimestamps)
                    _BulkProcessor.UpgradeToXAdESv141();

                try {
                    if (TimestampType == 12)
                        vRetCode = _BulkProcessor.AddSignatureTimestamp(vClient);
                    else if (TimestampType == 13) {
                        // For extended forms, types 13, 14 and 7 use the V2 or V141 method
                        // variants; type 12 has one variant.
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(_BulkProcessor.XAdESForm))
                            vRetCode = _BulkProcessor.AddRefsOnlyTimestampV2(vClient);
                        else
                            vRetCode = _BulkProcessor.AddRefsOnlyTimestamp(vClient);
                    } else if (TimestampType == 14)
                    {
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(_BulkProcessor.XAdESForm))
                            vRetCode = _BulkProcessor.AddSigAndRefsTimestampV2(vClient);
                        else
                            vRetCode = _BulkProcessor.AddSigAndRefsTimestamp(vClient);
                    }
                    else
                    {
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(_BulkProcessor.XAdESForm))
                            vRetCode = _BulkProcessor.AddArchiveTimestampV141(vClient);
                        else
                            vRetCode = _BulkProcessor.AddArchiveTimestamp(vClient);
                    }
                } catch (Exception ServerException) {
                    // Exceptions from the server or the verifier are re-raised with "Timestamping
                    // failed" added.
                    ExceptionUtils.Reraise(ServerException, "Timestamping failed");
                }
                // A non-zero return code is also an error, shown in hex through IntToHex with 5
                // digits. SignatureModified is set only after this check passes.
                if (vRetCode != 0)
                    Utils.RaiseErrorFmt(28311555, "Timestamping failed: 0x{0}", new object[] { Utils.IntToHex(vRetCode, 5) });
                _SignatureModified = true;
            } finally {
                object tmpRef = vClient;
                Utils.FreeAndNil(ref tmpRef);
                vClient = (SBTSPClient.TElCustomTSPClient)tmpRef;
                tmpRef = vCRLHTTPClient;
                Utils.FreeAndNil(ref tmpRef);
                vCRLHTTPClient = (SBHTTPSClient.TElHTTPSClient)tmpRef;
            }
        }

        /// <summary>
        /// Adds certificate and revocation references. With IncludeKnownRevocationInfoToSignature
        /// set, they are built from the known certificate, CRL and OCSP storages and the result
        /// counts as valid. Otherwise the verifier collects them using the
        /// ValidationDataRefsDetails bits. The last validity and reason are copied out, and an
        /// invalid result raises unless chain errors are ignored.
        /// </summary>
        public void AddValidationDataRefs() {
            try
            {
                if (mf_ConvertOldArchiveTimestamps)
                    _BulkProcessor.UpgradeToXAdESv141();
                SBXMLAdESIntf.TSBXAdESValidity vValidityV2;
                if (this.mf_IncludeKnownRevocationInfoToSignature)
                {
                    _BulkProcessor.AddCompleteCertificateRefs((SBCustomCertStorage.TElCustomCertStorage)GetKnownCertStorage(), 3, (SBXMLCore.TElXMLCustomFormatter)null);
                    // The bool argument is true only when bit 64 is set in the details; with the
                    // default 63 it is false.
                    _BulkProcessor.AddCompleteRevocationRefs((SBCRLStorage.TElCustomCRLStorage)GetKnownCRLStorage(), GetKnownOCSPStorage(), 3, ((64 & mf_ValidationDataRefsDetails) > 0), (SBXMLCore.TElXMLCustomFormatter)null);
                    vValidityV2 = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                } else
                    vValidityV2 = ((SBXMLAdESIntf.TElXAdESProcessor)_BulkProcessor).AddValidationDataRefs((SBX509.TElX509Certificate)null, mf_ValidationDataRefsDetails, 3, (SBXMLCore.TElXMLCustomFormatter)null);
                // Copied even when the known-storage path skipped chain validation, so these may
                // still hold values from an earlier check.
                FLastCertificateValidity = CryptoUtils.ValidityToInt(_BulkProcessor.LastCertificateValidity);
                FLastCertificateValidityReason = CryptoUtils.ReasonToInt(_BulkProcessor.LastCertificateValidityReason);
                if (vValidityV2 != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !FIgnoreChainValidationErrors)
                    Utils.RaiseError("Operation failed");
            }
            catch (SecureBlackboxException) { throw; }
            catch (Exception e) {
                // Library exceptions pass through unchanged; any other exception is wrapped with
                // "Operation failed".
                ExceptionUtils.Reraise(e, "Operation failed");
            }
            // Reached only when no exception escaped, so SignatureModified marks a completed
            // change.
            _SignatureModified = true;
        }

        /// <summary>
        /// Same pattern as AddValidationDataRefs, for certificate and revocation values. When the
        /// known storages are not used, the ValidationDataValuesDetails bits drive it.
        /// </summary>
        public void AddValidationDataValues() {
            try
            {
                if (mf_ConvertOldArchiveTimestamps)
                    _BulkProcessor.UpgradeToXAdESv141();
                SBXMLAdESIntf.TSBXAdESValidity vValidityV2;
                if (this.mf_IncludeKnownRevocationInfoToSignature)
                {
                    _BulkProcessor.AddCertificateValues((SBCustomCertStorage.TElCustomCertStorage)GetKnownCertStorage(), (SBXMLCore.TElXMLCustomFormatter)null);
                    _BulkProcessor.AddRevocationValues((SBCRLStorage.TElCustomCRLStorage)GetKnownCRLStorage(), GetKnownOCSPStorage(), (SBXMLCore.TElXMLCustomFormatter)null);
                    vValidityV2 = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                } else
                    vValidityV2 = _BulkProcessor.AddValidationDataValues((SBX509.TElX509Certificate)null, mf_ValidationDataValuesDetails, (SBXMLCore.TElXMLCustomFormatter)null);
                FLastCertificateValidity = CryptoUtils.ValidityToInt(_BulkProcessor.LastCertificateValidity);
                FLastCertificateValidityReason = CryptoUtils.ReasonToInt(_BulkProcessor.LastCertificateValidityReason);
                if (vValidityV2 != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !FIgnoreChainValidationErrors)
                    Utils.RaiseError("Operation failed");
            }
            catch (SecureBlackboxException) { throw; }
            catch (Exception e)
            {
                ExceptionUtils.Reraise(e, "Operation failed");
            }
            _SignatureModified = true;
        }

        /// <summary>
        /// Same pattern again, for the timestamps' validation data. It uses either the
        /// TimestampValidationDataDetails bits or, with the known-storage option, the three known
        /// storages and an empty string argument.
        /// </summary>
        public void AddTimestampValidationData() {
            try
            {
                if (mf_ConvertOldArchiveTimestamps)
                    _BulkProcessor.UpgradeToXAdESv141();
                SBXMLAdESIntf.TSBXAdESValidity vValidityV2;
                if (this.mf_IncludeKnownRevocationInfoToSignature)
                {
                    _BulkProcessor.AddTimestampValidationData((SBCustomCertStorage.TElCustomCertStorage)GetKnownCertStorage(), (SBCRLStorage.TElCustomCRLStorage)GetKnownCRLStorage(), GetKnownOCSPStorage(), "", (SBXMLCore.TElXMLCustomFormatter)null);
                    vValidityV2 = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                } else
                    vValidityV2 = _BulkProcessor.AddTimestampValidationData(mf_TimestampValidationDataDetails, (SBXMLCore.TElXMLCustomFormatter)null);
                FLastCertificateValidity = CryptoUtils.ValidityToInt(_BulkProcessor.LastCertificateValidity);
                FLastCertificateValidityReason = CryptoUtils.ReasonToInt(_BulkProcessor.LastCertificateValidityReason);
                if (vValidityV2 != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !FIgnoreChainValidationErrors)
                    Utils.RaiseError("Operation failed");
            }
            catch (SecureBlackboxException) { throw; }
            catch (Exception e)
            {
                ExceptionUtils.Reraise(e, "Operation failed");
            }
            _SignatureModified = true;
        }

        /// <summary>
        /// Steps the signature up one form at a time until TargetForm is reached. Forms 1 to 3 add
        /// a type-12 timestamp to reach 4, references give 5, type-14 and/or type-13 timestamps
        /// give 6, values give 7, and a type-7 timestamp follows. Example: from form 2 to target 6
        /// with ExtTimestampType 0, it adds 12, references, 14 and 13, then stops.
        /// </summary>
        public void UpgradeSignature(int TargetForm, string TimeServer, short ExtTimestampType) {
            short vTargetForm = XAdESUtils.IntToXAdESForm(TargetForm);
            short vCurrentForm = SBXMLAdES.__Global.XAdESFormToStandardForm(_BulkProcessor.XAdESForm);
            // The verifier's form is first converted to its standard form, so the ladder below
            // works on standard values. A target not above it returns with no change.
            if (!SBXMLAdES.__Global.XAdESFormGreaterThan(vTargetForm, vCurrentForm))
                return;
            if (mf_ConvertOldArchiveTimestamps)
                _BulkProcessor.UpgradeToXAdESv141();
            if ((vCurrentForm == 1) || (vCurrentForm == 2) || (vCurrentForm == 3)) {
                AddTimestamp(12, TimeServer);
                vCurrentForm = 4;
                if (!SBXMLAdES.__Global.XAdESFormGreaterThan(vTargetForm, vCurrentForm))
                    return;
            }
            if (vCurrentForm == 4) {
                // A MinValue moment, which is what an empty ValidationTime gives, is replaced by
                // the current UTC time before references are added.
                if ((_BulkProcessor != null) && SBUtils.__Global.DateTimeEquals(_BulkProcessor.ValidationMoment, System.DateTime.MinValue))
                    _BulkProcessor.ValidationMoment = SBUtils.__Global.UTCNow();
                AddValidationDataRefs();
                vCurrentForm = 5;
                if (!SBXMLAdES.__Global.XAdESFormGreaterThan(vTargetForm, vCurrentForm))
                    return;
            }
            if (vCurrentForm == 5) {
                // ExtTimestampType 0 adds both timestamps, 2 adds only type 14 and 1 adds only
                // type 13. Any other value adds neither, but the form still counts as 6.
                if ((ExtTimestampType == 2) || (ExtTimestampType == 0))
                    AddTimestamp(14, TimeServer);
                if ((ExtTimestampType == 1) || (ExtTimestampType == 0))
                    AddTimestamp(13, TimeServer);
                vCurrentForm = 6;
                if (!SBXMLAdES.__Global.XAdESFormGreaterThan(vTargetForm, vCurrentForm))
                    return;
            }
            if (vCurrentForm == 6) {
                AddValidationDataValues();
                vCurrentForm = 7;
                if (!SBXMLAdES.__Global.XAdESFormGreaterThan(vTargetForm, vCurrentForm))
                    return;
            }
            // Each step raises on failure, so the upgrade stops at the first failing step, and the
            // additions already made stay in the signature.
            if (vCurrentForm == 7)
                AddTimestamp(7, TimeServer);
        }

        /// <summary>
        /// Fills the counter-timestamp state from a CMS timestamp rather than from a verifier
        /// callback. A null timestamp, or one without signatures or info, hides the result and
        /// leaves the signer null. Otherwise the reused result is cleared, loaded and published,
        /// the signer is looked up in the timestamp and then in the known storage, and the
        /// timestamp type is recorded.
        /// </summary>
        public void LoadTimestampInfo(SBCMS.TElCMSTimestamp Timestamp) {
            object tmpRef = mf_CounterTimestampSigner;
            Utils.FreeAndNil(ref tmpRef);
            mf_CounterTimestampSigner = (CertificateHolder)tmpRef;
            if ((Timestamp == null) || (Timestamp.SignatureCount == 0) || (Timestamp.Info == null))
            {
                mf_ResidentCounterTimestampValidationResult = null;
                return;
            }
            this.pvt_ResidentCounterTimestampValidationResult.Clear();
            mf_ResidentCounterTimestampValidationResult = this.pvt_ResidentCounterTimestampValidationResult;
            this.pvt_ResidentCounterTimestampValidationResult.LoadFromInfo(Timestamp.Info);

            SBX509.TElX509Certificate vSigner = Timestamp.Info.GetSignerCertificate();

            if (vSigner == null)
                vSigner = Timestamp.Info.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)FKnownCertStorage);
            if (vSigner != null)
            {
                this.mf_CounterTimestampSigner = new CertificateHolder();
                vSigner.Clone((SBX509.TElX509Certificate)mf_CounterTimestampSigner.Certificate, false);
            }
            this.pvt_ResidentCounterTimestampValidationResult.SetTimestampType(Timestamp.TimestampType);
        }

        /// <summary>
        /// The bound verifier, or null. Whether this object owns it depends on how it was bound.
        /// </summary>
        public SBXMLAdESIntf.TElXAdESVerifier Verifier {
            get { return _BulkProcessor; }
        }

        /// <summary>
        /// Set by AddTimestamp and the three Add* data methods; the caller can reset it.
        /// </summary>
        public bool SignatureModified {
            get { return _SignatureModified; }
            set { _SignatureModified = value; }
        }

        public CertificateList Certificates {
            get { return FCertStorage; }
        }

        public CRLList CRLs {
            get { return FCRLs; }
        }

        public OCSPResponseList OCSPResponses {
            get { return FOCSPs; }
        }

        public CertificateHolder CounterTimestampSigner {
            get { return mf_CounterTimestampSigner; }
        }

        /// <summary>
        /// Null until a timestamp has been handled; otherwise the reused object, which the next
        /// timestamp overwrites.
        /// </summary>
        public TimestampInfo TimestampValidationResult {
            get { return mf_ResidentCounterTimestampValidationResult; }
        }

        /// <summary>
        /// The setter changes only the saved value. The getter returns that value only while no
        /// verifier is bound and the saved state has XAdES enabled.
        /// </summary>
        public bool LongTermVerified {
            get { return GetLongTermVerified(); }
            set { mf_LongTermVerified = value; }
        }

        /// <summary>
        /// Setting it affects only the saved state used while no verifier is bound.
        /// </summary>
        public bool XAdESEnabled {
            get { return GetXAdESEnabled(); }
            set { mf_XAdESEnabled = value; }
        }

        /// <summary>
        /// Assignment follows SetXAdESVersion, whose rules depend on whether a verifier is bound.
        /// </summary>
        public int XAdESVersion {
            get { return GetXAdESVersion(); }
            set { SetXAdESVersion(value); }
        }

        public int XAdESForm {
            get { return GetXAdESForm(); }
        }

        /// <summary>
        /// The setter writes the saved value, which is read only while unbound with XAdES saved as
        /// enabled; SigningTime works the same way.
        /// </summary>
        public string CertifiedSigningTime {
            get { return GetCertifiedSigningTime(); }
            set { mf_CertifiedSigningTime = value; }
        }

        public string SigningTime {
            get { return GetSigningTime(); }
            set { mf_SigningTime = value; }
        }

        public string LastArchivalTime {
            get { return GetLastArchivalTime(); }
        }

        /// <summary>
        /// String form of ValidationMoment. Assign it before binding, because
        /// SetupBulkProcessorFromConfig copies the moment to the verifier.
        /// </summary>
        public string ValidationTime {
            get { return GetValidationTime(); }
            set { SetValidationTime(value); }
        }

        /// <summary>
        /// Read-only DateTime view; it changes only through ValidationTime.
        /// </summary>
        public System.DateTime ValidationMoment {
            get { return FValidationMoment; }
        }

        public TSLChecker TSLSettings {
            get { return mf_TSLChecker; }
        }

        public string ProductionPlace {
            get { return this.mf_ProductionPlace; }
        }

        public string SigPolicyID {
            get { return this.mf_SigPolicyID; }
            set { this.mf_SigPolicyID = value; }
        }

        public string SigPolicyDescription {
            get { return this.mf_SigPolicyDescription; }
        }

        /// <summary>
        /// Assigning stores a clone of the array.
        /// </summary>
        public byte[] SigPolicyHash {
            get { return this.mf_SigPolicyHash; }
            set { SetSigPolicyHash(value); }
        }

        public string SigPolicyHashAlgorithm {
            get { return this.mf_SigPolicyHashAlgorithm; }
            set { this.mf_SigPolicyHashAlgorithm = value; }
        }

        public string SigPolicyURI {
            get { return this.mf_SigPolicyURI; }
            set { this.mf_SigPolicyURI = value; }
        }

        public string SigPolicyExplicitText {
            get { return this.mf_SigPolicyExplicitText; }
            set { this.mf_SigPolicyExplicitText = value; }
        }

        /// <summary>
        /// Comma-separated text form of SigPolicyNoticeNumbersArray.
        /// </summary>
        public string SigPolicyNoticeNumbers {
            get { return GetSigPolicyNoticeNumbers(); }
        }

        /// <summary>
        /// Returns and stores the array itself, without cloning, unlike SigPolicyHash.
        /// </summary>
        public int[] SigPolicyNoticeNumbersArray {
            get { return this.mf_SigPolicyNoticeNumbers; }
            set { this.mf_SigPolicyNoticeNumbers = value; }
        }

        public string SigPolicyNoticeOrganization {
            get { return this.mf_SigPolicyNoticeOrganization; }
            set { this.mf_SigPolicyNoticeOrganization = value; }
        }

        public string ClaimedRoleText {
            get { return mf_ClaimedRoleText; }
        }

        public string ClaimedRolesXML {
            get { return mf_ClaimedRolesList; }
        }

        public SBXMLAdES.TElXMLDataObjectFormatList DataObjectFormats {
            get { return mf_DataObjectFormats; }
        }

        public SBXMLAdES.TElXMLCommitmentTypeIndicationList CommitmentTypeIndications {
            get { return mf_CommitmentTypeIndication; }
        }

        /// <summary>
        /// Text view of the bit set. Assign it before AddValidationDataRefs or UpgradeSignature to
        /// change which references are added.
        /// </summary>
        public string ValidationDataRefsDetails {
            get { return GetValidationDataRefsDetails(); }
            set { SetValidationDataRefsDetails(value); }
        }

        public string ValidationDataValuesDetails {
            get { return GetValidationDataValuesDetails(); }
            set { SetValidationDataValuesDetails(value); }
        }

        public string TimestampValidationDataDetails {
            get { return GetTimestampValidationDataDetails(); }
            set { SetTimestampValidationDataDetails(value); }
        }

        /// <summary>
        /// Integer code read by AddTimestamp on each call.
        /// </summary>
        public int TimestampCanonicalizationMethod {
            get { return mf_TimestampCanonicalizationMethod; }
            set { mf_TimestampCanonicalizationMethod = value; }
        }

        /// <summary>
        /// When true, the Add* validation-data methods use the known certificate, CRL and OCSP
        /// storages instead of letting the verifier collect the data.
        /// </summary>
        public bool IncludeKnownRevocationInfoToSignature {
            get { return mf_IncludeKnownRevocationInfoToSignature; }
            set { mf_IncludeKnownRevocationInfoToSignature = value; }
        }

        /// <summary>
        /// Assignment checks non-empty names; an empty name means AddTimestamp uses its default.
        /// </summary>
        public string TspHashAlgorithm {
            get { return mf_TspHashAlgorithm; }
            set { SetTspHashAlgorithm(value); }
        }

        public string TspReqPolicy {
            get { return mf_TspReqPolicy; }
            set { SetTspReqPolicy(value); }
        }

        /// <summary>
        /// Handlers are combined with Delegate.Combine, so several can be attached, and they run in
        /// the order they were added.
        /// </summary>
        public void add_OnTimestampValidationStart(XAdESTimestampValidationStartEvent Value) {
            FOnTimestampValidationStart = (XAdESTimestampValidationStartEvent)Delegate.Combine(FOnTimestampValidationStart, Value);
        }

        public void add_OnTimestampValidationResult(XAdESTimestampValidationResultEvent Value) {
            FOnTimestampValidationResult = (XAdESTimestampValidationResultEvent)Delegate.Combine(FOnTimestampValidationResult, Value);
        }

        public void add_OnCertificateValidated(XAdESCertificateValidatedEvent Value) {
            FOnCertificateValidated = (XAdESCertificateValidatedEvent)Delegate.Combine(FOnCertificateValidated, Value);
        }

        public void add_OnStoreCertificate(XAdESStoreCertificateEvent Value) {
            FOnStoreCertificate = (XAdESStoreCertificateEvent)Delegate.Combine(FOnStoreCertificate, Value);
        }

        public void add_OnStoreCRL(XAdESStoreCRLEvent Value) {
            FOnStoreCRL = (XAdESStoreCRLEvent)Delegate.Combine(FOnStoreCRL, Value);
        }

        public void add_OnStoreOCSPResponse(XAdESStoreOCSPResponseEvent Value) {
            FOnStoreOCSPResponse = (XAdESStoreOCSPResponseEvent)Delegate.Combine(FOnStoreOCSPResponse, Value);
        }

        public void add_OnRetrieveCertificate(XAdESRetrieveCertificateEvent Value) {
            FOnRetrieveCertificate = (XAdESRetrieveCertificateEvent)Delegate.Combine(FOnRetrieveCertificate, Value);
        }

        public void add_OnRetrieveCRL(XAdESRetrieveCRLEvent Value) {
            FOnRetrieveCRL = (XAdESRetrieveCRLEvent)Delegate.Combine(FOnRetrieveCRL, Value);
        }

        public void add_OnRetrieveOCSPResponse(XAdESRetrieveOCSPResponseEvent Value) {
            FOnRetrieveOCSPResponse = (XAdESRetrieveOCSPResponseEvent)Delegate.Combine(FOnRetrieveOCSPResponse, Value);
        }

        public void add_OnTimestampRequest(TimestampRequestEvent Value) {
            FOnTimestampRequest = (TimestampRequestEvent)Delegate.Combine(FOnTimestampRequest, Value);
        }
    }
}
