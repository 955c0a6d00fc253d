/*
 * Reads, edits and writes an X.509 certificate revocation list. A DER or base64 buffer is decoded
 * into FCRLBinary and then parsed in one of two ways: by building a full ASN.1 tree (ParseCertList
 * and ParseRevokedCertificates), or by a streaming walker whose HandleSP* callbacks fill the
 * fields as matching tags go by. SaveCertList and SaveRevokedCertificates rebuild the TBSCertList
 * from FItems and the inherited fields. FItems owns one TElRevocationItem per revoked serial, and
 * its order is the index used by the indexer and IndexOf. Public reads delegate to FCachedObject
 * when it is set, edits ask the CRL object factory to make this instance mutable, and reloads
 * release the cache. The streaming handlers share scratch state (FAsyncExtOID, FAsyncExtOIDLen,
 * FAsyncExtCritical, FAsyncLoadResult) and depend on the walker calling them in document order.
 */
namespace SBCRL {
using System;
using System.IO;

using SBAlgorithmIdentifier;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;			
using SBDateUtils;
using SBEncoding;
using SBLists;
using SBPEM;
using SBRandom;
using SBRDN;
using SBStreams;
using SBUtils;
using SBX509;
using SBX509Ext;

[SBTypes.PopulateAsyncMethods(true)]
public class TElCertificateRevocationList : TElAbstractCRL {

/// <summary>
/// Status codes returned by the parse and load methods; among these constants CRL_SUCCESS (zero) is
/// the only success value, and callers compare results against it.
/// </summary>
private const int CRL_SUCCESS = 0;
private const int CRL_ERROR_INVALID_FORMAT = 8705;
private const int CRL_ERROR_BAD_SIGNATURE_ALGORITHM = 8706;
private const int CRL_ERROR_INCONSISTENT_SIGNATURE_ALGORITHMS = 8708;
private const int CRL_ERROR_VERSION_MISMATCH = 8709;
private const int CRL_ERROR_INVALID_OPERATION = 8716;
/// <summary>
/// Result from LoadFromBufferPEM that DetectCRLFileFormat treats as still being PEM rather than as
/// an error.
/// </summary>
private const int PEM_RESULT_NEED_MORE_DATA = 7426;
/// <summary>
/// Bit tested against Certificate.Extensions.Included in CrlMatchesCert to see whether the
/// certificate carries CRL distribution points.
/// </summary>
private const int CERT_EXT_CRL_DISTRIBUTION_POINTS = 4096;

/// <summary>
/// Single-byte ASN.1 identifier octets as they appear in TagId: 48 is a constructed SEQUENCE and
/// 160 a constructed context-specific [0], which wraps the CRL-level extensions.
/// </summary>
private const byte ASN1_TAG_INTEGER = 2;
private const byte ASN1_TAG_BIT_STRING = 3;
private const byte ASN1_TAG_UTCTIME = 23;
private const byte ASN1_TAG_GENERALIZEDTIME = 24;
private const byte ASN1_TAG_SEQUENCE = 48;
private const byte ASN1_TAG_CONTEXT_0 = 160;

/// <summary>
/// Owned list of TElRevocationItem objects; ClearList, Remove and Destroy free items before
/// dropping them, so an item placed here belongs to this list.
/// </summary>
protected internal SBLists.ArrayList FItems;
/// <summary>
/// Error code set by streaming handlers, which cannot return a value; LoadFromBufferStreamWalk
/// resets it to zero and lets any non-zero value override its own result.
/// </summary>
protected internal int FAsyncLoadResult;
/// <summary>
/// Reusable scratch buffer for the OID of the extension being streamed; only its first
/// FAsyncExtOIDLen bytes are valid, and the shown code grows it but never shrinks it.
/// </summary>
protected internal byte[] FAsyncExtOID;
protected internal int FAsyncExtOIDLen;
/// <summary>
/// Criticality of the extension being streamed, reset for each extension by
/// HandleSPTBSEntryExtensionsExtSeq.
/// </summary>
protected internal bool FAsyncExtCritical;

/// <summary>
/// Walks the TBSCertList sequence of a fully parsed tree with a running field index i, because the
/// optional version and nextUpdate fields shift every later position. Returns CRL_SUCCESS or a
/// CRL_ERROR_* code and fills FVersion, FSignatureAlgorithm, FIssuer, FThisUpdate, FNextUpdate,
/// FItems and FExtensions as it goes, so a failure can leave some of them already set.
/// </summary>
protected internal int ParseCertList(SBASN1Tree.TElASN1ConstrainedTag Tag) {
	TElCertificateRevocationList Self = this;

	int i;
	int Result = CRL_ERROR_INVALID_FORMAT;
	if (Tag.TagId != ASN1_TAG_SEQUENCE) {
		return Result;
	}

	if (Tag.Count < 1) {
		return Result;
	}

	// A leading non-constrained field can only be the version. A one-byte INTEGER with value 1 or
	// 2 is accepted and recorded as FVersion 2, and anything else fails. When the field is absent,
	// FVersion keeps what the caller set (LoadFromBufferUncached sets 0).
	i = 0;
	if (!(Tag.GetField(i).IsConstrained)) {
		if ((Tag.GetField(i).TagId != ASN1_TAG_INTEGER) || ((((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(i)).Content != null ? ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(i)).Content.Length : 0) != 1) || ((((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(i)).Content[0] != 2) && (((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(i)).Content[0] != 1))) {
			return Result;
		}

		FVersion = 2;
		i++;
	}

	// Free any algorithm left from an earlier load before replacing it.
	if (FSignatureAlgorithm != null) {
		{
			object Obj = FSignatureAlgorithm;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSignatureAlgorithm = (TElAlgorithmIdentifier)Obj;
		}
	}

	try {
		FSignatureAlgorithm = TElAlgorithmIdentifier.CreateFromTag((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(i));
	}
	catch (Exception E) {
		// The global handler decides whether the exception propagates; if it does not, the failure
		// is reported as CRL_ERROR_BAD_SIGNATURE_ALGORITHM.
		if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
			throw;
		}

		Result = CRL_ERROR_BAD_SIGNATURE_ALGORITHM;
		return Result;
	}

	// Every early return from here until thisUpdate is parsed reports invalid format.
	Result = CRL_ERROR_INVALID_FORMAT;
	i++;
	if (i >= Tag.Count) {
		return Result;
	}

	if (!(Tag.GetField(i).IsConstrained)) {
		return Result;
	}

	// The issuer name must be a constrained field that FIssuer accepts.
	if (!(FIssuer.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(i), false))) {
		return Result;
	}

	i++;
	if (i >= Tag.Count) {
		return Result;
	}

	if (Tag.GetField(i).IsConstrained) {
		return Result;
	}

	// thisUpdate is required and may be UTCTime or GeneralizedTime; any other simple tag fails.
	if (Tag.GetField(i).TagId == ASN1_TAG_UTCTIME) {
		FThisUpdate = SBDateUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(i)).Content), false);
	} else if (Tag.GetField(i).TagId == ASN1_TAG_GENERALIZEDTIME) {
		FThisUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(i)).Content));
	} else {
		return Result;
	}

	i++;
	// The mandatory part is complete, so running out of fields from here on is a success; a list
	// that ends right after thisUpdate gets an empty nextUpdate.
	Result = CRL_SUCCESS;
	if (i >= Tag.Count) {
		FNextUpdate = SBDateUtils.__Global.EmptyDateTime();
		return Result;
	}

	// The optional nextUpdate is recognised by being a simple tag. A constrained field here means
	// nextUpdate is absent, and i stays where it is for the revoked list.
	if (!(Tag.GetField(i).IsConstrained)) {
		if (Tag.GetField(i).TagId == ASN1_TAG_UTCTIME) {
			FNextUpdate = SBDateUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(i)).Content), false);
		} else if (Tag.GetField(i).TagId == ASN1_TAG_GENERALIZEDTIME) {
			FNextUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(i)).Content));
		} else {
			return Result;
		}

		i++;
	}

	if (i >= Tag.Count) {
		return Result;
	}

	// The revoked list is optional, and it counts as absent whenever the field is not a
	// constructed SEQUENCE.
	if ((Tag.GetField(i).IsConstrained) && (Tag.GetField(i).TagId == ASN1_TAG_SEQUENCE)) {
		Result = Self.ParseRevokedCertificates((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(i));
		if (Result != CRL_SUCCESS) {
			return Result;
		}

		i++;
	}

	if (i >= Tag.Count) {
		return Result;
	}

	// CRL extensions are allowed only when the version field was present; a [0] field in a list
	// without a version is reported as a version mismatch. Any other trailing field ends parsing
	// with the current Result, which is success at this point.
	if ((Tag.GetField(i).IsConstrained) && (Tag.GetField(i).TagId == ASN1_TAG_CONTEXT_0)) {
		if (FVersion != 2) {
			Result = CRL_ERROR_VERSION_MISMATCH;
			return Result;
		}

		FExtensions.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(i));
	} else {
		return Result;
	}

	Result = CRL_SUCCESS;
	return Result;
}

