/*
 * Checks a decoded ATS hash index against the contents of a signed CMS message, and finds a
 * signer's certificate in a certificate storage. VerifyAtsHashIndex hashes the message's
 * certificates, CRLs and OCSP responses and the signer's unsigned attributes with the algorithm
 * named in the index. It requires each hash listed in the index to appear among them, reusing one
 * list across the three checks and clearing it between them. The structs group values passed
 * between signature operations; AtsHashState is passed by reference into ComputeHash.
 */
using System;
using SBPKCS7;

namespace SBCMS
{
    public partial class TElCMSSignature : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Returns true only when every hash in the index is found; message items that the index
		/// does not list never cause failure. Any exception, including a failure to load the index,
		/// is caught and yields false.
		/// </summary>
		internal static bool VerifyAtsHashIndex(ref AtsHashState State, TElSignedCMSMessage Msg, TElPKCS7Signer Signer, byte[] ATSHashIndexValue)
		{
			int i, j;
			byte[] tmp_bytes;
			byte[] p;
			TElATSHashIndexProcessor SigITem;
			SBLists.TElByteArrayList n;
			object tempobj;
			bool result;
			result = false;
			try
			{
				SigITem = new TElATSHashIndexProcessor();
				n = new SBLists.TElByteArrayList();
				try
				{
					// A null index value is loaded with length 0.
					SigITem.Load(ATSHashIndexValue, 0, ATSHashIndexValue == null ? 0 : ATSHashIndexValue.Length);
					for (i = 0; i <= Msg.Certificates.Count - 1; i++)
					{
						tmp_bytes = Msg.Certificates[i].GetCertificateHash(SigITem.HashAlgorithm);
						n.Add(tmp_bytes);
					}
					for (i = 0; i <= SigITem.GetCertHashesCount() - 1; i++)
					{
						if (n.IndexOf(SigITem.GetCertHash(i)) < 0)
						{
							result = false;
							return result;
						}
					}
					n.Clear();
					for (i = 0; i <= Msg.CRLs.Count - 1; i++)
					{
						tmp_bytes = Msg.CRLs[i].GetCRLHash(SigITem.HashAlgorithm);
						n.Add(tmp_bytes);
					}
					// Each OCSP response contributes two hashes, computed with the flag false and
					// true, so an index entry matching either form passes.
					for (i = 0; i <= Msg.OCSPResponses.Count - 1; i++)
					{
						tmp_bytes = Msg.OCSPResponses[i].GetOCSPResponseHash(SigITem.HashAlgorithm, false);
						n.Add(tmp_bytes);
						tmp_bytes = Msg.OCSPResponses[i].GetOCSPResponseHash(SigITem.HashAlgorithm, true);
						n.Add(tmp_bytes);
					}
					for (i = 0; i <= SigITem.GetRevInfoHashesCount() - 1; i++)
					{
						if (n.IndexOf(SigITem.GetRevInfoHash(i)) < 0)
						{
							result = false;
							return result;
						}
					}
					n.Clear();
					State.TmpAttrs = new SBPKCS7Utils.TElPKCS7Attributes();
					try
					{
						// The hashing works on a copy in State.TmpAttrs, which the finally below
						// frees even when a hash computation throws.
						Signer.UbribemexatedAttributes.Copy(State.TmpAttrs);
						// Without the V3 flag, each attribute is hashed as its whole raw encoded
						// sequence. With it, each value is hashed separately, so an attribute with
						// three values adds three hashes.
						if (!State.ATSHashIndexV3)
						{
							State.TmpAttrs.RecalculateRawAttributeSequences();
							for (i = 0; i <= State.TmpAttrs.Count - 1; i++)
							{
								tmp_bytes = ComputeHash(ref State, State.TmpAttrs.get_RawAttributeSequences(i), 0, State.TmpAttrs.get_RawAttributeSequences(i) == null ? 0 : State.TmpAttrs.get_RawAttributeSequences(i).Length, SigITem.HashAlgorithm);
								n.Add(tmp_bytes);
							}
						}
						else
						{
							for (i = 0; i <= State.TmpAttrs.Count - 1; i++)
							{
								for (j = 0; j <= State.TmpAttrs.get_Values(i).Count - 1; j++)
								{
									// The hashed bytes are an OBJECT IDENTIFIER (tag 6) header
									// sized to the attribute's type bytes, those bytes, and then
									// one value.
									p = SBBufferUtils.__Global.SBConcatArrays(SBASN1Tree.__Global.ASN1WriteTagAndLength(6, State.TmpAttrs[i] == null ? 0 : State.TmpAttrs[i].Length), State.TmpAttrs[i], State.TmpAttrs.get_Values(i)[j]);
									tmp_bytes = ComputeHash(ref State, p, 0, p == null ? 0 : p.Length, SigITem.HashAlgorithm);
									n.Add(tmp_bytes);
								}
							}
						}
					}
					finally
					{
						tempobj = State.TmpAttrs;
						SBUtils.__Global.FreeAndNil(ref tempobj);
						State.TmpAttrs = (SBPKCS7Utils.TElPKCS7Attributes)tempobj;
					}
					for (i = 0; i <= SigITem.GetAttributeHashesCount() - 1; i++)
					{
						if (n.IndexOf(SigITem.GetAttributeHash(i)) < 0)
						{
							result = false;
							return result;
						}
					}
					result = true;
				}
				finally
				{
					tempobj = SigITem;
					SBUtils.__Global.FreeAndNil(ref tempobj);
					SigITem = (TElATSHashIndexProcessor)tempobj;
					tempobj = n;
					SBUtils.__Global.FreeAndNil(ref tempobj);
					n = (SBLists.TElByteArrayList)tempobj;
				}
			}
			catch (Exception )
			{
			}
			return result;
		}
		
