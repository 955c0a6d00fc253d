/*
 * Declares a reader fed bytes or given a source stream, able to skip, start, stop, close and
 * report its end.
 */
using nsoftware.core;

using nsoftware.core.j2cs;

namespace nsoftware.core
{
	interface IEntryReader
	{
		void SetOption(bool enabled);

		void Feed(byte[] data, int offset, int count);

		void Skip(int count);

		void Start();

		void Stop();

		void SetSource(nsoftware.core.j2cs.StreamHandle source);

		bool TryOpen(nsoftware.core.j2cs.StreamHandle source);

		void CloseReader();

		bool IsAtEnd();
	}
}
