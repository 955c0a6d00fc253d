using System;

namespace ibe160C {
	#region SpecificationCompiler

	// Internal class to process the parsed XML document to generate EDIPart object hierarchy.
	// The utility uses top-down algorithm, i.e., top-level element is always compiled first,
	// and then the lower-level parts.
	internal sealed partial class SpecificationCompiler : uK
	{
		// Parse from a string
		public EdifactMessageDescriptor Compile(string input)
		{
			XmlDocumentReader parser = new XmlDocumentReader(null, new YY());
			parser.Qt(input);
			EdifactMessageDescriptor result = this.ReadSchema(parser.s);

			return result;
		}

		// Parse from a stream
		public EdifactMessageDescriptor Compile(EngineStream input)
		{
			XmlDocumentReader parser = new XmlDocumentReader(null, new YY());
			parser.QQ(input);
			EdifactMessageDescriptor result = this.ReadSchema(parser.s);

			return result;
		}

		// Build the schema from the root element
		private EdifactMessageDescriptor ReadSchema(XmlElementNode root)
		{
			EdifactMessageDescriptor schema = new EdifactMessageDescriptor();
			schema.QI(GetAttribute(root, "name"));
			schema.w(GetAttribute(root, "docType"));
			schema.m(GetAttribute(root, "specName"));
			schema.o(GetAttribute(root, "version"));

			// Children go in document order. Elements other than seg and loop give null parts.
			for (XmlElementNode child = root.m(); child != null; child = child.H()) {
				schema.QD(this.ReadPart(child));
			}

			return schema;
		}

		// Process one element
		private IlP ReadPart(XmlElementNode node)
		{
			string name = node.j();
			if ("seg".Equals(name)) {
				return ReadSegment(node);
			} else if ("loop".Equals(name)) {
				return ReadLoop(node);
			} else return null;
		}

		// Process segment
		private IlP ReadSegment(XmlElementNode node)
		{
			EdifactSegment segment = new EdifactSegment();
			segment.QI(GetAttribute(node, "name"));
			segment.F(GetAttribute(node, "tag"));
			segment.QY(GetIntAttribute(node, "minOccurs"));
			segment.QN(GetIntAttribute(node, "maxOccurs"));

			for (XmlElementNode child = node.m(); child != null; child = child.H()) {
				if ("relVal".Equals(child.j())) {
					segment.m(this.ReadRelation(child));
				} else {
					// Any child other than relVal is read as data; unknown names come back as
					// null.
					segment.d(ReadData(child));
				}
			}

			return segment;
		}

		// Process relational value
		private IJP ReadRelation(XmlElementNode node)
		{
			IJP relation = new IJP();
			relation.A(GetIntAttribute(node, "valType"));

			string qualifier = GetAttribute(node, "qualifier");
			// A non-empty qualifier is added ahead of the subjects.
			if (qualifier != null && qualifier.Length > 0) {
				relation.w(qualifier);	
			}

			string subjects = GetAttribute(node, "subjects");
			// Subjects is a comma-separated list, and each item becomes a separate entry.
			Jb tokens = new Jb(subjects, ",");
			while (tokens.T()) {
				relation.w(tokens.F());
			}

			return relation;
		}

		// Process data
		private IvA ReadData(XmlElementNode node)
		{
			string name = node.j();
			if ("sde".Equals(name)) {
				return ReadSimpleElement(node);
			} else if ("cde".Equals(name)) {
				return this.ReadCompositeElement(node);
			} else return null;
		}

		// Process simple data elements
		private IJO ReadSimpleElement(XmlElementNode node)
		{
			IJO element = new IJO();
			((IvA) element).b(GetAttribute(node, "name"));
			element.m(GetIntAttribute(node, "type"));
			element.S(GetIntAttribute(node, "minOccurs"));
			element.y(GetIntAttribute(node, "maxOccurs"));
			element.w(GetIntAttribute(node, "minLen"));
			element.A(GetIntAttribute(node, "maxLen"));
			// Sets the enum attribute through the same call as the name, so it can overwrite the
			// name set above.
			element.b(GetAttribute(node, "enum"));

			return element;
		}

		// Process composite data elements
		private Ivf ReadCompositeElement(XmlElementNode node)
		{
			Ivf element = new Ivf();
			element.b(GetAttribute(node, "name"));
			element.S(GetIntAttribute(node, "minOccurs"));
			element.y(GetIntAttribute(node, "maxOccurs"));

			for (XmlElementNode child = node.m(); child != null; child = child.H()) {
				if ("relVal".Equals(child.j())) {
					element.o(this.ReadRelation(child));
				} else {
					element.m(ReadSimpleElement(child));
				}
			}

			return element;
		}

		// Process loop
		private IlP ReadLoop(XmlElementNode node)
		{
			IJq loop = new IJq();
			loop.QI(GetAttribute(node, "name"));
			loop.QY(GetIntAttribute(node, "minOccurs"));
			loop.QN(GetIntAttribute(node, "maxOccurs"));

			for (XmlElementNode child = node.m(); child != null; child = child.H()) {
				loop.QD(this.ReadPart(child));
			}

			return loop;
		}

		// Get value of an attribute specified by its name
		private string GetAttribute(XmlElementNode node, string name)
		{
			EngineArrayList attributes = node.bbs; // attributes
			for (int index = 0; index < attributes.j(); index++) {
				XmlAttributeNode attribute = (XmlAttributeNode) attributes.q(index);
				if (attribute.v().Equals(name)) {
					return attribute.G();	// its value
				}
			}

			// Not found
			return null;
		}

		// Get integer value of an attribute specified by its name
		private int GetIntAttribute(XmlElementNode node, string name)
		{
			return Iul.v(GetAttribute(node, name));
		}
	}
	#endregion
}
