/*
 * Builds an XAdES signature from stored settings, then adds the XML-signature parts the chosen
 * profile needs. TFg keeps policy, role, production place, timestamp, prefix, ID and reference
 * options in fields and exposes them by name through Cq, CB and Ci. II copies them to a
 * TElXAdESSigner, runs ApplyProfile and calls Generate. Ix, Im and Ig then adjust a TElXMLSigner's
 * SignedProperties reference, key data and reference list. The signer comes from It or P, and the
 * Handle methods pass encoded certificates, CRLs and OCSP responses from signer events to
 * delegates added by xj, xy and xk.
 */
using System;
using SBCustomCertStorage;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBXMLAdES;
using SBXMLAdESIntf;
using SBXMLSec;

namespace sbx200d
{
    /// <summary>
    /// Holds one signing configuration and the signer it is applied to. Most settings reach the
    /// signer only when II runs. Ix, Im and Ig read the profile, reference and format fields again
    /// each time they are called.
    /// </summary>
    public class TFg : ie
    {
        /// <summary>
        /// These three delegates are built up by xj, xy and xk. Each stays null until a handler is
        /// added, which is why the store handlers check for null before invoking.
        /// </summary>
        protected TFK storeCertificateHandler;
        protected TFB storeCRLHandler;
        protected TFC storeOCSPResponseHandler;

        /// <summary>
        /// The signer that II configures. It is null until It or P supplies one, and null again
        /// after lH or SU. AdjustXAdESVersionForProfile and ApplyProfile return early when it is
        /// null; II and AddClaimedRoles read it without a check.
        /// </summary>
        protected SBXMLAdESIntf.TElXAdESSigner signer;
        /// <summary>
        /// Set to true only when It creates the signer with owned set; only then do It, P, lH and
        /// SU pass the signer to ga.L before dropping it. P always sets it to false, so a signer
        /// the caller supplies is only dereferenced.
        /// </summary>
        protected bool ownsSigner;
        /// <summary>
        /// Created once in the constructor and set as tspClient's HTTPClient. ll passes it to P
        /// each time the TSP client is prepared, and SU hands it to ga.L.
        /// </summary>
        protected SBHTTPSClient.TElHTTPSClient httpClient;
        /// <summary>
        /// Configured by ll from tspHashAlgorithm and timestampServer. It is attached to the signer
        /// only when II or ApplyProfile decides a timestamp is needed.
        /// </summary>
        protected SBHTTPTSPClient.TElHTTPTSPClient tspClient;
        /// <summary>
        /// Created on first use by GetDocument and reused afterwards. It is the document that lE
        /// passes to the claimed-role and commitment-type helpers.
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument document;
        /// <summary>
        /// Filled by n, emptied by SH, and assigned to the signer's SigningCertificates in II.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage signingCertificates;
        /// <summary>
        /// These are raw short codes, defaulting to 3 and 2. The public accessors convert them
        /// through eL in both directions, while II copies the raw fields straight to the signer.
        /// </summary>
        protected short xadesVersion;
        protected short xadesForm;
        /// <summary>
        /// II uses the current UTC time whenever ga.b(signingTime) holds, and this value otherwise.
        /// </summary>
        protected DateTime signingTime;
        /// <summary>
        /// When this is empty per ga.f, II does not attach the TSP client. ApplyProfile may still
        /// attach it for a timestamped profile, using a built-in URL instead.
        /// </summary>
        protected string timestampServer;
        /// <summary>
        /// When this is empty, ll falls back to hash code 28932, which is also the constructor
        /// default. A non-empty value is checked by SetTspHashAlgorithm when it is set.
        /// </summary>
        protected string tspHashAlgorithm;
        /// <summary>
        /// Copied to the signer's IgnoreTimestampFailure in II, and also readable and settable by
        /// name.
        /// </summary>
        protected bool ignoreTimestampFailure;

