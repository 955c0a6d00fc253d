// Written from their callers (the SSH client unit SBSSHClient): SBUtils members absent from the first commit.
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>The 4-byte big-endian form of Value in a new Buffer (the AES-GCM nonce counter halves).</summary>
		public static void SwapUInt32(uint Value, ref byte[] Buffer)
		{
			Buffer = new byte[4];
			int Index = 0;
			SwapUInt32(Value, ref Buffer, ref Index);
		}

		public static uint Min(uint A, uint B)
		{
			return A < B ? A : B;
		}
	}
}
