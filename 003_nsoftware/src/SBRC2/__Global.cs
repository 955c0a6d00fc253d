// Written from its caller (SBPKCS5.TElPKCS5PBE.ProcessEncryptionSchemeParams): the SBRC2 unit's __Global is absent from the first
// commit (only ParseASN1Params). RC2-CBC parameters (RFC 8018 B.2.3): SEQUENCE { rc2ParameterVersion INTEGER OPTIONAL, iv OCTET
// STRING (8) }; the version maps to the effective key bits (160 -> 40, 120 -> 64, 58 -> 128, a value >= 256 is the bits
// themselves; absent -> 32). False on malformed parameters.
namespace SBRC2
{
	public partial class __Global
	{
		public static bool ParseASN1Params(byte[] Params, ref byte[] IV, ref int KeyBits)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Params, 0, Params != null ? Params.Length : 0) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
					return false;
				SBASN1Tree.TElASN1ConstrainedTag Seq = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
				int i = 0, Version = -1;
				if (Seq.Count == 2 && Seq.GetField(0).CheckType(2, false))
				{
					Version = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)Seq.GetField(0));
					i = 1;
				}
				if (Seq.Count != i + 1 || !Seq.GetField(i).CheckType(4, false))
					return false;
				byte[] V = ((SBASN1Tree.TElASN1SimpleTag)Seq.GetField(i)).Content;
				if (V == null || V.Length != 8)
					return false;
				IV = V;
				if (Version < 0)
					KeyBits = 32;
				else if (Version >= 256)
					KeyBits = Version;
				else if (Version == 160)
					KeyBits = 40;
				else if (Version == 120)
					KeyBits = 64;
				else if (Version == 58)
					KeyBits = 128;
				else
					return false;
				return true;
			}
			finally
			{
				object TagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TagObj);
			}
		}
	}
}
