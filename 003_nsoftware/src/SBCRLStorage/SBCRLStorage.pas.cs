/*
 * Keeps one cached certificate revocation list as two parts: a one-line text record holding its
 * identity and the encoded list itself. Init fills the identity fields (hash, issuer, issuing
 * distribution point, list type, list number, base list number, next update) from a parsed list.
 * SaveInfo writes these fields as a semicolon-separated line starting with "crl;", and LoadInfo
 * reads that line back without the list. LoadObject later parses the stored bytes, accepts them
 * only if their hash equals the one read from the line, and then calls Init. HasSameScope and
 * SimilarCRL compare identities, so a new list can be matched against an entry whose body is not
 * loaded.
 */
using System;
using SBASN1;
using SBUtils;
using SBASN1Tree;
using SBTypes;
using SBX509;
using SBX509Ext;
using SBCRL;
using SBWinCrypt;
using SBStrUtils;
using SBStringList;
using SBRDN;
using SBAttrCert;
using SBBufferUtils;
using SBCryptoProv;
using SBPKICommon;
using SBConstants;

namespace SBCRLStorage
{
/// <summary>
/// Entry for one revocation list. Its identity fields come either from a parsed list through Init
/// or from a text line through LoadInfo; in the second case FCRL stays null until LoadObject
/// succeeds.
/// </summary>
internal class TElCRLCacheItem : TElPKICacheItem
{
	/// <summary>
	/// Passed to GetCRLHash both in Init and in the LoadObject check. Both calls must use the same
	/// value, or no stored list could ever match its recorded hash.
	/// </summary>
	private const Int32 CRLHashAlgorithmSHA256 = 28932;
	/// <summary>
	/// These three are bit masks tested against Extensions.Included to see whether the list carries
	/// the matching extension.
	/// </summary>
	private const Int32 ExtensionCRLNumber = 4;
	private const Int32 ExtensionDeltaCRLIndicator = 8;
	private const Int32 ExtensionIssuingDistributionPoint = 16;
	/// <summary>
	/// Parsed list, null while only the text record has been read. IsObjectLoaded tests this field.
	/// </summary>
	internal TElAbstractCRL FCRL;
	/// <summary>
	/// Hash of the list. It keys the filename and gives SimilarCRL its fast path.
	/// </summary>
	internal byte[] FHash;
	internal TElRelativeDistinguishedName FIssuerRDN;
	internal TElIssuingDistributionPointCRLExtension FIssuingDistributionPoint;
	internal TSBCRLType FCRLType;
	/// <summary>
	/// Stays empty when the list has no list-number extension, and SimilarCRL treats an empty
	/// number as no match for delta lists.
	/// </summary>
	internal byte[] FCRLNumber;
	internal byte[] FDeltaBaseCRLNumber;
	/// <summary>
	/// Set by Init, or by LoadInfo only when the line carries the type field. Without it,
	/// SimilarCRL can match only by hash.
	/// </summary>
	internal bool FCRLIdentityLoaded;
	internal DateTime FNextUpdate;
	/// <summary>
	/// Set when LoadObject rejects the stored bytes.
	/// </summary>
	internal bool FInvalidObject;
	protected internal override string GetFilename()
	{
		// The name is built from the first 16 bytes of the hash, lower-cased, with ".crl"
		// appended. A hash shorter than 16 bytes gives an empty name.
		return ((FHash == null) ? 0 : FHash.Length) >= 16 ? SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(FHash, 0, 16)) + ".crl" : "";
	}
	public TElCRLCacheItem() : base()
	{
		FCRL = null;
		FIssuerRDN = new SBRDN.TElRelativeDistinguishedName();
		FIssuingDistributionPoint = null;
		// The arrays start empty, not null, so the length checks and the Base64 encoding in
		// SaveInfo work before Init.
		FHash = SBUtils.__Global.EmptyArray();
		FCRLType = SBCRL.TSBCRLType.crtComplete;
		FCRLNumber = SBUtils.__Global.EmptyArray();
		FDeltaBaseCRLNumber = SBUtils.__Global.EmptyArray();
		FCRLIdentityLoaded = false;
		FNextUpdate = SBDateUtils.__Global.EmptyDateTime();
		FCachedTime = SBDateUtils.__Global.EmptyDateTime();
		FInvalidObject = false;
	}
	
