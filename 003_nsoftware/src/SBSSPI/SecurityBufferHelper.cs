/*
 * Pairs a byte buffer with an integer buffer type, and rejects a null or empty buffer when
 * constructed.
 */
using System;
using SBSSPI;

namespace SBSSPI
{
	public struct SecurityBufferHelper
	{
		public SecurityBufferHelper(byte[] ABuffer, int ABufferType)
		{
			if (ABuffer == null || ABuffer.Length == 0)
			{
				throw new ArgumentException("Buffer cannot be null or 0 length");
            }
			Buffer = ABuffer;
			BufferType = ABufferType;
		}

		public byte[] Buffer;
		public int BufferType;
	}
}
