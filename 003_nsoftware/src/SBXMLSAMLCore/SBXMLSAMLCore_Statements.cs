/*
 * Maps several SAML assertion parts between DOM elements and objects: authorization decision
 * statements, the actions they name, subject locality, and evidence holding a list of assertions.
 * Each class follows one cycle: LoadFromXML checks the element name, calls Clear to free earlier
 * children, remembers the source element and reads attributes and children. SaveToXML creates a
 * new element in the SAML 2.0 assertion namespace with the object's custom prefix and passes that
 * prefix to each child before saving it. Child objects in the lists belong to their parent and are
 * freed by Cleanup, which both Clear and Destroy call.
 */
#pragma warning disable 1591

using System;
using SBUtils;
using SBXMLCore;
using SBDumper;

namespace SBXMLSAMLCore
{
	/// <summary>Definition for the SAML AuthzDecisionStatement element - used to represent a statement of authorization decision in SAML Assertion.</summary>
	public class TElSAMLAuthzDecisionStatementElement : TElSAMLStatementAbstractType
	{
		/// <summary>
		/// Required on load, and written on save even when empty.
		/// </summary>
		protected internal string FResource;
		protected internal TSBSAMLDecision FDecision;
		/// <summary>
		/// Each entry belongs to this statement and is freed in Cleanup.
		/// </summary>
		protected internal SBLists.ArrayList FActions; // of TElSAMLActionElement
		/// <summary>
		/// Optional; null on save means no Evidence child is written.
		/// </summary>
		protected internal TElSAMLEvidenceElement FEvidence;

