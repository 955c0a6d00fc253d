/*
 * Declares a callback whose handler sets Skip by ref; no other data is passed.
 */
namespace Collections {
	public delegate void SkipHandler(object Sender, ref bool Skip);
}
