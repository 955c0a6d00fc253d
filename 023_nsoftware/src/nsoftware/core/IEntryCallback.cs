/*
 * Declares a callback given a stream handle, a position and a count.
 */
using nsoftware.core;

using nsoftware.core.j2cs;

namespace nsoftware.core
{
	interface IEntryCallback
	{
		void Handle(nsoftware.core.j2cs.StreamHandle stream, long position, int count);
	}
}