/// <summary>
/// Parses the revokedCertificates SEQUENCE and appends one TElRevocationItem per entry to FItems.
/// Each entry needs at least a serial INTEGER and a revocation time, and a third element (entry
/// extensions) is allowed only when FVersion is 2. On failure, items already appended for earlier
/// entries stay in FItems.
/// </summary>
protected internal int ParseRevokedCertificates(SBASN1Tree.TElASN1ConstrainedTag Tag) {
	int i;
	SBASN1Tree.TElASN1ConstrainedTag seq;
	byte[] buf;
	System.DateTime date;
	SBCRL.TElRevocationItem Item;

	int Result = CRL_ERROR_INVALID_FORMAT;
	if (Tag.TagId != ASN1_TAG_SEQUENCE) {
		return Result;
	}

	// Pre-sizes the list to the entry count plus 1024, so appending the parsed entries does not
	// make it regrow.
	FItems.Capacity = Tag.Count + 1024;

	for (i = 0; i < Tag.Count; i++) {
		if (!(Tag.GetField(i).IsConstrained) || (Tag.GetField(i).TagId != ASN1_TAG_SEQUENCE)) {
			return Result;
		}

		seq = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(i);
		if (seq.Count < 2) {
			return Result;
		}

		if (seq.GetField(0).IsConstrained || (seq.GetField(0).TagId != ASN1_TAG_INTEGER)) {
			return Result;
		}

		// The serial is kept as the raw INTEGER content bytes, including any leading zero byte in
		// the encoding.
		buf = ((SBASN1Tree.TElASN1SimpleTag)seq.GetField(0)).Content;
		if (!(seq.GetField(1).IsConstrained) && (seq.GetField(1).TagId == ASN1_TAG_UTCTIME)) {
			date = SBDateUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)seq.GetField(1)).Content), false);
		} else {
			if (!(seq.GetField(1).IsConstrained) && (seq.GetField(1).TagId == ASN1_TAG_GENERALIZEDTIME)) {
				date = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)seq.GetField(1)).Content));
			} else {
				return Result;
			}
		}

		if ((seq.Count == 3) && (FVersion != 2)) {
			Result = CRL_ERROR_VERSION_MISMATCH;
			return Result;
		}

		Item = new SBCRL.TElRevocationItem(this);
		// Entry extensions are decoded here only when delayed loading is off or the legacy parser
		// is forced; otherwise a three-element entry's extensions are not decoded at this point. A
		// two-element entry has no extensions, so its extension set is marked loaded at once.
		if ((seq.Count == 3) && (!FUseDelayedLoad || FUseLegacyLoadMode)) {
			Result = Item.Extensions.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)seq.GetField(2));
			if (Result != CRL_SUCCESS) {
				// The half-built item is not in FItems yet, so it is freed here.
				object Obj = Item;
				SBUtils.__Global.FreeAndNil(ref Obj);
				return Result;
			}
		} else {
			if (seq.Count == 2) {
				Item.Extensions.FLoaded = true;
			}
		}

		Item.SerialNumber = buf;
		Item.RevocationDate = date;
		FItems.Add(Item);
	}

	Result = CRL_SUCCESS;
	return Result;
}

