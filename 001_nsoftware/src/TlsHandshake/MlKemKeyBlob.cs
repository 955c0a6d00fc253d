/*
 * Converts ML-KEM keys between raw key bytes and CNG key blobs. A blob has a 12-byte header
 * (4-byte magic, then parameter-set name length and key length as 4-byte integers), then the
 * parameter-set name and then the key. ImportKey infers the parameter set from the key length and
 * builds this layout; ExportKey runs the two-call export and ParseKeyBlob checks and strips the
 * header. Native failures go through CheckStatus, which throws MailException with the given code
 * and the status.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using System.Text;

using TlsHandshake;

namespace TlsHandshake
{
	internal class MlKemKeyBlob
	{
		private const int HeaderSize = 12;

		/// <summary>
		/// Size query first, then the real export; a written size that differs from the allocated
		/// one is rejected before parsing.
		/// </summary>
		private static byte[] ExportKey(IntPtr keyHandle, string blobType, byte[] magic)
		{
			int size;

			CheckStatus(NCryptConstants._aQF(keyHandle, IntPtr.Zero, blobType, null, 0, out size, 0), 1005, "Cannot export ML-KEM key.");
			byte[] blob = new byte[size];
			CheckStatus(NCryptConstants._aQF(keyHandle, IntPtr.Zero, blobType, blob, blob.Length, out size, 0), 1005, "Cannot export ML-KEM key.");
			if (size != blob.Length)
			{
				throw new MailException(1005, "Invalid ML-KEM key blob length.");
			}
			return MlKemKeyBlob.ParseKeyBlob(blob, magic);
		}

		private static IntPtr ImportKey(IntPtr providerHandle, byte[] keyData, bool isPublic)
		{
			// Worked case: a 1184-byte public key selects 768, whose name "768" plus terminator is
			// 8 UTF-16 bytes, so the blob is 12 + 8 + 1184 = 1204 bytes with the key starting at
			// offset 20.
			byte[] parameterSet = MlKemKeyBlob.GetParameterSetName(isPublic ? MlKemKeyBlob.GetParameterSetFromPublicKeyLength(keyData.Length) : MlKemKeyBlob.GetParameterSetFromPrivateKeyLength(keyData.Length));
			byte[] blob = new byte[MlKemKeyBlob.HeaderSize + parameterSet.Length + keyData.Length];
			Buffer.BlockCopy(isPublic ? NCryptConstants._jDE : NCryptConstants._A7, 0, blob, 0, 4);
			// Both length fields are written with BitConverter, in machine byte order, and
			// ParseKeyBlob reads them back the same way.
			Buffer.BlockCopy(BitConverter.GetBytes(parameterSet.Length), 0, blob, 4, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(keyData.Length), 0, blob, 8, 4);
			Buffer.BlockCopy(parameterSet, 0, blob, MlKemKeyBlob.HeaderSize, parameterSet.Length);
			Buffer.BlockCopy(keyData, 0, blob, MlKemKeyBlob.HeaderSize + parameterSet.Length, keyData.Length);
			IntPtr keyHandle = IntPtr.Zero;
			CheckStatus(NCryptConstants._xGA(providerHandle, IntPtr.Zero, isPublic ? NCryptConstants._5Ve : NCryptConstants._ZXb, ref keyHandle, blob, blob.Length, 0u), 1004, "Cannot import ML-KEM key.");
			return keyHandle;
		}

		private static byte[] ParseKeyBlob(byte[] blob, byte[] magic)
		{
			// The length check runs before HasMagic, so a blob shorter than the header is refused
			// before any magic byte is read.
			if (blob.Length < HeaderSize || !HasMagic(blob, magic))
			{
				throw new MailException(1005, "Invalid ML-KEM key blob.");
			}
			int parameterSetLength = BitConverter.ToInt32(blob, 4);
			int keyLength = BitConverter.ToInt32(blob, 8);
			// Lengths must be non-negative, and the key must fill exactly what remains after the
			// header and the name; e.g. a 1204-byte blob with a name length of 8 must declare a
			// 1184-byte key.
			if (parameterSetLength < 0 || keyLength < 0 || parameterSetLength > blob.Length - HeaderSize || keyLength != blob.Length - HeaderSize - parameterSetLength)
			{
				throw new MailException(1005, "Invalid ML-KEM key blob.");
			}
			byte[] key = new byte[keyLength];
			Buffer.BlockCopy(blob, HeaderSize + parameterSetLength, key, 0, key.Length);
			return key;
		}

		private static bool HasMagic(byte[] blob, byte[] magic)
		{
			// Compares only magic.Length bytes and relies on the caller having checked the blob is
			// at least that long.
			for (int index = 0; index < magic.Length; index++)
			{
				if (blob[index] != magic[index])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The property must be exactly 4 bytes both when sized and when read, and its value must
		/// be positive; any other result throws.
		/// </summary>
		private static int GetIntProperty(IntPtr handle, string property)
		{
			int requiredSize = 0;
			int writtenSize = 0;
			CheckStatus((int)NCryptConstants._zbh(handle, property, null, 0, ref requiredSize, 0u), 1005, "Cannot get ML-KEM key property.");
			if (requiredSize != 4)
			{
				throw new MailException(1005, "Invalid ML-KEM key property length.");
			}
			byte[] buffer = new byte[requiredSize];
			CheckStatus((int)NCryptConstants._zbh(handle, property, buffer, buffer.Length, ref writtenSize, 0u), 1005, "Cannot get ML-KEM key property.");
			if (writtenSize != buffer.Length)
			{
				throw new MailException(1005, "Invalid ML-KEM key property length.");
			}
			int value = BitConverter.ToInt32(buffer, 0);
			if (value <= 0)
			{
				throw new MailException(1005, "Invalid ML-KEM key property.");
			}
			return value;
		}

		private static byte[] GetParameterSetName(int parameterSet)
		{
			switch (parameterSet)
			{
				case 512:
				case 768:
				case 1024:
				{
					// The name is the decimal set number plus a null terminator in UTF-16, e.g.
					// "512\0" gives 8 bytes.
					return System.Text.Encoding.Unicode.GetBytes(parameterSet.ToString() + "\0");
				}
			}
			throw new CryptographicException("Invalid parameter set");
		}

		/// <summary>
		/// Only the three standard public key sizes are accepted: 800, 1184 and 1568 bytes for 512,
		/// 768 and 1024.
		/// </summary>
		private static int GetParameterSetFromPublicKeyLength(int length)
		{
			if (length == 800)
			{
				return 512;
			}
			if (length == 1184)
			{
				return 768;
			}
			if (length == 1568)
			{
				return 1024;
			}
			throw new CryptographicException("Invalid public key");
		}

		/// <summary>
		/// Private key sizes 1632, 2400 and 3168 map to 512, 768 and 1024; any other length throws.
		/// </summary>
		private static int GetParameterSetFromPrivateKeyLength(int length)
		{
			if (length == 1632)
			{
				return 512;
			}
			if (length == 2400)
			{
				return 768;
			}
			if (length == 3168)
			{
				return 1024;
			}
			throw new CryptographicException("Invalid private key");
		}

		private static void CheckStatus(int status, int errorCode, string message)
		{
			if (status != 0)
			{
				throw new MailException(errorCode, message + " Error: " + status.ToString());
			}
		}
	}
}
