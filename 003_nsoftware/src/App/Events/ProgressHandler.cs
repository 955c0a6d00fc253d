/*
 * Same signature as ProgressCancelHandler and ByteProgressHandler: Total, Current and a ref
 * Cancel.
 */
namespace App.Events
{
    public delegate void ProgressHandler(object Sender, long Total, long Current, ref bool Cancel);
}