/// <summary>
/// Rebuilds the TBSCertList into an empty constrained Tag in this order: version, signature
/// algorithm, issuer, thisUpdate, optional nextUpdate, optional revoked list, optional [0]
/// extensions. The version INTEGER is always written with content 1, whatever FVersion holds.
/// </summary>
protected internal void SaveCertList(SBASN1Tree.TElASN1ConstrainedTag Tag, SBX509.TElX509Certificate Certificate) {
	TElCertificateRevocationList Self = this;

	SBASN1Tree.TElASN1SimpleTag One;
	SBASN1Tree.TElASN1ConstrainedTag Constrained;
	byte[] Buf;

	Tag.TagId = ASN1_TAG_SEQUENCE;
	One = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
	One.TagId = (byte) 2;
	Buf = SBBufferUtils.__Global.GetByteArrayFromByte((byte) 1);
	One.Content = Buf;
	SBUtils.__Global.ReleaseArray(ref Buf);

	Constrained = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
	FSignatureAlgorithm.SaveToTag(Constrained);
	Constrained = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
	FIssuer.SaveToTag(Constrained);
	One = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
	// Dates before the year 2050 are written as UTCTime (tag 23) and later ones as GeneralizedTime
	// (tag 24). For example, a thisUpdate in 2049 gets tag 23 and one in 2050 gets tag 24. The
	// same rule applies to nextUpdate and to each revocation date.
	if (SBDateUtils.__Global.DateTimeGetYear(FThisUpdate) < 2050) {
		One.TagId = (byte) 23;
		Buf = (byte[])(SBConstants.TByteArrayConst)SBDateUtils.__Global.DateTimeToUTCTime(FThisUpdate, false);
		One.Content = Buf;
		SBUtils.__Global.ReleaseArray(ref Buf);
	}
	else {
		One.TagId = (byte) 24;
		Buf = (byte[])(SBConstants.TByteArrayConst)SBDateUtils.__Global.DateTimeToGeneralizedTime(FThisUpdate);
		One.Content = Buf;
		SBUtils.__Global.ReleaseArray(ref Buf);
	}

	// nextUpdate is written only when set, matching ParseCertList, which stores an empty date when
	// it is missing.
	if (!SBDateUtils.__Global.IsEmptyDateTime(FNextUpdate)) {
		One = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
		if (SBDateUtils.__Global.DateTimeGetYear(FNextUpdate) < 2050) {
			One.TagId = (byte) 23;
			Buf = (byte[])(SBConstants.TByteArrayConst)SBDateUtils.__Global.DateTimeToUTCTime(FNextUpdate, false);
			One.Content = Buf;
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		else {
			One.TagId = (byte) 24;
			Buf = (byte[])(SBConstants.TByteArrayConst)SBDateUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate);
			One.Content = Buf;
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

	}

	// An empty list writes no revoked SEQUENCE at all rather than an empty one.
	if (FItems.Count > 0) {
		Constrained = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
		Self.SaveRevokedCertificates(Constrained);
	}

	// Extensions are written as a [0] holding a constrained child that FExtensions fills. They are
	// written only when a known extension flag is set or other extensions exist.
	if ((FExtensions.Included != 0) || (FExtensions.OtherCount > 0)) {
		Constrained = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
		Constrained.TagId = ASN1_TAG_CONTEXT_0;
		Constrained = (SBASN1Tree.TElASN1ConstrainedTag)Constrained.GetField(Constrained.AddField(true));
		FExtensions.SaveToTag(Constrained);
	}
}

/// <summary>
/// Writes each item in FItems order as a SEQUENCE of serial INTEGER and revocation time, plus a
/// constrained extensions field when the item has any extensions.
/// </summary>
protected internal void SaveRevokedCertificates(SBASN1Tree.TElASN1ConstrainedTag Tag) {
	Tag.TagId = ASN1_TAG_SEQUENCE;
	int i;
	SBASN1Tree.TElASN1ConstrainedTag Inner, Constrained;
	SBASN1Tree.TElASN1SimpleTag One;
	byte[] Buf;

	for (i = 0; i < FItems.Count; i++) {
		Inner = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
		Inner.TagId = ASN1_TAG_SEQUENCE;
		One = (SBASN1Tree.TElASN1SimpleTag)Inner.GetField(Inner.AddField(false));
		One.TagId = (byte) 2;
		One.Content = ((SBCRL.TElRevocationItem)FItems[i]).SerialNumber;
		One = (SBASN1Tree.TElASN1SimpleTag)Inner.GetField(Inner.AddField(false));
		if (SBDateUtils.__Global.DateTimeGetYear(((SBCRL.TElRevocationItem)FItems[i]).RevocationDate) < 2050) {
			One.TagId = (byte) 23;
			Buf = (byte[])(SBConstants.TByteArrayConst)SBDateUtils.__Global.DateTimeToUTCTime(((SBCRL.TElRevocationItem)FItems[i]).RevocationDate, false);
			One.Content = Buf;
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		else {
			One.TagId = (byte) 24;
			Buf = (byte[])(SBConstants.TByteArrayConst)SBDateUtils.__Global.DateTimeToGeneralizedTime(((SBCRL.TElRevocationItem)FItems[i]).RevocationDate);
			One.Content = Buf;
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		if ((((SBCRL.TElRevocationItem)FItems[i]).Extensions.Included != 0) || (((SBCRL.TElRevocationItem)FItems[i]).Extensions.OtherCount > 0)) {
			Constrained = (SBASN1Tree.TElASN1ConstrainedTag)Inner.GetField(Inner.AddField(true));
			((SBCRL.TElRevocationItem)FItems[i]).Extensions.SaveToTag(Constrained);
		}
	}
}

/// <summary>
/// Frees and removes items starting from the end of the list, then drops the loaded encoding and
/// the recorded TBS offset and length; the next load fills these again.
/// </summary>
protected internal void ClearList() {
	while (FItems.Count > 0) {
		if (FItems[FItems.Count - 1] != null) {
			object Item = FItems[FItems.Count - 1] as SBCRL.TElRevocationItem;
			SBUtils.__Global.FreeAndNil(ref Item);
		}

		FItems.RemoveAt(FItems.Count - 1);
	}

	SBUtils.__Global.SetLength(ref FCRLBinary, 0);
	FTBSOffset = 0;
	FTBSLen = 0;
}

/// <summary>
/// Returns the entry count, taken from the shared cached instance when this one is backed by the
/// cache.
/// </summary>
protected internal int GetCount() {
	int Result;
	if (FCachedObject != null) {
		Result = ((SBCRL.TElCertificateRevocationList) FCachedObject).GetCount();
		return Result;
	}

	Result = FItems.Count;
	return Result;
}

/// <summary>
/// Appends an item built elsewhere, without the issuer and duplicate checks that Add performs;
/// FItems takes ownership of it.
/// </summary>
protected internal override bool AddItemToList(SBCRL.TElRevocationItem Item) {
	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().MakeMutableCRL(this);
	}

	FItems.Add(Item);
	bool Result = true;
	return Result;
}

/// <summary>
/// Records where the whole TBSCertList tag lies in FCRLBinary, using Offset and Size rather than
/// the content fields so the tag header is included, then lets the walker continue into it.
/// </summary>
protected internal void HandleSPTBSCertList(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	FTBSOffset = (int) TagInfo.Offset;
	FTBSLen = (int) TagInfo.Size;
	Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
}

/// <summary>
/// Applies the same version rule as ParseCertList: a one-byte content of 1 or 2 sets FVersion to 2,
/// and anything else stops the walk. Like the other handlers, it reads FCRLBinary at offsets
/// reported by the walker, which works because LoadFromBufferUncached walks FCRLBinary itself from
/// index 0.
/// </summary>
protected internal void HandleSPTBSVersion(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	if ((TagInfo.ContentSize != 1) || ((FCRLBinary[(int) TagInfo.ContentOffset] != 2) && (FCRLBinary[(int) TagInfo.ContentOffset] != 1))) {
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
	}
	else {
		FVersion = 2;
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
	}
}

/// <summary>
/// Registered for a SEQUENCE at index 0 or 1 of the TBSCertList. At index 0 there was no version
/// field, so every known path below the TBSCertList whose third element starts at index 1 or later
/// is moved down by one. For example, the issuer path 2,2 becomes 1,1 and thisUpdate 3,3 becomes
/// 2,2. The algorithm is then parsed from the tag bytes and its children are skipped.
/// </summary>
protected internal void HandleSPTBSSignatureAlgorithm(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	TElCertificateRevocationList Self = this;

	int i;
	SBASN1Tree.TElASN1TagPath tmpPath;
	if (TagInfo.Index == 0) {
		for (i = 0; i < ((SBASN1Tree.TElASN1SmartStreamProcessor) Sender).PathCount; i++) {
			tmpPath = ((SBASN1Tree.TElASN1SmartStreamProcessor) Sender)[i];
			if ((tmpPath.ElementCount >= 3) && tmpPath[0].Equals(ASN1_TAG_SEQUENCE, true, 0, 0) && tmpPath[1].Equals(ASN1_TAG_SEQUENCE, true, 0, 0) && (tmpPath[2].MinIndex >= 1)) {
				tmpPath[2].MinIndex = tmpPath[2].MinIndex - 1;
				tmpPath[2].MaxIndex = tmpPath[2].MaxIndex - 1;
			}
		}
	}

	if (FSignatureAlgorithm != null) {
		{
			object Obj = FSignatureAlgorithm;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSignatureAlgorithm = (TElAlgorithmIdentifier)Obj;
		}
	}

	// A parse failure is reported through FAsyncLoadResult, since a handler has no return value,
	// and it stops the walk.
	try {
		FSignatureAlgorithm = TElAlgorithmIdentifier.CreateFromBuffer(FCRLBinary, (int) TagInfo.Offset, (int) TagInfo.Size);
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
	}
	catch (Exception E) {
		if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
			throw;
		}

		FAsyncLoadResult = CRL_ERROR_BAD_SIGNATURE_ALGORITHM;
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
	}
}

/// <summary>
/// Passes the whole issuer Name tag to FIssuer and skips its children; a name that FIssuer rejects
/// stops the walk without setting FAsyncLoadResult.
/// </summary>
protected internal void HandleSPTBSIssuer(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	if (FIssuer.LoadFromBuffer(FCRLBinary, (int) TagInfo.Offset, (int) TagInfo.Size, false)) {
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
	}
	else {
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
	}
}

/// <summary>
/// Parses thisUpdate from the tag content as text; the registered paths deliver only UTCTime or
/// GeneralizedTime, and any other tag ID stops the walk.
/// </summary>
protected internal void HandleSPTBSThisUpdate(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	string s = SBUtils.__Global.StringOfBytes(FCRLBinary, (int) TagInfo.ContentOffset, (int) TagInfo.ContentSize);
	Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
	if (TagInfo.TagID == ASN1_TAG_UTCTIME) {
		FThisUpdate = SBDateUtils.__Global.UTCTimeToDateTime(s, false);
	}
	else {
		if (TagInfo.TagID == ASN1_TAG_GENERALIZEDTIME) {
			FThisUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(s);
		}
		else {
			Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
		}
	}
}

/// <summary>
/// Same as HandleSPTBSThisUpdate, but for the optional nextUpdate at index 4.
/// </summary>
protected internal void HandleSPTBSNextUpdate(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	string s = SBUtils.__Global.StringOfBytes(FCRLBinary, (int) TagInfo.ContentOffset, (int) TagInfo.ContentSize);
	Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
	if (TagInfo.TagID == ASN1_TAG_UTCTIME) {
		FNextUpdate = SBDateUtils.__Global.UTCTimeToDateTime(s, false);
	}
	else {
		if (TagInfo.TagID == ASN1_TAG_GENERALIZEDTIME) {
			FNextUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(s);
		}
		else {
			Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
		}
	}
}

/// <summary>
/// Called when a SEQUENCE sits where nextUpdate would be, which means nextUpdate is absent. It
/// clears FNextUpdate and moves down by one every path whose third element starts at or after this
/// tag's index. For example, with Index 4 the revoked-list path 5,5 becomes 4,4 and the extensions
/// path 5,6 becomes 4,5. Action is left unchanged.
/// </summary>
protected internal void HandleSPTBSCertListSeqNoNextUpdate(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	int i;
	SBASN1Tree.TElASN1TagPath tmpPath;

	FNextUpdate = SBDateUtils.__Global.EmptyDateTime();
	for (i = 0; i < ((SBASN1Tree.TElASN1SmartStreamProcessor) Sender).PathCount; i++) {
		tmpPath = ((SBASN1Tree.TElASN1SmartStreamProcessor) Sender)[i];
		if ((tmpPath.ElementCount >= 3) && tmpPath[0].Equals(ASN1_TAG_SEQUENCE, true, 0, 0) && tmpPath[1].Equals(ASN1_TAG_SEQUENCE, true, 0, 0) && (tmpPath[2].MinIndex >= TagInfo.Index)) {
			tmpPath[2].MinIndex = tmpPath[2].MinIndex - 1;
			tmpPath[2].MaxIndex = tmpPath[2].MaxIndex - 1;
		}
	}
}

/// <summary>
/// Starts a new revoked entry. The serial, date and extension handlers that follow fill the last
/// item in FItems, so they rely on this handler running first for each entry.
/// </summary>
protected internal void HandleSPTBSEntrySeq(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	FItems.Add(new SBCRL.TElRevocationItem(this));
}

/// <summary>
/// Copies the serial content bytes into the current entry; when there is no entry yet, it returns
/// without touching Action.
/// </summary>
protected internal void HandleSPTBSEntrySerial(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	if (FItems.Count == 0) {
		return;
	}

	((SBCRL.TElRevocationItem)FItems[FItems.Count - 1]).FSerialNumber = SBBufferUtils.__Global.CloneArray(FCRLBinary, (int) TagInfo.ContentOffset, (int) TagInfo.ContentSize);
	Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
}

/// <summary>
/// Converts the entry's revocation time and stores it on the current entry; an unexpected tag stops
/// the walk before anything is stored.
/// </summary>
protected internal void HandleSPTBSEntryRevDate(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	System.DateTime D;

	if (FItems.Count == 0) {
		return;
	}

	string s = SBUtils.__Global.StringOfBytes(FCRLBinary, (int) TagInfo.ContentOffset, (int) TagInfo.ContentSize);
	Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
	if (TagInfo.TagID == ASN1_TAG_UTCTIME) {
		D = SBDateUtils.__Global.UTCTimeToDateTime(s, false);
	}
	else {
		if (TagInfo.TagID == ASN1_TAG_GENERALIZEDTIME) {
			D = SBDateUtils.__Global.GeneralizedTimeToDateTime(s);
		}
		else {
			Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
			return;
		}
	}

	((SBCRL.TElRevocationItem)FItems[FItems.Count - 1]).FRevocationDate = D;
}

/// <summary>
/// With delayed loading, the entry extensions are not decoded: only their position in FCRLBinary is
/// stored on the item, and the walker skips their children. Without delayed loading, the walker
/// continues inside, and the per-extension paths, which are registered only in that mode, build the
/// extensions one at a time.
/// </summary>
protected internal void HandleSPTBSEntryExtensions(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	if (FItems.Count == 0) {
		return;
	}

	if (FUseDelayedLoad) {
		((SBCRL.TElRevocationItem)FItems[FItems.Count - 1]).FExtensionsOffset = TagInfo.Offset;
		((SBCRL.TElRevocationItem)FItems[FItems.Count - 1]).FExtensionsLength = (int) TagInfo.Size;
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
	}
	else {
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
	}
}

/// <summary>
/// Start of one extension: reset the scratch OID length and criticality, because the critical
/// BOOLEAN is optional and a stale true would otherwise carry over.
/// </summary>
protected internal void HandleSPTBSEntryExtensionsExtSeq(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	FAsyncExtOIDLen = 0;
	FAsyncExtCritical = false;
}

/// <summary>
/// Copies the OID content into FAsyncExtOID, growing the buffer only when needed. For example, with
/// the initial 32-byte buffer a 9-byte OID is copied in place and FAsyncExtOIDLen becomes 9, while
/// a 40-byte OID first grows the buffer to 40.
/// </summary>
protected internal void HandleSPTBSEntryExtensionsExtOID(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	int OIDBufferLen = (FAsyncExtOID != null) ? FAsyncExtOID.Length : 0;
	if (TagInfo.ContentSize > OIDBufferLen) {
		SBUtils.__Global.SetLength(ref FAsyncExtOID, (int) TagInfo.ContentSize);
	}

	FAsyncExtOIDLen = (int) TagInfo.ContentSize;
	SBBufferUtils.__Global.SBMove(FCRLBinary, (int) TagInfo.ContentOffset, FAsyncExtOID, 0, FAsyncExtOIDLen);
}

/// <summary>
/// BOOLEAN content whose first byte is non-zero counts as true; empty content counts as false.
/// </summary>
protected internal void HandleSPTBSEntryExtensionsExtCritical(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	FAsyncExtCritical = (TagInfo.ContentSize > 0) && (FCRLBinary[(int) TagInfo.ContentOffset] != 0);
}

/// <summary>
/// Adds the finished extension to the current entry, using the scratch OID and criticality
/// collected by the earlier handlers and taking the value as a slice of FCRLBinary. The OCTET
/// STRING path accepts index 1 or 2 because the critical flag before it is optional.
/// </summary>
protected internal void HandleSPTBSEntryExtensionsExtValue(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	((SBCRL.TElRevocationItem)FItems[FItems.Count - 1]).Extensions.AddExtension(FAsyncExtOID, 0, FAsyncExtOIDLen, FAsyncExtCritical, FCRLBinary, (int) TagInfo.ContentOffset, (int) TagInfo.ContentSize);
}

/// <summary>
/// Handles the [0] CRL extensions wrapper: it parses the wrapper's bytes again into a temporary
/// tree, requires exactly one constrained [0] element, and loads FExtensions from it. Extensions in
/// a list without a version field give CRL_ERROR_INVALID_FORMAT. On success the children are
/// skipped; otherwise the walk stops.
/// </summary>
protected internal void HandleSPTBSExtensions(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	SBASN1Tree.TElASN1ConstrainedTag Tag;

	if (FVersion != 2) {
		FAsyncLoadResult = CRL_ERROR_INVALID_FORMAT;
	}
	else {
		Tag = new SBASN1Tree.TElASN1ConstrainedTag();
		try {
			if (Tag.LoadFromBuffer(FCRLBinary, (int) TagInfo.Offset, (int) TagInfo.Size) && (Tag.Count == 1) && Tag.GetField(0).CheckType(ASN1_TAG_CONTEXT_0, true)) {
				FAsyncLoadResult = FExtensions.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0));
			}
			else {
				FAsyncLoadResult = CRL_ERROR_INVALID_FORMAT;
			}
		}
		finally {
			object Obj = Tag;
			SBUtils.__Global.FreeAndNil(ref Obj);
		}
	}

	if (FAsyncLoadResult == CRL_SUCCESS) {
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
	}
	else {
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
	}
}

