// Written from its callers (absent from the first commit): the DOM the XML units build on. The first-commit
// node kinds (TElXMLDOMDocumentType, TElXMLDOMEntityReference, TElXMLDOMNotation, TElXMLDOMText) override the hooks
// declared here (GetNodeType, GetLocalName, ParseFromStream, InternalSaveToStream, CloneNode ...) and read and write
// through the owner document's TElXMLParser. Nodes are parsed completely on load (fLoaded stays true); entity and
// character references in text and attribute values are expanded while parsing. Namespace declarations are kept as
// attributes (prefix "xmlns"); an element's namespace URI is resolved through them unless it was created with one.
using System;
using System.Collections.Generic;
using SBBaseClasses;
using SBXMLDefs;

namespace SBXMLCore
{
	public class TElXMLDOMNode : TSBDisposableBase
	{
		protected internal TElXMLDOMDocument fOwnerDocument;
		protected internal TElXMLDOMNode fParentNode;
		protected internal TElXMLDOMNode fNextSibling;
		protected internal TElXMLDOMNode fPreviousSibling;
		protected internal TElXMLDOMNodeList fChildNodes;
		protected internal string fNodeName = "";
		protected internal string fNodeValue = "";
		protected internal string fNamespaceURI;
		protected internal bool fLoaded = true;
		protected internal int fPosInStream;
		protected internal int fLenInStream;

		protected internal TElXMLDOMNode(TElXMLDOMDocument aOwner)
		{
			fOwnerDocument = aOwner;
		}

		protected internal virtual int GetNodeType() { return 0; }

		protected internal virtual string GetLocalName()
		{
			int p = fNodeName.IndexOf(':');
			return p < 0 ? fNodeName : fNodeName.Substring(p + 1);
		}

		protected internal virtual string GetNodeValue() { return fNodeValue; }

		protected internal virtual void SetNodeValue(string aValue) { fNodeValue = aValue ?? ""; }

		protected internal virtual short GetDelayLoadModeType() { return 0; }

		protected internal virtual bool ParseFromStream(short Mode, bool aReload) { return false; }

		protected internal virtual void InternalSaveToStream(short aMethod) { }

