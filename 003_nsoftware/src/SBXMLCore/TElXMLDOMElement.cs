// Written from its callers (absent from the first commit): the DOM's element and document (see
// TElXMLDOMNode.cs). The document parses its input through a TElXMLParser over the codec of the input (TElXMLCodec)
// and saves by writing every node through a parser in write mode.
using System;
using System.IO;
using System.Text;
using SBXMLDefs;
using SBXMLCharsets;

namespace SBXMLCore
{
	public class TElXMLDOMElement : TElXMLDOMNode
	{
		// The element's position among its parent's children (the order XAdES unsigned properties are compared in).
		public int RelativeIndex
		{
			get
			{
				int i = 0;
				for (TElXMLDOMNode n = PreviousSibling; n != null; n = n.PreviousSibling)
					i++;
				return i;
			}
		}

		protected internal TElXMLDOMNamedNodeMap fAttributes;

		protected internal TElXMLDOMElement(TElXMLDOMDocument aOwner) : base(aOwner) { }

		protected internal override int GetNodeType() { return 1; }

		public string TagName { get { return fNodeName; } }

		public TElXMLDOMNamedNodeMap Attributes
		{
			get
			{
				if (fAttributes == null)
					fAttributes = new TElXMLDOMNamedNodeMap(fOwnerDocument, this);
				return fAttributes;
			}
		}

		// The canonical form of this element as part of a copy: ReferenceNode stands for the original's parent, whose
		// ancestors give the namespace context (null: none beyond the element's own ancestors).
		public string GetOuterXMLCanonical(short AMethod, TElXMLDOMNode ReferenceNode)
		{
			return GetOuterXMLCanonical(AMethod, "", ReferenceNode);
		}

		// The forms the XML signature engines' config queries name, with a "raw tree" flag whose meaning is not shown
		// by any caller: declared, they raise "not implemented".
		public string GetOuterXMLCanonical(bool ARawTree, short AMethod)
		{
			throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}

		public string GetInnerXMLCanonical(bool ARawTree, short AMethod)
		{
			throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}

		public string GetOuterXMLCanonical(short AMethod, string InclNSPrefixList, TElXMLDOMNode ReferenceNode)
		{
			if (AMethod == 0)
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NO_C14N_METHOD, "No canonicalization method used");
			return new TElXMLCanonicalizer(AMethod, InclNSPrefixList).Canonicalize(this, ReferenceNode);
		}

		// The value of the attribute named Name ("" when absent); setting adds or changes it.
		public string this[string Name]
		{
			get { return GetAttribute(Name); }
			set { SetAttribute(Name, value); }
		}

		// Sets the attribute QualifiedName in ANamespaceURI ("" = no namespace), replacing one of the same name.
		public void SetAttributeNS(string ANamespaceURI, string QualifiedName, string Value)
		{
			SetAttribute(QualifiedName, Value);
			if (!string.IsNullOrEmpty(ANamespaceURI))
				GetAttributeNode(QualifiedName).fNamespaceURI = ANamespaceURI;
			// A prefix not bound to the namespace here is declared on the element (as element names are).
			int colon = QualifiedName.IndexOf(':');
			if (colon > 0 && !string.IsNullOrEmpty(ANamespaceURI) && QualifiedName.Substring(0, colon) != "xmlns" && LookupNamespaceURI(QualifiedName.Substring(0, colon)) != ANamespaceURI)
				SetAttribute("xmlns:" + QualifiedName.Substring(0, colon), ANamespaceURI);
		}

		// The namespace URI APrefix ("" = default) is bound to here.
		public string GetCurrentNSURI(string APrefix)
		{
			return LookupNamespaceURI(APrefix ?? "");
		}

