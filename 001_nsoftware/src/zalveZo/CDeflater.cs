/*
 * Compresses data into separate byte arrays: a two-byte header once, then compressed chunks,
 * flushed output, and finally a trailer built from the CRC32 of the input. Each call collects its
 * output in a fresh CMemoryBuffer, draining the compressor through one shared 4096-byte
 * output_array. Input goes through DeflateAsync with data, Flush can force pending output out, and
 * the no-argument Deflate or DeflateAsync ends the stream by finishing the compressor and
 * appending the trailer.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace zalveZo {
	internal sealed class CDeflater
	{
		/// <summary>
		/// Standard zlib header bytes 0x78 0x9C.
		/// </summary>
		private static byte[] zlib_header = {(byte)120, (byte)156};
		/// <summary>
		/// Reused by every read; its bytes are copied into the destination before the next read.
		/// </summary>
		private byte[] output_array = null;
		private CZlibStream deflator = null;
		private bool is_header_written = false;
		private CRC32 crc32 = new CRC32();

		public CDeflater()
		{
			output_array = new byte[4096];
			deflator = new CZlibDotNetCore();
		}

		/// <summary>
		/// Returns the count read, at most 4096; zero or less means no output was ready.
		/// </summary>
		private int deflateSome(CMemoryBuffer destination)
		{
			int n = deflator.Read(output_array, 0, output_array.Length);
			if (n > 0) {
				destination.Write(output_array, 0, n);
			}
			return n;
		}

		private async Task<int> deflateSomeAsync(CMemoryBuffer destination)
		{
			int n = await deflator.ReadAsync(output_array, 0, output_array.Length);
			if (n > 0) {
				destination.Write(output_array, 0, n);
			}
			return n;
		}

		public async Task<byte[]> DeflateAsync(byte[] data)
		{
			return await DeflateAsync(data, 0, data.Length);
		}

		/// <summary>
		/// Order matters: header if not yet written, flushed output, the rest until IsFinished,
		/// then the trailer.
		/// </summary>
		public byte[] Deflate() {
			CMemoryBuffer destination = new CMemoryBuffer();
			if (!is_header_written) {
				writeHeader(destination);
			}
			destination.Append(Flush());

			int n;
			deflator.Finish();
			while (!deflator.IsFinished()) {
				n = deflateSome(destination);
			}
			saveTrailer(destination);
			return destination.ToArray();
		}

		public async Task<byte[]> DeflateAsync()
		{
			CMemoryBuffer destination = new CMemoryBuffer();
			if (!is_header_written) {
				writeHeader(destination);
			}
			destination.Append(await FlushAsync());

			int n;
			deflator.Finish();
			while (!deflator.IsFinished()) {
				n = await deflateSomeAsync(destination);
			}
			saveTrailer(destination);
			return destination.ToArray();
		}

		public async Task<byte[]> DeflateAsync(byte[] data, int offset, int length)
		{
      CMemoryBuffer destination = new CMemoryBuffer();

			// Input is fed in slices, so a length of 2500 goes in as 1000, 1000 and 500.
			const int STEP = 1000;

			int n, m;
			if (!is_header_written) {
				writeHeader(destination);
				// Marks the header so later calls do not write it again.
				is_header_written = true;
			}
			// The CRC covers the whole range before any compression.
			crc32.Update(data, offset, length);
			while (length > 0) {
				m = length < STEP ? length : STEP;
				deflator.SetInput(data, offset, m);
				while (!deflator.NeedsInput()) {
					n = await deflateSomeAsync(destination);
					// No output while input is still pending throws instead of looping forever.
					if (n <= 0 && !deflator.NeedsInput()) {
						throw new IOException("Failed to deflate input.");
					}
				}
				offset += m;
				length -= m;
			}
      return destination.ToArray();
		}

		public byte[] Flush() {
			CMemoryBuffer destination = new CMemoryBuffer();
			deflator.StartFlush();
			while (!deflator.IsFlushed()) {
				// Throws CProtocolException 199 if a read yields nothing before the flush
				// completes.
				if (deflateSome(destination) <= 0 && !deflator.IsFlushed()) {
					throw new CProtocolException(199, "Unable to deflate all input.");
				}
			}
			int n = deflator.ReadFlushed(output_array, 0, output_array.Length);
			destination.Write(output_array, 0, n);
			return destination.ToArray();
		}

		public async Task<byte[]> FlushAsync()
		{
			CMemoryBuffer destination = new CMemoryBuffer();
			deflator.StartFlush();
			while (!deflator.IsFlushed()) {
				if (await deflateSomeAsync(destination) <= 0 && !deflator.IsFlushed()) {
					throw new CProtocolException(199, "Unable to deflate all input.");
				}
			}
			int n = deflator.ReadFlushed(output_array, 0, output_array.Length);
			destination.Write(output_array, 0, n);
			return destination.ToArray();
		}

		private void writeHeader(CMemoryBuffer destination) {
			destination.Write(zlib_header, 0, 2);
		}

		private void saveTrailer(CMemoryBuffer destination) {
			// The trailer covers only the bytes passed to DeflateAsync with data.
			byte[] buffer = crc32.GetCRCBytes();
			destination.Write(buffer, 0, buffer.Length);
		}
	}

}
