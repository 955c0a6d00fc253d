using System;
using System.Threading.Tasks;

namespace FtpClient
{
	/// <summary>
	/// A wrapper class that handles ZLIB compression.
	/// </summary>
	internal sealed class DataCompressor
	{
		/// <summary>
		/// Four-byte trailer matched and stripped or appended by the static helpers below; it must
		/// stay exactly four bytes because both helpers slice and copy by the literal 4.
		/// </summary>
		private static readonly byte[] SyncMarker = new byte[] { 0, 0, 255, 255 };

		private ByteSink output = null;
		private ZlibOutputStream compressor = null;


		public DataCompressor()
		{
			output = new ByteSink();
			compressor = new ZlibOutputStream(output);
		}
		/// <summary>
		/// When flush is true the compressor is closed, so this instance cannot compress again;
		/// otherwise output is flushed so each call returns everything written so far.
		/// </summary>
		public async Task<byte[]> CompressAsync(byte[] input, int offset, int length, bool flush)
		{
			try
			{
				await compressor.WriteAsync(input, offset, length);
				if (flush)
				{
					compressor.Close();
				}
				else
				{
					await compressor.FlushAsync();
				}
				// TakeOutput also clears the sink, so each call returns only the bytes produced
				// since the previous call.
				return output.TakeOutput();
			}
			catch (Exception ex)
			{
				// Any failure, including a write after Close, is rethrown as EngineException with
				// code 0.
				throw new EngineException(0, "Failed to compress the data: " + EngineException.GetMessage(ex));
			}
		}
		/// <summary>
		///   Compresses the specified data
		/// </summary>
		/// <param name = "input"> Data to compress </param>
		/// <param name = "offset"> Index of the first byte to be compressed </param>
		/// <param name = "length"> Number of bytes to be compressed </param>
		/// <returns>  compressed data </returns>
		public static async Task<byte[]> CompressOnceAsync(byte[] input, int offset, int length)
		{
			DataCompressor compressor = new DataCompressor();
			byte[] array = await compressor.CompressAsync(input, offset, length, true);
			return array;
		}
		/// <summary>
		///   Removes the ZLIB sync marker if present; otherwise appends a single zero byte. </summary>
		/// <param name = "data"> Data to process </param>
		/// <returns> processed data </returns>
		public static byte[] ToggleSyncMarker(byte[] data)
		{
			//If data is empty, return immediately.
			if (data == null || data.Length == 0)
				return data;

			//If the data ends with the ZLIB sync marker, we remove it.
			if (ByteBuffer.EndsWith(data, SyncMarker))
			{
				// Drops exactly the four marker bytes, e.g. a 10-byte input becomes 6 bytes.
				data = ByteSlicer.Slice(data,0,data.Length - 4);
				return data;
			}
			//Else, add a single zero byte.
			else
			{
				byte[] buff = new byte[data.Length + 1];
				Array.Copy(data, 0, buff, 0, data.Length);
				buff[data.Length] = 0x0;
				return buff;
			}
		}
		/// <summary>
		///   Appends the ZLIB sync marker if it is not already present </summary>
		/// <param name = "data"> Data to process </param>
		/// <returns> data ending with the sync marker </returns>
		public static byte[] AppendSyncMarker(byte[] data)
		{
			// A null input is returned unchanged, and an input already ending with the marker is
			// never given a second one.
			if (data != null && !ByteBuffer.EndsWith(data, SyncMarker))
			{
				byte[] buff = new byte[data.Length + 4];
				Array.Copy(data, 0, buff, 0, data.Length);
				Array.Copy(SyncMarker, 0, buff, data.Length, 4);
				return buff;
			}

			return data;
		}

	}
}
