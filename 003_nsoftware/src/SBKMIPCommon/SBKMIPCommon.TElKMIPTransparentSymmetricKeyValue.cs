/*
 * Wraps a single symmetric key as a plaintext KMIP key value and converts it to and from a node
 * tree. The setter, constructor, Assign and LoadFromNode all store the key through CloneArray.
 * IsSet is true only for a non-empty key, and it guards both SaveToNode and the end of
 * LoadFromNode.
 */
using SBConstants;
using SBUtils;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	public class TElKMIPTransparentSymmetricKeyValue : TElKMIPBasePlaintextKeyValue
	{
		
		protected internal byte[] FKey;
		
		protected internal void SetKey(byte[] Value)
		{
			FKey = SBBufferUtils.__Global.CloneArray(Value);
		}

		
        override protected internal void Clear()
		{
			base.Clear();
			FKey = SBUtils.__Global.EmptyArray();
		}
		
		public TElKMIPTransparentSymmetricKeyValue(byte[] Key = null)
		{
			FKey = SBBufferUtils.__Global.CloneArray(Key);
		}

        public override bool IsSet()
		{
			return FKey != null && FKey.Length > 0;
		}
		
		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Check
			if (!IsSet())
				throw new EElKMIPError("Invalid Key Value");

			// Save Node
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = 1;
			// The key goes under a key material child that is created first; base attributes, when
			// set, are appended afterward as siblings of that child.
			int TempNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY, 8, FKey));
			// Save Attributes
			if (FAttributes.IsSet())
				FAttributes.SaveToParentNode(ANode);
		}
		
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			// Tag Check
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				// Clearing empties the key, so a node lacking the key tag fails the IsSet check
				// below; other tags are ignored, and the last key tag wins.
				Clear();

				int TempNode = LoadAttributesFromNode(ANode);
				TElKMIPNode PNode = ANode[TempNode];
				for (int i = 0, loopTo = PNode.ChildNodesCount - 1; i <= loopTo; i++)
				{
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY))
						FKey = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
				}

				// Check
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Key Value");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		public override void Assign(TElKMIPKeyValue Source)
		{
			// The type is checked before the attributes or the key are touched.
			if (!(Source is TElKMIPTransparentSymmetricKeyValue))
				throw new EElKMIPError("Invalid type cast");
			FAttributes.Assign((Source as TElKMIPTransparentSymmetricKeyValue).FAttributes);
			SetKey((Source as TElKMIPTransparentSymmetricKeyValue).Key);
		}

		
		public byte[] Key
		{
			get
			{
				return FKey;
			}
			set
			{
				SetKey(value);
			}
		}
	}
}
