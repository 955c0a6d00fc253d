/*
 * Declares a checksum fed byte ranges, readable as bytes or a long.
 */
using nsoftware.core;

using nsoftware.core.j2cs;

namespace nsoftware.core
{
	interface IChecksum
	{
		void Update(byte[] data, int offset, int count);

		byte[] GetBytes();

		long GetValue();
	}
}
