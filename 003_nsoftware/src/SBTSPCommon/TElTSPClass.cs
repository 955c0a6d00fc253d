// Written from its callers: TElTSPClass, the base of the TSP client and server classes, is absent from the
// first commit. The derived classes call only its parameterless constructor.
namespace SBTSPCommon
{
	public class TElTSPClass : SBBaseClasses.TSBControlBase
	{
		public TElTSPClass() : base()
		{
		}
	}
}
