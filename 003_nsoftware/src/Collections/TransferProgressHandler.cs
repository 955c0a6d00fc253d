/*
 * A third delegate with the same Total, Current, ref Cancel shape as ProgressCancelHandler.
 */
namespace Collections {
public delegate void TransferProgressHandler(object Sender, long Total, long Current, ref bool Cancel);

}
