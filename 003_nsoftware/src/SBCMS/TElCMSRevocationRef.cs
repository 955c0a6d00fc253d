/*
 * Holds the references to revocation data (lists of CRL and OCSP response identifiers plus one
 * optional "other" entry, as raw bytes) and converts them to and from an ASN.1 SEQUENCE tree.
 * LoadFromTag walks up to three context-tagged fields in a fixed order and fills the two lists
 * through AddCRLID/AddOCSPID, and SaveToTag rebuilds the same shape according to a write mode. The
 * class owns every list entry: Add creates the entry, while Remove, Clear and Destroy free it. The
 * Import variants append identifiers built from CRL and OCSP response objects, so calling them
 * twice adds duplicates.
 */
using System;
using SBLists;
using TElASN1ConstrainedTag = SBASN1Tree.TElASN1ConstrainedTag;
using TElASN1SimpleTag = SBASN1Tree.TElASN1SimpleTag;
using TElASN1CustomTag = SBASN1Tree.TElASN1CustomTag;
using SBCRL;
using SBOCSPClient;
using SBCRLStorage;

namespace SBCMS
{
	public class TElCMSRevocationRef : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// OID content bytes of the optional [2] entry; SaveToTag writes [2] only when this is
		/// non-empty.
		/// </summary>
		protected internal byte[] FOtherRevType;

		/// <summary>
		/// Full encoded second element of the [2] entry, written back verbatim with no extra
		/// header.
		/// </summary>
		protected internal byte[] FOtherRevRefs;

		/// <summary>
		/// Owned TElCMSCRLValidatedID entries, in insertion order; indexes shift down after a
		/// removal.
		/// </summary>
		protected internal ArrayList FCRLIDs;

		/// <summary>
		/// Owned TElCMSOCSPResponsesID entries, kept in the same way as FCRLIDs.
		/// </summary>
		protected internal ArrayList FOCSPIDs;

