/*
 * Processed and Total plus OverallProcessed and OverallTotal; the handler may set the ref Cancel.
 */
namespace App.Events
{
    public delegate void OverallProgressHandler(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
}
