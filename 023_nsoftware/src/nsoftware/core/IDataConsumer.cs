/*
 * Declares one callback that receives a range of bytes.
 */
using nsoftware.core;

namespace nsoftware.core
{
	interface IDataConsumer
	{
		void Consume(byte[] data, int offset, int count);
	}
}
