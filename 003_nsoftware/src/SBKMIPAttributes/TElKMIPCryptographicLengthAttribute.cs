/*
 * Holds a read-only integer attribute named "Cryptographic Length" and converts it to and from a
 * KMIP node tree. Unlike the algorithm attribute, SetValue stores any int without a range check,
 * so zero and negative values are accepted. LoadFromNode clears the attribute, lets the base
 * locate the value child and stores that child's integer. SaveToNode writes the value back with
 * type code 2.
 */
using System;

using SBKMIPAttributes;
using SBKMIPEncodingCommon;
using SBKMIPConstants;

using SBBufferUtils;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPAttributes
{
using SBKMIPEncodingCommon;
using SBBufferUtils;
using SBKMIPConstants;
using System;

/// <summary>
///   <para>Cryptographic Length attribute describes the bit length of the key</para>
/// </summary>
/// <remarks>
///   <para>Cryptographic Length attribute describes the bit length of the key</para>
/// </remarks>
public class TElKMIPCryptographicLengthAttribute : TElKMIPIntegerAttribute
{
	protected internal override void SetValue(int Value)
	{
		FValue = Value;
	}
	public TElKMIPCryptographicLengthAttribute() : base()
	{
		base.Clear();
		FName = "Cryptographic Length";
		FReadOnly = true;
	}
	public TElKMIPCryptographicLengthAttribute(int Value): this()
	{
		SetValue(Value);
	}
	
	public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
	{
		if (!IsSet())
		{
			throw new EElKMIPError("Invalid Attribute");
		}
		base.SaveToNode(ANode, SaveIndex);
		ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 2, FValue));
	}
	
	/// <summary>
	/// Any failure on this path throws EElKMIPError after Clear has already reset the value to 0.
	/// </summary>
	public override void LoadFromNode(TElKMIPNode ANode)
	{
		int idx;
		if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
		{
			Clear();
			idx = base.LoadFromBaseNode(ANode);
			if (idx >= 0)
			{
				SetValue(ANode[idx].ValueAsInteger);
			}
			else
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
		}
		else
		{
			throw new EElKMIPError("Wrong Tag Name");
		}
	}
	
	/// <summary>
	/// Accepts the same object type codes as the algorithm attribute: 1 to 5 and 9.
	/// </summary>
	public override bool IsSupportedObject(int ObjectType)
	{
		bool fn;
		switch (ObjectType)
			{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 9:
				fn = true;
				break;
			default:
				fn = false;
				break;
			}
		return fn;
	}
}
}
