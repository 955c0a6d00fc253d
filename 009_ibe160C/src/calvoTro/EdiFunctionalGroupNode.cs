/*
 * Wraps a header segment as a container named "FG" with node type 4. Its tag comes from the
 * header, which is also the context segment for attribute predicates.
 */
namespace calvoTro
{
	internal sealed class EdiFunctionalGroupNode: EdiContainerNode
	{
		private EdiSegment segment;

		public EdiFunctionalGroupNode(EdiSegment header)
		{
			segment = header;
		}

		public override string GetName()
		{
			return("FG");
		}

		public override string GetTag()
		{
			return (segment.GetTag());
		}

		public override int GetNodeType()
		{
			return(4);
		}

		public override EdiSegment GetSegment()
		{
			return(segment);
		}

		public override EdiSegment GetContextSegment()
		{
			return(segment);
		}
	}
}
