/*
 * Holds the details of one signature found in an ASiC container, and a list type for such records.
 * The GetFrom methods copy data out of the container library's signature objects.
 * GetFromASiCSignature sets the signature kind, file name, contents and the set of signed entry
 * names. The CAdES, XAdES and timestamp variants call it first and then add signer identity,
 * signing time, digest algorithm and policy details. CMS options are kept in two bit masks and
 * exposed as named string properties through rC, rE and s. The constructor, yC and rs set, reset
 * and copy the same six own fields, and DSk creates DSV items and returns them through its
 * indexer.
 */
using SBASiCStructures;
using SBASiCContainer;
using SBStringList;
using SBXMLAdESIntf;
using SBXMLSec;

namespace taltalin
{
	/// <summary>
	/// Per-signature record made of the fields below plus whatever DDY holds; the three
	/// GetFrom...Entry methods fill it from a parsed container.
	/// </summary>
	[pD("ASiCSignature", 8195, "")]
	public class DSV : DDY
	{
		/// <summary>
		/// Stored kind values; Unknown is the default after construction and yC, and
		/// GetSignatureType folds any other stored number into it.
		/// </summary>
		private const int SignatureTypeUnknown = 0;
		private const int SignatureTypeCAdES = 1;
		private const int SignatureTypeXAdES = 2;
		private const int SignatureTypeTimestamp = 3;
		/// <summary>
		/// Library-side value, cast to int, that marks a timestamp token; it is stored as 3, not
		/// kept as 0.
		/// </summary>
		private const int ContainerSignatureTypeTimestamp = 0;

