/*
 * Reads and writes SAML metadata: an SSO descriptor gathers artifact resolution, single logout and
 * manage-name-ID service elements plus NameIDFormat strings. Endpoint types carry Binding,
 * Location and an optional ResponseLocation, and an indexed variant adds index and isDefault.
 * Loading goes downward: the descriptor selects child elements by name, creates an object of the
 * matching service type for each one and lets it parse its own attributes. Saving goes back up,
 * with the descriptor appending each child's element in a fixed order after the element its base
 * produces. Clear and Destroy run each class's own reset before the base version.
 */
using System;

using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;

using SBXMLSAMLCore;

namespace SBXMLSAMLMetadata
{
	/// <summary>
	/// Holds the service lists and NameIDFormat strings for SSO role descriptors, on top of what
	/// TElSAMLRoleDescriptorElement loads and saves.
	/// </summary>
	public class TElSAMLSSODescriptorType : TElSAMLRoleDescriptorElement
	{
		
		/// <summary>
		/// Loaded entries are created as TElSAMLArtifactResolutionServiceElement, and SaveToXML
		/// casts each entry back to that type to read ExplicitIndex and set _Index.
		/// </summary>
		protected internal SBLists.ArrayList FArtifactResolutionServices;
		
		protected internal SBLists.ArrayList FSingleLogoutServices;
		
		protected internal SBLists.ArrayList FManageNameIDServices;
		
		/// <summary>
		/// Plain strings, each the text content of one NameIDFormat element.
		/// </summary>
		protected internal SBStringList.TElStringList FNameIDFormats;
		
		/// <summary>
		/// When true, SaveToXML renumbers artifact resolution services that have no explicit index;
		/// the other lists are never renumbered.
		/// </summary>
		protected internal bool FAutoAssignIndexes;
		
		/// <summary>
		/// Shared by Clear and Destroy; the fields keep pointing at the same collection objects, so
		/// the instance stays usable after Clear.
		/// </summary>
		internal void Cleanup()
		{
			SBXMLSAMLCore.__Global.FreeList(FArtifactResolutionServices);
			SBXMLSAMLCore.__Global.FreeList(FSingleLogoutServices);
			SBXMLSAMLCore.__Global.FreeList(FManageNameIDServices);
			FNameIDFormats.Clear();
		}
		
		/// <summary>
		/// All four collections are created here and the rest of the class uses them without null
		/// checks.
		/// </summary>
		public TElSAMLSSODescriptorType() : base ()
		{
			FArtifactResolutionServices = new SBLists.ArrayList();
			FSingleLogoutServices = new SBLists.ArrayList();
			FManageNameIDServices = new SBLists.ArrayList();
			FNameIDFormats = new SBStringList.TElStringList();
			FAutoAssignIndexes = true;
		}
		
		/// <summary>
		/// Cleanup runs before the collection objects themselves go to FreeAndNil, so their
		/// contents are handled first; base.Destroy runs last.
		/// </summary>
		public override void Destroy()
		{
			TElSAMLSSODescriptorType self = this;
			self.Cleanup();
			object freed = self.FArtifactResolutionServices;
			SBUtils.__Global.FreeAndNil(ref freed);
			self.FArtifactResolutionServices = freed as SBLists.ArrayList;
			freed = self.FSingleLogoutServices;
			SBUtils.__Global.FreeAndNil(ref freed);
			self.FSingleLogoutServices = freed as SBLists.ArrayList;
			freed = self.FManageNameIDServices;
			SBUtils.__Global.FreeAndNil(ref freed);
			self.FManageNameIDServices = freed as SBLists.ArrayList;
			freed = self.FNameIDFormats;
			SBUtils.__Global.FreeAndNil(ref freed);
			self.FNameIDFormats = freed as SBStringList.TElStringList;
			base.Destroy();
		}
		
		/// <summary>
		/// Empties descriptor-specific content before the base class clears its own state.
		/// </summary>
		public override void Clear()
		{
			TElSAMLSSODescriptorType self = this;
			self.Cleanup();
			base.Clear();
		}
		
