/*
 * Declares a handler that processes data and stream sets, copies ranges between streams, and is
 * told where each indexed entry begins and ends.
 */
using nsoftware.core;

using nsoftware.core.j2cs;

namespace nsoftware.core
{
	interface IEntryHandler
	{
		void ProcessData(byte[] data, nsoftware.core.j2cs.StreamHandle stream, long position, int count);

		void ProcessStreams(nsoftware.core.j2cs.StreamHandle[] streams, bool[] flags);

		void CopyRange(nsoftware.core.j2cs.StreamHandle source, int offset, int count, nsoftware.core.j2cs.StreamHandle destination, bool[] flags);

		void BeginEntry(int index);

		void EndEntry(int index);
	}
}
