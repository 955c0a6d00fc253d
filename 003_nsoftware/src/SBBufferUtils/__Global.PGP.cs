namespace SBBufferUtils
{
	// Absent members the PGP units call, written from those callers.
	public partial class __Global
	{
		/// <summary>Sets every byte of Buffer to Value.</summary>
		public static void FillByteArray(byte[] Buffer, byte Value)
		{
			FillByteArray(Buffer, 0, (Buffer == null) ? 0 : Buffer.Length, Value);
		}

		/// <summary>Sets Count bytes of Buffer from Index to Value.</summary>
		public static void FillByteArray(byte[] Buffer, int Index, int Count, byte Value)
		{
			for (int i = 0; i < Count; i++)
				Buffer[Index + i] = Value;
		}

		/// <summary>Zeroes the whole buffer.</summary>
		public static void ZeroBytes(byte[] Buffer)
		{
			FillByteArray(Buffer, (byte)0);
		}
	}
}
