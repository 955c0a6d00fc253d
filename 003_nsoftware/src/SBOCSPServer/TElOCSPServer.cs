// Absent from the first commit, written from its callers (the OCSPManager engine Core/OCSPManager2.cs, which
// answers its own request to make a self-signed response): the OCSP responder. ProcessRequest reads an RFC 6960 OCSPRequest,
// asks OnCertificateCheck for each certificate id, and writes a BasicOCSPResponse signed with the first certificate of
// SigningCertStorage that has a private key (the unit's __Global writers and CalculateSignature).
using System;
using System.Formats.Asn1;
using SBX509;

namespace SBOCSPServer
{
	public class TElOCSPServer : SBOCSPCommon.TElOCSPClass
	{
		/// <summary>SBOCSPCommon.ritName (responder by name) or ritKeyHash.</summary>
		public short ResponderIdType = SBOCSPCommon.__Global.ritName;
		/// <summary>The SB_CERT_ALGORITHM_* to sign with; unknown: SHA-256 with the signing key's algorithm.</summary>
		public int SignatureAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
		public DateTime ProducedAt = SBDateUtils.__Global.EmptyDateTime();
		public int IssuerHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		protected internal SBOCSPCommon.TSBCertificateOCSPCheckEvent FOnCertificateCheck;

		public event SBOCSPCommon.TSBCertificateOCSPCheckEvent OnCertificateCheck
		{
			add { FOnCertificateCheck = Delegate.Combine(FOnCertificateCheck, value) as SBOCSPCommon.TSBCertificateOCSPCheckEvent; }
			remove { FOnCertificateCheck = Delegate.Remove(FOnCertificateCheck, value) as SBOCSPCommon.TSBCertificateOCSPCheckEvent; }
		}

		public TElOCSPServer(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}

		// The OCSP server engine (Core.OcspServerComponent): made without an owner, tagged with the HTTP connection it
		// answers; ProduceBasicRespOnly: the reply is the BasicOCSPResponse itself, not wrapped in an OCSPResponse.
		public TElOCSPServer() : this(null)
		{
		}

		public long ConnectionId;
		public bool ProduceBasicRespOnly;

		static byte[] Seq(byte[][] Elements)
		{
			return SBASN1.__Global.WriteArraySequence(System.Array.FindAll(Elements, e => e != null));
		}

		static byte[] WriteTime(DateTime T)
		{
			return SBASN1.__Global.WritePrimitive(0x18, System.Text.Encoding.ASCII.GetBytes(T.ToString("yyyyMMddHHmmss") + "Z"));
		}

