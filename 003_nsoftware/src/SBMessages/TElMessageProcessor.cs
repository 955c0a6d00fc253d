// Absent from the first commit: the base of the SBMessages components, written from its subclasses' calls
// (TElMessageDecryptor, TElMessageVerifier): the shared state (error text, provider manager, remote decryption, OAEP flag,
// progress) and the operations they call. Key transport: RSA PKCS #1 v1.5 with the certificate's private key (OAEP and key
// agreement recipients: not decrypted). Content: the CBC ciphers of the built-in provider, the IV from the parameters'
// OCTET STRING. Digests and MACs over a buffer, the signed data's content parts or a data source. Signatures: RSA PKCS #1 v1.5
// (the signer's digest recovered from its DigestInfo), RSA-PSS (SBRSA's VerifyPSS, MGF1 with the signature's hash) and ECDSA
// (the built-in provider's, over the digest); DSA and GOST signatures raise "unsupported algorithm".
using System.IO;
using SBPKCS7;
using SBX509;

namespace SBMessages
{
	public class TElMessageProcessor : SBBaseClasses.TSBControlBase
	{
		protected internal string FErrorInfo = "";
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal bool FRemoteDecryption;
		protected internal TSBMessageDecryptorRemoteDecryptEvent FOnRemoteDecrypt;
		protected internal bool FUseOAEP;
		protected internal SBTypes.TSBProgressEvent FOnProgress;

		public string ErrorInfo { get { return FErrorInfo; } }

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}

		public event SBTypes.TSBProgressEvent OnProgress
		{
			add { FOnProgress += value; }
			remove { FOnProgress -= value; }
		}