/// <summary>
/// Checks the outer signature algorithm against the one read from inside the TBSCertList; a
/// mismatch or a parse error sets CRL_ERROR_INCONSISTENT_SIGNATURE_ALGORITHMS. The Action test at
/// the end also stops the walk on an error left by an earlier handler.
/// </summary>
protected internal void HandleSPSignatureAlgorithm(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	TElCertificateRevocationList Self = this;

	TElAlgorithmIdentifier AlgID;

	try {
		AlgID = TElAlgorithmIdentifier.CreateFromBuffer(FCRLBinary, (int) TagInfo.Offset, (int) TagInfo.Size);
		try {
			if (!(AlgID.Equals(FSignatureAlgorithm))) {
				FAsyncLoadResult = CRL_ERROR_INCONSISTENT_SIGNATURE_ALGORITHMS;
			}
		}
		finally {
			object Obj = AlgID;
			SBUtils.__Global.FreeAndNil(ref Obj);
		}
	}
	catch (Exception E) {
		if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
			throw;
		}

		FAsyncLoadResult = CRL_ERROR_INCONSISTENT_SIGNATURE_ALGORITHMS;
	}

	if (FAsyncLoadResult == CRL_SUCCESS) {
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaSkip;
	}
	else {
		Action = SBASN1Tree.TSBASN1TagPathAction.tpaTerminate;
	}
}

