/*
 * Defines read-only KMIP attribute classes that move values between fields and TElKMIPNode trees
 * tagged as attributes. SaveToNode checks IsSet, lets the base class write its shared part, then
 * appends one attribute-value child. LoadFromNode checks the tag, calls Clear, uses
 * LoadFromBaseNode to find the value child's index, reads it, and checks IsSet again. The subject
 * and digest classes keep byte arrays that their setters copy with CloneArray, and their Assign
 * refuses a source of any other class.
 */
using System;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using static SBKMIPEncodingCommon.__Global;
using SBBufferUtils;
using SBUtils;
namespace SBKMIPAttributes
{
/// <summary>
/// Holds an integer with no range check of its own and reports support for object type 1 only.
/// </summary>
public class TElKMIPCertificateLengthAttribute : TElKMIPIntegerAttribute
{
	protected internal override void SetValue(int Value) { FValue = Value; }

public TElKMIPCertificateLengthAttribute() : base()
{
	// Clear runs before FName and FReadOnly are assigned, so the name and flag set below are the
	// ones that remain.
	Clear();
	FName = "Certificate Length";
	FReadOnly = true;
}

/// <summary>
/// The chained parameterless constructor runs first, so clearing and naming are done before the
/// value is stored.
/// </summary>
public TElKMIPCertificateLengthAttribute(int Value) : this()
{
	SetValue(Value);
}

public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
{
	if (!IsSet())
		throw new EElKMIPError("Invalid Attribute");

	base.SaveToNode(ANode, SaveIndex);
	// The value child gets type code 2 and a null fourth argument, while the usage-mask and state
	// classes pass their own tag there.
	ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 2, FValue, null));
}

public override void LoadFromNode(TElKMIPNode ANode)
{
	if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
	{
		Clear();
		
		// LoadFromBaseNode gives the index of the value child, and a negative result is treated as
		// a missing value.
		int i = LoadFromBaseNode(ANode);
		if (i >= 0)
			SetValue(ANode[i].ValueAsInteger);
		else
			throw new EElKMIPError("Invalid Attribute");
		
		// Checked again after loading, so a value that the base IsSet rejects makes the load fail
		// instead of leaving a half-filled attribute.
		if (!IsSet())
			throw new EElKMIPError("Invalid Attribute");
	}
	else
		throw new EElKMIPError("Wrong Tag Name");
}

public override bool IsSupportedObject(int ObjectType)
{
	bool Result = ObjectType == 1;
	return Result;
}

}

public class TElKMIPX509CertificateSubjectAttribute : TElKMIPAttribute
{
	/// <summary>
	/// Stored copies, never the caller's arrays, whenever a setter, the constructor or
	/// AddSubjectAlternativeName fills them.
	/// </summary>
	protected internal byte[] FSubjectDistinguishedName;
	protected internal byte[][] FSubjectAlternativeName;

	protected internal void SetSubjectDistinguishedName(byte[] Value) { FSubjectDistinguishedName = SBBufferUtils.__Global.CloneArray(Value); }

	/// <summary>
	/// No bounds check here, so an index outside 0..count-1 raises the runtime's
	/// IndexOutOfRangeException.
	/// </summary>
	protected internal byte[] GetSubjectAlternativeNames(int Index)
	{
		byte[] Result = FSubjectAlternativeName[Index];
		return Result;
	}

	protected internal int GetSubjectAlternativeNameCount()
	{
		// A null array counts as zero names.
		int Result = (FSubjectAlternativeName != null) ? FSubjectAlternativeName.Length : 0;
		return Result;
	}

