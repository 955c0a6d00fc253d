/*
 * Wraps a header segment as a container named "IX" with node type 3. Its tag comes from the
 * header, which is also the context segment for attribute predicates.
 */
namespace calvoTro
{
	internal sealed class EdiInterchangeNode: EdiContainerNode
	{
		private EdiSegment segment;

		public EdiInterchangeNode(EdiSegment header)
		{
			this.segment = header;
		}

		public override string GetName()
		{
			return("IX");
		}

		public override string GetTag()
		{
			return (this.segment.GetTag());
		}

		public override int GetNodeType()
		{
			return(3);
		}

		public override EdiSegment GetSegment()
		{
			return(this.segment);
		}

		public override EdiSegment GetContextSegment()
		{
			return(this.segment);
		}
	}
}
