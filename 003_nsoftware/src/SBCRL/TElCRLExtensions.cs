/*
 * Holds the extensions of a certificate revocation list, with six recognised kinds kept in
 * dedicated fields and every other kind kept as a generic extension in a list. A bit in FIncluded
 * marks which dedicated fields are present. LoadFromTag parses an explicit [0] wrapper around a
 * sequence of extension entries (OID, optional BOOLEAN critical flag, OCTET STRING value) and
 * hands each entry to AddExtension, which routes it by OID. SaveToTag writes the flagged fields in
 * a fixed order, then the generic ones. Assign copies another instance by saving it into a
 * temporary tag and loading that tag back.
 */
using SBLists;
using SBASN1Tree;
using SBX509Ext;

namespace SBCRL
{
	
	// CRL extensions
	public class TElCRLExtensions : SBBaseClasses.TSBDisposableBase
	{
		
		internal TElAuthorityKeyIdentifierCRLExtension FAuthorityKeyIdentifier;
		internal TElAlternativeNameExtension FIssuerAlternativeName;
		internal TElCRLNumberCRLExtension FCRLNumber;
		internal TElDeltaCRLIndicatorCRLExtension FDeltaCRLIndicator;
		internal TElIssuingDistributionPointCRLExtension FDistributionPoint;
		internal TElFreshestCRLExtension FFreshestCRL;
		// other extensions
		internal ArrayList FOtherExtensions;
		/// <summary>
		/// Presence bits for the dedicated fields: 0x1 authority key identifier, 0x2 issuer
		/// alternative name, 0x4 CRL number, 0x8 delta CRL indicator, 0x10 issuing distribution
		/// point, 0x20 freshest CRL.
		/// </summary>
		internal int FIncluded;
		internal bool FSaveDefaultASN1Tags;
		
		/// <summary>
		/// Passes a typed field through the global FreeAndNil, which takes an object by reference,
		/// and then casts whatever that call left in Temp back into the field.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T) Temp;
		}
		
		/// <summary>
		/// Frees every generic extension and empties the list, but keeps the list object itself.
		/// </summary>
		internal void ClearList()
		{
			
			int tempForEndVal = FOtherExtensions.Count;
			for (int i = 0; i < tempForEndVal; i++)
			{
				TElCustomExtension Ext = FOtherExtensions[i] as TElCustomExtension;
				FreeAndNil(ref Ext);
			}
			FOtherExtensions.Clear();
		}
		
		/// <summary>
		/// Returns 8705 on any structural mismatch and 0 on success. Clear runs only after the
		/// outer [0] checks pass, so a rejected wrapper leaves the current content untouched. A bad
		/// entry inside the loop stops the parse with the earlier entries already added: if the
		/// third entry lacks an OCTET STRING, the first two stay loaded and 8705 is returned.
		/// </summary>
		internal int LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			
			int result = 0;
			bool Critical = false;
			int I = 0;
			byte[] OID = null;
			byte[] Value = null;
			int J = 0;
			TElASN1ConstrainedTag StaticTag = null;

			result = 8705;
			
			if(Tag.TagId != 0xA0)
				return result;
			
			if(Tag.Count != 1)
				return result;
			
