/*
 * Holds the four DSA components of a plaintext key value (P, Q, G and X) and moves them between
 * this object and a KMIP node tree. The setters, the constructor, Assign and LoadFromNode all
 * store values through CloneArray, while the property getters hand back the stored arrays
 * themselves. IsSet gates both directions: SaveToNode refuses to write, and LoadFromNode fails
 * after parsing, unless all four components are non-empty. Attributes inherited from the base
 * class are written after the key material and read back through LoadAttributesFromNode.
 */
using SBConstants;
using SBUtils;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	public class TElKMIPTransparentDSAPrivateKeyValue : TElKMIPBasePlaintextKeyValue
	{
		
		protected internal byte[] FPrimeModulus;
		
		protected internal byte[] FSubprimeOrder;
		
		protected internal byte[] FGenerator;
		
		protected internal byte[] FPrivateValue;
		
		protected internal void SetP(byte[] Value)
		{
			FPrimeModulus = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetQ(byte[] Value)
		{
			FSubprimeOrder = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetG(byte[] Value)
		{
			FGenerator = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetX(byte[] Value)
		{
			FPrivateValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		
        /// <summary>
        /// Sets every component to an empty array after the base reset. A load then starts blank,
        /// and any tag missing from the node leaves its field empty, which makes IsSet fail.
        /// </summary>
        override protected internal void Clear()
		{
			base.Clear();
			FPrimeModulus = SBUtils.__Global.EmptyArray();
			FSubprimeOrder = SBUtils.__Global.EmptyArray();
			FGenerator = SBUtils.__Global.EmptyArray();
			FPrivateValue = SBUtils.__Global.EmptyArray();
		}
		
		public TElKMIPTransparentDSAPrivateKeyValue(byte[] P = null, byte[] Q = null, byte[] G = null, byte[] X = null)
		{
			FPrimeModulus = SBBufferUtils.__Global.CloneArray(P);
			FSubprimeOrder = SBBufferUtils.__Global.CloneArray(Q);
			FGenerator = SBBufferUtils.__Global.CloneArray(G);
			FPrivateValue = SBBufferUtils.__Global.CloneArray(X);
		}

        /// <summary>
        /// All four components must be non-null and non-empty; for example, a node carrying P, Q
        /// and G but no X gives false.
        /// </summary>
        public override bool IsSet()
		{
			return (FPrimeModulus != null && FPrimeModulus.Length > 0) && (FSubprimeOrder != null && FSubprimeOrder.Length > 0) && (FGenerator != null && FGenerator.Length > 0) && (FPrivateValue != null && FPrivateValue.Length > 0);
		}
		
		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Check
			if (!IsSet())
				throw new EElKMIPError("Invalid Key Value");

			// Save Node
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = 1;
			// The key material child is appended first and its index is kept, so the components go
			// beneath it in the order P, Q, G, X; attributes, when set, follow as its siblings.
			int TempNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, 4, FPrimeModulus));
			ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, 4, FSubprimeOrder));
			ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G, 4, FGenerator));
			ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_X, 4, FPrivateValue));
			// Save Attributes
			if (FAttributes.IsSet())
				FAttributes.SaveToParentNode(ANode);
		}
		
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			// Tag Check
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				// Clearing before parsing discards values from an earlier load so they cannot help
				// satisfy IsSet.
				Clear();

				// The index returned by LoadAttributesFromNode is taken as the child whose entries
				// hold the components.
				int TempNode = LoadAttributesFromNode(ANode);
				TElKMIPNode PNode = ANode[TempNode];
				for (int i = 0, loopTo = PNode.ChildNodesCount - 1; i <= loopTo; i++)
				{
					// Tags are matched independently with no else, so an unrecognized tag is
					// skipped and a repeated tag overwrites the earlier value.
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P))
						FPrimeModulus = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q))
						FSubprimeOrder = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G))
						FGenerator = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_X))
						FPrivateValue = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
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
			// The type check comes first, so a mismatched source throws before any field of this
			// object is changed.
			if (!(Source is TElKMIPTransparentDSAPrivateKeyValue))
				throw new EElKMIPError("Invalid type cast");
			FAttributes.Assign((Source as TElKMIPTransparentDSAPrivateKeyValue).FAttributes);
			SetP((Source as TElKMIPTransparentDSAPrivateKeyValue).PrimeModulus);
			SetQ((Source as TElKMIPTransparentDSAPrivateKeyValue).SubprimeOrder);
			SetG((Source as TElKMIPTransparentDSAPrivateKeyValue).Generator);
			SetX((Source as TElKMIPTransparentDSAPrivateKeyValue).PrivateValue);
		}

		
		public byte[] PrimeModulus
		{
			get
			{
				return FPrimeModulus;
			}
			set
			{
				SetP(value);
			}
		}

		
		public byte[] SubprimeOrder
		{
			get
			{
				return FSubprimeOrder;
			}
			set
			{
				SetQ(value);
			}
		}

		
		public byte[] Generator
		{
			get
			{
				return FGenerator;
			}
			set
			{
				SetG(value);
			}
		}

		
		public byte[] PrivateValue
		{
			get
			{
				return FPrivateValue;
			}
			set
			{
				SetX(value);
			}
		}
	}
}