/// <summary>
/// Stores the signature as the BIT STRING content and strips a leading zero byte, the unused-bits
/// count of a whole-byte bit string. For example, content 00 AB CD becomes AB CD.
/// </summary>
protected internal void HandleSPSignature(object Sender, SBASN1Tree.TElASN1TagPath Path, SBASN1Tree.TElASN1TagInfo TagInfo, ref SBASN1Tree.TSBASN1TagPathAction Action) {
	FSignature = SBBufferUtils.__Global.CloneArray(FCRLBinary, (int) TagInfo.ContentOffset, (int) TagInfo.ContentSize);
	if (((FSignature != null ? FSignature.Length : 0) > 0) && (FSignature[0] == 0)) {
		FSignature = SBBufferUtils.__Global.CloneArray(FSignature, 1, FSignature.Length - 1);
	}

	Action = SBASN1Tree.TSBASN1TagPathAction.tpaContinue;
}

/// <summary>
/// Tree-based loader. It parses the whole buffer and expects a single outer SEQUENCE of exactly
/// three elements: TBSCertList, signature algorithm and signature BIT STRING. It then checks that
/// the outer algorithm equals the one inside the TBSCertList.
/// </summary>
protected internal int LoadFromBufferLegacy(byte[] Buffer, int StartIndex, int Size) {
	TElCertificateRevocationList Self = this;

	SBASN1Tree.TElASN1ConstrainedTag Tag, Constrained;
	int SignatureOffset;
	SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgID;

	int Result = CRL_ERROR_INVALID_FORMAT;
	SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
	Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
	try {
		// LoadFromBufferSingle returns -1 on failure; otherwise its result is used below as the
		// number of bytes of Buffer to keep.
		SignatureOffset = Tag.LoadFromBufferSingle(Buffer, StartIndex, Size, FUseDelayedLoad);
		if (SignatureOffset == -1) {
			return Result;
		}

		if (Tag.Count != 1) {
			return Result;
		}

		Constrained = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
		if (!(Constrained.IsConstrained) || (Constrained.TagId != ASN1_TAG_SEQUENCE) || (Constrained.Count != 3)) {
			return Result;
		}

		if (!Constrained.GetField(0).IsConstrained) {
			return Result;
		}

		Result = Self.ParseCertList((SBASN1Tree.TElASN1ConstrainedTag)Constrained.GetField(0));
		if (Result != CRL_SUCCESS) {
			return Result;
		}

		// The TBS position is taken from the parsed tree, relative to the start of Buffer.
		FTBSOffset = (int) Constrained.GetField(0).TagOffset;
		FTBSLen = (int) Constrained.GetField(0).TagSize;
		Result = CRL_ERROR_INCONSISTENT_SIGNATURE_ALGORITHMS;
		if (!Constrained.GetField(1).IsConstrained) {
			return Result;
		}

		try {
			AlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag((SBASN1Tree.TElASN1ConstrainedTag)Constrained.GetField(1));
		}
		catch (Exception E) {
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) {
				throw;
			}

			return Result;
		}

		// AlgID was needed only for this comparison, so it is freed on both paths.
		if (!(AlgID.Equals(FSignatureAlgorithm))) {
			{
				object Obj = AlgID;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			return Result;
		}

		{
			object Obj = AlgID;
			SBUtils.__Global.FreeAndNil(ref Obj);
		}
		if (!Constrained.GetField(2).IsConstrained && (Constrained.GetField(2).TagId == ASN1_TAG_BIT_STRING)) {
			FSignature = ((SBASN1Tree.TElASN1SimpleTag)Constrained.GetField(2)).Content;
		}
		else {
			Result = CRL_ERROR_INVALID_FORMAT;
			return Result;
		}

		// Same leading-zero strip as in HandleSPSignature.
		if (((FSignature != null ? FSignature.Length : 0) > 0) && (FSignature[0] == 0)) {
			FSignature = SBBufferUtils.__Global.CloneArray(FSignature, 1, FSignature.Length - 1);
		}

		// FCRLBinary is replaced by a copy of the first SignatureOffset bytes; when called from
		// LoadFromBufferUncached, Buffer is FCRLBinary itself.
		FCRLBinary = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, SignatureOffset);
		Result = CRL_SUCCESS;
	}
	finally {
		object Obj = Tag;
		SBUtils.__Global.FreeAndNil(ref Obj);
	}

	return Result;
}

/// <summary>
/// Streaming loader. It registers one path pattern per expected tag and lets the walker call the
/// HandleSP* handlers while it reads Buffer once. Each pattern gives a tag name or number, a
/// constructed flag and an allowed index range, and patterns nest with colons. Unknown paths are
/// not tolerated. The result is CRL_SUCCESS only when the walk completes and no handler set
/// FAsyncLoadResult.
/// </summary>
protected internal int LoadFromBufferStreamWalk(byte[] Buffer, int StartIndex, int Size) {
	SBASN1Tree.TElASN1SmartStreamProcessor Walker;
	int SignatureOffset;
	int Result = CRL_ERROR_INVALID_FORMAT;
	// Reset the shared handler error before the walk, since the finally block reads it.
	FAsyncLoadResult = 0;
	SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
	Walker = new SBASN1Tree.TElASN1SmartStreamProcessor();
	try {
		Walker.TolerateUnknownPaths = false;
		Walker.AddKnownPath("SEQUENCE,true,0,0");
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSCertList));
		// Positions inside the TBSCertList assume the version is present: 0 version, 1 algorithm,
		// 2 issuer, 3 thisUpdate, 4 nextUpdate, 5 revoked list. HandleSPTBSSignatureAlgorithm and
		// HandleSPTBSCertListSeqNoNextUpdate shift these positions when a field is missing.
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:INTEGER,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSVersion));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSSignatureAlgorithm));
		// Index 0 is accepted for the algorithm for lists without a version field.
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSSignatureAlgorithm));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,2,2", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSIssuer));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:UTCTIME,false,3,3", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSThisUpdate));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:GENERALIZEDTIME,false,3,3", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSThisUpdate));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:UTCTIME,false,4,4", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSNextUpdate));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:GENERALIZEDTIME,false,4,4", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSNextUpdate));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,4,4", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSCertListSeqNoNextUpdate));
		// The revoked list is registered without a handler so that the entry paths below it are
		// known paths.
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5");
		// The upper bound 2147483647 (int.MaxValue) lets any number of entries match.
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntrySeq));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:INTEGER,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntrySerial));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:UTCTIME,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryRevDate));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:GENERALIZEDTIME,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryRevDate));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensions));
		// Per-extension paths are registered only when delayed loading is off; otherwise
		// HandleSPTBSEntryExtensions skips the whole extensions field.
		if (!(FUseDelayedLoad)) {
			Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensionsExtSeq));
			Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:OBJECT,false,0,0", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensionsExtOID));
			Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:BOOLEAN,false,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensionsExtCritical));
			Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:SEQUENCE,true,5,5:SEQUENCE,true,0,2147483647:SEQUENCE,true,2,2:SEQUENCE,true,0,2147483647:OCTET STRING,false,1,2", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSEntryExtensionsExtValue));
		}

		// Before any shifting, the [0] extensions wrapper sits at index 5 when there is no revoked
		// list and at index 6 when there is one.
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,0,0:160,true,5,6", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPTBSExtensions));
		Walker.AddKnownPath("SEQUENCE,true,0,0:SEQUENCE,true,1,1", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPSignatureAlgorithm));
		Walker.AddKnownPath("SEQUENCE,true,0,0:BIT STRING,false,2,2", new SBASN1Tree.TSBASN1TagPathHandler(HandleSPSignature));
		// ProcessBuffer returns -1 when the walk fails.
		SignatureOffset = Walker.ProcessBuffer(Buffer, StartIndex, Size, true);
		if (SignatureOffset != -1) {
			Result = CRL_SUCCESS;
		}
	}
	finally {
		// A handler error takes priority over the walker's result, even when the walk itself
		// finished.
		if (FAsyncLoadResult != CRL_SUCCESS) {
			Result = FAsyncLoadResult;
		}

		object Obj = Walker;
		SBUtils.__Global.FreeAndNil(ref Obj);
	}

	return Result;
}

