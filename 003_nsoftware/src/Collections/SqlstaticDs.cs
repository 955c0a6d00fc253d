/*
 * Declares NotifyHandler, a sender-only callback matching SimpleNotifyHandler's signature.
 */
namespace Collections
{
	public delegate void NotifyHandler(object Sender);
}
