/*
 * Holds the read-only "Object Type" integer attribute, restricted to codes 1 through 9, and
 * converts it to and from a KMIP node tree. SetValue rejects out-of-range codes. LoadFromNode
 * clears the attribute, lets the base find the value child and range-checks its integer.
 * SaveToNode writes the value with type code 5 and the object type tag.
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
///   <para>The ObjectType attribute defines the type of the KMIP object (Public Key, Private Key, etc.) </para>
/// </summary>
/// <remarks>
///   <para>The ObjectType attribute defines the type of the KMIP object (Public Key, Private Key, etc.) </para>
/// </remarks>
public class TElKMIPObjectTypeAttribute : TElKMIPIntegerAttribute
{
	/// <summary>
	/// Code 9 is stored and code 10 throws; the inherited Value setter uses this check too.
	/// </summary>
	protected internal override void SetValue(int Value)
	{
		switch (Value)
			{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
				FValue = Value;
				break;
			default:
				throw new EElKMIPError("Unknown Object Type");
			}
	}
	public TElKMIPObjectTypeAttribute() : base()
	{
		base.Clear();
		FName = "Object Type";
		FReadOnly = true;
	}
	public TElKMIPObjectTypeAttribute(int Value): this()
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
		ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SB_KMIP_TAG_OBJECT_TYPE));
	}
	
	public override void LoadFromNode(TElKMIPNode ANode)
	{
		int idx;
		if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
		{
			Clear();
			idx = base.LoadFromBaseNode(ANode);
			if (idx >= 0)
			{
				int e = ANode[idx].ValueAsInteger;
				switch (e)
					{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
						SetValue(e);
						break;
					default:
						throw new EElKMIPError("Unknown Object Type");
					}
			}
			else
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			// This is the base IsSet check, because neither this class nor TElKMIPIntegerAttribute
			// adds conditions on the value.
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
}
}
