/*
 * A third Total, Current, ref Cancel delegate, distinct from ArchiveProgressHandler and
 * ProgressHandler2.
 */
namespace CadesSigning
{
public delegate void TransferProgressHandler(object Sender, long Total, long Current, ref bool Cancel);
}
