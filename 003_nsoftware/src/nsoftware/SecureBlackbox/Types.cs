using System;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	/// <summary>The PDF widget position anchor.</summary>
	public enum PDFWidgetPositionAnchors {
		/// <summary>
		/// Every member in this file has an explicit value. Reordering declarations therefore keeps
		/// the numbers, but changing a value changes the meaning of any integer that was already
		/// stored or exchanged. ppaDefault is 0, so default(PDFWidgetPositionAnchors) selects it.
		/// </summary>
		ppaDefault = 0,
		ppaBottomLeft = 1,
		ppaBottomRight = 2,
		ppaTopLeft = 3,
		ppaTopRight = 4,
		ppaCenter = 5
	}

	/// <summary>The PGP certification type.</summary>
	public enum PGPCertificationTypes {
		/// <summary>
		/// pctGeneric is 0, so it is what an unset certification type holds. These values run 0 to
		/// 3 in the same order as the pscUID members of PGPSignatureClasses, which run 3 to 6. The
		/// offset between the two enums is 3, so do not cast one directly to the other.
		/// </summary>
		pctGeneric = 0,
		pctPersona = 1,
		pctCasual = 2,
		pctPositive = 3
	}

	/// <summary>The PGP protection type for private keys stored in the keyring.</summary>
	public enum PGPProtectionTypes {
		/// <summary>The private key is not protected with passphrase and is stored in the open.</summary>
		pptNone = 0,
		/// <summary>The private key is encrypted with 128-bit block cipher, this protection type is mainly used in pre-RFC versions of SecureBlackbox PGP.</summary>
		pptLow = 1,
		/// <summary>The private key is encrypted with 128-bit block cipher and 56-bit key and 1 000 000 hash iterations.</summary>
		pptNormal = 2,
		/// <summary>The private key is encrypted with 256-bit block cipher and 56-bit key and 1 000 000 hash iterations.</summary>
		pptHigh = 3
	}

	/// <summary>The PGP signature class.</summary>
	public enum PGPSignatureClasses {
		/// <summary>
		/// The values run contiguously from 0 to 15, and pscNotSpecified is 15, not 0. An unset
		/// field therefore reads as pscDocument.
		/// </summary>
		pscDocument = 0,
		pscTextDocument = 1,
		pscStandalone = 2,
		pscUIDGeneric = 3,
		pscUIDPersona = 4,
		pscUIDCasual = 5,
		pscUIDPositive = 6,
		pscSubkeyBinding = 7,
		pscPrimaryKeyBinding = 8,
		pscDirectKey = 9,
		pscKeyRevocation = 10,
		pscSubkeyRevocation = 11,
		pscCertRevocation = 12,
		pscTimestamp = 13,
		pscThirdParty = 14,
		/// <summary>
		/// pscNotSpecified is the highest value. Any new member added after it shifts nothing, but
		/// one inserted before it renumbers the members that follow.
		/// </summary>
		pscNotSpecified = 15
	}

	/// <summary>
	/// This uses the same names and the same 0 to 3 values as PGPProtectionTypes, so an integer
	/// cast between the two preserves the level. Keep both in step if either one changes.
	/// </summary>
	public enum PGPWriterProtections {
		/// <summary>The private key is not protected with passphrase.</summary>
		pptNone = 0,
		/// <summary>This protection type is mainly used in pre-RFC versions of SecureBlackbox PGP, new users are recommended to use HIGH protection.</summary>
		pptLow = 1,
		/// <summary>
		/// This has the value 2, the same as PGPProtectionTypes.pptNormal.
		/// </summary>
		pptNormal = 2,
		/// <summary>
		/// This has the value 3, the same as PGPProtectionTypes.pptHigh.
		/// </summary>
		pptHigh = 3
	}

	/// <summary>The public key certificate validation source.</summary>
	public enum PKISources {
		/// <summary>The source is unknown.</summary>
		pksUnknown = 0,
		/// <summary>Use RevocationInfo from the signature.</summary>
		pksSignature = 1,
		/// <summary>Use RevocationInfo from the document.</summary>
		pksDocument = 2,
		/// <summary>Use RevocationInfo from the user-provided TSender.RevocationInfo,TSigner.RevocationInfo,TVerifier.RevocationInfo property.</summary>
		pksUser = 3,
		/// <summary>Check the certificate using local data.</summary>
		pksLocal = 4,
		/// <summary>Check the certificate using external data (query the issuing CA).</summary>
		pksOnline = 5
	}

	/// <summary>
	/// patNoAuthentication is 0, so a proxy configured without setting this sends no credentials.
	/// </summary>
	public enum ProxyAuthTypes {
		/// <summary>No authentication is sent</summary>
		patNoAuthentication = 0,
		/// <summary>Basic HTTP authentication will be used</summary>
		patBasic = 1,
		/// <summary>Digest HTTP authentication will be used</summary>
		patDigest = 2,
		/// <summary>NTLM HTTP authentication will be used</summary>
		patNTLM = 3
	}

	/// <summary>
	/// cptNone is 0, so default(ProxyTypes) means a direct connection.
	/// </summary>
	public enum ProxyTypes {
		/// <summary>No proxy is used; a direct connection will be made.</summary>
		cptNone = 0,
		/// <summary>SOCKS v.4 proxy is used. For compatibility issues, SOCKS v.5 proxies can be configured to answer on SOCKS v.4 requests and can be configured to use this type of proxy. SOCKS v.4 proxies typically listen on port 1080. SOCKS v.4a specification is implemented by the toolkit. It is less common than SOCKS v.5, but is in certain cases still the only option of connectivity to the Internet.</summary>
		cptSocks4 = 1,
		/// <summary>SOCKS v.5 proxy is used. SOCKS v.5 proxies typically listen on port 1080.</summary>
		cptSocks5 = 2,
		/// <summary>Web (HTTP or HTTPS) proxy is used as a web tunnel.</summary>
		cptWebTunnel = 3,
		/// <summary>HTTP proxy is used in OpenPGP HTTP mode as described in OpenPGP HTTP Keyserver Protocol (HKP) Version 1.0. HTTP GET and POST requests will contain custom ?op= parameter and HTTP keepalive feature will be utilized wen necessary. This type of proxy should be used to query public OpenPGP keyservers which support HKP protocol via HTTP.</summary>
		cptHTTP = 4
	}

	/// <summary>The public key crypto class input encoding.</summary>
	public enum PublicKeyCryptoInputEncodings {
		/// <summary>
		/// The input and output encoding enums for public-key and symmetric crypto all use the same
		/// 0 to 4 values. A value can therefore be cast from one to another without changing its
		/// meaning, as long as all four keep the same numbering. cetDefault is 0 and is the unset
		/// value.
		/// </summary>
		cetDefault = 0,
		cetBinary = 1,
		cetBase64 = 2,
		cetCompact = 3,
		cetJSON = 4
	}

	/// <summary>The public key crypto class output encoding.</summary>
	public enum PublicKeyCryptoOutputEncodings {
		/// <summary>
		/// This has the same numbering as PublicKeyCryptoInputEncodings, with cetDefault as 0.
		/// </summary>
		cetDefault = 0,
		cetBinary = 1,
		cetBase64 = 2,
		cetCompact = 3,
		cetJSON = 4
	}

	/// <summary>The public key crypto class signature validation result.</summary>
	public enum PublicKeyCryptoSignatureValidationResults {
		/// <summary>The signature is confirmed to be correct.</summary>
		svtValid = 0,
		/// <summary>The class is unable to determine whether the signature is valid or not.</summary>
		svtUnknown = 1,
		/// <summary>The signature is corrupted.</summary>
		svtCorrupted = 2,
		/// <summary>The appropriate signer certificate is not found.</summary>
		svtSignerNotFound = 3,
		/// <summary>An error happened on one of the validation steps.</summary>
		svtFailure = 4,
		/// <summary>Signature reference is corrupted.</summary>
		svtReferenceCorrupted = 5
	}

	/// <summary>
	/// qisBoth is 3, which equals qisCertificate | qisTSL (1 | 2). It also works as the union of
	/// the two sources if the values are combined bitwise.
	/// </summary>
	public enum QualifiedInfoSources {
		/// <summary>The source is not defined.</summary>
		qisUnknown = 0,
		/// <summary>Qualified certificate statements are used as the source of qualified info.</summary>
		qisCertificate = 1,
		/// <summary>TSL statuses are used as the source of qualified info.</summary>
		qisTSL = 2,
		/// <summary>Both certificate and TSL data are used to build the qualified info.</summary>
		qisBoth = 3
	}

	/// <summary>
	/// sqsUnknown is 0 and sqsNone is 1, so default(QualifiedServiceStatuses) is sqsUnknown, not
	/// sqsNone. The values from 1 to 19 are contiguous and fixed. Inserting a member would shift
	/// every later number and change the meaning of any status stored as an integer.
	/// </summary>
	public enum QualifiedServiceStatuses {
		/// <summary>Status and status start date are inconsistent.</summary>
		sqsUnknown = 0,
		/// <summary>
		/// sqsNone is a real member with the value 1. It is not the zero or default value.
		/// </summary>
		sqsNone = 1,
		sqsGranted = 2,
		sqsWithdrawn = 3,
		sqsSetByNationalLaw = 4,
		sqsDeprecatedByNationalLaw = 5,
		sqsRecognizedAtNationalLevel = 6,
		sqsDeprecatedAtNationalLevel = 7,
		sqsUnderSupervision = 8,
		sqsSupervisionInCessation = 9,
		sqsSupervisionCeased = 10,
		sqsSupervisionRevoked = 11,
		sqsAccredited = 12,
		sqsAccreditationCeased = 13,
		sqsAccreditationRevoked = 14,
		sqsInAccordance = 15,
		sqsExpired = 16,
		sqsSuspended = 17,
		sqsRevoked = 18,
		sqsNotInAccordance = 19
	}

	/// <summary>
	/// qstNonQualified is 0, so an unset field reads as non-qualified.
	/// </summary>
	public enum QualifiedStatementsTypes {
		/// <summary>The certificate is not a qualified one.</summary>
		qstNonQualified = 0,
		/// <summary>The certificate is qualified, it has a sole purpose of delivering a qualified electronic signature using qualified signature creation device.</summary>
		qstQualifiedHardware = 1,
		/// <summary>The certificate is qualified, it can be used for delivering a qualified electronic signature generated using software.</summary>
		qstQualifiedSoftware = 2
	}

	/// <summary>The Keep-Alive policy to use.</summary>
	public enum RESTClientKeepAlivePolicies {
		/// <summary>The component follows HTTP 1.1 standard: all connections are kept alive unless Keep-Alive: no or Connection: close header is specified. This is the default option.</summary>
		ckapStandardDefined = 0,
		/// <summary>The Keep Alive policy preferred by the component. Will differ from ckapStandardDefined if the server chooses to close a connection which the client intended to keep alive; if this setting is on, the component will reconnect and resend the request.</summary>
		ckapPreferKeepAlive = 1,
		/// <summary>The server is assumed to correctly manage Keep-Alive connections. The component will not reconnect and resend a request if the server drops a connection which the client intended to keep alive. Will produce errors if this assumption is false.</summary>
		ckapRelyOnServer = 2,
		/// <summary>No keep-alive connections will be used. Every request-response pair will be transmitted over a separate connection.</summary>
		ckapKeepAlivesDisabled = 3
	}

	/// <summary>The TLS renegotiation attack prevention mode.</summary>
	public enum RenegotiationAttackPreventionModes {
		/// <summary>Insecure legacy renegotiations are disabled, secure renegotiations are allowed.</summary>
		crapmCompatible = 0,
		/// <summary>All renegotiations are disabled.</summary>
		crapmStrict = 1,
		/// <summary>The class automatically distinguishes secure renegotiations from insecure ones and rejects the latter.</summary>
		crapmAuto = 2
	}

	/// <summary>The revocation check kind to use.</summary>
	public enum RevocationCheckKinds {
		/// <summary>Do not perform any revocation checks.</summary>
		crcNone = 0,
		/// <summary>Adopt the revocation check algorithm automatically selecting a suitable source (CRL, OCSP) for revocation info.</summary>
		crcAuto = 1,
		/// <summary>This value enforces standards-based revocation check. All CRLs must be available in order to determine the chain revocation status.</summary>
		crcAllCRL = 2,
		/// <summary>All certificates in the chain must be successfully checked against the OCSP responses</summary>
		crcAllOCSP = 3,
		/// <summary>All certificates in the chain must be successfully checked against both the revocation lists (CRLs) and the OCSP responses.</summary>
		crcAllCRLAndOCSP = 4,
		/// <summary>The certificate is checked against any of the available CRLs available. The first CRL which successfully returns any revocation-related info makes the class conclude whether the certificate is revoked or not.</summary>
		crcAnyCRL = 5,
		/// <summary>Either of the provided OCSP responses must be positive.</summary>
		crcAnyOCSP = 6,
		/// <summary>Either of the provided OCSP responses or the CRL must be positive.</summary>
		crcAnyCRLOrOCSP = 7,
		/// <summary>Either of the provided OCSP responses or the CRL must be positive.</summary>
		crcAnyOCSPOrCRL = 8
	}

	/// <summary>
	/// rndBoth is 3, which equals rndBuiltIn | rndSystem (1 | 2). rndUnknown is 0 and is the
	/// default value.
	/// </summary>
	public enum RndSources {
		/// <summary>The source is not defined.</summary>
		rndUnknown = 0,
		/// <summary>Rnd values are generated by the built-in generator.</summary>
		rndBuiltIn = 1,
		/// <summary>Rnd values are generated by the system-provided random number generator.</summary>
		rndSystem = 2,
		/// <summary>Rnd values are generated by combining both available sources.</summary>
		rndBoth = 3
	}

	/// <summary>
	/// There is no "none" member here. Authn is 0, so an unset statement type reads as csastAuthn.
	/// </summary>
	public enum SAMLAssertionStatementTypes {
		csastAuthn = 0,
		csastAttribute = 1,
		csastAuthzDecision = 2
	}

	/// <summary>
	/// csatAssertionIDRef is 0 and is the default value. csatEncryptedAssertion is the only member
	/// that names an encrypted form.
	/// </summary>
	public enum SAMLAssertionTypes {
		csatAssertionIDRef = 0,
		csatAssertionURIRef = 1,
		csatAssertion = 2,
		csatEncryptedAssertion = 3
	}

	/// <summary>
	/// cacctNone is 0, so no comparison is the default.
	/// </summary>
	public enum SAMLAuthnContextComparisons {
		cacctNone = 0,
		cacctExact = 1,
		cacctMinimum = 2,
		cacctMaximum = 3,
		cacctBetter = 4
	}

	/// <summary>
	/// cacrtUnknown is 0 and is the default value.
	/// </summary>
	public enum SAMLAuthnRefTypes {
		cacrtUnknown = 0,
		cacrtClass = 1,
		cacrtDecl = 2
	}

	/// <summary>
	/// csbtNone is 0, so the binding is unset by default.
	/// </summary>
	public enum SAMLBindingTypes {
		/// <summary>Binding is not set.</summary>
		csbtNone = 0,
		/// <summary>SAML SOAP binding to be used.</summary>
		csbtSOAP = 1,
		/// <summary>SAML PAOS binding to be used.</summary>
		csbtPAOS = 2,
		/// <summary>SAML HTTP redirect binding to be used.</summary>
		csbtRedirect = 3,
		/// <summary>SAML HTTP POST binding to be used.</summary>
		csbtPOST = 4,
		/// <summary>SAML HTTP Artifact binding to be used.</summary>
		csbtArtifact = 5
	}

	/// <summary>
	/// There is no "none" member here. An unset condition type reads as csctAudienceRestriction,
	/// which is 0.
	/// </summary>
	public enum SAMLConditionTypes {
		csctAudienceRestriction = 0,
		csctOneTimeUse = 1,
		csctProxyRestriction = 2,
		csctNotBefore = 3,
		csctNotOnOrAfter = 4
	}

	/// <summary>
	/// cstyNone is 0 and means no message. The request kinds run from 1 to 10, then cstyResponse is
	/// 11 and cstyAssertion is 12.
	/// </summary>
	public enum SAMLContentTypes {
		/// <summary>No message of any type.</summary>
		cstyNone = 0,
		cstyAssertionIDRequest = 1,
		cstySubjectQuery = 2,
		cstyAuthnQuery = 3,
		cstyAttributeQuery = 4,
		cstyAuthzDecisionQuery = 5,
		cstyAuthnRequest = 6,
		cstyManageNameIDRequest = 7,
		cstyLogoutRequest = 8,
		cstyNameIDMappingRequest = 9,
		cstyArtifactResolve = 10,
		cstyResponse = 11,
		cstyAssertion = 12
	}

	/// <summary>
	/// Permit is 0, so an uninitialised SAMLDecisions field or default(SAMLDecisions) reads as
	/// csadnPermit rather than as an indeterminate result. Code that builds a decision should
	/// assign it explicitly and not rely on the default value.
	/// </summary>
	public enum SAMLDecisions {
		/// <summary>Client can grant access to the resource for the specified actions..</summary>
		csadnPermit = 0,
		/// <summary>Client must deny access to the resource for the specified actions.</summary>
		csadnDeny = 1,
		/// <summary>Request was not granted a proper AuthorizationDecisionStatement, no conclusion can be made.</summary>
		csadnIndeterminate = 2
	}

	/// <summary>
	/// cspmClient is 0 and is the default mode.
	/// </summary>
	public enum SAMLPOSTBindingModes {
		/// <summary>Requests and responses are delivered as HTML form payload.</summary>
		cspmClient = 0,
		/// <summary>Requests and responses are embedded into SOAP messages (SAML ECP).</summary>
		cspmServer = 1
	}

	/// <summary>
	/// csrtResponse is 0 and is the default response kind.
	/// </summary>
	public enum SAMLResponseTypes {
		/// <summary>Response to be sent to the relying party.</summary>
		csrtResponse = 0,
		/// <summary>ArtifactResponse to be sent to the relying party.</summary>
		csrtArtifactResponse = 1,
		/// <summary>NameIdMappingResponse to be sent to the relying party.</summary>
		csrtNameIDMappingResponse = 2,
		/// <summary>LogoutResponse to be sent to the relying party.</summary>
		csrtLogoutResponse = 3
	}

	/// <summary>
	/// sspAuto is 0, so the default policy accepts a message that has no signature. sspIgnore is 3,
	/// not 0.
	/// </summary>
	public enum SAMLSignaturePolicies {
		/// <summary>In this mode of operation XML signature will be attempted for parsing and verifying if present, but signature absence is not considered a validation error.</summary>
		sspAuto = 0,
		/// <summary>In this mode of operation XML signature will be checked and validated, with validation failure being reported as an error.</summary>
		sspValidate = 1,
		/// <summary>In this mode of operation XML signature will be checked, required and validated, with presence or validation failure being reported as an error.</summary>
		sspRequire = 2,
		/// <summary>Signature validation and reporting is disabled in this mode.</summary>
		sspIgnore = 3
	}

	/// <summary>The conflict resolution mode</summary>
	public enum SFTPClientConflictResolutionModes {
		/// <summary>The original file will always be overwritten by the downloaded file, i.e. the file will always be downloaded</summary>
		cftmOverwrite = 0,
		/// <summary>The component will skip the downloaded file and report it to the application</summary>
		cftmSkip = 1,
		/// <summary>The downloaded file will be appended to the end of the original file.</summary>
		cftmAppendToEnd = 2,
		/// <summary>Download will be resumed from the point where it was interrupted.</summary>
		cftmResume = 3,
		/// <summary>The original file will be overwritten if it differs in size from the downloaded file.</summary>
		cftmOverwriteIfDiffSize = 4,
		/// <summary>The downloaded file will be saved with a new name.</summary>
		cftmSaveWithNewName = 5,
		/// <summary>The file already present in the local filesystem with the same name as the downloaded file will be renamed.</summary>
		cftmRenameExistingTarget = 6
	}

	/// <summary>The Keep-Alive policy to use.</summary>
	public enum SOAPClientKeepAlivePolicies {
		/// <summary>The component follows HTTP 1.1 standard: all connections are kept alive unless Keep-Alive: no or Connection: close header is specified. This is the default option.</summary>
		ckapStandardDefined = 0,
		/// <summary>The Keep Alive policy preferred by the component. Will differ from ckapStandardDefined if the server chooses to close a connection which the client intended to keep alive; if this setting is on, the component will reconnect and resend the request.</summary>
		ckapPreferKeepAlive = 1,
		/// <summary>The server is assumed to correctly manage Keep-Alive connections. The component will not reconnect and resend a request if the server drops a connection which the client intended to keep alive. Will produce errors if this assumption is false.</summary>
		ckapRelyOnServer = 2,
		/// <summary>No keep-alive connections will be used. Every request-response pair will be transmitted over a separate connection.</summary>
		ckapKeepAlivesDisabled = 3
	}

	/// <summary>The SOAP response type.</summary>
	public enum SOAPClientSOAPResponseTypes {
		/// <summary>
		/// srtUnknown is 0 and is the default. The remaining values 1 to 3 are fixed.
		/// </summary>
		srtUnknown = 0,
		srtBinary = 1,
		srtXMLDocument = 2,
		srtSOAPMessage = 3
	}

	/// <summary>Defines which SOAP version is used.</summary>
	public enum SOAPClientSOAPVersions {
		/// <summary>The actual SOAP version depends on the message contents.</summary>
		spvAuto = 0,
		/// <summary>The version used is SOAP 1.1</summary>
		spv11 = 1,
		/// <summary>The version used is SOAP 1.2</summary>
		spv12 = 2
	}

	/// <summary>
	/// The values 0 to 7 match XMLCanonicalizationMethods and XMLSignerCanonicalizationMethods
	/// member for member, so an integer cast between these enums preserves the method.
	/// </summary>
	public enum SOAPQuickSignerCanonicalizationMethods {
		/// <summary>No canonicalization will be applied</summary>
		cxcmNone = 0,
		/// <summary>
		/// This has the value 1, the same as XMLCanonicalizationMethods.cxcmCanon.
		/// </summary>
		cxcmCanon = 1,
		cxcmCanonComment = 2,
		cxcmExclCanon = 3,
		cxcmExclCanonComment = 4,
		cxcmMinCanon = 5,
		/// <summary>
		/// The two 1.1 methods are 6 and 7, placed after cxcmMinCanon (5). They are not next to
		/// their 1.0 counterparts.
		/// </summary>
		cxcmCanon_v1_1 = 6,
		cxcmCanonComment_v1_1 = 7
	}

	/// <summary>Defines where the signing certificate should be placed.</summary>
	public enum SOAPQuickSignerEmbedCertificateMethods {
		/// <summary>Certificate embedded into the Signature element.</summary>
		cwecInSignature = 0,
		/// <summary>Certificate embedded into a separate BinarySecurityToken element.</summary>
		cwecInBinarySecurityToken = 1,
		/// <summary>Certificate embedded into signed BinarySecurityToken element</summary>
		cwecInSignedBinarySecurityToken = 2,
		/// <summary>Certificate embedded into Signature and BinarySecurityToken elements</summary>
		cwecInBinarySecurityTokenAndSignature = 3,
		/// <summary>Certificate not embedded, just a reference to it with the SecurityTokenReference element.</summary>
		cwecNone = 4
	}

	/// <summary>
	/// This has the same 0 to 2 values as SOAPSignatureTypes, so a cast between the two is
	/// value-preserving. sstUnknown is the default value.
	/// </summary>
	public enum SOAPQuickSignerSignatureTypes {
		sstUnknown = 0,
		sstWSSSignature = 1,
		sstSOAPSignature = 2
	}

	/// <summary>
	/// This has the same numbering as SOAPQuickSignerSignatureTypes. Keep the two in step.
	/// </summary>
	public enum SOAPSignatureTypes {
		sstUnknown = 0,
		sstWSSSignature = 1,
		sstSOAPSignature = 2
	}

	/// <summary>Defines where the signing certificate should be placed.</summary>
	public enum SOAPSignerEmbedCertificateMethods {
		/// <summary>Certificate embedded into the Signature element.</summary>
		cwecInSignature = 0,
		/// <summary>Certificate embedded into a separate BinarySecurityToken element.</summary>
		cwecInBinarySecurityToken = 1,
		/// <summary>Certificate embedded into signed BinarySecurityToken element.</summary>
		cwecInSignedBinarySecurityToken = 2,
		/// <summary>Certificate embedded into Signature and BinarySecurityToken elements.</summary>
		cwecInBinarySecurityTokenAndSignature = 3,
		/// <summary>Certificate not embedded, just a reference to it with the SecurityTokenReference element.</summary>
		cwecNone = 4
	}

	/// <summary>Defines the certificate revocation check mode.</summary>
	public enum SOAPSignerRevocationChecks {
		/// <summary>Revocation check is disabled. The signing certificate will be accepted without validity checking.</summary>
		crcNone = 0,
		/// <summary>Revocation status of the signer certificate will be checked against the CRL and/or OCSP lists, depending on the certificate setup.</summary>
		crcAuto = 1,
		/// <summary>Revocation status of the signer certificate will be checked against all the CRLs available for the chain, including the one which is embedded into the response (if any).</summary>
		crcAllCRL = 2,
		/// <summary>Revocation status of the signer certificate will be checked against all the OCSP responses available for the chain, including the one which is embedded into the response (if any).</summary>
		crcAllOCSP = 3,
		/// <summary>Revocation status of the signer certificate will be checked against all the OCSP responses and CRLs available for the chain, including the ones which may be embedded into the response (if any).</summary>
		crcAllCRLAndOCSP = 4,
		/// <summary>Revocation status of the signer certificate will be checked against the first valid CRL found for the chain, including the one which is embedded into the response (if any).</summary>
		crcAnyCRL = 5,
		/// <summary>Revocation status of the signer certificate will be checked against any available OCSP response for the chain, including the one which are embedded into the response (if any).</summary>
		crcAnyOCSP = 6,
		/// <summary>Revocation status of the signer certificate will be checked against any of the available CRLs or OCSP responses for the chain, including the ones which are embedded into the response (if any).</summary>
		crcAnyCRLOrOCSP = 7,
		/// <summary>Revocation status of the signer certificate will be checked against any of the available OCSP responses or CRLs for the chain, including the ones which are embedded into the response (if any).</summary>
		crcAnyOCSPOrCRL = 8
	}

	/// <summary>Defines the certificate revocation check mode.</summary>
	public enum SOAPVerifierRevocationChecks {
		/// <summary>Revocation check is disabled. The signing certificate will be accepted without validity checking.</summary>
		crcNone = 0,
		/// <summary>Revocation status of the signer certificate will be checked against the CRL and/or OCSP lists, depending on the certificate setup.</summary>
		crcAuto = 1,
		/// <summary>Revocation status of the signer certificate will be checked against all the CRLs available for the chain, including the one which is embedded into the response (if any).</summary>
		crcAllCRL = 2,
		/// <summary>Revocation status of the signer certificate will be checked against all the OCSP responses available for the chain, including the one which is embedded into the response (if any).</summary>
		crcAllOCSP = 3,
		/// <summary>Revocation status of the signer certificate will be checked against all the OCSP responses and CRLs available for the chain, including the ones which may be embedded into the response (if any).</summary>
		crcAllCRLAndOCSP = 4,
		/// <summary>Revocation status of the signer certificate will be checked against the first valid CRL found for the chain, including the one which is embedded into the response (if any).</summary>
		crcAnyCRL = 5,
		/// <summary>Revocation status of the signer certificate will be checked against any available OCSP response for the chain, including the one which are embedded into the response (if any).</summary>
		crcAnyOCSP = 6,
		/// <summary>Revocation status of the signer certificate will be checked against any of the available CRLs or OCSP responses for the chain, including the ones which are embedded into the response (if any).</summary>
		crcAnyCRLOrOCSP = 7,
		/// <summary>Revocation status of the signer certificate will be checked against any of the available OCSP responses or CRLs for the chain, including the ones which are embedded into the response (if any).</summary>
		crcAnyOCSPOrCRL = 8
	}

	/// <summary>The predefined TLS configuration to use.</summary>
	public enum SecureTransportPredefinedConfigurations {
		/// <summary>Default. The component defaults are used instead of the predefined configurations.</summary>
		stpcDefault = 0,
		/// <summary>
		/// This has the value 1, between stpcDefault (0) and stpcComprehensiveInsecure (2).
		/// Renumbering it would remap any configuration stored as an integer.
		/// </summary>
		stpcCompatible = 1,
		/// <summary>The best cipher suite is selected automatically, protocol versions below 1.2 are still allowed. All self-signed or untrusted server certificates are accepted.</summary>
		stpcComprehensiveInsecure = 2,
		/// <summary>A curated selection of the most secure cipher suites is used.</summary>
		stpcHighlySecure = 3
	}

	/// <summary>The verification outcome.</summary>
	public enum SignatureValidities {
		/// <summary>The signature is confirmed to be correct.</summary>
		svtValid = 0,
		/// <summary>The component is unable to determine whether the signature is valid or not.</summary>
		svtUnknown = 1,
		/// <summary>The signature is corrupted.</summary>
		svtCorrupted = 2,
		/// <summary>The appropriate signer certificate is not found.</summary>
		svtSignerNotFound = 3,
		/// <summary>An error happened on one of the validation steps.</summary>
		svtFailure = 4,
		/// <summary>The signature reference is corrupt.</summary>
		svtReferenceCorrupted = 5
	}

	/// <summary>The symmetric crypto class input encoding.</summary>
	public enum SymmetricCryptoInputEncodings {
		/// <summary>
		/// This has the same 0 to 4 numbering as the other encoding enums, with cetDefault as 0.
		/// </summary>
		cetDefault = 0,
		cetBinary = 1,
		cetBase64 = 2,
		cetCompact = 3,
		cetJSON = 4
	}

	/// <summary>
	/// scmDefault is 0 and is the unset mode. The concrete modes take the values 1 to 8.
	/// </summary>
	public enum SymmetricCryptoModes {
		/// <summary>The cipher will operate in the default mode.</summary>
		scmDefault = 0,
		/// <summary>Electronic CodeBook mode.</summary>
		scmECB = 1,
		/// <summary>Cipher Block Chaining mode.</summary>
		scmCBC = 2,
		/// <summary>Counter mode.</summary>
		scmCTR = 3,
		/// <summary>8-bit Cipher Feedback mode.</summary>
		scmCFB8 = 4,
		/// <summary>Galois/Counter mode.</summary>
		scmGCM = 5,
		/// <summary>Counter with CBC-MAC mode.</summary>
		scmCCM = 6,
		/// <summary>Poly1305ChaCha20 mode.</summary>
		scmPoly1305 = 7,
		/// <summary>Offset CodeBook block mode.</summary>
		scmOCB = 8
	}

	/// <summary>The symmetric crypto class output encoding.</summary>
	public enum SymmetricCryptoOutputEncodings {
		/// <summary>
		/// This has the same numbering as SymmetricCryptoInputEncodings.
		/// </summary>
		cetDefault = 0,
		cetBinary = 1,
		cetBase64 = 2,
		cetCompact = 3,
		cetJSON = 4
	}

	/// <summary>Specifies the block padding scheme to be used.</summary>
	public enum SymmetricCryptoPaddings {
		/// <summary>Bytes are not padded.</summary>
		scpNone = 0,
		/// <summary>Block size length guaranteed padding.</summary>
		scpPKCS5 = 1,
		/// <summary>Zero padding.</summary>
		scpANSIX923 = 2
	}

	/// <summary>Lock depth</summary>
	public enum WebDAVClientLockDepths {
		/// <summary>
		/// These integers are positions, not depth counts. cwddOne happens to equal 1, but
		/// cwddInfinity is 2. Do not pass the enum value where a numeric depth is expected.
		/// </summary>
		cwddZero = 0,
		cwddOne = 1,
		/// <summary>
		/// The value is 2. It is a fixed code, not a large or unbounded number.
		/// </summary>
		cwddInfinity = 2
	}

	/// <summary>Lock scope</summary>
	public enum WebDAVClientLockScopes {
		/// <summary>
		/// Exclusive is 0, so a lock scope left unset is exclusive rather than shared.
		/// </summary>
		cwlsExclusive = 0,
		cwlsShared = 1
	}

	/// <summary>The type of data being signed.</summary>
	public enum XAdESSignerDataTypes {
		/// <summary>
		/// cxdtXML is 0, so data is treated as XML unless another type is set. The same 0 to 2
		/// values appear in XAdESVerifierDataTypes, XMLSignerDataTypes and XMLVerifierDataTypes.
		/// </summary>
		cxdtXML = 0,
		cxdtBinary = 1,
		cxdtBase64 = 2
	}


	/// <summary>The certificate revocation check mode.</summary>
	public enum XAdESSignerRevocationChecks {
		/// <summary>Revocation check is disabled. The signing certificate will be accepted without validity checking.</summary>
		crcNone = 0,
		/// <summary>Revocation status of the signer certificate will be checked against the CRL and/or OCSP lists, depending on the certificate setup.</summary>
		crcAuto = 1,
		/// <summary>Revocation status of the signer certificate will be checked against all the CRLs available for the chain, including the one which is embedded into the response (if any).</summary>
		crcAllCRL = 2,
		/// <summary>Revocation status of the signer certificate will be checked against all the OCSP responses available for the chain, including the one which is embedded into the response (if any).</summary>
		crcAllOCSP = 3,
		/// <summary>Revocation status of the signer certificate will be checked against all the OCSP responses and CRLs available for the chain, including the ones which may be embedded into the response (if any).</summary>
		crcAllCRLAndOCSP = 4,
		/// <summary>Revocation status of the signer certificate will be checked against the first valid CRL found for the chain, including the one which is embedded into the response (if any).</summary>
		crcAnyCRL = 5,
		/// <summary>Revocation status of the signer certificate will be checked against any available OCSP response for the chain, including the one which are embedded into the response (if any).</summary>
		crcAnyOCSP = 6,
		/// <summary>Revocation status of the signer certificate will be checked against any of the available CRLs or OCSP responses for the chain, including the ones which are embedded into the response (if any).</summary>
		crcAnyCRLOrOCSP = 7,
		/// <summary>Revocation status of the signer certificate will be checked against any of the available OCSP responses or CRLs for the chain, including the ones which are embedded into the response (if any).</summary>
		crcAnyOCSPOrCRL = 8
	}

	/// <summary>The type of data being verified.</summary>
	public enum XAdESVerifierDataTypes {
		/// <summary>
		/// This has the same numbering as XAdESSignerDataTypes, so a cast between them is
		/// value-preserving.
		/// </summary>
		cxdtXML = 0,
		cxdtBinary = 1,
		cxdtBase64 = 2
	}

	/// <summary>Describes the certificate revocation check mode.</summary>
	public enum XAdESVerifierRevocationChecks {
		/// <summary>Revocation check is disabled. The signing certificate will be accepted without validity checking.</summary>
		crcNone = 0,
		/// <summary>Revocation status of the signer certificate will be checked against the CRL and/or OCSP lists, depending on the certificate setup.</summary>
		crcAuto = 1,
		/// <summary>Revocation status of the signer certificate will be checked against all the CRLs available for the chain, including the one which is embedded into the response (if any).</summary>
		crcAllCRL = 2,
		/// <summary>Revocation status of the signer certificate will be checked against all the OCSP responses available for the chain, including the one which is embedded into the response (if any).</summary>
		crcAllOCSP = 3,
		/// <summary>Revocation status of the signer certificate will be checked against all the OCSP responses and CRLs available for the chain, including the ones which may be embedded into the response (if any).</summary>
		crcAllCRLAndOCSP = 4,
		/// <summary>Revocation status of the signer certificate will be checked against the first valid CRL found for the chain, including the one which is embedded into the response (if any).</summary>
		crcAnyCRL = 5,
		/// <summary>Revocation status of the signer certificate will be checked against any available OCSP response for the chain, including the one which are embedded into the response (if any).</summary>
		crcAnyOCSP = 6,
		/// <summary>Revocation status of the signer certificate will be checked against any of the available CRLs or OCSP responses for the chain, including the ones which are embedded into the response (if any).</summary>
		crcAnyCRLOrOCSP = 7,
		/// <summary>Revocation status of the signer certificate will be checked against any of the available OCSP responses or CRLs for the chain, including the ones which are embedded into the response (if any).</summary>
		crcAnyOCSPOrCRL = 8
	}

	/// <summary>Indicates the XAdES version used to create the signature or countersignature.</summary>
	public enum XAdESVersions {
		/// <summary>The version is unknown. This option should be used if you wish not to specify a version.</summary>
		xavUnknown = 0,
		/// <summary>XAdES v.1.1.1: reflects the requirements of the ETSI TS 101 903 V1.1.1 (2002-02) specification.</summary>
		xav111 = 1,
		/// <summary>XAdES v.1.2.2: reflects the requirements of the ETSI TS 101 903 V1.2.2 (2002-12) specification.</summary>
		xav122 = 2,
		/// <summary>XAdES v.1.3.2: reflects the requirements of the ETSI TS 101 903 V1.3.2 (2006-03) specification.</summary>
		xav132 = 3,
		/// <summary>XAdES v.1.4.1: reflects the requirements of the ETSI TS 101 903 V1.4.1 (2016-05) specification.</summary>
		xav141 = 4
	}

	/// <summary>XML canonicalization method.</summary>
	public enum XMLCanonicalizationMethods {
		/// <summary>The canonicalization is omitted.</summary>
		cxcmNone = 0,
		/// <summary>Essential canonicalization (1.0). Comments are removed in the output.</summary>
		cxcmCanon = 1,
		/// <summary>Essential canonicalization (1.0). Comments are preserved in the output.</summary>
		cxcmCanonComment = 2,
		/// <summary>Essential Exclusive canonicalization (1.0). Comments are removed in the output.</summary>
		cxcmExclCanon = 3,
		/// <summary>Essential Exclusive canonicalization (1.0). Comments are preserved in the output.</summary>
		cxcmExclCanonComment = 4,
		/// <summary>Minimum canonicalization (1.0). This method features the best performance and has all the features which are necessary to produce a resilient and properly formatted signature.</summary>
		cxcmMinCanon = 5,
		/// <summary>Essential canonicalization (1.1). Comments are removed in the output. Consider using this method in case you need better compatibility.</summary>
		cxcmCanon_v1_1 = 6,
		/// <summary>Essential canonicalization (1.1). Comments are preserved in the output. Consider using this method in case you need better compatibility.</summary>
		cxcmCanonComment_v1_1 = 7
	}

	/// <summary>Determines the type of the encrypted data.</summary>
	public enum XMLDecryptorEncryptedDataTypes {
		/// <summary>The whole element with all its content is encrypted. This is the default option.</summary>
		cxedtElement = 0,
		/// <summary>The element content is encrypted, and is replaced with a special EncryptedData element.</summary>
		cxedtContent = 1,
		/// <summary>The encrypted content is an external stream.</summary>
		cxedtExternal = 2
	}

	/// <summary>Determines the way the symmetric key is encrypted.</summary>
	public enum XMLDecryptorKeyEncryptionTypes {
		/// <summary>
		/// cxetKeyTransport is 0 and is the default. This matches XMLEncryptorKeyEncryptionTypes
		/// value for value.
		/// </summary>
		cxetKeyTransport = 0,
		cxetKeyWrap = 1
	}

	/// <summary>The algorithm used to decrypt the content encryption key, if the KeyTransport key encryption option is set.</summary>
	public enum XMLDecryptorKeyTransportMethods {
		/// <summary>
		/// cxktRSA15 is 0, so it is what an unset transport method holds. The values match
		/// XMLEncryptorKeyTransportMethods.
		/// </summary>
		cxktRSA15 = 0,
		cxktRSAOAEP = 1
	}

	/// <summary>Determines the type of encryption.</summary>
	public enum XMLEncryptorEncryptedDataTypes {
		/// <summary>The whole element with all its content is encrypted. This is the default option.</summary>
		cxedtElement = 0,
		/// <summary>The element content is encrypted, and is replaced with a special EncryptedData element.</summary>
		cxedtContent = 1,
		/// <summary>The encrypted content is put into a discrete stream.</summary>
		cxedtExternal = 2
	}

	/// <summary>Determines the algorithm used to encrypt the symmetric key.</summary>
	public enum XMLEncryptorKeyEncryptionTypes {
		/// <summary>
		/// This has the same 0 and 1 values as XMLDecryptorKeyEncryptionTypes. Keep the two enums
		/// in step.
		/// </summary>
		cxetKeyTransport = 0,
		cxetKeyWrap = 1
	}

	/// <summary>The algorithm used to encrypt the symmetric key, if the KeyTransport key encryption option is set. This property is ignored if the KeyWrap key encryption option is chosen.</summary>
	public enum XMLEncryptorKeyTransportMethods {
		/// <summary>
		/// cxktRSA15 is 0 and is the default. The numbering is shared with
		/// XMLDecryptorKeyTransportMethods.
		/// </summary>
		cxktRSA15 = 0,
		cxktRSAOAEP = 1
	}

	/// <summary>Property defining the reference resolution strategy.</summary>
	public enum XMLReferenceTargetTypes {
		/// <summary>URI resolution is attempted by automatically adapting to the context, or by a fallback strategy. This is the default option, and works well for most cases. Use it whenever you can.</summary>
		rttAuto = 0,
		/// <summary>
		/// The explicit targets take the values 1 to 3. rttAuto is 0, which is the default value.
		/// </summary>
		rttXMLElement = 1,
		rttData = 2,
		rttURI = 3
	}

	/// <summary>
	/// The members are 1, 2 and 4, and no member is 0. An unset field or default(XMLSignatureTypes)
	/// holds 0, which matches no named value. Enum.IsDefined returns false for it, and a switch
	/// over the three members will not catch it. Because the values are distinct bits, an OR such
	/// as cxstDetached | cxstEnveloped gives 5, which is also unnamed. Keep 0 unnamed, or add it on
	/// purpose, before relying on the default.
	/// </summary>
	public enum XMLSignatureTypes {
		/// <summary>The signature is in a separate element, the signed data is external.</summary>
		cxstDetached = 1,
		/// <summary>The signature is in a separate element, the signed data is embedded into that element.</summary>
		cxstEnveloping = 2,
		/// <summary>The signature is in the same element whose contents are being signed.</summary>
		cxstEnveloped = 4
	}

	/// <summary>Defines the transformation applied to the document data before signing. </summary>
	public enum XMLSignerCanonicalizationMethods {
		/// <summary>The canonicalization is omitted.</summary>
		cxcmNone = 0,
		/// <summary>Essential canonicalization (1.0). Comments are removed in the output.</summary>
		cxcmCanon = 1,
		/// <summary>Essential canonicalization (1.0). Comments are preserved in the output.</summary>
		cxcmCanonComment = 2,
		/// <summary>Essential Exclusive canonicalization (1.0). Comments are removed in the output.</summary>
		cxcmExclCanon = 3,
		/// <summary>Essential Exclusive canonicalization (1.0). Comments are preserved in the output.</summary>
		cxcmExclCanonComment = 4,
		/// <summary>Minimum canonicalization (1.0). This method features the best performance and has all the features which are necessary to produce a resilient and properly formatted signature.</summary>
		cxcmMinCanon = 5,
		/// <summary>Essential canonicalization (1.1). Comments are removed in the output. Consider using this method in case you need better compatibility.</summary>
		cxcmCanon_v1_1 = 6,
		/// <summary>Essential canonicalization (1.1). Comments are preserved in the output. Consider using this method in case you need better compatibility.</summary>
		cxcmCanonComment_v1_1 = 7
	}

	/// <summary>Determines the input type for the component.</summary>
	public enum XMLSignerDataTypes {
		/// <summary>
		/// cxdtXML is 0 and is the default input type.
		/// </summary>
		cxdtXML = 0,
		cxdtBinary = 1,
		cxdtBase64 = 2
	}

	/// <summary>
	/// This has the same 1, 2, 4 numbering as XMLSignatureTypes and also no 0 member, so
	/// default(XMLSignerSignatureTypes) is an unnamed value. Since the numbers match exactly, a
	/// plain integer cast between the two enums keeps the meaning. Renumbering only one of them
	/// would silently change what such a cast produces.
	/// </summary>
	public enum XMLSignerSignatureTypes {
		/// <summary>The signature is in a separate element, the signed data is external.</summary>
		cxstDetached = 1,
		/// <summary>The signature is in a separate element, the signed data is embedded into that element.</summary>
		cxstEnveloping = 2,
		/// <summary>The signature is in the same element whose contents are being signed.</summary>
		cxstEnveloped = 4
	}

	/// <summary>Determines the input type for the component.</summary>
	public enum XMLVerifierDataTypes {
		/// <summary>
		/// This has the same 0 to 2 numbering as XMLSignerDataTypes, so verifier and signer values
		/// cast directly into each other.
		/// </summary>
		cxdtXML = 0,
		cxdtBinary = 1,
		cxdtBase64 = 2
	}
}
