/*
 * Holds a KMIP extension description: a required name, plus an optional tag and type that each
 * have a flag recording whether they were set. SaveToNode writes the name and only the flagged
 * fields. LoadFromNode clears the object and rebuilds it from child nodes. IsSet needs only a
 * non-empty name, and it gates both directions.
 */
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBStrUtils;
using SBUtils;

namespace SBKMIPCommon
{
	public class TElKMIPExtensionInformation : TSBDisposableBase
	{
		protected internal string FExtensionName;

		protected internal int FExtensionTag;

		protected internal int FExtensionType;

		/// <summary>
		/// These flags, not the integer values, decide whether tag and type are written. A tag of
		/// zero is therefore a real value once its flag is true.
		/// </summary>
		protected internal bool FIsSetExtensionTag;

		protected internal bool FIsSetExtensionType;

		protected internal void SetExtensionTag(int Value)
		{
			FIsSetExtensionTag = true;
			FExtensionTag = Value;
		}

		protected internal void SetExtensionType(int Value)
		{
			FIsSetExtensionType = true;
			FExtensionType = Value;
		}

		protected internal void Clear()
		{
			// Only the flags are reset. The old tag and type numbers stay in their fields but are
			// ignored while the flags are false.
			FExtensionName = "";
			FIsSetExtensionTag = false;
			FIsSetExtensionType = false;
		}

		public TElKMIPExtensionInformation(string ExtensionName = "")
		{
			Clear();
			FExtensionName = ExtensionName;
		}

		public bool IsSet()
		{
			// Only the empty string counts as unset, so a null name also passes this test.
			return FExtensionName != "";
		}

		public void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Extension Information");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_INFORMATION;
			ANode.TagType = 1;
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_NAME, 7, FExtensionName));
			if (FIsSetExtensionTag)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_TAG, 2, FExtensionTag));
			}
			if (FIsSetExtensionType)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_TYPE, 2, FExtensionType));
			}
		}

		public void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_INFORMATION))
			{
				Clear();
				int lastIndex = ANode.ChildNodesCount - 1;
				int i = 0;
				while (true)
				{
					if (i > lastIndex)
					{
						// A node without an extension name falls through to the "Invalid Extension
						// Information" throw, after Clear has already wiped the old contents.
						if (!IsSet())
						{
							break;
						}
						return;
					}
					// Children are matched by tag in one pass. Unknown tags are skipped, and a
					// repeated tag overwrites the earlier value.
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_NAME))
					{
						FExtensionName = ANode[i].ValueAsString;
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_TAG))
					{
						SetExtensionTag(ANode[i].ValueAsInteger);
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_TYPE))
					{
						SetExtensionType(ANode[i].ValueAsInteger);
					}
					i++;
				}
				throw new EElKMIPError("Invalid Extension Information");
			}
			throw new EElKMIPError("Wrong Tag Name");
		}

		public void Assign(TElKMIPExtensionInformation Source)
		{
			// Flags are copied along with the values, so a tag that is unset in the source stays
			// unset here even if its number is nonzero.
			FExtensionName = Source.ExtensionName;
			FExtensionTag = Source.ExtensionTag;
			FIsSetExtensionTag = Source.IsSetExtensionTag;
			FExtensionType = Source.ExtensionType;
			FIsSetExtensionType = Source.IsSetExtensionType;
		}

		public string ExtensionName
		{
			get
			{
				return FExtensionName;
			}
			set
			{
				FExtensionName = value;
			}
		}

		public int ExtensionTag
		{
			get
			{
				return FExtensionTag;
			}
			set
			{
				SetExtensionTag(value);
			}
		}

		public int ExtensionType
		{
			get
			{
				return FExtensionType;
			}
			set
			{
				SetExtensionType(value);
			}
		}

		public bool IsSetExtensionTag => FIsSetExtensionTag;

		public bool IsSetExtensionType => FIsSetExtensionType;
	}
}
