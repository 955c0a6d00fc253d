/*
 * Base node of the schema tree, holding occurrence bounds, a node type (1 by default, 2 for
 * LoopNode), a parent with ordered children, a mark flag and a position. ReportMissing and
 * ReportOccurrences turn a missing node, or a count outside the bounds, into an entry in an ORp.
 * AddChildElements renders the children in order through the virtual ToElement.
 */
namespace braranex {
    internal class SchemaNode : Lz {

        private int minOccurs = 0;
        private int maxOccurs = 0;
        private int nodeType = 0;
        private bool marked = false;
        private int position = 0;
        protected internal dk textBuffer = new dk();
        private fL children = new fL();
        private dk name = new dk();
        private dk description = new dk();
        private SchemaNode parent = null;

        /// <summary>
        /// Defaults are exactly one occurrence, no position (-1) and type 1.
        /// </summary>
        public SchemaNode() {
            nodeType = 1;
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            marked = false;
            position = -1;
        }

		/// <summary>
		/// Restores the constructor defaults with the given type and drops all children; the
		/// dropped children's own parent links are not changed.
		/// </summary>
		public void Reset(int type)
		{
			children.Clear();
			name.w();
			description.w();
			parent = null;
			minOccurs = 1;
			maxOccurs = 1;
			marked = false;
			position = -1;
			nodeType = type;
		}

		public int GetNodeType()
		{
			  return nodeType;
		}

		public virtual string GetTag()
		{
			return "";
		}

		public string GetName()
		{
			return name.h();
		}

		public void SetName(string value)
		{
			name.d(value);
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

		public bool IsOptional()
		{
			// A node with min 0 is optional.
			return GetMinOccurs() <= 0;
		}

		public bool IsMarked()
		{
			return marked;
		}

		public void SetMarked(bool value)
		{
			marked = value;
		}

		public int GetPosition()
		{
			return position;
		}

		public void SetPosition(int value)
		{
			position = value;
		}

		public string GetDescription()
		{
			return description.h();
		}

		public void SetDescription(string value)
		{
			description.d(value);
		}

		public SchemaNode GetParent()
		{
			return parent;
		}

		protected internal void SetParent(SchemaNode value)
		{
			parent = value;
		}

		public int GetChildCount()
		{
			return children.e();
		}

		public void AddChild(SchemaNode child)
		{
			// Setting the parent here keeps GetParent consistent for every node added through
			// AddChild.
			child.SetParent(this);
			children.Add(child);
		}

		public SchemaNode GetChild(int index)
		{
			return (SchemaNode)children.d(index);
		}

		public OdO GetSegmentChild(int index)
		{
			return (OdO)GetChild(index);
		}

		public LoopNode GetLoopChild(int index)
		{
			return (LoopNode)GetChild(index);
		}

		public bool IsLoopChild(int index)
		{
			SchemaNode child = GetChild(index);
			// A null child counts as not a loop.
			return child != null && child.GetNodeType() == 2;
		}

		public void ReportMissing(ORp errors, int index, string segmentText)
		{
			// With no error sink, nothing is reported.
			bool check = !(errors == null);
			if (!check)
				return;
			dk message = new dk();
			message.P("The ");
			message.P(GetNodeType() == 2 ? "loop" : "segment");
			message.P(" ");
			message.P(GetName());
			message.P(" with tag ");
			message.P(GetTag());
			message.P(" is required, but was not found.");
			check = OUy.d(segmentText);
			if (!check)
			{
				message.P("(Error processing segment: ");
				message.P(segmentText);
				message.P(")");
			}
			// Type 1 reports code 30 with "3"; any other type reports code 31 with "I7".
			check = !(GetNodeType() == 1);
			if (!check) {
				errors.A(30, message.h(), index, segmentText, "000", "3", "", 0);
			} else {
				errors.A(31, message.h(), index, segmentText, "000", "I7", "", 0);
			};
		}

		public void ReportOccurrences(ORp errors, int count, int index, string segmentText)
		{
			bool check = !(errors == null);
			if (!check)
				return;
			dk message = new dk();
			if (GetNodeType() == 2) {
				message.P("Loop");
			} else {
				message.P("Segment");
			};
			message.P(" ");
			message.P(GetName());
			// Overflow is reported only when max is positive and count is exactly max+1. With max
			// 3, count 4 is reported but count 5 is not, and maxOccurs 0 turns the upper check
			// off.
			check = GetMaxOccurs() <= 0 || !(count == GetMaxOccurs() + 1);
			if (!check)
			{
				message.P(" has more occurences that allowed by schema (");
				message.a(GetMaxOccurs());
				message.P(")");
				// Under code 32, loops report "4" and segments report "5".
				if (GetNodeType() == 2) {
					errors.A(32, message.h(), index, segmentText, "000", "4", "", 0);
				} else {
					errors.A(32, message.h(), index, segmentText, "000", "5", "", 0);
				};
			}
			else
			{
				// Counts below the minimum give code 33, with "I7" for a loop and "I8" for a
				// segment.
				check = count >= GetMinOccurs();
				if (!check) {
					message.P(" has fewer occurences that allowed by schema (");
					message.a(GetMinOccurs());
					message.P(")");
					if (GetNodeType() == 2) {
							errors.A(33, message.h(), index, segmentText, "000", "I7", "", 0);
					} else {
						errors.A(33, message.h(), index, segmentText, "000", "I8", "", 0);
					};
				};
			}
		}

		public override string ToString()
		{
			textBuffer.w();
			textBuffer.P(GetTag());
			textBuffer.Q('[');
			textBuffer.a(GetMinOccurs());
			textBuffer.Q(',');
			textBuffer.a(GetMaxOccurs());
			textBuffer.Q(']');
			return textBuffer.h();
		}

		public virtual Mg ToElement()
		{
			// A base node renders nothing; subclasses such as LoopNode override this.
			return null;
		}

		protected internal void AddChildElements(Mg element)
		{
			for (int index = 0; index < GetChildCount(); index++) {
				SchemaNode child = GetChild(index);
				// Children are rendered in insertion order and appended to element.
				element.P(child.ToElement());
			};
		}
    }
}
