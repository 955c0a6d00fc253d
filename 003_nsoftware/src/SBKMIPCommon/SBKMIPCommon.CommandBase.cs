/*
 * Three key-value classes convert key numbers between objects and KMIP node trees. The two
 * transparent classes hold P, Q, G, J and a last value (X in the first, Y in the second) as byte
 * arrays. SaveToNode writes a Key Value structure containing a Key Material child, with one
 * big-integer node per value, and then adds any attributes to the Key Value node itself.
 * LoadFromNode reverses this: it checks the tag, clears the object, reads the attributes to find
 * the index of the material node, then picks the values out by tag. The wrapped class instead
 * keeps a single byte string directly as the Key Value node's value.
 */
using System.Security.Cryptography.X509Certificates;

using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBUtils;
using SBCustomCertStorage;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBX509;

namespace SBKMIPCommon
{
	// TElKMIPTransparentDHPrivateKeyValue /////////////////////////////////

	public class TElKMIPTransparentDHPrivateKeyValue : TElKMIPBasePlaintextKeyValue
	{
		/// <summary>
		/// Required: IsSet and SaveToNode need it non-empty. It is filled by SetP, the constructor,
		/// Assign or LoadFromNode, each storing the result of CloneArray rather than the caller's
		/// array.
		/// </summary>
		protected internal byte[] FP;
		
		/// <summary>
		/// Optional: IsSet ignores it, and SaveToNode writes a Q node only when it has at least one
		/// byte.
		/// </summary>
		protected internal byte[] FQ;
		
		protected internal byte[] FG;

        /// <summary>
        /// Optional like FQ: a J node is written only when this is non-empty.
        /// </summary>
        protected internal byte[] FJ;
		
		/// <summary>
		/// Required with FP and FG for IsSet to return true.
		/// </summary>
		protected internal byte[] FX;


        /// <summary>
        /// Each setter stores the result of CloneArray, so the caller's array object is not the one
        /// kept in the field.
        /// </summary>
        protected internal void SetP(byte[] Value)
        {
            FP = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetQ(byte[] Value)
        {
            FQ = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetG(byte[] Value)
        {
            FG = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetJ(byte[] Value)
        {
            FJ = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetX(byte[] Value)
        {
            FX = SBBufferUtils.__Global.CloneArray(Value);
        }


		/// <summary>
		/// Resets every value to an empty array after the base state. LoadFromNode depends on this
		/// so that a Q or J from an earlier load does not survive when the new node lacks them.
		/// </summary>
		protected internal override void Clear()
		{
            base.Clear();

            FP = SBUtils.__Global.EmptyArray();
            FQ = SBUtils.__Global.EmptyArray();
            FG = SBUtils.__Global.EmptyArray();
            FJ = SBUtils.__Global.EmptyArray();
            FX = SBUtils.__Global.EmptyArray();
		}

        /// <summary>
        /// Clear runs first so Q and J start empty; then only P, G and X are taken from the
        /// arguments. With the default arguments the object is not IsSet until those three are
        /// supplied.
        /// </summary>
        public TElKMIPTransparentDHPrivateKeyValue(byte[] P = null, byte[] G = null, byte[] X = null) : base()
        {
            Clear();
            FP = SBBufferUtils.__Global.CloneArray(P);
            FG = SBBufferUtils.__Global.CloneArray(G);
            FX = SBBufferUtils.__Global.CloneArray(X);
        }

        public override bool IsSet()
		{
			// A null field counts as length zero. For example, P and G filled with X empty gives
			// false, and SaveToNode then throws.
			return (((FP != null ? FP.Length : 0) > 0) && ((FG != null ? FG.Length : 0) > 0) && ((FX != null ? FX.Length : 0) > 0));
		}
		
		/// <summary>
		/// Writes the key material children in the order P, Q if present, G, J if present, X.
		/// Attributes go to ANode after the material node, not inside it.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			int NodeIndex;

			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Key Value");
			}

			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = SBKMIPEncodingCommon.__Global.TYPE_STRUCTURE;

			// AddChildNode returns the new child's index, and that index is used to address the
			// material node for every child added below.
			NodeIndex = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));

			ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FP));
			
