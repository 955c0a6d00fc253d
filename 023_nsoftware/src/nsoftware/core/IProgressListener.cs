/*
 * Declares a callback reporting bytes processed so far and a percentage.
 */
using nsoftware.core;

namespace nsoftware.core
{
	interface IProgressListener
	{
		void OnProgress(long bytesProcessed, int percent);
	}
}
