/*
 * Declares a notification callback passing a single integer AuthType with its sender.
 */
namespace Collections {
	public delegate void AuthTypeHandler(object Sender, int AuthType);
}