/// <summary>
/// Returns the stored item itself, not a copy, unlike GetCertItem.
/// </summary>
public SBCRL.TElRevocationItem GetItems(int Index) {
	SBCRL.TElRevocationItem Result;
	if (FCachedObject != null) {
		Result = ((SBCRL.TElCertificateRevocationList) FCachedObject).GetItems(Index);
		return Result;
	}

	Result = ((SBCRL.TElRevocationItem)FItems[Index]);
	return Result;
}

/// <summary>
/// Returns the item's serial array without copying it, so changes to the array alter the entry; a
/// null slot raises an internal error.
/// </summary>
public byte[] GetSerialNumbers(int Index) {
	byte[] Result;
	if (FCachedObject != null) {
		Result = ((SBCRL.TElCertificateRevocationList) FCachedObject).GetSerialNumbers(Index);
		return Result;
	}

	if (FItems[Index] != null) {
		Result = ((SBCRL.TElRevocationItem)FItems[Index]).FSerialNumber;
	}
	else {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "Internal error");
	}

	return Result;
}

public System.DateTime GetRevocationDates(int Index) {
	System.DateTime Result;
	if (FCachedObject != null) {
		Result = ((SBCRL.TElCertificateRevocationList) FCachedObject).GetRevocationDates(Index);
		return Result;
	}

	if (FItems[Index] != null) {
		Result = ((SBCRL.TElRevocationItem)FItems[Index]).FRevocationDate;
	}
	else {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "Internal error");
	}

	return Result;
}

/// <summary>
/// Delayed loading is on by default, so the streaming loader only records where entry extensions
/// are rather than decoding them. The OID scratch buffer starts at 32 bytes and grows on demand.
/// </summary>
public TElCertificateRevocationList(SBBaseClasses.TSBComponentBase AOwner) {
	FSignatureAlgorithm = null;
	FItems = new SBLists.ArrayList();
	FTBSOffset = 0;
	FTBSLen = 0;
	FUseDelayedLoad = true;
	FUseLegacyLoadMode = false;
	SBUtils.__Global.SetLength(ref FAsyncExtOID, 32);
	FAsyncExtOIDLen = 0;
	FAsyncExtCritical = false;
	FDisposed = false;
}
public TElCertificateRevocationList() : this((SBBaseClasses.TSBComponentBase)null) {
}

/// <summary>
/// Frees all items and the list itself, then the algorithm identifier, and finally lets the base
/// class release the rest.
/// </summary>
public override void Destroy() {
	TElCertificateRevocationList Self = this;

	Self.ClearList();
	{
		object Obj = FItems;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FItems = (SBLists.ArrayList)Obj;
	}
	if (FSignatureAlgorithm != null) {
		{
			object Obj = FSignatureAlgorithm;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)Obj;
		}
	}

	base.Destroy();
}

/// <summary>
/// Opens the file for reading, with others still allowed to read it, and returns the stream
/// overload's result; an open or read error leaves 0 unless the global handler rethrows.
/// </summary>
public static int DetectCRLFileFormat(string FileName) {
	FileStream F;
	int Result = 0;
	try {
		F = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
		try {
			Result = DetectCRLFileFormat((System.IO.Stream)F);
		}
		finally {
			F.Close();
		}
	}
	catch (Exception E) {
		if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
			throw;
		}
	}

	return Result;
}

/// <summary>
/// Reads everything from the current position to the end into memory, then restores Position so the
/// caller can read the same data again.
/// </summary>
public static int DetectCRLFileFormat(System.IO.Stream Stream) {
	byte[] Buf = null;

	int CurPos = (int) Stream.Position;
	int MemStreamSize = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
	SBUtils.__Global.SetLength(ref Buf, MemStreamSize);
	SBStreams.__Global.StreamRead(Stream, Buf, 0, MemStreamSize);
	Stream.Position = CurPos;
	int Result = DetectCRLFileFormat(Buf);
	SBUtils.__Global.ReleaseArray(ref Buf);
	return Result;
}

/// <summary>
/// First tries a plain LoadFromBuffer and returns 1 if it produced a CRL. Next tries a PEM load and
/// returns 2 if it produced a CRL or the PEM data was incomplete; otherwise returns 0. Errors from
/// either attempt go to the global handler and, if it does not rethrow, the code moves on.
/// </summary>
public static int DetectCRLFileFormat(byte[] Buffer) {
	TElCertificateRevocationList Crl = new TElCertificateRevocationList();
	int Result = 0;
	try {
		try {
			Crl.LoadFromBuffer(Buffer, 0, (Buffer != null ? Buffer.Length : 0));
			if (Crl.CRLSize > 0) {
				Result = 1;
				return Result;
			}
		}
		catch (Exception E) {
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
				throw;
			}
		}

		try {
			int Ret = Crl.LoadFromBufferPEM(Buffer, "");
			// A PEM error other than "need more data" is raised so that it reaches the catch
			// below.
			if ((Ret != 0) && (Ret != PEM_RESULT_NEED_MORE_DATA)) {
				SBPEM.__Global.RaisePEMError(Ret);
			}

			if ((Ret == PEM_RESULT_NEED_MORE_DATA) || (Crl.CRLSize > 0)) {
				Result = 2;
				return Result;
			}
		}
		catch (Exception E) {
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
				throw;
			}
		}
	}
	catch (Exception E1) {
		if (SBBaseClasses.__Global.DefaultExceptionHandler(E1, "")) {
			throw;
		}
	}
	finally {
		object Obj = Crl;
		SBUtils.__Global.FreeAndNil(ref Obj);
	}

	return Result;
}

/// <summary>
/// Adds a revocation entry for Certificate, dated now in UTC. Returns -1 when the certificate's
/// issuer lacks any attribute value of this CRL's issuer, or when an entry with a matching serial
/// already exists; otherwise returns the new index in FItems.
/// </summary>
public int Add(SBX509.TElX509Certificate Certificate) {
	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().MakeMutableCRL(this);
	}

	// Every attribute of the CRL issuer must appear among the certificate issuer's values for the
	// same OID; extra attributes on the certificate side are allowed.
	SBLists.TElByteArrayList Lst = new SBLists.TElByteArrayList();
	try {
		for (int i = 0; i < FIssuer.Count; i++) {
			Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(i), Lst);
			if (Lst.IndexOf(FIssuer[i]) < 0) {
				int Result = -1;
				return Result;
			}
		}
	}
	finally {
		object Obj = Lst;
		SBUtils.__Global.FreeAndNil(ref Obj);
	}

	for (int i = 0; i < FItems.Count; i++) {
		if (SBX509.__Global.SerialNumberCorresponds(Certificate, ((SBCRL.TElRevocationItem)FItems[i]).FSerialNumber)) {
			int Result = -1;
			return Result;
		}
	}

	SBCRL.TElRevocationItem Item = new SBCRL.TElRevocationItem(this);
	Item.FSerialNumber = SBX509.__Global.GetOriginalSerialNumber(Certificate);
	Item.FRevocationDate = SBDateUtils.__Global.DateTimeUtcNow();
	int r = FItems.Add(Item);
	return r;
}

