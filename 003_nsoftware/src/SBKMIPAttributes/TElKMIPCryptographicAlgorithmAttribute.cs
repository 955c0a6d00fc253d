/*
 * Holds a read-only integer attribute named "Cryptographic Algorithm" whose value must be a code
 * from 1 to 27, and converts it to and from a KMIP node tree. Both the Value setter inherited from
 * TElKMIPIntegerAttribute and LoadFromNode go through the range check in SetValue, so an
 * out-of-range code throws EElKMIPError instead of being stored. SaveToNode refuses to write until
 * IsSet reports the attribute as set.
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
///   <para>Cryptographic Algorithm attribute describes the algorithm that applied</para>
/// </summary>
/// <remarks>
///   <para>Cryptographic Algorithm attribute describes the algorithm that applied</para>
/// </remarks>
public class TElKMIPCryptographicAlgorithmAttribute : TElKMIPIntegerAttribute
{
	/// <summary>
	/// Overrides the base setter with a range check: 27 is stored, while 0 or 28 throws and leaves
	/// FValue unchanged.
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
			case 10:
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
			case 16:
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
			case 25:
			case 26:
			case 27:
				FValue = Value;
				break;
			default:
				throw new EElKMIPError("Unknown Cryptographic Algorithm");
			}
	}
	public TElKMIPCryptographicAlgorithmAttribute() : base()
	{
		base.Clear();
		FName = "Cryptographic Algorithm";
		FReadOnly = true;
	}
	public TElKMIPCryptographicAlgorithmAttribute(int Value): this()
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
		// The base writes its own children first; the value child follows with type code 5, and
		// the algorithm tag is passed as an extra argument.
		ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM));
	}
	
	public override void LoadFromNode(TElKMIPNode ANode)
	{
		int idx;
		// Clear runs before reading, so values from an earlier load never survive a failed one. A
		// negative index from LoadFromBaseNode is treated as a failure and throws.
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
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
					case 24:
					case 25:
					case 26:
					case 27:
						SetValue(e);
						break;
					default:
						throw new EElKMIPError("Unknown Cryptographic Algorithm");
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
	
	/// <summary>
	/// Returns true only for object type codes 1 to 5 and 9; every other code, including 0, gives
	/// false.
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