		/// <summary>
		/// Returns the first certificate in St matching the signer's identifier, or null when St is
		/// null or nothing matches. It matches on issuer and serial number when the signer is
		/// identified that way, and otherwise on subject key identifier.
		/// </summary>
		internal SBX509.TElX509Certificate FindSignerCertificate(SBCustomCertStorage.TElCustomCertStorage St)
		{
			SBCustomCertStorage.TElCertificateLookup Lookup;
			int i;
			object tempobj;
			SBX509.TElX509Certificate result;
			result = null;
			if (St == null)
				return result;
			Lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
			try
			{
				Lookup.Options = 2;
				// Signing option bit 1024 adds option flag 4 to the lookup.
				if ((FSigningOptions & 1024) == 1024)
					Lookup.Options |= 4;
				if (FPKCS7Signer.Issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
				{
					Lookup.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
					Lookup.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
					Lookup.Criteria = 1025;
				}
				else
				{
					Lookup.Criteria = 128;
					Lookup.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
				}
				i = St.FindFirst(Lookup);
				// FindFirst gives a negative index when no certificate matches, leaving result
				// null.
				if (i >= 0)
					result = St[i];
			}
			finally
			{
				tempobj = Lookup;
				SBUtils.__Global.FreeAndNil(ref tempobj);
				Lookup = (SBCustomCertStorage.TElCertificateLookup)tempobj;
			}
			return result;
		}
		internal struct SigningParameters
		{
			public TElCMSSignature Owner; 
			public int Alg; 
			public SBPublicKeyCrypto.TElPublicKeyCrypto Crypto; 
			public bool ForcePSS; 
			public SBX509.TElX509Certificate Cert; 
			public byte[] EncDigest;
        }
        internal struct CountState
        {
            public int OldCount; 
			public TElCMSSignature Owner;
		}
		internal struct ValidationContext
        {
			public TSBCMSItemValidatedEvent ItemValidatedHandler; 
			public TElCMSSignature Owner; 
			public TSBCMSCRLNeededEvent CRLNeededHandler; 
            public TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler;
			public SBCertValidator.TElX509CertificateValidator Validator; 
			public short Options; 
			public SBX509.TElX509Certificate Cert; 
			public TSBCMSCertificateTrustedEvent CertTrustHandler; 
			public SBCMSUtils.TSBCMSCertificateNeededEvent CertNeededHandler;
        }
        /// <summary>
        /// Carries the hash functions, algorithm and temporary attribute list between
        /// VerifyAtsHashIndex and ComputeHash. ATSHashIndexV3 selects the per-value attribute
        /// hashing.
        /// </summary>
        internal struct AtsHashState
        {
			public SBHashFunction.TElHashFunction Func; 
			public bool CalcBuggyValue; 
			public SBHashFunction.TElHashFunction BuggyFunc; 
			public int HashAlgorithm; 
			public SBPKCS7Utils.TElPKCS7Attributes TmpAttrs; 
			public TElCMSSignature Owner; 
			public bool ATSHashIndexV3;
		}
	}
}
