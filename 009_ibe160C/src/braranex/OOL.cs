/*
 * Builds an EDI schema tree from XSD-style schema text, given either as a string to n or through
 * an fs to k. Both entry points load the document into the shared xml field, find the
 * transaction-set root element, and then walk nested sequences. Elements whose names contain the
 * loop marker become loops, which recurse; other elements become segments made of fields,
 * composites, simple types and condition rules. The lookups for referenced and typed elements
 * query the same xml object, so j and o must be called before n or k to affect a parse.
 */
using System;

namespace braranex
{
    internal sealed class OOL : Lz
	{
		/// <summary>
		/// Set anew by each entry point and shared by every path lookup during that parse; a later
		/// parse replaces it.
		/// </summary>
		private Mb xml;
		private dk loopMarker = new dk();
		private dk rootElement = new dk();

		internal OOL()
		{
			// The marker defaults to "Loop", and j passes a different value to the same object.
			loopMarker.d("Loop");
		}

		public void j(string c)
		{
			loopMarker.d(c);
		}

		public void o(string c)
		{
			rootElement.d(c);
		}

		public OdU n(string c)
		{
			OdU schema = new OdU();
			xml = new Mb(null, new object());
			xml.dU(true);
			xml.Y(c);
			Mg root = FindRootElement(schema);
			schema.R(GetAttribute(root, "name"));
			ParseSequence(schema, root);
			return schema;
		}

		public OdU k(fs c)
		{
			xml = new Mb(null, new object());
			xml.dU(true);
			xml.j(c);
			OdU schema = new OdU();
			Mg root = FindRootElement(schema);
			schema.R(GetAttribute(root, "name"));
			ParseSequence(schema, root);
			return schema;
		}