		/// <summary>Answers Request in Reply (a DER OCSPResponse); returns 0 or an SB_OCSP_ERROR_* code (Reply then carries the error status).</summary>
		public int ProcessRequest(byte[] Request, ref byte[] Reply)
		{
			System.Collections.Generic.List<byte[]> ids = new System.Collections.Generic.List<byte[]>();
			byte[] nonce = null;
			try
			{
				AsnReader tbs = new AsnReader(Request, AsnEncodingRules.DER).ReadSequence().ReadSequence();
				Asn1Tag t0 = new Asn1Tag(TagClass.ContextSpecific, 0, true), t1 = new Asn1Tag(TagClass.ContextSpecific, 1, true);
				if (tbs.PeekTag().HasSameClassAndValue(t0)) tbs.ReadEncodedValue();
				if (tbs.PeekTag().HasSameClassAndValue(t1)) tbs.ReadEncodedValue();
				AsnReader list = tbs.ReadSequence();
				while (list.HasData)
				{
					AsnReader req = list.ReadSequence();
					ids.Add(req.ReadEncodedValue().ToArray());
				}
				if (tbs.HasData)
				{
					AsnReader exts = tbs.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 2, true)).ReadSequence();
					while (exts.HasData)
					{
						AsnReader ext = exts.ReadSequence();
						string oid = ext.ReadObjectIdentifier();
						if (ext.PeekTag().HasSameClassAndValue(Asn1Tag.Boolean)) ext.ReadBoolean();
						byte[] value = ext.ReadOctetString();
						if (oid == "1.3.6.1.5.5.7.48.1.2") nonce = value;
					}
				}
			}
			catch (Exception E) when (E is AsnContentException || E is ArgumentException)
			{
				Reply = __Global.WriteResponse(SBOCSPCommon.__Global.oseMalformedRequest, null);
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_WRONG_DATA;
			}
			if (ids.Count == 0)
			{
				Reply = __Global.WriteResponse(SBOCSPCommon.__Global.oseMalformedRequest, null);
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_PARAMETERS;
			}
			if (FOnCertificateCheck == null)
			{
				Reply = __Global.WriteResponse(SBOCSPCommon.__Global.oseInternalError, null);
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_EVENT_HANDLER;
			}
			TElX509Certificate signer = null;
			for (int i = 0; FSigningCertStorage != null && i < FSigningCertStorage.Count && signer == null; i++)
				if (FSigningCertStorage[i].PrivateKeyExists)
					signer = FSigningCertStorage[i];
			if (signer == null)
			{
				Reply = __Global.WriteResponse(SBOCSPCommon.__Global.oseInternalError, null);
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_CERTIFICATES;
			}
			DateTime now = ProducedAt != SBDateUtils.__Global.EmptyDateTime() ? ProducedAt : DateTime.UtcNow;
			byte[][] singles = new byte[ids.Count][];
			for (int i = 0; i < ids.Count; i++)
			{
				AsnReader id = new AsnReader(ids[i], AsnEncodingRules.DER).ReadSequence();
				byte[] hashOid = SBStrUtils.__Global.StrToOID(id.ReadSequence().ReadObjectIdentifier());
				byte[] nameHash = id.ReadOctetString(), keyHash = id.ReadOctetString(), serial = id.ReadIntegerBytes().ToArray();
				short status = SBOCSPCommon.__Global.csUnknown;
				int reason = 0;
				DateTime revoked = SBDateUtils.__Global.EmptyDateTime(), thisUpdate = revoked, nextUpdate = revoked;
				FOnCertificateCheck(this, hashOid, nameHash, keyHash, serial, ref status, ref reason, ref revoked, ref thisUpdate, ref nextUpdate);
				byte[] st;
				if (status == SBOCSPCommon.__Global.csRevoked)
					st = SBASN1.__Global.WritePrimitive(0xA1, Concat(WriteTime(revoked), reason != 0
						? SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteInteger(SBOCSPCommon.__Global.ReasonFlagToEnum(reason), 10)) : null));
				else
					st = SBASN1.__Global.WritePrimitive((byte)(status == SBOCSPCommon.__Global.csGood ? 0x80 : 0x82), new byte[0]);
				singles[i] = Seq(new byte[][] { ids[i], st,
					WriteTime(thisUpdate != SBDateUtils.__Global.EmptyDateTime() ? thisUpdate : now),
					nextUpdate != SBDateUtils.__Global.EmptyDateTime() ? SBASN1.__Global.WriteExplicit(WriteTime(nextUpdate)) : null });
			}
			byte[] responderId = ResponderIdType == SBOCSPCommon.__Global.ritName
				? SBASN1.__Global.WritePrimitive(0xA1, __Global.WriteName(signer.SubjectRDN))
				: SBASN1.__Global.WritePrimitive(0xA2, SBASN1.__Global.WriteOctetString(__Global.publicKeyHash(signer)));
			byte[] tbsData = Seq(new byte[][] { responderId, WriteTime(now), SBASN1.__Global.WriteArraySequence(singles),
				nonce != null ? SBASN1.__Global.WritePrimitive(0xA1, __Global.WriteNonce(nonce)) : null });
			int sigAlg = SignatureAlgorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN ? SignatureAlgorithm
				: SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(signer.PublicKeyAlgorithm, SBConstants.__Global.SB_ALGORITHM_DGST_SHA256);
			byte[] signature = __Global.CalculateSignature(tbsData, sigAlg, signer);
			if (signature == null || signature.Length == 0)
			{
				Reply = __Global.WriteResponse(SBOCSPCommon.__Global.oseInternalError, null);
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_UNSUPPORTED_ALGORITHM;
			}
			byte[] certs = null;
			if (FIncludeCertificates)
			{
				byte[][] ders = new byte[FSigningCertStorage.Count][];
				for (int i = 0; i < ders.Length; i++)
					FSigningCertStorage[i].SaveToBuffer(out ders[i]);
				certs = SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteArraySequence(ders));
			}
			byte[] basic = Seq(new byte[][] { tbsData,
				__Global.WriteHashAlgorithm(SBConstants.__Global.GetOIDBySigAlgorithm(sigAlg), signer.KeyMaterial), SBASN1.__Global.WriteBitString(signature), certs });
			Reply = ProduceBasicRespOnly ? basic : __Global.WriteResponse(SBOCSPCommon.__Global.oseSuccessful, basic);
			return 0;
		}

		static byte[] Concat(byte[] A, byte[] B)
		{
			byte[] r = new byte[A.Length + (B == null ? 0 : B.Length)];
			A.CopyTo(r, 0);
			if (B != null) B.CopyTo(r, A.Length);
			return r;
		}
	}
}
