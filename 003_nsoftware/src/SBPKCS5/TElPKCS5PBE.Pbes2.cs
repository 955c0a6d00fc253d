// Written from its caller (TElPKCS5PBE.WriteESParams): the PBES2 parameter encoder of the TElPKCS5PBE partial class is absent from
// the first commit. It writes what ProcessPBES2Params reads back (RFC 8018 A.2/A.4): SEQUENCE { keyDerivationFunc {PBKDF2,
// SEQUENCE { salt, iterationCount, keyLength (RC2 only), prf (omitted for the HMAC-SHA1 default) }}, encryptionScheme {cipher OID,
// IV OCTET STRING, or for RC2-CBC SEQUENCE { version 58 (128-bit key), IV }} }.
namespace SBPKCS5
{
	public partial class TElPKCS5PBE
	{
		internal byte[] EncodePbes2Params()
		{
			byte[] result = null;
			int len = 0;
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = 48;
				SBASN1Tree.TElASN1ConstrainedTag Kdf = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				Kdf.TagId = 48;
				SBASN1Tree.TElASN1SimpleTag T = (SBASN1Tree.TElASN1SimpleTag)Kdf.GetField(Kdf.AddField(false));
				T.TagId = 6;
				T.Content = SBConstants.__Global.SB_OID_PBKDF2;
				SBASN1Tree.TElASN1ConstrainedTag KdfParams = (SBASN1Tree.TElASN1ConstrainedTag)Kdf.GetField(Kdf.AddField(true));
				KdfParams.TagId = 48;
				T = (SBASN1Tree.TElASN1SimpleTag)KdfParams.GetField(KdfParams.AddField(false));
				T.TagId = 4;
				T.Content = FSalt;
				T = (SBASN1Tree.TElASN1SimpleTag)KdfParams.GetField(KdfParams.AddField(false));
				T.TagId = 2;
				SBASN1Tree.__Global.ASN1WriteInteger(T, FIterationCount);
				bool Rc2 = FAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_RC2;
				if (Rc2)
				{
					T = (SBASN1Tree.TElASN1SimpleTag)KdfParams.GetField(KdfParams.AddField(false));
					T.TagId = 2;
					SBASN1Tree.__Global.ASN1WriteInteger(T, FKeyLength);
				}
				if (FPseudoRandomFunction == 29443) // HMAC-SHA256
				{
					SBASN1Tree.TElASN1ConstrainedTag Prf = (SBASN1Tree.TElASN1ConstrainedTag)KdfParams.GetField(KdfParams.AddField(true));
					SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Prf, SBConstants.__Global.SB_OID_RSA_HMACSHA256, SBUtils.__Global.EmptyArray(), 0, true);
				}
				SBASN1Tree.TElASN1ConstrainedTag Enc = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				Enc.TagId = 48;
				T = (SBASN1Tree.TElASN1SimpleTag)Enc.GetField(Enc.AddField(false));
				T.TagId = 6;
				T.Content = FSymmetricAlgorithm;
				if (Rc2)
				{
					SBASN1Tree.TElASN1ConstrainedTag Rc2Params = (SBASN1Tree.TElASN1ConstrainedTag)Enc.GetField(Enc.AddField(true));
					Rc2Params.TagId = 48;
					T = (SBASN1Tree.TElASN1SimpleTag)Rc2Params.GetField(Rc2Params.AddField(false));
					T.TagId = 2;
					SBASN1Tree.__Global.ASN1WriteInteger(T, 58);
					T = (SBASN1Tree.TElASN1SimpleTag)Rc2Params.GetField(Rc2Params.AddField(false));
					T.TagId = 4;
					T.Content = FIV;
				}
				else
				{
					T = (SBASN1Tree.TElASN1SimpleTag)Enc.GetField(Enc.AddField(false));
					T.TagId = 4;
					T.Content = FIV;
				}
				Tag.SaveToBuffer(ref result, ref len);
				SBUtils.__Global.SetLength(ref result, len);
				Tag.SaveToBuffer(ref result, ref len);
				SBUtils.__Global.SetLength(ref result, len);
			}
			finally
			{
				object TagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TagObj);
			}
			return result;
		}
	}
}
