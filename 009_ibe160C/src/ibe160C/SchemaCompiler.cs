/*
 * Turns a schema file into an EdifactMessageDescriptor. SchemaParser first fills an EdiSchema,
 * then the top-level parts are walked recursively. Nodes with children become IJq loops, and
 * leaves become EdifactSegment objects whose elements come from the segment definition named by
 * the leaf's ref. Each element takes its occurrence limits from its use, and its lengths, type,
 * info and code list from its definition.
 */
using System;
using System.Collections;

namespace ibe160C {
	#region SchemaCompiler

	// internal class to interpret an XML document to EDIPart object hierarchy
	internal sealed partial class SchemaCompiler : uK
	{
		public EdifactMessageDescriptor Compile(string fileName)
		{
			EdiSchema schema = new EdiSchema();
			SchemaParser parser = new SchemaParser(schema);
			parser.Parse(fileName);

			EdifactMessageDescriptor result = new EdifactMessageDescriptor();
			// Agency 1 gives "EFACT" and agency 0 gives "X12"; any other value leaves this unset.
			switch (schema.GetAgency()) {
				case 1:
					result.m("EFACT");
					break;

				case 0:
					result.m("X12");
					break;
			}

			result.w(schema.GetMessageType());
			result.o(schema.GetVersion());
			AddParts(result, schema, schema.GetParts());

			return result;
		}

		private void AddParts(IlP parent, EdiSchema schema, EngineArrayList nodes)
		{
			for (int index = 0; index < nodes.j(); index++) {
				SchemaNode node = (SchemaNode) nodes.T(index);
				if (node.HasChildren()) {
					IJq loop = new IJq();
					// The loop name is the group's tag plus "Loop", passed through Iul.e together
					// with usedNames, a table that lives as long as the compiler instance.
					loop.QI(Iul.e(usedNames, node.GetTag() + "Loop", true));
					loop.QY(node.GetMinOccurs());
					loop.QN(node.GetMaxOccurs());
					AddParts(loop, schema, node.GetChildren());
					parent.QD(loop);
				} else {
					EdifactSegment segment = new EdifactSegment();
					segment.QY(node.GetMinOccurs());
					segment.QN(node.GetMaxOccurs());
					segment.F(node.GetTag());
					segment.QI(Iul.e(usedNames, node.GetDisplayName(), false));
					SchemaNode definition = schema.GetSegment(node.GetRef());
					// If no segment definition exists under that ref, the segment is added with no
					// elements.
					if (definition != null) {
						segment.QJ(definition.GetInfo());
						AddElements(segment, schema, definition.GetChildren());
					}
					parent.QD(segment);
				}
			}
		}

		private void AddElements(EdifactSegment segment, EdiSchema schema, EngineArrayList nodes)
		{
			// Position counts across the whole segment and rises once per merged entry. For
			// example, node A with 1 entry and node B with 3 give position 1, then positions 2, 3
			// and 4.
			int position = 0;
			for (int index = 0; index < nodes.j(); index++) {
				SchemaNode node = (SchemaNode) nodes.T(index);
				SchemaNode definition = node;

				// An inline element carries its own attributes; a ref points to a named definition
				// that SegmentParser registered.
				if (!Iul.w(node.GetRef())) {
					definition = schema.GetElement(node.GetRef());
				}

				IvA element = null;
				for (int entry = 0; entry < node.GetMergedEntries(); entry++) {
					if (definition.HasChildren()) {
						element = CreateComposite(node, definition, schema, segment.ps(), ++position);
					} else {
						element = CreateSimple(node, definition, schema, segment.ps(), ++position);
					}
					element.i(definition.GetInfo());
					segment.d(element);
				}
			}
		}

		private Ivf CreateComposite(SchemaNode node, SchemaNode definition, EdiSchema schema, string parentName, int position)
		{
			Ivf composite = new Ivf();
			// With several merged entries, each copy is named from the parent name and its
			// position; otherwise the display name is used.
			if (node.GetMergedEntries() > 1) {
				composite.b(Iul.e(parentName, position));
			} else {
				composite.b(node.GetDisplayName());
			}
			composite.S(node.GetMinOccurs());
			composite.y(node.GetMaxOccurs());

			// Component positions restart at 1 inside each composite, independent of the segment's
			// count.
			int componentPosition = 0;
			EngineArrayList components = definition.GetChildren();
			for (int index = 0; index < components.j(); index++) {
				SchemaNode component = (SchemaNode) components.T(index);
				// A component with no ref is its own definition.
				SchemaNode componentDefinition = component;
				if (!Iul.w(component.GetRef())) {
					componentDefinition = schema.GetElement(component.GetRef());
				}
				for (int entry = 0; entry < component.GetMergedEntries(); entry++) {
					IJO simple = CreateSimple(component, componentDefinition, schema, composite.K(), ++componentPosition);
					composite.m(simple);
				}
			}

			return composite;
		}

		private IJO CreateSimple(SchemaNode node, SchemaNode definition, EdiSchema schema, string parentName, int position)
		{
			IJO simple = new IJO();
			if (node.GetMergedEntries() > 1) {
				((IvA) simple).b(Iul.e(parentName, position));
			} else {
				((IvA) simple).b(node.GetDisplayName());
			}
			simple.S(node.GetMinOccurs());
			simple.y(node.GetMaxOccurs());
			simple.w(definition.GetMinLength());
			simple.A(definition.GetMaxLength());
			simple.m(this.GetDataType(definition.GetDataType()));
			// Code lists are keyed by the definition's name, which matches the Name attribute of a
			// Field in a code-list file.
			EngineArrayList codes = schema.GetCodeList(definition.GetName());
			if (codes != null) {
				simple.d(codes);
			}
			return simple;
		}

		private int GetDataType(string type)
		{
			type = Iul.j(type);
			// Unknown types fall back to the same value as "string".
			if (type.Equals("string")) {
				return 3;
			} else if (type.Equals("decimal")) {
				return 4;
			} else if (type.Equals("time")) {
				return 6;
			} else if (type.Equals("date")) {
				return 5;
			} else return 3;
		}

		#region Attributes

		private Hashtable usedNames = new Hashtable();
		#endregion
	}
	#endregion
}
