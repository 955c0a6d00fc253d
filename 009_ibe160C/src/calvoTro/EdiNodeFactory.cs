/*
 * Maps a numeric node type to a new node: 0 container, 1 segment, 2 loop, 3 interchange, 4
 * functional group, 5 transaction and 6 root, matching each class's GetNodeType. Any other value
 * throws VC with code 1099.
 */
namespace calvoTro
{
	internal sealed class EdiNodeFactory: fC
	{
		internal EdiNodeFactory()
		{
		}

		public EdiNode CreateNode(int type)
		{
			return(CreateNode(type, (null), ""));
		}

		public EdiNode CreateLoopNode(int type, string name)
		{
			return(CreateNode(type, (null), name));
		}

		public EdiNode CreateSegmentNode(int type, EdiSegment segment)
		{
			return(CreateNode(type, segment, ""));
		}

		/// <summary>
		/// The shorter overloads all end here; only the segment overload supplies a segment, and
		/// only the loop overload supplies a name.
		/// </summary>
		public EdiNode CreateNode(int type, EdiSegment segment, string name)
		{
			if (type == 0)
			{
				return( new EdiContainerNode());
			}
			else if (type == 1)
			{
				return( new EdiSegmentNode(segment));
			}
			else if (type == 6)
			{
				return( new EdiRootNode());
			}
			else if (type == 3)
			{
				return( new EdiInterchangeNode(segment));
			}
			else if (type == 4)
			{
				return( new EdiFunctionalGroupNode(segment));
			}
			else if (type == 5)
			{
				return( new EdiTransactionNode(segment));
			}
			else if (type == 2)
			{
				return( new EdiLoopNode(name));
			}
			else
			{
				throw( new VC(1099, "Invalid EDINode type."));
			}
		}
	}
}