		private void ParseSequence(ONz parent, Mg node)
		{
			Mg element = node;
			Mg child;
			// An element node is swapped for its complexType/sequence; a node that is not an
			// element is walked as given. A null result raises error 1099.
			if (element.Q().Equals("element")) node = element.h("complexType/sequence");
			if (node == null)
			{
				throw new Mz(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
			}
			child = node.o();
			while (child != null)
			{
				if (child.Q().Equals("element"))
				{
					// A child with a ref attribute is resolved against the global element of that
					// name; any other child is built from its own attributes.
					if (GetAttribute(child, "ref") != null)
					{
						AddReferencedElement(parent, child);
					}
					else
					{
						AddElement(parent, child);
					}
				}
				child = child.g();
			}
		}

		private void AddReferencedElement(ONz parent, Mg node)
		{
			string reference = GetAttribute(node, "ref");
			dk path = new dk();
			dk notes = new dk();
			path.d("/schema/element[@name='");
			path.P(reference);
			path.P("']");
			xml.dx(path.h());
			Mg target = xml.o;
			// The target is built from its global definition, and then its occurrence counts are
			// overwritten with the referencing node's minOccurs and maxOccurs.
			ONz added = AddElement(parent, target);
			added.S(GetMinOccurs(node));
			added.u(GetMaxOccurs(node));
			notes.d(GetNotes(node));
			// The target's notes are replaced only when notes.Q() is above zero.
			if (notes.Q() > 0)
			{
				added.j(notes.h());
			}
		}

		private ONz AddElement(ONz parent, Mg node)
		{
			string name = GetAttribute(node, "name");
			// The loop test runs on the raw name; only segments are renamed later by StripSuffix.
			if (IsLoop(name))
			{
				return AddLoop(parent, node);
			}
			else
			{
				OdO segment = AddSegment(parent, node);
				// The rename happens after AddSegment has already passed the segment to parent.c.
				segment.R(StripSuffix(segment.t()));
				return segment;
			}
		}

		private ONz AddLoop(ONz parent, Mg node)
		{
			OLk loop = new OLk();
			dk notes = new dk();
			notes.d(GetNotes(node));
			loop.R(GetAttribute(node, "name"));
			loop.S(GetMinOccurs(node));
			loop.u(GetMaxOccurs(node));
			loop.j(notes.h());
			// ParseSequence recurses here, so loops nest to any depth; the loop is attached to its
			// parent only after its children are parsed.
			ParseSequence(loop, node);
			parent.c(loop);
			return loop;
		}

		private OdO AddSegment(ONz parent, Mg node)
		{
			OdO segment = new OdO();
			((ONz)segment).R(GetAttribute(node, "name"));
			segment.S(GetMinOccurs(node));
			segment.u(GetMaxOccurs(node));
			segment.j(GetNotes(node));
			// The segment node's complexType/sequence is used without a null check, unlike in
			// ParseSequence.
			Mg sequence = node.h("complexType/sequence");
			Mg child = sequence.o();
			while (child != null)
			{
				if (child.Q().Equals("element"))
				{
					segment.v(ParseField(child));
				}
				child = child.g();
			}
			// Rules are added after all fields, so each rule sees the segment's full field list.
			AddSegmentRules(segment, node);
			parent.c(segment);
			return segment;
		}

		private void AddSegmentRules(OdO segment, Mg node)
		{
			Mg recordInfo = FindRecordInfo(node);
			Mg child;
			// A node without recordInfo keeps an empty rule list.
			if (recordInfo == null) return;
			child = recordInfo.o();
			while (child != null)
			{
				if (child.Q().Equals("Rule"))
				{
					segment.u(ParseRule(child));
				}
				child = child.g();
			}
		}

		private Mg FindRecordInfo(Mg node)
		{
			// This path is written with "appinfo", as in GetNotes and ParseSimpleType. The
			// letter case must match the document.
			gg path = new gg("annotation/appinfo/recordInfo", "/");
			return node.j(path);
		}

		private OLO ParseRule(Mg node)
		{
			OLO rule = new OLO();
			string subjects = GetAttribute(node, "subjects");
			// The subjects attribute picks the condition type, for example
			// "X12ConditionDesignatorX_Paired" gives 2 and "EFACT_DependencyNote_D1" gives 1.
			rule.w(ParseConditionType(subjects));
			// The qualifier goes to t first, then each Subject name goes to it in document order.
			rule.t(GetAttribute(node, "qualifier"));
			Mg child = node.o();
			while (child != null)
			{
				if (child.Q().Equals("Subject"))
				{
					rule.t(GetAttribute(child, "name"));
				}
				child = child.g();
			}
			return rule;
		}

		private int ParseConditionType(string value)
		{
			dk designator = new dk();
			designator.d(value);
			// X12 designators are tested with R and EDIFACT dependency notes with S. The first
			// match wins, and no match gives 0.
			if (designator.R("X12ConditionDesignatorX_Paired"))
			{
				return 2;
			}
			else if (designator.R("X12ConditionDesignatorX_Required"))
			{
				return 3;
			}
			else if (designator.R("X12ConditionDesignatorX_Exclusion"))
			{
				return 1;
			}
			else if (designator.R("X12ConditionDesignatorX_Conditional"))
			{
				return 5;
			}
			else if (designator.R("X12ConditionDesignatorX_ListConditional"))
			{
				return 6;
			}
			else if (designator.S("EFACT_DependencyNote_D1"))
			{
				return 1;
			}
			else if (designator.S("EFACT_DependencyNote_D2"))
			{
				return 2;
			}
			else if (designator.S("EFACT_DependencyNote_D3"))
			{
				return 3;
			}
			else if (designator.S("EFACT_DependencyNote_D4"))
			{
				return 4;
			}
			else if (designator.S("EFACT_DependencyNote_D5"))
			{
				return 5;
			}
			else if (designator.S("EFACT_DependencyNote_D6"))
			{
				return 6;
			}
			else if (designator.S("EFACT_DependencyNote_D7"))
			{
				return 7;
			}
			return 0;
		}

		private OOz ParseField(Mg node)
		{
			// Dispatch order is ref, then type, then an inline complexType or simpleType.
			if (GetAttribute(node, "ref") != null)
			{
				return ParseReferencedField(node);
			}
			else if (GetAttribute(node, "type") != null)
			{
				return ParseTypedField(node);
			}
			else
			{
				return ParseInlineField(node);
			}
		}

		private OOz ParseTypedField(Mg node)
		{
			string type = GetAttribute(node, "type");
			OOz field = null;
			dk path = new dk();
			path.d("/schema/complexType[@name='");
			path.P(type);
			path.P("']");
			// A named complexType is tried first; only when dn does not succeed is a simpleType of
			// the same name looked up.
			if (xml.dn(path.h()))
			{
				field = ParseComposite(xml.o);
				AddCompositeRules((ORk)field, node);
			}
			else
			{
				path.d("/schema/simpleType[@name='");
				path.P(type);
				path.P("']");
				xml.dx(path.h());
				OLL simple = ParseSimpleType(xml.o, null);
				// The data type derived from the type name replaces the one ParseSimpleType set
				// from the restriction base.
				simple.e(GetDataType(type));
				field = simple;
			}
			field.b(GetAttribute(node, "name"));
			field.M(GetMinOccurs(node));
			field.P(GetMaxOccurs(node));
			dk notes = new dk();
			notes.d(GetNotes(node));
			// Typed and referenced fields keep any existing notes when none are found, whereas
			// inline fields always receive the notes value, even an empty one.
			if (notes.Q() > 0)
			{
				field.j(notes.h());
			}
			return field;
		}

		private OOz ParseInlineField(Mg node)
		{
			OOz field = null;
			Mg complexType = node.h("complexType");
			if (complexType != null)
			{
				field = ParseComposite(complexType);
				AddCompositeRules((ORk)field, node);
			}
			else
			{
				// Only inline simple types pass their annotation, which enables the STD_Info
				// data-type fallback in ParseSimpleType.
				OLL simple = ParseSimpleType(node.h("simpleType"), node.h("annotation"));
				field = simple;
			}
			field.b(GetAttribute(node, "name"));
			field.M(GetMinOccurs(node));
			field.P(GetMaxOccurs(node));
			dk notes = new dk();
			notes.d(GetNotes(node));
			field.j(notes.h());
			return field;
		}

		private OOz ParseReferencedField(Mg node)
		{
			string reference = GetAttribute(node, "ref");
			dk path = new dk();
			path.d("/schema/element[@name='");
			path.P(reference);
			path.P("']");
			xml.dx(path.h());
			Mg target = xml.o;
			// ParseField recurses on the global definition, so a chain of refs resolves one level
			// per call.
			OOz field = ParseField(target);
			field.M(GetMinOccurs(node));
			field.P(GetMaxOccurs(node));
			dk notes = new dk();
			notes.d(GetNotes(node));
			if (notes.Q() > 0)
			{
				field.j(notes.h());
			}
			return field;
		}

		private ORk ParseComposite(Mg node)
		{
			ORk composite = new ORk();
			composite.b(GetAttribute(node, "name"));
			composite.M(GetMinOccurs(node));
			composite.P(GetMaxOccurs(node));
			Mg sequence = node.h("sequence");
			if (sequence != null)
			{
				Mg child = sequence.o();
				while (child != null)
				{
					if (child.Q().Equals("element"))
					{
						// Each child must parse to an OLL, so a nested composite fails this cast
						// with InvalidCastException.
						composite.n((OLL)ParseField(child));
					}
					child = child.g();
				}
			}
			return composite;
		}

		private void AddCompositeRules(ORk composite, Mg node)
		{
			Mg recordInfo = FindRecordInfo(node);
			Mg child;
			if (recordInfo == null) return;
			child = recordInfo.o();
			while (child != null)
			{
				if (child.Q().Equals("Rule"))
				{
					composite.a(ParseRule(child));
				}
				child = child.g();
			}
		}

		private OLL ParseSimpleType(Mg node, Mg annotation)
		{
			OLL simple = new OLL();
			Mg restriction = node.h("restriction");
			ApplyRestrictions(simple, restriction);
			string baseType = GetAttribute(restriction, "base");
			int dataType = GetDataType(baseType);
			// The fallback runs only when the restriction base maps to 0 and an annotation was
			// passed. STD_Info's DataType then takes over.
			if (annotation != null && dataType == 0)
			{
				Mg info = annotation.h("appinfo/STD_Info");
				if (info != null)
				{
					baseType = GetAttribute(info, "DataType");
					dataType = GetDataType(baseType);
				}
			}
			simple.e(dataType);
			simple.M(GetMinOccurs(node));
			simple.P(GetMaxOccurs(node));
			return simple;
		}

		private string GetNotes(Mg node)
		{
			if (node != null)
			{
				// recordInfo notes take precedence over fieldInfo notes. A null node, or a node
				// with neither, yields "".
				Mg recordInfo = node.h("annotation/appinfo/recordInfo");
				if (recordInfo != null)
					return GetAttribute(recordInfo, "notes");
				Mg fieldInfo = node.h("annotation/appinfo/fieldInfo");
				if (fieldInfo != null)
					return GetAttribute(fieldInfo, "notes");
			}
			return "";
		}

		private void ApplyRestrictions(OLL simple, Mg restriction)
		{
			// enumeration values add up one call per facet, and facets other than enumeration,
			// minLength and maxLength are ignored.
			Mg child = restriction.o();
			while (child != null)
			{
				string facet = child.Q();
				if (facet.Equals("enumeration"))
				{
					simple.h(GetAttribute(child, "value"));
				} else if (facet.Equals("minLength"))
				{
					// int.Parse throws FormatException when the value is not an integer and
					// ArgumentNullException when it is missing.
					simple.X(int.Parse(GetAttribute(child, "value")));
				} else if (facet.Equals("maxLength"))
				{
					simple.v(int.Parse(GetAttribute(child, "value")));
				}
				child = child.g();
			}
		}

		private bool IsLoop(string name)
		{
			dk value = new dk();
			value.d(name);
			if (value.g(loopMarker.h()) >= 0)
				return true;
			return false;
		}

		private string StripSuffix(string name)
		{
			dk value = new dk();
			value.d(name);
			int index = value.u('_');
			// Only an index above zero triggers the cut; an index of 0 or below leaves the name as
			// it was.
			if (index > 0)
			{
				value.X(0, index);
			}
			return value.h();
		}

		private int GetMinOccurs(Mg node)
		{
			dk value = new dk();
			value.d(GetAttribute(node, "minOccurs"));
			// The value 1 is returned when value.Q() is 0, as when the attribute is absent.
			if (value.Q() == 0)
				return 1;
			return value.g();
		}

		private int GetMaxOccurs(Mg node)
		{
			dk value = new dk();
			value.d(GetAttribute(node, "maxOccurs"));
			if (value.Q() == 0)
				return 1;
			// "unbounded" maps to -1.
			if (value.R("unbounded"))
				return -1;
			return value.g();
		}

		private Mg FindRootElement(OdU schema)
		{
			string path = "";
			// A configured root name selects the element directly; otherwise the root is found
			// through schemaInfo with standard 'EDI'.
			if (!rootElement.t(""))
			{
				try
				{
					path = "/schema/element[@name='" + rootElement.h() + "']";
					xml.dx(path);
				}
				catch (Exception)
				{
					// Lookup failures are rewrapped as error 207, which names the path tried.
					throw new Mz(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
				}
				return xml.o;
			}
			else
			{
				path = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
				try
				{
					xml.dx(path);
				}
				catch (Exception)
				{
					throw new Mz(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
				}
				schema.b(xml.F("standards_version"));
				schema.w(xml.F("document_type"));
				string rootReference = xml.F("root_reference");
				// When document_type is empty, it is derived from root_reference. The start is the
				// version's position plus its length plus one, so a version missing from
				// rootReference (IndexOf gives -1) starts at version.Length.
				if (schema.o() == null || schema.o().Length == 0)
				{
					string version = schema.F();
					int index = rootReference.IndexOf(version);
					string documentType = Mq.WJ(rootReference, index + version.Length + 1);
					index = documentType.IndexOf('_');
					if (index > 0)
						documentType = Mq.p(documentType, 0, index);
					schema.w(documentType);
				}
				path = "/schema/element[@name='" + rootReference + "']";
				// This lookup is not wrapped, so its exception propagates unchanged.
				xml.dx(path);
				return xml.o;
			}
		}

		private string GetAttribute(Mg node, string name)
		{
			fL attributes = node.R;
			// Attributes are scanned in order, and the first whose v() equals name wins. The
			// result is null when none match, and callers such as ParseField branch on that.
			for (int i = 0; i < attributes.e(); i++)
			{
				Mt attribute = (Mt)attributes.g(i);
				if (attribute.v().Equals(name))
				{
					return attribute.Q();
				}
			}
			return null;
		}

		private int GetDataType(string type)
		{
			dk value = new dk();
			value.d(type);
			// The checks run in order and the first that returns zero or more decides. "ID" is
			// tested before the other codes, "AN" before "A" and "DT" before "TM" and "N". A type
			// matching none gives 0.
			if (value.g("ID") >= 0) return 1;
			if (value.g("AN") >= 0) return 3;
			if (value.g("A") >= 0) return 2;
			if (value.g("DT") >= 0) return 5;
			if (value.g("TM") >= 0) return 6;
			if (value.g("N") >= 0) return 4;
			if (value.g("R") >= 0) return 7;
			return 0;
		}
	}
}
