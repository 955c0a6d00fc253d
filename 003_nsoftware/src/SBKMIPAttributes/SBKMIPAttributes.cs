/*
 * Keeps the KMIP attributes of a managed object as a list and converts each attribute to and from
 * KMIP tree nodes. TElKMIPAttributesList owns an ArrayList of TElKMIPAttribute objects. Generic
 * Add and Assign copy attributes through TElKMIPAttributeFactory, while the typed AddX helpers
 * construct one specific attribute object and store it as is. SaveToParentNode gives each stored
 * attribute a fresh child node of the parent and lets it write itself there. TElKMIPAttribute is
 * the base for each attribute: it writes the Name/Index header of an Attribute structure and, on
 * loading, finds the Value child and checks the name.
 */
using System;
using SBLists;
using SBUtils;
using SBSharedResource;
using SBKMIPEncodingCommon;
using SBBaseClasses;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBDumper;
using SBStrUtils;

namespace SBKMIPAttributes
{
	
	public class TElKMIPAttributesList : TSBDisposableBase
	{
		/// <summary>
		/// Owned by the list: created in the constructor and freed in Destroy. Each element is
		/// expected to be a TElKMIPAttribute, since GetItems casts with "as".
		/// </summary>
		protected internal ArrayList FAttributes;
		
		/// <summary>
		/// Only the upper bound is checked, so an index at or past Count returns null rather than
		/// failing. A negative index is passed straight to the ArrayList.
		/// </summary>
		protected internal TElKMIPAttribute GetItems(int Index)
		{
			TElKMIPAttribute result = default(TElKMIPAttribute);
			if (Index < FAttributes.Count)
			{
				result = FAttributes[Index] as TElKMIPAttribute;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = 0;
			result = FAttributes.Count;
			return result;
		}
		
		public TElKMIPAttributesList() : base()
		{
			FAttributes = new ArrayList();
		}
		
		/// <summary>
		/// Clear runs only when items are present, then the ArrayList itself is freed and the field
		/// set to null, so the list must not be used after Destroy.
		/// </summary>
		public override void Destroy()
		{
			if (FAttributes.Count > 0)
			{
				Clear();
			}
			object tempobj_0 = FAttributes;
			SBUtils.__Global.FreeAndNil(ref tempobj_0);
			FAttributes = (ArrayList)tempobj_0;
			base.Destroy();
		}
		
		public bool IsSet()
		{
			bool result = false;
			result = FAttributes.Count > 0;
			return result;
		}
		
		/// <summary>
		/// The do/while with tempcnt_0 incremented is a plain loop over 0..Count-1 and is skipped
		/// when the list is empty. For each attribute, AddChildNode(null) yields the index of a new
		/// child, which is looked up and handed to SaveToNode with SaveIndex true. The children
		/// appear in list order.
		/// </summary>
		public void SaveToParentNode(TElKMIPNode AParentNode)
		{
			int i = 0;
			int tempcnt_0 = FAttributes.Count - 1;
			i = 0;
			if (i <= tempcnt_0)
			{
				tempcnt_0++;
				do 
				{
					GetItems(i).SaveToNode(AParentNode[AParentNode.AddChildNode(null)], true);
					i++;
				} while (i != tempcnt_0);
			}
		}
		
		/// <summary>
		/// Replaces the current contents with copies of Source's attributes. A null Source leaves
		/// the list cleared.
		/// </summary>
		public void Assign(TElKMIPAttributesList Source)
		{
			Clear();
			int i = 0;
			int tempcnt_0 = 0;
			int ind = 0;
			TElKMIPAttributeFactory AttrFactory;
			TElKMIPAttribute Attr = null;
			if (Source != null)
			{
				AttrFactory = new TElKMIPAttributeFactory();
				try
				{
					tempcnt_0 = Source.Count - 1;
					i = 0;
					if (i <= tempcnt_0)
					{
						tempcnt_0++;
						do 
						{
							Attr = Source[i];
							// Add stores the object returned by the factory for Attr and copies
							// Attr into it. The second Assign then copies Attr again into the
							// stored item at the returned index.
							ind = Add(AttrFactory.CreateInstance(Attr));
							GetItems(ind).Assign(Attr);
							i++;
						} while (i != tempcnt_0);
					}
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPAttributesList", "Assign", E.Message);
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPAttributesList", "Assign", "Attribute with an error:");
						__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPAttributesList", "Assign", Attr);
					}
					throw;
				}
				finally
				{
					// The factory is freed on both success and failure.
					object tempobj_0 = AttrFactory;
					SBUtils.__Global.FreeAndNil(ref tempobj_0);
					AttrFactory = (TElKMIPAttributeFactory)tempobj_0;
				}
			}
		}
		
