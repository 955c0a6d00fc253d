/*
 * Builds and extends the unsigned part of an XAdES signature held in FQualifyingProperties:
 * counter signatures, timestamps, certificate and revocation references, encapsulated values and
 * validation-data containers. It also gathers the certificates, CRLs and OCSP responses that
 * validation needs. Most mutators follow one path: check that the current form and version allow
 * the addition, call EnsureUnsignedSignatureProperties, build a property object, place it with
 * Append, InsertBefore or Replace through the optional formatter, then call
 * ReloadUnsignedSignatureProperties so FXAdESForm and FXAdESVersion match the DOM again.
 * Validation-driven methods run ValidateCertificateAndCollectRevocationInfo, which feeds a
 * certificate validator from a PKI cache that is filled once and grows with whatever the validator
 * used. The Do* helpers resolve references against that cache first, then fall back to the user
 * events, and add anything they get to the cache.
 */
using System;
using SBLists;
using SBX509;
using SBCustomCertStorage;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBOCSPStorage;
using SBCertValidator;
using SBCryptoProv;
using SBTSPClient;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;
using SBXMLSig;
using SBXMLAdES;

namespace SBXMLAdESIntf
{
	/// <summary>
	/// Abstract base for the XAdES processors; GetSignerCertificate tests whether the instance is a
	/// TElXAdESVerifier, so that type derives from this one. The four timestamp entry points are
	/// left abstract, and the one-argument overloads further down forward to them with a null
	/// formatter.
	/// </summary>
	public abstract class TElXAdESProcessor : SBBaseClasses.TSBComponentBase
	{
		protected internal int FIncluded;
		
		/// <summary>
		/// Option bits; only bit 1 is read in this class, and it is passed as a flag to
		/// CertRefs.AddCertificate by the non-extended certificate-reference paths. Defaults to 0.
		/// </summary>
		protected internal int FXAdESOptions;
		
		protected internal TElXMLSignaturePolicyId FPolicyId;
		
		protected internal TElXMLSignatureProductionPlace FProductionPlace;
		
		protected internal TElXMLSignatureProductionPlaceV2 FProductionPlaceV2;
		
		/// <summary>
		/// Its CertifiedRoles are validated and referenced as attribute certificates by the
		/// validation-data methods, and ExtractAllCertificates adds them to the certificate set;
		/// IsEmpty gates all of these steps.
		/// </summary>
		protected internal TElXMLSignerRole FSignerRole;
		
		/// <summary>
		/// A non-empty FProductionPlaceV2 or FSignerRoleV2 makes ReloadUnsignedSignatureProperties
		/// switch FXAdESForm to its extended form.
		/// </summary>
		protected internal TElXMLSignerRoleV2 FSignerRoleV2;
		
		protected internal DateTime FSigningTime;
		
		protected internal TElCustomCertStorage FSigningCertificates;
		
		/// <summary>
		/// Destroy frees FSigningCertificates only when this flag is true; otherwise it only drops
		/// the reference and the storage stays with whoever supplied it.
		/// </summary>
		protected internal bool FOwnSigningCertificates;
		
		protected internal TElXMLQualifyingProperties FQualifyingProperties;
		
		protected internal TElXMLQualifyingPropertiesReferenceList FQualifyingPropertiesReferences;
		
		/// <summary>
		/// Same ownership rule as FOwnSigningCertificates, applied to FQualifyingProperties in
		/// Destroy.
		/// </summary>
		protected internal bool FOwnQualifyingProperties;
		
		/// <summary>
		/// Current form code, recomputed from the DOM by ReloadUnsignedSignatureProperties.
		/// Mutators compare it with XAdESFormGreaterThan and with the values 8 and 16 to refuse
		/// additions that the error text describes as coming from a lower form.
		/// </summary>
		protected internal short FXAdESForm;
		
		/// <summary>
		/// Version code 1 to 4 as used here. It chooses the timestamp class, decides which unsigned
		/// elements may be written or collected, and is raised from 3 to 4 whenever version-4-only
		/// content is written or found on reload.
		/// </summary>
		protected internal short FXAdESVersion;
		
		/// <summary>
		/// The SignedInfo element heads the node set of any timestamp whose ID has bits 1, 2 and 4
		/// all set, and its parent marks where PushAncestorsToFormatter stops walking upward.
		/// </summary>
		protected internal TElXMLDOMElement FSignedInfoElement;
		
		protected internal TElXMLDOMElement FSignatureValueElement;
		
		/// <summary>
		/// Used as a node in timestamp coverage, as a source of certificates in
		/// ExtractAllCertificates and GetSignerCertificate, and as a duplicate filter in
		/// AddValidationDataValues.
		/// </summary>
		protected internal TElXMLKeyInfo FKeyInfo;
		
		/// <summary>
		/// Signed references of the signature. Archive timestamps add coverage for each of them,
		/// and GetUnsignedObjectsForTimestamping uses them to decide which object elements are
		/// already covered.
		/// </summary>
		protected internal TElXMLReferenceList FReferences;
		
		/// <summary>
		/// Declared as object; GetUnsignedObjectsForTimestamping reads it as a TElXMLObjectList.
		/// </summary>
		protected internal object FObjects;

		/// <summary>
		/// Returns an int result code; the single-argument overload further down passes a null
		/// formatter here.
		/// </summary>
		public abstract int AddSignatureTimestamp(TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter);

		public abstract int AddRefsOnlyTimestamp(TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter);

		public abstract int AddSigAndRefsTimestamp(TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter);

		public abstract int AddArchiveTimestamp(TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter);
		
		/// <summary>
		/// Delay in seconds used by AllowGracePeriod; 0 disables the wait.
		/// </summary>
		protected internal int FGracePeriod;
		
		/// <summary>
		/// Copied only onto the validator that ValidateCertificateAndCollectRevocationInfo creates
		/// for itself; an externally assigned validator keeps its own setting.
		/// </summary>
		protected internal bool FOfflineMode;
		
		/// <summary>
		/// Canonicalization applied to version 2, 3 and 4 timestamps; defaults to 1.
		/// </summary>
		protected internal short FTimestampCanonicalizationMethod;
		
		/// <summary>
		/// Added as trusted certificates to whichever validator runs, private or external.
		/// </summary>
		protected internal TElCustomCertStorage FTrustedCertificates;
		
		/// <summary>
		/// Result remembered by GetSignerCertificate so later calls skip the search; ClearPKICache
		/// resets it.
		/// </summary>
		protected internal TElX509Certificate FCachedSignerCertificate;
		
		/// <summary>
		/// Certificates known to this processor: filled once by LoadPKICache and extended by every
		/// resolver and validation run. Freed in Destroy.
		/// </summary>
		protected internal TElMemoryCertStorage FCachedCertificates;
		
		protected internal TElMemoryCRLStorage FCachedCRLs;
		
		protected internal TElOCSPResponseStorage FCachedOCSPResponses;
		
		/// <summary>
		/// Set by LoadPKICache before it extracts anything and cleared by ClearPKICache, so the
		/// cache is filled at most once between clears.
		/// </summary>
		protected internal bool FCacheLoaded;
		
		/// <summary>
		/// FCachedCertifiedRevs and FCachedCertifiedTimes are index-aligned: each entry of Revs is
		/// a certificate, CRL or OCSP storage, and the time at the same index is passed with it to
		/// the validator. FCachedCertifiedNodes is only cleared in this class.
		/// </summary>
		protected internal ArrayList FCachedCertifiedNodes;
		
		protected internal ArrayList FCachedCertifiedRevs;
		
		protected internal DateTime[] FCachedCertifiedTimes;

