/*
 * Stores a key element: an integer O, an algorithm e with its OID bytes grw, the byte string grx
 * and the attribute set grf. Lb reads a SEQUENCE of INTEGER, AlgorithmIdentifier, OCTET STRING and
 * SEQUENCE, and LF writes the same four fields in that order. pI puts the element back to O = 0, e
 * = 32767 and empty byte arrays.
 */
namespace talvilin
{
	internal sealed class IDh : IEO
	{
		protected internal int O;

		protected internal int e;

		protected internal byte[] grw;

		protected internal byte[] grx;

		protected internal override void Lb(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			byte[] algorithmOid = null;
			byte[] algorithmParams = null;
			if (!tag.IsConstrained || tag.Count != 4 || !tag.GetField(0).CheckType(2, false) || !tag.GetField(1).CheckType(48, true) || !tag.GetField(2).CheckType(4, false) || !tag.GetField(3).CheckType(48, true))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			}
			O = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)tag.GetField(0));
			// ProcessAlgorithmIdentifier must return 0; any other result rejects the element. Only
			// the OID is kept, and the parameters are read and dropped.
			switch (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(1), ref algorithmOid, ref algorithmParams, false))
			{
			case 0:
				grw = SBBufferUtils.__Global.CloneArray(algorithmOid);
				break;
			default:
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
			}
			// e is derived from the OID just read, while grw keeps the raw OID bytes, which LF
			// writes back in preference to any lookup from e.
			e = SBConstants.__Global.GetAlgorithmByOID(algorithmOid, true);
			grx = ((SBASN1Tree.TElASN1SimpleTag)tag.GetField(2)).Content;
			grf.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(3), false);
		}

		protected internal override void LF(SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag simpleTag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
			simpleTag.TagId = 2;
			SBASN1Tree.__Global.ASN1WriteInteger(simpleTag, O);
			SBASN1Tree.TElASN1ConstrainedTag constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
			constrainedTag.TagId = 48;
			// The stored OID wins, and only when grw is null or empty is the OID looked up from e.
			// For example, after pI grw is empty, so the OID comes from e, and if that lookup
			// gives nothing, SB_OID_MIVAZO_ALGS_NULL is written instead.
			byte[] algorithmOid = ((!(grw != null && grw.Length > 0)) ? SBConstants.__Global.GetOIDByAlgorithm(e) : SBBufferUtils.__Global.CloneArray(grw));
			if (((algorithmOid != null) ? algorithmOid.Length : 0) == 0)
			{
				algorithmOid = (byte[])(object)SBConstants.__Global.SB_OID_MIVAZO_ALGS_NULL;
			}
			// The identifier is always written with empty parameters.
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(constrainedTag, algorithmOid, SBUtils.__Global.EmptyArray(), 0, true);
			simpleTag = (SBASN1Tree.TElASN1SimpleTag)tag.GetField(tag.AddField(false));
			simpleTag.TagId = 4;
			simpleTag.Content = grx;
			constrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
			constrainedTag.TagId = 48;
			grf.SaveToTag(constrainedTag);
		}

		protected internal void P(byte[] value)
		{
			grx = SBBufferUtils.__Global.CloneArray(value);
		}

		protected internal override IEO pv()
		{
			return new IDh(R, N);
		}

		public IDh(SBCryptoProv.TElCustomCryptoProvider provider, IEZ owner)
			: base(provider, owner)
		{
			pI();
		}

		public override void Destroy()
		{
			pI();
			base.Destroy();
		}

		public override void pI()
		{
			base.pI();
			O = 0;
			e = 32767;
			grw = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref grx, 0);
		}

		public override void LR(IEO source)
		{
			base.LR(source);
			O = (source as IDh).O;
			e = (source as IDh).e;
			grw = (source as IDh).grw;
			grx = SBBufferUtils.__Global.CloneArray((source as IDh).grx);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return O;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void B(int value)
		{
			O = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int T()
		{
			return e;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void h(int value)
		{
			e = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Y(byte[] value)
		{
			P(value);
		}
	}
}
