/*
 * A plain notification callback carrying only the sender, like ActionHandler.
 */
namespace CadesSigning
{
    public delegate void SimpleNotifyHandler(object Sender);
}
