/*
 * Turns two kinds of EDI schema source into the same Xaf schema tree. EdiSchemaXmlReader walks an
 * XML element tree recursively, mapping seg, loop, sde, cde and relVal elements onto segment,
 * loop, element and relation objects. For the other source, StructureFileConverter.Convert calls
 * StructureFileParser.Parse. The parser uses a StructureTokenizer to read a structure file,
 * detects X12 or EDIFACT from the file name, and loads the records file it imports into
 * RecordDefinition and ElementDefinition objects held by name. The converter then walks the
 * StructureNode tree, fills each segment from the record with the same tag, and wraps nodes that
 * have children in loops.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;

namespace calvoTro
{
	/// <summary>
	/// Reads an EDI schema from its XML form and builds the schema tree from it.
	/// </summary>
	internal sealed class EdiSchemaXmlReader : fC
	{
		public EdiSchemaXmlReader()
		{
		}

		/// <summary>
		/// ParseText and ParseStream differ only in how the VH document is filled (S with text, tn
		/// with a stream). Both then hand document.U to ReadDocument, so the schema depends only on
		/// that node's attributes and children.
		/// </summary>
		public Xaf ParseText(string text)
		{
			VH document = new VH(null, new object());
			document.S(text);
			Xaf schema = ReadDocument(document.U);
			return schema;
		}

		public Xaf ParseStream(pX stream)
		{
			VH document = new VH(null, new object());
			document.tn(stream);
			Xaf schema = ReadDocument(document.U);
			return schema;
		}

		/// <summary>
		/// The root's name, docType, specName and version attributes go onto the schema. Each child
		/// node, in document order, is then converted by ReadNode and added with schema.u. A
		/// missing attribute reaches its setter as null.
		/// </summary>
		private Xaf ReadDocument(Vp root)
		{
			Xaf schema = new Xaf();
			schema.Y(this.GetAttribute(root, "name"));
			schema.gt(this.GetAttribute(root, "docType"));
			schema.gJ(this.GetAttribute(root, "specName"));
			schema.gn(this.GetAttribute(root, "version"));
			for (Vp child = root.r(); child != null; child = child.T())
			{
				schema.u(ReadNode(child));
			}
			return schema;
		}

		/// <summary>
		/// Only "seg" and "loop" nodes are recognised; any other child yields null, and callers
		/// pass that null on to their u method unchanged.
		/// </summary>
		private XfX ReadNode(Vp node)
		{
			fg nodeName = new fg();
			nodeName.N(node.Q());
			if (nodeName.F("seg"))
			{
				return this.ReadSegment(node);
			}
			else if (nodeName.F("loop"))
			{
				return ReadLoop(node);
			}
			else return null;
		}

		/// <summary>
		/// Children named "relVal" become relations, and every other child is handed to
		/// ReadElement. segment.O is called twice, once with the string tag and once with the int
		/// maxOccurs, so the two calls reach different overloads.
		/// </summary>
		private XfX ReadSegment(Vp node)
		{
			Xaw segment = new Xaw();
			segment.Y(this.GetAttribute(node, "name"));
			segment.O(this.GetAttribute(node, "tag"));
			segment.H(this.GetIntAttribute(node, "minOccurs"));
			segment.O(this.GetIntAttribute(node, "maxOccurs"));
			for (Vp child = node.r(); child != null; child = child.T())
			{
				if ("relVal".Equals(child.Q()))
				{
					segment.a(ReadRelation(child));
				}
				else
				{
					segment.d(ReadElement(child));
				}
			}
			return segment;
		}

		/// <summary>
		/// The qualifier, when non-empty, is passed to relation.c before the subject values, so it
		/// comes first in that sequence. For example, qualifier "P" with subjects "01,02" gives
		/// c("P"), then the values that tokens.Y() returns from the ','-separated subjects text.
		/// </summary>
		private Xfw ReadRelation(Vp node)
		{
			Xfw relation = new Xfw();
			relation.d(this.GetIntAttribute(node, "valType"));
			string qualifier = this.GetAttribute(node, "qualifier");
			if (!string.IsNullOrEmpty(qualifier))
			{
				relation.c(qualifier);
			}
			fg subjects = new fg();
			subjects.N(this.GetAttribute(node, "subjects"));
			fE tokens = new fE(subjects.e(), ",");
			while (tokens.G())
			{
				relation.c(tokens.Y());
			}
			return relation;
		}

		/// <summary>
		/// Elements are chosen by node name: "sde" is simple, "cde" is composite, and anything else
		/// returns null.
		/// </summary>
		private XuX ReadElement(Vp node)
		{
			fg nodeName = new fg();
			nodeName.N(node.Q());
			if (nodeName.F("sde"))
			{
				return ReadSimpleElement(node);
			}
			else if (nodeName.F("cde"))
			{
				return ReadCompositeElement(node);
			}
			else return null;
		}

		/// <summary>
		/// Reads name, type, min/max occurrence and min/max length from attributes. The enum
		/// attribute is passed to element.I as two values taken from enumeration. The cast on the
		/// minOccurs line makes it call the base XuX overload of l, because element.l on Xfp is the
		/// max-length setter.
		/// </summary>
		private Xfp ReadSimpleElement(Vp node)
		{
			Xfp element = new Xfp();
			fg enumeration = new fg();
			element.x(this.GetAttribute(node, "name"));
			element.M(this.GetIntAttribute(node, "type"));
			((XuX)element).l(this.GetIntAttribute(node, "minOccurs"));
			element.G(this.GetIntAttribute(node, "maxOccurs"));
			element.I(this.GetIntAttribute(node, "minLen"));
			element.l(this.GetIntAttribute(node, "maxLen"));
			enumeration.N(this.GetAttribute(node, "enum"));
			element.I(enumeration.e(), enumeration.a());
			return element;
		}

		/// <summary>
		/// Inside a composite, every child not named "relVal" is read as a simple element without
		/// checking its name, so nested composites are not built here.
		/// </summary>
		private Xuu ReadCompositeElement(Vp node)
		{
			Xuu composite = new Xuu();
			composite.x(this.GetAttribute(node, "name"));
			composite.l(this.GetIntAttribute(node, "minOccurs"));
			composite.G(this.GetIntAttribute(node, "maxOccurs"));
			for (Vp child = node.r(); child != null; child = child.T())
			{
				if ("relVal".Equals(child.Q()))
				{
					composite.T(ReadRelation(child));
				}
				else
				{
					composite.O(ReadSimpleElement(child));
				}
			}
			return composite;
		}

		/// <summary>
		/// A loop's children go back through ReadNode, so loops can nest segments and further loops
		/// to any depth.
		/// </summary>
		private XfX ReadLoop(Vp node)
		{
			Xfu loop = new Xfu();
			loop.Y(this.GetAttribute(node, "name"));
			loop.H(this.GetIntAttribute(node, "minOccurs"));
			loop.O(this.GetIntAttribute(node, "maxOccurs"));
			for (Vp child = node.r(); child != null; child = child.T())
			{
				loop.u(ReadNode(child));
			}
			return loop;
		}

		/// <summary>
		/// Linear search over node.P, where the first attribute whose name equals the requested one
		/// wins. The method returns null when nothing matches, and GetIntAttribute then passes that
		/// null to XHJ.l.
		/// </summary>
		private string GetAttribute(Vp node, string name)
		{
			aB attributes = node.P;
			for (int index = 0; index < attributes.Q(); index++)
			{
				Vt attribute = (Vt) attributes.k(index);
				if (attribute.Y().Equals(name))
				{
					return attribute.G();
				}
			}
			return null;
		}

		private int GetIntAttribute(Vp node, string name)
		{
			return XHJ.l(this.GetAttribute(node, name));
		}
	}

	/// <summary>
	/// Helpers that build XML attributes and elements by hand.
	/// </summary>
	internal sealed class XmlNodeFactory
	{
		/// <summary>
		/// The two empty strings fill the second and third Vt constructor arguments, so only name
		/// and value are set.
		/// </summary>
		public static Vt CreateAttribute(string name, string value)
		{
			return new Vt (name, "", "", value);
		}

		/// <summary>
		/// Same as the string overload, but the value is first written into an fg with M and passed
		/// on as text.
		/// </summary>
		public static Vt CreateAttribute(string name, int value)
		{
			fg text = new fg();
			text.M(value);
			return new Vt (name, "", "", text.e());
		}

		/// <summary>
		/// Builds a parentless element whose name fills both name positions, with an empty child aB
		/// and zeros for the two trailing int arguments; the text is then assigned to the element's
		/// m field.
		/// </summary>
		public static Vp CreateElement(string name, aB attributes, string text)
		{
			Vp element = new Vp ((Vp) null, "", name, "", name, attributes, new aB(), 0, 0);
			element.m = text;
			return element;
		}
	}

	/// <summary>
	/// An element definition read from a records file.
	/// </summary>
	internal sealed class ElementDefinition : fC
	{
		/// <summary>
		/// Defaults are min and max length 1 and usage '\0', which a records entry without explicit
		/// lengths keeps for minimum length.
		/// </summary>
		public ElementDefinition()
		{
			this.minLength = 1;
			maxLength = 1;
			usage = '\0';
		}

		public string GetName()
		{
			return name.e();
		}

		public void SetName(string value)
		{
			name.N(value);
		}

		public char GetUsage()
		{
			return usage;
		}

		public void SetUsage(char value)
		{
			usage = value;
		}

		public int GetMinLength()
		{
			return this.minLength;
		}

		public void SetMinLength(int value)
		{
			this.minLength = value;
		}

		public int GetMaxLength()
		{
			return maxLength;
		}

		public void SetMaxLength(int value)
		{
			maxLength = value;
		}

		public string GetDataType()
		{
			return dataType.e();
		}

		public void SetDataType(string value)
		{
			dataType.N(value);
		}

		/// <summary>
		/// An element counts as composite as soon as it holds one sub element; the data type plays
		/// no part in this test.
		/// </summary>
		public bool IsComposite()
		{
			return subElements.Q() > 0;
		}

		public aB GetSubElements()
		{
			return subElements;
		}

		/// <summary>
		/// Each added sub element is also followed by a dataType.I() call, so a composite's data
		/// type is whatever that call leaves.
		/// </summary>
		public void AddSubElement(ElementDefinition element)
		{
			subElements.Add(element);
			dataType.I();
		}

		/// <summary>
		/// This variable holds the element name.
		/// </summary>
		private fg name = new fg();
		/// <summary>
		/// This variable holds the element usage.
		/// </summary>
		private char usage;
		/// <summary>
		/// This variable holds the minimum length.
		/// </summary>
		private int minLength;
		/// <summary>
		/// This variable holds the maximum length.
		/// </summary>
		private int maxLength;
		/// <summary>
		/// This variable holds the data type.
		/// </summary>
		private fg dataType = new fg();
		/// <summary>
		/// This variable holds the subelements. It only applies to composites.
		/// </summary>
		private aB subElements = new aB();
	}

	/// <summary>
	/// A structure file together with the records it imports.
	/// </summary>
	internal sealed class StructureDefinition : fC
	{
		/// <summary>
		/// SpecX12 equals 0, the default of an int field, so a definition whose file name matched
		/// neither pattern still reports SpecX12.
		/// </summary>
		public const int SpecX12 = 0;
		public const int SpecEdifact = 1;

		public StructureDefinition()
		{
		}

		public string GetDocType()
		{
			return docType.e();
		}

		public void SetDocType(string value)
		{
			docType.N(value);
		}

		public string GetVersion()
		{
			return version.e();
		}

		public void SetVersion(string value)
		{
			version.N(value);
		}

		public int GetSpecType()
		{
			return this.specType;
		}

		public void SetSpecType(int value)
		{
			this.specType = value;
		}

		public StructureNode GetStructure()
		{
			return this.structure;
		}

		public void SetStructure(StructureNode value)
		{
			this.structure = value;
		}

		public void SetRecords(System.Collections.Hashtable value)
		{
			records = value;
		}

		/// <summary>
		/// Looks up the record through St.f on the table set by SetRecords. That table is null
		/// until SetRecords runs, which ParseStructure does before any structure node is read.
		/// </summary>
		public RecordDefinition GetRecord(string name)
		{
			return  (RecordDefinition) St.f(records, name);
		}

		/// <summary>
		/// This variable holds the document type.
		/// </summary>
		private fg docType = new fg();
		/// <summary>
		/// This variable holds the version.
		/// </summary>
		private fg version = new fg();
		/// <summary>
		/// This variable holds the spec type, X12 or EDIFACT.
		/// </summary>
		private int specType;
		/// <summary>
		/// This variable holds the structure node.
		/// </summary>
		private StructureNode structure;
		/// <summary>
		/// This variable holds the records by name.
		/// </summary>
		private System.Collections.Hashtable records;
	}

	/// <summary>
	/// Parses a structure file and the records file it imports.
	/// </summary>
	internal sealed class StructureFileParser : fC
	{
		/// <summary>
		/// Both patterns are static and shared, so DetectSpec locks each while using it. An X12
		/// name such as "850004010.py" splits into "850" and "00401" and one trailing digit; an
		/// EDIFACT name such as "ORDERSD96Aun.py" splits into "ORDERS", "D96A" and two trailing
		/// characters.
		/// </summary>
		internal static Sf X12FileNamePattern = new Sf("(\\d{3,3})(\\d{5,5})\\d\\.py");
		internal static Sf EdifactFileNamePattern = new Sf("(\\w{6,6})([a-zA-Z0-9]{4,4})\\w\\w\\.py");

		/// <summary>
		/// Parses a structure file.
		/// </summary>
		/// <param name="path">the file to parse.</param>
		/// <returns>the structure definition.</returns>
		public static StructureDefinition Parse(string path)
		{
			// IOException from the reader is wrapped in VC. The finally block closes the tokenizer
			// whether parsing succeeds or throws, and the null check covers a failure inside the
			// tokenizer constructor.
			gC file = new gC(path);
			StructureTokenizer tokenizer = null;
			try
			{
				tokenizer = new StructureTokenizer((pX) new LN(file));
				return ParseStructure(tokenizer, file);
			}
			catch (System.IO.IOException ex)
			{
				throw new VC((System.Exception) ex);
			}
			finally
			{
				if (tokenizer != null)
				{
					tokenizer.Close();
				}
			}
		}

		/// <summary>
		/// Parses an element definition.
		/// </summary>
		/// <param name="tokenizer">the tokenizer.</param>
		/// <returns>the element, or null at the end of the list.</returns>
		protected internal static ElementDefinition ParseElement(StructureTokenizer tokenizer)
		{
			// Accepted forms are [name, usage, max, type], [name, usage, (min, max), type] and
			// [name, usage, [sub, ...]]. An opening "[" is optional and is skipped when present,
			// while a leading "]" means the enclosing list has ended and null is returned.
			if (tokenizer.IsEof())
			{
				return null;
			}
			fg token = new fg();
			tokenizer.ReadToken(token);
			if (tokenizer.TokenEquals(token.e(), "["))
			{
				tokenizer.ReadToken(token);
			}
			else if (tokenizer.TokenEquals(token.e(), "]"))
			{
				return null;
			}
			// Any other first token is taken as the element name itself.
			tokenizer.RequireToken(token.e(), "element name");
			ElementDefinition element = new ElementDefinition();
			element.SetName(token.e());
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), ",");
			tokenizer.ReadRequiredToken("element usage", token);
			// Only the first character of the usage token is kept, for example 'M' from "M".
			element.SetUsage(token.bj(0));
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), ",");
			tokenizer.ReadRequiredToken("element max length, '(' or '['", token);
			// A composite's sub element list is read by ParseSubElements, which consumes the inner
			// "]"; the read that follows must then find the "]" that closes the composite itself.
			if (tokenizer.TokenEquals(token.e(), "["))
			{
				ParseSubElements(element, tokenizer);
				tokenizer.ReadToken(token);
				tokenizer.Expect(token.e(), "]");
				return element;
			}
			if (tokenizer.TokenEquals(token.e(), "("))
			{
				tokenizer.ReadRequiredToken("element min length", token);
				element.SetMinLength(XHJ.l(token.e()));
				tokenizer.ReadToken(token);
				tokenizer.Expect(token.e(), ",");
				tokenizer.ReadRequiredToken("element max length", token);
				element.SetMaxLength(XHJ.l(token.e()));
				tokenizer.ReadToken(token);
				tokenizer.Expect(token.e(), ")");
			}
			else
			{
				// Without parentheses the single number is the maximum length, and the minimum
				// stays at the constructor default of 1.
				element.SetMaxLength(XHJ.l(token.e()));
			}
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), ",");
			tokenizer.ReadToken(token);
			tokenizer.RequireToken(token.e(), "element data type");
			element.SetDataType(token.e());
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), "]");
			return element;
		}

		/// <summary>
		/// Sub elements are separated by ","; a "]" after one ends the list. A null from
		/// ParseElement (a "]" where an element should start) also ends it, so a trailing comma is
		/// accepted.
		/// </summary>
		private static void ParseSubElements(ElementDefinition composite, StructureTokenizer tokenizer)
		{
			fg token = new fg();
			while (true)
			{
				ElementDefinition subElement = ParseElement(tokenizer);
				if (subElement == null)
					return;
				composite.AddSubElement(subElement);
				tokenizer.ReadToken(token);
				if (tokenizer.TokenEquals(token.e(), "]"))
				{
					return;
				}
				tokenizer.Expect(token.e(), ",");
			}
		}

		/// <summary>
		/// Parses a records file.
		/// </summary>
		/// <param name="file">the records file.</param>
		/// <returns>hashtable of records by name.</returns>
		public static System.Collections.Hashtable ParseRecordsFile(gC file)
		{
			// The tokenizer is closed in finally even when parsing throws; unlike Parse,
			// IOException is not wrapped here.
			StructureTokenizer tokenizer = new StructureTokenizer((pX) new LN(file));
			try
			{
				return ParseRecords(tokenizer);
			}
			finally
			{
				tokenizer.Close();
			}
		}

		/// <summary>
		/// Parses the record definitions.
		/// </summary>
		/// <param name="tokenizer">the tokenizer.</param>
		/// <returns>hashtable of records by name.</returns>
		public static System.Collections.Hashtable ParseRecords(StructureTokenizer tokenizer)
		{
			System.Collections.Hashtable records = new System.Collections.Hashtable();
			fg token = new fg();
			// Tokens are skipped until "recorddefs" appears; reaching the end first makes
			// RequireToken throw a premature-end error.
			do
			{
				tokenizer.ReadToken(token);
				tokenizer.RequireToken(token.e(), "recorddefs");
			}
			while (!tokenizer.TokenEquals(token.e(), "recorddefs"));
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), "=");
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), "{");
			// Records are separated by ","; "}" ends the table. Because ParseRecord returns null
			// on "}", a list such as "{ A:..., }" ends cleanly after the trailing comma.
			while (true)
			{
				RecordDefinition record = ParseRecord(tokenizer);
				if (record == null) break;
				St.p(records, record.GetName(), record);
				tokenizer.ReadRequiredToken(", or }", token);
				if (tokenizer.TokenEquals(token.e(), "}"))
				{
					break;
				}
				tokenizer.Expect(token.e(), ",");
			}
			return records;
		}

		/// <summary>
		/// Expects name ":" then one more token, which is read and discarded unchecked, and then
		/// "[" followed by the element list. It returns null at end of input, on an empty token as
		/// XHJ.G judges it, or on "}".
		/// </summary>
		public static RecordDefinition ParseRecord(StructureTokenizer tokenizer)
		{
			if (tokenizer.IsEof())
			{
				return null;
			}
			fg token = new fg();
			tokenizer.ReadToken(token);
			if (XHJ.G(token.e()) || tokenizer.TokenEquals(token.e(), "}"))
			{
				return null;
			}
			fg name = new fg();
			name.N(token.e());
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), ":");
			RecordDefinition record = new RecordDefinition(name.e());
			tokenizer.ReadToken(token);
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), "[");
			// Elements follow the same separator rule as records: "," continues, "]" ends, and a
			// null element from a "]" also ends the list.
			while (true)
			{
				ElementDefinition element = ParseElement(tokenizer);
				if (element == null) break;
				record.AddElement(element);
				tokenizer.ReadRequiredToken(", or ]", token);
				if (tokenizer.TokenEquals(token.e(), "]"))
				{
					break;
				}
				tokenizer.Expect(token.e(), ",");
			}
			return record;
		}

		/// <summary>
		/// Parses a structure node.
		/// </summary>
		/// <param name="tokenizer">the tokenizer.</param>
		/// <returns>the node, or null at the end of the list.</returns>
		public static StructureNode ParseStructureNode(StructureTokenizer tokenizer)
		{
			if (tokenizer.IsEof())
			{
				return null;
			}
			fg token = new fg();
			tokenizer.ReadToken(token);
			if (tokenizer.TokenEquals(token.e(), "{"))
			{
				tokenizer.ReadToken(token);
			}
			else if (tokenizer.TokenEquals(token.e(), "]"))
			{
				return null;
			}
			StructureNode node = new StructureNode();
			fg field = new fg();
			while (true)
			{
				field.N(token.e());
				tokenizer.ReadToken(token);
				tokenizer.Expect(token.e(), ":");
				// ID, MIN, MAX and LEVEL are the only fields acted on; any other field has exactly
				// one value token read and dropped, so its value must be a single token.
				if (field.c("ID"))
				{
					tokenizer.ReadRequiredToken("segment tag", token);
					node.SetTag(token.e());
				}
				else if (field.c("MIN"))
				{
					tokenizer.ReadRequiredToken("min occurs", token);
					node.SetMinOccurs(XHJ.l(token.e()));
				}
				else if (field.c("MAX"))
				{
					tokenizer.ReadRequiredToken("max occurs", token);
					node.SetMaxOccurs(XHJ.l(token.e()));
				}
				else if (field.c("LEVEL"))
				{
					ParseLevel(tokenizer, node);
				}
				else
				{
					tokenizer.ReadRequiredToken("field value", token);
				}
				// After each field, "}" closes the node; otherwise a "," and another field name
				// must follow.
				tokenizer.ReadToken(token);
				if (tokenizer.TokenEquals(token.e(), "}"))
				{
					break;
				}
				tokenizer.Expect(token.e(), ",");
				tokenizer.ReadRequiredToken("field name", token);
			}
			return node;
		}

		/// <summary>
		/// Children are read recursively into the node. After each child, "]" ends the list, and
		/// any other token is taken as the separator without being checked.
		/// </summary>
		private static void ParseLevel(StructureTokenizer tokenizer, StructureNode node)
		{
			fg token = new fg();
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), "[");
			while (true)
			{
				StructureNode child = ParseStructureNode(tokenizer);
				if (child == null)
					return;
				node.AddChild(child);
				tokenizer.ReadRequiredToken(", or ]", token);
				if (tokenizer.TokenEquals(token.e(), "]"))
				{
					return;
				}
			}
		}

		/// <summary>
		/// Parses a structure statement.
		/// </summary>
		/// <param name="tokenizer">the tokenizer.</param>
		/// <param name="file">the structure file.</param>
		/// <returns>the structure definition.</returns>
		private static StructureDefinition ParseStructure(StructureTokenizer tokenizer, gC file)
		{
			// The spec is fixed from the file name before any token is read.
			fg token = new fg();
			StructureDefinition structure = new StructureDefinition();
			DetectSpec(structure, file.a());
			// Tokens are scanned until "from" followed by a token for which token.O("records")
			// holds. That token plus ".py", in the location given by file.Y(), is parsed as the
			// records file. If the end of input comes first, ReadRequiredToken throws.
			while (true)
			{
				tokenizer.ReadRequiredToken("records file name", token);
				if (tokenizer.TokenEquals("from", token.e()))
				{
					tokenizer.ReadRequiredToken("import file name", token);
					if (token.O("records"))
					{
						gC recordsFile = new gC(file.Y(), token.e() + ".py");
						structure.SetRecords(ParseRecordsFile(recordsFile));
						break;
					}
				}
			}
			do
			{
				tokenizer.ReadToken(token);
				tokenizer.RequireToken(token.e(), "structure");
			}
			while (!tokenizer.TokenEquals(token.e(), "structure"));
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), "=");
			tokenizer.ReadToken(token);
			tokenizer.Expect(token.e(), "[");
			// Only one top-level node is read inside "structure = [ ... ]"; its nested nodes come
			// through LEVEL. An optional trailing "," before the closing "]" is skipped.
			structure.SetStructure(ParseStructureNode(tokenizer));
			tokenizer.ReadToken(token);
			if (token.F(","))
			{
				tokenizer.ReadToken(token);
			}
			tokenizer.Expect(token.e(), "]");
			return structure;
		}

		/// <summary>
		/// X12 is tried first and returns on success. When neither pattern matches, spec type, doc
		/// type and version are left unset. Groups 1 and 2 are upper-cased before being stored.
		/// </summary>
		private static void DetectSpec(StructureDefinition structure, string fileName)
		{
			Sa match;
			lock (StructureFileParser.X12FileNamePattern)
			{
				match = StructureFileParser.X12FileNamePattern.Y(fileName);
				if (match.k())
				{
					structure.SetSpecType(StructureDefinition.SpecX12);
					structure.SetDocType(match.Y(1).ToUpper());
					structure.SetVersion(match.Y(2).ToUpper());
					return;
				}
			}
			lock (StructureFileParser.EdifactFileNamePattern)
			{
				match = StructureFileParser.EdifactFileNamePattern.Y(fileName);
				if (match.k())
				{
					structure.SetSpecType(StructureDefinition.SpecEdifact);
					structure.SetDocType(match.Y(1).ToUpper());
					structure.SetVersion(match.Y(2).ToUpper());
				}
			}
		}
	}

	/// <summary>
	/// Converts a parsed structure file into an X12 or EDIFACT schema.
	/// </summary>
	internal sealed class StructureFileConverter : fC
	{
		/// <summary>
		/// The usedNames table is passed to every XHJ.a call that produces segment and loop names.
		/// Its contents persist for the life of the converter, so earlier conversions on the same
		/// instance can affect later names.
		/// </summary>
		private System.Collections.Hashtable usedNames = new System.Collections.Hashtable();

		public Xaf Convert(string path)
		{
			StructureDefinition definition;
			fg name = new fg();
			definition = StructureFileParser.Parse(path);
			Xaf schema = new Xaf();
			// Only the two known spec types set a spec name; any other value leaves it unset.
			switch (definition.GetSpecType())
			{
				case StructureDefinition.SpecEdifact:
				schema.gJ("EFACT");
				break;

				case StructureDefinition.SpecX12:
				schema.gJ("X12");
				break;
			}
			schema.gt(definition.GetDocType());
			schema.gn(definition.GetVersion());
			// The schema name joins schema.b(), schema.O() and schema.k() with "_" between them.
			name.N(schema.b());
			name.b("_");
			name.b(schema.O());
			name.b("_");
			name.b(schema.k());
			schema.Y(name.e());
			AddRootSegment(schema, definition, definition.GetStructure());
			return schema;
		}

		/// <summary>
		/// The root segment and each of its direct children are all added to the same parent, the
		/// schema, so the root's children become siblings of the root rather than being nested in a
		/// loop. The last child is handled after the loop over the others, which adds the children
		/// in their original order.
		/// </summary>
		private void AddRootSegment(XfX parent, StructureDefinition definition, StructureNode node)
		{
			Xaw segment = new Xaw();
			fg text = new fg();
			text.N(XHJ.a(usedNames, node.GetTag(), false));
			segment.Y(text.e());
			segment.O(node.GetTag());
			segment.H(node.GetMinOccurs());
			segment.O(node.GetMaxOccurs());
			RecordDefinition record = definition.GetRecord(node.GetTag());
			// A tag with no matching record aborts the conversion with "Could not find segment
			// <tag>", thrown through XHJ.Z.
			if (record == null)
			{
				text.N("Could not find segment ");
				text.b(node.GetTag());
				throw XHJ.Z(text.e());
			}
			this.AddElements(segment, record);
			parent.u(segment);
			aB children = node.GetChildren();
			for (int index = 0; index < children.Q() - 1; index++)
			{
				StructureNode child = (StructureNode) children.M(index);
				AddSegment(parent, definition, child);
			}
			StructureNode last = (StructureNode) children.M(children.Q() - 1);
			AddSegment(parent, definition, last);
		}

		/// <summary>
		/// A plain node becomes a segment under parent with the node's occurrence limits.
		/// </summary>
		private void AddSegment(XfX parent, StructureDefinition definition, StructureNode node)
		{
			Xaw segment = new Xaw();
			fg text = new fg();
			segment.H(node.GetMinOccurs());
			segment.O(node.GetMaxOccurs());
			segment.O(node.GetTag());
			text.N(XHJ.a(usedNames, node.GetTag(), false));
			segment.Y(text.e());
			// A node with children becomes a loop named from tag + "Loop" that carries the node's
			// limits, and its segment is fixed at 1..1. For example, HL with min 0 and max 99
			// gives an HLLoop of 0..99 holding HL 1..1 followed by its children. The loop is
			// attached before the record lookup, so it is already in parent if that lookup throws.
			if (node.HasChildren())
			{
				Xfu loop = new Xfu();
				text.N(XHJ.a(usedNames, node.GetTag() + "Loop", true));
				loop.Y(text.e());
				loop.O(node.GetMaxOccurs());
				loop.H(node.GetMinOccurs());
				segment.H(1);
				segment.O(1);
				parent.u(loop);
				parent = loop;
			}
			RecordDefinition record = definition.GetRecord(node.GetTag());
			if (record == null)
			{
				text.N("Could not find segment ");
				text.b(node.GetTag());
				throw XHJ.Z(text.e());
			}
			this.AddElements(segment, record);
			parent.u(segment);
			if (node.HasChildren())
			{
				aB children = node.GetChildren();
				for (int index = 0; index < children.Q(); index++)
				{
					StructureNode child = (StructureNode) children.M(index);
					AddSegment(parent, definition, child);
				}
			}
		}

		/// <summary>
		/// Elements named "BOTSID", as XHJ.S compares them, are skipped. Every other element
		/// becomes a composite when it has sub elements and a simple element otherwise, and is
		/// added in record order.
		/// </summary>
		private void AddElements(Xaw segment, RecordDefinition record)
		{
			aB elements = record.GetElements();
			for (int index = 0; index < elements.Q(); index++)
			{
				ElementDefinition element = (ElementDefinition) elements.M(index);
				if (XHJ.S("BOTSID", element.GetName()))
				{
					continue;
				}
				XuX item;
				if (element.IsComposite())
				{
					item = CreateComposite(element);
				}
				else
				{
					item = CreateSimpleElement(element);
				}
				segment.d(item);
			}
		}

		/// <summary>
		/// A composite's min occurrence comes from its usage. Each sub element's name set by
		/// CreateSimpleElement is then replaced by the one XHJ.l builds from composite.F() and the
		/// 1-based position (1, 2, ...).
		/// </summary>
		private Xuu CreateComposite(ElementDefinition element)
		{
			fg name = new fg();
			Xuu composite = new Xuu();
			composite.x(this.CleanName(element.GetName()));
			composite.l(this.MinOccursForUsage(element.GetUsage()));
			aB subElements = element.GetSubElements();
			for (int index = 0; index < subElements.Q(); index++)
			{
				ElementDefinition subElement = (ElementDefinition) subElements.M(index);
				Xfp simple = CreateSimpleElement(subElement);
				composite.O(simple);
				name.I();
				XHJ.l(composite.F(), index + 1, name);
				simple.x(name.e());
			}
			return composite;
		}

		/// <summary>
		/// The data type string goes through XHJ.x before being set as the element type. The cast
		/// makes min occurrence go to the base XuX overload of l, while simple.l on the line before
		/// sets max length.
		/// </summary>
		private Xfp CreateSimpleElement(ElementDefinition element)
		{
			Xfp simple = new Xfp();
			simple.x(this.CleanName(element.GetName()));
			simple.I(element.GetMinLength());
			simple.l(element.GetMaxLength());
			simple.M(XHJ.x(element.GetDataType()));
			((XuX)simple).l(this.MinOccursForUsage(element.GetUsage()));
			return simple;
		}

		private string CleanName(string name)
		{
			// Only '#' is rewritten, for example "N1#2" becomes "N1_2".
			return name.Replace('#', '_');
		}

		private int MinOccursForUsage(char usage)
		{
			// Only an uppercase 'M' gives 1. Any other usage, including 'C', 'm' or '\0', gives 0.
			if (usage == 'M') return 1; else return 0;
		}
	}

	/// <summary>
	/// A record definition: a named list of element definitions.
	/// </summary>
	internal sealed class RecordDefinition : fC
	{
		private fg name = new fg();
		private aB elements = new aB();

		public RecordDefinition()
		{
		}

		public RecordDefinition(string recordName)
		{
			name.N(recordName);
		}

		public string GetName()
		{
			return name.e();
		}

		public aB GetElements()
		{
			return elements;
		}

		public void AddElement(ElementDefinition element)
		{
			elements.Add(element);
		}
	}

	/// <summary>
	/// A node of the structure: a segment tag with its occurrence limits and nested nodes.
	/// </summary>
	internal sealed class StructureNode : fC
	{
		private int minOccurs;
		private int maxOccurs;
		private fg tag;
		private aB children;

		public StructureNode()
		{
			tag = new fg();
			children = new aB();
			minOccurs = 0;
			maxOccurs = 0;
		}

		public string GetTag()
		{
			return tag.e();
		}

		public void SetTag(string value)
		{
			tag.N(value);
		}

		public int GetMinOccurs()
		{
			return minOccurs;
		}

		public void SetMinOccurs(int value)
		{
			minOccurs = value;
		}

		public int GetMaxOccurs()
		{
			return maxOccurs;
		}

		public void SetMaxOccurs(int value)
		{
			maxOccurs = value;
		}

		public aB GetChildren()
		{
			return children;
		}

		public void AddChild(StructureNode child)
		{
			children.Add(child);
		}

		public bool HasChildren()
		{
			return children.Q() > 0;
		}
	}

	/// <summary>
	/// Splits the structure and records definition files into tokens.
	/// </summary>
	internal sealed class StructureTokenizer : fC
	{
		/// <summary>
		/// The peeked field holds one character of lookahead, and '\0' means none is held. Line
		/// counts from 1, and column starts at -1 so that the first character read is column 0.
		/// </summary>
		private System.IO.TextReader reader;
		private int column;
		private int line;
		private bool eof;
		private char peeked;

		/// <summary>
		/// This constructor leaves reader unset; Close tolerates that.
		/// </summary>
		public StructureTokenizer()
		{
			column = -1;
			this.line = 1;
			this.eof = false;
			this.peeked = '\0';
		}

		public StructureTokenizer(pX stream)
		{
			reader = new System.IO.StreamReader((System.IO.Stream) stream);
			column = -1;
			this.line = 1;
			this.eof = false;
			this.peeked = '\0';
		}

		/// <summary>
		/// IOException on close is swallowed, and the reader is then nulled, so repeated Close
		/// calls do nothing.
		/// </summary>
		public void Close()
		{
			if (reader != null)
			{
				try
				{
					reader.Close();
				}
				catch (System.IO.IOException )
				{
				}
				reader = null;
			}
		}

		public void ReadRequiredToken(string what, fg token)
		{
			ReadToken(token);
			RequireToken(token.e(), what);
		}

		/// <summary>
		/// A token is either a quoted string without its quotes, a single delimiter character, or a
		/// run of non-delimiter, non-whitespace characters. At end of input the method returns
		/// after token.I() without adding characters. IOException is wrapped in VC.
		/// </summary>
		public void ReadToken(fg token)
		{
			try
			{
				token.I();
				if (IsEof())
				{
					return;
				}
				this.SkipWhitespace();
				if (IsEof())
				{
					return;
				}
				char first = Next();
				if (first == '\'')
				{
					this.ReadQuoted(token);
					return;
				}
				ReadWord(first, token);
			}
			catch (System.IO.IOException ex)
			{
				throw new VC((System.Exception) ex);
			}
		}

		public void SkipWhitespace()
		{
			while (!IsEof())
			{
				// The end-of-input check follows Peek, because Peek is what sets the flag when the
				// reader runs dry.
				char c = Peek();
				if (IsEof()) return;
				if (!XHJ.a(c))
				{
					return;
				}
				Next();
			}
		}

		/// <summary>
		/// A character is a delimiter when XHJ.GG and XHJ.GB both reject it and it is not '.'. This
		/// keeps "." inside words such as "records.py".
		/// </summary>
		public bool IsDelimiter(char c)
		{
			return !XHJ.GG(c) && !XHJ.GB(c) && c != '.';
		}

		/// <summary>
		/// A token that XHJ.G reports on never equals anything, so end-of-input tokens fail every
		/// comparison.
		/// </summary>
		public bool TokenEquals(string token, string value)
		{
			if (XHJ.G(token))
			{
				return false;
			}
			else return Vm.XR(token, value);
		}

		public bool IsEof()
		{
			return this.eof;
		}

		public void RequireToken(string token, string what)
		{
			if (XHJ.G(token))
			{
				ThrowPrematureEnd(what);
			}
		}

		/// <summary>
		/// The premature-end check comes first, so an empty token at end of input reports the
		/// missing item rather than "found ''".
		/// </summary>
		public void Expect(string token, string expected)
		{
			if (XHJ.G(token))
			{
				ThrowPrematureEnd(expected);
			}
			if (!Vm.XR(token, expected))
			{
				ThrowExpected(expected, token);
			}
		}

		/// <summary>
		/// Characters up to the next single quote are appended, and no escape form is recognised.
		/// Because Next returns '\0' and sets the end flag when input runs out, the check after it
		/// makes an unclosed quote throw.
		/// </summary>
		private void ReadQuoted(fg token)
		{
			while (true)
			{
				char c = Next();
				if (IsEof())
				{
					ThrowPrematureEnd("quoted string");
				}
				if (c == '\'')
				{
					return;
				}
				token.T(c);
			}
		}

		/// <summary>
		/// A delimiter as the first character forms a one-character token, for example "[" or ",".
		/// Otherwise characters are consumed until whitespace, a delimiter or end of input. The
		/// stopping character is only peeked, so it starts the next token.
		/// </summary>
		private void ReadWord(char first, fg token)
		{
			token.T(first);
			if (this.IsDelimiter(first))
				return;
			while (true)
			{
				char c = Peek();
				if (IsEof())
				{
					return;
				}
				if (XHJ.a(c) || this.IsDelimiter(c))
				{
					return;
				}
				token.T(c);
				Next();
			}
		}

		/// <summary>
		/// Reading ahead counts newlines at peek time, so line and column already point past a
		/// newline that has been peeked but not yet consumed.
		/// </summary>
		private char Peek()
		{
			if (this.peeked != '\0') return this.peeked;
			int read = reader.Read();
			if (read < 0)
			{
				this.eof = true;
				return '\0';
			}
			if (read == 10)
			{
				this.line++;
				column = -1;
			}
			this.peeked = (char) read;
			return this.peeked;
		}

		/// <summary>
		/// A held lookahead character is returned first and advances the column. After a newline,
		/// column is reset to -1 and then incremented, so the newline itself is column 0 and the
		/// next character is column 1.
		/// </summary>
		private char Next()
		{
			char c = this.peeked;
			this.peeked = '\0';
			if (c != '\0')
			{
				column++;
				return c;
			}
			if (this.eof) return '\0';
			int read = reader.Read();
			if (read < 0)
			{
				this.eof = true;
				return '\0';
			}
			if (read == 10)
			{
				this.line++;
				column = -1;
			}
			column++;
			return (char) read;
		}

		private void ThrowExpected(string expected, string found)
		{
			fg message = new fg();
			message.N("Expected '");
			message.b(expected);
			message.b("' but found '");
			message.b(found);
			message.b("'.");
			ThrowError(message.e());
		}

		private void ThrowPrematureEnd(string what)
		{
			fg message = new fg();
			message.N("Premature end of file while parsing ");
			message.b(what);
			message.b(".");
			ThrowError(message.e());
		}

		/// <summary>
		/// Every parse error ends with the current line and column and is thrown through XHJ.Z.
		/// </summary>
		private void ThrowError(string text)
		{
			fg message = new fg();
			message.N(text);
			message.b(" Line ");
			message.M(this.line);
			message.b(", Column ");
			message.M(column);
			message.b(".");
			throw XHJ.Z(message.e());
		}
	}
}
