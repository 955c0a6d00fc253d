/*
 * Holds the settings for an XAdES signature and applies them to a SBXMLAdESIntf.TElXAdESSigner
 * before it generates its qualifying properties. Callers set values through the short-named
 * accessors, or by name through tQ, tX and to. Mo then copies them onto the signer and lets
 * ApplyProfileVersion and ApplyProfile adjust version, form, timestamping and policy for a named
 * profile. After that it calls Generate and adds IDs, prefixes and data object properties. Ml, MW
 * and MU take a TElXMLSigner and adjust its signed-properties reference, key data and references
 * for the same profile. Timestamps go through an HTTP TSP client or a file-based client whose
 * requests reach a registered callback, and the signer's store events are forwarded to registered
 * callbacks as byte arrays and URI lists.
 */
using System;
using sbx100N;
using sbx101N;
using sbx102N;
using sbx104N;
using sbx103N;
using sbx106N;
using sbx105N;
using sbx107N;
using sbx108N;
using sbx109N;
using sbx110N;
using sbx112N;
using sbx111N;
using sbx113N;
using sbx114N;
using sbx115N;
using sbx116N;
using sbx117N;
using sbx118N;
using sbx119N;
using sbx120N;
using sbx121N;
using sbx122N;
using sbx124N;
using sbx123N;
using sbx126N;
using sbx125N;
using sbx127N;
using sbx128N;
using sbx129N;
using sbx130N;
using sbx131N;
using sbx132N;
using sbx133N;
using sbx134N;
using sbx135N;
using sbx136N;
using sbx137N;
using sbx138N;
using sbx139N;
using sbx140N;
using sbx200N;
using sbx218N;
using System.ComponentModel;

namespace sbx200N {
    /// <summary>
    /// Options reach the signer when Mo runs. Ml, MW and MU instead read the profile and reference
    /// settings at the time they are called.
    /// </summary>
    public class vNv : ls {
        /// <summary>
        /// Multicast delegates built up by yD, yI, yZ and ka; each stays null until something is
        /// registered, which is why every handler checks before invoking.
        /// </summary>
        protected vXD storeCertificateHandler;
        protected vXA storeCrlHandler;
        protected vXZ storeOcspResponseHandler;
        protected vNc timestampNeededHandler;
        protected SBXMLAdESIntf.TElXAdESSigner signer;
        /// <summary>
        /// Decides whether oh, Mv, Kl and O pass the current signer through Di.L before dropping
        /// it; a signer adopted through O has this false and is only dereferenced.
        /// </summary>
        protected bool ownsSigner;
        protected SBHTTPSClient.TElHTTPSClient httpClient;
        protected SBHTTPTSPClient.TElHTTPTSPClient tspClient;
        protected SBTSPClient.TElFileTSPClient fileTspClient;
        protected SBXMLCore.TElXMLDOMDocument xmlDocument;
        /// <summary>
        /// Filled by P and emptied by oz; Mo hands this same store object to the signer, so later
        /// refills through P are visible to it.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage signingCertificates;
        /// <summary>
        /// Raw codes, 3 and 2 after construction; the public accessors convert them through sP,
        /// while Mo copies these fields straight onto the signer.
        /// </summary>
        protected short xadesVersion;
        protected short xadesForm;
        protected System.DateTime signingTime;
        protected string timestampServer;
        protected string tspHashAlgorithm;
        protected string tspReqPolicy;
        protected bool ignoreTimestampFailure;
        /// <summary>
        /// Loaded as a DN string by Mo into ProductionPlaceV2 or ProductionPlace, chosen by whether
        /// the form is an extended one.
        /// </summary>
        protected string productionPlace;
        protected string policyId;
        protected string policyDescription;
        protected byte[] policyHash;
        protected string policyHashAlgorithm;
        protected string policyUri;
        protected string policyExplicitText;
        /// <summary>
        /// Starts as an empty array; tM and yo expose the array reference itself, while tr and yv
        /// give a comma-separated text view.
        /// </summary>
        protected int[] policyNoticeNumbers;
        protected string policyNoticeOrganization;
        protected string claimedRoleText;
        /// <summary>
        /// Parsed by sP.N into ClaimedRole entries in AddClaimedRoles; claimedRoleText, by
        /// contrast, is added as a single plain-text role.
        /// </summary>
        protected string claimedRolesXml;
        /// <summary>
        /// Filled by name through sP.m and sP.l; Mo clones its non-empty entries onto the signer,
        /// and MU generates formats only while this list is empty.
        /// </summary>
        protected SBXMLAdES.TElXMLDataObjectFormatList dataObjectFormats;
        protected SBXMLAdES.TElXMLCommitmentTypeIndicationList commitmentTypeIndications;
        protected string signedPropertiesReferenceId;
        protected string signedPropertiesReferenceHashAlgorithm;
        /// <summary>
        /// Starts at -1 and is handed unchanged to signer.SignedPropertiesReferenceIndex in Mo.
        /// </summary>
        protected int signedPropertiesReferenceIndex;
        /// <summary>
        /// 0 means Ml adds no transform; any other value is converted by sP.c into a C14N transform
        /// on the signed-properties reference.
        /// </summary>
        protected int signedPropertiesReferenceCanonicalizationMethod;
        protected string signedPropertiesReferenceInclusiveNamespaces;
        protected string signingCertificatesHashAlgorithm;
        protected string validationDataRefsHashAlgorithm;
        protected short refsTimestampType;
        /// <summary>
        /// Defaults 63, 63 and 7; for LT and LTA style profiles ApplyProfile sets the signer's
        /// ValidationDataRefsDetails to 0 after Mo has copied this field.
        /// </summary>
        protected short validationDataRefsDetails;
        protected short validationDataValuesDetails;
        protected short timestampValidationDataDetails;
        protected int timestampCanonicalizationMethod;
        protected bool includeKnownRevocationInfo;
        /// <summary>
        /// Both prefixes go through sP.AE and are set on signer.QualifyingProperties after Generate
        /// has run.
        /// </summary>
        protected string xadesPrefix;
        protected string xadesV141Prefix;
        protected string signedPropertiesId;
        protected string signedSignaturePropertiesId;
        protected string qualifyingPropertiesId;
        protected string profile;
        /// <summary>
        /// Written by to("TimestampResponse", ...) and read by HandleTimestampNeeded once the
        /// callback returns; it is the channel through which a callback supplies the timestamp
        /// reply.
        /// </summary>
        protected string timestampResponse;

        protected SBTSPClient.TElCustomTSPClient GetTimestampClient() {
            SBTSPClient.TElCustomTSPClient client = null;
            if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
                client = tspClient;
            else if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
                client = fileTspClient;
            else
                Di.w(1048584, "Unsupported timestamp type");
            // For any other prefix, including an empty server string, client is still null after
            // Di.w is called with code 1048584, and that null is what comes back if Di.w returns.
            return client;
        }

        /// <summary>
        /// Overwrites the HTTP client's URL with a fixed address and returns it. ApplyProfile calls
        /// it right after Kf, so this URL replaces the empty timestampServer that Kf has just
        /// copied in.
        /// </summary>
        protected SBTSPClient.TElCustomTSPClient GetDefaultTimestampClient() {
            tspClient.URL = "https://freetsa.org/tsr";
            return tspClient;
        }

