/*
 * Reports progress for the current item and overall, with ref Cancel for the handler.
 */
namespace CadesSigning
{
    public delegate void ProgressHandler(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
}
