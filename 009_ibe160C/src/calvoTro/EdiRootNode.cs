/*
 * Serves as the root container of type 6, with empty name and tag; the constructor calls Reset.
 * MatchesName tests "root" against the step name.
 */
namespace calvoTro
{
	internal sealed class EdiRootNode: EdiContainerNode
	{
		internal EdiRootNode()
		{
			Reset();
		}

		public override string GetName()
		{
			return "";
		}

		public override string GetTag()
		{
			return "";
		}

		public override int GetNodeType()
		{
			return(6);
		}

		public override EdiSegment GetSegment()
		{
			return (null);
		}

		public override bool MatchesName(string name)
		{
			fg rootName = new fg();
			rootName.N("root");
			return(rootName.F(name));
		}
	}
}