		/// <summary>
		/// Builds the ordered node set a timestamp covers. TimestampID is a bit mask: bit 1 adds
		/// earlier signature timestamps, bit 2 the V1 reference elements, bit 64 the V2 reference
		/// elements, bit 4 counter signatures, the other timestamps and the value elements, and bit
		/// 32 (version 4 only) the validation-data lists. Only elements placed before Timestamp
		/// qualify. The picks are sorted into document order, and the signature's own elements are
		/// prepended. AddUnsignedPropertiesTimestamp frees the returned set after use.
		/// </summary>
		protected internal TElXMLNodeSet GetUnsignedObjectsForTimestamping(TElXMLUnsignedSignatureProperties UnsignedSigProp, TElXMLGenericTimestamp Timestamp, int TimestampID)
		{
			int i;
			int j;
			// j is the cutoff: with an existing timestamp, only elements whose RelativeIndex is
			// smaller than its own, that is placed before it, are gathered. With no timestamp, as
			// when a new one is being added, int.MaxValue admits every element.
			if ((Timestamp != null) && (Timestamp.XMLElement != null))
			{
				j = Timestamp.XMLElement.RelativeIndex;
			}
			else
			{
				j = int.MaxValue;
			}
			// Temporary list that is sorted, copied into the result and then freed.
			ArrayList arrayList = new ArrayList();
			TElXMLDOMElement elementWithIndex;
			int num;
			// Signature timestamps are collected only for combined IDs. TimestampID 1 alone fails
			// the TimestampID > 1 test, so a plain signature timestamp covers just SignatureValue
			// (prepended at the end), while 3, 65, 7 or 103 include earlier signature timestamps.
			if (((TimestampID & 1) > 0) && (TimestampID > 1))
			{
				// Loop idiom used throughout the file: num starts at Count - 1, the block is
				// skipped when the list is empty, and num is then bumped to Count so the do-while
				// visits indices 0 to Count - 1.
				num = UnsignedSigProp.SignatureTimestamps.Count - 1;
				i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						elementWithIndex = UnsignedSigProp.SignatureTimestamps[i].XMLElement;
						if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
						{
							arrayList.Add(elementWithIndex);
						}
						i++;
					}
					while (i != num);
				}
			}
			if ((TimestampID & 2) > 0)
			{
				elementWithIndex = UnsignedSigProp.CompleteCertificateRefs.XMLElement;
				if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
				{
					arrayList.Add(elementWithIndex);
				}
				elementWithIndex = UnsignedSigProp.CompleteRevocationRefs.XMLElement;
				if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
				{
					arrayList.Add(elementWithIndex);
				}
				// AttributeCertificateRefs and AttributeRevocationRefs are not collected for
				// version 1.
				if (FXAdESVersion != 1)
				{
					elementWithIndex = UnsignedSigProp.AttributeCertificateRefs.XMLElement;
					if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
					{
						arrayList.Add(elementWithIndex);
					}
					elementWithIndex = UnsignedSigProp.AttributeRevocationRefs.XMLElement;
					if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
					{
						arrayList.Add(elementWithIndex);
					}
				}
			}
			// Bit 64 gathers the V2 reference elements. CompleteRevocationRefs and
			// AttributeRevocationRefs have no V2 form here, so they are shared with bit 2.
			if ((TimestampID & 64) > 0)
			{
				elementWithIndex = UnsignedSigProp.CompleteCertificateRefsV2.XMLElement;
				if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
				{
					arrayList.Add(elementWithIndex);
				}
				elementWithIndex = UnsignedSigProp.CompleteRevocationRefs.XMLElement;
				// IndexOf guard: when bits 2 and 64 are both set, as in 103 (64 + 32 + 4 + 2 + 1),
				// the bit-2 branch has already added this element, and the node set must not
				// contain it twice.
				if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j) && (arrayList.IndexOf(elementWithIndex) < 0))
				{
					arrayList.Add(elementWithIndex);
				}
				elementWithIndex = UnsignedSigProp.AttributeCertificateRefsV2.XMLElement;
				if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
				{
					arrayList.Add(elementWithIndex);
				}
				elementWithIndex = UnsignedSigProp.AttributeRevocationRefs.XMLElement;
				if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j) && (arrayList.IndexOf(elementWithIndex) < 0))
				{
					arrayList.Add(elementWithIndex);
				}
			}
			// Bit 4 gathers what an archive-style timestamp covers: counter signatures, every
			// earlier SigAndRefs and RefsOnly timestamp, certificate and revocation values, and
			// earlier archive timestamps.
			if ((TimestampID & 4) > 0)
			{
				num = UnsignedSigProp.CounterSignatures.Count - 1;
				i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						elementWithIndex = UnsignedSigProp.CounterSignatures[i].XMLElement;
						if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
						{
							arrayList.Add(elementWithIndex);
						}
						i++;
					}
					while (i != num);
				}
				num = UnsignedSigProp.SigAndRefsTimestamps.Count - 1;
				i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						elementWithIndex = UnsignedSigProp.SigAndRefsTimestamps[i].XMLElement;
						if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
						{
							arrayList.Add(elementWithIndex);
						}
						i++;
					}
					while (i != num);
				}
				num = UnsignedSigProp.RefsOnlyTimestamps.Count - 1;
				i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						elementWithIndex = UnsignedSigProp.RefsOnlyTimestamps[i].XMLElement;
						if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
						{
							arrayList.Add(elementWithIndex);
						}
						i++;
					}
					while (i != num);
				}
				// V2 reference timestamps are read only when the version is 4.
				if (FXAdESVersion == 4)
				{
					num = UnsignedSigProp.SigAndRefsTimestampsV2.Count - 1;
					i = 0;
					if (i <= num)
					{
						num++;
						do
						{
							elementWithIndex = UnsignedSigProp.SigAndRefsTimestampsV2[i].XMLElement;
							if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
							{
								arrayList.Add(elementWithIndex);
							}
							i++;
						}
						while (i != num);
					}
					num = UnsignedSigProp.RefsOnlyTimestampsV2.Count - 1;
					i = 0;
					if (i <= num)
					{
						num++;
						do
						{
							elementWithIndex = UnsignedSigProp.RefsOnlyTimestampsV2[i].XMLElement;
							if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
							{
								arrayList.Add(elementWithIndex);
							}
							i++;
						}
						while (i != num);
					}
				}
				elementWithIndex = UnsignedSigProp.CertificateValues.XMLElement;
				if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
				{
					arrayList.Add(elementWithIndex);
				}
				elementWithIndex = UnsignedSigProp.RevocationValues.XMLElement;
				if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
				{
					arrayList.Add(elementWithIndex);
				}
				// The attribute authority and attribute revocation value elements are collected
				// only for versions 3 and 4.
				if ((FXAdESVersion == 3) || (FXAdESVersion == 4))
				{
					elementWithIndex = UnsignedSigProp.AttrAuthoritiesCertValues.XMLElement;
					if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
					{
						arrayList.Add(elementWithIndex);
					}
					elementWithIndex = UnsignedSigProp.AttributeRevocationValues.XMLElement;
					if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
					{
						arrayList.Add(elementWithIndex);
					}
				}
				num = UnsignedSigProp.ArchiveTimestamps.Count - 1;
				i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						elementWithIndex = UnsignedSigProp.ArchiveTimestamps[i].XMLElement;
						if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
						{
							arrayList.Add(elementWithIndex);
						}
						i++;
					}
					while (i != num);
				}
				// Bit 32, which 103 carries, adds the version-4 validation-data containers and
				// earlier ArchiveTimestampsV141 entries.
				if ((FXAdESVersion == 4) && ((TimestampID & 32) > 0))
				{
					num = UnsignedSigProp.TimeStampValidationDataList.Count - 1;
					i = 0;
					if (i <= num)
					{
						num++;
						do
						{
							elementWithIndex = UnsignedSigProp.TimeStampValidationDataList[i].XMLElement;
							if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
							{
								arrayList.Add(elementWithIndex);
							}
							i++;
						}
						while (i != num);
					}
					num = UnsignedSigProp.AnyValidationDataList.Count - 1;
					i = 0;
					if (i <= num)
					{
						num++;
						do
						{
							elementWithIndex = UnsignedSigProp.AnyValidationDataList[i].XMLElement;
							if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
							{
								arrayList.Add(elementWithIndex);
							}
							i++;
						}
						while (i != num);
					}
					num = UnsignedSigProp.ArchiveTimestampsV141.Count - 1;
					i = 0;
					if (i <= num)
					{
						num++;
						do
						{
							elementWithIndex = UnsignedSigProp.ArchiveTimestampsV141[i].XMLElement;
							if ((elementWithIndex != null) && (elementWithIndex.RelativeIndex < j))
							{
								arrayList.Add(elementWithIndex);
							}
							i++;
						}
						while (i != num);
					}
				}
			}
			// The groups above were gathered type by type, so sorting by RelativeIndex restores
			// document order; a CertificateValues element that precedes a counter signature in the
			// XML ends up first although counter signatures were collected earlier.
			arrayList.Sort(new TXMLElementSortByRelativeIndex());
			TElXMLNodeSet result = new TElXMLNodeSet(false);
			num = arrayList.Count - 1;
			i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					result.Add(arrayList[i] as TElXMLDOMElement);
					i++;
				}
				while (i != num);
			}
			object temp = arrayList;
			// The temporary list is freed; its entries have already been added to result.
			SBUtils.__Global.FreeAndNil(ref temp);
			arrayList = (ArrayList) temp;
			// When bits 1, 2 and 4 are all set (7 or 103) the timestamp also covers the signature
			// itself, so SignedInfo goes first.
			if ((TimestampID & 7) == 7)
			{
				result.Insert(0, FSignedInfoElement);
				// Version 1 order, traced: SignedInfo at 0, SignatureValue at 1, then
				// SignedDataObjectProperties and SignedSignatureProperties are each inserted at 1,
				// pushing the others right. The final order is SignedInfo,
				// SignedSignatureProperties, SignedDataObjectProperties, SignatureValue, then the
				// sorted unsigned elements.
				if (FXAdESVersion == 1)
				{
					result.Insert(1, FSignatureValueElement);
					if (FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement != null)
					{
						result.Insert(1, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement);
					}
					if (FQualifyingProperties.SignedProperties.SignedSignatureProperties.XMLElement != null)
					{
						result.Insert(1, FQualifyingProperties.SignedProperties.SignedSignatureProperties.XMLElement);
					}
				}
				else
				{
					// Later versions: SignedInfo, SignatureValue, KeyInfo when present, the sorted
					// unsigned elements, and finally qualifying object elements appended at the
					// end.
					result.Insert(1, FSignatureValueElement);
					if ((FKeyInfo != null) && (FKeyInfo.XMLElement != null))
					{
						result.Insert(2, FKeyInfo.XMLElement);
					}
					TElXMLObjectList objectList = null;
					if ((FObjects is TElXMLObjectList)) {
						objectList = FObjects as TElXMLObjectList;
					}
					num = objectList.Count - 1;
					i = 0;
					if (i <= num)
					{
						num++;
						do
						{
							// The object element that contains QualifyingProperties is skipped.
							if (FQualifyingProperties.XMLElement.ParentNode == objectList[i].XMLElement){
								;
							}
							else if (((FXAdESVersion == 4) && ((TimestampID & 32) > 0)))
							{
								result.Add(objectList[i].XMLElement);
							}
							else
							{
								// An object counts as referenced when a reference's URINode is its
								// element, or its non-empty ID matches a same-document URI, e.g.
								// ID obj1 against URI #obj1. j can serve as the reference index
								// here because the cutoff test is no longer needed.
								bool skip = false;
								int i2 = FReferences.Count - 1;
								j = 0;
								if (j <= i2)
								{
									i2++;
									do
									{
										if ((FReferences[j].URINode == objectList[i].XMLElement) || (objectList[i].ID != null) && (objectList[i].ID.Length > 0) && (FReferences[j].URI == ("#" + objectList[i].ID)))
										{
											skip = true;
											break;
										}
										j++;
									}
									while (j != i2);
								}
								if (!skip)
								{
									result.Add(objectList[i].XMLElement);
								}
							}
							i++;
						}
						while (i != num);
					}
				}
			}
			else
			{
				// Without the full 1-2-4 combination only SignatureValue is prepended, and only
				// when bit 1 is set. TimestampID 3 yields SignatureValue, then earlier signature
				// timestamps and the V1 reference elements; 64 alone yields just the V2 reference
				// elements.
				if ((TimestampID & 1) > 0)
				{
					result.Insert(0, FSignatureValueElement);
				}
			}
			return result;
		}

		/// <summary>
		/// Creates one timestamp of the kind selected by TimestampID over the node set from
		/// GetUnsignedObjectsForTimestamping, obtains a token through the TSP client and stores the
		/// property in UnsignedSignatureProperties. Returns 0 on success, or the nonzero code from
		/// the timestamp object's Timestamp call, in which case nothing is inserted and the
		/// properties are not reloaded.
		/// </summary>
		protected internal int AddUnsignedPropertiesTimestamp(TElCustomTSPClient ATSPClient, int TimestampID, TElXMLCustomFormatter Formatter)
		{
			int result = 0;
			TElXMLTimestamp timestamp;
			TElXMLTimestamp_v1_2_2 timestamp_v1_2_2;
			TElXMLGenericTimestamp genericTimestamp;
			TElXMLHashDataInfo xMLHashDataInfo;
			TElXMLInclude xMLInclude;
			TElXMLNodeSet referenceElements;
			TElXMLDOMElement insertBefore;
			TElXMLDOMNode node;
			string text;
			string name = null;
			int num;
			int num2 = 0;
			// A plain signature timestamp (ID 1) is refused once the form is 8 or 16, or a form
			// above 5 that already holds a SigAndRefs timestamp of either generation; the error
			// text calls this adding a lower-form property to a higher-form signature.
			if ((TimestampID == 1) && ((FXAdESForm == 8) || (FXAdESForm == 16) || (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && 
				((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || 
				 (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0)))))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			// Reference-level timestamps (2, 3 and their V2 codes 64, 65) are refused only for
			// forms 8 and 16.
			if ((((TimestampID == 2) || (TimestampID == 64)) || (TimestampID == 3) || 
				 (TimestampID == 65)) && ((FXAdESForm == 8) || (FXAdESForm == 16)))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			// The containers are created first, so the position search below always has an
			// UnsignedSignatureProperties element to scan.
			EnsureUnsignedSignatureProperties(Formatter);
			// ID remapping: 7 becomes 103 (adding bits 32 and 64) for version 4 or an extended
			// form, and on an extended form 2 becomes 64 and 3 becomes 65. A SigAndRefs request
			// (3) on an extended form is therefore built as SigAndRefsTimeStampV2 over the V2
			// reference elements.
			if ((TimestampID == 7) && ((FXAdESVersion == 4) || (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))))
			{
				TimestampID = 103;
			}
			if ((SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm)) && (TimestampID == 2))
			{
				TimestampID = 64;
			}
			if ((SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm)) && (TimestampID == 3))
			{
				TimestampID = 65;
			}
			// The remapped IDs are read by version-4 branches, so the version is raised before the
			// node set is built and before the timestamp class is chosen.
			if ((TimestampID == 103) || (TimestampID == 64) || (TimestampID == 65))
			{
				FXAdESVersion = 4;
			}
			referenceElements = GetUnsignedObjectsForTimestamping(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties, null, TimestampID);
			// Element name per ID; 7 and 103 share ArchiveTimeStamp and differ in the node set
			// they cover and, for version 4, in the constructor used.
			switch (TimestampID)
			{
				case 1:
				{
					name = "SignatureTimeStamp";
					break;
				}
				case 2:
				{
					name = "RefsOnlyTimeStamp";
					break;
				}
				case 3:
				{
					name = "SigAndRefsTimeStamp";
					break;
				}
				case 7:
				{
					name = "ArchiveTimeStamp";
					break;
				}
				case 103:
				{
					name = "ArchiveTimeStamp";
					break;
				}
				case 64:
				{
					name = "RefsOnlyTimeStampV2";
					break;
				}
				case 65:
				{
					name = "SigAndRefsTimeStampV2";
					break;
				}
			}
			// insertBefore stays null when no later property exists, and the timestamp is then
			// appended.
			insertBefore = null;
			switch (TimestampID)
			{
				// A signature timestamp goes before the first element child whose name is not
				// listed, that is after counter signatures, the policy store, validation data and
				// earlier signature timestamps.
				case 1:
				{
					node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
					if (node != null)
					{
						node = node.FirstChild;
						while (node != null)
						{
							// Only element nodes (type 1) are compared; whitespace text and other
							// nodes are stepped over.
							if (node.NodeType == 1)
							{
								text = node.LocalName;
								if ((text != "CounterSignature") && (text != "SignaturePolicyStore") && (text != "SignatureTimeStamp") && 
									(text != "TimeStampValidationData") && (text != "AnyValidationData"))
								{
									insertBefore = node as TElXMLDOMElement;
									break;
								}
							}
							node = node.NextSibling;
						}
					}
					break;
				}
				// Reference timestamps may also follow earlier reference timestamps and the V1
				// reference elements they cover.
				case 2:
				case 3:
				{
					node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
					if (node != null)
					{
						node = node.FirstChild;
						while (node != null)
						{
							if (node.NodeType == 1)
							{
								text = node.LocalName;
								if ((text != "CounterSignature") && (text != "SignaturePolicyStore") && (text != "TimeStampValidationData") && 
									(text != "AnyValidationData") && (text != "SignatureTimeStamp") && (text != "RefsOnlyTimeStamp") && 
									(text != "SigAndRefsTimeStamp") && (text != "CompleteCertificateRefs") && (text != "CompleteRevocationRefs") && 
									(text != "AttributeCertificateRefs") && (text != "AttributeRevocationRefs"))
								{
									insertBefore = node as TElXMLDOMElement;
									break;
								}
							}
							node = node.NextSibling;
						}
					}
					break;
				}
				// V2 reference timestamps additionally step past V2 reference timestamps and the
				// V2 reference elements.
				case 64:
				case 65:
				{
					node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
					if (node != null)
					{
						node = node.FirstChild;
						while (node != null)
						{
							if (node.NodeType == 1)
							{
								text = node.LocalName;
								if ((text != "CounterSignature") && (text != "SignaturePolicyStore") && 
									(text != "TimeStampValidationData") && (text != "AnyValidationData") && 
									(text != "SignatureTimeStamp") && (text != "RefsOnlyTimeStamp") && (text != "SigAndRefsTimeStamp") && 
									(text != "RefsOnlyTimeStampV2") && (text != "SigAndRefsTimeStampV2") && 
									(text != "CompleteCertificateRefs") && (text != "CompleteCertificateRefsV2") && 
									(text != "CompleteRevocationRefs") && (text != "AttributeCertificateRefs") && 
									(text != "AttributeCertificateRefsV2") && (text != "AttributeRevocationRefs"))
								{
									insertBefore = node as TElXMLDOMElement;
									break;
								}
							}
							node = node.NextSibling;
						}
					}
					break;
				}
			}
			try
			{
				// The timestamp object depends on the version: 1 collects HashDataInfo entries, 2
				// collects Include entries, and 3 or 4 use TElXMLGenericTimestamp with the TSP
				// client and crypto manager attached.
				switch (FXAdESVersion)
				{
					case 1:
					{
						timestamp = new TElXMLTimestamp(FXAdESVersion, name);
						try
						{
							// Version 1 keeps ID 7 unchanged, so an archive timestamp here first
							// gets one HashDataInfo per signed reference, with that reference's
							// transforms (via CloneTransforms), URI, data and node.
							if (TimestampID == 7)
							{
								num = FReferences.Count - 1;
								num2 = 0;
								if (num2 <= num)
								{
									num++;
									do
									{
										xMLHashDataInfo = new TElXMLHashDataInfo(FXAdESVersion);
										// The entry's own TransformChain is freed before the
										// assignment below replaces it.
										xMLHashDataInfo.TransformChain.Free();
										xMLHashDataInfo.TransformChain = FReferences[num2].TransformChain.CloneTransforms(SBXMLAdES.__Global.GetXAdESNamespaceURI(FXAdESVersion));
										xMLHashDataInfo.URI = FReferences[num2].URI;
										xMLHashDataInfo.URIData = FReferences[num2].URIData;
										xMLHashDataInfo.URINode = FReferences[num2].URINode;
										timestamp.HashDataInfos.Add(xMLHashDataInfo);
										num2++;
									}
									while (num2 != num);
								}
							}
							num = referenceElements.Count - 1;
							num2 = 0;
							if (num2 <= num)
							{
								num++;
								do
								{
									// Each covered element must be addressable by URI; an element
									// without an Id gets id- followed by a number from
									// SBRndGenerate with bound 2147483647, e.g. id-12345, written
									// into the document itself.
									xMLHashDataInfo = new TElXMLHashDataInfo(FXAdESVersion);
									TElXMLDOMElement node2 = referenceElements[num2] as TElXMLDOMElement;
									if ((node2["Id"] == null) || (node2["Id"].Length == 0))
									{
										node2["Id"] = "id-" + SBStrUtils.__Global.IntToStr((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
									}
									xMLHashDataInfo.URI = "#" + node2["Id"];
									xMLHashDataInfo.URINode = node2;
									timestamp.HashDataInfos.Add(xMLHashDataInfo);
									num2++;
								}
								while (num2 != num);
							}
							// A nonzero code returns at once; the finally blocks still free the
							// timestamp object and the node set, but nothing is inserted and no
							// reload runs.
							num = timestamp.Timestamp(ATSPClient, FCryptoProviderManager, null);
							if (num != 0)
							{
								return num;
							}
							if (insertBefore != null)
							{
								InsertBeforeUnsignedSignatureProperty(timestamp, insertBefore, Formatter);
							}
							else
							{
								AppendUnsignedSignatureProperty(timestamp, Formatter);
							}
						}
						finally
						{
							object temp3 = timestamp;
							SBUtils.__Global.FreeAndNil(ref temp3);
							timestamp = (TElXMLTimestamp) temp3;
						}
						break;
					}
					case 2:
					{
						timestamp_v1_2_2 = new TElXMLTimestamp_v1_2_2(FXAdESVersion, name);
						try
						{
							// Version 2 timestamps carry the processor-wide canonicalization
							// setting.
							timestamp_v1_2_2.CanonicalizationMethod = FTimestampCanonicalizationMethod;
							if (TimestampID == 7)
							{
								num = FReferences.Count - 1;
								num2 = 0;
								if (num2 <= num)
								{
									num++;
									do
									{
										// For version 2, archive coverage of a signed reference is
										// an Include with ReferencedData set, pointing at # plus
										// the reference ID and linked to the reference object.
										xMLInclude = new TElXMLInclude(FXAdESVersion);
										xMLInclude.ReferencedData = true;
										xMLInclude.URI = "#" + FReferences[num2].ID;
										xMLInclude.URIReference = FReferences[num2];
										timestamp_v1_2_2.Includes.Add(xMLInclude);
										num2++;
									}
									while (num2 != num);
								}
							}
							num = referenceElements.Count - 1;
							num2 = 0;
							if (num2 <= num)
							{
								num++;
								do
								{
									xMLInclude = new TElXMLInclude(FXAdESVersion);
									TElXMLDOMElement node3 = referenceElements[num2] as TElXMLDOMElement;
									if ((node3["Id"] == null) || (node3["Id"].Length == 0))
									{
										node3["Id"] = "id-" + SBStrUtils.__Global.IntToStr((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647u));
									}
									xMLInclude.URI = "#" + node3["Id"];
									xMLInclude.URINode = node3;
									timestamp_v1_2_2.Includes.Add(xMLInclude);
									num2++;
								}
								while (num2 != num);
							}
							num = timestamp_v1_2_2.Timestamp(ATSPClient, FCryptoProviderManager, null);
							if (num != 0)
							{
								return num;
							}
							if (insertBefore != null)
							{
								InsertBeforeUnsignedSignatureProperty(timestamp_v1_2_2, insertBefore, Formatter);
							}
							else
							{
								AppendUnsignedSignatureProperty(timestamp_v1_2_2, Formatter);
							}
						}
						finally
						{
							object temp4 = timestamp_v1_2_2;
							SBUtils.__Global.FreeAndNil(ref temp4);
							timestamp_v1_2_2 = (TElXMLTimestamp_v1_2_2) temp4;
						}
						break;
					}
					case 3:
					case 4:
					{
						// Version 4 archive (7 or 103) and V2 reference timestamps use the
						// three-argument constructor with true; every other generic timestamp
						// takes the current version.
						if ((FXAdESVersion == 4) && ((((TimestampID & 7) == 7) || (TimestampID == 64)) || (TimestampID == 65)))
						{
							genericTimestamp = new TElXMLGenericTimestamp(4, name, true);
						}
						else
						{
							genericTimestamp = new TElXMLGenericTimestamp(FXAdESVersion, name);
						}
						try
						{
							genericTimestamp.CryptoProviderManager = FCryptoProviderManager;
							genericTimestamp.TSPClients.Add(ATSPClient);
							genericTimestamp.CanonicalizationMethod = FTimestampCanonicalizationMethod;
							// (TimestampID & 7) == 7 holds for both 7 and 103; signed references
							// are added before the node set elements.
							if ((TimestampID & 7) == 7)
							{
								num = FReferences.Count - 1;
								num2 = 0;
								if (num2 <= num)
								{
									num++;
									do
									{
										genericTimestamp.AddTimestampData(FReferences[num2]);
										num2++;
									}
									while (num2 != num);
								}
							}
							num = referenceElements.Count - 1;
							num2 = 0;
							if (num2 <= num)
							{
								num++;
								do
								{
									genericTimestamp.AddTimestampData(referenceElements[num2]);
									num2++;
								}
								while (num2 != num);
							}
							// The TSP client and crypto manager were attached above, so this
							// Timestamp call takes no arguments.
							num = genericTimestamp.Timestamp();
							if (num != 0)
							{
								return num;
							}
							if (insertBefore != null)
							{
								InsertBeforeUnsignedSignatureProperty(genericTimestamp, insertBefore, Formatter);
							}
							else
							{
								AppendUnsignedSignatureProperty(genericTimestamp, Formatter);
							}
						}
						finally
						{
							object temp5 = genericTimestamp;
							SBUtils.__Global.FreeAndNil(ref temp5);
							genericTimestamp = (TElXMLGenericTimestamp) temp5;
						}
						break;
					}
				}
			}
			finally
			{
				// The node set and element name are released whether the timestamp succeeded,
				// returned a code, or threw.
				object temp5 = referenceElements;
				SBUtils.__Global.FreeAndNil(ref temp5);
				referenceElements = (TElXMLNodeSet) temp5;
				SBUtils.__Global.ReleaseString(ref name);
			}
			// Reload runs only after a successful insert so FXAdESForm and FXAdESVersion reflect
			// the new timestamp.
			ReloadUnsignedSignatureProperties();
			return result;
		}

		/// <summary>
		/// Frees every storage held in FCachedCertifiedRevs, then empties both lists and the time
		/// array so all three stay index-aligned. Entries of FCachedCertifiedNodes are removed but
		/// not freed.
		/// </summary>
		protected internal void ClearCertifiedCache()
		{
			object item;
			int i2;
			int i3 = FCachedCertifiedRevs.Count - 1;
			i2 = 0;
			if (i2 <= i3)
			{
				i3++;
				do
				{
					item = FCachedCertifiedRevs[i2];
					// The slot is cleared before the object is freed, so the list does not hold a
					// freed object.
					FCachedCertifiedRevs[i2] = null;
					object temp3 = item;
					SBUtils.__Global.FreeAndNil(ref temp3);
					item = temp3;
					i2++;
				}
				while (i2 != i3);
			}
			FCachedCertifiedRevs.Clear();
			FCachedCertifiedNodes.Clear();
			SBUtils.__Global.SetLength(ref FCachedCertifiedTimes, 0);
		}
		
		/// <summary>
		/// Moment validation is evaluated for; DateTime.MinValue by default. A given certified time
		/// replaces it when that time is set and not later than this moment.
		/// </summary>
		protected internal DateTime FValidationMoment;
		
		/// <summary>
		/// Passed straight to the validator's Validate call.
		/// </summary>
		protected internal bool FForceCompleteChainValidation;
		
		/// <summary>
		/// When true, a non-valid certificate does not stop the validation-data methods, some
		/// validator exceptions are swallowed, and the privately created validator is configured
		/// more permissively.
		/// </summary>
		protected internal bool FIgnoreChainValidationErrors;
		
		/// <summary>
		/// Application-supplied validator; when set it is used as is and never freed here.
		/// </summary>
		protected internal TElX509CertificateValidator FCertificateValidator;
		
		/// <summary>
		/// Validity and reason bits of the latest validation; the multi-certificate methods merge
		/// them into the worst result seen.
		/// </summary>
		protected internal TSBCertificateValidity FLastCertificateValidity;
		
		protected internal int FLastCertificateValidityReason;
		
		/// <summary>
		/// Invoked through DoBeforeSaveUnsignedProperty before each append, insert or replace of an
		/// unsigned property.
		/// </summary>
		protected internal TSBXAdESBeforeSaveUnsignedPropertyEvent FOnBeforeSaveUnsignedProperty;
		
		protected internal TSBXAdESBeforeCertificateValidateEvent FOnBeforeCertificateValidate;
		
		protected internal TSBXAdESAfterCertificateValidateEvent FOnAfterCertificateValidate;
		
		/// <summary>
		/// Asked by DoCertificateNeeded after the cache lookup misses.
		/// </summary>
		protected internal TSBXAdESCertificateNeededEvent FOnCertificateNeeded;
		
		/// <summary>
		/// The store events let the application supply a URI for each certificate, CRL or OCSP
		/// response written into references; without a handler the URI stays empty.
		/// </summary>
		protected internal TSBXAdESStoreCertificateEvent FOnStoreCertificate;
		
		protected internal TSBXAdESStoreCRLEvent FOnStoreCRL;
		
		protected internal TSBXAdESStoreOCSPResponseEvent FOnStoreOCSPResponse;
		
		/// <summary>
		/// The retrieve events are asked after the cache misses; their result must match the
		/// reference or an error is thrown.
		/// </summary>
		protected internal TSBXAdESRetrieveCertificateEvent FOnRetrieveCertificate;
		
		protected internal TSBXAdESRetrieveCertificateV2Event FOnRetrieveCertificateV2;
		
		protected internal TSBXAdESRetrieveCRLEvent FOnRetrieveCRL;
		
		protected internal TSBXAdESRetrieveOCSPResponseEvent FOnRetrieveOCSPResponse;
		
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		
		/// <summary>
		/// Fills the PKI cache once from the signature's own data. The flag is set before
		/// extraction because ExtractAllCertificates, ExtractAllCRLs and ExtractAllOCSPResponses
		/// resolve references through the Do* helpers, which call LoadPKICache again; the early
		/// return ends that recursion.
		/// </summary>
		protected internal virtual void LoadPKICache()
		{
			if (FCacheLoaded){
				return;
			}
			FCacheLoaded = true;
			ExtractAllCertificates(FCachedCertificates);
			ExtractAllCRLs(FCachedCRLs);
			ExtractAllOCSPResponses(FCachedOCSPResponses);
		}

		protected internal TSBXAdESValidity AddTimestampValidationData(ArrayList TSPInfos, string URI, TElXMLCustomFormatter Formatter)
		{
			// Defaults: certificates, CRLs and OCSP responses are included, and no duplicates are
			// allowed.
			var result = this.AddTimestampValidationData(TSPInfos, URI, true, true, true, false, false, false, Formatter);
			return result;
		}

		/// <summary>
		/// Validates the signer certificate of each TSP info, collects the chain certificates and
		/// revocation data the validator used, drops items already present in the signature unless
		/// duplicates are allowed, and writes the rest as one TimeStampValidationData property.
		/// Returns the worst validity seen; with FIgnoreChainValidationErrors false it returns at
		/// the first non-valid result without writing anything.
		/// </summary>
		protected internal TSBXAdESValidity AddTimestampValidationData(ArrayList TSPInfos, string URI, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication, TElXMLCustomFormatter Formatter)
		{
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
			TElClientTSPInfo tspInfo;
			TElMemoryCertStorage allCertificates;
			TElMemoryCertStorage tempStorage;
			TElMemoryCertStorage existingCerts;
			TElMemoryCRLStorage CRLsLocal;
			TElMemoryCRLStorage tempCRLStorage;
			ArrayList OCSPResponsesLocal;
			TElOCSPResponseStorage tempOCSPStorage;
			int i;
			int i2;
			int i3;
			TSBXAdESValidity result;
			TSBCertificateValidity lastCertificateValidityLocal;
			int lastCertificateValidityReasonLocal;
			TSBXAdESValidity xAdESValidityLocal;
			// A null list yields xsvInvalid without touching the document.
			if (TSPInfos == null)
			{
				result = TSBXAdESValidity.xsvInvalid;
				return result;
			}
			if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			result = TSBXAdESValidity.xsvValid;
			LoadPKICache();
			// allCertificates is always created because each token's certificates must reach the
			// validator. tempStorage aliases it only when certificates are to be written, so with
			// IncludeCerts false the certificates help validation but the final call receives
			// null.
			allCertificates = new TElMemoryCertStorage(null);
			tempStorage = null;
			CRLsLocal = null;
			OCSPResponsesLocal = null;
			if (IncludeCerts)
			{
				tempStorage = allCertificates;
			}
			// A null CRL or OCSP container tells ValidateCertificateAndCollectRevocationInfo not
			// to collect that kind.
			if (IncludeCRLs)
			{
				CRLsLocal = new TElMemoryCRLStorage();
			}
			if (IncludeOCSPResponses)
			{
				OCSPResponsesLocal = new ArrayList();
			}
			try
			{
				i2 = TSPInfos.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						// The token's embedded certificates are added first so chain building can
						// use them; IndexOf keeps each certificate once across tokens.
						tspInfo = TSPInfos[i] as TElClientTSPInfo;
						int i4 = tspInfo.Certificates.Count - 1;
						i3 = 0;
						if (i3 <= i4)
						{
							i4++;
							do
							{
								if (allCertificates.IndexOf(tspInfo.Certificates[i3]) < 0)
								{
									allCertificates.Add(tspInfo.Certificates[i3], true);
								}
								i3++;
							}
							while (i3 != i4);
						}
						// ValidateCertificateAndCollectRevocationInfo overwrites
						// FLastCertificateValidity and its reason, so the previous values are kept
						// here and merged afterwards: the worst validity survives and reason bits
						// are ORed, e.g. reasons 1 and 4 combine to 5.
						lastCertificateValidityLocal = FLastCertificateValidity;
						lastCertificateValidityReasonLocal = FLastCertificateValidityReason;
						xAdESValidityLocal = ValidateCertificateAndCollectRevocationInfo(tspInfo.GetSignerCertificate(), FValidationMoment, allCertificates, CRLsLocal, OCSPResponsesLocal);
						// Combining rule: xsvIncomplete only downgrades a valid total, xsvInvalid
						// always wins, and a valid item leaves the total unchanged. Valid,
						// incomplete, valid gives incomplete; incomplete, invalid, incomplete
						// gives invalid.
						if ((xAdESValidityLocal == TSBXAdESValidity.xsvIncomplete) && (result == TSBXAdESValidity.xsvValid))
						{
							result = TSBXAdESValidity.xsvIncomplete;
						}
						else if (xAdESValidityLocal == TSBXAdESValidity.xsvInvalid)
						{
							result = TSBXAdESValidity.xsvInvalid;
						}
						// Unless errors are ignored, the first non-valid result returns here; the
						// finally block still frees the temporary collections.
						if ((result != TSBXAdESValidity.xsvValid) && !FIgnoreChainValidationErrors)
						{
							return result;
						}
						FLastCertificateValidity = __Global.ChooseWorstCertificateValidity(FLastCertificateValidity, lastCertificateValidityLocal);
						FLastCertificateValidityReason |= lastCertificateValidityReasonLocal;
						// The token's signer certificate is removed from the collected set, so it
						// is not written into the validation data.
						i3 = allCertificates.IndexOf(tspInfo.GetSignerCertificate());
						if (i3 >= 0)
						{
							allCertificates.Remove(i3);
						}
						i++;
					}
					while (i != i2);
				}
				// Certificates already present anywhere in the signature, as reported by
				// ExtractAllCertificates, are dropped.
				if (!AllowCertsDuplication && (tempStorage != null) && (tempStorage.Count > 0))
				{
					existingCerts = new TElMemoryCertStorage(null);
					try
					{
						ExtractAllCertificates(existingCerts);
						i3 = 0;
						// Backward scan: with 3 entries i runs 2, 1, 0 and stops when it reaches
						// i3 = -1, so removing index i never shifts an entry still to be visited.
						i = tempStorage.Count - 1;
						if (i >= i3)
						{
							i3--;
							do
							{
								if (existingCerts.IsPresent(tempStorage[i]))
								{
									tempStorage.Remove(i);
								}
								i--;
							}
							while (i != i3);
						}
					}
					finally
					{
						object temp = existingCerts;
						SBUtils.__Global.FreeAndNil(ref temp);
						existingCerts = (TElMemoryCertStorage) temp;
					}
				}
				if (!AllowCRLsDuplication && (CRLsLocal != null) && (CRLsLocal.Count > 0))
				{
					tempCRLStorage = new TElMemoryCRLStorage();
					try
					{
						ExtractAllCRLs(tempCRLStorage);
						i3 = 0;
						i = CRLsLocal.Count - 1;
						if (i >= i3)
						{
							i3--;
							do
							{
								if (tempCRLStorage.IndexOf(CRLsLocal[i]) >= 0)
								{
									CRLsLocal.Remove(i);
								}
								i--;
							}
							while (i != i3);
						}
					}
					finally
					{
						object temp = tempCRLStorage;
						SBUtils.__Global.FreeAndNil(ref temp);
						tempCRLStorage = (TElMemoryCRLStorage) temp;
					}
				}
				if (!AllowOCSPResponsesDuplication && (OCSPResponsesLocal != null) && (OCSPResponsesLocal.Count > 0))
				{
					tempOCSPStorage = new TElOCSPResponseStorage();
					try
					{
						ExtractAllOCSPResponses(tempOCSPStorage);
						i3 = 0;
						i = OCSPResponsesLocal.Count - 1;
						if (i >= i3)
						{
							i3--;
							do
							{
								// OCSP duplicates are detected with IndexOfSameResponse; a removed
								// response is freed because this list holds its own copies.
								if (tempOCSPStorage.IndexOfSameResponse(OCSPResponsesLocal[i] as TElOCSPResponse) >= 0)
								{
									(OCSPResponsesLocal[i] as TElOCSPResponse).Free();
									OCSPResponsesLocal[i] = null;
									OCSPResponsesLocal.RemoveAt(i);
								}
								i--;
							}
							while (i != i3);
						}
					}
					finally
					{
						object temp = tempOCSPStorage;
						SBUtils.__Global.FreeAndNil(ref temp);
						tempOCSPStorage = (TElOCSPResponseStorage) temp;
					}
				}
				// Writes the filtered data; that overload returns without change when all three
				// collections are null or empty.
				AddTimestampValidationData(tempStorage, CRLsLocal, OCSPResponsesLocal, URI, Formatter);
			}
			finally
			{
				// OCSP entries are freed one by one before the list itself, since the list holds
				// its own objects; the CRL and certificate storages are freed whole.
				if (OCSPResponsesLocal != null)
				{
					i2 = OCSPResponsesLocal.Count - 1;
					i = 0;
					if (i <= i2)
					{
						i2++;
						do
						{
							(OCSPResponsesLocal[i] as TElOCSPResponse).Free();
							OCSPResponsesLocal[i] = null;
							i++;
						}
						while (i != i2);
					}
					OCSPResponsesLocal.Clear();
				}
				object temp = OCSPResponsesLocal;
				SBUtils.__Global.FreeAndNil(ref temp);
				OCSPResponsesLocal = (ArrayList) temp;
				temp = CRLsLocal;
				SBUtils.__Global.FreeAndNil(ref temp);
				CRLsLocal = (TElMemoryCRLStorage) temp;
				temp = allCertificates;
				SBUtils.__Global.FreeAndNil(ref temp);
				allCertificates = (TElMemoryCertStorage) temp;
			}
			return result;
		}
		
		public TSBXAdESValidity AddTimestampValidationData()
		{
			// No formatter; same defaults as the formatter overload below.
			TSBXAdESValidity result = this.AddTimestampValidationData(true, true, true, false, false, false, null);
			return result;
		}
		
		public TSBXAdESValidity AddTimestampValidationData(TElXMLCustomFormatter Formatter)
		{
			TSBXAdESValidity result = this.AddTimestampValidationData(true, true, true, false, false, false, Formatter);
			return result;
		}
		
		/// <summary>
		/// Details bits: 1 certificates, 2 CRLs, 4 OCSP responses, and 8, 16 and 32 allow
		/// duplicates of each. For example 7 writes all three kinds without duplicates, and 6
		/// writes only revocation data.
		/// </summary>
		public TSBXAdESValidity AddTimestampValidationData(Int16 Details, TElXMLCustomFormatter Formatter)
		{
			TSBXAdESValidity result = this.AddTimestampValidationData((1 & Details) > 0,
				(2 & Details) > 0, (4 & Details) > 0, (8 & Details) > 0, (16 & Details) > 0, (32 & Details) > 0, Formatter);
			return result;
		}
		
		/// <summary>
		/// Gathers the TSP infos of every timestamp in the signature, signed and unsigned, and runs
		/// the list overload with an empty URI. Returns xsvIncomplete without doing anything when
		/// no kind is requested.
		/// </summary>
		public virtual TSBXAdESValidity AddTimestampValidationData(bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication, TElXMLCustomFormatter Formatter)
		{
			TElXMLUnsignedSignatureProperties xMLUnsignedSignatureProperties;
			ArrayList tspInfos;
			int i;
			TSBXAdESValidity result = TSBXAdESValidity.xsvIncomplete;
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
			if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
			{
				return result;
			}
			tspInfos = new ArrayList();
			try
			{
				xMLUnsignedSignatureProperties = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
				LoadTimestampInfos(tspInfos, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.IndividualDataObjectsTimestamps);
				LoadTimestampInfos(tspInfos, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.AllDataObjectsTimestamps);
				LoadTimestampInfos(tspInfos, xMLUnsignedSignatureProperties.SignatureTimestamps);
				LoadTimestampInfos(tspInfos, xMLUnsignedSignatureProperties.RefsOnlyTimestamps);
				LoadTimestampInfos(tspInfos, xMLUnsignedSignatureProperties.RefsOnlyTimestampsV2);
				LoadTimestampInfos(tspInfos, xMLUnsignedSignatureProperties.SigAndRefsTimestamps);
				LoadTimestampInfos(tspInfos, xMLUnsignedSignatureProperties.SigAndRefsTimestampsV2);
				LoadTimestampInfos(tspInfos, xMLUnsignedSignatureProperties.ArchiveTimestamps);
				LoadTimestampInfos(tspInfos, xMLUnsignedSignatureProperties.ArchiveTimestampsV141);
				result = AddTimestampValidationData(tspInfos, "", IncludeCerts, IncludeCRLs, IncludeOCSPResponses, AllowCertsDuplication, AllowCRLsDuplication, AllowOCSPResponsesDuplication, Formatter);
			}
			finally
			{
				// Each TSP info from LoadTimestampInfos is freed even if validation threw, then
				// the list itself.
				int i2 = tspInfos.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						(tspInfos[i] as TElClientTSPInfo).Free();
						tspInfos[i] = null;
						i++;
					}
					while (i != i2);
				}
				object temp = tspInfos;
				SBUtils.__Global.FreeAndNil(ref temp);
				tspInfos = (ArrayList) temp;
			}
			return result;
		}

		/// <summary>
		/// The caller's TSPInfo is wrapped in a temporary list; only the list is freed, so the
		/// TSPInfo stays with the caller.
		/// </summary>
		public TSBXAdESValidity AddTimestampValidationData(TElClientTSPInfo TSPInfo, string URI, TElXMLCustomFormatter Formatter)
		{
			ArrayList tspInfos = new ArrayList();
			try
			{
				tspInfos.Add(TSPInfo);
				return this.AddTimestampValidationData(tspInfos, URI, Formatter);
			}
			finally
			{
				object temp = tspInfos;
				SBUtils.__Global.FreeAndNil(ref temp);
				tspInfos = (ArrayList) temp;
			}
		}
		
		public void AddTimestampValidationData(TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, ArrayList OCSPResponses, TElXMLCustomFormatter Formatter)
		{
			// Forwards with an empty URI, which leaves the URI attribute unset.
			this.AddTimestampValidationData(Certs, CRLs, OCSPResponses, "", Formatter);
		}
		
		/// <summary>
		/// Writes one new TimeStampValidationData property holding the given certificates, CRLs and
		/// OCSP responses, appended as the last unsigned signature property. Requires version 3 or
		/// higher and raises 3 to 4, the version ReloadUnsignedSignatureProperties derives when
		/// such data is present. Nothing happens when all three inputs are null or empty.
		/// </summary>
		public void AddTimestampValidationData(TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, ArrayList OCSPResponses, string URI, TElXMLCustomFormatter Formatter)
		{
			if (((((Certs == null) || (Certs.Count == 0)) && ((CRLs == null) || (CRLs.Count == 0))) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if (FXAdESVersion < 3)
			{
				throw new EElXMLAdESError(726273, "Invalid XAdES version");
			}
			if (FXAdESVersion == 3)
			{
				FXAdESVersion = 4;
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLTimeStampValidationData timeStampValidationData = new TElXMLTimeStampValidationData(FXAdESVersion);
			// The object is registered in the list before it is filled and written; the reload at
			// the end re-reads the list from the XML.
			FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.TimeStampValidationDataList.Add(timeStampValidationData);
			string temp = URI;
			// The URI attribute is set only for a non-empty URI.
			if ((temp != null) && (temp.Length > 0))
			{
				timeStampValidationData.URI = URI;
			}
			TElXMLCertificateValues certificateValues;
			TElXMLRevocationValues revocationValues;
			TElOCSPResponse item;
			int i;
			int i2;
			// CertificateValues is touched only when certificates were passed, while
			// RevocationValues is fetched unconditionally and filled per non-null input.
			if ((Certs != null))
			{
				certificateValues = timeStampValidationData.CertificateValues;
				i2 = Certs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						certificateValues.EncapsulatedX509Certificates.AddCertificate(Certs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			revocationValues = timeStampValidationData.RevocationValues;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						revocationValues.CRLValues.AddCRL(CRLs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						item = (TElOCSPResponse) OCSPResponses[i];
						revocationValues.OCSPValues.AddOCSPResponse(item, FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			// Always appended after any existing property, including earlier validation data.
			AppendUnsignedSignatureProperty(timeStampValidationData, Formatter);
			ReloadUnsignedSignatureProperties();
		}
		
		/// <summary>
		/// Same as the ArrayList overload, but OCSP responses come from a TElOCSPResponseStorage
		/// and need no cast.
		/// </summary>
		public void AddTimestampValidationData(TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, string URI, TElXMLCustomFormatter Formatter)
		{
			if (((((Certs == null) || (Certs.Count == 0)) && ((CRLs == null) || (CRLs.Count == 0))) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if (FXAdESVersion < 3)
			{
				throw new EElXMLAdESError(726273, "Invalid XAdES version");
			}
			if (FXAdESVersion == 3)
			{
				FXAdESVersion = 4;
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLTimeStampValidationData timeStampValidationData = new TElXMLTimeStampValidationData(FXAdESVersion);
			FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.TimeStampValidationDataList.Add(timeStampValidationData);
			string temp = URI;
			if ((temp != null) && (temp.Length > 0))
			{
				timeStampValidationData.URI = URI;
			}
			TElXMLCertificateValues certificateValues;
			TElXMLRevocationValues revocationValues;
			TElOCSPResponse item;
			int i;
			int i2;
			if ((Certs != null))
			{
				certificateValues = timeStampValidationData.CertificateValues;
				i2 = Certs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						certificateValues.EncapsulatedX509Certificates.AddCertificate(Certs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			revocationValues = timeStampValidationData.RevocationValues;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						revocationValues.CRLValues.AddCRL(CRLs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						item = OCSPResponses[i];
						revocationValues.OCSPValues.AddOCSPResponse(item, FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			AppendUnsignedSignatureProperty(timeStampValidationData, Formatter);
			ReloadUnsignedSignatureProperties();
		}

		/// <summary>
		/// Appends the TSP info of every timestamp in the list to TSPInfos. A generic list may hold
		/// several infos per timestamp, read by index; other lists yield one per timestamp. Null
		/// infos are skipped, and a null list returns at once. Callers free the collected infos.
		/// </summary>
		protected internal void LoadTimestampInfos(ArrayList TSPInfos, TElXMLCustomTimestampList Timestamps)
		{
			if (Timestamps == null)
			{
				return;
			}
			TElXMLGenericTimestampList genericTimestampList;
			TElClientTSPInfo tspInfo;
			int index;
			int i2;
			int i4 = Timestamps.Count - 1;
			index = 0;
			if (index <= i4)
			{
				i4++;
				do
				{
					// The type test is repeated per item but gives the same answer for the whole
					// list.
					if ((Timestamps is TElXMLGenericTimestampList))
					{
						genericTimestampList = Timestamps as TElXMLGenericTimestampList;
						int i6 = genericTimestampList[index].TimestampInfoCount - 1;
						i2 = 0;
						if (i2 <= i6)
						{
							i6++;
							do
							{
								tspInfo = genericTimestampList[index].GetTimestampInfo(i2);
								if (tspInfo != null)
								{
									TSPInfos.Add(tspInfo);
								}
								i2++;
							}
							while (i2 != i6);
						}
					}
					else
					{
						tspInfo = Timestamps[index].GetTimestampInfo();
						if (tspInfo != null)
						{
							TSPInfos.Add(tspInfo);
						}
					}
					index++;
				}
				while (index != i4);
			}
		}

		/// <summary>
		/// Resets the formatter and rebuilds its stack from the ancestors of Element, so it
		/// reflects the position about to be written. A null formatter does nothing; a null
		/// Element, or one without a parent when SignedInfo is unknown, leaves the cleared stack
		/// with just its null base entry.
		/// </summary>
		protected internal void ReInitFormatter(TElXMLCustomFormatter Formatter, TElXMLDOMElement Element)
		{
			FormatterState local = new FormatterState();
			local.Processor = this;
			local.Formatter = Formatter;
			if (local.Formatter == null)
			{
				return;
			}
			SBXMLCore.TElXMLCustomFormatter.Clear(local.Formatter);
			SBXMLCore.TElXMLCustomFormatter.Push(local.Formatter, null);
			if ((Element == null) || ((Element.ParentNode == null) && (FSignedInfoElement == null)))
			{
				return;
			}
			PushAncestorsToFormatter(ref local, Element.ParentNode);
		}

		/// <summary>
		/// Makes sure QualifyingProperties contains UnsignedProperties and that it contains
		/// UnsignedSignatureProperties, creating whichever is missing. Throws when the qualifying
		/// properties or their element do not exist yet. Existing containers are left untouched.
		/// </summary>
		protected internal void EnsureUnsignedSignatureProperties(TElXMLCustomFormatter Formatter)
		{
			if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			if (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement == null)
			{
				TElXMLDOMDocument document = FQualifyingProperties.XMLElement.OwnerDocument;
				TElXMLDOMNode lastChild;
				if (FQualifyingProperties.UnsignedProperties.XMLElement == null)
				{
					ReInitFormatter(Formatter, FQualifyingProperties.XMLElement);
					lastChild = FQualifyingProperties.XMLElement.LastChild;
					// When the last child is a whitespace-only text node (type 3), the new element
					// is inserted before it so the trailing whitespace stays last; otherwise it is
					// appended.
					if (((lastChild != null) && (lastChild.NodeType == 3)) && SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(lastChild.NodeValue)))
					{
						SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.XMLElement, lastChild, FQualifyingProperties.UnsignedProperties, document);
					}
					else
					{
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.XMLElement, FQualifyingProperties.UnsignedProperties, document);
					}
				}
				// Checked again because the step above may already have produced the child along
				// with UnsignedProperties, in which case nothing more is written.
				if (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement == null)
				{
					ReInitFormatter(Formatter, FQualifyingProperties.UnsignedProperties.XMLElement);
					lastChild = FQualifyingProperties.UnsignedProperties.XMLElement.LastChild;
					if (((lastChild != null) && (lastChild.NodeType == 3)) && SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(lastChild.NodeValue)))
					{
						SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.UnsignedProperties.XMLElement, lastChild, FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties, document);
					}
					else
					{
						SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.UnsignedProperties.XMLElement, FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties, document);
					}
				}
			}
		}
		
		/// <summary>
		/// Re-parses UnsignedSignatureProperties from the DOM and recomputes FXAdESForm and
		/// FXAdESVersion from what is present. Mutators call it last so later form and version
		/// checks see the new state.
		/// </summary>
		protected internal virtual void ReloadUnsignedSignatureProperties()
		{
			FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.LoadFromXML(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement);
			TElXMLSignedSignatureProperties signedSigProp = FQualifyingProperties.SignedProperties.SignedSignatureProperties;
			TElXMLUnsignedSignatureProperties unsignedSigProp = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
			FXAdESForm = unsignedSigProp.XAdESForm;
			// Any non-empty V2 signed item (SigningCertificateV2, ProductionPlaceV2, SignerRoleV2)
			// moves the form to its extended equivalent; an extended form of 15 with no V2
			// reference timestamp is then lowered to 14.
			if ((!signedSigProp.IsEmpty() && 
				 ((!signedSigProp.SigningCertificateV2.IsEmpty()) || (!FProductionPlaceV2.IsEmpty()) || (!FSignerRoleV2.IsEmpty()))))
			{
				FXAdESForm = SBXMLAdES.__Global.XAdESFormToExtendedForm(FXAdESForm);
				if ((FXAdESForm == 15) && (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count == 0) && 
					(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count == 0))
				{
					FXAdESForm = 14;
				}
			}
			// The version comes from QualifyingProperties and is raised from 3 to 4 when any of
			// the listed version-4 contents, such as validation data, V2 reference timestamps,
			// V141 archive timestamps or V2 certificate references, is present.
			FXAdESVersion = FQualifyingProperties.XAdESVersion;
			if ((FXAdESVersion == 3) && 
				(((unsignedSigProp.TimeStampValidationDataList != null) && (unsignedSigProp.TimeStampValidationDataList.Count > 0)) || 
				 ((unsignedSigProp.AnyValidationDataList != null) && (unsignedSigProp.AnyValidationDataList.Count > 0)) || 
				 ((unsignedSigProp.RefsOnlyTimestampsV2 != null) && (unsignedSigProp.RefsOnlyTimestampsV2.Count > 0)) || 
				 ((unsignedSigProp.SigAndRefsTimestampsV2 != null) && (unsignedSigProp.SigAndRefsTimestampsV2.Count > 0)) ||
				 ((unsignedSigProp.ArchiveTimestampsV141 != null) && (unsignedSigProp.ArchiveTimestampsV141.Count > 0)) || 
				 (!unsignedSigProp.CompleteCertificateRefsV2.IsEmpty()) || 
				 (!unsignedSigProp.AttributeCertificateRefsV2.IsEmpty())))
			{
				FXAdESVersion = 4;
			}
		}

		/// <summary>
		/// Wraps a counter signature produced by Signer in a new CounterSignature unsigned
		/// property. Signer must be a TElXMLSigner other than this processor's own signer. In async
		/// mode it returns the state from InitiateAsyncSign, which
		/// CounterSignatureCompleteAsyncSign completes later; in sync mode it returns null after
		/// Save.
		/// </summary>
		protected internal SBDC.TElDCAsyncState InternalAddCounterSignature(TElXMLProcessor Signer, TElXMLCustomFormatter Formatter, 
			bool AsyncMode, SBDCSec.TElDCParameters AsyncParams, byte[] AdditionalData)
		{
			TElXMLSigner signer;
			TElXMLCounterSignature counterSignature;
			TElXMLDOMNode insertBefore;
			TElXMLDOMNode node;
			TElXMLDOMElement upInsertBefore;
			TElXMLReference xMLReference;
			string uRI = null;
			if (!(Signer is TElXMLSigner))
			{
				throw new EElXMLAdESError(726287, "Signer processor expected");
			}
			// Refused above form 7, like the other value-level additions.
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			signer = Signer as TElXMLSigner;
			// A signer whose XAdESProcessor is this instance is rejected, since it would be
			// countersigning its own signature.
			if (signer.XAdESProcessor == this)
			{
				throw new EElXMLAdESError(724996, "Invalid signer processor argument");
			}
			int i;
			int i2 = signer.References.Count - 1;
			i = 0;
			if (i <= i2)
			{
				i2++;
				do
				{
					// References the signer could not resolve and that have no digest yet are
					// resolved here by Id inside the element that contains SignatureValue; a URI
					// #sv finds the element with Id sv, and the digest is computed from it.
					xMLReference = signer.References[i];
					bool unresolved = !xMLReference.IsURIResolved();
					if (unresolved)
					{
						byte[] digestValue2 = xMLReference.DigestValue;
						var l = digestValue2 != null ? digestValue2.Length : 0;
						unresolved = l == 0;
					}
					if (unresolved)
					{
						if ((SBXMLUtils.__Global.ExtractIdFromLocalURI(xMLReference.URI, out uRI) && (uRI != null) && (uRI.Length > 0)) && (FSignatureValueElement != null) 
							&& (FSignatureValueElement.ParentNode is TElXMLDOMElement))
						{
							node = SBXMLUtils.__Global.FindElementById(FSignatureValueElement.ParentNode as TElXMLDOMElement, uRI);
						}
						else
						{
							node = null;
						}
						if (node != null)
						{
							xMLReference.URINode = node;
							xMLReference.UpdateDigestValue();
						}
					}
					// uRI is released each pass because it is reused for the next Id and later for
					// node names.
					SBUtils.__Global.ReleaseString(ref uRI);
					i++;
				}
				while (i != i2);
			}
			// Counter signatures go after existing counter signatures, the policy store and
			// validation data, before the first other property.
			node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
			upInsertBefore = null;
			if (node != null)
			{
				node = node.FirstChild;
				while (node != null)
				{
					if (node.NodeType == 1)
					{
						uRI = node.LocalName;
						if ((uRI != "CounterSignature") && (uRI != "SignaturePolicyStore") && (uRI != "TimeStampValidationData") && 
							(uRI != "AnyValidationData"))
						{
							upInsertBefore = node as TElXMLDOMElement;
							break;
						}
					}
					node = node.NextSibling;
				}
			}
			SBDC.TElDCAsyncState result = null;
			counterSignature = new TElXMLCounterSignature(FXAdESVersion);
			try
			{
				if (upInsertBefore != null)
				{
					InsertBeforeUnsignedSignatureProperty(counterSignature, upInsertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(counterSignature, Formatter);
				}
				// The container's element is the node the signer writes into; it is passed by ref
				// to Save and InitiateAsyncSign.
				insertBefore = counterSignature.XMLElement;
				try
				{
					signer.SignatureType = 4;
					// Signature generation runs only when SignedInfo has no canonicalization
					// method yet; otherwise the signer's existing SignedInfo is saved as it is.
					string tempCanonicalizationMethod = signer.Signature.SignedInfo.CanonicalizationMethod;
					if ((tempCanonicalizationMethod == null) || (tempCanonicalizationMethod.Length == 0))
					{
						if (AsyncMode)
						{
							signer.GenerateSignatureAsync();
						}
						else
						{
							signer.GenerateSignature();
						}
					}
					if (AsyncMode)
					{
						result = signer.InitiateAsyncSign(AsyncParams, ref insertBefore, AdditionalData);
					}
					else
					{
						signer.Save(ref insertBefore);
					}
				}
				catch (Exception)
				{
					// On any failure the partly written container is removed from
					// UnsignedSignatureProperties so no empty CounterSignature stays in the
					// document, and the exception is rethrown.
					FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement.RemoveChild(insertBefore);
					throw;
				}
			}
			finally
			{
				// The wrapper object is freed whether signing succeeded or not.
				object temp = counterSignature;
				SBUtils.__Global.FreeAndNil(ref temp);
				counterSignature = (TElXMLCounterSignature) temp;
			}
			ReloadUnsignedSignatureProperties();
			return result;
		}

		protected internal TSBXAdESValidity ValidateCertificate(TElX509Certificate Cert, DateTime CertCertifiedTime)
		{
			// Validation only: all three collection arguments are null, so nothing is gathered for
			// the caller.
			TSBXAdESValidity result = ValidateCertificateAndCollectRevocationInfo(Cert, CertCertifiedTime, null, null, null);
			return result;
		}

		/// <summary>
		/// Validates Cert at a chosen moment and adds the certificates, CRLs and OCSP responses the
		/// validator used to the passed collections, if alive, and to the PKI cache. Returns
		/// xsvValid for cvOk, xsvInvalid for cvInvalid and xsvIncomplete for anything else, and
		/// records the raw validity and reason in the FLastCertificateValidity fields.
		/// </summary>
		protected internal TSBXAdESValidity ValidateCertificateAndCollectRevocationInfo(TElX509Certificate Cert, DateTime CertCertifiedTime, TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
		{
			TElX509CertificateValidator validator;
			TSBXAdESValidity result;
			// A dead certificate reference is invalid at once, without running any validator.
			if (!SBUtils.__Global.IsAlive(Cert))
			{
				result = TSBXAdESValidity.xsvInvalid;
				FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
				FLastCertificateValidityReason = 0;
				return result;
			}
			result = TSBXAdESValidity.xsvIncomplete;
			TSBCertificateValidity validity = TSBCertificateValidity.cvChainUnvalidated;
			int reason = 0;
			LoadPKICache();
			// A validator set through CertificateValidator is used as the application configured
			// it and is not freed here; otherwise a private one is created and freed in finally.
			if (SBUtils.__Global.IsAlive(FCertificateValidator))
			{
				validator = FCertificateValidator;
			}
			else
			{
				validator = new TElX509CertificateValidator();
			}
			try
			{
				// The fixed settings, the caller's known items and the CA lookup handler are
				// applied only to the private validator, so an external validator's configuration
				// is left as is.
				if (!SBUtils.__Global.IsAlive(FCertificateValidator))
				{
					validator.UseSystemStorages = true;
					validator.IgnoreSystemTrust = true;
					validator.CheckCRL = true;
					validator.CheckOCSP = true;
					validator.OfflineMode = FOfflineMode;
					validator.DeltaCRLPreference = TSBDeltaCRLPreference.dcpPreferCompleteCRL;
					validator.CachedCRLOverlapTime = 600;
					validator.CachedCRLMaxAge = 86400;
					validator.CachedCRLMaxAgeRatio = 50;
					validator.CachedOCSPResponseOverlapTime = 600;
					validator.CachedOCSPResponseMaxAge = 3600;
					validator.CachedOCSPResponseMaxAgeRatio = 50;
					// Ignoring chain errors relaxes the private validator: revocation checks stop
					// being mandatory, CA key usage is ignored and self-signed certificates are
					// trusted implicitly, among other settings.
					if (FIgnoreChainValidationErrors)
					{
						validator.MandatoryCRLCheck = false;
						validator.MandatoryOCSPCheck = false;
						validator.MandatoryRevocationCheck = false;
						validator.CheckValidityPeriodForTrusted = false;
						validator.IgnoreCAKeyUsage = true;
						validator.ValidateInvalidCertificates = true;
						validator.ForceCompleteChainValidationForTrusted = false;
						validator.ImplicitlyTrustSelfSignedCertificates = true;
					}
					if (SBUtils.__Global.IsAlive(Certs) && (Certs.Count > 0))
					{
						validator.AddKnownCertificates(Certs);
					}
					if (SBUtils.__Global.IsAlive(CRLs) && (CRLs.Count > 0))
					{
						validator.AddKnownCRLs(CRLs);
					}
					if (SBUtils.__Global.IsAlive(OCSPResponses))
					{
						// OCSP responses are added one at a time because the collection is a plain
						// ArrayList.
						for (int index = 0; index < OCSPResponses.Count; index++)
						{
							validator.AddKnownOCSPResponses((TElOCSPResponse) OCSPResponses[index]);
						}
					}
					// Missing CA certificates are looked up through HandleCACertificateNeeded,
					// which searches the cache and then the OnCertificateNeeded event.
					validator.OnCACertificateNeeded += new TSBCACertificateNeededEvent(HandleCACertificateNeeded);
				}
				// Cached items go to either validator.
				validator.AddKnownCertificates(FCachedCertificates);
				validator.AddKnownCRLs(FCachedCRLs);
				validator.AddKnownOCSPResponses(FCachedOCSPResponses);
				// Certified entries are added with the time stored at the same index of
				// FCachedCertifiedTimes, which is why the two must stay aligned.
				for (int index = 0; index < FCachedCertifiedRevs.Count; index++)
				{
					object certifiedItem = FCachedCertifiedRevs[index];
					if (certifiedItem is TElCustomCertStorage)
					{
						validator.AddKnownCertificates(certifiedItem as TElCustomCertStorage, FCachedCertifiedTimes[index], 2);
					}
					else if (certifiedItem is TElCustomCRLStorage)
					{
						validator.AddKnownCRLs(certifiedItem as TElCustomCRLStorage, FCachedCertifiedTimes[index], 2);
					}
					else if (certifiedItem is TElOCSPResponseStorage)
					{
						validator.AddKnownOCSPResponses(certifiedItem as TElOCSPResponseStorage, FCachedCertifiedTimes[index], 2);
					}
				}
				if (FTrustedCertificates != null)
				{
					validator.AddTrustedCertificates(FTrustedCertificates);
				}
				// Handlers may adjust the validator before it runs.
				RaiseBeforeCertificateValidate(Cert, validator);
				try
				{
					// Results are not cached inside the validator, so each call revalidates.
					validator.CacheValidationResults = false;
					DateTime validationTime;
					// Validation time: the certified time when it is set and not later than
					// FValidationMoment, otherwise FValidationMoment. With both set and the
					// certified time later, FValidationMoment is used; with no certified time,
					// FValidationMoment is used even when it is empty.
					if (__Global.IsEmptyDateTimeXML(CertCertifiedTime) || 
						(!__Global.IsEmptyDateTimeXML(FValidationMoment) && SBDateUtils.__Global.DateTimeAfter(CertCertifiedTime, FValidationMoment)))
					{
						validationTime = FValidationMoment;
					}
					else
					{
						validationTime = CertCertifiedTime;
					}
					validator.Validate(Cert, null, FForceCompleteChainValidation, validationTime, FValidationMoment, ref validity, ref reason);
				}
				catch (Exception ex)
				{
					// After reporting cvInvalid with reason 1, the exception is rethrown when the
					// default handler claims it or errors are not ignored. Otherwise it is
					// swallowed, validity stays cvChainUnvalidated with reason 0, and the result
					// is xsvIncomplete.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID) || !FIgnoreChainValidationErrors)
					{
						RaiseAfterCertificateValidate(Cert, validator, TSBCertificateValidity.cvInvalid, 1);
						FLastCertificateValidity = TSBCertificateValidity.cvInvalid;
						FLastCertificateValidityReason = 1;
						throw;
					}
				}
				RaiseAfterCertificateValidate(Cert, validator, validity, reason);
				FLastCertificateValidity = validity;
				FLastCertificateValidityReason = reason;
				if (validity == TSBCertificateValidity.cvOk)
				{
					result = TSBXAdESValidity.xsvValid;
				}
				else if (validity == TSBCertificateValidity.cvInvalid)
				{
					result = TSBXAdESValidity.xsvInvalid;
				}
				// Each used certificate goes into the caller's storage, when alive, and into the
				// cache, in both cases only if not already present.
				for (int index = 0; index < validator.UsedCertificates.Count; index++)
				{
					if (SBUtils.__Global.IsAlive(Certs) && (Certs.IndexOf(validator.UsedCertificates[index]) < 0))
					{
						Certs.Add(validator.UsedCertificates[index], true);
					}
					if (FCachedCertificates.IndexOf(validator.UsedCertificates[index]) < 0)
					{
						FCachedCertificates.Add(validator.UsedCertificates[index], true);
					}
				}
				bool found;
				// CRLs are matched with SameCRL rather than IndexOf, in the caller's storage and
				// in the cache alike.
				for (int index = 0; index < validator.UsedCRLs.Count; index++)
				{
					if (SBUtils.__Global.IsAlive(CRLs))
					{
						found = false;
						for (int j = 0; j < CRLs.Count; j++)
						{
							if (CRLs[j].SameCRL(validator.UsedCRLs[index]))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							CRLs.Add(validator.UsedCRLs[index]);
						}
					}
					found = false;
					for (int j = 0; j < FCachedCRLs.Count; j++)
					{
						if (FCachedCRLs[j].SameCRL(validator.UsedCRLs[index]))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						FCachedCRLs.Add(validator.UsedCRLs[index]);
					}
				}
				for (int index = 0; index < validator.UsedOCSPResponses.Count; index++)
				{
					TElOCSPResponse usedResponse = validator.UsedOCSPResponses[index] as TElOCSPResponse;
					if (SBUtils.__Global.IsAlive(OCSPResponses))
					{
						found = false;
						for (int j = 0; j < OCSPResponses.Count; j++)
						{
							if (usedResponse.SameResponseAs((TElOCSPResponse) OCSPResponses[j]))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							// The caller's list gets a new response filled by Assign, so it holds
							// its own object, which callers free later; the cache receives the
							// validator's object itself.
							TElOCSPResponse responseCopy = new TElOCSPResponse();
							OCSPResponses.Add(responseCopy);
							responseCopy.Assign(usedResponse);
						}
					}
					if (FCachedOCSPResponses.IndexOfSameResponse(usedResponse) < 0)
					{
						FCachedOCSPResponses.Add(usedResponse);
					}
				}
			}
			finally
			{
				// Only the private validator is freed; an external one stays with the application.
				if (!SBUtils.__Global.IsAlive(FCertificateValidator))
				{
					object temp = validator;
					SBUtils.__Global.FreeAndNil(ref temp);
					validator = (TElX509CertificateValidator) temp;
				}
			}
			return result;
		}

		/// <summary>
		/// Waits FGracePeriod seconds: the value is multiplied by 1000 before Sleep, so 3 becomes
		/// 3000, and 0 skips the call.
		/// </summary>
		protected internal void AllowGracePeriod()
		{
			if (FGracePeriod != 0)
			{
				SBThreading.__Global.Sleep(FGracePeriod * 1000);
			}
		}

		protected internal void DoBeforeSaveUnsignedProperty(TElXMLAdESElement Element)
		{
			if (FOnBeforeSaveUnsignedProperty != null)
			{
				FOnBeforeSaveUnsignedProperty(this, Element);
			}
		}

		/// <summary>
		/// Resolves a certificate: first the PKI cache by Lookup, then the OnCertificateNeeded
		/// event. A live certificate from the event is added to the cache if absent, and the
		/// cache's entry is returned in its place, so callers get the cached object.
		/// </summary>
		protected internal void DoCertificateNeeded(TElCertificateLookup Lookup, ref TElX509Certificate Cert)
		{
			Cert = null;
			LoadPKICache();
			int index;
			if (Lookup != null)
			{
				index = FCachedCertificates.FindFirst(Lookup);
				if (index >= 0)
				{
					Cert = FCachedCertificates[index];
					return;
				}
			}
			if (FOnCertificateNeeded != null)
			{
				FOnCertificateNeeded(this, Lookup, ref Cert);
				if (SBUtils.__Global.IsAlive(Cert))
				{
					index = FCachedCertificates.IndexOf(Cert);
					if (index < 0)
					{
						// The index is taken before Add, so it points at the entry just appended.
						index = FCachedCertificates.Count;
						FCachedCertificates.Add(Cert, true);
					}
					Cert = FCachedCertificates[index];
				}
			}
		}

		/// <summary>
		/// Supplies a CA certificate to the validator by looking for a certificate whose subject is
		/// Certificate's issuer. When bit 1 of Extensions.Included is set, the authority key
		/// identifier is also required as the subject key identifier, and 128 is added to Criteria
		/// for it.
		/// </summary>
		protected internal void HandleCACertificateNeeded(object Sender, TElX509Certificate Certificate, ref TElX509Certificate CACertificate)
		{
			TElCertificateLookup lookup = new TElCertificateLookup(null);
			try
			{
				lookup.Criteria = 2;
				lookup.Options = 3;
				lookup.SubjectRDN.Assign(Certificate.IssuerRDN);
				if ((1 & Certificate.Extensions.Included) == 1)
				{
					lookup.Criteria = lookup.Criteria + 128;
					lookup.SubjectKeyIdentifier = Certificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
				}
				// DoCertificateNeeded resets CACertificate first, so it stays null when nothing is
				// found.
				DoCertificateNeeded(lookup, ref CACertificate);
			}
			finally
			{
				object temp = lookup;
				SBUtils.__Global.FreeAndNil(ref temp);
				lookup = (TElCertificateLookup) temp;
			}
		}

		/// <summary>
		/// URI starts as EmptyXMLString and stays so without a handler; the reference builders
		/// write whatever comes back into each reference's URI.
		/// </summary>
		protected internal void DoStoreCertificate(TElX509Certificate Cert, ref string URI)
		{
			URI = SBXMLDefs.__Global.EmptyXMLString;
			if (FOnStoreCertificate != null)
			{
				FOnStoreCertificate(this, Cert, ref URI);
			}
		}

		protected internal void DoStoreCRL(TElAbstractCRL CRL, ref string URI)
		{
			URI = SBXMLDefs.__Global.EmptyXMLString;
			if (FOnStoreCRL != null)
			{
				FOnStoreCRL(this, CRL, ref URI);
			}
		}

		protected internal void DoStoreOCSPResponse(TElOCSPResponse OCSPResponse, ref string URI)
		{
			URI = SBXMLDefs.__Global.EmptyXMLString;
			if (FOnStoreOCSPResponse != null)
			{
				FOnStoreOCSPResponse(this, OCSPResponse, ref URI);
			}
		}

		/// <summary>
		/// Resolves a V1 CertID: a lookup by digest, with the algorithm taken from the digest
		/// method URI, plus issuer and serial is run against the cache, then OnRetrieveCertificate
		/// is asked. A retrieved certificate must match CertID or an error is thrown; new ones are
		/// cached with Source 3.
		/// </summary>
		protected internal void DoRetrieveCertificate(string URI, TElXMLCertID CertID, ref TElX509Certificate Cert)
		{
			Cert = null;
			LoadPKICache();
			TElCertificateLookup lookup = new TElCertificateLookup(null);
			try
			{
				lookup.Criteria = 5121;
				lookup.Options = 7;
				lookup.CertificateHash = CertID.CertDigest.DigestValue;
				lookup.CertificateHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(CertID.CertDigest.DigestMethod));
				lookup.IssuerRDN.Assign(CertID.IssuerSerial.IssuerRDN);
				lookup.SerialNumber = CertID.IssuerSerial.SerialNumber;
				int index = FCachedCertificates.FindFirst(lookup);
				if (index >= 0)
				{
					Cert = FCachedCertificates[index];
					return;
				}
				if (FOnRetrieveCertificate != null)
				{
					TElX509Certificate retrieved = null;
					bool freeRetrieved = false;
					FOnRetrieveCertificate(this, URI, CertID, ref retrieved, ref freeRetrieved);
					if (retrieved != null)
					{
						if (!CertID.IsMatch(retrieved))
						{
							throw new EElXMLAdESError(726288, "Retrieved certificate does not match specified CertID.");
						}
						index = FCachedCertificates.IndexOf(retrieved);
						if (index < 0)
						{
							index = FCachedCertificates.Count;
							FCachedCertificates.Add(retrieved, true);
							FCachedCertificates[index].Source = 3;
						}
						Cert = FCachedCertificates[index];
						// When the handler sets freeRetrieved, its object is freed here after
						// caching; Cert refers to the cache entry.
						if (freeRetrieved)
						{
							object temp = retrieved;
							SBUtils.__Global.FreeAndNil(ref temp);
							retrieved = (TElX509Certificate) temp;
						}
					}
				}
				DoCertificateNeeded(lookup, ref Cert);
			}
			finally
			{
				object temp = lookup;
				SBUtils.__Global.FreeAndNil(ref temp);
				lookup = (TElCertificateLookup) temp;
			}
		}

		/// <summary>
		/// V2 CertIDs carry only a digest, so the lookup uses Criteria 4096 with the hash fields
		/// alone. A certificate obtained from OnRetrieveCertificateV2 returns right after it is
		/// cached; DoCertificateNeeded is reached only when the handler is absent or returns
		/// nothing.
		/// </summary>
		protected internal void DoRetrieveCertificateV2(string URI, TElXMLCertIDV2 CertID, ref TElX509Certificate Cert)
		{
			Cert = null;
			LoadPKICache();
			TElCertificateLookup lookup = new TElCertificateLookup(null);
			try
			{
				lookup.Criteria = 4096;
				lookup.Options = 7;
				lookup.CertificateHash = CertID.CertDigest.DigestValue;
				lookup.CertificateHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(CertID.CertDigest.DigestMethod));
				int index = FCachedCertificates.FindFirst(lookup);
				if (index >= 0)
				{
					Cert = FCachedCertificates[index];
					return;
				}
				if (FOnRetrieveCertificateV2 != null)
				{
					TElX509Certificate retrieved = null;
					bool freeRetrieved = false;
					FOnRetrieveCertificateV2(this, URI, CertID, ref retrieved, ref freeRetrieved);
					if (retrieved != null)
					{
						if (!CertID.IsMatch(retrieved))
						{
							throw new EElXMLAdESError(726288, "Retrieved certificate does not match specified CertID.");
						}
						index = FCachedCertificates.IndexOf(retrieved);
						if (index < 0)
						{
							index = FCachedCertificates.Count;
							FCachedCertificates.Add(retrieved, true);
							FCachedCertificates[index].Source = 3;
						}
						Cert = FCachedCertificates[index];
						if (freeRetrieved)
						{
							object temp = retrieved;
							SBUtils.__Global.FreeAndNil(ref temp);
							retrieved = (TElX509Certificate) temp;
						}
						return;
					}
				}
				DoCertificateNeeded(lookup, ref Cert);
			}
			finally
			{
				object temp = lookup;
				SBUtils.__Global.FreeAndNil(ref temp);
				lookup = (TElCertificateLookup) temp;
			}
		}

		/// <summary>
		/// Cached CRLs are tested with CRLRef.IsMatch. A retrieved CRL is checked the same way,
		/// de-duplicated in the cache with SameCRL and stored with Source 3; CRL stays null when
		/// nothing matches.
		/// </summary>
		protected internal void DoRetrieveCRL(string URI, TElXMLCRLRef CRLRef, ref TElAbstractCRL CRL)
		{
			CRL = null;
			LoadPKICache();
			for (int i = 0; i < FCachedCRLs.Count; i++)
			{
				if (CRLRef.IsMatch(FCachedCRLs[i]))
				{
					CRL = FCachedCRLs[i];
					return;
				}
			}
			if (FOnRetrieveCRL != null)
			{
				TElAbstractCRL retrieved = null;
				bool freeRetrieved = false;
				FOnRetrieveCRL(this, URI, CRLRef, ref retrieved, ref freeRetrieved);
				if (retrieved != null)
				{
					if (!CRLRef.IsMatch(retrieved))
					{
						throw new EElXMLAdESError(726289, "Retrieved CRL does not match specified CRLRef.");
					}
					int index = -1;
					for (int i = 0; i < FCachedCRLs.Count; i++)
					{
						if (FCachedCRLs[i].SameCRL(retrieved))
						{
							index = i;
							break;
						}
					}
					if (index < 0)
					{
						index = FCachedCRLs.Count;
						FCachedCRLs.Add(retrieved);
						FCachedCRLs[index].Source = 3;
					}
					CRL = FCachedCRLs[index];
					if (freeRetrieved)
					{
						object temp = retrieved;
						SBUtils.__Global.FreeAndNil(ref temp);
						retrieved = (TElAbstractCRL) temp;
					}
				}
			}
		}

		/// <summary>
		/// Same scheme for OCSP responses: cache first by OCSPRef.IsMatch, then
		/// OnRetrieveOCSPResponse, with duplicates in the cache found by IndexOfSameResponse.
		/// </summary>
		protected internal void DoRetrieveOCSPResponse(string URI, TElXMLOCSPRef OCSPRef, ref TElOCSPResponse OCSPResponse)
		{
			OCSPResponse = null;
			LoadPKICache();
			for (int i = 0; i < FCachedOCSPResponses.Count; i++)
			{
				if (OCSPRef.IsMatch(FCachedOCSPResponses[i]))
				{
					OCSPResponse = FCachedOCSPResponses[i];
					return;
				}
			}
			if (FOnRetrieveOCSPResponse != null)
			{
				TElOCSPResponse retrieved = null;
				bool freeRetrieved = false;
				FOnRetrieveOCSPResponse(this, URI, OCSPRef, ref retrieved, ref freeRetrieved);
				if (retrieved != null)
				{
					if (!OCSPRef.IsMatch(retrieved))
					{
						throw new EElXMLAdESError(726290, "Retrieved OCSP response does not match specified OCSPRef.");
					}
					int index = FCachedOCSPResponses.IndexOfSameResponse(retrieved);
					if (index < 0)
					{
						// Add returns the new index, which is used directly.
						index = FCachedOCSPResponses.Add(retrieved);
						FCachedOCSPResponses[index].Source = 3;
					}
					OCSPResponse = FCachedOCSPResponses[index];
					if (freeRetrieved)
					{
						object temp = retrieved;
						SBUtils.__Global.FreeAndNil(ref temp);
						retrieved = (TElOCSPResponse) temp;
					}
				}
			}
		}

		/// <summary>
		/// Resolves the certificates named in SigningCertificate and SigningCertificateV2 and adds
		/// each one found to Certs. A failure on one entry is swallowed unless
		/// DefaultExceptionHandler claims it, so later entries are still tried.
		/// </summary>
		protected internal void ExtractCertFromSigningCertificate(TElCustomCertStorage Certs)
		{
			TElXMLCertIDList certIDs = FQualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificate;
			TElXMLCertIDListV2 certIDsV2 = FQualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificateV2;
			TElCertificateLookup lookup;
			TElX509Certificate cert = null;
			for (int i = 0; i < certIDs.Count; i++)
			{
				try
				{
					lookup = new TElCertificateLookup(null);
					try
					{
						lookup.Criteria = 5121;
						lookup.Options = 7;
						lookup.CertificateHash = certIDs[i].CertDigest.DigestValue;
						lookup.CertificateHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(certIDs[i].CertDigest.DigestMethod));
						lookup.IssuerRDN.Assign(certIDs[i].IssuerSerial.IssuerRDN);
						lookup.SerialNumber = certIDs[i].IssuerSerial.SerialNumber;
						// The first lookup uses digest, issuer and serial with Criteria 5121; when
						// nothing is found it is retried with Criteria 4096, the value the V2 loop
						// below pairs with digest-only lookups.
						DoCertificateNeeded(lookup, ref cert);
						if (!SBUtils.__Global.IsAlive(cert))
						{
							lookup.Criteria = 4096;
							DoCertificateNeeded(lookup, ref cert);
						}
						if (SBUtils.__Global.IsAlive(cert))
						{
							Certs.Add(cert, true);
						}
					}
					finally
					{
						object temp = lookup;
						SBUtils.__Global.FreeAndNil(ref temp);
						lookup = (TElCertificateLookup) temp;
					}
				}
				catch (Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
				}
			}
			for (int i = 0; i < certIDsV2.Count; i++)
			{
				try
				{
					lookup = new TElCertificateLookup(null);
					try
					{
						lookup.Criteria = 4096;
						lookup.Options = 7;
						lookup.CertificateHash = certIDsV2[i].CertDigest.DigestValue;
						lookup.CertificateHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(certIDsV2[i].CertDigest.DigestMethod));
						DoCertificateNeeded(lookup, ref cert);
						if (SBUtils.__Global.IsAlive(cert))
						{
							Certs.Add(cert, true);
						}
					}
					finally
					{
						object temp = lookup;
						SBUtils.__Global.FreeAndNil(ref temp);
						lookup = (TElCertificateLookup) temp;
					}
				}
				catch (Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Adds each certificate named in the reference list, obtained through
		/// DoRetrieveCertificate, skipping unresolved ones and ones already in Certs. An empty
		/// reference list does nothing.
		/// </summary>
		protected internal void ExtractCertsFromCertificateRefs(TElXMLCompleteCertificateRefs CertRefs, TElCustomCertStorage Certs)
		{
			TElX509Certificate cert = null;
			if (CertRefs.IsEmpty())
			{
				return;
			}
			for (int i = 0; i < CertRefs.CertRefs.Count; i++)
			{
				TElXMLCertID certID = CertRefs.CertRefs[i];
				DoRetrieveCertificate(certID.URI, certID, ref cert);
				if (SBUtils.__Global.IsAlive(cert) && (Certs.IndexOf(cert) < 0))
				{
					Certs.Add(cert, true);
				}
			}
		}

		/// <summary>
		/// V2 counterpart, resolving through DoRetrieveCertificateV2.
		/// </summary>
		protected internal void ExtractCertsFromCertificateRefsV2(TElXMLCompleteCertificateRefsV2 CertRefs, TElCustomCertStorage Certs)
		{
			TElX509Certificate cert = null;
			if (CertRefs.IsEmpty())
			{
				return;
			}
			for (int i = 0; i < CertRefs.CertRefs.Count; i++)
			{
				TElXMLCertIDV2 certID = CertRefs.CertRefs[i];
				DoRetrieveCertificateV2(certID.URI, certID, ref cert);
				if (SBUtils.__Global.IsAlive(cert) && (Certs.IndexOf(cert) < 0))
				{
					Certs.Add(cert, true);
				}
			}
		}

		/// <summary>
		/// Adds each CRL named in the revocation references, obtained through DoRetrieveCRL,
		/// skipping unresolved ones and ones already in CRLs.
		/// </summary>
		protected internal void ExtractCRLsFromRevocationRefs(TElXMLCompleteRevocationRefs RevRefs, TElCustomCRLStorage CRLs)
		{
			TElAbstractCRL crl = null;
			if (RevRefs.IsEmpty())
			{
				return;
			}
			for (int i = 0; i < RevRefs.CRLRefs.Count; i++)
			{
				TElXMLCRLRef crlRef = RevRefs.CRLRefs[i];
				DoRetrieveCRL(crlRef.CRLIdentifier.URI, crlRef, ref crl);
				if (SBUtils.__Global.IsAlive(crl) && (CRLs.IndexOf(crl) < 0))
				{
					CRLs.Add(crl);
				}
			}
		}

		/// <summary>
		/// Adds each OCSP response named in the revocation references, skipping unresolved ones and
		/// ones IndexOfSameResponse already finds in the storage.
		/// </summary>
		protected internal void ExtractOCSPsFromRevocationRefs(TElXMLCompleteRevocationRefs RevRefs, TElOCSPResponseStorage OCSPResponses)
		{
			TElOCSPResponse response = null;
			if (RevRefs.IsEmpty())
			{
				return;
			}
			for (int i = 0; i < RevRefs.OCSPRefs.Count; i++)
			{
				TElXMLOCSPRef ocspRef = RevRefs.OCSPRefs[i];
				DoRetrieveOCSPResponse(ocspRef.OCSPIdentifier.URI, ocspRef, ref response);
				if ((response != null) && (OCSPResponses.IndexOfSameResponse(response) < 0))
				{
					OCSPResponses.Add(response);
				}
			}
		}

		/// <summary>
		/// Null when no qualifying properties are loaded; the extraction methods test for null.
		/// </summary>
		protected internal TElXMLTimeStampValidationDataList GetTimeStampValidationDataList()
		{
			if (FQualifyingProperties != null)
			{
				return FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.TimeStampValidationDataList;
			}
			return null;
		}

		protected internal TElXMLAnyValidationDataList GetAnyValidationDataList()
		{
			if (FQualifyingProperties != null)
			{
				return FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AnyValidationDataList;
			}
			return null;
		}

		/// <summary>
		/// Allocates the PKI cache containers, which Destroy frees, and sets the defaults: version
		/// and form 1, complete chain validation on, chain errors not ignored, online mode, no
		/// grace period, timestamp canonicalization 1, and nothing owned.
		/// </summary>
		public TElXAdESProcessor(SBBaseClasses.Component AOwner)
		{
			FTrustedCertificates = null;
			FCachedSignerCertificate = null;
			FCachedCertificates = new TElMemoryCertStorage(null);
			FCachedCRLs = new TElMemoryCRLStorage();
			FCachedOCSPResponses = new TElOCSPResponseStorage();
			FCacheLoaded = false;
			FCachedCertifiedNodes = new ArrayList();
			FCachedCertifiedRevs = new ArrayList();
			SBUtils.__Global.SetLength(ref FCachedCertifiedTimes, 0);
			FValidationMoment = DateTime.MinValue;
			FForceCompleteChainValidation = true;
			FIgnoreChainValidationErrors = false;
			FOfflineMode = false;
			FGracePeriod = 0;
			FTimestampCanonicalizationMethod = 1;
			FIncluded = 0;
			FXAdESOptions = 0;
			FSigningTime = DateTime.MinValue;
			FXAdESVersion = 1;
			FXAdESForm = 1;
			FCertificateValidator = null;
			FPolicyId = null;
			FProductionPlace = null;
			FProductionPlaceV2 = null;
			FSignerRole = null;
			FSignerRoleV2 = null;
			FSigningCertificates = null;
			FOwnSigningCertificates = false;
			FQualifyingProperties = null;
			FOwnQualifyingProperties = false;
			FQualifyingPropertiesReferences = null;
			FSignedInfoElement = null;
			FSignatureValueElement = null;
			FKeyInfo = null;
			FReferences = null;
			FObjects = null;
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
		}

		public TElXAdESProcessor() : this(null)
		{
		}

		/// <summary>
		/// Release order: the PKI cache is emptied and its three containers freed, owned signing
		/// certificates and qualifying properties are freed while borrowed ones are only dropped,
		/// and the certified-cache lists are freed after ClearCertifiedCache has released their
		/// storages.
		/// </summary>
		public override void Destroy()
		{
			ClearPKICache();
			object temp = FCachedOCSPResponses;
			SBUtils.__Global.FreeAndNil(ref temp);
			FCachedOCSPResponses = (TElOCSPResponseStorage) temp;
			temp = FCachedCRLs;
			SBUtils.__Global.FreeAndNil(ref temp);
			FCachedCRLs = (TElMemoryCRLStorage) temp;
			temp = FCachedCertificates;
			SBUtils.__Global.FreeAndNil(ref temp);
			FCachedCertificates = (TElMemoryCertStorage) temp;
			if (FOwnSigningCertificates)
			{
				temp = FSigningCertificates;
				SBUtils.__Global.FreeAndNil(ref temp);
				FSigningCertificates = (TElCustomCertStorage) temp;
			}
			else
			{
				FSigningCertificates = null;
			}
			ClearCertifiedCache();
			temp = FCachedCertifiedRevs;
			SBUtils.__Global.FreeAndNil(ref temp);
			FCachedCertifiedRevs = (ArrayList) temp;
			temp = FCachedCertifiedNodes;
			SBUtils.__Global.FreeAndNil(ref temp);
			FCachedCertifiedNodes = (ArrayList) temp;
			SBUtils.__Global.SetLength(ref FCachedCertifiedTimes, 0);
			if (FOwnQualifyingProperties)
			{
				temp = FQualifyingProperties;
				SBUtils.__Global.FreeAndNil(ref temp);
				FQualifyingProperties = (TElXMLQualifyingProperties) temp;
			}
			else
			{
				FQualifyingProperties = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// Adds a counter signature for a given signer.
		/// </summary>
		/// <param name="Signer">The processor of a counter signature signer.</param>
		public void AddCounterSignature(TElXMLProcessor Signer)
		{
			this.AddCounterSignature(Signer, null);
		}
		
		public virtual void AddCounterSignature(TElXMLProcessor Signer, TElXMLCustomFormatter Formatter)
		{
			// Synchronous path: no async parameters and an empty additional-data array; the
			// returned state is discarded.
			this.InternalAddCounterSignature(Signer, Formatter, false, null, SBUtils.__Global.EmptyArray());
		}
		
		public SBDC.TElDCAsyncState AddCounterSignatureAsync(TElXMLProcessor Signer, SBDCSec.TElDCParameters AsyncParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result = this.AddCounterSignatureAsync(Signer, null, AsyncParams, AdditionalData);
			return result;
		}
		
		/// <summary>
		/// Checks the qualifying properties up front; the synchronous path leaves that to
		/// EnsureUnsignedSignatureProperties inside InternalAddCounterSignature.
		/// </summary>
		public SBDC.TElDCAsyncState AddCounterSignatureAsync(TElXMLProcessor Signer, TElXMLCustomFormatter Formatter, SBDCSec.TElDCParameters AsyncParams, byte[] AdditionalData)
		{
			if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			SBDC.TElDCAsyncState result = this.InternalAddCounterSignature(Signer, Formatter, true, AsyncParams, AdditionalData);
			return result;
		}
		
		/// <summary>
		/// Completes a counter signature started by AddCounterSignatureAsync by handing the
		/// signature's owner document and the saved state to the signer.
		/// </summary>
		public void CounterSignatureCompleteAsyncSign(TElXMLProcessor Signer, SBDC.TElDCAsyncState State)
		{
			if (!(Signer is TElXMLSigner))
			{
				throw new EElXMLAdESError(726287, "Signer processor expected");
			}
			if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			TElXMLSigner signer = Signer as TElXMLSigner;
			signer.CompleteAsyncSign(FQualifyingProperties.XMLElement.OwnerDocument, State);
		}

		/// <summary>
		/// Creates an empty CounterSignature property at the usual counter-signature position and
		/// returns its element for the caller to fill. The element is read before the wrapper
		/// object is freed. Same form limit as InternalAddCounterSignature.
		/// </summary>
		public TElXMLDOMElement AddCounterSignatureContainer(TElXMLCustomFormatter Formatter)
		{
			if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLCounterSignature counterSignature;
			TElXMLDOMNode node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
			TElXMLDOMElement insertBefore = null;
			string name;
			if (node != null)
			{
				node = node.FirstChild;
				while (node != null)
				{
					if (node.NodeType == 1)
					{
						name = node.LocalName;
						if ((name != "CounterSignature") && (name != "SignaturePolicyStore") && 
							(name != "TimeStampValidationData") && (name != "AnyValidationData"))
						{
							insertBefore = node as TElXMLDOMElement;
							break;
						}
					}
					node = node.NextSibling;
				}
			}
			counterSignature = new TElXMLCounterSignature(FXAdESVersion);
			TElXMLDOMElement result;
			try
			{
				if (insertBefore != null)
				{
					InsertBeforeUnsignedSignatureProperty(counterSignature, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(counterSignature, Formatter);
				}
				result = counterSignature.XMLElement;
			}
			finally
			{
				object temp8 = counterSignature;
				SBUtils.__Global.FreeAndNil(ref temp8);
				counterSignature = (TElXMLCounterSignature) temp8;
			}
			ReloadUnsignedSignatureProperties();
			return result;
		}

		public int AddSignatureTimestamp(TElCustomTSPClient ATSPClient)
		{
			// The one-argument timestamp overloads forward to the abstract methods with a null
			// formatter.
			int result = AddSignatureTimestamp(ATSPClient, null);
			return result;
		}
		
		public int AddRefsOnlyTimestamp(TElCustomTSPClient ATSPClient)
		{
			int result = AddRefsOnlyTimestamp(ATSPClient, null);
			return result;
		}
		
		public int AddSigAndRefsTimestamp(TElCustomTSPClient ATSPClient)
		{
			int result = AddSigAndRefsTimestamp(ATSPClient, null);
			return result;
		}
		
		public int AddArchiveTimestamp(TElCustomTSPClient ATSPClient)
		{
			int result = AddArchiveTimestamp(ATSPClient, null);
			return result;
		}
		
		public void AddAttributeCertificateRefs(TElCustomCertStorage Certs)
		{
			// Defaults: digest method 1 and no formatter.
			this.AddAttributeCertificateRefs(Certs, 1, null);
		}
		
		/// <summary>
		/// Adds a reference for each certificate in Certs to AttributeCertificateRefs, or its V2
		/// list on an extended form, asking OnStoreCertificate for each URI, then writes or
		/// rewrites the element. Refused on forms 8 and 16, and above form 5 once any SigAndRefs or
		/// RefsOnly timestamp exists, because those timestamps already cover the reference
		/// elements.
		/// </summary>
		public void AddAttributeCertificateRefs(TElCustomCertStorage Certs, Int16 DigestMethod, TElXMLCustomFormatter Formatter)
		{
			int i;
			TElXMLCompleteCertificateRefs certificateRefs;
			TElXMLCompleteCertificateRefsV2 certificateRefsV2;
			TElXMLDOMElement insertBefore;
			TElXMLDOMNode node;
			string text;
			string URI = null;
			if ((Certs == null) || (Certs.Count == 0))
			{
				return;
			}
			if ((FXAdESForm == 8) || (FXAdESForm == 16))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || 
				 (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || 
				(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			// Extended forms use the V2 list; the other variable stays null and is not touched on
			// that path.
			if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
			{
				certificateRefs = null;
				certificateRefsV2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeCertificateRefsV2;
			}
			else
			{
				certificateRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeCertificateRefs;
				certificateRefsV2 = null;
			}
			int num;
			int i2 = Certs.Count - 1;
			i = 0;
			if (i <= i2)
			{
				i2++;
				do
				{
					URI = "";
					DoStoreCertificate(Certs[i], ref URI);
					if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
					{
						num = certificateRefsV2.CertRefs.AddCertificate(Certs[i], DigestMethod, FXAdESVersion);
						certificateRefsV2.CertRefs[num].URI = URI;
					}
					else
					{
						// Non-extended references also receive bit 1 of FXAdESOptions as a flag.
						num = certificateRefs.CertRefs.AddCertificate(Certs[i], DigestMethod, (1 & FXAdESOptions) == 1, FXAdESVersion);
						certificateRefs.CertRefs[num].URI = URI;
					}
					i++;
				}
				while (i != i2);
			}
			SBUtils.__Global.ReleaseString(ref URI);
			insertBefore = null;
			node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
			if (node != null)
			{
				node = node.FirstChild;
				while (node != null)
				{
					if (node.NodeType == 1)
					{
						text = node.LocalName;
						// A new AttributeCertificateRefs goes after counter signatures, the policy
						// store, validation data, signature timestamps and the complete
						// certificate and revocation references.
						if ((text != "CounterSignature") && (text != "SignaturePolicyStore") && 
							(text != "TimeStampValidationData") && (text != "AnyValidationData") && 
							(text != "SignatureTimeStamp") && (text != "CompleteCertificateRefs") && (text != "CompleteCertificateRefsV2") && 
							(text != "CompleteRevocationRefs"))
						{
							insertBefore = node as TElXMLDOMElement;
							break;
						}
					}
					node = node.NextSibling;
				}
			}
			// An element already in the document is rewritten in place with the merged list;
			// otherwise the new one is inserted at the position found or appended.
			if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
			{
				if ((certificateRefsV2.XMLElement != null))
				{
					ReplaceUnsignedSignatureProperty(certificateRefsV2, Formatter);
				}
				else if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(certificateRefsV2, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(certificateRefsV2, Formatter);
				}
			}
			else if ((certificateRefs.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(certificateRefs, Formatter);
			}
			else if ((insertBefore != null))
			{
				InsertBeforeUnsignedSignatureProperty(certificateRefs, insertBefore, Formatter);
			}
			else
			{
				AppendUnsignedSignatureProperty(certificateRefs, Formatter);
			}
			ReloadUnsignedSignatureProperties();
		}
		
		public void AddCompleteCertificateRefs(TElCustomCertStorage Certs)
		{
			this.AddCompleteCertificateRefs(Certs, 1, null);
		}
		
		/// <summary>
		/// Same procedure as AddAttributeCertificateRefs, writing CompleteCertificateRefs or
		/// CompleteCertificateRefsV2.
		/// </summary>
		public void AddCompleteCertificateRefs(TElCustomCertStorage Certs, Int16 DigestMethod, TElXMLCustomFormatter Formatter)
		{
			int i;
			TElXMLCompleteCertificateRefs certificateRefs;
			TElXMLCompleteCertificateRefsV2 certificateRefsV2;
			TElXMLDOMElement insertBefore;
			TElXMLDOMNode node;
			string text;
			string URI = null;
			if ((Certs == null) || (Certs.Count == 0))
			{
				return;
			}
			if ((FXAdESForm == 8) || (FXAdESForm == 16))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) ||
				(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || 
				(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || 
				 (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
			{
				certificateRefs = null;
				certificateRefsV2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteCertificateRefsV2;
			}
			else
			{
				certificateRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteCertificateRefs;
				certificateRefsV2 = null;
			}
			int num;
			int i2 = Certs.Count - 1;
			i = 0;
			if (i <= i2)
			{
				i2++;
				do
				{
					URI = "";
					DoStoreCertificate(Certs[i], ref URI);
					if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
					{
						num = certificateRefsV2.CertRefs.AddCertificate(Certs[i], DigestMethod, FXAdESVersion);
						certificateRefsV2.CertRefs[num].URI = URI;
					}
					else
					{
						num = certificateRefs.CertRefs.AddCertificate(Certs[i], DigestMethod, (1 & FXAdESOptions) == 1, FXAdESVersion);
						// Version 1 references get no URI.
						if (FXAdESVersion != 1)
						{
							certificateRefs.CertRefs[num].URI = URI;
						}
					}
					i++;
				}
				while (i != i2);
			}
			SBUtils.__Global.ReleaseString(ref URI);
			insertBefore = null;
			node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
			if (node != null)
			{
				node = node.FirstChild;
				while (node != null)
				{
					if (node.NodeType == 1)
					{
						text = node.LocalName;
						// CompleteCertificateRefs goes right after signature timestamps and the
						// leading properties, ahead of everything else.
						if ((text != "CounterSignature") && 
							(text != "SignaturePolicyStore") && (text != "TimeStampValidationData") && 
							(text != "AnyValidationData") && (text != "SignatureTimeStamp"))
						{
							insertBefore = node as TElXMLDOMElement;
							break;
						}
					}
					node = node.NextSibling;
				}
			}
			if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
			{
				if ((certificateRefsV2.XMLElement != null))
				{
					ReplaceUnsignedSignatureProperty(certificateRefsV2, Formatter);
				}
				else if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(certificateRefsV2, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(certificateRefsV2, Formatter);
				}
			}
			else if ((certificateRefs.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(certificateRefs, Formatter);
			}
			else if ((insertBefore != null))
			{
				InsertBeforeUnsignedSignatureProperty(certificateRefs, insertBefore, Formatter);
			}
			else
			{
				AppendUnsignedSignatureProperty(certificateRefs, Formatter);
			}
			ReloadUnsignedSignatureProperties();
		}
		
		public void AddAttributeRevocationRefs(TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
		{
			this.AddAttributeRevocationRefs(CRLs, OCSPResponses, 1, true, null);
		}
		
		/// <summary>
		/// Adds CRL and OCSP references to AttributeRevocationRefs, asking the store events for
		/// each URI, under the same form limits as the certificate references. OCSP references are
		/// built with ResponderIdByKey and DigestMethod.
		/// </summary>
		public void AddAttributeRevocationRefs(TElCustomCRLStorage CRLs, ArrayList OCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
		{
			int i;
			TElXMLCompleteRevocationRefs revocationRefs;
			TElOCSPResponse OCSPResponse;
			TElXMLDOMElement insertBefore;
			TElXMLDOMNode node;
			string text;
			string URI = null;
			if ((((CRLs == null) || (CRLs.Count == 0)) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if ((FXAdESForm == 8) || (FXAdESForm == 16))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || 
				(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || 
				(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			revocationRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationRefs;
			int num;
			int i2;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						URI = "";
						DoStoreCRL(CRLs[i], ref URI);
						num = revocationRefs.CRLRefs.AddCRL(CRLs[i], DigestMethod, FXAdESVersion);
						revocationRefs.CRLRefs[num].CRLIdentifier.URI = URI;
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						URI = "";
						OCSPResponse = (TElOCSPResponse) OCSPResponses[i];
						DoStoreOCSPResponse(OCSPResponse, ref URI);
						num = revocationRefs.OCSPRefs.AddOCSP(OCSPResponse, ResponderIdByKey, DigestMethod, FXAdESVersion);
						revocationRefs.OCSPRefs[num].OCSPIdentifier.URI = URI;
						i++;
					}
					while (i != i2);
				}
			}
			SBUtils.__Global.ReleaseString(ref URI);
			// An existing element is rewritten in place; only a new one needs a position search.
			if ((revocationRefs.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(revocationRefs, Formatter);
			}
			else
			{
				insertBefore = null;
				node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
				if (node != null)
				{
					node = node.FirstChild;
					while (node != null)
					{
						if (node.NodeType == 1)
						{
							text = node.LocalName;
							// A new AttributeRevocationRefs follows the complete references and
							// AttributeCertificateRefs of either generation.
							if ((text != "CounterSignature") && 
								(text != "SignaturePolicyStore") && (text != "TimeStampValidationData") && (text != "AnyValidationData") 
								  && (text != "SignatureTimeStamp") && (text != "CompleteCertificateRefs") && (text != "CompleteCertificateRefsV2") 
								  && (text != "CompleteRevocationRefs") && (text != "AttributeCertificateRefs") && (text != "AttributeCertificateRefsV2"))
							{
								insertBefore = node as TElXMLDOMElement;
								break;
							}
						}
						node = node.NextSibling;
					}
				}
				if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(revocationRefs, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(revocationRefs, Formatter);
				}
			}
			ReloadUnsignedSignatureProperties();
		}
		
		public void AddCompleteRevocationRefs(TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
		{
			this.AddCompleteRevocationRefs(CRLs, OCSPResponses, 1, true, null);
		}
		
		/// <summary>
		/// Adds CRL and OCSP references to CompleteRevocationRefs, which has no V2 form, under the
		/// same form limits as the certificate references. Each URI comes from DoStoreCRL or
		/// DoStoreOCSPResponse.
		/// </summary>
		public void AddCompleteRevocationRefs(TElCustomCRLStorage CRLs, ArrayList OCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
		{
			int i;
			TElXMLCompleteRevocationRefs revocationRefs;
			TElOCSPResponse OCSPResponse;
			TElXMLDOMElement insertBefore;
			TElXMLDOMNode node;
			string text;
			string URI = null;
			if ((((CRLs == null) || (CRLs.Count == 0)) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if ((FXAdESForm == 8) || (FXAdESForm == 16))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || 
				(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || 
				(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || 
				 (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			revocationRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs;
			int num2;
			int i2;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						URI = "";
						DoStoreCRL(CRLs[i], ref URI);
						num2 = revocationRefs.CRLRefs.AddCRL(CRLs[i], DigestMethod, FXAdESVersion);
						revocationRefs.CRLRefs[num2].CRLIdentifier.URI = URI;
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						URI = "";
						OCSPResponse = (TElOCSPResponse) OCSPResponses[i];
						DoStoreOCSPResponse(OCSPResponse, ref URI);
						num2 = revocationRefs.OCSPRefs.AddOCSP(OCSPResponse, ResponderIdByKey, DigestMethod, FXAdESVersion);
						revocationRefs.OCSPRefs[num2].OCSPIdentifier.URI = URI;
						i++;
					}
					while (i != i2);
				}
			}
			SBUtils.__Global.ReleaseString(ref URI);
			if ((revocationRefs.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(revocationRefs, Formatter);
			}
			else
			{
				insertBefore = null;
				node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
				if (node != null)
				{
					node = node.FirstChild;
					while (node != null)
					{
						if (node.NodeType == 1)
						{
							text = node.LocalName;
							// A new CompleteRevocationRefs goes right after the complete
							// certificate references.
							if ((text != "CounterSignature") && 
								(text != "SignaturePolicyStore") && (text != "TimeStampValidationData") && (text != "AnyValidationData") && 
								(text != "SignatureTimeStamp") && (text != "CompleteCertificateRefs") && (text != "CompleteCertificateRefsV2"))
							{
								insertBefore = node as TElXMLDOMElement;
								break;
							}
						}
						node = node.NextSibling;
					}
				}
				if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(revocationRefs, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(revocationRefs, Formatter);
				}
			}
			ReloadUnsignedSignatureProperties();
		}
		
		/// <summary>
		/// Same as the ArrayList overload, with responses read from a TElOCSPResponseStorage.
		/// </summary>
		public void AddCompleteRevocationRefs(TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
		{
			int i;
			TElXMLCompleteRevocationRefs revocationRefs;
			TElOCSPResponse OCSPResponse;
			TElXMLDOMElement insertBefore;
			TElXMLDOMNode node;
			string text;
			string URI = null;
			if ((((CRLs == null) || (CRLs.Count == 0)) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if ((FXAdESForm == 8) || (FXAdESForm == 16))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || 
				 (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || 
				(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) ||
				 (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			revocationRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs;
			int num2;
			int i2;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						URI = "";
						DoStoreCRL(CRLs[i], ref URI);
						num2 = revocationRefs.CRLRefs.AddCRL(CRLs[i], DigestMethod, FXAdESVersion);
						revocationRefs.CRLRefs[num2].CRLIdentifier.URI = URI;
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						URI = "";
						OCSPResponse = OCSPResponses[i];
						DoStoreOCSPResponse(OCSPResponse, ref URI);
						num2 = revocationRefs.OCSPRefs.AddOCSP(OCSPResponse, ResponderIdByKey, DigestMethod, FXAdESVersion);
						revocationRefs.OCSPRefs[num2].OCSPIdentifier.URI = URI;
						i++;
					}
					while (i != i2);
				}
			}
			SBUtils.__Global.ReleaseString(ref URI);
			if ((revocationRefs.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(revocationRefs, Formatter);
			}
			else
			{
				insertBefore = null;
				node = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
				if (node != null)
				{
					node = node.FirstChild;
					while (node != null)
					{
						if (node.NodeType == 1)
						{
							text = node.LocalName;
							if ((text != "CounterSignature") && 
								(text != "SignaturePolicyStore") && (text != "TimeStampValidationData") && 
								(text != "AnyValidationData") && (text != "SignatureTimeStamp") && (text != "CompleteCertificateRefs") && (text != "CompleteCertificateRefsV2"))
							{
								insertBefore = node as TElXMLDOMElement;
								break;
							}
						}
						node = node.NextSibling;
					}
				}
				if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(revocationRefs, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(revocationRefs, Formatter);
				}
			}
			ReloadUnsignedSignatureProperties();
		}

		public TSBXAdESValidity AddValidationDataRefs()
		{
			// Defaults: signer from GetSignerCertificate, every kind included, digest method 1,
			// responder IDs by key.
			TSBXAdESValidity result = this.AddValidationDataRefs(null, true, true, true, true, true, true, 1, true, null);
			return result;
		}
		
		public TSBXAdESValidity AddValidationDataRefs(TElX509Certificate SigningCertificate, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
		{
			TSBXAdESValidity result = this.AddValidationDataRefs(SigningCertificate, true, true, true, true, true, true, DigestMethod, ResponderIdByKey, Formatter);
			return result;
		}
		
		public TSBXAdESValidity AddValidationDataRefs(TElX509Certificate SigningCertificate, Int16 RefsDetails, Int16 DigestMethod, TElXMLCustomFormatter Formatter)
		{
			// RefsDetails bits 1 to 32 select the six kinds in parameter order, and bit 64 is
			// inverted into ResponderIdByKey; 63 includes everything with ResponderIdByKey true,
			// 127 the same with it false.
			TSBXAdESValidity result = this.AddValidationDataRefs(SigningCertificate, (1 & RefsDetails) > 0, (2 & RefsDetails) > 0,
				(4 & RefsDetails) > 0, (8 & RefsDetails) > 0, (16 & RefsDetails) > 0, (32 & RefsDetails) > 0, DigestMethod, (64 & RefsDetails) == 0, Formatter);
			return result;
		}
		
		public TSBXAdESValidity AddValidationDataRefs(TElX509Certificate SigningCertificate, bool IncludeCRLs, bool IncludeOCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
		{
			// Attribute kinds mirror the main CRL and OCSP choices; certificates of both kinds are
			// always included.
			TSBXAdESValidity result = this.AddValidationDataRefs(SigningCertificate, true, IncludeCRLs, IncludeOCSPResponses, true, IncludeCRLs, IncludeOCSPResponses, DigestMethod, ResponderIdByKey, Formatter);
			return result;
		}
		/// <summary>
		/// Validates the signing certificate and writes CompleteCertificateRefs and
		/// CompleteRevocationRefs for what the validator used. When the signer role carries
		/// certified roles and the version is not 1, each role certificate is validated too and the
		/// attribute reference properties are written. Refused above form 5. With errors not
		/// ignored, a non-valid result returns before that stage writes anything.
		/// </summary>
		public TSBXAdESValidity AddValidationDataRefs(TElX509Certificate SigningCertificate, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool IncludeAttrCerts, bool IncludeAttrCRLs, bool IncludeAttrOCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
		{
			TElMemoryCertStorage allCertificates;
			TElMemoryCRLStorage allCRLs;
			ArrayList allOCSPResponses;
			int i;
			int i3;
			int i4;
			TSBXAdESValidity attrValidity;
			int num;
			TSBCertificateValidity lastCertificateValidityLocal;
			int lastCertificateValidityReasonLocal;
			TSBXAdESValidity result = TSBXAdESValidity.xsvIncomplete;
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
			if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
			{
				return result;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			LoadPKICache();
			if (SigningCertificate == null)
			{
				// Without an explicit certificate the one from GetSignerCertificate is used;
				// finding none is an error.
				SigningCertificate = GetSignerCertificate();
				if (SigningCertificate == null)
				{
					throw new EElXMLAdESError(726284, "Signing certificate not found");
				}
			}
			allCertificates = new TElMemoryCertStorage(null);
			allCRLs = null;
			allOCSPResponses = null;
			if (IncludeCRLs)
			{
				allCRLs = new TElMemoryCRLStorage();
			}
			if (IncludeOCSPResponses)
			{
				allOCSPResponses = new ArrayList();
			}
			try
			{
				result = ValidateCertificateAndCollectRevocationInfo(SigningCertificate, FValidationMoment, allCertificates, allCRLs, allOCSPResponses);
				if ((result != TSBXAdESValidity.xsvValid) 
					&& !FIgnoreChainValidationErrors)
				{
					return result;
				}
				// The signing certificate itself is not referenced, only the rest of what
				// validation used.
				num = allCertificates.IndexOf(SigningCertificate);
				if (num >= 0)
				{
					allCertificates.Remove(num);
				}
				if (IncludeCerts)
				{
					AddCompleteCertificateRefs(allCertificates, DigestMethod, Formatter);
				}
				// Called even when CRLs and OCSP are excluded; with both null it returns without
				// writing.
				AddCompleteRevocationRefs(allCRLs, allOCSPResponses, DigestMethod, ResponderIdByKey, Formatter);
				// Attribute stage: only for versions other than 1 and a signer role holding
				// certified roles.
				if ((FXAdESVersion != 1) && !FSignerRole.IsEmpty() && (FSignerRole.CertifiedRoles.Count > 0))
				{
					if (!IncludeAttrCerts && !IncludeAttrCRLs && !IncludeAttrOCSPResponses)
					{
						return result;
					}
					// The collections are reused for the role certificates: certificates and CRLs
					// are emptied, OCSP copies freed, and each revocation container kept, created
					// or freed according to the attribute flags.
					allCertificates.Clear();
					if (allCRLs != null)
					{
						allCRLs.Clear();
					}
					object temp15;
					if (IncludeAttrCRLs)
					{
						if (allCRLs == null)
						{
							allCRLs = new TElMemoryCRLStorage();
						}
					}
					else
					{
						temp15 = allCRLs;
						SBUtils.__Global.FreeAndNil(ref temp15);
						allCRLs = (TElMemoryCRLStorage) temp15;
					}
					if (allOCSPResponses != null)
					{
						i4 = allOCSPResponses.Count - 1;
						i = 0;
						if (i <= i4)
						{
							i4++;
							do
							{
								(allOCSPResponses[i] as TElOCSPResponse).Free();
								allOCSPResponses[i] = null;
								i++;
							}
							while (i != i4);
						}
						allOCSPResponses.Clear();
					}
					if (IncludeAttrOCSPResponses)
					{
						if (allOCSPResponses == null)
						{
							allOCSPResponses = new ArrayList();
						}
					}
					else
					{
						temp15 = allOCSPResponses;
						SBUtils.__Global.FreeAndNil(ref temp15);
						allOCSPResponses = (ArrayList) temp15;
					}
					i4 = FSignerRole.CertifiedRoles.Count - 1;
					i = 0;
					if (i <= i4)
					{
						i4++;
						do
						{
							// Same merge of last validity and reason as in
							// AddTimestampValidationData, so the fields end with the worst result
							// over the signer and all roles.
							lastCertificateValidityLocal = FLastCertificateValidity;
							lastCertificateValidityReasonLocal = FLastCertificateValidityReason;
							attrValidity = ValidateCertificateAndCollectRevocationInfo(FSignerRole.CertifiedRoles[i], FValidationMoment, allCertificates, allCRLs, allOCSPResponses);
							if ((attrValidity == TSBXAdESValidity.xsvIncomplete) && (result == TSBXAdESValidity.xsvValid)) 
							{
								result = TSBXAdESValidity.xsvIncomplete;
							}
							else if (attrValidity == TSBXAdESValidity.xsvInvalid)
							{
								result = TSBXAdESValidity.xsvInvalid;
							}
							if ((result != TSBXAdESValidity.xsvValid) && !FIgnoreChainValidationErrors)
							{
								return result;
							}
							FLastCertificateValidity = __Global.ChooseWorstCertificateValidity(FLastCertificateValidity, lastCertificateValidityLocal);
							FLastCertificateValidityReason |= lastCertificateValidityReasonLocal;
							// Each role certificate is removed after validation so only its chain
							// is referenced.
							i3 = allCertificates.IndexOf(FSignerRole.CertifiedRoles[i]);
							if (i3 >= 0)
							{
								allCertificates.Remove(i3);
							}
							i++;
						}
						while (i != i4);
					}
					if (IncludeAttrCerts)
					{
						AddAttributeCertificateRefs(allCertificates, DigestMethod, Formatter);
					}
					AddAttributeRevocationRefs(allCRLs, allOCSPResponses, DigestMethod, ResponderIdByKey, Formatter);
				}
			}
			finally
			{
				// Frees the OCSP copies, then the three collections, on every exit path including
				// the early returns.
				if (allOCSPResponses != null)
				{
					i4 = allOCSPResponses.Count - 1;
					i = 0;
					if (i <= i4)
					{
						i4++;
						do
						{
							(allOCSPResponses[i] as TElOCSPResponse).Free();
							allOCSPResponses[i] = null;
							i++;
						}
						while (i != i4);
					}
					allOCSPResponses.Clear();
				}
				object temp18 = allOCSPResponses;
				SBUtils.__Global.FreeAndNil(ref temp18);
				allOCSPResponses = (ArrayList) temp18;
				temp18 = allCRLs;
				SBUtils.__Global.FreeAndNil(ref temp18);
				allCRLs = (TElMemoryCRLStorage) temp18;
				temp18 = allCertificates;
				SBUtils.__Global.FreeAndNil(ref temp18);
				allCertificates = (TElMemoryCertStorage) temp18;
			}
			return result;
		}
		
		public void AddAttrAuthoritiesCertValues(TElCustomCertStorage Certs)
		{
			this.AddAttrAuthoritiesCertValues(Certs, null);
		}
		/// <summary>
		/// Adds encapsulated certificates to AttrAuthoritiesCertValues and writes it, rewritten in
		/// place if it exists or else placed before AttributeRevocationValues when that exists.
		/// Refused above form 7.
		/// </summary>
		public void AddAttrAuthoritiesCertValues(TElCustomCertStorage Certs, TElXMLCustomFormatter Formatter)
		{
			if ((Certs == null) || (Certs.Count == 0))
			{
				return;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLCertificateValues certificateValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues;
			TElXMLDOMElement insertBefore;
			int i;
			int i2 = Certs.Count - 1;
			i = 0;
			if (i <= i2)
			{
				i2++;
				do
				{
					// Certificates are added to the object loaded from the XML by the last reload,
					// so a rewritten element holds old and new entries.
					certificateValues.EncapsulatedX509Certificates.AddCertificate(Certs[i], FXAdESVersion);
					i++;
				}
				while (i != i2);
			}
			if ((certificateValues.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(certificateValues, Formatter);
			}
			else
			{
				insertBefore = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues.XMLElement;
				if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(certificateValues, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(certificateValues, Formatter);
				}
			}
			ReloadUnsignedSignatureProperties();
		}
		
		public void AddCertificateValues(TElCustomCertStorage Certs)
		{
			this.AddCertificateValues(Certs, null);
		}
		/// <summary>
		/// Adds encapsulated certificates to CertificateValues; refused above form 7. A new element
		/// goes before RevocationValues, or for version 3 and up before the attribute value
		/// elements, else it is appended.
		/// </summary>
		public void AddCertificateValues(TElCustomCertStorage Certs, TElXMLCustomFormatter Formatter)
		{
			if ((Certs == null) || (Certs.Count == 0))
			{
				return;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLCertificateValues certificateValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CertificateValues;
			TElXMLDOMElement insertBefore;
			int i;
			int i2 = Certs.Count - 1;
			i = 0;
			if (i <= i2)
			{
				i2++;
				do
				{
					certificateValues.EncapsulatedX509Certificates.AddCertificate(Certs[i], FXAdESVersion);
					i++;
				}
				while (i != i2);
			}
			if ((certificateValues.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(certificateValues, Formatter);
			}
			else
			{
				insertBefore = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues.XMLElement;
				// For version 3 and up, when RevocationValues is absent the attribute value
				// elements serve as the insertion point.
				if (((insertBefore == null) && (FXAdESVersion >= 3)))
				{
					insertBefore = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues.XMLElement;
				}
				if (((insertBefore == null) && (FXAdESVersion >= 3)))
				{
					insertBefore = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues.XMLElement;
				}
				if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(certificateValues, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(certificateValues, Formatter);
				}
			}
			ReloadUnsignedSignatureProperties();
		}
		
		public void AddAttributeRevocationValues(TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
		{
			this.AddAttributeRevocationValues(CRLs, OCSPResponses, null);
		}
		
		/// <summary>
		/// Adds CRLs and OCSP responses to AttributeRevocationValues; refused above form 7. A new
		/// element is always appended.
		/// </summary>
		public void AddAttributeRevocationValues(TElCustomCRLStorage CRLs, ArrayList OCSPResponses, TElXMLCustomFormatter Formatter)
		{
			if ((((CRLs == null) || (CRLs.Count == 0)) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLRevocationValues revocationValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues;
			int i;
			int i2;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						revocationValues.CRLValues.AddCRL(CRLs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						TElOCSPResponse OCSPResponse = (TElOCSPResponse) OCSPResponses[i];
						revocationValues.OCSPValues.AddOCSPResponse(OCSPResponse, FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((revocationValues.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(revocationValues, Formatter);
			}
			else
			{
				AppendUnsignedSignatureProperty(revocationValues, Formatter);
			}
			ReloadUnsignedSignatureProperties();
		}
		
		public void AddRevocationValues(TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
		{
			this.AddRevocationValues(CRLs, OCSPResponses, null);
		}
		/// <summary>
		/// Adds CRLs and OCSP responses to RevocationValues; refused above form 7. For version 3
		/// and up a new element goes before AttrAuthoritiesCertValues or AttributeRevocationValues;
		/// otherwise it is appended.
		/// </summary>
		public void AddRevocationValues(TElCustomCRLStorage CRLs, ArrayList OCSPResponses, TElXMLCustomFormatter Formatter)
		{
			if ((((CRLs == null) || (CRLs.Count == 0)) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLRevocationValues revocationValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues;
			int i;
			int i2;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						revocationValues.CRLValues.AddCRL(CRLs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						TElOCSPResponse OCSPResponse = (TElOCSPResponse) OCSPResponses[i];
						revocationValues.OCSPValues.AddOCSPResponse(OCSPResponse, FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((revocationValues.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(revocationValues, Formatter);
			}
			else
			{
				TElXMLDOMElement insertBefore;
				if ((FXAdESVersion >= 3))
				{
					insertBefore = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues.XMLElement;
					if ((insertBefore == null))
					{
						insertBefore = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues.XMLElement;
					}
				}
				else
				{
					insertBefore = null;
				}
				if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(revocationValues, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(revocationValues, Formatter);
				}
			}
			ReloadUnsignedSignatureProperties();
		}
		
		/// <summary>
		/// Same as the ArrayList overload, with responses read from a TElOCSPResponseStorage.
		/// </summary>
		public void AddRevocationValues(TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, TElXMLCustomFormatter Formatter)
		{
			if ((((CRLs == null) || (CRLs.Count == 0)) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLRevocationValues revocationValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues;
			int i;
			int i2;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						revocationValues.CRLValues.AddCRL(CRLs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						TElOCSPResponse OCSPResponse = OCSPResponses[i];
						revocationValues.OCSPValues.AddOCSPResponse(OCSPResponse, FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((revocationValues.XMLElement != null))
			{
				ReplaceUnsignedSignatureProperty(revocationValues, Formatter);
			}
			else
			{
				TElXMLDOMElement insertBefore;
				if ((FXAdESVersion >= 3))
				{
					insertBefore = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues.XMLElement;
					if ((insertBefore == null))
					{
						insertBefore = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues.XMLElement;
					}
				}
				else
				{
					insertBefore = null;
				}
				if ((insertBefore != null))
				{
					InsertBeforeUnsignedSignatureProperty(revocationValues, insertBefore, Formatter);
				}
				else
				{
					AppendUnsignedSignatureProperty(revocationValues, Formatter);
				}
			}
			ReloadUnsignedSignatureProperties();
		}

		public TSBXAdESValidity AddValidationDataValues()
		{
			// Defaults: signer from GetSignerCertificate, every kind included, no duplicates
			// allowed.
			TSBXAdESValidity result = this.AddValidationDataValues(null, true, true, true, true, true, true, false, false, false, null);
			return result;
		}
		
		public TSBXAdESValidity AddValidationDataValues(TElX509Certificate SigningCertificate, TElXMLCustomFormatter Formatter)
		{
			TSBXAdESValidity result = this.AddValidationDataValues(SigningCertificate, true, true, true, true, true, true, false, false, false, Formatter);
			return result;
		}
		
		public TSBXAdESValidity AddValidationDataValues(TElX509Certificate SigningCertificate, bool IncludeCRLs, bool IncludeOCSPResponses, TElXMLCustomFormatter Formatter)
		{
			TSBXAdESValidity result = this.AddValidationDataValues(SigningCertificate, true, IncludeCRLs, IncludeOCSPResponses, true, IncludeCRLs, IncludeOCSPResponses, false, false, false, Formatter);
			return result;
		}
		
		public TSBXAdESValidity AddValidationDataValues(TElX509Certificate SigningCertificate, Int16 ValuesDetails, TElXMLCustomFormatter Formatter)
		{
			// ValuesDetails bits 1 to 32 select the six kinds and 64, 128 and 256 allow duplicate
			// certificates, CRLs and OCSP responses; 63 writes everything without duplicates, 511
			// also allows duplicates of each kind.
			TSBXAdESValidity result = this.AddValidationDataValues(SigningCertificate,
				(1 & ValuesDetails) > 0, (2 & ValuesDetails) > 0, (4 & ValuesDetails) > 0, (8 & ValuesDetails) > 0, (16 & ValuesDetails) > 0, (32 & ValuesDetails) > 0, (64 & ValuesDetails) > 0, (128 & ValuesDetails) > 0, (256 & ValuesDetails) > 0, Formatter);
			return result;
		}
		
	    /// <summary>
	    /// Validates the signing certificate and writes CertificateValues and RevocationValues for
	    /// what the validator used, dropping items the signature already holds unless duplicates
	    /// are allowed. When the version is 3 or higher and the signer role has certified roles,
	    /// those are validated and written to the attribute value elements. Refused above form 7.
	    /// With errors not ignored, a non-valid result returns before that stage writes anything.
	    /// </summary>
	    public TSBXAdESValidity AddValidationDataValues(TElX509Certificate SigningCertificate, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool IncludeAttrCerts, bool IncludeAttrCRLs, bool IncludeAttrOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication, TElXMLCustomFormatter Formatter)
		{
			TElMemoryCertStorage allCertificates;
			TElMemoryCRLStorage allCRLs;
			ArrayList allOCSPResponses;
			int i;
			int i3;
			int i4;
			TSBXAdESValidity attrValidity;
			TSBCertificateValidity lastCertificateValidityLocal;
			int lastCertificateValidityReasonLocal;
			TSBXAdESValidity result = TSBXAdESValidity.xsvIncomplete;
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
			if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
			{
				return result;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
			{
				throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
			}
			if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			LoadPKICache();
			if (SigningCertificate == null)
			{
				SigningCertificate = GetSignerCertificate();
				if (SigningCertificate == null)
				{
					throw new EElXMLAdESError(726284, "Signing certificate not found");
				}
			}
			allCertificates = new TElMemoryCertStorage(null);
			allCRLs = null;
			allOCSPResponses = null;
			if (IncludeCRLs)
			{
				allCRLs = new TElMemoryCRLStorage();
			}
			if (IncludeOCSPResponses)
			{
				allOCSPResponses = new ArrayList();
			}
			try
			{
				result = ValidateCertificateAndCollectRevocationInfo(SigningCertificate, FValidationMoment, allCertificates, allCRLs, allOCSPResponses);
				if ((result != TSBXAdESValidity.xsvValid) && !FIgnoreChainValidationErrors)
				{
					return result;
				}

				if (IncludeCerts)
				{
					// Certificates already in KeyInfo are dropped unless duplicates are allowed.
					// The signing certificate is not removed separately on this path.
					if (!AllowCertsDuplication && (FKeyInfo != null) && (allCertificates.Count > 0))
					{
						i3 = 0;
						i = allCertificates.Count - 1;
						if (i >= i3)
						{
							i3--;
							do
							{
								if (FKeyInfo.IsCertificatePresent(allCertificates[i]))
								{
									allCertificates.Remove(i);
								}
								i--;
							}
							while (i != i3);
						}
					}
					// From form 7 on, certificates already in CertificateValues are dropped as
					// well.
					if (!AllowCertsDuplication && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7) && (allCertificates.Count > 0))
					{
						TElMemoryCertStorage tempStorage = new TElMemoryCertStorage(null);
						try
						{
							__Global.ExtractCertsFromCertificateValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CertificateValues, tempStorage, 1);
							i3 = 0;
							i = allCertificates.Count - 1;
							if (i >= i3)
							{
								i3--;
								do
								{
									if (tempStorage.Contains(allCertificates[i]))
									{
										allCertificates.Remove(i);
									}
									i--;
								}
								while (i != i3);
							}
						}
						finally
						{
							object temp5 = tempStorage;
							SBUtils.__Global.FreeAndNil(ref temp5);
							tempStorage = (TElMemoryCertStorage) temp5;
						}
					}
					AddCertificateValues(allCertificates, Formatter);
				}

				// From form 7 on, CRLs already in RevocationValues are dropped.
				if (!AllowCRLsDuplication && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7) && ((allCRLs != null) && (allCRLs.Count > 0)))
				{
					TElMemoryCRLStorage tempStorage = new TElMemoryCRLStorage();
					try
					{
						__Global.ExtractCRLsFromRevocationValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues, tempStorage, 1);
						i3 = 0;
						i = allCRLs.Count - 1;
						if (i >= i3)
						{
							i3--;
							do
							{
								if (tempStorage.IndexOf(allCRLs[i]) >= 0)
								{
									allCRLs.Remove(i);
								}
								i--;
							}
							while (i != i3);
						}
					}
					finally
					{
						object temp6 = tempStorage;
						SBUtils.__Global.FreeAndNil(ref temp6);
						tempStorage = (TElMemoryCRLStorage) temp6;
					}
				}
				// From form 7 on, OCSP responses already in RevocationValues are dropped and
				// freed.
				if (!AllowOCSPResponsesDuplication && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7) && ((allOCSPResponses != null) && (allOCSPResponses.Count > 0)))
				{
					TElOCSPResponseStorage tempStorage = new TElOCSPResponseStorage();
					try
					{
						__Global.ExtractOCSPsFromRevocationValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues, tempStorage, 1);
						i3 = 0;
						i = allOCSPResponses.Count - 1;
						if (i >= i3)
						{
							i3--;
							do
							{
								if (tempStorage.IndexOfSameResponse(allOCSPResponses[i] as TElOCSPResponse) >= 0)
								{
									(allOCSPResponses[i] as TElOCSPResponse).Free();
									allOCSPResponses[i] = null;
									allOCSPResponses.RemoveAt(i);
								}
								i--;
							}
							while (i != i3);
						}
					}
					finally
					{
						object temp8 = tempStorage;
						SBUtils.__Global.FreeAndNil(ref temp8);
						tempStorage = (TElOCSPResponseStorage) temp8;
					}
				}
				// Called even when no revocation data was collected; it returns when both inputs
				// are empty.
				AddRevocationValues(allCRLs, allOCSPResponses, Formatter);
				// Attribute stage: version 3 or higher and a signer role holding certified roles.
				if ((FXAdESVersion >= 3) && !FSignerRole.IsEmpty() && (FSignerRole.CertifiedRoles.Count > 0))
				{
					if (!IncludeAttrCerts && !IncludeAttrCRLs && !IncludeAttrOCSPResponses)
					{
						return result;
					}
					allCertificates.Clear();
					if (allCRLs != null)
					{
						allCRLs.Clear();
					}
					object temp15;
					if (IncludeAttrCRLs)
					{
						if (allCRLs == null)
						{
							allCRLs = new TElMemoryCRLStorage();
						}
					}
					else
					{
						temp15 = allCRLs;
						SBUtils.__Global.FreeAndNil(ref temp15);
						allCRLs = (TElMemoryCRLStorage) temp15;
					}
					if (allOCSPResponses != null)
					{
						i4 = allOCSPResponses.Count - 1;
						i = 0;
						if (i <= i4)
						{
							i4++;
							do
							{
								(allOCSPResponses[i] as TElOCSPResponse).Free();
								allOCSPResponses[i] = null;
								i++;
							}
							while (i != i4);
						}
						allOCSPResponses.Clear();
					}
					if (IncludeAttrOCSPResponses)
					{
						if (allOCSPResponses == null)
						{
							allOCSPResponses = new ArrayList();
						}
					}
					else
					{
						temp15 = allOCSPResponses;
						SBUtils.__Global.FreeAndNil(ref temp15);
						allOCSPResponses = (ArrayList) temp15;
					}
					i4 = FSignerRole.CertifiedRoles.Count - 1;
					i = 0;
					if (i <= i4)
					{
						i4++;
						do
						{
							lastCertificateValidityLocal = FLastCertificateValidity;
							lastCertificateValidityReasonLocal = FLastCertificateValidityReason;
							attrValidity = ValidateCertificateAndCollectRevocationInfo(FSignerRole.CertifiedRoles[i], FValidationMoment, allCertificates, allCRLs, allOCSPResponses);
							if ((attrValidity == TSBXAdESValidity.xsvIncomplete) && (result == TSBXAdESValidity.xsvValid))
							{
								result = TSBXAdESValidity.xsvIncomplete;
							}
							else if (attrValidity == TSBXAdESValidity.xsvInvalid)
							{
								result = TSBXAdESValidity.xsvInvalid;
							}
							if ((result != TSBXAdESValidity.xsvValid) && !FIgnoreChainValidationErrors)
							{
								return result;
							}
							FLastCertificateValidity = __Global.ChooseWorstCertificateValidity(FLastCertificateValidity, lastCertificateValidityLocal);
							FLastCertificateValidityReason |= lastCertificateValidityReasonLocal;
							i3 = allCertificates.IndexOf(FSignerRole.CertifiedRoles[i]);
							if (i3 >= 0)
							{
								allCertificates.Remove(i3);
							}
							i++;
						}
						while (i != i4);
					}
					// Attribute certificates are filtered against KeyInfo and the existing
					// AttrAuthoritiesCertValues before writing.
					if (IncludeAttrCerts)
					{
						if (!AllowCertsDuplication && (FKeyInfo != null) && (allCertificates.Count > 0))
						{
							i3 = 0;
							i = allCertificates.Count - 1;
							if (i >= i3)
							{
								i3--;
								do
								{
									if (FKeyInfo.IsCertificatePresent(allCertificates[i]))
									{
										allCertificates.Remove(i);
									}
									i--;
								}
								while (i != i3);
							}
						}
						if (!AllowCertsDuplication && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7) && (allCertificates.Count > 0))
						{
							TElMemoryCertStorage tempStorage = new TElMemoryCertStorage(null);
							try
							{
								__Global.ExtractCertsFromCertificateValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues, tempStorage, 1);
								i3 = 0;
								i = allCertificates.Count - 1;
								if (i >= i3)
								{
									i3--;
									do
									{
										if (tempStorage.Contains(allCertificates[i]))
										{
											allCertificates.Remove(i);
										}
										i--;
									}
									while (i != i3);
								}
							}
							finally
							{
								object temp17 = tempStorage;
								SBUtils.__Global.FreeAndNil(ref temp17);
								tempStorage = (TElMemoryCertStorage) temp17;
							}
						}
						AddAttrAuthoritiesCertValues(allCertificates, Formatter);
					}
					// Attribute CRLs and OCSP responses are filtered against the existing
					// AttributeRevocationValues.
					if (!AllowCRLsDuplication && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7) && ((allCRLs != null) && (allCRLs.Count > 0)))
					{
						TElMemoryCRLStorage tempStorage = new TElMemoryCRLStorage();
						try
						{
							__Global.ExtractCRLsFromRevocationValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues, tempStorage, 1);
							i3 = 0;
							i = allCRLs.Count - 1;
							if (i >= i3)
							{
								i3--;
								do
								{
									if (tempStorage.IndexOf(allCRLs[i]) >= 0)
									{
										allCRLs.Remove(i);
									}
									i--;
								}
								while (i != i3);
							}
						}
						finally
						{
							object temp18 = tempStorage;
							SBUtils.__Global.FreeAndNil(ref temp18);
							tempStorage = (TElMemoryCRLStorage) temp18;
						}
					}
					if (!AllowOCSPResponsesDuplication && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7) && ((allOCSPResponses != null) && (allOCSPResponses.Count > 0)))
					{
						TElOCSPResponseStorage tempStorage = new TElOCSPResponseStorage();
						try
						{
							__Global.ExtractOCSPsFromRevocationValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues, tempStorage, 1);
							i3 = 0;
							i = allOCSPResponses.Count - 1;
							if (i >= i3)
							{
								i3--;
								do
								{
									if (tempStorage.IndexOfSameResponse(allOCSPResponses[i] as TElOCSPResponse) >= 0)
									{
										(allOCSPResponses[i] as TElOCSPResponse).Free();
										allOCSPResponses[i] = null;
										allOCSPResponses.RemoveAt(i);
									}
									i--;
								}
								while (i != i3);
							}
						}
						finally
						{
							object temp20 = tempStorage;
							SBUtils.__Global.FreeAndNil(ref temp20);
							tempStorage = (TElOCSPResponseStorage) temp20;
						}
					}
					AddAttributeRevocationValues(allCRLs, allOCSPResponses, Formatter);
				}
			}
			finally
			{
				if (allOCSPResponses != null)
				{
					i4 = allOCSPResponses.Count - 1;
					i = 0;
					if (i <= i4)
					{
						i4++;
						do
						{
							(allOCSPResponses[i] as TElOCSPResponse).Free();
							allOCSPResponses[i] = null;
							i++;
						}
						while (i != i4);
					}
					allOCSPResponses.Clear();
				}
				object temp23 = allOCSPResponses;
				SBUtils.__Global.FreeAndNil(ref temp23);
				allOCSPResponses = (ArrayList) temp23;
				temp23 = allCRLs;
				SBUtils.__Global.FreeAndNil(ref temp23);
				allCRLs = (TElMemoryCRLStorage) temp23;
				temp23 = allCertificates;
				SBUtils.__Global.FreeAndNil(ref temp23);
				allCertificates = (TElMemoryCertStorage) temp23;
			}
			return result;
		}
		
		public TSBXAdESValidity AddAnyValidationData()
		{
			// Defaults: signer certificate, empty URI, every kind included, no duplicates.
			TSBXAdESValidity result = this.AddAnyValidationData(null, "", true, true, true, false, false, false, null);
			return result;
		}
		
		public TSBXAdESValidity AddAnyValidationData(TElX509Certificate Certificate, TElXMLCustomFormatter Formatter)
		{
			TSBXAdESValidity result = this.AddAnyValidationData(Certificate, "", true, true, true, false, false, false, Formatter);
			return result;
		}
		
		public TSBXAdESValidity AddAnyValidationData(TElX509Certificate Certificate, bool IncludeCRLs, bool IncludeOCSPResponses, TElXMLCustomFormatter Formatter)
		{
			TSBXAdESValidity result = this.AddAnyValidationData(Certificate, "", true, IncludeCRLs, IncludeOCSPResponses, false, false, false, Formatter);
			return result;
		}
		
		public TSBXAdESValidity AddAnyValidationData(TElX509Certificate Certificate, string URI, Int16 Details, TElXMLCustomFormatter Formatter)
		{
			// Details uses the same bits as AddTimestampValidationData: 1, 2 and 4 select kinds,
			// 8, 16 and 32 allow duplicates.
			TSBXAdESValidity result = this.AddAnyValidationData(Certificate, URI, (1 & Details) > 0, (2 & Details) > 0, (4 & Details) > 0, (8 & Details) > 0, (16 & Details) > 0, (32 & Details) > 0, Formatter);
			return result;
		}
		
		/// <summary>
		/// Validates one certificate (the signer by default), collects its chain and revocation
		/// data, drops items the signature already holds unless duplicates are allowed, and writes
		/// the rest as a new AnyValidationData property. It has no form check and no early exit
		/// when no kind is requested.
		/// </summary>
		public TSBXAdESValidity AddAnyValidationData(TElX509Certificate Certificate, string URI, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication, TElXMLCustomFormatter Formatter)
		{
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
			if (Certificate == null)
			{
				Certificate = GetSignerCertificate();
				if (Certificate == null)
				{
					throw new EElXMLAdESError(726284, "Signing certificate not found");
				}
			}
			if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
			}
			TElMemoryCertStorage allCertificates;
			TElMemoryCertStorage tempStorage;
			TElMemoryCertStorage existingCerts;
			TElMemoryCRLStorage allCRLs;
			TElMemoryCRLStorage tempCRLStorage;
			ArrayList allOCSPResponses;
			TElOCSPResponseStorage tempOCSPStorage;
			int i;
			int i2;
			TSBXAdESValidity result;
			// result3 uses the same combining rule as the multi-certificate methods; with a single
			// certificate it ends equal to that validation's result.
			TSBXAdESValidity result3 = TSBXAdESValidity.xsvValid;
			LoadPKICache();
			allCertificates = new TElMemoryCertStorage(null);
			tempStorage = null;
			allCRLs = null;
			allOCSPResponses = null;
			if (IncludeCerts)
			{
				tempStorage = allCertificates;
			}
			if (IncludeCRLs)
			{
				allCRLs = new TElMemoryCRLStorage();
			}
			if (IncludeOCSPResponses)
			{
				allOCSPResponses = new ArrayList();
			}
			try
			{
				result = ValidateCertificateAndCollectRevocationInfo(Certificate, FValidationMoment, allCertificates, allCRLs, allOCSPResponses);
				if ((result == TSBXAdESValidity.xsvIncomplete) && (result3 == TSBXAdESValidity.xsvValid))
				{
					result3 = TSBXAdESValidity.xsvIncomplete;
				}
				else if (result == TSBXAdESValidity.xsvInvalid)
				{
					result3 = TSBXAdESValidity.xsvInvalid;
				}
				if ((result3 != TSBXAdESValidity.xsvValid) && !FIgnoreChainValidationErrors)
				{
					return result3;
				}
				// The validated certificate itself is not written, only the rest of what
				// validation used.
				i2 = allCertificates.IndexOf(Certificate);
				if (i2 >= 0)
				{
					allCertificates.Remove(i2);
				}
				// Certificates already present anywhere in the signature are dropped.
				if ((!AllowCertsDuplication && (tempStorage != null) && (tempStorage.Count > 0)))
				{
					existingCerts = new TElMemoryCertStorage(null);
					try
					{
						ExtractAllCertificates(existingCerts);
						i2 = 0;
						i = tempStorage.Count - 1;
						if (i >= i2)
						{
							i2--;
							do
							{
								if (existingCerts.IsPresent(tempStorage[i]))
								{
									tempStorage.Remove(i);
								}
								i--;
							}
							while (i != i2);
						}
					}
					finally
					{
						object temp6 = existingCerts;
						SBUtils.__Global.FreeAndNil(ref temp6);
						existingCerts = (TElMemoryCertStorage) temp6;
					}
				}
				if ((!AllowCRLsDuplication && (allCRLs != null) && (allCRLs.Count > 0)))
				{
					tempCRLStorage = new TElMemoryCRLStorage();
					try
					{
						ExtractAllCRLs(tempCRLStorage);
						i2 = 0;
						i = allCRLs.Count - 1;
						if (i >= i2)
						{
							i2--;
							do
							{
								if (tempCRLStorage.IndexOf(allCRLs[i]) >= 0)
								{
									allCRLs.Remove(i);
								}
								i--;
							}
							while (i != i2);
						}
					}
					finally
					{
						object temp7 = tempCRLStorage;
						SBUtils.__Global.FreeAndNil(ref temp7);
						tempCRLStorage = (TElMemoryCRLStorage) temp7;
					}
				}
				if ((!AllowOCSPResponsesDuplication && (allOCSPResponses != null) && (allOCSPResponses.Count > 0)))
				{
					tempOCSPStorage = new TElOCSPResponseStorage();
					try
					{
						ExtractAllOCSPResponses(tempOCSPStorage);
						i2 = 0;
						i = allOCSPResponses.Count - 1;
						if (i >= i2)
						{
							i2--;
							do
							{
								if (tempOCSPStorage.IndexOfSameResponse(allOCSPResponses[i] as TElOCSPResponse) >= 0)
								{
									(allOCSPResponses[i] as TElOCSPResponse).Free();
									allOCSPResponses[i] = null;
									allOCSPResponses.RemoveAt(i);
								}
								i--;
							}
							while (i != i2);
						}
					}
					finally
					{
						object temp9 = tempOCSPStorage;
						SBUtils.__Global.FreeAndNil(ref temp9);
						tempOCSPStorage = (TElOCSPResponseStorage) temp9;
					}
				}
				// tempStorage is null when certificates are excluded, so only revocation data is
				// written.
				AddAnyValidationData(tempStorage, allCRLs, allOCSPResponses, URI, Formatter);
			}
			finally
			{
				if (allOCSPResponses != null)
				{
					i2 = allOCSPResponses.Count - 1;
					i = 0;
					if (i <= i2)
					{
						i2++;
						do
						{
							(allOCSPResponses[i] as TElOCSPResponse).Free();
							allOCSPResponses[i] = null;
							i++;
						}
						while (i != i2);
					}
					allOCSPResponses.Clear();
				}
				object temp12 = allOCSPResponses;
				SBUtils.__Global.FreeAndNil(ref temp12);
				allOCSPResponses = (ArrayList) temp12;
				temp12 = allCRLs;
				SBUtils.__Global.FreeAndNil(ref temp12);
				allCRLs = (TElMemoryCRLStorage) temp12;
				temp12 = allCertificates;
				SBUtils.__Global.FreeAndNil(ref temp12);
				allCertificates = (TElMemoryCertStorage) temp12;
			}
			return result3;
		}
		
		/// <summary>
		/// Writes one new AnyValidationData property in the same way TimeStampValidationData is
		/// written: requires version 3 or higher, raises 3 to 4, sets the URI only when non-empty,
		/// and always appends. Empty input does nothing.
		/// </summary>
		public void AddAnyValidationData(TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, ArrayList OCSPResponses, string URI, TElXMLCustomFormatter Formatter)
		{
			if (((((Certs == null) || (Certs.Count == 0)) && ((CRLs == null) || (CRLs.Count == 0))) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if (FXAdESVersion < 3)
			{
				throw new EElXMLAdESError(726273, "Invalid XAdES version");
			}
			if (FXAdESVersion == 3)
			{
				FXAdESVersion = 4;
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLAnyValidationData anyValidationData = new TElXMLAnyValidationData(FXAdESVersion);
			FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AnyValidationDataList.Add(anyValidationData);
			string temp = URI;
			if ((temp != null) && (temp.Length > 0))
			{
				anyValidationData.URI = URI;
			}
			TElXMLCertificateValues certificateValues;
			TElXMLRevocationValues revocationValues;
			TElOCSPResponse item;
			int i;
			int i2;
			if ((Certs != null))
			{
				certificateValues = anyValidationData.CertificateValues;
				i2 = Certs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						certificateValues.EncapsulatedX509Certificates.AddCertificate(Certs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			revocationValues = anyValidationData.RevocationValues;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						revocationValues.CRLValues.AddCRL(CRLs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						item = (TElOCSPResponse) OCSPResponses[i];
						revocationValues.OCSPValues.AddOCSPResponse(item, FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			AppendUnsignedSignatureProperty(anyValidationData, Formatter);
			ReloadUnsignedSignatureProperties();
		}
		
		/// <summary>
		/// Same as the ArrayList overload, with responses read from a TElOCSPResponseStorage.
		/// </summary>
		public void AddAnyValidationData(TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, string URI, TElXMLCustomFormatter Formatter)
		{
			if (((((Certs == null) || (Certs.Count == 0)) && ((CRLs == null) || (CRLs.Count == 0))) && ((OCSPResponses == null) || (OCSPResponses.Count == 0))))
			{
				return;
			}
			if (FXAdESVersion < 3)
			{
				throw new EElXMLAdESError(726273, "Invalid XAdES version");
			}
			if (FXAdESVersion == 3)
			{
				FXAdESVersion = 4;
			}
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLAnyValidationData anyValidationData = new TElXMLAnyValidationData(FXAdESVersion);
			FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AnyValidationDataList.Add(anyValidationData);
			string temp = URI;
			if ((temp != null) && (temp.Length > 0))
			{
				anyValidationData.URI = URI;
			}
			TElXMLCertificateValues certificateValues;
			TElXMLRevocationValues revocationValues;
			TElOCSPResponse item;
			int i;
			int i2;
			if ((Certs != null))
			{
				certificateValues = anyValidationData.CertificateValues;
				i2 = Certs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						certificateValues.EncapsulatedX509Certificates.AddCertificate(Certs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			revocationValues = anyValidationData.RevocationValues;
			if ((CRLs != null))
			{
				i2 = CRLs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						revocationValues.CRLValues.AddCRL(CRLs[i], FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			if ((OCSPResponses != null))
			{
				i2 = OCSPResponses.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						item = OCSPResponses[i];
						revocationValues.OCSPValues.AddOCSPResponse(item, FXAdESVersion);
						i++;
					}
					while (i != i2);
				}
			}
			AppendUnsignedSignatureProperty(anyValidationData, Formatter);
			ReloadUnsignedSignatureProperties();
		}

		/// <summary>
		/// Finds the signing certificate and returns the cached object for it, or null. It tries
		/// the remembered result, then the first chain of FSigningCertificates, then certificates
		/// resolved from the SigningCertificate IDs; only when the signature lists no such IDs does
		/// it fall back to the verifier's signer certificate and the KeyInfo certificates. The
		/// chosen one is returned only if the PKI cache holds a certificate with the same SHA-1
		/// hash, which is then remembered.
		/// </summary>
		public TElX509Certificate GetSignerCertificate()
		{
			TElX509Certificate certificate = null;
			if (FCachedSignerCertificate != null)
			{
				certificate = FCachedSignerCertificate;
				return certificate;
			}
			// A result taken from FSigningCertificates is not stored in FCachedSignerCertificate.
			if ((FSigningCertificates != null) && (FSigningCertificates.Count > 0) && (FSigningCertificates.ChainCount > 0))
			{
				certificate = FSigningCertificates[FSigningCertificates.get_Chains(0)];
				return certificate;
			}
			if (FQualifyingProperties == null)
			{
				return certificate;
			}
			TElXMLVerifier verifier;
			if ((this is TElXAdESVerifier) && ((this as TElXAdESVerifier).FVerifier != null) &&
				((this as TElXAdESVerifier).FVerifier is TElXMLVerifier))
			{
				verifier = (this as TElXAdESVerifier).FVerifier as TElXMLVerifier;
			}
			else
			{
				verifier = null;
			}
			// The verifier's signer certificate is put into the cache first so the SHA-1 lookup
			// below can find it.
			if ((verifier != null) && verifier.SignerCertificate != null && !FCachedCertificates.Contains(verifier.SignerCertificate))
			{
				FCachedCertificates.Add(verifier.SignerCertificate, true);
			}
			TElMemoryCertStorage certs = new TElMemoryCertStorage(null);
			try
			{
				ExtractCertFromSigningCertificate(certs);
				// The fallback applies only when the signature lists no signing-certificate IDs of
				// either kind and nothing usable was resolved.
				if ((FQualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificate.Count == 0 && FQualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificateV2.Count == 0) && ((certs.Count == 0) || (certs.ChainCount == 0)))
				{
					certs.Clear();
					if ((verifier != null) && (verifier.SignerCertificate != null))
					{
						certs.Add(verifier.SignerCertificate, true);
					}
					if (FKeyInfo != null)
					{
						FKeyInfo.ExtractAllCertificates(certs);
					}
				}
				if (certs.Count > 0 && certs.ChainCount > 0)
				{
					var c2 = certs[certs.get_Chains(0)];
					var c3 = FCachedCertificates.FindByHashSHA1(c2.GetHashSHA1());
					if (c3 >= 0)
					{
						certificate = FCachedCertificates[c3];
						FCachedSignerCertificate = certificate;
						return certificate;
					}
				}
			}
			finally
			{
				object temp3 = certs;
				SBUtils.__Global.FreeAndNil(ref temp3);
				certs = (TElMemoryCertStorage) temp3;
			}
			return certificate;
		}
		
		/// <summary>
		/// Raises OnBeforeSaveUnsignedProperty, ensures the containers, rebuilds the formatter's
		/// ancestry, and writes Element as the last element child, placed before a trailing
		/// whitespace text node when there is one.
		/// </summary>
		public void AppendUnsignedSignatureProperty(TElXMLAdESElement Element, TElXMLCustomFormatter Formatter)
		{
			DoBeforeSaveUnsignedProperty(Element);
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLUnsignedSignatureProperties xMLUnsignedSignatureProperties = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
			ReInitFormatter(Formatter, xMLUnsignedSignatureProperties.XMLElement);
			var xMLDOMDocument = FQualifyingProperties.XMLElement.OwnerDocument;
			var xMLDOMNode = xMLUnsignedSignatureProperties.XMLElement.LastChild;
			if (xMLDOMNode != null && xMLDOMNode.NodeType == 3
			                       && SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(xMLDOMNode.NodeValue)))
			{
				SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, xMLUnsignedSignatureProperties.XMLElement, 
					xMLDOMNode, Element, xMLDOMDocument);
			}
			else
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, xMLUnsignedSignatureProperties.XMLElement, Element, xMLDOMDocument);
			}
		}
		
		/// <summary>
		/// Same steps as AppendUnsignedSignatureProperty, but Element is written before ChildRef,
		/// the existing child found by the callers' position searches.
		/// </summary>
		public void InsertBeforeUnsignedSignatureProperty(TElXMLAdESElement Element, TElXMLDOMNode ChildRef, TElXMLCustomFormatter Formatter)
		{
			DoBeforeSaveUnsignedProperty(Element);
			EnsureUnsignedSignatureProperties(Formatter);
			TElXMLUnsignedSignatureProperties xMLUnsignedSignatureProperties = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
			ReInitFormatter(Formatter, xMLUnsignedSignatureProperties.XMLElement);
			TElXMLDOMDocument xMLDOMDocument = FQualifyingProperties.XMLElement.OwnerDocument;
			SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, xMLUnsignedSignatureProperties.XMLElement, ChildRef, Element, 
				xMLDOMDocument);
		}
		
		/// <summary>
		/// Rewrites an element that is already in the document at its current position; throws when
		/// the element or its container has no XML yet. Unlike append and insert, it does not
		/// create missing containers.
		/// </summary>
		public void ReplaceUnsignedSignatureProperty(TElXMLAdESElement Element, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMNode insertBefore;
			TElXMLUnsignedSignatureProperties xMLUnsignedSignatureProperties = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
			if ((Element.XMLElement == null) || (xMLUnsignedSignatureProperties.XMLElement == null))
			{
				throw new EElXMLAdESError(725006, "No XML element available.");
			}
			DoBeforeSaveUnsignedProperty(Element);
			ReInitFormatter(Formatter, xMLUnsignedSignatureProperties.XMLElement);
			TElXMLDOMDocument xMLDOMDocument = FQualifyingProperties.XMLElement.OwnerDocument;
			// The next sibling is saved before removal so the rewritten element returns to the
			// same place; a last child is re-appended instead.
			insertBefore = Element.XMLElement.NextSibling;
			xMLUnsignedSignatureProperties.XMLElement.RemoveChild(Element.XMLElement);
			if ((insertBefore != null))
			{
				SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, xMLUnsignedSignatureProperties.XMLElement, insertBefore, Element, 
					xMLDOMDocument);
			}
			else
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, xMLUnsignedSignatureProperties.XMLElement, Element, xMLDOMDocument);
			}
		}

		/// <summary>
		/// Empties the PKI cache and the certified cache and resets the load flag, so the next
		/// LoadPKICache re-extracts from the signature.
		/// </summary>
		public void ClearPKICache()
		{
			FCachedOCSPResponses.Clear();
			FCachedCRLs.Clear();
			FCachedCertificates.Clear();
			FCachedSignerCertificate = null;
			FCacheLoaded = false;
			ClearCertifiedCache();
		}

		/// <summary>
		/// Adds to Certs every certificate the signature carries or references: KeyInfo, signing
		/// certificates, role certificates, encapsulated values, resolved references and version-4
		/// validation data. Which parts are read depends on FXAdESForm and FXAdESVersion; without
		/// qualifying properties only the first three sources are used.
		/// </summary>
		public virtual void ExtractAllCertificates(TElCustomCertStorage Certs)
		{
			TElXMLTimeStampValidationDataList dataList;
			TElXMLAnyValidationDataList dataList2;
			TElX509Certificate cert;
			int i2;
			// i marks where this call starts adding, so only certificates added from here on get
			// Source 1 below.
			var i = Certs.Count;
			if (FKeyInfo != null)
			{
				FKeyInfo.ExtractAllCertificates(Certs);
			}
			int i4;
			if (FSigningCertificates != null)
			{
				i4 = FSigningCertificates.Count - 1;
				i2 = 0;
				if (i2 <= i4)
				{
					i4++;
					do
					{
						cert = FSigningCertificates[i2];
						if (Certs.IndexOf(cert) < 0)
						{
							Certs.Add(cert, true);
						}
						i2++;
					}
					while (i2 != i4);
				}
			}
			// Errors while reading role certificates are swallowed unless the default handler
			// claims them.
			if (FSignerRole != null && !FSignerRole.IsEmpty())
			{
				try
				{
					i4 = FSignerRole.CertifiedRoles.Count - 1;
					i2 = 0;
					if (i2 <= i4)
					{
						i4++;
						do
						{
							cert = FSignerRole.CertifiedRoles[i2];
							if (Certs.IndexOf(cert) < 0)
							{
								Certs.Add(cert, true);
							}
							i2++;
						}
						while (i2 != i4);
					}
				}
				catch (Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
				}
			}
			for (int index = i; index < Certs.Count; index++)
			{
				Certs[index].Source = 1;
			}
			if (FQualifyingProperties == null)
			{
				return;
			}
			// Encapsulated values are read from form 7 on, attribute authority values only for
			// version 3 and up.
			if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7))
			{
				__Global.ExtractCertsFromCertificateValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CertificateValues, Certs, 1);
				if (FXAdESVersion >= 3)
				{
					__Global.ExtractCertsFromCertificateValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues, Certs, 1);
				}
			}
			// References are resolved from form 5 on, from the V2 lists on an extended form;
			// attribute references are skipped for version 1.
			if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 5))
			{
				if ((SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm)))
				{
					ExtractCertsFromCertificateRefsV2(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteCertificateRefsV2, Certs);
				}
				else
				{
					ExtractCertsFromCertificateRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteCertificateRefs, Certs);
				}
				if (FXAdESVersion != 1)
				{
					if ((SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm)))
					{
						ExtractCertsFromCertificateRefsV2(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeCertificateRefsV2, Certs);
					}
					else
					{
						ExtractCertsFromCertificateRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeCertificateRefs, Certs);
					}
				}
			}
			// Version 4 validation data: TimeStampValidationData entries are marked with source 2,
			// AnyValidationData entries with source 1.
			if ((FXAdESVersion >= 4))
			{
				dataList = GetTimeStampValidationDataList();
				if ((dataList != null))
				{
					i4 = dataList.Count - 1;
					i2 = 0;
					if (i2 <= i4)
					{
						i4++;
						do
						{
							__Global.ExtractCertsFromCertificateValues(dataList[i2].CertificateValues, Certs, 2);
							i2++;
						}
						while (i2 != i4);
					}
				}
				dataList2 = GetAnyValidationDataList();
				if ((dataList2 != null))
				{
					i4 = dataList2.Count - 1;
					i2 = 0;
					if (i2 <= i4)
					{
						i4++;
						do
						{
							__Global.ExtractCertsFromCertificateValues(dataList2[i2].CertificateValues, Certs, 1);
							i2++;
						}
						while (i2 != i4);
					}
				}
			}
		}
		
		/// <summary>
		/// Adds the CRLs the signature carries or references, following the same form and version
		/// gates as ExtractAllCertificates; nothing happens without qualifying properties.
		/// </summary>
		public virtual void ExtractAllCRLs(TElCustomCRLStorage CRLs)
		{
			if (FQualifyingProperties == null)
			{
				return;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7))
			{
				__Global.ExtractCRLsFromRevocationValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues, CRLs, 1);
				if (FXAdESVersion >= 3)
				{
					__Global.ExtractCRLsFromRevocationValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues, CRLs, 1);
				}
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 5))
			{
				ExtractCRLsFromRevocationRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs, CRLs);
				if (FXAdESVersion != 1)
				{
					ExtractCRLsFromRevocationRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationRefs, CRLs);
				}
			}
			if ((FXAdESVersion >= 4))
			{
				TElXMLTimeStampValidationDataList dataList = GetTimeStampValidationDataList();
				TElXMLAnyValidationDataList dataList2;
				int i;
				if ((dataList != null))
				{
					int i2 = dataList.Count - 1;
					i = 0;
					if (i <= i2)
					{
						i2++;
						do
						{
							__Global.ExtractCRLsFromRevocationValues(dataList[i].RevocationValues, CRLs, 2);
							i++;
						}
						while (i != i2);
					}
				}
				dataList2 = GetAnyValidationDataList();
				if ((dataList2 != null))
				{
					int i4 = dataList2.Count - 1;
					i = 0;
					if (i <= i4)
					{
						i4++;
						do
						{
							__Global.ExtractCRLsFromRevocationValues(dataList2[i].RevocationValues, CRLs, 1);
							i++;
						}
						while (i != i4);
					}
				}
			}
		}
		
		/// <summary>
		/// Collects OCSP responses into a plain list through OcspCollectionState. Each new entry is
		/// a fresh object filled by Assign, and any response equal to one already in the list is
		/// skipped.
		/// </summary>
		public virtual void ExtractAllOCSPResponses(ArrayList OCSPResponses)
		{
			var state = new OcspCollectionState();
			state.OCSPResponses = OCSPResponses;
			state.Processor = this;
			if (FQualifyingProperties == null)
			{
				return;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7))
			{
				CollectOCSPFromRevocationValues(ref state, FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues, 1);
				if (FXAdESVersion >= 3)
				{
					CollectOCSPFromRevocationValues(ref state, FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues, 1);
				}
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 5))
			{
				CollectOCSPFromRevocationRefs(ref state, FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs);
				if (FXAdESVersion != 1)
				{
					CollectOCSPFromRevocationRefs(ref state, FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationRefs);
				}
			}
			if ((FXAdESVersion >= 4))
			{
				TElXMLTimeStampValidationDataList dataList = GetTimeStampValidationDataList();
				TElXMLAnyValidationDataList dataList2;
				int i;
				if ((dataList != null))
				{
					int i2 = dataList.Count - 1;
					i = 0;
					if (i <= i2)
					{
						i2++;
						do
						{
							CollectOCSPFromRevocationValues(ref state, dataList[i].RevocationValues, 2);
							i++;
						}
						while (i != i2);
					}
				}
				dataList2 = GetAnyValidationDataList();
				if ((dataList2 != null))
				{
					int i4 = dataList2.Count - 1;
					i = 0;
					if (i <= i4)
					{
						i4++;
						do
						{
							CollectOCSPFromRevocationValues(ref state, dataList2[i].RevocationValues, 1);
							i++;
						}
						while (i != i4);
					}
				}
			}
		}
		
		/// <summary>
		/// Storage counterpart of the list overload, using the same gates and source marks;
		/// LoadPKICache uses this one for FCachedOCSPResponses.
		/// </summary>
		public virtual void ExtractAllOCSPResponses(TElOCSPResponseStorage OCSPResponses)
		{
			if (FQualifyingProperties == null)
			{
				return;
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7))
			{
				__Global.ExtractOCSPsFromRevocationValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues, OCSPResponses, 1);
				if (FXAdESVersion >= 3)
				{
					__Global.ExtractOCSPsFromRevocationValues(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues, OCSPResponses, 1);
				}
			}
			if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 5))
			{
				ExtractOCSPsFromRevocationRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs, OCSPResponses);
				if (FXAdESVersion != 1)
				{
					ExtractOCSPsFromRevocationRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationRefs, OCSPResponses);
				}
			}
			if ((FXAdESVersion >= 4))
			{
				TElXMLTimeStampValidationDataList dataList = GetTimeStampValidationDataList();
				TElXMLAnyValidationDataList dataList2;
				int i;
				if ((dataList != null))
				{
					int i2 = dataList.Count - 1;
					i = 0;
					if (i <= i2)
					{
						i2++;
						do
						{
							__Global.ExtractOCSPsFromRevocationValues(dataList[i].RevocationValues, OCSPResponses, 2);
							i++;
						}
						while (i != i2);
					}
				}
				dataList2 = GetAnyValidationDataList();
				if ((dataList2 != null))
				{
					int i4 = dataList2.Count - 1;
					i = 0;
					if (i <= i4)
					{
						i4++;
						do
						{
							__Global.ExtractOCSPsFromRevocationValues(dataList2[i].RevocationValues, OCSPResponses, 1);
							i++;
						}
						while (i != i4);
					}
				}
			}
		}
		
		/// <summary>
		/// Validity from the latest validation; the multi-certificate methods leave the worst value
		/// seen across all certificates they checked.
		/// </summary>
		public TSBCertificateValidity LastCertificateValidity
		{
			get
			{
				return FLastCertificateValidity;
			}
		}
		
		/// <summary>
		/// Reason bits from the latest validation, ORed across certificates by the
		/// multi-certificate methods.
		/// </summary>
		public int LastCertificateValidityReason
		{
			get
			{
				return FLastCertificateValidityReason;
			}
		}
		
		/// <summary>
		/// Seconds waited by AllowGracePeriod.
		/// </summary>
		public int GracePeriod
		{
			get
			{
				return FGracePeriod;
			}
			set
			{
				FGracePeriod = value;
			}
		}
		
		/// <summary>
		/// Applies only to the validator created internally.
		/// </summary>
		public bool OfflineMode
		{
			get
			{
				return FOfflineMode;
			}
			set
			{
				FOfflineMode = value;
			}
		}
		
		/// <summary>
		/// Copied onto version 2, 3 and 4 timestamps when they are created.
		/// </summary>
		public Int16 TimestampCanonicalizationMethod
		{
			get
			{
				return FTimestampCanonicalizationMethod;
			}
			set
			{
				FTimestampCanonicalizationMethod = value;
			}
		}
		
		/// <summary>
		/// Only bit 1 is read in this class.
		/// </summary>
		public int XAdESOptions
		{
			get
			{
				return FXAdESOptions;
			}
			set
			{
				FXAdESOptions = value;
			}
		}
		
		/// <summary>
		/// Upper bound for the validation time; see ValidateCertificateAndCollectRevocationInfo.
		/// </summary>
		public DateTime ValidationMoment
		{
			get
			{
				return FValidationMoment;
			}
			set
			{
				FValidationMoment = value;
			}
		}
		
		public bool ForceCompleteChainValidation
		{
			get
			{
				return FForceCompleteChainValidation;
			}
			set
			{
				FForceCompleteChainValidation = value;
			}
		}
		
		public bool IgnoreChainValidationErrors
		{
			get
			{
				return FIgnoreChainValidationErrors;
			}
			set
			{
				FIgnoreChainValidationErrors = value;
			}
		}
		public TElCustomCertStorage TrustedCertificates
		{
			get
			{
				return FTrustedCertificates;
			}
			set
			{
				SetTrustedCertificates(value);
			}
		}
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				SetCryptoProviderManager(value);
			}
		}
		/// <summary>
		/// When set, the validator is used without this class's settings or known items and is not
		/// freed by it.
		/// </summary>
		public TElX509CertificateValidator CertificateValidator
		{
			get
			{
				return FCertificateValidator;
			}
			set
			{
				SetCertificateValidator(value);
			}
		}

		protected internal void SetCertificateValidator(TElX509CertificateValidator Value)
		{
			FCertificateValidator = Value;
		}

		protected internal void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}

		protected internal void SetTrustedCertificates(TElCustomCertStorage Value)
		{
			FTrustedCertificates = Value;
		}
		
		/// <summary>
		/// Each event accessor combines into or removes from the matching field with
		/// Delegate.Combine or Delegate.Remove; the Do and Raise helpers invoke the field only when
		/// it is non-null.
		/// </summary>
		public event TSBXAdESBeforeSaveUnsignedPropertyEvent OnBeforeSaveUnsignedProperty
		{
			add
			{
				FOnBeforeSaveUnsignedProperty = Delegate.Combine(FOnBeforeSaveUnsignedProperty, value) as TSBXAdESBeforeSaveUnsignedPropertyEvent;
			}
			remove
			{
				FOnBeforeSaveUnsignedProperty = Delegate.Remove(FOnBeforeSaveUnsignedProperty, value) as TSBXAdESBeforeSaveUnsignedPropertyEvent;
			}
		}
		
		public event TSBXAdESBeforeCertificateValidateEvent OnBeforeCertificateValidate
		{
			add
			{
				FOnBeforeCertificateValidate = Delegate.Combine(FOnBeforeCertificateValidate, value) as TSBXAdESBeforeCertificateValidateEvent;
			}
			remove
			{
				FOnBeforeCertificateValidate = Delegate.Remove(FOnBeforeCertificateValidate, value) as TSBXAdESBeforeCertificateValidateEvent;
			}
		}
		
		public event TSBXAdESAfterCertificateValidateEvent OnAfterCertificateValidate
		{
			add
			{
				FOnAfterCertificateValidate = Delegate.Combine(FOnAfterCertificateValidate, value) as TSBXAdESAfterCertificateValidateEvent;
			}
			remove
			{
				FOnAfterCertificateValidate = Delegate.Remove(FOnAfterCertificateValidate, value) as TSBXAdESAfterCertificateValidateEvent;
			}
		}
		
		public event TSBXAdESCertificateNeededEvent OnCertificateNeeded
		{
			add
			{
				FOnCertificateNeeded = Delegate.Combine(FOnCertificateNeeded, value) as TSBXAdESCertificateNeededEvent;
			}
			remove
			{
				FOnCertificateNeeded = Delegate.Remove(FOnCertificateNeeded, value) as TSBXAdESCertificateNeededEvent;
			}
		}
		
		public event TSBXAdESStoreCertificateEvent OnStoreCertificate
		{
			add
			{
				FOnStoreCertificate = Delegate.Combine(FOnStoreCertificate, value) as TSBXAdESStoreCertificateEvent;
			}
			remove
			{
				FOnStoreCertificate = Delegate.Remove(FOnStoreCertificate, value) as TSBXAdESStoreCertificateEvent;
			}
		}
		
		public event TSBXAdESStoreCRLEvent OnStoreCRL
		{
			add
			{
				FOnStoreCRL = Delegate.Combine(FOnStoreCRL, value) as TSBXAdESStoreCRLEvent;
			}
			remove
			{
				FOnStoreCRL = Delegate.Remove(FOnStoreCRL, value) as TSBXAdESStoreCRLEvent;
			}
		}
		
		public event TSBXAdESStoreOCSPResponseEvent OnStoreOCSPResponse
		{
			add
			{
				FOnStoreOCSPResponse = Delegate.Combine(FOnStoreOCSPResponse, value) as TSBXAdESStoreOCSPResponseEvent;
			}
			remove
			{
				FOnStoreOCSPResponse = Delegate.Remove(FOnStoreOCSPResponse, value) as TSBXAdESStoreOCSPResponseEvent;
			}
		}
		/// <summary>
		/// Recurses upward before pushing, so ancestors are pushed outermost first: for a chain A
		/// &gt; B &gt; C where A is the parent of SignedInfo, starting at C pushes A, B, C. The
		/// walk stops at that parent or at a node without a parent, and only element nodes are
		/// pushed.
		/// </summary>
		internal static void PushAncestorsToFormatter(ref FormatterState state, TElXMLDOMNode Node)
		{
			if (Node.ParentNode != null && (Node != state.Processor.FSignedInfoElement.ParentNode))
			{
				PushAncestorsToFormatter(ref state, Node.ParentNode);
			}
			if (Node.NodeType == 1)
			{
				TElXMLCustomFormatter.Push(state.Formatter, Node as TElXMLDOMElement);
			}
		}
		/// <summary>
		/// Lets handlers adjust the validator before ValidateCertificateAndCollectRevocationInfo
		/// runs it.
		/// </summary>
		internal void RaiseBeforeCertificateValidate(TElX509Certificate Cert, TElX509CertificateValidator CertValidator)
		{
			if (FOnBeforeCertificateValidate != null)
			{
				FOnBeforeCertificateValidate(this, Cert, CertValidator);
			}
		}
		/// <summary>
		/// Reports the outcome, including the cvInvalid with reason 1 sent before a rethrown
		/// exception.
		/// </summary>
		internal void RaiseAfterCertificateValidate(TElX509Certificate Cert, TElX509CertificateValidator CertValidator, TSBCertificateValidity Validity, int Reason)
		{
			if (FOnAfterCertificateValidate != null)
			{
				FOnAfterCertificateValidate(this, Cert, CertValidator, Validity, Reason);
			}
		}
		/// <summary>
		/// Linear scan with SameResponseAs; true on the first equal response in the state's list.
		/// </summary>
		internal static bool ContainsSameOCSPResponse(ref OcspCollectionState state, TElOCSPResponse OCSPResponse)
		{
			int i;
			bool result = false;
			int i3 = state.OCSPResponses.Count - 1;
			i = 0;
			if (i <= i3)
			{
				i3++;
				do
				{
					if (OCSPResponse.SameResponseAs(state.OCSPResponses[i] as TElOCSPResponse))
					{
						result = true;
						break;
					}
					i++;
				}
				while (i != i3);
			}
			return result;
		}
		/// <summary>
		/// Resolves each OCSP reference through DoRetrieveOCSPResponse, which returns a cached
		/// object, and adds a new response filled by Assign, not the cached object, when no equal
		/// one is already in the list. The new object is added to the list before Assign fills it.
		/// </summary>
		internal static void CollectOCSPFromRevocationRefs(ref OcspCollectionState state, TElXMLCompleteRevocationRefs RevRefs)
		{
			TElXMLOCSPRef oCSPRef;
			TElOCSPResponse OCSPResponse;
			TElOCSPResponse OCSPResponseClone = null;
			if (!RevRefs.IsEmpty())
			{
				int i;
				int i2 = RevRefs.OCSPRefs.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						oCSPRef = RevRefs.OCSPRefs[i];
						state.Processor.DoRetrieveOCSPResponse(oCSPRef.OCSPIdentifier.URI, oCSPRef, ref OCSPResponseClone);
						if (OCSPResponseClone != null && !ContainsSameOCSPResponse(ref state, OCSPResponseClone))
						{
							OCSPResponse = new TElOCSPResponse();
							state.OCSPResponses.Add(OCSPResponse);
							OCSPResponse.Assign(OCSPResponseClone);
						}
						i++;
					}
					while (i != i2);
				}
			}
		}
		/// <summary>
		/// Copies each encapsulated OCSP response not yet in the list and marks the copy with
		/// Source; empty revocation values add nothing.
		/// </summary>
		internal static void CollectOCSPFromRevocationValues(ref OcspCollectionState state, TElXMLRevocationValues RevValues, Int16 Source)
		{
			if (!RevValues.IsEmpty())
			{
				TElOCSPResponse currentOCSPResponse;
				int i;
				int i2 = RevValues.OCSPValues.Count - 1;
				i = 0;
				if (i <= i2)
				{
					i2++;
					do
					{
						if (!ContainsSameOCSPResponse(ref state, RevValues.OCSPValues[i]))
						{
							currentOCSPResponse = new TElOCSPResponse();
							state.OCSPResponses.Add(currentOCSPResponse);
							currentOCSPResponse.Assign(RevValues.OCSPValues[i]);
							currentOCSPResponse.Source = Source;
						}
						i++;
					}
					while (i != i2);
				}
			}
		}

		/// <summary>
		/// Carries the processor, whose SignedInfo parent bounds the walk, and the formatter
		/// through the recursive ancestor push.
		/// </summary>
		internal struct FormatterState
		{
			public TElXAdESProcessor Processor;
			public TElXMLCustomFormatter Formatter;
		}

		/// <summary>
		/// Shared target list and processor for the static OCSP collection helpers, passed by ref.
		/// </summary>
		internal struct OcspCollectionState
		{
			public ArrayList OCSPResponses;
			public TElXAdESProcessor Processor;
		}
	}
}
