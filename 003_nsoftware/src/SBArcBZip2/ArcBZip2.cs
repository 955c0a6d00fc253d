/*
 * Declares a progress callback with processed and total counts and a by-reference Cancel flag.
 */
namespace SBArcBZip2
{
	public delegate void TSBBzip2ProgressEvent(object Sender, long Processed, long Total, ref bool Cancel);
}
