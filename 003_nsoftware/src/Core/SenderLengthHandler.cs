/*
 * Delegate that returns a long for the given sender object.
 */
namespace Core
{
	public delegate long SenderLengthHandler(object Sender);
}
