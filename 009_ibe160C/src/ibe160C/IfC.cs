/*
 * Reads an XML Schema that describes an EDI message and builds an EdifactMessageDescriptor tree of
 * loops, segments, composites and simple elements. Both entry points load the schema into one
 * shared reader, find the root element, name the descriptor after it and walk sequence children
 * recursively. An element whose name contains loopName becomes a loop; any other element becomes a
 * segment. References and named types are resolved by XPath queries against the whole schema, and
 * each query is followed at once by a read of the reader's current node schema.c, so a query and
 * its read must stay together. Rules from recordInfo annotations are attached to segments and
 * composites.
 */
using ibe160C;
using System;

namespace ibe160C
{
	/**
	 * Scans an XSD file and builds EdifactMessageDescriptor structure.
	 * @see EdifactMessageDescriptor
	 */
	sealed class IfC : uK
	{

		/// <summary>
		/// Shared by every builder method; each call to C or m replaces it with a freshly loaded
		/// schema.
		/// </summary>
		private XmlDocumentReader schema = null;

		/// <summary>
		/// Any element name that contains this text anywhere is built as a loop instead of a
		/// segment.
		/// </summary>
		private string loopName = "Loop";

		/// <summary>
		/// When set, it names the global element used as the root, and the EDI schemaInfo lookup is
		/// skipped.
		/// </summary>
		private string rootElement = "";

		public void T(string value) {loopName = value;}

		public void b(string value) {rootElement = value;}

		public EdifactMessageDescriptor C(string fileName)
		{
			EdifactMessageDescriptor definition = new EdifactMessageDescriptor();
			schema = new XmlDocumentReader(null, new object());
			schema.Qr(true);
			schema.o(fileName);
			// findRoot may store values from the schemaInfo annotation on the descriptor before
			// the descriptor is named from the root element.
			XmlElementNode root = findRoot(definition);
			definition.QI(attribute(root, "name"));
			addChildren((IlP) definition, root);
			return definition;
		}

		public EdifactMessageDescriptor m(EngineStream input)
		{
			schema = new XmlDocumentReader(null, new object());
			schema.Qr(true);
			schema.b(input);
			EdifactMessageDescriptor definition = new EdifactMessageDescriptor();
			XmlElementNode root = findRoot(definition);
			definition.QI(attribute(root, "name"));
			addChildren((IlP) definition, root);
			return definition;
		}

