/*
 * Assigns 0, 1 and 2 to three static values once, before the class is first used.
 */
using System.Windows.Forms;

namespace Platform.Core
{
	#pragma warning disable CS0618

	internal sealed class StatusCodes : StatusBase
	{
		static StatusCodes()
		{
			g = 0;
			u = 1;
			n = 2;
		}
	}
}
