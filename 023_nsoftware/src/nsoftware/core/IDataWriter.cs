/*
 * Declares a configurable writer: setters for level, raw, append, entry, password, target and
 * size, plus Begin, byte writes, Finish and Reset.
 */
using nsoftware.core;

using nsoftware.core.j2cs;

namespace nsoftware.core
{
	interface IDataWriter
	{
		void SetLevel(int level);

		void SetRaw(bool raw);

		void SetAppend(bool append);

		void SetEntry(EntryInfo entry);

		void Reset();

		void SetCloseOutput(bool closeOutput);

		void WriteBytes(byte[] data, int offset, int count);

		void WriteByteValue(int value);

		void Begin();

		void Finish();

		void SetPassword(byte[] password);

		void SetTarget(nsoftware.core.j2cs.StreamHandle target);

		void SetSize(long size);
	}
}