		/// <summary>
		/// Frees each action and the evidence and releases the resource string; FDecision is left
		/// unchanged, and the list object itself survives so the instance can be loaded again.
		/// </summary>
		internal void Cleanup()
		{
			int I;
			TElSAMLActionElement A;
			object Obj;
			int stop = FActions.Count - 1;
			for (I = 0; I <= stop; I++)
			{
				A = FActions[I] as TElSAMLActionElement;
				Obj = A;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			// The list is emptied after freeing, so no freed object stays reachable through the
			// indexer.
			FActions.Clear();

			Obj = FEvidence;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FEvidence = null;

			SBUtils.__Global.ReleaseString(ref FResource);
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so "permit" or an empty value throws error 725009.
		/// </summary>
		protected internal TSBSAMLDecision StrToDecision(string S)
		{
			TSBSAMLDecision Result;
			if (S == "Permit")
				Result = TSBSAMLDecision.sadnPermit;
			else if (S == "Deny")
				Result = TSBSAMLDecision.sadnDeny;
			else if (S == "Indeterminate")
				Result = TSBSAMLDecision.sadnIndeterminate;
			else
				throw new EElSAMLError(725009, "Invalid XML element.");
			return Result;
		}

		/// <summary>
		/// Returns an empty string for any value other than the three known decisions.
		/// </summary>
		protected internal string DecisionToStr(TSBSAMLDecision D)
		{
			string Result;
			Result = "";
			if (D == TSBSAMLDecision.sadnPermit)
				Result = "Permit";
			else if (D == TSBSAMLDecision.sadnDeny)
				Result = "Deny";
			else if (D == TSBSAMLDecision.sadnIndeterminate)
				Result = "Indeterminate";
			return Result;
		}

		/// <summary>
		/// Out-of-range indexes, including negative ones, give null instead of throwing.
		/// </summary>
		protected internal TElSAMLActionElement GetAction(int Index)
		{
			TElSAMLActionElement Result;
			if ((Index >= 0) && (Index < FActions.Count))
				Result = FActions[Index] as TElSAMLActionElement;
			else
				Result = null;
			return Result;
		}

		protected internal int GetActionCount()
		{
			int Result = FActions.Count;
			return Result;
		}

		public TElSAMLAuthzDecisionStatementElement() : base()
		{
			FActions = new SBLists.ArrayList();
			FEvidence = null;
		}

		public override void Destroy()
		{
			Cleanup();
			// The list object is freed only here, after Cleanup has emptied it; Clear keeps it.
			object Obj = FActions;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FActions = null;
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode ANode;
			TElXMLNodeSet Res;
			TElXMLNamespaceMap NS;
			int I;
			TElSAMLActionElement A;
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			// Accepts the SAML 2.0 name and also AuthorizationDecisionStatement; SaveToXML always
			// writes AuthzDecisionStatement.
			if ((Element.LocalName != "AuthzDecisionStatement") && (Element.LocalName != "AuthorizationDecisionStatement"))
				throw new EElSAMLError(725009, "Invalid XML element.");

			// Clear runs only after the name checks, so a rejected element leaves the current
			// content in place.
			Clear();

			FXMLElement = Element;

			// Reading Resource attribute
			ANode = Element.Attributes.GetNamedItem("Resource");
			// Resource and Decision are both required; a missing one throws after Clear has
			// already run, so the object is left partly loaded.
			if (ANode != null)
				FResource = (ANode as TElXMLDOMAttr).Value;
			else
				throw new EElSAMLError("Missing required attribute");

			// Reading Decision attribute
			ANode = Element.Attributes.GetNamedItem("Decision");
			if (ANode != null)
				FDecision = StrToDecision((ANode as TElXMLDOMAttr).Value);
			else
				throw new EElSAMLError("Missing required attribute");

			// Reading Evidence XML element
			ANode = __Global.SamlFindChildElement(Element, "Evidence", __Global.SAML20_NS_ASSERTION);
			// Optional; when absent, FEvidence stays null as Clear left it.
			if (ANode != null)
			{
				FEvidence = new TElSAMLEvidenceElement();
				FEvidence.LoadFromXML(ANode as TElXMLDOMElement);
			}

			NS = new TElXMLNamespaceMap();
			Res = default(TElXMLNodeSet);
			try
			{
				// The prefix "saml" is mapped to the assertion namespace so the query below
				// matches Action children only in that namespace.
				NS.AddNamespace("saml", __Global.SAML20_NS_ASSERTION);

				// Reading Action elements
				Res = Element.SelectNodes("saml:Action", NS);
				if (Res != null)
				{
					int stop = Res.Count - 1;
					// Actions are added in the order the node set returns them.
					for (I = 0; I <= stop; I++)
					{
						A = new TElSAMLActionElement();
						A.LoadFromXML((Res.get_NodeDefault(I)) as TElXMLDOMElement);
						FActions.Add(A);
					}
				}
			}
			finally
			{
				// The node set and namespace map are freed even when an action fails to load;
				// actions already added stay in FActions.
				object Obj = Res;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = NS;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			TElXMLDOMElement ANode;
			int I;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthzDecisionStatementElement", "SaveToXML", "Document: " + Document.InnerXML);

			// Evidence is written before the Actions, whatever their order in the loaded document.
			Result = __Global.CreateElementNS(Document, __Global.SAML20_NS_ASSERTION, "AuthzDecisionStatement", FCustomPrefix);
			Result.SetAttribute("Resource", FResource);
			Result.SetAttribute("Decision", DecisionToStr(FDecision));

			if (FEvidence != null)
			{
				// Children take this element's prefix so the whole subtree uses one prefix.
				FEvidence.CustomPrefix = FCustomPrefix;
				ANode = FEvidence.SaveToXML(Document, Formatter);
				Result.AppendChild(ANode);
			}

			int stop = FActions.Count - 1;
			for (I = 0; I <= stop; I++)
			{
				(FActions[I] as TElSAMLActionElement).CustomPrefix = FCustomPrefix;
				ANode = (FActions[I] as TElSAMLActionElement).SaveToXML(Document, Formatter);
				Result.AppendChild(ANode);
			}

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthzDecisionStatementElement", "SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		}

		/// <summary>
		/// Appends a blank action and returns its index, e.g. 2 when two actions already exist;
		/// fill it in through the indexer.
		/// </summary>
		public int AddAction()
		{
			int Result = FActions.Add(new TElSAMLActionElement());
			return Result;
		}

		/// <summary>
		/// Out-of-range indexes are ignored without an error.
		/// </summary>
		public void RemoveAction(int Index)
		{
			if ((Index >= 0) && (Index < FActions.Count))
				FActions.RemoveAt(Index);
		}

		public string Resource
		{
			get
			{
				return FResource;
			}
			set
			{
				FResource = value;
			}
		}

		public TSBSAMLDecision Decision
		{
			get
			{
				return FDecision;
			}
			set
			{
				FDecision = value;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Actions")]
		public TElSAMLActionElement this[int Index]
		{
			get
			{
				return GetAction(Index);
			}
		}

		public int ActionCount
		{
			get
			{
				return GetActionCount();
			}
		}

		public TElSAMLEvidenceElement Evidence
		{
			get
			{
				return FEvidence;
			}
			set
			{
				FEvidence = value;
			}
		}
	}

	/// <summary>Definition for the SAML Action element - used to represent Action definition.</summary>
	public class TElSAMLActionElement : TElSAMLElement
	{
		/// <summary>
		/// Required on load and exposed as _Namespace.
		/// </summary>
		protected internal string FNamespace;
		protected internal string FValue;

		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FNamespace);
			SBUtils.__Global.ReleaseString(ref FValue);
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode ANode;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLActionElement", "LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			// Only the local name is checked; the namespace of the element is not.
			if (Element.LocalName != "Action")
				throw new EElSAMLError(725009, "Invalid XML element.");

			Clear();

			FXMLElement = Element;
			// Reading Namespace
			ANode = Element.Attributes.GetNamedItem("Namespace");
			if (ANode != null)
				FNamespace = (ANode as TElXMLDOMAttr).Value;
			else
				throw new EElSAMLError("Missing required attribute");

			// Reading element's value
			FValue = Element.TextContent;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLActionElement", "SaveToXML", "Document: " + Document.InnerXML);

			Result = __Global.CreateElementNS(Document, __Global.SAML20_NS_ASSERTION, "Action", FCustomPrefix);
			// The attribute is written even when empty, as load treats it as required.
			Result.SetAttribute("Namespace", FNamespace);
			Result.TextContent = FValue;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLActionElement", "SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		}

		public string _Namespace
		{
			get
			{
				return FNamespace;
			}
			set
			{
				FNamespace = value;
			}
		}

		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
	}

	/// <summary>Definition for the SAML SubjectLocality element - used to represent Subject locality in SAML Authentication Statements.</summary>
	public class TElSAMLSubjectLocalityElement : TElSAMLElement
	{
		protected internal string FAddress;
		protected internal string FDNSName;

		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FAddress);
			SBUtils.__Global.ReleaseString(ref FDNSName);
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode ANode;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectLocalityElement", "LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "SubjectLocality")
				throw new EElSAMLError(725009, "Invalid XML element.");

			Clear();

			FXMLElement = Element;

			// Reading Address attribute
			ANode = Element.Attributes.GetNamedItem("Address");
			// Both attributes are optional; an absent one is simply not read.
			if (ANode != null)
				FAddress = (ANode as TElXMLDOMAttr).Value;

			// Reading DNSName attribute
			ANode = Element.Attributes.GetNamedItem("DNSName");
			if (ANode != null)
				FDNSName = (ANode as TElXMLDOMAttr).Value;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectLocalityElement", "SaveToXML", "Document: " + Document.InnerXML);

			Result = __Global.CreateElementNS(Document, __Global.SAML20_NS_ASSERTION, "SubjectLocality", FCustomPrefix);
			// Empty means unset, so an empty address or DNS name produces no attribute.
			if (FAddress != "")
				Result.SetAttribute("Address", FAddress);
			if (FDNSName != "")
				Result.SetAttribute("DNSName", FDNSName);

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectLocalityElement", "SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		}