		/// <summary>
		/// Expects a SEQUENCE (tag 48) holding, in order, an optional [0] (160) with CRL IDs, an
		/// optional [1] (161) with OCSP IDs and an optional [2] (162). Each list sits in
		/// SEQUENCE-in-SEQUENCE wrapping. Entries are appended to whatever the lists already hold.
		/// </summary>
		protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			TElCMSRevocationRef self = this;
			TElASN1ConstrainedTag seq;
			int i;
			int idIndex;
			int size;
			int last;
			// More than three fields cannot fit the [0]/[1]/[2] layout, so the whole tag is
			// rejected.
			if (Tag.TagId != 48 || Tag.Count > 3)
			{
				throw new EElCMSError(9218, "Invalid revocation references");
			}
			int index = 0;
			if (index < Tag.Count)
			{
				if (Tag.GetField(index).CheckType(160, true))
				{
					// The field is consumed once its tag is [0], even if the inner wrapping is
					// malformed and nothing is loaded.
					seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(index));
					if ((seq.Count == 1) && seq.GetField(0).CheckType(48, true))
					{
						seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(0));
						if ((seq.Count == 1) && seq.GetField(0).CheckType(48, true))
						{
							seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(0));
							// The bounds loop is a plain 0..Count-1 walk. When Count is 0, last is
							// -1, so the do-while never runs.
							last = seq.Count - 1;
							i = 0;
							if (i <= last)
							{
								last++;
								do
								{
									// Children that are not SEQUENCEs are skipped silently rather
									// than rejected.
									if (seq.GetField(i).CheckType(48, true))
									{
										idIndex = self.AddCRLID();
										try
										{
											self[idIndex].LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(i)));
										}
										catch (Exception ex)
										{
											// The handler's result decides the outcome: true
											// rethrows, and false drops the partly loaded entry so
											// parsing goes on with the next child.
											if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
												throw;
											self.RemoveCRLID(idIndex);
										}
									}
									i = i + 1;
								}
								while (i != last);
							}
						}
					}
					index = index + 1;
				}
			}
			// With only [0] present (Count 1), index is now 1 and parsing stops here.
			if (index >= Tag.Count)
				return;
			// If [0] was absent, index is still 0, so the first field is tested as [1] instead.
			if (Tag.GetField(index).CheckType(161, true))
			{
				seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(index));
				if ((seq.Count == 1) && seq.GetField(0).CheckType(48, true))
				{
					seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(0));
					if ((seq.Count == 1) && seq.GetField(0).CheckType(48, true))
					{
						seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(0));
						last = seq.Count - 1;
						i = 0;
						if (i <= last)
						{
							last++;
							do
							{
								if (seq.GetField(i).CheckType(48, true))
								{
									idIndex = self.AddOCSPID();
									try
									{
										self.get_OCSPIDs(idIndex).LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(i)));
									}
									catch (Exception ex)
									{
										if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
											throw;
										self.RemoveOCSPID(idIndex);
									}
								}
								i = i + 1;
							}
							while (i != last);
						}
					}
				}
				index = index + 1;
			}
			if (index >= Tag.Count)
				return;
			// [2] is tested last, and the method ends after it whether it matches or not.
			if (Tag.GetField(index).CheckType(162, true))
			{
				seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(index));
				if ((seq.Count == 1) && seq.GetField(0).CheckType(48, true))
				{
					seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(0));
					// [2] needs exactly two children, the first being an OBJECT IDENTIFIER (tag
					// 6); otherwise both Other fields keep their previous values.
					if ((seq.Count == 2) && seq.GetField(0).CheckType(6, false))
					{
						self.FOtherRevType = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(0)).Content;
						// The first SaveToBuffer call, with size 0, only reports the needed
						// length. After SetLength the second call writes the encoding into the
						// sized buffer.
						size = 0;
						seq.GetField(1).SaveToBuffer(ref self.FOtherRevRefs, ref size);
						SBUtils.__Global.SetLength(ref self.FOtherRevRefs, (int) size);
						seq.GetField(1).SaveToBuffer(ref self.FOtherRevRefs, ref size);
						SBUtils.__Global.SetLength(ref self.FOtherRevRefs, (int) size);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds Tag as a SEQUENCE. A list is written as [0] or [1] with a double SEQUENCE
		/// wrapper, matching what LoadFromTag reads, and [2] is written only in WriteAll mode.
		/// </summary>
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag, bool AddASN1ExplicitTagsForEmptyRecords, TSBCMSRevocationRefsWriteMode WriteMode)
		{
			TElCMSRevocationRef self = this;
			Tag.TagId = 48;
			TElASN1ConstrainedTag outer;
			TElASN1ConstrainedTag seq;
			TElASN1ConstrainedTag item;
			TElASN1SimpleTag simple;
			int i;
			// A list is written if the mode allows it or the other list is empty. Example: mode
			// rrwmWriteOCSPIfPresent with 2 CRL IDs and 1 OCSP ID gives writeCRL false and
			// writeOCSP true. With 0 OCSP IDs instead, writeCRL becomes true.
			bool writeCRL = ((WriteMode == SBCMS.TSBCMSRevocationRefsWriteMode.rrwmWriteAll) || (WriteMode == SBCMS.TSBCMSRevocationRefsWriteMode.rrwmWriteCRLIfPresent)) || (self.OCSPIDCount == 0);
			bool writeOCSP = ((WriteMode == SBCMS.TSBCMSRevocationRefsWriteMode.rrwmWriteAll) || (WriteMode == SBCMS.TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent)) || (self.CRLIDCount == 0);
			int last;
			// AddASN1ExplicitTagsForEmptyRecords forces the [0] wrapper even when there are no
			// entries or the mode suppresses them, which leaves an empty inner SEQUENCE.
			if (writeCRL && (self.CRLIDCount > 0) || AddASN1ExplicitTagsForEmptyRecords)
			{
				outer = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
				outer.TagId = 160;
				seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(outer.GetField(outer.AddField(true)));
				seq.TagId = 48;
				seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(seq.AddField(true)));
				seq.TagId = 48;
				// Wrappers can exist here while writeCRL is false, and then they stay empty.
				if (writeCRL)
				{
					last = self.CRLIDCount - 1;
					i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							item = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(seq.AddField(true)));
							self[i].SaveToTag(item);
							i = i + 1;
						}
						while (i != last);
					}
				}
			}
			if (writeOCSP && (self.OCSPIDCount > 0) || AddASN1ExplicitTagsForEmptyRecords)
			{
				outer = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
				outer.TagId = 161;
				seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(outer.GetField(outer.AddField(true)));
				seq.TagId = 48;
				seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(seq.AddField(true)));
				seq.TagId = 48;
				if (writeOCSP)
				{
					last = self.OCSPIDCount - 1;
					i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							item = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(seq.AddField(true)));
							self.get_OCSPIDs(i).SaveToTag(item);
							i = i + 1;
						}
						while (i != last);
					}
				}
			}
			// Requires rrwmWriteAll and a non-empty FOtherRevType; FOtherRevRefs is written
			// regardless of its length.
			if ((WriteMode == SBCMS.TSBCMSRevocationRefsWriteMode.rrwmWriteAll) && ((self.FOtherRevType != null ? self.FOtherRevType.Length : 0) > 0))
			{
				outer = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
				outer.TagId = 162;
				seq = SBASN1Tree.TElASN1CustomTag.op_Implicit(outer.GetField(outer.AddField(true)));
				seq.TagId = 48;
				simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(seq.AddField(false)));
				simple.TagId = 6;
				simple.Content = self.FOtherRevType;
				simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(seq.GetField(seq.AddField(false)));
				// The stored bytes already carry their own tag and length, so no second header is
				// added.
				simple.WriteHeader = false;
				simple.Content = self.FOtherRevRefs;
			}
		}

		protected internal int GetCRLIDCount()
		{
			int result = 0;
			result = FCRLIDs.Count;
			return result;
		}

		/// <summary>
		/// The cast yields null if the stored object is not a TElCMSCRLValidatedID; a bad Index
		/// throws from the ArrayList.
		/// </summary>
		public TElCMSCRLValidatedID GetCRLID(int Index)
		{
			TElCMSCRLValidatedID result = null;
			result = FCRLIDs[Index] as TElCMSCRLValidatedID;
			return result;
		}

		/// <summary>
		/// Exposes the indexer to other .NET languages under the name CRLIDs.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CRLIDs")]
		public TElCMSCRLValidatedID this[int Index] { get { TElCMSRevocationRef self = this; return self.GetCRLID(Index); } }

		protected internal int GetOCSPIDCount()
		{
			int result = 0;
			result = FOCSPIDs.Count;
			return result;
		}

		public TElCMSOCSPResponsesID GetOCSPID(int Index)
		{
			TElCMSOCSPResponsesID result = null;
			result = FOCSPIDs[Index] as TElCMSOCSPResponsesID;
			return result;
		}

		/// <summary>
		/// Method-style indexed accessor for the OCSP list, mirroring the CRLIDs indexer.
		/// </summary>
		public TElCMSOCSPResponsesID get_OCSPIDs(int Index)
		{
			TElCMSRevocationRef self = this;
			return self.GetOCSPID(Index);
		}

		protected internal void SetOtherRevType(byte[] V)
		{
			FOtherRevType = SBBufferUtils.__Global.CloneArray(V);
		}

		protected internal void SetOtherRevRefs(byte[] V)
		{
			FOtherRevRefs = SBBufferUtils.__Global.CloneArray(V);
		}

		public TElCMSRevocationRef()
		{
			FOCSPIDs = new ArrayList();
			FCRLIDs = new ArrayList();
		}

		/// <summary>
		/// The entries are freed before their lists, because ClearOCSPIDs/ClearCRLIDs need the
		/// lists to reach them. The lists are nulled afterwards, so later calls on this object
		/// would fail.
		/// </summary>
		public override void Destroy()
		{
			TElCMSRevocationRef self = this;
			self.ClearOCSPIDs();
			self.ClearCRLIDs();
			object list = FOCSPIDs;
			SBUtils.__Global.FreeAndNil(ref list);
			FOCSPIDs = (ArrayList) list;
			list = FCRLIDs;
			SBUtils.__Global.FreeAndNil(ref list);
			FCRLIDs = (ArrayList) list;
			SBUtils.__Global.ReleaseArrays(ref FOtherRevType, ref FOtherRevRefs);
			base.Destroy();
		}

		/// <summary>
		/// Returns the new entry's index, which LoadFromTag and Import use to fill it right away.
		/// </summary>
		public int AddCRLID()
		{
			int result = 0;
			result = FCRLIDs.Add(new TElCMSCRLValidatedID());
			return result;
		}

		public int AddOCSPID()
		{
			int result = 0;
			result = FOCSPIDs.Add(new TElCMSOCSPResponsesID());
			return result;
		}

		/// <summary>
		/// Frees the entry and then removes it. Every later entry's index drops by one.
		/// </summary>
		public void RemoveCRLID(int Index)
		{
			(FCRLIDs[Index] as TElCMSCRLValidatedID).Free();
			FCRLIDs.RemoveAt((int) Index);
		}

		public void RemoveOCSPID(int Index)
		{
			(FOCSPIDs[Index] as TElCMSOCSPResponsesID).Free();
			FOCSPIDs.RemoveAt((int) Index);
		}

		/// <summary>
		/// Frees each entry first, since ArrayList.Clear only drops the references.
		/// </summary>
		public void ClearCRLIDs()
		{
			int i = 0;
			int last = FCRLIDs.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					(FCRLIDs[i] as TElCMSCRLValidatedID).Free();
					i = i + 1;
				}
				while (i != last);
			}
			FCRLIDs.Clear();
		}

		public void ClearOCSPIDs()
		{
			int i = 0;
			int last = FOCSPIDs.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					(FOCSPIDs[i] as TElCMSOCSPResponsesID).Free();
					i = i + 1;
				}
				while (i != last);
			}
			FOCSPIDs.Clear();
		}

		/// <summary>
		/// Linear search that stops at the first entry whose CRLMatches accepts Crl. An empty list
		/// gives false.
		/// </summary>
		public bool HasCRL(TElAbstractCRL Crl)
		{
			int i = 0;
			int last;
			bool result = false;
			result = false;
			last = FCRLIDs.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if ((FCRLIDs[i] as TElCMSCRLValidatedID).CRLMatches(Crl))
					{
						result = true;
						break;
					}
					i = i + 1;
				}
				while (i != last);
			}
			return result;
		}

		/// <summary>
		/// Same first-match search over OCSP entries using OCSPResponseMatches.
		/// </summary>
		public bool HasOCSP(TElOCSPResponse Ocsp)
		{
			int i = 0;
			int last;
			bool result = false;
			result = false;
			last = FOCSPIDs.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if ((FOCSPIDs[i] as TElCMSOCSPResponsesID).OCSPResponseMatches(Ocsp))
					{
						result = true;
						break;
					}
					i = i + 1;
				}
				while (i != last);
			}
			return result;
		}

		/// <summary>
		/// Appends one CRL ID per list element and then one OCSP ID per element; existing entries
		/// are kept. Elements of the wrong type reach Import as null because of the as casts.
		/// </summary>
		public void Import(ArrayList CRLList, ArrayList OCSPList)
		{
			TElCMSRevocationRef self = this;
			TElAbstractCRL crl;
			TElOCSPResponse ocsp;
			int i;
			int idIndex;
			int last;
			last = CRLList.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					crl = CRLList[i] as TElAbstractCRL;
					idIndex = self.AddCRLID();
					// Import and Import2 always pass this fixed value, while Import3 lets the
					// caller choose it.
					self[idIndex].Import(crl, 28929);
					i = i + 1;
				}
				while (i != last);
			}
			last = OCSPList.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					ocsp = OCSPList[i] as TElOCSPResponse;
					idIndex = self.AddOCSPID();
					self.get_OCSPIDs(idIndex).Import(ocsp, 28929);
					i = i + 1;
				}
				while (i != last);
			}
		}

		/// <summary>
		/// Same as Import, except that CRLs are read from a memory CRL storage by index.
		/// </summary>
		public void Import2(TElMemoryCRLStorage CRLs, ArrayList OCSPList)
		{
			TElCMSRevocationRef self = this;
			TElAbstractCRL crl;
			TElOCSPResponse ocsp;
			int i;
			int idIndex;
			int last;
			last = CRLs.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					crl = CRLs[i];
					idIndex = self.AddCRLID();
					self[idIndex].Import(crl, 28929);
					i = i + 1;
				}
				while (i != last);
			}
			last = OCSPList.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					ocsp = OCSPList[i] as TElOCSPResponse;
					idIndex = self.AddOCSPID();
					self.get_OCSPIDs(idIndex).Import(ocsp, 28929);
					i = i + 1;
				}
				while (i != last);
			}
		}

		/// <summary>
		/// Same as Import2, but HashAlgorithm is passed to every entry's Import call in place of
		/// the fixed value.
		/// </summary>
		public void Import3(TElMemoryCRLStorage CRLs, ArrayList OCSPList, int HashAlgorithm)
		{
			TElCMSRevocationRef self = this;
			TElAbstractCRL crl;
			TElOCSPResponse ocsp;
			int i;
			int idIndex;
			int last;
			last = CRLs.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					crl = CRLs[i];
					idIndex = self.AddCRLID();
					self[idIndex].Import(crl, HashAlgorithm);
					i = i + 1;
				}
				while (i != last);
			}
			last = OCSPList.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					ocsp = OCSPList[i] as TElOCSPResponse;
					idIndex = self.AddOCSPID();
					self.get_OCSPIDs(idIndex).Import(ocsp, HashAlgorithm);
					i = i + 1;
				}
				while (i != last);
			}
		}

		public int CRLIDCount { get { TElCMSRevocationRef self = this; return self.GetCRLIDCount(); } }

		public int OCSPIDCount { get { TElCMSRevocationRef self = this; return self.GetOCSPIDCount(); } }

		/// <summary>
		/// The getter returns the stored array itself, so changing it in place changes what
		/// SaveToTag writes. The setter stores the result of CloneArray.
		/// </summary>
		public System.Byte[] OtherRevType
		{
			get
			{
				return FOtherRevType;
			}
			set
			{
				TElCMSRevocationRef self = this;
				self.SetOtherRevType(value);
			}
		}

		/// <summary>
		/// Holds an already-encoded element. SaveToTag emits these bytes unchanged, so a value set
		/// here must be a complete encoding.
		/// </summary>
		public System.Byte[] OtherRevRefs
		{
			get
			{
				return FOtherRevRefs;
			}
			set
			{
				TElCMSRevocationRef self = this;
				self.SetOtherRevRefs(value);
			}
		}
	}
}
