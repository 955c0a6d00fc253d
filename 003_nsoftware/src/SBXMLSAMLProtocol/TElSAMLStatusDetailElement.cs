/*
 * Models several SAML protocol elements: a StatusDetail container of arbitrary child elements, a
 * Response that carries assertions, a NameIDMapping request and response, and an IDPEntry. Each
 * class pairs a Cleanup that releases its owned fields with overrides of Clear and Destroy that
 * call Cleanup before the base. LoadFromXML reads a DOM element's attributes or children into
 * typed objects. SaveToXML builds a DOM element in the given document and appends the children in
 * stored order. GetInstance picks which response class to create from the root element's local
 * name, but leaves the loading to the caller.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBLists;
using SBDumper;
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
        // ***************************************************************

	public class TElSAMLStatusDetailElement : TElSAMLElement
	{
		/// <summary>
		/// Items stored here are owned by this object, because Cleanup frees each one; the list
		/// object itself lives until Destroy.
		/// </summary>
		protected internal ArrayList FList;
		/// <summary>
		/// FreeAndNil only nils the local ElemObj copy, so the list slots still point at freed
		/// objects until the Clear at the end empties them.
		/// </summary>
		internal void  Cleanup()
		{
			TElSAMLElement Elem;
			int I = 0;
			{
				// stop is Count - 1, so an empty list gives -1 and the guard skips the do-while
				// body entirely; the other loops in this document use the same pattern.
				int stop = FList.Count - 1;
				if (I <= stop)
				{
					do
					{
						Elem = (FList[I] as TElSAMLElement);
						object ElemObj = Elem;
						SBUtils.__Global.FreeAndNil(ref ElemObj);
						I++;
					}
					while (I <= stop);
				}
			}
			FList.Clear();
		}
		

		/// <summary>
		/// An out-of-range index returns null instead of throwing; for example, Index 3 on a
		/// three-item list gives null.
		/// </summary>
		protected internal TElSAMLElement GetElement(int Index)
		{
			if (Index >= 0 && Index < FList.Count)
			{
				return FList[Index] as TElSAMLElement;
			}
			else
			{
				return null;
			}
		}
		

		protected internal int GetElementCount()
		{
			int result = FList.Count;
			return result;
		}

		public TElSAMLStatusDetailElement()
		{
			{
				FList = new ArrayList();
			}
		}
		/// <summary>
		/// The children must be freed first, while FList still holds their references; then the
		/// list itself is freed and the base is destroyed.
		/// </summary>
		public override void  Destroy()
		{
			this.Cleanup();
			object __fList = FList;
			SBUtils.__Global.FreeAndNil(ref __fList);
			FList = (ArrayList)__fList;
			base.Destroy();
		}
		/// <summary>
		/// The type check comes before base.Assign, so a mismatched Other throws and leaves this
		/// object untouched.
		/// </summary>
		public override void  Assign(TElSAMLElement Other)
		{
			if (!(Other is TElSAMLStatusDetailElement))
			{
				throw new EElSAMLError("Invalid type cast");
			}
			base.Assign(Other);
			// Existing children are freed before copying, so afterwards the list holds only copies
			// of Other's items.
			this.Cleanup();
			TElSAMLStatusDetailElement _Other = (Other as TElSAMLStatusDetailElement);
			TElSAMLElement Elem;
			int I = 0;
			{
				int stop = _Other.FList.Count - 1;
				if (I <= stop)
				{
					do
					{
						// Each copy is a new plain TElSAMLElement filled by Assign, so this object
						// never shares child objects with Other.
						Elem = new TElSAMLElement();
						Elem.Assign(_Other.FList[I] as TElSAMLElement);
						FList.Add(Elem);
						I++;
					}
					while (I <= stop);
				}
			}
		}
		public override void  Clear()
		{
			this.Cleanup();
			base.Clear();
		}
		public override void  LoadFromXML(TElXMLDOMElement Element)
		{
			// The trace is written before the null check and only when Element is non-null, so a
			// null Element reaches the exception without being logged.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusDetailElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != "StatusDetail")
			{
				throw new EElSAMLError(725009, "Invalid XML element.: the element name is " + Element.LocalName + ", expected: StatusDetail");
			}
			// Clear runs only after the name check passes, so a wrong element leaves the previous
			// content intact.
			this.Clear();
			FXMLElement = Element;
			// Only element nodes are kept; text, comments and other node kinds are skipped. Each
			// child is loaded as a generic TElSAMLElement whatever its name.
			TElXMLDOMNode Node = Element.FirstChild;
			while (Node != null)
			{
				if (Node is TElXMLDOMElement)
				{
					TElSAMLElement Elem = new TElSAMLElement();
					Elem.LoadFromXML(Node as TElXMLDOMElement);
					FList.Add(Elem);
				}
				Node = Node.NextSibling;
			}
		}
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusDetailElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			// The container is always created in the SAML 2.0 protocol namespace with
			// FCustomPrefix, and each stored child's own SaveToXML output is appended in list
			// order.
			TElXMLDOMElement Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "StatusDetail", FCustomPrefix);
			int I = 0;
			{
				int stop = FList.Count - 1;
				if (I <= stop)
				{
					do
					{
						TElXMLDOMElement Elem = (FList[I] as TElSAMLElement).SaveToXML(Document, Formatter);
						Result.AppendChild(Elem);
						I++;
					}
					while (I <= stop);
				}
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusDetailElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			return Result;
		}
		/// <summary>
		/// Returns the index of the new item in the list; Cleanup will later free the added
		/// element.
		/// </summary>
		public int AddElement(TElSAMLElement Elem)
		{
			int result = FList.Add(Elem);
			return result;
		}
		/// <summary>
		/// Removes the item without freeing it; an out-of-range index is silently ignored.
		/// </summary>
		public void  RemoveElement(int Index)
		{
			if (Index >= 0 && Index < FList.Count)
			{
				FList.RemoveAt(Index);
			}
		}
		[System.Runtime.CompilerServices.IndexerName("Elements")]
		public TElSAMLElement this[int Index]
		{
			get
			{
				return this.GetElement(Index);
			}
			
		}
		public int ElementCount
		{
			get
			{
				return this.GetElementCount();
			}
			
		}

	}
	// TElSAMLStatusDetailElement

	// ***************************************************************

	public class TElSAMLResponseElement : TElSAMLStatusResponseType
	{
		/// <summary>
		/// Holds the parsed or added assertions, either plain or encrypted; Cleanup hands the list
		/// to FreeList.
		/// </summary>
		protected internal ArrayList FAssertions;

		/// <summary>
		/// When true, SaveToXML writes the assertions directly into the document with no Response
		/// wrapper.
		/// </summary>
		protected internal bool FBodyOnly;

		/// <summary>
		/// Resets FBodyOnly as well, so Clear also turns body-only mode off.
		/// </summary>
		internal void  Cleanup()
		{
			SBXMLSAMLCore.__Global.FreeList(FAssertions);
			FBodyOnly = false;
		}
		

		protected internal TElSAMLAssertionType GetAssertion(int Index)
		{
			if (Index >= 0 && Index < FAssertions.Count)
			{
				return FAssertions[Index] as TElSAMLAssertionType;
			}
			else
			{
				return null;
			}
		}
		

		protected internal int GetAssertionCount()
		{
			int result = FAssertions.Count;
			return result;
		}

		public TElSAMLResponseElement()
		{
			{
				FAssertions = new ArrayList();
				FElementName = "Response";
				FBodyOnly = false;
			}
		}
		public override void  Destroy()
		{
			this.Cleanup();
			object __fAssertions = FAssertions;
			SBUtils.__Global.FreeAndNil(ref __fAssertions);
			FAssertions = (ArrayList)__fAssertions;
			base.Destroy();
		}
		/// <summary>
		/// Only the root's local name is compared, not its namespace; any other name yields null.
		/// The returned object is empty, and the caller must still call LoadFromXML.
		/// </summary>
		public static TElSAMLStatusResponseType GetInstance(TElXMLDOMDocument Doc)
		{
			TElXMLDOMElement Root = Doc.DocumentElement;
			TElSAMLStatusResponseType result;
			if (Root.LocalName == "Response")
			{
				result = new TElSAMLResponseElement();
			}
			else if (Root.LocalName == "LogoutResponse")
			{
				result = new TElSAMLLogoutResponseElement();
			}
			else if (Root.LocalName == "ArtifactResponse")
			{
				result = new TElSAMLArtifactResponseElement();
			}
			else if (Root.LocalName == "NameIDMappingResponse")
			{
				result = new TElSAMLNameIDMappingResponseElement();
			}
			else
			{
				result = null;
			}
			return result;
		}
		public override void  Clear()
		{
			this.Cleanup();
			base.Clear();
		}
		/// <summary>
		/// base.LoadFromXML handles the common status-response content; the loop then collects
		/// assertions from direct children in either the SAML 2.0 or the 1.0 assertion namespace.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMNode Node = Element.FirstChild;
			while (Node != null)
			{
				if ((Node is TElXMLDOMElement) && ((Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion") || (Node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")))
				{
					TElSAMLAssertionType Assertion;
					// Other local names in those namespaces produce null and are skipped.
					if (Node.LocalName == "Assertion")
					{
						Assertion = new TElSAMLAssertionElement();
					}
					else if (Node.LocalName == "EncryptedAssertion")
					{
						Assertion = new TElSAMLEncryptedAssertionElement();
					}
					else
					{
						Assertion = null;
					}
					if (Assertion != null)
					{
						// Each assertion gets its own clone of the handler and owns it, so freeing
						// one assertion does not touch the response's handler or its siblings.
						if (FHandler != null)
						{
							Assertion.Handler = FHandler.Clone() as TElSAMLSecurityHandler;
							Assertion.OwnHandler = true;
						}
						Assertion.LoadFromXML(Node as TElXMLDOMElement);
						FAssertions.Add(Assertion);
					}
				}
				Node = Node.NextSibling;
			}
		}
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{

			TElXMLDOMElement Result;
			TElXMLDOMElement Elem;
			int I;
			// Normal mode appends each assertion under the element that the base class produced.
			if (!FBodyOnly)
			{
				Result = base.SaveToXML(Document, Formatter);
				int stop = FAssertions.Count - 1;
				I = 0;
				if (I <= stop)
				{
					do
					{
						Elem = (FAssertions[I] as TElSAMLAssertionType).SaveToXML(Document, Formatter);
						Result.AppendChild(Elem);
						I++;
					}
					while (I <= stop);
				}
			}
			else
			{
				// In body-only mode the assertions are appended straight to Document. Result is
				// whatever Document.DocumentElement is afterwards, for example the first saved
				// assertion when Document started empty.
				int stop = FAssertions.Count - 1;
				I = 0;
				if (I <= stop)
				{
					do
					{
						Elem = (FAssertions[I] as TElSAMLAssertionType).SaveToXML(Document, Formatter);
						Document.AppendChild(Elem);
						I++;
					}
					while (I <= stop);
				}
				Result = Document.DocumentElement;
			}
			// DoAfterSave runs on both paths, after all children are appended, so it sees the
			// finished element.
			DoAfterSave(Document, Result);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLResponseElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			return Result;
		}
		/// <summary>
		/// Returns the new item's index; the assertion is then handed to FreeList together with the
		/// others by Cleanup.
		/// </summary>
		public int AddAssertion(TElSAMLAssertionType Assertion)
		{
			int result = FAssertions.Add(Assertion);
			return result;
		}
		/// <summary>
		/// Detaches the assertion without freeing it; an out-of-range index does nothing.
		/// </summary>
		public void  RemoveAssertion(int Index)
		{
			if (Index >= 0 && Index < FAssertions.Count)
			{
				FAssertions.RemoveAt(Index);
			}
		}
		/// <summary>
		/// Returns the internal list itself, not a copy, so changes made by the caller alter this
		/// response.
		/// </summary>
		public ArrayList GetAssertions()
		{
			ArrayList result = FAssertions;
			return result;
		}
		[System.Runtime.CompilerServices.IndexerName("Assertions")]
		public TElSAMLAssertionType this[int Index]
		{
			get
			{
				return this.GetAssertion(Index);
			}
			
		}
		public int AssertionCount
		{
			get
			{
				return this.GetAssertionCount();
			}
			
		}
		public bool BodyOnly
		{
			get
			{
				return FBodyOnly;
			}
			
			set
			{
				FBodyOnly = value;
			}
		}
		
	}
	// TElSAMLResponseElement

	// ***************************************************************

	public class TElSAMLNameIDMappingResponseElement : TElSAMLStatusResponseType
	{
		/// <summary>
		/// Holds either a NameID or an EncryptedID element; Cleanup frees it and sets it to null.
		/// </summary>
		protected internal TElSAMLID FNameID;

		internal void  Cleanup()
		{
			object __fNameID = FNameID;
			SBUtils.__Global.FreeAndNil(ref __fNameID);
			FNameID = (TElSAMLID)__fNameID;
		}

		public TElSAMLNameIDMappingResponseElement()
		{
			{
				FElementName = "NameIDMappingResponse";
			}
		}
		public override void  Destroy()
		{
			this.Cleanup();
			base.Destroy();
		}
		public override void  Clear()
		{
			this.Cleanup();
			base.Clear();
		}
		/// <summary>
		/// NameID is looked for before EncryptedID, and the first one found wins. If neither
		/// exists, the call throws after the base content has already been loaded.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement TempElem;
			TempElem = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (TempElem != null)
			{
				FNameID = new TElSAMLNameIDElement();
				FNameID.LoadFromXML(TempElem);
			}
			else
			{
				TempElem = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
				if (TempElem != null)
				{
					FNameID = new TElSAMLEncryptedIDElement();
					FNameID.LoadFromXML(TempElem);
				}
			}
			if (FNameID == null)
			{
				throw new EElSAMLError(725009, "Invalid XML element.: NameID element not found");
			}
		}
		/// <summary>
		/// FNameID must be set before saving; its element is appended after the base content, and
		/// then DoAfterSave runs.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement idProofElem;
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			idProofElem = FNameID.SaveToXML(Document, Formatter);
			Result.AppendChild(idProofElem);
			DoAfterSave(Document, Result);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDMappingResponseElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			return Result;
		}
		/// <summary>
		/// The setter replaces the reference without freeing the old one; the assigned object is
		/// later freed by Cleanup.
		/// </summary>
		public TElSAMLID NameID
		{
			get
			{
				return FNameID;
			}
			
			set
			{
				FNameID = value;
			}
		}
		
    }
	// TElSAMLNameIDMappingResponseElement

	public class TElSAMLNameIDMappingRequestElement : TElSAMLRequestAbstractType
	{
		protected internal TElSAMLID FNameID;

		protected internal TElSAMLNameIDPolicyElement FNameIDPolicy;

		/// <summary>
		/// Besides freeing both child objects, Cleanup releases the inherited FID string.
		/// </summary>
		internal void  Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			object __fNameID = FNameID;
			SBUtils.__Global.FreeAndNil(ref __fNameID);
			FNameID = (TElSAMLID)__fNameID;
			object __fNameIDPolicy = FNameIDPolicy;
			SBUtils.__Global.FreeAndNil(ref __fNameIDPolicy);
			FNameIDPolicy = (TElSAMLNameIDPolicyElement)__fNameIDPolicy;
		}

		public TElSAMLNameIDMappingRequestElement()
		{
			{
				FElementName = "NameIDMappingRequest";
			}
		}
		public override void  Destroy()
		{
			this.Cleanup();
			base.Destroy();
		}
		public override void  Clear()
		{
			this.Cleanup();
			base.Clear();
		}
		/// <summary>
		/// The identifier is searched in the order BaseID, NameID, EncryptedID, and the first match
		/// is used. NameIDPolicy is required as well, and a missing one throws 725009.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement TempElem;
			TempElem = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "BaseID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (TempElem != null)
			{
				FNameID = new TElSAMLBaseIDElement();
				FNameID.LoadFromXML(TempElem);
			}
			else
			{
				TempElem = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
				if (TempElem != null)
				{
					FNameID = new TElSAMLNameIDElement();
					FNameID.LoadFromXML(TempElem);
				}
				else
				{
					TempElem = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
					if (TempElem != null)
					{
						FNameID = new TElSAMLEncryptedIDElement();
						FNameID.LoadFromXML(TempElem);
					}
				}
			}
			if (FNameID == null)
			{
				throw new EElSAMLError(725009, "Invalid XML element.: NameID element not found"); //if no base/name/encrypted id fails
			}
			TempElem = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (TempElem != null)
			{
				FNameIDPolicy = new TElSAMLNameIDPolicyElement();
				FNameIDPolicy.LoadFromXML(TempElem);
			}
			else
			{
				throw new EElSAMLError(725009, "Invalid XML element.: NameIDPolicy element not found");
			}
		}
		/// <summary>
		/// The output order is the identifier, then NameIDPolicy. Both must be non-null, because
		/// each is saved unconditionally.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement idProofElem;
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			idProofElem = FNameID.SaveToXML(Document, Formatter);
			Result.AppendChild(idProofElem);
			idProofElem = FNameIDPolicy.SaveToXML(Document, Formatter);
			Result.AppendChild(idProofElem);
			DoAfterSave(Document, Result);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDMappingRequestElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			return Result;
		}
		public TElSAMLID NameID
		{
			get
			{
				return FNameID;
			}
			
			set
			{
				FNameID = value;
			}
		}
		public TElSAMLNameIDPolicyElement NameIDPolicy
		{
			get
			{
				return FNameIDPolicy;
			}
			
			set
			{
				FNameIDPolicy = value;
			}
		}

	}
	// TElSAMLNameIDMappingRequestElement

	// ***************************************************************
	public class TElSAMLIDPEntryElement : TElSAMLElement
	{
		/// <summary>
		/// ProviderID is required on load; Name and Loc are optional and count as absent when they
		/// equal EmptyString.
		/// </summary>
		protected internal string FProviderID;

		protected internal string FName;

		protected internal string FLoc;

		internal void  Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FProviderID);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FLoc);
		}

		public TElSAMLIDPEntryElement()
		{
			{
				FProviderID = SBStrUtils.__Global.EmptyString;
				FName = SBStrUtils.__Global.EmptyString;
				FLoc = SBStrUtils.__Global.EmptyString;
			}
		}
		public override void  Destroy()
		{
			this.Cleanup();
			base.Destroy();
		}
		public override void  Clear()
		{
			this.Cleanup();
			base.Clear();
		}
		public override void  LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPEntryElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != "IDPEntry")
			{
				throw new EElSAMLError(725009, "Invalid XML element.: the element name is " + Element.LocalName + ", expected: IDPEntry");
			}
			// Clear runs before the attributes are read, so a missing ProviderID throws after the
			// previous values are already gone.
			this.Clear();
			FXMLElement = Element;
			TElXMLDOMNode Node;
			// ProviderID is required; Name and Loc are read only if present, otherwise they keep
			// the value Clear left.
			Node = Element.Attributes.GetNamedItem("ProviderID");
			if (Node != null)
			{
				FProviderID = (Node as TElXMLDOMAttr).Value;
			}
			else
			{
				throw new EElSAMLError("Missing required attribute: ProviderID");
			}
			Node = Element.Attributes.GetNamedItem("Name");
			if (Node != null)
			{
				FName = (Node as TElXMLDOMAttr).Value;
			}
			Node = Element.Attributes.GetNamedItem("Loc");
			if (Node != null)
			{
				FLoc = (Node as TElXMLDOMAttr).Value;
			}
		}
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPEntryElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			// ProviderID is always written, even when empty. Name and Loc are omitted when they
			// equal SBStrUtils EmptyString, the value the constructor assigns.
			TElXMLDOMElement Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "IDPEntry", FCustomPrefix);
			Result.SetAttribute("ProviderID", FProviderID);
			if (FName != SBStrUtils.__Global.EmptyString)
			{
				Result.SetAttribute("Name", FName);
			}
			if (FLoc != SBStrUtils.__Global.EmptyString)
			{
				Result.SetAttribute("Loc", FLoc);
			}
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPEntryElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			return Result;
		}
		/// <summary>
		/// The setters store values as given; SaveToXML decides which of them appear in the output.
		/// </summary>
		public string ProviderID
		{
			get
			{
				return FProviderID;
			}
			
			set
			{
				FProviderID = value;
			}
		}
		public string Name
		{
			get
			{
				return FName;
			}
			
			set
			{
				FName = value;
			}
		}
		public string Loc
		{
			get
			{
				return FLoc;
			}
			
			set
			{
				FLoc = value;
			}
		}

	}
	// TElSAMLIDPEntryElement
}
