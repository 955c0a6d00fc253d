#region Imports
using System;
#endregion

namespace talvilin
{
	/// <summary>
	/// Component class that holds the XAdES-specific settings and wires library signer and verifier
	/// objects to them; its instances are created through the nested Factory.
	/// </summary>
	public class XAdESComponent : gW
	{
		/// <summary>
		/// Namespace prefix for the XML signature elements; Reset sets it to "ds", and
		/// ConfigureSignatureIDs passes it through Ibh.vR before assigning it.
		/// </summary>
		protected string signaturePrefix;
		protected string exclusiveCanonicalizationPrefix;
		/// <summary>
		/// Key bytes for HMAC signing, exposed as base64 through the "HMACKey" setting; Reset
		/// replaces it with Ol.V().
		/// </summary>
		protected byte[] hmacKey;
		/// <summary>
		/// HMAC output length in bits; -1 means unset, and ConfigureSignatureIDs only copies it
		/// when it is &gt;= 0 and the signature is HMAC-based.
		/// </summary>
		protected int hmacOutputLength;
		/// <summary>
		/// Single TSP client instance reused by every timestamping path; GetTSPClient and
		/// GetDefaultTSPClient reconfigure this same object rather than creating a new one.
		/// </summary>
		protected lR tspClient;
		/// <summary>
		/// Optional caller-supplied validator shared across validations; when it is set, the
		/// validation methods clear its trusted, blocked and known lists and reuse it instead of
		/// creating and releasing their own.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator certificateValidator;
		protected bool ignoreTimestampFailure;
		protected bool includeKnownRevocationInfo;
		protected bool addAllDataObjectsTimestamp;
		protected string xadesPrefix;
		protected string xadesV141Prefix;
		protected string signedPropertiesReferenceHashAlgorithm;
		/// <summary>
		/// Index of the reference to the signed properties; -1 is the default and is passed to the
		/// signer unchanged.
		/// </summary>
		protected int signedPropertiesReferenceIndex;
		protected int signedPropertiesReferenceCanonicalizationMethod;
		protected string signedPropertiesReferenceInclusiveNamespaces;
		protected string signingCertificatesHashAlgorithm;
		protected string validationDataRefsHashAlgorithm;
		/// <summary>
		/// Chooses which reference timestamps UpgradeSignature adds: 0 adds both the SigAndRefs
		/// (14) and RefsOnly (13) kinds, 1 only RefsOnly, 2 only SigAndRefs.
		/// </summary>
		protected short refsTimestampType;
		/// <summary>
		/// Detail flags for validation data references; the default 63 has bit 64 clear, so (64
		/// &amp; validationDataRefsDetails) in AddValidationDataRefs is false unless set
		/// explicitly.
		/// </summary>
		protected short validationDataRefsDetails;
		protected short validationDataValuesDetails;
		protected short timestampValidationDataDetails;
		protected int timestampCanonicalizationMethod;
		/// <summary>
		/// Indices into eow choosing extra certificates for the SigningCertificates list; an empty
		/// array means the choice falls back to includeFullChain.
		/// </summary>
		protected int[] signingCertificatesChain;
		/// <summary>
		/// Only consulted when signingCertificatesChain is empty: true hands eoy over as the
		/// signing certificates, false keeps only the signing certificate.
		/// </summary>
		protected bool includeFullChain;
		/// <summary>
		/// Buffer filled during HandleRetrieveQualifyingProperties; it is cleared before each
		/// request so a previous result is never reparsed.
		/// </summary>
		protected string qualifyingPropertiesXml;
		/// <summary>
		/// Set to true by AddTimestamp and the AddValidationData* methods once they have run, so
		/// callers can tell that the signature was modified.
		/// </summary>
		protected bool signatureUpgraded;

		/// <summary>
		/// Restores every setting to its default and rebuilds the TSP client; it runs from the
		/// constructor and from aO, so any field added here must tolerate being reset mid-life.
		/// </summary>
		private void Reset()
		{
			// The previous TSP client is passed through Ol.f via an object ref before a fresh lR
			// is created and its events are hooked to this component's handlers K and b.
			object tmpRef = tspClient;
			Ol.f(ref tmpRef);
			tspClient = (lR)tmpRef;
			tspClient = new lR();
			tspClient.U(new lD(E));
			tspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(K);
			tspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(this.b);
			// The shared validator is passed through Ol.f via an object ref in the same way, so
			// after Reset a caller must supply a new one.
			tmpRef = certificateValidator;
			Ol.f(ref tmpRef);
			certificateValidator = (SBCertValidator.TElX509CertificateValidator)tmpRef;
			signaturePrefix = "ds";
			exclusiveCanonicalizationPrefix = "ec";
			hmacKey = Ol.V();
			hmacOutputLength = -1;
			ignoreTimestampFailure = false;
			includeKnownRevocationInfo = false;
			addAllDataObjectsTimestamp = false;
			xadesPrefix = "xades";
			xadesV141Prefix = "xadesv141";
			signedPropertiesReferenceHashAlgorithm = Ol.h();
			signedPropertiesReferenceIndex = -1;
			signedPropertiesReferenceCanonicalizationMethod = 0;
			signedPropertiesReferenceInclusiveNamespaces = Ol.h();
			signingCertificatesHashAlgorithm = Ol.h();
			validationDataRefsHashAlgorithm = Ol.h();
			refsTimestampType = 0;
			validationDataRefsDetails = 63;
			validationDataValuesDetails = 63;
			timestampValidationDataDetails = 7;
			timestampCanonicalizationMethod = 1;
			// An empty chain together with includeFullChain=true is the "all" state reported by
			// Dk.
			signingCertificatesChain = Ol.W(signingCertificatesChain, 0);
			includeFullChain = true;
			qualifyingPropertiesXml = "";
			signatureUpgraded = false;
		}

		/// <summary>
		/// Remote-sign callback: the library passes the hash to be signed, and the signature bytes
		/// produced by ComputeExternalSignature are returned through signedHash.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
		{
			// A sender that is not a TElXMLSigner yields null here; ComputeExternalSignature then
			// skips all scheme and key parameters and sends the hash with empty ones.
			SBXMLSig.TElXMLSigner signer = sender as SBXMLSig.TElXMLSigner;
			signedHash = ComputeExternalSignature(signer, hash);
		}

		/// <summary>
		/// Validator setup is skipped when yW.Oi(certificateValidator) holds; otherwise the
		/// library's own validator gets the component settings via T and eoe.j and CRL lookup by
		/// name.
		/// </summary>
		protected void HandleBeforeCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator)
		{
			if (yW.Oi(certificateValidator)) return;
			T(validator);
			eoe.j(validator);
			validator.LookupCRLByNameIfDPNotPresent = true;
		}

		/// <summary>
		/// Paired with HandleBeforeCertificateValidate: under the same guard the result is reported
		/// through epf.P and the validator is handed to eoe.P.
		/// </summary>
		protected void HandleAfterCertificateValidate(object sender, SBX509.TElX509Certificate certificate, SBCertValidator.TElX509CertificateValidator validator, SBX509.TSBCertificateValidity validity, int reason)
		{
			if (yW.Oi(certificateValidator)) return;
			epf.P(validator, validity, reason);
			eoe.P(validator);
		}

		/// <summary>
		/// Converts the library's timestamp type through Ibh.M and lets B decide, through the ref
		/// flags, whether this timestamp is validated or skipped.
		/// </summary>
		protected void HandleTimestampValidationStart(object sender, SBTSPClient.TElClientTSPInfo info, int timestampType, ref bool validate, ref bool skip)
		{
			B(info, Ibh.M(timestampType), ref validate, ref skip);
		}

		protected void HandleTimestampValidationResult(object sender, SBTSPClient.TElClientTSPInfo info, int timestampType, bool valid, SBX509.TSBCertificateValidity validity, int reason)
		{
			// Maps the outcome to a code for s: 0 when valid, 2 when invalid and yW.Oi(info)
			// holds, otherwise 4.
			int result;
			if (valid) result = 0; else if (yW.Oi(info)) result = 2; else result = 4;
			s(info, certificateValidator, result, validity, reason);
		}

		/// <summary>
		/// When the library emits a certificate, its DER bytes are offered to StoreChainElement as
		/// type 1; the URI goes in through a one-element array so a handler can replace it, and the
		/// possibly changed value is copied back to uri.
		/// </summary>
		protected void HandleStoreCertificate(object sender, SBX509.TElX509Certificate certificate, ref string uri)
		{
			if (!yW.Oi(certificate)) return;
			byte[] data = certificate.CertificateBinary;
			string[] location = Ol.Ib(uri);
			StoreChainElement(1, data, location);
			uri = Ol.Iv(location);
		}

		/// <summary>
		/// Same flow as HandleStoreCertificate, with the CRL serialized by SaveToBuffer and stored
		/// as element type 2.
		/// </summary>
		protected void HandleStoreCRL(object sender, SBCRL.TElAbstractCRL crl, ref string uri)
		{
			if (!yW.Oi(crl)) return;
			byte[] data = crl.SaveToBuffer();
			string[] location = Ol.Ib(uri);
			StoreChainElement(2, data, location);
			uri = Ol.Iv(location);
		}

		protected void HandleStoreOCSPResponse(object sender, SBOCSPClient.TElOCSPResponse response, ref string uri)
		{
			// data starts null, so the first Save only reports the required length in size; the
			// buffer is resized to that length, the second Save fills it, and it is trimmed again
			// to the written size.
			byte[] data = null;
			if (!yW.Oi(response)) return;
			int size = 0;
			response.Save(ref data, 0, ref size);
			SBUtils.__Global.SetLength(ref data, size);
			response.Save(ref data, 0, ref size);
			SBUtils.__Global.SetLength(ref data, size);
			string[] location = Ol.Ib(uri);
			// OCSP responses are element type 3; the three store handlers differ only in the type
			// code and how the bytes are produced.
			StoreChainElement(3, data, location);
			uri = Ol.Iv(location);
		}

		/// <summary>
		/// Looks for the certificate in emq first; only on a miss is a download requested for the
		/// URI. Element type 1 matches HandleStoreCertificate.
		/// </summary>
		protected void HandleRetrieveCertificate(object sender, string uri, SBXMLAdES.TElXMLCertID certId, ref SBX509.TElX509Certificate certificate, ref bool freeObject)
		{
			certificate = null;
			// freeObject stays false on every path, because any returned certificate is an element
			// of emq rather than a new object.
			freeObject = false;
			for (int i = 0; i < emq.Count; i++)
			{
				if (certId.IsMatch(emq[i]))
				{
					certificate = emq[i];
					return;
				}
			}
			// After the download, equal counts of emi and emq end the search with certificate left
			// null; otherwise A() runs and emq is scanned again with the same IsMatch test.
			DownloadChainElement(1, uri);
			if (emi.get_Count() == emq.Count) return;
			A();
			for (int i = 0; i < emq.Count; i++)
			{
				if (certId.IsMatch(emq[i]))
				{
					certificate = emq[i];
					return;
				}
			}
		}