		/// <summary>
		/// Common first step of every GetFrom...Entry method. Example: a library type of 2 stores
		/// 2, a type of 0 stores 3, and a type of 5 stores 0.
		/// </summary>
		public void GetFromASiCSignature(TElASiCSignature ASiCSignature, string ManifestEntryUsed) {
			switch ((int)ASiCSignature.SignatureType) {
				case SignatureTypeCAdES:
					FSignatureType = SignatureTypeCAdES;
					break;
				case SignatureTypeXAdES:
					FSignatureType = SignatureTypeXAdES;
					break;
				case ContainerSignatureTypeTimestamp:
					FSignatureType = SignatureTypeTimestamp;
					break;
				default:
					FSignatureType = SignatureTypeUnknown;
					break;
			}
			enx = SBBufferUtils.__Global.CloneArray(ASiCSignature.Contents);
			FFileName = ASiCSignature.FileName;
			// With a manifest, its entry names become the signed streams; ManifestEntryUsed only
			// counts when there is no manifest and it is not empty.
			if (ASiCSignature.Manifest != null) {
				// Counted do-while: with ReferenceCount 3, i becomes 2, then 3 after the guard,
				// and ii runs 0, 1, 2. With 0 references the guard fails and nothing runs. The
				// later loops use the same shape.
				int i = ASiCSignature.Manifest.ReferenceCount - 1;
				int ii = 0;
				if (ii <= i) {
					i++;
					do {
						// References without an Entry are skipped, and the IndexOf check keeps
						// FStreamsToSign free of duplicate names, so a repeated call adds nothing
						// new.
						if (ASiCSignature.Manifest[ii].Entry != null && FStreamsToSign.IndexOf(ASiCSignature.Manifest[ii].Entry.FileName) < 0) FStreamsToSign.Add(ASiCSignature.Manifest[ii].Entry.FileName);
						ii++;
					}
					while (ii != i);
				}
			}
			else if (!SBStrUtils.__Global.StringIsEmpty(ManifestEntryUsed) && FStreamsToSign.IndexOf(ManifestEntryUsed) < 0) FStreamsToSign.Add(ManifestEntryUsed);
		}
		/// <summary>
		/// Signer details are read only when both the CMS signature and its signer exist; otherwise
		/// only the common fields from GetFromASiCSignature are set.
		/// </summary>
		public void GetFromASiCCAdESSignatureEntry(TElASiCCAdESSignature ASiCSignature, TElASiCCAdESSignatureEntry ASiCSignatureEntry, string ManifestEntryUsed) {
			GetFromASiCSignature(ASiCSignature, ManifestEntryUsed);
			if (ASiCSignatureEntry.Signature != null && ASiCSignatureEntry.Signature.Signer != null) {
				((cW)this).y = ASiCSignatureEntry.Signature.Signer.Issuer.SaveToDNString();
				enn = SBBufferUtils.__Global.CloneArray(ASiCSignatureEntry.Signature.Signer.SerialNumber);
				eno = SBBufferUtils.__Global.CloneArray(ASiCSignatureEntry.Signature.Signer.SubjectKeyIdentifier);
				((cW)this).l = ASiCSignatureEntry.Signature.SigningTime;
				// The content type OID is stored as text in FContentType, which GetContentType
				// returns.
				FContentType = SBStrUtils.__Global.OIDToStr(SBBufferUtils.__Global.CloneArray(ASiCSignatureEntry.Signature.ContentType));
				eny = DJz.dC(ASiCSignatureEntry.Signature.DigestAlgorithm);
				enz = SBBufferUtils.__Global.CloneArray(ASiCSignatureEntry.Signature.SignaturePolicy.PolicyHash.HashValue);
				eoa = DJz.dC(ASiCSignatureEntry.Signature.SignaturePolicy.PolicyHash.HashAlgorithm);
				((cW)this).v = SBStrUtils.__Global.OIDToStr(ASiCSignatureEntry.Signature.SignaturePolicy.PolicyIdentifier);
				// Walks the policy qualifiers. A CPS URI sets C, and a user notice sets the
				// explicit text, the notice numbers and the organization. Other qualifier types
				// are skipped, and a later qualifier of the same type overwrites an earlier one.
				int i = ASiCSignatureEntry.Signature.SignaturePolicy.QualifierCount - 1;
				int j = 0;
				if (j <= i) {
					i++;
					do {
						if (ASiCSignatureEntry.Signature.SignaturePolicy[j].QualifierType == TElASiCPolicyQualifierType.pqtCPSURI) C = ASiCSignatureEntry.Signature.SignaturePolicy[j].URI;
						else if (ASiCSignatureEntry.Signature.SignaturePolicy[j].QualifierType == TElASiCPolicyQualifierType.pqtUserNotice) {
							((cW)this).a = ASiCSignatureEntry.Signature.SignaturePolicy[j].ExplicitText;
							// eoc is passed through pW.Q with the notice number count and then
							// filled by index k, from 0 to count minus one.
							eoc = pW.Q(eoc, ASiCSignatureEntry.Signature.SignaturePolicy[j].NoticeNumberCount);

							int ii = ASiCSignatureEntry.Signature.SignaturePolicy[j].NoticeNumberCount - 1;
							int k = 0;
							if (k <= ii) {
								ii++;
								do {
									eoc[k] = ASiCSignatureEntry.Signature.SignaturePolicy[j][k];
									k++;
								}
								while (k != ii);
							}

							eod = ASiCSignatureEntry.Signature.SignaturePolicy[j].Organization;

						}
						j++;
					}
					while (j != i);
				}
				// enu is true when the signature carries at least one timestamp, and false
				// otherwise.
				enu = ASiCSignatureEntry.Signature.TimestampCount > 0;
			}
		}
		/// <summary>
		/// Unlike the CAdES path, signed streams also come from the entry's own references. They
		/// are added after the manifest names, with the same duplicate check.
		/// </summary>
		public void GetFromASiCXAdESSignatureEntry(TElASiCXAdESSignature ASiCSignature, TElASiCXAdESSignatureEntry ASiCSignatureEntry, string ManifestEntryUsed) {
			GetFromASiCSignature(ASiCSignature, ManifestEntryUsed);
			{
				int i = ASiCSignatureEntry.ReferenceCount - 1;
				int j = 0;
				if (j <= i) {
					i++;
					do {
						if (ASiCSignatureEntry[j].Entry != null && FStreamsToSign.IndexOf(ASiCSignatureEntry[j].Entry.FileName) < 0) FStreamsToSign.Add(ASiCSignatureEntry[j].Entry.FileName);
						j++;
					}
					while (j != i);
				}
			}
			// Signer identity comes from the first X509Data element of KeyInfo. The break stops
			// the loop there, so later X509Data elements are ignored even if the first one lacks
			// issuer or SKI data.
			if (ASiCSignatureEntry.Verifier != null && ASiCSignatureEntry.Verifier.Signature != null && ASiCSignatureEntry.Verifier.Signature.KeyInfo != null) {
				int i = ASiCSignatureEntry.Verifier.Signature.KeyInfo.Count - 1;
				int j = 0;
				if (j <= i) {
					i++;
					do {
						if (ASiCSignatureEntry.Verifier.Signature.KeyInfo[j] is TElXMLKeyInfoX509Data) {
							TElXMLKeyInfoX509Data ki = ASiCSignatureEntry.Verifier.Signature.KeyInfo[j] as TElXMLKeyInfoX509Data;
							// Only index 0 of the issuer-serial pairs and of the SKIs is used.
							if (ki.IssuerSerialCount > 0) {
								((cW)this).y = ki[0].SaveToDNString();
								enn = SBBufferUtils.__Global.CloneArray(ki.get_SerialNumbers(0));
							}
							if (ki.SKICount > 0) eno = SBBufferUtils.__Global.CloneArray(ki.get_SKIs(0));
							break;
						}
						j++;
					}
					while (j != i);
				}
			}
			// Signing time and policy are read only when the processor is a TElXAdESVerifier; the
			// policy hash, identifier and description also need a PolicyId.
			if (ASiCSignatureEntry.XAdESProcessor is TElXAdESVerifier) {
				((cW)this).l = (ASiCSignatureEntry.XAdESProcessor as TElXAdESVerifier).SigningTime;
				if ((ASiCSignatureEntry.XAdESProcessor as TElXAdESVerifier).PolicyId != null) {
					enz = SBBufferUtils.__Global.CloneArray((ASiCSignatureEntry.XAdESProcessor as TElXAdESVerifier).PolicyId.SigPolicyHash.DigestValue);
					eoa = (ASiCSignatureEntry.XAdESProcessor as TElXAdESVerifier).PolicyId.SigPolicyHash.DigestMethod;
					((cW)this).v = (ASiCSignatureEntry.XAdESProcessor as TElXAdESVerifier).PolicyId.SigPolicyId.Identifier;
					eob = (ASiCSignatureEntry.XAdESProcessor as TElXAdESVerifier).PolicyId.SigPolicyId.Description;
				}
			}
			// The hash algorithm is set on every call, whatever the verifier and KeyInfo checks
			// found.
			eny = DJz.dC(ASiCSignatureEntry.HashAlgorithm);
		}
		/// <summary>
		/// A timestamp token goes through the common step first, so with library type 0 it is
		/// stored as kind 3. Serial number, time and hash algorithm come from TSPInfo when it is
		/// present.
		/// </summary>
		public void GetFromASiCTimestamp(TElASiCTimestamp TSToken, string ManifestEntryUsed) {
			GetFromASiCSignature(TSToken, ManifestEntryUsed);
			if (TSToken.TSPInfo != null) {
				enn = SBBufferUtils.__Global.CloneArray(TSToken.TSPInfo.SerialNumber);
				((cW)this).l = TSToken.TSPInfo.Time;
				eny = DJz.dC(TSToken.TSPInfo.HashAlgorithm);
			}
		}