		public string Address
		{
			get
			{
				return FAddress;
			}
			set
			{
				FAddress = value;
			}
		}

		public string DNSName
		{
			get
			{
				return FDNSName;
			}
			set
			{
				FDNSName = value;
			}
		}
	}

	/// <summary>
	/// Holds evidence as a list that can mix four assertion kinds: ID references, URI references,
	/// plain assertions and encrypted assertions.
	/// </summary>
	public class TElSAMLEvidenceElement : TElSAMLElement
	{
		/// <summary>
		/// Entries belong to this element; Cleanup frees each one, including objects handed in
		/// through AddAssertion.
		/// </summary>
		protected internal SBLists.ArrayList FAssertions; // of TElSAMLAssertionType

		internal void Cleanup()
		{
			int I;
			TElSAMLAssertionType A;
			object Obj;
			int stop = FAssertions.Count - 1;
			for (I = 0; I <= stop; I++)
			{
				A = FAssertions[I] as TElSAMLAssertionType;
				Obj = A;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			FAssertions.Clear();
		}

		protected internal TElSAMLAssertionType GetAssertion(int Index)
		{
			TElSAMLAssertionType Result;
			if ((Index >= 0) && (Index < FAssertions.Count))
				Result = FAssertions[Index] as TElSAMLAssertionType;
			else
				Result = null;
			return Result;
		}

		protected internal int GetAssertionCount()
		{
			int Result = FAssertions.Count;
			return Result;
		}

		public TElSAMLEvidenceElement() : base()
		{
			FAssertions = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Cleanup();
			object Obj = FAssertions;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAssertions = null;
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode ANode;
			TElSAMLAssertionType A;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEvidenceElement", "LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "Evidence")
				throw new EElSAMLError(725009, "Invalid XML element.");

			Clear();

			FXMLElement = Element;

			ANode = Element.FirstChild;
			// Walks direct children only; text, comments and elements in other namespaces are
			// skipped, but an unknown element in the assertion namespace throws 725009.
			while (ANode != null)
			{
				if ((ANode is TElXMLDOMElement) && (ANode.NamespaceURI == __Global.SAML20_NS_ASSERTION))
				{
					// Picks the class by local name, e.g. an Assertion child becomes a
					// TElSAMLAssertionElement and an EncryptedAssertion child a
					// TElSAMLEncryptedAssertionElement.
					if (ANode.LocalName == "AssertionIDRef")
						A = new TElSAMLAssertionIDRefElement();
					else if (ANode.LocalName == "AssertionURIRef")
						A = new TElSAMLAssertionURIRefElement();
					else if (ANode.LocalName == "Assertion")
						A = new TElSAMLAssertionElement();
					else if (ANode.LocalName == "EncryptedAssertion")
						A = new TElSAMLEncryptedAssertionElement();
					else
						throw new EElSAMLError(725009, "Invalid XML element.");

					(A as TElSAMLElement).LoadFromXML(ANode as TElXMLDOMElement);
					// Added only after it has loaded; if LoadFromXML throws, that object is not
					// put in the list.
					FAssertions.Add(A);
				}
				ANode = ANode.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			TElXMLDOMElement ANode;
			int I;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEvidenceElement", "SaveToXML", "Document: " + Document.InnerXML);

			Result = __Global.CreateElementNS(Document, __Global.SAML20_NS_ASSERTION, "Evidence", FCustomPrefix);

			int stop = FAssertions.Count - 1;
			for (I = 0; I <= stop; I++)
			{
				(FAssertions[I] as TElSAMLAssertionType).CustomPrefix = FCustomPrefix;
				// Saved in list order, so loaded evidence keeps the order of its children.
				ANode = ((FAssertions[I] as TElSAMLAssertionType) as TElSAMLElement).SaveToXML(Document, Formatter);
				Result.AppendChild(ANode);
			}

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEvidenceElement", "SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		}

		/// <summary>
		/// Stores the given object itself; from then on Cleanup frees it, so the caller must not
		/// free it as well.
		/// </summary>
		public int AddAssertion(TElSAMLAssertionType Assertion)
		{
			int Result = FAssertions.Add(Assertion);
			return Result;
		}

		/// <summary>
		/// Out-of-range indexes are ignored without an error.
		/// </summary>
		public void RemoveAssertion(int Index)
		{
			if ((Index >= 0) && (Index < FAssertions.Count))
				FAssertions.RemoveAt(Index);
		}

		/// <summary>
		/// Returns the internal list itself, so changes made through it affect this element and
		/// what its Cleanup frees.
		/// </summary>
		public SBLists.ArrayList GetAssertions()
		{
			SBLists.ArrayList Result = FAssertions;
			return Result;
		}

		/// <summary>
		/// Out-of-range indexes give null instead of throwing.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Assertions")]
		public TElSAMLAssertionType this[int Index]
		{
			get
			{
				return GetAssertion(Index);
			}
		}

		public int AssertionCount
		{
			get
			{
				return GetAssertionCount();
			}
		}
	}
}

#pragma warning restore 1591
