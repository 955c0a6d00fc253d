/*
 * Holds hashing state in public fields and has no behavior of its own; IsFinal starts true,
 * LastIndex starts at -1, and the other fields start at zero or null.
 */
using System;

namespace CertificateTools
{
	internal class DigestState
	{
		public bool IsFinal = true;
	
		public byte[] InputBuffer;
		public byte[] OutputBuffer;
		public byte[] Pad;
		public byte[] Seed;
		public uint Flags;
		public int Rate;
	
		public ulong ByteCount;
		public ulong BitCount;

		public ulong[] StateWords;
		public ulong[] Lanes;

		public byte[] Salt;
		public uint[] Schedule;
	
		public int LastIndex = -1;
		public int Position;
	}
}
