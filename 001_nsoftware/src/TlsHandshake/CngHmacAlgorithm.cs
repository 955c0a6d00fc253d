/*
 * Implements KeyedHashAlgorithm over a CNG hash handle for a named hash. The handle is opened
 * lazily with the current Key when the first data arrives. HashCore feeds data to it, and
 * HashFinal reads the result length from a handle property and fetches exactly that many bytes.
 * Native failures throw MailException 1005 with the status code.
 */
using System.Runtime.ConstrainedExecution;
using System;
using System.Security.Cryptography;

using TlsHandshake;

namespace TlsHandshake
{
	internal partial class CngHmacAlgorithm : KeyedHashAlgorithm
	{
		private readonly string _algorithmName;

		private IntPtr _hashHandle = IntPtr.Zero;

		protected CngHmacAlgorithm(string algorithmName, byte[] key)
			: base()
		{
			_algorithmName = algorithmName;
			if (key == null)
			{
				// A null key becomes an empty key, so the lazy open in HashCore never receives
				// null.
				key = new byte[0];
			}
			Key = key;
			// The size from GetHashSizeByName is multiplied by 8 before being stored as
			// HashSizeValue.
			HashSizeValue = CryptoProvider.GetHashSizeByName(algorithmName) * 8;
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (_hashHandle == IntPtr.Zero)
			{
				_qCH(_algorithmName, Key);
			}
			byte[] data;

			// The whole array is passed without copying; any sub-range is first copied into an
			// array of exactly cbSize bytes.
			if (ibStart == 0 && array.Length == cbSize)
			{
				data = array;
			}
			else
			{
				data = new byte[cbSize];
				Array.Copy(array, ibStart, data, 0, cbSize);
			}
			int status = NCryptConstants._0Dd(_hashHandle, data, cbSize, 0);
			if (status != 0)
			{
				throw new MailException(1005, "Cannot hash data. Error: " + status.ToString());
			}
		}

		protected override byte[] HashFinal()
		{
			int hashLength = BitConverter.ToInt32(NCryptConstants._NdB(_hashHandle, NCryptConstants._Gle), 0);
			byte[] hash = new byte[hashLength];
			int status = NCryptConstants._Hwc(_hashHandle, hash, hashLength, 0);
			if (status != 0)
			{
				throw new MailException(1005, "Cannot finish hash. Error: " + status.ToString());
			}
			return hash;
		}

		private static SyncLock _syncLock = new SyncLock();
	}
}
