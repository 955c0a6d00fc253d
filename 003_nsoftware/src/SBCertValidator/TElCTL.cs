/*
 * Loads a signed (PKCS#7) certificate trust list. LoadFromBuffer verifies the message with
 * TElMessageVerifier and finds the signing certificate among the embedded ones. It validates that
 * certificate with the caller's validator, and only then passes the extracted content to
 * ProcessCTL. ProcessCTL walks the DER structure to fill the serial number, timestamp and hash
 * algorithm, and hands each entry to ProcessCTLItem, which builds a TElCTLItem and appends it to
 * FItems. The list owns every item in FItems and frees them in ClearItems and Destroy. Content of
 * an unexpected shape is skipped silently rather than raising an error.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBCertValidator;
using SBConstants;
using SBCustomCertStorage;
using SBRDN;
using SBUtils;
using SBStrUtils;
using SBPKCS7Utils;
using SBBaseClasses;
using SBLists;
using SBBufferUtils;
using SBDateUtils;
using SBMessages;
using SBStreams;
using System.Reflection;
namespace SBCertValidator
{
	public class TElCTL : TSBDisposableBase
	{
		/// <summary>
		/// Copy of the INTEGER content bytes from the second element; empty until a list has been
		/// parsed.
		/// </summary>
		protected internal byte[] FSerialNumber;
		protected internal DateTime FTimestamp;
		/// <summary>
		/// Algorithm code mapped from the OID in the fourth element; it keeps 32767 when that
		/// element holds no OID.
		/// </summary>
		protected internal int FHashAlgorithm;
		/// <summary>
		/// Owns its TElCTLItem objects; ClearItems and Destroy free them.
		/// </summary>
		protected internal ArrayList FItems;
		/// <summary>
		/// Starts from the global G_IgnoreExpiredMSCTLSigningCert and is read by LoadFromBuffer
		/// after signer validation.
		/// </summary>
		protected internal bool FIgnoreExpiredSigningCert;
		/// <summary>
		/// Expects one DER SEQUENCE (tag 48) of exactly five elements. These are a SEQUENCE
		/// starting with the SB_OID_ROOT_LIST_SIGNER OID, an INTEGER, a UTCTime (23) or
		/// GeneralizedTime (24), a SEQUENCE and a SEQUENCE of entries. Any mismatch leaves the
		/// fields unchanged and returns without error. Items are appended, so items from an earlier
		/// load stay until ClearItems is called.
		/// </summary>
		protected internal void ProcessCTL(byte[] Buffer, int StartIndex, int Len)
		{
			TElCTL self = this;
			TElASN1ConstrainedTag Tag;
			Tag = new TElASN1ConstrainedTag();
			try
			{
				if (Tag.LoadFromBuffer(Buffer, StartIndex, Len))
				{
					if ((Tag.Count == 1) && Tag.GetField(0).CheckType(48, true))
					{
						TElASN1ConstrainedTag Content;
						Content = (TElASN1ConstrainedTag)Tag.GetField(0);
						if ((Content.Count == 5) && Content.GetField(0).CheckType(48, true) && Content.GetField(1).CheckType(2, false) && (Content.GetField(2).CheckType(23, false) || Content.GetField(2).CheckType(24, false)) && Content.GetField(3).CheckType(48, true) && Content.GetField(4).CheckType(48, true))
						{
							TElASN1ConstrainedTag subfield;
							subfield = (TElASN1ConstrainedTag)Content.GetField(0);
							if ((subfield.Count >= 1) && subfield.GetField(0).CheckType(6, false) && SBBufferUtils.__Global.CompareContent(((TElASN1SimpleTag)subfield.GetField(0)).Content, SBConstants.__Global.SB_OID_ROOT_LIST_SIGNER))
							{
								FSerialNumber = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)Content.GetField(1)).Content);
								// The second argument tells the converter that the value is
								// GeneralizedTime (tag 24) rather than UTCTime.
								FTimestamp = SBDateUtils.__Global.UTCTimeToDateTime(SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Content.GetField(2)).Content), Content.GetField(2).TagId == 24);
								subfield = (TElASN1ConstrainedTag)Content.GetField(3);
								if ((subfield.Count > 0) && subfield.GetField(0).CheckType(6, false))
								{
									FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)subfield.GetField(0)).Content);
								}
								else
								{
									// Same value the constructor sets, used when the algorithm
									// SEQUENCE is empty or does not start with an OID.
									FHashAlgorithm = 32767;
								}
								subfield = (TElASN1ConstrainedTag)Content.GetField(4);
								int i;
								int stop;
								stop = subfield.Count - 1;
								i = 0;
								// Loop pattern used throughout: stop starts at Count-1, so an
								// empty collection (stop -1) skips the do-while. Otherwise stop is
								// raised to Count. Entries that are not SEQUENCEs are skipped.
								if (i <= stop)
								{
									stop++;
									do
									{
										if (subfield.GetField(i).CheckType(48, true))
										{
											self.ProcessCTLItem((TElASN1ConstrainedTag)subfield.GetField(i));
										}
										i++;
									} while (i != stop);
								}
							}
						}
					}
				}
			}
			finally
			{
				// Frees the parsed tree even when parsing throws.
				object v;
				v = Tag;
				SBUtils.__Global.FreeAndNil(ref v);
				Tag = (TElASN1ConstrainedTag)v;
			}
		}

		/// <summary>
		/// Each entry must be a SEQUENCE of two elements: an OCTET STRING hash and a SET of
		/// attributes. Each attribute is a SEQUENCE of an OID and a SET, and only a SET holding
		/// exactly one OCTET STRING supplies a value. Entries of any other shape are dropped.
		/// </summary>
		protected internal void ProcessCTLItem(TElASN1ConstrainedTag Tag)
		{
			TElCTLItem Item;
			TElASN1ConstrainedTag ItemFields, PropRec;
			int i;
			byte[] oid;
			byte[] value = null;
			if ((Tag.Count == 2) && Tag.GetField(0).CheckType(4, false) && Tag.GetField(1).CheckType(49, true))
			{
				Item = new TElCTLItem();
				try
				{
					Item.FHash = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)Tag.GetField(0)).Content);
					ItemFields = (TElASN1ConstrainedTag)Tag.GetField(1);
					int stop;
					stop = ItemFields.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							if (ItemFields.GetField(i).CheckType(48, true) && (((TElASN1ConstrainedTag)ItemFields.GetField(i)).Count == 2))
							{
								PropRec = (TElASN1ConstrainedTag)ItemFields.GetField(i);
								if (PropRec.GetField(0).CheckType(6, false) && PropRec.GetField(1).CheckType(49, true))
								{
									oid = ((TElASN1SimpleTag)PropRec.GetField(0)).Content;
									if ((((TElASN1ConstrainedTag)PropRec.GetField(1)).Count == 1) && ((TElASN1ConstrainedTag)PropRec.GetField(1)).GetField(0).CheckType(4, false))
									{
										value = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)PropRec.GetField(1)).GetField(0)).Content;
									}
									Item.FProps.Add(oid, value, 0);
								}
							}
							i++;
						} while (i != stop);
					}
					// Fills KeyID and SubjectMD5Hash from the attributes just collected.
					Item.ExtractKnownProps();
				}
				catch (System.Exception)
				{
					{
						// On any exception the partly built item is freed and the error is not
						// rethrown, so the IsAlive check below keeps it out of FItems.
						object v = Item;
						SBUtils.__Global.FreeAndNil(ref v);
						Item = (TElCTLItem)v;
					}
				}
				if (SBUtils.__Global.IsAlive(Item))
				{
					FItems.Add(Item);
				}
			}
		}

		/// <summary>
		/// The as cast yields null for a non-item entry; an index outside 0..Count-1 throws from
		/// the ArrayList.
		/// </summary>
		protected internal TElCTLItem GetItem(int Index)
		{
			TElCTLItem result;
			var o = FItems[Index];
			result = o as TElCTLItem;
			return result;
		}

		protected internal int GetCount()
		{
			int result;
			result = FItems.Count;
			return result;
		}

		public TElCTL()
		{
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FTimestamp = SBDateUtils.__Global.EmptyDateTime();
			FHashAlgorithm = 32767;
			FItems = new ArrayList();
			FIgnoreExpiredSigningCert = SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert;
		}

		public override void Destroy()
		{
			TElCTL self = this;
			self.ClearItems();
			object v;
			v = FItems;
			SBUtils.__Global.FreeAndNil(ref v);
			FItems = (ArrayList)v;
			base.Destroy();
		}

		/// <summary>
		/// Frees each item and nulls its slot before the final Clear, so FItems never holds a
		/// reference to a freed object.
		/// </summary>
		public void ClearItems()
		{
			TElCTLItem I;
			int i;
			int stop;
			stop = FItems.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					var o = FItems[i];
					I = o as TElCTLItem;
					FItems[i] = null;
					{
						object v = I;
						SBUtils.__Global.FreeAndNil(ref v);
						I = (TElCTLItem)v;
					}
					i++;
				} while (i != stop);
			}
			FItems.Clear();
		}

		/// <summary>
		/// Sizes the buffer with StreamSize and issues a single Read before passing the whole
		/// buffer to LoadFromBuffer.
		/// </summary>
		public void LoadFromStream(Stream Stream, TElX509CertificateValidator Validator, TElMemoryCertStorage PinnedTrusted)
		{
			byte[] InBuf = null;
			SBUtils.__Global.SetLength(ref InBuf, (int)SBStreams.__Global.StreamSize(Stream));
			Stream.Read(InBuf, 0, (InBuf != null) ? InBuf.Length : 0);
			LoadFromBuffer(InBuf, 0, (InBuf != null) ? InBuf.Length : 0, Validator, PinnedTrusted);
		}

		/// <summary>
		/// Throws ESecureBlackboxError 2101 when verification fails, or when a validator is given
		/// but no embedded certificate matches a signer ID. With a null validator the signature is
		/// still checked, but nothing is parsed and no items are added. The signer is validated as
		/// of the message's signing time.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, TElX509CertificateValidator Validator, TElMemoryCertStorage PinnedTrusted)
		{
			TElCTL self = this;
			TElMessageVerifier Verifier;
			byte[] Content = null;
			SBX509.TSBCertificateValidity TempV;
			TempV = default(SBX509.TSBCertificateValidity);
			int TempR;
			TempR = 0;
			Verifier = new TElMessageVerifier((TSBComponentBase)null);
			try
			{
				int ContentSize;
				ContentSize = Count;
				SBUtils.__Global.SetLength(ref Content, ContentSize);
				Verifier.VerificationOptions |= 64;
				int res;
				// ContentSize goes in as the buffer capacity (Count) and comes back as the
				// extracted content length that ProcessCTL reads.
				res = Verifier.Verify(Buffer, StartIndex, Count, Content, 0, ref ContentSize);
				if (res != 0)
				{
					throw new ESecureBlackboxError(2101, "Failed to load CTL");
				}
				if (SBUtils.__Global.IsAlive(Validator))
				{
					TElX509Certificate Signer = null;
					int i;
					int stop;
					stop = Verifier.CertIDCount - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							int j;
							int stop1;
							stop1 = Verifier.Certificates.Count - 1;
							j = 0;
							if (j <= stop1)
							{
								stop1++;
								do
								{
									// A signer ID matches a certificate by issuer and serial
									// number, or by subject key identifier when that identifier is
									// longer than 4 bytes. The first match over all signer IDs
									// wins.
									if ((Verifier[i].IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber) && SBRDN.__Global.CompareRDN(Verifier[i].Issuer, Verifier.Certificates[j].IssuerRDN) && SBBufferUtils.__Global.CompareContent(Verifier[i].SerialNumber, Verifier.Certificates[j].SerialNumber) || (Verifier[i].IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier) && SBBufferUtils.__Global.CompareContent(Verifier[i].SubjectKeyIdentifier, Verifier.Certificates[j].Extensions.SubjectKeyIdentifier.KeyIdentifier) && ((Verifier[i].SubjectKeyIdentifier) != null ? Verifier[i].SubjectKeyIdentifier.Length : 0) > 4)
									{
										Signer = Verifier.Certificates[j];
										break;
									}
									j++;
								} while (j != stop1);
							}
							if (SBUtils.__Global.IsAlive(Signer))
							{
								break;
							}
							i++;
						} while (i != stop);
					}
					if (SBUtils.__Global.IsAlive(Signer))
					{
						if (SBUtils.__Global.IsAlive(PinnedTrusted))
						{
							// The pinned certificates are trusted for this one validation only;
							// the finally removes them even if Validate throws.
							Validator.AddTrustedCertificates(PinnedTrusted);
						}
						try
						{
							Validator.Validate(Signer, Verifier.Certificates, true, Verifier.SigningTime, ref TempV, ref TempR);
						}
						finally
						{
							if (SBUtils.__Global.IsAlive(PinnedTrusted))
							{
								Validator.RemoveTrustedCertificates(PinnedTrusted);
							}
						}
						// Content is parsed only when the signer is valid, or when it is invalid
						// with reason code 8 and IgnoreExpiredSigningCert is set. Any other
						// outcome returns without items and without an error.
						if ((TempV == SBX509.TSBCertificateValidity.cvOk) || ((TempV == SBX509.TSBCertificateValidity.cvInvalid) && FIgnoreExpiredSigningCert && (TempR == 8)))
						{
							self.ProcessCTL(Content, 0, ContentSize);
						}
					}
					else
					{
						throw new ESecureBlackboxError(2101, "Failed to load CTL");
					}
				}
			}
			finally
			{
				object v;
				v = Verifier;
				SBUtils.__Global.FreeAndNil(ref v);
				Verifier = (TElMessageVerifier)v;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElCTLItem this[int Index]
		{
			get
			{
				TElCTL self = this;
				return self.GetItem(Index);
			}
		}

		public int Count
		{
			get
			{
				TElCTL self = this;
				return self.GetCount();
			}
		}

		public bool IgnoreExpiredSigningCert
		{
			get
			{
				return FIgnoreExpiredSigningCert;
			}
			set
			{
				FIgnoreExpiredSigningCert = value;
			}
		}

	}
}
