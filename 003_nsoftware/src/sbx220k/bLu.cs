/*
 * Keeps the XAdES side of a signing component: it reads signature properties live from an attached
 * TElXAdESVerifier or, with none attached, answers from cached fields. p attaches a verifier and
 * runs I, which resets the caches, copies validation settings onto the verifier and subscribes the
 * Handle* methods, so later verifier work calls back into this object and on to the host delegates
 * held in the handler fields. k copies certificates, revocation data, policy, role and data-object
 * properties out of the verifier; h and c validate; u(int,string), r, g and the ladder in
 * X(int,string,short) add timestamps and validation data and set modified. I, u(int,string), r, g
 * and X use the verifier without a null test, so one must be attached first.
 */
namespace sbx220k {
    using System;
    using System.ComponentModel;
    using System.Dynamic;
    using System.IO;
    using System.Resources;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using SBXMLAdESIntf;
    using SBX509;
    using SBCertValidator;
    using SBPublicKeyCert;
    using SBCRL;
    using SBCRLStorage;
    using SBOCSPClient;
    using SBOCSPStorage;
    using SBCustomCertStorage;
    using SBXMLCore;
    using SBXMLSec;
    using SBXMLAdES;
    using SBTSPClient;
    using sbx220k;
    using SBRDN;
    using SBCertificateGenerator;
    using SBHTTPSClient;
    using SBHTTPTSPClient;
    using SBUtils;
    using SBBaseClasses;
    using SBDateUtils;
    using SBAttributes;
    using SBASN1Tree;
    using SBASN1;
    using SBPEM;
    using SBPersistence;
    using SBPDF;
    using SBCustomCertStorageObjectFactory;
    using SBStrUtils;
    using SBConstants;
    using SBASN1Template;

    /// <summary>
    /// The base class for XAdES primitives. 
    /// </summary>
    public class bLu : dX {
        
        #region Protected declarations
        
        #region Events
    
        /// <summary>
        /// Delegates for the host; rw, rH, rX, rE, rS and rK add to the first six with
        /// Delegate.Combine, and each Do* or Handle* method invokes one only when it is non-null.
        /// </summary>
        protected bLV timestampFoundHandler;

        /// <summary>
        /// Raised from HandleTimestampValidationResult through DoTimestampValidated with the result
        /// codes stored in timestampInfo.
        /// </summary>
        protected bLC timestampValidatedHandler;

        /// <summary>
        /// Raised by h after chain validation and by c, with the subject DN or an empty string plus
        /// the edo and edp results.
        /// </summary>
        protected bLO chainValidatedHandler;

        /// <summary>
        /// Called by the three HandleStore* methods with a kind code (1 certificate, 2 CRL, 3 OCSP
        /// response), the encoded bytes and a URI array the handler may edit in place.
        /// </summary>
        protected bLG storeElementHandler;

        /// <summary>
        /// Called by the HandleRetrieve* methods with the same kind codes and the URI, only after
        /// the first search of the local collection found no match.
        /// </summary>
        protected bLP elementNeededHandler;

        /// <summary>
        /// Called by HandleTimestampNeeded with this object and the request text; the handler
        /// answers by setting timestampResponse, for example through aR with the name
        /// "TimestampResponse".
        /// </summary>
        protected bLN timestampRequestHandler;

        /// <summary>
        /// Called with the name "RetrieveQualifyingProperties" and the URI; the answer is whatever
        /// qualifyingPropertiesContent holds once the call returns.
        /// </summary>
        protected bLA notificationHandler;

        /// <summary>
        /// When non-null, the Get* methods read live values from it and ignore the cached fields; p
        /// sets it, n and DG clear it.
        /// </summary>
        protected SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;

        /// <summary>
        /// When true, p, n and DG hand the verifier to jV.p before dropping their reference; p and
        /// n leave it false.
        /// </summary>
        protected bool ownsVerifier;

        /// <summary>
        /// Set to true when u(int,string), r or g reaches its end.
        /// </summary>
        protected bool modified;
        
        #endregion
        
        /// <summary>
        /// Filled by k from the verifier's extracted certificates, CRLs and OCSP responses and
        /// emptied by u(); DG hands them to jV.p.
        /// </summary>
        protected ZL certificates;
        
        protected ZS crls;
        
        protected ZT ocspResponses;
        
        /// <summary>
        /// Wraps a clone of the signer certificate of the timestamp last started or loaded by M;
        /// replaced each time, and null when no signer certificate was found.
        /// </summary>
        protected ZR timestampSignerCertificate;
        
        /// <summary>
        /// A single reusable record: it is reset with V() and refilled for each timestamp, so it
        /// only ever describes the latest one.
        /// </summary>
        protected dH timestampInfo;
        
        /// <summary>
        /// Points at timestampInfo while a timestamp is current and is null otherwise (after X(),
        /// after M with an unusable timestamp, and after DG); Ly returns it.
        /// </summary>
        protected dH currentTimestamp;
        
        protected System.DateTime validationMoment;

        /// <summary>
        /// This flag and the fields down to signingTime are the answers the getters give when no
        /// verifier is attached; q restores their defaults.
        /// </summary>
        protected bool xadesEnabled;
        
        /// <summary>
        /// Defaults to 3, and xadesForm to 2, both in the constructor and in q.
        /// </summary>
        protected short xadesVersion;
        
        protected short xadesForm;
        
        /// <summary>
        /// Pending upgrade request recorded by SetXAdESVersion(4) while no verifier is attached;
        /// u(int,string), r, g and X call UpgradeToXAdESv141 first when it is set.
        /// </summary>
        protected bool upgradeToV141;
        
        /// <summary>
        /// Only read by GetTimestamped when no verifier is attached.
        /// </summary>
        protected bool timestamped;

        protected string certifiedSigningTime;

        protected string signingTime;

        protected string auxiliaryText;
        
        protected string productionPlace;
        
        /// <summary>
        /// The policy fields are filled by k from the verifier's PolicyId and reset by u(); with no
        /// PolicyId they stay empty.
        /// </summary>
        protected string policyId;

        protected string policyDescription;

        /// <summary>
        /// Digest bytes copied from SigPolicyHash.DigestValue; jV.A() by default.
        /// </summary>
        protected byte[] policyHash;
        
        /// <summary>
        /// Either a hash-algorithm name mapped from the digest-method URI or, when that mapping
        /// throws, the raw URI itself.
        /// </summary>
        protected string policyHashAlgorithm;
        
        protected string policyUri;
        
        protected string policyExplicitText;
        
        /// <summary>
        /// Taken from the last user-notice qualifier k sees; a zero-length array when there is
        /// none.
        /// </summary>
        protected int[] policyNoticeNumbers;
        
        protected string policyNoticeOrganization;
        
        /// <summary>
        /// Text of the first claimed role only, set by d(roles) when that role's value is an
        /// element.
        /// </summary>
        protected string claimedRoleText;

        /// <summary>
        /// Built from the whole claimed-roles list by bYf.dK in d(roles).
        /// </summary>
        protected string claimedRolesXml;
        
        /// <summary>
        /// Filled by Assign from the verifier's signed data-object properties in k and cleared by
        /// u().
        /// </summary>
        protected SBXMLAdES.TElXMLDataObjectFormatList dataObjectFormats;
        
        protected SBXMLAdES.TElXMLCommitmentTypeIndicationList commitmentTypeIndications;
        
        /// <summary>
        /// Bit set passed to AddValidationDataRefs by r; defaults to 63. Bit 64 also picks the flag
        /// given to AddCompleteRevocationRefs, so with the default 63 that flag is false because 64
        /// &amp; 63 is 0.
        /// </summary>
        protected short validationDataRefsDetails;
        
        /// <summary>
        /// Bit set passed to AddValidationDataValues by g; defaults to 63.
        /// </summary>
        protected short validationDataValuesDetails;
        
        /// <summary>
        /// Defaults to 7 and is only read and written through its text property in this class.
        /// </summary>
        protected short timestampValidationDataDetails;
        
        /// <summary>
        /// Defaults to 1 and is converted by bYf.q into the verifier's
        /// TimestampCanonicalizationMethod before every timestamp added by u(int,string).
        /// </summary>
        protected int timestampCanonicalizationMethod;
        
        /// <summary>
        /// When true, r and g add references and values built from ((Zu)this).I(), E() and
        /// ((Zu)this).J() instead of letting the verifier gather validation data, and count the
        /// step as valid without a check.
        /// </summary>
        protected bool includeKnownRevocationInfo;

        /// <summary>
        /// Empty means u(int,string) uses the numeric algorithm id 28932; otherwise it must pass
        /// Zm.oX, which SetTspHashAlgorithm checks when the value is set.
        /// </summary>
        protected string tspHashAlgorithm;
        