	protected internal override void Clear()
	{
		base.Clear();
		// After Clear both the name and the list are empty, so IsSet stays false until one of them
		// is filled.
		FSubjectDistinguishedName = SBUtils.__Global.EmptyArray();
		ClearSubjectAlternativeNames();
	}

public TElKMIPX509CertificateSubjectAttribute() : base()
{
	Clear();
	FName = "X.509 Certificate Subject";
	FReadOnly = true;
}

public TElKMIPX509CertificateSubjectAttribute(byte[] SubjectDistinguishedName, byte[][] SubjectAlternativeName) : this()
{
	FSubjectDistinguishedName = SBBufferUtils.__Global.CloneArray(SubjectDistinguishedName);
	// A null list gives length zero. Each element is cloned, so later changes to the caller's
	// arrays do not reach this object.
	SBUtils.__Global.SetLength(ref FSubjectAlternativeName, (SubjectAlternativeName != null) ? SubjectAlternativeName.Length : 0);
	if (SubjectAlternativeName != null)
		for (int i = 0; i < SubjectAlternativeName.Length; i++)
			FSubjectAlternativeName[i] = SBBufferUtils.__Global.CloneArray(SubjectAlternativeName[i]);
}

public override bool IsSet()
{
	// Either part is enough. For example, an empty distinguished name with one alternative name
	// passes, and both empty fails.
	bool Result = base.IsSet() && (((FSubjectDistinguishedName != null) ? FSubjectDistinguishedName.Length : 0) > 0 || (((FSubjectAlternativeName != null) ? FSubjectAlternativeName.Length : 0) > 0));
	return Result;
}

public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
{
	if (!IsSet())
		throw new EElKMIPError("Invalid Attribute");

	int i;
	
	base.SaveToNode(ANode, SaveIndex);
	
	// The value child is a structure. The distinguished-name child is always written, even when
	// empty, and is followed by one child per alternative name in list order.
	int j = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
	ANode[j].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SUBJECT_DISTINGUISHED_NAME, 8, FSubjectDistinguishedName));
	int end_ = (FSubjectAlternativeName != null) ? FSubjectAlternativeName.Length : 0;
	for (i = 0; i < end_; i++)
	{
		ANode[j].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SUBJECT_ALTERNATIVE_NAME, 8, FSubjectAlternativeName[i]));
	}
}

public override void LoadFromNode(TElKMIPNode ANode)
{
	if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
	{
		int i;
		
		Clear();
		
		int j = LoadFromBaseNode(ANode);
		if (j >= 0)
		{
			TElKMIPNode child = ANode[j];
			int end_ = child.ChildNodesCount - 1;
			for (i = 0; i <= end_; i++)
			{
				// Children are matched by tag and unknown tags are skipped. A repeated
				// distinguished-name tag overwrites the earlier one, while every alternative-name
				// tag is appended.
				if (SBBufferUtils.__Global.CompareContent(child[i].TagName, SB_KMIP_TAG_SUBJECT_DISTINGUISHED_NAME))
				{
					FSubjectDistinguishedName = child[i].ValueAsByteArray;
				}
				
				if (SBBufferUtils.__Global.CompareContent(child[i].TagName, SB_KMIP_TAG_SUBJECT_ALTERNATIVE_NAME))
				{
					AddSubjectAlternativeName(child[i].ValueAsByteArray);
				}
			}
		}
		else
			throw new EElKMIPError("Invalid Attribute");
		
		if (!IsSet())
			throw new EElKMIPError("Invalid Attribute");
	}
	else
		throw new EElKMIPError("Wrong Tag Name");
}

public override bool IsSupportedObject(int ObjectType)
{
	bool Result = ObjectType == 1;
	return Result;
}

