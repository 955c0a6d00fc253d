/*
 * Holds the inputs and settings for an Argon2 run in one context struct, and a cursor of pass,
 * lane, slice and index.
 */
namespace SBArgon2
{
	using System;
	using SBUtils;

	/// <summary>
	/// Copying this struct copies the array references, not the arrays, so copies share their
	/// buffers.
	/// </summary>
	public struct TSBArgon2Context
	{
		public byte[] OutputBuffer;
		public byte[] PasswordBuffer;
		public byte[] SaltBuffer;
		public byte[] SecretBuffer;
		public byte[] AssocData;
		public UInt32 OutputLength;
		public UInt32 TimeCost;
		public UInt32 MemoryCost;
		public UInt32 Lanes;
		public UInt32 Threads;
		public UInt32 Version;
	}

	internal struct TSBArgon2Position
	{
		internal UInt32 Pass;
		internal UInt32 Lane;
		internal Byte Slice;
		internal UInt32 Index;
	}
}