		private void addChildren(IlP parent, XmlElementNode node)
		{
			XmlElementNode element = node;
			// An element node is replaced by its complexType/sequence. If it has no such sequence,
			// for example when it uses xs:all or xs:choice, the lookup yields null and error 1099
			// is raised.
			if(element.o().Equals("element")) node = element.K("complexType/sequence");
			if(node == null) {
				throw new EdiEngineException(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
			}
			// Walks the children from m() through H() until null and acts only on those whose
			// local name is element, keeping schema order.
			XmlElementNode child = node.m();
			while(child != null) {
				if(child.o().Equals("element")) {
					// A ref attribute means the definition lives in a global element elsewhere in
					// the schema.
					if((object) attribute(child, "ref") != null) {
						this.addReference(parent, child);
					} else {
						this.addNode(parent, child);
					}
				}
				child = child.H();
			}
		}

		private void addReference(IlP parent, XmlElementNode node)
		{
			string reference = attribute(node, "ref");
			// The target global element is found by name and built normally. The minOccurs and
			// maxOccurs of the reference then replace the target's, and so do its notes when they
			// are not empty.
			string path = "/schema/element[@name='" + reference + "']";
			schema.QD(path);
			XmlElementNode target = schema.c;
			IlP added = this.addNode(parent, target);
			added.QY(minOccurs(node));
			added.QN(maxOccurs(node));
			string text = notes(node);
			if(!Pb.Dp(text)) added.QJ(text);
		}

		private IlP addNode(IlP parent, XmlElementNode node)
		{
			string name = attribute(node, "name");
			// Goes by the name alone: with the default loopName "Loop", a name such as "N1Loop1"
			// becomes a loop.
			if(isLoop(name)) {
				return addLoop(parent, node);
			} else {
				EdifactSegment segment = addSegment(parent, node);
				// The tag is derived by segmentTag from the name the segment now holds.
				segment.F(segmentTag(((IlP) segment).o()));
				return segment;
			}
		}

		private IlP addLoop(IlP parent, XmlElementNode node)
		{
			IJq loop = new IJq();
			loop.QI(attribute(node, "name"));
			loop.QY(minOccurs(node));
			loop.QN(maxOccurs(node));
			loop.QJ(notes(node));
			addChildren((IlP) loop, node);
			// Each loop and segment is attached to its parent after its own children or fields are
			// added.
			parent.QD(loop);
			return loop;
		}

		private EdifactSegment addSegment(IlP parent, XmlElementNode node)
		{
			EdifactSegment segment = new EdifactSegment();
			segment.QI(attribute(node, "name"));
			segment.QY(minOccurs(node));
			segment.QN(maxOccurs(node));
			segment.QJ(notes(node));
			XmlElementNode sequence = node.K("complexType/sequence");
			// Each element of the segment's sequence becomes one field, in order, and the segment
			// rules are added after the fields.
			XmlElementNode child = sequence.m();
			while(child != null) {
				if(child.o().Equals("element")) {
					segment.d(buildElement(child));
				}
				child = child.H();
			}
			addSegmentRules(segment, node);
			parent.QD(segment);
			return segment;
		}

		/**
		 * Adds the rules of a segment.
		 */
		private void addSegmentRules(EdifactSegment segment, XmlElementNode node)
		{
			// Rules live under annotation/appinfo/recordInfo. Without that node the segment gets
			// no rules.
			XmlElementNode info = this.findRecordInfo(node);
			if(info == null) return;
			XmlElementNode child = info.m();
			while(child != null) {
				if(child.o().Equals("Rule")) {
					segment.m(this.buildRule(child));
				}
				child = child.H();
			}
		}

		/**
		 * Location of element rules.
		 */
		private XmlElementNode findRecordInfo(XmlElementNode node)
		{
			OJ path = new OJ("annotation/appinfo/recordInfo", "/");
			return node.H(path);
		}

		private IJP buildRule(XmlElementNode node)
		{
			IJP rule = new IJP();
			string subjects = attribute(node, "subjects");
			// The type comes from the subjects attribute. The qualifier attribute and then each
			// Subject child's name are all passed to the same w call.
			rule.A(ruleType(subjects));
			rule.w(attribute(node, "qualifier"));
			XmlElementNode child = node.m();
			while(child != null) {
				if(child.o().Equals("Subject")) {
					rule.w(attribute(child, "name"));
				}
				child = child.H();
			}
			return rule;
		}

		/// <summary>
		/// Maps X12 condition designators by exact name and EDIFACT dependency notes by prefix to
		/// numeric rule codes, and unknown subjects give 0. The two styles share codes: X12 Paired
		/// and EFACT D2 both give 2, and Exclusion and D1 both give 1.
		/// </summary>
		private int ruleType(string subjects)
		{
			if("X12ConditionDesignatorX_Paired".Equals(subjects)) return 2;
			if("X12ConditionDesignatorX_Required".Equals(subjects)) return 3;
			if("X12ConditionDesignatorX_Exclusion".Equals(subjects)) return 1;
			if("X12ConditionDesignatorX_Conditional".Equals(subjects)) return 5;
			if("X12ConditionDesignatorX_ListConditional".Equals(subjects)) return 6;
			if(subjects.StartsWith("EFACT_DependencyNote_D1")) return 1;
			if(subjects.StartsWith("EFACT_DependencyNote_D2")) return 2;
			if(subjects.StartsWith("EFACT_DependencyNote_D3")) return 3;
			if(subjects.StartsWith("EFACT_DependencyNote_D4")) return 4;
			if(subjects.StartsWith("EFACT_DependencyNote_D5")) return 5;
			if(subjects.StartsWith("EFACT_DependencyNote_D6")) return 6;
			if(subjects.StartsWith("EFACT_DependencyNote_D7")) return 7;
			return 0;
		}

		/// <summary>
		/// A ref resolves to a global element, a type attribute names a global complex or simple
		/// type, and otherwise the type is defined inline.
		/// </summary>
		private IvA buildElement(XmlElementNode node)
		{
			if((object) attribute(node, "ref") != null) {
				return this.buildReferencedElement(node);
			} else if((object) attribute(node, "type") != null) {
				return buildTypedElement(node);
			} else {
				return this.buildInlineElement(node);
			}
		}

		private IvA buildTypedElement(XmlElementNode node)
		{
			string type = attribute(node, "type");
			IvA element = null;
			string path = "/schema/complexType[@name='" + type + "']";
			// A named complexType becomes a composite with rules. Otherwise the name must match a
			// simpleType, and the data type is then taken from the type name, overriding the one
			// derived from the restriction base.
			if(schema.QV(path)) {
				element = buildComposite(schema.c);
				addCompositeRules((Ivf) element, node);
			} else {
				path = "/schema/simpleType[@name='" + type + "']";
				schema.QD(path);
				// annotation is null here, so the STD_Info fallback in buildSimpleElement is never
				// used on this path.
				IJO simple = this.buildSimpleElement(schema.c, null);
				simple.m(dataType(type));
				element = simple;
			}
			// Name and occurrence limits come from the referencing element and replace those the
			// type node supplied. Notes replace them only when Pb.Dp returns false for the text.
			element.b(attribute(node, "name"));
			element.S(minOccurs(node));
			element.y(maxOccurs(node));
			string text = notes(node);
			if(!Pb.Dp(text)) element.i(text);
			return element;
		}

		private IvA buildInlineElement(XmlElementNode node)
		{
			IvA element = null;
			XmlElementNode complexType = node.K("complexType");
			if(complexType != null) {
				element = buildComposite(complexType);
				addCompositeRules((Ivf) element, node);
			} else {
				IJO simple = this.buildSimpleElement(node.K("simpleType"), node.K("annotation"));
				element = simple;
			}
			element.b(attribute(node, "name"));
			element.S(minOccurs(node));
			element.y(maxOccurs(node));
			// Unlike the typed and referenced paths, notes are set whatever their value.
			element.i(notes(node));
			return element;
		}

		private IvA buildReferencedElement(XmlElementNode node)
		{
			string reference = attribute(node, "ref");
			string path = "/schema/element[@name='" + reference + "']";
			schema.QD(path);
			XmlElementNode target = schema.c;
			// Recurses through buildElement, so the target may itself use ref, type or an inline
			// type.
			IvA element = buildElement(target);
			element.S(minOccurs(node));
			element.y(maxOccurs(node));
			string text = notes(node);
			if(!Pb.Dp(text)) element.i(text);
			return element;
		}

		private Ivf buildComposite(XmlElementNode node)
		{
			Ivf composite = new Ivf();
			composite.b(attribute(node, "name"));
			composite.S(minOccurs(node));
			composite.y(maxOccurs(node));
			// A complex type without a sequence gives a composite with no components.
			XmlElementNode sequence = node.K("sequence");
			if(sequence != null) {
				XmlElementNode child = sequence.m();
				while(child != null) {
					if(child.o().Equals("element")) {
						// Components are added in schema order, each cast to IJO.
						composite.m((IJO) (buildElement(child)));
					}
					child = child.H();
				}
			}
			return composite;
		}

		private void addCompositeRules(Ivf composite, XmlElementNode node)
		{
			XmlElementNode info = this.findRecordInfo(node);
			if(info == null) return;
			XmlElementNode child = info.m();
			while(child != null) {
				if(child.o().Equals("Rule")) {
					composite.o(this.buildRule(child));
				}
				child = child.H();
			}
		}

		private IJO buildSimpleElement(XmlElementNode node, XmlElementNode annotation)
		{
			IJO element = new IJO();
			XmlElementNode restriction = node.K("restriction");
			addRestrictions(element, restriction);
			string baseType = attribute(restriction, "base");
			int type = dataType(baseType);
			// The restriction base decides the type first. Only when it maps to 0 and an
			// annotation was passed is STD_Info's DataType tried. For example, base "xs:string"
			// contains none of the uppercase codes, so it gives 0 and the fallback is used.
			if(annotation != null && type == 0) {
				XmlElementNode info = annotation.K("appinfo/STD_Info");
				if(info != null) {
					baseType = attribute(info, "DataType");
					type = dataType(baseType);
				}
			}
			element.m(type);
			element.S(minOccurs(node));
			element.y(maxOccurs(node));
			return element;
		}

		/**
		 * @return notes attribute of the record or field info, or "" if not found
		 */
		private string notes(XmlElementNode node)
		{
			// recordInfo is checked before fieldInfo, so a node that has both gives the record
			// notes.
			if(node != null) {
				XmlElementNode recordInfo = node.K("annotation/appinfo/recordInfo");
				if(recordInfo != null) return attribute(recordInfo, "notes");
				XmlElementNode fieldInfo = node.K("annotation/appinfo/fieldInfo");
				if(fieldInfo != null) return attribute(fieldInfo, "notes");
			}
			return "";
		}

		private void addRestrictions(IJO element, XmlElementNode restriction)
		{
			XmlElementNode facet = restriction.m();
			while(facet != null) {
				string name = facet.o();
				// Each enumeration facet adds one value. minLength and maxLength are parsed with
				// int.Parse, and any other facet is ignored.
				if(name.Equals("enumeration")) {
					element.H(attribute(facet, "value"));
				} else if(name.Equals("minLength")) {
					element.w(int.Parse(attribute(facet, "value")));
				} else if(name.Equals("maxLength")) {
					element.A(int.Parse(attribute(facet, "value")));
				}
				facet = facet.H();
			}
		}

		private bool isLoop(string name)
		{
			if(name.IndexOf(loopName) >= 0) return true;
			return false;
		}

		private string segmentTag(string name)
		{
			// Only an underscore after the first character splits the name; otherwise the whole
			// name is the tag.
			int index = name.IndexOf('_');
			if(index > 0) return Pb.W(name, 0, index);
			return name;
		}

		private int minOccurs(XmlElementNode node)
		{
			string value = attribute(node, "minOccurs");
			// A missing or empty minOccurs means 1, the XML Schema default.
			if(value == null || value.Length == 0) return 1;
			return int.Parse(value);
		}

		private int maxOccurs(XmlElementNode node)
		{
			string value = attribute(node, "maxOccurs");
			// "unbounded" gives -1; for example, maxOccurs="99" gives 99 and a missing attribute
			// gives 1.
			if(value == null || value.Length == 0) return 1;
			if(value.Equals("unbounded")) return -1;
			return int.Parse(value);
		}

		private XmlElementNode findRoot(EdifactMessageDescriptor definition)
		{
			string path = "";
			if(!Pb.fq(rootElement, "")) { // user has specified a root element override
				try {
					// The configured name is inserted into the XPath as is. A failing query is
					// reported as error 207.
					path = "/schema/element[@name='" + rootElement + "']";
					schema.QD(path);
				} catch(System.Exception) {
					throw new EdiEngineException(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
				}
				return schema.c;
			} else {
				// Without an override, the schemaInfo node with standard="EDI" supplies
				// standards_version, document_type and root_reference, read through schema.K right
				// after the query.
				path = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
				try {
					schema.QD(path);
				} catch(System.Exception) {
					throw new EdiEngineException(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
				}
				definition.o(schema.K("standards_version"));
				definition.w(schema.K("document_type"));
				string rootReference = schema.K("root_reference");
				// When definition.o() is empty, a name is derived from root_reference: Pb.fE is
				// given the index just past definition.C() plus one more character, Pb.W is given
				// the result's first underscore, and the result is stored with definition.w.
				if(definition.o() == null || definition.o().Length == 0) {
					string prefix = definition.C();
					int index = rootReference.IndexOf(prefix);
					string name = Pb.fE(rootReference, index + prefix.Length + 1);
					index = name.IndexOf('_');
					if(index > 0) name = Pb.W(name, 0, index);
					definition.w(name);
				}
				// The root element is the global element named by root_reference.
				path = "/schema/element[@name='" + rootReference + "']";
				schema.QD(path);
				return schema.c;
			}
		}

		private string attribute(XmlElementNode node, string name)
		{
			// A linear search by attribute name that returns the first match's value, or null when
			// the attribute is absent. Callers test that null to pick between ref, type and inline
			// forms.
			EngineArrayList attributes = node.bbs;
			for(int index = 0;index < attributes.j();index++) {
				XmlAttributeNode item = (XmlAttributeNode) attributes.q(index);
				if(item.v().Equals(name)) {
					return item.G();
				}
			}
			return null;
		}

		private int dataType(string type)
		{
			// These are case-sensitive substring tests taken in order. "AN" gives 3 only because
			// it is tested before "A", and any name that contains "A", such as "DATE", gives 2
			// before "DT" is reached.
			if(type.IndexOf("ID") >= 0) return 1;
			if(type.IndexOf("AN") >= 0) return 3;
			if(type.IndexOf("A") >= 0) return 2;
			if(type.IndexOf("DT") >= 0) return 5;
			if(type.IndexOf("TM") >= 0) return 6;
			if(type.IndexOf("N") >= 0) return 4;
			if(type.IndexOf("R") >= 0) return 7;
			return 0;
		}

		public IfC() {}
	}
}
