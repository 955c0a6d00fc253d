/*
 * Feeds the parts of a JAdES signature into caller-supplied hash functions, and builds the signed
 * data as one buffer. The parts are the encoded protected header, the encoded signature, the
 * signed data and selected etsiU entries of the unprotected header. The signed data is either the
 * payload, a block of HTTP header lines, or a sequence of objects obtained through events. The
 * hash functions are only updated here, so starting and finishing each hash is left to the caller.
 * Other methods turn certificates, CRLs and OCSP responses into etsi parameters that are appended
 * to the unprotected header. Certificate validation runs against cached and collected PKI material
 * and merges whatever the validator used back into those caches. When UseFeedObjectEvent is off,
 * hashing through FeedSignedData yields the same digest as hashing the buffer from
 * BuildSignedData, because both take the same bytes in the same order.
 */
using SBCertValidator;
using SBCRLStorage;
using SBCustomCertStorage;
using SBHashFunction;
using SBJAdESCore;
using SBJSON;
using SBOCSPClient;
using SBOCSPStorage;
using SBUtils;
using SBX509;

namespace SBJAdES
{
	public partial class TElJAdESSignatureInfo : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Converts FEncodedHeader to bytes once and updates every hash function in the list with
		/// the same buffer, in list order. An empty list hashes nothing.
		/// </summary>
		internal void FeedProtectedHeader(SBLists.ArrayList HashFuncs)
		{
			byte[] b = SBUtils.__Global.BytesOfString(FEncodedHeader);
			// This loop shape recurs throughout the file. The bound starts at Count - 1, and the
			// body is skipped when that bound is below zero, which means an empty list. Otherwise
			// the bound is raised by one so the do-while visits indices 0 to Count - 1. With three
			// hash functions, the bound 2 becomes 3 and indices 0, 1 and 2 are updated.
			int LcvT1 = 0, LcvT2 = HashFuncs.Count - 1;
			if (LcvT1 <= LcvT2)
			{
				LcvT2++;
				do
				{
					(HashFuncs[LcvT1] as TElHashFunction).Update(b, 0, b == null ? 0 : b.Length);
					LcvT1++;
				} while (LcvT1 != LcvT2);
			}
			// The buffer is released only after every hash function has consumed it.
			SBUtils.__Global.ReleaseArray(ref b);
		}

		/// <summary>
		/// Same as FeedProtectedHeader but for FEncodedSignature. These are the same bytes that
		/// GetEncodedSignatureBytes returns when b64 is true.
		/// </summary>
		internal void FeedSignature(SBLists.ArrayList HashFuncs)
		{
			byte[] b = SBUtils.__Global.BytesOfString(FEncodedSignature);
			int LcvT1 = 0, LcvT2 = HashFuncs.Count - 1;
			if (LcvT1 <= LcvT2)
			{
				LcvT2++;
				do
				{
					(HashFuncs[LcvT1] as TElHashFunction).Update(b, 0, b == null ? 0 : b.Length);
					LcvT1++;
				} while (LcvT1 != LcvT2);
			}
			SBUtils.__Global.ReleaseArray(ref b);
		}

