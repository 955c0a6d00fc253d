/*
 * Wraps a header segment as a container named "TX" with node type 5. Its tag comes from the
 * header, which is also the context segment for attribute predicates.
 */
namespace calvoTro
{
	internal sealed class EdiTransactionNode: EdiContainerNode
	{
		private EdiSegment segment;

		public EdiTransactionNode(EdiSegment header)
		{
			segment = header;
		}

		public override string GetName()
		{
			return("TX");
		}

		public override string GetTag()
		{
			return (segment.GetTag());
		}

		public override int GetNodeType()
		{
			return(5);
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
