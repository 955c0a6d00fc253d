/*
 * Wraps one timestamp token so it can be loaded, checked against the object it stamps, and
 * rebuilt. Load parses the signed-data message, unwrapping a two-part outer SEQUENCE if needed. It
 * copies the message's certificates, CRLs, OCSP responses and signers into the object's own
 * stores, and has FInfo parse the token's timestamp info. Validate rebuilds the expected message
 * imprint from FSubject and compares it with the imprint stored in FInfo. UpdateCMS writes the
 * edited stores and signers back into the encoded message held in FCMS.
 */
using System;

using SBUtils;

using SBCustomCertStorage;


using SBCRL;

using SBTypes;

using SBBaseClasses;

using SBCRLStorage;


using SBOCSPStorage;

using SBPKCS7;

using SBHashFunction;

using SBASN1;

using SBASN1Tree;

using SBCMSUtils;

using SBPKCS7Utils;

using SBPKCS10;

using SBX509;

using SBConstants;







using SBRIPEMD;

using SBSHA2;

using SBCryptoProv;

using SBStrUtils;

using SBTSPClient;

using SBTSPCommon;



using System.Runtime.CompilerServices;

using SBLists;





using SBBufferUtils;

using SBPKICommon;


using SBOCSPCommon;


using static SBUtils.__Global;

using static SBBufferUtils.__Global;

using static SBConstants.__Global;

using static SBPKCS7Utils.__Global;

namespace SBCMS
{
	[PopulateAsyncMethods(true)]
	public class TElCMSTimestamp : TSBDisposableBase
	{
		
		/// <summary>
		/// Encoded timestamp bytes, either as passed to the loading constructor (possibly still
		/// wrapped) or as last rebuilt by UpdateCMS.
		/// </summary>
		protected internal byte[] FCMS;
		
		/// <summary>
		/// Encapsulated content of the signed-data message; Validate hashes it when another
		/// timestamp has this one as its subject.
		/// </summary>
		protected internal byte[] FTSTInfo;
		
		/// <summary>
		/// The stamped object; Validate handles TElCMSSignature, TElCMSTimestamp and
		/// TElSignedCMSMessage subjects.
		/// </summary>
		protected internal object FSubject;
		
		protected internal TElCustomCertStorage FCertificates;
		
		protected internal TElMemoryCRLStorage FCRLs;
		
		protected internal TElOCSPResponseStorage FOCSPResponses;
		
		protected internal ArrayList FSignatures;
		
		protected internal TElClientTSPInfo FInfo;
		
		protected internal TSBCMSTimestampType FTimestampType;
		
		protected internal bool FUseCachedDigests;
		
		protected internal bool FNew;
		
		/// <summary>
		/// Set to true only by UpdateCMS and reset to false by Load.
		/// </summary>
		protected internal bool FUpdated;
		
		/// <summary>
		/// Set to empty on each Validate and filled only when a legacy imprint variant matched.
		/// </summary>
		protected internal string FDigestCalcType;
		
		protected internal TSBCMSAdvancedSignatureValidity FLastValidationResult;
		
		/// <summary>
		/// These three validator fields are only stored and returned through their properties.
		/// </summary>
		protected internal TSBCertificateValidity FValLastValidity;
		
		protected internal int FValLastReason;
		
		protected internal string FValLastLog;
		
		protected internal void BeforeSave()
		{
			
		}
		
		/// <summary>
		/// Returns a copy, so callers cannot alter FCMS through the result.
		/// </summary>
		protected internal byte[] Save()
		{
			byte[] Result = CloneArray(FCMS);
			return Result;
		}
		
