namespace sbx200D
{
	using System;

	public class dQX : SV
	{
		// Handler called when a certificate is stored in the signature.
		protected dfM storeCertificateHandler;

		// Handler called when a CRL is stored in the signature.
		protected dfZ storeCrlHandler;

		// Handler called when an OCSP response is stored in the signature.
		protected dQo storeOcspResponseHandler;

		// Handler called when a virtual timestamp server needs a response.
		protected dQd timestampNeededHandler;

		// The XAdES signer in use.
		protected SBXMLAdESIntf.TElXAdESSigner signer;

		// Whether the signer was created here and must be freed here.
		protected bool ownsSigner;

		// HTTPS client used by the timestamp client.
		protected SBHTTPSClient.TElHTTPSClient httpClient;

		// Timestamp client for http:// and https:// servers.
		protected SBHTTPTSPClient.TElHTTPTSPClient httpTspClient;

		// Timestamp client for virtual:// servers.
		protected SBTSPClient.TElFileTSPClient fileTspClient;

		// XML document used to build claimed roles and commitments.
		protected SBXMLCore.TElXMLDOMDocument xmlDocument;

		// Signing certificates storage.
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertificates;

		// XAdES version.
		protected short xadesVersion;

		// XAdES form.
		protected short xadesForm;

		// Signing time; empty means current time.
		protected System.DateTime signingTime;

		// Timestamp server URL.
		protected string timestampServer;

		// Hash algorithm used for timestamp requests.
		protected string tspHashAlgorithm;

		// Policy requested from the timestamp server.
		protected string tspReqPolicy;

		// Whether timestamp failures are ignored.
		protected bool ignoreTimestampFailure;

		// Variable holder for an internal variable ProductionPlace
		protected string productionPlace;

		// Variable holder for an internal variable SigPolicyID
		protected string sigPolicyId;

		// Variable holder for an internal variable SigPolicyDescription
		protected string sigPolicyDescription;

		// Variable holder for an internal variable SigPolicyHash
		protected byte[] sigPolicyHash;

		// Variable holder for an internal variable SigPolicyHashAlgorithm
		protected string sigPolicyHashAlgorithm;

		// Variable holder for an internal variable SigPolicyURI
		protected string sigPolicyUri;

		// Variable holder for an internal variable SigPolicyExplicitText
		protected string sigPolicyExplicitText;

		// Variable holder for an internal variable SigPolicyNoticeNumbers
		protected int[] sigPolicyNoticeNumbers;

		// Variable holder for an internal variable SigPolicyNoticeOrganization
		protected string sigPolicyNoticeOrganization;

		// Variable holder for an internal variable ClaimedRoleText
		protected string claimedRoleText;

		// Variable holder for an internal variable ClaimedRolesXML
		protected string claimedRolesXml;

		// Variable holder for an internal variable DataObjectFormats
		protected SBXMLAdES.TElXMLDataObjectFormatList dataObjectFormats;

		// Variable holder for an internal variable CommitmentType
		protected SBXMLAdES.TElXMLCommitmentTypeIndicationList commitmentTypes;

		// Variable holder for an internal variable SignedPropertiesReferenceID
		protected string signedPropertiesReferenceId;

		// Variable holder for an internal variable SignedPropertiesReferenceHashAlgorithm
		protected string signedPropertiesReferenceHashAlgorithm;

		// Variable holder for an internal variable SignedPropertiesReferenceIndex
		protected int signedPropertiesReferenceIndex;

		// Variable holder for an internal variable SignedPropertiesReferenceCanonicalizationMethod
		protected int signedPropertiesReferenceCanonicalizationMethod;

		// Variable holder for an internal variable SignedPropertiesReferenceInclusiveNamespacesPrefixList
		protected string signedPropertiesReferenceInclusiveNamespacesPrefixList;

		// Variable holder for an internal variable SigningCertificatesHashAlgorithm
		protected string signingCertificatesHashAlgorithm;

		// Variable holder for an internal variable ValidationDataRefsHashAlgorithm
		protected string validationDataRefsHashAlgorithm;

		// Variable holder for an internal variable RefsTimestampType
		protected short refsTimestampType;

		// Variable holder for an internal variable ValidationDataRefsDetails
		protected short validationDataRefsDetails;

		// Variable holder for an internal variable ValidationDataValuesDetails
		protected short validationDataValuesDetails;

		// Variable holder for an internal variable TimestampValidationDataDetails
		protected short timestampValidationDataDetails;

		// Variable holder for an internal variable TimestampCanonicalizationMethod
		protected int timestampCanonicalizationMethod;

		// Variable holder for an internal variable IncludeKnownRevocationInfoToSignature
		protected bool includeKnownRevocationInfoToSignature;

		// Variable holder for an internal variable XAdESPrefix
		protected string xadesPrefix;

		// Variable holder for an internal variable XAdESv141Prefix
		protected string xadesV141Prefix;

		// Variable holder for an internal variable SignedPropertiesID
		protected string signedPropertiesId;

		// Variable holder for an internal variable SignedSignaturePropertiesID
		protected string signedSignaturePropertiesId;

		// Variable holder for an internal variable QualifyingPropertiesID
		protected string qualifyingPropertiesId;
	
		// Profile (toolkit mode) the signature must comply with
		protected string profile;

		// Timestamp response supplied by the timestamp handler
		protected string timestampResponse;

		// Picks the timestamp client that matches the timestamp server URL
		protected SBTSPClient.TElCustomTSPClient GetTspClient()
		{
			// Stays null unless one of the scheme checks below matches.
			SBTSPClient.TElCustomTSPClient client = null;

			if (!SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) ? SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true) : true)
				client = httpTspClient;
			else if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
				client = fileTspClient;
			else
				TP.d(1048584, "Unsupported timestamp type"); 

