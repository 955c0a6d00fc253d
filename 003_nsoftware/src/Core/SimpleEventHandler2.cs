/*
 * Delegate that takes only the sender and returns nothing.
 */
namespace Core
{
	public delegate void SimpleEventHandler2(object Sender);
}
