/*
 * Declares a progress callback with processed and total counts and a by-reference Cancel flag.
 */
namespace SBArcGZip
{
	public delegate void TSBGZipProgressEvent(object Sender, long Processed, long Total, ref bool Cancel);
}