        /// <summary>
        /// The form, version, signing-time and policy-hash accessors convert between stored and
        /// public forms through sP and Di; the setters store whatever the conversion returns, with
        /// no further check here.
        /// </summary>
        protected int GetXAdESFormValue() { return sP.y(xadesForm); }
        protected int GetXAdESVersionValue() { return sP.q(xadesVersion); }
        protected void SetXAdESFormValue(int value) { xadesForm = sP.AX(value); }
        protected void SetXAdESVersionValue(int value) { xadesVersion = sP.I(value); }
        protected string GetSigningTimeString() { return Di.g(signingTime); }
        protected void SetSigningTimeString(string value) { signingTime = Di.b(value); }
        protected void SetPolicyHashValue(byte[] value) { policyHash = Di.xE(value); }

        /// <summary>
        /// Builds a comma-separated text of the notice numbers, each rendered by Di.xL. A null or
        /// empty array gives an empty string, because the loop adds nothing and the trim step is
        /// skipped.
        /// </summary>
        protected string GetNoticeNumbersString() {
            string result = "";
            int count = policyNoticeNumbers != null ? policyNoticeNumbers.Length : 0;
            for (int i = 0; i < count; i++)
                result = result + "," + Di.xL(policyNoticeNumbers[i]);
            // Every item is prefixed with a comma, so the built text carries exactly one extra
            // leading character; Di.e is given a length one shorter than the text to account for
            // it. For two numbers the loop yields comma, first, comma, second.
            if (result.Length > 0)
                result = Di.e(result, Di.g() + 1, result.Length - 1);
            return result;
        }

        /// <summary>
        /// Parses comma-separated text into a new notice-number array and replaces the old one.
        /// Each item goes through Di.xv, and the array grows by one through Di.F per item, so n
        /// items mean n resizes. Null or empty text yields the array Di.F returns for length 0.
        /// </summary>
        protected void SetNoticeNumbersString(string value) {
            int[] numbers = null;
            numbers = Di.F(numbers, 0);
            string rest = value;
            while (rest != null && rest.Length > 0) {
                int separator = Di.I(rest, ",");
                string item;
                // When Di.I reports a separator at or after Di.g(), the text before it is one item
                // and scanning resumes just past it. Otherwise the remainder is the last item and
                // rest becomes empty, which ends the loop.
                if (separator >= Di.g()) {
                    item = Di.e(rest, Di.g(), separator - Di.g());
                    rest = Di.L(rest, separator + 1);
                } else {
                    item = rest;
                    rest = "";
                }
                // Items are appended in the order they appear, so the array keeps the text's
                // order.
                int number = Di.xv(item);
                int count = numbers != null ? numbers.Length : 0;
                numbers = Di.F(numbers, count + 1);
                numbers[count] = number;
            }
            policyNoticeNumbers = numbers;
        }

        /// <summary>
        /// An empty value, as judged by Di.N, is stored unchecked, and Kf then resets the TSP
        /// client to its default hash. Any other name must get through ZX.xu; its result is
        /// discarded and only a thrown exception matters.
        /// </summary>
        protected void SetTspHashAlgorithm(string value) {
            if (Di.N(value)) {
                tspHashAlgorithm = value;
                return;
            }
            try {
                ZX.xu(value);
                tspHashAlgorithm = value;
            } catch (System.Exception) {
                // On failure the field keeps its previous value and Di.w is called with code
                // 1048580 and the message.
                Di.w(1048580, "Unsupported hash algorithm");
            }
        }

        protected void SetTspReqPolicy(string value) { tspReqPolicy = value; }

        /// <summary>
        /// Same pattern as SetTspHashAlgorithm, but the name must also map to an XML digest method
        /// through HashAlgorithmToDigestMethod, so a name the TSP check accepts can still be
        /// refused here. An empty value makes Mo fall back to the main digest method.
        /// </summary>
        protected void SetSignedPropertiesReferenceHashAlgorithm(string value) {
            if (Di.N(value)) {
                signedPropertiesReferenceHashAlgorithm = value;
                return;
            }
            try {
                SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(value));
                signedPropertiesReferenceHashAlgorithm = value;
            } catch (System.Exception) {
                Di.w(1048580, "Unsupported hash algorithm");
            }
        }