		/// <summary>
		/// These defaults match the ones yC restores: empty names, kind Unknown and no option bits
		/// in either mask.
		/// </summary>
		public DSV()
			: base() {
			FStreamsToSign = new TElStringList();
			FSignatureType = SignatureTypeUnknown;
			FFileName = "";
			FContentType = "";
			FEnabledOptions = 0;
			FDisabledOptions = 0;
		}
		/// <summary>
		/// FStreamsToSign is handed to pW.e by reference, and the result is written back before
		/// base.ys runs.
		/// </summary>
		public override void ys() {
			{
				object o = FStreamsToSign;
				pW.e(ref o);
				FStreamsToSign = (TElStringList)o;
			}
			base.ys();
		}
		/// <summary>
		/// Returns true for the base class's names and for the 19 CMS option names. This list, rE
		/// and s must name the same options, each tied to one bit.
		/// </summary>
		protected internal override bool rC(string ProperyName) {
			return base.rC(ProperyName) || pW.x(ProperyName, "CmsOptInsertMessageDigests") || pW.x(ProperyName, "CmsOptInsertSigningTime") || pW.x(ProperyName, "CmsOptInsertContentType") || pW.x(ProperyName, "CmsOptUseGeneralizedTimeFormat") || pW.x(ProperyName, "CmsOptIncludeCertToMessage") || pW.x(ProperyName, "CmsOptIncludeCertToAttributes") || pW.x(ProperyName, "CmsOptImzagerMIMCompatibility") || pW.x(ProperyName, "CmsOptForceSigningCertificateV2Usage") || pW.x(ProperyName, "CmsOptAnnexKArchiveTimestampV2Mode") || pW.x(ProperyName, "CmsOptDigitPADSSCompatibility") || pW.x(ProperyName, "CmsOptCompareRDNAsStrings") || pW.x(ProperyName, "CmsOptIgnoreDERReqInArchiveTimestamps") || pW.x(ProperyName, "CmsOptSkipEnvContentInfoOnSigArchival") || pW.x(ProperyName, "CmsOptUseGenericSigAlgorithmOIDs") || pW.x(ProperyName, "CmsOptUsePlainContentForTimestampHashes") || pW.x(ProperyName, "CmsOptUseATSHashIndexV1") || pW.x(ProperyName, "CmsOptCheckATSHashIndexElements") || pW.x(ProperyName, "CmsOptDEREncodeContentForATSv2") || pW.x(ProperyName, "CmsOptUseATSHashIndexV3");
		}
		/// <summary>
		/// Each option name reads one bit: 0x1 for the first, doubling up to 0x40000 for the
		/// nineteenth. The bool from GetOption is turned into text by pu.wy.G().yB, and unknown
		/// names go to the base class.
		/// </summary>
		protected internal override string rE(string ProperyName) {
			if (pW.x(ProperyName, "CmsOptInsertMessageDigests")) return pu.wy.G().yB(GetOption(1));
			else if (pW.x(ProperyName, "CmsOptInsertSigningTime")) return pu.wy.G().yB(GetOption(2));
			else if (pW.x(ProperyName, "CmsOptInsertContentType")) return pu.wy.G().yB(GetOption(4));
			else if (pW.x(ProperyName, "CmsOptUseGeneralizedTimeFormat")) return pu.wy.G().yB(GetOption(8));
			else if (pW.x(ProperyName, "CmsOptIncludeCertToMessage")) return pu.wy.G().yB(GetOption(0x10));
			else if (pW.x(ProperyName, "CmsOptIncludeCertToAttributes")) return pu.wy.G().yB(GetOption(0x20));
			else if (pW.x(ProperyName, "CmsOptImzagerMIMCompatibility")) return pu.wy.G().yB(GetOption(0x40));
			else if (pW.x(ProperyName, "CmsOptForceSigningCertificateV2Usage")) return pu.wy.G().yB(GetOption(0x80));
			else if (pW.x(ProperyName, "CmsOptAnnexKArchiveTimestampV2Mode")) return pu.wy.G().yB(GetOption(0x100));
			else if (pW.x(ProperyName, "CmsOptDigitPADSSCompatibility")) return pu.wy.G().yB(GetOption(0x200));
			else if (pW.x(ProperyName, "CmsOptCompareRDNAsStrings")) return pu.wy.G().yB(GetOption(0x400));
			else if (pW.x(ProperyName, "CmsOptIgnoreDERReqInArchiveTimestamps")) return pu.wy.G().yB(GetOption(0x800));
			else if (pW.x(ProperyName, "CmsOptSkipEnvContentInfoOnSigArchival")) return pu.wy.G().yB(GetOption(0x1000));
			else if (pW.x(ProperyName, "CmsOptUseGenericSigAlgorithmOIDs")) return pu.wy.G().yB(GetOption(0x2000));
			else if (pW.x(ProperyName, "CmsOptUsePlainContentForTimestampHashes")) return pu.wy.G().yB(GetOption(0x4000));
			else if (pW.x(ProperyName, "CmsOptUseATSHashIndexV1")) return pu.wy.G().yB(GetOption(0x8000));
			else if (pW.x(ProperyName, "CmsOptCheckATSHashIndexElements")) return pu.wy.G().yB(GetOption(0x10000));
			else if (pW.x(ProperyName, "CmsOptDEREncodeContentForATSv2")) return pu.wy.G().yB(GetOption(0x20000));
			else if (pW.x(ProperyName, "CmsOptUseATSHashIndexV3")) return pu.wy.G().yB(GetOption(0x40000));
			else return base.rE(ProperyName);
		}
		/// <summary>
		/// Mirror of rE: Value is converted by pu.wy.G().u and written to the same bit through
		/// SetOption, so a name set here reads back the same way in rE.
		/// </summary>
		protected internal override void s(string ProperyName, string Value) {
			if (pW.x(ProperyName, "CmsOptInsertMessageDigests")) SetOption(0x1, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptInsertSigningTime")) SetOption(0x2, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptInsertContentType")) SetOption(0x4, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptUseGeneralizedTimeFormat")) SetOption(0x8, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptIncludeCertToMessage")) SetOption(0x10, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptIncludeCertToAttributes")) SetOption(0x20, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptImzagerMIMCompatibility")) SetOption(0x40, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptForceSigningCertificateV2Usage")) SetOption(0x80, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptAnnexKArchiveTimestampV2Mode")) SetOption(0x100, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptDigitPADSSCompatibility")) SetOption(0x200, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptCompareRDNAsStrings")) SetOption(0x400, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptIgnoreDERReqInArchiveTimestamps")) SetOption(0x800, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptSkipEnvContentInfoOnSigArchival")) SetOption(0x1000, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptUseGenericSigAlgorithmOIDs")) SetOption(0x2000, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptUsePlainContentForTimestampHashes")) SetOption(0x4000, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptUseATSHashIndexV1")) SetOption(0x8000, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptCheckATSHashIndexElements")) SetOption(0x10000, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptDEREncodeContentForATSv2")) SetOption(0x20000, pu.wy.G().u(Value));
			else if (pW.x(ProperyName, "CmsOptUseATSHashIndexV3")) SetOption(0x40000, pu.wy.G().u(Value));
			else base.s(ProperyName, Value);
		}

		/// <summary>
		/// Clears the list in place rather than replacing it, then restores the constructor's
		/// defaults after the base reset.
		/// </summary>
		public override void yC() {
			base.yC();
			FStreamsToSign.Clear();
			FSignatureType = SignatureTypeUnknown;
			FFileName = "";
			FContentType = "";
			FEnabledOptions = 0;
			FDisabledOptions = 0;
		}
		/// <summary>
		/// Returns a fresh DSV holding the constructor defaults.
		/// </summary>
		public override pn yE() {
			return new DSV();
		}
		/// <summary>
		/// Copies the six own fields, with the stream list copied through Assign, and then lets the
		/// base class copy its part.
		/// </summary>
		public override void rs(pn Source) {
			if (!(Source is DSV)) pW.ah();
			FStreamsToSign.Assign((Source as DSV).FStreamsToSign);
			FSignatureType = (Source as DSV).FSignatureType;
			FFileName = (Source as DSV).FFileName;
			FContentType = (Source as DSV).FContentType;
			FEnabledOptions = (Source as DSV).FEnabledOptions;
			FDisabledOptions = (Source as DSV).FDisabledOptions;
			base.rs(Source);
		}

		/// <summary>
		/// Any stored value other than 1, 2 or 3 reads back as 0, so an out-of-range value written
		/// directly to the public field shows as Unknown.
		/// </summary>
		public int GetSignatureType() {
			switch (FSignatureType) {
				case SignatureTypeCAdES:
					return SignatureTypeCAdES;
				case SignatureTypeXAdES:
					return SignatureTypeXAdES;
				case SignatureTypeTimestamp:
					return SignatureTypeTimestamp;
				default:
					return SignatureTypeUnknown;
			}
		}
		/// <summary>
		/// Only 1, 2 and 3 pass the check; Unknown (0) and any other number lead to a pW.R call
		/// with code 0x1000003.
		/// </summary>
		public void SetSignatureType(int ASignatureType) {
			if (ASignatureType != SignatureTypeCAdES && ASignatureType != SignatureTypeXAdES && ASignatureType != SignatureTypeTimestamp) pW.R(0x1000003, "Unsupported signature type");
			FSignatureType = ASignatureType;
		}
		/// <summary>
		/// Accepts 0 through 28 inclusive and writes base.a; any other value goes to pW.R with code
		/// 0x1000001, and base.a is not assigned.
		/// </summary>
		public void SetLevel(int ALevel) {
			if (ALevel >= 0 && ALevel <= 28) base.a = ALevel;
			else pW.R(0x1000001, "Unsupported level");
		}
		public string GetFileName() {
			return FFileName;
		}
		public void SetFileName(string AFileName) {
			FFileName = AFileName;
		}
		/// <summary>
		/// Returns the stream names in the list's Text form rather than as separate items.
		/// </summary>
		public string GetStreamsToSign() {
			return FStreamsToSign.Text;
		}
		public string GetContentType() {
			return FContentType;
		}
		public void SetContentType(string AValue) {
			FContentType = AValue;
		}
		/// <summary>
		/// Every bit of AOption must be enabled. With FEnabledOptions 0x5, GetOption(0x1) is true
		/// but GetOption(0x3) is false. A bit in neither mask reads as false, the same as a
		/// disabled one.
		/// </summary>
		public bool GetOption(int AOption) {
			if ((FEnabledOptions & AOption) == AOption) return true;
			else if ((FDisabledOptions & AOption) == AOption) return false;
			else return false;
		}
		/// <summary>
		/// Keeps the two masks disjoint for the given bits: SetOption(0x4, true) followed by
		/// SetOption(0x4, false) leaves 0x4 set only in FDisabledOptions.
		/// </summary>
		public void SetOption(int AOption, bool AValue) {
			if (AValue) {
				FEnabledOptions |= AOption;
				FDisabledOptions &= ~AOption;
			}
			else {
				FDisabledOptions |= AOption;
				FEnabledOptions &= ~AOption;
			}
		}
		/// <summary>
		/// These public fields are read and written directly by rs and the GetFrom methods, as well
		/// as through the accessors.
		/// </summary>
		public int FSignatureType;
		public string FFileName;
		public TElStringList FStreamsToSign;
		public string FContentType;
		/// <summary>
		/// Bits that were explicitly switched on or off; a bit may be in neither mask.
		/// </summary>
		public int FEnabledOptions;
		public int FDisabledOptions;
	}

	/// <summary>
	/// List of DSV records; yW builds a DSV for each new item, and the indexer returns items cast
	/// back to DSV.
	/// </summary>
	[pI("ASiCSignatureList", "ASiCSignature")]
	public class DSk : DDo, System.Collections.IList
	{
		public override pm yM() { return new DSk(); }
		public override pn yW() { return new DSV(); }
		/// <summary>
		/// The base item from P is cast to DSV before it is returned.
		/// </summary>
		public DSV GetSignatures(int Index) {
			DSk self = this;
			return (DSV)self.P(Index);
		}

		public DSk() : base() { }
		public override void ys() {
			base.ys();
		}
		/// <summary>
		/// Accepts only another DSk before the base copy; any other source is first passed to
		/// pW.ah.
		/// </summary>
		public override void rM(pm Source) {
			if (!(Source is DSk)) pW.ah();
			base.rM(Source);
		}
		public DSV this[int Index] {
			get { DSk self = this;  return self.GetSignatures(Index); }
		}
	}
}
