/*
 * Declares a callback that maps one object to another and returns the result directly, with no
 * sender.
 */
using System.Security;

namespace Collections {
	public delegate object ObjectTransformHandler(object o);
}
