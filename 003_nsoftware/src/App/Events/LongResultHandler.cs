/*
 * Takes only the sender and returns a long to the caller.
 */
namespace App.Events
{
    public delegate long LongResultHandler(object Sender);
}