			// The client is returned as is; its URL, hash algorithm and policy come from Fg.
			// ApplyProfileSettings and jX both call Fg before this.
			return client;
		}

		// Timestamp client used when a profile needs a timestamp and no server is set
		protected SBTSPClient.TElCustomTSPClient GetDefaultTspClient()
		{
			// Replaces the URL that Fg has just copied from timestampServer, so a timestamp
			// profile with no server configured still gets a fixed service.
			httpTspClient.URL = "https://freetsa.org/tsr";
			// The same httpTspClient instance is returned, so the URL written here stays on it
			// until the next Fg call.
			return httpTspClient;
		}

		/// <summary>
		/// Form and version are kept as short codes and converted through yy into the int values
		/// that FI/jw and Fa/js expose.
		/// </summary>
		protected int GetXAdESFormValue() => yy.E(xadesForm);

		protected int GetXAdESVersionValue() => yy.X(xadesVersion);

		protected void SetXAdESFormValue(int value) => xadesForm = yy.w(value);

		protected void SetXAdESVersionValue(int value) => xadesVersion = yy.r(value);

		/// <summary>
		/// signingTime is exchanged as text through TP. In jX, a value for which TP.H is true means
		/// the current UTC time is used instead.
		/// </summary>
		protected string GetSigningTimeText() => TP.c(signingTime);

		protected void SetSigningTimeText(string value) => signingTime = TP.U(value);

		/// <summary>
		/// The byte array goes through TP.Xr before it is stored. jX only writes it to the signer
		/// when sigPolicyHashAlgorithm is also non-empty.
		/// </summary>
		protected void SetSigPolicyHashValue(byte[] value) => sigPolicyHash = TP.Xr(value);

		// Returns the notice numbers as a comma separated list
		protected string GetSigPolicyNoticeNumbersText()
		{
			// The loop puts a comma in front of every number, so the first character has to be cut
			// off afterwards.
			string result = "";
			// A null array counts as empty, which gives an empty string.
			int count = sigPolicyNoticeNumbers != null ? sigPolicyNoticeNumbers.Length : 0;

			// Example: {5, 12} builds ",5,12" here.
			for (int index = 0; index < count; index++)
				result = result + "," + TP.Xd(sigPolicyNoticeNumbers[index]);

			// Length of the joined text, including the leading comma.
			int length = result != null ? result.Length : 0;

			// Removes only the leading comma: ",5,12" (length 5) keeps 4 characters, "5,12". With
			// no numbers the length is 0 and "" is returned unchanged.
			if (length > 0)
				result = TP.d(result, TP.w() + 1, length - 1);
			
			return result;
		}

		// Parses a comma separated list of notice numbers
		protected void SetSigPolicyNoticeNumbersText(string value)
		{
			// The result starts as an array sized to zero by TP.X. A null or empty value leaves
			// the loop on its first test and stores that result.
			int[] numbers = null;
			numbers = TP.X(numbers, 0);
			// rest is the text still to be parsed; each pass removes one item and its comma from
			// the front.
			string rest = value;

			// Example: "10,20" gives item "10" and rest "20", then item "20" and rest "", so the
			// stored array is {10, 20}. A trailing comma, as in "1,2,", empties rest after "2" and
			// adds no extra item.
			while (true)
			{
				// A null rest counts as length 0 and ends the loop.
				int restLength = rest != null ? rest.Length : 0;

				if (restLength <= 0)
					break;

				// Position of the first comma in rest, in the index base TP uses.
				int position = TP.U(rest, ",");

				string item;
				// A position below TP.w() is the branch where the whole remainder becomes the last
				// item; any other position splits at the comma.
				if (!(position < TP.w()))
				{
					// The item is the text in front of the comma; its length is the offset of the
					// comma from the base index.
					item = TP.d(rest, TP.w(), position - TP.w());
					// The comma itself is skipped, so rest begins with the next item.
					rest = TP.l(rest, position + 1);
				}
				else
				{
					// No comma is left, so this is the final item and the loop ends on the next
					// test.
					item = rest;
					rest = "";
				}
			 
				// Each item is converted with TP.XQ; the text is not trimmed or checked here
				// first.
				int number = TP.XQ(item);
				int count = numbers != null ? numbers.Length : 0;
				// The array grows by exactly one slot per item, and the new number goes into the
				// last slot.
				numbers = TP.X(numbers, count + 1);
				numbers[count] = number;
			} 

			// The whole field is replaced at once, so on a parse failure the field is never left
			// with half of a list.
			sigPolicyNoticeNumbers = numbers;
		}

		protected void SetTspHashAlgorithmValue(string value)
		{
			// An empty value is stored without validation. Fg then falls back to its built-in
			// default hash for timestamp requests.
			if (TP.X(value))
			{
				tspHashAlgorithm = value;
				return;
			}

			try
			{
				// The name only counts as valid if ZQ.HX accepts it; the result is discarded.
				ZQ.HX(value);
				// The field changes only after validation succeeds, so a rejected name leaves the
				// previous value in place.
				tspHashAlgorithm = value;
			}
			catch (System.Exception)
			{
				// Any exception from the check is reported through TP.d with the same code and
				// text used by the other hash setters.
				TP.d(1048580, "Unsupported hash algorithm");
			} 
		}

		/// <summary>
		/// Stored as text; Fg turns it into an OID with StrToOID only when it is non-empty.
		/// </summary>
		protected void SetTspReqPolicyValue(string value) => tspReqPolicy = value;

		protected void SetSignedPropertiesReferenceHashAlgorithmValue(string value)
		{
			// Empty means jX uses the digest derived from its hashAlgorithm argument for the
			// SignedProperties reference.
			if (TP.X(value))
			{
				signedPropertiesReferenceHashAlgorithm = value;
				return;
			}

			try
			{
				// Checks the name in two steps: ZQ.HX must know it, and it must map to an XML
				// digest method, because jX later makes the same conversion.
				SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(value));
				// Reached only when both conversions succeeded.
				signedPropertiesReferenceHashAlgorithm = value;
			}
			catch (System.Exception)
			{
				// On failure the old value stays and the error is reported through TP.d.
				TP.d(1048580, "Unsupported hash algorithm");
			} 
		}

		protected void SetSigningCertificatesHashAlgorithmValue(string value)
		{
			// Empty means jX falls back to its hashAlgorithm argument for the signing-certificate
			// digests.
			if (TP.X(value))
			{
				signingCertificatesHashAlgorithm = value;
				return;
			}

			try
			{
				// Same two-step check as the other digest settings, so jX cannot later fail to
				// convert a stored name.
				SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(value));
				signingCertificatesHashAlgorithm = value;
			}
			catch (System.Exception)
			{
				TP.d(1048580, "Unsupported hash algorithm");
			} 
		}

		/// <summary>
		/// Follows the same rules as the other digest-method setters: empty falls back in jX,
		/// anything else must convert.
		/// </summary>
		protected void SetValidationDataRefsHashAlgorithmValue(string value)
		{
			if (TP.X(value))
			{
				validationDataRefsHashAlgorithm = value;
				return;
			}
			
			try
			{
				// The name must convert both to a hash algorithm and to an XML digest method, or
				// it is rejected.
				SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(value));
				validationDataRefsHashAlgorithm = value;
			}
			catch (System.Exception)
			{
				TP.d(1048580, "Unsupported hash algorithm");
			} 
		}

		/// <summary>
		/// These four pairs convert between the short codes stored in the fields and their text
		/// forms through yy.
		/// </summary>
		protected string GetRefsTimestampTypeText() => yy.jv(refsTimestampType);

		/// <summary>
		/// The current value is passed to yy together with the text.
		/// </summary>
		protected void SetRefsTimestampTypeText(string value) => refsTimestampType = yy.yn(value, refsTimestampType);

		protected string GetValidationDataRefsDetailsText() => yy.jq(validationDataRefsDetails);

		/// <summary>
		/// As with the other text setters, the current field value goes to yy together with the new
		/// text.
		/// </summary>
		protected void SetValidationDataRefsDetailsText(string value) => validationDataRefsDetails = yy.yA(value, validationDataRefsDetails);

		protected string GetValidationDataValuesDetailsText() => yy.jb(validationDataValuesDetails);

		protected void SetValidationDataValuesDetailsText(string value) => validationDataValuesDetails = yy.yW(value, validationDataValuesDetails);

		protected string GetTimestampValidationDataDetailsText() => yy.jg(timestampValidationDataDetails);

		protected void SetTimestampValidationDataDetailsText(string value) => timestampValidationDataDetails = yy.yj(value, timestampValidationDataDetails);

		// Creates the XML document on first use
		protected SBXMLCore.TElXMLDOMDocument GetXmlDocument()
		{
			// Created on the first request and kept for later calls; uC frees it.
			if (xmlDocument == null)
				xmlDocument = new SBXMLCore.TElXMLDOMDocument();

			// FC returns this same instance, so the claimed roles and commitment values that yu
			// parses all share one document.
			return xmlDocument;
		}

		protected void AddClaimedRoles(SBXMLAdES.TElXMLClaimedRolesList roles)
		{
			// The plain-text role and the XML roles are not exclusive: when both are set, the text
			// role is added first and the XML roles after it.
			if (!SBStrUtils.__Global.StringIsEmpty(claimedRoleText))
				roles.AddText(signer.XAdESVersion, FC(), claimedRoleText);

			// yy.t parses claimedRolesXml using the shared document, with a TElXMLClaimedRole
			// built for the signer's version and the element name "ClaimedRole".
			if (!SBStrUtils.__Global.StringIsEmpty(claimedRolesXml))
				yy.t(claimedRolesXml, FC(), roles, new SBXMLAdES.TElXMLClaimedRole(signer.XAdESVersion), "ClaimedRole");
		}

		protected void ApplyProfileVersion()
		{
			// Does nothing when there is no profile or no signer.
			if (TP.X(profile) || (signer == null))
				return;

			// Checking if XAdES form provided by toolkit mode fits desired version of standart
			if (signer.XAdESVersion != 3)
				return;

			// Only a signer already at version 3 is moved to 4, and only for the eight baseline
			// profiles. jX sets the version from xadesVersion just before this call, so a profile
			// can override the default of 3.
			if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-B", true) || 
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) || 
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) || 
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) || 
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true) || 
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true) || 
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true) || 
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))
				signer.XAdESVersion = 4;
		}

		/// <summary>
		/// Runs in jX after every field has been copied, so a profile can override values the user
		/// set.
		/// </summary>
		protected void ApplyProfileSettings()
		{
			// Same guard as ApplyProfileVersion: with no profile or no signer, nothing changes.
			if (TP.X(profile) || (signer == null))
				return;

			// The form is remapped only while it is still 2, the constructor default. Any other
			// form chosen by the user is left alone. Example: profile XAdES.BASELINE-T with form 2
			// becomes form 4, while XAdES.BASELINE-B is not listed and stays at 2.
			if (signer.XAdESForm == 2)
			{
				if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) ||
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_3", true) ||
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_4", true))
					signer.XAdESForm = 3;
				else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) ||
						SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true) ||
						SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true))
					signer.XAdESForm = 4;
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true) ||
						SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true))
					signer.XAdESForm = 5;
				else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) ||
						SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true) ||
						SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true))
					signer.XAdESForm = 7;
				else if (SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
						SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true) ||
						SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true))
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

			// A timestamp client is added automatically only if jX left TSPClient null, which
			// happens when no server was set or when xadesForm was below 4. Example: profile
			// BR.AD_RT_v2_3, form 2 and no server gives form 4 above, TSPClient null, and so the
			// default client here.
			if ((signer.TSPClient == null) && 
				(SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true)))
			{
				// Fg runs first so that the hash algorithm and policy are applied. With an empty
				// server it sets URL to "", which GetDefaultTspClient then replaces.
				Fg();

				// An explicit server still wins, and is routed by its scheme through GetTspClient.
				if (TP.X(timestampServer))
					signer.TSPClient = GetDefaultTspClient();
				else
					signer.TSPClient = GetTspClient();
			}

			// These ES.Factura defaults only fill in values the user left empty.
			if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true))
			{
				// Including ClaimedRole "emisor" to the XAdES signature in ClaimedRoles or ClaimedRolesV2
				if (TP.X(claimedRoleText) && TP.X(claimedRolesXml))
				{
					// Starts from the Included bits jX already set, so the production place bits
					// are kept.
					int included = signer.Included;

					// This tests the signer's current form, which may just have been raised to 3
					// above, while jX tests the xadesForm field. Bit 4 with SignerRoleV2 matches
					// jX's handling of extended forms, and bit 1 with SignerRole matches the rest.
					if (SBXMLAdES.__Global.IsExtendedXAdESForm(signer.XAdESForm))
					{
						included |= 4;
						signer.SignerRoleV2.ClaimedRoles.AddText(signer.XAdESVersion, FC(), "emisor");
					}
					else
					{
						included |= 1;
						signer.SignerRole.ClaimedRoles.AddText(signer.XAdESVersion, FC(), "emisor");
					}

					// Written back so the new role bit takes effect together with the bits set
					// earlier.
					signer.Included = included;
				}

				// Providing default values for "SigPolicyId" if they not provided by the user
				if (TP.X(sigPolicyId))
				{
					// jX has already written sigPolicyId (here empty) to the signer, so this
					// replaces the empty identifier with the fixed default.
					signer.PolicyId.SigPolicyId.Identifier = "http://www.facturae.es/politica_de_firma_formato_facturae/politica_de_firma_formato_facturae_v3_1.pdf";
					// Qualifier 1 is used with this plain identifier; ApplyPolicy uses 2 with its
					// urn:oid identifiers.
					signer.PolicyId.SigPolicyId.IdentifierQualifier = 1;
				}

				// The description is only set by default when the user supplied none.
				if (TP.X(sigPolicyDescription))
					signer.PolicyId.SigPolicyId.Description = "Política de Firma FacturaE v3.1";

				// This tests only the hash bytes. A hash supplied without an algorithm, which jX
				// does not write, still prevents these defaults.
				int hashLength = sigPolicyHash != null ? sigPolicyHash.Length : 0;

				if (hashLength == 0)
				{
					// Digest method code 1 and the fixed Base64 value are set together, so they
					// always describe one hash.
					signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(1);
					signer.PolicyId.SigPolicyHash.DigestValue = SBXMLUtils.__Global.ConvertFromBase64String("Ohixl6upD6av8N7pEvDABhEL6hM=");
				}
			}
			
			// All variations that begins with BR.AD_R are defined in the brazilian specification
			if (SBStrUtils.__Global.StringStartsWith(profile, "BR.AD_R", true))
			{
				// Each BR profile fixes the policy OID, document URI and hex hash through
				// ApplyPolicy, replacing the identifier and hash jX copied from the sigPolicy
				// fields. Profiles not listed here pass without any policy change.
				if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_3", true))
					ApplyPolicy("2.16.76.1.7.1.6.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml", "2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v2_4", true))
					ApplyPolicy("2.16.76.1.7.1.6.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml", "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_3", true))
					ApplyPolicy("2.16.76.1.7.1.7.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml", "92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v2_4", true))
					ApplyPolicy("2.16.76.1.7.1.7.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml", "1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_3", true))
					ApplyPolicy("2.16.76.1.7.1.8.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml", "84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RV_v2_4", true))
					ApplyPolicy("2.16.76.1.7.1.8.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml", "2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true))
					ApplyPolicy("2.16.76.1.7.1.9.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml", "bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true))
					ApplyPolicy("2.16.76.1.7.1.9.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml", "96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true))
					ApplyPolicy("2.16.76.1.7.1.10.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml", "1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17");
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true))
					ApplyPolicy("2.16.76.1.7.1.10.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml", "7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0");
			}

			// The long-term profiles override the refsTimestampType and validationDataRefsDetails
			// that jX copied earlier, setting them to 3 and 0.
			if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v2_4", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_3", true) ||
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v2_4", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true) ||
				SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true))
			{
				signer.ReferenceTimestampType = 3;
				signer.ValidationDataRefsDetails = 0;
			}
		}

		protected void HandleBeforeCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator)
		{
			((SL)this).d(validator);
			// The validator is handed to the base class and then to cuu before the CRL lookup flag
			// is set on it.
			cuu.U(validator);
			// Set on every validator the signer offers, so it applies to each certificate in the
			// chain.
			validator.LookupCRLByNameIfDPNotPresent = true;
		}

		protected void HandleAfterCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason)
		{
			// The validator log is appended across calls, so cux gathers text for every
			// certificate checked. cuv and cuw keep only the result of the last call.
			cux += validator.InternalLogger.Log.Text;
			cuv = ZQ.g(validity);
			cuw = ZQ.w(reason);
			// cuu gets the validator back after its results have been read.
			cuu.H(validator);
		}

		protected void HandleStoreCertificate(object sender, SBX509.TElX509Certificate certificate, ref string location)
		{
			// A null certificate leaves location unchanged and no handler is called.
			if (certificate == null)
				return;

			// The handler receives the certificate in its binary form.
			byte[] data = certificate.CertificateBinary;
			// location is split into an array with TP.Xc. Arrays are passed by reference, so
			// element changes a handler makes come back here.
			string[] values = TP.Xc(location);

			// With several handlers combined through mg, each one sees the same array in turn.
			if (storeCertificateHandler != null)
				storeCertificateHandler(data, values);
			
			// The array, possibly changed, is joined back with TP.XU and returned to the signer
			// through the ref parameter.
			location = TP.XU(values);
		}

		protected void HandleStoreCrl(object sender, SBCRL.TElAbstractCRL crl, ref string location)
		{
			// A null CRL leaves location unchanged.
			if (crl == null)
				return;

			// The CRL is serialized into a buffer before it is passed to the handler.
			byte[] data = crl.SaveToBuffer();
			// Same split, handler call and join as for certificates.
			string[] values = TP.Xc(location);

			if (storeCrlHandler != null)
				storeCrlHandler(data, values);

			location = TP.XU(values);
		}

		protected void HandleStoreOcspResponse(object sender, SBOCSPClient.TElOCSPResponse response, ref string location)
		{
			// data starts null for the sizing pass below.
			byte[] data = null;

			// A null response leaves location unchanged.
			if (response == null)
				return;

			// size starts at 0, so the first Save, given an empty buffer, only reports in size how
			// many bytes it needs.
			int size = 0;
			response.Save(ref data, 0, ref size);
			// The buffer is sized to the reported length for the second pass.
			SBUtils.__Global.SetLength(ref data, size);
			// The second Save fills the sized buffer and reports the length it actually wrote.
			response.Save(ref data, 0, ref size);
			// The buffer is cut to that written length before it reaches the handler.
			SBUtils.__Global.SetLength(ref data, size);

			// Same split, handler call and join as for certificates and CRLs.
			string[] values = TP.Xc(location);

			if (storeOcspResponseHandler != null)
				storeOcspResponseHandler(data, values);
			
			// The joined array goes back to the signer as the new location.
			location = TP.XU(values);
		}

		protected void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success)
		{
			byte[] requestData = null;
			// success starts false, so any early exit reports a failed timestamp.
			success = false;

			// The buffer is sized to the whole request stream.
			SBUtils.__Global.SetLength(ref requestData, (int)request.Length);
			// The stream is rewound so the request is read from its first byte.
			request.Position = 0L;
			request.Read(requestData, 0, requestData != null ? requestData.Length : 0);

			// The request bytes become text with TP.I before they are handed to the handler.
			string requestText = TP.I(requestData, 0, requestData != null ? requestData.Length : 0);
			// Cleared so that a response left over from a previous request is never reused.
			timestampResponse = "";

			// The handler is expected to answer by setting "TimestampResponse" through yu, which
			// writes timestampResponse.
			if (timestampNeededHandler != null)
				timestampNeededHandler(this, requestText);

			// An empty response means the handler did not answer, and success stays false.
			int responseLength = timestampResponse != null ? timestampResponse.Length : 0;
			
			if (responseLength > 0)
			{
				try
				{
					// Converted with TP.Xa, the same call ApplyPolicy uses on its hex hash
					// strings.
					byte[] responseData = TP.Xa(timestampResponse);
					response.Write(responseData, 0, responseData != null ? responseData.Length : 0);
					// Set only after the write completes; a conversion or write exception is
					// caught and leaves success false.
					success = true;
				}
				catch (System.Exception)
				{ 
				}
			}
		}

		public dQX()
		{
			// No signer exists until jm or b is called, and nothing is owned yet.
			signer = null;
			ownsSigner = false;
			httpTspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
			httpClient = new SBHTTPSClient.TElHTTPSClient();
			// The HTTPS client is given to the base class's P before the timestamp client uses it.
			P(httpClient);
			httpTspClient.HTTPClient = httpClient;
			// Default hash code for timestamp requests. Fg sets the same value again whenever
			// tspHashAlgorithm is empty.
			httpTspClient.HashAlgorithm = 28932;
			fileTspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
			// The file client starts with the same hash algorithm as the HTTP client.
			fileTspClient.HashAlgorithm = httpTspClient.HashAlgorithm;
			fileTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
			xmlDocument = null;
			signingCertificates = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			// Version 3 and form 2 are defaults that the profile logic tests for:
			// ApplyProfileVersion acts only on version 3, and ApplyProfileSettings remaps only
			// form 2.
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
			sigPolicyId = "";
			sigPolicyDescription = "";
			// The policy hash starts as TP.r(), which is what decides whether the ES.Factura
			// default hash is used.
			sigPolicyHash = TP.r();
			sigPolicyHashAlgorithm = "";
			sigPolicyUri = "";
			sigPolicyExplicitText = "";
			// The notice numbers start as an empty array, so the text getter and jX see a count of
			// zero.
			sigPolicyNoticeNumbers = new int[0];
			claimedRoleText = "";
			claimedRolesXml = "";
			dataObjectFormats = new SBXMLAdES.TElXMLDataObjectFormatList();
			commitmentTypes = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
			// These string settings start from TP.J(), and their hash-related ones are tested with
			// TP.X in jX.
			signedPropertiesReferenceId = TP.J();
			signedPropertiesReferenceHashAlgorithm = TP.J();
			// -1 goes to the signer unchanged in jX.
			signedPropertiesReferenceIndex = -1;
			// 0 means jH adds no canonicalization transform.
			signedPropertiesReferenceCanonicalizationMethod = 0;
			signedPropertiesReferenceInclusiveNamespacesPrefixList = TP.J();
			signingCertificatesHashAlgorithm = TP.J();
			validationDataRefsHashAlgorithm = TP.J();
			// These codes go to the signer unchanged in jX, except that long-term profiles
			// overwrite the reference type and reference details there.
			refsTimestampType = 0;
			validationDataRefsDetails = 63;
			validationDataValuesDetails = 63;
			timestampValidationDataDetails = 7;
			timestampCanonicalizationMethod = 1;
			includeKnownRevocationInfoToSignature = false;
			// An empty profile turns off all profile handling in ApplyProfile*, jL and jd.
			profile = "";
		}

		public override void uC()
		{
			object temp;

			// An owned signer is freed; an external one given through b is only dropped.
			if (ownsSigner)
			{
				// Each object goes through TP.d by ref and the result is written back, so the
				// field holds whatever TP.d leaves.
				temp = signer;
				TP.d(ref temp);
				signer = (SBXMLAdESIntf.TElXAdESSigner)temp;
			}

			// Cleared in both cases, so no later call reaches a signer through this field.
			signer = null;
			// The lists, XML document, clients and certificate storage created in the constructor
			// or in GetXmlDocument are released in turn.
			temp = dataObjectFormats;
			TP.d(ref temp);
			dataObjectFormats = (SBXMLAdES.TElXMLDataObjectFormatList)temp;
			temp = commitmentTypes;
			TP.d(ref temp);
			commitmentTypes = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)temp;
			temp = xmlDocument;
			TP.d(ref temp);
			xmlDocument = (SBXMLCore.TElXMLDOMDocument)temp;
			// The timestamp clients are released before the HTTPS client they use.
			temp = httpTspClient;
			TP.d(ref temp);
			httpTspClient = (SBHTTPTSPClient.TElHTTPTSPClient)temp;
			temp = fileTspClient;
			TP.d(ref temp);
			fileTspClient = (SBTSPClient.TElFileTSPClient)temp;
			temp = httpClient;
			TP.d(ref temp);
			httpClient = (SBHTTPSClient.TElHTTPSClient)temp;
			temp = signingCertificates;
			TP.d(ref temp);
			signingCertificates = (SBCustomCertStorage.TElMemoryCertStorage)temp;
			// The base class is released last, after this class's own objects.
			base.uC();
		}

		/// <summary>
		/// Reports the names the base class knows plus every name yG and yu handle here, including
		/// those matched by yy.jm and yy.jj. A name added to yG or yu needs an entry here too.
		/// </summary>
		public override bool yQ(string ah)
			=> (base.yQ(ah) ||
				SBStrUtils.__Global.StringEquals(ah, "XAdESPrefix", true) ||
				SBStrUtils.__Global.StringEquals(ah, "XAdESv141Prefix", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceID", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesID", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SignedSignaturePropertiesID", true) ||
				SBStrUtils.__Global.StringEquals(ah, "QualifyingPropertiesID", true) ||
				SBStrUtils.__Global.StringEquals(ah, "ProductionPlace", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigPolicyID", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigPolicyDescription", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigPolicyHash", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigPolicyHashAlgorithm", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigPolicyURI", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigPolicyExplicitText", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigPolicyNoticeNumbers", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigPolicyNoticeOrganization", true) ||
				SBStrUtils.__Global.StringEquals(ah, "ClaimedRoleText", true) ||
				SBStrUtils.__Global.StringEquals(ah, "ClaimedRolesXML", true) ||
				yy.jm(ah) ||
				yy.jj(ah) ||
				SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceHashAlgorithm", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceIndex", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceCanonicalizationMethod", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true) ||
				SBStrUtils.__Global.StringEquals(ah, "SigningCertificatesHashAlgorithm", true) ||
				SBStrUtils.__Global.StringEquals(ah, "RefsTimestampType", true) ||
				SBStrUtils.__Global.StringEquals(ah, "ValidationDataRefsHashAlgorithm", true) ||
				SBStrUtils.__Global.StringEquals(ah, "ValidationDataRefsDetails", true) ||
				SBStrUtils.__Global.StringEquals(ah, "ValidationDataValuesDetails", true) ||
				SBStrUtils.__Global.StringEquals(ah, "TimestampValidationDataDetails", true) ||
				SBStrUtils.__Global.StringEquals(ah, "TimestampCanonicalizationMethod", true) ||
				SBStrUtils.__Global.StringEquals(ah, "IgnoreTimestampFailure", true) ||
				SBStrUtils.__Global.StringEquals(ah, "TspHashAlgorithm", true) ||
				SBStrUtils.__Global.StringEquals(ah, "TspReqPolicy", true) ||
				SBStrUtils.__Global.StringEquals(ah, "TimestampResponse", true) ||
				SBStrUtils.__Global.StringEquals(ah, "IncludeKnownRevocationInfoToSignature", true));

		public override string yG(string ah)
		{
			// Each value is formatted through Te.CQ.E().yZ; int settings are first cast to long.
			if (SBStrUtils.__Global.StringEquals(ah, "XAdESPrefix", true))
				return Te.CQ.E().yZ(Fl());
			else if (SBStrUtils.__Global.StringEquals(ah, "XAdESv141Prefix", true))
				return Te.CQ.E().yZ(FO());
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceID", true))
				return Te.CQ.E().yZ(MI());
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesID", true))
				return Te.CQ.E().yZ(FE());
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedSignaturePropertiesID", true))
				return Te.CQ.E().yZ(Fp());
			else if (SBStrUtils.__Global.StringEquals(ah, "QualifyingPropertiesID", true))
				return Te.CQ.E().yZ(FS());
			else if (SBStrUtils.__Global.StringEquals(ah, "ProductionPlace", true))
				return Te.CQ.E().yZ(FT());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyID", true))
				return Te.CQ.E().yZ(Fx());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyDescription", true))
				return Te.CQ.E().yZ(FK());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyHash", true))
				return Te.CQ.E().yZ(Fh());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyHashAlgorithm", true))
				return Te.CQ.E().yZ(Fb());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyURI", true))
				return Te.CQ.E().yZ(FQ());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyExplicitText", true))
				return Te.CQ.E().yZ(FZ());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyNoticeNumbers", true))
				return Te.CQ.E().yZ(MF());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyNoticeOrganization", true))
				return Te.CQ.E().yZ(MM());
			else if (SBStrUtils.__Global.StringEquals(ah, "ClaimedRoleText", true))
				return Te.CQ.E().yZ(Mg());
			else if (SBStrUtils.__Global.StringEquals(ah, "ClaimedRolesXML", true))
				return Te.CQ.E().yZ(MC());
			else if (yy.jm(ah))
				return Te.CQ.E().yZ(yy.yC(My(), ah));
			else if (yy.jj(ah))
				return Te.CQ.E().yZ(yy.ym(Ma(), ah));
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceHashAlgorithm", true))
				return Te.CQ.E().yZ(Mr());
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceIndex", true))
				return Te.CQ.E().yZ((long)Mn());
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceCanonicalizationMethod", true))
				return Te.CQ.E().yZ((long)Mw());
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true))
				return Te.CQ.E().yZ(MJ());
			else if (SBStrUtils.__Global.StringEquals(ah, "SigningCertificatesHashAlgorithm", true))
				return Te.CQ.E().yZ(Md());
			else if (SBStrUtils.__Global.StringEquals(ah, "RefsTimestampType", true))
				return Te.CQ.E().yZ(MV());
			else if (SBStrUtils.__Global.StringEquals(ah, "ValidationDataRefsHashAlgorithm", true))
				return Te.CQ.E().yZ(MO());
			else if (SBStrUtils.__Global.StringEquals(ah, "ValidationDataRefsDetails", true))
				return Te.CQ.E().yZ(ME());
			else if (SBStrUtils.__Global.StringEquals(ah, "ValidationDataValuesDetails", true))
				return Te.CQ.E().yZ(Mp());
			else if (SBStrUtils.__Global.StringEquals(ah, "TimestampValidationDataDetails", true))
				return Te.CQ.E().yZ(MS());
			else if (SBStrUtils.__Global.StringEquals(ah, "TimestampCanonicalizationMethod", true))
				return Te.CQ.E().yZ((long)MT());
			else if (SBStrUtils.__Global.StringEquals(ah, "IgnoreTimestampFailure", true))
				return Te.CQ.E().yZ(FJ());
			else if (SBStrUtils.__Global.StringEquals(ah, "TspHashAlgorithm", true))
				return Te.CQ.E().yZ(Fd());
			else if (SBStrUtils.__Global.StringEquals(ah, "TspReqPolicy", true))
				return Te.CQ.E().yZ(FV());
			else if (SBStrUtils.__Global.StringEquals(ah, "TimestampResponse", true))
				return Te.CQ.E().yZ(timestampResponse);
			else if (SBStrUtils.__Global.StringEquals(ah, "IncludeKnownRevocationInfoToSignature", true))
				return Te.CQ.E().yZ(Mx());
			else
				return base.yG(ah);
		}

		public override void yu(string ah, string ai)
		{
			// String values are parsed with Te.CQ.E().q. The typed parsers b, M, yS and t also
			// receive a current value or a default.
			if (SBStrUtils.__Global.StringEquals(ah, "XAdESPrefix", true))
				jA(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "XAdESv141Prefix", true))
				jb(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceID", true))
				mq(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesID", true))
				jy(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedSignaturePropertiesID", true))
				jK(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "QualifyingPropertiesID", true))
				jg(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "ProductionPlace", true))
				jR(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyID", true))
				jo(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyDescription", true))
				jV(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyHash", true))
				ji(Te.CQ.E().b(ai, Fh()));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyHashAlgorithm", true))
				jZ(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyURI", true))
				mF(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyExplicitText", true))
				mj(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyNoticeNumbers", true))
				mX(Te.CQ.E().M(ai, new int[0]));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigPolicyNoticeOrganization", true))
				mH(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "ClaimedRoleText", true))
				mL(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "ClaimedRolesXML", true))
				md(Te.CQ.E().q(ai));
			else if (yy.jm(ah))
				yy.I(My(), ah, Te.CQ.E().q(ai));
			else if (yy.jj(ah))
				yy.J(Ma(), FC(), ah, Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceHashAlgorithm", true))
				ms(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceIndex", true))
				mw(Te.CQ.E().yS(ai, Mn()));
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceCanonicalizationMethod", true))
				mU(Te.CQ.E().yS(ai, Mw()));
			else if (SBStrUtils.__Global.StringEquals(ah, "SignedPropertiesReferenceInclusiveNamespacesPrefixList", true))
				mC(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "SigningCertificatesHashAlgorithm", true))
				mT(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "RefsTimestampType", true))
				mN(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "ValidationDataRefsHashAlgorithm", true))
				mE(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "ValidationDataRefsDetails", true))
				mP(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "ValidationDataValuesDetails", true))
				mA(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "TimestampValidationDataDetails", true))
				mb(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "TimestampCanonicalizationMethod", true))
				my(Te.CQ.E().yS(ai, MT()));
			else if (SBStrUtils.__Global.StringEquals(ah, "IgnoreTimestampFailure", true))
				jN(Te.CQ.E().t(ai, FJ()));
			else if (SBStrUtils.__Global.StringEquals(ah, "TspHashAlgorithm", true))
				jE(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "TspReqPolicy", true))
				jP(Te.CQ.E().q(ai));
			else if (SBStrUtils.__Global.StringEquals(ah, "TimestampResponse", true))
				timestampResponse = Te.CQ.E().q(ai);
			else if (SBStrUtils.__Global.StringEquals(ah, "IncludeKnownRevocationInfoToSignature", true))
				mK(Te.CQ.E().t(ai, Mx()));
			else
				base.yu(ah, ai);
		}

		// Copies the settings of this component to another one
		public void jF(SL target)
		{   
			// The target must be a dfS; any other object goes to TP.l() before copying starts.
			if (!(target is dfS))
				TP.l();

			// The base-class settings are copied one by one from this component's getters to the
			// target's setters.
			target.F(TR());
			target.J(TL());
			target.X(Tk());
			target.M(Ta());
			target.k(TC());
			target.te(Ty());
			target.z(TI());
			target.tA(To());
			target.tr(Tu());
			target.tL(Tv());
			target.tt(Tp());
			target.ty(TS());
			target.tI(Tx());
			target.td(TG());

			// These three objects are copied by calling yj on the target's instances, not by
			// replacing them.
			target.Te().yj((Tb)Te());
			target.Tn().yj((Tb)Tn());
			target.Tb().yj((Tb)Tb());

			// The same target, cast so the dfS-only settings can be copied.
			dfS other = (target as dfS);
			other.c(q());
			other.J(((SV)this).F());
			other.r(o());
		
			// The XAdES version is passed on only when Fa() returns 4; for any other value the
			// target keeps its own setting.
			if (Fa() == 4)
				other.YW(Fa());
			
			// The timestamp hash, request policy and validation-data settings are passed on as
			// their text or raw values.
			other.Yr(Fd());
			other.Yg(FV());
			other.YB(ME());
			other.Yl(Mp());
			other.YK(MS());
			other.YD(MT());
			other.Ys(Mx());
		}

		// Takes over the settings of another component
		public void jj(SL source)
		{
			// The source must be a dfS, as in jF.
			if (!(source is dfS))
				TP.l();

		 	dfS other = (source as dfS);
			((SV)this).r().yj((Tb)((SV)other).r());
			// Only three settings are taken back from the source, plus the object copied with yj
			// just before.
			tU(other.TF());
			tP(other.TQ());
			tb(other.TH());
		}

		// Resets the component to its default state. 
		public override void uZ()
		{
			// After the base reset the signing certificates are emptied as well; the other fields
			// keep their values.
			base.uZ();
			signingCertificates.Clear();
		}

		public void t(IZ certificateSource, SQ chainSource)
		{
			// Cleared first, so repeated calls replace the set instead of adding to it.
			signingCertificates.Clear();

			// The signing certificate is added only when both the source and its K are non-null,
			// and it goes in before the chain.
			if ((certificateSource != null) && (certificateSource.K != null))
				signingCertificates.Add((SBX509.TElX509Certificate)certificateSource.K, false);

			// SS.l then adds the chain from chainSource into the same storage that jX hands to the
			// signer.
			SS.l(chainSource, signingCertificates, false, false);
		}

		public SBXMLAdESIntf.TElXAdESSigner jm(bool ownSigner = true)
		{
			// A signer this component owns is freed before it is replaced.
			if (ownsSigner)
			{
				object temp = signer;
				TP.d(ref temp);
				signer = (SBXMLAdESIntf.TElXAdESSigner)temp;
			}

			// Ownership follows the argument, which defaults to true, so a caller can keep the new
			// signer beyond FM or uC by passing false.
			ownsSigner = ownSigner;
			// The new signer has no settings yet; jX fills it.
			signer = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
			return signer;
		}

		public void FM()
		{
			// Frees only an owned signer; an external one stays with its caller.
			if (ownsSigner)
			{
				object temp = signer;
				TP.d(ref temp);
				signer = (SBXMLAdESIntf.TElXAdESSigner)temp;
			}

			// After this jX cannot run until jm or b attaches a signer again.
			signer = null;
			ownsSigner = false;
			((SL)this).M();
		}

		public void jX(string hashAlgorithm)
		{
			((SL)this).M();
			// The digest from hashAlgorithm is the fallback for the three reference digests whose
			// own settings are empty.
			short digestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(hashAlgorithm));

			// Order matters: the version is set, then ApplyProfileVersion may raise it to 4, and
			// only then is the form written.
			signer.XAdESVersion = xadesVersion;
			ApplyProfileVersion();
			signer.XAdESForm = xadesForm;
			// cue, cuc, cuf and cuh come from the base class and are copied as they are.
			signer.OfflineMode = cue;
			signer.GracePeriod = cuc;
			signer.SignedPropertiesReferenceIndex = signedPropertiesReferenceIndex;

			// Example: with hashAlgorithm naming one hash and
			// signedPropertiesReferenceHashAlgorithm empty, that hash's digest method is used for
			// the SignedProperties reference.
			if (TP.X(signedPropertiesReferenceHashAlgorithm))
				signer.SignedPropertiesReferenceDigestMethod = digestMethod;
			else
				signer.SignedPropertiesReferenceDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(signedPropertiesReferenceHashAlgorithm));

			if (TP.X(signingCertificatesHashAlgorithm))
				signer.SigningCertificatesDigestMethod = digestMethod;
			else
				signer.SigningCertificatesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(signingCertificatesHashAlgorithm));

			// The signer receives the same storage object that t fills.
			signer.SigningCertificates = signingCertificates;
			signer.ForceCompleteChainValidation = cuf;
			// For long-term profiles these two values are overwritten later by
			// ApplyProfileSettings.
			signer.ReferenceTimestampType = refsTimestampType;
			signer.ValidationDataRefsDetails = validationDataRefsDetails;

			if (TP.X(validationDataRefsHashAlgorithm))
				signer.ValidationDataRefsDigestMethod = digestMethod;
			else
				signer.ValidationDataRefsDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(validationDataRefsHashAlgorithm));

			signer.ValidationDataValuesDetails = validationDataValuesDetails;
			signer.TimestampValidationDataDetails = timestampValidationDataDetails;
			// The canonicalization setting is converted through yy.b, the same call jH uses.
			signer.TimestampCanonicalizationMethod = yy.b(timestampCanonicalizationMethod);
			// The five event handlers are added to the signer with +=.
			signer.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(HandleBeforeCertificateValidate);
			signer.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(HandleAfterCertificateValidate);
			signer.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(HandleStoreCertificate);
			signer.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(HandleStoreCrl);
			signer.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(HandleStoreOcspResponse);

			// Checks xadesForm before any profile change. Example: a server with form 4 gets a
			// client here, while a server with form 2 gets null, and a timestamp profile may still
			// assign a client in ApplyProfileSettings.
			if (!TP.X(timestampServer) && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(xadesForm, 4))
			{
				Fg();
				signer.TSPClient = GetTspClient();
			}
			else 
				signer.TSPClient = null;

			// Included is rebuilt from zero on each call. Production place uses bits 2 or 8 and
			// claimed roles use bits 1 or 4; extended forms take the larger bit and the V2
			// element.
			signer.Included = 0;
			int included;

			if (!SBStrUtils.__Global.StringIsEmpty(productionPlace))
			{
				included = signer.Included;

				if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesForm))
				{
					included |= 8;
					// productionPlace is parsed as a DN string.
					signer.ProductionPlaceV2.LoadFromDNString(productionPlace);
				}
				else
				{
					included |= 2;
					signer.ProductionPlace.LoadFromDNString(productionPlace);
				}

				// Written back so the production place bit is kept when the role bits are added.
				signer.Included = included;
			}

			// The identifier and description are copied even when empty; the ES.Factura and BR
			// profiles may overwrite them later.
			signer.PolicyId.SigPolicyId.Identifier = sigPolicyId;
			signer.PolicyId.SigPolicyId.Description = sigPolicyDescription;
			bool includeHash;

			// A policy hash is written only when both the algorithm and the bytes are present.
			// Example: bytes without an algorithm write nothing.
			if (!SBStrUtils.__Global.StringIsEmpty(sigPolicyHashAlgorithm))
			{
				int hashLength = sigPolicyHash != null ? sigPolicyHash.Length : 0;
				includeHash = hashLength > 0;
			}
			else 
				includeHash = false;
			
			if (includeHash)
			{
				// A copy of the array goes to the signer, so later changes to the field do not
				// reach it.
				signer.PolicyId.SigPolicyHash.DigestValue = SBUtils.__Global.CloneArray(sigPolicyHash);
				signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(sigPolicyHashAlgorithm)));
			}

			SBXMLAdES.TElXMLSigPolicyQualifier qualifier;
			// A policy URI becomes a qualifier of type 1.
			if (!SBStrUtils.__Global.StringIsEmpty(sigPolicyUri))
			{
				qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
				signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
				qualifier.QualifierType = 1;
				qualifier.SigPolicyURI.URI = sigPolicyUri;
			}

			bool includeNotice;

			// A user notice is added when any of explicit text, organization or notice numbers is
			// present; the notice carries all three.
			if (!SBStrUtils.__Global.StringIsEmpty(sigPolicyExplicitText) || !SBStrUtils.__Global.StringIsEmpty(sigPolicyNoticeOrganization))
				includeNotice = true;
			else
			{
				int numberCount = sigPolicyNoticeNumbers != null ? sigPolicyNoticeNumbers.Length : 0;
				includeNotice = numberCount > 0;
			}

			if (includeNotice)
			{
				qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
				signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
				// Qualifier type 2 marks the user notice, set alongside the URI qualifier of type
				// 1 above.
				qualifier.QualifierType = 2;
				qualifier.SigPolicyUserNotice.ExplicitText = sigPolicyExplicitText;
				qualifier.SigPolicyUserNotice.NoticeRef.Organization = sigPolicyNoticeOrganization;
				qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers = sigPolicyNoticeNumbers;
			}

			// Either a text role or XML roles is enough to add the signer role element.
			if (!SBStrUtils.__Global.StringIsEmpty(claimedRoleText) || !SBStrUtils.__Global.StringIsEmpty(claimedRolesXml))
			{
				included = signer.Included;

				if (SBXMLAdES.__Global.IsExtendedXAdESForm(xadesForm))
				{
					included |= 4;
					AddClaimedRoles(signer.SignerRoleV2.ClaimedRoles);
				}
				else
				{
					included |= 1;
					AddClaimedRoles(signer.SignerRole.ClaimedRoles);
				}

				signer.Included = included;
			}

			signer.IgnoreTimestampFailure = ignoreTimestampFailure;
			signer.IgnoreChainValidationErrors = cuh;

			// An unset signing time becomes the current UTC time at the moment of signing.
			if (TP.H(signingTime))
				signer.SigningTime = SBUtils.__Global.DateTimeUtcNow();
			else
				signer.SigningTime = signingTime;

			// Profile settings run last before Generate, so they override any field copied above.
			ApplyProfileSettings();
			signer.Generate();

			// The prefixes and IDs are applied to the QualifyingProperties after Generate.
			signer.QualifyingProperties.XAdESPrefix = yy.jl(xadesPrefix);
			signer.QualifyingProperties.XAdESv141Prefix = yy.jl(xadesV141Prefix);

			// Empty IDs leave whatever the signer generated.
			if (!TP.X(qualifyingPropertiesId))
				signer.QualifyingProperties.ID = qualifyingPropertiesId;

			if (!TP.X(signedPropertiesId))
				signer.QualifyingProperties.SignedProperties.ID = signedPropertiesId;

			if (!TP.X(signedSignaturePropertiesId))
				signer.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID = signedSignaturePropertiesId;

			// Only non-empty formats are added, each cloned for the signer's version, so the
			// component's lists stay separate from the signer.
			for (int index = 0; index < dataObjectFormats.Count; index++)
			{
				SBXMLAdES.TElXMLDataObjectFormat format = dataObjectFormats[index];

				if (!format.IsEmpty())
					signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add((SBXMLAdES.TElXMLDataObjectFormat)format.Clone(signer.XAdESVersion));
			}

			// Commitment types follow the same rule: only non-empty ones, cloned for the signer's
			// version.
			for (int index = 0; index < commitmentTypes.Count; index++)
			{
				SBXMLAdES.TElXMLCommitmentTypeIndication commitment = commitmentTypes[index];

				if (!commitment.IsEmpty())
					signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications.Add((SBXMLAdES.TElXMLCommitmentTypeIndication)commitment.Clone(signer.XAdESVersion));
			}

			((SV)this).r().rJ();
		}

		public void b(SBXMLAdESIntf.TElXAdESSigner externalSigner, string hashAlgorithm)
		{
			// An owned signer is freed before the external one takes its place.
			if (ownsSigner)
			{
				object temp = signer;
				TP.d(ref temp);
				signer = (SBXMLAdESIntf.TElXAdESSigner)temp;
			}

			// The external signer is never owned, so FM, uC or a later jm leave it alone.
			ownsSigner = false;
			signer = externalSigner;
			// The whole configuration and Generate run on the caller's signer.
			jX(hashAlgorithm);
		}

		public void jH(SBXMLSig.TElXMLSigner xmlSigner)
		{
			// A null signer is ignored.
			if (xmlSigner == null)
				return;

			// The SignedProperties reference ID is changed only when one is configured.
			if (!TP.X(signedPropertiesReferenceId))
				xmlSigner.Signature.SignedInfo.SigPropRef.ID = signedPropertiesReferenceId;

			// 0 means no transform; any other value adds one C14N transform built from yy.b of the
			// setting.
			if (signedPropertiesReferenceCanonicalizationMethod != 0)
			{
				SBXMLTransform.TElXMLC14NTransform transform = new SBXMLTransform.TElXMLC14NTransform(yy.b(signedPropertiesReferenceCanonicalizationMethod));
				xmlSigner.Signature.SignedInfo.SigPropRef.TransformChain.Add(transform);

				// The prefix list is applied only when the transform reports canonicalization
				// method 3 or 4 and the list is non-empty.
				if (!TP.X(signedPropertiesReferenceInclusiveNamespacesPrefixList) && ((transform.CanonicalizationMethod == 3) || (transform.CanonicalizationMethod == 4)))
					transform.InclusiveNamespacesPrefixList = signedPropertiesReferenceInclusiveNamespacesPrefixList;
			}
		}

		public void jL(SBXMLSig.TElXMLSigner xmlSigner)
		{
			// Without a profile the XML signer is left unchanged.
			if (TP.X(profile))
				return;

			// Only X509 key data is adjusted; any other KeyData type is left as it is.
			if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) && (xmlSigner.KeyData is SBXMLSec.TElXMLKeyInfoX509Data))
			{
				SBXMLSec.TElXMLKeyInfoX509Data keyData = (xmlSigner.KeyData as SBXMLSec.TElXMLKeyInfoX509Data);

				// Removing unsupported IncludeKeyValue option
				if (keyData.IncludeDataParams == 13)
					keyData.IncludeDataParams = 8;
			}
		}

		public void jd(SBXMLSig.TElXMLSigner xmlSigner)
		{
			// Without a profile nothing is added.
			if (TP.X(profile))
				return;

			int count, index;
			SBXMLSec.TElXMLReference reference;

			// Formats are generated only when a signer exists and the user supplied none, and only
			// for the ES.Factura, BR.AD_R and baseline profiles.
			if (((signer != null) && (dataObjectFormats.Count == 0)) && (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) ||
					SBStrUtils.__Global.StringStartsWith(profile, "BR.AD_R", true) ||
					SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-B", true) ||
					SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-T", true) ||
					SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LT", true) ||
					SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-LTA", true) ||
					SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-B", true) ||
					SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-T", true) ||
					SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LT", true) ||
					SBStrUtils.__Global.StringEquals(profile, "XAdES.BASELINE-E-LTA", true)))
			{
				// Every existing reference gets one format of its own.
				count = xmlSigner.References.Count;

				for (index = 0; index < count; index++)
				{
					// A reference without an ID is given "Reference-" plus a random number below
					// 2147483647, for example "Reference-48213", so the format can point to it.
					reference = (SBXMLSec.TElXMLReference)xmlSigner.References[index];

					// Setting the ID for the main reference to make it properly recognized by the Toolbox
					if (SBStrUtils.__Global.StringIsEmpty(reference.ID))
						reference.ID = "Reference-" + TP.Xw((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));

					// The format is created for the signer's version and added to the signed data
					// object properties.
					SBXMLAdES.TElXMLDataObjectFormat format = new SBXMLAdES.TElXMLDataObjectFormat(signer.XAdESVersion);
					signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(format);
					// The format points to the reference by "#" plus its ID.
					format.ObjectReference = "#" + reference.ID;
					format.MimeType = "text/xml";

					// FacturaE requires Description to be provided for the first reference
					if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true) && (index == 0))
						format.Description = "Factura electrónica";
				}
			}

			// ES.Factura needs a reference that covers KeyInfo; one is added unless it already
			// exists.
			if (SBStrUtils.__Global.StringEquals(profile, "ES.Factura", true))
			{
				// Setting ID in KeyInfo to reference it in FacturaE
				bool found = false;

				string keyInfoUri;

				// A matching reference can only exist if KeyInfo already has an ID.
				if (!SBStrUtils.__Global.StringIsEmpty(xmlSigner.Signature.KeyInfo.ID))
				{
					keyInfoUri = "#" + xmlSigner.Signature.KeyInfo.ID;
					count = xmlSigner.References.Count;

					for (index = 0; index < count; index++)
					{
						reference = (SBXMLSec.TElXMLReference)xmlSigner.References[index];

						// The URI must match "#" plus the KeyInfo ID exactly.
						if (reference.URI == keyInfoUri)
						{
							found = true;
							break;
						}
					}
				}

				// When no match was found, KeyInfo gets an ID if needed and a new reference to it
				// is added.
				if (!found)
				{
					// Adding an additional reference to KeyInfo
					if (SBStrUtils.__Global.StringIsEmpty(xmlSigner.Signature.KeyInfo.ID))
						xmlSigner.Signature.KeyInfo.ID = "KeyInfo-" + TP.Xw((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));

					// The URI is built again because the ID may have just been created.
					keyInfoUri = "#" + xmlSigner.Signature.KeyInfo.ID;
					reference = new SBXMLSec.TElXMLReference();
					xmlSigner.References.Add(reference);
					// The digest method is copied from the first reference, so at least one
					// reference has to be present.
					reference.DigestMethod = xmlSigner.References[0].DigestMethod;
					reference.URI = keyInfoUri;
				}
			}
		}

		public void jq(SBXMLSig.TElXMLSigner xmlSigner)
		{
		}

		// Prepares the timestamp clients for the configured server
		public void Fg()
		{
			// An empty or null tspHashAlgorithm goes back to the constructor's default code.
			int hashLength = tspHashAlgorithm != null ? tspHashAlgorithm.Length : 0;

			if (hashLength > 0)
				httpTspClient.HashAlgorithm = ZQ.HX(tspHashAlgorithm);
			else
				httpTspClient.HashAlgorithm = 28932;

			int policyLength = tspReqPolicy != null ? tspReqPolicy.Length : 0;

			// The policy is set only when one is configured; otherwise the client keeps the
			// ReqPolicy it already had.
			if (policyLength > 0)
				httpTspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);

			httpTspClient.URL = timestampServer;
			// The HTTPS client goes through the base class's H before use.
			H(httpClient);

			if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
				ZQ.l(fileTspClient, timestampServer, ZQ.HK(httpTspClient.HashAlgorithm));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SBXMLCore.TElXMLDOMDocument FC()
		{
			// Returns the lazily created shared document.
			return GetXmlDocument();
		}


		[System.Runtime.CompilerServices.SpecialName]
		public SBTSPClient.TElCustomTSPClient Fy()
		{
			// Selects a client by URL scheme without calling Fg first.
			return GetTspClient();
		}


		[System.Runtime.CompilerServices.SpecialName]
		public int Fa()
		{
			// jF compares this converted value with 4.
			return GetXAdESVersionValue();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void js(int value)
		{
			SetXAdESVersionValue(value);
		}


		[System.Runtime.CompilerServices.SpecialName]
		public int FI()
		{
			// Form value converted through yy.
			return GetXAdESFormValue();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void jw(int value)
		{
			SetXAdESFormValue(value);
		}


		[System.Runtime.CompilerServices.SpecialName]
		public string Fr()
		{
			return GetSigningTimeText();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void jU(string value)
		{
			// Parsed through TP, so this setter controls whether jX uses the current time.
			SetSigningTimeText(value);
		}


		[System.Runtime.CompilerServices.SpecialName]
		public string Fn() => timestampServer;

		[System.Runtime.CompilerServices.SpecialName]
		public void jC(string value) => timestampServer = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string Fw() => profile;

		[System.Runtime.CompilerServices.SpecialName]
		public void jT(string value) => profile = value;

		[System.Runtime.CompilerServices.SpecialName]
		public bool FJ() => ignoreTimestampFailure;

		[System.Runtime.CompilerServices.SpecialName]
		public void jN(bool value) => ignoreTimestampFailure = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string Fd() => tspHashAlgorithm;

		[System.Runtime.CompilerServices.SpecialName]
		public void jE(string value)
		{
			// Goes through validation; an unsupported name is reported and the old value kept.
			SetTspHashAlgorithmValue(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string FV() => tspReqPolicy;

		[System.Runtime.CompilerServices.SpecialName]
		public void jP(string value)
		{
			// Stored as text; Fg converts it to an OID.
			SetTspReqPolicyValue(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Fl() => xadesPrefix;

		[System.Runtime.CompilerServices.SpecialName]
		public void jA(string value) => xadesPrefix = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string FO() => xadesV141Prefix;

		[System.Runtime.CompilerServices.SpecialName]
		public void jb(string value) => xadesV141Prefix = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string FE() => signedPropertiesId;

		[System.Runtime.CompilerServices.SpecialName]
		public void jy(string value) => signedPropertiesId = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string Fp() => signedSignaturePropertiesId;

		[System.Runtime.CompilerServices.SpecialName]
		public void jK(string value) => signedSignaturePropertiesId = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string FS() => qualifyingPropertiesId;

		[System.Runtime.CompilerServices.SpecialName]
		public void jg(string value) => qualifyingPropertiesId = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string FT() => productionPlace;

		[System.Runtime.CompilerServices.SpecialName]
		public void jR(string value) => productionPlace = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string Fx() => sigPolicyId;

		[System.Runtime.CompilerServices.SpecialName]
		public void jo(string value) => sigPolicyId = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string FK() => sigPolicyDescription;

		[System.Runtime.CompilerServices.SpecialName]
		public void jV(string value) => sigPolicyDescription = value;

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] Fh() => sigPolicyHash;

		[System.Runtime.CompilerServices.SpecialName]
		public void ji(byte[] value)
		{
			// Stored through TP.Xr.
			SetSigPolicyHashValue(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Fb() => sigPolicyHashAlgorithm;

		[System.Runtime.CompilerServices.SpecialName]
		public void jZ(string value) => sigPolicyHashAlgorithm = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string FQ() => sigPolicyUri;

		[System.Runtime.CompilerServices.SpecialName]
		public void mF(string value) => sigPolicyUri = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string FZ() => sigPolicyExplicitText;

		[System.Runtime.CompilerServices.SpecialName]
		public void mj(string value) => sigPolicyExplicitText = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string Mu()
		{
			// Comma-separated text form of the notice numbers.
			return GetSigPolicyNoticeNumbersText();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void mm(string value)
		{
			// Replaces the whole array with the numbers parsed from the text.
			SetSigPolicyNoticeNumbersText(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int[] MF() => sigPolicyNoticeNumbers;

		/// <summary>
		/// Stores the array as given, unlike mm, which parses text.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void mX(int[] value) => sigPolicyNoticeNumbers = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string MM() => sigPolicyNoticeOrganization;

		[System.Runtime.CompilerServices.SpecialName]
		public void mH(string value) => sigPolicyNoticeOrganization = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string Mg() => claimedRoleText;

		[System.Runtime.CompilerServices.SpecialName]
		public void mL(string value) => claimedRoleText = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string MC() => claimedRolesXml;

		[System.Runtime.CompilerServices.SpecialName]
		public void md(string value) => claimedRolesXml = value;

		[System.Runtime.CompilerServices.SpecialName]
		public SBXMLAdES.TElXMLDataObjectFormatList My() => dataObjectFormats;

		[System.Runtime.CompilerServices.SpecialName]
		public SBXMLAdES.TElXMLCommitmentTypeIndicationList Ma() => commitmentTypes;

		[System.Runtime.CompilerServices.SpecialName]
		public string MI() => signedPropertiesReferenceId;

		[System.Runtime.CompilerServices.SpecialName]
		public void mq(string value) => signedPropertiesReferenceId = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string Mr() => signedPropertiesReferenceHashAlgorithm;

		[System.Runtime.CompilerServices.SpecialName]
		public void ms(string value)
		{
			// Validated the same way as the other digest settings.
			SetSignedPropertiesReferenceHashAlgorithmValue(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Mn() => signedPropertiesReferenceIndex;

		[System.Runtime.CompilerServices.SpecialName]
		public void mw(int value) => signedPropertiesReferenceIndex = value;

		[System.Runtime.CompilerServices.SpecialName]
		public int Mw() => signedPropertiesReferenceCanonicalizationMethod;

		[System.Runtime.CompilerServices.SpecialName]
		public void mU(int value) => signedPropertiesReferenceCanonicalizationMethod = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string MJ() => signedPropertiesReferenceInclusiveNamespacesPrefixList;

		[System.Runtime.CompilerServices.SpecialName]
		public void mC(string value) => signedPropertiesReferenceInclusiveNamespacesPrefixList = value;

		[System.Runtime.CompilerServices.SpecialName]
		public string Md() => signingCertificatesHashAlgorithm;

		[System.Runtime.CompilerServices.SpecialName]
		public void mT(string value)
		{
			SetSigningCertificatesHashAlgorithmValue(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string MV()
		{
			// Text form of the reference timestamp type; Ml returns the raw code.
			return GetRefsTimestampTypeText();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void mN(string value)
		{
			SetRefsTimestampTypeText(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public short Ml() => refsTimestampType;

		[System.Runtime.CompilerServices.SpecialName]
		public string MO() => validationDataRefsHashAlgorithm;

		[System.Runtime.CompilerServices.SpecialName]
		public void mE(string value)
		{
			// Validated before it is stored.
			SetValidationDataRefsHashAlgorithmValue(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string ME()
		{
			return GetValidationDataRefsDetailsText();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void mP(string value)
		{
			SetValidationDataRefsDetailsText(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Mp()
		{
			return GetValidationDataValuesDetailsText();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void mA(string value)
		{
			SetValidationDataValuesDetailsText(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string MS()
		{
			return GetTimestampValidationDataDetailsText();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void mb(string value)
		{
			SetTimestampValidationDataDetailsText(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int MT() => timestampCanonicalizationMethod;

		[System.Runtime.CompilerServices.SpecialName]
		public void my(int value) => timestampCanonicalizationMethod = value;

		[System.Runtime.CompilerServices.SpecialName]
		public bool Mx() => includeKnownRevocationInfoToSignature;

		[System.Runtime.CompilerServices.SpecialName]
		public void mK(bool value) => includeKnownRevocationInfoToSignature = value;


		[System.Runtime.CompilerServices.SpecialName]
		public void mg(dfM handler) => storeCertificateHandler = (dfM)System.Delegate.Combine(storeCertificateHandler, handler);

		[System.Runtime.CompilerServices.SpecialName]
		public void mR(dfZ handler) => storeCrlHandler = (dfZ)System.Delegate.Combine(storeCrlHandler, handler);

		[System.Runtime.CompilerServices.SpecialName]
		public void mo(dQo handler) => storeOcspResponseHandler = (dQo)System.Delegate.Combine(storeOcspResponseHandler, handler);

		[System.Runtime.CompilerServices.SpecialName]
		public void mV(dQd handler) => timestampNeededHandler = (dQd)System.Delegate.Combine(timestampNeededHandler, handler);

		// Sets a signature policy given by its OID, document URI and SHA-256 hash
		private void ApplyPolicy(string oid, string uri, string hashHex)
		{
			// The OID is turned into a URN identifier, with qualifier 2 to match that form.
			signer.PolicyId.SigPolicyId.Identifier = "urn:oid:" + oid;
			signer.PolicyId.SigPolicyId.IdentifierQualifier = 2;
			signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(3);
			// The hex text is turned into the digest bytes with TP.Xa.
			signer.PolicyId.SigPolicyHash.DigestValue = TP.Xa(hashHex);

			// A URI qualifier (type 1) pointing to the policy document is added next to any that
			// jX created from sigPolicyUri.
			SBXMLAdES.TElXMLSigPolicyQualifier qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
			signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
			qualifier.QualifierType = 1;
			qualifier.SigPolicyURI.URI = uri;
		}
	}
}