		/// <summary>
		/// Tries Value as a signed-data message first; a nonzero status from LoadFromBuffer
		/// triggers the unwrap below.
		/// </summary>
		protected internal void Load(byte[] Value)
		{
			int ind = 0;
			
			TElCMSTimestamp This = this;
			
			byte[] newVal = EmptyArray();
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				msg.NoOuterContentInfo = false;
				msg.ContentType = TSBPKCS7ContentType.ctSignedData;
				
				ind = msg.LoadFromBuffer(Value);
				if(ind != 0)
				{
					TElASN1ConstrainedTag itag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						// Tag 48 is a constructed SEQUENCE, so this accepts exactly one outer
						// SEQUENCE holding two SEQUENCEs and reloads only the second as the
						// message.
						if(itag.LoadFromBuffer(Value) && (itag.Count == 1) && (itag.GetField(0).CheckType(48, true)))
						{
							TElASN1ConstrainedTag ptag = itag.GetField(0) as TElASN1ConstrainedTag;
							if((ptag.Count == 2) && (ptag.GetField(0).CheckType(48, true)) && (ptag.GetField(1).CheckType(48, true)))
							{
								ind = 0;
								// The first call leaves the needed length in ind, SetLength sizes
								// the buffer, and the second call writes the encoded field into
								// it.
								ptag.GetField(1).SaveToBuffer(ref newVal, 0, ref ind);
								SetLength(ref newVal, ind);
								ptag.GetField(1).SaveToBuffer(ref newVal, 0, ref ind);
								SetLength(ref newVal, ind);
								ind = msg.LoadFromBuffer(newVal);
							}
						}
					}
					finally
					{
						object tempObject5;
						tempObject5 = itag;
						FreeAndNil(ref tempObject5);
						itag = (TElASN1ConstrainedTag)tempObject5;
					}
					// Reached either when the outer shape did not match (ind keeps the first
					// nonzero status) or when the inner reload also failed.
					if(ind != 0)
					{
						throw new EElCMSError(9230, ind, "Invalid TSP CMS (error {0})", ind);
					}
				}
				else
				{
					// When no unwrap was needed, newVal still has to hold the bytes so ReadTSTInfo
					// below parses the same data in both cases.
					newVal = CloneArray(Value, 0, Value != null ? Value.Length : 0);
				}
				FCertificates.Clear();
				msg.SignedData.Certificates.ExportTo(FCertificates);
				FCRLs.Clear();
				msg.SignedData.CRLs.ExportTo(FCRLs);
				FOCSPResponses.Clear();
				msg.SignedData.OCSPs.ExportTo(FOCSPResponses);
				{
					// Wraps each signer of the message in a TElCMSSignature owned by this object;
					// the signers are appended to FSignatures.
					int stop1 = msg.SignedData.SignerCount - 1;
					ind = 0;
					if(ind <= stop1)
					{
						stop1 = stop1 + 1;
						do
						{
							TElCMSSignature newSig = new TElCMSSignature(this, msg.SignedData.get_Signers(ind));
							FSignatures.Add(newSig);
							ind = ind + 1;
						}
						while(!(ind == stop1));
					}
				}
				FTSTInfo = msg.SignedData.Content;
				// newVal is passed with NoOuterContentInfo false, so FInfo parses the unwrapped
				// token rather than the outer wrapper.
				This.ReadTSTInfo(newVal, false);
				FUpdated = false;
			}
			finally
			{
				object tempObject6;
				tempObject6 = msg;
				FreeAndNil(ref tempObject6);
				msg = (TElPKCS7Message)tempObject6;
				ReleaseArray(ref newVal);
			}
		}
		
		/// <summary>
		/// Frees every signature object before emptying the list, since the list itself does not
		/// own them.
		/// </summary>
		protected internal void ClearSignatures()
		{
			{
				int tempForVar7 = FSignatures.Count - 1;
				int i = 0;
				if(i <= tempForVar7)
				{
					do
					{
						(FSignatures[i] as TElCMSSignature).Free();
						i++;
					}
					while(!(i == tempForVar7 + 1));
				}
			}
			FSignatures.Clear();
		}
		
		/// <summary>
		/// Any nonzero parse status from FInfo becomes error 9230, the same code Load uses for an
		/// unreadable message.
		/// </summary>
		protected internal void ReadTSTInfo(byte[] Value, bool NoOuterContentInfo)
		{
			int st = FInfo.ParseCMS(Value, NoOuterContentInfo);
			if(st != 0)
			{
				throw new EElCMSError(9230, st, "Invalid TSP CMS (error {0})", st);
			}
		}
		
		/// <summary>
		/// Hashes a whole buffer in one Update; a null Data is hashed as zero bytes.
		/// </summary>
		protected internal byte[] CalculateDigest(byte[] AlgID, byte[] Data)
		{
			TElHashFunction hf = new TElHashFunction(AlgID, (TElCustomCryptoProvider)null);
			try
			{
				hf.Update(Data, 0, Data != null ? Data.Length : 0);
				return hf.Finish();
			}
			finally
			{
				object tempObject8;
				tempObject8 = hf;
				FreeAndNil(ref tempObject8);
				hf = (TElHashFunction)tempObject8;
			}
		}
		
		/// <summary>
		/// Streams Data through the hash in 64 KiB chunks read at offset ptr, so large content is
		/// not loaded at once; for a Size of 150000 the reads return 65536, 65536 and 18928 bytes.
		/// </summary>
		protected internal byte[] CalculateDigest(byte[] AlgID, TElCMSContent Data)
		{
			byte[] Buf = null;
			SetLength(ref Buf, 65536);
			long ptr = 0;
			int cnt = 0;
			TElHashFunction hf = new TElHashFunction(AlgID, (TElCustomCryptoProvider)null);
			try
			{
				while(ptr < Data.Size)
				{
					cnt = Data.Read(ref Buf, 0, Buf != null ? Buf.Length : 0, ptr);
					hf.Update(Buf, 0, cnt);
					ptr = ptr + cnt;
					// A zero-byte read before Size is reached would otherwise loop forever, so it
					// is reported as truncated data.
					if(cnt == 0)
					{
						throw new EElCMSError(9281, "Unexpected end of data");
					}
				}
				return hf.Finish();
			}
			finally
			{
				object tempObject10;
				tempObject10 = hf;
				FreeAndNil(ref tempObject10);
				hf = (TElHashFunction)tempObject10;
				ReleaseArray(ref Buf);
			}
		}
		
		protected internal int GetSignatureCount()
		{
			int Result = FSignatures.Count;
			return Result;
		}
		
		public TElCMSSignature GetSignature(int Index)
		{
			// The as cast yields null for a list entry of another type; an out-of-range Index
			// throws from ArrayList.
			TElCMSSignature Result = FSignatures[Index] as TElCMSSignature;
			return Result;
		}
		
		/// <summary>
		/// Creates an empty timestamp for Subject with no encoded data; FCMS stays empty until it
		/// is set from loaded data or rebuilt.
		/// </summary>
		public TElCMSTimestamp(object Subject) : base()
		{
			FCMS = EmptyArray();
			FSubject = Subject;
			FCertificates = new TElMemoryCertStorage(null);
			FCRLs = new TElMemoryCRLStorage();
			FOCSPResponses = new TElOCSPResponseStorage();
			FSignatures = new ArrayList();
			FInfo = new TElClientTSPInfo();
			FTimestampType = TSBCMSTimestampType.cvtGeneric;
			FUseCachedDigests = false;
			FNew = false;
			FUpdated = false;
			FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;
			FValLastValidity = TSBCertificateValidity.cvChainUnvalidated;
			FValLastReason = 0;
			FValLastLog = "";
		}
		
		/// <summary>
		/// The stores and FInfo must exist before Load runs, because Load clears and fills them;
		/// FCMS keeps Data exactly as given, wrapper included.
		/// </summary>
		public TElCMSTimestamp(object Subject, byte[] Data) : base()
		{
			TElCMSTimestamp This = this;
			FCertificates = new TElMemoryCertStorage(null);
			FCRLs = new TElMemoryCRLStorage();
			FOCSPResponses = new TElOCSPResponseStorage();
			FSignatures = new ArrayList();
			FInfo = new TElClientTSPInfo();
			{
				This.Load(Data);
				FCMS = CloneArray(Data);
				FSubject = Subject;
				FTimestampType = TSBCMSTimestampType.cvtGeneric;
				FUseCachedDigests = false;
				FNew = false;
				FUpdated = false;
				FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvUnknown;
				FValLastValidity = TSBCertificateValidity.cvChainUnvalidated;
				FValLastReason = 0;
				FValLastLog = "";
			}
		}
		
		/// <summary>
		/// Signatures are freed first because they were created with this object as their owner;
		/// then the stores, the info and the byte arrays are released.
		/// </summary>
		public override void Destroy()
		{
			TElCMSTimestamp This = this;
			This.ClearSignatures();
			object tempObject11;
			tempObject11 = FInfo;
			FreeAndNil(ref tempObject11);
			FInfo = (TElClientTSPInfo)tempObject11;
			tempObject11 = FSignatures;
			FreeAndNil(ref tempObject11);
			FSignatures = (ArrayList)tempObject11;
			tempObject11 = FCertificates;
			FreeAndNil(ref tempObject11);
			FCertificates = (TElCustomCertStorage)tempObject11;
			tempObject11 = FCRLs;
			FreeAndNil(ref tempObject11);
			FCRLs = (TElMemoryCRLStorage)tempObject11;
			tempObject11 = FOCSPResponses;
			FreeAndNil(ref tempObject11);
			FOCSPResponses = (TElOCSPResponseStorage)tempObject11;
			ReleaseArrays(ref FCMS, ref FTSTInfo);
			FSubject = null;
			FCertificates = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Returns true when the hash in FInfo's message imprint equals one of the digests rebuilt
		/// from FSubject; FDigestCalcType records when a legacy form matched.
		/// </summary>
		public bool Validate()
		{
			TElCMSTimestamp This = this;
			
			byte[] Cert = EmptyArray();
			TElASN1ConstrainedTag itag = null;
			byte[] AlgOID = null;
			byte[] Params = null;
			byte[] Digest = null;
			byte[] CertVal = EmptyArray();
			byte[] Content = null;
			byte[] NextTSTInfoDigest = null;
			int ind = 0;
			object dg = null;
			byte[] AttrValue = null;
			bool T3 = false;
			bool Result = false;
			int si = -1;
			try
			{
				Content = CloneArray(FInfo.MessageImprint);
				itag = TElASN1ConstrainedTag.CreateInstance();
				if(!(itag.LoadFromBuffer(Content)))
				{
					throw new EElCMSError(9231, "Invalid message imprint");
				}
				// The imprint must be one SEQUENCE holding an algorithm identifier SEQUENCE and an
				// OCTET STRING (tag 4); any other shape is error 9231.
				if((itag.Count != 1) || (!(itag.GetField(0).CheckType(48, true))))
				{
					throw new EElCMSError(9231, "Invalid message imprint");
				}
				dg = itag.GetField(0);
				TElASN1ConstrainedTag itag2 = dg as TElASN1ConstrainedTag;
				if((itag2.Count != 2) || (!(itag2.GetField(0).CheckType(48, true))) || (!(itag2.GetField(1).CheckType(4, false))))
				{
					throw new EElCMSError(9231, "Invalid message imprint");
				}
				if(ProcessAlgorithmIdentifier(itag2.GetField(0), ref AlgOID, ref Params, false) != 0)
				{
					throw new EElCMSError(9231, "Invalid message imprint");
				}
				// Despite its name, Cert holds the hash value taken from the imprint, which is
				// compared with the rebuilt digests at the end.
				Cert = (itag2.GetField(1) as TElASN1SimpleTag).Content;
				if(FSubject is TElCMSSignature)
				{
					// A generic timestamp on a signature covers the signer's encrypted digest,
					// that is, the signature value.
					if(This.TimestampType == TSBCMSTimestampType.cvtGeneric)
					{
						Digest = This.CalculateDigest(AlgOID, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
					}
					else if(This.TimestampType == TSBCMSTimestampType.cvtContent)
					{
						// Climbs through nested signatures via their FSubject until it reaches the
						// signed message whose content was stamped; a subject of any other kind
						// ends the climb with error 9251.
						dg = FSubject;
						while(!(dg is TElSignedCMSMessage))
						{
							if(dg is TElCMSSignature)
							{
								dg = (dg as TElCMSSignature).FSubject;
							}
							else
							{
								dg = null;
							}
							if(dg == null)
							{
								break;
							}
						}
						if(dg == null)
						{
							throw new EElCMSError(9251, "No signed data found");
						}
						// When the content is itself a precomputed hash (1 to 511 bytes) and the
						// signature's digest algorithm matches the imprint's, those bytes are used
						// directly as the digest.
						if(((dg as TElSignedCMSMessage).FContent.ContentIsHash == true) && ((dg as TElSignedCMSMessage).FContent.Size) > 0 && ((dg as TElSignedCMSMessage).FContent.Size) < 512 && ((FSubject as TElCMSSignature).DigestAlgorithm == GetAlgorithmByOID(AlgOID, false)))
						{
							SetLength(ref Digest, ((int)((dg as TElSignedCMSMessage).FContent.Size)));
							(dg as TElSignedCMSMessage).FContent.Read(ref Digest, 0, Digest != null ? Digest.Length : 0, 0);
						}
						else
						{
							Digest = (dg as TElSignedCMSMessage).FContentHash.GetHash(GetAlgorithmByOID(AlgOID, false));
						}
						// An empty cached hash means none was stored for this algorithm, so the
						// content is hashed and the result is cached for later calls.
						if((Digest != null ? Digest.Length : 0) == 0)
						{
							Digest = This.CalculateDigest(AlgOID, (dg as TElSignedCMSMessage).FContent);
							if((Digest != null ? Digest.Length : 0) > 0)
							{
								(dg as TElSignedCMSMessage).FContentHash.SetHash(GetAlgorithmByOID(AlgOID, false), Digest);
							}
						}
					}
					else
					{
						{
							// Finds this timestamp's position among the subject's validation
							// timestamps; si stays -1 if it is absent.
							int stop2 = (FSubject as TElCMSSignature).ValidationTimestampCount - 1;
							ind = 0;
							if(ind <= stop2)
							{
								stop2 = stop2 + 1;
								do
								{
									if((FSubject as TElCMSSignature).get_ValidationTimestamps(ind) == This)
									{
										si = ind;
										break;
									}
									ind = ind + 1;
								}
								while(!(ind == stop2));
							}
						}
						T3 = false;
						// For an archive-v3 timestamp, the first signature of that timestamp is
						// searched for a hash-index attribute (v1, v2 or v3); its first value and
						// whether it is v3 are passed to the imprint calculation.
						if((This.TimestampType == TSBCMSTimestampType.cvtArchive3) && (si >= 0) && ((FSubject as TElCMSSignature).get_ValidationTimestamps(si).SignatureCount > 0))
						{
							{
								int stop3 = (FSubject as TElCMSSignature).get_ValidationTimestamps(si)[0].FCustomUnsignedAttributes.Count - 1;
								ind = 0;
								if(ind <= stop3)
								{
									stop3 = stop3 + 1;
									do
									{
										if(CompareContent((FSubject as TElCMSSignature).get_ValidationTimestamps(si)[0].FCustomUnsignedAttributes[ind], SB_OID_ATSHASHINDEX) || CompareContent((FSubject as TElCMSSignature).get_ValidationTimestamps(si)[0].FCustomUnsignedAttributes[ind], SB_OID_ATSHASHINDEXV2) || CompareContent((FSubject as TElCMSSignature).get_ValidationTimestamps(si)[0].FCustomUnsignedAttributes[ind], SB_OID_ATSHASHINDEXV3))
										{
											AttrValue = CloneArray((FSubject as TElCMSSignature).get_ValidationTimestamps(si)[0].FCustomUnsignedAttributes.get_Values(ind)[0]);
											T3 = CompareContent((FSubject as TElCMSSignature).get_ValidationTimestamps(si)[0].FCustomUnsignedAttributes[ind], SB_OID_ATSHASHINDEXV3);
											break;
										}
										ind = ind + 1;
									}
									while(!(ind == stop3));
								}
							}
						}
						// Besides the main digest, this call may fill CertVal and
						// NextTSTInfoDigest with alternative imprints, which are tried below if
						// the main one fails.
						Digest = (FSubject as TElCMSSignature).CalculateValidationTimestampImprint(This.TimestampType, GetAlgorithmByOID(AlgOID, false), si, (FSubject as TElCMSSignature).FLiberalMode, ref CertVal, ref NextTSTInfoDigest, This.Info.Time, ref AttrValue, T3);
					}
				}
				else if(FSubject is TElCMSTimestamp)
				{
					Digest = This.CalculateDigest(AlgOID, (FSubject as TElCMSTimestamp).FTSTInfo);
				}
				else if(FSubject is TElSignedCMSMessage)
				{
					// Cached hashes are used only when UseCachedDigests is set; otherwise Digest
					// is emptied so the content is hashed again and the cache refreshed.
					if(FUseCachedDigests)
					{
						Digest = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(GetAlgorithmByOID(AlgOID, false));
					}
					else
					{
						SetLength(ref Digest, 0);
					}
					if((Digest != null ? Digest.Length : 0) == 0)
					{
						Digest = This.CalculateDigest(AlgOID, (FSubject as TElSignedCMSMessage).FContent);
						if((Digest != null ? Digest.Length : 0) > 0)
						{
							(FSubject as TElSignedCMSMessage).FContentHash.SetHash(GetAlgorithmByOID(AlgOID, false), Digest);
						}
					}
				}
				FDigestCalcType = "";
				// The length check comes before CompareContent, so digests of different sizes
				// never match.
				Result = ((Cert != null ? Cert.Length : 0) == (Digest != null ? Digest.Length : 0)) && CompareContent(Cert, Digest);
				// Falls back to the two legacy variants in turn, recording which one matched so
				// callers can tell a legacy match from a regular one.
				if((!Result) && ((CertVal != null ? CertVal.Length : 0) > 0))
				{
					Result = ((Cert != null ? Cert.Length : 0) == (CertVal != null ? CertVal.Length : 0)) && CompareContent(Cert, CertVal);
					if(Result)
					{
						FDigestCalcType = "Legacy (RFC5126, P6), T1";
					}
				}
				if((!Result) && ((NextTSTInfoDigest != null ? NextTSTInfoDigest.Length : 0) > 0))
				{
					Result = ((Cert != null ? Cert.Length : 0) == (NextTSTInfoDigest != null ? NextTSTInfoDigest.Length : 0)) && CompareContent(Cert, NextTSTInfoDigest);
					if(Result)
					{
						FDigestCalcType = "Legacy (RFC5126, P6), T2";
					}
				}
			}
			finally
			{
				object tempObject13;
				tempObject13 = itag;
				FreeAndNil(ref tempObject13);
				itag = (TElASN1ConstrainedTag)tempObject13;
				ReleaseArrays(ref AlgOID, ref Params, ref Cert, ref Digest, ref CertVal, ref NextTSTInfoDigest, ref AttrValue);
				ReleaseArray(ref Content);
			}
			return Result;
		}
		
		/// <summary>
		/// Rebuilds FCMS from the current stores and signatures; it parses FCMS in the same way as
		/// Load, including the unwrap of an outer two-part SEQUENCE.
		/// </summary>
		public void UpdateCMS()
		{
			byte[] tag = null;
			byte[] Source = CloneArray(FCMS);
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				msg.NoOuterContentInfo = false;
				msg.ContentType = TSBPKCS7ContentType.ctSignedData;
				int ind = msg.LoadFromBuffer(Source);
				if(ind != 0)
				{
					TElASN1ConstrainedTag itag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						if(itag.LoadFromBuffer(Source) && (itag.Count == 1) && (itag.GetField(0).CheckType(48, true)))
						{
							TElASN1ConstrainedTag ptag = itag.GetField(0) as TElASN1ConstrainedTag;
							if((ptag.Count == 2) && (ptag.GetField(0).CheckType(48, true)) && (ptag.GetField(1).CheckType(48, true)))
							{
								ind = 0;
								ptag.GetField(1).SaveToBuffer(ref tag, 0, ref ind);
								SetLength(ref tag, ind);
								ptag.GetField(1).SaveToBuffer(ref tag, 0, ref ind);
								SetLength(ref tag, ind);
								ind = msg.LoadFromBuffer(tag);
							}
						}
					}
					finally
					{
						object tempObject15;
						tempObject15 = itag;
						FreeAndNil(ref tempObject15);
						itag = (TElASN1ConstrainedTag)tempObject15;
					}
					if(ind != 0)
					{
						throw new EElCMSError(9230, ind, "Invalid TSP CMS (error {0})", ind);
					}
				}
				// Signers are matched to FSignatures by position, so a differing count cannot be
				// merged and is error 9285.
				if(msg.SignedData.SignerCount != FSignatures.Count)
				{
					throw new EElCMSError(9285, "Inconsistent timestamp state");
				}
				// The message's certificate, CRL and OCSP lists are replaced wholesale by the
				// contents of this object's stores.
				msg.SignedData.Certificates.Clear();
				msg.SignedData.CRLs.Clear();
				msg.SignedData.OCSPs.Clear();
				FCertificates.ExportTo(msg.SignedData.Certificates);
				FCRLs.ExportTo(msg.SignedData.CRLs);
				FOCSPResponses.ExportTo(msg.SignedData.OCSPs);
				{
					int stop4 = msg.SignedData.SignerCount - 1;
					ind = 0;
					if(ind <= stop4)
					{
						stop4 = stop4 + 1;
						do
						{
							TElCMSSignature sig = FSignatures[ind] as TElCMSSignature;
							sig.BeforeSave();
							// Both attribute lists are emptied before Assign copies the
							// signature's current signer, after BeforeSave has prepared it, into
							// the message.
							msg.SignedData.get_Signers(ind).AuthenticatedAttributes.Count = 0;
							msg.SignedData.get_Signers(ind).UbribemexatedAttributes.Count = 0;
							msg.SignedData.get_Signers(ind).Assign(sig.FPKCS7Signer);
							ind = ind + 1;
						}
						while(!(ind == stop4));
					}
				}
				ind = 0;
				ReleaseArray(ref Source);
				// Same two-pass save as in Load: the first call sizes the buffer and the second
				// must succeed or error 9286 is raised.
				msg.SaveToBuffer(ref Source, ref ind);
				SetLength(ref Source, ind);
				if(!(msg.SaveToBuffer(ref Source, ref ind)))
				{
					throw new EElCMSError(9286, "Internal error");
				}
				SetLength(ref Source, ind);
				// If FCMS was wrapped, the rebuilt value now holds only the inner signed-data
				// message, since that is what msg was loaded from.
				FCMS = CloneArray(Source);
				FUpdated = true;
			}
			finally
			{
				object tempObject16;
				tempObject16 = msg;
				FreeAndNil(ref tempObject16);
				msg = (TElPKCS7Message)tempObject16;
				ReleaseArray(ref tag);
				ReleaseArray(ref Source);
			}
		}
		
		public TElCustomCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}
		public TElMemoryCRLStorage CRLs
		{
			get
			{
				return FCRLs;
			}
		}
		public TElOCSPResponseStorage OCSPResponses
		{
			get
			{
				return FOCSPResponses;
			}
		}
		[IndexerName("Signatures")]
		public TElCMSSignature this[int Index]
		{
			get
			{
				TElCMSTimestamp This = this;
				return This.GetSignature(Index);
			}
		}

		public int SignatureCount
		{
			get
			{
				TElCMSTimestamp This = this;
				return This.GetSignatureCount();
			}
		}
		
		public TElClientTSPInfo Info
		{
			get
			{
				return FInfo;
			}
		}

		public TSBCMSTimestampType TimestampType
		{
			get
			{
				return FTimestampType;
			}
		}

		public bool UseCachedDigests
		{
			get
			{
				return FUseCachedDigests;
			}
			set
			{
				FUseCachedDigests = value;
			}
		}

		public string DigestCalcType
		{
			get
			{
				return FDigestCalcType;
			}
		}

		/// <summary>
		/// Returns the internal array itself, unlike Save, which returns a copy.
		/// </summary>
		public byte[] CMS
		{
			get
			{
				return FCMS;
			}
		}

		public TSBCMSAdvancedSignatureValidity LastValidationResult
		{
			get
			{
				return FLastValidationResult;
			}
			set
			{
				FLastValidationResult = value;
			}
		}

		public TSBCertificateValidity LastValidatorValidity
		{
			get
			{
				return FValLastValidity;
			}
			set
			{
				FValLastValidity = value;
			}
		}

		public int LastValidatorReason
		{
			get
			{
				return FValLastReason;
			}
			set
			{
				FValLastReason = value;
			}
		}

		public string LastValidatorLog
		{
			get
			{
				return FValLastLog;
			}
			set
			{
				FValLastLog = value;
			}
		}
	}
}