	/// <summary>
	/// The list itself is only dropped here, while the issuer name and distribution point copies
	/// belong to this entry and are freed.
	/// </summary>
	public override void Destroy()
	{
		FCRL = null;
		object tempObject;
		tempObject = FIssuerRDN;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FIssuerRDN = (SBRDN.TElRelativeDistinguishedName)tempObject;
		tempObject = FIssuingDistributionPoint;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FIssuingDistributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)tempObject;
		SBUtils.__Global.ReleaseArray(ref FHash);
		SBUtils.__Global.ReleaseArray(ref FCRLNumber);
		SBUtils.__Global.ReleaseArray(ref FDeltaBaseCRLNumber);
		base.Destroy();
	}
	
	/// <summary>
	/// Copies the identity out of the list so it stays available after the list is unloaded. The
	/// issuer goes into the entry's own name object, the distribution point value goes into a new
	/// extension object, and the numbers are cloned.
	/// </summary>
	public void Init(TElAbstractCRL ACRL)
	{
		FCRL = ACRL;
		// Old arrays and the old distribution point are released first, so no value from a
		// previous list survives when the new list lacks that extension.
		SBUtils.__Global.ReleaseArray(ref FHash);
		SBUtils.__Global.ReleaseArray(ref FCRLNumber);
		SBUtils.__Global.ReleaseArray(ref FDeltaBaseCRLNumber);
		object tempObject;
		tempObject = FIssuingDistributionPoint;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FIssuingDistributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)tempObject;
		FHash = FCRL.GetCRLHash(CRLHashAlgorithmSHA256);
		FCRLType = FCRL.CRLType;
		FCRLIdentityLoaded = true;
		FCRL.Issuer.CopyTo(FIssuerRDN);
		if (((FCRL.Extensions.Included & ExtensionIssuingDistributionPoint) != 0))
		{
			FIssuingDistributionPoint = new SBCRL.TElIssuingDistributionPointCRLExtension();
			FIssuingDistributionPoint.Value = FCRL.Extensions.IssuingDistributionPoint.Value;
		}
		if (((FCRL.Extensions.Included & ExtensionCRLNumber) != 0))
		{
			FCRLNumber = SBBufferUtils.__Global.CloneArray(FCRL.Extensions.CRLNumber.BinaryNumber);
		}
		if (((FCRL.Extensions.Included & ExtensionDeltaCRLIndicator) != 0))
		{
			FDeltaBaseCRLNumber = SBBufferUtils.__Global.CloneArray(FCRL.Extensions.DeltaCRLIndicator.BinaryNumber);
		}
		FNextUpdate = FCRL.NextUpdate;
	}
	
	public override bool IsObjectLoaded()
	{
		return SBUtils.__Global.IsAlive(FCRL);
	}
	
	public override bool IsInvalidObject()
	{
		return FInvalidObject;
	}
	
	/// <summary>
	/// Parses a line in SaveInfo's layout: crl;hash;issuer;distribution point;next update;type;list
	/// number;base number;cached time. The prefix, the first three fields and their separators are
	/// required, and any failure among them returns false. The later fields are optional from left
	/// to right, each taken up to the next ';' or to the end. For example, a line ending right
	/// after next update leaves the type unchanged and clears the cached time.
	/// </summary>
	public override bool LoadInfo(string Line)
	{
		string Header = default(string);
		string Value = default(string);
		byte[] tmp = default(byte[]);
		Int32 ASep = default(Int32);
		bool result = false;
		// The body is dropped and the cached time cleared first, so they are never left over from
		// before. Fields parsed before a failure do stay changed.
		FCRL = null;
		FCachedTime = SBDateUtils.__Global.EmptyDateTime();
		if (!SBStrUtils.__Global.StringStartsWith(Line, "crl;"))
			return result;
		Value = SBStrUtils.__Global.StringSubstring(Line, 4);
		ASep = SBStrUtils.__Global.StringIndexOf(Value, ';');
		if (ASep < 0)
			return result;
		Header = SBStrUtils.__Global.StringSubstring(Value, 0, ASep - 0);
		Value = SBStrUtils.__Global.StringSubstring(Value, ASep + 1);
		// The hash field must be exactly 64 characters, which Base16 decodes to 32 bytes.
		if (((string.IsNullOrEmpty(Header)) ? 0 : Header.Length) != 64)
			return result;
		FHash = SBEncoding.__Global.Base16DecodeString(Header);
		ASep = SBStrUtils.__Global.StringIndexOf(Value, ';');
		if (ASep < 0)
			return result;
		Header = SBStrUtils.__Global.StringSubstring(Value, 0, ASep - 0);
		Value = SBStrUtils.__Global.StringSubstring(Value, ASep + 1);
		tmp = SBEncoding.__Global.Base64DecodeArray(Header);
		// The issuer field is Base64 of the saved name, and a name that fails to load rejects the
		// whole line.
		if (!FIssuerRDN.LoadFromBuffer(tmp, 0, (tmp == null) ? 0 : tmp.Length, true))
			return result;
		ASep = SBStrUtils.__Global.StringIndexOf(Value, ';');
		if (ASep < 0)
			return result;
		Header = SBStrUtils.__Global.StringSubstring(Value, 0, ASep - 0);
		Value = SBStrUtils.__Global.StringSubstring(Value, ASep + 1);
		object tempObject;
		tempObject = FIssuingDistributionPoint;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FIssuingDistributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)tempObject;
		// An empty field means the list had no issuing distribution point.
		if (((string.IsNullOrEmpty(Header)) ? 0 : Header.Length) > 0)
		{
			tmp = SBEncoding.__Global.Base64DecodeArray(Header);
			FIssuingDistributionPoint = new SBCRL.TElIssuingDistributionPointCRLExtension();
			FIssuingDistributionPoint.Value = tmp;
		}
		ASep = SBStrUtils.__Global.StringIndexOf(Value, ';');
		if (ASep >= 0)
		{
			Header = SBStrUtils.__Global.StringSubstring(Value, 0, ASep - 0);
			Value = SBStrUtils.__Global.StringSubstring(Value, ASep + 1);
		}
		else
		{
			Header = Value;
			Value = "";
		}
		// Read from generalized time text, the same form SaveInfo writes.
		FNextUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(Header);
		if (((string.IsNullOrEmpty(Value)) ? 0 : Value.Length) > 0)
		{
			ASep = SBStrUtils.__Global.StringIndexOf(Value, ';');
			if (ASep >= 0)
			{
				Header = SBStrUtils.__Global.StringSubstring(Value, 0, ASep - 0);
				Value = SBStrUtils.__Global.StringSubstring(Value, ASep + 1);
			}
			else
			{
				Header = Value;
				Value = "";
			}
			// Only the text "1" marks a delta list; any other value means complete.
			if (Header == new string('1', 1))
				FCRLType = SBCRL.TSBCRLType.crtDelta;
			else
				FCRLType = SBCRL.TSBCRLType.crtComplete;
			FCRLIdentityLoaded = true;
		}
		if (((string.IsNullOrEmpty(Value)) ? 0 : Value.Length) > 0)
		{
			ASep = SBStrUtils.__Global.StringIndexOf(Value, ';');
			if (ASep >= 0)
			{
				Header = SBStrUtils.__Global.StringSubstring(Value, 0, ASep - 0);
				Value = SBStrUtils.__Global.StringSubstring(Value, ASep + 1);
			}
			else
			{
				Header = Value;
				Value = "";
			}
			FCRLNumber = SBEncoding.__Global.Base64DecodeArray(Header);
		}
		if (((string.IsNullOrEmpty(Value)) ? 0 : Value.Length) > 0)
		{
			ASep = SBStrUtils.__Global.StringIndexOf(Value, ';');
			if (ASep >= 0)
			{
				Header = SBStrUtils.__Global.StringSubstring(Value, 0, ASep - 0);
				Value = SBStrUtils.__Global.StringSubstring(Value, ASep + 1);
			}
			else
			{
				Header = Value;
				Value = "";
			}
			FDeltaBaseCRLNumber = SBEncoding.__Global.Base64DecodeArray(Header);
		}
		// Whatever remains after the base number, semicolons included, is read as the cached time.
		if (((string.IsNullOrEmpty(Value)) ? 0 : Value.Length) > 0)
			FCachedTime = SBDateUtils.__Global.GeneralizedTimeToDateTime(Value);
		else
			FCachedTime = SBDateUtils.__Global.EmptyDateTime();
		result = true;
		return result;
	}
	
	/// <summary>
	/// Needs FHash already set by LoadInfo, since the parsed bytes are checked against it. Bytes
	/// that fail to parse or hash differently are freed and marked invalid without throwing. An
	/// exception also frees the new list and marks the entry invalid, and is then rethrown.
	/// </summary>
	public override void LoadObject(byte[] Buf)
	{
		FInvalidObject = false;
		FCRL = SBCRL.__Global.CRLObjectFactory().CreateDefaultCRLObject();
		try
		{
			// A non-zero result from LoadFromBuffer counts as a parse failure. The hash is
			// recomputed and compared with FHash, so bytes that belong to another list are
			// rejected.
			if (FCRL.LoadFromBuffer(Buf, 0, (Buf == null) ? 0 : Buf.Length) != 0 || !SBBufferUtils.__Global.CompareContent(FCRL.GetCRLHash(CRLHashAlgorithmSHA256), FHash))
			{
				FInvalidObject = true;
				object tempObject;
				tempObject = FCRL;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FCRL = (SBCRL.TElAbstractCRL)tempObject;
			}
			if (!FInvalidObject)
				Init(FCRL);
		}
		catch (Exception )
		{
			FInvalidObject = true;
			object tempObject2;
			tempObject2 = FCRL;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
			FCRL = (SBCRL.TElAbstractCRL)tempObject2;
			throw;
		}
	}
	
	/// <summary>
	/// Writes the fields in the order LoadInfo reads them. Empty arrays give empty Base64 fields,
	/// an absent distribution point gives an empty field, and the type is "1" for delta and "0"
	/// otherwise.
	/// </summary>
	public override string SaveInfo()
	{
		byte[] IDPValue = default(byte[]);
		string result = default(string);
		string CRLType = default(string);
		byte[] Buf = FIssuerRDN.SaveToBuffer();
		if (SBUtils.__Global.IsAlive(FIssuingDistributionPoint))
			IDPValue = FIssuingDistributionPoint.Value;
		else
			IDPValue = SBUtils.__Global.EmptyArray();
		if (FCRLType == SBCRL.TSBCRLType.crtDelta)
			CRLType = new string('1', 1);
		else
			CRLType = new string('0', 1);
		result = "crl;" + SBBufferUtils.__Global.BinaryToString(FHash) + ";" + SBEncoding.__Global.Base64EncodeArray(Buf, false) + ";" + SBEncoding.__Global.Base64EncodeArray(IDPValue, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate) + ";" + CRLType + ";" + SBEncoding.__Global.Base64EncodeArray(FCRLNumber, false) + ";" + SBEncoding.__Global.Base64EncodeArray(FDeltaBaseCRLNumber, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FCachedTime);
		SBUtils.__Global.ReleaseArray(ref Buf);
		SBUtils.__Global.ReleaseArray(ref IDPValue);
		return result;
	}
	
	/// <summary>
	/// Returns an empty array when the list body is not loaded.
	/// </summary>
	public override byte[] SaveObject()
	{
		byte[] result = default(byte[]);
		if (IsObjectLoaded())
			result = FCRL.SaveToBuffer();
		else
			result = SBUtils.__Global.EmptyArray();
		return result;
	}
	
	/// <summary>
	/// Two entries share scope when their issuers match and either neither has a distribution
	/// point, or both have one with equal reason set, user, CA and attribute flags, indirect flag
	/// and distribution point name. If only one side has the extension, they never match.
	/// </summary>
	public bool HasSameScope(TElCRLCacheItem Item)
	{
		bool result = false;
		if (SBRDN.__Global.CompareRDN(FIssuerRDN, Item.IssuerRDN))
		{
			if ((!SBUtils.__Global.IsAlive(FIssuingDistributionPoint) && !SBUtils.__Global.IsAlive(Item.IssuingDistributionPoint)))
			{
				result = true;
				return result;
			}
			if ((!SBUtils.__Global.IsAlive(FIssuingDistributionPoint) || !SBUtils.__Global.IsAlive(Item.IssuingDistributionPoint)))
				return result;
			if (((FIssuingDistributionPoint.OnlySomeReasons != Item.IssuingDistributionPoint.OnlySomeReasons || FIssuingDistributionPoint.OnlyContainsUserCerts != Item.IssuingDistributionPoint.OnlyContainsUserCerts || FIssuingDistributionPoint.OnlyContainsCACerts != Item.IssuingDistributionPoint.OnlyContainsCACerts || FIssuingDistributionPoint.OnlyContainsAttributeCerts != Item.IssuingDistributionPoint.OnlyContainsAttributeCerts || FIssuingDistributionPoint.IndirectCRL != Item.IssuingDistributionPoint.IndirectCRL)))
				return result;
			// Reached only when both sides have the extension and every flag agrees.
			result = FIssuingDistributionPoint.DistributionPoint.Equals(Item.IssuingDistributionPoint.DistributionPoint);
		}
		return result;
	}
	
	/// <summary>
	/// Runs the same test against a parsed list, reading the list's own extension instead of a
	/// stored copy.
	/// </summary>
	public bool HasSameScope(TElAbstractCRL ACRL)
	{
		bool result = false;
		TElIssuingDistributionPointCRLExtension AIDP = default(TElIssuingDistributionPointCRLExtension);
		if (SBRDN.__Global.CompareRDN(FIssuerRDN, ACRL.Issuer))
		{
			if ((!SBUtils.__Global.IsAlive(FIssuingDistributionPoint) && ((ACRL.Extensions.Included & ExtensionIssuingDistributionPoint) == 0)))
			{
				result = true;
				return result;
			}
			if ((!SBUtils.__Global.IsAlive(FIssuingDistributionPoint) || ((ACRL.Extensions.Included & ExtensionIssuingDistributionPoint) == 0)))
				return result;
			AIDP = ACRL.Extensions.IssuingDistributionPoint;
			if (((FIssuingDistributionPoint.OnlySomeReasons != AIDP.OnlySomeReasons || FIssuingDistributionPoint.OnlyContainsUserCerts != AIDP.OnlyContainsUserCerts || FIssuingDistributionPoint.OnlyContainsCACerts != AIDP.OnlyContainsCACerts || FIssuingDistributionPoint.OnlyContainsAttributeCerts != AIDP.OnlyContainsAttributeCerts || FIssuingDistributionPoint.IndirectCRL != AIDP.IndirectCRL)))
				return result;
			result = FIssuingDistributionPoint.DistributionPoint.Equals(AIDP.DistributionPoint);
		}
		return result;
	}
	
	/// <summary>
	/// Equal hashes match at once. Otherwise both entries need their identity loaded, the same type
	/// and the same scope. Complete lists then match on that alone, while delta lists also need
	/// non-empty, equal list numbers and base numbers. For example, two delta lists with the same
	/// scope, both numbered 5 on base 3, match even when their hashes differ.
	/// </summary>
	public bool SimilarCRL(TElCRLCacheItem Item)
	{
		bool result = false;
		if (SBBufferUtils.__Global.CompareContent(FHash, Item.Hash))
		{
			result = true;
			return result;
		}

		result = false;
		if ((!FCRLIdentityLoaded || !Item.FCRLIdentityLoaded))
			return result;
		if (FCRLType != Item.CRLType)
			return result;
		if (!HasSameScope(Item))
			return result;
		if (FCRLType == SBCRL.TSBCRLType.crtComplete)
			result = true;
		else
			result = ((FCRLNumber == null) ? 0 : FCRLNumber.Length) > 0 && ((FDeltaBaseCRLNumber == null) ? 0 : FDeltaBaseCRLNumber.Length) > 0 && ((Item.CRLNumber == null) ? 0 : Item.CRLNumber.Length) > 0 && ((Item.DeltaBaseCRLNumber == null) ? 0 : Item.DeltaBaseCRLNumber.Length) > 0 && SBBufferUtils.__Global.CompareContent(FCRLNumber, Item.CRLNumber) && SBBufferUtils.__Global.CompareContent(FDeltaBaseCRLNumber, Item.DeltaBaseCRLNumber);
		return result;
	}
	
	/// <summary>
	/// Runs the same decision against a parsed list. The list's hash is released whether or not it
	/// matched, and a missing extension on the list counts as an empty number, so such a delta list
	/// never matches.
	/// </summary>
	public bool SimilarCRL(TElAbstractCRL ACRL)
	{
		bool result = false;
		byte[] CurCRLHash = ACRL.GetCRLHash(CRLHashAlgorithmSHA256);
		byte[] CurrentCRLNumber = default(byte[]);
		byte[] CurrentDeltaBaseCRLNumber = default(byte[]);
		try
		{
			if (SBBufferUtils.__Global.CompareContent(FHash, CurCRLHash))
			{
				result = true;
				return result;
			}
		}
		finally
		{
		SBUtils.__Global.ReleaseArray(ref CurCRLHash);
		}
		// The type and identity checks come after the hash test, so a hash match needs neither.
		if (FCRLType != ACRL.CRLType)
			return result;
		if (!FCRLIdentityLoaded)
			return result;
		if (!HasSameScope(ACRL))
			return result;
		if (FCRLType == SBCRL.TSBCRLType.crtComplete)
		{
			result = true;
			return result;
		}
		if (((ACRL.Extensions.Included & ExtensionCRLNumber) != 0))
		{
			CurrentCRLNumber = ACRL.Extensions.CRLNumber.BinaryNumber;
		}
		else
		{
			CurrentCRLNumber = SBUtils.__Global.EmptyArray();
		}
		if (((ACRL.Extensions.Included & ExtensionDeltaCRLIndicator) != 0))
		{
			CurrentDeltaBaseCRLNumber = ACRL.Extensions.DeltaCRLIndicator.BinaryNumber;
		}
		else
		{
			CurrentDeltaBaseCRLNumber = SBUtils.__Global.EmptyArray();
		}
		result = ((FCRLNumber == null) ? 0 : FCRLNumber.Length) > 0 && ((FDeltaBaseCRLNumber == null) ? 0 : FDeltaBaseCRLNumber.Length) > 0 && ((CurrentCRLNumber == null) ? 0 : CurrentCRLNumber.Length) > 0 && ((CurrentDeltaBaseCRLNumber == null) ? 0 : CurrentDeltaBaseCRLNumber.Length) > 0 && SBBufferUtils.__Global.CompareContent(FCRLNumber, CurrentCRLNumber) && SBBufferUtils.__Global.CompareContent(FDeltaBaseCRLNumber, CurrentDeltaBaseCRLNumber);
		return result;
	}
	
	/// <summary>
	/// Read-only views of the identity fields. The arrays returned are the entry's own fields, not
	/// copies.
	/// </summary>
	public byte[] Hash
	{
		get
		{
			 return FHash; 
		}
	}
	
	public TElRelativeDistinguishedName IssuerRDN
	{
		get
		{
			 return FIssuerRDN; 
		}
	}
	
	public TElIssuingDistributionPointCRLExtension IssuingDistributionPoint
	{
		get
		{
			 return FIssuingDistributionPoint; 
		}
	}
	
	public TSBCRLType CRLType
	{
		get
		{
			 return FCRLType; 
		}
	}
	
	public byte[] CRLNumber
	{
		get
		{
			 return FCRLNumber; 
		}
	}
	
	public byte[] DeltaBaseCRLNumber
	{
		get
		{
			 return FDeltaBaseCRLNumber; 
		}
	}
	
	public DateTime NextUpdate
	{
		get
		{
			 return FNextUpdate; 
		}
	}
	
}
public class Unit : __Global
{
	public Unit()
	{
	}
}

}