		/// <summary>
		/// Frees the attribute object before removing it, so callers must not keep references to
		/// it. Later items shift down by one.
		/// </summary>
		public void Remove(int Index)
		{
			(FAttributes[Index] as TElKMIPAttribute).Free();
			FAttributes.RemoveAt(Index);
		}
		
		/// <summary>
		/// Returns -1 and adds nothing for null. Otherwise the caller's object is not stored: the
		/// factory supplies the instance and Assign copies Name, Index and subclass data into it,
		/// so the caller keeps ownership of its argument.
		/// </summary>
		public int Add(TElKMIPAttribute Attribute)
		{
			int result = 0;
			TElKMIPAttributeFactory AttrFactory;
			result = -1;
			if (Attribute != null)
			{
				AttrFactory = new TElKMIPAttributeFactory();
				try
				{
					result = FAttributes.Add(AttrFactory.CreateInstance(Attribute));
					GetItems(result).Assign(Attribute);
				}
				catch (Exception E)
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPAttributesList", "Add", E.Message);
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPAttributesList", "Add", "Attribute with an error:");
						__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPAttributesList", "Add", Attribute);
					}
					throw;
				}
				finally
				{
					object tempobj_0 = AttrFactory;
					SBUtils.__Global.FreeAndNil(ref tempobj_0);
					AttrFactory = (TElKMIPAttributeFactory)tempobj_0;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Each typed AddX below stores the newly constructed attribute directly and returns its
		/// position, so calling one twice adds two entries.
		/// </summary>
		public int AddCustomAttribute(string Name, string Value)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPCustomAttribute(Name, Value));
			return result;
		}
		
