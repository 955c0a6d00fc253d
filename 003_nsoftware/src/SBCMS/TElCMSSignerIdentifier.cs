/*
 * Reads and writes the ASN.1 structure that identifies a signing certificate by a hash of its
 * encoding, optionally with issuer name and serial number, and checks a certificate against it.
 * FSignerIdentifierType selects the layout: sitESSCertID holds only a bare hash value,
 * sitESSCertIDV2 an optional algorithm identifier plus the hash, and any other type a hash
 * structure handled by TElCMSHash. Load and Save both branch on that type, so it must be set
 * before loading. Import fills every field from a certificate, and Corresponds recomputes the hash
 * over a certificate's encoding and compares it.
 */
using System;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using SBX509Ext;
using SBRDN;
using SBX509;
using SBConstants;
using SBHashFunction;
using SBPKCS7Utils;

namespace SBCMS
{
	public class TElCMSSignerIdentifier : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCMSHash FHash;
		
		protected internal TElGeneralNames FIssuer;
		
		protected internal byte[] FSerialNumber;
		
		protected internal TSBCMSSignerIdentifierType FSignerIdentifierType;
		
		protected internal void Load(byte[] Value)
		{
			TElASN1ConstrainedTag OuterTag = null;
			OuterTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Value must decode to exactly one SEQUENCE (tag 48) holding one to three fields;
				// anything else raises the same invalid-identifier error.
				if (!OuterTag.LoadFromBuffer(Value))
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}
				if ((OuterTag.Count != 1) || (!OuterTag.GetField(0).CheckType(48, true)))
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}
				TElASN1ConstrainedTag Tag = TElASN1CustomTag.op_Implicit(OuterTag.GetField(0));
				if ((Tag.Count < 1) || (Tag.Count > 3))
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}
				// XIdx counts the fields used by the hash part, so the optional issuer/serial
				// structure is looked for at index XIdx.
				int XIdx = 0;
				if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID)
				{
					if (Tag.GetField(0).CheckType(4, false))
					{
						FHash.FHashValue = TElASN1CustomTag.op_Implicit(Tag.GetField(0)).Content;
					}
					else
					{
						throw new EElCMSError(9222, "Invalid signer identifier");
					}
					// A bare hash in this layout is always taken as algorithm 28929, the only one
					// Import accepts for sitESSCertID.
					FHash.FHashAlgorithm = 28929;
					XIdx++;
				}
				else
				{
					if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertIDV2)
					{
						if (Tag.GetField(0).CheckType(48, true))
						{
							System.Byte[] Oid = null;
							System.Byte[] Parameters = null;
							int ErrorCode = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(0), ref Oid, ref Parameters, false);
							try
							{
								if (ErrorCode != 0)
								{
									throw new EElCMSError(9223, ErrorCode, "PKCS7 read error {0}", ErrorCode);
								}
								FHash.FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Oid);
								// When the lookup yields 32767 because the OID is not a plain hash
								// OID, the OID is tried as a signature algorithm and that
								// algorithm's hash is used.
								if (FHash.FHashAlgorithm == 32767)
								{
									FHash.FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByOID(Oid));
								}
								FHash.FHashAlgorithmParams = SBBufferUtils.__Global.CloneArray(Parameters);
								if (Tag.GetField(1).CheckType(4, false))
								{
									FHash.FHashValue = TElASN1CustomTag.op_Implicit(Tag.GetField(1)).Content;
								}
								else
								{
									throw new EElCMSError(9222, "Invalid signer identifier");
								}
								XIdx += 2;
							}
							finally
							{
								SBUtils.__Global.ReleaseArrays(ref Oid, ref Parameters);
							}
						}
						else if (Tag.GetField(0).CheckType(4, false))
						{
							// Without an algorithm identifier the V2 layout assumes 28932. Save
							// relies on this to leave the identifier out again.
							FHash.FHashValue = TElASN1CustomTag.op_Implicit(Tag.GetField(0)).Content;
							FHash.FHashAlgorithm = 28932;
							XIdx++;
						}
						else
						{
							throw new EElCMSError(9222, "Invalid signer identifier");
						}
					}
					else
					{
						// Other types accept either a full hash SEQUENCE, parsed by
						// FHash.LoadFromTag, or a bare octet string taken as 28929.
						if (Tag.GetField(0).CheckType(48, true))
						{
							FHash.LoadFromTag(TElASN1CustomTag.op_Implicit(Tag.GetField(0)));
						}
						else if (Tag.GetField(0).CheckType(4, false))
						{
							FHash.FHashValue = TElASN1CustomTag.op_Implicit(Tag.GetField(0)).Content;
							FHash.FHashAlgorithm = 28929;
						}
						else
						{
							throw new EElCMSError(9222, "Invalid signer identifier");
						}
						XIdx++;
					}
				}
				// The issuer/serial field is read only when it is the last field. A SEQUENCE not
				// shaped as a name SEQUENCE plus an INTEGER is skipped silently, leaving FIssuer
				// and FSerialNumber as they were.
				if (Tag.Count == (XIdx + 1))
				{
					if (!Tag.GetField(XIdx).CheckType(48, true))
					{
						throw new EElCMSError(9222, "Invalid signer identifier");
					}
					TElASN1ConstrainedTag IassnTag = TElASN1CustomTag.op_Implicit(Tag.GetField(XIdx));
					if ((IassnTag.Count == 2) && IassnTag.GetField(0).CheckType(48, true) && IassnTag.GetField(1).CheckType(2, false))
					{
						TElASN1ConstrainedTag IssuerTag = TElASN1CustomTag.op_Implicit(IassnTag.GetField(0));
						TElASN1SimpleTag SassnTag = TElASN1CustomTag.op_Implicit(IassnTag.GetField(1));
						FIssuer.LoadFromTag(IssuerTag, false);
						FSerialNumber = SassnTag.Content;
					}
				}
			}
			finally
			{
				object outerTagObj = OuterTag;
				SBUtils.__Global.FreeAndNil(ref outerTagObj);
				OuterTag = (TElASN1ConstrainedTag) (outerTagObj);
			}
			return;
		}
		
		protected internal byte[] Save()
		{
			TElASN1ConstrainedTag OuterTag = TElASN1ConstrainedTag.CreateInstance();
			byte[] result = default(byte[]);
			try
			{
				OuterTag.TagId = 48;
				if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID)
				{
					// ESSCertID can only be written for algorithm 28929 with a 20-byte value;
					// anything else, including a null hash, throws.
					if ((FHash.FHashAlgorithm != 28929) || (((FHash.FHashValue != null) ? FHash.FHashValue.Length : 0) != 20))
					{
						throw new EElCMSError(9225, "Invalid hash value");
					}
					TElASN1SimpleTag Tag = TElASN1CustomTag.op_Implicit(OuterTag.GetField(OuterTag.AddField(false)));
					Tag.TagId = 4;
					Tag.Content = FHash.FHashValue;
				}
				else
				{
					TElASN1ConstrainedTag Tag;
					if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertIDV2)
					{
						// The algorithm identifier is written only for algorithms other than
						// 28932, matching Load, which assumes 28932 when the identifier is absent.
						if (FHash.FHashAlgorithm != 28932)
						{
							Tag = TElASN1CustomTag.op_Implicit(OuterTag.GetField(OuterTag.AddField(true)));
							SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Tag, SBConstants.__Global.GetOIDByHashAlgorithm(FHash.FHashAlgorithm), FHash.FHashAlgorithmParams, 0, true);
						}
						TElASN1SimpleTag SimpTag = TElASN1CustomTag.op_Implicit(OuterTag.GetField(OuterTag.AddField(false)));
						SimpTag.TagId = 4;
						SimpTag.Content = FHash.FHashValue;
					}
					else
					{
						Tag = TElASN1CustomTag.op_Implicit(OuterTag.GetField(OuterTag.AddField(true)));
						Tag.TagId = 48;
						FHash.SaveToTag(Tag);
					}
				}
				// Issuer and serial are written only when at least one issuer name exists, and the
				// serial is written as stored even if it is empty.
				if (FIssuer.Count > 0)
				{
					TElASN1ConstrainedTag ConstrTag = TElASN1CustomTag.op_Implicit(OuterTag.GetField(OuterTag.AddField(true)));
					ConstrTag.TagId = 48;
					TElASN1ConstrainedTag Tag = TElASN1CustomTag.op_Implicit(ConstrTag.GetField(ConstrTag.AddField(true)));
					TElASN1SimpleTag SimpTag = TElASN1CustomTag.op_Implicit(ConstrTag.GetField(ConstrTag.AddField(false)));
					FIssuer.SaveToTag(Tag);
					SimpTag.TagId = 2;
					SimpTag.Content = FSerialNumber;
				}
				// Two passes: the first call, made with an empty buffer, sets tmpLongint; the
				// buffer is sized to that value; the second call fills it.
				int tmpLongint = 0;
				OuterTag.SaveToBuffer(ref result, ref tmpLongint);
				SBUtils.__Global.SetLength(ref result, tmpLongint);
				OuterTag.SaveToBuffer(ref result, ref tmpLongint);
				SBUtils.__Global.SetLength(ref result, tmpLongint);
			}
			finally
			{
				object outerTagObj = OuterTag;
				SBUtils.__Global.FreeAndNil(ref outerTagObj);
				OuterTag = (TElASN1ConstrainedTag) (outerTagObj);
			}
			return result;
		}
		
		public TElCMSSignerIdentifier()
		{
			FIssuer = new TElGeneralNames();
			FHash = new TElCMSHash();
			// Clear sets the type to sitESSCertID, so a new identifier starts in the layout that
			// Import limits to algorithm 28929.
			Clear();
		}
		
		public override void Destroy()
		{
			// FreeAndNil needs an object-typed ref argument, hence the local and the cast back.
			object issuerObj = FIssuer;
			SBUtils.__Global.FreeAndNil(ref issuerObj);
			FIssuer = (TElGeneralNames) (issuerObj);
			object hashObj = FHash;
			SBUtils.__Global.FreeAndNil(ref hashObj);
			FHash = (TElCMSHash) (hashObj);
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			base.Destroy();
		}
		
		public void Import(TElX509Certificate Cert, int HashAlgorithm = 28929)
		{
			int len;
			byte[] buf = null;
			// This check runs before any field changes, so a rejected call leaves the identifier
			// as it was.
			if ((FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID) && (HashAlgorithm != 28929))
			{
				throw new EElCMSError(9248, "ESSCertID type supports only SHA1 hash algorithm");
			}
			try
			{
				FSerialNumber = SBX509.__Global.GetOriginalSerialNumber(Cert);
				FIssuer.Clear();
				// Replaces any previous issuer names with a single directory name copied from the
				// certificate's issuer.
				FIssuer.Add();
				FIssuer[0].NameType = TSBGeneralName.gnDirectoryName;
				FIssuer[0].DirectoryName.Assign(Cert.IssuerRDN);
				FHash.HashAlgorithm = HashAlgorithm;
				len = 0;
				// Same two-pass sizing as in Save. The finished encoding of the whole certificate
				// is what gets hashed.
				Cert.SaveToBuffer(ref buf, ref len);
				SBUtils.__Global.SetLength(ref buf, len);
				Cert.SaveToBuffer(ref buf, ref len);
				SBUtils.__Global.SetLength(ref buf, len);
				byte[] hash;
				TElHashFunction hashFunction = new TElHashFunction(FHash.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null);
				try
				{
					hashFunction.Update(buf, 0, len);
					hash = hashFunction.Finish();
				}
				finally
				{
					object hashFunctionObj = hashFunction;
					SBUtils.__Global.FreeAndNil(ref hashFunctionObj);
					hashFunction = (TElHashFunction) (hashFunctionObj);
				}
				FHash.FHashValue = hash;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}
			return;
		}
		
		public void Clear()
		{
			FHash.Clear();
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FIssuer.Clear();
			FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
		}
		
		public bool Corresponds(TElX509Certificate Cert)
		{
			System.Byte[] buf = null;
			int len;
			TElHashFunction hashFunction;
			System.Byte[] calculatedHash = default(System.Byte[]);
			bool result = false;
			// Serial and issuer are compared only when present, so an identifier holding just a
			// hash matches on the hash alone. The first mismatch returns false without hashing.
			if ((((FSerialNumber != null) ? FSerialNumber.Length : 0) > 0) && (!SBBufferUtils.__Global.CompareContent(FSerialNumber, SBX509.__Global.GetOriginalSerialNumber(Cert))))
			{
				return result;
			}
			if ((FIssuer.Count > 0) && (!SBRDN.__Global.CompareRDN(FIssuer[0].DirectoryName, Cert.IssuerRDN)))
			{
				return result;
			}
			try
			{
				len = 0;
				Cert.SaveToBuffer(ref buf, ref len);
				SBUtils.__Global.SetLength(ref buf, len);
				Cert.SaveToBuffer(ref buf, ref len);
				SBUtils.__Global.SetLength(ref buf, len);
				// The hash is recomputed over the whole encoded certificate with
				// FHash.HashAlgorithm and compared byte for byte with the stored value.
				hashFunction = new TElHashFunction(FHash.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null);
				try
				{
					hashFunction.Update(buf, 0, len);
					calculatedHash = hashFunction.Finish();
				}
				finally
				{
					object hashFunctionObj = hashFunction;
					SBUtils.__Global.FreeAndNil(ref hashFunctionObj);
					hashFunction = (TElHashFunction) (hashFunctionObj);
				}
				result = SBBufferUtils.__Global.CompareContent(calculatedHash, FHash.FHashValue);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
				SBUtils.__Global.ReleaseArray(ref calculatedHash);
			}
			return result;
		}
		
		public TElCMSHash Hash
		{
			get
			{
				return FHash;
			}
		}

		public TElGeneralNames Issuer
		{
			get
			{
				return FIssuer;
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
		}

		public TSBCMSSignerIdentifierType SignerIdentifierType
		{
			get
			{
				return FSignerIdentifierType;
			}
			set
			{
				FSignerIdentifierType = value;
			}
		}
	}
}
