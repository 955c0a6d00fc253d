// Absent from the first commit, written from its callers (the OCSPManager engine Core/OCSPManager2.cs, the
// response holder Core/Core.OcspResponseHolder.cs, SBPKCS7's revocation info and the OCSP storages): an OCSP response
// (RFC 6960 OCSPResponse or a bare BasicOCSPResponse), its single responses, lookup by certificate and signature check.
using System;
using System.Formats.Asn1;
using SBX509;

namespace SBOCSPClient
{
	/// <summary>One SingleResponse: the certificate id, its status and times.</summary>
	public class TElOCSPSingleResponse : SBBaseClasses.TSBDisposableBase
	{
		public byte[] HashAlgorithmOID;
		public byte[] IssuerNameHash;
		public byte[] IssuerKeyHash;
		public byte[] SerialNumber;
		public short CertStatus = SBOCSPCommon.__Global.csUnknown;
		public DateTime RevocationTime = SBDateUtils.__Global.EmptyDateTime();
		/// <summary>The revocation reason as a reason flag (SBOCSPCommon's EnumToReasonFlag), 0 when none is given.</summary>
		public int RevocationReasons;
		public DateTime ThisUpdate = SBDateUtils.__Global.EmptyDateTime();
		public DateTime NextUpdate = SBDateUtils.__Global.EmptyDateTime();
	}

	public partial class TElOCSPResponse : SBBaseClasses.TSBDisposableBase
	{
		byte[] FData;
		byte[] FBasic;
		byte[] FTBS;
		byte[] FSignature;
		readonly System.Collections.Generic.List<TElOCSPSingleResponse> FResponses = new System.Collections.Generic.List<TElOCSPSingleResponse>();
		readonly SBCustomCertStorage.TElMemoryCertStorage FCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
		readonly TElOCSPResponderID FResponderID = new TElOCSPResponderID();

		/// <summary>The OID the response was stored under in a CMS revocation-info choice.</summary>
		public byte[] OriginalOID;
		public int Source;
		public short ResponseStatus;
		public DateTime ProducedAt = SBDateUtils.__Global.EmptyDateTime();
		public int SignatureAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
		public byte[] Nonce;
		/// <summary>True when the data loaded was a bare BasicOCSPResponse.</summary>
		public bool IsBasic { get; private set; }

		public int ResponseCount { get { return FResponses.Count; } }
		public TElOCSPSingleResponse this[int Index] { get { return FResponses[Index]; } }
		public TElOCSPResponderID ResponderID { get { return FResponderID; } }
		public SBCustomCertStorage.TElCustomCertStorage Certificates { get { return FCertificates; } }

		public void Clear()
		{
			FData = FBasic = FTBS = FSignature = Nonce = null;
			FResponses.Clear();
			FCertificates.Clear();
			FResponderID.Clear();
			ResponseStatus = 0;
			IsBasic = false;
			ProducedAt = SBDateUtils.__Global.EmptyDateTime();
			SignatureAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
		}

		public void Load(byte[] Buffer, int StartIndex, int Count)
		{
			LoadUncached(Buffer, StartIndex, Count);
		}

