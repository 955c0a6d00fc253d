/*
 * Declares a notification callback that passes only the sender and returns nothing.
 */
namespace CadesSigning
{
    public delegate void ActionHandler(object Sender);
}
