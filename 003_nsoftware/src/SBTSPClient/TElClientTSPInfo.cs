// Written from its callers: the client-side timestamp info is absent from the first commit. Only the members
// the TSP client (TElCustomTSPClient.ProcessReply/MatchTSPRequirements) and SBMessages' TElMessageVerifier call:
// ParseCMS reads an RFC 3161 timestamp token (a SignedData over a TSTInfo) into the TElTSPInfo fields, keeps the DER
// MessageImprint with its hash algorithm and hashed data, the token (CMS) and its certificates, and sets LastValidationResult
// (81921 when the token is not one); GetSignerCertificate is the certificate matching the signer's serial number or subject
// key identifier (Core.TimestampVerifier). The token's signature is not checked here.
using SBASN1Tree;

namespace SBTSPClient
{
	public partial class TElClientTSPInfo : SBTSPCommon.TElTSPInfo
	{
		protected internal byte[] FMessageImprint;
		protected internal byte[] FHashedData;
		protected internal int FHashAlgorithm;
		protected internal int FLastValidationResult;
		protected internal byte[] FCMS;
		protected internal byte[] FSignerSerial, FSignerKeyID;
		protected internal string FSignerIssuerRDN = "";
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCertificates = new SBCustomCertStorage.TElMemoryCertStorage();

		public TElClientTSPInfo() : base()
		{
		}

		public int LastValidationResult { get { return FLastValidationResult; } }
		public byte[] MessageImprint { get { return FMessageImprint; } }
		public byte[] HashedData { get { return FHashedData; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } }
		public byte[] CMS { get { return FCMS; } }
		public SBCustomCertStorage.TElMemoryCertStorage Certificates { get { return FCertificates; } }

		public SBX509.TElX509Certificate GetSignerCertificate()
		{
			for (int i = 0; i < FCertificates.Count; i++)
			{
				SBX509.TElX509Certificate C = FCertificates[i];
				if ((FSignerSerial != null && FSignerSerial.Length > 0 && SBBufferUtils.__Global.CompareContent(C.SerialNumber, FSignerSerial))
					|| (FSignerKeyID != null && FSignerKeyID.Length > 0 && SBBufferUtils.__Global.CompareContent(C.Extensions.SubjectKeyIdentifier.KeyIdentifier, FSignerKeyID)))
					return C;
			}
			return null;
		}

		// The token signer's identifier (Core.TimestampDetails.AssignTSPInfo).
		public string GetSignerIssuerRDN() { return FSignerIssuerRDN; }
		public byte[] GetSignerSerialNumber() { return FSignerSerial; }
		public byte[] GetSignerSubjectKeyIdentifier() { return FSignerKeyID; }

		// The token signer's identifier and a lookup in a given storage (Core.ValidationSession).
		protected internal SBPKCS7Utils.TElPKCS7Issuer FSignerID = new SBPKCS7Utils.TElPKCS7Issuer();
		public SBPKCS7Utils.TElPKCS7Issuer GetSignerID() { return FSignerID; }

		public SBX509.TElX509Certificate GetSignerCertificate(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			if (Storage == null)
				return null;
			for (int i = 0; i < Storage.Count; i++)
			{
				SBX509.TElX509Certificate C = Storage[i];
				if (FSignerID.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber
					? SBRDN.__Global.CompareRDN(FSignerID.Issuer, C.IssuerRDN) && SBBufferUtils.__Global.CompareContent(C.SerialNumber, FSignerID.SerialNumber)
					: (C.Extensions.Included & 2) == 2 && SBBufferUtils.__Global.CompareContent(C.Extensions.SubjectKeyIdentifier.KeyIdentifier, FSignerID.SubjectKeyIdentifier))
					return C;
			}
			return null;
		}

		/// <summary>ParseCMS of a token given as a bare SignedData when NoOuterContentInfo (SBCMS' timestamps), wrapped in its ContentInfo here.</summary>
		public int ParseCMS(byte[] Buffer, bool NoOuterContentInfo)
		{
			if (!NoOuterContentInfo)
				return ParseCMS(Buffer);
			byte[] body = SBBufferUtils.__Global.SBConcatArrays(SBASN1.__Global.WritePrimitive(6, SBPKCS7.__Global.SB_OID_PKCS7_SIGNED_DATA), SBASN1.__Global.WriteExplicit(Buffer));
			return ParseCMS(SBASN1.__Global.WritePrimitive(48, body));
		}