			if ((FQ != null ? FQ.Length : 0) > 0)
			{
				ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FQ));
			}

			ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FG));

            if ((FJ != null ? FJ.Length : 0) > 0)
            {
                ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_J, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FJ));
            }

			ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_X, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FX));

			// Attributes are written only when they report IsSet, so a key with no attributes
			// yields a Key Value holding just the material node.
			if (FAttributes.IsSet())
			{
				FAttributes.SaveToParentNode(ANode);
			}
		}
		
		/// <summary>
		/// The caller must pass a Key Value node; any other tag throws before the object is
		/// changed.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			int Counter;
			int I;

			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				Clear();
				// The returned count is used directly as the index of the key material node, so
				// the material is expected right after the attributes read here.
				Counter = LoadAttributesFromNode(ANode);

				// This node's tag is not checked; whichever node sits at that index is scanned for
				// P, Q, G, J and X.
				var NewNode = ANode[Counter];
					
				// Child order does not matter and unknown tags are skipped. If a tag repeats, the
				// last occurrence wins because each match overwrites the field.
				for (I = 0; I <= NewNode.ChildNodesCount - 1; I++)
				{
					if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P))
					{
						FP = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
						continue;
					}
					
					if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q))
					{
						FQ = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
						continue;
					}
					
					if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G))
					{
						FG = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
						continue;
					}

                    if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_J))
                    {
                        FJ = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
                        continue;
                    }

					if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_X))
					{
						FX = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
						continue;
					}
				}

				// Validation runs after the scan, so a node lacking P, G or X throws, while
				// missing Q or J is accepted.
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
		
		/// <summary>
		/// A null Source fails the is test and throws the type-cast error. Values are copied
		/// through the properties, so each passes through the Set methods and CloneArray.
		/// </summary>
		public override void Assign(TElKMIPKeyValue Source)
		{
			if (!(Source is TElKMIPTransparentDHPrivateKeyValue))
			{
				throw (new EElKMIPError("Invalid type cast"));
			}
			
			FAttributes.Assign((Source as TElKMIPTransparentDHPrivateKeyValue).FAttributes);

			P = (Source as TElKMIPTransparentDHPrivateKeyValue).P;
			Q = (Source as TElKMIPTransparentDHPrivateKeyValue).Q;
			G = (Source as TElKMIPTransparentDHPrivateKeyValue).G;
            J = (Source as TElKMIPTransparentDHPrivateKeyValue).J;
			X = (Source as TElKMIPTransparentDHPrivateKeyValue).X;
		}
		
		/// <summary>
		/// The getter returns the stored array itself, so writes into the returned array change
		/// this object; the setter instead stores a clone.
		/// </summary>
		public byte[] P
		{
			get
			{
				return FP;
			}
			set
			{
				SetP(value);
			}
		}
		
		public byte[] Q
		{
			get
			{
				return FQ;
			}
			set
			{
				SetQ(value);
			}
		}
		
		
		public byte[] G
		{
			get
			{
				return FG;
			}
			set
			{
				SetG(value);
			}
		}

        /// <summary>
        /// Optional value; see FJ for when it is serialized.
        /// </summary>
        public byte[] J
        {
            get
            {
                return FJ;
            }
            set
            {
                SetJ(value);
            }
        }
		
		public byte[] X
		{
			get
			{
				return FX;
			}
			set
			{
				SetX(value);
			}
		}		
		
	}
	
	// TElKMIPTransparentDHPublicKeyValue /////////////////////////////////

	public class TElKMIPTransparentDHPublicKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal byte[] FP;
		
		protected internal byte[] FQ;
		
		protected internal byte[] FG;

        protected internal byte[] FJ;

		/// <summary>
		/// Required with FP and FG. It takes the place that FX has in the private-key class.
		/// </summary>
		protected internal byte[] FY;

        protected internal void SetP(byte[] Value)
        {
            FP = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetQ(byte[] Value)
        {
            FQ = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetG(byte[] Value)
        {
            FG = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetJ(byte[] Value)
        {
            FJ = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetY(byte[] Value)
        {
            FY = SBBufferUtils.__Global.CloneArray(Value);
        }

		protected internal override void Clear()
		{
            base.Clear();

			FP = SBUtils.__Global.EmptyArray();
			FQ = SBUtils.__Global.EmptyArray();
			FG = SBUtils.__Global.EmptyArray();
			FJ = SBUtils.__Global.EmptyArray();
			FY = SBUtils.__Global.EmptyArray();
		}

        /// <summary>
        /// Same as the private-key constructor, with Y in place of X; Q and J stay as Clear left
        /// them.
        /// </summary>
        public TElKMIPTransparentDHPublicKeyValue(byte[] P = null, byte[] G = null, byte[] Y = null) : base()
		{
			Clear();
            FP = SBBufferUtils.__Global.CloneArray(P);
            FG = SBBufferUtils.__Global.CloneArray(G);
            FY = SBBufferUtils.__Global.CloneArray(Y);
		}

        public override bool IsSet()
		{
			// A null field counts as length zero; P, G and Y must each hold at least one byte.
			return (((FP != null ? FP.Length : 0) > 0) && ((FG != null ? FG.Length : 0) > 0) && ((FY != null ? FY.Length : 0) > 0));
		}
		
		/// <summary>
		/// Produces the same layout as the private-key SaveToNode, ending with a Y node instead of
		/// X.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			int NodeIndex;

			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Key Value");
			}

			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = SBKMIPEncodingCommon.__Global.TYPE_STRUCTURE;

			NodeIndex = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));

			ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FP));
			
			if ((FQ != null ? FQ.Length : 0) > 0)
			{
				ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FQ));
			}
			
			ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FG));

            if ((FJ != null ? FJ.Length : 0) > 0)
            {
                ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_J, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FJ));
            }
			
			ANode[NodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Y, SBKMIPEncodingCommon.__Global.TYPE_BIGINTEGER, FY));

			if (FAttributes.IsSet())
			{
				FAttributes.SaveToParentNode(ANode);
			}
		}
		
		/// <summary>
		/// Follows the private-key LoadFromNode, recognising Y instead of X. Validation after the
		/// scan requires P, G and Y.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			int Counter;
			int I;

			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				Clear();
				Counter = LoadAttributesFromNode(ANode);

				var NewNode = ANode[Counter];
					
				for (I = 0; I <= NewNode.ChildNodesCount - 1; I++)
				{
					if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P))
					{
						FP = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
						continue;
					}
					
					if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q))
					{
						FQ = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
						continue;
					}
					
					if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G))
					{
						FG = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
						continue;
					}

                    if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_J))
                    {
                        FJ = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
                        continue;
                    }

					if (SBBufferUtils.__Global.CompareContent(NewNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Y))
					{
						FY = SBBufferUtils.__Global.CloneArray(NewNode[I].ValueAsByteArray);
						continue;
					}
				}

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
		
		/// <summary>
		/// Rejects any other key-value type, including the private-key class. Then copies
		/// attributes and the five values through the setters.
		/// </summary>
		public override void Assign(TElKMIPKeyValue Source)
		{
			if (!(Source is TElKMIPTransparentDHPublicKeyValue))
			{
				throw (new EElKMIPError("Invalid type cast"));
			}
			
			FAttributes.Assign((Source as TElKMIPTransparentDHPublicKeyValue).FAttributes);

			P = (Source as TElKMIPTransparentDHPublicKeyValue).P;
			Q = (Source as TElKMIPTransparentDHPublicKeyValue).Q;
			G = (Source as TElKMIPTransparentDHPublicKeyValue).G;

            J = (Source as TElKMIPTransparentDHPublicKeyValue).J;
			Y = (Source as TElKMIPTransparentDHPublicKeyValue).Y;
		}
		
		public byte[] P
		{
			get
			{
				return FP;
			}
			set
			{
				SetP(value);
			}
		}
		
		public byte[] Q
		{
			get
			{
				return FQ;
			}
			set
			{
				SetQ(value);
			}
		}
		
		
		public byte[] G
		{
			get
			{
				return FG;
			}
			set
			{
				SetG(value);
			}
		}
		
		public byte[] J
		{
			get
			{
				return FJ;
			}
			set
			{
				SetJ(value);
			}
		}

		/// <summary>
		/// Read through the getter, which returns the stored array itself; the setter clones.
		/// </summary>
		public byte[] Y
		{
			get
			{
				return FY;
			}
			set
			{
				SetY(value);
			}
		}
    }

    // TElKMIPWrappedKeyValue ////////////////////////////////////////

    public class TElKMIPWrappedKeyValue : TElKMIPKeyValue
    {
        #region Private Members
        /// <summary>
        /// Holds the whole key as one byte string rather than separate numbers.
        /// </summary>
        protected internal byte[] FKey;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// The key is required here; the class offers no setter, so it changes only through
        /// LoadFromNode or Assign.
        /// </summary>
        public TElKMIPWrappedKeyValue(byte[] Key) : base()
        {
            FKey = SBBufferUtils.__Global.CloneArray(Key);
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// True when the key has at least one byte; null counts as empty.
        /// </summary>
        public override bool IsSet()
        {
            return (FKey != null ? FKey.Length : 0) > 0;
        }

        /// <summary>
        /// Puts the bytes directly into the Key Value node as a byte string, with no Key Material
        /// child and no attribute output. IsSet is not checked first.
        /// </summary>
        public override void SaveToNode(TElKMIPNode ANode)
        {
            ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
            ANode.TagType = SBKMIPEncodingCommon.__Global.TYPE_BYTESTRING;
            ANode.ValueAsByteArray = FKey;
        }
        /// <summary>
        /// Takes the node's byte value when the tag matches. It does not call IsSet afterwards, so
        /// an empty value is accepted.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode)
        {
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
            {
                FKey = SBBufferUtils.__Global.CloneArray(ANode.ValueAsByteArray);
            }
            else
            {
                throw (new EElKMIPError("Wrong Tag Name"));
            }
        }

        /// <summary>
        /// Copies only the key bytes through CloneArray; a source of another type, or null, throws.
        /// </summary>
        public override void Assign(TElKMIPKeyValue Source)
        {
            if (!(Source is TElKMIPWrappedKeyValue))
            {
                throw (new EElKMIPError("Invalid type cast"));
            }
            FKey = SBBufferUtils.__Global.CloneArray((Source as TElKMIPWrappedKeyValue).Key);
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Read-only; returns the stored array itself.
        /// </summary>
        public byte[] Key
        {
            get
            {
                return FKey;
            }
        }
        #endregion
    }

    
}