        /// <summary>
        /// Stored as text; converted with StrToOID only when a timestamp is requested, so a bad
        /// value surfaces then.
        /// </summary>
        protected string tspReqPolicy;

        /// <summary>
        /// Cleared by HandleTimestampNeeded before the request event is raised and read back after
        /// it.
        /// </summary>
        protected string timestampResponse;

        /// <summary>
        /// Non-null only inside the validating branch of h; while set, the Before/After validation
        /// handlers leave the verifier's validator alone.
        /// </summary>
        protected SBCertValidator.TElX509CertificateValidator certificateValidator;

        protected SBXMLAdES.TElXMLQualifyingPropertiesReferenceList qualifyingPropertiesReferences;

        /// <summary>
        /// Cleared and then read back around the RetrieveQualifyingProperties notification; the
        /// host supplies external qualifying properties by setting it during that call.
        /// </summary>
        protected string qualifyingPropertiesContent;
        
        #region Methods
        
        /// <summary>
        /// The verifier's IsEnabled wins whenever a verifier is attached, even if xadesEnabled says
        /// otherwise.
        /// </summary>
        protected bool GetXAdESEnabled() {
            if (xadesVerifier != null)
                return xadesVerifier.IsEnabled;
            else
                return xadesEnabled;
        }
        
        /// <summary>
        /// Returns 0 whenever XAdES is off in the source that applies; otherwise the verifier's
        /// XAdESVersion, or the cached xadesVersion, is passed through bYf.M.
        /// </summary>
        protected int GetXAdESVersion() {
            if (xadesVerifier != null) {
                if (xadesVerifier.IsEnabled)
                    return bYf.M(xadesVerifier.XAdESVersion);
                else
                    return 0;
            }
            else if (xadesEnabled)
                return bYf.M(xadesVersion);
            else
                return 0;
        }
        
        /// <summary>
        /// Only an upgrade to version 4 is accepted. With no verifier the call only toggles
        /// upgradeToV141: with XAdES disabled LV() is 0, so u(4) sets the flag, a following u(3)
        /// clears it, and a second u(3) reaches the read-only error.
        /// </summary>
        protected void SetXAdESVersion(int version) {
            // Setting the version already reported does nothing, which also covers 0 while XAdES
            // is off.
            if (version == LV()) {
                return;
            }
            if ((xadesVerifier == null)) {
                if ((version == 4)) {
                    upgradeToV141 = true;
                    return;
                }
                if (upgradeToV141) {
                    upgradeToV141 = false;
                    return;
                }
                else
                    jV.n(1048580, "The property is read-only");
            }
            // With a verifier, any version other than 4 reaches the invalid-version error; 4
            // upgrades the verifier at once instead of deferring through the flag.
            if ((version != 4))
                jV.n(1048580, "Invalid XAdES version");
            try {
                xadesVerifier.UpgradeToXAdESv141();
            }
            catch (System.Exception e) {
                Hf.t(e, 1048580, "Invalid XAdES version");
            }
        }
        
        /// <summary>
        /// Counts any of the six kinds of timestamp the verifier reports; a single archive
        /// timestamp is enough to return true.
        /// </summary>
        protected bool GetTimestamped() {
            if (xadesVerifier != null) {
                if (xadesVerifier.IsEnabled)
                    return (((((((xadesVerifier.SignatureTimestampCount > 0) || (xadesVerifier.SigAndRefsTimestampCount > 0)) || (xadesVerifier.RefsOnlyTimestampCount > 0)) || (xadesVerifier.ArchiveTimestampCount > 0)) || (xadesVerifier.IndividualDataObjectsTimestampCount > 0)) || (xadesVerifier.AllDataObjectsTimestampCount > 0)));
                else
                    return false;
            }
            else if (xadesEnabled)
                return timestamped;
            else
                return false;
        }
        
        /// <summary>
        /// DateTime.MinValue from the verifier means no signing time and becomes an empty string; a
        /// real value is formatted by jV.E.
        /// </summary>
        protected string GetSigningTime() {
            if (xadesVerifier != null) {
                if ((xadesVerifier.IsEnabled && !(xadesVerifier.SigningTime.Equals(System.DateTime.MinValue))))
                    return jV.E(xadesVerifier.SigningTime);
                else
                    return "";
            }
            else if (xadesEnabled)
                return signingTime;
            else
                return "";
        }
        
        /// <summary>
        /// Same rule as GetSigningTime, applied to the certified signing time.
        /// </summary>
        protected string GetCertifiedSigningTime() {
            if (xadesVerifier != null) {
                if ((xadesVerifier.IsEnabled && !(xadesVerifier.CertifiedSigningTime.Equals(System.DateTime.MinValue))))
                    return jV.E(xadesVerifier.CertifiedSigningTime);
                else
                    return "";
            }
            else if (xadesEnabled)
                return certifiedSigningTime;
            else
                return "";
        }
        
        protected string GetValidationMomentText() {
            return jV.E(validationMoment);
        }
        
        /// <summary>
        /// Parsed by jV.W; reaches the verifier only at the next I, but c uses it at once.
        /// </summary>
        protected void SetValidationMomentText(string value) {
            validationMoment = jV.W(value);
        }
        
        /// <summary>
        /// Values for which jV.V holds are stored without checking; any other value is stored only
        /// if Zm.oX accepts it, and an exception from Zm.oX becomes the unsupported-hash error with
        /// the old value kept.
        /// </summary>
        protected void SetTspHashAlgorithm(string value) {
            if (jV.V(value)) {
                this.tspHashAlgorithm = value;
                return;
            }
            try {
                Zm.oX(value);
                this.tspHashAlgorithm = value;
            }
            catch (System.Exception) {
                jV.n(1048580, "Unsupported hash algorithm");
            }
        }
        
        /// <summary>
        /// The three details properties are kept as short bit sets and converted to and from text
        /// by paired bYf calls; each setter also hands its current value to the conversion.
        /// </summary>
        protected string GetValidationDataRefsDetails() {
            return bYf.dq(this.validationDataRefsDetails);
        }
        
        protected void SetValidationDataRefsDetails(string value) {
            this.validationDataRefsDetails = bYf.I(value, this.validationDataRefsDetails);
        }
        
        protected string GetValidationDataValuesDetails() {
            return bYf.dG(validationDataValuesDetails);
        }
        
        protected void SetValidationDataValuesDetails(string value) {
            validationDataValuesDetails = bYf.E(value, validationDataValuesDetails);
        }
        
        protected string GetTimestampValidationDataDetails() {
            return bYf.dY(timestampValidationDataDetails);
        }
        
        protected void SetTimestampValidationDataDetails(string value) {
            timestampValidationDataDetails = bYf.J(value, timestampValidationDataDetails);
        }
        
        /// <summary>
        /// The flags travel as bool arrays so a handler can change them in place;
        /// HandleTimestampValidationStart copies them back into its ref parameters afterwards.
        /// </summary>
        protected void DoTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyId, bool certificateFound, bool[] validateTimestamp, bool[] validateChain) {
            if ((timestampFoundHandler != null))
                timestampFoundHandler(issuerRDN, serialNumber, subjectKeyId, certificateFound, validateTimestamp, validateChain);
        }
        
