/*
 * Declares a progress callback that carries two processed/total pairs and a by-reference Cancel
 * flag.
 */
namespace SBArcTar
{
	public delegate void TSBTarProgressEvent(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
}
