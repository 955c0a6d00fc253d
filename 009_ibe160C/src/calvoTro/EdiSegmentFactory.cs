/*
 * Creates each EdiSegment fresh; Reset has no state to clear.
 */
namespace calvoTro
{
	internal sealed class EdiSegmentFactory: fC
	{
		internal EdiSegmentFactory()
		{
		}

		public void Reset()
		{
		}

		public EdiSegment CreateSegment()
		{
			return(new EdiSegment());
		}
	}
}