		/// <summary>
		/// Base content is loaded first, then the four child kinds in turn; entries are appended,
		/// and this method does not empty the lists itself.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			SBXMLSAMLCore.TElSAMLElement artSvc = default;
			SBXMLCore.TElXMLNamespaceMap ns = default;
			SBXMLCore.TElXMLNodeSet nodes = default;
			int i = 0;
			string metadataNamespace = default;
			// Chooses the namespace used to find children: a SAML 2.0 or 1.1 metadata namespace on
			// the element is kept, and anything else, including none, falls back to 2.0. For
			// example, an element in the 1.1 namespace has its md:SingleLogoutService children
			// searched in 1.1, while one in an unrelated namespace is searched as if it were 2.0.
			if (Element.NamespaceURI != "")
			{
				if (SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:metadata") || SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:1.1:metadata"))
				{
					metadataNamespace = Element.NamespaceURI;
				}
				else
				{
					metadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";
				}
			}
			else
			{
				metadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";
			}
			// Each child kind gets a new namespace map and node set, both released in the finally
			// block even if a child's LoadFromXML throws.
			ns = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				ns.AddNamespace("md", metadataNamespace);
				nodes = Element.SelectNodes("md:ArtifactResolutionService", ns);
				if (nodes != null)
				{
					// Counted loop over 0..Count-1: with 3 nodes stop is 2, becomes 3 after the
					// increment, and i runs 0, 1, 2; with no nodes stop is -1 and the body is
					// skipped.
					System.Int32 stop = nodes.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							// Each matching node gets a new object that parses its own attributes;
							// the list keeps that object after this method returns.
							artSvc = new TElSAMLArtifactResolutionServiceElement();
							artSvc.LoadFromXML(nodes.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
							FArtifactResolutionServices.Add(artSvc);
							i++;
						}
						while (i != stop);
					}
				}
			}
			finally
			{
				object freed = nodes;
				SBUtils.__Global.FreeAndNil(ref freed);
				nodes = freed as SBXMLCore.TElXMLNodeSet;
				freed = ns;
				SBUtils.__Global.FreeAndNil(ref freed);
				ns = freed as SBXMLCore.TElXMLNamespaceMap;
			}
			ns = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				ns.AddNamespace("md", metadataNamespace);
				nodes = Element.SelectNodes("md:SingleLogoutService", ns);
				if (nodes != null)
				{
					System.Int32 stop = nodes.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							artSvc = new TElSAMLSingleLogoutServiceElement();
							artSvc.LoadFromXML(nodes.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
							FSingleLogoutServices.Add(artSvc);
							i++;
						}
						while (i != stop);
					}
				}
			}
			finally
			{
				object freed = nodes;
				SBUtils.__Global.FreeAndNil(ref freed);
				nodes = freed as SBXMLCore.TElXMLNodeSet;
				freed = ns;
				SBUtils.__Global.FreeAndNil(ref freed);
				ns = freed as SBXMLCore.TElXMLNamespaceMap;
			}
			ns = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				ns.AddNamespace("md", metadataNamespace);
				nodes = Element.SelectNodes("md:ManageNameIDService", ns);
				if (nodes != null)
				{
					System.Int32 stop = nodes.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							artSvc = new TElSAMLManageNameIDServiceElement();
							artSvc.LoadFromXML(nodes.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
							FManageNameIDServices.Add(artSvc);
							i++;
						}
						while (i != stop);
					}
				}
			}
			finally
			{
				object freed = nodes;
				SBUtils.__Global.FreeAndNil(ref freed);
				nodes = freed as SBXMLCore.TElXMLNodeSet;
				freed = ns;
				SBUtils.__Global.FreeAndNil(ref freed);
				ns = freed as SBXMLCore.TElXMLNamespaceMap;
			}
			ns = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				ns.AddNamespace("md", metadataNamespace);
				// Only the element's text is stored, so attributes on NameIDFormat elements are
				// not kept.
				nodes = Element.SelectNodes("md:NameIDFormat", ns);
				if (nodes != null)
				{
					System.Int32 stop = nodes.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							FNameIDFormats.Add((nodes.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement).TextContent);
							i++;
						}
						while (i != stop);
					}
				}
			}
			finally
			{
				object freed = nodes;
				SBUtils.__Global.FreeAndNil(ref freed);
				nodes = freed as SBXMLCore.TElXMLNodeSet;
				freed = ns;
				SBUtils.__Global.FreeAndNil(ref freed);
				ns = freed as SBXMLCore.TElXMLNamespaceMap;
			}
		}
		
		/// <summary>
		/// Output order is fixed: the base element, then artifact resolution, single logout and
		/// manage-name-ID services, then NameIDFormat elements, whatever their order in a loaded
		/// document.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement entryElement = default;
			System.Int32 i = 0;
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			System.Int32 stop = FArtifactResolutionServices.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// Numbering is 1-based by list position: three artifact services with
					// ExplicitIndex false get index 1, 2 and 3. An entry with ExplicitIndex true
					// keeps its _Index; any other entry has its index replaced, including one read
					// from a document.
					if (FAutoAssignIndexes && !(FArtifactResolutionServices[i] as TElSAMLArtifactResolutionServiceElement).ExplicitIndex)
					{
						(FArtifactResolutionServices[i] as TElSAMLArtifactResolutionServiceElement)._Index = i + 1;
					}
					// Children are saved with the one-argument SaveToXML, so the Formatter passed
					// here does not reach them.
					entryElement = (FArtifactResolutionServices[i] as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
					result.AppendChild(entryElement);
					i++;
				}
				while (i != stop);
			}
			stop = FSingleLogoutServices.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					entryElement = (FSingleLogoutServices[i] as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
					result.AppendChild(entryElement);
					i++;
				}
				while (i != stop);
			}
			stop = FManageNameIDServices.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					entryElement = (FManageNameIDServices[i] as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
					result.AppendChild(entryElement);
					i++;
				}
				while (i != stop);
			}
			stop = FNameIDFormats.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// NameIDFormat elements are always created in the SAML 2.0 metadata namespace
					// with the descriptor's custom prefix, even when the list was loaded from a
					// 1.1 document.
					entryElement = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "NameIDFormat", FCustomPrefix);
					entryElement.TextContent = FNameIDFormats[i];
					result.AppendChild(entryElement);
					i++;
				}
				while (i != stop);
			}
			// Tracing runs only when a dumper is installed and its level is not ddlNone; it
			// serialises the whole result, so its cost grows with the element.
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && result != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLSSODescriptorType", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		/// <summary>
		/// Returns the live list, not a copy, so entries a caller adds are written by SaveToXML.
		/// </summary>
		public SBLists.ArrayList ArtifactResolutionServices
		{
			get
			{
				return FArtifactResolutionServices;
			}
		}
		
		public SBLists.ArrayList SingleLogoutServices
		{
			get
			{
				return FSingleLogoutServices;
			}
		}
		
		public SBLists.ArrayList ManageNameIDService
		{
			get
			{
				return FManageNameIDServices;
			}
		}
		
		public SBStringList.TElStringList NameIDFormats
		{
			get
			{
				return FNameIDFormats;
			}
		}
		
		public bool AutoAssignIndexes
		{
			get
			{
				return FAutoAssignIndexes;
			}
			set
			{
				FAutoAssignIndexes = value;
			}
		}
	}
	
	
	/// <summary>
	/// Base for metadata endpoint elements; the element's local name comes from FElementName rather
	/// than being fixed here.
	/// </summary>
	public class TElSAMLEndpointType : SBXMLSAMLCore.TElSAMLElement
	{
		
		/// <summary>
		/// Checked against the local name in LoadFromXML and used as the element name in SaveToXML;
		/// this class never assigns it.
		/// </summary>
		protected internal string FElementName;
		
		protected internal string FBinding;
		
		protected internal string FLocation;
		
		protected internal string FResponseLocation;
		
		/// <summary>
		/// Resets the three attribute strings but not FElementName, so the endpoint keeps its
		/// element name across Clear.
		/// </summary>
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FBinding);
			SBUtils.__Global.ReleaseString(ref FLocation);
			SBUtils.__Global.ReleaseString(ref FResponseLocation);
		}
		
		public TElSAMLEndpointType() : base ()
		{
			// Starts as the shared empty string, which SaveToXML compares ResponseLocation against
			// to decide whether to write it.
			FBinding = SBStrUtils.__Global.EmptyString;
			FLocation = SBStrUtils.__Global.EmptyString;
			FResponseLocation = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			TElSAMLEndpointType self = this;
			self.Cleanup();
			base.Destroy();
		}
		
		public override void Clear()
		{
			TElSAMLEndpointType self = this;
			self.Cleanup();
			base.Clear();
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// The trace runs before the null check and is guarded on Element being non-null.
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Element != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEndpointType", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null)
			{
				throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is compared; the element's namespace is not checked here.
			if (Element.LocalName != FElementName)
			{
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			}
			// Clear is virtual, so derived types reset their own fields here too; that is why
			// TElSAMLIndexedEndpointType reads its attributes only after calling this method.
			Clear();
			FXMLElement = Element;
			// Binding and Location are required and raise 725009 when absent, while a missing
			// ResponseLocation is left as Clear set it.
			SBXMLCore.TElXMLDOMNode attLoc = Element.Attributes.GetNamedItem("Binding");
			if (attLoc != null)
			{
				FBinding = (attLoc as SBXMLCore.TElXMLDOMAttr).Value;
			}
			else
			{
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			}
			attLoc = Element.Attributes.GetNamedItem("Location");
			if (attLoc != null)
			{
				FLocation = (attLoc as SBXMLCore.TElXMLDOMAttr).Value;
			}
			else
			{
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			}
			attLoc = Element.Attributes.GetNamedItem("ResponseLocation");
			if (attLoc != null)
			{
				FResponseLocation = (attLoc as SBXMLCore.TElXMLDOMAttr).Value;
			}
		}
		
		/// <summary>
		/// Always writes in the SAML 2.0 metadata namespace; Binding and Location are written even
		/// when empty, ResponseLocation only when it differs from the empty string.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && Document != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEndpointType", "SaveToXML", "Document: " + Document.InnerXML);
			}
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName, FCustomPrefix);
			result.SetAttribute("Binding", FBinding);
			result.SetAttribute("Location", FLocation);
			if (FResponseLocation != SBStrUtils.__Global.EmptyString)
			{
				result.SetAttribute("ResponseLocation", FResponseLocation);
			}
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && result != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEndpointType", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		public string Binding
		{
			get
			{
				return FBinding;
			}
			set
			{
				FBinding = value;
			}
		}
		
		public string Location
		{
			get
			{
				return FLocation;
			}
			set
			{
				FLocation = value;
			}
		}
		
		public string ResponseLocation
		{
			get
			{
				return FResponseLocation;
			}
			set
			{
				FResponseLocation = value;
			}
		}
	}
	
	
	/// <summary>
	/// Adds the index and isDefault attributes of indexed endpoints.
	/// </summary>
	public class TElSAMLIndexedEndpointType : TElSAMLEndpointType
	{
		
		/// <summary>
		/// -1 means no index has been loaded or assigned; SaveToXML still writes it, as index="-1".
		/// </summary>
		protected internal int FIndex;
		
		protected internal bool FIsDefault;
		
		/// <summary>
		/// Decides whether isDefault is written; IsDefault alone has no effect on output unless
		/// this is true.
		/// </summary>
		protected internal bool FUseDefault;
		
		/// <summary>
		/// Read by TElSAMLSSODescriptorType.SaveToXML to keep this index instead of renumbering;
		/// nothing in this class sets it.
		/// </summary>
		protected internal bool FExplicitIndex;
		
		public TElSAMLIndexedEndpointType() : base ()
		{
			FIndex = -1;
			FIsDefault = false;
			FUseDefault = false;
			FExplicitIndex = false;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Restores the constructor defaults; base.LoadFromXML reaches this through the virtual
		/// Clear.
		/// </summary>
		public override void Clear()
		{
			FIndex = -1;
			FIsDefault = false;
			FUseDefault = false;
			FExplicitIndex = false;
			base.Clear();
		}
		
		/// <summary>
		/// The base call checks the element, clears this object and reads Binding and Location, so
		/// the index fields must be read after it; index is required, isDefault optional.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			SBXMLCore.TElXMLDOMNode attr = Element.Attributes.GetNamedItem("index");
			if (attr != null)
			{
				FIndex = SBStrUtils.__Global.StrToInt((attr as SBXMLCore.TElXMLDOMAttr).Value);
			}
			else
			{
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			}
			attr = Element.Attributes.GetNamedItem("isDefault");
			if (attr != null)
			{
				// Presence of isDefault alone sets UseDefault, so saving writes the attribute back
				// even when its value is false.
				FIsDefault = SBXMLSAMLCore.__Global.XMLStrToBool((attr as SBXMLCore.TElXMLDOMAttr).Value);
				FUseDefault = true;
			}
		}
		
		/// <summary>
		/// index is always added after the base attributes; isDefault only when UseDefault is true,
		/// so IsDefault=true with UseDefault=false writes no isDefault attribute.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			result.SetAttribute("index", SBStrUtils.__Global.IntToStr(FIndex));
			if (FUseDefault)
			{
				result.SetAttribute("isDefault", SBXMLSAMLCore.__Global.BoolToXMLStr(FIsDefault));
			}
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && result != null)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLIndexedEndpointType", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		/// <summary>
		/// Setting this does not set ExplicitIndex, so with auto assignment on, the owning
		/// descriptor's SaveToXML can still replace the value.
		/// </summary>
		public int _Index
		{
			get
			{
				return FIndex;
			}
			set
			{
				FIndex = value;
			}
		}
		
		public bool IsDefault
		{
			get
			{
				return FIsDefault;
			}
			set
			{
				FIsDefault = value;
			}
		}
		
		public bool UseDefault
		{
			get
			{
				return FUseDefault;
			}
			set
			{
				FUseDefault = value;
			}
		}
		
		public bool ExplicitIndex
		{
			get
			{
				return FExplicitIndex;
			}
			set
			{
				FExplicitIndex = value;
			}
		}
	}
}
