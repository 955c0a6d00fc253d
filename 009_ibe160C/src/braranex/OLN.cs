/*
 * Factory whose d() builds an OLU cursor from the given parent, node and starting position.
 */
namespace braranex
{
	sealed internal class OLN : Lz
	{
		public OLN()
		{
		}
		public braranex.OLU d( braranex.OLU parent,  braranex.ONz node,  int position) {
			return new braranex.OLU(parent, node, position);
		}
	} // End class
} // End namespace