public override void Assign(TElKMIPAttribute Source)
{
	if (!(Source is TElKMIPX509CertificateSubjectAttribute))
		throw new EElKMIPError("Invalid type cast");

	int i;
	
	base.Assign(Source);
	SetSubjectDistinguishedName((Source as TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName);
	// The list is emptied first so that no names from this instance stay mixed in with the
	// source's names.
	ClearSubjectAlternativeNames();
	int end_ = (Source as TElKMIPX509CertificateSubjectAttribute).SubjectAlternativeNameCount - 1;
	for (i = 0; i <= end_; i++)
	{
		AddSubjectAlternativeName((Source as TElKMIPX509CertificateSubjectAttribute)[i]);
	}
}

/// <summary>
/// Returns the index of the new entry. With two names stored, it returns 2 and the array grows to
/// length 3. Each call resizes the array by one.
/// </summary>
public int AddSubjectAlternativeName(byte[] SubjectAlternativeName)
{
	int Result = (FSubjectAlternativeName != null) ? FSubjectAlternativeName.Length : 0;

	SBUtils.__Global.SetLength(ref FSubjectAlternativeName, Result + 1);
	FSubjectAlternativeName[Result] = SBBufferUtils.__Global.CloneArray(SubjectAlternativeName);
	return Result;
}

public void ClearSubjectAlternativeNames()
{
	int i;
	
	// A null array gives -1, so the release loop is skipped. Each element is released before the
	// length drops to zero.
	int end_ = (FSubjectAlternativeName != null) ? FSubjectAlternativeName.Length - 1 : -1;
	for (i = 0; i <= end_; i++)
	{
		SBUtils.__Global.ReleaseArray(ref FSubjectAlternativeName[i]);
	}
	SBUtils.__Global.SetLength(ref FSubjectAlternativeName, 0);
}

	public byte[] SubjectDistinguishedName
	{
		get { return FSubjectDistinguishedName; }
		set { SetSubjectDistinguishedName(value); }
	}

	/// <summary>
	/// Gives the indexer the name SubjectAlternativeNames for languages that call it as a named
	/// property.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("SubjectAlternativeNames")]
	public byte[] this[int Index]
	{
		get	{ return GetSubjectAlternativeNames(Index); }
	}

	public int SubjectAlternativeNameCount
	{
		get { return GetSubjectAlternativeNameCount(); }
	}
}

/// <summary>
/// FMultiple lets several digest attributes exist, told apart by FIndex.
/// </summary>
public class TElKMIPDigestAttribute : TElKMIPAttribute
{
	protected internal int FHashAlgorithm;
	protected internal byte[] FDigestValue;
	protected internal int FKeyFormatType;

	protected internal void SetHashAlgorithm(int Value)
	{
		int HashAlgorithm = Value;
		// Only 1 through 13 are accepted. Zero, which Clear uses to mean unset, cannot be set
		// through here.
		if (((HashAlgorithm >= 1) && (HashAlgorithm <= 13)))
			FHashAlgorithm = Value;
		else
			throw new EElKMIPError("Unknown Hash Algorithm");

	}

	protected internal void SetDigestValue(byte[] Value) { FDigestValue = SBBufferUtils.__Global.CloneArray(Value); }

	protected internal void SetKeyFormatType(int Value)
	{
		int KeyFormatType = Value;
		// Only 1 through 21 are accepted, so zero throws here even though SaveToNode treats zero
		// as absent.
		if (((KeyFormatType >= 1) && (KeyFormatType <= 21)))
			FKeyFormatType = Value;
		else
			throw new EElKMIPError("Unknown Key Format Type");

	}

	protected internal override void Clear()
	{
		base.Clear();
		FHashAlgorithm = 0;
		FKeyFormatType = 0;
		FDigestValue = SBUtils.__Global.EmptyArray();
	}

public TElKMIPDigestAttribute() : base()
{
	Clear();
	FName = "Digest";
	FReadOnly = true;
	FMultiple = true;
}

/// <summary>
/// The hash is validated before the format. A KeyFormatType of 0 therefore throws after the hash
/// has already been stored, and the object is never finished.
/// </summary>
public TElKMIPDigestAttribute(int HashAlgorithm, byte[] Value, int KeyFormatType, int Index = 0) : this()
{
	SetHashAlgorithm(HashAlgorithm);
	SetKeyFormatType(KeyFormatType);
	FDigestValue = SBBufferUtils.__Global.CloneArray(Value);
	FIndex = Index;
}
	public override bool IsSet()
	{
		// Only the hash algorithm is required. The digest value and key format type are optional.
		bool Result = base.IsSet() && (FHashAlgorithm > 0);
		return Result;
	}

