/*
 * Holds one trust-service "ServiceInformation" entry of a trusted list and moves it between an
 * in-memory node and XML. LoadFromXML fills the fields from child elements, SaveToXML writes them
 * back in a fixed order, and Assign, Clear and IsEmpty copy, reset and test the same set of
 * fields. The string and time fields are plain values, while the name, identity, URI, supply-point
 * and extension fields are child node objects that this instance owns for its whole life. Three
 * predicates sort the service type identifier into qualified, non-qualified and national groups,
 * and a nested MetaClass lets generic node code create instances.
 */
using System;
using SBXMLCore;


namespace SBTrustedListCore
{
	public class TElTSLTSPServiceInformation : TElTSLNode
	{
		
		/// <summary>
		/// Raw service type URI; it is the only input to the three classification predicates below.
		/// </summary>
		protected internal string FServiceTypeIdentifier;
		/// <summary>
		/// Child node objects are created once in the constructor and then only cleared, assigned
		/// or reloaded, so references returned by the read-only properties stay valid until
		/// Destroy.
		/// </summary>
		protected internal TElTSLInternationalNames FServiceName;	
		protected internal TElTSLDigitalIdentityList FServiceDigitalIdentity;
		protected internal string FServiceStatus;
		/// <summary>
		/// Holds EmptyDateTime until a StatusStartingTime element is loaded or the property is set.
		/// </summary>
		protected internal DateTime FStatusStartingTime;
		protected internal TElTSLMultiLangURIList FSchemeServiceDefinitionURI;
		protected internal TElTSLServiceSupplyPoints FServiceSupplyPoints;
		protected internal TElTSLMultiLangURIList FTSPServiceDefinitionURI;
		protected internal TElTSLExtensionList FServiceInformationExtensions;

		/// <summary>
		/// Uses "ServiceInformation" as the element name, which is also the name
		/// MetaClass.NewInstance produces.
		/// </summary>
		public TElTSLTSPServiceInformation() : this("ServiceInformation")
		{   
		}

		/// <summary>
		/// The URI lists and the extension list get fixed element names here; the digital identity
		/// list and supply points are built with their own constructors' defaults.
		/// </summary>
		public TElTSLTSPServiceInformation(string AXMLName) : base (AXMLName)
		{
			FServiceTypeIdentifier = SBStrUtils.__Global.EmptyString;
			FServiceName = new TElTSLInternationalNames("ServiceName");	
			FServiceDigitalIdentity = new TElTSLDigitalIdentityList();
			FServiceStatus = SBStrUtils.__Global.EmptyString;
			FStatusStartingTime = SBDateUtils.__Global.EmptyDateTime();
			FSchemeServiceDefinitionURI = new TElTSLMultiLangURIList("SchemeServiceDefinitionURI");
			FServiceSupplyPoints = new TElTSLServiceSupplyPoints();
			FTSPServiceDefinitionURI = new TElTSLMultiLangURIList("TSPServiceDefinitionURI");
			FServiceInformationExtensions = new TElTSLExtensionList("ServiceInformationExtensions");
		}

		/// <summary>
		/// FreeAndNil takes its argument by ref as an object, so each field is copied into tempObj,
		/// passed in, then written back with a cast so the field holds whatever FreeAndNil left
		/// there. The base class is destroyed last, after every owned child.
		/// </summary>
		public override void Destroy()
		{
			object tempObj;
			
			tempObj = FServiceName;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FServiceName = (TElTSLInternationalNames)tempObj;
			tempObj = FServiceDigitalIdentity;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FServiceDigitalIdentity = (TElTSLDigitalIdentityList)tempObj;
			tempObj = FSchemeServiceDefinitionURI;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FSchemeServiceDefinitionURI = (TElTSLMultiLangURIList)tempObj;
			tempObj = FServiceSupplyPoints;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FServiceSupplyPoints = (TElTSLServiceSupplyPoints)tempObj;
			tempObj = FTSPServiceDefinitionURI;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FTSPServiceDefinitionURI = (TElTSLMultiLangURIList)tempObj;
			tempObj = FServiceInformationExtensions;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FServiceInformationExtensions = (TElTSLExtensionList)tempObj;
			SBUtils.__Global.ReleaseString(ref FServiceTypeIdentifier);
			SBUtils.__Global.ReleaseString(ref FServiceStatus);
			base.Destroy();
		}

