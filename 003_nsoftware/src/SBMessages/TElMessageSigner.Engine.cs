using System.IO;
using SBPKCS7;

namespace SBMessages
{
	public partial class TElMessageSigner
	{
		// Held for the MessageSigner engine: timestamping is not written; it returns 8200 (unsupported) like the
		// other unsupported modes. Remote (async) signing: TElMessageSigner.Async.cs.
		public SBCustomCertStorage.TElCustomCertStorage RecipientCerts { get; set; }
		public SBTSPClient.TElCustomTSPClient TSPClient { get; set; }
		public int MacAlgorithm { get; set; } = SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA256;
		public int Timestamp(Stream InStream, Stream OutStream, long InCount = 0) { return 8200; }

		/// <summary>Countersigns each signer of the SignedData in InStream with the signing certificate (as Sign picks it): a
		/// counterSignature unsigned attribute holding a SignerInfo whose signed attributes (signing time when set, message
		/// digest) cover the signer's signature value. The certificate joins the message's certificates. Not a SignedData: 8198.</summary>
		public int Countersign(Stream InStream, Stream OutStream, long InCount = 0)
		{
			SBX509.TElX509Certificate cert;
			int r = FindSigningCertificate(out cert);
			if (r != 0)
				return r;
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				if (msg.LoadFromBuffer(ReadInput(InStream, InCount)) != 0 || msg.ContentType != TSBPKCS7ContentType.ctSignedData)
					return 8198;
				TElPKCS7SignedData sd = msg.SignedData;
				for (int i = 0; i < sd.SignerCount; i++)
				{
					TElPKCS7Signer parent = sd.get_Signers(i), cs = new TElPKCS7Signer();
					try
					{
						cs.Issuer.Issuer.Assign(cert.IssuerRDN);
						cs.Issuer.SerialNumber = cert.SerialNumber;
						cs.DigestAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
						cs.DigestAlgorithmParams = new byte[] { 5, 0 };
						cs.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
						cs.DigestEncryptionAlgorithmParams = new byte[] { 5, 0 };
						if (FSigningTime != System.DateTime.MinValue && FSigningTime.Ticks != 0)
							AddAttribute(cs.AuthenticatedAttributes, OID_SIGNING_TIME, SBASN1Tree.__Global.FormatAttributeValue(0x17,
								System.Text.Encoding.ASCII.GetBytes(FSigningTime.ToUniversalTime().ToString("yyMMddHHmmss") + "Z")));
						byte[] value = parent.EncryptedDigest;
						AddAttribute(cs.AuthenticatedAttributes, OID_MESSAGE_DIGEST, SBASN1Tree.__Global.FormatAttributeValue(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING,
							SBHashFunction.TElHashFunction.Hash(FHashAlgorithm, value, 0, value.Length)));
						cs.RecalculateAuthenticatedAttributes(true);
						if ((r = SignAttributes(cs, cert)) != 0)
							return r;
						SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
						SBPKCS7.__Global.SaveSignerInfo(tag, cs);
						AddAttribute(parent.UbribemexatedAttributes, __Global.SB_OID_COUNTER_SIGNATURE, tag.Encode());
						tag.Free();
					}
					finally
					{
						cs.Free();
					}
				}
				if (!sd.Certificates.Contains(cert))
					sd.Certificates.Add(cert, false);
				byte[] buf = SaveMessage(msg);
				OutStream.Write(buf, 0, buf.Length);
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}

		// MAC signing (SignatureType mstMAC): AuthenticatedData with a random key, MacAlgorithm (HMAC) over the content
		// (no authenticated attributes) and the key RSA-encrypted for each certificate of RecipientCerts.
		int MacToBuffer(byte[] Data, bool IncludeContent, out byte[] Result)
		{
			Result = null;
			byte[] macOID = SBConstants.__Global.GetOIDByAlgorithm(MacAlgorithm), key = new byte[32];
			if (macOID == null || macOID.Length == 0)
				return 8200;
			if (RecipientCerts == null || RecipientCerts.Count == 0)
				return 8194;
			SBRandom.__Global.SBRndGenerate(key, 0, key.Length);
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				msg.UseUndefSize = FUseUndefSize;
				msg.ContentType = TSBPKCS7ContentType.ctAuthenticatedData;
				TElPKCS7AuthenticatedData ad = msg.AuthenticatedData;
				for (int i = 0; i < RecipientCerts.Count; i++)
				{
					SBX509.TElX509Certificate cert = RecipientCerts[i];
					byte[] m = null, e = null, wrapped = null;
					int mSize = 0, eSize = 0, wSize = 0;
					cert.GetRSAParams(ref m, ref mSize, ref e, ref eSize);
					m = new byte[System.Math.Max(mSize, 0)];
					e = new byte[System.Math.Max(eSize, 0)];
					if (mSize <= 0 || !cert.GetRSAParams(ref m, ref mSize, ref e, ref eSize))
						return 8200;
					SBRSA.__Global.Encrypt(key, m, e, ref wrapped, ref wSize);
					wrapped = new byte[wSize];
					if (!SBRSA.__Global.Encrypt(key, m, e, ref wrapped, ref wSize))
						return 8200;
					TElPKCS7Recipient rec = ad[ad.AddRecipient()];
					rec.RecipientType = TSBPKCS7RecipientType.rtKeyTransportRecipient;
					rec.Issuer.Issuer.Assign(cert.IssuerRDN);
					rec.Issuer.SerialNumber = cert.SerialNumber;
					rec.KeyEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
					rec.KeyEncryptionAlgorithmParams = new byte[] { 5, 0 };
					rec.EncryptedKey = wrapped;
				}
				ad.MacAlgorithm = macOID;
				ad.ContentType = FContentType;
				if (IncludeContent)
					ad.Content = Data;
				SBHashFunction.TElHashFunction h = new SBHashFunction.TElHashFunction(MacAlgorithm, new SBHashFunction.TElHMACKeyMaterial { Key = key });
				h.Update(Data, 0, Data.Length);
				ad.Mac = h.Finish();
				h.Free();
				Result = SaveMessage(msg);
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}
	}
}