		// The element's content as XML; setting parses Value as the new content.
		public string InnerXML
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				for (TElXMLDOMNode n = FirstChild; n != null; n = n.fNextSibling)
					sb.Append(n.OuterXML);
				return sb.ToString();
			}
			set
			{
				while (HasChildNodes())
					RemoveChild(fChildNodes[0]);
				TElXMLDOMDocument doc = fOwnerDocument;
				TElXMLParser oldParser = doc.fParser;
				TElXMLCodec oldEnc = doc.fEnc;
				TElXMLStringCodec codec = new TElXMLStringCodec();
				// The content is read up to the "</" that closes it.
				codec.Data = (value ?? "") + "</";
				doc.fEnc = codec;
				doc.fParser = new TElXMLParser(doc, false, "", true);
				try
				{
					doc.fParser.sPos = 0;
					doc.fParser.NextChar();
					ParseContent(this, 7);
					if (!doc.fParser.sEOF())
						doc.fParser.RaiseExc("unexpected end tag");
				}
				finally
				{
					doc.fParser = oldParser;
					doc.fEnc = oldEnc;
				}
			}
		}

		public TElXMLDOMAttr GetAttributeNode(string Name)
		{
			return fAttributes == null ? null : fAttributes.GetNamedItem(Name) as TElXMLDOMAttr;
		}

		public string GetAttribute(string Name)
		{
			TElXMLDOMAttr a = GetAttributeNode(Name);
			return a == null ? "" : a.fNodeValue;
		}

		public bool HasAttribute(string Name)
		{
			return GetAttributeNode(Name) != null;
		}

		public void SetAttribute(string Name, string Value)
		{
			TElXMLDOMAttr a = GetAttributeNode(Name);
			if (a == null)
			{
				a = new TElXMLDOMAttr(fOwnerDocument);
				a.fNodeName = Name;
				Attributes.SetNamedItem(a);
			}
			a.fNodeValue = Value ?? "";
		}

		// Attaches the attribute node, replacing one of the same name (SAML's arbitrary attributes).
		public TElXMLDOMAttr SetAttributeNode(TElXMLDOMAttr NewAttr)
		{
			return Attributes.SetNamedItem(NewAttr) as TElXMLDOMAttr;
		}

		// The text of the element's content with Separator between the text pieces (SAML 1.x ConfirmationMethod).
		public string InnerText(string Separator)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (TElXMLDOMNode n = FirstChild; n != null; n = n.fNextSibling)
			{
				string t = n.TextContent;
				if (string.IsNullOrEmpty(t))
					continue;
				if (sb.Length > 0)
					sb.Append(Separator);
				sb.Append(t);
			}
			return sb.ToString();
		}

		public void RemoveAttribute(string Name)
		{
			if (fAttributes != null)
				fAttributes.RemoveNamedItem(Name);
		}

		// Removes the attribute ALocalName in ANamespaceURI; with no namespace, also one of that qualified name (e.g. "xmlns:p").
		public void RemoveAttributeNS(string ANamespaceURI, string ALocalName)
		{
			TElXMLDOMAttr a = GetAttributeNodeNS(ANamespaceURI, ALocalName);
			if (a == null && string.IsNullOrEmpty(ANamespaceURI))
				a = GetAttributeNode(ALocalName);
			if (a != null)
				fAttributes.RemoveNamedItem(a.NodeName);
		}

		// The attribute with local name ALocalName in namespace ANamespaceURI ("" = no namespace).
		public TElXMLDOMAttr GetAttributeNodeNS(string ANamespaceURI, string ALocalName)
		{
			if (fAttributes == null)
				return null;
			for (int i = 0; i < fAttributes.Count; i++)
			{
				TElXMLDOMNode a = fAttributes[i];
				if (a.GetLocalName() == ALocalName && a.NamespaceURI == (ANamespaceURI ?? ""))
					return (TElXMLDOMAttr)a;
			}
			return null;
		}

		public string GetAttributeNS(string ANamespaceURI, string ALocalName)
		{
			TElXMLDOMAttr a = GetAttributeNodeNS(ANamespaceURI, ALocalName);
			return a == null ? "" : a.fNodeValue;
		}

		protected internal string ReadAttrValue()
		{
			char q = Parser().Last;
			if (q != '"' && q != '\'')
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NODE_INVALID_QUOTE, "Invalid attribute quote");
			Parser().NextChar();
			StringBuilder sb = new StringBuilder();
			while (!Parser().sEOF() && Parser().Last != q)
			{
				char c = Parser().Last;
				if (c == '&')
					sb.Append(fOwnerDocument.ReadReference());
				else
				{
					if (c == '<')
						Parser().RaiseExc("'<' in attribute value");
					// Attribute-value normalization: white space characters become spaces.
					sb.Append(c == '\t' || c == '\n' || c == '\r' ? ' ' : c);
					Parser().NextChar();
				}
			}
			Parser().ExpectString(q.ToString());
			return sb.ToString();
		}

		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			TElXMLParser p = Parser();
			string s = null;
			fPosInStream = (int)p.LastPos;
			if (!p.CheckFor("<", false))
				return false;
			if (!p.GetNMtok(ref s))
				p.RaiseExc("element name expected");
			fNodeName = s;
			for (;;)
			{
				bool blank = !p.sEOF() && TElXMLParser.IsBlank(p.Last);
				p.SkipBlank();
				if (p.sEOF())
					p.RaiseExc("unexpected end of element " + fNodeName);
				if (p.CheckFor("/>", false))
				{
					fLenInStream = (int)(p.LastPos - fPosInStream);
					return true;
				}
				if (p.CheckFor(">", false))
					break;
				if (!blank)
					p.RaiseExc("white space expected in element " + fNodeName);
				TElXMLDOMAttr a = new TElXMLDOMAttr(fOwnerDocument);
				if (!p.GetNMtok(ref s))
					p.RaiseExc("attribute name expected in element " + fNodeName);
				a.fNodeName = s;
				p.SkipBlank();
				p.ExpectString("=");
				p.SkipBlank();
				a.fNodeValue = ReadAttrValue();
				if (GetAttributeNode(a.fNodeName) != null)
					p.RaiseExc("duplicate attribute " + a.fNodeName);
				Attributes.SetNamedItem(a);
			}
			ParseContent(this, Mode);
			if (!p.GetNMtok(ref s) || s != fNodeName)
				p.RaiseExc("end tag of " + fNodeName + " expected");
			p.SkipBlank();
			p.ExpectString(">");
			fLenInStream = (int)(p.LastPos - fPosInStream);
			return true;
		}

		// Reads Parent's content up to and including "</" of its end tag.
		protected internal static void ParseContent(TElXMLDOMNode Parent, short Mode)
		{
			TElXMLDOMDocument doc = Parent.fOwnerDocument;
			TElXMLParser p = doc.fParser;
			StringBuilder text = new StringBuilder();
			for (;;)
			{
				if (p.sEOF())
					p.RaiseExc("unexpected end of document in " + Parent.fNodeName);
				char c = p.Last;
				if (c == '<')
				{
					TElXMLDOMNode n = null;
					if (p.CheckFor("</", false))
					{
						FlushText(Parent, text);
						return;
					}
					if (p.CheckFor("<!--", true))
						n = doc.CreateComment("");
					else if (p.CheckFor("<![CDATA[", true))
						n = doc.CreateCDATASection("");
					else if (p.CheckFor("<?", true))
						n = doc.CreateProcessingInstruction(" ", "");
					else
						n = new TElXMLDOMElement(doc);
					FlushText(Parent, text);
					if (!n.ParseFromStream(Mode, false))
						p.RaiseExc("parsing error");
					Parent.Link(Parent.ChildNodes.Count, n);
				}
				else if (c == '&')
					text.Append(doc.ReadReference());
				else
				{
					text.Append(c);
					p.NextChar();
				}
			}
		}

		protected internal static void FlushText(TElXMLDOMNode Parent, StringBuilder Text)
		{
			if (Text.Length == 0)
				return;
			Parent.Link(Parent.ChildNodes.Count, Parent.fOwnerDocument.CreateTextNode(Text.ToString()));
			Text.Length = 0;
		}

		// Whether the namespace this element was created in must be declared on it: no declaration of its prefix is on
		// the element and the parent's scope binds the prefix otherwise.
		protected internal bool NeedsNamespaceDeclaration()
		{
			if (fNamespaceURI == null)
				return false;
			string pfx = Prefix;
			if (GetAttributeNode(pfx.Length == 0 ? "xmlns" : "xmlns:" + pfx) != null)
				return false;
			string outer = fParentNode != null ? fParentNode.LookupNamespaceURI(pfx) : "";
			return outer != fNamespaceURI;
		}

		protected internal override void InternalSaveToStream(short aMethod)
		{
			Parser().Write('<');
			Parser().Write(fNodeName);
			if (NeedsNamespaceDeclaration())
			{
				Parser().Write(Prefix.Length == 0 ? " xmlns=\"" : " xmlns:" + Prefix + "=\"");
				Parser().Write(TElXMLCanonicalizer.EscapeAttr(fNamespaceURI, false));
				Parser().Write('"');
			}
			if (fAttributes != null)
				for (int i = 0; i < fAttributes.Count; i++)
					fAttributes[i].InternalSaveToStream(aMethod);
			if (!HasChildNodes())
			{
				Parser().Write("/>");
				return;
			}
			Parser().Write('>');
			SaveChildren(aMethod);
			Parser().Write("</");
			Parser().Write(fNodeName);
			Parser().Write('>');
		}

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMElement Result = new TElXMLDOMElement(aCloneOwner);
			Result.fNodeName = fNodeName;
			Result.fNamespaceURI = fNamespaceURI;
			if (fAttributes != null)
				for (int i = 0; i < fAttributes.Count; i++)
					Result.Attributes.SetNamedItem(fAttributes[i].CloneNode(true, aCloneOwner));
			if (Deep)
				CloneChildren(Result, aCloneOwner);
			return Result;
		}
	}

	public partial class TElXMLDOMDocument : TElXMLDOMNode
	{
		protected internal TElXMLParser fParser;
		protected internal TElXMLCodec fEnc;
		protected internal string fXMLVersion = "";
		protected internal string fEncodingName = "";
		protected internal string fStandalone = "";
		// Whether SaveToStream writes a byte-order mark before the text.
		public bool WriteBOM;

		public TElXMLDOMDocument() : base(null)
		{
			fOwnerDocument = this;
		}

		protected internal override int GetNodeType() { return 9; }

		protected internal override string GetLocalName() { return "#document"; }

		public TElXMLDOMElement DocumentElement
		{
			get
			{
				for (TElXMLDOMNode n = FirstChild; n != null; n = n.fNextSibling)
					if (n is TElXMLDOMElement)
						return (TElXMLDOMElement)n;
				return null;
			}
		}

		public TElXMLDOMDocumentType DocType
		{
			get
			{
				for (TElXMLDOMNode n = FirstChild; n != null; n = n.fNextSibling)
					if (n is TElXMLDOMDocumentType)
						return (TElXMLDOMDocumentType)n;
				return null;
			}
		}

		public TElXMLDOMElement CreateElement(string TagName)
		{
			if (string.IsNullOrEmpty(TagName))
				throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_ELEMENT_EMPTY_NAME, "Cannot create an element with empty tag name");
			TElXMLDOMElement Result = new TElXMLDOMElement(this);
			Result.fNodeName = TagName;
			return Result;
		}

		public TElXMLDOMElement CreateElementNS(string NamespaceURI, string QualifiedName)
		{
			TElXMLDOMElement Result = CreateElement(QualifiedName);
			Result.fNamespaceURI = NamespaceURI ?? "";
			return Result;
		}

		public TElXMLDOMText CreateTextNode(string Data)
		{
			TElXMLDOMText Result = new TElXMLDOMText(this);
			Result.fNodeValue = Data ?? "";
			return Result;
		}

		// The form the XML signer engine names for object text, with a flag whose meaning no caller shows: declared.
		public TElXMLDOMText CreateTextNode(string Data, bool AFlag)
		{
			throw new EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}

		public TElXMLDOMComment CreateComment(string Data)
		{
			TElXMLDOMComment Result = new TElXMLDOMComment(this);
			Result.fNodeValue = Data ?? "";
			return Result;
		}

		public TElXMLDOMCDATASection CreateCDATASection(string Data)
		{
			TElXMLDOMCDATASection Result = new TElXMLDOMCDATASection(this);
			Result.fNodeValue = Data ?? "";
			return Result;
		}

		public TElXMLDOMProcessingInstruction CreateProcessingInstruction(string Target, string Data)
		{
			TElXMLDOMProcessingInstruction Result = new TElXMLDOMProcessingInstruction(this);
			Result.fNodeName = Target ?? "";
			Result.fNodeValue = Data ?? "";
			return Result;
		}

		public TElXMLDOMEntityReference CreateEntityReference(string Name)
		{
			TElXMLDOMEntityReference Result = new TElXMLDOMEntityReference(this);
			Result.fNodeValue = Name ?? "";
			return Result;
		}

		public TElXMLDOMAttr CreateAttribute(string Name)
		{
			TElXMLDOMAttr Result = new TElXMLDOMAttr(this);
			Result.fNodeName = Name;
			return Result;
		}

		// A replacement text declared in the document type, "" when none.
		public string LookupEntityByRef(string ARef)
		{
			TElXMLDOMDocumentType dt = DocType;
			return dt == null ? "" : dt.LookupEntityByRef(ARef);
		}

		// Reads a reference at '&' and returns the text it stands for: a character reference, one of the five
		// predefined entities or an internal entity of the document type.
		protected internal string ReadReference()
		{
			TElXMLParser p = fParser;
			string s = null;
			p.ExpectString("&");
			if (p.CheckFor("#x", false))
			{
				s = p.GetWhile(TElXMLParser.pmHexDigits);
				p.ExpectString(";");
				return CodePointToString(s, 16);
			}
			if (p.CheckFor("#", false))
			{
				s = p.GetWhile(TElXMLParser.pmDigits);
				p.ExpectString(";");
				return CodePointToString(s, 10);
			}
			if (!p.GetNMtok(ref s))
				p.RaiseExc("entity name expected");
			p.ExpectString(";");
			switch (s)
			{
				case "lt": return "<";
				case "gt": return ">";
				case "amp": return "&";
				case "quot": return "\"";
				case "apos": return "'";
			}
			string v = LookupEntityByRef(s);
			if (string.IsNullOrEmpty(v))
				p.RaiseExc("undeclared entity " + s);
			return v;
		}

		string CodePointToString(string Digits, int Radix)
		{
			int code = 0;
			try
			{
				code = Convert.ToInt32(Digits, Radix);
			}
			catch (Exception)
			{
				fParser.RaiseExc("invalid character reference");
			}
			if (code <= 0 || code > 0x10FFFF)
				fParser.RaiseExc("invalid character reference");
			return char.ConvertFromUtf32(code);
		}

		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			TElXMLParser p = fParser;
			string s = null;
			p.sPos = 0;
			p.NextChar();
			if (p.CheckFor("<?xml", true) && TElXMLParser.IsBlank((char)Math.Max(0, fEnc.GetChar(p.LastPos + 5))))
			{
				p.CheckFor("<?xml", false);
				for (;;)
				{
					p.SkipBlank();
					if (p.CheckFor("?>", false))
						break;
					if (!p.GetNMtok(ref s))
						p.RaiseExc("invalid XML declaration");
					string name = s;
					p.SkipBlank();
					p.ExpectString("=");
					p.SkipBlank();
					char q = p.Last;
					if (q != '"' && q != '\'')
						p.RaiseExc("invalid XML declaration");
					p.NextChar();
					string v = p.GetWhile(q == '"' ? TElXMLParser.pmNotQuote : TElXMLParser.pmNotApos);
					p.ExpectString(q.ToString());
					if (name == "version") fXMLVersion = v;
					else if (name == "encoding") fEncodingName = v;
					else if (name == "standalone") fStandalone = v;
				}
			}
			for (;;)
			{
				p.SkipBlank();
				if (p.sEOF())
					break;
				TElXMLDOMNode n;
				if (p.CheckFor("<!--", true))
					n = CreateComment("");
				else if (p.CheckFor("<!DOCTYPE", true))
					n = new TElXMLDOMDocumentType(this);
				else if (p.CheckFor("<?", true))
					n = CreateProcessingInstruction(" ", "");
				else if (p.Last == '<')
				{
					if (DocumentElement != null)
						p.RaiseExc("only one document element allowed");
					n = new TElXMLDOMElement(this);
				}
				else
				{
					p.RaiseExc("markup expected");
					return false;
				}
				Link(ChildNodes.Count, n);
				if (!n.ParseFromStream(Mode, false))
					p.RaiseExc("parsing error");
			}
			if (DocumentElement == null)
				p.RaiseExc("no document element");
			return true;
		}

		protected internal void Clear()
		{
			if (fChildNodes != null)
				while (fChildNodes.Count > 0)
					RemoveChild(fChildNodes[0]);
			fXMLVersion = "";
			fEncodingName = "";
			fStandalone = "";
		}

		// Loads the document from AStream. AEncoding names the input's charset ("" = from the byte-order mark or the XML
		// declaration, else UTF-8); ANormalizeNewLines reads CR LF and CR as LF.
		public void LoadFromStream(Stream AStream, string AEncoding, bool ANormalizeNewLines)
		{
			MemoryStream ms = new MemoryStream();
			AStream.CopyTo(ms);
			Clear();
			fEnc = TElXMLCodec.CreateForData(ms.ToArray(), AEncoding);
			fParser = new TElXMLParser(this, false, AEncoding, ANormalizeNewLines);
			try
			{
				ParseFromStream(7, false);
			}
			finally
			{
				fParser = null;
			}
		}

		public void LoadFromStream(Stream AStream)
		{
			LoadFromStream(AStream, "", true);
		}

		public void LoadFromFile(string AFileName) { LoadFromFile(AFileName, "", true); }

		public void LoadFromFile(string AFileName, string AEncoding, bool ANormalizeNewLines)
		{
			using (FileStream fs = new FileStream(AFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				LoadFromStream(fs, AEncoding, ANormalizeNewLines);
		}

		protected internal override void InternalSaveToStream(short aMethod)
		{
			if (aMethod == 0 && fXMLVersion.Length > 0)
			{
				fParser.Write("<?xml version=\"" + fXMLVersion + "\"");
				if (fEncodingName.Length > 0)
					fParser.Write(" encoding=\"" + fEncodingName + "\"");
				if (fStandalone.Length > 0)
					fParser.Write(" standalone=\"" + fStandalone + "\"");
				fParser.Write("?>");
			}
			for (TElXMLDOMNode n = FirstChild; n != null; n = n.fNextSibling)
			{
				if (aMethod == 0 && (fXMLVersion.Length > 0 || n != FirstChild))
					fParser.Write('\n');
				n.InternalSaveToStream(aMethod);
			}
		}

		// ANode written through a parser in write mode with method AMethod.
		protected internal string SaveNodeToString(TElXMLDOMNode ANode, short AMethod, string AEncoding)
		{
			TElXMLParser old = fParser;
			fParser = new TElXMLParser(this, true, AEncoding, false);
			try
			{
				ANode.InternalSaveToStream(AMethod);
				return fParser.Output;
			}
			finally
			{
				fParser = old;
			}
		}

		// Writes the document (AMethod 0: as XML; a canonicalization code: in that canonical form) in the named
		// encoding ("" = the document's own, else UTF-8).
		public void SaveToStream(Stream AStream, short AMethod, string AEncoding)
		{
			string text = AMethod == 0 ? SaveNodeToString(this, 0, AEncoding) : GetOuterXMLCanonical(AMethod, "");
			string encName = !string.IsNullOrEmpty(AEncoding) ? AEncoding : fEncodingName;
			Encoding enc = AMethod != 0 || string.IsNullOrEmpty(encName) || string.Equals(encName, "utf-8", StringComparison.OrdinalIgnoreCase)
				? new UTF8Encoding(false) : Encoding.GetEncoding(encName);
			byte[] bom = WriteBOM ? enc.GetPreamble() : new byte[0];
			if (WriteBOM && bom.Length == 0 && enc is UTF8Encoding)
				bom = new byte[] { 0xEF, 0xBB, 0xBF };
			AStream.Write(bom, 0, bom.Length);
			byte[] data = enc.GetBytes(text);
			AStream.Write(data, 0, data.Length);
		}

		// Writes the document as XML in the codec's encoding, with a byte-order mark if the codec asks for one (the office
		// agile encryption descriptor).
		public void SaveToStream(Stream AStream, TElXMLOutputKind AKind, TElXMLCodec ACodec)
		{
			bool old = WriteBOM;
			WriteBOM = ACodec.WriteBOM;
			try { SaveToStream(AStream, 0, ACodec.GetEncoding().WebName); }
			finally { WriteBOM = old; }
		}

		// The one-argument form SAML's writer calls: as SaveToStream(Stream) does, to a new file.
		public void SaveToFile(string AFileName)
		{
			using (FileStream fs = new FileStream(AFileName, FileMode.Create, FileAccess.Write))
				SaveToStream(fs);
		}

		public void SaveToFile(string AFileName, short AMethod, string AEncoding)
		{
			using (FileStream fs = new FileStream(AFileName, FileMode.Create, FileAccess.Write))
				SaveToStream(fs, AMethod, AEncoding);
		}

		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMDocument Result = new TElXMLDOMDocument();
			Result.fXMLVersion = fXMLVersion;
			Result.fEncodingName = fEncodingName;
			Result.fStandalone = fStandalone;
			if (Deep)
				CloneChildren(Result, Result);
			return Result;
		}
	}

	// A list of nodes (an XPath result or a transform's node-set).
	public class TElXMLNodeSet : SBBaseClasses.TSBDisposableBase
	{
		protected internal System.Collections.Generic.List<TElXMLDOMNode> FList = new System.Collections.Generic.List<TElXMLDOMNode>();

		public TElXMLNodeSet() { }

		// The flag (whether the set owns its nodes) is not used: nodes stay owned by their document.
		public TElXMLNodeSet(bool AOwnsNodes) { }

		public int Count { get { return FList.Count; } }

		public TElXMLDOMNode this[int Index] { get { return FList[Index]; } }

		public TElXMLDOMNode get_NodeDefault(int Index) { return FList[Index]; }

		public int Add(TElXMLDOMNode Node)
		{
			FList.Add(Node);
			return FList.Count - 1;
		}

		public void Clear() { FList.Clear(); }

		public void Insert(int Index, TElXMLDOMNode Node) { FList.Insert(Index, Node); }
	}

	// An object that writes itself as an XML element and reads itself back (the signature/encryption structures).
	public class TElXMLCustomElement : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElXMLDOMElement FXMLElement;

		// The element this object was last loaded from or saved to.
		public TElXMLDOMElement XMLElement
		{
			get { return FXMLElement; }
			set { FXMLElement = value; }
		}

		public virtual void Clear()
		{
			FXMLElement = null;
		}

		public virtual void LoadFromXML(TElXMLDOMElement Element) { }

		public virtual TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			return null;
		}

		// The one-argument form the SAML units call: no formatter.
		public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document)
		{
			return SaveToXML(Document, null);
		}
	}

	// Written from its caller (absent from the first commit): the output kind SaveToStream takes with a codec.
	public enum TElXMLOutputKind
	{
		okDocument
	}
}
