/*
 * Models an XML document type declaration node: it parses `<!DOCTYPE name [SYSTEM|PUBLIC ids]
 * [internal subset]>` from the owner document's parser, writes it back out, and keeps what the
 * subset declares. Internal entity values go into fIntEnts as name/value pairs, and quoted
 * attribute defaults go into fDefAttrs. External entities and notations go into node maps that are
 * created on first use. ParseInternalSubset dispatches to the Parse*Decl methods, which expand
 * parameter-entity references by pushing stored values back into the parser. SetInternalSubset and
 * ResolveExternalDTD run the same parsing on a plain string by swapping in a string codec for a
 * while, then restore the parser's encoding and position.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBXMLCharsets;

#pragma warning disable
namespace SBXMLCore
{
	public class TElXMLDOMDocumentType : TElXMLDOMNode
	{
		/// <summary>
		/// Doctype name read after "&lt;!DOCTYPE"; GetLocalName, and so Name, return it.
		/// </summary>
		protected internal string fNodeName;
		/// <summary>
		/// External entity nodes declared in the subset; null until GetEntities or a parsed
		/// external entity creates the map.
		/// </summary>
		protected internal TElXMLDOMNamedNodeMap fEntities;
		/// <summary>
		/// Notation nodes declared in the subset; null until GetNotations or ParseNotationDecl
		/// creates the map.
		/// </summary>
		protected internal TElXMLDOMNamedNodeMap fNotations;
		/// <summary>
		/// Public literal of the doctype; when it is non-empty, InternalSaveToStream writes the
		/// PUBLIC form.
		/// </summary>
		protected internal string fPublicID;
		/// <summary>
		/// System literal of the doctype, written alone as SYSTEM only when there is no public
		/// literal.
		/// </summary>
		protected internal string fSystemID;
		/// <summary> 
		/// Provides the raw DTD instructions following the DTD root type id.
		/// </summary>
		protected internal string fInternalSubset;
		/// <summary> 
		/// Provides the internal (hard-coded) entities definitions in the document type declaration.
		/// </summary>
		protected internal SBLists.ArrayList fIntEnts;
		/// <summary> 
		/// Provides the default attributes (with default values) hard-coded in the document type declaration.
		/// </summary>
		protected internal SBLists.ArrayList fDefAttrs;
		/// <summary>
		/// 10 is the DOM node-type code for a document type node.
		/// </summary>
		protected internal override int GetNodeType()
		{
			int Result = 10;
			return Result;
		}

		protected internal override string GetLocalName()
		{
			string Result = fNodeName;
			return Result;
		}

		/// <summary>
		/// Leaves every string empty and the entity and notation maps null; CloneNode uses this and
		/// copies fields in afterwards, so the subset is not parsed again.
		/// </summary>
		protected internal TElXMLDOMDocumentType(TElXMLDOMDocument aOwner) : base(aOwner)
		{
			fIntEnts = new SBLists.ArrayList();
			fDefAttrs = new SBLists.ArrayList();
			fNodeName = SBXMLDefs.__Global.EmptyXMLString;
			fPublicID = SBXMLDefs.__Global.EmptyXMLString;
			fSystemID = SBXMLDefs.__Global.EmptyXMLString;
			fInternalSubset = SBXMLDefs.__Global.EmptyXMLString;
			fEntities = null;
			fNotations = null;
		}

		/// <summary>
		/// The name and IDs are stored before SetInternalSubset runs, so they are set even if
		/// parsing the subset raises.
		/// </summary>
		protected internal TElXMLDOMDocumentType(TElXMLDOMDocument aOwner, string aName, string aPublicId, string aSystemId, string aInternalSubset) : base(aOwner)
		{
			fIntEnts = new SBLists.ArrayList();
			fDefAttrs = new SBLists.ArrayList();
			fNodeName = aName;
			fPublicID = aPublicId;
			fSystemID = aSystemId;
			fEntities = null;
			fNotations = null;
			SetInternalSubset(aInternalSubset);
		}

		/// <summary>
		/// A fresh read records where the node starts in the stream; a reload seeks back to that
		/// recorded position and re-reads from there. Returns false when the name or a quoted ID
		/// cannot be read; malformed signatures raise through the parser.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			string s = null;
			long p;
			bool Result = false;
			if (aReload)
			{
				Parser().sPos = fPosInStream;
				Parser().NextChar();
			}
			else
				fPosInStream = (int)Parser().LastPos;
			try
			{
				// The shape accepted is "<!DOCTYPE" name, then an optional SYSTEM literal or a
				// PUBLIC pair, then either "[" subset "]>" or ">".
				if (Parser().CheckFor("<!DOCTYPE", false))
				{
					Parser().SkipBlank();
					if (!Parser().GetNMtok(ref s))
						return Result;
					fNodeName = s;
					Parser().SkipBlank();
					if (Parser().CheckFor("SYSTEM", false))
					{
						Parser().SkipBlank();
						if (!GetQuoted(ref s))
							return Result;
						fSystemID = s;
					}
					else if (Parser().CheckFor("PUBLIC", false))
					{
						Parser().SkipBlank();
						if (!GetQuoted(ref s))
							return Result;
						fPublicID = s;
						Parser().SkipBlank();
						if (!GetQuoted(ref s))
							return Result;
						fSystemID = s;
					}
					Parser().SkipBlank();
					// An opening "[" starts the internal subset.
					if (Parser().CheckFor((Convert.ToChar(91)).ToString(), false))
					{
						// The subset is read twice: first parsed so its declarations fill
						// fIntEnts, fDefAttrs and the maps, then the parser is rewound to just
						// after "[" and the raw text up to "]>" is kept verbatim in
						// fInternalSubset.
						p = Parser().LastPos;
						ParseInternalSubset(Mode);
						Parser().sPos = p;
						Parser().NextChar();
						fInternalSubset = Parser().UntilString("]>", false);
					}
					else if (!Parser().CheckFor((Convert.ToChar(62)).ToString(), false))
						Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD signature [1]");
					Result = true;
				}
				else
					Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD signature [0]");
				// Length of the whole declaration in the stream, kept next to fPosInStream so the
				// node can be re-read later.
				fLenInStream = (int)(Parser().LastPos - fPosInStream);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
			return Result;
		}

		/// <summary>
		/// Writes only for method 0; any other method writes nothing. For example, name "doc",
		/// public "p", system "s" and subset "x" give `&lt;!DOCTYPE doc PUBLIC "p" "s" [x]&gt;`.
		/// </summary>
		protected internal override void InternalSaveToStream(short aMethod)
		{
			if (aMethod != 0)
				return;
			Parser().Write("<!DOCTYPE " + fNodeName);
			// A public literal takes precedence; the system literal then follows it only if
			// non-empty.
			string s = fPublicID ?? "";
			if (s.Length > 0)
			{
				Parser().Write(' ');
				Parser().Write("PUBLIC");
				Parser().Write(" \"" + fPublicID + "\"");
				string st = fSystemID ?? "";
				if (st.Length > 0)
					Parser().Write(" \"" + fSystemID + "\"");
			}
			else
			{
				string st = fSystemID ?? "";
				if (st.Length > 0)
				{
					Parser().Write(' ');
					Parser().Write("SYSTEM");
					Parser().Write(" \"" + fSystemID + "\"");
				}
			}
			// The subset is written back as stored, between " [" and "]".
			string ss = InternalSubset??"";
			if (ss.Length > 0)
			{
				Parser().Write(" [");
				Parser().Write(fInternalSubset);
				Parser().Write((Convert.ToChar(93)));
			}
			Parser().Write((Convert.ToChar(62)));
		}

		/// <summary>
		/// Scans from the last entry to the first, so a later declaration of the same name wins.
		/// Returns an empty string when no name matches, and callers treat that as "no
		/// replacement".
		/// </summary>
		protected internal string LookupEntityByRef(string aRef)
		{
			int I;
			string Result = "";
			int Ind_1 = 0;
			I = fIntEnts.Count - 1;
			if (I >= Ind_1)
			{
				Ind_1--;
				do
				{
					// Entity names are compared exactly and case-sensitively.
					if ((fIntEnts[I] as tRandomData).FirstValue == aRef)
					{
						Result = ((tRandomData)fIntEnts[I]).SecondValue;
						break;
					}
					I--;
				}
				while (I != Ind_1);
			}
			return Result;
		}

		/// <summary>
		/// Reads a literal delimited by single or double quotes, then replaces each "&amp;name;"
		/// whose name is in fIntEnts with its stored value. If no quote is present it raises, or
		/// when RaiseIfNotQuoted is false it returns false.
		/// </summary>
		protected internal bool GetQuoted(ref string hs, bool RaiseIfNotQuoted = true)
		{
			string se = null;
			int I, SemPos;
			bool Result = true;
			try
			{
				if (Parser().CheckFor((Convert.ToChar(39)).ToString(), false))
				{
					hs = Parser().GetWhile(1024);
					if (!Parser().CheckFor((Convert.ToChar(39)).ToString(), false))
						Parser().RaiseExc("' missed");
				}
				else if (Parser().CheckFor((Convert.ToChar(34)).ToString(), false))
				{
					hs = Parser().GetWhile(2048);
					if (!Parser().CheckFor((Convert.ToChar(34)).ToString(), false))
						Parser().RaiseExc("\" missed");
				}
				else if (RaiseIfNotQuoted)
					Parser().RaiseExc("quotes missed");
				else
					Result = false;
				// The scan runs right to left, so SemPos holds the nearest ";" to the right of the
				// current "&". For example, "a&x;b" with ("x","Y") stored: the ";" is found at 3
				// and the "&" at 1, so the name is "x" and hs becomes "aYb".
				SemPos = -1;
				int Ind_1 = 0;
				string st = hs ?? "";
				I = st.Length - 1;
				if (I >= Ind_1)
				{
					Ind_1--;
					do
					{
						if (hs[I] == (Convert.ToChar(59)))
							SemPos = I;
						else if (hs[I] == (Convert.ToChar(38)) && SemPos > 0)
						{
							// The name is the text strictly between "&" and ";". Unknown names,
							// and names whose value is empty, are left in place.
							se = LookupEntityByRef(SBStrUtils.__Global.StringSubstring(hs, I + 1, SemPos - I - 1));
							string ss = se ?? "";
							if (ss.Length > 0)
								hs = SBStrUtils.__Global.StringSubstring(hs, 0, I - 0) + se + SBStrUtils.__Global.StringSubstring(hs, SemPos + 1);
						}
						I--;
					}
					while (I != Ind_1);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref se);
			}
			return Result;
		}

		/// <summary>
		/// Loops over declarations until "]&gt;"; the callers' input must contain that terminator,
		/// which is why string inputs get "]&gt;" appended. Reaching end of stream first raises.
		/// </summary>
		protected internal void ParseInternalSubset(short Mode)
		{
			TElXMLDOMNode n;
			string s = null;
			try
			{
				for (;;)
				{
					Parser().SkipBlank();
					if (Parser().sEOF())
						Parser().RaiseExc("TElXMLDOMDocumentType: premature end of stream");
					// Each CheckFor that matches consumes its keyword, so each Parse*Decl starts
					// just after it.
					if (Parser().CheckFor("]>", false))
						break;
					if (Parser().CheckFor("<!ENTITY", false))
						ParseEntityDecl();
					else if (Parser().CheckFor("<!ELEMENT", false))
						ParseElementDecl();
					else if (Parser().CheckFor("<!NOTATION", false))
						ParseNotationDecl();
					else if (Parser().CheckFor("<!ATTLIST", false))
						ParseAttlistDecl();
					else if (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
					{
						// At this level a "%name;" reference is consumed without being expanded,
						// unlike inside declarations, where ParsePEReference expands it.
						if (!Parser().GetNMtok(ref s))
							Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name expected");
						Parser().ExpectString((Convert.ToChar(59)).ToString());
					}
					else
					{
						object TempObj;
						// Processing instructions and comments are parsed into temporary nodes
						// that are freed at once, so they are checked and skipped but not kept.
						// Sections starting with "<![" are skipped up to the next "]>".
						if (Parser().CheckFor("<?", true))
						{
							n = fOwnerDocument.CreateProcessingInstruction((Convert.ToChar(32)).ToString() ?? "", "");
							try
							{
								if (!n.ParseFromStream(Mode, false))
									Parser().RaiseExc("TElXMLDOMDocumentType: parsing error [0]");
							}
							finally
							{
								TempObj = n;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								n = (TElXMLDOMNode)TempObj;
							}
						}
						else if (Parser().CheckFor("<!--", true))
						{
							n = fOwnerDocument.CreateComment("");
							try
							{
								if (!n.ParseFromStream(Mode, false))
									Parser().RaiseExc("TElXMLDOMDocumentType: parsing error [1]");
							}
							finally
							{
								TempObj = n;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								n = (TElXMLDOMNode)TempObj;
							}
						}
						else if (Parser().CheckFor("<![", true))
							Parser().UntilStringSkip("]>");
						else
							Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD node");
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
		}

		/// <summary>
		/// Replaces everything the subset declared: internal entities, default attributes and both
		/// maps are discarded before the new text is parsed.
		/// </summary>
		protected internal void SetInternalSubset(string Value)
		{
			TElXMLCodec Old;
			TElXMLStringCodec TmpCodec;
			bool LocalParser;
			int OldPos;
			ClearIntEntities();
			ClearDefAttributes();
            object TempObj;
            TempObj = fEntities;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			fEntities = (TElXMLDOMNamedNodeMap)TempObj;
            TempObj = fNotations;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			fNotations = (TElXMLDOMNamedNodeMap)TempObj;
			// An empty or null value leaves no declarations and an empty subset.
			string st = Value ?? "";
			if (st.Length == 0)
			{
				fInternalSubset = "";
				return;
			}
			// Without an owner document there is no parser, so the text is stored raw and nothing
			// is parsed.
			if (fOwnerDocument == null)
			{
				fInternalSubset = Value;
				return;
			}
			// A parser created here exists only for this call and is freed in the finally block.
			if (fOwnerDocument.fParser == null)
			{
				fOwnerDocument.fParser = new TElXMLParser(OwnerDocument, false, "", true);
				LocalParser = true;
			}
			else
				LocalParser = false;
			// The value is parsed from a string codec with "]>" appended so that
			// ParseInternalSubset finds its terminator. For example, "<!ENTITY a 'b'>" is read as
			// "<!ENTITY a 'b'>]>", adds ("a","b") to fIntEnts, and stores the original text.
			TmpCodec = new TElXMLStringCodec();
			TmpCodec.Data = Value + "]>";
			Old = fOwnerDocument.fEnc;
			// The current encoding and position are saved so that parsing of the surrounding
			// document can resume after the swap.
			OldPos = (int)Parser().LastPos;
			fOwnerDocument.fEnc = TmpCodec;
			Parser().fDocEnc = TmpCodec;
			try
			{
				Parser().sPos = 0;
				Parser().NextChar();
				ParseInternalSubset(7);
				// The parser is rewound to read the raw text back up to the appended terminator,
				// so the stored subset excludes "]>".
				Parser().sPos = 0;
				Parser().NextChar();
				fInternalSubset = Parser().UntilString("]>", false);
			}
			finally
			{
				// The document and parser encodings are restored even if parsing raised.
				fOwnerDocument.fEnc = Old;
				Parser().fDocEnc = Old;
                object TempObj0;
                TempObj0 = TmpCodec;
				SBUtils.__Global.FreeAndNil(ref TempObj0);
				TmpCodec = (TElXMLStringCodec)TempObj0;
				// The old position is re-entered only when there was an old codec to read it from.
				if (Old != null)
				{
					Parser().sPos = OldPos;
					Parser().NextChar();
				}
				if (LocalParser)
				{
                    object TempObj1;
                    TempObj1 = fOwnerDocument.fParser;
					SBUtils.__Global.FreeAndNil(ref TempObj1);
					fOwnerDocument.fParser = (TElXMLParser)TempObj1;
				}
			}
		}

		/// <summary>
		/// Frees each stored name/value record before emptying the list; LookupEntityByRef finds
		/// nothing afterwards.
		/// </summary>
		protected internal void ClearIntEntities()
		{
			int I;
			int Ind_1 = fIntEnts.Count - 1;
			I = 0;
			if (I <= Ind_1)
			{
				Ind_1++;
				do
				{
					((tRandomData)fIntEnts[I]).Free();
					fIntEnts[I] = null;
					I++;
				}
				while (I != Ind_1);
			}
			fIntEnts.Clear();
		}

		/// <summary>
		/// Frees each stored element/attribute/default record before emptying the list.
		/// </summary>
		protected internal void ClearDefAttributes()
		{
			int I;
			int Ind_1 = fDefAttrs.Count - 1;
			I = 0;
			if (I <= Ind_1)
			{
				Ind_1++;
				do
				{
					((tRandomData2)fDefAttrs[I]).Free();
					fDefAttrs[I] = null;
					I++;
				}
				while (I != Ind_1);
			}
			fDefAttrs.Clear();
		}

		/// <summary>
		/// Creates the map on first access, owned by this node; later calls return the same
		/// instance.
		/// </summary>
		protected internal TElXMLDOMNamedNodeMap GetEntities()
		{
			if (fEntities == null)
				fEntities = new TElXMLDOMNamedNodeMap(OwnerDocument, this);
			TElXMLDOMNamedNodeMap Result = fEntities;
			return Result;
		}

		/// <summary>
		/// Creates the map on first access, owned by this node; later calls return the same
		/// instance.
		/// </summary>
		protected internal TElXMLDOMNamedNodeMap GetNotations()
		{
			if (fNotations == null)
				fNotations = new TElXMLDOMNamedNodeMap(OwnerDocument, this);
			TElXMLDOMNamedNodeMap Result = fNotations;
			return Result;
		}

		/// <summary>
		/// Each list is emptied and its records freed before the list itself is freed, and then the
		/// base node is destroyed.
		/// </summary>
		public override void Destroy()
		{
			object TempObj;
			ClearIntEntities();
			TempObj = fIntEnts;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			fIntEnts = (SBLists.ArrayList)TempObj;
			ClearDefAttributes();
			TempObj = fDefAttrs;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			fDefAttrs = (SBLists.ArrayList)TempObj;
			TempObj = fEntities;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			fEntities = (TElXMLDOMNamedNodeMap)TempObj;
			TempObj = fNotations;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			fNotations = (TElXMLDOMNamedNodeMap)TempObj;
			SBUtils.__Global.ReleaseString(ref fNodeName);
			SBUtils.__Global.ReleaseString(ref fPublicID);
			SBUtils.__Global.ReleaseString(ref fSystemID);
			base.Destroy();
		}

		/// <summary>
		/// Copies every field whatever the value of Deep. Entity and default-attribute records are
		/// duplicated, and entity and notation nodes are deep-cloned into aCloneOwner.
		/// </summary>
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			tRandomData rd;
			tRandomData2 rd2;
			int I;
			TElXMLDOMDocumentType Result = new TElXMLDOMDocumentType(aCloneOwner);
			Result.fNodeName = fNodeName;
			int Ind_1 = fIntEnts.Count - 1;
			I = 0;
			if (I <= Ind_1)
			{
				Ind_1++;
				do
				{
					rd = new tRandomData();
					rd.FirstValue = (fIntEnts[I] as tRandomData).FirstValue;
					rd.SecondValue = (fIntEnts[I] as tRandomData).SecondValue;
					Result.fIntEnts.Add(rd);
					I++;
				}
				while (I != Ind_1);
			}
			Ind_1 = fDefAttrs.Count - 1;
			I = 0;
			if (I <= Ind_1)
			{
				Ind_1++;
				do
				{
					rd2 = new tRandomData2();
					rd2.FirstValue = (fDefAttrs[I] as tRandomData2).FirstValue;
					rd2.SecondValue = (fDefAttrs[I] as tRandomData2).SecondValue;
					rd2.ThirdValue = (fDefAttrs[I] as tRandomData2).ThirdValue;
					Result.fDefAttrs.Add(rd2);
					I++;
				}
				while (I != Ind_1);
			}
			// The clone's map is created through its Entities property only when the source map
			// has entries; otherwise it stays null until first accessed.
			if (fEntities != null)
			{
				Ind_1 = fEntities.Count - 1;
				I = 0;
				if (I <= Ind_1)
				{
					Ind_1++;
					do
					{
						Result.Entities.Add(fEntities[I].CloneNode(true, aCloneOwner));
						I++;
					}
					while (I != Ind_1);
				}
			}
			if (fNotations != null)
			{
				Ind_1 = fNotations.Count - 1;
				I = 0;
				if (I <= Ind_1)
				{
					Ind_1++;
					do
					{
						Result.Notations.Add(fNotations[I].CloneNode(true, aCloneOwner));
						I++;
					}
					while (I != Ind_1);
				}
			}
			// The raw subset text is copied as-is rather than re-parsed, since the parsed records
			// were already copied above.
			Result.fPublicID = fPublicID;
			Result.fSystemID = fSystemID;
			Result.fInternalSubset = fInternalSubset;
			TElXMLDOMNode Result1 = Result;
			return Result1;
		}

		/// <summary> 
		/// Parses the given external DTD instructions and adds their declarations
		/// to this document type.
		/// </summary>
		public void ResolveExternalDTD(string Value)
		{
			// Unlike SetInternalSubset, this adds to the existing declarations without clearing
			// them and leaves fInternalSubset unchanged. It needs an owner document, whose parser
			// it uses or creates for the call.
			bool LocalParser;
			TElXMLCodec Old;
			TElXMLStringCodec TmpCodec;
			if (fOwnerDocument.fParser == null)
			{
				fOwnerDocument.fParser = new TElXMLParser(OwnerDocument, false, "", true);
				LocalParser = true;
			}
			else
				LocalParser = false;
			TmpCodec = new TElXMLStringCodec();
			// As in SetInternalSubset, "]>" is appended so that ParseInternalSubset knows where
			// the input ends.
			TmpCodec.Data = Value + "]>";
			Old = fOwnerDocument.fEnc;
			int OldPos = (int)Parser().LastPos;
			fOwnerDocument.fEnc = TmpCodec;
			Parser().fDocEnc = TmpCodec;
			try
			{
				Parser().sPos = 0;
				Parser().NextChar();
				// A leading XML declaration in the external text is skipped before the
				// declarations are parsed.
				if (Parser().CheckFor("<?xml", false))
					Parser().UntilStringSkip("?>");
				ParseInternalSubset(7);
			}
			finally
			{
				fOwnerDocument.fEnc = Old;
				Parser().fDocEnc = Old;
				object TempObj;
				TempObj = TmpCodec;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				TmpCodec = (TElXMLStringCodec)TempObj;
				// Only an existing codec has a position to return to; a parser created just for
				// this call is freed below.
				if (Old != null)
				{
					Parser().sPos = OldPos;
					Parser().NextChar();
				}
				if (LocalParser)
				{
					TempObj = fOwnerDocument.fParser;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					fOwnerDocument.fParser = (TElXMLParser)TempObj;
				}
			}
		}

		public string Name
		{
			get
			{
				return GetLocalName();
			}
		}

		public TElXMLDOMNamedNodeMap Entities
		{
			get
			{
				return GetEntities();
			}
		}

		public TElXMLDOMNamedNodeMap Notations
		{
			get
			{
				return GetNotations();
			}
		}

		public string PublicID
		{
			get
			{
				return fPublicID;
			}
		}

		public string SystemID
		{
			get
			{
				return fSystemID;
			}
		}

		public string InternalSubset
		{
			get
			{
				return fInternalSubset;
			}
		}
		/// <summary>
		/// Called after "%" has been consumed. It reads the name and the ";", looks the name up
		/// among stored entity values, and feeds a non-empty value back into the parser as input,
		/// so the following parse reads the expansion. Unknown names expand to nothing.
		/// </summary>
		internal void ParsePEReference()
		{
			string ent_name = null;
			string EntVal = default;
			try
			{
				if (!Parser().GetNMtok(ref ent_name))
					Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name expected");
				Parser().ExpectString((Convert.ToChar(59)).ToString());
				EntVal = LookupEntityByRef(ent_name);
				string ss = EntVal ?? "";
				if (ss.Length > 0)
				{
					// PushData returning false is reported as recursive use of the same parameter
					// entity.
					if (!Parser().PushData(EntVal, ent_name))
						Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name recursive use detected");
					Parser().SkipBlank();
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref ent_name);
				SBUtils.__Global.ReleaseString(ref EntVal);
			}
		}
		/// <summary>
		/// Called after "(" has been consumed; parses particles until ")". The first separator
		/// found fixes the group kind: "(a|b|c)" sets "|" and "(a,b)" sets ",", and a later
		/// different separator, as in "(a|b,c)", fails ExpectString.
		/// </summary>
		internal void ParseChoiceOrSequence()
		{
			// Zero means no separator has been seen yet.
			char c = Convert.ToChar(0);
			ParseContentParticle();
			while (!Parser().CheckFor((Convert.ToChar(41)).ToString(), false))
			{
				while (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
					ParsePEReference();
				Parser().SkipBlank();
				if (Parser().CheckFor((Convert.ToChar(41)).ToString(), false))
					break;
				if (c == Convert.ToChar(0))
				{
					// Last is the current lookahead character; it is consumed explicitly below
					// once it is accepted as the separator.
					if (Parser().Last == (Convert.ToChar(124)) || Parser().Last == (Convert.ToChar(44)))
						c = Parser().Last;
					else
						Parser().RaiseExc("TElXMLDOMDocumentType: \"|\" or \",\" expected");
					Parser().NextChar();
				}
				else
					Parser().ExpectString(c.ToString());
				// A ")" is checked before each separator, so a trailing ")" after parameter-entity
				// expansion still ends the group.
				ParseContentParticle();
			}
		}

		/// <summary>
		/// Reads one name or nested group with an optional "?", "*" or "+" suffix. Names are
		/// checked and then discarded, so nothing about the content model is stored.
		/// </summary>
		internal void ParseContentParticle()
		{
			string s = null;
			Parser().SkipBlank();
			// Parameter-entity references are expanded before the particle, so a stored value may
			// supply the name or group.
			while (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
				ParsePEReference();
			if (Parser().CheckFor((Convert.ToChar(40)).ToString(), false))
				ParseChoiceOrSequence();
			else
			{
				try
				{
					if (!Parser().GetNMtok(ref s))
						Parser().RaiseExc("TElXMLDOMDocumentType: name omitted");
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref s);
				}
			}
			// At most one suffix is consumed; it is accepted but not recorded.
			if (Parser().CheckFor((Convert.ToChar(63)).ToString(), false))
			{
			}
			else if (Parser().CheckFor((Convert.ToChar(42)).ToString(), false))
			{
			}
			else
				Parser().CheckFor((Convert.ToChar(43)).ToString(), false);
			Parser().SkipBlank();
		}

		/// <summary>
		/// Checks an element declaration's syntax and stores nothing: the element name and content
		/// model are read and dropped.
		/// </summary>
		internal void ParseElementDecl()
		{
			string s = null;
			try
			{
				Parser().SkipBlank();
				if (!Parser().GetNMtok(ref s))
					Parser().RaiseExc("TElXMLDOMDocumentType: element name omitted");
				Parser().SkipBlank();
				while (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
					ParsePEReference();
				// The content spec is EMPTY, ANY, or a "(" group, either mixed content starting
				// with #PCDATA or a choice/sequence.
				if (Parser().CheckFor("EMPTY", false))
				{
				}
				else if (Parser().CheckFor("ANY", false))
				{
				}
				else if (Parser().CheckFor((Convert.ToChar(40)).ToString(), false))
				{
					Parser().SkipBlank();
					if (Parser().CheckFor("#PCDATA", false))
					{
						Parser().SkipBlank();
						// "(#PCDATA)" may take one optional suffix, while a mixed list such as
						// "(#PCDATA|a|b)" must end with ")*"; each name in the list must be
						// preceded by "|".
						if (!Parser().CheckFor((Convert.ToChar(41)).ToString(), false))
							do
							{
								while (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
									ParsePEReference();
								Parser().SkipBlank();
								// The list can end right after #PCDATA, or after any name, once
								// ")*" is seen.
								if (Parser().CheckFor(")*", false))
									break;
								if (!Parser().CheckFor((Convert.ToChar(124)).ToString(), false))
									Parser().RaiseExc("TElXMLDOMDocumentType: '|' expected");
								Parser().SkipBlank();
								while (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
									ParsePEReference();
								if (!Parser().GetNMtok(ref s))
									Parser().RaiseExc("TElXMLDOMDocumentType: name omitted");
								Parser().SkipBlank();
							} while (!Parser().CheckFor(")*", false));
						else if (Parser().CheckFor((Convert.ToChar(63)).ToString(), false))
						{
						}
						else if (Parser().CheckFor((Convert.ToChar(42)).ToString(), false))
						{
						}
						else
							Parser().CheckFor((Convert.ToChar(43)).ToString(), false);
					}
					else
					{
						// ParseChoiceOrSequence consumes the closing ")", and then an optional
						// suffix is read.
						ParseChoiceOrSequence();
						if (Parser().CheckFor((Convert.ToChar(63)).ToString(), false))
						{
						}
						else if (Parser().CheckFor((Convert.ToChar(42)).ToString(), false))
						{
						}
						else
							Parser().CheckFor((Convert.ToChar(43)).ToString(), false);
					}
				}
				else
					Parser().RaiseExc("TElXMLDOMDocumentType: Invalid content specification");
				Parser().SkipBlank();
				Parser().ExpectString((Convert.ToChar(62)).ToString());
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
		}

		/// <summary>
		/// Reads SYSTEM "sys" or PUBLIC "pub" "sys" into the entity's ID fields. Failures are
		/// reported by raising through the parser; the result is true on each path that returns.
		/// </summary>
		internal bool ParseExternalId(TElXMLDOMEntity Ent)
		{
			string s = null;
			bool Result = true;
			try
			{
				Parser().SkipBlank();
				if (Parser().CheckFor("SYSTEM", false))
				{
					Parser().SkipBlank();
					if (!GetQuoted(ref s))
						return Result;
					Ent.fSystemID = s;
				}
				else if (Parser().CheckFor("PUBLIC", false))
				{
					Parser().SkipBlank();
					if (!GetQuoted(ref s))
						return Result;
					Ent.fPublicID = s;
					Parser().SkipBlank();
					if (!GetQuoted(ref s))
						return Result;
					Ent.fSystemID = s;
				}
				else
					Parser().RaiseExc("TElXMLDOMDocumentType: external or public ID expected");
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
			return Result;
		}

		/// <summary>
		/// A "%" after ENTITY marks a parameter entity. For both kinds, a quoted value becomes a
		/// name/value record in fIntEnts, and so parameter and general entities share one lookup
		/// list; otherwise an external entity node is added to Entities.
		/// </summary>
		internal void ParseEntityDecl()
		{
			string s = null, EntVal = null;
			tRandomData rd;
			TElXMLDOMEntity Ent;
			try
			{
				Parser().SkipBlank();
				if (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
				{
					Parser().SkipBlank();
					if (!Parser().GetNMtok(ref s))
						Parser().RaiseExc("TElXMLDOMDocumentType: entity name expected");
					Parser().SkipBlank();

                    // GetQuoted is told not to raise here, so a missing quote simply selects the
                    // external-ID branch. Entity references inside the value are replaced as it is
                    // read.
                    if (GetQuoted(ref EntVal, false))
					{
						rd = new tRandomData();
						rd.FirstValue = s;
						rd.SecondValue = EntVal;
						fIntEnts.Add(rd);
					}
					else
					{
						// The node is added to the map before its IDs are parsed, so it stays
						// there even if ParseExternalId raises.
						Ent = new TElXMLDOMEntity(fOwnerDocument);
						Ent.fNodeName = s;
						Entities.Add(Ent);
						if (!ParseExternalId(Ent))
							Parser().RaiseExc("TElXMLDOMDocumentType: entity value or external ID expected");
					}
				}
				else
				{
					if (!Parser().GetNMtok(ref s))
						Parser().RaiseExc("TElXMLDOMDocumentType: entity name expected");
					Parser().SkipBlank();
					// For example, `<!ENTITY copy "(c)">` stores ("copy","(c)"), which GetQuoted
					// and ParsePEReference later substitute.
					if (GetQuoted(ref EntVal, false))
					{
						rd = new tRandomData();
						rd.FirstValue = s;
						rd.SecondValue = EntVal;
						fIntEnts.Add(rd);
					}
					else
					{
						Ent = new TElXMLDOMEntity(fOwnerDocument);
						Ent.fNodeName = s;
						Entities.Add(Ent);
						if (!ParseExternalId(Ent))
							Parser().RaiseExc("TElXMLDOMDocumentType: entity value or external ID expected");
						// This code requires an external general entity to be followed by NDATA
						// and a notation name, which is stored on the entity.
						Parser().SkipBlank();
						Parser().ExpectString("NDATA");
						Parser().SkipBlank();
						if (!Parser().GetNMtok(ref s))
							Parser().RaiseExc("TElXMLDOMDocumentType: NDATA value expected");
						Ent.fNotationName = s;
					}
				}
				Parser().SkipBlank();
				Parser().ExpectString((Convert.ToChar(62)).ToString());
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
				SBUtils.__Global.ReleaseString(ref EntVal);
			}
		}

		/// <summary>
		/// Parses one attribute-list declaration: an element name followed by attribute definitions
		/// until "&gt;". Only attributes with a quoted default value are stored, as
		/// element/attribute/value records in fDefAttrs.
		/// </summary>
		internal void ParseAttlistDecl()
		{
			string ElementType = null, aName = null, enotat = null;
			Parser().SkipBlank();
			if (!Parser().GetNMtok(ref ElementType))
				Parser().RaiseExc("TElXMLDOMDocumentType: element name missed");
			Parser().SkipBlank();
			try
			{
				// Each pass reads one attribute name, its type and its default.
				while (!Parser().CheckFor((Convert.ToChar(62)).ToString(), false))
				{
					while (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
						ParsePEReference();
					if (!Parser().GetNMtok(ref aName))
						Parser().RaiseExc("TElXMLDOMDocumentType: attribute name missed");
					Parser().SkipBlank();
					while (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
						ParsePEReference();
					// Longer keywords are tried before those that are their prefixes (IDREFS,
					// IDREF, ID; NMTOKENS, NMTOKEN), so that a longer type is not matched as its
					// shorter prefix with text left over.
					if (Parser().CheckFor("CDATA", false))
					{
					}
					else if (Parser().CheckFor("IDREFS", false))
					{
					}
					else if (Parser().CheckFor("IDREF", false))
					{
					}
					else if (Parser().CheckFor("ID", false))
					{
					}
					else if (Parser().CheckFor("ENTITY", false))
					{
					}
					else if (Parser().CheckFor("ENTITIES", false))
					{
					}
					else if (Parser().CheckFor("NMTOKENS", false))
					{
					}
					else if (Parser().CheckFor("NMTOKEN", false))
					{
					}
					else if (Parser().CheckFor("NOTATION", false))
					{
						// NOTATION types take a "(" list of names separated by "|"; the names are
						// read and discarded.
						Parser().SkipBlank();
						Parser().ExpectString((Convert.ToChar(40)).ToString());
						Parser().SkipBlank();
						if (!Parser().GetNMtok(ref enotat))
							Parser().RaiseExc("TElXMLDOMDocumentType: name missed");
						Parser().SkipBlank();
						while (!Parser().CheckFor((Convert.ToChar(41)).ToString(), false))
						{
							Parser().ExpectString((Convert.ToChar(124)).ToString());
							Parser().SkipBlank();
							if (!Parser().GetNMtok(ref enotat))
								Parser().RaiseExc("TElXMLDOMDocumentType: name missed");
							Parser().SkipBlank();
						}
					}
					else if (Parser().CheckFor((Convert.ToChar(40)).ToString(), false))
					{
						// A plain enumeration "(a|b)" reads each token with GetWhile and discards
						// it.
						Parser().SkipBlank();
						Parser().GetWhile(128);
						Parser().SkipBlank();
						while (!Parser().CheckFor((Convert.ToChar(41)).ToString(), false))
						{
							Parser().ExpectString((Convert.ToChar(124)).ToString());
							Parser().SkipBlank();
							Parser().GetWhile(128);
							Parser().SkipBlank();
						}
					}
					else
						Parser().RaiseExc("TElXMLDOMDocumentType: invalid tokenized type");
					Parser().SkipBlank();
					while (Parser().CheckFor((Convert.ToChar(37)).ToString(), false))
						ParsePEReference();
					// #REQUIRED and #IMPLIED carry no value; any other default, with or without
					// #FIXED, is a quoted literal.
					if (Parser().CheckFor("#REQUIRED", false))
					{
					}
					else if (Parser().CheckFor("#IMPLIED", false))
					{
					}
					else
					{
						if (Parser().CheckFor("#FIXED", false))
							Parser().SkipBlank();
						// A default is recorded only if the next character is a quote; otherwise
						// nothing is stored for this attribute.
						if (Parser().Last == (Convert.ToChar(39)) || Parser().Last == (Convert.ToChar(34)))
						{
							if (!GetQuoted(ref enotat))
								Parser().RaiseExc("TElXMLDOMDocumentType: default value missed");
							// For example, `<!ATTLIST img align CDATA "left">` stores
							// ("img","align","left"); entity references inside the value are
							// already replaced by GetQuoted.
							tRandomData2 rd = new tRandomData2();
							rd.FirstValue = ElementType;
							rd.SecondValue = aName;
							rd.ThirdValue = enotat;
							fDefAttrs.Add(rd);
						}
					}
					Parser().SkipBlank();
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref ElementType);
				SBUtils.__Global.ReleaseString(ref aName);
				SBUtils.__Global.ReleaseString(ref enotat);
			}
		}

		/// <summary>
		/// Parses SYSTEM "sys" or PUBLIC "pub" with an optional "sys", and adds a notation node
		/// only after the closing "&gt;" has been read. The local Result holds the public literal.
		/// </summary>
		internal void ParseNotationDecl()
		{
			TElXMLDOMNotation Notat;
			string Result = null, nname = null, aname = null;
			try
			{
				Parser().SkipBlank();
				if (!Parser().GetNMtok(ref nname))
					Parser().RaiseExc("TElXMLDOMDocumentType: notation name expected");
				// Both IDs start empty, so an omitted literal is stored as an empty string rather
				// than null.
				Result = "";
				aname = "";
				Parser().SkipBlank();
				if (Parser().CheckFor("SYSTEM", false))
				{
					Parser().SkipBlank();
					if (!GetQuoted(ref aname))
						return;
				}
				else if (Parser().CheckFor("PUBLIC", false))
				{
					Parser().SkipBlank();
					if (!GetQuoted(ref Result))
						return;
					Parser().SkipBlank();
					// If the declaration ends right after the public literal, the system literal
					// is omitted and stays empty.
					if (!Parser().CheckFor((Convert.ToChar(62)).ToString(), true) && !GetQuoted(ref aname))
						return;
				}
				else
					Parser().RaiseExc("TElXMLDOMDocumentType: external or public ID expected");
				Parser().SkipBlank();
				Parser().ExpectString((Convert.ToChar(62)).ToString());
				// The node is created only after the whole declaration has been read, so a
				// declaration that raises adds nothing to Notations.
				Notat = new TElXMLDOMNotation(OwnerDocument);
				Notat.fNodeName = nname;
				Notat.fPublicID = Result;
				Notat.fSystemID = aname;
				Notations.Add(Notat);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref nname);
				SBUtils.__Global.ReleaseString(ref Result);
				SBUtils.__Global.ReleaseString(ref aname);
			}
		}
	}
}
