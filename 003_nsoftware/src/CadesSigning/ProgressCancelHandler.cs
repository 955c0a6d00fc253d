/*
 * Reports progress as Total then Current counts; the handler may set ref Cancel.
 */
namespace CadesSigning
{
    public delegate void ProgressCancelHandler(object Sender, long Total, long Current, ref bool Cancel);
}
