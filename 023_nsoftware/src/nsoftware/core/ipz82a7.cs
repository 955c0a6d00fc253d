/*
 * Declares an internal interface with one method returning a long.
 */
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82a7
	{
		long a3();
	}
}