		/// <summary>Parses an OCSPResponse, or a BasicOCSPResponse when the first field is a SEQUENCE.</summary>
		public void LoadUncached(byte[] Buffer, int StartIndex, int Count)
		{
			Clear();
			byte[] data = new byte[Count];
			Array.Copy(Buffer, StartIndex, data, 0, Count);
			try
			{
				AsnReader outer = new AsnReader(data, AsnEncodingRules.DER);
				AsnReader resp = outer.ReadSequence();
				if (resp.PeekTag().HasSameClassAndValue(Asn1Tag.Sequence))
				{
					IsBasic = true;
					FBasic = data;
				}
				else
				{
					ResponseStatus = (short)ReadEnum(resp);
					if (resp.HasData)
					{
						AsnReader rb = resp.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)).ReadSequence();
						if (rb.ReadObjectIdentifier() != "1.3.6.1.5.5.7.48.1.1")
							throw new SBOCSPCommon.EElOCSPError(SBOCSPCommon.__Global.SB_OCSP_ERROR_INVALID_RESPONSE, __Global.SInvalidOCSPResponse);
						FBasic = rb.ReadOctetString();
					}
				}
				FData = data;
				if (FBasic != null)
					ReadBasic(FBasic);
			}
			catch (Exception E) when (E is AsnContentException || E is ArgumentException || E is InvalidOperationException)
			{
				Clear();
				throw new SBOCSPCommon.EElOCSPError(SBOCSPCommon.__Global.SB_OCSP_ERROR_INVALID_RESPONSE, __Global.SInvalidOCSPResponse, E);
			}
		}

		void ReadBasic(byte[] Basic)
		{
			AsnReader basic = new AsnReader(Basic, AsnEncodingRules.DER).ReadSequence();
			FTBS = basic.ReadEncodedValue().ToArray();
			AsnReader alg = basic.ReadSequence();
			SignatureAlgorithm = SBConstants.__Global.GetSigAlgorithmByOID(SBStrUtils.__Global.StrToOID(alg.ReadObjectIdentifier()));
			FSignature = basic.ReadBitString(out _);
			if (basic.HasData)
			{
				AsnReader certs = basic.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)).ReadSequence();
				while (certs.HasData)
				{
					TElX509Certificate cert = new TElX509Certificate(null);
					byte[] der = certs.ReadEncodedValue().ToArray();
					cert.LoadFromBuffer(der, 0, der.Length);
					FCertificates.Add(cert, false);
				}
			}
			AsnReader rd = new AsnReader(FTBS, AsnEncodingRules.DER).ReadSequence();
			if (rd.PeekTag().HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 0, true)))
				rd.ReadEncodedValue();
			Asn1Tag rid = rd.PeekTag();
			if (rid.HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 1, true)))
			{
				byte[] name = rd.ReadSequence(rid).ReadEncodedValue().ToArray();
				FResponderID.Name.LoadFromBuffer(name, 0, name.Length, false);
			}
			else
				FResponderID.SHA1KeyHash = rd.ReadSequence(rid).ReadOctetString();
			ProducedAt = rd.ReadGeneralizedTime().UtcDateTime;
			AsnReader list = rd.ReadSequence();
			while (list.HasData)
				FResponses.Add(ReadSingle(list.ReadSequence()));
			if (rd.HasData)
			{
				AsnReader exts = rd.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 1, true)).ReadSequence();
				while (exts.HasData)
				{
					AsnReader ext = exts.ReadSequence();
					string oid = ext.ReadObjectIdentifier();
					if (ext.PeekTag().HasSameClassAndValue(Asn1Tag.Boolean))
						ext.ReadBoolean();
					byte[] value = ext.ReadOctetString();
					if (oid == "1.3.6.1.5.5.7.48.1.2")
						Nonce = value;
				}
			}
		}

		static int ReadEnum(AsnReader r)
		{
			int v = 0;
			foreach (byte b in r.ReadEnumeratedBytes().Span)
				v = (v << 8) | b;
			return v;
		}

		static TElOCSPSingleResponse ReadSingle(AsnReader sr)
		{
			TElOCSPSingleResponse item = new TElOCSPSingleResponse();
			AsnReader id = sr.ReadSequence();
			item.HashAlgorithmOID = SBStrUtils.__Global.StrToOID(id.ReadSequence().ReadObjectIdentifier());
			item.IssuerNameHash = id.ReadOctetString();
			item.IssuerKeyHash = id.ReadOctetString();
			item.SerialNumber = id.ReadIntegerBytes().ToArray();
			Asn1Tag st = sr.PeekTag();
			item.CertStatus = (short)st.TagValue;
			if (st.TagValue == SBOCSPCommon.__Global.csRevoked)
			{
				AsnReader rv = sr.ReadSequence(st);
				item.RevocationTime = rv.ReadGeneralizedTime().UtcDateTime;
				if (rv.HasData)
					item.RevocationReasons = SBOCSPCommon.__Global.EnumToReasonFlag(ReadEnum(rv.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true))));
			}
			else
				sr.ReadEncodedValue();
			item.ThisUpdate = sr.ReadGeneralizedTime().UtcDateTime;
			if (sr.HasData && sr.PeekTag().HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 0, true)))
				item.NextUpdate = sr.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)).ReadGeneralizedTime().UtcDateTime;
			return item;
		}

		static bool Put(byte[] Data, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int len = Data == null ? 0 : Data.Length;
			if (Buffer == null || Size < len || Buffer.Length < StartIndex + len)
			{
				Size = len;
				return false;
			}
			if (len > 0)
				Array.Copy(Data, 0, Buffer, StartIndex, len);
			Size = len;
			return true;
		}

		/// <summary>The response in the form it was loaded in.</summary>
		public bool Save(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			return Put(FData, ref Buffer, StartIndex, ref Size);
		}

		/// <summary>The complete OCSPResponse; a bare basic response is wrapped as a successful one.</summary>
		public bool SaveFull(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			return Put(IsBasic ? SBOCSPServer.__Global.WriteResponse(ResponseStatus, FBasic) : FData, ref Buffer, StartIndex, ref Size);
		}

		/// <summary>The BasicOCSPResponse alone.</summary>
		public bool SaveBasic(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			return Put(FBasic, ref Buffer, StartIndex, ref Size);
		}

		public void Assign(TElOCSPResponse Source)
		{
			Clear();
			if (Source != null && Source.FData != null)
				LoadUncached(Source.FData, 0, Source.FData.Length);
			if (Source != null)
			{
				OriginalOID = Source.OriginalOID;
				this.Source = Source.Source;
			}
		}

		public bool EqualsTo(TElOCSPResponse Other)
		{
			return Other != null && SBBufferUtils.__Global.CompareContent(FData, Other.FData);
		}

		/// <summary>Index of the single response for Certificate (by serial; with Issuer also by the issuer key hash), or -1.</summary>
		/// <summary>FindResponse for a certificate known by its CMS signer identifier (serial number), issued by Issuer (SBCMS' validation data).</summary>
		public int FindResponse(SBPKCS7Utils.TElPKCS7Issuer Signer, TElX509Certificate Issuer)
		{
			for (int i = 0; i < FResponses.Count; i++)
			{
				TElOCSPSingleResponse r = FResponses[i];
				if (!SBBufferUtils.__Global.CompareContent(r.SerialNumber, Signer.SerialNumber))
					continue;
				if (Issuer != null)
				{
					// Only the issuer key hash of the CertID is compared (it depends on Issuer alone).
					byte[] nameHash = null, keyHash = null;
					__Global.GetOCSPCertID(Issuer, Issuer, SBConstants.__Global.GetHashAlgorithmByOID(r.HashAlgorithmOID), ref nameHash, ref keyHash);
					if (!SBBufferUtils.__Global.CompareContent(keyHash, r.IssuerKeyHash))
						continue;
				}
				return i;
			}
			return -1;
		}

		public int FindResponse(TElX509Certificate Certificate, TElX509Certificate Issuer)
		{
			for (int i = 0; i < FResponses.Count; i++)
			{
				TElOCSPSingleResponse r = FResponses[i];
				if (!SBBufferUtils.__Global.CompareContent(r.SerialNumber, Certificate.SerialNumber))
					continue;
				if (Issuer != null)
				{
					byte[] nameHash = null, keyHash = null;
					__Global.GetOCSPCertID(Certificate, Issuer, SBConstants.__Global.GetHashAlgorithmByOID(r.HashAlgorithmOID), ref nameHash, ref keyHash);
					if (!SBBufferUtils.__Global.CompareContent(keyHash, r.IssuerKeyHash))
						continue;
				}
				return i;
			}
			return -1;
		}

		/// <summary>The hash of the response's DER: the whole OCSPResponse, or with Basic the BasicOCSPResponse (ATS hash index).</summary>
		public byte[] GetOCSPResponseHash(int HashAlgorithm, bool Basic)
		{
			byte[] data = Basic ? FBasic : FData;
			SBHashFunction.TElHashFunction hf = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			hf.Update(data, 0, data == null ? 0 : data.Length);
			return hf.Finish();
		}

		/// <summary>Checks the response signature with CACertificate's key, else with the included certificate the responder id names.</summary>
		public SBPKICommon.TSBCMSSignatureValidity Validate(TElX509Certificate CACertificate)
		{
			if (FTBS == null)
				return SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure;
			TElX509Certificate signer = CACertificate;
			if (signer == null)
			{
				for (int i = 0; i < FCertificates.Count && signer == null; i++)
					if (FResponderID.Name.Count > 0 ? SBRDN.__Global.CompareRDN(FCertificates[i].SubjectRDN, FResponderID.Name)
						: SBBufferUtils.__Global.CompareContent(SBOCSPServer.__Global.publicKeyHash(FCertificates[i]), FResponderID.SHA1KeyHash))
						signer = FCertificates[i];
				if (signer == null)
					return SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound;
			}
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
			SBPublicKeyCrypto.TElPublicKeyCrypto crypto = factory.CreateInstance(SignatureAlgorithm);
			if (crypto == null)
				return SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure;
			crypto.InputIsHash = false;
			crypto.KeyMaterial = signer.KeyMaterial;
			SBPublicKeyCrypto.TSBPublicKeyVerificationResult res = crypto.VerifyDetached(FTBS, 0, FTBS.Length, FSignature, 0, FSignature.Length);
			return res == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess ? SBPKICommon.TSBCMSSignatureValidity.csvValid : SBPKICommon.TSBCMSSignatureValidity.csvInvalid;
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
	}
}
