/*
 * Base for attributes whose value is a single string in FValue, written to and read from a KMIP
 * node tree with type code 7. Clear resets the value to an empty string. Neither the Value setter
 * nor LoadFromNode checks the string, and IsSet is inherited, so an empty value is not rejected
 * here.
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
///   <para>Attributes with string-based value</para>
/// </summary>
/// <remarks>
///   <para>Attributes with string-based value</para>
/// </remarks>
public class TElKMIPStringAttribute : TElKMIPAttribute
{
	protected internal string FValue;
	
	protected internal override void Clear()
	{
		base.Clear();
		FValue = "";
	}
	
	public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
	{
		if (!IsSet())
		{
			throw new EElKMIPError("Invalid Attribute");
		}
		base.SaveToNode(ANode, SaveIndex);
		ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 7, FValue));
	}
	
	public override void LoadFromNode(TElKMIPNode ANode)
	{
		int idx;
		if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
		{
			// Clearing first means that a load which throws leaves an empty value rather than the
			// previous one.
			Clear();
			idx = base.LoadFromBaseNode(ANode);
			if (idx >= 0)
			{
				FValue = ANode[idx].ValueAsString;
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
	/// Rejects sources that are not string attributes before base.Assign runs, so nothing is copied
	/// from a wrong type.
	/// </summary>
	public override void Assign(TElKMIPAttribute Source)
	{
		if (!(Source is TElKMIPStringAttribute))
		{
			throw new EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FValue = (Source as TElKMIPStringAttribute).Value;
	}

	public string Value
	{
		get
		{
			return FValue;
		}
		set
		{
			FValue = value;
		}
	}

    public TElKMIPStringAttribute()
    {

    }
}
}
