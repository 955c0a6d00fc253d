// Written from its callers (SBX509's PVK key check and RC4 helpers, SBPKCS10): the SBRC4 unit is absent from the first commit.
// Only the called members: the RC4 state, key setup, and the keystream XOR (encrypt and decrypt are the same transform).
namespace SBRC4
{
	public struct TRC4Context
	{
		internal byte[] S;
		internal int I, J;
	}

	public class __Global
	{
		public static void Initialize(ref TRC4Context Context, byte[] Key)
		{
			Context.S = new byte[256];
			for (int i = 0; i < 256; i++)
				Context.S[i] = (byte)i;
			for (int i = 0, j = 0; i < 256; i++)
			{
				j = (j + Context.S[i] + Key[i % Key.Length]) & 0xFF;
				byte t = Context.S[i]; Context.S[i] = Context.S[j]; Context.S[j] = t;
			}
			Context.I = Context.J = 0;
		}

		/// <summary>XORs Size bytes of InBuffer with the keystream into OutBuffer (allocated when absent or short; may be InBuffer).</summary>
		public static void Encrypt(ref TRC4Context Context, byte[] InBuffer, ref byte[] OutBuffer, uint Size)
		{
			if (OutBuffer == null || OutBuffer.Length < Size)
				System.Array.Resize(ref OutBuffer, (int)Size);
			for (int n = 0; n < Size; n++)
			{
				Context.I = (Context.I + 1) & 0xFF;
				Context.J = (Context.J + Context.S[Context.I]) & 0xFF;
				byte t = Context.S[Context.I]; Context.S[Context.I] = Context.S[Context.J]; Context.S[Context.J] = t;
				OutBuffer[n] = (byte)(InBuffer[n] ^ Context.S[(Context.S[Context.I] + Context.S[Context.J]) & 0xFF]);
			}
		}

		public static void Decrypt(ref TRC4Context Context, byte[] InBuffer, ref byte[] OutBuffer, uint Size)
		{
			Encrypt(ref Context, InBuffer, ref OutBuffer, Size);
		}
	}
}
