/*
 * Computes KMAC by building encoded byte strings and passing them to KeccakDigest with delimiter
 * 0x04. ShakeHash is used instead when both name and customization are empty. Integers become
 * big-endian bytes with a length byte in front or behind.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// Implementation of KMAC as specified in NIST SP 800-185.
	/// </summary>
	internal class KmacHelper
	{
		public static byte[] ComputeKmac(byte[] key, byte[] input, int outputBits, byte[] customization)
		{
			// Example: a 32-byte key encodes to 35 bytes, plus the 2-byte prefix, zero-padded to
			// 136. Output is outputBits/8 bytes.
			return CShake(Concat(BytePad(EncodeString(key), 136), input, RightEncode(outputBits)), outputBits / 8, StringUtil.ToBytes("KMAC"), customization);
		}

		private static byte[] CShake(byte[] input, int outputByteLength, byte[] function, byte[] customization)
		{
			try 
			{
				// ComputeKmac always passes "KMAC", so it takes this branch; customization must be
				// non-null.
				if (function.Length != 0 || customization.Length != 0)
				{
					byte[] newX = Concat(BytePad(Concat(EncodeString(function), EncodeString(customization)), 136), input);
					return new KeccakDigest(outputByteLength * 8, (byte)4).ComputeHash(newX);
				}
				else
				{
					ShakeHash cshake128 = new ShakeHash();
					cshake128.SetOutputBits(outputByteLength * 8);
					return cshake128.ComputeHash(input);
				}
			}
			catch (CryptographicException ex)
			{
				// Only CryptographicException is wrapped; other exceptions pass through unchanged.
				throw new NativeException(ex);
			}
		}

		private static byte[] BytePad(byte[] x, int w)
		{
			byte[] prefix = LeftEncode(w);
			int fullLength = prefix.Length + x.Length;
			// When already a multiple of w, scraps equals w and nothing is added.
			int scraps = w - fullLength % w;
			if (scraps != w)
			{
				fullLength += scraps;
			}
			byte[] result = new byte[fullLength];
			Array.Copy(prefix, 0, result, 0, prefix.Length);
			Array.Copy(x, 0, result, prefix.Length, x.Length);
			return result;
		}

		private static byte[] Concat(byte[] input1, byte[] input2)
		{
			byte[] result = new byte[input1.Length + input2.Length];
			Array.Copy(input1, 0, result, 0, input1.Length);
			Array.Copy(input2, 0, result, input1.Length, input2.Length);
			return result;
		}

		private static byte[] Concat(byte[] input1, byte[] input2, byte[] input3)
		{
			byte[] result = new byte[input1.Length + input2.Length + input3.Length];
			Array.Copy(input1, 0, result, 0, input1.Length);
			Array.Copy(input2, 0, result, input1.Length, input2.Length);
			Array.Copy(input3, 0, result, input1.Length + input2.Length, input3.Length);
			return result;
		}

		private static byte[] EncodeString(byte[] x)
		{
			return Concat(LeftEncode(x.Length * 8), x);
		}

		private static byte[] LeftEncode(int value)
		{
			int size = 1;
			// LeftEncode(256) gives {2,0x01,0x00}, and 0 gives {1,0x00}. RightEncode puts the
			// count last.
			for (int tempValue = value; (tempValue = tempValue >> 8) != 0; size++);
			byte[] input_b = new byte[size + 1];
			input_b[0] = (byte)size;
			for (int pos = 1; pos <= size; pos++)
			{
				input_b[pos] = (byte)(value >> 8 * (size - pos));
			}
			return input_b;
		}

		private static byte[] RightEncode(int value)
		{
			int size = 1;
			for (int tempValue = value; (tempValue = tempValue >> 8) != 0; size++);
			byte[] input_b = new byte[size + 1];
			for (int pos = 0; pos < size; pos++)
			{
				input_b[pos] = (byte)(value >> 8 * (size - pos - 1));
			}
			input_b[size] = (byte)size;
			return input_b;
		}
	}
}