		/// <summary>
		/// Single-hash form of the signed-data feed, choosing its source by ASignedDataType. A
		/// payload is hashed directly and HTTP headers are hashed as formatted by
		/// FormatHTTPHeaders. Any other type is treated as a list of objects named by
		/// ASignedData.Params, and b64 is passed through to each source.
		/// </summary>
		internal void FeedSignedData(TElHashFunction HashFunc, TSBJAdESSignedDataType ASignedDataType, TElJAdESSigData ASignedData, bool b64)
		{
			TElJAdESSignatureInfo ths = this;
			byte[] b;
			string s;
			int LcvT3;
			int LcvT4;
			if (ASignedDataType == TSBJAdESSignedDataType.jasdtPayload)
			{
				// When FOwnerSignature is set, the data being signed is that signature's encoded
				// bytes, not the owner's payload.
				if (FOwnerSignature != null)
				{
					b = FOwnerSignature.GetEncodedSignatureBytes(b64);
				}
				else
				{
					b = FOwner.GetEncodedPayloadBytes(b64);
				}
				
				HashFunc.Update(b, 0, b == null ? 0 : b.Length);
				SBUtils.__Global.ReleaseArray(ref b);
			}
			else if (ASignedDataType == TSBJAdESSignedDataType.jasdtHttpHeaders)
			{
				b = ths.FormatHTTPHeaders(ASignedData);
				
				HashFunc.Update(b, 0, b == null ? 0 : b.Length);
				SBUtils.__Global.ReleaseArray(ref b);
			}
			else
			{
				// In event mode the objects are not fetched here. DoFeedObject receives the hash
				// list and does the updating itself, so the single hash function is wrapped in a
				// temporary one-element list.
				if (FOwner.UseFeedObjectEvent)
				{
					SBLists.ArrayList l = new SBLists.ArrayList();
					try
					{
						l.Add(HashFunc);
						
						LcvT4 = ASignedData.Params.Count - 1;
						LcvT3 = 0;
						if (LcvT3 <= LcvT4)
						{
							LcvT4++;
							do
							{
								// ContentTypes may be shorter than Params, and any missing content
								// type is passed as an empty string. For example, with three
								// params and one content type, params 1 and 2 get an empty string.
								if (LcvT3 < ASignedData.ContentTypes.Count)
								{
									s = ASignedData.ContentTypes[LcvT3];
								}
								else
								{
									s = SBStrUtils.__Global.EmptyString;
								}
								
								ths.DoFeedObject(ASignedData.Params[LcvT3], s, b64, l);
								LcvT3++;
							} while (LcvT3 != LcvT4);
						}
					}
					finally
					{
						// The temporary list is released in the finally block even if DoFeedObject
						// throws.
						object obj = l;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}
				else
				{
					
					LcvT4 = ASignedData.Params.Count - 1;
					LcvT3 = 0;
					if (LcvT3 <= LcvT4)
					{
						LcvT4++;
						do
						{
							// b is reset to an empty array before each request. If the handler
							// leaves it unchanged, the object contributes zero bytes rather than
							// the previous object's data.
							b = SBUtils.__Global.EmptyArray();
							if (LcvT3 < ASignedData.ContentTypes.Count)
							{
								s = ASignedData.ContentTypes[LcvT3];
							}
							else
							{
								s = SBStrUtils.__Global.EmptyString;
							}
							
							ths.DoObjectNeeded(ASignedData.Params[LcvT3], s, b64, ref b);
							
							HashFunc.Update(b, 0, b == null ? 0 : b.Length);
							SBUtils.__Global.ReleaseArray(ref b);
							LcvT3++;
						} while (LcvT3 != LcvT4);
					}
				}
			}
		}

		/// <summary>
		/// List form of FeedSignedData with the same three cases. Each chunk of bytes is pushed
		/// into every hash function before the next chunk is produced, and in event mode the
		/// caller's list goes straight to DoFeedObject.
		/// </summary>
		internal void FeedSignedData(SBLists.ArrayList HashFuncs, TSBJAdESSignedDataType ASignedDataType, TElJAdESSigData ASignedData, bool b64)
		{
			TElJAdESSignatureInfo ths = this;
			byte[] b;
			string s;
			int LcvT5, LcvT6, LcvT1;
			if (ASignedDataType == TSBJAdESSignedDataType.jasdtPayload)
			{
				if (FOwnerSignature != null)
				{
					b = FOwnerSignature.GetEncodedSignatureBytes(b64);
				}
				else
				{
					b = FOwner.GetEncodedPayloadBytes(b64);
				}
				
				LcvT6 = HashFuncs.Count - 1;
				LcvT5 = 0;
				if (LcvT5 <= LcvT6)
				{
					LcvT6++;
					do
					{
						(HashFuncs[LcvT5] as TElHashFunction).Update(b, 0, b == null ? 0 : b.Length);
						LcvT5++;
					} while (LcvT5 != LcvT6);
				}
				SBUtils.__Global.ReleaseArray(ref b);
			}
			else if (ASignedDataType == TSBJAdESSignedDataType.jasdtHttpHeaders)
			{
				b = ths.FormatHTTPHeaders(ASignedData);
				
				LcvT6 = HashFuncs.Count - 1;
				LcvT5 = 0;
				if (LcvT5 <= LcvT6)
				{
					LcvT6++;
					do
					{
						(HashFuncs[LcvT5] as TElHashFunction).Update(b, 0, b == null ? 0 : b.Length);
						LcvT5++;
					} while (LcvT5 != LcvT6);
				}
				SBUtils.__Global.ReleaseArray(ref b);
			}
			else if (FOwner.UseFeedObjectEvent)
			{
				
				LcvT6 = ASignedData.Params.Count - 1;
				LcvT5 = 0;
				if (LcvT5 <= LcvT6)
				{
					LcvT6++;
					do
					{
						if (LcvT5 < ASignedData.ContentTypes.Count)
						{
							s = ASignedData.ContentTypes[LcvT5];
						}
						else
						{
							s = SBStrUtils.__Global.EmptyString;
						}
						
						ths.DoFeedObject(ASignedData.Params[LcvT5], s, b64, HashFuncs);
						LcvT5++;
					} while (LcvT5 != LcvT6);
				}
			}
			else
			{
				
				// Objects are requested one at a time in Params order. Each buffer is fed to all
				// hash functions and released before the next object is requested.
				LcvT6 = ASignedData.Params.Count - 1;
				LcvT5 = 0;
				if (LcvT5 <= LcvT6)
				{
					LcvT6++;
					do
					{
						b = SBUtils.__Global.EmptyArray();
						if (LcvT5 < ASignedData.ContentTypes.Count)
						{
							s = ASignedData.ContentTypes[LcvT5];
						}
						else
						{
							s = SBStrUtils.__Global.EmptyString;
						}
						
						ths.DoObjectNeeded(ASignedData.Params[LcvT5], s, b64, ref b);
						
						int LcvT2 = HashFuncs.Count - 1;
						LcvT1 = 0;
						if (LcvT1 <= LcvT2)
						{
							LcvT2++;
							do
							{
								(HashFuncs[LcvT1] as TElHashFunction).Update(b, 0, b == null ? 0 : b.Length);
								LcvT1++;
							} while (LcvT1 != LcvT2);
						}
						SBUtils.__Global.ReleaseArray(ref b);
						LcvT5++;
					} while (LcvT5 != LcvT6);
				}
			}
		}

		/// <summary>
		/// Returns the signed data as one buffer instead of hashing it. Objects always come through
		/// DoObjectNeeded here, never through DoFeedObject. With no params, the object case returns
		/// an empty array.
		/// </summary>
		internal byte[] BuildSignedData(TSBJAdESSignedDataType ASignedDataType, TElJAdESSigData ASignedData, bool b64)
		{
			TElJAdESSignatureInfo ths = this;
			byte[] b, s;
			int LcvT1, LcvT4;
			string LcvT2;
			if (ASignedDataType == TSBJAdESSignedDataType.jasdtPayload)
			{
				if (FOwnerSignature != null)
				{
					s = FOwnerSignature.GetEncodedSignatureBytes(b64);
				}
				else
				{
					s = FOwner.GetEncodedPayloadBytes(b64);
				}
			}
			else if (ASignedDataType == TSBJAdESSignedDataType.jasdtHttpHeaders)
			{
				s = ths.FormatHTTPHeaders(ASignedData);
			}
			else
			{
				s = SBUtils.__Global.EmptyArray();
				
				LcvT4 = ASignedData.Params.Count - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT4)
				{
					LcvT4++;
					do
					{
						b = SBUtils.__Global.EmptyArray();
						if (LcvT1 < ASignedData.ContentTypes.Count)
						{
							LcvT2 = ASignedData.ContentTypes[LcvT1];
						}
						else
						{
							LcvT2 = SBStrUtils.__Global.EmptyString;
						}
						
						ths.DoObjectNeeded(ASignedData.Params[LcvT1], LcvT2, b64, ref b);
						// Objects are joined with no separator. For example, objects with bytes
						// "ab" and "cd" give "abcd", which matches feeding them to a hash one
						// after the other.
						s = SBBufferUtils.__Global.SBConcatArrays(s, b);
						LcvT1++;
					} while (LcvT1 != LcvT4);
				}
			}
			return s;
		}