			Clear();
			// The wrapper's single child is treated as the list of extension entries.
			Tag = (TElASN1ConstrainedTag) (Tag.GetField(0));
			int tempForEndVal = Tag.Count - 1;
			for (I = 0; I <= tempForEndVal; I++)
			{
				if (!(Tag.GetField(I) is TElASN1ConstrainedTag) || ((TElASN1ConstrainedTag) (Tag.GetField(I))).TagId != 0x30)
					return result;
				if (((TElASN1ConstrainedTag) (Tag.GetField(I))).Count < 2)
					return result;
				StaticTag = (TElASN1ConstrainedTag) (Tag.GetField(I));
				if (!(StaticTag.GetField(0) is TElASN1SimpleTag) || ((TElASN1SimpleTag) (StaticTag.GetField(0))).TagId != 0x06)
					return result;
				OID = ((TElASN1SimpleTag) (StaticTag.GetField(0))).Content;
				// Only a three-field entry reads a criticality BOOLEAN. With any other count the
				// value is expected at index 1 and Critical defaults to false.
				if (StaticTag.Count == 3)
				{
					if (!(StaticTag.GetField(1) is TElASN1SimpleTag) || ((TElASN1SimpleTag) (StaticTag.GetField(1))).TagId != 0x01)
						return result;
					// Critical is true only when the BOOLEAN content exists and its first byte is
					// non-zero; empty content counts as false.
					Critical = (((TElASN1SimpleTag) (StaticTag.GetField(1))).Content) != null && ((TElASN1SimpleTag) (StaticTag.GetField(1))).Content.Length > 0 && ((TElASN1SimpleTag) (StaticTag.GetField(1))).Content[0] != 0x0;
					J = 2;
				}
				else
				{
					Critical = false;
					J = 1;
				}
				if (!(StaticTag.GetField(J) is TElASN1SimpleTag) || ((TElASN1SimpleTag) (StaticTag.GetField(J))).TagId != 0x04)
					return result;
				Value = ((TElASN1SimpleTag) (StaticTag.GetField(J))).Content;
				AddExtension(OID, Critical, Value);
			}
			return 0;
		}
		
		/// <summary>
		/// Turns Tag into a SEQUENCE and appends one child per extension written.
		/// </summary>
		internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			int I = 0;
			TElASN1ConstrainedTag StaticTag = null;
			TElFreshestCRLExtension FCRL = null;
			
			Tag.TagId = 0x30;
			if ((1 & FIncluded) == 1)
			{
				StaticTag = (TElASN1ConstrainedTag) (Tag.GetField(Tag.AddField(true)));
				FAuthorityKeyIdentifier.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				FAuthorityKeyIdentifier.SaveToTag(StaticTag);
			}
			if ((2 & FIncluded) == 2)
			{
				StaticTag = (TElASN1ConstrainedTag) (Tag.GetField(Tag.AddField(true)));
				FIssuerAlternativeName.OID = (byte[]) (__Global.SB_OID_EXT_ISSUERALTERNATIVENAME);
				FIssuerAlternativeName.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				FIssuerAlternativeName.SaveToTag(StaticTag);
			}
			if ((4 & FIncluded) == 4)
			{
				StaticTag = (TElASN1ConstrainedTag) (Tag.GetField(Tag.AddField(true)));
				FCRLNumber.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				FCRLNumber.SaveToTag(StaticTag);
			}
			if ((8 & FIncluded) == 8)
			{
				StaticTag = (TElASN1ConstrainedTag) (Tag.GetField(Tag.AddField(true)));
				// The delta CRL indicator is always written as critical, and the finally block
				// restores the caller's flag even if saving throws.
				bool tempCriticalIsSet = FDeltaCRLIndicator.Critical;
				try
				{
					FDeltaCRLIndicator.Critical = true;
					FDeltaCRLIndicator.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
					FDeltaCRLIndicator.SaveToTag(StaticTag);
				}
				finally
				{
					FDeltaCRLIndicator.Critical = tempCriticalIsSet;
				}
			}
			if ((16 & FIncluded) == 16)
			{
				StaticTag = (TElASN1ConstrainedTag) (Tag.GetField(Tag.AddField(true)));
				FDistributionPoint.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				FDistributionPoint.SaveToTag(StaticTag);
			}
			// The freshest CRL is omitted whenever the delta CRL indicator bit is set. Otherwise a
			// temporary non-critical copy keeps only the points with a non-empty Name and bit 1
			// set in Included. For example, if the second of three points has an empty Name, the
			// copy holds two entries at J = 0 and 1. If no point qualifies, no child is added.
			if ((32 & FIncluded) == 32 && (8 & FIncluded) != 8)
			{
				FCRL = new TElFreshestCRLExtension();
				try
				{
					FCRL.Critical = false;
					int J = 0;
					int tempForEndVal = FFreshestCRL.Count - 1;
					for (I = 0; I <= tempForEndVal; I++)
					{
						if (FFreshestCRL[I].Name.Count > 0 && (1 & FFreshestCRL[I].Included) == 1)
						{
							FCRL.Count = J + 1;
							FCRL[J].Name.Assign(FFreshestCRL[I].Name);
							FCRL[J].Included = 1;
							J++;
						}
					}
					if (FCRL.Count > 0)
					{
						StaticTag = (TElASN1ConstrainedTag) (Tag.GetField(Tag.AddField(true)));
						FCRL.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
						FCRL.SaveToTag(StaticTag);
					}
				}
				finally
				{
					FreeAndNil(ref FCRL);
				}
			}
			// Generic extensions come last, in list order.
			int tempForEndVal2 = OtherCount - 1;
			for (I = 0; I <= tempForEndVal2; I++)
			{
				StaticTag = (TElASN1ConstrainedTag) (Tag.GetField(Tag.AddField(true)));
				this[I].SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
				this[I].SaveToTag(StaticTag);
			}
		}
		
		/// <summary>
		/// A known OID frees and replaces its dedicated field with a fresh object and sets its bit,
		/// so a repeated known OID keeps only the last occurrence. An unknown OID is always
		/// appended, so repeats accumulate. OID and Value are cloned before being stored. The
		/// result is always 0.
		/// </summary>
		internal int AddExtension(byte[] OID, bool Critical, byte[] Value)
		{
			int result = 0;
			TElCustomExtension StaticExt = null;
			if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_AUTHORITYKEYIDENTIFIER))
			{
				FreeAndNil(ref FAuthorityKeyIdentifier);
				FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
				FIncluded = FIncluded | 0x1;
				StaticExt = FAuthorityKeyIdentifier;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_ISSUERALTERNATIVENAME))
			{
				FreeAndNil(ref FIssuerAlternativeName);
				FIssuerAlternativeName = new TElAlternativeNameExtension(true);
				FIncluded = FIncluded | 0x2;
				StaticExt = FIssuerAlternativeName;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_CRLNUMBER))
			{
				FreeAndNil(ref FCRLNumber);
				FCRLNumber = new TElCRLNumberCRLExtension();
				FIncluded = FIncluded | 0x4;
				StaticExt = FCRLNumber;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_DELTACRLINDICATOR))
			{
				FreeAndNil(ref FDeltaCRLIndicator);
				FDeltaCRLIndicator = new TElDeltaCRLIndicatorCRLExtension();
				FIncluded = FIncluded | 0x8;
				StaticExt = FDeltaCRLIndicator;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT))
			{
				FreeAndNil(ref FDistributionPoint);
				FDistributionPoint = new TElIssuingDistributionPointCRLExtension();
				FIncluded = FIncluded | 0x10;
				StaticExt = FDistributionPoint;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, __Global.SB_OID_EXT_FRESHESTCRL))
			{
				FreeAndNil(ref FFreshestCRL);
				FFreshestCRL = new TElFreshestCRLExtension();
				FIncluded = FIncluded | 0x20;
				StaticExt = FFreshestCRL;
			}
			else
			{
				StaticExt = new TElCustomExtension();
				FOtherExtensions.Add(StaticExt);
			}
			StaticExt.Critical = Critical;
			StaticExt.Value = SBBufferUtils.__Global.CloneArray(Value);
			StaticExt.OID = SBBufferUtils.__Global.CloneArray(OID);
			return result;
		}
		
		// Property handlers:
		internal int GetOtherCount()
		{
			int result = FOtherExtensions.Count;
			return result;
		}
		
		/// <summary>
		/// Grows the list with empty generic extensions, or frees and removes the tail. For
		/// example, a count of 5 set to 2 frees indices 2 to 4, then calls RemoveRange(2, 3).
		/// </summary>
		internal void SetOtherCount(int Value)
		{
			while (FOtherExtensions.Count < Value)
				FOtherExtensions.Add(new TElCustomExtension());
			
			if (FOtherExtensions.Count > Value)
			{
				
				int tempForEndVal = FOtherExtensions.Count;
				for (int i = Value; i < tempForEndVal; i++)
				{
					TElCustomExtension Ext = FOtherExtensions[i] as TElCustomExtension;
					FreeAndNil(ref Ext);
				}
				FOtherExtensions.RemoveRange(Value, FOtherExtensions.Count - Value);
			}
		}
		
		/// <summary>
		/// Reads only the generic list; an out-of-range index fails in the ArrayList.
		/// </summary>
		public TElCustomExtension GetOther(int Index)
		{
			TElCustomExtension result = FOtherExtensions[Index] as TElCustomExtension;
			return result;
		}
		
		
		/// <summary>
		/// Every dedicated field exists from the start even though FIncluded is 0. Presence is
		/// decided by the bits, not by null.
		/// </summary>
		public TElCRLExtensions() : base()
		{
			FOtherExtensions = new ArrayList();
			FIssuerAlternativeName = new TElAlternativeNameExtension(true);
			FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
			FCRLNumber = new TElCRLNumberCRLExtension();
			FDeltaCRLIndicator = new TElDeltaCRLIndicatorCRLExtension();
			FDistributionPoint = new TElIssuingDistributionPointCRLExtension();
			FFreshestCRL = new TElFreshestCRLExtension();
			FIncluded = 0x0;
			FSaveDefaultASN1Tags = false;
		}
		
		public override void  Destroy()
		{
			ClearList();
			FreeAndNil(ref FIssuerAlternativeName);
			FreeAndNil(ref FAuthorityKeyIdentifier);
			FreeAndNil(ref FCRLNumber);
			FreeAndNil(ref FDistributionPoint);
			FreeAndNil(ref FDeltaCRLIndicator);
			FreeAndNil(ref FFreshestCRL);
			FreeAndNil(ref FOtherExtensions);
			base.Destroy();
		}
		
		/// <summary>
		/// Recreates fresh dedicated objects instead of leaving them null, so the getters keep
		/// returning usable objects, and resets all presence bits. FSaveDefaultASN1Tags is left
		/// unchanged.
		/// </summary>
		public void  Clear()
		{
			ClearList();
			FreeAndNil(ref FIssuerAlternativeName);
			FreeAndNil(ref FAuthorityKeyIdentifier);
			FreeAndNil(ref FCRLNumber);
			FreeAndNil(ref FDistributionPoint);
			FreeAndNil(ref FDeltaCRLIndicator);
			FreeAndNil(ref FFreshestCRL);
			FIssuerAlternativeName = new TElAlternativeNameExtension(true);
			FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
			FCRLNumber = new TElCRLNumberCRLExtension();
			FDeltaCRLIndicator = new TElDeltaCRLIndicatorCRLExtension();
			FDistributionPoint = new TElIssuingDistributionPointCRLExtension();
			FFreshestCRL = new TElFreshestCRLExtension();
			FIncluded = 0x0;
		}
		
		/// <summary>
		/// A null Source is ignored. The [0] wrapper is built because LoadFromTag rejects anything
		/// else. The load clears the current content first, and its result code is not checked.
		/// </summary>
		public void  Assign(TElCRLExtensions Source)
		{
			TElASN1ConstrainedTag Tag = null;

			if (Source != null)
			{
				Tag = new TElASN1ConstrainedTag();
				try
				{
					Tag.TagId = 0xA0;
					TElASN1ConstrainedTag Inner = (TElASN1ConstrainedTag) (Tag.GetField(Tag.AddField(true)));
					Source.SaveToTag(Inner);
					LoadFromTag(Tag);
				}
				finally
				{
					FreeAndNil(ref Tag);
				}
			}
		}
		
		public TElAuthorityKeyIdentifierCRLExtension AuthorityKeyIdentifier
		{
			get
			{
				return FAuthorityKeyIdentifier;
			}
		}
		
		public TElAlternativeNameExtension IssuerAlternativeName
		{
			get
			{
				return FIssuerAlternativeName;
			}
		}
		
		public TElCRLNumberCRLExtension CRLNumber
		{
			get
			{
				return FCRLNumber;
			}
		}
		
		public TElDeltaCRLIndicatorCRLExtension DeltaCRLIndicator
		{
			get
			{
				return FDeltaCRLIndicator;
			}
		}
		
		public TElIssuingDistributionPointCRLExtension IssuingDistributionPoint
		{
			get
			{
				return FDistributionPoint;
			}
		}
		
		public TElFreshestCRLExtension FreshestCRL
		{
			get
			{
				return FFreshestCRL;
			}
		}

		/// <summary>
		/// The read-only indexer covers only the generic extensions, not the dedicated fields.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
		public TElCustomExtension this[int Index]
		{
			get { return GetOther(Index); }
		}

		public int OtherCount
		{
			get { return GetOtherCount(); }
			set { SetOtherCount(value); }
		}
		
		/// <summary>
		/// Setting bits here changes which dedicated fields SaveToTag writes, without touching the
		/// field objects.
		/// </summary>
		public int Included
		{
			get
			{
				return FIncluded;
			}
			
			set
			{
				FIncluded = value;
			}
		}
		
		/// <summary>
		/// SaveToTag copies this flag into each extension just before saving that extension.
		/// </summary>
		public bool SaveDefaultASN1Tags
		{
			get
			{
				return FSaveDefaultASN1Tags;
			}
			
			set
			{
				FSaveDefaultASN1Tags = value;
			}
		}
	}
}