		public override void Assign(TElTSLNode Source)
		{
			// Rejects any source that is not this type with EElTSLError before touching state, so
			// a failed call leaves this node unchanged.
			if (!(Source is TElTSLTSPServiceInformation)) throw new EElTSLError(741381, "Invalid type cast");
			base.Assign(Source);
			TElTSLTSPServiceInformation tsp = Source as TElTSLTSPServiceInformation;
			// Strings and the DateTime are copied by value, while child nodes are copied through
			// their own Assign so this node keeps its own objects instead of sharing the source's.
			FServiceTypeIdentifier = tsp.FServiceTypeIdentifier;
			FServiceName.Assign(tsp.FServiceName);
			FServiceDigitalIdentity.Assign(tsp.FServiceDigitalIdentity);
			FServiceStatus = tsp.FServiceStatus;
			FStatusStartingTime = tsp.FStatusStartingTime;
			FSchemeServiceDefinitionURI.Assign(tsp.FSchemeServiceDefinitionURI);
			FServiceSupplyPoints.Assign(tsp.FServiceSupplyPoints);
			FTSPServiceDefinitionURI.Assign(tsp.FTSPServiceDefinitionURI);
			FServiceInformationExtensions.Assign(tsp.FServiceInformationExtensions);
		}

		public override void Clear()
		{ 
			// Children are cleared in place rather than replaced, so objects already handed out
			// through the properties keep pointing at this node's data.
			base.Clear();
			SBUtils.__Global.ReleaseString(ref FServiceTypeIdentifier);
			FServiceName.Clear();
			FServiceDigitalIdentity.Clear();
			SBUtils.__Global.ReleaseString(ref FServiceStatus);
			// Resets the timestamp to the same EmptyDateTime value the constructor uses.
			FStatusStartingTime = SBDateUtils.__Global.EmptyDateTime();
			FSchemeServiceDefinitionURI.Clear();
			FServiceSupplyPoints.Clear();
			FTSPServiceDefinitionURI.Clear();
			FServiceInformationExtensions.Clear();
		}
		