        protected void DoTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyId, string validationTime, int validationResult, int chainValidationResult, int chainValidationDetails) {
            if ((timestampValidatedHandler != null))
                timestampValidatedHandler(issuerRDN, serialNumber, subjectKeyId, validationTime, validationResult, chainValidationResult, chainValidationDetails);
        }
        
        protected void DoChainValidated(string subjectRDN, int validationResult, int validationDetails) {
            if ((chainValidatedHandler != null))
                chainValidatedHandler(subjectRDN, validationResult, validationDetails);
        }
        
        /// <summary>
        /// Configures the validator the verifier is about to use, unless h has installed its own
        /// and configured it already; edn.E here is paired with edn.p in
        /// HandleAfterCertificateValidate, as it is in h and c.
        /// </summary>
        protected void HandleBeforeCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator) {
            if ((this.certificateValidator != null))
                return;
            this.E(validator);
            this.edn.E(validator);
            validator.LookupCRLByNameIfDPNotPresent = true;
        }
        
        /// <summary>
        /// Appends to edq rather than replacing it, so the logs of several validations in one
        /// verifier call accumulate; edo and edp hold only the last certificate's validity and
        /// reason.
        /// </summary>
        protected void HandleAfterCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason) {
            if ((this.certificateValidator != null))
                return;
            this.edq = (this.edq + validator.InternalLogger.Log.Text);
            this.edo = Zm.A(validity);
            this.edp = Zm.n(reason);
            this.edn.p(validator);
        }
        
        /// <summary>
        /// Prepares state for the timestamp the verifier is about to check and lets the host decide
        /// whether to validate it and its chain.
        /// </summary>
        protected void HandleTimestampValidationStart(object sender, SBTSPClient.TElClientTSPInfo info, int timestampType, ref bool validateTimestamp, ref bool validateChain) {
            // The previous signer-certificate holder is handed to jV.p and the field takes
            // whatever comes back before a new one is looked up.
            object freed = this.timestampSignerCertificate;
            jV.p(ref freed);
            this.timestampSignerCertificate = (ZR)freed;
            this.timestampInfo.V();
            this.currentTimestamp = this.timestampInfo;
            // The signer certificate is looked up first in the timestamp itself and then among the
            // certificates in D; a hit is cloned into a new ZR.
            SBX509.TElX509Certificate signerCertificate;
            if ((info != null)) {
                signerCertificate = info.GetSignerCertificate();
                if ((signerCertificate == null))
                    signerCertificate = info.GetSignerCertificate(this.D);
                if ((signerCertificate != null)) {
                    this.timestampSignerCertificate = new ZR();
                    signerCertificate.Clone(this.timestampSignerCertificate.H, false);
                }
                this.timestampInfo.A(info);
            }
            this.timestampInfo.o = bYf.p(timestampType);
            // jV.js wraps each flag in an array for the event and jV.jo reads it back, so the ref
            // parameters carry the handler's choice to the verifier.
            System.Boolean[] validateTimestampFlag = jV.js(validateTimestamp);
            System.Boolean[] validateChainFlag = jV.js(validateChain);
            if ((info != null))
                this.DoTimestampFound(info.GetSignerIssuerRDN(), info.GetSignerSerialNumber(), info.GetSignerSubjectKeyIdentifier(), ( timestampSignerCertificate != null ), validateTimestampFlag, validateChainFlag);
            else
                this.DoTimestampFound("", jV.A(), jV.A(), ( timestampSignerCertificate != null ), validateTimestampFlag, validateChainFlag);
            validateTimestamp = jV.jo(validateTimestampFlag);
            validateChain = jV.jo(validateChainFlag);
            // The second lookup comes after the event, so it sees whatever state the handler left;
            // it runs only when no certificate was found, there is timestamp info, and D's count
            // differs from ecj's, after ((Zu)this).V().
            if (((( timestampSignerCertificate == null ) && ( info != null )) && !(( this.D.Count == this.ecj.get_Count() )))) {
                ((Zu)(this)).V();
                signerCertificate = info.GetSignerCertificate(this.D);
                if ((signerCertificate != null)) {
                    this.timestampSignerCertificate = new ZR();
                    signerCertificate.Clone(this.timestampSignerCertificate.H, false);
                }
            }
        }
        
        /// <summary>
        /// The result code is 0 for a valid signature, 2 for an invalid one with timestamp info,
        /// and 4 when there was no info at all.
        /// </summary>
        protected void HandleTimestampValidationResult(object sender, SBTSPClient.TElClientTSPInfo info, int timestampType, bool signatureValid, SBX509.TSBCertificateValidity validity, int reason) {
            if (signatureValid)
                this.timestampInfo.l_ = 0;
            else if ((info != null))
                this.timestampInfo.l_ = 2;
            else
                this.timestampInfo.l_ = 4;
            this.timestampInfo.R = Zm.A(validity);
            this.timestampInfo.bT(Zm.n(reason));
            // When h's own validator is in use, its log is attached to the timestamp record and
            // then reset so the next timestamp starts with an empty log.
            if ((this.certificateValidator != null)) {
                this.timestampInfo.bW(this.certificateValidator.InternalLogger.Log.Text);
                this.certificateValidator.InternalLogger.Reset();
            }
            // Without info, the event gets an empty issuer and jV.A() for the serial number and
            // key identifier, as in the start handler.
            if ((info != null))
                this.DoTimestampValidated(info.GetSignerIssuerRDN(), info.GetSignerSerialNumber(), info.GetSignerSubjectKeyIdentifier(), this.timestampInfo.oR(), this.timestampInfo.l_, this.timestampInfo.R, this.timestampInfo.oX());
            else
                this.DoTimestampValidated("", jV.A(), jV.A(), this.timestampInfo.oR(), this.timestampInfo.l_, this.timestampInfo.R, this.timestampInfo.oX());
        }
        
        /// <summary>
        /// Offers the certificate bytes to the host as kind 1; the URI list is split by jV.ji, may
        /// be edited by the handler, and is joined by jV.jx back into the ref parameter, so with no
        /// handler it still round-trips through those two calls.
        /// </summary>
        protected void HandleStoreCertificate(object sender, SBX509.TElX509Certificate certificate, ref string uris) {
            if ((certificate == null))
                return;
            byte[] data = certificate.CertificateBinary;
            string[] uriList = jV.ji(uris);
            if ((storeElementHandler != null))
                storeElementHandler(1, data, uriList);
            uris = jV.jx(uriList);
        }
        
        /// <summary>
        /// Same flow as HandleStoreCertificate with kind 2 and the bytes from SaveToBuffer.
        /// </summary>
        protected void HandleStoreCRL(object sender, SBCRL.TElAbstractCRL crl, ref string uris) {
            if ((crl == null))
                return;
            byte[] data = crl.SaveToBuffer();
            string[] uriList = jV.ji(uris);
            if ((storeElementHandler != null))
                storeElementHandler(2, data, uriList);
            uris = jV.jx(uriList);
        }
        
        /// <summary>
        /// Serializes in two passes: the first Save runs with a null buffer and size 0, and the
        /// size it reports sizes the buffer for the second; SetLength after each pass sets the
        /// array to the size reported.
        /// </summary>
        protected void HandleStoreOCSPResponse(object sender, SBOCSPClient.TElOCSPResponse response, ref string uris) {
            byte[] data = null;
            if ((response == null))
                return;
            int size = 0;
            response.Save(ref data, 0, ref size);
            SBUtils.__Global.SetLength(ref data, size);
            response.Save(ref data, 0, ref size);
            SBUtils.__Global.SetLength(ref data, size);
            string[] uriList = jV.ji(uris);
            if ((storeElementHandler != null))
                storeElementHandler(3, data, uriList);
            uris = jV.jx(uriList);
        }
        
        /// <summary>
        /// Looks for a certificate matching certId in D; on a miss it notifies the host (kind 1),
        /// and if ecj's count then differs from D's it calls ((Zu)this).V() and searches D again.
        /// freeObject stays false because the returned object remains in D.
        /// </summary>
        protected void HandleRetrieveCertificate(object sender, string uri, SBXMLAdES.TElXMLCertID certId, ref SBX509.TElX509Certificate certificate, ref bool freeObject) {
            certificate = null;
            freeObject = false;
            // The do-while covers indexes 0 to Count-1: with 3 certificates upper becomes 2, then
            // 3, so 0, 1 and 2 are tried; with none, upper is -1 and the loop is skipped.
            int upper = (this.D.Count - 1);
            int index = 0;
            if ((index <= upper)) {
                upper = upper + 1;
                do {
                    if (certId.IsMatch(this.D[index])) {
                        certificate = this.D[index];
                        return;
                    }
                    index = index + 1;
                } while (!(index == upper));
            }
            if ((elementNeededHandler != null))
                elementNeededHandler(1, uri);
            // Equal counts mean a second pass would see the same list, so the result stays null.
            if ((this.ecj.get_Count() == this.D.Count))
                return;
            ((Zu)(this)).V();
            upper = (this.D.Count - 1);
            index = 0;
            if ((index <= upper)) {
                upper = upper + 1;
                do {
                    if (certId.IsMatch(this.D[index])) {
                        certificate = this.D[index];
                        return;
                    }
                    index = index + 1;
                } while (!(index == upper));
            }
        }
        
        /// <summary>
        /// Same two-pass search as HandleRetrieveCertificate, for the V2 form of the certificate
        /// identifier.
        /// </summary>
        protected void HandleRetrieveCertificateV2(object sender, string uri, SBXMLAdES.TElXMLCertIDV2 certId, ref SBX509.TElX509Certificate certificate, ref bool freeObject) {
            certificate = null;
            freeObject = false;
            int upper = (this.D.Count - 1);
            int index = 0;
            if ((index <= upper)) {
                upper = upper + 1;
                do {
                    if (certId.IsMatch(this.D[index])) {
                        certificate = this.D[index];
                        return;
                    }
                    index = index + 1;
                } while (!(index == upper));
            }
            if ((elementNeededHandler != null))
                elementNeededHandler(1, uri);
            if ((this.ecj.get_Count() == this.D.Count))
                return;
            ((Zu)(this)).V();
            upper = (this.D.Count - 1);
            index = 0;
            if ((index <= upper)) {
                upper = upper + 1;
                do {
                    if (certId.IsMatch(this.D[index])) {
                        certificate = this.D[index];
                        return;
                    }
                    index = index + 1;
                } while (!(index == upper));
            }
        }
        
        /// <summary>
        /// Two-pass search over ecr for the CRL reference, with kind 2 and ((Zu)this).q() between
        /// the passes when the ecl and ecr counts differ.
        /// </summary>
        protected void HandleRetrieveCRL(object sender, string uri, SBXMLAdES.TElXMLCRLRef crlRef, ref SBCRL.TElAbstractCRL crl, ref bool freeObject) {
            crl = null;
            freeObject = false;
            int upper = (this.ecr.Count - 1);
            int index = 0;
            if ((index <= upper)) {
                upper = upper + 1;
                do {
                    if (crlRef.IsMatch(this.ecr[index])) {
                        crl = this.ecr[index];
                        return;
                    }
                    index = index + 1;
                } while (!(index == upper));
            }
            if ((elementNeededHandler != null))
                elementNeededHandler(2, uri);
            if ((this.ecl.get_Count() == this.ecr.Count))
                return;
            ((Zu)(this)).q();
            upper = (this.ecr.Count - 1);
            index = 0;
            if ((index <= upper)) {
                upper = upper + 1;
                do {
                    if (crlRef.IsMatch(this.ecr[index])) {
                        crl = this.ecr[index];
                        return;
                    }
                    index = index + 1;
                } while (!(index == upper));
            }
        }
        
        /// <summary>
        /// Two-pass search over ecs for the OCSP reference, with kind 3 and this.Y() between the
        /// passes when the ecn and ecs counts differ.
        /// </summary>
        protected void HandleRetrieveOCSPResponse(object sender, string uri, SBXMLAdES.TElXMLOCSPRef ocspRef, ref SBOCSPClient.TElOCSPResponse response, ref bool freeObject) {
            response = null;
            freeObject = false;
            int upper = (this.ecs.Count - 1);
            int index = 0;
            if ((index <= upper)) {
                upper = upper + 1;
                do {
                    if (ocspRef.IsMatch(this.ecs[index])) {
                        response = this.ecs[index];
                        return;
                    }
                    index = index + 1;
                } while (!(index == upper));
            }
            if ((elementNeededHandler != null))
                elementNeededHandler(3, uri);
            if ((this.ecn.get_Count() == this.ecs.Count))
                return;
            this.Y();
            upper = (this.ecs.Count - 1);
            index = 0;
            if ((index <= upper)) {
                upper = upper + 1;
                do {
                    if (ocspRef.IsMatch(this.ecs[index])) {
                        response = this.ecs[index];
                        return;
                    }
                    index = index + 1;
                } while (!(index == upper));
            }
        }
        
        /// <summary>
        /// Asks the host for external qualifying properties and parses what it supplies; when jV.V
        /// holds for the content afterwards, document and element are returned unchanged.
        /// </summary>
        protected void HandleRetrieveQualifyingProperties(object sender, string uri, ref SBXMLCore.TElXMLDOMDocument document, ref SBXMLCore.TElXMLDOMElement element, ref bool freeObject) {
            this.qualifyingPropertiesContent = "";
            if ((notificationHandler != null))
                notificationHandler("RetrieveQualifyingProperties", uri);
            if (jV.V(this.qualifyingPropertiesContent))
                return;
            document = new SBXMLCore.TElXMLDOMDocument();
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            byte[] data;
            object freed;
            try {
                // The text is encoded as UTF-8, written to the stream and the stream rewound to
                // position 0 so LoadFromStream starts at the first byte written.
                data = SBStrUtils.__Global.StrToUTF8(this.qualifyingPropertiesContent);
                stream.Write(data, 0, ((data != null) ? data.Length : 0));
                stream.Position = 0L;
                document.LoadFromStream(stream, "utf-8", true);
            }
            catch (System.Exception) {
                // On a parse failure the document goes to jV.p and the variable takes whatever
                // comes back; only a non-null result is returned.
                freed = document;
                jV.p(ref freed);
                document = (SBXMLCore.TElXMLDOMDocument)freed;
            }
            freed = stream;
            jV.p(ref freed);
            stream = (System.IO.MemoryStream)freed;
            // freeObject is true here because the document was created in this method and is
            // handed to the caller together with its root element.
            if ((document != null)) {
                element = document.DocumentElement;
                freeObject = true;
            }
        }
        
        /// <summary>
        /// Bridges the file-based TSP client to the host: the whole request stream is read from
        /// position 0 into an array sized by its Length cast to int, turned into text by jV.f, and
        /// raised through timestampRequestHandler.
        /// </summary>
        protected void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success) {
            byte[] requestData = null;
            success = false;
            SBUtils.__Global.SetLength(ref requestData, ((int)(request.Length)));
            request.Position = 0L;
            request.Read(requestData, 0, ((requestData != null) ? requestData.Length : 0));
            string requestText = jV.f(requestData, 0, ((requestData != null) ? requestData.Length : 0));
            // Cleared first so a response left over from an earlier request is not reused.
            this.timestampResponse = "";
            if ((timestampRequestHandler != null))
                timestampRequestHandler(this, requestText);
            // success becomes true only after jV.jf converts the response and the write completes;
            // any exception leaves it false and is not rethrown.
            if ((((this.timestampResponse != null) ? this.timestampResponse.Length : 0) > 0)) {
                try {
                    byte[] responseData = jV.jf(this.timestampResponse);
                    response.Write(responseData, 0, ((responseData != null) ? responseData.Length : 0));
                    success = true;
                }
                catch (System.Exception) {
                }
            }
        }
        #endregion
        
        #region Constructors and destructors
        /// <summary>
        /// Defaults: no verifier, XAdES off at version 3 and form 2, refs and values detail bits
        /// 63, timestamp validation bits 7 and canonicalization method 1.
        /// </summary>
        public bLu() : 
                base() {
            this.edh = false;
            this.xadesVerifier = null;
            this.ownsVerifier = false;
            this.modified = false;
            this.certificates = new ZL();
            this.crls = new ZS();
            this.ocspResponses = new ZT();
            this.timestampSignerCertificate = null;
            this.timestampInfo = new dH();
            this.currentTimestamp = null;
            this.validationMoment = jV.X();
            this.certificateValidator = null;
            this.xadesEnabled = false;
            this.xadesVersion = ((short)(3));
            this.xadesForm = ((short)(2));
            this.upgradeToV141 = false;
            this.timestamped = false;
            this.certifiedSigningTime = "";
            this.signingTime = "";
            this.auxiliaryText = "";
            this.tspHashAlgorithm = "";
            this.tspReqPolicy = "";
            this.productionPlace = "";
            this.policyId = "";
            this.policyDescription = "";
            this.policyHash = jV.A();
            this.policyHashAlgorithm = "";
            this.policyUri = "";
            this.policyExplicitText = "";
            this.policyNoticeNumbers = new int[0];
            this.claimedRoleText = "";
            this.claimedRolesXml = "";
            this.dataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
            this.commitmentTypeIndications = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
            this.qualifyingPropertiesReferences = new SBXMLAdES.TElXMLQualifyingPropertiesReferenceList();
            this.qualifyingPropertiesContent = "";
            this.validationDataRefsDetails = ((short)(63));
            this.validationDataValuesDetails = ((short)(63));
            this.timestampValidationDataDetails = ((short)(7));
            this.timestampCanonicalizationMethod = 1;
            this.includeKnownRevocationInfo = false;
        }

        /// <summary>
        /// Each created object is handed to jV.p and the field takes back the result, the verifier
        /// only when ownsVerifier is set; the validator and current-timestamp references are simply
        /// dropped, and base.DG() runs last.
        /// </summary>
        public override void DG() {
            object freed;
            if (this.ownsVerifier) {
                freed = this.xadesVerifier;
                jV.p(ref freed);
                this.xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)freed;
            }
            this.xadesVerifier = null;
            freed = this.dataObjectFormats;
            jV.p(ref freed);
            this.dataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)freed;
            freed = this.commitmentTypeIndications;
            jV.p(ref freed);
            this.commitmentTypeIndications = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)freed;
            freed = this.qualifyingPropertiesReferences;
            jV.p(ref freed);
            this.qualifyingPropertiesReferences = (SBXMLAdES.TElXMLQualifyingPropertiesReferenceList)freed;
            freed = this.certificates;
            jV.p(ref freed);
            this.certificates = (ZL)freed;
            freed = this.crls;
            jV.p(ref freed);
            this.crls = (ZS)freed;
            freed = this.ocspResponses;
            jV.p(ref freed);
            this.ocspResponses = (ZT)freed;
            freed = this.timestampSignerCertificate;
            jV.p(ref freed);
            this.timestampSignerCertificate = (ZR)freed;
            freed = this.timestampInfo;
            jV.p(ref freed);
            this.timestampInfo = (dH)freed;
            this.currentTimestamp = null;
            this.certificateValidator = null;
            base.DG();
        }
        #endregion
        
        #region Public declarations
        
        #region Properties

        /// <summary>
        /// Adds this class's names to the base list; the bYf.dn, dw and dV tests cover the indexed
        /// names for data-object formats, commitment type indications and qualifying-property
        /// references.
        /// </summary>
        public override bool DN(string name) {
            return (base.DN(name) || jV.Y(name, "ValidationDataRefsDetails") || jV.Y(name, "ValidationDataValuesDetails") || jV.Y(name, "TimestampValidationDataDetails") || jV.Y(name, "TimestampCanonicalizationMethod") || jV.Y(name, "UseDefaultTSLs") || jV.Y(name, "CustomTSLs") || jV.Y(name, "TspHashAlgorithm") || jV.Y(name, "TspReqPolicy") || jV.Y(name, "TimestampResponse") || jV.Y(name, "IncludeKnownRevocationInfoToSignature") || jV.Y(name, "QualifyingPropertiesContent") || jV.Y(name, "ProductionPlace") || jV.Y(name, "SigPolicyID") || jV.Y(name, "SigPolicyDescription") || jV.Y(name, "SigPolicyHash") || jV.Y(name, "SigPolicyHashAlgorithm") || jV.Y(name, "SigPolicyURI") || jV.Y(name, "SigPolicyExplicitText") || jV.Y(name, "SigPolicyNoticeNumbers") || jV.Y(name, "SigPolicyNoticeOrganization") || jV.Y(name, "ClaimedRoleText") || jV.Y(name, "ClaimedRolesXML") || bYf.dn(name) || bYf.dw(name) || bYf.dV(name));
        }
        
        /// <summary>
        /// Every value is rendered through jW.CJ.q().Dx; names not listed here go to base.Da.
        /// </summary>
        public override string Da(string name) {
            if (jV.Y(name, "ProductionPlace"))
                return jW.CJ.q().Dx(this.LM());
            else if (jV.Y(name, "SigPolicyID"))
                return jW.CJ.q().Dx(this.Lf());
            else if (jV.Y(name, "SigPolicyDescription"))
                return jW.CJ.q().Dx(this.Ls());
            else if (jV.Y(name, "SigPolicyHash"))
                return jW.CJ.q().Dx(this.Lu());
            else if (jV.Y(name, "SigPolicyHashAlgorithm"))
                return jW.CJ.q().Dx(this.Lq());
            else if (jV.Y(name, "SigPolicyURI"))
                return jW.CJ.q().Dx(this.LX());
            else if (jV.Y(name, "SigPolicyExplicitText"))
                return jW.CJ.q().Dx(this.LI());
            else if (jV.Y(name, "SigPolicyNoticeNumbers"))
                return jW.CJ.q().Dx(this.Ln());
            else if (jV.Y(name, "SigPolicyNoticeOrganization"))
                return jW.CJ.q().Dx(this.LP());
            else if (jV.Y(name, "ClaimedRoleText"))
                return jW.CJ.q().Dx(this.claimedRoleText);
            else if (jV.Y(name, "ClaimedRolesXML"))
                return jW.CJ.q().Dx(this.claimedRolesXml);
            else if (bYf.dn(name))
                return jW.CJ.q().Dx(bYf.n(this.dataObjectFormats, name));
            else if (bYf.dw(name))
                return jW.CJ.q().Dx(bYf.V(this.commitmentTypeIndications, name));
            else if (bYf.dV(name))
                return jW.CJ.q().Dx(bYf.q(this.qualifyingPropertiesReferences, name));
            else if (jV.Y(name, "ValidationDataRefsDetails"))
                return jW.CJ.q().Dx(this.Lk());
            else if (jV.Y(name, "ValidationDataValuesDetails"))
                return jW.CJ.q().Dx(this.Lr());
            else if (jV.Y(name, "TimestampValidationDataDetails"))
                return jW.CJ.q().Dx(this.Le());
            else if (jV.Y(name, "TimestampCanonicalizationMethod"))
                return jW.CJ.q().Dx(this.timestampCanonicalizationMethod);
            else if (jV.Y(name, "TspHashAlgorithm"))
                return jW.CJ.q().Dx(this.Lg());
            else if (jV.Y(name, "TspReqPolicy"))
                return jW.CJ.q().Dx(this.Lz());
            else if (jV.Y(name, "TimestampResponse"))
                return jW.CJ.q().Dx(this.timestampResponse);
            else if (jV.Y(name, "IncludeKnownRevocationInfoToSignature"))
                return jW.CJ.q().Dx(this.LB());
            else if (jV.Y(name, "QualifyingPropertiesContent"))
                return jW.CJ.q().Dx(this.qualifyingPropertiesContent);
            else
                return base.Da(name);
        }
        
        /// <summary>
        /// Only some of the readable names can be set here; the policy, production-place and role
        /// names fall through to base.aR. TimestampCanonicalizationMethod is converted by Dv and
        /// IncludeKnownRevocationInfoToSignature by DQ, the others by Dj.
        /// </summary>
        public override void aR(string name, string value) {
            if (jV.Y(name, "ValidationDataRefsDetails"))
                this.Y(jW.CJ.q().Dj(value));
            else if (jV.Y(name, "ValidationDataValuesDetails"))
                this.Z(jW.CJ.q().Dj(value));
            else if (jV.Y(name, "TimestampValidationDataDetails"))
                this.rt(jW.CJ.q().Dj(value));
            else if (jV.Y(name, "TimestampCanonicalizationMethod"))
                this.timestampCanonicalizationMethod = jW.CJ.q().Dv(value);
            else if (jV.Y(name, "TspHashAlgorithm"))
                this.rg(jW.CJ.q().Dj(value));
            else if (jV.Y(name, "TspReqPolicy"))
                this.rA(jW.CJ.q().Dj(value));
            else if (jV.Y(name, "TimestampResponse"))
                this.timestampResponse = jW.CJ.q().Dj(value);
            else if (jV.Y(name, "IncludeKnownRevocationInfoToSignature"))
                this.rN(jW.CJ.q().DQ(value));
            else if (jV.Y(name, "QualifyingPropertiesContent"))
                this.qualifyingPropertiesContent = jW.CJ.q().Dj(value);
            else
                base.aR(name, value);
        }
        #endregion
        
        #region Methods
        
        /// <summary>
        /// Clears everything k extracts, so k starts from empty; the verifier itself is untouched.
        /// </summary>
        public void u() {
            this.certificates.Clear();
            this.crls.Clear();
            this.ocspResponses.Clear();
            this.productionPlace = "";
            this.policyId = "";
            this.policyDescription = "";
            this.policyHash = jV.A();
            this.policyHashAlgorithm = "";
            this.policyUri = "";
            this.policyExplicitText = "";
            this.policyNoticeNumbers = new int[0];
            this.policyNoticeOrganization = "";
            this.claimedRoleText = "";
            this.claimedRolesXml = "";
            this.dataObjectFormats.Clear();
            this.commitmentTypeIndications.Clear();
            this.qualifyingPropertiesReferences.Clear();
            this.qualifyingPropertiesContent = "";
        }
        
        /// <summary>
        /// Restores the fallback values to the constructor defaults.
        /// </summary>
        public void q() {
            this.xadesEnabled = false;
            this.xadesVersion = ((short)(3));
            this.xadesForm = ((short)(2));
            this.timestamped = false;
            this.certifiedSigningTime = "";
            this.signingTime = "";
            this.auxiliaryText = "";
        }
        
        /// <summary>
        /// Clears the timestamp state; the record in timestampInfo is reset and kept, only the
        /// current pointer becomes null.
        /// </summary>
        public void X() {
            object freed = this.timestampSignerCertificate;
            jV.p(ref freed);
            this.timestampSignerCertificate = (ZR)freed;
            this.timestampInfo.V();
            this.currentTimestamp = null;
        }
        
        /// <summary>
        /// Starts every attachment from cleared state, then pushes the inherited settings ecv, ect,
        /// ecw and ecy to the verifier and subscribes all handlers; each call subscribes again with
        /// +=.
        /// </summary>
        public void I() {
            this.u();
            this.q();
            this.d();
            this.X();
            // When jV.s holds for the stored moment, DateTime.MinValue is passed, which X treats
            // as unset and replaces with the current UTC time before adding references.
            if (jV.s(validationMoment))
                xadesVerifier.ValidationMoment = System.DateTime.MinValue;
            else
                xadesVerifier.ValidationMoment = this.validationMoment;
            xadesVerifier.OfflineMode = this.ecv;
            xadesVerifier.GracePeriod = this.ect;
            xadesVerifier.ForceCompleteChainValidation = this.ecw;
            xadesVerifier.IgnoreChainValidationErrors = this.ecy;
            xadesVerifier.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(this.HandleBeforeCertificateValidate);
            xadesVerifier.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(this.HandleAfterCertificateValidate);
            xadesVerifier.OnTimestampValidationStart += new SBXMLAdESIntf.TSBXAdESTimestampValidationStartEvent(this.HandleTimestampValidationStart);
            xadesVerifier.OnTimestampValidationResult += new SBXMLAdESIntf.TSBXAdESTimestampValidationResultEvent(this.HandleTimestampValidationResult);
            xadesVerifier.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(this.HandleStoreCertificate);
            xadesVerifier.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(this.HandleStoreCRL);
            xadesVerifier.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(this.HandleStoreOCSPResponse);
            xadesVerifier.OnRetrieveCertificate += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateEvent(this.HandleRetrieveCertificate);
            xadesVerifier.OnRetrieveCertificateV2 += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateV2Event(this.HandleRetrieveCertificateV2);
            xadesVerifier.OnRetrieveCRL += new SBXMLAdESIntf.TSBXAdESRetrieveCRLEvent(this.HandleRetrieveCRL);
            xadesVerifier.OnRetrieveOCSPResponse += new SBXMLAdESIntf.TSBXAdESRetrieveOCSPResponseEvent(this.HandleRetrieveOCSPResponse);
            xadesVerifier.OnRetrieveQualifyingProperties += new SBXMLAdESIntf.TSBXAdESRetrieveQualifyingPropertiesEvent(this.HandleRetrieveQualifyingProperties);
        }
        
        /// <summary>
        /// An owned previous verifier goes to jV.p first; the new one is not owned, so the caller
        /// keeps responsibility for it.
        /// </summary>
        public void p(SBXMLAdESIntf.TElXAdESVerifier verifier) {
            if (this.ownsVerifier) {
                object freed = this.xadesVerifier;
                jV.p(ref freed);
                this.xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)freed;
            }
            this.ownsVerifier = false;
            this.xadesVerifier = verifier;
            this.I();
        }
        
        public void n() {
            if (this.ownsVerifier) {
                object freed = this.xadesVerifier;
                jV.p(ref freed);
                this.xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)freed;
            }
            this.xadesVerifier = null;
            this.ownsVerifier = false;
        }
        
        /// <summary>
        /// Returns true only when the verifier reports xsvValid. With neither timestamps nor chains
        /// to validate, no validator is created; otherwise a fresh validator is configured,
        /// attached for the single Validate call, then detached and handed to jV.p in finally even
        /// if Validate throws.
        /// </summary>
        public bool h(bool validateTimestamps, bool validateChain) {
            int details = 0;
            bool result;
            if (((this.xadesVerifier == null) || !(this.xadesVerifier.IsEnabled))) {
                result = false;
                return result;
            }
            if (((!(validateTimestamps) && !(validateChain)))) {
                SBXMLAdESIntf.TSBXAdESValidity validity = this.xadesVerifier.Validate(null, validateTimestamps, validateChain, ref details);
                result = ((int)(validity) == ((int)(SBXMLAdESIntf.TSBXAdESValidity.xsvValid)));
                return result;
            }
            this.certificateValidator = new SBCertValidator.TElX509CertificateValidator();
            try {
                this.edn.E(this.certificateValidator);
                this.E(this.certificateValidator);
                this.certificateValidator.LookupCRLByNameIfDPNotPresent = true;
                this.xadesVerifier.CertificateValidator = this.certificateValidator;
                SBXMLAdESIntf.TSBXAdESValidity validity = this.xadesVerifier.Validate(null, validateTimestamps, validateChain, ref details);
                result = ((int)(validity) == ((int)(SBXMLAdESIntf.TSBXAdESValidity.xsvValid)));
                // Results come from the verifier's last certificate validity and the validator's
                // log, and are reported via DoChainValidated with the signer's DN, or an empty
                // string when no signer certificate is found.
                this.edo = Zm.A(this.xadesVerifier.LastCertificateValidity);
                this.edp = Zm.n(this.xadesVerifier.LastCertificateValidityReason);
                this.edq = this.certificateValidator.InternalLogger.Log.Text;
                SBX509.TElX509Certificate signerCertificate = this.xadesVerifier.GetSignerCertificate();
                if ((signerCertificate != null))
                    this.DoChainValidated(signerCertificate.SubjectRDN.SaveToDNString(), this.edo, this.edp);
                else
                    this.DoChainValidated("", this.edo, this.edp);
            }
            finally {
                this.xadesVerifier.CertificateValidator = null;
                this.edn.p(this.certificateValidator);
                object freed = this.certificateValidator;
                jV.p(ref freed);
                this.certificateValidator = (SBCertValidator.TElX509CertificateValidator)freed;
            }
            return result;
        }
        
        /// <summary>
        /// Validates one certificate against the given storage at validationMoment, with ecw as the
        /// third Validate argument, and reports through DoChainValidated; a null certificate raises
        /// the event with the previous edo and edp values instead.
        /// </summary>
        public void c(SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage storage) {
            SBX509.TSBCertificateValidity validity = default(SBX509.TSBCertificateValidity);
            int reason = 0;
            if ((certificate == null)) {
                this.DoChainValidated("", this.edo, this.edp);
                return;
            }
            SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
            try {
                this.edn.E(validator);
                this.E(validator);
                validator.LookupCRLByNameIfDPNotPresent = true;
                validator.Validate(certificate, storage, this.ecw, this.validationMoment, ref validity, ref reason);
                this.edo = Zm.A(validity);
                this.edp = Zm.n(reason);
                this.edq = validator.InternalLogger.Log.Text;
                this.DoChainValidated(certificate.SubjectRDN.SaveToDNString(), this.edo, this.edp);
            }
            finally {
                this.edn.p(validator);
                object freed = validator;
                jV.p(ref freed);
                validator = (SBCertValidator.TElX509CertificateValidator)freed;
            }
        }
        
        /// <summary>
        /// Copies everything from the verifier into the cached fields after u() clears them; with
        /// no enabled verifier they are left empty.
        /// </summary>
        public void k() {
            this.u();
            if (((this.xadesVerifier == null) || !(this.xadesVerifier.IsEnabled)))
                return;
            // Temporary in-memory storages receive the verifier's certificates, CRLs and OCSP
            // responses, bqR moves their contents into the collections, and the storages are
            // handed to jV.p in finally.
            SBCustomCertStorage.TElCustomCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage();
            SBCRLStorage.TElMemoryCRLStorage crlStorage = new SBCRLStorage.TElMemoryCRLStorage();
            SBOCSPStorage.TElOCSPResponseStorage ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
            try {
                this.xadesVerifier.ExtractAllCertificates(certStorage);
                bqR.w(certStorage, this.certificates, true);
                this.xadesVerifier.ExtractAllCRLs(crlStorage);
                bqR.l(crlStorage, this.crls, true);
                this.xadesVerifier.ExtractAllOCSPResponses(ocspStorage);
                bqR.m(ocspStorage, this.ocspResponses, true);
            }
            finally {
                object freed = certStorage;
                jV.p(ref freed);
                certStorage = (SBCustomCertStorage.TElCustomCertStorage)freed;
                freed = crlStorage;
                jV.p(ref freed);
                crlStorage = (SBCRLStorage.TElMemoryCRLStorage)freed;
                freed = ocspStorage;
                jV.p(ref freed);
                ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)freed;
            }
            // Bit 2 of Included is tested before bit 8, so the first production-place form wins
            // when both are present.
            if (((this.xadesVerifier.Included & 2) != 0))
                this.productionPlace = this.xadesVerifier.ProductionPlace.SaveToDNString();
            else if (((this.xadesVerifier.Included & 8) != 0))
                this.productionPlace = this.xadesVerifier.ProductionPlaceV2.SaveToDNString();
            if ((this.xadesVerifier.PolicyId != null)) {
                this.policyId = this.xadesVerifier.PolicyId.SigPolicyId.Identifier;
                this.policyDescription = this.xadesVerifier.PolicyId.SigPolicyId.Description;
                this.policyHash = this.xadesVerifier.PolicyId.SigPolicyHash.DigestValue;
                // The digest-method URI is mapped to a hash algorithm and named by Zm.oW; if any
                // step throws, the URI itself is kept as the algorithm text.
                if ((!(SBStrUtils.__Global.StringIsEmpty(this.xadesVerifier.PolicyId.SigPolicyHash.DigestMethod)))) {
                    try {
                        this.policyHashAlgorithm = Zm.oW(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(this.xadesVerifier.PolicyId.SigPolicyHash.DigestMethod)));
                    }
                    catch (System.Exception) {
                        this.policyHashAlgorithm = this.xadesVerifier.PolicyId.SigPolicyHash.DigestMethod;
                    }
                }
                // Qualifier type 1 supplies the URI and type 2 the user notice; a later qualifier
                // of the same type overwrites an earlier one.
                int upper = (this.xadesVerifier.PolicyId.SigPolicyQualifiers.Count - 1);
                int index = 0;
                if ((index <= upper)) {
                    upper = upper + 1;
                    do {
                        if ((this.xadesVerifier.PolicyId.SigPolicyQualifiers[index] is SBXMLAdES.TElXMLSigPolicyQualifier)) {
                            SBXMLAdES.TElXMLSigPolicyQualifier qualifier = (SBXMLAdES.TElXMLSigPolicyQualifier)(this.xadesVerifier.PolicyId.SigPolicyQualifiers[index]);
                            if ((qualifier.QualifierType == 1))
                                this.policyUri = qualifier.SigPolicyURI.URI;
                            else if ((qualifier.QualifierType == 2)) {
                                this.policyExplicitText = qualifier.SigPolicyUserNotice.ExplicitText;
                                this.policyNoticeOrganization = qualifier.SigPolicyUserNotice.NoticeRef.Organization;
                                this.policyNoticeNumbers = qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers;
                            }
                        }
                        index = index + 1;
                    } while (!(index == upper));
                }
            }
            // Bit 1 selects the first signer-role form and bit 4 the second; with neither set the
            // claimed-role fields keep the empty values from u().
            if (((this.xadesVerifier.Included & 1) != 0))
                this.d(this.xadesVerifier.SignerRole.ClaimedRoles);
            else if (((this.xadesVerifier.Included & 4) != 0))
                this.d(this.xadesVerifier.SignerRoleV2.ClaimedRoles);
            this.dataObjectFormats.Assign(this.xadesVerifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats);
            this.commitmentTypeIndications.Assign(this.xadesVerifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications);
            this.qualifyingPropertiesReferences.Assign(this.xadesVerifier.QualifyingPropertiesReferences);
        }
        
        /// <summary>
        /// Text comes only from the first role, and only when its value is an element node (DOM
        /// node type 1); an empty list leaves the text empty, while the XML form is built from all
        /// roles either way.
        /// </summary>
        public void d(SBXMLAdES.TElXMLClaimedRolesList roles) {
            this.claimedRoleText = "";
            if ((roles.Count > 0)) {
                SBXMLAdES.TElXMLClaimedRole firstRole = ((SBXMLAdES.TElXMLClaimedRole)(roles[0]));
                if ((( firstRole.Value != null ) && ( firstRole.Value.NodeType == 1 )))
                    this.claimedRoleText = ((SBXMLCore.TElXMLDOMElement)(firstRole.Value)).TextContent;
            }
            this.claimedRolesXml = bYf.dK(roles);
        }
        
        /// <summary>
        /// Adds one timestamp of the given type: 12 signature, 13 refs-only, 14 sig-and-refs, 7
        /// archive, each picked by a branch below. Other types, an empty server and an unknown
        /// scheme are rejected before any client is set up.
        /// </summary>
        public void u(int timestampType, string serverUrl) {
            SBTSPClient.TElCustomTSPClient tspClient = null;
            if (((timestampType != 12) && (timestampType != 13) && (timestampType != 14) && (timestampType != 7)))
                jV.n(1048578, "Invalid timestamp type");
            if (jV.V(serverUrl))
                jV.n(1048578, "No timestamp server specified");
            if ((SBStrUtils.__Global.StringStartsWith(serverUrl, "http://", true) || SBStrUtils.__Global.StringStartsWith(serverUrl, "https://", true))) {
                tspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
            }
            else if (SBStrUtils.__Global.StringStartsWith(serverUrl, "virtual://", true)) {
                tspClient = new SBTSPClient.TElFileTSPClient();
            }
            else
                jV.n(1048584, "Unsupported timestamp type");
            // An HTTP client is created on every call but only attached in the HTTP branch; both
            // clients go to jV.p in finally.
            SBHTTPSClient.TElHTTPSClient httpClient = new SBHTTPSClient.TElHTTPSClient();
            try {
                ((dX)(this)).O().Yd();
                this.X(httpClient);
                this.p(httpClient);
                // An empty tspHashAlgorithm selects the numeric id 28932; a set one is converted
                // by Zm.oX.
                if (((((this.tspHashAlgorithm != null) ? this.tspHashAlgorithm.Length : 0) > 0)))
                    tspClient.HashAlgorithm = Zm.oX(this.tspHashAlgorithm);
                else
                    tspClient.HashAlgorithm = 28932;
                if (((((this.tspReqPolicy != null) ? this.tspReqPolicy.Length : 0) > 0)))
                    tspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(this.tspReqPolicy);
                if (SBStrUtils.__Global.StringStartsWith(serverUrl, "virtual://", true)) {
                    Zm.h((SBTSPClient.TElFileTSPClient)(tspClient), serverUrl, Zm.oW(tspClient.HashAlgorithm));
                    ((SBTSPClient.TElFileTSPClient)(tspClient)).OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.HandleTimestampNeeded);
                }
                else {
                    ((SBHTTPTSPClient.TElHTTPTSPClient)(tspClient)).HTTPClient = httpClient;
                    ((SBHTTPTSPClient.TElHTTPTSPClient)(tspClient)).URL = serverUrl;
                }
                int errorCode = 0;
                xadesVerifier.TimestampCanonicalizationMethod = bYf.q(this.timestampCanonicalizationMethod);
                if (this.upgradeToV141)
                    xadesVerifier.UpgradeToXAdESv141();
                try {
                    if ((timestampType == 12))
                        errorCode = xadesVerifier.AddSignatureTimestamp(tspClient);
                    else if ((timestampType == 13)) {
                        // For extended XAdES forms the V2 or V141 variants of the refs-only,
                        // sig-and-refs and archive timestamps are used.
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesVerifier.XAdESForm))
                            errorCode = xadesVerifier.AddRefsOnlyTimestampV2(tspClient);
                        else
                            errorCode = xadesVerifier.AddRefsOnlyTimestamp(tspClient);
                    }
                    else if ((timestampType == 14)) {
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesVerifier.XAdESForm))
                            errorCode = xadesVerifier.AddSigAndRefsTimestampV2(tspClient);
                        else
                            errorCode = xadesVerifier.AddSigAndRefsTimestamp(tspClient);
                    }
                    else {
                        if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesVerifier.XAdESForm))
                            errorCode = xadesVerifier.AddArchiveTimestampV141(tspClient);
                        else
                            errorCode = xadesVerifier.AddArchiveTimestamp(tspClient);
                    }
                }
                catch (System.Exception e) {
                    Hf.b(e, "Timestamping failed");
                }
                // A nonzero result code from the verifier is reported with the code formatted by
                // jV.dH(errorCode, 5).
                if (errorCode != 0)
                    jV.q(28311555, "Timestamping failed: 0x{0}", new object[] {
                                jV.dH(errorCode, 5)});
                // modified is set only when the timestamp call and the code check get this far.
                this.modified = true;
            }
            finally {
                object freed = tspClient;
                jV.p(ref freed);
                tspClient = (SBTSPClient.TElCustomTSPClient)freed;
                freed = httpClient;
                jV.p(ref freed);
                httpClient = (SBHTTPSClient.TElHTTPSClient)freed;
            }
        }
        
        /// <summary>
        /// Adds validation-data references at the level given by the short 3 passed to each call. A
        /// result other than xsvValid leads to jV.h unless ecy is set; jP exceptions pass through
        /// unchanged while others go to Hf.b.
        /// </summary>
        public void r() {
            try {
                if (this.upgradeToV141)
                    this.xadesVerifier.UpgradeToXAdESv141();
                SBXMLAdESIntf.TSBXAdESValidity validity;
                if (this.includeKnownRevocationInfo) {
                    this.xadesVerifier.AddCompleteCertificateRefs(((Zu)(this)).I(), ((short)(3)), null);
                    this.xadesVerifier.AddCompleteRevocationRefs(this.E(), ((Zu)(this)).J(), ((short)(3)), ((64 & this.validationDataRefsDetails) > 0), null);
                    validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                }
                else
                    validity = this.xadesVerifier.AddValidationDataRefs(null, this.validationDataRefsDetails, ((short)(3)), null);
                this.edo = Zm.A(this.xadesVerifier.LastCertificateValidity);
                this.edp = Zm.n(this.xadesVerifier.LastCertificateValidityReason);
                if (((((int)(validity) != ((int)(SBXMLAdESIntf.TSBXAdESValidity.xsvValid))) && !(this.ecy))))
                    jV.h("Operation failed");
            }
            catch (jP) {
                throw;
            }
            catch (System.Exception e) {
                Hf.b(e, "Operation failed");
            }
            this.modified = true;
        }
        
        /// <summary>
        /// Same shape as r, but adds the certificate and revocation values themselves, using
        /// validationDataValuesDetails.
        /// </summary>
        public void g() {
            try {
                if (this.upgradeToV141)
                    this.xadesVerifier.UpgradeToXAdESv141();
                SBXMLAdESIntf.TSBXAdESValidity validity;
                if (this.includeKnownRevocationInfo) {
                    this.xadesVerifier.AddCertificateValues(((Zu)(this)).I(), null);
                    this.xadesVerifier.AddRevocationValues(this.E(), ((Zu)(this)).J(), null);
                    validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
                }
                else
                    validity = this.xadesVerifier.AddValidationDataValues(null, this.validationDataValuesDetails, null);
                this.edo = Zm.A(this.xadesVerifier.LastCertificateValidity);
                this.edp = Zm.n(this.xadesVerifier.LastCertificateValidityReason);
                if (((((int)(validity) != ((int)(SBXMLAdESIntf.TSBXAdESValidity.xsvValid))) && !(this.ecy))))
                    jV.h("Operation failed");
            }
            catch (jP) {
                throw;
            }
            catch (System.Exception e) {
                Hf.b(e, "Operation failed");
            }
            this.modified = true;
        }
        
        /// <summary>
        /// Raises the signature step by step toward the target form and returns as soon as the
        /// current form no longer ranks below it. From form 4 with xTimestampType 0, for example,
        /// it adds references (r), then the sig-and-refs and refs-only timestamps, then values (g),
        /// and adds an archive timestamp only if the target ranks above form 7.
        /// </summary>
        public void X(int form, string serverUrl, short xTimestampType) {
            short targetForm = bYf.J(form);
            short currentForm = SBXMLAdES.__Global.XAdESFormToStandardForm(this.xadesVerifier.XAdESForm);
            if ((!(SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))))
                return;
            if (this.upgradeToV141)
                this.xadesVerifier.UpgradeToXAdESv141();
            // Forms 1 to 3 get a signature timestamp and are treated as form 4 afterwards.
            if (((( currentForm == 1 ) || ( currentForm == 2 )) || ( currentForm == 3 ))) {
                this.u(12, serverUrl);
                currentForm = 4;
                if ((!(SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))))
                    return;
            }
            if ((currentForm == 4)) {
                // An unset (MinValue) validation moment is replaced with the current UTC time
                // before references are added.
                if (((this.xadesVerifier != null) && SBDateUtils.__Global.DateTimeEquals(this.xadesVerifier.ValidationMoment, System.DateTime.MinValue)))
                    this.xadesVerifier.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
                this.r();
                currentForm = 5;
                if ((!(SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))))
                    return;
            }
            if ((currentForm == 5)) {
                // xTimestampType 0 adds both timestamps, 2 only sig-and-refs and 1 only refs-only;
                // any other value adds none but still counts as reaching form 6.
                if ((( xTimestampType == 2 ) || ( xTimestampType == 0 )))
                    this.u(14, serverUrl);
                if ((( xTimestampType == 1 ) || ( xTimestampType == 0 )))
                    this.u(13, serverUrl);
                currentForm = 6;
                if ((!(SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))))
                    return;
            }
            if ((currentForm == 6)) {
                this.g();
                currentForm = 7;
                if ((!(SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm))))
                    return;
            }
            if ((currentForm == 7))
                this.u(7, serverUrl);
        }
        
        /// <summary>
        /// Loads a CMS timestamp as the current one, as HandleTimestampValidationStart does; a null
        /// timestamp, one without signatures or one without Info leaves currentTimestamp null after
        /// the old signer certificate goes to jV.p.
        /// </summary>
        public void M(SBCMS.TElCMSTimestamp timestamp) {
            object freed = this.timestampSignerCertificate;
            jV.p(ref freed);
            this.timestampSignerCertificate = (ZR)freed;
            if ((((timestamp == null) || (timestamp.SignatureCount == 0)) || (timestamp.Info == null))) {
                this.currentTimestamp = null;
                return;
            }
            this.timestampInfo.V();
            this.currentTimestamp = this.timestampInfo;
            this.timestampInfo.A(timestamp.Info);
            SBX509.TElX509Certificate signerCertificate = timestamp.Info.GetSignerCertificate();
            if ((signerCertificate == null))
                signerCertificate = timestamp.Info.GetSignerCertificate(this.D);
            if ((signerCertificate != null)) {
                this.timestampSignerCertificate = new ZR();
                signerCertificate.Clone(this.timestampSignerCertificate.H, false);
            }
            this.timestampInfo.d(timestamp.TimestampType);
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Returns the attached verifier, or null when none is attached.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SBXMLAdESIntf.TElXAdESVerifier LA() {
            return this.xadesVerifier;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public ZR LL() {
            return this.timestampSignerCertificate;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public dH Ly() {
            return this.currentTimestamp;
        }
        
        /// <summary>
        /// Live value whenever a verifier is attached.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public bool Lh() {
            return this.GetTimestamped();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public bool Lw() {
            return this.GetXAdESEnabled();
        }
        
        /// <summary>
        /// Sets only the cached flag; while a verifier is attached, Lw keeps reporting the
        /// verifier's own flag.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void V(bool value) {
            this.xadesEnabled = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public int LV() {
            return this.GetXAdESVersion();
        }
        
        /// <summary>
        /// Subject to the SetXAdESVersion rules, so only an upgrade to 4 is accepted.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void u(int value) {
            this.SetXAdESVersion(value);
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string LD() {
            return this.GetCertifiedSigningTime();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string LO() {
            return this.GetSigningTime();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string LJ() {
            return this.GetValidationMomentText();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void f(string value) {
            this.SetValidationMomentText(value);
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public System.DateTime LC() {
            return this.validationMoment;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string LM() {
            return this.productionPlace;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string Lf() {
            return this.policyId;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string Ls() {
            return this.policyDescription;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public byte[] Lu() {
            return this.policyHash;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string Lq() {
            return this.policyHashAlgorithm;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string LX() {
            return this.policyUri;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string LI() {
            return this.policyExplicitText;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public int[] Ln() {
            return this.policyNoticeNumbers;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string LP() {
            return this.policyNoticeOrganization;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string Lk() {
            return this.GetValidationDataRefsDetails();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void Y(string value) {
            this.SetValidationDataRefsDetails(value);
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string Lr() {
            return this.GetValidationDataValuesDetails();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void Z(string value) {
            this.SetValidationDataValuesDetails(value);
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string Le() {
            return this.GetTimestampValidationDataDetails();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rt(string value) {
            this.SetTimestampValidationDataDetails(value);
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public int LT() {
            return this.timestampCanonicalizationMethod;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rr(int value) {
            this.timestampCanonicalizationMethod = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public bool LB() {
            return this.includeKnownRevocationInfo;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rN(bool value) {
            this.includeKnownRevocationInfo = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string Lg() {
            return this.tspHashAlgorithm;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rg(string value) {
            this.SetTspHashAlgorithm(value);
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public string Lz() {
            return this.tspReqPolicy;
        }
        
        /// <summary>
        /// Stored unchecked; StrToOID converts it only when u(int,string) runs.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void rA(string value) {
            this.tspReqPolicy = value;
        }
        
        /// <summary>
        /// Delegate.Combine appends, so adding the same handler twice makes it run twice, in the
        /// order added.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void rw(bLV value) {
            timestampFoundHandler = ((bLV)(Delegate.Combine(timestampFoundHandler, value)));
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rH(bLC value) {
            timestampValidatedHandler = ((bLC)(Delegate.Combine(timestampValidatedHandler, value)));
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rX(bLO value) {
            chainValidatedHandler = ((bLO)(Delegate.Combine(chainValidatedHandler, value)));
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rE(bLG value) {
            storeElementHandler = ((bLG)(Delegate.Combine(storeElementHandler, value)));
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rS(bLP value) {
            elementNeededHandler = ((bLP)(Delegate.Combine(elementNeededHandler, value)));
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public void rK(bLN value) {
            timestampRequestHandler = ((bLN)(Delegate.Combine(timestampRequestHandler, value)));
        }
        #endregion
        #endregion
        #endregion
    }
}