        /// <summary>
        /// Distinguished-name text. When it is non-empty, II loads it into ProductionPlace or
        /// ProductionPlaceV2.
        /// </summary>
        protected string productionPlace;
        /// <summary>
        /// Copied to PolicyId even when empty. For ES.Factura, ApplyProfile fills in a default when
        /// ga.f reports it empty.
        /// </summary>
        protected string sigPolicyId;
        protected string sigPolicyDescription;
        /// <summary>
        /// II applies this only together with a non-empty sigPolicyHashAlgorithm. For ES.Factura,
        /// ApplyProfile puts a fixed digest in its place when it is empty or null.
        /// </summary>
        protected byte[] sigPolicyHash;
        protected string sigPolicyHashAlgorithm;
        /// <summary>
        /// A non-empty URI makes II add a policy qualifier of type 1.
        /// </summary>
        protected string sigPolicyUri;
        /// <summary>
        /// The explicit text, notice numbers and organization together form one type 2 qualifier.
        /// Any one of them being non-empty is enough for II to add it.
        /// </summary>
        protected string sigPolicyExplicitText;
        /// <summary>
        /// Non-null after construction, but xt can store any array. Every reader takes its length
        /// with a null check, so null acts like an empty list.
        /// </summary>
        protected int[] sigPolicyNoticeNumbers;
        protected string sigPolicyNoticeOrganization;
        /// <summary>
        /// Either or both can be set. AddClaimedRoles adds the text as one role and hands the XML
        /// to eL.M. ES.Factura adds a default role only when both are empty.
        /// </summary>
        protected string claimedRoleText;
        protected string claimedRolesXml;
        /// <summary>
        /// Items the user supplies. II appends a clone of each non-empty item, made for the
        /// signer's version. When the format list is empty, Ig creates one format per reference for
        /// the profiles it handles.
        /// </summary>
        protected SBXMLAdES.TElXMLDataObjectFormatList dataObjectFormats;
        protected SBXMLAdES.TElXMLCommitmentTypeIndicationList commitmentTypeIndications;
        /// <summary>
        /// Ix uses this on the SigPropRef of a TElXMLSigner. An ID that ga.f reports empty leaves
        /// the existing ID alone.
        /// </summary>
        protected string signedPropertiesReferenceId;
        /// <summary>
        /// When empty, II uses the digest method derived from the hashAlgorithm passed to it.
        /// </summary>
        protected string signedPropertiesReferenceHashAlgorithm;
        /// <summary>
        /// Defaults to -1 and is copied unchanged to the signer's SignedPropertiesReferenceIndex.
        /// </summary>
        protected int signedPropertiesReferenceIndex;
        /// <summary>
        /// 0 means Ix adds no canonicalization transform. Any other value goes through eL.t to
        /// build one.
        /// </summary>
        protected int signedPropertiesReferenceCanonicalizationMethod;
        /// <summary>
        /// Applied only when the transform's CanonicalizationMethod is 3 or 4.
        /// </summary>
        protected string signedPropertiesReferenceInclusiveNamespacesPrefixList;
        /// <summary>
        /// When empty, each of these falls back to II's main digest method. Their setters reject
        /// names for which ZR.bh or HashAlgorithmToDigestMethod throws.
        /// </summary>
        protected string signingCertificatesHashAlgorithm;
        protected string validationDataRefsHashAlgorithm;
        /// <summary>
        /// Short codes with constructor defaults 0, 63, 63 and 7. They are exposed as text through
        /// eL converters and copied raw to the signer in II. The LT and LTA profiles later
        /// overwrite the first two on the signer.
        /// </summary>
        protected short refsTimestampType;
        protected short validationDataRefsDetails;
        protected short validationDataValuesDetails;
        protected short timestampValidationDataDetails;
        /// <summary>
        /// Passed through eL.mY and set on QualifyingProperties after Generate.
        /// </summary>
        protected string xadesPrefix;
        protected string xadesV141Prefix;
        /// <summary>
        /// After Generate, each ID is written to its QualifyingProperties element, but only when
        /// ga.f reports it non-empty. All three default to empty.
        /// </summary>
        protected string signedPropertiesId;
        protected string signedSignaturePropertiesId;
        protected string qualifyingPropertiesId;
        /// <summary>
        /// Switches on the profile rules in AdjustXAdESVersionForProfile, ApplyProfile, Im and Ig.
        /// The names tested there are the eight XAdES.BASELINE variants and ES.Factura. A value
        /// that ga.f reports empty turns every profile rule off.
        /// </summary>
        protected string profile;
        /// <summary>
        /// The form and version accessors convert between the int callers use and the stored short
        /// through eL. II copies the stored shorts to the signer directly.
        /// </summary>
        protected int GetXAdESForm() { return eL.L(this.xadesForm); }
        protected int GetXAdESVersion() { return eL.r(this.xadesVersion); }
        protected void SetXAdESForm(int value) { this.xadesForm = eL.w(value); }
        protected void SetXAdESVersion(int value) { xadesVersion = eL.a(value); }
        /// <summary>
        /// The signing time crosses the public boundary as text, converted by ga.w on reading and
        /// ga.y on writing.
        /// </summary>
        protected string GetSigningTime() { return ga.w(signingTime); }
        protected void SetSigningTime(string value) { signingTime = ga.y(value); }
        /// <summary>
        /// Stores whatever ga.OQ returns for the given bytes.
        /// </summary>
        protected void SetSigPolicyHash(byte[] value) { sigPolicyHash = ga.OQ(value); }
        /// <summary>
        /// Joins sigPolicyNoticeNumbers into one text. Each number is converted by ga.OL and
        /// appended after a comma, so the built text starts with a separator. For example, three
        /// numbers give three comma-prefixed items. If that text is non-empty, it is passed to ga.B
        /// starting one past ga.m(), with a length one less than its own. A null or empty array
        /// skips both steps and returns an empty string.
        /// </summary>
        protected string GetSigPolicyNoticeNumbersText()
        {
            string result = "";
            int[] numbers = this.sigPolicyNoticeNumbers;
            int count;
            // A null array counts as zero items.
            if (numbers != null) count = numbers.Length; else { count = 0; }
            int last = count - 1;
            int index = 0;
            // With a count of 0, last is -1, so this guard skips the do-while entirely instead of
            // reading element 0 of an empty array.
            if (index <= last) do
            {
                {
                    result = result + "," + ga.OL(this.sigPolicyNoticeNumbers[index]);
                }
                index++;
            }
            while (index != last + 1);
            string text = result;
            int length; if ((object)result != null) length = text.Length; else { length = 0; }
            // The ga.B step runs only when something was appended; an empty result is returned
            // unchanged.
            if (length > 0)
            {
                string input = result;
                int start = ga.m() + 1;
                string current = result;
                int currentLength; if ((object)result != null) currentLength = current.Length; else { currentLength = 0; }
                result = ga.B(input, start, currentLength - 1);
            }
            return result;
        }
        /// <summary>
        /// Parses comma-separated text into sigPolicyNoticeNumbers and replaces the previous array,
        /// even when the text is empty. It starts from ga.L(null, 0) and takes one item per pass:
        /// the text before the next comma, or the whole remainder. Each item goes through ga.Od and
        /// is stored at index count after ga.L is given count + 1. A null or empty value stops at
        /// the first check and stores the starting array.
        /// </summary>
        protected void SetSigPolicyNoticeNumbersText(string value)
        {
            int[] numbers = null;
            numbers = ga.L(numbers, 0);
            string rest = value;
            while (true)
            {
                string current = rest;
                int restLength; if ((object)rest != null) restLength = current.Length; else { restLength = 0; }
                // This is the only exit from the loop: it ends once the remainder is null or
                // empty.
                if (restLength <= 0)
                {
                    break;
                }
                int commaPos = ga.Z(rest, ","); string item;
                // If ga.Z reports a position at or above ga.m(), the text is split there.
                // Otherwise the remainder is the last item, and rest is cleared so the next check
                // ends the loop.
                if (!(commaPos < ga.m()))
                {
                    item = ga.B(rest, ga.m(), commaPos - ga.m());
                    // Parsing resumes one past the comma, so the separator is never part of the
                    // next item.
                    rest = ga.DT(rest, commaPos + 1);
                }
                else
                {
                    item = rest;
                    rest = "";
                }
                int number = ga.Od(item);
                int[] existing = numbers;
                int existingLength; if (numbers != null) existingLength = existing.Length; else { existingLength = 0; }
                int count = existingLength;
                // The array is requested with count + 1 elements because the next line writes
                // index count.
                numbers = ga.L(numbers, count + 1);
                numbers[count] = number;
            }
            this.sigPolicyNoticeNumbers = numbers;
        }
        /// <summary>
        /// Stores a TSP hash algorithm name. A value for which ga.f holds is stored without
        /// checking; if its length is 0, ll later falls back to code 28932. Any other value is
        /// stored only if ZR.bh accepts it without throwing. On an exception, ga.I is called with
        /// code 1048580 and the field keeps its previous value.
        /// </summary>
        protected void SetTspHashAlgorithm(string value)
        {
            if (ga.f(value))
            {
                this.tspHashAlgorithm = value;
                return;
            }
            try
            {
                    ZR.bh(value);
                    this.tspHashAlgorithm = value;
            }
            catch (Exception)
            {
                    ga.I(1048580, "Unsupported hash algorithm");
            }
        }
        /// <summary>
        /// Follows the same pattern, but the name must also pass HashAlgorithmToDigestMethod,
        /// because II later turns it into the SignedProperties reference's digest method. A failing
        /// name calls ga.I with 1048580 and leaves the old value in place.
        /// </summary>
        protected void SetSignedPropertiesReferenceHashAlgorithm(string value)
        {
            if (ga.f(value))
            {
                this.signedPropertiesReferenceHashAlgorithm = value;
                return;
            }
            try
            {
                SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZR.bh(value));
                this.signedPropertiesReferenceHashAlgorithm = value;
            }
            catch (Exception)
            {
                    ga.I(1048580, "Unsupported hash algorithm");
            }
        }
        /// <summary>
        /// Applies the same check to the hash II uses for signing certificates. The field stays
        /// unchanged when either conversion throws.
        /// </summary>
        protected void SetSigningCertificatesHashAlgorithm(string value)
        {
            if (ga.f(value))
            {
                signingCertificatesHashAlgorithm = value;
                return;
            }
            try
            {
                    SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZR.bh(value));
                    this.signingCertificatesHashAlgorithm = value;
            }
            catch (Exception)
            {
                    ga.I(1048580, "Unsupported hash algorithm");
            }
        }
        /// <summary>
        /// Applies the same check to the validation-data references hash. II falls back to its main
        /// digest method when the stored value is empty per ga.f.
        /// </summary>
        protected void SetValidationDataRefsHashAlgorithm(string value)
        {
            if (ga.f(value))
            {
                this.validationDataRefsHashAlgorithm = value;
                return;
            }
            try
            {
                SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZR.bh(value));
                this.validationDataRefsHashAlgorithm = value;
            }
            catch (Exception)
            {
                    ga.I(1048580, "Unsupported hash algorithm");
            }
        }
        /// <summary>
        /// Text accessors for the four short codes. Each setter hands the text and the current
        /// value to its eL converter and stores the result. EA returns the raw refsTimestampType
        /// instead.
        /// </summary>
        protected string GetRefsTimestampType() { return eL.mr(this.refsTimestampType); }
        protected void SetRefsTimestampType(string value) { this.refsTimestampType = eL.s(value, this.refsTimestampType); }
        protected string GetValidationDataRefsDetails() { return eL.ma(this.validationDataRefsDetails); }
        protected void SetValidationDataRefsDetails(string value) { this.validationDataRefsDetails = eL.I(value, this.validationDataRefsDetails); }
        protected string GetValidationDataValuesDetails() { return eL.mp(this.validationDataValuesDetails); }
        protected void SetValidationDataValuesDetails(string value) { this.validationDataValuesDetails = eL.u(value, this.validationDataValuesDetails); }
        protected string GetTimestampValidationDataDetails() { return eL.mF(this.timestampValidationDataDetails); }
        protected void SetTimestampValidationDataDetails(string value) { this.timestampValidationDataDetails = eL.o(value, this.timestampValidationDataDetails); }
        /// <summary>
        /// Creates the DOM document on first request and returns the same instance afterwards, so
        /// every role and commitment type built through lE gets the same document.
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument GetDocument()
        {
            if (this.document == null) this.document = new SBXMLCore.TElXMLDOMDocument();
            return this.document;
        }
        /// <summary>
        /// Adds this object's claimed roles to the given list, using the signer's current
        /// XAdESVersion, so the signer must be set and its version final. The text becomes one role
        /// through AddText. The XML goes to eL.M with a new TElXMLClaimedRole template and the
        /// element name "ClaimedRole". Each part is skipped when StringIsEmpty reports it empty,
        /// and II sets the matching Included bit around this call.
        /// </summary>
        protected void AddClaimedRoles(SBXMLAdES.TElXMLClaimedRolesList roles)
        {
            TFg self = this;
            if (!SBStrUtils.__Global.StringIsEmpty(this.claimedRoleText)) roles.AddText(this.signer.XAdESVersion, self.lE(), this.claimedRoleText);
            if (!SBStrUtils.__Global.StringIsEmpty(this.claimedRolesXml)) eL.M(this.claimedRolesXml, self.lE(), roles, new SBXMLAdES.TElXMLClaimedRole(this.signer.XAdESVersion), "ClaimedRole");
        }
        /// <summary>
        /// Raises the signer's XAdESVersion from 3 to 4 for the eight XAdES.BASELINE profile names
        /// and leaves any other version or profile alone. It reads signer.XAdESVersion, so II must
        /// assign the version before calling it and the form after. For example, version 3 with
        /// "XAdES.BASELINE-T" ends at 4, while version 3 with "ES.Factura" stays 3.
        /// </summary>
        protected void AdjustXAdESVersionForProfile()
        {
            // Returns when ga.f holds for the profile or when no signer is set.
            if (!ga.f(this.profile) ? this.signer == null : true) return;
            if (this.signer.XAdESVersion != 3) return;
            // Each nested conditional adds one more StringEquals test, so the condition is true
            // when the profile matches any of the eight baseline names.
            if (!(!(!(!(!(!(!SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-B", true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-T", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LT", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LTA", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-B", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-T", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LT", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LTA", true) : true)
            {
                this.signer.XAdESVersion = 4;
            }
        }

        /// <summary>
        /// Adjusts the signer after II has copied every setting and before Generate. It maps the
        /// default form code 2 to a profile-specific form, and attaches a timestamp client for
        /// timestamped profiles that lack one. It also fills in ES.Factura role and policy defaults
        /// and fixes the reference settings for the LT and LTA profiles. Like
        /// AdjustXAdESVersionForProfile, it does nothing without a profile or a signer.
        /// </summary>
        protected void ApplyProfile()
        {
            TFg self = this;
            if (!ga.f(this.profile) ? this.signer == null : true) return;
            // Only form 2, the constructor default, is remapped; a form the caller set to anything
            // else is kept. For example, "XAdES.BASELINE-LT" with form 2 gives 7, while
            // "XAdES.BASELINE-B" or an unknown name leaves 2.
            if (this.signer.XAdESForm == 2)
            {
                if (SBStrUtils.__Global.StringEquals(this.profile, "ES.Factura", true))
                {
                    this.signer.XAdESForm = 3;
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-T", true))
                    {
                        this.signer.XAdESForm = 4;
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LT", true))
                        {
                            this.signer.XAdESForm = 7;
                        }
                        else
                        {
                            if (SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LTA", true))
                            {
                                this.signer.XAdESForm = 8;
                            }
                            else
                            {
                                if (SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-B", true))
                                {
                                    this.signer.XAdESForm = 9;
                                }
                                else
                                {
                                    if (SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-T", true))
                                    {
                                        this.signer.XAdESForm = 11;
                                    }
                                    else
                                    {
                                        if (SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LT", true))
                                        {
                                            this.signer.XAdESForm = 15;
                                        }
                                        else
                                        {
                                            if (SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LTA", true))
                                            {
                                                this.signer.XAdESForm = 16;
                                            }

                                        }

                                    }

                                }

                            }

                        }

                    }

                }

            }

            // Applies only when II left the signer without a TSP client, which happens when
            // timestampServer is empty or the form is below 4. The profile must also be one of the
            // six T, LT or LTA names.
            if (this.signer.TSPClient == null ? !(!(!(!(!SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-T", true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LT", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LTA", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-T", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LT", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LTA", true) : true : false)
            {
                // ll copies timestampServer into the URL, so the default below has to be written
                // after this call or ll would overwrite it with the empty value.
                self.ll();
                if (ga.f(this.timestampServer))
                {
                    // Used only when no timestamp server was configured.
                    this.tspClient.URL = "https://freetsa.org/tsr";
                }
                this.signer.TSPClient = this.tspClient;
            }

            // The ES.Factura defaults fill only values the caller left empty per ga.f, so explicit
            // settings win.
            if (SBStrUtils.__Global.StringEquals(this.profile, "ES.Factura", true))
            {
                // Adds the fixed role "emisor" only when both claimedRoleText and claimedRolesXml
                // are empty, which is exactly the case where II added no role.
                if (!ga.f(this.claimedRoleText) ? false : ga.f(this.claimedRolesXml))
                {
                    int included = this.signer.Included;
                    // Uses the signer's form after the remapping above, so this check sees the
                    // profile's form. Extended forms get bit 4 and SignerRoleV2; other forms get
                    // bit 1 and SignerRole.
                    if (SBXMLAdES.__Global.IsExtendedXAdESForm(this.signer.XAdESForm))
                    {
                        included = included | 4;
                        this.signer.SignerRoleV2.ClaimedRoles.AddText(this.signer.XAdESVersion, self.lE(), "emisor");
                    }
                    else
                    {
                        included = included | 1;
                        this.signer.SignerRole.ClaimedRoles.AddText(this.signer.XAdESVersion, self.lE(), "emisor");
                    }

                    this.signer.Included = included;
                }

                // Identifier qualifier 1 is set only together with the default identifier. A
                // caller-supplied identifier keeps whatever qualifier the signer already has.
                if (ga.f(this.sigPolicyId))
                {
                    this.signer.PolicyId.SigPolicyId.Identifier = "http://www.facturae.es/politica_de_firma_formato_facturae/politica_de_firma_formato_facturae_v3_1.pdf";
                    this.signer.PolicyId.SigPolicyId.IdentifierQualifier = 1;
                }
                if (ga.f(this.sigPolicyDescription))
                {
                    this.signer.PolicyId.SigPolicyId.Description = "Política de Firma FacturaE v3.1";
                }

                // An empty or null sigPolicyHash gets a fixed digest under DigestMethodToURI(1). A
                // non-empty hash is left as II handled it, which depended on
                // sigPolicyHashAlgorithm.
                byte[] policyHash = this.sigPolicyHash;
                int policyHashLength; if (policyHash != null) policyHashLength = policyHash.Length; else { policyHashLength = 0; }
                if (policyHashLength == 0)
                {
                    this.signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(1);
                    this.signer.PolicyId.SigPolicyHash.DigestValue = SBXMLUtils.__Global.ConvertFromBase64String("Ohixl6upD6av8N7pEvDABhEL6hM=");
                }
            }

            // The LT and LTA profiles force ReferenceTimestampType 3 and ValidationDataRefsDetails
            // 0. This overrides the values II copied from refsTimestampType and
            // validationDataRefsDetails.
            if (!(!(!SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LT", true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LTA", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LT", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LTA", true) : true)
            {
                this.signer.ReferenceTimestampType = 3;
                this.signer.ValidationDataRefsDetails = 0;
            }
        }
        /// <summary>
        /// Runs before each certificate validation the signer raises, once II has subscribed it. It
        /// passes the validator to a and to cpm.V, then turns on LookupCRLByNameIfDPNotPresent.
        /// </summary>
        protected void HandleBeforeCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator)
        {
            TFg self = this;
            self.a(validator);
            cpm.V(validator);
            validator.LookupCRLByNameIfDPNotPresent = true;
        }
        /// <summary>
        /// Appends the validator's log text to cpp, so the log grows across every certificate
        /// validated. cpn and cpo are overwritten on each call, so they end up holding the values
        /// for the last certificate. The validator is then handed to cpm.E.
        /// </summary>
        protected void HandleAfterCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason)
        {
            cpp += validator.InternalLogger.Log.Text;
            cpn = ZR.P(validity);
            cpo = ZR.a(reason);
            cpm.E(validator);
        }
        /// <summary>
        /// Forwards a certificate the signer wants stored; a null certificate is ignored and leaves
        /// location untouched. ga.Of turns the location text into an array, and every registered
        /// delegate receives that array with the certificate bytes. Because the array is shared by
        /// reference, ga.Ob turns the entries as the delegates left them back into location for the
        /// signer.
        /// </summary>
        protected void HandleStoreCertificate(object sender, SBX509.TElX509Certificate certificate, ref string location)
        {
            if (certificate == null) return;
            byte[] data = certificate.CertificateBinary;
            string[] locations = ga.Of(location);
            if ((object)this.storeCertificateHandler != null) storeCertificateHandler.Invoke(data, locations);
            location = ga.Ob(locations);
        }

        /// <summary>
        /// Same flow for CRLs, using the bytes from SaveToBuffer.
        /// </summary>
        protected void HandleStoreCRL(object sender, SBCRL.TElAbstractCRL crl, ref string location)
        {
            if (crl == null) return;
            byte[] data = crl.SaveToBuffer();
            string[] locations = ga.Of(location);
            if ((object)this.storeCRLHandler != null) storeCRLHandler.Invoke(data, locations);
            location = ga.Ob(locations);
        }
        /// <summary>
        /// Same flow for OCSP responses, which first need their encoded bytes. The first Save runs
        /// with a null buffer and size 0, and the buffer is then set to the size that call leaves.
        /// The second Save writes into that buffer, and the last SetLength cuts it to the size that
        /// call reports.
        /// </summary>
        protected void HandleStoreOCSPResponse(object sender, SBOCSPClient.TElOCSPResponse response, ref string location)
        {
            byte[] data = null;
            if (response == null) return;
            int size = 0;
            response.Save(ref data, 0, ref size);
            SBUtils.__Global.SetLength(ref data, size);
            response.Save(ref data, 0, ref size);
            SBUtils.__Global.SetLength(ref data, size);
            string[] locations = ga.Of(location);
            if ((object)this.storeOCSPResponseHandler != null) storeOCSPResponseHandler.Invoke(data, locations);
            location = ga.Ob(locations);
        }

        /// <summary>
        /// Sets the defaults the rest of the class relies on. There is no signer yet, and the TSP
        /// client is wired to its own HTTPS client with hash code 28932. Version is 3 and form 2,
        /// text settings are empty, and the prefixes are "xades" and "xadesv141". The lists start
        /// empty, the reference index is -1, and the detail codes are 0, 63, 63 and 7. The document
        /// stays null for GetDocument to create.
        /// </summary>
        public TFg() : base()
        {
            TFg self = this;
            this.signer = null;
            this.ownsSigner = false;
            this.tspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
            this.httpClient = new SBHTTPSClient.TElHTTPSClient();
            self.n(this.httpClient);
            this.tspClient.HTTPClient = this.httpClient;
            // ll falls back to this same code when tspHashAlgorithm is empty.
            this.tspClient.HashAlgorithm = 28932;
            this.document = null;
            this.signingCertificates = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            this.xadesVersion = 3;
            this.xadesForm = 2;
            this.timestampServer = "";
            this.ignoreTimestampFailure = false;
            this.tspHashAlgorithm = "";
            this.xadesPrefix = "xades";
            this.xadesV141Prefix = "xadesv141";
            this.signedPropertiesId = "";
            this.signedSignaturePropertiesId = "";
            this.qualifyingPropertiesId = "";
            this.productionPlace = "";
            this.sigPolicyId = "";
            this.sigPolicyDescription = "";
            this.sigPolicyHash = ga.I();
            this.sigPolicyHashAlgorithm = "";
            this.sigPolicyUri = "";
            this.sigPolicyExplicitText = "";
            this.sigPolicyNoticeNumbers = new int[0];
            this.claimedRoleText = "";
            this.claimedRolesXml = "";
            this.dataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
            this.commitmentTypeIndications = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
            // Several reference and hash fields start from ga.j() rather than a literal; later
            // code tests them with ga.f before using them.
            this.signedPropertiesReferenceId = ga.j();
            this.signedPropertiesReferenceHashAlgorithm = ga.j();
            // II copies -1 to the signer unchanged.
            this.signedPropertiesReferenceIndex = (-1);
            signedPropertiesReferenceCanonicalizationMethod = 0;
            this.signedPropertiesReferenceInclusiveNamespacesPrefixList = ga.j();
            this.signingCertificatesHashAlgorithm = ga.j();
            this.validationDataRefsHashAlgorithm = ga.j();
            this.refsTimestampType = 0;
            this.validationDataRefsDetails = 63;
            this.validationDataValuesDetails = 63;
            this.timestampValidationDataDetails = 7;
            this.profile = "";
        }

        /// <summary>
        /// Releases what this object holds before base.SU runs. The signer goes to ga.L only when
        /// ownsSigner is set; a supplied signer is just dropped. The lists, document, both clients
        /// and the certificate storage are each passed to ga.L by reference, and whatever ga.L
        /// leaves is stored back in their fields.
        /// </summary>
        public override void SU()
        {
            object obj;
            if (ownsSigner)
            {
                obj = (object)this.signer;
                ga.L(ref obj);
                this.signer = (SBXMLAdESIntf.TElXAdESSigner)obj;
            }
            // Cleared in both cases, so nothing after SU reaches the old signer through this
            // field.
            this.signer = null;
            obj = (object)this.dataObjectFormats;
            ga.L(ref obj);
            this.dataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)obj;
            obj = (object)this.commitmentTypeIndications;
            ga.L(ref obj);
            this.commitmentTypeIndications = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)obj;
            obj = (object)this.document;
            ga.L(ref obj);
            this.document = (SBXMLCore.TElXMLDOMDocument)obj;
            obj = (object)this.tspClient;
            ga.L(ref obj);
            this.tspClient = (SBHTTPTSPClient.TElHTTPTSPClient)obj;
            obj = (object)this.httpClient;
            ga.L(ref obj);
            this.httpClient = (SBHTTPSClient.TElHTTPSClient)obj;
            obj = (object)this.signingCertificates;
            ga.L(ref obj);
            this.signingCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            base.SU();
        }

        /// <summary>
        /// Reports whether a setting name is handled here or by the base class. The nested
        /// conditionals form one OR: the result is true as soon as base.Cq accepts the name,
        /// StringEquals matches a listed name, or eL.md or eL.mi accepts it. Any name added here
        /// needs matching branches in CB and Ci, which test the same names in the same order.
        /// </summary>
        public override bool Cq(string name)
        {
            return !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.Cq(name) ? SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true) : true) ? SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true) : true) ? SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true) : true) ? SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true) : true) ? SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true) : true) ? SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true) : true) ? eL.md(name) : true) ? eL.mi(name) : true) ? SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true) : true) ? SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true) : true) ? SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true) : true) ? SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true) : true) ? SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true) : true) ? SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true) : true) ? SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true) : true) ? SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true) : true;
        }
        /// <summary>
        /// Returns a setting as text, trying names in the same order as Cq. Each match converts the
        /// getter's value through gq.VR.L().CH, and integer settings are widened to long first.
        /// Names accepted by eL.md or eL.mi are read from the format or commitment lists through
        /// eL.E and eL.f. Unmatched names go to base.CB.
        /// </summary>
        public override string CB(string name)
        {
            TFg self = this;
            if (SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true)) return gq.VR.L().CH((self.lA())); else if (SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true)) return gq.VR.L().CH((self.lv())); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true)) return gq.VR.L().CH((self.Er())); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true)) return gq.VR.L().CH((self.lK())); else if (SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true)) return gq.VR.L().CH((self.lY())); else if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true)) return gq.VR.L().CH((self.lT())); else if (SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true)) return gq.VR.L().CH((self.lf())); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true)) return gq.VR.L().CH((self.lM())); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true)) return gq.VR.L().CH((self.lp())); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true)) return gq.VR.L().CH((self.lB())); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true)) return gq.VR.L().CH((self.ld())); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true)) return gq.VR.L().CH((self.lu())); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true)) return gq.VR.L().CH((self.lg())); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true)) return gq.VR.L().CH((self.lq())); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true)) return gq.VR.L().CH((self.lZ())); else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true)) return gq.VR.L().CH((self.EH())); else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true)) return gq.VR.L().CH((self.El())); else if (eL.md(name)) return gq.VR.L().CH((eL.E(self.EE(), name))); else if (eL.mi(name)) return gq.VR.L().CH((eL.f(self.EW(), name))); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true)) return gq.VR.L().CH((self.Ex())); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true)) return gq.VR.L().CH(((long)self.Eo())); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true)) return gq.VR.L().CH(((long)self.Ej())); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true)) return gq.VR.L().CH((self.En())); else if (SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true)) return gq.VR.L().CH((self.Ei())); else if (SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true)) return gq.VR.L().CH((self.Ec())); else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true)) return gq.VR.L().CH((self.Ev())); else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true)) return gq.VR.L().CH((self.EK())); else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true)) return gq.VR.L().CH((self.EY())); else if (SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true)) return gq.VR.L().CH((self.ET())); else if (SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true)) return gq.VR.L().CH((self.li())); else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)) return gq.VR.L().CH((self.lc())); else return base.CB(name);
        }
        /// <summary>
        /// Sets a setting from text, testing names in the same order as CB. Plain strings go
        /// through gq.VR.L().n. The policy hash, reference index, canonicalization method and
        /// IgnoreTimestampFailure pass their current value to the converter along with the text,
        /// and notice numbers pass an empty array. Hash-algorithm names go through the checking
        /// setters xW, xA, xn and Iu, so a rejected name leaves the old value. Unmatched names go
        /// to base.Ci.
        /// </summary>
        public override void Ci(string name, string value)
        {
            TFg self = this;
            if (SBStrUtils.__Global.StringEquals(name, "XAdESPrefix", true)) self.IO((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "XAdESv141Prefix", true)) self.Ie((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceID", true)) self.xg((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesID", true)) self.Ij((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SignedSignaturePropertiesID", true)) self.Iy((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "QualifyingPropertiesID", true)) self.Ik((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "ProductionPlace", true)) self.IC((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyID", true)) self.Ip((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyDescription", true)) self.If((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHash", true)) self.IQ((gq.VR.L().P(value, self.lB()))); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyHashAlgorithm", true)) self.Ib((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyURI", true)) self.IV((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyExplicitText", true)) self.IS((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeNumbers", true)) self.xt((gq.VR.L().w(value, new int[0]))); else if (SBStrUtils.__Global.StringEquals(name, "SigPolicyNoticeOrganization", true)) self.xI((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRoleText", true)) self.xx((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "ClaimedRolesXML", true)) self.xm((gq.VR.L().n(value))); else if (eL.md(name)) eL.K(self.EE(), name, (gq.VR.L().n(value))); else if (eL.mi(name)) eL.q(self.EW(), self.lE(), name, (gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceHashAlgorithm", true)) self.xW((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceIndex", true)) self.xH((gq.VR.L().CN(value, self.Eo()))); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceCanonicalizationMethod", true)) self.xR((gq.VR.L().CN(value, self.Ej()))); else if (SBStrUtils.__Global.StringEquals(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true)) self.xL((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "SigningCertificatesHashAlgorithm", true)) self.xA((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "RefsTimestampType", true)) self.xd((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsHashAlgorithm", true)) self.xn((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataRefsDetails", true)) self.xu((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "ValidationDataValuesDetails", true)) self.xO((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "TimestampValidationDataDetails", true)) self.xe((gq.VR.L().n(value))); else if (SBStrUtils.__Global.StringEquals(name, "IgnoreTimestampFailure", true)) self.In((gq.VR.L().c(value, self.li()))); else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)) self.Iu((gq.VR.L().n(value))); else base.Ci(name, value);
        }

        /// <summary>
        /// Copies this object's settings into another configuration object, which must be a TFY. If
        /// it is not, ga.y() is called first, and the later cast to TFY would throw for any other
        /// type. Shared values go through the ii setters, and three lists are copied through Cx.
        /// The TFY part adds the TSP hash algorithm and the three detail codes in their text form.
        /// </summary>
        public void V(ii target)
        {
            TFg self = this;
            if (!((object)target is TFY)) ga.y();
            target.o(self.h());
            target.I(self.Al());
            target.n(self.AA());
            target.s(self.Ax());
            target.b(self.Av());
            target.hc(self.Ac());
            target.j(self.Am());
            target.hE(self.AP());
            target.hD(self.Aq());
            target.hu(self.Aw());
            target.hh(self.AK());
            target.ha(self.At());
            target.hT(self.AY());
            target.hx(self.Ab());
            target.Ae().Cx((gH)self.Ae());
            target.AN().Cx((gH)self.AN());
            target.Ar().Cx((gH)self.Ar());
            TFY settings = ((TFY)target);
            settings.P(((ie)self).u());
            settings.g(((ie)self).n());
            settings.I(self.k());
            settings.uR(self.lc());
            settings.uT(self.EK());
            settings.ue(self.EY());
            settings.uK(self.ET());
        }
        /// <summary>
        /// Works in the reverse direction: after the same ga.y() check, it reads the Q list and
        /// three values back from a TFY origin.
        /// </summary>
        public void Z(ii origin)
        {
            TFg self = this;
            if (!((object)origin is TFY)) ga.y();
            TFY settings = ((TFY)origin);
            self.Q().Cx((gH)settings.Q());
            self.hw(settings.AJ());
            self.hq(settings.As());
            self.hG(settings.AF());
        }
        /// <summary>
        /// Runs the base reset, then empties signingCertificates, so certificates from an earlier n
        /// call are gone.
        /// </summary>
        public override void SH()
        {
            base.SH();
            this.signingCertificates.Clear();
        }

        /// <summary>
        /// Replaces the signing certificate set. It clears the storage, adds the certificate's ai_
        /// object when both the wrapper and ai_ are non-null, then passes certificates and the
        /// storage to id.v.
        /// </summary>
        public void n(dM certificate, iF certificates)
        {
            this.signingCertificates.Clear();
            if (certificate == null ? false : certificate.ai_ != null) this.signingCertificates.Add((SBX509.TElX509Certificate)certificate.ai_, false);
            id.v(certificates, this.signingCertificates, false, false);
        }
        /// <summary>
        /// Creates a new signer and returns it unconfigured; II still has to run on it. A signer
        /// this object owned before goes to ga.L first. owned defaults to true, so by default SU,
        /// lH, It and P will later pass this signer to ga.L.
        /// </summary>
        public SBXMLAdESIntf.TElXAdESSigner It(bool owned = true)
        {
            if (ownsSigner)
            {
                object obj = (object)this.signer;
                ga.L(ref obj);
                this.signer = (SBXMLAdESIntf.TElXAdESSigner)obj;
            }
            this.ownsSigner = owned;
            this.signer = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
            return this.signer;
        }
        /// <summary>
        /// Detaches the current signer, passing it to ga.L only if this object owned it. It then
        /// resets ownsSigner and calls m.
        /// </summary>
        public void lH()
        {
            TFg self = this;
            if (this.ownsSigner)
            {
                object obj = (object)this.signer;
                ga.L(ref obj);
                this.signer = (SBXMLAdESIntf.TElXAdESSigner)obj;
            }
            this.signer = null;
            this.ownsSigner = false;
            self.m();
        }
        /// <summary>
        /// Copies every stored setting to the signer and generates the XAdES properties; It or P
        /// must have set the signer first. The order matters: version, the profile version step,
        /// then form, then the plain settings. ApplyProfile follows so profile rules override those
        /// settings, then Generate. Only after Generate come the prefixes, IDs, data object formats
        /// and commitment types on QualifyingProperties.
        /// </summary>
        public void II(string hashAlgorithm)
        {
            TFg self = this;
            self.m();
            // hashAlgorithm must be a name that ZR.bh and HashAlgorithmToDigestMethod accept. The
            // resulting digest method is the fallback for each of the three hash overrides below
            // whose own name ga.f reports empty.
            short digestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZR.bh(hashAlgorithm));
            this.signer.XAdESVersion = this.xadesVersion;
            // Must come after the version assignment and before the form assignment, because it
            // reads signer.XAdESVersion to raise 3 to 4 for baseline profiles.
            self.AdjustXAdESVersionForProfile();
            this.signer.XAdESForm = this.xadesForm;
            this.signer.OfflineMode = this.cpd;
            this.signer.GracePeriod = this.D;
            this.signer.SignedPropertiesReferenceIndex = this.signedPropertiesReferenceIndex;
            if (ga.f(this.signedPropertiesReferenceHashAlgorithm)) this.signer.SignedPropertiesReferenceDigestMethod = digestMethod; else this.signer.SignedPropertiesReferenceDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZR.bh(this.signedPropertiesReferenceHashAlgorithm));
            if (ga.f(this.signingCertificatesHashAlgorithm)) this.signer.SigningCertificatesDigestMethod = digestMethod; else this.signer.SigningCertificatesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZR.bh(this.signingCertificatesHashAlgorithm));
            this.signer.SigningCertificates = this.signingCertificates;
            this.signer.ForceCompleteChainValidation = this.cpe;
            this.signer.ReferenceTimestampType = this.refsTimestampType;
            this.signer.ValidationDataRefsDetails = this.validationDataRefsDetails;
            if (ga.f(this.validationDataRefsHashAlgorithm)) this.signer.ValidationDataRefsDigestMethod = digestMethod; else this.signer.ValidationDataRefsDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZR.bh(this.validationDataRefsHashAlgorithm));
            this.signer.ValidationDataValuesDetails = this.validationDataValuesDetails;
            this.signer.TimestampValidationDataDetails = this.timestampValidationDataDetails;
            // Handlers are added with +=, so calling II again on the same signer adds another
            // subscription and each event then runs the handler once more.
            this.signer.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(HandleBeforeCertificateValidate);
            this.signer.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(HandleAfterCertificateValidate);
            this.signer.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(HandleStoreCertificate);
            this.signer.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(HandleStoreCRL);
            this.signer.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(HandleStoreOCSPResponse);
            // Attaches the TSP client only when a server is set and XAdESFormGreaterOrEqual
            // reports the form at least 4. Otherwise the client is cleared, which lets
            // ApplyProfile supply one for timestamped profiles. For example, an empty server with
            // form 4 clears it.
            if (!ga.f(this.timestampServer) ? SBXMLAdES.__Global.XAdESFormGreaterOrEqual(this.xadesForm, 4) : false)
            {
                self.ll();
                this.signer.TSPClient = this.tspClient;
            }
            else this.signer.TSPClient = null;
            // Reset to 0 before the bits below are ORed in: 2 or 8 for the production place, and 1
            // or 4 for claimed roles. The second value of each pair applies when
            // IsExtendedXAdESForm holds for xadesForm. ApplyProfile may add bit 1 or 4 for
            // ES.Factura.
            this.signer.Included = 0;

            int included;
            if (!SBStrUtils.__Global.StringIsEmpty(this.productionPlace))
            {
                included = this.signer.Included;
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(this.xadesForm))
                {
                    included = included | 8;
                    this.signer.ProductionPlaceV2.LoadFromDNString(this.productionPlace);
                }
                else
                {
                    included = included | 2;
                    this.signer.ProductionPlace.LoadFromDNString(this.productionPlace);
                }

                this.signer.Included = included;
            }

            // Copied even when empty; for ES.Factura, ApplyProfile may replace the empty ones.
            this.signer.PolicyId.SigPolicyId.Identifier = this.sigPolicyId;
            this.signer.PolicyId.SigPolicyId.Description = this.sigPolicyDescription;
            bool hasPolicyHash;
            // A policy hash is applied only when sigPolicyHashAlgorithm is non-empty and
            // sigPolicyHash has at least one byte; a null hash counts as zero bytes.
            if (!SBStrUtils.__Global.StringIsEmpty(this.sigPolicyHashAlgorithm))
            {
                byte[] policyHash = this.sigPolicyHash;
                int policyHashLength; if (policyHash != null) policyHashLength = policyHash.Length; else { policyHashLength = 0; }
                hasPolicyHash = policyHashLength > 0;
            }
            else hasPolicyHash = false;
            if (hasPolicyHash)
            {
                this.signer.PolicyId.SigPolicyHash.DigestValue = SBUtils.__Global.CloneArray(this.sigPolicyHash);
                this.signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZR.bh(this.sigPolicyHashAlgorithm)));
            }

            // The type 1 qualifier carries the URI. A separate type 2 qualifier below carries the
            // user notice, so both can be present.
            if (!SBStrUtils.__Global.StringIsEmpty(this.sigPolicyUri))
            {
                SBXMLAdES.TElXMLSigPolicyQualifier qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(this.signer.XAdESVersion);
                this.signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
                qualifier.QualifierType = 1;
                qualifier.SigPolicyURI.URI = this.sigPolicyUri;
            }
            bool hasUserNotice;
            // True when the explicit text or the organization is non-empty; only when both are
            // empty do the notice numbers decide. For example, empty text and organization with
            // one notice number still add the notice.
            if (SBStrUtils.__Global.StringIsEmpty(this.sigPolicyExplicitText) ? !SBStrUtils.__Global.StringIsEmpty(this.sigPolicyNoticeOrganization) : true)
            {
                hasUserNotice = true;
            }
            else
            {
                int[] numbers = this.sigPolicyNoticeNumbers;
                int numbersLength; if (numbers != null) numbersLength = numbers.Length; else { numbersLength = 0; }
                hasUserNotice = numbersLength > 0;
            }
            if (hasUserNotice)
            {
                SBXMLAdES.TElXMLSigPolicyQualifier qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(this.signer.XAdESVersion);
                this.signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
                qualifier.QualifierType = 2;
                qualifier.SigPolicyUserNotice.ExplicitText = this.sigPolicyExplicitText;
                qualifier.SigPolicyUserNotice.NoticeRef.Organization = this.sigPolicyNoticeOrganization;
                qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers = this.sigPolicyNoticeNumbers;
            }
            // Roles are added when either claimedRoleText or claimedRolesXml is non-empty. The bit
            // and list follow the same extended-form rule as the production place.
            if (SBStrUtils.__Global.StringIsEmpty(this.claimedRoleText) ? !SBStrUtils.__Global.StringIsEmpty(this.claimedRolesXml) : true)
            {
                included = this.signer.Included;
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(this.xadesForm))
                {
                    included = included | 4;
                    self.AddClaimedRoles(this.signer.SignerRoleV2.ClaimedRoles);
                }
                else
                {
                    included = included | 1;
                    self.AddClaimedRoles(this.signer.SignerRole.ClaimedRoles);
                }

                this.signer.Included = included;
            }
            this.signer.IgnoreTimestampFailure = this.ignoreTimestampFailure;
            this.signer.IgnoreChainValidationErrors = this.l;
            // The current UTC time is used whenever ga.b(signingTime) holds; otherwise the stored
            // time goes to the signer unchanged.
            if (ga.b(this.signingTime)) this.signer.SigningTime = SBUtils.__Global.DateTimeUtcNow(); else this.signer.SigningTime = this.signingTime;
            // Placed after every copy so profile defaults and overrides take priority, and before
            // Generate.
            self.ApplyProfile();
            this.signer.Generate();
            // The prefixes, IDs and list copies below write into QualifyingProperties after
            // Generate. Each ID is skipped when ga.f reports it empty, keeping whatever the signer
            // already has.
            this.signer.QualifyingProperties.XAdESPrefix = eL.mY(this.xadesPrefix);
            this.signer.QualifyingProperties.XAdESv141Prefix = eL.mY(this.xadesV141Prefix);
            if (!ga.f(this.qualifyingPropertiesId)) this.signer.QualifyingProperties.ID = this.qualifyingPropertiesId;
            if (!ga.f(this.signedPropertiesId)) this.signer.QualifyingProperties.SignedProperties.ID = this.signedPropertiesId;
            if (!ga.f(this.signedSignaturePropertiesId)) this.signer.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID = this.signedSignaturePropertiesId;
            // Copies each non-empty data object format as a clone made for the signer's final
            // XAdESVersion, which may differ from xadesVersion after the profile step. With an
            // empty list, last is -1 and the loop is skipped.
            int last = this.dataObjectFormats.Count - 1;
            int index = 0;
            if (index <= last)
            {
                do
                {
                    SBXMLAdES.TElXMLDataObjectFormat format = this.dataObjectFormats[index];
                    if (!format.IsEmpty()) this.signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add((SBXMLAdES.TElXMLDataObjectFormat)format.Clone(this.signer.XAdESVersion));
                    index++;
                } while (index != last + 1);
            }

            // Commitment type indications follow the same copy rule.
            last = this.commitmentTypeIndications.Count - 1;
            index = 0;
            if (index <= last)
            {
                do
                {
                    SBXMLAdES.TElXMLCommitmentTypeIndication indication = this.commitmentTypeIndications[index];
                    if (!indication.IsEmpty()) this.signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications.Add((SBXMLAdES.TElXMLCommitmentTypeIndication)indication.Clone(this.signer.XAdESVersion));
                    index++;
                } while (index != last + 1);
            }
            self.Q().hd();
        }
        /// <summary>
        /// Uses a caller-supplied signer instead of creating one. A signer this object owned before
        /// goes to ga.L, and ownsSigner becomes false, so this class never passes the new signer to
        /// ga.L. II then configures it with hashAlgorithm.
        /// </summary>
        public void P(SBXMLAdESIntf.TElXAdESSigner xadesSigner, string hashAlgorithm)
        {
            TFg self = this;
            if (ownsSigner)
            {
                object obj = (object)this.signer;
                ga.L(ref obj);
                this.signer = (SBXMLAdESIntf.TElXAdESSigner)obj;
            }
            this.ownsSigner = false;
            this.signer = xadesSigner;
            self.II(hashAlgorithm);
        }
        /// <summary>
        /// Adjusts the SignedProperties reference of an XML signer; a null signer is ignored. The
        /// stored reference ID is set when non-empty per ga.f. A non-zero canonicalization code
        /// adds one C14N transform built from eL.t's result. The inclusive-namespaces prefix list
        /// is set on that transform only when the list is non-empty and the transform reports
        /// method 3 or 4. Each call adds another transform to the chain.
        /// </summary>
        public void Ix(SBXMLSig.TElXMLSigner xmlSigner)
        {
            if (xmlSigner == null) return;
            if (!ga.f(this.signedPropertiesReferenceId)) xmlSigner.Signature.SignedInfo.SigPropRef.ID = this.signedPropertiesReferenceId;
            if (this.signedPropertiesReferenceCanonicalizationMethod != 0)
            {
                SBXMLTransform.TElXMLC14NTransform transform = new SBXMLTransform.TElXMLC14NTransform(eL.t(this.signedPropertiesReferenceCanonicalizationMethod));
                xmlSigner.Signature.SignedInfo.SigPropRef.TransformChain.Add(transform);
                if (!ga.f(this.signedPropertiesReferenceInclusiveNamespacesPrefixList) ? (transform.CanonicalizationMethod == 3 || transform.CanonicalizationMethod == 4) : false) transform.InclusiveNamespacesPrefixList = this.signedPropertiesReferenceInclusiveNamespacesPrefixList;
            }
        }
        /// <summary>
        /// Acts only for the ES.Factura profile and only when the key data is a
        /// TElXMLKeyInfoX509Data: an IncludeDataParams value of 13 becomes 8. Any other value,
        /// profile or key-data type is left as is, and a profile that ga.f reports empty returns at
        /// once.
        /// </summary>
        public void Im(SBXMLSig.TElXMLSigner xmlSigner)
        {
            if (ga.f(this.profile)) return;
            if (SBStrUtils.__Global.StringEquals(this.profile, "ES.Factura", true) ? xmlSigner.KeyData is SBXMLSec.TElXMLKeyInfoX509Data : false)
            {
                SBXMLSec.TElXMLKeyInfoX509Data keyData = ((SBXMLSec.TElXMLKeyInfoX509Data)(xmlSigner.KeyData));
                if (keyData.IncludeDataParams == 13) keyData.IncludeDataParams = 8;
            }
        }
        /// <summary>
        /// Adds the references and formats a profile requires to an XML signer, and does nothing
        /// when ga.f reports the profile empty. For ES.Factura and the eight baseline names, it
        /// creates one DataObjectFormat per existing reference, but only when the signer is set and
        /// no formats were supplied. For ES.Factura it also makes sure some reference points at the
        /// KeyInfo element. It writes into the signer's QualifyingProperties, which II works on
        /// after Generate.
        /// </summary>
        public void Ig(SBXMLSig.TElXMLSigner xmlSigner)
        {
            if (ga.f(this.profile)) return;
            int last;
            int index;
            SBXMLSec.TElXMLReference reference;
            // The first operand is false unless the signer is non-null and dataObjectFormats is
            // empty; only then are the nine profile names tested.
            if (!(this.signer != null && this.dataObjectFormats.Count == 0) ? false : !(!(!(!(!(!(!(!SBStrUtils.__Global.StringEquals(this.profile, "ES.Factura", true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-B", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-T", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LT", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-LTA", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-B", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-T", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LT", true) : true) ? SBStrUtils.__Global.StringEquals(this.profile, "XAdES.BASELINE-E-LTA", true) : true)
            {
                last = xmlSigner.References.Count - 1;
                index = 0;
                if (index <= last)
                {
                    do
                    {
                        reference = xmlSigner.References[index];
                        // A reference without an ID gets "Reference-" followed by a number from
                        // SBRndGenerate(0x7fffffff), so the format below can point at it as "#"
                        // plus that ID.
                        if (SBStrUtils.__Global.StringIsEmpty(reference.ID)) reference.ID = "Reference-" + ga.Oh((long)(SBRandom.__Global.SBRndGenerate(0x7fffffff)));
                        SBXMLAdES.TElXMLDataObjectFormat format = new SBXMLAdES.TElXMLDataObjectFormat(this.signer.XAdESVersion);
                        this.signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(format);
                        format.ObjectReference = "#" + reference.ID;
                        format.MimeType = "text/xml";
                        // Only the first reference gets this description, and only for ES.Factura.
                        if (SBStrUtils.__Global.StringEquals(this.profile, "ES.Factura", true) ? index == 0 : false) format.Description = "Factura electrónica";
                        index++;
                    } while (index != last + 1);
                }
            }
            // Searches for a reference whose URI is "#" followed by the KeyInfo ID. A KeyInfo
            // without an ID skips the search, so found stays false.
            if (SBStrUtils.__Global.StringEquals(this.profile, "ES.Factura", true))
            {
                bool found = false;
                string keyInfoUri;
                if (!SBStrUtils.__Global.StringIsEmpty(xmlSigner.Signature.KeyInfo.ID))
                {
                    keyInfoUri = "#" + xmlSigner.Signature.KeyInfo.ID;
                    last = xmlSigner.References.Count - 1;
                    index = 0;
                    if (index <= last)
                    {
                        do
                        {
                            reference = xmlSigner.References[index];
                            if (reference.URI == keyInfoUri)
                            {
                                found = true;
                                break;
                            }
                            index++;
                        } while (index != last + 1);
                    }
                }
                // If no such reference exists, KeyInfo gets a "KeyInfo-" ID from SBRndGenerate
                // when it has none, and a new reference to it is added. Its digest method is
                // copied from References[0], so at least one reference must already exist.
                if (!found)
                {
                    if (SBStrUtils.__Global.StringIsEmpty(xmlSigner.Signature.KeyInfo.ID)) xmlSigner.Signature.KeyInfo.ID = "KeyInfo-" + ga.Oh((long)(SBRandom.__Global.SBRndGenerate(0x7fffffff)));
                    keyInfoUri = "#" + xmlSigner.Signature.KeyInfo.ID;
                    reference = new SBXMLSec.TElXMLReference();
                    xmlSigner.References.Add(reference);
                    reference.DigestMethod = xmlSigner.References[0].DigestMethod;
                    reference.URI = keyInfoUri;
                }
            }
        }
        public void IW(SBXMLSig.TElXMLSigner xmlSigner)
        {
        }
        /// <summary>
        /// Prepares the TSP client just before it is attached. The hash code is
        /// ZR.bh(tspHashAlgorithm), or 28932 when that name is null or empty, and the URL is
        /// timestampServer as it stands. httpClient is then passed to P. Any changes made to these
        /// two client properties through lW are overwritten here.
        /// </summary>
        public void ll()
        {
            TFg self = this;
            string algorithm = this.tspHashAlgorithm;
            int length; if ((object)algorithm != null) length = algorithm.Length; else { length = 0; }
            if (length > 0) this.tspClient.HashAlgorithm = ZR.bh((this.tspHashAlgorithm)); else this.tspClient.HashAlgorithm = 28932;
            this.tspClient.URL = this.timestampServer;
            self.P(this.httpClient);
        }

        /// <summary>
        /// Returns the lazily created document that the role and commitment helpers share.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SBXMLCore.TElXMLDOMDocument lE()
        {
            TFg self = this;
            return self.GetDocument();
        }
        /// <summary>
        /// Gives direct access to the TSP client; ll resets its hash algorithm and URL whenever a
        /// timestamp is set up.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SBHTTPTSPClient.TElHTTPTSPClient lW()
        {
            return this.tspClient;
        }

        /// <summary>
        /// Returns the version as the int converted by GetXAdESVersion. IH stores the converted
        /// short, and II copies that short to the signer.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int lr()
        {
            TFg self = this;
            return self.GetXAdESVersion();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IH(int value)
        {
            TFg self = this;
            self.SetXAdESVersion(value);
        }
        /// <summary>
        /// The form goes through the same eL conversions; stored value 2 is the one ApplyProfile
        /// remaps.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int lx()
        {
            TFg self = this;
            return self.GetXAdESForm();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IR(int value)
        {
            TFg self = this;
            self.SetXAdESForm(value);
        }
        /// <summary>
        /// The signing time as text, converted through ga.w and ga.y.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string lo()
        {
            TFg self = this;
            return self.GetSigningTime();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IL(string value)
        {
            TFg self = this;
            self.SetSigningTime(value);
        }
        /// <summary>
        /// Stored without checks; ga.f tests it for emptiness later in II and ApplyProfile.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string lj()
        {
            return this.timestampServer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IA(string value)
        {
            timestampServer = value;
        }
        /// <summary>
        /// The profile name, stored as given. It is compared later through StringEquals, and an
        /// empty value turns the profile rules off.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string ln()
        {
            return this.profile;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Id(string value)
        {
            profile = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool li()
        {
            return this.ignoreTimestampFailure;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void In(bool value)
        {
            ignoreTimestampFailure = value;
        }
        /// <summary>
        /// Returns the raw name; Iu checks a new value before storing it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string lc()
        {
            return this.tspHashAlgorithm;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Iu(string value)
        {
            TFg self = this;
            self.SetTspHashAlgorithm(value);
        }
        /// <summary>
        /// Prefixes are stored as given; eL.mY is applied only when they are copied to the signer.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string lA()
        {
            return this.xadesPrefix;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IO(string value)
        {
            xadesPrefix = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string lv()
        {
            return this.xadesV141Prefix;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Ie(string value)
        {
            xadesV141Prefix = value;
        }
        /// <summary>
        /// The ID accessors store values as given; empty IDs leave the signer's own values in place
        /// after Generate.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string lK()
        {
            return this.signedPropertiesId;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Ij(string value)
        {
            signedPropertiesId = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string lY()
        {
            return this.signedSignaturePropertiesId;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Iy(string value)
        {
            signedSignaturePropertiesId = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string lT()
        {
            return this.qualifyingPropertiesId;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Ik(string value)
        {
            qualifyingPropertiesId = value;
        }
        /// <summary>
        /// Distinguished-name text for the production place, loaded by II.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string lf()
        {
            return this.productionPlace;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IC(string value)
        {
            productionPlace = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string lM()
        {
            return this.sigPolicyId;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Ip(string value)
        {
            sigPolicyId = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string lp()
        {
            return this.sigPolicyDescription;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void If(string value)
        {
            sigPolicyDescription = value;
        }
        /// <summary>
        /// Returns the stored array; IQ stores whatever ga.OQ returns.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public byte[] lB()
        {
            return this.sigPolicyHash;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IQ(byte[] value)
        {
            TFg self = this;
            self.SetSigPolicyHash(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string ld()
        {
            return this.sigPolicyHashAlgorithm;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void Ib(string value)
        {
            sigPolicyHashAlgorithm = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string lu()
        {
            return this.sigPolicyUri;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IV(string value)
        {
            sigPolicyUri = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string lg()
        {
            return this.sigPolicyExplicitText;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IS(string value)
        {
            sigPolicyExplicitText = value;
        }
        /// <summary>
        /// Builds and parses the text form of the notice numbers on every call; lq and xt work on
        /// the array itself.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string lS()
        {
            TFg self = this;
            return self.GetSigPolicyNoticeNumbersText();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void IZ(string value)
        {
            TFg self = this;
            self.SetSigPolicyNoticeNumbersText(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int[] lq()
        {
            return this.sigPolicyNoticeNumbers;
        }
        /// <summary>
        /// Stores the array as given, including null, which every reader treats as empty.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void xt(int[] value)
        {
            sigPolicyNoticeNumbers = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string lZ()
        {
            return this.sigPolicyNoticeOrganization;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xI(string value)
        {
            sigPolicyNoticeOrganization = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string EH()
        {
            return this.claimedRoleText;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xx(string value)
        {
            claimedRoleText = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string El()
        {
            return this.claimedRolesXml;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xm(string value)
        {
            claimedRolesXml = value;
        }
        /// <summary>
        /// EE and EW return the lists themselves, so the eL helpers in CB and Ci change them in
        /// place, and II clones their items into the signer.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SBXMLAdES.TElXMLDataObjectFormatList EE()
        {
            return this.dataObjectFormats;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public SBXMLAdES.TElXMLCommitmentTypeIndicationList EW()
        {
            return this.commitmentTypeIndications;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Er()
        {
            return this.signedPropertiesReferenceId;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xg(string value)
        {
            signedPropertiesReferenceId = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Ex()
        {
            return this.signedPropertiesReferenceHashAlgorithm;
        }
        /// <summary>
        /// A checking setter; see SetSignedPropertiesReferenceHashAlgorithm for the rule on
        /// rejected names.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void xW(string value)
        {
            TFg self = this;
            self.SetSignedPropertiesReferenceHashAlgorithm(value);
        }
        /// <summary>
        /// The raw index, passed to the signer by II; Ci parses a new value with the current one
        /// passed along.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int Eo()
        {
            return this.signedPropertiesReferenceIndex;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xH(int value)
        {
            signedPropertiesReferenceIndex = value;
        }
        /// <summary>
        /// The raw code; 0 means Ix adds no transform.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int Ej()
        {
            return this.signedPropertiesReferenceCanonicalizationMethod;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xR(int value)
        {
            signedPropertiesReferenceCanonicalizationMethod = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string En()
        {
            return this.signedPropertiesReferenceInclusiveNamespacesPrefixList;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xL(string value)
        {
            signedPropertiesReferenceInclusiveNamespacesPrefixList = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Ei()
        {
            return this.signingCertificatesHashAlgorithm;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xA(string value)
        {
            TFg self = this;
            self.SetSigningCertificatesHashAlgorithm(value);
        }
        /// <summary>
        /// The text form through eL; EA below returns the stored short for callers that need the
        /// number.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string Ec()
        {
            TFg self = this;
            return self.GetRefsTimestampType();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xd(string value)
        {
            TFg self = this;
            self.SetRefsTimestampType(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public short EA()
        {
            return this.refsTimestampType;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Ev()
        {
            return this.validationDataRefsHashAlgorithm;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xn(string value)
        {
            TFg self = this;
            self.SetValidationDataRefsHashAlgorithm(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string EK()
        {
            TFg self = this;
            return self.GetValidationDataRefsDetails();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xu(string value)
        {
            TFg self = this;
            self.SetValidationDataRefsDetails(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string EY()
        {
            TFg self = this;
            return self.GetValidationDataValuesDetails();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xO(string value)
        {
            TFg self = this;
            self.SetValidationDataValuesDetails(value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string ET()
        {
            TFg self = this;
            return self.GetTimestampValidationDataDetails();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void xe(string value)
        {
            TFg self = this;
            self.SetTimestampValidationDataDetails(value);
        }
        /// <summary>
        /// Adds a handler with Delegate.Combine, so registering the same handler twice makes it run
        /// twice. All handlers share one locations array, so a later handler sees changes made by
        /// an earlier one.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void xj(TFK handler)
        {
            storeCertificateHandler = (TFK)System.Delegate.Combine(storeCertificateHandler, handler);
        }
        /// <summary>
        /// Same accumulation rule for the CRL handler list that HandleStoreCRL invokes.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void xy(TFB handler)
        {
            storeCRLHandler = (TFB)System.Delegate.Combine(storeCRLHandler, handler);
        }
        /// <summary>
        /// Same accumulation rule for the OCSP handler list that HandleStoreOCSPResponse invokes.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void xk(TFC handler)
        {
            storeOCSPResponseHandler = (TFC)System.Delegate.Combine(storeOCSPResponseHandler, handler);
        }
    }
}
