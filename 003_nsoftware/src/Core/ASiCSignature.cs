/*
 * Holds the details of one signature read from an ASiC container and exposes them, along with a
 * set of option bits, through the configuration and property interface inherited from
 * XadesSignatureConfig. The AssignSignature overloads fill the object. Each specialised overload
 * first calls the general one, which records the kind, content bytes, source file name and signed
 * file names. It then adds certificate, time, digest and policy details from a CAdES entry, a
 * XAdES entry or a timestamp. The nineteen CmsOpt names handled by HasConfigProperty,
 * GetConfigProperty and SetConfigProperty each map to one bit, and SetOptionFlag moves that bit
 * between OptionFlags and DisabledOptionFlags. ResetState and CopyFrom handle the fields declared
 * here and call the base versions for the rest.
 */
using System;

#pragma warning disable CS0108 // hides inherited member

namespace Core {
	[ParamInfo("ASiCSignature", 8195, "")]
	public class AsicSignature : XadesSignatureConfig {
		/// <summary>
		/// Public, so any int can land here. GetSignatureType reports values other than 1, 2 and 3
		/// as 0, while SetSignatureType accepts only 1, 2 or 3.
		/// </summary>
		public int SignatureKind;
		public string SourceFileName;
		/// <summary>
		/// Names of the files this signature covers, kept free of duplicates by the IndexOf check
		/// before each Add. AssignSignature only adds to it, so names from repeated calls
		/// accumulate until ResetState clears it.
		/// </summary>
		public SBStringList.TElStringList FSignedFiles;
		public string ContentType;
		/// <summary>
		/// Bit mask of options switched on; each config name owns one bit, from 1 for
		/// CmsOptInsertMessageDigests doubling up to 262144 for CmsOptUseATSHashIndexV3.
		/// </summary>
		public int OptionFlags;
		/// <summary>
		/// Bits explicitly switched off; SetOptionFlag removes a bit from this mask whenever it
		/// adds it to OptionFlags, and the reverse.
		/// </summary>
		public int DisabledOptionFlags;