		public int AddUniqueIdentifier(string UniqueIdentifier)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPUniqueIdentifierAttribute(UniqueIdentifier));
			return result;
		}
		
		public int AddName(string NameValue, int NameType, int Index = 0)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPNameAttribute(NameValue, NameType, Index));
			return result;
		}
		
		public int AddObjectType(int ObjectType)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPObjectTypeAttribute(ObjectType));
			return result;
		}
		
		public int AddCryptographicAlgorithm(int CryptographicAlgorithm)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPCryptographicAlgorithmAttribute(CryptographicAlgorithm));
			return result;
		}
		
		public int AddCryptographicLength(int CryptographicLength)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPCryptographicLengthAttribute(CryptographicLength));
			return result;
		}
		
		public int AddCryptographicDomainParameters(int QLength, int RecommendedCurve)
		{
			int result = 0;
			// The attribute is created empty and then filled through the indexer, which returns
			// the item just added at position result.
			result = FAttributes.Add(new TElKMIPCryptographicDomainParametersAttribute());
			(this[result] as TElKMIPCryptographicDomainParametersAttribute).QLength = QLength;
			(this[result] as TElKMIPCryptographicDomainParametersAttribute).RecommendedCurve = RecommendedCurve;
			return result;
		}
		
		public int AddCertificateType(int CertificateType)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPCertificateTypeAttribute(CertificateType));
			return result;
		}
		
		public int AddCertificateLength(int CertificateLength)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPCertificateLengthAttribute(CertificateLength));
			return result;
		}
		
		public int AddX509CertificateIdentifier(byte[] IssuerDistinguishedName, byte[] CertificateSerialNumber)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPX509CertificateIdentifierAttribute(IssuerDistinguishedName, CertificateSerialNumber));
			return result;
		}
		
		public int AddX509CertificateSubject(byte[] SubjectDistinguishedName, byte[][] SubjectAlternativeName)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPX509CertificateSubjectAttribute(SubjectDistinguishedName, SubjectAlternativeName));
			return result;
		}
		
		public int AddX509CertificateIssuer(byte[] IssuerDistinguishedName, byte[][] IssuerAlternativeName)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPX509CertificateIssuerAttribute(IssuerDistinguishedName, IssuerAlternativeName));
			return result;
		}
		
		public int AddDigitalSignatureAlgorithm(int DigitalSignatureAlgorithm, int Index = 0)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPDigitalSignatureAlgorithmAttribute(DigitalSignatureAlgorithm, Index));
			return result;
		}
		
		public int AddDigest(int HashAlgorithm, byte[] Value, int KeyFormatType, int Index = 0)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPDigestAttribute(HashAlgorithm, Value, KeyFormatType, Index));
			return result;
		}
		
		public int AddCryptographicUsageMask(int CryptographicUsageMask)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPCryptographicUsageMaskAttribute(CryptographicUsageMask));
			return result;
		}
		
		public int AddLeaseTime(int LeaseTime)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPLeaseTimeAttribute(LeaseTime));
			return result;
		}
		
		public int AddUsageLimits(long ULTotal, long ULCount, int ULUnit)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPUsageLimitsAttribute(ULTotal, ULCount, ULUnit));
			return result;
		}
		
		public int AddState(int State)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPStateAttribute(State));
			return result;
		}
		
		public int AddInitialDate(DateTime InitialDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPInitialDateAttribute(InitialDate));
			return result;
		}
		
		public int AddActivationDate(DateTime ActivationDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPActivationDateAttribute(ActivationDate));
			return result;
		}
		
		public int AddProcessStartDate(DateTime ProcessStartDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPProcessStartDateAttribute(ProcessStartDate));
			return result;
		}
		
		public int AddProtectStopDate(DateTime ProtectStopDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPProtectStopDateAttribute(ProtectStopDate));
			return result;
		}
		
		public int AddDeactivationDate(DateTime DeactivationDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPDeactivationDateAttribute(DeactivationDate));
			return result;
		}
		
		public int AddDestroyDate(DateTime DestroyDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPDestroyDateAttribute(DestroyDate));
			return result;
		}
		
		public int AddCompromiseOccurrenceDate(DateTime CompromiseOccurrenceDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPCompromiseOccurrenceDateAttribute(CompromiseOccurrenceDate));
			return result;
		}
		
		public int AddCompromiseDate(DateTime CompromiseDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPCompromiseDateAttribute(CompromiseDate));
			return result;
		}
		
		public int AddRevocationReason(int ReasonCode, string Message = "")
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPRevocationReasonAttribute(ReasonCode, Message));
			return result;
		}
		
		public int AddArchiveDate(DateTime ArchiveDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPArchiveDateAttribute(ArchiveDate));
			return result;
		}
		
		public int AddObjectGroup(string ObjectGroup, int Index = 0)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPObjectGroupAttribute(ObjectGroup, Index));
			return result;
		}
		
		public int AddFresh(bool Fresh)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPFreshAttribute(Fresh));
			return result;
		}
		
		public int AddLink(int LinkType, string ObjectIdentifier, int Index = 0)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPLinkAttribute(LinkType, ObjectIdentifier, Index));
			return result;
		}
		
		public int AddApplicationSpecificInformation(string ApplicationNamespace, string ApplicationData, int Index = 0)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPApplicationSpecificInformationAttribute(ApplicationNamespace, ApplicationData, Index));
			return result;
		}
		
		public int AddContactInformation(string ContactInformation)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPContactInformationAttribute(ContactInformation));
			return result;
		}
		
		public int AddLastChangeDate(DateTime LastChangeDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPLastChangeDateAttribute(LastChangeDate));
			return result;
		}
		
		public int AddAlternativeName(string NameValue, int NameType, int Index = 0)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPAlternativeNameAttribute(NameValue, NameType, Index));
			return result;
		}
		
		public int AddKeyValuePresent(bool KeyValuePresent)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPKeyValuePresentAttribute(KeyValuePresent));
			return result;
		}
		
		public int AddKeyValueLocation(string LocationValue, int LocationType, int Index = 0)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPKeyValueLocationAttribute(LocationValue, LocationType, Index));
			return result;
		}
		
		public int AddOriginalCreationDate(DateTime OriginalCreationDate)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPOriginalCreationDateAttribute(OriginalCreationDate));
			return result;
		}
		
		public int AddRNGParameters(int RNGAlgorithm)
		{
			int result = 0;
			result = FAttributes.Add(new TElKMIPRNGParametersAttribute(RNGAlgorithm));
			return result;
		}
		
		/// <summary>
		/// Only empties the ArrayList. Unlike Remove, it does not call Free on the attributes.
		/// </summary>
		public void Clear()
		{
			FAttributes.Clear();
		}
		
		/// <summary>
		/// IndexerName makes the read-only indexer appear as "Items" to code that reads it by
		/// property name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPAttribute this[int Index]
		{
			get { return this.GetItems(@Index); }
		}
		
		/// <summary>
		/// Linear search starting at StartPos that returns the first position whose Name equals
		/// Name (C# ==, ordinal and case-sensitive), or -1. Example: with names [A, B, A], StartPos
		/// 0 gives 0 and StartPos 1 gives 2. Passing the previous result + 1 therefore walks
		/// through repeated attributes. A StartPos past the last item gives -1.
		/// </summary>
		public int GetItemIndexByName(string Name, int StartPos = 0)
		{
			int result = 0;
			int i = 0;
			result = -1;
			int tempcnt_0 = FAttributes.Count - 1;
			i = StartPos;
			if (i <= tempcnt_0)
			{
				tempcnt_0++;
				do 
				{
					if (GetItems(i).Name == Name)
					{
						result = i;
						break;
					}
					i++;
				} while (i != tempcnt_0);
			}
			return result;
		}
		
		/// <summary>
		/// Wraps GetItemIndexByName and turns -1 into null.
		/// </summary>
		public TElKMIPAttribute GetItemByName(string Name, int StartPos = 0)
		{
			TElKMIPAttribute result = default(TElKMIPAttribute);
			int i = StartPos;
			i = GetItemIndexByName(Name, i);
			if (i > -1)
			{
				result = GetItems(i);
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		/// <summary>
		/// Always searches from position 0 and needs both the name and the attribute's Index to
		/// match. For example, ("Name", 1) skips a "Name" entry with Index 0.
		/// </summary>
		public int GetItemIndexByNameIndex(string Name, int Index)
		{
			int result = 0;
			int i = 0;
			result = -1;
			int tempcnt_0 = FAttributes.Count - 1;
			i = 0;
			if (i <= tempcnt_0)
			{
				tempcnt_0++;
				do 
				{
					if (GetItems(i).Name == Name && GetItems(i).Index == Index)
					{
						result = i;
						break;
					}
					i++;
				} while (i != tempcnt_0);
			}
			return result;
		}
		
		public TElKMIPAttribute GetItemByNameIndex(string Name, int Index)
		{
			TElKMIPAttribute result = default(TElKMIPAttribute);
			int i = 0;
			i = GetItemIndexByNameIndex(Name, Index);
			if (i > -1)
			{
				result = GetItems(i);
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		public int Count
		{
			get { return this.GetCount(); }
		}
	}

	/// <summary>
	/// Base for a single KMIP attribute. It holds the attribute name, its index among repeated
	/// values, and two flags that the base constructor sets to false and that only the properties
	/// read here.
	/// </summary>
	public class TElKMIPAttribute : TSBDisposableBase
	{
		protected internal string FName;
		
		protected internal int FIndex;
		
		protected internal bool FReadOnly;
		
		protected internal bool FMultiple;
		
		/// <summary>
		/// Index can be nonzero only when FMultiple is set. For a single-valued attribute, setting
		/// Index to 3 stores 0.
		/// </summary>
		protected internal void SetIndex(int Value)
		{
			if (FMultiple)
			{
				FIndex = Value;
			}
			else
			{
				FIndex = 0;
			}
		}
		
		/// <summary>
		/// Scans every child of an Attribute structure node. It records the Attribute Name text,
		/// writes Attribute Index straight into FIndex, and returns the position of the Attribute
		/// Value child, or -1 when there is none. If several children share a tag, the last one
		/// wins.
		/// </summary>
		protected internal int LoadFromBaseNode(TElKMIPNode ANode)
		{
			int result = 0;
			int i = 0;
			string FieldName;
			result = -1;
			FieldName = "";
			int tempcnt_0 = ANode.ChildNodesCount - 1;
			i = 0;
			if (i <= tempcnt_0)
			{
				tempcnt_0++;
				do 
				{
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
					{
						FieldName = ANode[i].ValueAsString;
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_INDEX))
					{
						// Writes FIndex directly, bypassing SetIndex, so a node can give a
						// single-valued attribute a nonzero index. FIndex is already changed if
						// the name check below throws.
						FIndex = ANode[i].ValueAsInteger;
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE))
					{
						result = i;
					}
					i++;
				} while (i != tempcnt_0);
			}
			// A missing name or a name different from this object's FName raises EElKMIPError, so
			// loading requires an object of the matching attribute kind.
			if (SBStrUtils.__Global.StringIsEmpty(FieldName) || !SBStrUtils.__Global.StringEquals(FieldName, FName))
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			return result;
		}
		
		protected internal virtual void Clear()
		{
			FIndex = 0;
		}
		
		public TElKMIPAttribute() : base()
		{
			FName = "";
			FIndex = 0;
			FReadOnly = false;
			FMultiple = false;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public virtual bool IsSet()
		{
			bool result = false;
			result = FName != "";
			return result;
		}
		
		/// <summary>
		/// Writes only the header of the Attribute structure: the Name text, then Index as an
		/// integer when SaveIndex is true and FIndex is above zero. An index of 0 is therefore
		/// never written. The base adds no Value child.
		/// </summary>
		public virtual void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE;
			ANode.TagType = (byte)TElKMIPEncoding.enStructure;
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME, (int)TElKMIPEncoding.enTextString, FName));
			if (FIndex > 0 && SaveIndex)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_INDEX, (int)TElKMIPEncoding.enInteger, FIndex));
			}
		}
		
		/// <summary>
		/// The base version loads nothing.
		/// </summary>
		public virtual void LoadFromNode(TElKMIPNode ANode)
		{
		}
		
		/// <summary>
		/// Copies FIndex directly, without SetIndex, and also takes Source's name. Source must not
		/// be null.
		/// </summary>
		public virtual void Assign(TElKMIPAttribute Source)
		{
			FIndex = Source.Index;
			FName = Source.Name;
		}
		
		/// <summary>
		/// The base accepts every object type.
		/// </summary>
		public virtual bool IsSupportedObject(int ObjectType)
		{
			bool result = false;
			result = true;
			return result;
		}
		
		public string Name
		{
			get { return FName; }
		}
		
		public int Index
		{
			get { return FIndex; }
			set { SetIndex(@value); }
		}
		
		public bool ReadOnly
		{
			get { return FReadOnly; }
		}
		
		public bool Multiple
		{
			get { return FMultiple; }
		}
	}
}