		/// <summary>
		/// Same lookup as HandleRetrieveCertificate, for the V2 certificate identifier; the two
		/// must stay in step if the lookup rules change.
		/// </summary>
		protected void HandleRetrieveCertificateV2(object sender, string uri, SBXMLAdES.TElXMLCertIDV2 certId, ref SBX509.TElX509Certificate certificate, ref bool freeObject)
		{
			certificate = null;
			freeObject = false;
			for (int i = 0; i < emq.Count; i++)
			{
				if (certId.IsMatch(emq[i]))
				{
					certificate = emq[i];
					return;
				}
			}
			DownloadChainElement(1, uri);
			if (emi.get_Count() == emq.Count) return;
			A();
			for (int i = 0; i < emq.Count; i++)
			{
				if (certId.IsMatch(emq[i]))
				{
					certificate = emq[i];
					return;
				}
			}
		}

		/// <summary>
		/// CRL counterpart of the certificate lookup: scan emr, request a type-2 download, and
		/// rescan after M() only if emk's count differs from emr's.
		/// </summary>
		protected void HandleRetrieveCRL(object sender, string uri, SBXMLAdES.TElXMLCRLRef crlRef, ref SBCRL.TElAbstractCRL crl, ref bool freeObject)
		{
			crl = null;
			freeObject = false;
			for (int i = 0; i < emr.Count; i++)
			{
				if (crlRef.IsMatch(emr[i]))
				{
					crl = emr[i];
					return;
				}
			}
			DownloadChainElement(2, uri);
			if (emk.get_Count() == emr.Count) return;
			M();
			for (int i = 0; i < emr.Count; i++)
			{
				if (crlRef.IsMatch(emr[i]))
				{
					crl = emr[i];
					return;
				}
			}
		}

		/// <summary>
		/// OCSP counterpart: scan ems, request a type-3 download, and rescan after h() only if
		/// emm's count differs from ems's.
		/// </summary>
		protected void HandleRetrieveOCSPResponse(object sender, string uri, SBXMLAdES.TElXMLOCSPRef ocspRef, ref SBOCSPClient.TElOCSPResponse response, ref bool freeObject)
		{
			response = null;
			freeObject = false;
			for (int i = 0; i < ems.Count; i++)
			{
				if (ocspRef.IsMatch(ems[i]))
				{
					response = ems[i];
					return;
				}
			}
			DownloadChainElement(3, uri);
			if (emm.get_Count() == ems.Count) return;
			h();
			for (int i = 0; i < ems.Count; i++)
			{
				if (ocspRef.IsMatch(ems[i]))
				{
					response = ems[i];
					return;
				}
			}
		}

		/// <summary>
		/// Supplies externally referenced qualifying properties. DS is called with the event name
		/// and the URI, and qualifyingPropertiesXml is then expected to hold XML text. That text is
		/// parsed into a new DOM document whose root element goes back to the verifier.
		/// </summary>
		protected void HandleRetrieveQualifyingProperties(object sender, string uri, ref SBXMLCore.TElXMLDOMDocument document, ref SBXMLCore.TElXMLDOMElement element, ref bool freeDocument)
		{
			// Cleared before the request so that, if nothing fills it, the Ol.h check returns
			// early and document and element are left untouched.
			qualifyingPropertiesXml = "";
			DS("RetrieveQualifyingProperties", uri);
			if (Ol.h(qualifyingPropertiesXml)) return;
			document = new SBXMLCore.TElXMLDOMDocument();
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			object tmpRef;
			try
			{
				// The string is encoded as UTF-8 and the stream is rewound to position 0 before
				// loading; without the rewind LoadFromStream would start at the end and read
				// nothing.
				byte[] buffer = SBStrUtils.__Global.StrToUTF8(qualifyingPropertiesXml);
				stream.Write(buffer, 0, buffer != null ? buffer.Length : 0);
				stream.Position = 0L;
				document.LoadFromStream(stream, "utf-8", true);
			}
			catch (Exception)
			{
				tmpRef = document;
				Ol.f(ref tmpRef);
				document = (SBXMLCore.TElXMLDOMDocument)tmpRef;
			}
			tmpRef = stream;
			Ol.f(ref tmpRef);
			stream = (System.IO.MemoryStream)tmpRef;
			// On success the root element is returned and freeDocument is set to true, so the
			// document is passed to the verifier rather than kept here.
			if (yW.Oi(document))
			{
				element = document.DocumentElement;
				freeDocument = true;
			}
		}

		/// <summary>
		/// Raises the store event through elv when it is set; the location array lets the handler
		/// write back a URI. With no elv nothing is stored and the URI is unchanged.
		/// </summary>
		protected virtual void StoreChainElement(int elementType, byte[] data, string[] location)
		{
			if (elv != null) (elv as IIy).FireChainElementStore(elementType, data, location);
		}

		/// <summary>
		/// Raises the download event with empty extra fields and an action holder from Ol.IN(0);
		/// without elv no download occurs, which makes the retrieve handlers end after their first
		/// scan.
		/// </summary>
		protected virtual void DownloadChainElement(int elementType, string uri)
		{
			if (elv != null)
			{
				int[] action = Ol.IN(0);
				elv.FireChainElementDownload(elementType, "", "", uri, action);
			}
		}

