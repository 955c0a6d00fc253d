/*
 * Declares a progress callback with a ref Cancel flag; ProgressCancelHandler has the same
 * signature.
 */
namespace Collections {
public delegate void ByteProgressHandler(object Sender, long Total, long Current, ref bool Cancel);

}
