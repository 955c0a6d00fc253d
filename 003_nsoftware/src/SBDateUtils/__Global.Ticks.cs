// Absent from the first commit: the millisecond tick counter the TLS session-ticket info calls, written from its callers.
namespace SBDateUtils
{
	public partial class __Global
	{
		public static uint GetTickCount()
		{
			return (uint)System.Environment.TickCount;
		}

		/// <summary>Milliseconds from Start to Finish, across the 32-bit wrap.</summary>
		public static uint TickDiff(uint Start, uint Finish)
		{
			return unchecked(Finish - Start);
		}
	}
}
