/*
 * Holds an RSA private key as separate byte-array components (modulus, private and public
 * exponents, prime factors, prime exponents and CRT coefficient) and moves them between this
 * object and a KMIP node tree. The constructor clears every field and then stores only the
 * modulus, so the other parts are set afterwards through the properties, Assign or LoadFromNode.
 * IsSet defines which combinations count as complete; SaveToNode checks it before writing
 * anything, and LoadFromNode checks it after parsing. Only non-empty components are written, and
 * Assign copies every component plus the base attributes from another instance of the same type.
 */
using SBConstants;
using SBUtils;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	public class TElKMIPTransparentRSAPrivateKeyValue : TElKMIPBasePlaintextKeyValue
	{
		
		/// <summary>
		/// Each component field holds either an empty array or a value stored through CloneArray.
		/// The getters return these arrays directly, so a caller that changes a returned array
		/// changes this object.
		/// </summary>
		protected internal byte[] FModulus;
		
		protected internal byte[] FPrivateExponent;
		
		protected internal byte[] FPublicExponent;
		
		protected internal byte[] FPrimeFactorP;
		
		protected internal byte[] FPrimeFactorQ;
		
		protected internal byte[] FPrimeExponentP;
		
		protected internal byte[] FPrimeExponentQ;
		
		protected internal byte[] FCRTCoefficient;
		
		protected internal void SetModulus(byte[] Value)
		{
			FModulus = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetPrivateExponent(byte[] Value)
		{
			FPrivateExponent = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetPublicExponent(byte[] Value)
		{
			FPublicExponent = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetP(byte[] Value)
		{
			FPrimeFactorP = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetQ(byte[] Value)
		{
			FPrimeFactorQ = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetPrimeExponentP(byte[] Value)
		{
			FPrimeExponentP = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetPrimeExponentQ(byte[] Value)
		{
			FPrimeExponentQ = SBBufferUtils.__Global.CloneArray(Value);
		}

		
		protected internal void SetCRTCoefficient(byte[] Value)
		{
			FCRTCoefficient = SBBufferUtils.__Global.CloneArray(Value);
		}

		
        /// <summary>
        /// Fields become empty arrays, not null; the null-and-length checks in IsSet and SaveToNode
        /// treat both alike.
        /// </summary>
        override protected internal void Clear()
		{
			base.Clear();
			FModulus = SBUtils.__Global.EmptyArray();
			FPrivateExponent = SBUtils.__Global.EmptyArray();
			FPublicExponent = SBUtils.__Global.EmptyArray();
			FPrimeFactorP = SBUtils.__Global.EmptyArray();
			FPrimeFactorQ = SBUtils.__Global.EmptyArray();
			FPrimeExponentP = SBUtils.__Global.EmptyArray();
			FPrimeExponentQ = SBUtils.__Global.EmptyArray();
			FCRTCoefficient = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Clear runs first, so every field other than the modulus is an empty array. A new
		/// instance is therefore incomplete until a private exponent, both prime factors or both
		/// prime exponents are supplied.
		/// </summary>
		public TElKMIPTransparentRSAPrivateKeyValue(byte[] Modulus = null)
		{
			Clear();
			FModulus = SBBufferUtils.__Global.CloneArray(Modulus);
		}

        /// <summary>
        /// Complete means a non-empty modulus plus at least one of these: a private exponent, both
        /// P and Q, or both prime exponents. For example, a modulus with P and the prime exponent
        /// P, but without Q or the prime exponent Q, gives false, while a modulus with a private
        /// exponent alone gives true. The public exponent and CRT coefficient never affect the
        /// result.
        /// </summary>
        public override bool IsSet()
		{
			return (FModulus != null && FModulus.Length > 0) && ((FPrivateExponent != null && FPrivateExponent.Length > 0) || ((FPrimeFactorP != null && FPrimeFactorP.Length > 0) && FPrimeFactorQ != null && FPrimeFactorQ.Length > 0) || ((FPrimeExponentP != null && FPrimeExponentP.Length > 0) && FPrimeExponentQ != null && FPrimeExponentQ.Length > 0));
		}
		
		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Check
			if (!IsSet())
				throw new EElKMIPError("Invalid Key Value");

			// Save Node
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = 1;
			// Components are appended under the key material child in a fixed order. The modulus
			// is written unconditionally because IsSet guarantees it is non-empty; each later
			// component is written only when non-empty, so a key built from modulus, P and Q
			// produces three entries.
			int TempNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MODULUS, 4, FModulus));
			if (FPrivateExponent != null && FPrivateExponent.Length > 0)
				ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_EXPONENT, 4, FPrivateExponent));
			if (FPublicExponent != null && FPublicExponent.Length > 0)
				ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_EXPONENT, 4, FPublicExponent));
			if (FPrimeFactorP != null && FPrimeFactorP.Length > 0)
				ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, 4, FPrimeFactorP));
			if (FPrimeFactorQ != null && FPrimeFactorQ.Length > 0)
				ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, 4, FPrimeFactorQ));
			if (FPrimeExponentP != null && FPrimeExponentP.Length > 0)
				ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_EXPONENT_P, 4, FPrimeExponentP));
			if (FPrimeExponentQ != null && FPrimeExponentQ.Length > 0)
				ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_EXPONENT_Q, 4, FPrimeExponentQ));
			if (FCRTCoefficient != null && FCRTCoefficient.Length > 0)
				ANode[TempNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRT_COEFFICIENT, 4, FCRTCoefficient));
			// Save Attributes
			if (FAttributes.IsSet())
				FAttributes.SaveToParentNode(ANode);
		}
		
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			// Tag Check
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				// Resetting first stops components from a previous load from combining with this
				// node's components to pass IsSet.
				Clear();

				// The returned index is taken as the child whose entries are scanned for
				// components.
				int TempNode = LoadAttributesFromNode(ANode);
				TElKMIPNode PNode = ANode[TempNode];
				for (int i = 0, loopTo = PNode.ChildNodesCount - 1; i <= loopTo; i++)
				{
					// Each tag is compared on its own with no else, so unknown tags are ignored
					// and a repeated tag leaves the last value seen.
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MODULUS))
						FModulus = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_EXPONENT))
						FPrivateExponent = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_EXPONENT))
						FPublicExponent = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P))
						FPrimeFactorP = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q))
						FPrimeFactorQ = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_EXPONENT_P))
						FPrimeExponentP = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_EXPONENT_Q))
						FPrimeExponentQ = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
					if (SBBufferUtils.__Global.CompareContent(PNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRT_COEFFICIENT))
						FCRTCoefficient = SBBufferUtils.__Global.CloneArray(PNode[i].ValueAsByteArray);
				}

				// Check
				if (!IsSet())
				{
					// The throw comes after the loop, so the object keeps whatever was parsed even
					// when the key turns out incomplete.
					throw new EElKMIPError("Invalid Key Value");
				}
			}
			else
			{
				// This is raised without clearing, so a node with the wrong tag leaves this
				// object's earlier contents intact.
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		public override void Assign(TElKMIPKeyValue Source)
		{
			// Checking the type before any copy keeps this object unchanged when the source is of
			// another kind.
			if (!(Source is TElKMIPTransparentRSAPrivateKeyValue))
				throw new EElKMIPError("Invalid type cast");
			FAttributes.Assign((Source as TElKMIPTransparentRSAPrivateKeyValue).FAttributes);
			// Each component goes through its setter and so through CloneArray; empty components
			// in the source are carried over as they are.
			SetModulus((Source as TElKMIPTransparentRSAPrivateKeyValue).Modulus);
			SetPrivateExponent((Source as TElKMIPTransparentRSAPrivateKeyValue).PrivateExponent);
			SetPublicExponent((Source as TElKMIPTransparentRSAPrivateKeyValue).PublicExponent);
			SetP((Source as TElKMIPTransparentRSAPrivateKeyValue).PrimeFactorP);
			SetQ((Source as TElKMIPTransparentRSAPrivateKeyValue).PrimeFactorQ);
			SetPrimeExponentP((Source as TElKMIPTransparentRSAPrivateKeyValue).PrimeExponentP);
			SetPrimeExponentQ((Source as TElKMIPTransparentRSAPrivateKeyValue).PrimeExponentQ);
			SetCRTCoefficient((Source as TElKMIPTransparentRSAPrivateKeyValue).CRTCoefficient);
		}

		
		public byte[] Modulus
		{
			get
			{
				return FModulus;
			}
			set
			{
				SetModulus(value);
			}
		}

		
		public byte[] PrivateExponent
		{
			get
			{
				return FPrivateExponent;
			}
			set
			{
				SetPrivateExponent(value);
			}
		}

		
		public byte[] PublicExponent
		{
			get
			{
				return FPublicExponent;
			}
			set
			{
				SetPublicExponent(value);
			}
		}

		
		public byte[] PrimeFactorP
		{
			get
			{
				return FPrimeFactorP;
			}
			set
			{
				SetP(value);
			}
		}

		
		public byte[] PrimeFactorQ
		{
			get
			{
				return FPrimeFactorQ;
			}
			set
			{
				SetQ(value);
			}
		}

		
		public byte[] PrimeExponentP
		{
			get
			{
				return FPrimeExponentP;
			}
			set
			{
				SetPrimeExponentP(value);
			}
		}

		
		public byte[] PrimeExponentQ
		{
			get
			{
				return FPrimeExponentQ;
			}
			set
			{
				SetPrimeExponentQ(value);
			}
		}

		
		public byte[] CRTCoefficient
		{
			get
			{
				return FCRTCoefficient;
			}
			set
			{
				SetCRTCoefficient(value);
			}
		}
	}
}
