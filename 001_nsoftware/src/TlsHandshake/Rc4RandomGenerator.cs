/*
 * Produces the RC4 keystream: SetKey builds the 256-entry permutation, and each byte request
 * continues from the two saved indices, so consecutive calls give one continuous stream.
 */
using System.Security.Cryptography;

namespace TlsHandshake
{
	internal class Rc4RandomGenerator : RandomNumberGenerator
	{
		private int[] state = new int[256];
		/// <summary>
		/// Holds the two stream counters between calls.
		/// </summary>
		private int[] indices = new int[2];

		public Rc4RandomGenerator()
		{
			indices[0] = indices[1] = 0;
		}

		public void SetKey(byte[] key)
		{
			indices[0] = indices[1] = 0;
			// A null or empty key resets only the counters and leaves the permutation as it was.
			if (key == null || key.Length == 0)
				return;

			for (int i = 0; i < 256; ++i)
				state[i] = i;
			int j = 0, k = 0;
			for (int i = 0; i < 256; ++i)
			{
				// Key bytes repeat cyclically, so with a 5-byte key, key[0] is used at i = 0, 5,
				// 10 and so on.
				j = (j + state[i] + key[i % key.Length]) & 255;
				k = state[i];
				state[i] = state[j];
				state[j] = k;
			}
		}

		public int[] GetSBox()
		{
			// This returns the live array, so any change the caller makes alters later keystream
			// output.
			return state;
		}

		public override void GetBytes(byte[] data)
		{
			GetNonZeroBytes(data);
		}

		public override void GetNonZeroBytes(byte[] data)
		{
			if (data == null || data.Length == 0)
				return;
			int x = indices[0], y = indices[1], tx = 0;
			for (int i = 0; i < data.Length; ++i)
			{
				x = (x + 1) & 255;
				y = (y + state[x]) & 255;
				tx = state[x];
				state[x] = state[y];
				state[y] = tx;
				data[i] = (byte)(state[(state[x] + state[y])&255]&255);
			}
			indices[0] = x;
			indices[1] = y;
			
		}
	}
}
