/*
 * Whirlpool hashing state: bit count, pending input buffer and chaining state.
 */
using System;
using System.Buffers.Binary;

namespace SBWhirlpool
{
	public struct TWhirlpoolContext
	{
		public byte[] BitsHashed;
		public byte[] Buffer;
		public uint BufferSize;
		public long[] State;
	}

}
