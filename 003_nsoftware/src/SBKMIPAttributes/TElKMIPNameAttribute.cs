/*
 * Holds the multi-valued "Name" attribute, which is made of a name string and a name type that
 * must be 1 or 2, and converts it to and from a KMIP node tree. SaveToNode nests both parts as
 * children of one attribute value node, and LoadFromNode walks that node's children to read them
 * back. IsSet requires the base to be set, a non-empty name and a positive type, so both save and
 * load throw when either part is missing.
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
///   <para>Name attribute describes the name of KMIP object</para>
/// </summary>
/// <remarks>
///   <para>Name attribute describes the name of KMIP object</para>
/// </remarks>
public class TElKMIPNameAttribute : TElKMIPAttribute
{
	protected internal string FNameValue;
	protected internal int FNameType;

    /// <summary>
    /// Single gate for the name type: 1 and 2 are stored, and any other value throws and leaves
    /// FNameType as it was.
    /// </summary>
    protected internal void SetNameType(int Value)
    {
        switch (Value)
        {
            case 1:
            case 2:
                FNameType = Value;
                break;
            default:
                throw new EElKMIPError("Unknown Name Type");
        }
    }
	
	protected internal override void Clear()
	{
		base.Clear();
		FNameType = 0;
		FNameValue = "";
	}
	public TElKMIPNameAttribute() : base()
	{
		Clear();
		FName = "Name";
		FMultiple = true;
	}
	
	/// <summary>
	/// NameType goes through SetNameType, so a type other than 1 or 2 makes construction throw.
	/// NameValue and Index are stored without a check.
	/// </summary>
	public TElKMIPNameAttribute(string NameValue, int NameType, int Index = 0): this()
	{
		this.FNameValue = NameValue;
		SetNameType(NameType);
		this.FIndex = Index;
	}
	
	public override bool IsSet()
	{
		return base.IsSet() && (FNameValue != "" && FNameType > 0);
	}
	public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
	{
		int attr_value_idx;
		
		if (!IsSet())
		{
			throw new EElKMIPError("Invalid Attribute");
		}
		base.SaveToNode(ANode, SaveIndex);
		// The value node is added first and its index is kept, so that the name string (type code
		// 7) and the name type (type code 5) can be added as its children.
		attr_value_idx = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
		ANode[attr_value_idx].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_NAME_VALUE, 7, FNameValue));
		ANode[attr_value_idx].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_NAME_TYPE, 5, FNameType));
	}
	
	public override void LoadFromNode(TElKMIPNode ANode)
	{
		int attr_value_idx;
		int attr_node_target_idx;
		int tmp_name_type_value;
		if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
		{
			Clear();
			attr_value_idx = base.LoadFromBaseNode(ANode);
			if (attr_value_idx >= 0)
			{
				// Children are scanned by index from 0 to ChildNodesCount - 1. With two children
				// the target is 1, endIdx is 2, and i takes 0 and then 1. With no children the
				// loop is skipped and the IsSet check below throws. A later child with the same
				// tag overwrites an earlier one.
				attr_node_target_idx = (ANode[attr_value_idx].ChildNodesCount - 1);
				int i = 0;
				if (i <= attr_node_target_idx)
				{
					int endIdx = attr_node_target_idx + 1;
					i--;
					while (++i != endIdx)
					{
                        if (CompareContent(ANode[attr_value_idx][i].TagName, SB_KMIP_TAG_NAME_VALUE))
                        {
							FNameValue = ANode[attr_value_idx][i].ValueAsString;
						}
						if (CompareContent(ANode[attr_value_idx][i].TagName, SB_KMIP_TAG_NAME_TYPE))
						{
							tmp_name_type_value = ANode[attr_value_idx][i].ValueAsInteger;
							switch (tmp_name_type_value)
							{
								case 1:
								case 2:
                                    SetNameType(tmp_name_type_value);
                                    break;
								default:
									throw new EElKMIPError("Unknown Name Type");
							}
						}
					}
				}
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
	
	public override void Assign(TElKMIPAttribute Source)
	{
		if (!(Source is TElKMIPNameAttribute))
		{
			throw new EElKMIPError("Invalid type cast");
		}
		// Both fields are copied directly, so SetNameType does not run on assignment.
		base.Assign(Source);
		this.FNameValue = (Source as TElKMIPNameAttribute).NameValue;
		this.FNameType = (Source as TElKMIPNameAttribute).NameType;
	}

	public string NameValue
	{
		get
		{
			return FNameValue;
		}
		set
		{
			FNameValue = value;
		}
	}

	public int NameType
	{
		get
		{
			return FNameType;
		}
		set
		{
			SetNameType(value);
		}
	}
}
}
