/*
 * Streams data into a CNG hash handle and keeps the digest once the final chunk arrives. SendBytes
 * hashes each chunk through HashChunk, and on the final chunk FinishHash reads the digest length
 * from a handle property and stores the digest in _result. ReadBytes returns that digest. Flush
 * clears the result and passes the algorithm name to SendText. HashChunk uses _hashHandle as it
 * stands, so a handle must be set before any data is sent.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;

using TlsHandshake;

namespace TlsHandshake
{
	internal partial class CngSha1Hash : IBufferStream
	{
		public void SendBytes(byte[] buffer, int offset, int count, bool isFinal)
		{
			HashChunk(buffer, offset, count);
			if (isFinal)
			{
				_result = FinishHash();
			}
		}

		public void HashChunk(byte[] buffer, int offset, int count)
		{
			byte[] data;

			// The whole buffer is passed without copying; any sub-range is first copied into an
			// array of exactly count bytes.
			if (offset == 0 && buffer.Length == count)
			{
				data = buffer;
			}
			else
			{
				data = new byte[count];
				Array.Copy(buffer, offset, data, 0, count);
			}
			int status = NCryptConstants._0Dd(_hashHandle, data, count, 0);
			if (status != 0)
			{
				throw new MailException(1005, "Cannot hash data. Error: " + status.ToString());
			}
		}

		private byte[] FinishHash()
		{
			// The length comes from the handle's property rather than a fixed SHA-1 size.
			int hashLength = BitConverter.ToInt32(NCryptConstants._NdB(_hashHandle, NCryptConstants._Gle), 0);
			byte[] hash = new byte[hashLength];
			int status = NCryptConstants._Hwc(_hashHandle, hash, hashLength, 0);
			if (status != 0)
			{
				throw new MailException(1005, "Cannot finish hash. Error: " + status.ToString());
			}
			return hash;
		}

		public void Flush()
		{
			// Until the next final chunk, ReadBytes returns an empty array.
			_result = new byte[0];
			SendText(_algorithm);
		}

		public byte[] ReadBytes()
		{
			return _result;
		}

		private IntPtr _hashHandle = IntPtr.Zero;

		private string _algorithm = "SHA1";

		private byte[] _result = new byte[0];

		private static SyncLock _syncLock = new SyncLock();
	}
}
