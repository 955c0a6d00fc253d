// Absent from the first commit, written from its caller's calls (Core/SignerComponent.Signing.cs, the MessageSigner
// engine): the CMS message signer over SBPKCS7's TElPKCS7Message. Sign writes SignedData with one signer, the first certificate of CertStorage that has a private key
// (issuer and serial number, RSA PKCS #1 v1.5, RSA-PSS with UsePSS (SBRSA's SignPSS, salt as long as the hash, MGF1 with it)
// or ECDSA (the built-in provider's) over the DER of the signed attributes: content type, signing time when set,
// message digest), the content (when IncludeContent: the engine passes true for embedded, false for detached signatures) and the signer's certificate. The hash is SHA-256 unless
// HashAlgorithm is set (the caller names no default). Other keys return 8200 (unsupported algorithm); no signing
// certificate 8194, as the decryptor's codes. Countersigning and MAC signing: TElMessageSigner.Engine.cs.
using System.IO;
using SBPKCS7;

namespace SBMessages
{
	public partial class TElMessageSigner : SBBaseClasses.TSBControlBase
	{
		static readonly byte[] OID_CONTENT_TYPE = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x03 }; // 1.2.840.113549.1.9.3
		static readonly byte[] OID_MESSAGE_DIGEST = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x04 }; // 1.2.840.113549.1.9.4
		static readonly byte[] OID_SIGNING_TIME = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x05 }; // 1.2.840.113549.1.9.5

		int FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
		System.DateTime FSigningTime;
		bool FUseUndefSize;
		bool FUsePSS;
		bool FInputIsHash;
		byte[] FContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
		TSBMessageSignatureType FSignatureType = TSBMessageSignatureType.mstPublicKey;
		SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		readonly SBPKCS7Utils.TElPKCS7Attributes FAuthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		readonly SBPKCS7Utils.TElPKCS7Attributes FUbribemexatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();

		public TElMessageSigner(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public System.DateTime SigningTime { get { return FSigningTime; } set { FSigningTime = value; } }
		public bool UseUndefSize { get { return FUseUndefSize; } set { FUseUndefSize = value; } }
		public bool UsePSS { get { return FUsePSS; } set { FUsePSS = value; } }
		public bool InputIsHash { get { return FInputIsHash; } set { FInputIsHash = value; } }
		public byte[] ContentType { get { return FContentType; } set { FContentType = SBBufferUtils.__Global.CloneArray(value); } }
		public TSBMessageSignatureType SignatureType { get { return FSignatureType; } set { FSignatureType = value; } }
		public SBCustomCertStorage.TElCustomCertStorage CertStorage { get { return FCertStorage; } set { FCertStorage = value; } }
		/// <summary>Attributes added to the signer's signed attributes (after content type, signing time and digest).</summary>
		public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes { get { return FAuthenticatedAttributes; } }
		public SBPKCS7Utils.TElPKCS7Attributes UbribemexatedAttributes { get { return FUbribemexatedAttributes; } }
		public event SBTypes.TSBProgressEvent OnProgress;

		static byte[] SignatureOID(int Hash)
		{
			switch (Hash)
			{
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA1: return SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA224: return SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA256: return SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA384: return SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA512: return SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION;
			}
			return null;
		}

		static void AddAttribute(SBPKCS7Utils.TElPKCS7Attributes Attrs, byte[] OID, byte[] Value)
		{
			int i = Attrs.Count;
			Attrs.Count = i + 1;
			Attrs.SetAttribute(i, OID);
			Attrs.GetValues(i).Add(Value);
		}

		/// <summary>Signs InBuffer. Two-pass: OutSize less than needed gives 8196 and the size.</summary>
		public int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool IncludeContent)
		{
			byte[] res;
			int r = SignToBuffer(InBuffer, IncludeContent, out res);
			if (r != 0)
				return r;
			if (OutBuffer == null || OutSize < res.Length || OutBuffer.Length < res.Length)
			{
				OutSize = res.Length;
				return 8196;
			}
			System.Array.Copy(res, OutBuffer, res.Length);
			OutSize = res.Length;
			return 0;
		}

		public int Sign(Stream InStream, Stream OutStream, bool IncludeContent, long InCount = 0)
		{
			byte[] res;
			int r = SignToBuffer(ReadInput(InStream, InCount), IncludeContent, out res);
			if (r == 0)
				OutStream.Write(res, 0, res.Length);
			return r;
		}

		static byte[] ReadInput(Stream InStream, long InCount)
		{
			MemoryStream ms = new MemoryStream();
			byte[] chunk = new byte[32768];
			long left = InCount > 0 ? InCount : long.MaxValue;
			int n;
			while (left > 0 && (n = InStream.Read(chunk, 0, (int)System.Math.Min(chunk.Length, left))) > 0)
			{
				ms.Write(chunk, 0, n);
				left -= n;
			}
			return ms.ToArray();
		}

		int SignToBuffer(byte[] Data, bool IncludeContent, out byte[] Result)
		{
			Result = null;
			Data = Data ?? new byte[0];
			if (FSignatureType == TSBMessageSignatureType.mstMAC && !FInputIsHash)
				return MacToBuffer(Data, IncludeContent, out Result);
			SBX509.TElX509Certificate cert;
			int r = FindSigningCertificate(out cert);
			if (r != 0)
				return r;
			TElPKCS7Signer signer;
			TElPKCS7Message msg = BuildMessage(Data, IncludeContent, cert, out signer);
			try
			{
				if ((r = SignAttributes(signer, cert)) != 0)
					return r;
				bool cancel = false;
				if (OnProgress != null)
					OnProgress(this, Data.Length, Data.Length, ref cancel);

				Result = SaveMessage(msg);
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}

		// The first certificate of CertStorage with a private key, an RSA or EC one.
		int FindSigningCertificate(out SBX509.TElX509Certificate cert)
		{
			cert = null;
			if (FSignatureType != TSBMessageSignatureType.mstPublicKey || FInputIsHash || SignatureOID(FHashAlgorithm) == null)
				return 8200;
			for (int i = 0; FCertStorage != null && i < FCertStorage.Count && cert == null; i++)
				if (FCertStorage[i].PrivateKeyExists)
					cert = FCertStorage[i];
			if (cert == null)
				return 8194;
			SBPublicKeyCrypto.TElPublicKeyMaterial km = cert.KeyMaterial;
			if (!(km is SBPublicKeyCrypto.TElECKeyMaterial) && !(km is SBPublicKeyCrypto.TElRSAKeyMaterial))
				return 8200;
			return 0;
		}

		// Signs the signer's signed attributes with cert's key into its signature value.
		int SignAttributes(TElPKCS7Signer signer, SBX509.TElX509Certificate cert)
		{
			SBPublicKeyCrypto.TElPublicKeyMaterial km = cert.KeyMaterial;
			bool ec = km is SBPublicKeyCrypto.TElECKeyMaterial;
			byte[] signed = signer.AuthenticatedAttributesPlain;
			byte[] sig = null;
			int sigSize = 0;
			if (FUsePSS && !ec)
			{
				byte[] h = SBHashFunction.TElHashFunction.Hash(FHashAlgorithm, signed, 0, signed.Length), blob;
				signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAPSS;
				signer.DigestEncryptionAlgorithmParams = SBPublicKeyCrypto.TElRSAKeyMaterialParams.WritePSSParams(SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass.Instance, FHashAlgorithm, h.Length, FHashAlgorithm, 1);
				cert.SaveKeyToBuffer(out blob);
				SBRSA.__Global.SignPSS(h, 0, h.Length, FHashAlgorithm, h.Length, blob, 0, blob.Length, ref sig, 0, ref sigSize, null);
				sig = new byte[sigSize];
				if (!SBRSA.__Global.SignPSS(h, 0, h.Length, FHashAlgorithm, h.Length, blob, 0, blob.Length, ref sig, 0, ref sigSize, null))
					return 8200;
			}
			else
			{
				if (ec)
				{
					signer.DigestEncryptionAlgorithm = SBConstants.__Global.GetOIDBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC, FHashAlgorithm));
					signer.DigestEncryptionAlgorithmParams = new byte[0];
					signer.FWriteNullInDigestEncryptionAlgID = false; // ECDSA identifiers carry no parameters (RFC 5754)
				}
				SBPublicKeyCrypto.TElPublicKeyCrypto crypto = ec ? (SBPublicKeyCrypto.TElPublicKeyCrypto)new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(signer.DigestEncryptionAlgorithm)
					: new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(SignatureOID(FHashAlgorithm));
				crypto.KeyMaterial = km;
				crypto.SignDetached(signed, 0, signed.Length, ref sig, 0, ref sigSize);
				sig = new byte[sigSize];
				crypto.SignDetached(signed, 0, signed.Length, ref sig, 0, ref sigSize);
				SBUtils.__Global.SetLength(ref sig, sigSize);
			}
			signer.EncryptedDigest = sig;
			return 0;
		}

		// The SignedData Sign writes, with its signer and signed attributes, before the signature value (Cert may be null:
		// remote signing names the signer when the reply comes).
		TElPKCS7Message BuildMessage(byte[] Data, bool IncludeContent, SBX509.TElX509Certificate cert, out TElPKCS7Signer signer)
		{
			TElPKCS7Message msg = new TElPKCS7Message();
			msg.UseUndefSize = FUseUndefSize;
			msg.ContentType = TSBPKCS7ContentType.ctSignedData;
			TElPKCS7SignedData sd = msg.SignedData;
			sd.Version = 1;
			sd.ContentType = FContentType;
			if (IncludeContent)
				sd.Content = Data;
			signer = sd.get_Signers(sd.AddSigner());
			signer.Version = 1;
			if (cert != null)
				SetSigningCertificate(sd, signer, cert);
			signer.DigestAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			signer.DigestAlgorithmParams = new byte[] { 5, 0 };
			signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
			signer.DigestEncryptionAlgorithmParams = new byte[] { 5, 0 };

			SBPKCS7Utils.TElPKCS7Attributes attrs = signer.AuthenticatedAttributes;
			AddAttribute(attrs, OID_CONTENT_TYPE, SBASN1Tree.__Global.FormatAttributeValue(SBASN1Tree.__Global.SB_ASN1_OBJECT, FContentType));
			if (FSigningTime != System.DateTime.MinValue && FSigningTime.Ticks != 0)
				AddAttribute(attrs, OID_SIGNING_TIME, SBASN1Tree.__Global.FormatAttributeValue(0x17,
					System.Text.Encoding.ASCII.GetBytes(FSigningTime.ToUniversalTime().ToString("yyMMddHHmmss") + "Z")));
			byte[] digest = SBHashFunction.TElHashFunction.Hash(FHashAlgorithm, Data, 0, Data.Length);
			AddAttribute(attrs, OID_MESSAGE_DIGEST, SBASN1Tree.__Global.FormatAttributeValue(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, digest));
			for (int i = 0; i < FAuthenticatedAttributes.Count; i++)
				for (int j = 0; j < FAuthenticatedAttributes.GetValues(i).Count; j++)
					AddAttribute(attrs, FAuthenticatedAttributes.GetAttribute(i), FAuthenticatedAttributes.GetValues(i)[j]);
			FUbribemexatedAttributes.Copy(signer.UbribemexatedAttributes);
			// DER: a SET OF is written in sorted order, and the signature covers that encoding.
			attrs.SortLexicographically();
			signer.RecalculateAuthenticatedAttributes();
			return msg;
		}

		static void SetSigningCertificate(TElPKCS7SignedData sd, TElPKCS7Signer signer, SBX509.TElX509Certificate cert)
		{
			sd.Certificates.Add(cert, false);
			signer.Issuer.Issuer.Assign(cert.IssuerRDN);
			signer.Issuer.SerialNumber = cert.SerialNumber;
		}

		public override void Destroy()
		{
			FAuthenticatedAttributes.Free();
			FUbribemexatedAttributes.Free();
			base.Destroy();
		}
	}
}