namespace SBPKICommon
{
	using SBCRLStorage;
	
/// <summary>
/// Base for PKI cache entries such as TElCRLCacheItem. Subclasses supply the filename for the
/// stored body and the text and binary save and load pairs. The cached time lives here and is read
/// and written by the subclass's SaveInfo and LoadInfo.
/// </summary>
public abstract class TElPKICacheItem : SBBaseClasses.TSBLightweightDisposableBase
{
	internal protected DateTime FCachedTime;
	protected internal abstract string GetFilename();
	
	/// <summary>
	/// Delegates to the subclass, and may be empty when the subclass cannot build a name.
	/// </summary>
	public string Filename
	{
		get
		{
			 return GetFilename(); 
		}
	}
	
	public abstract bool IsObjectLoaded();
	public abstract bool IsInvalidObject();
	public abstract bool LoadInfo(string Line);
	public abstract void LoadObject(byte[] Buf);
	public abstract string SaveInfo();
	public abstract byte[] SaveObject();
	/// <summary>
	/// Settable from outside, but LoadInfo overwrites it from the text line.
	/// </summary>
	public DateTime CachedTime
	{
		get
		{
			 return FCachedTime; 
		}
		set
		{
			 FCachedTime = value; 
		}
	}
	
	protected internal TElPKICacheItem() : base()
	{
	}
	
}

}

namespace SBCRLStorage
{
	
// TElCustomCRLRetrieverFactory moved unchanged (but for the retriever type named where it is built) to TElCustomCRLRetrieverFactory.cs.

}
