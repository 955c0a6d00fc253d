/*
 * A container of type 2 with a constructor-given name and an empty tag. Its context segment comes
 * from its first child, which must be an EdiSegmentNode.
 */
namespace calvoTro
{
	internal sealed class EdiLoopNode: EdiContainerNode
	{
		public fg LoopName = new fg();

		public EdiLoopNode(string name)
		{
			LoopName.N(name);
		}

		public override string GetName()
		{
			return (LoopName.e());
		}

		public override string GetTag()
		{
			return ("");
		}

		public override int GetNodeType()
		{
			return(2);
		}

		public override EdiSegment GetContextSegment()
		{
			EdiSegmentNode first = (EdiSegmentNode)GetFirstChild();
			return(first != (null)? first.GetSegment(): null);
		}
	}
}