/// <summary>
/// Adds a serial directly. An exact byte-for-byte duplicate is rejected with -1, and no issuer
/// check is made. The stored serial is a cloned array, separate from the caller's.
/// </summary>
public int Add(byte[] SerialNumber) {
	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().MakeMutableCRL(this);
	}

	int r;
	SBCRL.TElRevocationItem Item;

	for (int i = 0; i < FItems.Count; i++) {
		if (SBBufferUtils.__Global.CompareContent(((SBCRL.TElRevocationItem)FItems[i]).FSerialNumber, SerialNumber)) {
			r = -1;
			return r;
		}
	}

	Item = new SBCRL.TElRevocationItem(this);
	Item.FSerialNumber = SBBufferUtils.__Global.CloneArray(SerialNumber);
	Item.FRevocationDate = SBDateUtils.__Global.DateTimeUtcNow();
	r = FItems.Add(Item);
	return r;
}

/// <summary>
/// Copies another CRL into this one. If the source is backed by the shared cache, this instance
/// joins that cache entry. Otherwise the source's encoded bytes are reloaded through
/// LoadFromBuffer, and a parse failure throws EElCRLError. Location and source are copied in both
/// cases, but in the reload case only after a successful load.
/// </summary>
public override void Assign(SBCRL.TElAbstractCRL Source) {
	if ((object)(Source as SBCRL.TElCertificateRevocationList) == (object)this) {
		return;
	}

	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	// New content is about to be loaded, so the link to any cached instance is released first.
	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().ReleaseCRL(this);
	}

	if ((Source as SBCRL.TElCertificateRevocationList).FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().AssignAndAcqureCRL((Source as SBCRL.TElCertificateRevocationList), this);
		FLocation = (Source as SBCRL.TElCertificateRevocationList).FLocation;
		FSource = (Source as SBCRL.TElCertificateRevocationList).FSource;
		return;
	}

	byte[] Buffer = (Source as SBCRL.TElCertificateRevocationList).CRLBinary;
	try {
		if (LoadFromBuffer(Buffer, 0, (Buffer != null ? Buffer.Length : 0)) != CRL_SUCCESS) {
			throw new SBCRL.EElCRLError("Invalid CRL");
		}

		FLocation = (Source as SBCRL.TElCertificateRevocationList).FLocation;
		FSource = (Source as SBCRL.TElCertificateRevocationList).FSource;
	}
	finally {
		SBUtils.__Global.ReleaseArray(ref Buffer);
	}
}

/// <summary>
/// Builds a new list and assigns this one into it. If Assign fails, the copy is freed before the
/// exception is rethrown, so the caller never receives a half-filled object.
/// </summary>
public override SBCRL.TElAbstractCRL Clone() {
	SBCRL.TElAbstractCRL Result = new SBCRL.TElCertificateRevocationList(null);
	try {
		Result.Assign(this);
	}
	catch (Exception) {
		{
			object Obj = Result;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Result = (SBCRL.TElAbstractCRL)Obj;
		}
		throw;
	}

	return Result;
}

/// <summary>
/// After the same issuer check as Add, removes and frees the first entry whose serial matches the
/// certificate; returns false when the issuer does not fit or no entry matches.
/// </summary>
public bool Remove(SBX509.TElX509Certificate Certificate) {
	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().MakeMutableCRL(this);
	}

	SBLists.TElByteArrayList Lst = new SBLists.TElByteArrayList();
	int i;
	bool Result;

	try {
		for (i = 0; i < FIssuer.Count; i++) {
			Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(i), Lst);
			if (Lst.IndexOf(FIssuer[i]) < 0) {
				Result = false;
				return Result;
			}
		}
	}
	finally {
		object Obj = Lst;
		SBUtils.__Global.FreeAndNil(ref Obj);
	}

	for (i = 0; i < FItems.Count; i++) {
		if (SBX509.__Global.SerialNumberCorresponds(Certificate, ((SBCRL.TElRevocationItem)FItems[i]).FSerialNumber)) {
			object Item = FItems[i] as SBCRL.TElRevocationItem;
			SBUtils.__Global.FreeAndNil(ref Item);
			FItems.RemoveAt(i);
			Result = true;
			return Result;
		}
	}

	Result = false;
	return Result;
}

/// <summary>
/// Removes and frees the entry at Index; an out-of-range index returns false instead of throwing.
/// </summary>
public bool Remove(int Index) {
	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().MakeMutableCRL(this);
	}

	bool Result;
	if ((Index >= 0) && (Index < FItems.Count)) {
		object Item = FItems[Index] as SBCRL.TElRevocationItem;
		SBUtils.__Global.FreeAndNil(ref Item);
		FItems.RemoveAt(Index);
		Result = true;
	}
	else {
		Result = false;
	}

	return Result;
}

public override bool IsPresent(SBX509.TElX509Certificate Certificate) {
	TElCertificateRevocationList Self = this;

	bool Result = Self.IndexOf(Certificate) >= 0;
	return Result;
}

/// <summary>
/// Returns a new item copied from the matching entry, which the caller then owns; returns null when
/// the certificate is not listed.
/// </summary>
public override SBCRL.TElRevocationItem GetCertItem(SBX509.TElX509Certificate Certificate) {
	TElCertificateRevocationList Self = this;

	int i;
	SBCRL.TElRevocationItem Result;
	if (FCachedObject != null) {
		Result = FCachedObject.GetCertItem(Certificate);
		return Result;
	}

	i = Self.IndexOf(Certificate);
	if (i > -1) {
		Result = new SBCRL.TElRevocationItem(this);
		Result.Assign(((SBCRL.TElRevocationItem)FItems[i]));
	}
	else {
		Result = null;
	}

	return Result;
}

/// <summary>
/// Finds the entry for Certificate: the issuer check from Add must pass, and the first entry whose
/// serial corresponds to the certificate's gives the index; otherwise the result is -1.
/// </summary>
public int IndexOf(SBX509.TElX509Certificate Certificate) {
	int Result;
	SBLists.TElByteArrayList Lst;
	int i;

	if (FCachedObject != null) {
		Result = ((SBCRL.TElCertificateRevocationList) FCachedObject).IndexOf(Certificate);
		return Result;
	}

	Result = -1;
	Lst = new SBLists.TElByteArrayList();
	try {
		for (i = 0; i < FIssuer.Count; i++) {
			Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(i), Lst);
			if (Lst.IndexOf(FIssuer[i]) < 0) {
				Result = -1;
				return Result;
			}
		}
	}
	finally {
		object Obj = Lst;
		SBUtils.__Global.FreeAndNil(ref Obj);
	}

	for (i = 0; i < FItems.Count; i++) {
		if (SBX509.__Global.SerialNumberCorresponds(Certificate, ((SBCRL.TElRevocationItem)FItems[i]).FSerialNumber)) {
			Result = i;
			break;
		}
	}

	return Result;
}

/// <summary>
/// Empties the entries, the encoding and the CRL-level extensions; the issuer, dates and version
/// are not changed here.
/// </summary>
public void Clear() {
	TElCertificateRevocationList Self = this;

	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().ReleaseCRL(this);
	}

	Self.ClearList();
	FExtensions.Clear();
}

