/*
 * Models the validation-data elements of an XAdES signature as objects that load from a DOM tree
 * and save back to it, plus two list types that own timestamp and any-validation-data entries.
 * TElXMLValidationData keeps Id and URI attributes and two child containers, certificate values
 * and revocation values, which are created lazily with the element's version on first property
 * read. LoadFromXML reads the attributes and fills a child container only when the matching child
 * element is found. SaveToXML writes attributes and children only when they hold data, so an empty
 * container never appears in the output. The list classes free an entry on Delete and every entry
 * on Clear, and Destroy runs Clear.
 */
using System;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;

namespace SBXMLAdES {

	/// <summary>
	/// This component is a node in the XML document tree, which is used to hold a set of certificates and/or revocation information associated with a set of signatures in the document.
	/// </summary>
	/// <remarks>
	/// Please, check the <c>Name</c> property value for the real element name
	/// of the element loaded or saved.
	/// </remarks>
	public class TElXMLValidationData : TElXMLAdESElement
	{
		/// <summary>
		/// Id attribute. It holds the empty XML string after construction or Clear, and SaveToXML
		/// writes it only when it is non-empty.
		/// </summary>
		protected internal String FID;

		protected internal String FURI;

		/// <summary>
		/// Null until GetCertificateValues creates it or the setter assigns it; Destroy and Clear
		/// free whatever it holds.
		/// </summary>
		protected internal TElXMLCertificateValues FCertificateValues;

		protected internal TElXMLRevocationValues FRevocationValues;

		/// <returns>the value of CertificateValues</returns>
        protected internal TElXMLCertificateValues GetCertificateValues()
		{
			// Creates the container on first use with this element's version, so the
			// CertificateValues getter never returns null.
			if (!SBUtils.__Global.IsAlive(FCertificateValues))
			{
				FCertificateValues = new TElXMLCertificateValues(FVersion);
			}
			
			return FCertificateValues;
		}

		/// <returns>the value of RevocationValues</returns>
        protected internal TElXMLRevocationValues GetRevocationValues()
		{
			// Same lazy creation as the certificate container, so the RevocationValues getter
			// never returns null.
			if ((FRevocationValues == null))
			{
				FRevocationValues = new TElXMLRevocationValues(FVersion);
			}
			
			return FRevocationValues;
		}

		/// <summary>
		/// Both shorter constructors delegate to the full one and pass true for SupportedV141.
		/// </summary>
		public TElXMLValidationData(Int16 AVersion) : this(AVersion, "ValidationData", true)
		{
		}

		public TElXMLValidationData(Int16 AVersion, String AName) : this(AVersion, AName, true)
		{
		}

		/// <summary>
		/// The child containers start as null, so IsEmpty and SaveToXML pass over them until
		/// something creates them.
		/// </summary>
		public TElXMLValidationData(Int16 AVersion, String AName, Boolean SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			FCertificateValues = null;
			FRevocationValues = null;
		}

		public override void  Destroy()
		{
			// The field is copied into an Object local because the ref parameter of FreeAndNil is
			// typed Object, and the field is then reassigned from that local.
			Object LObj = FCertificateValues;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FCertificateValues = (TElXMLCertificateValues)LObj;
			LObj = FRevocationValues;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FRevocationValues = (TElXMLRevocationValues)LObj;
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FURI);
			base.Destroy();
		}

		public override void  Assign(TElXMLAdESElement Source)
		{
			throw new EElXMLAdESError("Not implemented");
		}

		public override void  Clear()
		{
			// Base state is reset first, then the attributes and both containers. A later property
			// read recreates a container empty.
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			Object LObj = FCertificateValues;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FCertificateValues = (TElXMLCertificateValues)LObj;
			LObj = FRevocationValues;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FRevocationValues = (TElXMLRevocationValues)LObj;
		}

		public override Boolean IsEmpty()
		{
			// Empty only when both attributes are null or zero-length and each container is absent
			// or reports itself empty. For example, an element with only URI set returns false.
			return ((FID == null) || (FID.Length == 0)) && ((FURI == null) || (FURI.Length == 0)) && ((FCertificateValues == null) || FCertificateValues.IsEmpty()) && ((FRevocationValues == null) || FRevocationValues.IsEmpty());
		}

		public override void  LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// The attributes are assigned from the element on each load, replacing earlier values.
			FID = Element["Id"];
			FURI = Element["URI"];
			TElXMLDOMElement LElement;
			// Loading through the CertificateValues property rather than the field means the
			// container is created only when the child element exists.
			LElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertificateValues", "http://uri.etsi.org/01903/v1.3.2#");
			if ((LElement != null))
			{
				CertificateValues.LoadFromXML(LElement);
			}
			
			LElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "RevocationValues", "http://uri.etsi.org/01903/v1.3.2#");
			if ((LElement != null))
			{
				RevocationValues.LoadFromXML(LElement);
			}
			
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			// The base class builds the element. Attributes and children are added only when they
			// hold data, so a created but unfilled container adds no child.
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if ((FID != null) && (FID.Length > 0))
			{
				Result["Id"] = FID;
			}
			
			if ((FURI != null) && (FURI.Length > 0))
			{
				Result["URI"] = FURI;
			}
			
			if (SBUtils.__Global.IsAlive(FCertificateValues) && !FCertificateValues.IsEmpty())
			{
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FCertificateValues, Document);
			}
			
			if ((FRevocationValues != null) && !FRevocationValues.IsEmpty())
			{
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FRevocationValues, Document);
			}
			
			return Result;
		}

		/// <summary>
		/// This element contains the ID of the element. This ID can be used to identify this element in other elements or in sources. 
		/// </summary>
		public String ID
		{
			get
			{
				return FID;
			}
			
			set
			{
				FID = value;
			}
			
		}

		/// <summary>
		/// This element contains the URI attribute of the element.
		/// </summary>
		public String URI
		{
			get
			{
				return FURI;
			}
			
			set
			{
				FURI = value;
			}
			
		}

		/// <summary>
		/// This element contains a list of associated certificate value lists. 
		/// </summary>
		public TElXMLCertificateValues CertificateValues
		{
			get
			{
				// Reading this property creates the container. After a read on a fresh element the
				// field is non-null, but IsEmpty still depends on the container's own IsEmpty.
				return GetCertificateValues();
			}
			
			set
			{
				// The assigned container is held in the field, so Destroy and Clear free it later.
				FCertificateValues = value;
			}
			
		}

		/// <summary>
		/// This element contains a list of associated revocation value lists.     
		/// </summary>
		public TElXMLRevocationValues RevocationValues
		{
			get
			{
				return GetRevocationValues();
			}
			
			set
			{
				FRevocationValues = value;
			}
			
		}

		#region Copyable
		/// <summary>
		/// Returns the shared metaclass singleton, which creates elements of this exact type from a
		/// version and a name.
		/// </summary>
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLValidationData.MetaClass.Instance;
		}
		public new class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected internal MetaClass()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElXMLValidationData);
			}
			public Object NewElement(Int16 AVersion)
			{
				return new TElXMLValidationData(AVersion);
			}
			
			public Object NewElement(Int16 AVersion, String AName)
			{
				return new TElXMLValidationData(AVersion, AName);
			}
			
			/// <summary>
			/// Create is the override reached through a base-typed metaclass. The NewElement
			/// overloads exist only on this type and use the default name or SupportedV141 = true.
			/// </summary>
			public override Object Create(Int16 AVersion, String AName, Boolean SupportedV141)
			{
				return new TElXMLValidationData(AVersion, AName, SupportedV141);
			}
			
		}
		#endregion
	}


	/// <summary>
	/// This component is a node in the XML document tree, which is used to hold a set of certificates and/or revocation information associated with a set of signatures in the document.
	/// </summary>
	/// <remarks>
	/// Please, check the <c>Name</c> property value for the real element name
	/// of the element loaded or saved.
	/// </remarks>
	public class TElXMLAnyValidationData : TElXMLValidationData
	{
		/// <summary>
		/// Returns a new instance under the default AnyValidationData name. No data is copied from
		/// this one.
		/// </summary>
		protected internal override TElXMLAdESElement CreateInstance(Int16 AVersion)
		{
			TElXMLAdESElement Result = new TElXMLAnyValidationData(AVersion);
			return Result;
		}

		/// <summary>
		/// Only the default element name differs from the base class; loading, saving and emptiness
		/// are inherited.
		/// </summary>
		public TElXMLAnyValidationData(Int16 AVersion) : this(AVersion, "AnyValidationData", true)
		{
		}

		public TElXMLAnyValidationData(Int16 AVersion, String AName) : this(AVersion, AName, true)
		{
		}

		public TElXMLAnyValidationData(Int16 AVersion, String AName, Boolean SupportedV141) : base(AVersion, AName, SupportedV141)
		{
		}
		#region Copyable
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLAnyValidationData.MetaClass.Instance;
		}
		public new class MetaClass : TElXMLValidationData.MetaClass
		{
			/// <summary>
			/// Because new hides the base Instance field, this singleton and
			/// TElXMLValidationData.MetaClass.Instance are separate objects.
			/// </summary>
			public static new readonly MetaClass Instance = new MetaClass();
			protected internal MetaClass()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElXMLAnyValidationData);
			}
			/// <summary>
			/// NewElement is hidden rather than overridden. A call through a
			/// TElXMLValidationData.MetaClass-typed reference therefore builds a
			/// TElXMLValidationData.
			/// </summary>
			public new Object NewElement(Int16 AVersion)
			{
				return new TElXMLAnyValidationData(AVersion);
			}
			
			public new Object NewElement(Int16 AVersion, String AName)
			{
				return new TElXMLAnyValidationData(AVersion, AName);
			}
			
			public override Object Create(Int16 AVersion, String AName, Boolean SupportedV141)
			{
				return new TElXMLAnyValidationData(AVersion, AName, SupportedV141);
			}
			
		}
		#endregion
	}


	public class TElXMLTimeStampValidationDataList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds TElXMLTimeStampValidationData items. Delete and Clear free them.
		/// </summary>
		protected internal SBLists.ArrayList FTSPValidationDataList;

		protected internal Int32 GetCount()
		{
			return FTSPValidationDataList.Count;
		}

		protected internal TElXMLTimeStampValidationData GetTimeStampValidationData(Int32 Index)
		{
			// Valid indexes run from 0 to Count-1. With 3 items, index 3 or -1 raises the
			// out-of-bounds error, which carries the index.
			if ((Index >= 0) && (Index < Count))
			{
                var result = FTSPValidationDataList[Index] as TElXMLTimeStampValidationData;
                return result;
			}
			else
			{
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		public TElXMLTimeStampValidationDataList()
		{
			FTSPValidationDataList = new SBLists.ArrayList();
		}

		public override void  Destroy()
		{
			Clear();
			Object LObj = FTSPValidationDataList;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FTSPValidationDataList = (SBLists.ArrayList)LObj;
			base.Destroy();
		}

		public Int32 Add(TElXMLTimeStampValidationData AValidationData)
		{
			// A null item is not stored. The method returns -1 instead of a position, and Count
			// stays the same.
			if ((AValidationData != null))
			{
				return FTSPValidationDataList.Add(AValidationData);
			}
			else
			{
				return -1;
			}
		}

		public void  Insert(Int32 Index, TElXMLTimeStampValidationData AValidationData)
		{
			FTSPValidationDataList.Insert(Index, AValidationData);
		}

		public void  Delete(Int32 Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				(FTSPValidationDataList[Index] as TElXMLTimeStampValidationData).Free();
				// The item is freed before its slot is removed, so a reference obtained earlier
				// from the indexer must not be used afterwards.
				FTSPValidationDataList.RemoveAt(Index);
			}
			else
			{
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		public void  Clear()
		{
			// Each item is freed and its slot set to null before the list is emptied. Destroy
			// calls this first, so the items are released before the list itself.
			for (Int32 i = 0; i <= FTSPValidationDataList.Count - 1; i++ )
			{
				(FTSPValidationDataList[i] as TElXMLTimeStampValidationData).Free();
				FTSPValidationDataList[i] = null;
			}
			FTSPValidationDataList.Clear();
		}

		public Int32 Count
		{
			get
			{
				return GetCount();
			}
			
		}

		/// <summary>
		/// IndexerName publishes the indexer under the name TimeStampValidationData for languages
		/// that use named indexed properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("TimeStampValidationData")]
		public TElXMLTimeStampValidationData this[Int32 Index]
        {
			get
			{
				return GetTimeStampValidationData(Index);
			}
			
		}

	}


	/// <summary>
	/// Applies the same ownership and index rules as the timestamp list to TElXMLAnyValidationData
	/// items.
	/// </summary>
	public class TElXMLAnyValidationDataList : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.ArrayList FAnyValidationDataList;

		protected internal Int32 GetCount()
		{
			return FAnyValidationDataList.Count;
		}

		protected internal TElXMLAnyValidationData GetAnyValidationData(Int32 Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
                // The index check above means only an in-range slot is read. With 2 items, index 2
                // raises the error.
                var result = FAnyValidationDataList[Index] as TElXMLAnyValidationData;
                return result;
			}
			else
			{
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		public TElXMLAnyValidationDataList()
		{
			FAnyValidationDataList = new SBLists.ArrayList();
		}

		public override void  Destroy()
		{
			Clear();
			Object LObj = FAnyValidationDataList;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FAnyValidationDataList = (SBLists.ArrayList)LObj;
			base.Destroy();
		}

		public Int32 Add(TElXMLAnyValidationData AValidationData)
		{
			// Returns the position of the appended item, or -1 for null.
			if ((AValidationData != null))
			{
				return FAnyValidationDataList.Add(AValidationData);
			}
			else
			{
				return -1;
			}
		}

		public void  Insert(Int32 Index, TElXMLAnyValidationData AValidationData)
		{
			FAnyValidationDataList.Insert(Index, AValidationData);
		}

		public void  Delete(Int32 Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				(FAnyValidationDataList[Index] as TElXMLAnyValidationData).Free();
				// The freed item's slot is removed, so later items shift down by one. Deleting
				// index 0 of 3 leaves the old index 1 at 0.
				FAnyValidationDataList.RemoveAt(Index);
			}
			else
			{
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		public void  Clear()
		{
			// Frees every entry before emptying the list. Destroy depends on this to release the
			// entries.
			for (Int32 i = 0; i <= FAnyValidationDataList.Count - 1; i++ )
			{
				(FAnyValidationDataList[i] as TElXMLAnyValidationData).Free();
				FAnyValidationDataList[i] = null;
			}
			FAnyValidationDataList.Clear();
		}

		public Int32 Count
		{
			get
			{
				return GetCount();
			}
			
		}

		/// <summary>
		/// Named AnyValidationData for languages that expose indexers as named properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AnyValidationData")]
		public TElXMLAnyValidationData this[Int32 Index]
        {
			get
			{
				return GetAnyValidationData(Index);
			}
			
		}
	}
	

}