		/// <summary>
		/// Fills the fields common to every ASiC signature; the three other overloads call this one
		/// first and then add their own details. Signed file names come from the manifest when
		/// there is one, otherwise from ASiCSampleFileName if that is non-empty and not already
		/// listed.
		/// </summary>
		public void AssignSignature(SBASiCContainer.TElASiCSignature Source, string ASiCSampleFileName) {
			// Renumbers the source signature type: source 1 stays 1, 2 stays 2, 0 becomes 3, and
			// anything else becomes 0, which GetSignatureType also reports as 0.
			switch ((int)Source.SignatureType) { case 1: SignatureKind = 1; break; case 2: SignatureKind = 2; break; case 0: SignatureKind = 3; break; default: SignatureKind = 0; break; }
			SignedDataBytes = SBBufferUtils.__Global.CloneArray(Source.Contents);
			SourceFileName = Source.FileName;
			if (Source.Manifest != null) {
				// The count-minus-one bound plus the do-while form an index loop over 0 to
				// ReferenceCount - 1. The if skips it when the count is 0 or less, and last++
				// makes the while test stop after the final index. With 3 references, last is 2,
				// becomes 3, and i runs 0, 1, 2.
				int i; int last = Source.Manifest.ReferenceCount - 1; i = 0;
				// References with no Entry are skipped, and a name already in the list is not
				// added again.
				if (i <= last) { last++; do { if (Source.Manifest[i].Entry != null && FSignedFiles.IndexOf(Source.Manifest[i].Entry.FileName) < 0) { FSignedFiles.Add(Source.Manifest[i].Entry.FileName); } i++; } while (i != last); }
			} else if (!SBStrUtils.__Global.StringIsEmpty(ASiCSampleFileName) && FSignedFiles.IndexOf(ASiCSampleFileName) < 0) { FSignedFiles.Add(ASiCSampleFileName); }
		}
		/// <summary>
		/// Adds the signer and policy details of a CAdES entry after the general fields; nothing
		/// beyond those is set unless Entry.Signature and its Signer are both present.
		/// </summary>
		public void AssignSignature(SBASiCContainer.TElASiCCAdESSignature Source, SBASiCContainer.TElASiCCAdESSignatureEntry Entry, string ASiCSampleFileName) {
			AssignSignature((SBASiCContainer.TElASiCSignature)Source, ASiCSampleFileName);
			if ((Entry.Signature != null) && (Entry.Signature.Signer != null)) {
				// Reference, Data2 and Payload receive the signer's issuer DN string, serial
				// number and subject key identifier; the XAdES and timestamp overloads fill the
				// same fields from their own sources.
				Reference = Entry.Signature.Signer.Issuer.SaveToDNString();
				Data2 = SBBufferUtils.__Global.CloneArray(Entry.Signature.Signer.SerialNumber);
				Payload = SBBufferUtils.__Global.CloneArray(Entry.Signature.Signer.SubjectKeyIdentifier);
				CreationDate = Entry.Signature.SigningTime;
				// ContentType is stored as the string form that OIDToStr produces.
				ContentType = SBStrUtils.__Global.OIDToStr(SBBufferUtils.__Global.CloneArray(Entry.Signature.ContentType));
				DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Entry.Signature.DigestAlgorithm);
				PolicyHashBytes = SBBufferUtils.__Global.CloneArray(Entry.Signature.SignaturePolicy.PolicyHash.HashValue);
				PolicyHashAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Entry.Signature.SignaturePolicy.PolicyHash.HashAlgorithm);
				SigPolicyIdentifier = SBStrUtils.__Global.OIDToStr(Entry.Signature.SignaturePolicy.PolicyIdentifier);
				// Walks every policy qualifier with the same bounded do-while pattern. When
				// several qualifiers share a type, the last one wins, because each overwrites the
				// fields the earlier one set.
				int i; int j; int last = Entry.Signature.SignaturePolicy.QualifierCount - 1; i = 0;
				if (i <= last) {
					last++;
					do {
						if (Entry.Signature.SignaturePolicy[i].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtURI) { SigPolicyUriText = Entry.Signature.SignaturePolicy[i].URI; }
						else if (Entry.Signature.SignaturePolicy[i].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtUserNotice) {
							PolicyExplicitText = Entry.Signature.SignaturePolicy[i].ExplicitText;
							// PolicyNoticeNumbers is resized to this qualifier's NoticeNumberCount
							// before it is filled, so its length matches the count; with 2 notice
							// numbers, j takes 0 and 1.
							PolicyNoticeNumbers = ValueUtilities.ResizeInts(PolicyNoticeNumbers, Entry.Signature.SignaturePolicy[i].NoticeNumberCount);
							int lastNumber = Entry.Signature.SignaturePolicy[i].NoticeNumberCount - 1; j = 0;
							if (j <= lastNumber) { lastNumber++; do { PolicyNoticeNumbers[j] = Entry.Signature.SignaturePolicy[i][j]; j++; } while (j != lastNumber); }
							PolicyUnOrganization = Entry.Signature.SignaturePolicy[i].Organization;
						}
						i++;
					} while (i != last);
				}
				// True exactly when the CAdES signature carries at least one timestamp.
				ChainValidFlag = Entry.Signature.TimestampCount > 0;
			}
		}
		/// <summary>
		/// Adds XAdES details. The entry's own references join the manifest names collected by the
		/// general overload, then the first X509Data key info supplies certificate identifiers, and
		/// a verifier processor supplies time and policy.
		/// </summary>
		public void AssignSignature(SBASiCContainer.TElASiCXAdESSignature Source, SBASiCContainer.TElASiCXAdESSignatureEntry Entry, string ASiCSampleFileName) {
			AssignSignature((SBASiCContainer.TElASiCSignature)Source, ASiCSampleFileName);
			int i; int last = Entry.ReferenceCount - 1; i = 0;
			// Same duplicate check as the manifest loop, so a file named both in the manifest and
			// by the entry appears once.
			if (i <= last) { last++; do { if (Entry[i].Entry != null && FSignedFiles.IndexOf(Entry[i].Entry.FileName) < 0) { FSignedFiles.Add(Entry[i].Entry.FileName); } i++; } while (i != last); }
			if ((Entry.Verifier != null)
				&& (Entry.Verifier.Signature != null) && (Entry.Verifier.Signature.KeyInfo != null)) {
				// Scans KeyInfo only up to the first TElXMLKeyInfoX509Data. The break stops there
				// even if that element has no issuer serial or SKI, leaving those fields as they
				// were.
				last = Entry.Verifier.Signature.KeyInfo.Count - 1; i = 0;
				if (i <= last) {
					last++;
					do {
						if (Entry.Verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data) {
							SBXMLSec.TElXMLKeyInfoX509Data x509crt = Entry.Verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
							if (x509crt.IssuerSerialCount > 0) {
								// Only index 0 of the issuer-serial list and of the SKI list is
								// read.
								Reference = x509crt[0].SaveToDNString();
								Data2 = SBBufferUtils.__Global.CloneArray(x509crt.get_SerialNumbers(0));
							}
							if (x509crt.SKICount > 0) { Payload = SBBufferUtils.__Global.CloneArray(x509crt.get_SKIs(0)); }
							break;
						}
						i++;
					} while (i != last);
				}
			}
			// Time and policy come only from a TElXAdESVerifier processor; with any other
			// processor, CreationDate and the policy fields stay unchanged.
			if (Entry.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier) {
				CreationDate = (Entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).SigningTime;
				if ((Entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId != null) {
					PolicyHashBytes = SBBufferUtils.__Global.CloneArray((Entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyHash.DigestValue);
					// Unlike the CAdES overload, the policy hash algorithm here is stored as the
					// DigestMethod text, not passed through GetHashAlgorithmName.
					PolicyHashAlgorithmName = (Entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyHash.DigestMethod;
					SigPolicyIdentifier = (Entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyId.Identifier;
					PolicyDescriptionText = (Entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyId.Description;
				}
			}
			// Runs whether or not a verifier or key info was found.
			DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Entry.HashAlgorithm);
		}
		/// <summary>
		/// For a timestamp, only the serial number, time and hash algorithm from TSPInfo are added,
		/// and only when TSPInfo is present.
		/// </summary>
		public void AssignSignature(SBASiCContainer.TElASiCTimestamp Source, string ASiCSampleFileName) {
			AssignSignature((SBASiCContainer.TElASiCSignature)Source, ASiCSampleFileName);
			if (Source.TSPInfo != null) {
				Data2 = SBBufferUtils.__Global.CloneArray(Source.TSPInfo.SerialNumber);
				CreationDate = Source.TSPInfo.Time;
				DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Source.TSPInfo.HashAlgorithm);
			}
		}
		/// <summary>
		/// Claims the nineteen CmsOpt names on top of the base list. A name added here must also be
		/// handled in GetConfigProperty and SetConfigProperty, or those calls fall through to the
		/// base class.
		/// </summary>
		protected internal override bool HasConfigProperty(string name) {
			return base.HasConfigProperty(name) || ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertMessageDigests") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertSigningTime") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertContentType") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGeneralizedTimeFormat") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToMessage") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToAttributes") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptImzagerMIMCompatibility") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptForceSigningCertificateV2Usage") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptAnnexKArchiveTimestampV2Mode") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptDigitPADSSCompatibility") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptCompareRDNAsStrings") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptIgnoreDERReqInArchiveTimestamps") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptSkipEnvContentInfoOnSigArchival") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGenericSigAlgorithmOIDs") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptUsePlainContentForTimestampHashes") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV1") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptCheckATSHashIndexElements") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptDEREncodeContentForATSv2") || ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV3");
		}
		protected internal override string GetConfigProperty(string name) {
			// Reports each CmsOpt name as the formatted bool of IsOptionSet on its bit, with bits
			// in the same order as HasConfigProperty. Unknown names go to the base class.
			if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertMessageDigests")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(1)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertSigningTime")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(2)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertContentType")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(4)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGeneralizedTimeFormat")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(8)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToMessage")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(16)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToAttributes")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(32)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptImzagerMIMCompatibility")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(64)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptForceSigningCertificateV2Usage")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(128)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptAnnexKArchiveTimestampV2Mode")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(256)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptDigitPADSSCompatibility")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(512)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptCompareRDNAsStrings")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(1024)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIgnoreDERReqInArchiveTimestamps")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(2048)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptSkipEnvContentInfoOnSigArchival")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(4096)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGenericSigAlgorithmOIDs")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(8192)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUsePlainContentForTimestampHashes")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(16384)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV1")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(32768)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptCheckATSHashIndexElements")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(65536)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptDEREncodeContentForATSv2")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(131072)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV3")) { return ComponentBase.ValueConverter.Default.FormatBool(IsOptionSet(262144)); }
			else { return base.GetConfigProperty(name); }
		}
		protected internal override void SetConfigProperty(string name, string value) {
			// Parses value as a bool and sets or clears the matching bit through SetOptionFlag.
			// For example, setting CmsOptInsertContentType to a true value ORs 4 into OptionFlags
			// and clears 4 from DisabledOptionFlags.
			if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertMessageDigests")) { SetOptionFlag(1, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertSigningTime")) { SetOptionFlag(2, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptInsertContentType")) { SetOptionFlag(4, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGeneralizedTimeFormat")) { SetOptionFlag(8, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToMessage")) { SetOptionFlag(16, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIncludeCertToAttributes")) { SetOptionFlag(32, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptImzagerMIMCompatibility")) { SetOptionFlag(64, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptForceSigningCertificateV2Usage")) { SetOptionFlag(128, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptAnnexKArchiveTimestampV2Mode")) { SetOptionFlag(256, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptDigitPADSSCompatibility")) { SetOptionFlag(512, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptCompareRDNAsStrings")) { SetOptionFlag(1024, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptIgnoreDERReqInArchiveTimestamps")) { SetOptionFlag(2048, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptSkipEnvContentInfoOnSigArchival")) { SetOptionFlag(4096, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseGenericSigAlgorithmOIDs")) { SetOptionFlag(8192, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUsePlainContentForTimestampHashes")) { SetOptionFlag(16384, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV1")) { SetOptionFlag(32768, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptCheckATSHashIndexElements")) { SetOptionFlag(65536, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptDEREncodeContentForATSv2")) { SetOptionFlag(131072, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else if (ValueUtilities.EqualsIgnoreCase(name, "CmsOptUseATSHashIndexV3")) { SetOptionFlag(262144, ComponentBase.ValueConverter.Default.ParseBoolValue(value)); }
			else { base.SetConfigProperty(name, value); }
		}
		/// <summary>
		/// Clears the base state first, then the fields declared here, leaving them as the
		/// constructor sets them.
		/// </summary>
		public override void ResetState() {
			base.ResetState();
			FSignedFiles.Clear();
			SignatureKind = 0;
			SourceFileName = "";
			ContentType = "";
			OptionFlags = 0;
			DisabledOptionFlags = 0;
		}
		public override CloneableItem NewInstance() {
			return new AsicSignature();
		}
		public override void CopyFrom(CloneableItem source) {
			// Any source that is not an AsicSignature is passed to ThrowInvalidObjectType before a
			// field is read.
			if (!(source is AsicSignature)) { ValueUtilities.ThrowInvalidObjectType(); }
			FSignedFiles.Assign((source as AsicSignature).FSignedFiles);
			SignatureKind = (source as AsicSignature).SignatureKind;
			SourceFileName = (source as AsicSignature).SourceFileName;
			ContentType = (source as AsicSignature).ContentType;
			OptionFlags = (source as AsicSignature).OptionFlags;
			DisabledOptionFlags = (source as AsicSignature).DisabledOptionFlags;
			// The base fields are copied last, after this class's own fields.
			base.CopyFrom(source);
		}
		public int GetSignatureType() {
			// Values outside 1 to 3, including the initial 0, are reported as 0.
			switch (SignatureKind) { case 1: return 1; case 2: return 2; case 3: return 3; default: return 0; }
		}
		public void SetSignatureType(int value) {
			// Only 1, 2 and 3 are accepted, so 0, the value after construction or ResetState,
			// cannot be restored through this method.
			if ((value != 1) && (value != 2) && (value != 3)) { ValueUtilities.ThrowWithCode(16777219, "Unsupported signature type"); }
			SignatureKind = value;
		}
		public void SetLevel(int level) {
			// Accepts 0 to 32 inclusive into the inherited SignatureLevelValue; 33 or -1 goes to
			// ThrowWithCode instead.
			if ((level >= 0) && (level <= 32)) { SignatureLevelValue = level;
			} else { ValueUtilities.ThrowWithCode(16777217, "Unsupported level"); }
		}
		public string GetFileName() {
			return SourceFileName;
		}
		public void SetFileName(string value) {
			SourceFileName = value;
		}
		public string GetSignedFileList() {
			return FSignedFiles.Text;
		}
		public void SetSignedFileList(string value) {
		}
		public string GetContentType() {
			return ContentType;
		}
		public void SetContentType(string value) {
			ContentType = value;
		}
		public bool IsOptionSet(int flag) {
			// True only when every bit of flag is present in OptionFlags, otherwise false; for the
			// single-bit flags used by the config methods, that means the bit is on.
			if ((OptionFlags & flag) == flag) { return true;
			}
			else if ((DisabledOptionFlags & flag) == flag) { return false; } else { return false; }
		}
		/// <summary>
		/// Enabling ORs the bit into OptionFlags and clears it from DisabledOptionFlags; disabling
		/// does the reverse, so through this method a bit never sits in both masks.
		/// </summary>
		public void SetOptionFlag(int flag, bool enabled) {
			if (enabled) { OptionFlags |= flag;
				DisabledOptionFlags &= ~(flag); }
			else { DisabledOptionFlags |= flag; OptionFlags &= ~(flag); }
		}
		/// <summary>
		/// Creates the signed file list up front, since AssignSignature, ResetState and CopyFrom
		/// use it without a null check.
		/// </summary>
		public AsicSignature() { FSignedFiles = new SBStringList.TElStringList();
			SignatureKind = 0;
			SourceFileName = "";
			ContentType = "";
			OptionFlags = 0;
			DisabledOptionFlags = 0; }
		/// <summary>
		/// DisposeAndNull takes an object by reference, and a ref argument must be a variable of
		/// exactly that type. So the list goes through an object local, and whatever the call
		/// leaves there is cast back into FSignedFiles before the base cleanup runs.
		/// </summary>
		public override void DisposeManaged() { object list; list = FSignedFiles; ValueUtilities.DisposeAndNull(ref list); FSignedFiles = (SBStringList.TElStringList)list;
			base.DisposeManaged();
		}

		/// <summary>
		/// These properties forward to the Get and Set methods, so the setter keeps the 1 to 3
		/// check in SetSignatureType.
		/// </summary>
		public int SignatureType
		{
			get {
				AsicSignature self = this; return self.GetSignatureType(); }
			set {
				AsicSignature self = this; self.SetSignatureType(value); }
		}

		public string FileName
		{
			get {
				AsicSignature self = this; return self.GetFileName(); }
			set {
				AsicSignature self = this; self.SetFileName(value); }
		}

		/// <summary>
		/// Read-only: the list changes only through AssignSignature, ResetState and CopyFrom.
		/// </summary>
		public string SignedFileList
		{
			get {
				AsicSignature self = this; return self.GetSignedFileList(); }
		}
	}
}
