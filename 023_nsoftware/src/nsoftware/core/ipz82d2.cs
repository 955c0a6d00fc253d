/*
 * Declares a delegate that takes one object and returns an object.
 */
using nsoftware.async;

namespace nsoftware.core
{
	internal delegate object ipz82d2(object obj);
}
