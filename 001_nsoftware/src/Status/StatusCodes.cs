/*
 * Sets three distinct fixed codes, 0, 1 and 2, once before the class is first used.
 */
namespace Status
{
	internal sealed class StatusCodes : StatusBase
	{
		static StatusCodes()
		{
			W = 0;
			S = 1;
			N = 2;
		}
	}
}
