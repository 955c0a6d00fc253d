/*
 * Progress callback with Total and Current; setting the ref Cancel sends a stop request back.
 */
namespace App.Events
{
    public delegate void ByteProgressHandler(object Sender, long Total, long Current, ref bool Cancel);
}