		public virtual TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NODE_INVALID_NODE_TYPE, "Invalid node type");
		}

		public TElXMLDOMNode CloneNode(bool Deep)
		{
			return CloneNode(Deep, fOwnerDocument);
		}

		protected internal TElXMLParser Parser()
		{
			return fOwnerDocument.fParser;
		}

		// Nodes are loaded completely when parsed; a node marked unloaded reads its span again.
		protected internal void ReloadData(short Mode)
		{
			if (!fLoaded && fOwnerDocument != null && fOwnerDocument.fParser != null)
			{
				if (!ParseFromStream(Mode, true))
					throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NODE_DATA_RELOAD_FAILED, "Failed to reload node data");
			}
			fLoaded = true;
		}

		public int NodeType { get { return GetNodeType(); } }

		public string NodeName { get { return GetNodeType() == 1 || GetNodeType() == 2 || GetNodeType() == 7 ? fNodeName : GetLocalName(); } }

		public string LocalName { get { return GetLocalName(); } }

		public string Prefix
		{
			get
			{
				int t = GetNodeType();
				if (t != 1 && t != 2)
					return "";
				int p = fNodeName.IndexOf(':');
				return p < 0 ? "" : fNodeName.Substring(0, p);
			}
		}

		public string NamespaceURI
		{
			get
			{
				if (fNamespaceURI != null)
					return fNamespaceURI;
				int t = GetNodeType();
				if (t == 1)
					return LookupNamespaceURI(Prefix);
				if (t == 2)
				{
					string pfx = Prefix;
					if (fNodeName == "xmlns" || pfx == "xmlns")
						return "http://www.w3.org/2000/xmlns/";
					if (pfx.Length == 0)
						return "";
					TElXMLDOMElement el = ((TElXMLDOMAttr)this).fOwnerElement;
					return el != null ? el.LookupNamespaceURI(pfx) : "";
				}
				return "";
			}
		}

		public string NodeValue
		{
			get { return GetNodeValue(); }
			set { SetNodeValue(value); }
		}

		public TElXMLDOMNode ParentNode { get { return fParentNode; } }

		public TElXMLDOMDocument OwnerDocument { get { return fOwnerDocument; } }

		public TElXMLDOMNodeList ChildNodes
		{
			get
			{
				if (fChildNodes == null)
					fChildNodes = new TElXMLDOMNodeList();
				return fChildNodes;
			}
		}

		public bool HasChildNodes() { return fChildNodes != null && fChildNodes.Count > 0; }

		public bool Loaded { get { return fLoaded; } }

		// Nodes are held loaded (see ReloadData); there is no stream position to drop them to.
		public void UnloadData(short Mode) { }

		public TElXMLDOMNode FirstChild { get { return HasChildNodes() ? fChildNodes[0] : null; } }

		public TElXMLDOMNode LastChild { get { return HasChildNodes() ? fChildNodes[fChildNodes.Count - 1] : null; } }

		public TElXMLDOMNode NextSibling { get { return fNextSibling; } }

		public TElXMLDOMNode PreviousSibling { get { return fPreviousSibling; } }

		// The namespace bound to APrefix ("" = default) on this element or its ancestors.
		public string LookupNamespaceURI(string APrefix)
		{
			if (APrefix == "xml")
				return "http://www.w3.org/XML/1998/namespace";
			if (APrefix == "xmlns")
				return "http://www.w3.org/2000/xmlns/";
			string attr = APrefix.Length == 0 ? "xmlns" : "xmlns:" + APrefix;
			for (TElXMLDOMNode n = this; n != null; n = n.fParentNode)
			{
				TElXMLDOMElement el = n as TElXMLDOMElement;
				if (el == null)
					continue;
				TElXMLDOMAttr a = el.GetAttributeNode(attr);
				if (a != null)
					return a.fNodeValue;
				if (el.fNamespaceURI != null && el.Prefix == APrefix)
					return el.fNamespaceURI;
			}
			return "";
		}

		protected internal void CheckNewChild(TElXMLDOMNode NewChild)
		{
			if (NewChild == null)
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NO_NODE_PARAMETER, "No XML node available.");
			if (NewChild == this)
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NODE_PARENT_EQUAL_SELF, "Node parent refers to itself");
			int t = GetNodeType();
			if (t != 1 && t != 9 && t != 11)
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NODE_NO_CHILD_NODES, "Node cannot have child elements");
			if (NewChild.fParentNode != null)
				NewChild.fParentNode.RemoveChild(NewChild);
		}

		protected internal void Link(int Index, TElXMLDOMNode NewChild)
		{
			TElXMLDOMNodeList list = ChildNodes;
			list.Insert(Index, NewChild);
			NewChild.fParentNode = this;
			NewChild.fPreviousSibling = Index > 0 ? list[Index - 1] : null;
			NewChild.fNextSibling = Index + 1 < list.Count ? list[Index + 1] : null;
			if (NewChild.fPreviousSibling != null)
				NewChild.fPreviousSibling.fNextSibling = NewChild;
			if (NewChild.fNextSibling != null)
				NewChild.fNextSibling.fPreviousSibling = NewChild;
		}

		public TElXMLDOMNode AppendChild(TElXMLDOMNode NewChild)
		{
			CheckNewChild(NewChild);
			Link(ChildNodes.Count, NewChild);
			return NewChild;
		}

		// Inserts NewChild before RefChild; a null RefChild appends.
		public TElXMLDOMNode InsertBefore(TElXMLDOMNode NewChild, TElXMLDOMNode RefChild)
		{
			if (RefChild == null)
				return AppendChild(NewChild);
			CheckNewChild(NewChild);
			int i = ChildNodes.IndexOf(RefChild);
			if (i < 0)
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NODE_NOT_FOUND, "XML node not found");
			Link(i, NewChild);
			return NewChild;
		}

		public TElXMLDOMNode RemoveChild(TElXMLDOMNode OldChild)
		{
			int i = fChildNodes == null ? -1 : fChildNodes.IndexOf(OldChild);
			if (i < 0)
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NODE_NOT_FOUND, "XML node not found");
			fChildNodes.RemoveAt(i);
			if (OldChild.fPreviousSibling != null)
				OldChild.fPreviousSibling.fNextSibling = OldChild.fNextSibling;
			if (OldChild.fNextSibling != null)
				OldChild.fNextSibling.fPreviousSibling = OldChild.fPreviousSibling;
			OldChild.fParentNode = null;
			OldChild.fNextSibling = null;
			OldChild.fPreviousSibling = null;
			return OldChild;
		}

		// Puts NewChild where OldChild was; returns OldChild, now detached.
		public TElXMLDOMNode ReplaceChild(TElXMLDOMNode NewChild, TElXMLDOMNode OldChild)
		{
			InsertBefore(NewChild, OldChild);
			return RemoveChild(OldChild);
		}

		public TElXMLDOMNode DetachChild(TElXMLDOMNode OldChild)
		{
			return RemoveChild(OldChild);
		}

		// The text of this node and its descendants.
		public string TextContent
		{
			get
			{
				int t = GetNodeType();
				if (t == 3 || t == 4 || t == 8 || t == 7 || t == 2)
					return fNodeValue;
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				for (TElXMLDOMNode n = FirstChild; n != null; n = n.fNextSibling)
					if (n.GetNodeType() != 8 && n.GetNodeType() != 7)
						sb.Append(n.TextContent);
				return sb.ToString();
			}
			// Written from its callers (CrlEntryInfo, AuthLogRecord): a node with a value takes the text, an element's
			// children are replaced by one text node.
			set
			{
				int t = GetNodeType();
				if (t == 3 || t == 4 || t == 8 || t == 7 || t == 2)
				{
					fNodeValue = value;
					return;
				}
				while (FirstChild != null)
					RemoveChild(FirstChild);
				if (!string.IsNullOrEmpty(value))
					AppendChild(fOwnerDocument.CreateTextNode(value));
			}
		}

		// The nodes the XPath expression selects from this node (through SBXMLPath's TElXPath).
		public TElXMLNodeSet SelectNodes(string XPath, TElXMLNamespaceMap NSMap)
		{
			TElXMLNodeSet Result = new TElXMLNodeSet(false);
			SBXMLPath.TElXPath q = new SBXMLPath.TElXPath();
			try
			{
				q.ProcessQuery(XPath, Result, this, NSMap);
			}
			finally
			{
				q.Free();
			}
			return Result;
		}

		public TElXMLDOMNode SelectFirstNode(string XPath, TElXMLNamespaceMap NSMap)
		{
			TElXMLNodeSet r = SelectNodes(XPath, NSMap);
			return r.Count > 0 ? r[0] : null;
		}

		// The first element the XPath expression selects (null: none).
		public TElXMLDOMElement SelectFirstElement(string XPath, TElXMLNamespaceMap NSMap)
		{
			TElXMLNodeSet r = SelectNodes(XPath, NSMap);
			for (int i = 0; i < r.Count; i++)
				if (r[i] is TElXMLDOMElement)
					return (TElXMLDOMElement)r[i];
			return null;
		}

		// The first element named AName (qualified name or local name) among the children, or, when Deep, the
		// descendants in document order.
		// Written from its caller (CrlEntryInfo): the children only.
		public TElXMLDOMNode FindNode(string AName)
		{
			return FindNode(AName, false);
		}

		public TElXMLDOMNode FindNode(string AName, bool Deep)
		{
			if (fChildNodes == null)
				return null;
			for (int i = 0; i < fChildNodes.Count; i++)
			{
				TElXMLDOMNode n = fChildNodes[i];
				if (n.GetNodeType() == 1 && (n.fNodeName == AName || n.GetLocalName() == AName))
					return n;
				if (Deep)
				{
					TElXMLDOMNode r = n.FindNode(AName, true);
					if (r != null)
						return r;
				}
			}
			return null;
		}

		protected internal void CloneChildren(TElXMLDOMNode Target, TElXMLDOMDocument aCloneOwner)
		{
			if (fChildNodes == null)
				return;
			for (int i = 0; i < fChildNodes.Count; i++)
				Target.Link(Target.ChildNodes.Count, fChildNodes[i].CloneNode(true, aCloneOwner));
		}

		protected internal void SaveChildren(short aMethod)
		{
			if (fChildNodes == null)
				return;
			for (int i = 0; i < fChildNodes.Count; i++)
				fChildNodes[i].InternalSaveToStream(aMethod);
		}

		// This node in its plain XML form (method 0).
		public string OuterXML
		{
			get { return fOwnerDocument.SaveNodeToString(this, 0, ""); }
		}

		// This node in a canonical form: AMethod is a canonicalization code (SBXMLDefs xcm*: 1/2 inclusive 1.0 without/with
		// comments, 3/4 exclusive, 5 minimal, 6/7 inclusive 1.1); InclNSPrefixList names the prefixes exclusive
		// canonicalization treats inclusively ("#default" for the default namespace).
		public string GetOuterXMLCanonical(short AMethod, string InclNSPrefixList)
		{
			// xcmNone: the node's XML as it stands (the SAML redirect/SOAP bindings write their messages so).
			if (AMethod == 0)
				return OuterXML;
			if (AMethod < 0 || AMethod > 7)
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_INVALID_C14N_METHOD, "Invalid canonicalization method");
			TElXMLCanonicalizer c = new TElXMLCanonicalizer(AMethod, InclNSPrefixList);
			return c.Canonicalize(this);
		}

		public string GetOuterXMLCanonical(short AMethod)
		{
			return GetOuterXMLCanonical(AMethod, "");
		}

		// AppendChild; the flag (a copy's child being added) changes nothing here.
		public TElXMLDOMNode AppendChild(TElXMLDOMNode NewChild, bool ANoCheck)
		{
			return AppendChild(NewChild);
		}

		public override void Destroy()
		{
			if (fChildNodes != null)
			{
				for (int i = 0; i < fChildNodes.Count; i++)
				{
					fChildNodes[i].fParentNode = null;
					fChildNodes[i].Destroy();
				}
				fChildNodes.Clear();
			}
			base.Destroy();
		}
	}

	public class TElXMLDOMNodeList : TSBDisposableBase
	{
		protected internal List<TElXMLDOMNode> FList = new List<TElXMLDOMNode>();
		protected internal TElXMLDOMNode FOwnedParent;

		public TElXMLDOMNodeList() { }

		// A list over AParent's children; when AOwnsParent, the list frees AParent with itself.
		public TElXMLDOMNodeList(TElXMLDOMNode AParent, bool AOwnsParent)
		{
			for (TElXMLDOMNode n = AParent.FirstChild; n != null; n = n.fNextSibling)
				FList.Add(n);
			if (AOwnsParent)
				FOwnedParent = AParent;
		}

		public override void Destroy()
		{
			if (FOwnedParent != null)
				FOwnedParent.Destroy();
			FOwnedParent = null;
			FList.Clear();
			base.Destroy();
		}

		public int Count { get { return FList.Count; } }

		public int Length { get { return FList.Count; } }

		public TElXMLDOMNode this[int Index] { get { return FList[Index]; } }

		public TElXMLDOMNode get_ItemDefault(int Index) { return FList[Index]; }

		public TElXMLDOMNode GetFirstNode() { return FList.Count > 0 ? FList[0] : null; }

		public TElXMLDOMNode GetNextNode(TElXMLDOMNode Node)
		{
			int i = FList.IndexOf(Node);
			return i >= 0 && i + 1 < FList.Count ? FList[i + 1] : null;
		}

		public int IndexOf(TElXMLDOMNode Node) { return FList.IndexOf(Node); }

		public void Add(TElXMLDOMNode Node) { FList.Add(Node); }

		public void Insert(int Index, TElXMLDOMNode Node) { FList.Insert(Index, Node); }

		public void RemoveAt(int Index) { FList.RemoveAt(Index); }

		public void Clear() { FList.Clear(); }
	}

	// Attributes of an element (and the DTD's entity/notation maps), in document order.
	public class TElXMLDOMNamedNodeMap : TSBDisposableBase
	{
		protected internal TElXMLDOMDocument FOwnerDocument;
		protected internal TElXMLDOMNode FOwnerNode;
		protected internal List<TElXMLDOMNode> FList = new List<TElXMLDOMNode>();

		public TElXMLDOMNamedNodeMap(TElXMLDOMDocument AOwnerDocument, TElXMLDOMNode AOwnerNode)
		{
			FOwnerDocument = AOwnerDocument;
			FOwnerNode = AOwnerNode;
		}

		public int Count { get { return FList.Count; } }

		public TElXMLDOMNode this[int Index] { get { return FList[Index]; } }

		public int IndexOfName(string Name)
		{
			for (int i = 0; i < FList.Count; i++)
				if (FList[i].fNodeName == Name || (FList[i].GetNodeType() != 2 && FList[i].GetLocalName() == Name))
					return i;
			return -1;
		}

		public TElXMLDOMNode get_ItemDefault(int Index) { return FList[Index]; }

		public TElXMLDOMNode GetNamedItem(string Name)
		{
			int i = IndexOfName(Name);
			return i < 0 ? null : FList[i];
		}

		public int Add(TElXMLDOMNode Node)
		{
			FList.Add(Node);
			return FList.Count - 1;
		}

		// The item with local name ALocalName in namespace ANamespaceURI ("" = no namespace) (SAML's BaseID).
		public TElXMLDOMNode GetNamedItemNS(string ANamespaceURI, string ALocalName)
		{
			for (int i = 0; i < FList.Count; i++)
				if (FList[i].GetLocalName() == ALocalName && FList[i].NamespaceURI == (ANamespaceURI ?? ""))
					return FList[i];
			return null;
		}

		// Adds Node, replacing an item of the same name; returns the replaced item.
		public TElXMLDOMNode SetNamedItem(TElXMLDOMNode Node)
		{
			int i = IndexOfName(Node.GetNodeType() == 2 ? Node.fNodeName : Node.GetLocalName());
			TElXMLDOMNode old = null;
			if (i >= 0)
			{
				old = FList[i];
				FList[i] = Node;
			}
			else
				FList.Add(Node);
			if (Node is TElXMLDOMAttr)
				((TElXMLDOMAttr)Node).fOwnerElement = FOwnerNode as TElXMLDOMElement;
			return old;
		}

		public TElXMLDOMNode RemoveNamedItem(string Name)
		{
			int i = IndexOfName(Name);
			if (i < 0)
				return null;
			TElXMLDOMNode old = FList[i];
			FList.RemoveAt(i);
			if (old is TElXMLDOMAttr)
				((TElXMLDOMAttr)old).fOwnerElement = null;
			return old;
		}
	}

	public class TElXMLDOMAttr : TElXMLDOMNode
	{
		protected internal TElXMLDOMElement fOwnerElement;

		protected internal TElXMLDOMAttr(TElXMLDOMDocument aOwner) : base(aOwner) { }

		protected internal override int GetNodeType() { return 2; }

		public string Name { get { return fNodeName; } }

		public string Value
		{
			get { return fNodeValue; }
			set { fNodeValue = value ?? ""; }
		}

		public TElXMLDOMElement OwnerElement { get { return fOwnerElement; } }

		protected internal override void InternalSaveToStream(short aMethod)
		{
			Parser().Write(' ');
			Parser().Write(fNodeName);
			Parser().Write("=\"");
			Parser().Write(TElXMLCanonicalizer.EscapeAttr(fNodeValue, aMethod != 0));
			Parser().Write('"');
		}

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMAttr Result = new TElXMLDOMAttr(aCloneOwner);
			Result.fNodeName = fNodeName;
			Result.fNodeValue = fNodeValue;
			Result.fNamespaceURI = fNamespaceURI;
			return Result;
		}
	}

	public class TElXMLDOMCharacterData : TElXMLDOMNode
	{
		protected internal TElXMLDOMCharacterData(TElXMLDOMDocument aOwner) : base(aOwner) { }

		public string Data
		{
			get { return fNodeValue; }
			set { fNodeValue = value ?? ""; }
		}

		public int Length { get { return fNodeValue == null ? 0 : fNodeValue.Length; } }

		public void AppendData(string S)
		{
			fNodeValue += S;
		}

		protected internal override void InternalSaveToStream(short aMethod)
		{
			Parser().Write(TElXMLCanonicalizer.EscapeText(fNodeValue, aMethod != 0));
		}
	}

	public class TElXMLDOMComment : TElXMLDOMCharacterData
	{
		protected internal TElXMLDOMComment(TElXMLDOMDocument aOwner) : base(aOwner) { }

		protected internal override int GetNodeType() { return 8; }

		protected internal override string GetLocalName() { return "#comment"; }

		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			fPosInStream = (int)Parser().LastPos;
			if (!Parser().CheckFor("<!--", false))
				return false;
			fNodeValue = Parser().UntilString("-->", false);
			fLenInStream = (int)(Parser().LastPos - fPosInStream);
			return true;
		}

		protected internal override void InternalSaveToStream(short aMethod)
		{
			Parser().Write("<!--");
			Parser().Write(fNodeValue);
			Parser().Write("-->");
		}

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMComment Result = new TElXMLDOMComment(aCloneOwner);
			Result.fNodeValue = fNodeValue;
			return Result;
		}
	}

	public class TElXMLDOMCDATASection : TElXMLDOMText
	{
		protected internal TElXMLDOMCDATASection(TElXMLDOMDocument aOwner) : base(aOwner) { }

		protected internal override int GetNodeType() { return 4; }

		protected internal override string GetLocalName() { return "#cdata-section"; }

		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			fPosInStream = (int)Parser().LastPos;
			if (!Parser().CheckFor("<![CDATA[", false))
				return false;
			fNodeValue = Parser().UntilString("]]>", false);
			fLenInStream = (int)(Parser().LastPos - fPosInStream);
			return true;
		}

		// Plain output keeps the section; canonical forms write its text as character data.
		protected internal override void InternalSaveToStream(short aMethod)
		{
			if (aMethod == 0)
			{
				Parser().Write("<![CDATA[");
				Parser().Write(fNodeValue);
				Parser().Write("]]>");
			}
			else
				base.InternalSaveToStream(aMethod);
		}

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMCDATASection Result = new TElXMLDOMCDATASection(aCloneOwner);
			Result.fNodeValue = fNodeValue;
			return Result;
		}
	}

	public class TElXMLDOMProcessingInstruction : TElXMLDOMNode
	{
		protected internal TElXMLDOMProcessingInstruction(TElXMLDOMDocument aOwner) : base(aOwner) { }

		protected internal override int GetNodeType() { return 7; }

		public string Target { get { return fNodeName; } }

		public string Data
		{
			get { return fNodeValue; }
			set { fNodeValue = value ?? ""; }
		}

		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			string s = null;
			fPosInStream = (int)Parser().LastPos;
			if (!Parser().CheckFor("<?", false))
				return false;
			if (!Parser().GetNMtok(ref s))
				Parser().RaiseExc("processing instruction target expected");
			fNodeName = s;
			Parser().SkipBlank();
			fNodeValue = Parser().UntilString("?>", false);
			fLenInStream = (int)(Parser().LastPos - fPosInStream);
			return true;
		}

		protected internal override void InternalSaveToStream(short aMethod)
		{
			Parser().Write("<?");
			Parser().Write(fNodeName);
			if (!string.IsNullOrEmpty(fNodeValue))
			{
				Parser().Write(' ');
				Parser().Write(fNodeValue);
			}
			Parser().Write("?>");
		}

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMProcessingInstruction Result = new TElXMLDOMProcessingInstruction(aCloneOwner);
			Result.fNodeName = fNodeName;
			Result.fNodeValue = fNodeValue;
			return Result;
		}
	}
}

namespace SBXMLCore
{
	// An entity declared in the document type (node type 6); its replacement text is kept by the document type.
	public class TElXMLDOMEntity : TElXMLDOMNode
	{
		protected internal string fPublicID = "";
		protected internal string fSystemID = "";
		protected internal string fNotationName = "";

		protected internal TElXMLDOMEntity(TElXMLDOMDocument aOwner) : base(aOwner) { }

		protected internal override int GetNodeType() { return 6; }

		public string PublicID { get { return fPublicID; } }

		public string SystemID { get { return fSystemID; } }

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMEntity Result = new TElXMLDOMEntity(aCloneOwner);
			Result.fNodeName = fNodeName;
			Result.fPublicID = fPublicID;
			Result.fSystemID = fSystemID;
			Result.fNotationName = fNotationName;
			return Result;
		}
	}
}