		/// <summary>Reads a timestamp token; 0 on success, else SB_TSP_ERROR_UNRECOGNIZED_FORMAT (also kept in LastValidationResult).</summary>
		public int ParseCMS(byte[] Buffer)
		{
			Reset();
			FLastValidationResult = SBTSPCommon.__Global.SB_TSP_ERROR_UNRECOGNIZED_FORMAT;
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Msg.LoadFromBuffer(Buffer) != 0 || Msg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctSignedData
					|| !SBBufferUtils.__Global.CompareContent(Msg.SignedData.ContentType, SBTSPCommon.__Global.SB_TSP_OID_PKCS7_DATA))
					return FLastValidationResult;
				FCMS = SBBufferUtils.__Global.CloneArray(Buffer);
				FCertificates.Clear();
				for (int i = 0; i < Msg.SignedData.Certificates.Count; i++)
					FCertificates.Add(Msg.SignedData.Certificates[i], false);
				if (Msg.SignedData.SignerCount > 0)
				{
					FSignerSerial = Msg.SignedData.get_Signers(0).Issuer.SerialNumber;
					FSignerKeyID = Msg.SignedData.get_Signers(0).Issuer.SubjectKeyIdentifier;
					FSignerIssuerRDN = Msg.SignedData.get_Signers(0).Issuer.Issuer.SaveToDNString();
					FSignerID.Assign(Msg.SignedData.get_Signers(0).Issuer);
				}
				if (!Tag.LoadFromBuffer(Msg.SignedData.Content) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
					return FLastValidationResult;
				// TSTInfo: version, policy, messageImprint, serialNumber, genTime, accuracy?, ordering?, nonce?, [0] tsa?, [1] extensions?
				TElASN1ConstrainedTag T = (TElASN1ConstrainedTag)Tag.GetField(0);
				if (T.Count < 5 || !T.GetField(2).CheckType(48, true) || !T.GetField(3).CheckType(2, false) || !T.GetField(4).CheckType(24, false))
					return FLastValidationResult;
				TElASN1ConstrainedTag MI = (TElASN1ConstrainedTag)T.GetField(2);
				if (MI.Count != 2 || !MI.GetField(0).CheckType(48, true) || !MI.GetField(1).CheckType(4, false))
					return FLastValidationResult;
				TElASN1CustomTag Alg = ((TElASN1ConstrainedTag)MI.GetField(0)).GetField(0);
				FHashAlgorithm = (Alg != null && Alg.CheckType(6, false)) ? SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)Alg).Content) : 32767;
				FHashedData = ((TElASN1SimpleTag)MI.GetField(1)).Content;
				int Size = 0;
				MI.SaveToBuffer(ref FMessageImprint, ref Size);
				SBUtils.__Global.SetLength(ref FMessageImprint, Size);
				MI.SaveToBuffer(ref FMessageImprint, ref Size);
				SetSerialNumber(((TElASN1SimpleTag)T.GetField(3)).Content);
				FTime = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)T.GetField(4)).Content));
				for (int i = 5; i < T.Count; i++)
				{
					TElASN1CustomTag F = T.GetField(i);
					if (F.CheckType(48, true))
					{
						TElASN1ConstrainedTag A = (TElASN1ConstrainedTag)F;
						FAccuracySet = true;
						for (int j = 0; j < A.Count; j++)
						{
							int V = ASN1ReadInteger((TElASN1SimpleTag)A.GetField(j));
							if (A.GetField(j).TagId == 2) FAccuracySec = V;
							else if (A.GetField(j).TagId == 128) FAccuracyMilli = V;
							else if (A.GetField(j).TagId == 129) FAccuracyMicro = V;
						}
					}
					else if (F.CheckType(2, false))
						base.SetNonce(((TElASN1SimpleTag)F).Content);
					else if (F.TagId == 160 && F.IsConstrained && ((TElASN1ConstrainedTag)F).Count > 0)
						FTSANameSet = FTSAName.LoadFromTag(((TElASN1ConstrainedTag)F).GetField(0));
				}
				FLastValidationResult = 0;
				return 0;
			}
			catch (System.Exception)
			{
				return FLastValidationResult;
			}
			finally
			{
				object O = Tag;
				SBUtils.__Global.FreeAndNil(ref O);
				O = Msg;
				SBUtils.__Global.FreeAndNil(ref O);
			}
		}

		static int ASN1ReadInteger(TElASN1SimpleTag Tag)
		{
			return SBASN1Tree.__Global.ASN1ReadInteger(Tag);
		}
	}
}