	public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
	{
		if (!IsSet())
			throw new EElKMIPError("Invalid Attribute");
		
		base.SaveToNode(ANode, SaveIndex);
		
		int i = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
		ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_HASH_ALGORITHM, 5, FHashAlgorithm, null));
		// The hash child is always written with type code 5. An empty digest value and a zero key
		// format type are left out.
		if (((FDigestValue != null) ? FDigestValue.Length : 0) > 0)
			ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DIGEST_VALUE, 8, FDigestValue));
		if (FKeyFormatType > 0)
			ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_FORMAT_TYPE, 5, FKeyFormatType, null));
	}

	public override void LoadFromNode(TElKMIPNode ANode)
	{
		if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
		{
			int i, HashAlgorithm, KeyFormatType;
			
			Clear();
			
			int j = LoadFromBaseNode(ANode);
			if (j >= 0)
			{
				TElKMIPNode child = ANode[j];
				int end_ = child.ChildNodesCount - 1;
				for (i = 0; i <= end_; i++)
				{
					if (SBBufferUtils.__Global.CompareContent(child[i].TagName, SB_KMIP_TAG_HASH_ALGORITHM))
					{
						HashAlgorithm = child[i].ValueAsInteger;
						int CheckedHash = HashAlgorithm;
						// Repeats the setter's range check, so an out-of-range value raises the
						// same message whichever check sees it.
						if (((CheckedHash >= 1) && (CheckedHash <= 13)))
							SetHashAlgorithm(HashAlgorithm);
						else
							throw new EElKMIPError("Unknown Hash Algorithm");
					}
					
					if (SBBufferUtils.__Global.CompareContent(child[i].TagName, SB_KMIP_TAG_DIGEST_VALUE))
					{
						SetDigestValue(child[i].ValueAsByteArray);
					}
					
					if (SBBufferUtils.__Global.CompareContent(child[i].TagName, SB_KMIP_TAG_KEY_FORMAT_TYPE))
					{
						KeyFormatType = child[i].ValueAsInteger;
						int CheckedFormat = KeyFormatType;
						if (((CheckedFormat >= 1) && (CheckedFormat <= 21)))
							SetKeyFormatType(KeyFormatType);
						else
							throw new EElKMIPError("Unknown Key Format Type");
					}
				}
			}
			else
				throw new EElKMIPError("Invalid Attribute");
			
			// A value structure with no hash-algorithm child leaves FHashAlgorithm at 0 from
			// Clear, so the load fails here.
			if (!IsSet())
				throw new EElKMIPError("Invalid Attribute");
		}
		else
			throw new EElKMIPError("Wrong Tag Name");
	}
	public override void Assign(TElKMIPAttribute Source)
	{
		if (!(Source is TElKMIPDigestAttribute))
			throw new EElKMIPError("Invalid type cast");

		base.Assign(Source);
		// The hash and format are copied straight into the fields without the setters' range
		// checks. Only the digest value is cloned.
		FHashAlgorithm = (Source as TElKMIPDigestAttribute).HashAlgorithm;
		SetDigestValue((Source as TElKMIPDigestAttribute).DigestValue);
		FKeyFormatType = (Source as TElKMIPDigestAttribute).KeyFormatType;
	}

	public int HashAlgorithm
	{
		get { return FHashAlgorithm; }
		set { SetHashAlgorithm(value); }
	}

	public byte[] DigestValue
	{
		get { return FDigestValue; }
		set { SetDigestValue(value); }
	}

	public int KeyFormatType
	{
		get { return FKeyFormatType; }
		set { SetKeyFormatType(value); }
	}
}