		/// <summary>Reports progress; false when the handler cancels (TElMessageTimestamper).</summary>
		protected internal bool DoProgress(long Total, long Current)
		{
			bool cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref cancel);
			return !cancel;
		}

		protected internal void RaiseCancelledByUserError()
		{
			throw new EElMessageError(8208, "Cancelled by user");
		}

		/// <summary>The content key of a key transport recipient, decrypted with Cert's private key (or by the remote handler).</summary>
		protected internal bool DecryptKey(TElX509Certificate Cert, TElPKCS7Recipient Recipient, ref byte[] Key)
		{
			if (Recipient.RecipientType != TSBPKCS7RecipientType.rtKeyTransportRecipient)
				return false;
			if (FRemoteDecryption)
			{
				if (FOnRemoteDecrypt == null)
					return false;
				byte[] k = null;
				FOnRemoteDecrypt(this, Recipient, Cert, ref k);
				Key = k;
				return k != null && k.Length > 0;
			}
			if (Cert == null || !Cert.PrivateKeyExists || FUseOAEP
				|| !SBBufferUtils.__Global.CompareContent(Recipient.KeyEncryptionAlgorithm, SBConstants.__Global.SB_OID_RSAENCRYPTION))
				return false;
			byte[] blob;
			if (!Cert.SaveKeyToBuffer(out blob) || blob == null)
				return false;
			byte[] outBuf = null;
			int size = 0;
			SBRSA.__Global.Decrypt(Recipient.EncryptedKey, blob, ref outBuf, ref size, null);
			outBuf = new byte[size];
			if (!SBRSA.__Global.Decrypt(Recipient.EncryptedKey, blob, ref outBuf, ref size, null))
				return false;
			SBUtils.__Global.SetLength(ref outBuf, size);
			Key = outBuf;
			return true;
		}

		/// <summary>A provider-held (non-exportable) content key: not available with the built-in provider.</summary>
		protected internal bool ImportEncryptedSymmetricKey(TElX509Certificate Cert, TElPKCS7Recipient Recipient, TElPKCS7EncryptedContent Content, ref SBSymmetricCrypto.TElSymmetricKeyMaterial Key)
		{
			return false;
		}

		/// <summary>Decrypts Content with Key to OutBuffer (OutSize: its capacity, then the plain size) or to OutStream.</summary>
		protected internal bool DecryptContent(TElPKCS7EncryptedContent Content, byte[] Attributes, byte[] Key, SBSymmetricCrypto.TElSymmetricKeyMaterial SymmetricKey,
			byte[] Mac, ref byte[] OutBuffer, ref int OutSize, Stream OutStream)
		{
			if (SymmetricKey != null && (Key == null || Key.Length == 0))
				Key = SymmetricKey.Key;
			int alg = SBConstants.__Global.GetAlgorithmByOID(Content.ContentEncryptionAlgorithm, false);
			byte[] p = Content.ContentEncryptionAlgorithmParams;
			if (alg == 32767 || Key == null || p == null || p.Length < 2 || p[0] != 4 || p[1] != p.Length - 2
				|| SBConstants.__Global.IsAEADAlgorithm(alg))
				return false;
			byte[] iv = SBBufferUtils.__Global.CloneArray(p, 2, p.Length - 2);
			byte[] plain;
			try
			{
				plain = SBSymmetricCrypto.TElSymmetricCrypto.Decrypt(alg, Key, iv, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, Content.EncryptedContent ?? new byte[0]);
			}
			catch (SBSymmetricCrypto.EElSymmetricCryptoError E)
			{
				FErrorInfo = E.Message;
				return false;
			}
			bool cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, plain.Length, plain.Length, ref cancel);
			if (OutStream != null)
			{
				OutStream.Write(plain, 0, plain.Length);
				return true;
			}
			if (OutBuffer == null || OutBuffer.Length < plain.Length || OutSize < plain.Length)
			{
				OutSize = plain.Length;
				return false;
			}
			System.Array.Copy(plain, OutBuffer, plain.Length);
			OutSize = plain.Length;
			return true;
		}

		static void Feed(System.Action<byte[]> Update, byte[] Buf, int Index, int Size, object Data, SBASN1Tree.ASN1DataSource Source)
		{
			if (Source != null)
				Update(Source.ToBuffer());
			else if (Data is TElPKCS7SignedData)
			{
				TElPKCS7SignedData sd = (TElPKCS7SignedData)Data;
				for (int i = 0; i < sd.ContentPartCount; i++)
					Update(sd.get_ContentParts(i).ToBuffer());
			}
			else if (Data is TElPKCS7AuthenticatedData)
			{
				TElPKCS7AuthenticatedData ad = (TElPKCS7AuthenticatedData)Data;
				for (int i = 0; i < ad.ContentPartCount; i++)
					Update(ad.get_ContentParts(i).ToBuffer());
			}
			else
				Update(SBBufferUtils.__Global.CloneArray(Buf ?? new byte[0], Index, Size));
		}

		/// <summary>The Algorithm digest of the buffer range, Data's content parts or Source; empty for an unknown algorithm.</summary>
		protected internal byte[] CalculateDigest(byte[] Buf, int Index, int Size, int Algorithm, object Data, SBASN1Tree.ASN1DataSource Source, bool UseSource, bool Flag)
		{
			SBHashFunction.TElHashFunction h;
			try
			{
				h = new SBHashFunction.TElHashFunction(Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
			}
			catch (System.Exception)
			{
				return new byte[0];
			}
			try
			{
				Feed(b => h.Update(b, 0, b.Length), Buf, Index, Size, Data, Source);
				return h.Finish();
			}
			finally
			{
				h.Free();
			}
		}

		/// <summary>Feeds the data to every hash function of Hashes and adds their digests to HashVals, in order.</summary>
		protected internal void CalculateDigests(byte[] Buf, int Index, int Size, SBLists.ArrayList Hashes, SBLists.TElByteArrayList HashVals,
			TElPKCS7SignedData Data, SBASN1Tree.ASN1DataSource Source, bool UseSource, bool Flag)
		{
			Feed(b =>
			{
				for (int i = 0; i < Hashes.Count; i++)
					(Hashes[i] as SBHashFunction.TElHashFunction).Update(b, 0, b.Length);
			}, Buf, Index, Size, Data, Source);
			for (int i = 0; i < Hashes.Count; i++)
				HashVals.Add((Hashes[i] as SBHashFunction.TElHashFunction).Finish());
		}

		/// <summary>The HMAC (MacAlgorithm) with Key of the data, in Mac.</summary>
		protected internal bool CalculateMAC(byte[] Buf, int Index, int Size, byte[] Key, ref byte[] Mac, int MacAlgorithm, object Data, SBASN1Tree.ASN1DataSource Source, bool UseSource)
		{
			SBHashFunction.TElHMACKeyMaterial km = new SBHashFunction.TElHMACKeyMaterial();
			km.Key = Key;
			SBHashFunction.TElHashFunction h;
			try
			{
				h = new SBHashFunction.TElHashFunction(MacAlgorithm, km);
			}
			catch (System.Exception)
			{
				return false;
			}
			try
			{
				Feed(b => h.Update(b, 0, b.Length), Buf, Index, Size, Data, Source);
				Mac = h.Finish();
				return true;
			}
			finally
			{
				h.Free();
			}
		}

		/// <summary>The digest Signer's RSA PKCS #1 v1.5 signature carries: the public operation with Cert's key, the DigestInfo's
		/// OCTET STRING.</summary>
		protected internal bool DecryptRSAForSigner(TElX509Certificate Cert, TElPKCS7Signer Signer, ref byte[] Hash)
		{
			byte[] m, e;
			if (!RSAParams(Cert, out m, out e))
				return false;
			byte[] outBuf = null;
			int size = 0;
			SBRSA.__Global.Decrypt(Signer.EncryptedDigest, m, e, ref outBuf, ref size, null);
			outBuf = new byte[size];
			if (!SBRSA.__Global.Decrypt(Signer.EncryptedDigest, m, e, ref outBuf, ref size, null))
				return false;
			SBUtils.__Global.SetLength(ref outBuf, size);
			SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			if (!root.LoadFromBuffer(outBuf) || root.Count != 1 || root.GetField(0).Count != 2
				|| !root.GetField(0).GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
				return false;
			Hash = root.GetField(0).GetField(1).Content;
			return true;
		}

		static bool RSAParams(TElX509Certificate Cert, out byte[] m, out byte[] e)
		{
			m = e = null;
			int mSize = 0, eSize = 0;
			Cert.GetRSAParams(ref m, ref mSize, ref e, ref eSize);
			m = new byte[mSize];
			e = new byte[eSize];
			return mSize != 0 && Cert.GetRSAParams(ref m, ref mSize, ref e, ref eSize);
		}

		/// <summary>The salt length and MGF1 hash come again from the signer's RSASSA-PSS-params (the caller passes the hash only);
		/// an MGF1 hash other than HashAlgorithm or a trailer other than 1 fails.</summary>
		protected internal bool VerifyRSAPSS(TElX509Certificate Cert, TElPKCS7Signer Signer, byte[] Hash, int HashAlgorithm, int PaddingMode)
		{
			int h = 0, pm = 0, mgf = 0, salt = 0, trailer = 0;
			byte[] m, e, p = Signer.DigestEncryptionAlgorithmParams, sig = Signer.EncryptedDigest ?? new byte[0];
			return RSAParams(Cert, out m, out e) && SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass.Instance.ReadPSSParams(p, 0, p == null ? 0 : p.Length,
				ref h, ref pm, ref mgf, ref salt, ref trailer) && mgf == HashAlgorithm && trailer == 1
				&& SBRSA.__Global.VerifyPSS(Hash, 0, Hash.Length, HashAlgorithm, salt, m, 0, m.Length, e, 0, e.Length, sig, 0, sig.Length, mgf);
		}

		protected internal bool VerifyDSA(TElX509Certificate Cert, TElPKCS7Signer Signer, byte[] Hash)
		{
			throw new EElMessageError(8200, "Unsupported algorithm: DSA");
		}

		/// <summary>The ECDSA-Sig-Value over the digest, with the certificate's EC key.</summary>
		protected internal bool VerifyECDSA(TElX509Certificate Cert, TElPKCS7Signer Signer, byte[] Hash)
		{
			SBPublicKeyCrypto.TElECDSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto();
			try
			{
				crypto.KeyMaterial = Cert.KeyMaterial;
				crypto.InputIsHash = true;
				byte[] sig = Signer.EncryptedDigest ?? new byte[0];
				return crypto.VerifyDetached(Hash, 0, Hash.Length, sig, 0, sig.Length) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
				crypto.Free();
			}
		}

		protected internal bool VerifyGOST2001(TElX509Certificate Cert, TElPKCS7Signer Signer, byte[] Hash)
		{
			throw new EElMessageError(8200, "Unsupported algorithm: GOST R 34.10-2001");
		}
	}
}