		/// <summary>
		/// Produces an external signature for the remote-sign callback. It builds a parameter
		/// string describing the hash input and padding scheme, and wraps the hash when eoz.BN() is
		/// 3 or 4. It then hands everything to H and converts the returned string back to bytes
		/// with gs.C.
		/// </summary>
		protected byte[] ComputeExternalSignature(SBXMLSig.TElXMLSigner signer, byte[] hash)
		{
			try
			{
				string parameters = "";
				string keyId = "";
				if (yW.Oi(signer))
				{
					keyId = epe.ev();
					// ExternalHashCalculation true gives "InputIsHash=0", false gives
					// "InputIsHash=1"; the scheme parameters are appended after this value.
					if (signer.RemoteSigningParams.ExternalHashCalculation) parameters = "InputIsHash=0"; else parameters = "InputIsHash=1";
					if (signer.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
					{
						if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
						{
							parameters += ";Scheme=PSS";
							SBX509.TElX509Certificate certificate = null;
							if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
							{
								SBXMLSec.TElXMLKeyInfoX509Data x509Data = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
								int index;
								// Non-positive indices collapse to 0: for example,
								// CertificateIndex -1 gives index 0, so the first certificate in
								// CertStorage is used if one exists.
								if (signer.RemoteSigningParams.CertificateIndex > 0) index = signer.RemoteSigningParams.CertificateIndex; else index = 0;
								// The certificate is taken only if the storage holds more than
								// index entries; otherwise certificate stays null and IIh.mB
								// receives null.
								if (index >= 0 && yW.Oi(x509Data.CertStorage) && x509Data.CertStorage.Count > index) certificate = x509Data.CertStorage[index];
							}
							parameters += IIh.mB(certificate);
						}
						else parameters += ";Scheme=PKCS1";
					}
				}
				string data;
				int length = hash != null ? hash.Length : 0;
				// For eoz.BN() of 3 or 4 the hex-or-other encoding of the hash is wrapped through
				// IIh.P; the same test on the return path unwraps through IIh.l, so both branches
				// must change together.
				if (eoz.BN() == 3 || eoz.BN() == 4)
					data = IIh.P(eoz, "", keyId, parameters, Ol.V(hash, 0, length));
				else
					data = Ol.V(hash, 0, length);
				// The result comes back through a one-element string array filled by H; Ol.Iv
				// reads it out.
				string[] result = Ol.Ib("");
				H("", keyId, parameters, data, result);
				if (eoz.BN() == 3 || eoz.BN() == 4) return gs.C(IIh.l(eoz, Ol.Iv(result))); else return gs.C(Ol.Iv(result));
			}
			catch (Exception ex)
			{
				// When DefaultExceptionHandler returns true the exception is rethrown; otherwise
				// Ol.V() is returned as the signature bytes.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
				return Ol.V();
			}
		}

		/// <summary>
		/// Sets the signature or MAC method and canonicalization on a plain XML signer from the
		/// info object epe; when async is true it also enables remote signing through
		/// HandleRemoteSign.
		/// </summary>
		protected void ConfigureSigner(SBXMLSig.TElXMLSigner signer, bool async)
		{
			IIm info = (IIm)epe;
			// info.H selects HMAC: type 1 derives the MAC method from the digest of info's hash
			// algorithm, otherwise type 0 derives a public-key method via Ibh.f from eoy, the hash
			// and info.epv.
			if (info.H)
			{
				signer.SignatureMethodType = 1;
				signer.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(((gl)info).D)));
			}
			else
			{
				signer.SignatureMethodType = 0;
				signer.SignatureMethod = Ibh.f((SBCustomCertStorage.TElCustomCertStorage)eoy, IIh.Bj(((gl)info).D), info.epv, false);
			}
			signer.CanonicalizationMethod = info.u;
			// The inclusive namespace list only applies to canonicalization methods 3 and 4, the
			// same pair tested in ConfigureSignedPropertiesReference.
			if (info.u == 3 || info.u == 4) signer.InclusiveNamespacesPrefixList = info.fdg;
			if (async)
			{
				// Only pp().BB() == 0 is accepted for async signing and maps to PKCS#1 remote
				// signatures; any other value reaches Ol.C with "Unsupported async sign method".
				if (pp().BB() == 0) signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; else Ol.C(1048578, "Unsupported async sign method");
				signer.RemoteSigningParams.ExternalHashCalculation = eoz.Bh();
				signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(HandleRemoteSign);
			}
		}

		/// <summary>
		/// Copies the XML prefixes and the optional element IDs from info onto the signature; each
		/// ID is set only when Ol.h does not hold for it.
		/// </summary>
		protected void ConfigureSignatureIDs(SBXMLSig.TElXMLSigner signer)
		{
			IIm info = (IIm)epe;
			signer.Signature.SignaturePrefix = Ibh.vR(signaturePrefix);
			signer.Signature.SignedInfo.ExclusiveCanonicalizationPrefix = Ibh.vR(exclusiveCanonicalizationPrefix);
			if (!Ol.h(info.a))
			{
				signer.Signature.ID = info.a;
				// When a signature ID is set, the qualifying properties' Target is pointed at "#"
				// plus that ID, so that the target follows a renamed signature.
				if (yW.Oi(signer.XAdESProcessor) && yW.Oi(signer.XAdESProcessor.QualifyingProperties)) signer.XAdESProcessor.QualifyingProperties.Target = "#" + info.a;
			}
			if (!Ol.h(info.L)) signer.Signature.SignedInfo.ID = info.L;
			if (!Ol.h(info.p)) signer.Signature.SignatureValue.ID = info.p;
			if (!Ol.h(info.fdh)) signer.Signature.KeyInfo.ID = info.fdh;
			// Applies the HMAC output length only for HMAC signatures and only when it was
			// configured (>= 0); the default -1 leaves the library value.
			if (info.H && hmacOutputLength >= 0) signer.Signature.SignedInfo.SignatureMethod.HMACOutputLength = hmacOutputLength;
			signer.Signature.QualifyingPropertiesObjectID = info.G;
		}

		/// <summary>
		/// Configures a XAdES signer from info (epe) and the component settings, then calls
		/// Generate and fills the generated qualifying properties. The order matters: version and
		/// form come first, because the profile and IsExtendedXAdESForm choices depend on them.
		/// Properties set after Generate cover prefixes, IDs and data-object formats.
		/// </summary>
		protected void ConfigureXAdESSigner(SBXMLAdESIntf.TElXAdESSigner signer, string hashAlgorithm)
		{
			IIm info = (IIm)epe;
			info.eR();
			// Default digest for the signed-properties reference, signing certificates and
			// validation refs when their own hash setting is empty.
			short digestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(hashAlgorithm));
			signer.XAdESVersion = Ibh.U(info.fdi);
			ApplyProfileVersion(signer);
			// The level must pass gs.f; levels accepted by gs.T or gs.W then also require version
			// 3 or 4, and version 3 is raised to 4.
			if (!gs.f(info.fdj)) Ol.C(1048578, "Invalid XAdES level");
			if (gs.T(info.fdj) || gs.W(info.fdj))
			{
				if (signer.XAdESVersion != 3 && signer.XAdESVersion != 4) Ol.C(1048578, "Invalid XAdES version");
				if (signer.XAdESVersion == 3) signer.XAdESVersion = 4;
			}
			signer.XAdESForm = Ibh.W(info.fdj, info.fdi);
			signer.OfflineMode = enf;
			signer.GracePeriod = end;
			signer.SignedPropertiesReferenceIndex = signedPropertiesReferenceIndex;
			// Each of these three digest settings follows the same rule: an empty algorithm name
			// falls back to the signature's digestMethod computed above.
			if (Ol.h(signedPropertiesReferenceHashAlgorithm)) signer.SignedPropertiesReferenceDigestMethod = digestMethod; else signer.SignedPropertiesReferenceDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(signedPropertiesReferenceHashAlgorithm));
			if (Ol.h(signingCertificatesHashAlgorithm)) signer.SigningCertificatesDigestMethod = digestMethod; else signer.SigningCertificatesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(signingCertificatesHashAlgorithm));
			int chainLength = signingCertificatesChain != null ? signingCertificatesChain.Length : 0;
			// With no explicit chain, includeFullChain=true passes eoy without ownership; false
			// builds a new storage (owned by the signer) holding only eov.mI().
			if (chainLength == 0)
			{
				if (includeFullChain)
				{
					signer.SigningCertificates = eoy;
					signer.OwnSigningCertificates = false;
				}
				else
				{
					signer.SigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					signer.OwnSigningCertificates = true;
					if (yW.Oi(eov) && yW.Oi(eov.mI())) signer.SigningCertificates.Add(eov.mI(), false);
				}
			}
			else
			{
				// With an explicit chain, the signer certificate goes first, then each listed
				// index of eow; for example, chain {0, 5} with three entries in eow adds entries 0
				// only, because 5 fails the range check.
				signer.SigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				signer.OwnSigningCertificates = true;
				if (yW.Oi(eov) && yW.Oi(eov.mI())) signer.SigningCertificates.Add(eov.mI(), false);
				if (yW.Oi(eow))
				{
					for (int i = 0; i < chainLength; i++)
					{
						if (signingCertificatesChain[i] >= 0 && signingCertificatesChain[i] < eow.get_Count())
						{
							INu item = eow.Y(signingCertificatesChain[i]);
							if (yW.Oi(item.mI())) signer.SigningCertificates.Add(item.mI(), false);
						}
					}
				}
			}
			signer.ForceCompleteChainValidation = eng;
			// Levels 4 and 5 force reference timestamp type 3 with no validation-data refs,
			// overriding refsTimestampType and validationDataRefsDetails.
			if (info.fdj == 4 || info.fdj == 5)
			{
				signer.ReferenceTimestampType = 3;
				signer.ValidationDataRefsDetails = 0;
			}
			else
			{
				signer.ReferenceTimestampType = refsTimestampType;
				signer.ValidationDataRefsDetails = validationDataRefsDetails;
			}
			if (Ol.h(validationDataRefsHashAlgorithm)) signer.ValidationDataRefsDigestMethod = digestMethod; else signer.ValidationDataRefsDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(validationDataRefsHashAlgorithm));
			signer.ValidationDataValuesDetails = validationDataValuesDetails;
			signer.TimestampValidationDataDetails = timestampValidationDataDetails;
			signer.TimestampCanonicalizationMethod = Ibh.s(timestampCanonicalizationMethod);
			signer.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(HandleBeforeCertificateValidate);
			signer.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(HandleAfterCertificateValidate);
			signer.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(HandleStoreCertificate);
			signer.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(HandleStoreCRL);
			signer.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(HandleStoreOCSPResponse);
			// Adding an all-data-objects timestamp requires a timestamp server in eon; without one
			// Ol.C is called with "No timestamp server specified".
			if (addAllDataObjectsTimestamp)
			{
				if (Ol.h(eon)) Ol.C(1048578, "No timestamp server specified");
				signer.AddAllDataObjectsTimestamp(GetTSPClient());
			}
			int level = info.fdj;
			// These listed levels always need a TSP client and reach Ol.C when eon is empty; other
			// levels get one only if eon is set and the form is at least 4, otherwise the client
			// is cleared to null.
			if (level == 3 || level == 4 || level == 5 || level == 8 || level == 10 || level == 16 || level == 19 || level == 21 || level == 28)
			{
				if (Ol.h(eon)) Ol.C(1048578, "No timestamp server specified");
				signer.TSPClient = GetTSPClient();
			}
			else if (!Ol.h(eon) && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(signer.XAdESForm, 4)) signer.TSPClient = GetTSPClient();
			else signer.TSPClient = null;
			// Included is a bit set: production place uses bit 2, or bit 8 for extended forms;
			// claimed roles use bit 1, or bit 4 for extended forms.
			signer.Included = 0;
			int included;
			if (!SBStrUtils.__Global.StringIsEmpty(info.epw))
			{
				included = signer.Included;
				if (SBXMLAdES.__Global.IsExtendedXAdESForm(signer.XAdESForm))
				{
					included |= 8;
					signer.ProductionPlaceV2.LoadFromDNString(info.epw);
				}
				else
				{
					included |= 2;
					signer.ProductionPlace.LoadFromDNString(info.epw);
				}
				signer.Included = included;
			}
			signer.PolicyId.SigPolicyId.Identifier = ((gl)info).q;
			signer.PolicyId.SigPolicyId.Description = info.k;
			// A policy hash is written only when both the algorithm name (epy) and the hash bytes
			// (epx) are non-empty; either alone is ignored.
			bool hasPolicyHash;
			if (!SBStrUtils.__Global.StringIsEmpty(info.epy))
				hasPolicyHash = (info.epx != null ? info.epx.Length : 0) > 0;
			else
				hasPolicyHash = false;
			if (hasPolicyHash)
			{
				signer.PolicyId.SigPolicyHash.DigestValue = SBBufferUtils.__Global.CloneArray(info.epx);
				signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(IIh.Bj(info.epy)));
			}
			SBXMLAdES.TElXMLSigPolicyQualifier qualifier;
			// Qualifier type 1 carries the policy URI and type 2 the user notice; ReadXAdESInfo
			// reads these back by the same type numbers.
			if (!SBStrUtils.__Global.StringIsEmpty(info.R))
			{
				qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
				signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
				qualifier.QualifierType = 1;
				qualifier.SigPolicyURI.URI = info.R;
			}
			bool hasUserNotice;
			// A user notice is written if any of explicit text, organization or notice numbers is
			// present.
			if (!SBStrUtils.__Global.StringIsEmpty(((gl)info).c) || !SBStrUtils.__Global.StringIsEmpty(info.s))
				hasUserNotice = true;
			else
				hasUserNotice = (info.epz != null ? info.epz.Length : 0) > 0;
			if (hasUserNotice)
			{
				qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
				signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
				qualifier.QualifierType = 2;
				qualifier.SigPolicyUserNotice.ExplicitText = ((gl)info).c;
				qualifier.SigPolicyUserNotice.NoticeRef.Organization = info.s;
				qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers = info.epz;
			}
			// Claimed roles come from info.fdl (plain text) and info.c (parsed by Ibh.O in
			// AddClaimedRoles); the V2 list is chosen for extended forms.
			if (!SBStrUtils.__Global.StringIsEmpty(info.fdl) || !SBStrUtils.__Global.StringIsEmpty(info.c))
			{
				included = signer.Included;
				if (SBXMLAdES.__Global.IsExtendedXAdESForm(signer.XAdESForm))
				{
					included |= 4;
					AddClaimedRoles(info, signer.SignerRoleV2.ClaimedRoles, signer);
				}
				else
				{
					included |= 1;
					AddClaimedRoles(info, signer.SignerRole.ClaimedRoles, signer);
				}
				signer.Included = included;
			}
			signer.IgnoreTimestampFailure = ignoreTimestampFailure;
			signer.IgnoreChainValidationErrors = enh;
			// When Ol.C(info.epp) holds, the signing time becomes the current UTC time; otherwise
			// the stored time is used.
			if (Ol.C(info.epp)) signer.SigningTime = SBDateUtils.__Global.DateTimeUtcNow(); else signer.SigningTime = info.epp;
			// ApplyProfile runs after all explicit settings, so a profile can change form, TSP
			// client and policy over them.
			ApplyProfile(signer);
			signer.Generate();
			// Prefixes and IDs are written after signer.Generate() has run, so they apply to the
			// qualifying properties that call produced.
			signer.QualifyingProperties.XAdESPrefix = Ibh.vR(xadesPrefix);
			signer.QualifyingProperties.XAdESv141Prefix = Ibh.vR(xadesV141Prefix);
			if (!Ol.h(info.w)) signer.QualifyingProperties.ID = info.w;
			if (!Ol.h(info.X)) signer.QualifyingProperties.SignedProperties.ID = info.X;
			if (!Ol.h(info.J)) signer.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID = info.J;
			SBXMLAdES.TElXMLDataObjectFormat format;
			// Copies per-reference data-object formats: only references where Bf() is true and
			// whose format is non-empty contribute. Each format is cloned for the signer's version
			// and pointed at "#" plus Bj(), falling back to Bz(); for example, Bj()="ref1" gives
			// ObjectReference "#ref1".
			int count = info.O.get_Count();
			for (int i = 0; i < count; i++)
			{
				ICy reference = info.O.W(i);
				if (reference.Bf())
				{
					format = reference.N;
					if (!format.IsEmpty())
					{
						int index = signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add((SBXMLAdES.TElXMLDataObjectFormat)format.Clone(signer.XAdESVersion));
						if (!Ol.h(reference.Bj()))
							signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats[index].ObjectReference = "#" + reference.Bj();
						else if (!Ol.h(reference.Bz()))
							signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats[index].ObjectReference = "#" + reference.Bz();
					}
				}
			}
			// Standalone formats in fdm, commitments in fdn and property references in fdo are
			// cloned in; empty entries are skipped.
			count = info.fdm.Count;
			for (int i = 0; i < count; i++)
			{
				format = info.fdm[i];
				if (!format.IsEmpty()) signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add((SBXMLAdES.TElXMLDataObjectFormat)format.Clone(signer.XAdESVersion));
			}
			count = info.fdn.Count;
			for (int i = 0; i < count; i++)
			{
				SBXMLAdES.TElXMLCommitmentTypeIndication commitment = info.fdn[i];
				if (!commitment.IsEmpty()) signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications.Add((SBXMLAdES.TElXMLCommitmentTypeIndication)commitment.Clone(signer.XAdESVersion));
			}
			count = info.fdo.Count;
			for (int i = 0; i < count; i++)
			{
				SBXMLAdES.TElXMLQualifyingPropertiesReference propertiesReference = info.fdo[i];
				// The prefix is set on the info's own object before it is tested and cloned, so
				// the clone carries the configured xadesPrefix.
				propertiesReference.XAdESPrefix = Ibh.vR(xadesPrefix);
				if (!propertiesReference.IsEmpty()) signer.QualifyingPropertiesReferences.Add((SBXMLAdES.TElXMLQualifyingPropertiesReference)propertiesReference.Clone(signer.XAdESVersion));
			}
			eoj.Oa();
		}

		/// <summary>
		/// Gives the signed-properties reference an optional ID and, when a canonicalization method
		/// other than 0 is configured, a C14N transform in its chain.
		/// </summary>
		protected void ConfigureSignedPropertiesReference(SBXMLSig.TElXMLSigner signer)
		{
			if (!yW.Oi(signer)) return;
			IIm info = (IIm)epe;
			if (!Ol.h(info.t)) signer.Signature.SignedInfo.SigPropRef.ID = info.t;
			if (signedPropertiesReferenceCanonicalizationMethod != 0)
			{
				SBXMLTransform.TElXMLC14NTransform transform = new SBXMLTransform.TElXMLC14NTransform(Ibh.s(signedPropertiesReferenceCanonicalizationMethod));
				signer.Signature.SignedInfo.SigPropRef.TransformChain.Add(transform);
				// An inclusive namespace list is set only for methods 3 and 4, matching the rule
				// in ConfigureSigner.
				if (!Ol.h(signedPropertiesReferenceInclusiveNamespaces) && (transform.CanonicalizationMethod == 3 || transform.CanonicalizationMethod == 4))
					transform.InclusiveNamespacesPrefixList = signedPropertiesReferenceInclusiveNamespaces;
			}
		}

		/// <summary>
		/// Copies validation-time settings to a verifier; when Ol.C(eoa) holds the validation
		/// moment is DateTime.MinValue, which UpgradeSignature later replaces with the current time
		/// before adding refs.
		/// </summary>
		protected void ConfigureVerifier(SBXMLAdESIntf.TElXAdESVerifier verifier)
		{
			if (Ol.C(eoa)) verifier.ValidationMoment = DateTime.MinValue; else verifier.ValidationMoment = eoa;
			verifier.OfflineMode = enf;
			verifier.GracePeriod = end;
			verifier.ForceCompleteChainValidation = eng;
			verifier.IgnoreChainValidationErrors = enh;
		}

		/// <summary>
		/// Subscribes every verifier event this component handles; all validation, storage and
		/// retrieval callbacks during verification route through the Handle* methods above.
		/// </summary>
		protected void AttachVerifierEvents(SBXMLAdESIntf.TElXAdESVerifier verifier)
		{
			verifier.OnBeforeCertificateValidate += new SBXMLAdESIntf.TSBXAdESBeforeCertificateValidateEvent(HandleBeforeCertificateValidate);
			verifier.OnAfterCertificateValidate += new SBXMLAdESIntf.TSBXAdESAfterCertificateValidateEvent(HandleAfterCertificateValidate);
			verifier.OnTimestampValidationStart += new SBXMLAdESIntf.TSBXAdESTimestampValidationStartEvent(HandleTimestampValidationStart);
			verifier.OnTimestampValidationResult += new SBXMLAdESIntf.TSBXAdESTimestampValidationResultEvent(HandleTimestampValidationResult);
			verifier.OnStoreCertificate += new SBXMLAdESIntf.TSBXAdESStoreCertificateEvent(HandleStoreCertificate);
			verifier.OnStoreCRL += new SBXMLAdESIntf.TSBXAdESStoreCRLEvent(HandleStoreCRL);
			verifier.OnStoreOCSPResponse += new SBXMLAdESIntf.TSBXAdESStoreOCSPResponseEvent(HandleStoreOCSPResponse);
			verifier.OnRetrieveCertificate += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateEvent(HandleRetrieveCertificate);
			verifier.OnRetrieveCertificateV2 += new SBXMLAdESIntf.TSBXAdESRetrieveCertificateV2Event(HandleRetrieveCertificateV2);
			verifier.OnRetrieveCRL += new SBXMLAdESIntf.TSBXAdESRetrieveCRLEvent(HandleRetrieveCRL);
			verifier.OnRetrieveOCSPResponse += new SBXMLAdESIntf.TSBXAdESRetrieveOCSPResponseEvent(HandleRetrieveOCSPResponse);
			verifier.OnRetrieveQualifyingProperties += new SBXMLAdESIntf.TSBXAdESRetrieveQualifyingPropertiesEvent(HandleRetrieveQualifyingProperties);
		}

		/// <summary>
		/// Reverse of ConfigureSigner and ConfigureSignatureIDs: copies method, canonicalization,
		/// key name, signature value and element IDs from a verifier into info.
		/// </summary>
		protected void ReadSignatureInfo(SBXMLSig.TElXMLVerifier verifier, IIm info)
		{
			if (!yW.Oi(verifier)) return;
			info.u = verifier.CanonicalizationMethod;
			info.fdg = verifier.InclusiveNamespacesPrefixList;
			// The hash algorithm is taken from the signature method for type 0 and from the MAC
			// method otherwise, so HMAC signatures report their MAC's digest.
			info.H = verifier.SignatureMethodType == 1;
			if (verifier.SignatureMethodType == 0)
				((gl)info).D = IIh.BX(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(verifier.SignatureMethod)));
			else
				((gl)info).D = IIh.BX(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromMACMethod(verifier.MACMethod)));
			info.epv = SBXMLSec.__Global.IsRSAPSSSignatureMethod(verifier.SignatureMethod);
			((gl)info).p = verifier.Signature.SignatureValue.Value;
			info.D = verifier.KeyName;
			info.a = verifier.Signature.ID;
			info.L = verifier.Signature.SignedInfo.ID;
			info.p = verifier.Signature.SignatureValue.ID;
			info.fdh = verifier.Signature.KeyInfo.ID;
			info.G = verifier.Signature.QualifyingPropertiesObjectID;
		}

		/// <summary>
		/// Reverse of ConfigureXAdESSigner for properties: copies version, form, timestamps
		/// present, signing time, production place, policy, roles and data-object formats into
		/// info.
		/// </summary>
		protected void ReadXAdESInfo(SBXMLAdESIntf.TElXAdESVerifier verifier, IIm info)
		{
			// A missing or disabled verifier marks info as level 1 with no timestamps and leaves
			// every other field unchanged.
			if (!yW.Oi(verifier) || !verifier.IsEnabled)
			{
				info.fdj = 1;
				info.eps = false;
				return;
			}
			info.fdi = Ibh.A(verifier.XAdESVersion);
			info.fdj = Ibh.K(verifier.XAdESForm);
			// eps is true when any of the six timestamp kinds has at least one entry.
			info.eps = verifier.SignatureTimestampCount > 0 || verifier.SigAndRefsTimestampCount > 0 || verifier.RefsOnlyTimestampCount > 0
				|| verifier.ArchiveTimestampCount > 0 || verifier.IndividualDataObjectsTimestampCount > 0 || verifier.AllDataObjectsTimestampCount > 0;
			// DateTime.MinValue means no signing time, and info receives Ol.i() instead.
			if (!verifier.SigningTime.Equals(DateTime.MinValue)) info.epp = verifier.SigningTime; else info.epp = Ol.i();
			// Bits 2 and 8 of Included mirror those written by ConfigureXAdESSigner; bit 2 is
			// checked first.
			if ((verifier.Included & 2) != 0) info.epw = verifier.ProductionPlace.SaveToDNString();
			else if ((verifier.Included & 8) != 0) info.epw = verifier.ProductionPlaceV2.SaveToDNString();
			int count;
			if (yW.Oi(verifier.PolicyId))
			{
				((gl)info).q = verifier.PolicyId.SigPolicyId.Identifier;
				info.k = verifier.PolicyId.SigPolicyId.Description;
				info.epx = verifier.PolicyId.SigPolicyHash.DigestValue;
				if (!SBStrUtils.__Global.StringIsEmpty(verifier.PolicyId.SigPolicyHash.DigestMethod))
				{
					// An unrecognised digest URI makes the conversion throw; the raw URI is then
					// kept in epy instead.
					try
					{
						info.epy = IIh.BX(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(verifier.PolicyId.SigPolicyHash.DigestMethod)));
					}
					catch (Exception)
					{
						info.epy = verifier.PolicyId.SigPolicyHash.DigestMethod;
					}
				}
				count = verifier.PolicyId.SigPolicyQualifiers.Count;
				for (int i = 0; i < count; i++)
				{
					// Later qualifiers of the same type overwrite earlier ones, so only the last
					// URI and last user notice remain in info.
					if (verifier.PolicyId.SigPolicyQualifiers[i] is SBXMLAdES.TElXMLSigPolicyQualifier)
					{
						SBXMLAdES.TElXMLSigPolicyQualifier qualifier = verifier.PolicyId.SigPolicyQualifiers[i] as SBXMLAdES.TElXMLSigPolicyQualifier;
						if (qualifier.QualifierType == 1) info.R = qualifier.SigPolicyURI.URI;
						else if (qualifier.QualifierType == 2)
						{
							((gl)info).c = qualifier.SigPolicyUserNotice.ExplicitText;
							info.s = qualifier.SigPolicyUserNotice.NoticeRef.Organization;
							info.epz = qualifier.SigPolicyUserNotice.NoticeRef.NoticeNumbers;
						}
					}
				}
			}
			if ((verifier.Included & 1) != 0) ReadClaimedRoles(verifier.SignerRole.ClaimedRoles, info);
			else if ((verifier.Included & 4) != 0) ReadClaimedRoles(verifier.SignerRoleV2.ClaimedRoles, info);
			// Each format is matched to an info reference whose "#" plus Bj() equals its
			// ObjectReference; the first match is flagged via Ku(true) and receives a copy, and
			// unmatched formats stay only in fdm.
			count = verifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Count;
			for (int i = 0; i < count; i++)
			{
				SBXMLAdES.TElXMLDataObjectFormat format = verifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats[i];
				int referenceCount = info.O.get_Count();
				for (int j = 0; j < referenceCount; j++)
				{
					if (SBStrUtils.__Global.StringEquals("#" + info.O.W(j).Bj(), format.ObjectReference))
					{
						info.O.W(j).Ku(true);
						info.O.W(j).N.Assign((SBXMLAdES.TElXMLAdESElement)format);
						break;
					}
				}
			}
			info.fdm.Assign(verifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats);
			info.fdn.Assign(verifier.QualifyingProperties.SignedProperties.SignedDataObjectProperties.CommitmentTypeIndications);
			info.fdo.Assign(verifier.QualifyingPropertiesReferences);
			info.w = verifier.QualifyingProperties.ID;
			info.X = verifier.QualifyingProperties.SignedProperties.ID;
			info.J = verifier.QualifyingProperties.SignedProperties.SignedSignatureProperties.ID;
		}

		/// <summary>
		/// Reads certified signing time and last archival time, substituting Ol.i() for
		/// DateTime.MinValue; skipped for a missing or disabled verifier.
		/// </summary>
		protected void ReadTimestampTimes(SBXMLAdESIntf.TElXAdESVerifier verifier, IIm info)
		{
			if (!yW.Oi(verifier) || !verifier.IsEnabled) return;
			if (!verifier.CertifiedSigningTime.Equals(DateTime.MinValue)) info.epq = verifier.CertifiedSigningTime; else info.epq = Ol.i();
			if (!verifier.LastArchivalTime.Equals(DateTime.MinValue)) info.epr = verifier.LastArchivalTime; else info.epr = Ol.i();
		}

		/// <summary>
		/// Extracts all certificates, CRLs and OCSP responses into temporary storages, converts
		/// each through II, Ih and IC into info, and passes each storage to Ol.f in a finally block
		/// even if extraction throws.
		/// </summary>
		protected void ExtractValidationData(SBXMLAdESIntf.TElXAdESVerifier verifier, IIm info)
		{
			SBCustomCertStorage.TElMemoryCertStorage certificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			object tmpRef;
			try
			{
				verifier.ExtractAllCertificates((SBCustomCertStorage.TElCustomCertStorage)certificates);
				info.eqa = II(certificates);
			}
			finally
			{
				tmpRef = certificates;
				Ol.f(ref tmpRef);
				certificates = (SBCustomCertStorage.TElMemoryCertStorage)tmpRef;
			}
			SBCRLStorage.TElMemoryCRLStorage crls = new SBCRLStorage.TElMemoryCRLStorage((SBBaseClasses.TSBComponentBase)null);
			try
			{
				verifier.ExtractAllCRLs((SBCRLStorage.TElCustomCRLStorage)crls);
				info.eqb = Ih(crls);
			}
			finally
			{
				tmpRef = crls;
				Ol.f(ref tmpRef);
				crls = (SBCRLStorage.TElMemoryCRLStorage)tmpRef;
			}
			SBOCSPStorage.TElOCSPResponseStorage responses = new SBOCSPStorage.TElOCSPResponseStorage();
			try
			{
				verifier.ExtractAllOCSPResponses(responses);
				((gl)info).L = IC(responses);
			}
			finally
			{
				tmpRef = responses;
				Ol.f(ref tmpRef);
				responses = (SBOCSPStorage.TElOCSPResponseStorage)tmpRef;
			}
		}

		/// <summary>
		/// Reports every timestamp to s with the signature index and a type code: 10 individual
		/// data objects, 11 all data objects, 12 signature, 13 refs-only, 14 sig-and-refs, 7
		/// archive.
		/// </summary>
		protected void CollectTimestamps(int signatureIndex, SBXMLAdESIntf.TElXAdESVerifier verifier)
		{
			int count = verifier.IndividualDataObjectsTimestampCount;
			for (int i = 0; i < count; i++) s(signatureIndex, verifier.get_IndividualDataObjectsTimestamps(i), 10);
			count = verifier.AllDataObjectsTimestampCount;
			for (int i = 0; i < count; i++) s(signatureIndex, verifier.get_AllDataObjectsTimestamps(i), 11);
			count = verifier.SignatureTimestampCount;
			for (int i = 0; i < count; i++) s(signatureIndex, verifier.get_SignatureTimestamps(i), 12);
			count = verifier.RefsOnlyTimestampCount;
			for (int i = 0; i < count; i++) s(signatureIndex, verifier.get_RefsOnlyTimestamps(i), 13);
			count = verifier.SigAndRefsTimestampCount;
			for (int i = 0; i < count; i++) s(signatureIndex, verifier.get_SigAndRefsTimestamps(i), 14);
			count = verifier.ArchiveTimestampCount;
			for (int i = 0; i < count; i++) s(signatureIndex, verifier.get_ArchiveTimestamps(i), 7);
		}

		/// <summary>
		/// Validates the XAdES signature and returns true only for xsvValid; a missing or disabled
		/// verifier gives false without calling u.
		/// </summary>
		protected bool ValidateXAdES(SBXMLAdESIntf.TElXAdESVerifier verifier, int signatureIndex, IIm info, bool validateCertificates, bool validateTimestamps)
		{
			int reason = 0;
			bool result;
			if (!yW.Oi(verifier) || !verifier.IsEnabled)
			{
				result = false;
				return result;
			}
			SBXMLAdESIntf.TSBXAdESValidity validity;
			// With neither certificate nor timestamp checks requested, only the signature is
			// validated: no validator is attached and u is not called.
			if (!validateCertificates && !validateTimestamps)
			{
				validity = verifier.Validate((SBX509.TElX509Certificate)null, false, false, false, ref reason);
				result = validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				return result;
			}
			bool ownValidator;
			// A supplied validator is cleared and reused; otherwise a new one is created and
			// marked ownValidator so it is released in the finally block.
			if (yW.Oi(certificateValidator))
			{
				ownValidator = false;
				certificateValidator.ClearTrustedCertificates();
				certificateValidator.ClearBlockedCertificates();
				certificateValidator.ClearKnownCertificates();
				certificateValidator.ClearKnownCRLs();
				certificateValidator.ClearKnownOCSPResponses();
			}
			else
			{
				certificateValidator = new SBCertValidator.TElX509CertificateValidator();
				ownValidator = true;
			}
			try
			{
				// eoe.j applies only to the validator created here, while T and the CRL lookup
				// flag apply to both paths.
				if (ownValidator) eoe.j(certificateValidator);
				T(certificateValidator);
				certificateValidator.LookupCRLByNameIfDPNotPresent = true;
				verifier.CertificateValidator = certificateValidator;
				validity = verifier.Validate((SBX509.TElX509Certificate)null, validateCertificates, validateTimestamps, false, ref reason);
				result = validity == SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				// Certificate validity, reason and the validator log are stored in info before u
				// runs, so the handler sees them.
				info.I = IIh.h(verifier.LastCertificateValidity);
				info.Q = IIh.l(verifier.LastCertificateValidityReason);
				info.epo = certificateValidator.InternalLogger.Log.Text;
				ReadTimestampTimes(verifier, info);
				SBX509.TElX509Certificate signerCertificate = verifier.GetSignerCertificate();
				// u receives the subject DN of the signer certificate, or an empty string if none
				// was found; when the abort flag comes back set, gs.d() is called.
				bool[] abort = Ol.Ia(false);
				if (yW.Oi(signerCertificate)) u(signatureIndex, info.eI(), signerCertificate.SubjectRDN.SaveToDNString(), info.I, info.Q, abort); else u(signatureIndex, info.eI(), "", info.I, info.Q, abort);
				if (Ol.IC(abort)) gs.d();
			}
			finally
			{
				// The verifier is detached from the validator in every case, and only a validator
				// created here is passed to eoe.P and Ol.f.
				verifier.CertificateValidator = null;
				if (ownValidator)
				{
					eoe.P(certificateValidator);
					object tmpRef = certificateValidator;
					Ol.f(ref tmpRef);
					certificateValidator = (SBCertValidator.TElX509CertificateValidator)tmpRef;
				}
			}
			return result;
		}

		/// <summary>
		/// Validates one certificate against additionalCertificates using eng and eoa, stores the
		/// result and log in info and reports it through u, using the same abort rule as
		/// ValidateXAdES.
		/// </summary>
		protected void ValidateSigningCertificate(int signatureIndex, IIm info, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage additionalCertificates)
		{
			SBX509.TSBCertificateValidity validity = default(SBX509.TSBCertificateValidity);
			int reason = 0;
			bool[] abort;
			// With no certificate, u is still called with an empty subject and whatever validity
			// info already holds.
			if (!yW.Oi(certificate))
			{
				abort = Ol.Ia(false);
				u(signatureIndex, info.eI(), "", info.I, info.Q, abort);
				if (Ol.IC(abort)) gs.d();
				return;
			}
			SBCertValidator.TElX509CertificateValidator validator;
			if (yW.Oi(certificateValidator))
			{
				validator = certificateValidator;
				certificateValidator.ClearTrustedCertificates();
				certificateValidator.ClearBlockedCertificates();
				certificateValidator.ClearKnownCertificates();
				certificateValidator.ClearKnownCRLs();
				certificateValidator.ClearKnownOCSPResponses();
			}
			else validator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				// Reference comparison replaces the ownValidator flag: a validator differing from
				// certificateValidator was created locally and is the only one released in
				// finally.
				if (certificateValidator != validator) eoe.j(validator);
				T(validator);
				validator.LookupCRLByNameIfDPNotPresent = true;
				validator.Validate(certificate, additionalCertificates, eng, eoa, ref validity, ref reason);
				info.I = IIh.h(validity);
				info.Q = IIh.l(reason);
				info.epo = validator.InternalLogger.Log.Text;
				abort = Ol.Ia(false);
				u(signatureIndex, info.eI(), certificate.SubjectRDN.SaveToDNString(), info.I, info.Q, abort);
				if (Ol.IC(abort)) gs.d();
			}
			finally
			{
				if (certificateValidator != validator)
				{
					eoe.P(validator);
					object tmpRef = validator;
					Ol.f(ref tmpRef);
					validator = (SBCertValidator.TElX509CertificateValidator)tmpRef;
				}
			}
		}

		/// <summary>
		/// Adds one timestamp of the given type using a client built by f(eon), which is passed to
		/// Ol.f in finally. Accepted types are 12, 13, 14, 7 and 16; any other type reaches Ol.C
		/// with "Invalid timestamp type".
		/// </summary>
		protected void AddTimestamp(SBXMLAdESIntf.TElXAdESVerifier verifier, IIm info, int timestampType)
		{
			if (timestampType != 12 && timestampType != 13 && timestampType != 14 && timestampType != 7 && timestampType != 16) Ol.C(1048578, "Invalid timestamp type");
			SBTSPClient.TElCustomTSPClient client = f(eon);
			try
			{
				int error = 0;
				verifier.TimestampCanonicalizationMethod = Ibh.s(timestampCanonicalizationMethod);
				// Type 16 always upgrades to v1.4.1 and adds a V141 archive timestamp; other types
				// upgrade only when info.fdk is set.
				if (info.fdk || timestampType == 16) verifier.UpgradeToXAdESv141();
				try
				{
					// Types 13, 14 and 7 use the V2 or V141 variants for extended forms and the
					// original calls otherwise.
					if (timestampType == 12)
						error = verifier.AddSignatureTimestamp(client);
					else if (timestampType == 13)
					{
						if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm)) error = verifier.AddRefsOnlyTimestampV2(client); else error = verifier.AddRefsOnlyTimestamp(client);
					}
					else if (timestampType == 14)
					{
						if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm)) error = verifier.AddSigAndRefsTimestampV2(client); else error = verifier.AddSigAndRefsTimestamp(client);
					}
					else if (timestampType == 7)
					{
						if (SBXMLAdES.__Global.IsExtendedXAdESForm(verifier.XAdESForm)) error = verifier.AddArchiveTimestampV141(client); else error = verifier.AddArchiveTimestamp(client);
					}
					else if (timestampType == 16)
						error = verifier.AddArchiveTimestampV141(client);
					else
						Ol.C(28311555, "Timestamping failed");
				}
				catch (Exception ex)
				{
					// Exceptions from the library are passed to yW.i with "Timestamping failed"; a
					// non-zero error code is reported through Ol.O with the code in the message.
					yW.i(ex, "Timestamping failed");
				}
				if (error != 0) Ol.O(28311555, "Timestamping failed: 0x{0}", new object[] { Ol.IN(error, 5) });
				signatureUpgraded = true;
			}
			finally
			{
				object tmpRef = client;
				Ol.f(ref tmpRef);
				client = (SBTSPClient.TElCustomTSPClient)tmpRef;
			}
		}

		protected void AddValidationDataRefs(SBXMLAdESIntf.TElXAdESVerifier verifier, IIm info)
		{
			try
			{
				if (info.fdk) verifier.UpgradeToXAdESv141();
				SBXMLAdESIntf.TSBXAdESValidity validity;
				if (includeKnownRevocationInfo)
				{
					// With includeKnownRevocationInfo the refs are built from emq, emr and ems as
					// they stand and validity is assumed valid; otherwise the library gathers them
					// through AddValidationDataRefs with the configured detail flags.
					verifier.AddCompleteCertificateRefs((SBCustomCertStorage.TElCustomCertStorage)emq, (short)3, (SBXMLCore.TElXMLCustomFormatter)null);
					verifier.AddCompleteRevocationRefs((SBCRLStorage.TElCustomCRLStorage)emr, ems, (short)3, (64 & validationDataRefsDetails) > 0, (SBXMLCore.TElXMLCustomFormatter)null);
					validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				}
				else validity = ((SBXMLAdESIntf.TElXAdESProcessor)verifier).AddValidationDataRefs((SBX509.TElX509Certificate)null, validationDataRefsDetails, (short)3, (SBXMLCore.TElXMLCustomFormatter)null);
				info.I = IIh.h(verifier.LastCertificateValidity);
				info.Q = IIh.l(verifier.LastCertificateValidityReason);
				// An invalid result only fails the call when enh is false; with enh set the refs
				// are kept anyway.
				if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !enh) Ol.j("Operation failed");
			}
			catch (Os)
			{
				// Os exceptions pass through unchanged; any other exception is handed to yW.i, and
				// in every case that leaves this method normally signatureUpgraded is set.
				throw;
			}
			catch (Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
			signatureUpgraded = true;
		}

		/// <summary>
		/// Same structure as AddValidationDataRefs, but it embeds certificate and revocation values
		/// instead of references.
		/// </summary>
		protected void AddValidationDataValues(SBXMLAdESIntf.TElXAdESVerifier verifier, IIm info)
		{
			try
			{
				if (info.fdk) verifier.UpgradeToXAdESv141();
				SBXMLAdESIntf.TSBXAdESValidity validity;
				if (includeKnownRevocationInfo)
				{
					verifier.AddCertificateValues((SBCustomCertStorage.TElCustomCertStorage)emq, (SBXMLCore.TElXMLCustomFormatter)null);
					verifier.AddRevocationValues((SBCRLStorage.TElCustomCRLStorage)emr, ems, (SBXMLCore.TElXMLCustomFormatter)null);
					validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				}
				else validity = verifier.AddValidationDataValues((SBX509.TElX509Certificate)null, validationDataValuesDetails, (SBXMLCore.TElXMLCustomFormatter)null);
				info.I = IIh.h(verifier.LastCertificateValidity);
				info.Q = IIh.l(verifier.LastCertificateValidityReason);
				if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !enh) Ol.j("Operation failed");
			}
			catch (Os)
			{
				throw;
			}
			catch (Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
			signatureUpgraded = true;
		}

		protected void AddTimestampValidationData(SBXMLAdESIntf.TElXAdESVerifier verifier, IIm info)
		{
			try
			{
				// Timestamp validation data is only allowed for versions 3 and 4; other versions
				// reach Ol.C with "Invalid XAdES version".
				if (verifier.XAdESVersion != 3 && verifier.XAdESVersion != 4) Ol.C(1048578, "Invalid XAdES version");
				if (info.fdk) verifier.UpgradeToXAdESv141();
				SBXMLAdESIntf.TSBXAdESValidity validity;
				if (includeKnownRevocationInfo)
				{
					verifier.AddTimestampValidationData((SBCustomCertStorage.TElCustomCertStorage)emq, (SBCRLStorage.TElCustomCRLStorage)emr, ems, "", (SBXMLCore.TElXMLCustomFormatter)null);
					validity = SBXMLAdESIntf.TSBXAdESValidity.xsvValid;
				}
				else validity = verifier.AddTimestampValidationData(timestampValidationDataDetails, (SBXMLCore.TElXMLCustomFormatter)null);
				info.I = IIh.h(verifier.LastCertificateValidity);
				info.Q = IIh.l(verifier.LastCertificateValidityReason);
				if (validity != SBXMLAdESIntf.TSBXAdESValidity.xsvValid && !enh) Ol.j("Operation failed");
			}
			catch (Os)
			{
				throw;
			}
			catch (Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
			signatureUpgraded = true;
		}

		/// <summary>
		/// Upgrades a signature towards a target level. The low 8 bits select a form and bits 256,
		/// 512 and 1024 request individual steps. Each stage adds its data, advances currentForm
		/// and stops once the target is no longer greater, so stages always run in order from the
		/// current form.
		/// </summary>
		protected void UpgradeSignature(SBXMLAdESIntf.TElXAdESVerifier verifier, IIm info, int level)
		{
			int form = level & 255;
			// Form 0 means only the flag bits apply: for example, level 768 (256|512) adds
			// validation refs and values but not timestamp validation data.
			if (form == 0)
			{
				if ((level & 256) > 0) AddValidationDataRefs(verifier, info);
				if ((level & 512) > 0) AddValidationDataValues(verifier, info);
				if ((level & 1024) > 0) AddTimestampValidationData(verifier, info);
				return;
			}
			if (!gs.f(form)) Ol.C(1048578, "Invalid XAdES level");
			if (gs.T(form) || gs.W(form))
			{
				if (verifier.XAdESVersion != 3 && verifier.XAdESVersion != 4) Ol.C(1048578, "Invalid XAdES version");
				if (verifier.XAdESVersion == 3) verifier.UpgradeToXAdESv141();
			}
			// The target form comes from Ibh.W(form, info.B), and the current form is normalised
			// to a standard form for comparison; nothing is done if the target is not greater.
			short targetForm = Ibh.W(form, info.B);
			short currentForm = SBXMLAdES.__Global.XAdESFormToStandardForm(verifier.XAdESForm);
			if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) return;
			if (info.fdk) verifier.UpgradeToXAdESv141();
			// Forms 1 to 3 first gain a signature timestamp (type 12); for example, current form 2
			// with a target above 4 continues into the form-4 stage.
			if (currentForm == 1 || currentForm == 2 || currentForm == 3)
			{
				AddTimestamp(verifier, info, 12);
				currentForm = 4;
				if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) return;
			}
			if (currentForm == 4)
			{
				// When gs.T(form) holds, the refs and refs timestamps of stages 4 and 5 are
				// skipped; those levels instead add timestamp validation data in stages 6 and 7.
				if (!gs.T(form))
				{
					// A DateTime.MinValue validation moment is replaced with the current UTC time
					// before refs are built.
					if (yW.Oi(verifier) && SBDateUtils.__Global.DateTimeEquals(verifier.ValidationMoment, DateTime.MinValue)) verifier.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
					AddValidationDataRefs(verifier, info);
				}
				currentForm = 5;
				if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) return;
			}
			if (currentForm == 5)
			{
				if (!gs.T(form))
				{
					// refsTimestampType 0 adds both kinds, in the order sig-and-refs then
					// refs-only.
					if (refsTimestampType == 2 || refsTimestampType == 0) AddTimestamp(verifier, info, 14);
					if (refsTimestampType == 1 || refsTimestampType == 0) AddTimestamp(verifier, info, 13);
				}
				currentForm = 6;
				if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) return;
			}
			if (currentForm == 6)
			{
				if (gs.T(form)) AddTimestampValidationData(verifier, info);
				AddValidationDataValues(verifier, info);
				currentForm = 7;
				if (!SBXMLAdES.__Global.XAdESFormGreaterThan(targetForm, currentForm)) return;
			}
			if (currentForm == 7)
			{
				// The final stage adds an archive timestamp; for gs.T levels, timestamp validation
				// data follows so that it covers the new timestamp.
				AddTimestamp(verifier, info, 7);
				if (gs.T(form)) AddTimestampValidationData(verifier, info);
			}
		}

		/// <summary>
		/// Points the shared tspClient at a built-in server address with eoo and the fixed option
		/// 28932; ApplyProfile uses this when a profile needs a timestamp and eon is empty.
		/// </summary>
		protected SBTSPClient.TElCustomTSPClient GetDefaultTSPClient()
		{
			tspClient.i("https://freetsa.org/tsr", eoo, "", 28932);
			return tspClient;
		}

		protected SBTSPClient.TElCustomTSPClient GetTSPClient()
		{
			SBTSPClient.TElCustomTSPClient client = null;
			if (SBStrUtils.__Global.StringStartsWith(eon, "http://", true) || SBStrUtils.__Global.StringStartsWith(eon, "https://", true) || SBStrUtils.__Global.StringStartsWith(eon, "virtual://", true))
			{
				tspClient.i(eon, eoo, "", 28932);
				client = tspClient;
			}
			else Ol.C(1048584, "Unsupported timestamp type");
			return client;
		}

		/// <summary>
		/// Profile-specific key-info tweak: for the "ES.Factura" profile with X.509 key data,
		/// IncludeDataParams 13 is changed to 8 and any other value is left alone.
		/// </summary>
		protected void ApplyProfileKeyData(SBXMLSig.TElXMLSigner signer)
		{
			if (Ol.h(eos)) return;
			if (SBStrUtils.__Global.StringEquals(eos, "ES.Factura", true) && signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
			{
				SBXMLSec.TElXMLKeyInfoX509Data x509Data = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
				if (x509Data.IncludeDataParams == 13) x509Data.IncludeDataParams = 8;
			}
		}

		/// <summary>
		/// For the listed baseline profiles, version 3 is raised to 4; other versions and profiles
		/// are untouched, and an empty profile or a signer failing yW.Oi returns at once.
		/// </summary>
		protected void ApplyProfileVersion(SBXMLAdESIntf.TElXAdESSigner signer)
		{
			if (Ol.h(eos) || !yW.Oi(signer)) return;
			if (signer.XAdESVersion != 3) return;
			if (SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-B", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-T", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LT", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LTA", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-B", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-T", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LT", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LTA", true))
				signer.XAdESVersion = 4;
		}

		/// <summary>
		/// Applies the named profile in eos after the explicit settings: it can raise the form,
		/// supply a TSP client and fill in policy, role and ref settings. It reads info from epf
		/// rather than epe.
		/// </summary>
		protected void ApplyProfile(SBXMLAdESIntf.TElXAdESSigner signer)
		{
			if (Ol.h(eos) || !yW.Oi(signer)) return;
			IIm info = (IIm)epf;
			// Forms are remapped only when the signer is still at form 2; an explicitly chosen
			// higher form keeps its value.
			if (signer.XAdESForm == 2)
			{
				if (SBStrUtils.__Global.StringEquals(eos, "ES.Factura", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RB_v2_3", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RB_v2_4", true))
					signer.XAdESForm = 3;
				else if (SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-T", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RT_v2_3", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RT_v2_4", true))
					signer.XAdESForm = 4;
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RV_v2_3", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RV_v2_4", true))
					signer.XAdESForm = 5;
				else if (SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LT", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RC_v2_3", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RC_v2_4", true))
					signer.XAdESForm = 7;
				else if (SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LTA", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RA_v2_3", true) || SBStrUtils.__Global.StringEquals(eos, "BR.AD_RA_v2_4", true))
					signer.XAdESForm = 8;
				else if (SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-B", true))
					signer.XAdESForm = 9;
				else if (SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-T", true))
					signer.XAdESForm = 11;
				else if (SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LT", true))
					signer.XAdESForm = 15;
				else if (SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LTA", true))
					signer.XAdESForm = 16;
			}
			// Timestamped profiles get a TSP client only if none is set; an empty eon falls back
			// to GetDefaultTSPClient.
			if (!yW.Oi(signer.TSPClient)
				&& (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RT_v2_3", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RT_v2_4", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RV_v2_3", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RV_v2_4", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RC_v2_3", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RC_v2_4", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RA_v2_3", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RA_v2_4", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-T", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LT", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LTA", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-T", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LT", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LTA", true)))
			{
				if (Ol.h(eon)) signer.TSPClient = GetDefaultTSPClient(); else signer.TSPClient = GetTSPClient();
			}
			// For "ES.Factura", a default role, policy identifier, description and policy hash are
			// filled in only where info has none of its own.
			if (SBStrUtils.__Global.StringEquals(eos, "ES.Factura", true))
			{
				if (Ol.h(info.fdl) && Ol.h(info.c))
				{
					int included = signer.Included;
					if (SBXMLAdES.__Global.IsExtendedXAdESForm(signer.XAdESForm))
					{
						included |= 4;
						signer.SignerRoleV2.ClaimedRoles.AddText(signer.XAdESVersion, info.pX(), "emisor");
					}
					else
					{
						included |= 1;
						signer.SignerRole.ClaimedRoles.AddText(signer.XAdESVersion, info.pX(), "emisor");
					}
					signer.Included = included;
				}
				if (Ol.h(((gl)info).q))
				{
					signer.PolicyId.SigPolicyId.Identifier = "http://www.facturae.es/politica_de_firma_formato_facturae/politica_de_firma_formato_facturae_v3_1.pdf";
					signer.PolicyId.SigPolicyId.IdentifierQualifier = 1;
				}
				if (Ol.h(info.k)) signer.PolicyId.SigPolicyId.Description = "Política de Firma FacturaE v3.1";
				int hashLength = info.epx != null ? info.epx.Length : 0;
				if (hashLength == 0)
				{
					signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(1);
					signer.PolicyId.SigPolicyHash.DigestValue = SBXMLUtils.__Global.ConvertFromBase64String("Ohixl6upD6av8N7pEvDABhEL6hM=");
				}
			}
			// Profiles starting with "BR.AD_R" each get a fixed policy OID, URI and SHA hash
			// through SetPolicy; unknown names with that prefix get no policy.
			if (SBStrUtils.__Global.StringStartsWith(eos, "BR.AD_R", true))
			{
				if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RB_v2_3", true)) SetPolicy("2.16.76.1.7.1.6.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml", "2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RB_v2_4", true)) SetPolicy("2.16.76.1.7.1.6.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml", "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RT_v2_3", true)) SetPolicy("2.16.76.1.7.1.7.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml", "92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RT_v2_4", true)) SetPolicy("2.16.76.1.7.1.7.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml", "1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RV_v2_3", true)) SetPolicy("2.16.76.1.7.1.8.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml", "84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RV_v2_4", true)) SetPolicy("2.16.76.1.7.1.8.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml", "2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RC_v2_3", true)) SetPolicy("2.16.76.1.7.1.9.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml", "bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RC_v2_4", true)) SetPolicy("2.16.76.1.7.1.9.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml", "96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RA_v2_3", true)) SetPolicy("2.16.76.1.7.1.10.2.3", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml", "1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17", signer);
				else if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RA_v2_4", true)) SetPolicy("2.16.76.1.7.1.10.2.4", "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml", "7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0", signer);
			}
			// These long-term profiles force reference timestamp type 3 and no validation-data
			// refs, the same values ConfigureXAdESSigner uses for levels 4 and 5.
			if (SBStrUtils.__Global.StringEquals(eos, "BR.AD_RC_v2_3", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RC_v2_4", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RA_v2_3", true)
				|| SBStrUtils.__Global.StringEquals(eos, "BR.AD_RA_v2_4", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LT", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LTA", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LT", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LTA", true))
			{
				signer.ReferenceTimestampType = 3;
				signer.ValidationDataRefsDetails = 0;
			}
		}

		/// <summary>
		/// Adds the data-object formats and key-info reference that the named profiles or level
		/// expect. It works on a signer whose references are already in place.
		/// </summary>
		protected void ApplyProfileReferences(SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			IIm info = (IIm)epf;
			int count;
			SBXMLSec.TElXMLReference reference;
			// Applies only when info supplies no standalone formats (fdm is empty), so caller
			// formats always win.
			if (yW.Oi(xadesSigner) && info.fdm.Count == 0
				&& (gs.T(info.fdj)
				|| SBStrUtils.__Global.StringEquals(eos, "ES.Factura", true)
				|| SBStrUtils.__Global.StringStartsWith(eos, "BR.AD_R", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-B", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-T", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LT", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-LTA", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-B", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-T", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LT", true)
				|| SBStrUtils.__Global.StringEquals(eos, "XAdES.BASELINE-E-LTA", true)))
			{
				count = signer.References.Count;
				for (int i = 0; i < count; i++)
				{
					reference = signer.References[i];
					// A reference without an ID gets "Reference-" plus a random number below
					// 2147483647, so the new format has something to point at.
					if (SBStrUtils.__Global.StringIsEmpty(reference.ID)) reference.ID = "Reference-" + Ol.IR((long)SBRandom.__Global.SBRndGenerate(2147483647u));
					SBXMLAdES.TElXMLDataObjectFormat format = new SBXMLAdES.TElXMLDataObjectFormat(xadesSigner.XAdESVersion);
					xadesSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(format);
					format.ObjectReference = "#" + reference.ID;
					format.MimeType = "text/xml";
					if (SBStrUtils.__Global.StringEquals(eos, "ES.Factura", true) && i == 0) format.Description = "Factura electrónica";
				}
			}
			// For "ES.Factura" the KeyInfo must itself be signed: an existing reference to "#"
			// plus its ID is searched for, and one is added if missing.
			if (SBStrUtils.__Global.StringEquals(eos, "ES.Factura", true))
			{
				bool found = false;
				string keyInfoUri;
				if (!SBStrUtils.__Global.StringIsEmpty(signer.Signature.KeyInfo.ID))
				{
					keyInfoUri = "#" + signer.Signature.KeyInfo.ID;
					count = signer.References.Count;
					for (int i = 0; i < count; i++)
					{
						reference = signer.References[i];
						if (reference.URI == keyInfoUri)
						{
							found = true;
							break;
						}
					}
				}
				if (!found)
				{
					// The new reference copies the digest method of References[0], so at least one
					// reference must already exist.
					if (SBStrUtils.__Global.StringIsEmpty(signer.Signature.KeyInfo.ID)) signer.Signature.KeyInfo.ID = "KeyInfo-" + Ol.IR((long)SBRandom.__Global.SBRndGenerate(2147483647u));
					keyInfoUri = "#" + signer.Signature.KeyInfo.ID;
					reference = new SBXMLSec.TElXMLReference();
					signer.References.Add(reference);
					reference.DigestMethod = signer.References[0].DigestMethod;
					reference.URI = keyInfoUri;
				}
			}
		}

		protected void CustomizeSigner(SBXMLSig.TElXMLSigner signer)
		{
		}

		/// <summary>
		/// Getter for named settings; names not listed here fall through to base.Dk, and enumerated
		/// fields are converted to text through the matching Ibh helper.
		/// </summary>
		protected override string Dk(string name)
		{
			if (Ol.E(name, "HMACKey")) return am().aX(SBXMLUtils.__Global.ConvertToBase64String(hmacKey));
			else if (Ol.E(name, "HMACOutputLength")) return am().aX((long)hmacOutputLength);
			else if (Ol.E(name, "SignaturePrefix")) return am().aX(signaturePrefix);
			else if (Ol.E(name, "ExclusiveCanonicalizationPrefix")) return am().aX(exclusiveCanonicalizationPrefix);
			else if (Ol.E(name, "XAdESPrefix")) return am().aX(xadesPrefix);
			else if (Ol.E(name, "XAdESv141Prefix")) return am().aX(xadesV141Prefix);
			else if (Ol.E(name, "SignedPropertiesReferenceHashAlgorithm")) return am().aX(signedPropertiesReferenceHashAlgorithm);
			else if (Ol.E(name, "SignedPropertiesReferenceIndex")) return am().aX((long)signedPropertiesReferenceIndex);
			else if (Ol.E(name, "SignedPropertiesReferenceCanonicalizationMethod")) return am().aX((long)signedPropertiesReferenceCanonicalizationMethod);
			else if (Ol.E(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList")) return am().aX(signedPropertiesReferenceInclusiveNamespaces);
			else if (Ol.E(name, "SigningCertificatesHashAlgorithm")) return am().aX(signingCertificatesHashAlgorithm);
			else if (Ol.E(name, "RefsTimestampType")) return am().aX(Ibh.vD(refsTimestampType));
			else if (Ol.E(name, "ValidationDataRefsHashAlgorithm")) return am().aX(validationDataRefsHashAlgorithm);
			else if (Ol.E(name, "ValidationDataRefsDetails")) return am().aX(Ibh.vs(validationDataRefsDetails));
			else if (Ol.E(name, "ValidationDataValuesDetails")) return am().aX(Ibh.vq(validationDataValuesDetails));
			else if (Ol.E(name, "TimestampValidationDataDetails")) return am().aX(Ibh.vC(timestampValidationDataDetails));
			else if (Ol.E(name, "TimestampCanonicalizationMethod")) return am().aX((long)timestampCanonicalizationMethod);
			else if (Ol.E(name, "IgnoreTimestampFailure")) return am().aX(ignoreTimestampFailure);
			else if (Ol.E(name, "IncludeKnownRevocationInfoToSignature")) return am().aX(includeKnownRevocationInfo);
			else if (Ol.E(name, "AddAllDataObjectsTimestamp")) return am().aX(addAllDataObjectsTimestamp);
			else if (Ol.E(name, "SigningCertificatesChain"))
			{
				// An empty chain is reported as "all" or "none" depending on includeFullChain;
				// otherwise the index list itself is returned.
				int length = signingCertificatesChain != null ? signingCertificatesChain.Length : 0;
				if (length == 0)
				{
					if (includeFullChain) return am().aX("all"); else return am().aX("none");
				}
				else return am().aX(signingCertificatesChain);
			}
			else return base.Dk(name);
		}

		/// <summary>
		/// Setter for named settings; names not listed here are passed to base.I. Hash algorithm
		/// names go through gs.h, and enumerated fields keep their current value as the fallback
		/// passed to the Ibh parsers.
		/// </summary>
		protected override void I(string name, string value)
		{
			if (Ol.E(name, "HMACKey")) hmacKey = am().B(value, Ol.V());
			else if (Ol.E(name, "HMACOutputLength")) hmacOutputLength = am().l(value, -1);
			else if (Ol.E(name, "SignaturePrefix")) signaturePrefix = am().aJ(value);
			else if (Ol.E(name, "ExclusiveCanonicalizationPrefix")) exclusiveCanonicalizationPrefix = am().aJ(value);
			else if (Ol.E(name, "XAdESPrefix")) xadesPrefix = am().aJ(value);
			else if (Ol.E(name, "XAdESv141Prefix")) xadesV141Prefix = am().aJ(value);
			else if (Ol.E(name, "SignedPropertiesReferenceHashAlgorithm")) signedPropertiesReferenceHashAlgorithm = gs.h(am().aJ(value));
			else if (Ol.E(name, "SignedPropertiesReferenceIndex")) signedPropertiesReferenceIndex = am().aF(value);
			else if (Ol.E(name, "SignedPropertiesReferenceCanonicalizationMethod")) signedPropertiesReferenceCanonicalizationMethod = am().aF(value);
			else if (Ol.E(name, "SignedPropertiesReferenceInclusiveNamespacesPrefixList")) signedPropertiesReferenceInclusiveNamespaces = am().aJ(value);
			else if (Ol.E(name, "SigningCertificatesHashAlgorithm")) signingCertificatesHashAlgorithm = gs.h(am().aJ(value));
			else if (Ol.E(name, "RefsTimestampType")) refsTimestampType = Ibh.i(am().aJ(value), refsTimestampType);
			else if (Ol.E(name, "ValidationDataRefsHashAlgorithm")) validationDataRefsHashAlgorithm = gs.h(am().aJ(value));
			else if (Ol.E(name, "ValidationDataRefsDetails")) validationDataRefsDetails = Ibh.E(am().aJ(value), validationDataRefsDetails);
			else if (Ol.E(name, "ValidationDataValuesDetails")) validationDataValuesDetails = Ibh.P(am().aJ(value), validationDataValuesDetails);
			else if (Ol.E(name, "TimestampValidationDataDetails")) timestampValidationDataDetails = Ibh.Z(am().aJ(value), timestampValidationDataDetails);
			else if (Ol.E(name, "TimestampCanonicalizationMethod")) timestampCanonicalizationMethod = am().aF(value);
			else if (Ol.E(name, "IgnoreTimestampFailure")) ignoreTimestampFailure = am().aw(value);
			else if (Ol.E(name, "IncludeKnownRevocationInfoToSignature")) includeKnownRevocationInfo = am().aw(value);
			else if (Ol.E(name, "AddAllDataObjectsTimestamp")) addAllDataObjectsTimestamp = am().aw(value);
			else if (Ol.E(name, "SigningCertificatesChain"))
			{
				// Every assignment first resets to an empty chain with includeFullChain true.
				// "none" then clears includeFullChain, "all" keeps the reset state, and any other
				// value is parsed by am().ab as the index list.
				signingCertificatesChain = Ol.W(signingCertificatesChain, 0);
				includeFullChain = true;
				string mode = Ol.T(am().aJ(value));
				if (mode == "none") includeFullChain = false;
				else if (mode != "all") signingCertificatesChain = am().ab(value);
			}
			else base.I(name, value);
		}

		/// <summary>
		/// Runs the base reset first and then restores this class's defaults.
		/// </summary>
		protected override void aO()
		{
			base.aO();
			Reset();
		}

		public XAdESComponent(object owner, object parameters) : base(owner, parameters)
		{
			// certificateValidator is explicitly null before Reset, which passes the field to
			// Ol.f.
			certificateValidator = null;
			Reset();
		}

		/// <summary>
		/// Passes the TSP client and the shared validator through Ol.f before base.av runs.
		/// </summary>
		public override void av()
		{
			object tmpRef = tspClient;
			Ol.f(ref tmpRef);
			tspClient = (lR)tmpRef;
			tmpRef = certificateValidator;
			Ol.f(ref tmpRef);
			certificateValidator = (SBCertValidator.TElX509CertificateValidator)tmpRef;
			base.av();
		}

		public override Of.BM am()
		{
			// All instances share the single Factory.Instance for parsing and formatting settings.
			return XAdESComponent.Factory.Instance;
		}

		/// <summary>
		/// Adds the plain-text role from fdl and then any roles parsed from info.c by Ibh.O; either
		/// may be empty.
		/// </summary>
		private void AddClaimedRoles(IIm info, SBXMLAdES.TElXMLClaimedRolesList roles, SBXMLAdESIntf.TElXAdESSigner signer)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(info.fdl)) roles.AddText(signer.XAdESVersion, info.pX(), info.fdl);
			if (!SBStrUtils.__Global.StringIsEmpty(info.c)) Ibh.O(info.c, info.pX(), (SBXMLAdES.TElXMLAnyTypeList)roles, (SBXMLAdES.TElXMLAnyType)new SBXMLAdES.TElXMLClaimedRole(signer.XAdESVersion), "ClaimedRole");
		}

		private void ReadClaimedRoles(SBXMLAdES.TElXMLClaimedRolesList roles, IIm info)
		{
			// Only the first role's text is kept in fdl, and only when its value is an element
			// node (NodeType 1); the full list is also encoded into info.c.
			info.fdl = "";
			if (roles.Count > 0)
			{
				SBXMLAdES.TElXMLClaimedRole role = (SBXMLAdES.TElXMLClaimedRole)roles[0];
				if (yW.Oi(role.Value) && role.Value.NodeType == 1) info.fdl = (role.Value as SBXMLCore.TElXMLDOMElement).TextContent;
			}
			info.c = Ibh.vJ(roles);
		}

		/// <summary>
		/// Writes an OID-based policy identifier with qualifier 2, a hash from Ol.Is(hash) using
		/// digest method 3, and a URI qualifier of type 1.
		/// </summary>
		private void SetPolicy(string oid, string uri, string hash, SBXMLAdESIntf.TElXAdESSigner signer)
		{
			signer.PolicyId.SigPolicyId.Identifier = "urn:oid:" + oid;
			signer.PolicyId.SigPolicyId.IdentifierQualifier = 2;
			signer.PolicyId.SigPolicyHash.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(3);
			signer.PolicyId.SigPolicyHash.DigestValue = Ol.Is(hash);
			SBXMLAdES.TElXMLSigPolicyQualifier qualifier = new SBXMLAdES.TElXMLSigPolicyQualifier(signer.XAdESVersion);
			signer.PolicyId.SigPolicyQualifiers.Add(qualifier);
			qualifier.QualifierType = 1;
			qualifier.SigPolicyURI.URI = uri;
		}

		/// <summary>
		/// Creates XAdESComponent instances for the owner/parameters pair and reports the component
		/// type.
		/// </summary>
		public class Factory : gW.Bg
		{
			internal static readonly XAdESComponent.Factory Instance = new XAdESComponent.Factory();

			public Factory()
			{
			}

			public override Type az()
			{
				return typeof(XAdESComponent);
			}

			public override object y(object owner, object parameters)
			{
				return new XAdESComponent(owner, parameters);
			}

			public override void LN()
			{
				base.LN();
			}

			public override void LD()
			{
				base.LD();
			}
		}
	}
}
