/*
 * Total and Current progress values; the handler may set the ref Cancel, which the raiser reads
 * back.
 */
namespace App.Events
{
    public delegate void ProgressCancelHandler(object Sender, long Total, long Current, ref bool Cancel);
}
