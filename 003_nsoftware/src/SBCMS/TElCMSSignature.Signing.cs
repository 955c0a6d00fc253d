// Absent from the first commit: members of TElCMSSignature its other partial files call, written from those
// callers. InternalSign follows the first-commit InitiateAsyncSignPKCS1 (the same steps, signing at once instead of
// making a deferred request); SaveUnsignedAttributes mirrors the reader AdjustSignerInfo.
using System;
using SBASN1Tree;
using SBPKCS7;
using SBPKCS7Utils;
using SBX509;

namespace SBCMS
{
	public partial class TElCMSSignature
	{
		protected internal void InternalSign(TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain, bool Remote, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param)
		{
			// A countersignature can only be made once the signature it covers is signed.
			if (FSubject is TElCMSSignature && (FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned)
				throw new EElCMSError(9251, "No signed data found");
			IElPKCS7SignedDataCommon signedData = GetSignedData();
			if (signedData != null && Cert != null)
			{
				// The signing certificate is added only with option bit 16, chain certificates always.
				if ((16 & SigningOptions) == 16 && signedData.GetCertificates().IndexOf(Cert) < 0)
					signedData.GetCertificates().Add(Cert, true);
				if (Chain != null)
				{
					for (int i = 0; i < Chain.Count; i++)
						if (signedData.GetCertificates().IndexOf(Chain[i]) < 0)
							signedData.GetCertificates().Add(Chain[i], true);
				}
			}
			if (Cert != null && (32 & SigningOptions) == 32)
			{
				FSigningCertificate.Clear();
				AddSigningCertificateAttribute(Cert);
			}
			AdjustAttributes();
			SBDC.TElDCAsyncState state = null;
			SignSubject(Cert, Remote, SignCallback, ExternalHashCalculation, Param, false, null, null, ref state);
			FState = TSBCMSSignatureState.cssSigned;
		}

		/// <summary>The signed message this signature belongs to (through countersignatures and timestamps), or null.</summary>
		protected internal TElSignedCMSMessage GetMessage()
		{
			object owner = FSubject;
			while (owner != null)
			{
				if (owner is TElSignedCMSMessage)
					return (TElSignedCMSMessage)owner;
				if (owner is TElCMSSignature)
					owner = (owner as TElCMSSignature).FSubject;
				else if (owner is TElCMSTimestamp)
					owner = (owner as TElCMSTimestamp).FSubject;
				else
					return null;
			}
			return null;
		}

		protected internal IElPKCS7SignedDataCommon GetSignedData()
		{
			TElSignedCMSMessage msg = GetMessage();
			if (msg == null || msg.FMessage == null)
				return null;
			return msg.FMessage.SignedData;
		}

		/// <summary>Writes this signature's unsigned attributes into its signer (countersignatures first prepare their own).</summary>
		protected internal void BeforeSave()
		{
			if (!FPreserveUnsignedAttributes)
				SaveUnsignedAttributes(FPKCS7Signer.UbribemexatedAttributes);
		}

		static void AddAttribute(TElPKCS7Attributes Attrs, byte[] OID, byte[] Value)
		{
			int index = Attrs.Count;
			Attrs.Count = index + 1;
			Attrs[index] = OID;
			Attrs.get_Values(index).Clear();
			Attrs.get_Values(index).Add(Value);
		}

		protected internal void SaveUnsignedAttributes(TElPKCS7Attributes Attrs)
		{
			Attrs.Count = 0;
			if (CountersignatureCount > 0)
			{
				int index = Attrs.Count;
				Attrs.Count = index + 1;
				Attrs[index] = SBMessages.__Global.SB_OID_COUNTER_SIGNATURE;
				Attrs.get_Values(index).Clear();
				for (int i = 0; i < CountersignatureCount; i++)
				{
					TElCMSSignature cs = (TElCMSSignature)FCountersignatures[i];
					cs.BeforeSave();
					Attrs.get_Values(index).Add(cs.Save());
				}
			}
			for (int i = 0; i < TimestampCount; i++)
			{
				get_Timestamps(i).BeforeSave();
				AddAttribute(Attrs, SBMessages.__Global.SB_OID_TIMESTAMP_TOKEN, get_Timestamps(i).Save());
			}
			if (FCertificateRefs.Included)
				AddAttribute(Attrs, SBConstants.__Global.SB_OID_CERTIFICATE_REFS, FCertificateRefs.GetValue());
			if (FRevocationRefs.Included)
				AddAttribute(Attrs, SBConstants.__Global.SB_OID_REVOCATION_REFS, FRevocationRefs.GetValue());
			if (FCertificateValues.Count > 0)
				AddAttribute(Attrs, SBConstants.__Global.SB_OID_CERTIFICATE_VALUES, SaveCertValuesAttribute(FCertificateValues));
			if (FRevocationValues.Included)
				AddAttribute(Attrs, SBConstants.__Global.SB_OID_REVOCATION_VALUES, FRevocationValues.GetValue());
			for (int i = 0; i < ValidationTimestampCount; i++)
			{
				TElCMSTimestamp ts = get_ValidationTimestamps(i);
				byte[] oid;
				switch (ts.TimestampType)
				{
					case TSBCMSTimestampType.cvtESC: oid = SBConstants.__Global.SB_OID_ESCTIMESTAMP; break;
					case TSBCMSTimestampType.cvtCertsAndCRLs: oid = SBConstants.__Global.SB_OID_CERTCRLTIMESTAMP; break;
					case TSBCMSTimestampType.cvtArchive: oid = SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP; break;
					case TSBCMSTimestampType.cvtArchive2: oid = SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP2; break;
					case TSBCMSTimestampType.cvtArchive3: oid = SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP3; break;
					default: continue;
				}
				ts.BeforeSave();
				AddAttribute(Attrs, oid, ts.Save());
			}
			int first = Attrs.Count;
			Attrs.Count = first + FCustomUnsignedAttributes.Count;
			for (int i = 0; i < FCustomUnsignedAttributes.Count; i++)
			{
				Attrs[first + i] = FCustomUnsignedAttributes[i];
				Attrs.get_Values(first + i).Clear();
				for (int j = 0; j < FCustomUnsignedAttributes.get_Values(i).Count; j++)
					Attrs.get_Values(first + i).Add(FCustomUnsignedAttributes.get_Values(i)[j]);
			}
		}

		/// <summary>certificate-values: SEQUENCE OF Certificate.</summary>
		protected internal byte[] SaveCertValuesAttribute(SBCustomCertStorage.TElCustomCertStorage Certificates)
		{
			byte[] content = SBUtils.__Global.EmptyArray();
			for (int i = 0; i < Certificates.Count; i++)
				content = SBBufferUtils.__Global.SBConcatArrays(content, Certificates[i].CertificateBinary);
			return SBASN1.__Global.WritePrimitive(48, content);
		}

		/// <summary>Identifies the signer by Cert: issuer and serial number, or its subject key identifier.</summary>
		protected internal void AdjustIssuerFields(TElX509Certificate Cert)
		{
			if (Cert == null)
				return;
			TElPKCS7Issuer issuer = FPKCS7Signer.Issuer;
			if (issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier && (Cert.Extensions.Included & 2) == 2)
			{
				issuer.SubjectKeyIdentifier = Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier;
				FPKCS7Signer.Version = 3;
			}
			else
			{
				issuer.Issuer.Assign(Cert.IssuerRDN);
				issuer.SerialNumber = Cert.SerialNumber;
				issuer.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
				FPKCS7Signer.Version = 1;
			}
		}

		/// <summary>
		/// The ESS signing-certificate attribute for Cert: version 2 with the fingerprint algorithm, or version 1 (SHA-1) when
		/// that algorithm is SHA-1 and option bit 128 (force version 2) is clear.
		/// </summary>
		protected internal void AddSigningCertificateAttribute(TElX509Certificate Cert)
		{
			bool v2 = (128 & SigningOptions) == 128 || FFingerprintAlgorithm != SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			FSigningCertificate.SigningCertificateType = v2 ? TSBCMSSigningCertificateType.sctESSSigningCertificateV2 : TSBCMSSigningCertificateType.sctESSSigningCertificate;
			int index = FSigningCertificate.AddCertID();
			if (v2)
				FSigningCertificate.GetCertID(index).SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
			FSigningCertificate.GetCertID(index).Import(Cert, v2 ? FFingerprintAlgorithm : SBConstants.__Global.SB_ALGORITHM_DGST_SHA1);
			FSigningCertificate.Included = true;
			FSigningCertificate.Signed = true;
		}

		internal static void NotifyItemValidation(ref ValidationContext Context, TSBCMSItemType ItemType, object Item, ref bool Valid)
		{
			RaiseItemValidated(ref Context, ItemType, Item, ref Valid);
		}

		/// <summary>The digest of the message content with the signer's digest algorithm. In AuthenticodeMode the content is
		/// held as its whole DER element (PKCS#7 v1.5 content of type ANY) and, as PKCS#7 digests content octets, the element's
		/// value is hashed without its tag and length.</summary>
		protected internal byte[] CalculateDigest(TElCMSContent Data)
		{
			SBHashFunction.TElHashFunction hf = new SBHashFunction.TElHashFunction(FPKCS7Signer.DigestAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				if (FAuthenticodeMode && Data != null && Data.Size > 2)
				{
					byte[] buf = new byte[Data.Size];
					Data.Read(ref buf, 0, buf.Length, 0);
					int header = (buf[1] & 0x80) == 0 ? 2 : 2 + (buf[1] & 0x7F);
					hf.Update(buf, header, buf.Length - header);
				}
				else
					AddToDigest(hf, Data, false);
				return hf.Finish();
			}
			finally
			{
				object o = hf;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>
		/// Feeds the content to Func in 64 KiB parts, reporting progress. The content is hashed as it is held; the meaning of
		/// the third argument (the caller's signing option 16384) is not known from the code, and it does not change the input.
		/// </summary>
		protected internal void AddToDigest(SBHashFunction.TElHashFunction Func, TElCMSContent Data, bool Option)
		{
			if (Data == null)
				return;
			byte[] buf = new byte[65536];
			long size = Data.Size;
			long ptr = 0;
			if (!DoProgress(size, 0L))
				RaiseCancelledByUserException();
			while (ptr < size)
			{
				int cnt = Data.Read(ref buf, 0, buf.Length, ptr);
				if (cnt == 0)
					throw new EElCMSError(9229, "Content is truncated");
				Func.Update(buf, 0, cnt);
				ptr += cnt;
				if (!DoProgress(size, ptr))
					RaiseCancelledByUserException();
			}
		}

		/// <summary>Raises OnProgress; false when the handler cancels.</summary>
		protected internal bool DoProgress(long Total, long Current)
		{
			bool cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref cancel);
			return !cancel;
		}

		protected internal void RaiseCancelledByUserException()
		{
			throw new EElCMSError(9268, "Cancelled by user");
		}
	}
}