		/// <summary>
		/// Hashes the string form of entries in the unprotected etsiU array, covering indices 0 to
		/// LastIndex - 1. An absent or empty array returns without hashing anything.
		/// </summary>
		internal void FeedUnsignedData(SBLists.ArrayList HashFuncs, bool AArchive, int LastIndex)
		{
			byte[] b = null;
			SBJSON.TElJsonArray j;
			int LcvT1;
			int LcvT2;
			int LcvT4;
			// This check runs before the array is read, so the error is raised even when etsiU is
			// absent.
			if (FEtsiUClearInstance)
			{
				throw new EElJAdESError(738580, "Failed to add timestamp: no canonicalization method defined");
			}
			j = FUnprotectedHeader.GetArrayIfExists("etsiU");
			if (j == null ? true : j.Length == 0)
			{
				return;
			}
			// A LastIndex of -1, or one past the end, is clamped to the array length. With five
			// entries, -1 or 9 hash all five and 3 hashes indices 0 to 2. A value of 0, or any
			// other negative value, hashes nothing.
			if (LastIndex == -1 ? true : LastIndex > j.Length)
			{
				LastIndex = j.Length;
			}
			if (AArchive)
			{
				LcvT2 = LastIndex - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT2)
				{
					LcvT2++;
					do
					{
						// The entry's string value is converted with BytesOfString, so its stored
						// text form is what gets hashed.
						b = SBUtils.__Global.BytesOfString(j.GetStringValue(LcvT1));
						int LcvT3 = HashFuncs.Count - 1;
						LcvT4 = 0;
						if (LcvT4 <= LcvT3)
						{
							LcvT3++;
							do
							{
								(HashFuncs[LcvT4] as TElHashFunction).Update(b, 0, b == null ? 0 : b.Length);
								LcvT4++;
							} while (LcvT4 != LcvT3);
						}
						LcvT1++;
					} while (LcvT1 != LcvT2);
				}
			}
			else
			{
				LcvT2 = LastIndex - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT2)
				{
					LcvT2++;
					do
					{
						// Without the archive flag, only entries whose parameter object at the
						// same index is a certificate-id list or a revocation-reference list are
						// hashed. This relies on FUnprotectedEtsiParams staying index-aligned with
						// the etsiU array.
						if (FUnprotectedEtsiParams[LcvT1] is TElJAdESCustomCertificateIds || FUnprotectedEtsiParams[LcvT1] is TElJAdESCustomRevocationReferences)
						{
							b = SBUtils.__Global.BytesOfString(j.GetStringValue(LcvT1));
							int LcvT3 = HashFuncs.Count - 1;
							LcvT4 = 0;
							if (LcvT4 <= LcvT3)
							{
								LcvT3++;
								do
								{
									(HashFuncs[LcvT4] as TElHashFunction).Update(b, 0, b == null ? 0 : b.Length);
									LcvT4++;
								} while (LcvT4 != LcvT3);
							}
						}
						LcvT1++;
					} while (LcvT1 != LcvT2);
				}
			}
			SBUtils.__Global.ReleaseArray(ref b);
		}

		/// <summary>
		/// Builds the HTTP header block used as signed data. Each param becomes one line, lines are
		/// joined with CRLF with no trailing CRLF, and the text is UTF-8 encoded. For example,
		/// params "(request-target)" and "Host", with method "GET", target "/a" and a host value
		/// "x", give "get /a\r\nhost: x".
		/// </summary>
		internal byte[] FormatHTTPHeaders(TElJAdESSigData ASignedData)
		{
			byte[] b;
			string s;
			int LcvT1;
			string name;
			SBStringList.TElStringList v;
			int LcvT2;
			int LcvT3;
			int LcvT5;
			s = SBStrUtils.__Global.EmptyString;
			v = new SBStringList.TElStringList();
			try
			{
				LcvT3 = ASignedData.Params.Count - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT3)
				{
					LcvT3++;
					do
					{
						name = ASignedData.Params[LcvT1];
						// The pseudo header "(request-target)", or "(request target)" as written
						// by earlier signatures, becomes the lower-cased method, a space and the target.
						if (name == "(request-target)" || name == "(request target)")
						{
							string v1 = SBStrUtils.__Global.EmptyString, v2 = SBStrUtils.__Global.EmptyString;
							RaiseHTTPRequestTargetNeeded(ref v1, ref v2);
							
							s = s + SBStrUtils.__Global.StringToLower(v1) + " " + v2;
						}
						else
						{
							// The value list is cleared so values from the previous header do not
							// leak into this one.
							v.Clear();
							RaiseHTTPHeaderFieldNeeded(name, v);
							// Only the header name is lower-cased, and the values are kept as
							// returned. A header with no values still yields "name: ".
							s = s + SBStrUtils.__Global.StringToLower(name) + @": ";
							LcvT5 = v.Count - 1;
							LcvT2 = 0;
							if (LcvT2 <= LcvT5)
							{
								LcvT5++;
								do
								{
									s = s + v[LcvT2];
									// Values of a repeated header are joined with ", ". For
									// example, "a" and "b" give "a, b".
									if (LcvT2 < v.Count - 1)
									{
										s = s + ", ";
									}
									LcvT2++;
								} while (LcvT2 != LcvT5);
							}
						}
						// CRLF is added only between lines, never after the last one.
						if (LcvT1 < ASignedData.Params.Count - 1)
						{
							s = s + "\r\n";
						}
						LcvT1++;
					} while (LcvT1 != LcvT3);
				}
			}
			finally
			{
				object obj = v;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			b = SBStrUtils.__Global.StrToUTF8(s);
			return b;
		}

		/// <summary>
		/// Appends a certificate-id list under ParamName. Each entry carries the certificate's
		/// digest under DigestAlgorithm, the URI returned by StoreCertificate and, optionally, a
		/// key id built from the issuer name and serial number. Returns at once when Certs is not
		/// alive or is empty.
		/// </summary>
		internal void AddCustomCertificateIds(string ParamName, TElCustomCertStorage Certs, int DigestAlgorithm, bool IncludeKeyId)
		{
			TElJAdESSignatureInfo ths = this;
			TElJAdESCustomCertificateIds l;
			TElJAdESCertificateId v;
			TElX509Certificate c;
			string s;
			int LcvT1, LcvT2;
			if (SBUtils.__Global.IsAlive(Certs) ? Certs.Count == 0 : true)
			{
				return;
			}
			
			l = new TElJAdESCustomCertificateIds();
			try
			{
				LcvT2 = Certs.Count - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT2)
				{
					LcvT2++;
					do
					{
						// s is reset for each certificate, so a URI left by the previous
						// StoreCertificate call is never reused.
						s = "";
						c = Certs[LcvT1];
						ths.StoreCertificate(c, ref s);
						v = new TElJAdESCertificateId();
						try
						{
							v.DigestAlgorithm = DigestAlgorithm;
							v.DigestValue = c.GetCertificateHash(DigestAlgorithm);
							if (IncludeKeyId)
							{
								v.KeyId = __Global.SaveIssuerSerialToBuffer(c.IssuerRDN, c.SerialNumber);
							}
							
							v.URI = s;
							l.Add(v);
						}
						catch (System.Exception)
						{
							object obj = v;
							SBUtils.__Global.FreeAndNil(ref obj);
							throw;
						}
						
						LcvT1++;
					} while (LcvT1 != LcvT2);
				}
				
				// An empty list appends nothing, and the JSON is written with the signature's
				// FJAdESVersion.
				if (!l.IsEmpty())
				{
					ths.AppendUnprotectedEtsiParam(ParamName, l.SaveToJSON(ths.FJAdESVersion));
				}
			}
			finally
			{
				object obj = l;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Appends revocation references under ParamName, CRLs first and then OCSP responses. Each
		/// reference gets a digest and the URI returned by the matching Store call. Returns only
		/// when both storages are missing or empty.
		/// </summary>
		internal void AddCustomRevocationRefs(string ParamName, TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, int DigestAlgorithm, bool ResponderIdByKey)
		{
			TElJAdESSignatureInfo ths = this;
			TElJAdESCustomRevocationReferences e;
			TElJAdESCRLReference v;
			TElJAdESOCSPReference o;
			TElHashFunction t;
			
			string s;
			int LcvT1, LcvT2;
			
			if ((SBUtils.__Global.IsAlive(CRLs) ? CRLs.Count == 0 : true) && (SBUtils.__Global.IsAlive(OCSPResponses) ? OCSPResponses.Count == 0 : true))
			{
				return;
			}
			e = new TElJAdESCustomRevocationReferences();
			// One hash function for DigestAlgorithm, built with the owner's crypto provider
			// manager, is shared by every reference. It is freed in the finally block together
			// with the reference list.
			t = new TElHashFunction(DigestAlgorithm, (SBCryptoProv.TElCPParameters)null, ths.FOwner.CryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				if (SBUtils.__Global.IsAlive(CRLs))
				{
					LcvT2 = CRLs.Count - 1;
					LcvT1 = 0;
					if (LcvT1 <= LcvT2)
					{
						LcvT2++;
						do
						{
							s = "";
							ths.StoreCRL(CRLs[LcvT1], ref s);
							v = new TElJAdESCRLReference();
							try
							{
								v.SetCRL(CRLs[LcvT1], DigestAlgorithm, t);
								v.CRLId.URI = s;
								e.CRLReferences.Add(v);
							}
							catch (System.Exception)
							{
								object obj = v;
								SBUtils.__Global.FreeAndNil(ref obj);
								throw;
							}
							
							LcvT1++;
						} while (LcvT1 != LcvT2);
					}
				}
				
				if (SBUtils.__Global.IsAlive(OCSPResponses))
				{
					LcvT2 = OCSPResponses.Count - 1;
					LcvT1 = 0;
					if (LcvT1 <= LcvT2)
					{
						LcvT2++;
						do
						{
							s = "";
							ths.StoreOCSPResponse(OCSPResponses[LcvT1], ref s);
							o = new TElJAdESOCSPReference();
							try
							{
								// ResponderIdByKey is passed through and decides how the responder
								// is identified in the OCSP reference.
								o.SetOCSPResponse(OCSPResponses[LcvT1], ResponderIdByKey, DigestAlgorithm, t);
								o.OCSPId.URI = s;
								e.OCSPReferences.Add(o);
							}
							catch (System.Exception)
							{
								object obj = o;
								SBUtils.__Global.FreeAndNil(ref obj);
								throw;
							}
							
							LcvT1++;
						} while (LcvT1 != LcvT2);
					}
				}
				
				if (!e.IsEmpty())
				{
					ths.AppendUnprotectedEtsiParam(ParamName, e.SaveToJSON(ths.FJAdESVersion));
				}
			}
			finally
			{
				object obj = t;
				SBUtils.__Global.FreeAndNil(ref obj);
				obj = e;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Appends the certificates themselves as a certificate-values list under ParamName. Each
		/// value is added to the list before the certificate is set on it. Returns when Certs is
		/// not alive or is empty.
		/// </summary>
		internal void AddCustomCertificateValues(string ParamName, TElCustomCertStorage Certs)
		{
			TElJAdESSignatureInfo ths = this;
			TElJAdESCustomCertificateValues l;
			TElJAdESCertificateValue v;
			
			int LcvT1, LcvT2;
			if (SBUtils.__Global.IsAlive(Certs) ? Certs.Count == 0 : true)
			{
				return;
			}
			
			l = new TElJAdESCustomCertificateValues();
			try
			{
				
				LcvT2 = Certs.Count - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT2)
				{
					LcvT2++;
					do
					{
						v = new TElJAdESCertificateValue();
						l.Add(v);
						v.X509Cert.SetX509Certificate(Certs[LcvT1]);
						LcvT1++;
					} while (LcvT1 != LcvT2);
				}
				
				if (!l.IsEmpty())
				{
					ths.AppendUnprotectedEtsiParam(ParamName, l.SaveToJSON(ths.FJAdESVersion));
				}
			}
			finally
			{
				object obj = l;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Appends CRL and OCSP values under ParamName, CRLs first. It returns only when both
		/// storages are missing or empty, and nothing is appended if the result is empty.
		/// </summary>
		internal void AddCustomRevocationValues(string ParamName, TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses)
		{
			TElJAdESSignatureInfo ths = this;
			TElJAdESRevocationValues h;
			TElJAdESPKIObject v;
			
			int LcvT1, LcvT2;
			
			if ((SBUtils.__Global.IsAlive(CRLs) ? CRLs.Count == 0 : true) && (SBUtils.__Global.IsAlive(OCSPResponses) ? OCSPResponses.Count == 0 : true))
			{
				return;
			}
			
			h = new TElJAdESRevocationValues();
			try
			{
				if (SBUtils.__Global.IsAlive(CRLs))
				{
					LcvT2 = CRLs.Count - 1;
					LcvT1 = 0;
					if (LcvT1 <= LcvT2)
					{
						LcvT2++;
						do
						{
							v = new TElJAdESPKIObject();
							h.CRLValues.Add(v);
							v.SetCRL(CRLs[LcvT1]);
							LcvT1++;
						} while (LcvT1 != LcvT2);
					}
				}
				
				if (SBUtils.__Global.IsAlive(OCSPResponses))
				{
					LcvT2 = OCSPResponses.Count - 1;
					LcvT1 = 0;
					if (LcvT1 <= LcvT2)
					{
						LcvT2++;
						do
						{
							v = new TElJAdESPKIObject();
							h.OCSPValues.Add(v);
							v.SetOCSPResponse(OCSPResponses[LcvT1]);
							LcvT1++;
						} while (LcvT1 != LcvT2);
					}
				}
				
				// IsEmpty and SaveToJSON are called through the TElJAdESCustomRevocationValues
				// type.
				if (!((TElJAdESCustomRevocationValues)h).IsEmpty())
				{
					ths.AppendUnprotectedEtsiParam(ParamName, ((TElJAdESCustomRevocationValues)h).SaveToJSON(ths.FJAdESVersion));
				}
			}
			finally
			{
				object obj = h;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}

		/// <summary>
		/// Validation with no collection storages. The signature's own PKI caches are still updated
		/// with the material the validator used.
		/// </summary>
		internal TSBJAdESValidity ValidateCertificate(TElX509Certificate Cert, System.DateTime CertCertifiedTime)
		{
			TElJAdESSignatureInfo ths = this;
			TSBJAdESValidity r;
			r = ths.ValidateCertificateAndCollectRevocationInfo(Cert, CertCertifiedTime, null, null, null);
			return r;
		}

		/// <summary>
		/// Validates Cert and maps the outcome to a JAdES validity: cvOk gives valid, cvInvalid
		/// gives invalid, and anything else gives incomplete. The last validity and reason are
		/// stored on the instance. Every certificate, CRL and OCSP response the validator used is
		/// merged, without duplicates, into the caches and into any collection storages given.
		/// </summary>
		internal TSBJAdESValidity ValidateCertificateAndCollectRevocationInfo(TElX509Certificate Cert, System.DateTime CertCertifiedTime, TElCustomCertStorage CollectedCerts, TElCustomCRLStorage CollectedCRLs, TElOCSPResponseStorage CollectedOCSPResponses)
		{
			TElJAdESSignatureInfo ths = this;
			TElX509CertificateValidator v;
			TElOCSPResponse s;
			object o;
			System.DateTime dt;
			TSBCertificateValidity cv;
			int cr;
			int LcvT1;
			int LcvT2;
			TSBJAdESValidity r;
			
			// A certificate that is not alive is reported as invalid without running a validator,
			// and the last result is recorded as chain-unvalidated with reason 0.
			if (!SBUtils.__Global.IsAlive(Cert))
			{
				r = TSBJAdESValidity.jasvInvalid;
				ths.FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
				ths.FLastCertificateValidityReason = 0;
				return r;
			}
			
			r = TSBJAdESValidity.jasvIncomplete;
			cv = TSBCertificateValidity.cvChainUnvalidated;
			cr = 0;
			ths.LoadPKICache();


			// The owner's validator is used when one is set. Otherwise a local one is created and
			// configured below, and only that local validator receives these defaults, the
			// collected storages and the CA-certificate handler.
			if (ths.FOwner.CertificateValidator != null)
			{
				v = ths.FOwner.CertificateValidator;
			}
			else
			{
				v = new TElX509CertificateValidator();
			}

			try
			{
				if (ths.FOwner.CertificateValidator == null)
				{
					v.UseSystemStorages = true;
					v.IgnoreSystemTrust = true;
					v.CheckCRL = true;
					v.CheckOCSP = true;
					v.OfflineMode = ths.FOwner.OfflineMode;
					v.DeltaCRLPreference = TSBDeltaCRLPreference.dcpPreferCompleteCRL;
					v.CachedCRLOverlapTime = 10 * 60;
					v.CachedCRLMaxAge = 24 * 60 * 60;
					v.CachedCRLMaxAgeRatio = 50;
					v.CachedOCSPResponseOverlapTime = 10 * 60;
					v.CachedOCSPResponseMaxAge = 60 * 60;
					v.CachedOCSPResponseMaxAgeRatio = 50;
					// Ignoring chain errors relaxes the local validator. Revocation checks become
					// optional, self-signed certificates are trusted implicitly, and invalid
					// certificates are still validated through.
					if (ths.FOwner.IgnoreChainValidationErrors)
					{
						v.MandatoryCRLCheck = false;
						v.MandatoryOCSPCheck = false;
						v.MandatoryRevocationCheck = false;
						v.CheckValidityPeriodForTrusted = false;
						v.IgnoreCAKeyUsage = true;
						v.ValidateInvalidCertificates = true;
						v.ForceCompleteChainValidationForTrusted = false;
						v.ImplicitlyTrustSelfSignedCertificates = true;
					}
					
					if (CollectedCerts != null && CollectedCerts.Count > 0)
					{
						v.AddKnownCertificates(CollectedCerts);
					}
					
					if (CollectedCRLs != null && CollectedCRLs.Count > 0)
					{
						v.AddKnownCRLs(CollectedCRLs);
					}
					
					if (CollectedOCSPResponses != null && CollectedOCSPResponses.Count > 0)
					{
						v.AddKnownOCSPResponses(CollectedOCSPResponses);
					}
					
					v.OnCACertificateNeeded += new TSBCACertificateNeededEvent(ths.HandleCACertificateNeeded);
				}
				
				// Cached material is added to whichever validator is in use, including the
				// owner's.
				v.AddKnownCertificates(ths.FCachedCertificates);
				v.AddKnownCRLs(ths.FCachedCRLs);
				v.AddKnownOCSPResponses(ths.FCachedOCSPResponses);
				
				// FCachedCertifiedRevs holds mixed storages, with each one's time at the same
				// index in FCachedCertifiedRevTimes. Objects of any other type are skipped.
				LcvT2 = ths.FCachedCertifiedRevs.Count - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT2)
				{
					LcvT2++;
					do
					{
						o = ths.FCachedCertifiedRevs[LcvT1];
						if (o is TElCustomCertStorage)
						{
							v.AddKnownCertificates(o as TElCustomCertStorage, ths.FCachedCertifiedRevTimes[LcvT1], 2);
						}
						else if (o is TElCustomCRLStorage)
						{
							v.AddKnownCRLs(o as TElCustomCRLStorage, ths.FCachedCertifiedRevTimes[LcvT1], 2);
						}
						else if (o is TElOCSPResponseStorage)
						{
							v.AddKnownOCSPResponses(o as TElOCSPResponseStorage, ths.FCachedCertifiedRevTimes[LcvT1], 2);
						}	
						LcvT1++;
					} while (LcvT1 != LcvT2);
				}
				
				if (ths.FOwner.TrustedCertificates != null)
				{
					v.AddTrustedCertificates(ths.FOwner.TrustedCertificates);
				}
				
				// The event fires after all known material is loaded, so handlers can still adjust
				// the validator before Validate runs.
				ths.RaiseBeforeCertificateValidate(Cert, v);
				try
				{
					v.CacheValidationResults = false;
					
					// ValidationMoment is used when no certified time is given, or when a
					// certified time falls after ValidationMoment. Otherwise the certified time is
					// used, including when ValidationMoment is empty.
					if (SBDateUtils.__Global.IsEmptyDateTime(CertCertifiedTime) || (!SBDateUtils.__Global.IsEmptyDateTime(ths.FOwner.ValidationMoment) && SBDateUtils.__Global.DateTimeAfter(CertCertifiedTime, ths.FOwner.ValidationMoment)))
					{
						dt = ths.FOwner.ValidationMoment;
					}
					else
					{
						dt = CertCertifiedTime;
					}
					v.Validate(Cert, null, ths.FOwner.ForceCompleteChainValidation, dt, ths.FOwner.ValidationMoment, ref cv, ref cr);
				}
				catch (System.Exception E)
				{
					// The exception is rethrown, with invalid and reason 1 recorded, when the
					// default handler claims it or chain errors are not ignored. Otherwise
					// validation continues with whatever cv and cr hold, which keeps the result
					// incomplete unless they report cvOk or cvInvalid.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ths.FOwner.InternalObjectID) || !ths.FOwner.IgnoreChainValidationErrors)
					{
						ths.RaiseAfterCertificateValidate(Cert, v, TSBCertificateValidity.cvInvalid, 1);
						ths.FLastCertificateValidity = TSBCertificateValidity.cvInvalid;
						ths.FLastCertificateValidityReason = 1;
						throw;
					}
				}

				ths.RaiseAfterCertificateValidate(Cert, v, cv, cr);
				ths.FLastCertificateValidity = cv;
				ths.FLastCertificateValidityReason = cr;
				
				if (cv == TSBCertificateValidity.cvOk)
				{
					r = TSBJAdESValidity.jasvValid;
				}
				else if (cv == TSBCertificateValidity.cvInvalid)
				{
					r = TSBJAdESValidity.jasvInvalid;
				}
				
				LcvT2 = v.UsedCertificates.Count - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT2)
				{
					LcvT2++;
					do
					{
						// Used certificates are merged into both targets, and IndexOf skips any
						// already present, so repeated calls do not duplicate entries.
						if (CollectedCerts != null && CollectedCerts.IndexOf(v.UsedCertificates[LcvT1]) < 0)
						{
							CollectedCerts.Add(v.UsedCertificates[LcvT1], true);
						}
						if (ths.FCachedCertificates.IndexOf(v.UsedCertificates[LcvT1]) < 0)
						{
							ths.FCachedCertificates.Add(v.UsedCertificates[LcvT1], true);
						}						
						LcvT1++;
					} while (LcvT1 != LcvT2);
				}
				
				LcvT2 = v.UsedCRLs.Count - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT2)
				{
					LcvT2++;
					do
					{
						if (CollectedCRLs != null && CollectedCRLs.IndexOf(v.UsedCRLs[LcvT1]) < 0)
						{
							CollectedCRLs.Add(v.UsedCRLs[LcvT1]);
						}
						if (ths.FCachedCRLs.IndexOf(v.UsedCRLs[LcvT1]) < 0)
						{
							ths.FCachedCRLs.Add(v.UsedCRLs[LcvT1]);
						}						
						LcvT1++;
					} while (LcvT1 != LcvT2);
				}
				
				LcvT2 = v.UsedOCSPResponses.Count - 1;
				LcvT1 = 0;
				if (LcvT1 <= LcvT2)
				{
					LcvT2++;
					do
					{
						// OCSP duplicates are detected with IndexOfSameResponse rather than by
						// object identity.
						s = v.UsedOCSPResponses[LcvT1] as TElOCSPResponse;
						if (CollectedOCSPResponses != null && CollectedOCSPResponses.IndexOfSameResponse(s) < 0)
						{
							CollectedOCSPResponses.Add(s);
						}
						if (ths.FCachedOCSPResponses.IndexOfSameResponse(s) < 0)
						{
							ths.FCachedOCSPResponses.Add(s);
						}						
						LcvT1++;
					} while (LcvT1 != LcvT2);
				}
			}
			finally
			{
				// Only a locally created validator is freed, and one supplied by the owner stays
				// with the owner.
				if (ths.FOwner.CertificateValidator == null)
				{
					object obj = v;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			return r;
		}

		/// <summary>
		/// Returns the signature as text bytes when b64 is true, or as the raw bytes decoded from
		/// base64url when it is false.
		/// </summary>
		protected internal byte[] GetEncodedSignatureBytes(bool b64)
		{
			byte[] r;
			if (b64)
			{
				r = SBUtils.__Global.BytesOfString(FEncodedSignature);
			}
			else
			{
				r = SBJWCrypto.__Global.Base64UrlDecodeBytes(FEncodedSignature);
			}
			return r;
		}
	}
}
