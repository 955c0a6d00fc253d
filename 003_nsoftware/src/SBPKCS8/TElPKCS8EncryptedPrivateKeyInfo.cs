// Written from its caller (TElPKCS8PrivateKey): the encrypted private-key container is absent from the first commit. It follows
// its unencrypted sibling TElPKCS8PrivateKeyInfo (SBPKCS8.cs): EncryptedPrivateKeyInfo ::= SEQUENCE { encryptionAlgorithm
// AlgorithmIdentifier, encryptedData OCTET STRING }, loaded into the three fields the caller reads and writes.
namespace SBPKCS8
{
	public class TElPKCS8EncryptedPrivateKeyInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FEncryptionAlgorithm;

		protected internal byte[] FEncryptionAlgorithmParams;

		protected internal byte[] FEncryptedData;

		public TElPKCS8EncryptedPrivateKeyInfo()
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FEncryptionAlgorithm, ref FEncryptionAlgorithmParams, ref FEncryptedData);
			base.Destroy();
		}

		/// <summary>
		/// Parses one EncryptedPrivateKeyInfo from the buffer and returns an SB_PKCS8_ERROR_* code, as
		/// TElPKCS8PrivateKeyInfo.LoadFromBuffer does.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			int result = 0;
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			SBASN1Tree.TElASN1ConstrainedTag InfoTag = null;
			FEncryptionAlgorithm = SBUtils.__Global.EmptyArray();
			FEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
			FEncryptedData = SBUtils.__Global.EmptyArray();
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Buffer, StartIndex, Count))
				{
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_ASN_DATA;
					return result;
				}
				if ((Tag.Count != 1) || (!Tag.GetField(0).IsConstrained) || (Tag.GetField(0).TagId != 48))
				{
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
					return result;
				}
				InfoTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
				if (InfoTag.Count != 2)
				{
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
					return result;
				}
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(InfoTag.GetField(0), ref FEncryptionAlgorithm, ref FEncryptionAlgorithmParams, false) != 0)
				{
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
					return result;
				}
				if ((InfoTag.GetField(1).IsConstrained) || (InfoTag.GetField(1).TagId != 4))
				{
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
					return result;
				}
				FEncryptedData = ((SBASN1Tree.TElASN1SimpleTag)InfoTag.GetField(1)).Content;
			}
			finally
			{
				object TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
			}
			return result;
		}

		/// <summary>
		/// On return Count holds the encoded length; false when the buffer was too small (the caller's two-pass sizing).
		/// </summary>
		public bool SaveToBuffer(byte[] Buffer, int StartIndex, ref int Count)
		{
			bool result = false;
			byte[] TempBuf = null;
			int Len = 0;
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = 48;
				SBASN1Tree.TElASN1ConstrainedTag AlgTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(AlgTag, FEncryptionAlgorithm, FEncryptionAlgorithmParams, 0, true);
				SBASN1Tree.TElASN1SimpleTag DataTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				DataTag.TagId = 4;
				DataTag.Content = FEncryptedData;
				Tag.SaveToBuffer(ref TempBuf, ref Len);
				if (Len <= Count)
				{
					SBUtils.__Global.SetLength(ref TempBuf, Len);
					Tag.SaveToBuffer(ref TempBuf, ref Len);
					SBBufferUtils.__Global.SBMove(TempBuf, 0, Buffer, StartIndex, Len);
					result = true;
				}
				SBUtils.__Global.ReleaseArray(ref TempBuf);
				Count = Len;
			}
			finally
			{
				object TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
			}
			return result;
		}
	}
}