/// <summary>
/// Decides whether this CRL covers Certificate through the certificate's CRL distribution points; a
/// certificate without that extension never matches. Each point is tried in turn, and the first one
/// that matches returns true.
/// </summary>
public bool CrlMatchesCert(SBX509.TElX509Certificate Certificate) {
	TElCertificateRevocationList Self = this;

	int i;
	int j;
	bool Res;
	SBX509Ext.TElDistributionPoint tmpDP;
	bool Result;

	if (FCachedObject != null) {
		Result = ((SBCRL.TElCertificateRevocationList) FCachedObject).CrlMatchesCert(Certificate);
		return Result;
	}

	Result = false;
	if ((CERT_EXT_CRL_DISTRIBUTION_POINTS & Certificate.Extensions.Included) == 0) {
		return Result;
	}

	for (i = 0; i < Certificate.Extensions.CRLDistributionPoints.Count; i++) {
		tmpDP = Certificate.Extensions.CRLDistributionPoints[i];
		// When the point names a CRL issuer, its directory name must equal this CRL's issuer and
		// the CRL must carry an issuing distribution point. Otherwise the certificate's own issuer
		// must equal the CRL issuer.
		if ((tmpDP.CRLIssuer != null) && (tmpDP.CRLIssuer.Count > 0)) {
			j = tmpDP.CRLIssuer.FindNameByType(SBX509Ext.TSBGeneralName.gnDirectoryName, 0);
			Res = (j != -1) && SBRDN.__Global.CompareRDN(Self.Issuer, tmpDP.CRLIssuer[j].DirectoryName) && (Self.Extensions.IssuingDistributionPoint != null);
		}
		else {
			Res = SBRDN.__Global.CompareRDN(Certificate.IssuerRDN, Self.Issuer);
		}

		// If the CRL has an issuing distribution point with names and is not limited to attribute
		// certificates, the names must also overlap. The comparison uses the point's name when bit
		// 1 of its Included flags is set, and its CRL issuer names otherwise.
		if (Res && (Self.Extensions.IssuingDistributionPoint != null) && !(Self.Extensions.IssuingDistributionPoint.OnlyContainsAttributeCerts)) {
			if ((Self.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0) && ((tmpDP.Included & 1) == 1)) {
				Res = Self.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(tmpDP.Name);
			}
			else {
				if ((Self.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0) && ((tmpDP.Included & 1) != 1)) {
					Res = Self.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(tmpDP.CRLIssuer);
				}
			}
		}

		if (Res) {
			Result = true;
			return Result;
		}
	}

	return Result;
}

/// <summary>
/// Loads without the shared cache. It resets the version, encoding, entries and extensions, then
/// decodes base64 input (Unicode or single-byte) into FCRLBinary or copies raw input unchanged, and
/// parses the result with the legacy or the streaming parser. On failure FCRLBinary is released,
/// while other fields may keep partial results.
/// </summary>
public override int LoadFromBufferUncached(byte[] Buffer, int StartIndex, int Size) {
	TElCertificateRevocationList Self = this;

	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().ReleaseCRL(this);
	}

	int r;
	int ParseResult = CRL_ERROR_INVALID_FORMAT;

	FVersion = 0;
	SBUtils.__Global.SetLength(ref FCRLBinary, 0);
	FTBSOffset = 0;
	FTBSLen = 0;
	r = 0;
	Self.ClearList();
	FExtensions.Clear();
	// For base64 input, r starts as Size, an upper bound on the decoded length, and after decoding
	// is used as the decoded length to trim the buffer. For example, 8 base64 characters decode to
	// at most 6 bytes.
	if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, StartIndex, Size)) {
		r = Size;
		SBUtils.__Global.SetLength(ref FCRLBinary, r);
		SBEncoding.__Global.Base64UnicodeDecode(Buffer, StartIndex, Size, ref FCRLBinary, 0, ref r);
		SBUtils.__Global.SetLength(ref FCRLBinary, r);
	}
	else {
		if (SBPEM.__Global.IsBase64Sequence(Buffer, StartIndex, Size)) {
			r = Size;
			SBUtils.__Global.SetLength(ref FCRLBinary, r);
			SBEncoding.__Global.Base64Decode(Buffer, StartIndex, Size, ref FCRLBinary, 0, ref r);
			SBUtils.__Global.SetLength(ref FCRLBinary, r);
		}
		else {
			FCRLBinary = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			r = Size;
		}
	}

	try {
		if (FUseLegacyLoadMode) {
			ParseResult = Self.LoadFromBufferLegacy(FCRLBinary, 0, r);
		}
		else {
			ParseResult = Self.LoadFromBufferStreamWalk(FCRLBinary, 0, r);
		}

	}
	finally {
		if (ParseResult != CRL_SUCCESS) {
			SBUtils.__Global.ReleaseArray(ref FCRLBinary);
		}
	}

	return ParseResult;
}

/// <summary>
/// Objects whose class is exactly TElCertificateRevocationList or TElCertificateRevocationListEx
/// load through the CRL object factory's cache; any other subclass loads its own copy through
/// LoadFromBufferUncached.
/// </summary>
public override int LoadFromBuffer(byte[] Buffer, int StartIndex, int Size) {
	int Result;
	string s;

	if (FIntCacheObject) {
		throw new SBCRL.EElCRLError(CRL_ERROR_INVALID_OPERATION, "The object in readonly mode");
	}

	if (FCachedObject != null) {
		SBCRL.__Global.CRLObjectFactory().ReleaseCRL(this);
	}

	s = SBUtils.__Global.GetObjectClassName(this);
	if ((s == "TElCertificateRevocationList") || (s == "TElCertificateRevocationListEx")) {
		Result = SBCRL.__Global.CRLObjectFactory().LoadAndAcquireCRL(this, Buffer, StartIndex, Size);
	}
	else {
		Result = LoadFromBufferUncached(Buffer, StartIndex, Size);
	}

	return Result;
}

/// <summary>
/// Count 0 means the rest of the stream; otherwise Count is capped at what remains, so Count 100
/// with 40 bytes left reads 40. When nothing can be read, the result is CRL_ERROR_INVALID_FORMAT.
/// </summary>
public override int LoadFromStream(System.IO.Stream Stream, int Count = 0) {
	byte[] Buf = null;
	int Read;
	int Result;

	if (Count == 0) {
		Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
	}
	else {
		Count = (int) SBUtils.__Global.Min((long) Count, SBStreams.__Global.StreamBytesRemaining(Stream));
	}

	SBUtils.__Global.SetLength(ref Buf, Count);
	if (Count > 0) {
		Read = SBStreams.__Global.StreamReadAvailable(Stream, Buf, 0, Count);
		Result = LoadFromBuffer(Buf, 0, Read);
	}
	else {
		Result = CRL_ERROR_INVALID_FORMAT;
	}

	SBUtils.__Global.ReleaseArray(ref Buf);
	return Result;
}

/// <summary>
/// Read-only item access, exposed under the name Items; it behaves the same as GetItems.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("Items")]
public SBCRL.TElRevocationItem this[ int Index] {
	get {
		TElCertificateRevocationList Self = this;
		return Self.GetItems(Index);
	}
}

[System.Runtime.CompilerServices.SpecialName]
public byte[] get_SerialNumbers(int Index) {
	TElCertificateRevocationList Self = this;
	return Self.GetSerialNumbers(Index);
}

[System.Runtime.CompilerServices.SpecialName]
public System.DateTime get_RevocationDates(int Index) {
	TElCertificateRevocationList Self = this;
	return Self.GetRevocationDates(Index);
}

/// <summary>
/// Forwards to GetCount, so it reflects the cached instance when there is one.
/// </summary>
public int Count {
	get {
		TElCertificateRevocationList Self = this;
		return Self.GetCount();
	}
}

/// <summary>
/// Read at load time by the streaming walker and ParseRevokedCertificates, so a change affects only
/// later loads.
/// </summary>
public bool UseDelayedLoad {
	get {
		return FUseDelayedLoad;
	}
	set {
		FUseDelayedLoad = value;
	}
}

/// <summary>
/// Makes LoadFromBufferUncached use LoadFromBufferLegacy instead of LoadFromBufferStreamWalk, and
/// forces eager entry-extension decoding in ParseRevokedCertificates; only later loads are
/// affected.
/// </summary>
public bool UseLegacyLoadMode {
	get {
		return FUseLegacyLoadMode;
	}
	set {
		FUseLegacyLoadMode = value;
	}
}


}

} // namespace