		public override bool IsEmpty()
		{
			// True only when both strings are null or empty and every child node reports empty;
			// StatusStartingTime does not take part in this test.
			return string.IsNullOrEmpty(FServiceTypeIdentifier) && FServiceName.IsEmpty() && FServiceDigitalIdentity.IsEmpty() &&
				string.IsNullOrEmpty(FServiceStatus)   && FSchemeServiceDefinitionURI.IsEmpty() && FServiceSupplyPoints.IsEmpty() &&
				FTSPServiceDefinitionURI.IsEmpty() && FServiceInformationExtensions.IsEmpty();
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			// The base class loads first; then the namespace chosen by ATSLVersion is used for
			// every child lookup, so elements in another namespace are not found.
			base.LoadFromXML(Element, ATSLVersion);
			TElXMLDOMElement child;
			string tslns = __Global.GetTSLNamespaceURI(ATSLVersion);
			// Each element is looked up by local name; when it is absent the matching field keeps
			// its current value, so loading into a node that was not cleared first merges with
			// what it already held.
			child = SBXMLUtils.__Global.FindChildElement(Element, "ServiceTypeIdentifier", tslns);
			if (child != null)
				FServiceTypeIdentifier = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(child));
			child = SBXMLUtils.__Global.FindChildElement(Element, "ServiceName", tslns);
			if (child != null)
				FServiceName.LoadFromXML(child, ATSLVersion);
			child = SBXMLUtils.__Global.FindChildElement(Element, "ServiceDigitalIdentity", tslns);
			if (child != null)
				FServiceDigitalIdentity.LoadFromXML(child, ATSLVersion);
			child = SBXMLUtils.__Global.FindChildElement(Element, "ServiceStatus", tslns);
			if (child != null)
				FServiceStatus = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(child));
			child = SBXMLUtils.__Global.FindChildElement(Element, "StatusStartingTime", tslns);
			if (child != null)
				FStatusStartingTime = SBXMLUtils.__Global.XMLStringToDateTime(SBXMLUtils.__Global.GetStrictTextFromXMLElement(child));
			child = SBXMLUtils.__Global.FindChildElement(Element, "SchemeServiceDefinitionURI", tslns);
			if (child != null)
				FSchemeServiceDefinitionURI.LoadFromXML(child, ATSLVersion);
			child = SBXMLUtils.__Global.FindChildElement(Element, "ServiceSupplyPoints", tslns);
			if (child != null)
				FServiceSupplyPoints.LoadFromXML(child, ATSLVersion);
			child = SBXMLUtils.__Global.FindChildElement(Element, "TSPServiceDefinitionURI", tslns);
			if (child != null)
				FTSPServiceDefinitionURI.LoadFromXML(child, ATSLVersion);
			child = SBXMLUtils.__Global.FindChildElement(Element, "ServiceInformationExtensions", tslns);
			if (child != null)
				FServiceInformationExtensions.LoadFromXML(child, ATSLVersion);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result, el;
			string str, tslns;
			// The base creates the container element; the namespace comes from the FTSLVersion
			// field, not from a parameter, so that field must be set before saving.
			Result = base.SaveToXML(Document, Formatter);
			tslns = __Global.GetTSLNamespaceURI(FTSLVersion);
			// Elements are appended in this fixed order, which sets their order in the output;
			// reordering these blocks changes the XML produced.
			el = Document.CreateElementNS(tslns, "ServiceTypeIdentifier");
			str = SBXMLUtils.__Global.StringToXMLString(FServiceTypeIdentifier);
			// ServiceTypeIdentifier, ServiceStatus and StatusStartingTime are always written, even
			// when empty.
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, el, str, 0);
			// Each child receives this node's FTSLVersion before it is appended so it writes
			// itself in the same namespace; ServiceName and ServiceDigitalIdentity are always
			// appended.
			FServiceName.FTSLVersion = FTSLVersion;
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FServiceName, Document);
			FServiceDigitalIdentity.FTSLVersion = FTSLVersion;
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FServiceDigitalIdentity, Document);
			el = Document.CreateElementNS(tslns, "ServiceStatus");
			str = SBXMLUtils.__Global.StringToXMLString(FServiceStatus);
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, el, str, 0);
			el = Document.CreateElementNS(tslns, "StatusStartingTime");
			// Formatted with seconds; an unset time is still written, as whatever EmptyDateTime
			// formats to.
			str = SBXMLUtils.__Global.DateTimeToXMLString(FStatusStartingTime, SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, el, str, 0);
			// The four trailing children are written only when non-empty, so an empty list
			// produces no element at all.
			if (!FSchemeServiceDefinitionURI.IsEmpty())
			{
				FSchemeServiceDefinitionURI.FTSLVersion = FTSLVersion;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FSchemeServiceDefinitionURI, Document);
			}
			if (!FServiceSupplyPoints.IsEmpty())
			{
				FServiceSupplyPoints.FTSLVersion = FTSLVersion;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FServiceSupplyPoints, Document);
			}
			if (!FTSPServiceDefinitionURI.IsEmpty())
			{
				FTSPServiceDefinitionURI.FTSLVersion = FTSLVersion;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPServiceDefinitionURI, Document);
			}
			if (!FServiceInformationExtensions.IsEmpty())
			{
				FServiceInformationExtensions.FTSLVersion = FTSLVersion;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FServiceInformationExtensions, Document);
			}
			return Result;
		}
	
		/// <summary>
		/// Compares the identifier with StringEquals against a fixed list of 14 service type URIs,
		/// returning true on the first match. For example, an identifier ending in "Svctype/CA/QC"
		/// matches here, while one ending in "Svctype/CA/PKC" does not.
		/// </summary>
		public bool IsQualifiedTrustService()
		{
			return SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/CA/QC") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP/QC") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/CRL/QC") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/TSA/QTST") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EDS/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EDS/REM/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/PSES/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/QESValidation/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/RemoteQSigCDManagement/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/RemoteQSealCDManagement/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/RemoteQSCDManagement/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EAA/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/ElectronicArchiving/Q") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/Ledgers/Q");
		}

		/// <summary>
		/// Same kind of check against a list of 24 URIs, which shares no entry with the qualified
		/// list; so "Svctype/TSA" and "Svctype/TSA/TSS-QC" match here but "Svctype/TSA/QTST" does
		/// not.
		/// </summary>
		public bool IsNonQualifiedTrustService()
		{
			return SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/CA/PKC") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/CRL") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/TSA") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/TSA/TSS-QC") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/TSA/TSS-AdESQCandQES") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EDS") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EDS/REM") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/PSES") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/AdESValidation") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/AdESGeneration") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/RemoteSigCDManagement") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/RemoteSealCDManagement") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EAA") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/ElectronicArchiving") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/Ledgers") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/PKCValidation") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/PKCPreservation") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EAAValidation") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/TSTValidation") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EDSValidation") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/EAA/Pub-EAA") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/CA/PKC/CertsforOtherTypesOfTS") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/PKCValidation/CertsforOtherTypesOfTS");
		}

		/// <summary>
		/// Checks against 15 further URIs, including the "unspecified" type. No URI appears in more
		/// than one of the three lists, so at most one predicate returns true, and an identifier in
		/// none of them, or an empty one, makes all three false.
		/// </summary>
		public bool IsNationalTrustService()
		{
			return SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/RA") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/RA/nothavingPKIid") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/ACA") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/SignaturePolicyAuthority") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/Archiv") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/Archiv/nothavingPKIid") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/IdV") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/IdV/nothavingPKIid") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/KEscrow") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/KEscrow/nothavingPKIid") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/PPwd") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/PPwd/nothavingPKIid") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/TLIssuer") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/NationalRootCA-QC") || SBStrUtils.__Global.StringEquals(FServiceTypeIdentifier, "http://uri.etsi.org/TrstSvc/Svctype/unspecified");
		}

		/// <summary>
		/// The setter stores the value as given, with no check against the lists used by the
		/// classification predicates.
		/// </summary>
		public string ServiceTypeIdentifier
		{
			get
			{
				return FServiceTypeIdentifier;
			}
			set
			{
				FServiceTypeIdentifier = value;
			}
		}

		/// <summary>
		/// Getter-only: callers change the names by editing the returned object, which this node
		/// owns and frees in Destroy.
		/// </summary>
		public TElTSLInternationalNames ServiceName
		{
			get
			{
				return FServiceName;
			}
		}

		public TElTSLDigitalIdentityList ServiceDigitalIdentity
		{
			get
			{
				return FServiceDigitalIdentity;
			}
		}

		public string ServiceStatus
		{
			get
			{
				return FServiceStatus;
			}
			set
			{
				FServiceStatus = value;
			}
		}

		/// <summary>
		/// Stored as given; SaveToXML formats it with seconds, so finer precision is dropped on
		/// output.
		/// </summary>
		public DateTime StatusStartingTime
		{
			get
			{
				return FStatusStartingTime;
			}
			set
			{
				FStatusStartingTime = value;
			}
		}

		public TElTSLMultiLangURIList SchemeServiceDefinitionURI
		{
			get
			{
				return FSchemeServiceDefinitionURI;
			}		
		}

		public TElTSLServiceSupplyPoints ServiceSupplyPoints
		{
			get
			{
				return FServiceSupplyPoints;
			}		
		}

		public TElTSLMultiLangURIList TSPServiceDefinitionURI
		{
			get
			{
				return FTSPServiceDefinitionURI;
			}		
		}

		public TElTSLExtensionList ServiceInformationExtensions
		{
			get
			{
				return FServiceInformationExtensions;	
			}		
		}
		/// <summary>
		/// Returns the shared singleton so generic node code can ask for the runtime type or create
		/// a new node of this type.
		/// </summary>
		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLTSPServiceInformation.MetaClass.Instance;
		}

		/// <summary>
		/// One instance per process, created by the static constructor and reached only through
		/// Instance, since the instance constructor is protected internal.
		/// </summary>
		public new class MetaClass : TElTSLNode.MetaClass
		{
			public static readonly MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElTSLTSPServiceInformation);
			}

			/// <summary>
			/// Creates a node with the default "ServiceInformation" element name.
			/// </summary>
			public object NewInstance()
			{
				return new TElTSLTSPServiceInformation();
			}

			/// <summary>
			/// Creates a node with the given element name, for when the same structure appears
			/// under a different tag.
			/// </summary>
			public override object @new(string AXMLName)
			{
				return new TElTSLTSPServiceInformation(AXMLName);
			}
		}
	}
}