        /// <summary>
        /// Same check for the signing-certificates digest; when left empty, Mo uses the digest
        /// derived from the hash algorithm passed to it.
        /// </summary>
        protected void SetSigningCertificatesHashAlgorithm(string value) {
            if (Di.N(value)) {
                signingCertificatesHashAlgorithm = value;
                return;
            }
            try {
                SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(value));
                signingCertificatesHashAlgorithm = value;
            } catch (System.Exception) {
                Di.w(1048580, "Unsupported hash algorithm");
            }
        }

        /// <summary>
        /// Same check for the validation-data references digest; when left empty, Mo uses the main
        /// digest method.
        /// </summary>
        protected void SetValidationDataRefsHashAlgorithm(string value) {
            if (Di.N(value)) {
                validationDataRefsHashAlgorithm = value;
                return;
            }
            try {
                SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(value));
                validationDataRefsHashAlgorithm = value;
            } catch (System.Exception) {
                Di.w(1048580, "Unsupported hash algorithm");
            }
        }

        /// <summary>
        /// Each string setter gives sP the text together with the current stored value and keeps
        /// what sP returns; the getters render the stored short through sP.
        /// </summary>
        protected string GetRefsTimestampTypeString() { return sP.AJ(refsTimestampType); }
        protected void SetRefsTimestampTypeString(string value) { refsTimestampType = sP.c(value, refsTimestampType); }
        protected string GetValidationDataRefsDetailsString() { return sP.Ap(validationDataRefsDetails); }
        protected void SetValidationDataRefsDetailsString(string value) { validationDataRefsDetails = sP.q(value, validationDataRefsDetails); }
        protected string GetValidationDataValuesDetailsString() { return sP.Ad(validationDataValuesDetails); }
        protected void SetValidationDataValuesDetailsString(string value) { validationDataValuesDetails = sP.O(value, validationDataValuesDetails); }
        protected string GetTimestampValidationDataDetailsString() { return sP.Ah(timestampValidationDataDetails); }
        protected void SetTimestampValidationDataDetailsString(string value) { timestampValidationDataDetails = sP.w(value, timestampValidationDataDetails); }

        /// <summary>
        /// Creates the DOM document on first request and reuses it afterwards; Kd exposes it, and
        /// AddClaimedRoles and ApplyProfile pass it when adding claimed roles.
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument GetXmlDocument() {
            if (xmlDocument == null) xmlDocument = new SBXMLCore.TElXMLDOMDocument();
            return xmlDocument;
        }

        /// <summary>
        /// Adds the text role first and then the XML roles, each only when its field is non-empty.
        /// The XML goes through sP.N with a fresh TElXMLClaimedRole for the signer's current
        /// version and the element name ClaimedRole, so signer must already be set.
        /// </summary>
        protected void AddClaimedRoles(SBXMLAdES.TElXMLClaimedRolesList roles) {
            if (!SBStrUtils.__Global.StringIsEmpty(claimedRoleText))
                roles.AddText(signer.XAdESVersion, Kd(), claimedRoleText);
            if (!SBStrUtils.__Global.StringIsEmpty(claimedRolesXml))
                sP.N(claimedRolesXml, Kd(), (SBXMLAdES.TElXMLAnyTypeList)roles, (SBXMLAdES.TElXMLAnyType)new SBXMLAdES.TElXMLClaimedRole(signer.XAdESVersion), "ClaimedRole");
        }

        /// <summary>
        /// Raises the signer's XAdESVersion from 3 to 4 for the eight XAdES.BASELINE profile names.
        /// Any other version, a null signer, or a profile for which Di.N holds leaves it unchanged.
        /// Mo calls it after setting the version and before setting the form.
        /// </summary>
        protected void ApplyProfileVersion() {
            if (Di.N(profile) || signer == null) return;
            if (signer.XAdESVersion != 3) return;
            if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-B", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))
                signer.XAdESVersion = 4;
        }

        /// <summary>
        /// Adjusts the configured signer for a named profile after Mo has copied every setting. It
        /// may change the form, attach a TSP client, add a default claimed role, set or replace the
        /// signature policy, and change reference-timestamp and validation-data settings for LT and
        /// LTA style profiles.
        /// </summary>
        protected void ApplyProfile() {
            if (Di.N(profile) || signer == null) return;
            // The form is replaced only while the signer still has form 2, the constructor
            // default, so an explicitly chosen form is kept. For example, XAdES.BASELINE-LT with
            // form 2 ends with form 7, while the same profile with form 4 keeps 4.
            // XAdES.BASELINE-B and unlisted names keep 2.
            if (signer.XAdESForm == 2) {
                if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_3", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_4", true))
                    signer.XAdESForm = 3;
                else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true))
                    signer.XAdESForm = 4;
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true))
                    signer.XAdESForm = 5;
                else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true))
                    signer.XAdESForm = 7;
                else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true)
                    || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true))
                    signer.XAdESForm = 8;
                else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true))
                    signer.XAdESForm = 9;
                else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true))
                    signer.XAdESForm = 11;
                else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true))
                    signer.XAdESForm = 15;
                else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))
                    signer.XAdESForm = 16;
            }
            // Profiles that need a timestamp get a TSP client here only when Mo left none, which
            // happens when timestampServer is empty or the configured form was below 4.
            if (signer.TSPClient == null
                && (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))) {
                // Kf runs first and copies timestampServer into the HTTP client's URL. For an
                // empty server, GetDefaultTimestampClient then overwrites that URL; otherwise
                // GetTimestampClient picks a client by scheme.
                Kf();
                if (Di.N(timestampServer))
                    signer.TSPClient = GetDefaultTimestampClient();
                else
                    signer.TSPClient = GetTimestampClient();
            }
            // ES.Factura defaults: a fixed claimed role when the caller set neither role field,
            // then the policy identifier, description and hash. Each default applies only where
            // the matching field of this object is empty, so caller values already copied by Mo
            // are kept.
            if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true)) {
                if (Di.N(claimedRoleText) && Di.N(claimedRolesXml)) {
                    int included = signer.Included;
                    // The bit and role list follow signer.XAdESForm after the form change above:
                    // bit 4 with SignerRoleV2 for extended forms, and bit 1 with SignerRole
                    // otherwise. For ES.Factura starting at form 2, the form has just become 3.
                    if (SBXMLAdES.__Global.IsExtendedXAdESForm(signer.XAdESForm)) {
                        included |= 4;
                        signer.SignerRoleV2.ClaimedRoles.AddText(signer.XAdESVersion, Kd(), "emisor");
                    } else {
                        included |= 1;
                        signer.SignerRole.ClaimedRoles.AddText(signer.XAdESVersion, Kd(), "emisor");
                    }
                    signer.Included = included;
                }
                // Identifier qualifier 1 is set together with the default identifier, so a
                // caller-supplied policyId keeps whatever qualifier the signer already had.
                if (Di.N(policyId)) {
                    signer.PolicyId.SigPolicyId.Identifier = "http://www.facturae.es/politica_de_firma_formato_facturae/politica_de_firma_formato_facturae_v3_1.pdf";
                    signer.PolicyId.SigPolicyId.IdentifierQualifier = 1;
                }
                if (Di.N(policyDescription))
                    signer.PolicyId.SigPolicyId.Description = "Política de Firma FacturaE v3.1";
                // The default digest uses method code 1 and a fixed Base64 value; it is skipped
                // whenever policyHash holds any bytes.
                int hashLength = policyHash != null ? policyHash.Length : 0;
                if (hashLength == 0) {
                    signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI((short)1);
                    signer.PolicyId.SigPolicyHash.DigestValue = SBXMLUtils.__Global.ConvertFromBase64String("Ohixl6upD6av8N7pEvDABhEL6hM=");
                }
            }
            // Each BR.AD_R profile in the table overwrites the policy identifier and hash
            // regardless of the caller's fields, and adds a URI qualifier next to any that Mo
            // added. A name with this prefix that is not in the table sets nothing here.
            if (SBStrUtils.__Global.StringStartsWith(profile, "BR.AD_R", true)) {
                if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_3", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.6.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml", "2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_4", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.6.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml", "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.7.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml", "92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.7.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml", "1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.8.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml", "84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.8.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml", "2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.9.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml", "bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.9.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml", "96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.10.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml", "1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17");
                else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true))
                    SetBrazilianPolicy("2.16.76.1.7.1.10.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml", "7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0");
            }
            // For these profiles the reference timestamp type becomes 3 and
            // ValidationDataRefsDetails becomes 0, replacing what Mo copied from refsTimestampType
            // and validationDataRefsDetails.
            if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true)
                || SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true)) {
                signer.ReferenceTimestampType = 3;
                signer.ValidationDataRefsDetails = 0;
            }
        }

        /// <summary>
        /// Runs before each certificate validation: the validator is passed to y and csu.M, and
        /// then LookupCRLByNameIfDPNotPresent is set to true on it.
        /// </summary>
        protected void HandleBeforeCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator) {
            y(validator);
            csu.M(validator);
            validator.LookupCRLByNameIfDPNotPresent = true;
        }

        /// <summary>
        /// Appends the validator's log text to csx, so the log grows across certificates. csv and
        /// csw are overwritten with the validity and reason converted by ZX.A and ZX.N, so only the
        /// latest certificate's result survives. The validator is then handed to csu.F.
        /// </summary>
        protected void HandleAfterCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason) {
            csx += validator.InternalLogger.Log.Text;
            csv = ZX.A(validity);
            csw = ZX.N(reason);
            csu.F(validator);
        }

        /// <summary>
        /// Forwards a certificate the signer wants stored to the callback, as its binary form plus
        /// a URI array made from uri by Di.xf. uri is then reassigned from Di.xR over that array,
        /// so the callback can change the signer's result by altering the array's elements. A null
        /// certificate returns early and leaves uri untouched.
        /// </summary>
        protected void HandleStoreCertificate(object sender, SBX509.TElX509Certificate certificate, ref string uri) {
            if (certificate == null) return;
            byte[] data = certificate.CertificateBinary;
            string[] uris = Di.xf(uri);
            if (storeCertificateHandler != null) storeCertificateHandler(data, uris);
            uri = Di.xR(uris);
        }

        /// <summary>
        /// Same flow for CRLs, with the bytes taken from SaveToBuffer; a null CRL leaves uri
        /// untouched.
        /// </summary>
        protected void HandleStoreCRL(object sender, SBCRL.TElAbstractCRL crl, ref string uri) {
            if (crl == null) return;
            byte[] data = crl.SaveToBuffer();
            string[] uris = Di.xf(uri);
            if (storeCrlHandler != null) storeCrlHandler(data, uris);
            uri = Di.xR(uris);
        }

        /// <summary>
        /// Same flow for OCSP responses; a null response returns before anything is saved or uri is
        /// touched.
        /// </summary>
        protected void HandleStoreOCSPResponse(object sender, SBOCSPClient.TElOCSPResponse response, ref string uri) {
            byte[] data = null;
            if (response == null) return;
            int size = 0;
            // The first Save runs with a null buffer and size 0. SetLength then sizes the buffer
            // to the reported size, the second Save writes into it, and a final SetLength applies
            // the size it reports.
            response.Save(ref data, 0, ref size);
            SBUtils.__Global.SetLength(ref data, size);
            response.Save(ref data, 0, ref size);
            SBUtils.__Global.SetLength(ref data, size);
            string[] uris = Di.xf(uri);
            if (storeOcspResponseHandler != null) storeOcspResponseHandler(data, uris);
            uri = Di.xR(uris);
        }

        /// <summary>
        /// Serves requests from the file-based TSP client. The request bytes are turned into text
        /// by Di.Q and handed to the timestamp callback with this object as sender. success stays
        /// false when no callback is registered, the reply is empty, or converting or writing the
        /// reply throws.
        /// </summary>
        protected void HandleTimestampNeeded(object sender, System.IO.Stream requestStream, System.IO.Stream responseStream, ref bool success) {
            byte[] request = null;
            success = false;
            SBUtils.__Global.SetLength(ref request, (int)requestStream.Length);
            // Reading starts from position 0 wherever the stream was left; the buffer was already
            // sized to the stream's full length.
            requestStream.Position = 0;
            int requestLength = request != null ? request.Length : 0;
            requestStream.Read(request, 0, requestLength);
            string requestText = Di.Q(request, 0, requestLength);
            // Cleared before the callback runs, so a reply left from an earlier request is not
            // sent again if the callback sets nothing.
            timestampResponse = "";
            if (timestampNeededHandler != null) timestampNeededHandler(this, requestText);
            // The callback replies by calling to("TimestampResponse", ...); that text goes through
            // Di.xS and the resulting bytes are written to responseStream.
            if (timestampResponse != null && timestampResponse.Length > 0) {
                try {
                    byte[] response = Di.xS(timestampResponse);
                    responseStream.Write(response, 0, response != null ? response.Length : 0);
                    success = true;
                } catch (System.Exception) {
                }
            }
        }

        /// <summary>
        /// Builds both timestamp clients up front and wires the file client's requests to
        /// HandleTimestampNeeded. No signer is created here, so Mv or O must supply one before Mo
        /// or ApplyProfile run.
        /// </summary>
        public vNv() {
            signer = null;
            ownsSigner = false;
            tspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
            httpClient = new SBHTTPSClient.TElHTTPSClient();
            c(httpClient);
            tspClient.HTTPClient = httpClient;
            // 28932 is also the value Kf restores whenever tspHashAlgorithm is empty.
            tspClient.HashAlgorithm = 28932;
            fileTspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
            fileTspClient.HashAlgorithm = tspClient.HashAlgorithm;
            fileTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
            xmlDocument = null;
            signingCertificates = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            // Version 3 and form 2 are the starting codes; ApplyProfile treats a signer still on
            // form 2 as open to a profile's form.
            xadesVersion = 3;
            xadesForm = 2;
            timestampServer = "";
            ignoreTimestampFailure = false;
            tspHashAlgorithm = "";
            tspReqPolicy = "";
            xadesPrefix = "xades";
            xadesV141Prefix = "xadesv141";
            signedPropertiesId = "";
            signedSignaturePropertiesId = "";
            qualifyingPropertiesId = "";
            productionPlace = "";
            policyId = "";
            policyDescription = "";
            policyHash = Di.w();
            policyHashAlgorithm = "";
            policyUri = "";
            policyExplicitText = "";
            // Starts as an empty array, so the notice-numbers part of Mo's user-notice test is
            // false until numbers are set.
            policyNoticeNumbers = new int[0];
            claimedRoleText = "";
            claimedRolesXml = "";
            dataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
            commitmentTypeIndications = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
            // The signed-properties reference and digest fields start from Di.q(); Mo and Ml test
            // them with Di.N to choose between stored values and fallbacks.
            signedPropertiesReferenceId = Di.q();
            signedPropertiesReferenceHashAlgorithm = Di.q();
            signedPropertiesReferenceIndex = -1;
            signedPropertiesReferenceCanonicalizationMethod = 0;
            signedPropertiesReferenceInclusiveNamespaces = Di.q();
            signingCertificatesHashAlgorithm = Di.q();
            validationDataRefsHashAlgorithm = Di.q();
            refsTimestampType = 0;
            // 63, 63 and 7 are copied to the signer as they are in Mo; the string accessors expose
            // them through sP.
            validationDataRefsDetails = 63;
            validationDataValuesDetails = 63;
            timestampValidationDataDetails = 7;
            timestampCanonicalizationMethod = 1;
            includeKnownRevocationInfo = false;
            profile = "";
        }

        /// <summary>
        /// Tears down in a fixed order: the signer first, through Di.L only when owned. Then come
        /// the two lists, the document, both TSP clients, the HTTPS client and the certificate
        /// store, with base.oh last. Each object passes through Di.L by reference and the field
        /// takes back what comes out.
        /// </summary>
        public override void oh() {
            object item;
            if (ownsSigner) {
                item = signer;
                Di.L(ref item);
                signer = (SBXMLAdESIntf.TElXAdESSigner)item;
            }
            // Cleared whether it was owned or not, so a signer adopted through O is no longer
            // referenced after teardown.
            signer = null;
            item = dataObjectFormats;
            Di.L(ref item);
            dataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)item;
            item = commitmentTypeIndications;
            Di.L(ref item);
            commitmentTypeIndications = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)item;
            item = xmlDocument;
            Di.L(ref item);
            xmlDocument = (SBXMLCore.TElXMLDOMDocument)item;
            item = tspClient;
            Di.L(ref item);
            tspClient = (SBHTTPTSPClient.TElHTTPTSPClient)item;
            item = fileTspClient;
            Di.L(ref item);
            fileTspClient = (SBTSPClient.TElFileTSPClient)item;
            item = httpClient;
            Di.L(ref item);
            httpClient = (SBHTTPSClient.TElHTTPSClient)item;
            item = signingCertificates;
            Di.L(ref item);
            signingCertificates = (SBCustomCertStorage.TElMemoryCertStorage)item;
            base.oh();
        }

        /// <summary>
        /// Reports whether a name is a setting known to the by-name interface: base.tQ first, then
        /// this class's fixed names and any name sP.AR or sP.Am accepts. tX and to must cover the
        /// same list, or a name answered true here falls through to the base class there.
        /// </summary>
        public override bool tQ(string name) {
            return base.tQ(name)
                || SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true)
                || SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true)
                || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true)
                || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true)
                || SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true)
                || SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true)
                || SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true)
                || SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true)
                || SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true)
                || SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true)
                || SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true)
                || SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true)
                || SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true)
                || SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true)
                || SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true)
                || SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true)
                || SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true)
                || sP.AR(name)
                || sP.Am(name)
                || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true)
                || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true)
                || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true)
                || SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true)
                || SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true)
                || SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true)
                || SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true)
                || SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true)
                || SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true)
                || SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true)
                || SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true)
                || SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true)
                || SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)
                || SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true)
                || SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true)
                || SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true);
        }

        /// <summary>
        /// Returns a setting as text by name. Checks run in the same order as in to, so a name
        /// matched by sP.AR or sP.Am is handled there before the later fixed names, and unknown
        /// names go to base.tX. Values come from the public accessors, except TimestampResponse,
        /// which is read from its field.
        /// </summary>
        public override string tX(string name) {
            if (SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true)) return Dr.Az.M().oi(Ky());
            else if (SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true)) return Dr.Az.M().oi(KB());
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true)) return Dr.Az.M().oi(rV());
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true)) return Dr.Az.M().oi(KX());
            else if (SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true)) return Dr.Az.M().oi(Kw());
            else if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true)) return Dr.Az.M().oi(KC());
            else if (SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true)) return Dr.Az.M().oi(KS());
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true)) return Dr.Az.M().oi(Ku());
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true)) return Dr.Az.M().oi(Kn());
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true)) return Dr.Az.M().oi(Kh());
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true)) return Dr.Az.M().oi(Kz());
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true)) return Dr.Az.M().oi(tV());
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true)) return Dr.Az.M().oi(tK());
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true)) return Dr.Az.M().oi(tM());
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true)) return Dr.Az.M().oi(tO());
            else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true)) return Dr.Az.M().oi(tj());
            else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true)) return Dr.Az.M().oi(ty());
            else if (sP.AR(name)) return Dr.Az.M().oi(sP.g(tw(), name));
            else if (sP.Am(name)) return Dr.Az.M().oi(sP.L(tS(), name));
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true)) return Dr.Az.M().oi(rK());
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true)) return Dr.Az.M().oi((long)rt());
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true)) return Dr.Az.M().oi((long)rr());
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true)) return Dr.Az.M().oi(rl());
            else if (SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true)) return Dr.Az.M().oi(rf());
            else if (SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true)) return Dr.Az.M().oi(rd());
            else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true)) return Dr.Az.M().oi(re());
            else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true)) return Dr.Az.M().oi(rM());
            else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true)) return Dr.Az.M().oi(rO());
            else if (SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true)) return Dr.Az.M().oi(ra());
            else if (SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true)) return Dr.Az.M().oi((long)rp());
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true)) return Dr.Az.M().oi(Ki());
            else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)) return Dr.Az.M().oi(Kj());
            else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true)) return Dr.Az.M().oi(KG());
            else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true)) return Dr.Az.M().oi(timestampResponse);
            else if (SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true)) return Dr.Az.M().oi(ri());
            else return base.tX(name);
        }

        /// <summary>
        /// Sets a setting from text by name. The numeric, boolean and hash converters receive the
        /// current value as a second argument. Other settings go through their accessors, so hash
        /// names still pass the validation setters. TimestampResponse is written straight to its
        /// field, which is how a timestamp callback hands its reply to HandleTimestampNeeded.
        /// </summary>
        public override void to(string name, string value) {
            if (SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true)) MB(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true)) MC(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true)) yP(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true)) MG(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true)) Mr(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true)) MD(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true)) MI(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true)) MZ(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true)) ya(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true)) yM(Dr.Az.M().A(value, Kh()));
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true)) yy(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true)) yk(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true)) yE(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true)) yo(Dr.Az.M().U(value, new int[0]));
            else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true)) yl(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true)) yW(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true)) yU(Dr.Az.M().A(value));
            else if (sP.AR(name)) sP.m(tw(), name, Dr.Az.M().A(value));
            else if (sP.Am(name)) sP.l(tS(), Kd(), name, Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true)) yJ(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true)) yN(Dr.Az.M().tY(value, rt()));
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true)) yH(Dr.Az.M().tY(value, rr()));
            else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true)) yQ(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true)) ys(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true)) yf(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true)) yt(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true)) yx(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true)) yB(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true)) yC(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "TimestampCanonicalizationMethod", true)) yG(Dr.Az.M().tY(value, rp()));
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true)) Mf(Dr.Az.M().b(value, Ki()));
            else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)) Mt(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true)) Mx(Dr.Az.M().A(value));
            else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true)) timestampResponse = Dr.Az.M().A(value);
            else if (SBStrUtils.__Global.StringEquals(name, "IncludeKnownRevocationInfoToSignature", true)) yr(Dr.Az.M().b(value, ri()));
            else base.to(name, value);
        }

        /// <summary>
        /// Copies this object's settings onto another instance, which must be a vXm; Di.D() is
        /// called otherwise. The ll members are copied first, including the three lists through tG,
        /// then the vXm ones such as the TSP hash, TSP policy, detail strings and revocation flag.
        /// </summary>
        public void Mk(ll target) {
            if (!(target is vXm)) Di.D();
            target.O(((ll)this).S());
            target.x(ct());
            target.j(cc());
            target.I(cO());
            target.Z(cJ());
            target.dr(cW());
            target.dh(cq());
            target.dd(cA());
            target.dm(cH());
            target.de(cM());
            target.dt(cl());
            target.dw(ck());
            target.dq(cI());
            target.dF(cE());
            target.cv().tG(cv());
            target.cR().tG(cR());
            target.cp().tG(cp());
            vXm other = target as vXm;
            other.g(N());
            other.T(P());
            other.w(((ls)this).w());
            // The version is copied only when Ke reports 4; for any other value the target keeps
            // its own.
            if (Ke() == 4) other.JX(Ke());
            other.Jy(Kj());
            other.JE(KG());
            other.Ju(rM());
            other.JH(rO());
            other.Jf(ra());
            other.Jb(rp());
            other.JK(ri());
        }

        /// <summary>
        /// Pulls a smaller set back from a vXm source: U() receives the source's U() through tG,
        /// and three ll values are copied through dn, ds and dV.
        /// </summary>
        public void ME(ll source) {
            if (!(source is vXm)) Di.D();
            vXm other = source as vXm;
            U().tG(((ls)other).U());
            dn(other.cb());
            ds(other.cf());
            dV(other.cy());
        }

        /// <summary>
        /// After the base reset, the signing certificate store is emptied too, so certificates
        /// loaded by P do not carry over.
        /// </summary>
        public override void oz() {
            base.oz();
            signingCertificates.Clear();
        }

        /// <summary>
        /// Refills the signing certificate store: the holder's at_ certificate first, when present,
        /// then those from certificateList through lm.D. The store object is reused, so a signer
        /// that Mo already pointed at it sees the new contents.
        /// </summary>
        public void P(mA certificateHolder, lX certificateList) {
            signingCertificates.Clear();
            if (certificateHolder != null && certificateHolder.at_ != null)
                signingCertificates.Add(certificateHolder.at_, false);
            lm.D(certificateList, signingCertificates, false, false);
        }

        /// <summary>
        /// Replaces the signer with a new one and returns it. The old signer goes through Di.L only
        /// if it was owned. The owned flag, true by default, then decides whether oh, Kl, O or the
        /// next Mv pass the new one through Di.L.
        /// </summary>
        public SBXMLAdESIntf.TElXAdESSigner Mv(bool owned = true) {
            if (ownsSigner) {
                object item = signer;
                Di.L(ref item);
                signer = (SBXMLAdESIntf.TElXAdESSigner)item;
            }
            ownsSigner = owned;
            signer = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
            return signer;
        }

        /// <summary>
        /// Drops the current signer, passing it through Di.L only when owned, then resets ownership
        /// to false and calls c().
        /// </summary>
        public void Kl() {
            if (ownsSigner) {
                object item = signer;
                Di.L(ref item);
                signer = (SBXMLAdESIntf.TElXAdESSigner)item;
            }
            signer = null;
            ownsSigner = false;
            c();
        }

        /// <summary>
        /// Configures the current signer and generates its qualifying properties. The signer must
        /// already be set through Mv or O, since it is used without a null check. The hash
        /// algorithm name gives the default digest method for the signed-properties reference,
        /// signing certificates and validation-data references whenever their own fields are empty.
        /// </summary>
        public void Mo(string hashAlgorithm) {
            c();
            short digestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(hashAlgorithm));
            // The version goes first because ApplyProfileVersion reads signer.XAdESVersion and may
            // raise 3 to 4; the form is assigned afterwards from xadesForm.
            signer.XAdESVersion = xadesVersion;
            ApplyProfileVersion();
            signer.XAdESForm = xadesForm;
            signer.OfflineMode = cse;
            signer.GracePeriod = csc;
            signer.SignedPropertiesReferenceIndex = signedPropertiesReferenceIndex;
            // An empty override uses the main digest; otherwise the stored name is converted
            // again, having already been checked by its setter.
            if (Di.N(signedPropertiesReferenceHashAlgorithm))
                signer.SignedPropertiesReferenceDigestMethod = digestMethod;
            else
                signer.SignedPropertiesReferenceDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(signedPropertiesReferenceHashAlgorithm));
            if (Di.N(signingCertificatesHashAlgorithm))
                signer.SigningCertificatesDigestMethod = digestMethod;
            else
                signer.SigningCertificatesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(signingCertificatesHashAlgorithm));
            // The store is assigned as an object, so certificates added to it later through P are
            // seen by the signer.
            signer.SigningCertificates = signingCertificates;
            signer.ForceCompleteChainValidation = csf;
            signer.ReferenceTimestampType = refsTimestampType;
            signer.ValidationDataRefsDetails = validationDataRefsDetails;
            if (Di.N(validationDataRefsHashAlgorithm))
                signer.ValidationDataRefsDigestMethod = digestMethod;
            else
                signer.ValidationDataRefsDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(validationDataRefsHashAlgorithm));
            signer.ValidationDataValuesDetails = validationDataValuesDetails;
            signer.TimestampValidationDataDetails = timestampValidationDataDetails;
            signer.TimestampCanonicalizationMethod = sP.c(timestampCanonicalizationMethod);
            signer.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(HandleBeforeCertificateValidate);
            signer.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(HandleAfterCertificateValidate);
            signer.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(HandleStoreCertificate);
            signer.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(HandleStoreCRL);
            signer.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(HandleStoreOCSPResponse);
            // A TSP client is attached only when a server is named and XAdESFormGreaterOrEqual
            // reports the form as at least 4; Kf runs first so the client carries the current
            // hash, policy and URL. Otherwise TSPClient is cleared, which lets ApplyProfile attach
            // one for profiles that need a timestamp.
            if (!Di.N(timestampServer) && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(xadesForm, 4)) {
                Kf();
                signer.TSPClient = GetTimestampClient();
            } else
                signer.TSPClient = null;
            // Included is rebuilt from 0 on every call, so bits from an earlier run on the same
            // signer do not survive. Each block below reads it, ORs in one bit and writes it back:
            // 8 or 2 for the production place, and 4 or 1 for roles.
            signer.Included = 0;
            int included;
            if (!SBStrUtils.__Global.StringIsEmpty(productionPlace)) {
                included = signer.Included;
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesForm)) {
                    included |= 8;
                    signer.ProductionPlaceV2.LoadFromDNString(productionPlace);
                } else {
                    included |= 2;
                    signer.ProductionPlace.LoadFromDNString(productionPlace);
                }
                signer.Included = included;
            }
            // The identifier and description are copied even when empty; ApplyProfile checks these
            // fields, not the signer, to decide whether to insert its defaults.
            signer.PolicyId.SigPolicyId.Identifier = policyId;
            signer.PolicyId.SigPolicyId.Description = policyDescription;
            // The policy hash is set only when an algorithm name and a non-empty hash are both
            // present; the method URI is derived from policyHashAlgorithm through the same
            // conversion chain as the other digests.
            if (!SBStrUtils.__Global.StringIsEmpty(policyHashAlgorithm) && policyHash != null && policyHash.Length > 0) {
                signer.PolicyId.SigPolicyHash.DigestValue = SBUtils.__Global.CloneArray(policyHash);
                signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZX.xu(policyHashAlgorithm)));
            }
            SBXMLAdES.TElXMLSigPolicyQualifier qualifier;
            // Adds a URI qualifier when policyUri is set; BR profiles may add another through
            // SetBrazilianPolicy.
            if (!SBStrUtils.__Global.StringIsEmpty(policyUri)) {
                qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
                signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
                qualifier.QualifierType = 1;
                qualifier.SigPolicyURI.URI = policyUri;
            }
            // A single user-notice qualifier carries the explicit text, organization and notice
            // numbers together. Any one of the three is enough to add it, and the other two are
            // copied as they are, even when empty.
            if (!SBStrUtils.__Global.StringIsEmpty(policyExplicitText)
                || !SBStrUtils.__Global.StringIsEmpty(policyNoticeOrganization)
                || (policyNoticeNumbers != null && policyNoticeNumbers.Length > 0)) {
                qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
                signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
                qualifier.QualifierType = 2;
                qualifier.SigPolicyUserNotice.ExplicitText = policyExplicitText;
                qualifier.SigPolicyUserNotice.NoticeRef.Organization = policyNoticeOrganization;
                qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers = policyNoticeNumbers;
            }
            // Either role field is enough; the bit and role list depend on whether xadesForm is an
            // extended form, and AddClaimedRoles adds whichever fields are set.
            if (!SBStrUtils.__Global.StringIsEmpty(claimedRoleText) || !SBStrUtils.__Global.StringIsEmpty(claimedRolesXml)) {
                included = signer.Included;
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesForm)) {
                    included |= 4;
                    AddClaimedRoles(signer.SignerRoleV2.ClaimedRoles);
                } else {
                    included |= 1;
                    AddClaimedRoles(signer.SignerRole.ClaimedRoles);
                }
                signer.Included = included;
            }
            signer.IgnoreTimestampFailure = ignoreTimestampFailure;
            signer.IgnoreChainValidationErrors = csh;
            // When Di.x reports signingTime as unset, the current UTC time is used.
            if (Di.x(signingTime))
                signer.SigningTime = SBUtils.__Global.DateTimeUtcNow();
            else
                signer.SigningTime = signingTime;
            // ApplyProfile must follow every copy above because it overrides form, TSP client,
            // roles, policy and reference settings. It must also precede Generate, so the signer
            // is generated in its final state.
            ApplyProfile();
            signer.Generate();
            // Prefixes and IDs are applied after Generate on signer.QualifyingProperties; an ID
            // left empty keeps whatever the signer already holds.
            signer.QualifyingProperties.XAdESPrefix = sP.AE(xadesPrefix);
            signer.QualifyingProperties.XAdESv141Prefix = sP.AE(xadesV141Prefix);
            if (!Di.N(qualifyingPropertiesId)) signer.QualifyingProperties.ID = qualifyingPropertiesId;
            if (!Di.N(signedPropertiesId)) signer.QualifyingProperties.SignedProperties.ID = signedPropertiesId;
            if (!Di.N(signedSignaturePropertiesId)) signer.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID = signedSignaturePropertiesId;
            // Only non-empty entries are added, each cloned for the signer's current XAdESVersion,
            // which ApplyProfileVersion may already have raised.
            int formatCount = dataObjectFormats.Count;
            for (int i = 0; i < formatCount; i++) {
                SBXMLAdES.TElXMLDataObjectFormat format = dataObjectFormats[i];
                if (!format.IsEmpty())
                    signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add((SBXMLAdES.TElXMLDataObjectFormat)format.Clone(signer.XAdESVersion));
            }
            int indicationCount = commitmentTypeIndications.Count;
            for (int i = 0; i < indicationCount; i++) {
                SBXMLAdES.TElXMLCommitmentTypeIndication indication = commitmentTypeIndications[i];
                if (!indication.IsEmpty())
                    signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications.Add((SBXMLAdES.TElXMLCommitmentTypeIndication)indication.Clone(signer.XAdESVersion));
            }
            U().jW();
        }

        /// <summary>
        /// Adopts a caller's signer without taking ownership, after passing an owned one through
        /// Di.L, and then runs Mo on it with the given hash algorithm.
        /// </summary>
        public void O(SBXMLAdESIntf.TElXAdESSigner externalSigner, string hashAlgorithm) {
            if (ownsSigner) {
                object item = signer;
                Di.L(ref item);
                signer = (SBXMLAdESIntf.TElXAdESSigner)item;
            }
            ownsSigner = false;
            signer = externalSigner;
            Mo(hashAlgorithm);
        }

        /// <summary>
        /// Applies the signed-properties reference settings to an XML signer: an ID when one is set
        /// and, for a non-zero canonicalization setting, a C14N transform appended to SigPropRef's
        /// transform chain. A null signer is ignored.
        /// </summary>
        public void Ml(SBXMLSig.TElXMLSigner xmlSigner) {
            if (xmlSigner == null) return;
            if (!Di.N(signedPropertiesReferenceId))
                xmlSigner.Signature.SignedInfo.SigPropRef.ID = signedPropertiesReferenceId;
            if (signedPropertiesReferenceCanonicalizationMethod != 0) {
                SBXMLTransform.TElXMLC14NTransform transform = new SBXMLTransform.TElXMLC14NTransform(sP.c(signedPropertiesReferenceCanonicalizationMethod));
                xmlSigner.Signature.SignedInfo.SigPropRef.TransformChain.Add(transform);
                // The prefix list is set only when the transform's CanonicalizationMethod, as
                // built from sP.c, is 3 or 4; for other methods the stored list goes unused.
                if (!Di.N(signedPropertiesReferenceInclusiveNamespaces) && (transform.CanonicalizationMethod == 3 || transform.CanonicalizationMethod == 4))
                    transform.InclusiveNamespacesPrefixList = signedPropertiesReferenceInclusiveNamespaces;
            }
        }

        /// <summary>
        /// For ES.Factura with X509 key data, an IncludeDataParams value of 13 becomes 8; any other
        /// value, key data type or profile is left alone. xmlSigner must not be null, since KeyData
        /// is read without a check.
        /// </summary>
        public void MW(SBXMLSig.TElXMLSigner xmlSigner) {
            if (Di.N(profile)) return;
            if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) && xmlSigner.KeyData is SBXMLSec.TElXMLKeyInfoX509Data) {
                SBXMLSec.TElXMLKeyInfoX509Data keyData = xmlSigner.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
                if (keyData.IncludeDataParams == 13) keyData.IncludeDataParams = 8;
            }
        }

        /// <summary>
        /// Adds profile-driven references and data object formats to an XML signer; a profile for
        /// which Di.N holds returns at once. xmlSigner must not be null.
        /// </summary>
        public void MU(SBXMLSig.TElXMLSigner xmlSigner) {
            if (Di.N(profile)) return;
            int count;
            SBXMLSec.TElXMLReference reference;
            // Formats are generated only when the caller configured none, a signer exists, and the
            // profile is ES.Factura, any BR.AD_R name or a listed baseline name. One
            // DataObjectFormat with MIME type text/xml is then added per existing reference.
            if (signer != null && dataObjectFormats.Count == 0
                && (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true)
                || SBStrUtils.__Global.StringStartsWith(profile, "BR.AD_R", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-B", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true)
                || SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))) {
                count = xmlSigner.References.Count;
                for (int i = 0; i < count; i++) {
                    reference = xmlSigner.References[i];
                    // A reference without an ID gets Reference- plus a random number, so the
                    // format's ObjectReference, # plus that ID, has a target.
                    if (SBStrUtils.__Global.StringIsEmpty(reference.ID))
                        reference.ID = "Reference-" + Di.xh(SBRandom.__Global.SBRndGenerate(2147483647));
                    SBXMLAdES.TElXMLDataObjectFormat format = new SBXMLAdES.TElXMLDataObjectFormat(signer.XAdESVersion);
                    signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(format);
                    format.ObjectReference = "#" + reference.ID;
                    format.MimeType = "text/xml";
                    // Under ES.Factura only the first reference's format gets the fixed
                    // description.
                    if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) && i == 0)
                        format.Description = "Factura electrónica";
                }
            }
            // ES.Factura also needs a reference to the KeyInfo element. Existing references are
            // scanned for URI # plus KeyInfo.ID, and the scan runs only when KeyInfo already has
            // an ID.
            if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true)) {
                bool found = false;
                string keyInfoUri;
                if (!SBStrUtils.__Global.StringIsEmpty(xmlSigner.Signature.KeyInfo.ID)) {
                    keyInfoUri = "#" + xmlSigner.Signature.KeyInfo.ID;
                    count = xmlSigner.References.Count;
                    for (int i = 0; i < count; i++) {
                        reference = xmlSigner.References[i];
                        if (reference.URI == keyInfoUri) {
                            found = true;
                            break;
                        }
                    }
                }
                // When no such reference exists, KeyInfo gets a generated ID if it lacks one, and
                // a new reference to it is appended.
                if (!found) {
                    if (SBStrUtils.__Global.StringIsEmpty(xmlSigner.Signature.KeyInfo.ID))
                        xmlSigner.Signature.KeyInfo.ID = "KeyInfo-" + Di.xh(SBRandom.__Global.SBRndGenerate(2147483647));
                    keyInfoUri = "#" + xmlSigner.Signature.KeyInfo.ID;
                    reference = new SBXMLSec.TElXMLReference();
                    xmlSigner.References.Add(reference);
                    // The digest method is copied from References[0], so at least one reference
                    // must exist by this point.
                    reference.DigestMethod = xmlSigner.References[0].DigestMethod;
                    reference.URI = keyInfoUri;
                }
            }
        }

        public void MP(SBXMLSig.TElXMLSigner xmlSigner) {
        }

        /// <summary>
        /// Brings the HTTP TSP client up to date just before Mo or ApplyProfile hand out a client.
        /// An empty tspHashAlgorithm resets the hash to 28932 instead of keeping an earlier value.
        /// </summary>
        public void Kf() {
            if (tspHashAlgorithm != null && tspHashAlgorithm.Length > 0)
                tspClient.HashAlgorithm = ZX.xu(tspHashAlgorithm);
            else
                tspClient.HashAlgorithm = 28932;
            // ReqPolicy is touched only when a policy is given, so clearing tspReqPolicy later
            // leaves the previous OID on the client.
            if (tspReqPolicy != null && tspReqPolicy.Length > 0)
                tspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
            tspClient.URL = timestampServer;
            ((ll)this).U(httpClient);
            if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
                ZX.e(fileTspClient, timestampServer, ZX.xj(tspClient.HashAlgorithm));
        }

        /// <summary>
        /// Every caller shares the one document created on first use; oh passes it through Di.L and
        /// stores back the result.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public SBXMLCore.TElXMLDOMDocument Kd() { return GetXmlDocument(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public SBTSPClient.TElCustomTSPClient KQ() { return GetTimestampClient(); }
        /// <summary>
        /// Version and form accessors convert between the stored codes and public int values
        /// through sP; Mk copies the version only when Ke returns 4.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public int Ke() { return GetXAdESVersionValue(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MJ(int value) { SetXAdESVersionValue(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public int KM() { return GetXAdESFormValue(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MN(int value) { SetXAdESFormValue(value); }
        /// <summary>
        /// The signing time is exposed as text through Di.g and parsed back with Di.b; Mo
        /// substitutes the current UTC time when Di.x reports it unset.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public string KO() { return GetSigningTimeString(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MH(string value) { SetSigningTimeString(value); }
        /// <summary>
        /// Stored exactly as given. GetTimestampClient and Mo decide later, by scheme prefix and
        /// emptiness, whether and which client is used.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public string Ka() { return timestampServer; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MQ(string value) { timestampServer = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Kp() { return profile; }
        /// <summary>
        /// Profile names are matched in ApplyProfileVersion, ApplyProfile, MW and MU. A name
        /// outside the listed ones changes nothing, except that any name starting with BR.AD_R
        /// still makes MU generate data object formats.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public void Ms(string value) { profile = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool Ki() { return ignoreTimestampFailure; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void Mf(bool value) { ignoreTimestampFailure = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Kj() { return tspHashAlgorithm; }
        /// <summary>
        /// Goes through SetTspHashAlgorithm, so a name that fails ZX.xu is not stored.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public void Mt(string value) { SetTspHashAlgorithm(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public string KG() { return tspReqPolicy; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void Mx(string value) { SetTspReqPolicy(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Ky() { return xadesPrefix; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MB(string value) { xadesPrefix = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string KB() { return xadesV141Prefix; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MC(string value) { xadesV141Prefix = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string KX() { return signedPropertiesId; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MG(string value) { signedPropertiesId = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Kw() { return signedSignaturePropertiesId; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void Mr(string value) { signedSignaturePropertiesId = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string KC() { return qualifyingPropertiesId; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MD(string value) { qualifyingPropertiesId = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string KS() { return productionPlace; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MI(string value) { productionPlace = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Ku() { return policyId; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void MZ(string value) { policyId = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Kn() { return policyDescription; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void ya(string value) { policyDescription = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public byte[] Kh() { return policyHash; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yM(byte[] value) { SetPolicyHashValue(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public string Kz() { return policyHashAlgorithm; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yy(string value) { policyHashAlgorithm = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string tV() { return policyUri; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yk(string value) { policyUri = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string tK() { return policyExplicitText; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yE(string value) { policyExplicitText = value; }
        /// <summary>
        /// Text view of the notice numbers; the by-name interface uses the array accessors tM and
        /// yo instead.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public string tr() { return GetNoticeNumbersString(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yv(string value) { SetNoticeNumbersString(value); }
        /// <summary>
        /// Returns the stored array itself, so changing its elements changes what Mo puts in the
        /// user notice.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public int[] tM() { return policyNoticeNumbers; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yo(int[] value) { policyNoticeNumbers = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string tO() { return policyNoticeOrganization; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yl(string value) { policyNoticeOrganization = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string tj() { return claimedRoleText; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yW(string value) { claimedRoleText = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string ty() { return claimedRolesXml; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yU(string value) { claimedRolesXml = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public SBXMLAdES.TElXMLDataObjectFormatList tw() { return dataObjectFormats; }
        [System.Runtime.CompilerServices.SpecialName()]
        public SBXMLAdES.TElXMLCommitmentTypeIndicationList tS() { return commitmentTypeIndications; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string rV() { return signedPropertiesReferenceId; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yP(string value) { signedPropertiesReferenceId = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string rK() { return signedPropertiesReferenceHashAlgorithm; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yJ(string value) { SetSignedPropertiesReferenceHashAlgorithm(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public int rt() { return signedPropertiesReferenceIndex; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yN(int value) { signedPropertiesReferenceIndex = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public int rr() { return signedPropertiesReferenceCanonicalizationMethod; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yH(int value) { signedPropertiesReferenceCanonicalizationMethod = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string rl() { return signedPropertiesReferenceInclusiveNamespaces; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yQ(string value) { signedPropertiesReferenceInclusiveNamespaces = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string rf() { return signingCertificatesHashAlgorithm; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void ys(string value) { SetSigningCertificatesHashAlgorithm(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public string rd() { return GetRefsTimestampTypeString(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yf(string value) { SetRefsTimestampTypeString(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public short rQ() { return refsTimestampType; }
        [System.Runtime.CompilerServices.SpecialName()]
        public string re() { return validationDataRefsHashAlgorithm; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yt(string value) { SetValidationDataRefsHashAlgorithm(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public string rM() { return GetValidationDataRefsDetailsString(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yx(string value) { SetValidationDataRefsDetailsString(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public string rO() { return GetValidationDataValuesDetailsString(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yB(string value) { SetValidationDataValuesDetailsString(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public string ra() { return GetTimestampValidationDataDetailsString(); }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yC(string value) { SetTimestampValidationDataDetailsString(value); }
        [System.Runtime.CompilerServices.SpecialName()]
        public int rp() { return timestampCanonicalizationMethod; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yG(int value) { timestampCanonicalizationMethod = value; }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool ri() { return includeKnownRevocationInfo; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yr(bool value) { includeKnownRevocationInfo = value; }
        /// <summary>
        /// Each registration is combined into the existing delegate, so several callbacks run in
        /// the order they were added; no removal path is offered here.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public void yD(vXD handler) { storeCertificateHandler = System.Delegate.Combine(storeCertificateHandler, handler) as vXD; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yI(vXA handler) { storeCrlHandler = System.Delegate.Combine(storeCrlHandler, handler) as vXA; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void yZ(vXZ handler) { storeOcspResponseHandler = System.Delegate.Combine(storeOcspResponseHandler, handler) as vXZ; }
        [System.Runtime.CompilerServices.SpecialName()]
        public void ka(vNc handler) { timestampNeededHandler = System.Delegate.Combine(timestampNeededHandler, handler) as vNc; }

        /// <summary>
        /// Sets a Brazilian policy on the signer: identifier urn:oid: plus the given OID with
        /// identifier qualifier 2, digest method code 3, and a URI qualifier. Existing signer
        /// policy values are overwritten, and the qualifier is added after any that Mo added.
        /// </summary>
        private void SetBrazilianPolicy(string oid, string uri, string hash) {
            signer.PolicyId.SigPolicyId.Identifier = "urn:oid:" + oid;
            signer.PolicyId.SigPolicyId.IdentifierQualifier = 2;
            signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI((short)3);
            // The digest text from the profile table goes through Di.xS to become the DigestValue
            // bytes.
            signer.PolicyId.SigPolicyHash.DigestValue = Di.xS(hash);
            SBXMLAdES.TElXMLSigPolicyQualifier qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
            signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
            qualifier.QualifierType = 1;
            qualifier.SigPolicyURI.URI = uri;
        }
    }
}
