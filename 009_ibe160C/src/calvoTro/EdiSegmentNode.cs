/*
 * A leaf node of type 1 that forwards its name and tag to its segment. Because its context segment
 * stays null, attribute predicates never match it.
 */
namespace calvoTro
{
	internal sealed class EdiSegmentNode: EdiNode
	{
		private EdiSegment segment;

		public EdiSegmentNode(EdiSegment value)
		{
			segment = value;
		}

		public override string GetName()
		{
			return (segment.GetName());
		}

		public override string GetTag()
		{
			return (segment.GetTag());
		}

		public override int GetNodeType()
		{
			return(1);
		}

		public override EdiSegment GetSegment()
		{
			return(segment);
		}
	}
}