/// <summary>
/// Like the certificate length, it accepts any int. Its value child also carries the usage-mask tag
/// as the fourth argument.
/// </summary>
public class TElKMIPCryptographicUsageMaskAttribute : TElKMIPIntegerAttribute
{
	protected internal override void SetValue(int Value) { FValue = Value; }

public TElKMIPCryptographicUsageMaskAttribute() : base()
{
	Clear();
	FName = "Cryptographic Usage Mask";
	FReadOnly = true;
}

public TElKMIPCryptographicUsageMaskAttribute(int Value) : this()
{
	SetValue(Value);
}

public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
{
	if (!IsSet())
		throw new EElKMIPError("Invalid Attribute");

	base.SaveToNode(ANode, SaveIndex);
	ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 2, FValue, SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK));
}

public override void LoadFromNode(TElKMIPNode ANode)
{
	if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
	{
		Clear();
		
		int i = LoadFromBaseNode(ANode);
		if (i >= 0)
			SetValue(ANode[i].ValueAsInteger);
		else
			throw new EElKMIPError("Invalid Attribute");
		
		if (!IsSet())
			throw new EElKMIPError("Invalid Attribute");
	}
	else
		throw new EElKMIPError("Wrong Tag Name");
}

}

/// <summary>
/// Sets only the name and read-only flag and does not call Clear. Storing and serializing the value
/// come from TElKMIPDateTimeAttribute.
/// </summary>
public class TElKMIPActivationDateAttribute : TElKMIPDateTimeAttribute
{
	public TElKMIPActivationDateAttribute() : base()
	{ FName = "Activation Date"; FReadOnly = true; }

	public TElKMIPActivationDateAttribute(System.DateTime Value) : this()
	{ SetValue(Value); }
}

public class TElKMIPStateAttribute : TElKMIPIntegerAttribute
{
	protected internal override void SetValue(int Value)
	{
		int State = Value;
		// Only 1 through 6 are accepted, so Clear's unset value cannot be set back through here.
		if (((State >= 1) && (State <= 6)))
			FValue = Value;
		else
			throw new EElKMIPError("Unknown State");

	}

public TElKMIPStateAttribute() : base()
{
	Clear();
	FName = "State";
	FReadOnly = true;
}

public TElKMIPStateAttribute(int Value) : this()
{
	SetValue(Value);
}

public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
{
	if (!IsSet())
		throw new EElKMIPError("Invalid Attribute");

	base.SaveToNode(ANode, SaveIndex);
	// Type code 5 with the state tag, where the integer attributes above use type code 2.
	ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SB_KMIP_TAG_STATE));
}

public override void LoadFromNode(TElKMIPNode ANode)
{
	int State;
	
	if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
	{
		Clear();
		
		int i = LoadFromBaseNode(ANode);
		if (i >= 0)
		{
			State = ANode[i].ValueAsInteger;
			int CheckedState = State;
			// Checked before SetValue, whose own check would raise the same message.
			if (((CheckedState >= 1) && (CheckedState <= 6)))
				SetValue(State);
			else
				throw new EElKMIPError("Unknown State");
		}
		else
			throw new EElKMIPError("Invalid Attribute");
		
		if (!IsSet())
			throw new EElKMIPError("Invalid Attribute");
	}
	else
		throw new EElKMIPError("Wrong Tag Name");
}

}

/// <summary>
/// Like the activation date, it sets only the name and read-only flag and inherits all value
/// handling.
/// </summary>
public class TElKMIPDeactivationDateAttribute : TElKMIPDateTimeAttribute
{
	public TElKMIPDeactivationDateAttribute() : base()
	{ FName = "Deactivation Date"; FReadOnly = true; }

	public TElKMIPDeactivationDateAttribute(System.DateTime Value) : this()
	{ SetValue(Value); }
}

}
