/*
 * Reads a segment definition file into the shared EdiSchema. A stack of kinds records which
 * element is open, while current, parent and the nodes stack track the node being built and its
 * ancestors. Named data and composite nodes become global element definitions, and unnamed ones
 * become children of the enclosing node. Each top-level segment is stored with AddSegment; a
 * segment nested elsewhere is pushed as kind 4 and skipped.
 */
using System;

namespace ibe160C {
	#region SegmentParser

	// internal class to parse EDI schema segment file
	internal sealed class SegmentParser : XmlDocumentReader
	{
		public SegmentParser(EdiSchema target) : base(null, new YY())
		{
			schema = target;
			current = null;
			parent = null;
		}

		public void Parse(string fileName)
		{
			stack.Clear();
			nodes.Clear();

			// Kind 0 marks the top level; 1 is data, 2 is composite, 3 is segment, 4 is an ignored segment.
			Push(0);
			current = null;
			parent = null;

			Ok();
			Qr(false);

			o(fileName);
		}

		/// <summary>
		/// An empty stack reads as kind 0, the top level.
		/// </summary>
		public int Peek()
		{
			if (stack.j() == 0) {
				return 0;
			} else return (int) stack.T(stack.j() - 1);
		}

		public void Push(int kind)
		{
			stack.Add(kind);
		}

		public void Pop()
		{
			if (stack.j() > 0) {
				stack.U(stack.j() - 1);
			}			
		}

		private SchemaNode PopParent()
		{
			if (nodes.j() == 0) {
				return null;
			}
			SchemaNode node = (SchemaNode) nodes.T(nodes.j() - 1);
			nodes.U(nodes.j() - 1);
			return node;
		}

		private void ReadAttributes()
		{
			for (int index = 0; index < bap.j(); index++) {
				XmlAttributeNode attribute = (XmlAttributeNode) bap.T(index);
				if (attribute.l("name")) {
					current.SetName(attribute.G());
				} else if (attribute.l("info")) {
					current.SetInfo(attribute.G());
				} else if (attribute.l("type")) {
					current.SetDataType(attribute.G());
				} else if (attribute.l("minLength")) {
					current.SetMinLength(Iul.v(attribute.G()));
				} else if (attribute.l("maxLength")) {
					current.SetMaxLength(Iul.v(attribute.G()));
				} else if (attribute.l("ref")) {
					current.SetRef(attribute.G());
				} else if (attribute.l("nodeName")) {
					current.SetNodeName(attribute.G());
				} else if (attribute.l("mergedEntries")) {
					current.SetMergedEntries(Iul.v(attribute.G()));
				} else if (attribute.l("minOccurs")) {
					current.SetMinOccurs(Iul.v(attribute.G()));
				} else if (attribute.l("maxOccurs")) {
					string value = attribute.G();
					if (Pb.fq(value, "unbounded")) {
						current.SetMaxOccurs(-1);
					} else {
						current.SetMaxOccurs(Iul.v(value));
					}
				}
			}
		}

		public override void R(string nsUri, string localName, string qualifiedName, bool isEmpty)
		{
			int kind = this.Peek();
			string name = Iul.j(localName);
			if (name.Equals("data")) {
				// The old parent is saved on nodes before descending, so the end tag can restore
				// it with PopParent.
				nodes.Add(parent);
				parent = current;
				current = new SchemaNode();
				Push(1);
				this.ReadAttributes();
			} else if (name.Equals("composite")) {
				nodes.Add(parent);
				parent = current;
				current = new SchemaNode();
				Push(2);
				this.ReadAttributes();
			} else if (name.Equals("segment")) {
				// Only a segment at the top level starts a definition; parent is null because a
				// segment has no enclosing node.
				if (kind == 0) {
					parent = null;
					current = new SchemaNode();
					Push(3);
					this.ReadAttributes();
				} else {
					Push(4);
				}
			}
		}

		public override void t(string nsUri, string localName, string qualifiedName, bool isEmpty)
		{
			string name = Iul.j(qualifiedName);
			if (name.Equals("data")) {
				// Example: in <segment><data ref="98"/></segment>, the data start tag saves null
				// on nodes and makes the segment node its parent. Here the unnamed data becomes
				// the segment's child, current returns to the segment, and parent pops back to
				// null.
				if (current != null) {
					if (!Iul.w(current.GetName())) {
						schema.AddElement(current);
					} else {
						parent.AddChild(current);
					}
					// Returns to the enclosing node and brings back its parent from the node stack.
					current = parent;
					parent = this.PopParent();
					this.Pop();
				}
			} else if (name.Equals("composite")) {
				if (current != null) {
					if (!Iul.w(current.GetName())) {
						schema.AddElement(current);
					} else {
						parent.AddChild(current);
					}
					current = parent;
					parent = this.PopParent();
					this.Pop();
				}
			} else if (name.Equals("segment")) {
				// Every inner data and composite end tag has already restored current, so current
				// is the segment node here when the kind is 3.
				if (this.Peek() == 3) {
					schema.AddSegment(current);
					this.Pop();
					current = parent = null;
				} else if (this.Peek() == 4) {
					this.Pop();
				}
			}
		}

		#region Attributes

		private EngineArrayList stack = new EngineArrayList();

		private EngineArrayList nodes = new EngineArrayList();

		private EdiSchema schema;

		private SchemaNode current = null;
		private SchemaNode parent = null;
		#endregion
	}
	#endregion
}
