/*
 * A SchemaNode of type 2 that stands for a loop. It borrows its tag from its first child,
 * following nested loops down to the first segment, and it renders as text and as a "loop" element
 * holding its children.
 */
namespace braranex {

    internal sealed class LoopNode : SchemaNode {

		public LoopNode()
		{
			// Type 2 is the value IsLoopChild and the report messages test for.
			Reset(2);
		}

		public override string GetTag()
		{
			LoopNode loop;
			bool check = !IsLoopChild(0);
			if (!check)
			{
				loop = GetLoopChild(0);
				return loop.GetTag();
			}
			else
			{
				// A loop with no children has the tag "".
				check = GetChildCount() <= 0;
				if (!check)
				{
					OdO segment = GetSegmentChild(0);
					return segment.GetTag();
				}
				else
					return "";
			}
		}

		public override string ToString()
		{
			textBuffer.w();
			textBuffer.P("{ ");
			textBuffer.P(GetTag());
			textBuffer.Q('[');
			textBuffer.a(GetMinOccurs());
			textBuffer.Q(',');
			textBuffer.a(GetMaxOccurs());
			textBuffer.P("] }");
			return textBuffer.h();
		}

		public override Mg ToElement()
		{
			fL attributes = new fL();
			attributes.Add(OkC.h("name", GetName()));
			attributes.Add(OkC.Y("minOccurs", GetMinOccurs()));
			attributes.Add(OkC.Y("maxOccurs", GetMaxOccurs()));
			Mg element = OkC.o("loop", attributes, "");
			AddChildElements(element);
			return element;
		}
    }
}
