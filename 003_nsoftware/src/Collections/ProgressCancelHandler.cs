/*
 * Same signature as ByteProgressHandler and TransferProgressHandler, yet a separate delegate type.
 */
namespace Collections {
public delegate void ProgressCancelHandler(object Sender, long Total, long Current, ref bool Cancel);

}
