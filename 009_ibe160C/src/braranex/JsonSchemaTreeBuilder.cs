/*
 * Turns a loaded schema into an OdU tree. Build loads the ONg through JsonSchemaLoader, names the
 * root from three of its values, and hands it to AddEntries. Loop entries become LoopNode objects
 * whose children are added recursively; other entries become OdO segment nodes filled from the
 * SegmentDefinition with the same id. AddElements expands each element definition into one node
 * per repeat, as a composite or simple node, and BuildId and BuildName derive ids and names.
 * nameCounters lives as long as the builder, so repeated Build calls on one instance share it.
 */
using System;
using System.Collections;

namespace braranex {

    internal sealed class JsonSchemaTreeBuilder : Lz {
        private Hashtable nameCounters = new Hashtable();
        public JsonSchemaTreeBuilder() {
        }

		public OdU Build(string schemaFile, string segmentFile)
		{
			ONg schema = JsonSchemaLoader.Load(schemaFile, segmentFile);
			OdU document = new OdU();
			dk name = new dk();
			document.k("JSON");
			document.w(schema.h());
			document.b(schema.v());
			// The root name is I(), F() and o() joined by underscores; for example, A, B and C
			// give A_B_C.
			name.d(document.I());
			name.P("_");
			name.P(document.F());
			name.P("_");
			name.P(document.o());
			document.R(name.h());
			AddEntries((SchemaNode)document, schema);
			return document;
		}

		private void AddEntries(SchemaNode parent, ONg schema)
		{
			int index = 0;
			// A null entry at any index aborts the build with 1044.
			while (index < schema.S())
			{
				TransactionSetEntry entry = schema.P(index);
				bool check = !(entry == null);
				if (!check)
				{
					throw new Mz(1044, "Cannot find schema.");
				}
				this.AddEntry(parent, schema, entry);
				index++;
			}
		}

		private void AddEntry(SchemaNode parent, ONg schema, TransactionSetEntry entry)
		{
			bool check = !entry.IsLoop();
			if (!check)
			{
				LoopNode loop = new LoopNode();
				// The loop is attached to its parent before its children are added, and it becomes
				// their parent in the recursion.
				parent.AddChild(loop);
				loop.SetName(entry.GetId());
				loop.SetMaxOccurs(entry.GetMax());
				loop.SetMinOccurs(entry.GetMin());
				parent = loop;
				fL children = entry.GetChildren();
				int index = 0;
				while (index < children.e())
				{
					TransactionSetEntry child = (TransactionSetEntry)children.d(index);
					this.AddEntry(parent, schema, child);
					index++;
				}
			}
			else
			{
				OdO segment = new OdO();
				parent.AddChild(segment);
				dk name = new dk();
				segment.R(entry.GetId());
				segment.SetMinOccurs(entry.GetMin());
				segment.SetMaxOccurs(entry.GetMax());
				// The segment name comes from OUy.u over nameCounters and the entry id, so it
				// depends on segments this instance built earlier.
				name.d(OUy.u(this.nameCounters, entry.GetId(), false));
				((SchemaNode)segment).SetName(name.h());
				SegmentDefinition definition = schema.X(entry.GetId());
				// An id with no segment definition stops the build with "Could not find segment"
				// followed by the id.
				check = !(definition == null);
				if (!check)
				{
					dk message = new dk();
					message.d("Could not find segment ");
					message.P(entry.GetId());
					throw OUy.R(message.h());
				}
				AddElements(segment, definition);
			}
		}

		/// <summary>
		/// position counts across the whole segment, while repeat restarts for each element. If the
		/// first element's c() is 2 and the second's is 1, positions run 1, 2, 3 and repeats run 1,
		/// 2, 1.
		/// </summary>
		private void AddElements(OdO segment, SegmentDefinition definition)
		{
			int index = 0;
			int position = 0;
			while (index < definition.GetElementCount())
			{
				ONE element = definition.GetElement(index);
				OOz node;
				int repeat = 0;
				while (repeat < element.c())
				{
					bool check = !element.L();
					if (!check) {
						node = CreateComposite(element, segment.GetTag(), position = position + 1, repeat = repeat + 1);
					} else {
						node = CreateElement(element, segment.GetTag(), position = position + 1, repeat = repeat + 1);
					};
					segment.v(node);
				}
				index++;
			}
		}

		private ORk CreateComposite(ONE element, string segmentTag, int position, int repeat)
		{
			ORk composite = new ORk();
			dk id = new dk();
			dk name = new dk();
			this.BuildId(element, segmentTag, position, id);
			BuildName(element, repeat, name);

			// Components take their position from their index in the composite (index+1), not from
			// a running count, and they use the composite's id in place of the segment tag.
			for (int index = 0; index < element.b(); index++)
			{
				ONE component = element.h(index);
				for (int count = 0; count < component.c(); count++)
				{
					OLL child = CreateElement(component, id.h(), index + 1, count + 1);
					composite.n(child);
				}
			}

			composite.b(id.h());
			composite.d(name.h());
			composite.j(element.a());
			composite.M(ToFlag(element.t()));
			composite.P(element.P());
			return composite;
		}

		private OLL CreateElement(ONE element, string segmentTag, int position, int repeat)
		{
			OLL node = new OLL();
			dk id = new dk();
			dk name = new dk();
			this.BuildId(element, segmentTag, position, id);
			BuildName(element, repeat, name);
			node.b(id.h());
			node.d(name.h());
			node.j(element.a());
			node.X(element.w());
			node.v(element.v());
			node.e(OUy.e(element.X()));
			node.M(ToFlag(element.t()));
			node.P(element.P());
			// Only the first qualifier table, vv(0), becomes code/description pairs on the node.
			bool check = element.S() <= 0;
			if (!check)
			{
				QualifierTable qualifier = element.vv(0);
				int count = qualifier.GetCount();
				int index = 0;
				while (index < count)
				{
					node.j(qualifier.GetCode(index), qualifier.GetDescription(index));
					index++;
				}
			}
			return node;
		}

		private void BuildId(ONE element, string segmentTag, int position, dk id)
		{
			// A non-blank M() is used as the id, with '#' replaced; otherwise OUy.v builds the id
			// from the tag and position.
			if (!OUy.d(element.M()))
			{
				id.d(Sanitize(element.M()));
			}
			else
			{
				OUy.v(segmentTag, position, id);
			}
		}

		private void BuildName(ONE element, int repeat, dk name)
		{
			// With a blank h(), the name buffer is left untouched.
			if (!OUy.d(element.h()))
			{
				name.d(this.Sanitize(element.h()));
			}
		}

		private string Sanitize(string value)
		{
			// For example, "A#1" becomes "A_1".
			return value.Replace('#', '_');
		}

		/// <summary>
		/// Maps true to 1 and false to 0.
		/// </summary>
		private int ToFlag(bool value)
		{
			if (value)
				return 1;
			else
				return 0;
		}
    }
}
